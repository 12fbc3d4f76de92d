/*
 * Wraps the result table of a user's privilege query as a lazily loaded collection. A caller sets
 * the Filter query and calls Init with the persistence context. After that, the first member that
 * needs data (Exist, Item, GetPrivilegeByGroup, Count or enumeration) runs Load once and keeps the
 * DataTable and its row count. Item and GetPrivilegeByGroup each build a new CUserPrivilege from
 * one matching row through a CLoadFromDataset argument that carries the context, cache flag and
 * object space ID. Enumeration and the IEntityIterator members share one row cursor, miIndex,
 * where -1 means finished, so only one walk over the rows can be in progress at a time.
 */
using System;
using System.Data;
using dmsHelper;



namespace renvevex
{
    /// <summary>
    /// Class for getting privilege list. Used as Collection object in modGlobVars
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CUserPrivileges : IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable, IEntityIterator
    {
        /// <summary>
        /// Holds the idms.ISerializable constructed from CUserPrivilege
        /// </summary>
        private ISerializable moUserPrivilege;
        /// <summary>
        /// Set by Init and copied into every load argument that Item and GetPrivilegeByGroup build.
        /// </summary>
        private string msObjectSpaceID = string.Empty;


        #region public interface functions

        public CUserPrivileges()
        {
            // One load argument is reused for every row during enumeration. Init fills its context
            // fields, so Init must run before enumerating.
            moLoadArgument = new CLoadFromDataset();
            moUserPrivilege = new CUserPrivilege();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }

        /// <summary>
        /// Search for an element on Dictionary based on Key
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            // Loads on first use, then hands the row table to the helper together with the key,
            // with errors ignored.
            if (! mbDatasetLoaded) Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsAccessLevel, ErrorModeEnum.IgnoreAndContinue);
        }


        /// <summary>
        /// Search for a element based on Key
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            if (! mbDatasetLoaded) Load();
            // The helper fills the %0 placeholder with the key. Matching is against the
            // PrivilegeID column.
            return moddmsHelper.CheckIfObjectExists("PrivilegeID = %0", psIndexKey, mrsAccessLevel, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// The key is a zero-based row position. The result is null when no table was loaded or the
        /// position is past the end. For example, with 3 rows, index 3 gives 3 &lt; 4 and returns
        /// null.
        /// </summary>
        public CUserPrivilege Item(int piIndexKey)
        {
            CLoadFromDataset  loArgument = new CLoadFromDataset();

            if (!this.mbDatasetLoaded)
            {
                this.Load();
            }
            if (this.mrsAccessLevel == null)
            {
                return  null;
            }
            if (this.mrsAccessLevel.Rows.Count < piIndexKey + 1)
            {
                return  null;
            }
            System.Data.DataRow  loFields = this.mrsAccessLevel.Rows[piIndexKey];
            loArgument.PersistContext = this.moPersistCtx;
            loArgument.Cache = this.mbCacheObject;
            loArgument.ObjectSpaceID = this.msObjectSpaceID;
            loArgument.Fields = loFields;
            // A new object is built on each call, so changing the result does not affect the
            // collection or later calls.
            CUserPrivilege temp_CUserPrivilege = new CUserPrivilege();
            ((ISerializable)temp_CUserPrivilege).Deserialize(loArgument);
            return  temp_CUserPrivilege;
        }

        /// <summary>
        /// Access an item based on Key
        /// </summary>
        public CUserPrivilege Item(string psIndexKey)
        {

            ISerializable loObj = null;
            CLoadFromDataset loArgument = null;
            DataRow[] lrsModel;

            if (this.mbDatasetLoaded == false)
                this.Load();

            if (mrsAccessLevel != null && this.mrsAccessLevel.Rows.Count > 0)
            {
                // The key is quoted into a DataTable.Select expression and converted to the
                // column's type. Only the first matching row is used.
                lrsModel = this.mrsAccessLevel.Select("PrivilegeID = '" + psIndexKey.Replace("'", "''") + "'");
                if (lrsModel != null && lrsModel.Length > 0)
                {
                    loArgument = new CLoadFromDataset();
                    loObj = new CUserPrivilege();
                    loArgument.PersistContext = this.moPersistCtx;
                    loArgument.Cache = this.mbCacheObject;
                    loArgument.ObjectSpaceID = this.msObjectSpaceID;
                    loArgument.Fields = lrsModel[0];
                    loObj.Deserialize(loArgument);
                }
            }
            // Stays null when nothing was loaded or no row matched.
            return (CUserPrivilege)loObj;
        }

        /// <summary>
        /// Access an item based on PrivilegeGroupID
        /// This function is dispatched as a hook function for information of 
        /// each group privlege to tabs, called whenever tabular function uses ACLPrivilege 
        /// function to evaluate Edit/Update privilege
        /// </summary>
        public CUserPrivilege GetPrivilegeByGroup(PrivilegeGroupEnum pePrivilegeGroup)
        {
            return GetPrivilegeByGroup((int)pePrivilegeGroup);
        }

        public CUserPrivilege GetPrivilegeByGroup(int plPrivilegeGroupID)
        {

            // Selects rows by privilege group and deserializes the first one. For group 53 with
            // more than one match, rows with a PrivilegeAccessLevel value are preferred, and the
            // code falls back to all rows of that group when that narrower select finds none.
            ISerializable loObj = null;
            CLoadFromDataset loArgument = null;
            DataRow[] lrsModel;

            if (this.mbDatasetLoaded == false)
                this.Load();

            // Unlike Item, this does not check the table for null, so the filter must have
            // produced a table before this is called.
            if (this.mrsAccessLevel.Rows.Count > 0)
            {
                lrsModel = mrsAccessLevel.Select("PrivilegeGroupID = " + plPrivilegeGroupID.ToString());
                if (lrsModel.Length > 0)
                {
                    if (plPrivilegeGroupID == 53) //RegDate.
                    {
                        if (lrsModel.Length > 1)//We have the issue (Bug #1662) because of 'New' Privilege Id where the regular Id is overriden (only for Search Privilege Group)
                        {
                            lrsModel = mrsAccessLevel.Select("PrivilegeGroupID = " + plPrivilegeGroupID.ToString() + " AND PrivilegeAccessLevel IS NOT NULL ");
                            if (lrsModel.Length == 0)
                                lrsModel = mrsAccessLevel.Select("PrivilegeGroupID = " + plPrivilegeGroupID.ToString());
                        }
                    }
                    if (lrsModel.Length > 0)
                    {
                        loArgument = new CLoadFromDataset();
                        loObj = new CUserPrivilege();
                        loArgument.Cache = this.mbCacheObject;
                        loArgument.ObjectSpaceID = this.msObjectSpaceID;
                        loArgument.PersistContext = this.moPersistCtx;
                        loArgument.Fields = lrsModel[0];
                        loObj.Deserialize(loArgument);
                    }
                }
            }
            // Returns null when the group has no rows.
            return (CUserPrivilege)loObj;
        }


        #endregion



        public int Count
        {
            get
            {
                // Reflects the row count from the last successful Load. It is 0 while no query
                // result exists, and in that case every read retries Load.
                if (this.mbDatasetLoaded == false)
                    this.Load();

                return this.mObjCount;
            }
        }




        #region IEnumerator implementations
        object System.Collections.IEnumerator.Current
        {
            get
            {
                // A cursor of -1 marks the end of the rows or an empty table, so Current gives
                // null there.
                if (this.miIndex == -1)
                {
                    return null;
                }

                return this.moUserPrivilege;
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            // Once the end has been reached, this keeps returning false until Reset.
            if (this.miIndex == -1)
            {
                return false;
            }

            // The row at the cursor is placed in the shared load argument and deserialized into the
            // shared privilege object, then the cursor advances. With 2 rows after Reset
            // (cursor 0): row 0 loads and the cursor becomes 1 (true); row 1 loads and it becomes
            // 2 (true); then 2 < 3, so the cursor becomes -1 (false).
            if ((this.mrsAccessLevel != null) && this.mrsAccessLevel.Rows.Count >= this.miIndex + 1)
            {
                this.moLoadArgument.Fields = mrsAccessLevel.Rows[miIndex];
                this.moUserPrivilege.Deserialize(this.moLoadArgument);
                this.miIndex += 1;
            }
            else
            {
                this.miIndex = -1;
            }

            return (this.miIndex == -1) ? (false) : (true);
        }

        void System.Collections.IEnumerator.Reset()
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            // An empty or missing table sets the cursor to -1, so the first MoveNext already
            // reports the end.
            this.miIndex = (mrsAccessLevel != null && this.mrsAccessLevel.Rows.Count > 0) ? 0 : -1;
        }
        #endregion

        #region IEnumerable implementation
        /// <summary>
        /// This function returns an implementation of IEnumerate 
        /// for enumerating, this class implements it
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (this.mbDatasetLoaded == false)
                this.Load();

            //point to first element
            ((System.Collections.IEnumerator)this).Reset();
            // Returns the collection itself, so nested or parallel foreach loops share and disturb
            // the same cursor.
            return this;
        }
        #endregion

        #region IObjectRepository implementation

        /// <summary>
        /// Search criteria
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            get
            {
                return (this.moQuery);
            }
            set
            {
                if (this.moQuery != null)
                {
                    this.moQuery = null;
                }

                // Replacing the query does not clear the loaded flag, so a new filter set after
                // the first load is not executed.
                this.moQuery = value;
            }
        }

        /// <summary>
        ///  Init function set to initialize the reference variable
        /// </summary>
        /// <param name="piReferenceID">Reference variable that we are using for expanding the collection</param>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            // Stores the context and options used by later loads and copies them into the reused
            // enumeration argument.
            this.moPersistCtx = poPersistContext;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;

            this.msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
            moLoadArgument.PersistContext = moPersistCtx;
        }

        #endregion

        /// <summary>
        /// Without a query, the table stays as it was (null at first), so mbDatasetLoaded remains
        /// false and every data access calls Load again. The return value is always true.
        /// </summary>
        private bool Load()
        {
            //run the query, if that is set
            if (this.moQuery != null)
            {
                this.mrsAccessLevel = this.moPersistCtx.Execute(this.moQuery);
            }

            if (this.mrsAccessLevel != null)
            {
                this.mObjCount = this.mrsAccessLevel.Rows.Count;
                this.mbDatasetLoaded = true;
            }
            else
            {
                this.mbDatasetLoaded = false;
                this.mObjCount = 0;
            }

            return true;
        }

        #region "Private members"
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        private bool mbDatasetLoaded;
        private int miIndex;
        private DataTable mrsAccessLevel;

        #endregion

        #region IEntityIterator Members

        int IEntityIterator.Count
        {
            get { return this.Count; }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            // Returns the privilege object created in the constructor, holding the row last loaded
            // by the cursor.
            return (IEntity)this.moUserPrivilege;
        }

        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Positions on the first row: Reset sets the cursor, and MoveNext loads row 0 and leaves
        /// the cursor at 1.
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
        /// Moves the cursor forward by n-1, and MoveNext then loads that row and advances once
        /// more. With row 0 current (cursor 1), Skip(3) sets the cursor to 3, loads row 3 and
        /// leaves the cursor at 4. A count of zero or less does nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && this.miIndex != -1)
            {
                this.miIndex = this.miIndex + piSkipCount - 1;
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }

        #endregion
    }


}
