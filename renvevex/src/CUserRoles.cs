/*
 * Wraps the result table of a user's role query as a lazily loaded collection, following the same
 * pattern as the privilege collection. The caller sets Filter and calls Init. The first data
 * access runs Load once and keeps the table and its count. Lookups by position, RoleID or role
 * name each return a new CUserRole built from the first matching row. Enumeration instead
 * deserializes every row into the single moUserRole object owned by the collection, and Current
 * returns that object. GetString joins all RoleID values with commas.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Class for getting role list. Used as Collection object in modGlobVars
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CUserRoles : IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {

        /// <summary>
        /// Holds the idms.ISerializable constructed from CUserRole
        /// </summary>
        private ISerializable moUserRole;
        /// <summary>
        /// Set by Init and copied into the load arguments built by Item.
        /// </summary>
        private string msObjectSpaceID = string.Empty;

        #region public interface functions

        public CUserRoles()
        {
            this.moLoadArgument = new CLoadFromDataset();
            // Shared object that MoveNext overwrites row by row. A reference kept from Current
            // changes as the enumeration continues.
            this.moUserRole = new CUserRole();
            this.mObjCount = 0;
            this.mbDatasetLoaded = false;
            this.miIndex = 0;
        }

        /// <summary>
        /// Search for an element on Dictionary based on Key
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                Load();
            // Loads on first use, then hands the key and table to the helper with errors ignored.
            return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsUserRole, ErrorModeEnum.IgnoreAndContinue);
        }


        /// <summary>
        /// Search for a element based on Key
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            if (this.mbDatasetLoaded == false)
                Load();
            // The helper fills the %0 placeholder, and matching is against the RoleID column.
            return moddmsHelper.CheckIfObjectExists("RoleID = %0", psIndexKey, this.mrsUserRole, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// The key is a zero-based row position. The result is null when there is no table or the
        /// position is past the last row; for example, 2 rows and index 2 give null.
        /// </summary>
        public CUserRole Item(int piIndexKey)
        {
            CLoadFromDataset loArgument = new CLoadFromDataset();

            if (! this.mbDatasetLoaded)
            {
                Load();
            }
            if (this.mrsUserRole == null)
            {
                return null;
            }
            if (this.mrsUserRole.Rows.Count < piIndexKey + 1)
            {
                return null;
            }

            DataRow loFields = this.mrsUserRole.Rows[piIndexKey];
            loArgument.PersistContext = this.moPersistCtx;
            loArgument.Cache = this.mbCacheObject;
            loArgument.ObjectSpaceID = this.msObjectSpaceID;
            loArgument.Fields = loFields;

            CUserRole loTypedObj = new CUserRole();
            ((ISerializable)loTypedObj).Deserialize(loArgument);

            return loTypedObj;
        }


        /// <summary>
        /// Access an item based on Key
        /// </summary>
        public CUserRole Item(string psIndexKey)
        {

            ISerializable  loObj = null;
            CLoadFromDataset loArgument = null;
            DataRow[] lrsModel;

            if (this.mbDatasetLoaded == false)
                Load();

            if (this.mrsUserRole != null && this.mrsUserRole.Rows.Count > 0)
            {
                // The key is quoted into the Select expression and converted to the column's type.
                // Only the first match is used, and the result is null when there is none.
                lrsModel = this.mrsUserRole.Select("RoleID = '" + psIndexKey.Replace("'", "''") + "'");
                if (lrsModel != null && lrsModel.Length > 0)
                {
                    loArgument = new CLoadFromDataset();
                    loObj = new CUserRole();
                    loArgument.PersistContext = this.moPersistCtx;
                    loArgument.Cache = this.mbCacheObject;
                    loArgument.ObjectSpaceID = this.msObjectSpaceID;
                    loArgument.Fields = lrsModel[0];
                    loObj.Deserialize(loArgument);
                }
            }
            return (CUserRole)loObj;
        }

        /// <summary>
        /// Matches on the RoleIDName column and returns the first matching row as a new role, or
        /// null. No persist context is passed; CUserRole only reads the row fields.
        /// </summary>
        public CUserRole GetUserRoleByName(string psRoleName)
        {

            ISerializable loObj = null;
            CLoadFromDataset loArgument = null;
            DataRow[] lrsModel;

            if (this.mbDatasetLoaded == false)
                Load();

            if (this.mrsUserRole != null && this.mrsUserRole.Rows.Count > 0)
            {
                // Single quotes are doubled so the name stays one string literal; O'Neil becomes
                // 'O''Neil'. A null name is treated as empty.
                lrsModel = this.mrsUserRole.Select("RoleIDName = '" + (psRoleName ?? string.Empty).Replace("'", "''") + "'");
                if (lrsModel.Length > 0)
                {
                    loArgument = new CLoadFromDataset();
                    loObj = new CUserRole();
                    loArgument.Cache = this.mbCacheObject;
                    loArgument.ObjectSpaceID = this.msObjectSpaceID;
                    loArgument.Fields = lrsModel[0];
                    loObj.Deserialize(loArgument);
                }
            }
            return (CUserRole)loObj;
        }



        #endregion



        public int Count
        {
            get
            {
                // This is 0 while no query result exists, and every read then tries Load again.
                if (this.mbDatasetLoaded == false)
                    Load();

                return this.mObjCount;
            }
        }

        #region IEnumerable implementation
        /// <summary>
        /// This function returns an implementation of IEnumerate 
        /// for enumerating, this class implements it
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (this.mbDatasetLoaded == false)
                Load();

            //point to first element
            ((System.Collections.IEnumerator)this).Reset();
            // Returns the collection itself, so concurrent foreach loops share one cursor.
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

                // Setting a new filter does not clear the loaded flag, so it is not executed once
                // data has been loaded.
                this.moQuery = value;
            }
        }

        /// <summary>
        ///  Init function set to initialize the reference variable
        /// </summary>
        /// <param name="piReferenceID">Reference variable that we are using for expanding the collection</param>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;

            // Only the cache flag and object space go into the reused enumeration argument.
            // CUserRole reads just the row, so no context is needed there.
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        #endregion


        /// <summary>
        ///  Returns the role IDs of the collection as a comma separated list
        /// </summary>
        public string GetString()
        {

            string lsValue = string.Empty;


            if (this.mbDatasetLoaded == false)
                Load();

            //value gets initialized, based on the query set
            lsValue = string.Empty;

            // Each RoleID is prefixed with a comma and the leading comma is removed at the end.
            // For example, rows with 3 and 7 give ",3,7" and then "3,7". An empty table gives an
            // empty string.
            if (this.mrsUserRole != null && this.mrsUserRole.Rows.Count > 0)
            {
                foreach (DataRow loDataRow in this.mrsUserRole.Rows)
                {
                    lsValue = lsValue + "," + Convert.ToString(loDataRow["RoleID"]);
                }

                lsValue = lsValue.Substring(1); //remove the comama
            }
            return lsValue;
        }

        /// <summary>
        /// Without a query, the table stays null and the loaded flag stays false, so every access
        /// retries. The result is always true.
        /// </summary>
        private bool Load()
        {
            //run the query, if that is set
            if (this.moQuery != null)
            {
                this.mrsUserRole = this.moPersistCtx.Execute(this.moQuery);
            }

            if (this.mrsUserRole != null)
            {
                this.mObjCount = this.mrsUserRole.Rows.Count;
                this.mbDatasetLoaded = true;
            }
            else
            {
                this.mbDatasetLoaded = false;
                this.mObjCount = 0;
            }

            return true;
        }

        #region IEnumerator implementations
        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (this.miIndex == -1)
                {
                    return null;
                }

                return this.moUserRole;
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            if (this.miIndex == -1)
            {
                // After the end is reached, false is returned until Reset.
                return false;
            }

            if ((this.mrsUserRole != null) && this.mrsUserRole.Rows.Count >= this.miIndex + 1)
            {
                // The row at the cursor is written into the shared moUserRole, then the cursor
                // advances. Once past the last row, the cursor becomes -1 and MoveNext returns
                // false.
                this.moLoadArgument.Fields = mrsUserRole.Rows[miIndex];
                this.moUserRole.Deserialize(this.moLoadArgument);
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
                Load();

            // An empty or missing table sets the cursor to -1, so enumeration ends at once.
            this.miIndex = (this.mrsUserRole != null && this.mrsUserRole.Rows.Count > 0) ? 0 : -1;
        }
        #endregion


        #region "Private members"
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum  meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        private bool mbDatasetLoaded;
        private int miIndex;
        private DataTable mrsUserRole;
        #endregion

    }

}
