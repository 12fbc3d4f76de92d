/*
 * Represents one access-control entry that links a security label to a principal with a permission
 * bit mask, and stores it in tblSecurityLabelAce. An entry gets its data in one of two ways: it is
 * loaded from a query row or a replicated row, or it is bound to a label and given a principal and
 * mask through PrincipalAccess. It is then saved with Insert, Update or Delete. Each save opens a
 * transaction on the persist context, validates new entries, runs one SQL statement and, unless
 * the entry came from a replica, writes a replication log entry. The mask last read or written is
 * kept apart from the live mask on PrincipalAccess, and comparing the two tells whether there are
 * unsaved changes.
 */
using System;
using dmsHelper;

namespace renvevex
{

    public class CSecurityLabelAce : IPersistData, IEntity
    {
        // implements IPersistData interface
        #region IPersistData

        private IPersistContext moPersistCtx;
        /// <summary>
        /// Starts at 0, and the constructor sets it to osNew. Dataset loads, replica loads and a
        /// successful Insert set it to osExisting, and a successful Delete sets it to osDeleted.
        /// </summary>
        ObjectStatus meObjectStatus = 0;
        [Flags]
        private enum EditObjFlags
        {
            efNoChange = 0,
            efIsDirty = 1
        }
        /// <summary>
        /// Written only by ResetDirty and by a replica load. Its integer value goes to every
        /// replication log call, and IsDirty does not read it.
        /// </summary>
        EditObjFlags meEditFlag;
        /// <summary>
        /// The mask as last read from the database or last saved. IsDirty compares it with the live
        /// mask on PrincipalAccess, and a successful Insert or Update copies the live mask here.
        /// </summary>
        int miPermissionBitMask ;
        public int OID
        {
            get { return this.miOID; }
        }
        int miOID = 0;
        CAce moPrincipalAccess;
        public CAce PrincipalAccess
        {
            get { return moPrincipalAccess; }
        }
        /// <summary>
        /// Holds the label only as a proxy with ID, name and type code, so loading an entry does
        /// not load the label. Validate resolves the label through GetEntity.
        /// </summary>
        CEntityProxy moSecurityLabelProxy;
        public IEntity SecurityLabel
        {
            get { return moSecurityLabelProxy; }
        }

        int IEntity.EntityID
        {
            get { return this.miOID; }
        }

        string IEntity.EntityIDName
        {
            get { return string.Empty; }
        }

        int IEntity.EntityTypeCode
        {
            // The same number is passed to the ID generator and to every replication log call
            // below, so all of these must change together.
            get { return 42; }
        }

        string IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }

        int IEntity.MajorVersion
        {
            get { return 0; }
        }

        int IEntity.MinorVersion
        {
            get { return 0; }
        }

        string IPersistData.ID
        {
            get { return this.miOID.ToString(); }
        }
        int IPersistData.IsDirty
        {
            // Returns -1 for dirty and 0 for clean, and a new entry is always dirty. Example: an
            // entry loaded with mask 5 whose PrincipalAccess mask is then set to 7 returns -1.
            // After Update succeeds it stores 7, and this returns 0.
            get
            {
                if (this.meObjectStatus == ObjectStatus.osNew)
                    return -1;

                if ((this.meObjectStatus == ObjectStatus.osExisting || this.meObjectStatus == ObjectStatus.osReplica))
                {
                    if (this.miPermissionBitMask != (int)this.moPrincipalAccess.PermissionBitMask)
                        return -1;
                }

                return 0;
            }
        }
        IPersistContext IPersistData.PersistContext
        {
            get { return this.moPersistCtx; }
            set { this.moPersistCtx = value; }
        }

        ObjectStatus IPersistData.Status
        {
            get { return this.meObjectStatus; }
        }

        #endregion //IPersistData
        /// <summary>
        /// Set only by a replica load. While it is true, Insert reuses the loaded ID and
        /// CreatedDate, Update reuses ModifiedDate, and no replication log entry is written. Each
        /// successful save clears it, so later saves of the same object are logged.
        /// </summary>
        private bool mbIsReplica = false;

        #region Property Generator

        private string msObjectSpaceID = string.Empty;
        #endregion
        /// <summary>
        /// Both dates stay at FromOADate(0) until a dataset or replica load, or a successful
        /// non-replica save, fills them.
        /// </summary>
        System.DateTime mtCreatedDate = System.DateTime.FromOADate(0);
        System.DateTime mtModifiedDate = System.DateTime.FromOADate(0);

        /// <summary>
        /// A new entry starts with an empty CAce, OID 0 and status osNew. It needs a bound label
        /// and a principal on PrincipalAccess before Insert can pass Validate.
        /// </summary>
        public CSecurityLabelAce()
        {
            this.moPrincipalAccess = new CAce();
            this.miOID = 0;
            this.meObjectStatus = ObjectStatus.osNew;
        }
        // Binds the security label to this access entry.
        public void BindToSecurityLabel(IEntity poSecurityLabel)
        {
            // Binding does nothing once the entry is no longer new, so the label of a stored entry
            // cannot be changed here.
            if (this.meObjectStatus == ObjectStatus.osNew)
            {
                // A CEntityProxy is kept by reference and skips the status checks below.
                if (poSecurityLabel is CEntityProxy)
                {
                    moSecurityLabelProxy = (CEntityProxy)poSecurityLabel;
                    return;
                }

                if (poSecurityLabel != null)
                {
                    // Any other non-null entity must implement IPersistData, or this cast throws
                    // InvalidCastException. A label whose status is new or deleted is refused with
                    // an error, so only a stored label can be bound.
                    IPersistData oThisProject = (IPersistData)poSecurityLabel;

                    if (oThisProject.Status == ObjectStatus.osNew || oThisProject.Status == ObjectStatus.osDeleted)
                    {
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CSecurityLabelAce:BindToSecurityLabel");
                        return;
                    }

                    // A proxy already held is reused and refilled from the entity through
                    // Deserialize with a CLoadFromIEntity argument.
                    if (this.moSecurityLabelProxy == null)
                        this.moSecurityLabelProxy = new CEntityProxy();

                    CLoadFromIEntity loArgs = new CLoadFromIEntity();
                    loArgs.Entity = poSecurityLabel;
                    ((ISerializable)this.moSecurityLabelProxy).Deserialize(loArgs);
                }
                else
                    throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
            }
        }

        #region IPersistData

        /// <summary>
        /// Clears only the edit flag. IsDirty depends on the stored mask, which Insert and Update
        /// set separately.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            this.meEditFlag = EditObjFlags.efNoChange;
        }

        /// <summary>
        /// Handles three argument types, and any other type leaves the object unchanged. A dataset
        /// row fills every field, passes the same argument to the CAce and marks the entry
        /// existing. An ID argument sets only OID and the CAce. A replica row fills the same
        /// columns plus the edit flag but does not touch the CAce.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset loArgs = (CLoadFromDataset)poArgument;
                System.Data.DataRow rs = loArgs.Fields;

                // Convert.ToInt32 throws on DBNull, so AceID, SecurityLabelID and
                // PermissionBitMask must be non-null in the result set. The two date columns go
                // through Convert.ToDateTime in the same way.
                this.miOID = System.Convert.ToInt32(rs["AceID"]);
                if (this.moSecurityLabelProxy == null)
                    this.moSecurityLabelProxy = new CEntityProxy();

                this.moSecurityLabelProxy.EntityID = System.Convert.ToInt32(rs["SecurityLabelID"]);
                // A DBNull name becomes an empty string through ToString.
                this.moSecurityLabelProxy.EntityIDName = rs["SecurityLabelIDName"]==null?"":rs["SecurityLabelIDName"].ToString();
                this.moSecurityLabelProxy.EntityTypeCode = 30;
                this.miPermissionBitMask = System.Convert.ToInt32(rs["PermissionBitMask"]);
                this.mtCreatedDate = System.Convert.ToDateTime(rs["CreatedDate"]);
                this.mtModifiedDate = System.Convert.ToDateTime(rs["ModifiedDate"]);

                ((ISerializable)this.moPrincipalAccess).Deserialize(poArgument);

                // Status is set only after every column and the CAce have been read, so a
                // conversion failure above leaves the previous status in place.
                this.meObjectStatus = ObjectStatus.osExisting;
                this.mbIsReplica = false;
            }
            else if (poArgument is CLoadIDArg)
            {
                CLoadIDArg loArgs = (CLoadIDArg)poArgument;

                // deserialize the object's persistent state
                this.miOID = System.Convert.ToInt32(loArgs.ID);

                ((ISerializable)this.moPrincipalAccess).Deserialize(poArgument);
                // Returns without changing status, label or mask. Insert relies on this argument
                // type to refresh the CAce with the new ID.
                return;
            }
            else if (poArgument is CLoadFromReplica)
            {
                CLoadFromReplica loArgs = (CLoadFromReplica)poArgument;

                System.Data.DataRow rs = loArgs.Fields;

                this.miOID = System.Convert.ToInt32(rs["AceID"]);
                if (this.moSecurityLabelProxy == null)
                    this.moSecurityLabelProxy = new CEntityProxy();

                this.moSecurityLabelProxy.EntityID = System.Convert.ToInt32(rs["SecurityLabelID"]);
                // A replica row carries no label name, so the proxy name is left null.
                this.moSecurityLabelProxy.EntityIDName = null;
                this.moSecurityLabelProxy.EntityTypeCode = 30;
                this.miPermissionBitMask = System.Convert.ToInt32(rs["PermissionBitMask"]);
                this.mtCreatedDate = System.Convert.ToDateTime(rs["CreatedDate"]);
                this.mtModifiedDate = System.Convert.ToDateTime(rs["ModifiedDate"]);

                // The replica's edit mask replaces the local flag. A replica Delete passes it on
                // unchanged, while Insert and Update clear it through ResetDirty.
                this.meEditFlag = (CSecurityLabelAce.EditObjFlags)loArgs.EditMask;

                this.meObjectStatus = ObjectStatus.osExisting;
                this.mbIsReplica = true;
            }
        }

        #endregion //IPersistData

        #region Mutators
        /// <summary>
        /// Deletes by AceID in its own transaction and commits even when no row matched. In that
        /// case status and OID stay unchanged.
        /// </summary>
        public void Delete()
        {
            // 1. Execute the Query
            CPassThroughQuery loQry = new CPassThroughQuery();
            loQry.SQL = "DELETE FROM tblSecurityLabelAce WHERE AceID = " + this.miOID;
            // lock the db with a single user resource
            moPersistCtx.BeginTrans();
            try
            {
            if (this.moPersistCtx.ExecuteNonQuery(loQry) > 0)
            {
                // The log entry is written with the OID before it is cleared below, using
                // operation code 3, where Insert passes 1 and Update passes 2.
                if (this.mbIsReplica == false)
                    modAuditTrail.UpdateReplicationLog(this.moPersistCtx, 42, this.miOID.ToString(), 3, modDateTime.UTCNow(), (int)this.meEditFlag);
                else
                    this.mbIsReplica = false;

                this.meObjectStatus = ObjectStatus.osDeleted;

                // 2. Update the object state toDeleted and clear ID
                this.miOID = 0;
            }
            moPersistCtx.EndTrans(TransactionEnum.teCommit);
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollback);
                throw;
            }
        }

        /// <summary>
        /// Validation runs inside the transaction, so a failed check rolls back before an ID is
        /// drawn. A non-replica insert takes a fresh ID from CAutoValueGenerator and stamps
        /// CreatedDate and ModifiedDate with one UTC time. A replica insert reuses its loaded OID
        /// and writes its CreatedDate into both columns.
        /// </summary>
        public void Insert(bool pbValidate = true)
        {

            System.DateTime dtNow = System.DateTime.FromOADate(0);
            string newID = string.Empty;

            // lock the db with a single user resource
            moPersistCtx.BeginTrans();
            try
            {

            // 1. Data Integrity Check.
            if (pbValidate && !this.Validate())
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollback);
                return;
            }

            // 1.b Flag the permission bits
            int liMask = (int)this.moPrincipalAccess.PermissionBitMask;

            // Obtain a new id, date_created from the autoassigner. ModifiedDate = CreatedDate

            if (this.mbIsReplica == false)
            {
                CAutoValueGenerator loGenerator = new CAutoValueGenerator();
                newID = loGenerator.GetNextID(moPersistCtx, 42);
                dtNow = modDateTime.UTCNow();
            }
            else
            {
                newID = this.miOID.ToString();
                dtNow = this.mtCreatedDate;
            }

            // 2. Perform the Insert
            CPassThroughQuery loQry = new CPassThroughQuery();

            // Numeric values are appended as they are. The principal name and both dates are
            // formatted through the adaptor's DBStringW and DBDateTime.
            loQry.SQL = " INSERT INTO tblSecurityLabelAce (AceID,SecurityLabelID,PrincipalID,PrincipalIDName,PrincipalType,PermissionBitMask,CreatedDate,ModifiedDate) VALUES (";
            loQry.SQL = loQry.SQL + newID;

            // moSecurityLabelProxy must be set before Insert. When pbValidate is false nothing
            // checks it, and a null proxy throws NullReferenceException here.
            loQry.SQL = loQry.SQL + "," + this.moSecurityLabelProxy.EntityID;

            loQry.SQL = loQry.SQL + "," + this.moPrincipalAccess.SecurityPrincipal.ID;
            loQry.SQL = loQry.SQL + "," + this.moPersistCtx.Adaptor().DBStringW(this.moPrincipalAccess.SecurityPrincipal.Name, false, 255);
            loQry.SQL = loQry.SQL + "," + (int)this.moPrincipalAccess.SecurityPrincipal.PrincipalType;
            loQry.SQL = loQry.SQL + "," + liMask;

            loQry.SQL = loQry.SQL + "," + this.moPersistCtx.Adaptor().DBDateTime(dtNow);
            loQry.SQL = loQry.SQL + "," + this.moPersistCtx.Adaptor().DBDateTime(dtNow);

            loQry.SQL = loQry.SQL + ")";
            if (this.moPersistCtx.ExecuteNonQuery(loQry) > 0)
            {
                // Copying the live mask here, together with the status change below, makes IsDirty
                // return 0 right after a successful insert.
                this.miPermissionBitMask = (int)this.moPrincipalAccess.PermissionBitMask;

                if (this.mbIsReplica == false)
                {
                    // Only a non-replica insert adopts the generated ID and timestamp, because a
                    // replica already holds them from its load.
                    this.miOID = System.Convert.ToInt32(newID);
                    this.mtCreatedDate = dtNow;
                    this.mtModifiedDate = dtNow;

                    modAuditTrail.UpdateReplicationLog(this.moPersistCtx, 42, newID, 1, dtNow, (int)this.meEditFlag);
                }
                else
                    this.mbIsReplica =  false;

                this.meObjectStatus = ObjectStatus.osExisting;

                // 5. Update the DIRTY Flag, Reset the dirty flag            
                IPersistData oThisSec = this;
                oThisSec.ResetDirty();
                // Refreshes the CAce with a CLoadIDArg carrying the new OID, the same argument
                // type that Load forwards to the CAce.
                CLoadIDArg arg = new CLoadIDArg();
                arg.ID = System.Convert.ToString(this.miOID);
                ((ISerializable)this.moPrincipalAccess).Deserialize(arg);
            }
            // commit changes done so far
            this.moPersistCtx.EndTrans(TransactionEnum.teCommit);
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollback);
                throw;
            }
        }

        /// <summary>
        /// Writes only ModifiedDate and PermissionBitMask, so Update never changes the label or
        /// principal of a stored entry. A replica writes back the ModifiedDate it was loaded with
        /// instead of the current UTC time. Validate checks only new entries, so pbValidate has no
        /// effect once the entry is stored.
        /// </summary>
        public void Update(bool pbValidate)
        {

            System.DateTime dtNow = System.DateTime.FromOADate(0);

            moPersistCtx.BeginTrans();
            try
            {

            // 1. Data Integrity Check.
            if (pbValidate && !this.Validate())
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollback);
                return;
            }

            // 1.b Flag the permission bits
            int liMask = (int)this.moPrincipalAccess.PermissionBitMask;

            // 2.b Update modifiedDate
            if (this.mbIsReplica == false)
                dtNow = modDateTime.UTCNow();
            else
                dtNow = this.mtModifiedDate;

            // 3. Perform the Update

            CPassThroughQuery loQry = new CPassThroughQuery();

            loQry.SQL = " UPDATE tblSecurityLabelAce SET ";
            loQry.SQL = loQry.SQL + "ModifiedDate = " + this.moPersistCtx.Adaptor().DBDateTime(dtNow);
            loQry.SQL = loQry.SQL + ",PermissionBitMask = " + liMask;
            loQry.SQL = loQry.SQL + " WHERE AceID = " + miOID;

            // When no row matches, the stored mask, dates and edit flag stay as they were, and the
            // transaction is still committed.
            if (this.moPersistCtx.ExecuteNonQuery(loQry) > 0)
            {
                this.miPermissionBitMask = (int)this.moPrincipalAccess.PermissionBitMask;

                if (this.mbIsReplica == false)
                {
                    this.mtModifiedDate = dtNow;
                    modAuditTrail.UpdateReplicationLog(this.moPersistCtx, 42, miOID.ToString(), 2, dtNow, (int)this.meEditFlag);
                }
                else
                    this.mbIsReplica = false;

                // 5. Update the DIRTY Flag, Reset the dirty flag			
                IPersistData oThisProj = this;
                oThisProj.ResetDirty();
            }
            // Commit all changes done so far
            this.moPersistCtx.EndTrans(TransactionEnum.teCommit);
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollback);
                throw;
            }
        }

        /// <summary>
        /// Checks run only for new entries, and any other status returns true. Each failure raises
        /// its own error and returns false. The order is: no bound label, label not found, label
        /// deactivated, no principal, principal not found, and finally an existing entry with the
        /// same label, principal ID and principal type.
        /// </summary>
        public bool Validate()
        {
            if (this.meObjectStatus == ObjectStatus.osNew)
            {
                if (this.moSecurityLabelProxy == null)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SECURITYLABEL_NOTSET, "CSecurityLabelAce:IPersistData_Validate");
                    return false;
                }

                CEntityProxy loSecurityLabelProxy = this.moSecurityLabelProxy;

                CSecurityLabel loSecurityLabel = null;

                try
                {
                    // Any exception while resolving the label, including a failed cast of the
                    // context to IDB, is caught and treated as a label that was not found. The
                    // principal lookup below handles its CMasterDB cast the same way.
                    loSecurityLabel = (CSecurityLabel)loSecurityLabelProxy.GetEntity((IDB)moPersistCtx);
                }
                catch { }
                if (loSecurityLabel == null)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SECURITYLABEL_DOES_NOT_EXIST, "CSecurityLabelAce:IPersistData_Validate");
                    return false;
                }
                if (loSecurityLabel.Deactivated)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SECURITYLABEL_DEACTIVATED, "CSecurityLabelAce:IPersistData_Validate");
                    return false;
                }

                if (this.moPrincipalAccess.SecurityPrincipal == null)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_NOTSET, "CSecurityLabelAce:IPersistData_Validate");
                    return false;
                }
                // This cast is outside any try block, so a SecurityPrincipal that is not a
                // CSecurityObjectProxy throws InvalidCastException out of Validate.
                CSecurityObjectProxy loPrincipal = (CSecurityObjectProxy)this.moPrincipalAccess.SecurityPrincipal;
                // check if principal is a valid one
                ISecurityPrincipal loUser = null;
                try
                {
                    loUser = loPrincipal.GetPrincipal((CMasterDB)moPersistCtx);
                }
                catch { }

                if (loUser == null)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_DOESNOT_EXIST, "CSecurityLabelAce:IPersistData_Validate");
                    return false;
                }

                // 2. Perform Integrity Check 2
                // After all the arguments are valid verify if its unique
                // to the owner.
                CPassThroughQuery loQry = new CPassThroughQuery();

                // Uniqueness is keyed on label OID, principal ID and principal type together. The
                // same ID with a different principal type therefore counts as a different
                // principal.
                loQry.SQL = " SELECT AceID FROM tblSecurityLabelAce " +
                            " WHERE SecurityLabelID = " + loSecurityLabel.OID +
                            " AND PrincipalID = " + loUser.ID +
                            " AND PrincipalType = " + (int)loUser.PrincipalType;

                // Any AceID other than 0 means a duplicate, and the error carries the principal's
                // name.
                if (System.Convert.ToInt32(moPersistCtx.ExecuteScalar(loQry, "0")) != 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_ACE, "CSecurityLabelAce:IPersistData_Validate", loUser.Name);
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
