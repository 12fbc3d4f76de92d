/*
 * Runs a stored search through a persistence context and exposes the result rows as query-list
 * items, by index, by QueryID, by count, and through two cursor styles. Init supplies the context
 * and caching settings, and Filter supplies the query. The first member that needs data calls
 * Load, which executes the query and keeps the resulting table. Lookups by index or key build a
 * fresh item on each call. The enumerator and entity iterator share one cursor position and refill
 * one shared item from the current row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using dmsHelper;
using renvevex;

namespace renvevex
{
    /// <summary>
    /// This class implements the repository interface, IObjectRepository, which allows the calling code to
    /// get access to the query results within the objectspace.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CQueryList : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        public CQueryList()
        {
            moLoadArgument = new CLoadFromDataset();
            moQueryListItem = new CQueryListItem();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }

        #region Collection Implementation

        // Does a specific query item exist within this collection?
        public bool Exist(int piIndexKey)
        {
            // Every public member repeats this lazy load. While Load gets no table, the flag stays
            // false and the query runs again on the next call.
            if (!mbDatasetLoaded)
                Load();

            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsQueryList, ErrorModeEnum.IgnoreAndContinue);
        }

        // Does a specific query item exist within this collection?
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            return moddmsHelper.CheckIfObjectExists("QueryID = %0", psIndexKey, mrsQueryList, ErrorModeEnum.IgnoreAndContinue);
        }

        // Returns a specific query item
        public CQueryListItem Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsQueryList == null)
                return null;

            // piIndexKey is zero-based: with 3 rows, index 2 returns the last row and index 3
            // returns null.
            if (mrsQueryList.Rows.Count < (piIndexKey + 1))
                return null;

            DataRow oRow = mrsQueryList.Rows[piIndexKey];
            var oArg = new CLoadFromDataset();

            // A new item is built on each call, so items returned here do not change when the list
            // is enumerated. The item takes the context, cache flag and object-space id from Init.
            var oPersistQueryListItem = new CQueryListItem();
            ((IPersistData) oPersistQueryListItem).PersistContext = moPersistCtx;

            oArg.Cache = mbCacheObject;
            oArg.ObjectSpaceID = msObjectSpaceID;
            oArg.Fields = oRow;
            ((IPersistData) oPersistQueryListItem).Load(oArg);

            return oPersistQueryListItem;
        }


        // Returns a specific query item
        public CQueryListItem Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            IPersistData o = null;
            if (mrsQueryList != null && mrsQueryList.Rows.Count > 0)
            {
                // The key text becomes part of a DataTable filter expression on QueryID. Only the
                // first matching row is loaded, and null is returned when nothing matches or no
                // rows were loaded.
                DataRow[] oRows = mrsQueryList.Select("QueryID = '" + psIndexKey.Replace("'", "''") + "'");
                if (oRows != null && oRows.Length > 0)
                {
                    var oArg = new CLoadFromDataset();
                    o = new CQueryListItem();
                    o.PersistContext = moPersistCtx;

                    oArg.Cache = mbCacheObject;
                    oArg.ObjectSpaceID = msObjectSpaceID;
                    oArg.Fields = oRows[0];

                    o.Load(oArg);
                }
            }

            return (CQueryListItem) o;
        }

        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                    Load();

                return mObjCount;
            }
        }

        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
                Load();

            ((IEnumerator) this).Reset();
            // The list is its own enumerator, so every GetEnumerator call restarts the one shared
            // cursor, and two loops over the list move the same position.
            return this;
        }

        #endregion

        #region IObjectRepository Implementation

        /// <summary>
        /// Defines the filter for the query
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            get { return moQuery; }
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }

                // set the new query.
                moQuery = value;
            }
        }

        /// <summary>
        /// Interface constructor function used with parameters of that same interface.  Initialiazes the
        ///  data within the class.
        /// </summary>
        /// <param name="poPersistContext">Persistence context used to execute the query</param>
        /// <param name="peDependencyType">Type of dependency we have on our parent</param>
        /// <param name="piReferenceID"> referenceID: OID of our parent</param>
        /// <param name="pbCacheObject">True if we wish to cache this object, false otherwise</param>
        /// <param name="psObjectSpaceID">Object Space ID used for caching</param>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType,
            int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            // Must run before anything that loads, because Load executes through this context. The
            // cache flag and object-space id also go into the shared load argument used by
            // MoveNext.
            moPersistCtx = poPersistContext;
            moQueryListItem.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        /// <summary>
        /// General Load Procedure
        /// </summary>
        private bool Load()
        {
            // With no query set, Load keeps any earlier table. A null result marks the list as not
            // loaded with a count of 0. Load always returns true.
            if (moQuery != null)
            {
                mrsQueryList = moPersistCtx.Execute(moQuery);
            }

            if (mrsQueryList != null)
            {
                mObjCount = mrsQueryList.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }

            return true;
        }

        #endregion

        #region IEnumerator Implementation

        object IEnumerator.Current
        {
            get
            {
                // Returns the shared item, which each MoveNext overwrites, so a caller holding it
                // sees its data change.
                if (miIndex == -1)
                    return null;

                return moQueryListItem;
            }
        }

        // Move on the next entityflat record
        bool IEnumerator.MoveNext()
        {
            // miIndex is the zero-based index of the next row to load, or -1 once past the end.
            // With 2 rows: Reset gives 0; MoveNext loads row 0 and moves to 1; the next MoveNext
            // loads row 1 and moves to 2. Then 2 + 1 exceeds the row count, so miIndex becomes -1
            // and MoveNext returns false until Reset.
            if (miIndex == -1)
                return false;

            // Check if there are enough rows left to grab the next one
            if (mrsQueryList != null && (mrsQueryList.Rows.Count) >= (miIndex + 1))
            {
                IPersistData oPersist = moQueryListItem;

                moLoadArgument.Fields = mrsQueryList.Rows[miIndex];
                oPersist.Load(moLoadArgument);
                miIndex++;
            }
            else
            {
                miIndex = -1;
            }

            if (miIndex == -1)
                return false;
            return true;
        }

        // We can reset by a simple assignment
        void IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
                Load();

            // If the query is empty, we will ensure that miIndex is kept to "-1" until a Load is performed
            miIndex = (mrsQueryList != null && mrsQueryList.Rows.Count > 0) ? 0 : -1;
        }

        #endregion

        #region IEntityIterator Implementation

        int IEntityIterator.Count => Count;

        IEntity IEntityIterator.CurrentItem()
        {
            // Returns the shared item, filled from the most recently loaded row. After the end is
            // reached, it still holds the last row.
            return (IEntity) moQueryListItem;
        }

        /// <summary>
        /// IsDone becomes true only after a GetNext that finds no further row. With 2 rows, Reset
        /// loads row 0, one GetNext loads row 1, and a second GetNext marks the end.
        /// </summary>
        bool IEntityIterator.IsDone()
        {
            // already at the end
            if (miIndex == -1)
                return true;
            return false;
        }

        /// <summary>
        /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is usable right
        /// away when the table has rows.
        /// </summary>
        void IEntityIterator.Reset()
        {
            // Reset the enumerator
            ((IEnumerator) this).Reset();

            // Set to the first element
            ((IEnumerator) this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            // go to the next element
            ((IEnumerator) this).MoveNext();
        }

        /// <summary>
        /// The -1 offset works because miIndex already points one past the current row. After
        /// Reset, row 0 is current and miIndex is 1, so Skip(2) sets it to 2 and MoveNext loads row
        /// 2. Skipping past the last row sets -1.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            // if piSkipCoutn = 0 nothing to skip
            if (piSkipCount > 0 && miIndex != -1)
            {
                // Move the count down by one since the next package will do a moveNext()
                miIndex = miIndex + (piSkipCount - 1);

                // go to the next element
                ((IEnumerator) this).MoveNext();
            }
        }

        #endregion

        #region "Private Field"

        // Filter Query
        private IQuery moQuery;

        // Number of rows loaded
        private int mObjCount;

        /// <summary>
        /// Set to true only by Load when it gets a table. It gates the lazy load in every public
        /// member.
        /// </summary>
        private bool mbDatasetLoaded;

        // Object Space ID used for caching
        private string msObjectSpaceID = string.Empty;

        // Local Variable to store the contents of the query result
        private DataTable mrsQueryList;


        // Stores the data object associated with this type
        private IPersistData moQueryListItem;
        /// <summary>
        /// One load argument is reused by every MoveNext. Init sets its cache and object-space
        /// values once, and MoveNext only swaps in the current row.
        /// </summary>
        private CLoadFromDataset moLoadArgument;

        // Enumerator Helper
        private int miIndex;

        // Persiscence Context
        private IPersistContext moPersistCtx;

        // Our dependency type parent.
        private DependencyTypeEnum meDependencyType;

        // referenceID of our parent (ie for an object this is its OID).
        private int mlReferenceID;

        // True if loaded objects are cached
        private bool mbCacheObject;

        #endregion
    }
}
