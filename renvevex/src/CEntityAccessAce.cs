/*
 * Keeps one permission entry that links a user or group to an item, fills it from a database row,
 * and writes it to tblExtLabelAce by insert, update or delete. Each write runs inside a
 * transaction on the persist context, which is begun before and ended after the statement. Insert
 * and Update can first run Validate, which checks the entry type against the principal type,
 * confirms that the item and the principal exist, and rejects a matching row; a failed check rolls
 * the transaction back. The collection class runs its filter query into a DataTable on first use
 * and hands out entries by row index, by ID or by enumeration; enumeration reloads one shared
 * entry per row. The persist context must be set, directly or through Init, before anything is
 * loaded or saved.
 */
using System;
using System.Data;

using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// This class represents permission assignment between any principal and ObjectDB object
    /// </summary>
    public class CEntityAccessAce : IPersistData, IEntity
    {
        #region private_enum

        private enum EditObjFlags
        {
            efNoChange = 0,
            efIsDirty = 1
        };

        #endregion

        #region private_data
        
        

        /// <summary>
        /// Must be assigned through IPersistData.PersistContext before Delete, Insert, Update or
        /// Validate is called, because all of them use it directly to run their statements and
        /// transactions.
        /// </summary>
        private IPersistContext moPersistCtx = null;
        /// <summary>
        /// Stays osCreated until a dataset Load or a successful Insert sets osLoaded, and Delete
        /// sets osDeleted; the AceTypeMask setter, BindToTarget and Validate only act while it is
        /// osCreated.
        /// </summary>
        private ObjectStatus meObjectStatus = ObjectStatus.osCreated;
        /// <summary>
        /// ResetDirty sets this back to efNoChange, but IsDirty does not read it; dirtiness comes
        /// from the status and the stored bitmask instead.
        /// </summary>
        private EditObjFlags meEditFlag = EditObjFlags.efNoChange;

        /// <summary>
        /// Last permission bitmask known to be in the database, refreshed by Load, Insert and
        /// Update; IsDirty compares it with the bitmask currently held in moPrincipalAccess.
        /// </summary>
        private int miPermissionBitMask = 0;
        /// <summary>
        /// Key of the row (ExtLabelAceID); 0 until an insert or load, and set back to 0 after a
        /// delete removes the row.
        /// </summary>
        private int miOID = 0;

        private AceTypeEnum meAceTypeMask = AceTypeEnum.atNotset;
        /// <summary>
        /// OLE Automation date zero marks both dates as unset until Load or Insert fills them.
        /// </summary>
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);

        /// <summary>
        /// Holds the principal and its permission bitmask; Insert writes both from here, and
        /// Validate checks the principal.
        /// </summary>
        private CAce moPrincipalAccess = null;
        /// <summary>
        /// Target item; null until BindToTarget or a dataset Load creates or assigns it, and
        /// Validate refuses to persist while it is null.
        /// </summary>
        private CEntityProxy moEntityProxy = null;
        private CSecurityObjectProxy moModifiedBy = null;
        private CSecurityObjectProxy moCreator = null;
        
        private string msObjectSpaceID = string.Empty;
        
        #endregion
        
        #region class_constructor

        /// <summary>
        /// Creator and modifier proxies always exist after construction, so Load and Insert can set
        /// their ID and Name without creating them.
        /// </summary>
        public CEntityAccessAce()
        {
            moPrincipalAccess = new CAce();
            
            miOID = 0;
            meObjectStatus = ObjectStatus.osCreated;
            meAceTypeMask = AceTypeEnum.atNotset;
            mtCreatedDate = DateTime.FromOADate(0);
            mtModifiedDate = DateTime.FromOADate(0);

            moCreator = new CSecurityObjectProxy();
			moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

            moModifiedBy = new CSecurityObjectProxy();
			moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
        }

        #endregion
        
        #region public_properties

        public int OID
        {
            get
            {
                return miOID;
            }
        }

        /// <summary>
        /// Values are ignored once the entry has left osCreated, because the type is part of the
        /// duplicate check and Update never writes AceAccessTypeMask.
        /// </summary>
        public AceTypeEnum AceTypeMask
        {
            get
            {
                return meAceTypeMask;
            }
            set
            {
                if (meObjectStatus == ObjectStatus.osCreated)
                {
                    meAceTypeMask = value;
                }
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return mtCreatedDate;
            }
        }

        public DateTime ModifiedDate
        {
            get
            {
                return mtModifiedDate;
            }
        }

        public CSecurityObjectProxy ModifiedBy
        {
            get
            {
                return moModifiedBy;
            }
        }

        public CSecurityObjectProxy Creator
        {
            get
            {
                return moCreator;
            }
        }

        public CAce PrincipalAccess
        {
            get
            {
                return moPrincipalAccess;
            }
        }

        /// <summary>
        /// Returns null until the entry is bound or loaded from a row.
        /// </summary>
        public IEntity Target
        {
            get
            {
                return moEntityProxy;   
            }
        }

        /// <summary>
        /// Does nothing unless the entry is still osCreated. A CEntityProxy target is kept by
        /// reference. Any other target must implement IPersistData and be already saved: its
        /// identity is copied into this entry's own proxy, which is created on first use.
        /// </summary>
        public void BindToTarget(IEntity poTarget)
        {
            if (meObjectStatus == ObjectStatus.osCreated)
            {
                if (poTarget is CEntityProxy)
                {
                    moEntityProxy = (CEntityProxy)(poTarget);
                }
                else
                {
                    // A non-null target that does not implement IPersistData makes this cast throw
                    // InvalidCastException, so the null branch below is reached only for a null
                    // target.
                    IPersistData loPersistData = (IPersistData)poTarget;

                    if (loPersistData != null)
                    {
                        // A target that is unsaved or deleted has no stable row to point at, so
                        // the bind is refused and the proxy is left unchanged.
                        if (loPersistData.Status == ObjectStatus.osCreated || loPersistData.Status == ObjectStatus.osDeleted)
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CEntityAccessAce:BindToTarget");
                            return;
                        }
                        else
                        {
                            if (moEntityProxy == null)
                            {
                                moEntityProxy = new CEntityProxy();
                            }
                            ((ISerializable)moEntityProxy).Deserialize(new CLoadFromIEntity() { Entity = (IEntity)loPersistData });
                        }
                    }
                    else
                    {
                        // Reached when the target is null.
                        throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
                    }
                }
            }
        }

        #endregion

        #region IEntity_Implementation
        /// <summary>
        /// The entity ID is the row key, so it is 0 for an entry that has not been inserted.
        /// </summary>
        int IEntity.EntityID
        {
            get
            {
                return miOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return string.Empty;
            }
        }

        int IEntity.EntityTypeCode
        {
            get
            {
                // The same type code that Insert passes to GetNextID when it generates a new row
                // key.
                return 45;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        int IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        int IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }
        #endregion

        #region IPersistData_Implementation

        string IPersistData.ID
        {
            get
            {
                // The string form of the row key, "0" before an insert.
                return miOID.ToString();
            }
        }

        int IPersistData.IsDirty
        {
            get
            {
                int liRetVal = 0;
                // && binds tighter than ||, so the result is -1 for any unsaved entry, or for a
                // loaded or modified entry whose current bitmask differs from the stored one.
                // Example: stored 5, current 7 gives -1; for an osDeleted entry it gives 0.
                if ((meObjectStatus == ObjectStatus.osCreated) ||
                    (meObjectStatus == ObjectStatus.osLoaded || meObjectStatus == ObjectStatus.osModified) &&
                    miPermissionBitMask != (int)moPrincipalAccess.PermissionBitMask)
                {
                    liRetVal = -1;
                }
                else
                {
                    liRetVal = 0;
                }

                return liRetVal;
            }
        }

        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        void IPersistData.ResetDirty()
        {
            meEditFlag = EditObjFlags.efNoChange;
        }

        void IPersistData.Load(IArguments poArgument)
        {
            //Fields in tblExtLabelAce
            //ExtLabelAceID
            //AceAccessTypeMask
            //PrincipalID - id of group or user
            //PrincipalIDName
            //PrincipalType - if user or group
            //BaseEntityTypeCode - Document/Folder/Label
            //EntityObjectID
            //EntityObjectIDName
            //EntityTypeCode
            //PermissionBitMask
            //AccessDenyAllow
            //AccessPermType
            //Cascade
            //AllowOwner
            //ModifiedByUserID
            //CreatorID
            //ModifiedDate
            //CreatedDate
            //ImModifiedBy
            //ImModifiedDate
            //ImMigrationStatus


            if (poArgument is CLoadFromDataset)
            {
                // The row must carry the tblExtLabelAce columns plus ModifiedByUserIDName and
                // CreatorIDName, since all of them are read by name below.
                CLoadFromDataset loLoadArg = (CLoadFromDataset)poArgument;
                DataRow loResult = loLoadArg.Fields;

                // Convert.ToInt32 and Convert.ToDateTime throw on DBNull, so every column read
                // here except ModifiedByUserID must be non-null.
                miOID = Convert.ToInt32(loResult["ExtLabelAceID"]);

                mtCreatedDate = Convert.ToDateTime(loResult["CreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(loResult["ModifiedDate"]);

                if (moEntityProxy == null)
                {
                    moEntityProxy = new CEntityProxy();
                }

                moEntityProxy.EntityID = Convert.ToInt32(loResult["EntityObjectID"]);
                // EntityObjectIDName is not read; the proxy name is cleared instead.
                moEntityProxy.EntityIDName = null;
                moEntityProxy.EntityTypeCode = Convert.ToInt32(loResult["EntityTypeCode"]);

                // Becomes the stored baseline that IsDirty compares against.
                miPermissionBitMask = Convert.ToInt32(loResult["PermissionBitMask"]);
                meAceTypeMask = (AceTypeEnum)Convert.ToInt32(loResult["AceAccessTypeMask"]);
                
                // When ModifiedByUserID is NULL, moModifiedBy keeps whatever ID and name it held
                // before this load.
                if(loResult["ModifiedByUserID"] != System.DBNull.Value)
				{
					moModifiedBy.ID = Convert.ToInt32(loResult["ModifiedByUserID"]);
                    // A DBNull name becomes an empty string, because DBNull.ToString returns an
                    // empty string; the ?? only applies to a true null.
                    moModifiedBy.Name = loResult["ModifiedByUserIDName"]?.ToString() ?? "";
					moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
				}

				moCreator.ID = Convert.ToInt32(loResult["CreatorId"]);
                moCreator.Name = loResult["CreatorIDName"]?.ToString() ?? "";
				moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
                
                
                ((ISerializable)moPrincipalAccess).Deserialize(poArgument);
                // Only this dataset path marks the entry loaded; the ID path below leaves the
                // status unchanged.
                meObjectStatus = ObjectStatus.osLoaded;
            }
            else if (poArgument is CLoadIDArg)
            {
                // Sets only the key and passes the argument on to the principal access. The status
                // stays as it was, so a new entry still counts as unsaved for Validate and
                // IsDirty. A non-numeric ID makes Convert.ToInt32 throw FormatException.
                CLoadIDArg loLoadArg = (CLoadIDArg)poArgument;
                miOID = Convert.ToInt32(loLoadArg.ID);

                ((ISerializable)moPrincipalAccess).Deserialize(poArgument);
            }


        }

        /// <summary>
        /// Deletes by key and commits whether or not a row matched; the in-memory state changes
        /// only when at least one row was removed.
        /// </summary>
        void IPersistData.Delete()
        {
            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = "DELETE FROM tblExtLabelAce WHERE ExtLabelAceID = " + miOID;
            moPersistCtx.BeginTrans();
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                meObjectStatus = ObjectStatus.osDeleted;
                miOID = 0;
            }

            moPersistCtx.EndTrans(TransactionEnum.teCommitAndContinue);
        }

        /// <summary>
        /// The transaction is opened before validation so that Validate's lookups run in it; if
        /// validation fails it is rolled back and nothing is written.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            moPersistCtx.BeginTrans();
            try
            {
            if (pbValidate == true && (((IPersistData)this).Validate()) == false)
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollbackAndStop);
                return;
            }
            
            
            //Fields in tblExtLabelAce

            //ExtLabelAceID
            //AceAccessTypeMask
            //PrincipalID - id of group or user
            //PrincipalIDName
            //PrincipalType - if user or group
            //BaseEntityTypeCode - Document/Folder/Label
            //EntityObjectID
            //EntityObjectIDName
            //EntityTypeCode
            //PermissionBitMask
            //AccessDenyAllow --> ignored
            //Principal --> ignored
            //AccessPermType --> ignored
            //Cascade --> ignored
            //AllowOwner --> ignored
            //ModifiedByUserID
            //CreatorID
            //ModifiedDate
            //CreatedDate
            //ImModifiedBy
            //ImModifiedDate
            //ImMigrationStatus


            int liPermBitMask = (int)moPrincipalAccess.PermissionBitMask;
            // The base type code is derived from the target's type code and stored beside it.
            int liBaseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(moEntityProxy.EntityTypeCode);
            // A single UTC timestamp is used for both the created and the modified date, so the
            // two are equal on a new row.
            DateTime ltCurDateTime = modDateTime.UTCNow();
            
            CAutoValueGenerator loAutoVal = new CAutoValueGenerator();
            // The key is generated before the INSERT runs, inside the open transaction; it is only
            // kept in miOID if the insert affects a row.
            string lsID = loAutoVal.GetNextID(moPersistCtx, 45).ToString();
            
            CPassThroughQuery loQuery = new CPassThroughQuery();
            // The column list below must stay in the same order as the values appended after it.
            loQuery.SQL = " INSERT INTO tblExtLabelAce " +
                " (ExtLabelAceID,AceAccessTypeMask,PrincipalID,PrincipalIDName,PrincipalType,EntityObjectID,EntityObjectIDName,EntityTypeCode," +
                " BaseEntityTypeCode,PermissionBitMask,CreatorID,ModifiedByUserID,CreatedDate,ModifiedDate) VALUES (";

            loQuery.SQL += lsID + ",";
            loQuery.SQL += ((int)meAceTypeMask);
            loQuery.SQL += "," + moPrincipalAccess.SecurityPrincipal.ID;
            // DBStringW turns each name into a string literal for the adaptor's database, cut to
            // at most 255 characters.
            loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(moPrincipalAccess.SecurityPrincipal.Name, false, 255);
            loQuery.SQL += "," + (int)moPrincipalAccess.SecurityPrincipal.PrincipalType;
            loQuery.SQL += "," + moEntityProxy.EntityID;
            loQuery.SQL += "," + moPersistCtx.Adaptor().DBStringW(moEntityProxy.EntityIDName, false, 255);
            loQuery.SQL += "," + moEntityProxy.EntityTypeCode;
            loQuery.SQL += "," + liBaseEntityTypeCode;
            loQuery.SQL += "," + liPermBitMask;
            // The current audit user is recorded as both creator and last modifier.
            loQuery.SQL += "," + moPersistCtx.UserAuditID;
            loQuery.SQL += "," + moPersistCtx.UserAuditID;
            loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltCurDateTime);
            loQuery.SQL += "," + moPersistCtx.Adaptor().DBDateTime(ltCurDateTime);
            loQuery.SQL += ")";

            // If no row is inserted, the entry stays osCreated with key 0, but the transaction is
            // still committed below.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                // After a successful insert the in-memory key, baseline bitmask, status, dates and
                // audit users are set to what was written, so IsDirty returns 0 without reloading;
                // the principal access is then re-read by the new key.
                miOID = System.Convert.ToInt32(lsID);

                miPermissionBitMask = (int)moPrincipalAccess.PermissionBitMask;

                meObjectStatus = ObjectStatus.osLoaded;
                ((IPersistData)this).ResetDirty();


                //Keep the latest ModifiedDate & User
                mtCreatedDate = ltCurDateTime;
                mtModifiedDate = ltCurDateTime;
                moCreator.ID = moPersistCtx.UserAuditID;moModifiedBy.ID = moPersistCtx.UserAuditID;
                moCreator.Name = moPersistCtx.UserName;moModifiedBy.Name = moPersistCtx.UserName;

                ((ISerializable)moPrincipalAccess).Deserialize(new CLoadIDArg() { ID = miOID.ToString() });
            }
            }
            catch
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollbackAndStop);
                throw;
            }

            moPersistCtx.EndTrans(TransactionEnum.teCommitAndContinue);
        }

        /// <summary>
        /// Writes only ModifiedDate, ModifiedByUserID and PermissionBitMask; the principal, the
        /// target and the type of a saved entry cannot change through here.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            moPersistCtx.BeginTrans();
            if (pbValidate == true && (((IPersistData)this).Validate()) == false)
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollbackAndStop);
                return;
            }


            int liPermBitMask = (int)moPrincipalAccess.PermissionBitMask;
            DateTime ltCurDateTime = modDateTime.UTCNow();

            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = " UPDATE tblExtLabelAce SET ";
            loQuery.SQL += "ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ltCurDateTime);
            loQuery.SQL += ",ModifiedByUserID = " + moPersistCtx.UserAuditID;
            loQuery.SQL += ",PermissionBitMask = " + liPermBitMask;

            // With key 0 no row matches, so nothing is updated and the in-memory state stays the
            // same.
            loQuery.SQL += " WHERE ExtLabelAceID = " + miOID;

            // Only when a row is updated are the modifier, the date and the baseline bitmask
            // refreshed; the transaction is committed either way.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                //Keep the latest ModifiedDate
                mtModifiedDate = ltCurDateTime;
                moModifiedBy.ID = moPersistCtx.UserAuditID;
                moModifiedBy.Name = moPersistCtx.UserName;

                miPermissionBitMask = (int)moPrincipalAccess.PermissionBitMask;
                ((IPersistData)this).ResetDirty();
            }

            moPersistCtx.EndTrans(TransactionEnum.teCommitAndContinue);
        }

        bool IPersistData.Validate()
        {
            // Checks apply only to unsaved entries; loaded, modified and deleted entries pass at
            // once, so the validate flag of Update has no effect on them.
            if (meObjectStatus != ObjectStatus.osCreated)
            {
                return true;
            }
            else if (meAceTypeMask == AceTypeEnum.atNotset)
            {
                //error - trying to persist empty state
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACETYPE_NOTSET, "CEntityAccessAce:IPersistData_Validate");
                return false;
            }

            else if (moPrincipalAccess.SecurityPrincipal == null)
            {
                //error - principal object not set
                modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_NOTSET, "CEntityAccessAce:IPersistData_Validate");
                return false;
            }
            else if (meAceTypeMask == AceTypeEnum.atACL)
            {
                // An atACL entry accepts a user or a group; every other type set below accepts
                // users only.
                if (moPrincipalAccess.SecurityPrincipal.PrincipalType != SecurityPrincipalTypeEnum.User && moPrincipalAccess.SecurityPrincipal.PrincipalType != SecurityPrincipalTypeEnum.Group)
                {
                    //error - principals for items are either users or user groups
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_SHARE_ENTITY, "CEntityAccessAce:IPersistData_Validate");
                    return false;
                }

            }
            else
            {
                if (moPrincipalAccess.SecurityPrincipal.PrincipalType != SecurityPrincipalTypeEnum.User)
                {
                    //error - principal for personal entities - document/folder/subscription are users only
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_RESTRICT_ENTITY, "CEntityAccessAce:IPersistData_Validate");
                    return false;
                }

            }

            // The target must be bound before its existence can be checked.
            if (moEntityProxy == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TARGET_ENTITY_NOTSET, "CEntityAccessAce:IPersistData_Validate");
                return false;
            }
            // The persist context is cast to IDB, so it must implement IDB or this throws
            // InvalidCastException.
            if (moddmsHelper.CheckIfEntityExists((IDB)moPersistCtx, moEntityProxy.EntityID.ToString(), moEntityProxy.EntityTypeCode) == false)
            {
                //error - the entity does not exist
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CEntityAccessAce:IPersistData_Validate");
                return false;
            }

            IDB ldbSession = (IDB)moPersistCtx;
            // The principal is resolved against the session's master database, and its resolved ID
            // and type are used in the duplicate query below.
            ISecurityPrincipal loPrincipal = ((CSecurityObjectProxy)moPrincipalAccess.SecurityPrincipal).GetPrincipal(ldbSession.Session.MasterDB);
            if (loPrincipal == null)
            {
                //error - could not find principal with this id
                modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_DOESNOT_EXIST, "CEntityAccessAce:IPersistData_Validate");
                return false;
            }
            CPassThroughQuery loQry = new CPassThroughQuery();

            // A duplicate is any row with the same item ID, item type code, principal ID,
            // principal type and entry type; the permission bitmask is not part of the key.
            loQry.SQL = " SELECT ExtLabelAceID FROM tblExtLabelAce WHERE " +
                " EntityObjectID = " + moEntityProxy.EntityID +
                " AND EntityTypecode = " + moEntityProxy.EntityTypeCode +
                " AND PrincipalID = " + loPrincipal.ID +
                " AND PrincipalType = " + (int)loPrincipal.PrincipalType +
                " AND AceAccessTypeMask = " + (int)meAceTypeMask;
            // Any ExtLabelAceID found means a duplicate; a result of 0 is taken to mean that no
            // row matched.
            int liResult = System.Convert.ToInt32(moPersistCtx.ExecuteScalar(loQry, Convert.ToString(0)));
            if (liResult != 0)
            {
                //error - ace already exists
                if (meAceTypeMask == AceTypeEnum.atACL)
                {
                    // The error code depends on whether the entry is atACL, and the principal's
                    // name is passed on with the error.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_SHARE_ACE, "CEntityAccessAce:IPersistData_Validate", loPrincipal.Name);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DUPLICATE_RESTRICT_ACE, "CEntityAccessAce:IPersistData_Validate", loPrincipal.Name); //Subscription cannot have duplicate access list for user
                }
                return false;
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// This class decribes iterator for CEntityAccessAce classes.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CEntityAccessAces : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        #region private_data
        
        //helpers
        private IPersistContext moPersistCtx = null;
        /// <summary>
        /// Stored by Init.
        /// </summary>
        private DependencyTypeEnum meDependencyType = DependencyTypeEnum.dtNone;
        private int mlReferenceID = 0;
        private bool mbCacheObject = false;
        private IQuery moQuery = null;
        /// <summary>
        /// One entry object reused for every enumeration step; Current and CurrentItem return this
        /// same instance, reloaded from each row, so a reference kept across MoveNext sees the next
        /// row's values. Item builds a fresh, independent object instead.
        /// </summary>
        private IPersistData moAce = null;
        /// <summary>
        /// Load argument shared by every MoveNext; Init copies the cache flag and object space ID
        /// into it.
        /// </summary>
        private CLoadFromDataset moLoadArgument = null;
        private int mObjCount = 0;
        /// <summary>
        /// Stays false when the query gives no table, so every later access calls Load again.
        /// </summary>
        private bool mbDatasetLoaded = false;
        /// <summary>
        /// Index of the next row that MoveNext will load; -1 means an empty set or the end was
        /// passed. Reset sets it to 0 or -1.
        /// </summary>
        private int miIndex = 0;

        private DataTable mrsAce = null;
        private string msObjectSpaceID = string.Empty;
        #endregion

        #region class_constructor

        /// <summary>
        /// Init must still be called before use, because the shared entry and the query run on the
        /// persist context it supplies.
        /// </summary>
        public CEntityAccessAces()
        {
            moLoadArgument = new CLoadFromDataset();
            moAce = new CEntityAccessAce();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }

        #endregion

        #region public_methods

        /// <summary>
        /// Loads the rows on first use, then lets the helper search the table, with errors ignored
        /// rather than raised.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsAce, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            // The helper fills the %0 placeholder with the given key to filter on ExtLabelAceID.
            return moddmsHelper.CheckIfObjectExists("ExtLabelAceID = %0", psIndexKey, mrsAce, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// Zero-based row position. Example: with 3 rows, index 2 passes the check (3 is not less
        /// than 3) and loads row 2, while index 3 returns null. Each call builds a new entry on the
        /// shared persist context.
        /// </summary>
        public CEntityAccessAce Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            if (mrsAce == null)
            {
                return null;
            }
            if (mrsAce.Rows.Count < (piIndexKey + 1))
            {
                return null;
            }
            else
            {
                DataRow loAceDataRow = mrsAce.Rows[piIndexKey];

                CLoadFromDataset loLoadArgument = new CLoadFromDataset();

                CEntityAccessAce loObjAccessAce = new CEntityAccessAce();
                ((IPersistData)loObjAccessAce).PersistContext = moPersistCtx;
                loLoadArgument.Cache = mbCacheObject;
                loLoadArgument.ObjectSpaceID = msObjectSpaceID;
                loLoadArgument.Fields = loAceDataRow;

                ((IPersistData)loObjAccessAce).Load(loLoadArgument);

                return loObjAccessAce;
            }
        }

        public CEntityAccessAce Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            IPersistData loAce = null;
            if (mrsAce != null && mrsAce.Rows.Count > 0)
            {
                // The key is inserted into a DataTable filter expression, and only the first
                // matching row is used; null is returned when the table is empty or nothing
                // matches.
                DataRow[] loAceDataRow = mrsAce.Select("ExtLabelAceID = '" + psIndexKey.Replace("'", "''") + "'");
                if (loAceDataRow != null && loAceDataRow.Length > 0)
                {
                    CLoadFromDataset loLoadArgument = new CLoadFromDataset();
                    loAce = new CEntityAccessAce();
                    loAce.PersistContext = moPersistCtx;
                    loLoadArgument.Cache = mbCacheObject;
                    loLoadArgument.ObjectSpaceID = msObjectSpaceID;
                    loLoadArgument.Fields = loAceDataRow[0];

                    loAce.Load(loLoadArgument);
                }
            }
            return (CEntityAccessAce)loAce;
        }

        /// <summary>
        /// Row count of the loaded table, or 0 when no table was produced.
        /// </summary>
        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                {
                    Load();
                }
                return mObjCount;
            }
        }

        /// <summary>
        /// Returns the collection itself after Reset, so two enumerations of the same collection
        /// share one position.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            ((System.Collections.IEnumerator)this).Reset();
            return this;
        }

        #endregion

        #region IObjectRepository_Implementation
        /// <summary>
        /// Read by Load only while no table is loaded; once loaded, a new filter does not reload
        /// the rows.
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }
                moQuery = value;
            }
        }

        /// <summary>
        /// Also hands the context to the shared entry and copies the cache flag and object space ID
        /// into the shared load argument, which Item and MoveNext depend on.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moAce.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }
        #endregion

        #region private__methods
        /// <summary>
        /// Without a filter, mrsAce keeps its earlier value, null at first, which leaves the set
        /// unloaded with a count of 0. It always returns true.
        /// </summary>
        private bool Load()
        {
            //else fetch
            if (moQuery != null)
            {
                mrsAce = moPersistCtx.Execute(moQuery);
            }
            if (mrsAce != null)
            {
                mObjCount = mrsAce.Rows.Count;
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

        #region IEnumrator_Implementation
        object System.Collections.IEnumerator.Current
        {
            get
            {
                // Null once enumeration has passed the end or the set is empty.
                if (miIndex == -1) return null;
                return moAce;
            }
        }

        /// <summary>
        /// Loads row miIndex into the shared entry and advances. Example with 2 rows: after Reset
        /// the index is 0; the first call loads row 0 and returns true, the second loads row 1, and
        /// the third finds 2 rows fewer than 3, sets -1 and returns false.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            else if (mrsAce != null && (mrsAce.Rows.Count >= (miIndex + 1)))
            {
                IPersistData loAce = moAce;
                moLoadArgument.Fields = mrsAce.Rows[miIndex];
                loAce.Load(moLoadArgument);
                ++miIndex;
            }
            else
            {
                miIndex = -1;
            }
            if (miIndex == -1)
            {
                return false;
            }
            return true;
        }

        void System.Collections.IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            // Starts at row 0 when rows exist; otherwise -1, so MoveNext returns false at once.
            miIndex = (mrsAce != null && mrsAce.Rows.Count > 0) ? 0 : -1;
        }
        #endregion

        #region IEntityIterator_Implementation

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moAce;
        }

        bool IEntityIterator.IsDone()
        {
            // True once MoveNext has run past the last row, or when the set is empty.
            if (miIndex == -1) return true;
            return false;
        }

        /// <summary>
        /// Also loads the first row so that CurrentItem is valid straight away; for an empty set
        /// IsDone is then true.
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
        /// Makes the row piSkipCount positions ahead the current one. Example: with row 0 current
        /// the index is 1; Skip(2) raises it to 2, and MoveNext loads row 2. Counts of zero or less
        /// do nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += (piSkipCount - 1);
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }
        #endregion
    }


    /// <summary>
    /// This class represents factory for creating a CEntityProxy
    /// </summary>
    class CEntityClassFactory
    {
        #region public_methods

        /// <summary>
        /// Returns a new CEntityProxy only for type code 0; any other code yields null.
        /// </summary>
        public ISerializable CreateObject(IPersistContext poPersistContext,int plObjectTypeCode)
        {
            ISerializable loProxy = null;
            if (plObjectTypeCode == 0)
            {
                loProxy = new CEntityProxy();
            }  
            return loProxy;
        }
        #endregion
    }
}
