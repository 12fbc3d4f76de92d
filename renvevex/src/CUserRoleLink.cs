/*
 * Persists one user-to-role link as a row of tblUserRoleLink. An instance is either filled by Load
 * from a query row or a replica row, or created new with UserID and RoleID set and then saved with
 * Insert. Insert and Delete each run inside a transaction on the persistence context. Insert
 * either generates an unused ID or keeps the replica's ID and created date. Delete removes the row
 * and writes a replication log entry unless the object was loaded from a replica. Status goes from
 * osNotInitialized to osInitialized after Load or Insert, and to osDeleted after Delete. Update
 * does nothing.
 */
using System;
using System.Linq;
using dmsHelper;
using System.Data;

namespace renvevex
{
    #region CUserRoleLink Class

    /// <summary>
    /// This class is used by CUserRoleLinks collection to represent roles the link object
    /// </summary>
    internal class CUserRoleLink : IPersistData
    {

        /// <summary>
        /// Only efIsDirty is set in this class. A replica load can set any bits through its
        /// EditMask.
        /// </summary>
        [FlagsAttribute]
        private enum UserRoleObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 0x01,
            etLabelChanged = 0x02
        }

        [FlagsAttribute]
        private enum UserRoleObjValidateFlags
        {
            vfNotSet = 0,
            vfValidateValue = 0x01,
            vfValidateLabel = 0x02
        }


        /// <summary>
        /// Standard constuctor
        /// </summary>
        public CUserRoleLink()
        {
            this.mlOID = 0;
            this.mlUserID = 0;
            this.mlRoleID = 0;
            // osNotInitialized is the only status in which the RoleID and UserID setters accept
            // values.
            this.meObjectStatus = ObjectStatus.osNotInitialized;
        }


        #region Get/Set public interface

        /// <summary>
        ///  Definition of object (table) ID in master database
        /// </summary>
        public int OID
        {
            get
            {
                return this.mlOID;
            }
        }

        /// <summary>
        /// The role identification this object is refering to
        /// </summary>
        public int RoleID
        {
            get
            {
                return this.mlRoleID;
            }
            // The setter only stores a value and marks the object dirty while it is uninitialized.
            // Afterwards, assignments are silently ignored.
            set
            {
                //you can set this value before commit the value
                //this will change the value in memory, not the database value until explicity
                //Commit is called. Note that Commit and Rollback are only applicable with
                //transaction mechanism provided in master database
                if (this.meObjectStatus == ObjectStatus.osNotInitialized)
                {
                    this.mlRoleID = value;
                    this.meEditFlag = this.meEditFlag|UserRoleObjEditFlags.efIsDirty;
                }
            }
        }

        /// <summary>
        ///  The user identification this object is refering to
        /// </summary>
        public int UserID
        {
            get
            {
                return this.mlUserID;
            }
            // Follows the same rule as RoleID: values are accepted only before Load or Insert.
            set
            {
                //you can set this value before commit the value
                //this will change the value in memory, not the database value until explicity
                //Commit is called. Note that Commit and Rollback are only applicable with
                //transaction mechanism provided in master database
                if (this.meObjectStatus == ObjectStatus.osNotInitialized)
                {
                    this.mlUserID = value;
                    this.meEditFlag = this.meEditFlag|UserRoleObjEditFlags.efIsDirty;
                }
            }
        }
        #endregion
        #region IPersistData implementation

        string IPersistData.ID
        {
            get
            {
                // The link's row ID as text; it is 0 until Load or Insert.
                return this.mlOID.ToString();
            }

        }

        int IPersistData.IsDirty
        {
            get
            {
                // Returns -1 when dirty and 0 when clean, as integer flags rather than bool.
                if ((this.meEditFlag & UserRoleObjEditFlags.efIsDirty) == UserRoleObjEditFlags.efIsDirty)
                    return -1;

                return 0;
            }
        }

        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return this.moPersistCtx;
            }
            set
            {
                this.moPersistCtx = value;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get
            {
                return this.meObjectStatus;
            }
        }

        /// <summary>
        /// Clears every edit flag, including any bits copied from a replica's EditMask.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            //make it non dirty
            this.meEditFlag = UserRoleObjEditFlags.efNoChange;;
        }

        /// <summary>
        /// A dataset row gives the role from RoleID and copies the cache flag and object space. It
        /// clears the replica mark and does not change the edit flags.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loLoadArg = (CLoadFromDataset)poArgument;
                System.Data.DataRow loFields = loLoadArg.Fields;

                this.mlOID = Convert.ToInt32(loFields["UserRoleLinkID"]);

                this.mlUserID = Convert.ToInt32(loFields["UserID"]);
                this.mlRoleID = Convert.ToInt32(loFields["RoleID"]);
                this.mtCreatedDate = Convert.ToDateTime(loFields["CreatedDate"]);
                this.mtModifiedDate = Convert.ToDateTime(loFields["ModifiedDate"]);

                this.mbCacheInfo = loLoadArg.Cache;
                this.msObjectSpaceID = loLoadArg.ObjectSpaceID;
                this.meObjectStatus = ObjectStatus.osInitialized;

                this.mbIsReplica = false;

            }
            else if (poArgument is CLoadFromReplica) 
            {
                CLoadFromReplica loLoadArg = (CLoadFromReplica)poArgument;
                System.Data.DataRow loFields = loLoadArg.Fields;

                this.mlOID = Convert.ToInt32(loFields["UserRoleLinkID"]);

                this.mlUserID = Convert.ToInt32(loFields["UserID"]);
                // A replica row gives the role from its GroupID column and the edit flags from
                // EditMask. It marks the object as a replica, so the next Insert or Delete reuses
                // the ID and skips the replication log.
                this.mlRoleID = Convert.ToInt32(loFields["GroupID"]);
                this.mtCreatedDate = Convert.ToDateTime(loFields["CreatedDate"]);
                this.mtModifiedDate = Convert.ToDateTime(loFields["ModifiedDate"]);

                this.meEditFlag = (UserRoleObjEditFlags)loLoadArg.EditMask;
                this.meObjectStatus = ObjectStatus.osInitialized;
                this.mbIsReplica = true;
            }
            
        }

        void IPersistData.Delete()
        {
            // The row is deleted by OID, so the object must have been loaded or inserted first.
            this.moPersistCtx.BeginTrans();
            try
            {

            CPassThroughQuery loDeleteQuery = new CPassThroughQuery();
            //delete access list objects that comes with this object
            loDeleteQuery.SQL = "DELETE FROM tblUserRoleLink WHERE UserRoleLinkID = "
                + this.mlOID.ToString();

            this.moPersistCtx.ExecuteNonQuery(loDeleteQuery);

            // The replica mark is used up once: a replica delete writes no log entry and clears
            // the mark. Otherwise the delete is logged with the current time and edit flags.
            if (this.mbIsReplica)
            {
                this.mbIsReplica = false;
            }
            else
            {
                modAuditTrail.UpdateReplicationLog(this.moPersistCtx, (int)EntityTypeCodeEnum.idmSubscriberToGroup, this.mlOID.ToString(), (int)ActionCodeEnum.idmDelete, DateTime.Now, (int)this.meEditFlag);
            }
            }
            catch
            {
                this.moPersistCtx.EndTrans();
                throw;
            }

            this.moPersistCtx.EndTrans();
            // The status becomes deleted, and the setters keep rejecting values.
            this.meObjectStatus = ObjectStatus.osDeleted;
        }

        void IPersistData.Insert(bool pbValidate)
        {

            string lsOID = String.Empty;
            CPassThroughQuery loInsertQuery = null;
            DateTime ldCreateDate = DateTime.FromOADate(0);

            //begin a transaction
            this.moPersistCtx.BeginTrans();
            try
            {

            // The transaction is already open when validation runs. On a failed validation it is
            // ended and the method returns with status and flags unchanged.
            if (pbValidate)
            {
                if ( ! ((IPersistData)this).Validate())
                {
                    this.moPersistCtx.EndTrans();
                    return;
                }
            }

            //generate new auto id if the replica is not set
            if (! this.mbIsReplica)
            {
                //make the ID unique
                //by generating a new one, (hoping that the ID will not be colliding with any new ID)
                CAutoValueGenerator loNextValue = new CAutoValueGenerator();

                loInsertQuery = new CPassThroughQuery();

                // Draws IDs until one is not yet used in tblUserRoleLink. An absent row makes
                // ExecuteScalar return the default "0". For example, if "17" exists, the query
                // gives 1 and the loop tries again; if "18" is free, it gives 0 and the loop ends.
                do 
                {
                    lsOID = loNextValue.GetNextID(this.moPersistCtx, (int)EntityTypeCodeEnum.idmSubscriberToGroup);
                    loInsertQuery.SQL = " SELECT 1 FROM tblUserRoleLink WHERE UserRoleLinkID = " + lsOID;
                } while (Convert.ToInt32(this.moPersistCtx.ExecuteScalar(loInsertQuery, "0")) == 1);
                
                ldCreateDate = DateTime.Now;
            }
            else
            {
                lsOID = this.mlOID.ToString();
                ldCreateDate = this.mtCreatedDate;

            }


            //insert the stuff you insert (don't pass on the model, we will have side effects)
            loInsertQuery = new CPassThroughQuery();
            // All values are built into the SQL as numbers and database date literals. CreatedDate
            // and ModifiedDate both get the same timestamp.
            loInsertQuery.SQL = "INSERT INTO tblUserRoleLink (UserRoleLinkID,RoleID,UserID,CreatedDate,ModifiedDate) VALUES (";

            loInsertQuery.SQL = loInsertQuery.SQL + lsOID;
            loInsertQuery.SQL = loInsertQuery.SQL + "," + this.mlRoleID.ToString();
            loInsertQuery.SQL = loInsertQuery.SQL + "," + this.mlUserID.ToString();
            loInsertQuery.SQL = loInsertQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(ldCreateDate);
            loInsertQuery.SQL = loInsertQuery.SQL + "," + moPersistCtx.Adaptor().DBDateTime(ldCreateDate);
            loInsertQuery.SQL = loInsertQuery.SQL + ")";

            this.moPersistCtx.ExecuteNonQuery(loInsertQuery);
            }
            catch
            {
                this.moPersistCtx.EndTrans();
                throw;
            }

            // A new row keeps its generated ID and timestamps. A replica insert only clears the
            // replica mark, so a later Delete will write to the log.
            if (this.mbIsReplica == false)
            {
                this.mlOID = Convert.ToInt32(lsOID);
                this.mtCreatedDate = ldCreateDate;
                this.mtModifiedDate = ldCreateDate;
            }
            else
            {
                this.mbIsReplica = false;
            }

            //set the status to clean after insert (as it resides in database now)
            this.moPersistCtx.EndTrans();

            ((IPersistData)this).ResetDirty();
            // After a successful insert, the object is clean and initialized, so its setters no
            // longer accept values.
            this.meObjectStatus = ObjectStatus.osInitialized;
        }

        /// <summary>
        /// Does nothing, so a loaded link's user or role is never written back from here.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {

        }

        /// <summary>
        /// Validation before a insert is run. Validation is bypassed when
        /// the object is qeried from replication log.
        /// </summary>
        /// <returns>True when validation passes</returns>
        bool IPersistData.Validate()
        {
            //make sure this is unique before any other step (form other user of this machine)
            CPassThroughQuery loSelectQuery = new CPassThroughQuery();
            string lsUserName;
            string lsRoleName = string.Empty;

            //check whether user exists
            loSelectQuery.SQL = "SELECT UserName FROM tblUsers WHERE UserID = " + this.mlUserID.ToString();
            // An empty or missing UserName both count as an unknown user, because the scalar
            // default is an empty string.
            lsUserName = this.moPersistCtx.ExecuteScalar(loSelectQuery, "").ToString();
            if (string.IsNullOrEmpty(lsUserName))
            {
                modErrorHandling.RaiseError((int)IDMException.ErrorIDEnum.idmError_ObjectNotFound, "CUserRoleLink:IPersistData_Validate");
                return false;
            }



            //check whether the role exists
            loSelectQuery.SQL = "SELECT RoleName FROM tblRoles WHERE RoleID = " + this.mlRoleID.ToString();
            lsRoleName = this.moPersistCtx.ExecuteScalar(loSelectQuery, "").ToString();

            if (lsRoleName.Length == 0)
            {
                modErrorHandling.RaiseError((int)IDMException.ErrorIDEnum.idmError_InvalidSecurityPrincipal, "CUserRoleLink:IPersistData_Validate");
                return false;
            }


            //check whether the user has the role already - NO NEED for the Do While Statement in Access98
            loSelectQuery.SQL = "SELECT COUNT(*) FROM tblUserRoleLink WHERE UserID = " + mlUserID.ToString() +
                " AND RoleID = " + mlRoleID.ToString();
            if (Convert.ToInt32(this.moPersistCtx.ExecuteScalar(loSelectQuery, "0")) != 0)
            {
                modErrorHandling.RaiseError((int)IDMException.ErrorIDEnum.idmError_UserAlreadyHasRole, "CUserRoleLink:IPersistData_Validate", lsUserName, lsRoleName);
                return false;
            }

            return true;
        }
        #endregion


        #region "Private members"


        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;
        private ObjectStatus meObjectStatus;
        private UserRoleObjEditFlags meEditFlag;
        private int mlOID;
        private int mlRoleID;
        private int mlUserID;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// OLE Automation date zero marks "not set" until Load or Insert gives real dates.
        /// </summary>
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);
        /// <summary>
        /// Set only by a replica load. Insert and Delete read it and then clear it.
        /// </summary>
        private bool mbIsReplica;

        #endregion //private members


    }


    #endregion
}
