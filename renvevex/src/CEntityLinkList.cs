/*
 * Loads the rows matching a query into a DataTable on first use and turns them into CEntityLink
 * objects on request. Init supplies the context and cache settings, and Filter supplies the query;
 * the first call to Count, Item, Exist or GetEnumerator runs it. Item builds a fresh link per
 * call, while enumeration through IEnumerator or IEntityIterator reloads the one shared
 * moEntityLink from each row in turn, with miIndex as the position.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;

/// <summary>
///  description : business entity: CEntityLinkList
/// </summary>
namespace renvevex
{
    using dmsHelper;

    /// <summary>
    /// Exposes Item as the default member for late-bound callers.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CEntityLinkList : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;

        private IQuery moQuery;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// The single link reused for every enumeration step, so Current returns the same object
        /// with new contents after each MoveNext; callers that keep items must use Item instead.
        /// </summary>
        private IPersistData moEntityLink;
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        /// <summary>
        /// Set only when Load gets a table; while no Filter is set it stays false, and each access
        /// tries Load again.
        /// </summary>
        private bool mbDatasetLoaded;

        // Iteration Index
        private int miIndex;

        private DataTable mrsEntityLink;


        public CEntityLinkList()
        {
            moLoadArgument = new CLoadFromDataset();
            moEntityLink = new CEntityLink();

            mObjCount = 0;
            mbDatasetLoaded = false; // Set to Load on demand.
            // miIndex is the next row to load, from row 0 as after Reset,
            // and -1 means finished or empty.
            miIndex = 0 ;
        }

        // Return true if the library item is in the collection.
        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            return (moddmsHelper.CheckIfObjectExists(piIndexKey, mrsEntityLink, ErrorModeEnum.IgnoreAndContinue));

        }

        // Return true if the library item is in the collection.
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            return (moddmsHelper.CheckIfObjectExists("EntityLinkID = %0", psIndexKey, mrsEntityLink, ErrorModeEnum.IgnoreAndContinue));

        }


        // returns Item with specific Index


        public CEntityLink Item(int piIndexKey)
        {
            CEntityLink loItem;

            CLoadFromDataset loLoadArgument;
            if (!mbDatasetLoaded)
                Load();

            if (mrsEntityLink == null)
                return null;
            // The index is zero-based: with 3 rows, index 2 loads the last row and index 3 returns
            // null.
            if (mrsEntityLink.Rows.Count < (piIndexKey + 1))
                return null;

            DataRow loRs = mrsEntityLink.Rows[piIndexKey];


            loLoadArgument = new CLoadFromDataset();
            
            // Each call creates a new link, so the result is independent of enumeration and of
            // other Item calls.
            loItem = new CEntityLink();
            ((IPersistData)loItem).PersistContext = moPersistCtx;

            loLoadArgument.Cache = mbCacheObject;
            loLoadArgument.ObjectSpaceID = msObjectSpaceID;
            loLoadArgument.Fields = loRs;

            ((IPersistData)loItem).Load(loLoadArgument);

            return loItem;
        }


        // returns Item with specific Index
        public CEntityLink Item(string psIndexKey)
        {
            IPersistData loItem = null;
            CLoadFromDataset loLoadArgument;
            DataRow[] aRows;
            string lsFilter;

            if (!mbDatasetLoaded)
                Load();

            if (mrsEntityLink == null)
                return null;

            if (mrsEntityLink.Rows.Count <= 0)
                return null;

            // The key is placed into a DataTable.Select expression; only the first matching row is
            // used, and null comes back when none matches.
            long llIndexKey;
            if (psIndexKey == null || !long.TryParse(psIndexKey.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out llIndexKey))
                return null;
            lsFilter = "EntityLinkID = " + llIndexKey.ToString(CultureInfo.InvariantCulture);
            aRows = mrsEntityLink.Select(lsFilter);

            if ((aRows != null) && aRows.Length >= 1)
            {
                DataRow loRs;
                loRs = aRows[0];
                loLoadArgument = new CLoadFromDataset();

                loItem = new CEntityLink();
                loItem.PersistContext = moPersistCtx;

                loLoadArgument.Cache = mbCacheObject;
                loLoadArgument.ObjectSpaceID = msObjectSpaceID;
                loLoadArgument.Fields = loRs;

                loItem.Load(loLoadArgument);

            }

            return (CEntityLink)loItem;
        }



        // Returns collection count property
        public int Count
        {
            get
            {
                if(!mbDatasetLoaded)
                    Load();

                return mObjCount;
            }
        }

        // Returns new enumerator for collection class
        // Used internal for the "For each" operator.
        public IEnumerator GetEnumerator()
        {
            if(!mbDatasetLoaded)
                Load();

            ((IEnumerator)this).Reset();
            return this;
        }

        #region "Interface IObjectRepository"

        /// <summary>
        /// Replacing the query after the first load has no effect, since Load runs only while
        /// mbDatasetLoaded is false; set it before any access.
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }
                moQuery = value;
            }

            get
            {
                return moQuery;
            }
        }

        /// <summary>
        /// Must run before any load, because Load and every created link use the stored context;
        /// the cache flag and object space ID are also copied into the shared load argument that
        /// enumeration uses.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moEntityLink.PersistContext = moPersistCtx;

            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
            return;
        }

        /// <summary>
        /// With no Filter the table is left as it was, null on a fresh list, so Count is 0. Always
        /// returns true.
        /// </summary>
        bool Load()
        {
            if (moQuery != null)
            {
                mrsEntityLink = moPersistCtx.Execute(moQuery);
            }

            if (mrsEntityLink != null)
            {
                mObjCount = mrsEntityLink.Rows.Count;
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


        #region "Interface IEnumerator"
        /// <summary>
        /// Before the first MoveNext, this is the shared link with nothing loaded.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                    return null;

                return moEntityLink;

            }
        }


        /// <summary>
        /// Loads the row at miIndex into the shared link, then advances, so after the first call
        /// row 0 is current and miIndex is 1. Running past the last row sets -1, and later calls
        /// keep returning false until Reset.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;

            if (mrsEntityLink != null && mrsEntityLink.Rows.Count >= (miIndex + 1))
            {
                {
                    // Retrieve the Item specified in the Index.
                    IPersistData loObj;
                    loObj = moEntityLink;
                    moLoadArgument.Fields = mrsEntityLink.Rows[miIndex];
                    loObj.Load(moLoadArgument);
                }
                miIndex += 1;
            }
            else
            {
                miIndex = -1;
            }

            if (miIndex == -1)
                return false;
            else
                return true;

        }

        /// <summary>
        /// Loads on demand, then starts at row 0, or at -1 when the result is empty.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (mbDatasetLoaded == false)
                Load();

            if (mrsEntityLink != null && (mrsEntityLink.Rows.Count) > 0)
                miIndex = 0;
            else
                miIndex = -1;

        }
        #endregion


        #region "Interface IEntityIterator"
        int IEntityIterator.Count
        {
            get
            {
                return Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moEntityLink;

        }
        bool IEntityIterator.IsDone()
        {

            if (miIndex == -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is ready at once
        /// unless IsDone.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((IEnumerator)this).Reset();
            ((IEnumerator)this).MoveNext();

        }

        void IEntityIterator.GetNext()
        {
            ((IEnumerator)this).MoveNext();
        }

        /// <summary>
        /// Moves piSkipCount rows past the current one: after Reset row 0 is current and miIndex is
        /// 1, so Skip(2) sets 2 and MoveNext loads row 2. Zero or negative counts do nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += piSkipCount - 1;
                ((IEnumerator)this).MoveNext();
            }
        }
        #endregion




    }
}
