/*
 * Lists the access entries returned by a query. The result table is loaded on first use, and
 * entries are served by position, by AceID or by enumeration. Init must be called first to supply
 * the persist context. Filter must be set before the first Count, Exist, Item or enumeration call,
 * because the table is loaded once and later Filter changes do not reload it. Item builds a new
 * entry on every call, while enumeration refills one shared entry per row, so a reference taken
 * during iteration changes as iteration moves on.
 */
using System;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// DefaultMember makes Item the default member for late-bound callers.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CSecurityLabelAces : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private IPersistContext moPersistCtx;

        DependencyTypeEnum meDependencyType;
        int mlReferenceID ;
        bool mbCacheObject;
        IQuery moQuery;
        /// <summary>
        /// The single entry reused for every row during enumeration. Current and CurrentItem both
        /// return this same instance.
        /// </summary>
        IPersistData moAce;
        CLoadFromDataset moLoadArgument;
        int mObjCount;
        bool mbDatasetLoaded;
        /// <summary>
        /// Index of the next row that MoveNext will load. It is -1 once the rows are used up or the
        /// table is empty, and Reset sets it to 0.
        /// </summary>
        int miIndex;
        System.Data.DataTable mrsAce ;

        /// <summary>
        /// Both Exist overloads load lazily, then pass the key and the loaded table to
        /// moddmsHelper.CheckIfObjectExists with ErrorModeEnum.IgnoreAndContinue.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsAce, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            return moddmsHelper.CheckIfObjectExists("AceID = %0", psIndexKey, this.mrsAce, ErrorModeEnum.IgnoreAndContinue);
        }
        /// <summary>
        /// Zero-based: with 3 rows, Item(2) returns the last row and Item(3) returns null. Each
        /// call builds and loads a fresh CSecurityLabelAce, so it does not disturb enumeration.
        /// </summary>
        public CSecurityLabelAce Item(int piIndexKey)
        {
            //  Custodian of the created object
            if (this.mbDatasetLoaded == false)
                this.Load();

            if (this.mrsAce == null || this.mrsAce.Rows.Count < piIndexKey + 1)
                return null;

            System.Data.DataRow rs = this.mrsAce.Rows[piIndexKey];

            CLoadFromDataset loArgument= new CLoadFromDataset();


            CSecurityLabelAce loAce = new CSecurityLabelAce();
            ((IPersistData)loAce).PersistContext = this.moPersistCtx;

            loArgument.Cache = this.mbCacheObject;
            loArgument.ObjectSpaceID = this.msObjectSpaceID;
            loArgument.Fields = rs;

            ((IPersistData)loAce).Load(loArgument);

            // Exception. Cannot simply return IPersistData object due to CRosterVisitors property for Pub/DL needs it.
            return loAce;
        }
        /// <summary>
        /// Matches rows with a DataTable filter expression built from the key, and returns null
        /// when the table is empty or nothing matches. Otherwise it builds a new entry from the
        /// first match, using a CLoadAttributeMetaData argument that also carries the reference ID.
        /// </summary>
        public CSecurityLabelAce Item(string psIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            IPersistData loAce = null;

            if (this.mrsAce != null && this.mrsAce.Rows.Count > 0)
            {
                System.Data.DataRow[] rs = this.mrsAce.Select("AceID = '" + psIndexKey.Replace("'", "''") + "'");

                if (rs != null && rs.Length > 0)
                {
                    CLoadAttributeMetaData loArgument = new CLoadAttributeMetaData();
                    loAce = new CSecurityLabelAce();
                    loAce.PersistContext = this.moPersistCtx;

                    loArgument.Cache = this.mbCacheObject;
                    loArgument.ObjectSpaceID = this.msObjectSpaceID;
                    loArgument.ParentEntity = this.mlReferenceID;
                    loArgument.Fields = rs[0];

                    loAce.Load(loArgument);
                }
            }
            // Exception. Cannot simply return IPersistData object due to CRosterVisitors property for Pub/DL needs it.
            return (CSecurityLabelAce)loAce;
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

        // polymorhic function that returns handler to the object implementing IEnumerator interface
        // this class implements IEnumerator - so return self
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Returns the collection itself after Reset, so all enumerations of one instance share
            // a single position, and starting a new one restarts any loop in progress.
            if (this.mbDatasetLoaded == false)
                this.Load();

            ((System.Collections.IEnumerator)this).Reset();
            return ((System.Collections.IEnumerator)this);
        }

        IQuery IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                // Replacing the query after the table is loaded leaves the loaded rows and count
                // as they are.
                if (this.moQuery != null)
                    moQuery = null;
                moQuery = value;
            }
        }

        #region Property Generator
        private string msObjectSpaceID = string.Empty;
        #endregion
        public CSecurityLabelAces()
        {
            this.moLoadArgument = new CLoadFromDataset();
            this.moAce = new CSecurityLabelAce();
            this.mObjCount = 0;
            this.mbDatasetLoaded = false;
            this.miIndex = 0;
        }

        /// <summary>
        /// Runs the Filter query only when one is set. With no query and no table, mbDatasetLoaded
        /// stays false, so the next caller tries again. Once a table is held, it is not reloaded.
        /// </summary>
        bool Load()
        {
            if (this.moQuery != null)
                this.mrsAce = this.moPersistCtx.Execute(this.moQuery);

            if (this.mrsAce != null)
            {
                this.mObjCount = this.mrsAce.Rows.Count;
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
        /// Passes the context to the shared entry and copies Cache and ObjectSpaceID into the
        /// shared load argument that MoveNext reuses for every row.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.moAce.PersistContext = this.moPersistCtx;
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
                return (object)moAce;
            }
        }

        /// <summary>
        /// Loads row miIndex into the shared entry and advances the index. When no row is left it
        /// sets -1 and returns false. Example with 2 rows after Reset: the first call loads row 0,
        /// the second loads row 1, and the third returns false.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (this.miIndex == -1)
                return false;

            if (this.mrsAce != null && this.mrsAce.Rows.Count >= miIndex + 1)
            {
                IPersistData oThisAce = this.moAce;
                this.moLoadArgument.Fields = mrsAce.Rows[miIndex];
                oThisAce.Load(moLoadArgument);

                // move next
                this.miIndex = this.miIndex + 1;
            }
            else
                this.miIndex = -1;

            if (this.miIndex == -1)
                return false;

            return true;

        }

        void System.Collections.IEnumerator.Reset()
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            if (this.mrsAce != null && this.mrsAce.Rows.Count > 0)
                this.miIndex = 0;
            else
                this.miIndex = -1;
        }

        #endregion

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
            return (IEntity)this.moAce;
        }

        bool IEntityIterator.IsDone()
        {
            if (this.miIndex == -1)
                return true;

            return false;
        }

        /// <summary>
        /// Unlike the IEnumerator Reset, this also moves to the first row, so CurrentItem is ready
        /// right away when the table has rows.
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
        /// Moves the current row forward by the count. With row 0 current the index is 1; Skip(3)
        /// raises it to 3, and MoveNext loads row 3. A count of zero or less does nothing.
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
