/*
 * Wraps a query result table of database connector rows as an indexable, enumerable collection of
 * CDBConnector objects. Init supplies the persist context, cache flag and object space ID, and
 * Filter supplies the query. The first call to Exist, Item, Count or GetEnumerator runs that query
 * once through the context and keeps the table. Item calls build a fresh CDBConnector for each
 * row. Enumeration and the IEntityIterator members instead reload one shared CDBConnector row
 * after row, so an object taken from Current changes on the next move.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Marks Item as the default member for late-bound callers.
    /// </summary>
    [DefaultMember("Item")]
    public class CDBConnectors : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        /// <summary>
        /// The single object that MoveNext reloads for every row; Current and CurrentItem both
        /// return this same instance.
        /// </summary>
        private IPersistData moConnector;
        /// <summary>
        /// Load argument used by enumeration. Init fills its cache flag, context and object space,
        /// and MoveNext only swaps its Fields row.
        /// </summary>
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        /// <summary>
        /// True only once a query has returned a table. While it is false, every public member
        /// calls Load again.
        /// </summary>
        private bool mbDatasetLoaded;
        /// <summary>
        /// Zero-based index of the next row MoveNext will load, or -1 after the end or for an empty
        /// table. It starts at 0, as Reset sets it.
        /// </summary>
        private int miIndex;
        private DataTable mrsConnector;
        private string msObjectSpaceID;

        public CDBConnectors()
        {
            this.msObjectSpaceID = string.Empty;
            this.moLoadArgument = new CLoadFromDataset();
            this.moConnector = new CDBConnector();
            this.mObjCount = 0;
            this.mbDatasetLoaded = false;
            this.miIndex = 0;
        }

        public bool Exist(int piIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsConnector, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            // The string key is checked against the DBListID column through a filter template
            // whose %0 stands for psIndexKey.
            return moddmsHelper.CheckIfObjectExists("DBListID = %0", psIndexKey, this.mrsConnector, ErrorModeEnum.IgnoreAndContinue);
        }

        public CDBConnector Item(int piIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            if (this.mrsConnector == null)
                return null;
            // Indexes are zero-based. With 3 rows, indexes 0 to 2 load, and index 3 gives null
            // because 3 < 3 + 1.
            if (this.mrsConnector.Rows.Count < piIndexKey + 1)
                return null;
            DataRow piArgument = this.mrsConnector.Rows[piIndexKey];
            // Each call builds its own connector and load argument, so the returned object is
            // independent of the one shared by enumeration.
            CLoadFromDataset oLoadArgument = new CLoadFromDataset();
            CDBConnector oConnector = new CDBConnector();
            ((IPersistData)oConnector).PersistContext = this.moPersistCtx;
            oLoadArgument.Cache = this.mbCacheObject;
            oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
            oLoadArgument.Fields = piArgument;
            ((IPersistData)oConnector).Load((IArguments)oLoadArgument);
            return oConnector;
        }

        public CDBConnector Item(string psIndexKey)
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            IPersistData piEntity = null;
            if (this.mrsConnector != null && this.mrsConnector.Rows.Count > 0)
            {
                // The key is quoted into the Select expression. Only the first matching
                // row is loaded; no match, an empty table or an unloaded table returns null.
                DataRow[] dataRowArray = this.mrsConnector.Select("DBListID = '" + psIndexKey.Replace("'", "''") + "'");
                if (dataRowArray != null && dataRowArray.Length != 0)
                {
                    CLoadFromDataset oLoadArgument = new CLoadFromDataset();
                    piEntity = (IPersistData)new CDBConnector();
                    piEntity.PersistContext = this.moPersistCtx;
                    oLoadArgument.Cache = this.mbCacheObject;
                    oLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
                    oLoadArgument.Fields = dataRowArray[0];
                    piEntity.Load((IArguments)oLoadArgument);
                }
            }
            return (CDBConnector)piEntity;
        }

        public int Count
        {
            get
            {
                if (!this.mbDatasetLoaded)
                    this.Load();
                return this.mObjCount;
            }
        }


        public IEnumerator GetEnumerator()
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            ((IEnumerator)this).Reset();
            return (IEnumerator)this;
        }

        /// <summary>
        /// Runs the Filter query through the persist context, so Init must come first. With no
        /// Filter nothing runs and the table stays null, so the collection counts 0 and retries on
        /// every access. It always returns true; success is read from mbDatasetLoaded.
        /// </summary>
        private bool Load()
        {
            if (this.moQuery != null)
                this.mrsConnector = this.moPersistCtx.Execute(this.moQuery);
            if (this.mrsConnector != null)
            {
                this.mObjCount = this.mrsConnector.Rows.Count;
                this.mbDatasetLoaded = true;
            }
            else
            {
                this.mbDatasetLoaded = false;
                this.mObjCount = 0;
            }
            return true;
        }

        IQuery IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                if (this.moQuery != null)
                    this.moQuery = null;
                this.moQuery = value;
            }
        }

        /// <summary>
        /// Must run before any loading member, since it supplies the context Load executes on and
        /// primes the shared connector and load argument used by MoveNext.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.moConnector.PersistContext = this.moPersistCtx;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;
            this.moLoadArgument.Cache = this.mbCacheObject;
            this.moLoadArgument.PersistContext = this.moPersistCtx;
            this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
        }

        object IEnumerator.Current
        {
            get
            {
                if (this.miIndex == -1)
                    return null;
                return (object)this.moConnector;
            }
        }

        bool IEnumerator.MoveNext()
        {
            if (this.miIndex == -1)
                return false;
            // Loads row miIndex into the shared connector, then advances. With 3 rows, Reset sets
            // 0 and three calls load rows 0, 1 and 2, leaving 3. The fourth call finds 3 < 4, sets
            // -1 and returns false, as does every later call until Reset.
            if (this.mrsConnector != null && this.mrsConnector.Rows.Count >= this.miIndex + 1)
            {
                IPersistData moConnector = this.moConnector;
                this.moLoadArgument.Fields = this.mrsConnector.Rows[this.miIndex];
                moConnector.Load((IArguments)this.moLoadArgument);
                ++this.miIndex;
            }
            else
                this.miIndex = -1;
            if (this.miIndex == -1)
                return false;
            return true;
        }

        void IEnumerator.Reset()
        {
            if (!this.mbDatasetLoaded)
                this.Load();
            // Loads only if nothing was loaded yet. A missing or empty table starts at -1, so
            // MoveNext returns false at once.
            this.miIndex = this.mrsConnector == null || this.mrsConnector.Rows.Count <= 0 ? -1 : 0;
        }

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }

        /// <summary>
        /// Returns the shared connector whatever the position, even after the end.
        /// </summary>
        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)this.moConnector;
        }

        bool IEntityIterator.IsDone()
        {
            if (this.miIndex == -1)
                return true;
            return false;
        }

        /// <summary>
        /// Also loads the first row, so CurrentItem is ready at once and IsDone already reports an
        /// empty table.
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

        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount <= 0 || this.miIndex == -1)
                return;
            // miIndex is already one past the current row, so adding piSkipCount - 1 and loading
            // lands piSkipCount rows ahead. Example: current row 0 (miIndex 1), Skip(2) sets 2 and
            // MoveNext loads row 2. Running past the end sets -1.
            this.miIndex = this.miIndex + piSkipCount - 1;
            ((IEnumerator)this).MoveNext();
        }
    }
}
