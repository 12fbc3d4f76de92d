/*
 * Gives access to the security labels returned by a query, loading the result table lazily on the
 * first Count, Exist, Item or enumeration call and keeping it afterwards. Init supplies the
 * persist context and load settings, and Filter supplies the query, both before that first call.
 * Lookups by position or SecurityLabelID build a new CSecurityLabel each time, while enumeration
 * loads each row into one shared label object.
 */
using System;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Lets late-bound callers reach Item as the default member.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CSecurityLabels : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private IPersistContext moPersistCtx;

        DependencyTypeEnum meDependencyType;
        int mlReferenceID ;
        bool mbCacheObject;
        IQuery moQuery;
        /// <summary>
        /// The shared label refilled by MoveNext. Current and CurrentItem return this one instance,
        /// so earlier references see later rows.
        /// </summary>
        IPersistData moSecurityLabel;
        CLoadFromDataset moLoadArgument;
        int mObjCount;
        bool mbDatasetLoaded;
        /// <summary>
        /// Next row for MoveNext to load, or -1 when finished or empty.
        /// </summary>
        int miIndex;
        System.Data.DataTable mrsSecurityLabels ;

        /// <summary>
        /// Loads lazily and defers the check to moddmsHelper.CheckIfObjectExists, passing the key
        /// and the loaded table.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsSecurityLabels, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            return moddmsHelper.CheckIfObjectExists("SecurityLabelID = %0", psIndexKey, this.mrsSecurityLabels, ErrorModeEnum.IgnoreAndContinue);
        }
        /// <summary>
        /// Index 0 is the first row. An index equal to or above the row count returns null; for
        /// example, with 2 rows Item(2) is null.
        /// </summary>
        public CSecurityLabel Item(int piIndexKey)
        {
            //  Custodian of the created object
            if (this.mbDatasetLoaded == false)
                this.Load();

            if (this.mrsSecurityLabels == null || this.mrsSecurityLabels.Rows.Count < piIndexKey + 1)
                return null;

            System.Data.DataRow rs = this.mrsSecurityLabels.Rows[piIndexKey];

            CLoadFromDataset loArgument= new CLoadFromDataset();


            CSecurityLabel loSecurityLabel = new CSecurityLabel();
            ((IPersistData)loSecurityLabel).PersistContext = this.moPersistCtx;

            loArgument.Cache = this.mbCacheObject;
            loArgument.ObjectSpaceID = this.msObjectSpaceID;
            loArgument.Fields = rs;

            ((IPersistData)loSecurityLabel).Load(loArgument);

            return loSecurityLabel;
        }
        /// <summary>
        /// Uses a DataTable filter on SecurityLabelID and loads the first match with a
        /// CLoadFromDataset argument, the same way as lookup by position. It returns null when
        /// nothing matches.
        /// </summary>
        public CSecurityLabel Item(string psIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            IPersistData loSecurityLabel=null;
            
            if (this.mrsSecurityLabels != null && this.mrsSecurityLabels.Rows.Count > 0)
            {
                System.Data.DataRow[] rs = this.mrsSecurityLabels.Select("SecurityLabelID = '" + psIndexKey.Replace("'", "''") + "'");

                if (rs != null && rs.Length>0)
                {
                    CLoadFromDataset loArgument = new CLoadFromDataset();
                    loSecurityLabel = new CSecurityLabel();
                    loSecurityLabel.PersistContext = this.moPersistCtx;

                    loArgument.Cache = this.mbCacheObject;
                    loArgument.ObjectSpaceID = this.msObjectSpaceID;
                    loArgument.Fields = rs[0];

                    loSecurityLabel.Load(loArgument);
                }
            }
            return (CSecurityLabel)loSecurityLabel;
        }
        public int Count
        {
            get
            {
                if (this.mbDatasetLoaded == false)
                    this.Load();

                return this.mObjCount;
            }
        }

        #region Property Generator
        private string msObjectSpaceID = string.Empty;
        #endregion
        public CSecurityLabels()
        {
            this.moLoadArgument = new CLoadFromDataset();
            this.moSecurityLabel = new CSecurityLabel();
            this.mObjCount = 0;
            this.mbDatasetLoaded = false;
            this.miIndex = 0;
        }

        /// <summary>
        /// Executes the query only if Filter is set. Without a result, the loaded flag stays false
        /// so a later call retries; with a result, the table is kept and never re-queried.
        /// </summary>
        bool Load()
        {
            if (this.moQuery != null)
                this.mrsSecurityLabels = this.moPersistCtx.Execute(this.moQuery);

            if (this.mrsSecurityLabels != null)
            {
                this.mObjCount = this.mrsSecurityLabels.Rows.Count;
                this.mbDatasetLoaded = true;
            }
            else
            {
                this.mbDatasetLoaded = false;
                this.mObjCount = 0;
            }

            return true;
        }

        #region IObjectCollection

        /// <summary>
        /// Must come before any load, since Load and the shared label both use the context set
        /// here.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.moSecurityLabel.PersistContext = this.moPersistCtx;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;

            // initialize the load argument 
            this.moLoadArgument.Cache = this.mbCacheObject;
            this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
        }

        #endregion

        #region IEnumerator

        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (this.miIndex == -1)
                    return null;
                return (object)moSecurityLabel;
            }
        }

        /// <summary>
        /// Advances by filling the shared label from row miIndex. Past the last row it sets -1, and
        /// every later call returns false until Reset.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (this.miIndex == -1)
                return false;

            if (this.mrsSecurityLabels != null && this.mrsSecurityLabels.Rows.Count >= miIndex + 1)
            {
                IPersistData oSecurityLabel = this.moSecurityLabel;
                this.moLoadArgument.Fields = mrsSecurityLabels.Rows[miIndex];
                oSecurityLabel.Load(moLoadArgument);

                // move next
                this.miIndex = this.miIndex + 1;
            }
            else
                this.miIndex = -1;

            if (this.miIndex == -1)
                return false;

            return true;

        }

        /// <summary>
        /// Sets the index to 0 when rows exist and to -1 for a missing or empty table, so an empty
        /// result ends enumeration at once.
        /// </summary>
        void System.Collections.IEnumerator.Reset()
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            if (this.mrsSecurityLabels != null && this.mrsSecurityLabels.Rows.Count > 0)
                this.miIndex = 0;
            else
                this.miIndex = -1;
        }

        #endregion

        /// <summary>
        /// The collection is its own enumerator, so two loops over the same instance share one
        /// position.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            ((System.Collections.IEnumerator)this).Reset();
            return ((System.Collections.IEnumerator)this);
        }

        /// <summary>
        /// A new query set after loading does not replace the cached table or count.
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                if (this.moQuery != null)
                    moQuery = null;
                moQuery = value;
            }
        }

        #region IEntityIterator

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)this.moSecurityLabel;
        }

        bool IEntityIterator.IsDone()
        {
            if (this.miIndex == -1)
                return true;

            return false;
        }

        /// <summary>
        /// Resets and then moves to the first row, so CurrentItem holds row 0 and IsDone is false
        /// whenever rows exist.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((System.Collections.IEnumerator)this).Reset();
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        /// <summary>
        /// Adds count minus one to the index and then moves once. For example, with row 1 current
        /// the index is 2, and Skip(2) makes it 3, so row 3 loads.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && this.miIndex != -1)
            {
                this.miIndex = this.miIndex + (piSkipCount - 1);
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }
        #endregion
    }
}
