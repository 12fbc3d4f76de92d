/*
 * Builds repository queries for privileges, secured entities, role privileges, security labels and
 * access entries, and runs guarded writes on them and on the label, owner, shares and restrictions
 * of single records. Lookups bind a collection to a persistence context and a filter; single-item
 * getters take the first row or null. Writes resolve a proxy, check the session user's privilege
 * group, reject documents in an unfinished workflow or marked for deletion, then write under a
 * row-level access condition and audit the outcome. MasterDB must be set first, since the checks
 * read the session its setter caches.
 */
using System;
using System.Text;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Holds one master context and its session; the record-level methods also take a separate
    /// database for the schema lookup, the SQL and the access condition, while their privilege
    /// checks use the cached master session.
    /// </summary>
    public class CSecurityManager
    {
        /// <summary>
        /// Master persistence context; every repository built here without a poDB argument is
        /// initialised with it, and it is cast to IDB for ID queries, audit events and proxy
        /// resolution.
        /// </summary>
        private IPersistContext moPersistCtx;
        /// <summary>
        /// Session taken from the MasterDB value; its WhoAmI is the user passed to every
        /// CAuthorizationManager check, so it stays null until MasterDB is given a non-null value.
        /// </summary>
        CSessionContext moSession;

        /// <summary>
        /// Exposes the master context as CMasterDB; assigning it is the only way the class gets a
        /// context and a session.
        /// </summary>
        public CMasterDB MasterDB
        {
            get
            {
                // The field is only written by the setter below from a CMasterDB value, so this
                // cast always succeeds or yields null.
                return (CMasterDB)this.moPersistCtx;
            } //eo get MasterDB

            set
            {
                this.moPersistCtx = value;
                // The session is cleared before the null test so that assigning null leaves no
                // session from an earlier database behind.
                this.moSession = null;
                if (this.moPersistCtx == null)
                {
                    return;
                }
                // The session is read once here; a later change of value.Session is not picked up
                // until MasterDB is assigned again.
                this.moSession = value.Session;
            }//eo set MasterDB
        }//eo MasterDB prop

        /// <summary>
        /// Lists privileges not tied to any secure entity; the collection is only bound to the
        /// master context and given a pass-through query here.
        /// </summary>
        public CPrivileges SystemPrivileges()
        {
            //build the query
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Because tblSecureEntity is left-joined, a privilege with no matching SecureEntityID
            // gets NULL in both columns and passes this WHERE, as does one whose entity row has
            // both DBGUID and EntityTypeCode NULL.
            oQuery.SQL = " SELECT tblPrivileges.PrivilegeID, tblSecureEntity.DBGUID, tblSecureEntity.EntityTypeCode, tblSecureEntity.EntityTypeCodeName, " +
                         " tblPrivilegeGroup.PrivilegeGroupID, tblPrivilegeGroup.Name AS GroupName,tblPrivilegeGroup.Description, " +
                         " tblPrivilegeGroup.AllowedPrivilegeLevelMask, tblPrivilegeGroup.PrivilegeAccessBitMask " +
                         " FROM (tblPrivileges INNER JOIN tblPrivilegeGroup ON tblPrivileges.PrivilegeGroupID = tblPrivilegeGroup.PrivilegeGroupID) LEFT JOIN tblSecureEntity ON " +
                         " (tblSecureEntity.SecureEntityID = tblPrivileges.SecureEntityID) " +
                         " WHERE " +
                         " tblSecureEntity.DBGUID IS NULL AND tblSecureEntity.EntityTypeCode IS NULL ";


            ////bind it to the repository
            CPrivileges oPrivileges = new CPrivileges();
            ((IObjectRepository)oPrivileges).Init(this.moPersistCtx);
            ((IObjectRepository)oPrivileges).Filter = oQuery;
            return oPrivileges;
        }//eo SystemPrivileges

        /// <summary>
        /// Lists privileges of one core entity type: the secure entity must have no DBGUID and
        /// carry the given type code.
        /// </summary>
        public CPrivileges CoreEntityPrivileges(CoreEntityTypeCodeEnum peCoreEntityTypeCode)
        {
            //build the query
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The enum is written into the SQL as its integer value, so a code of 3 ends the query
            // with EntityTypeCode = 3; unlike SystemPrivileges, the join must find an entity row
            // for that test to be true.
            oQuery.SQL = " SELECT tblPrivileges.PrivilegeID, tblSecureEntity.DBGUID, tblSecureEntity.EntityTypeCode, tblSecureEntity.EntityTypeCodeName, " +
                         " tblPrivilegeGroup.PrivilegeGroupID, tblPrivilegeGroup.Name AS GroupName,tblPrivilegeGroup.Description, " +
                         " tblPrivilegeGroup.AllowedPrivilegeLevelMask, tblPrivilegeGroup.PrivilegeAccessBitMask " +
                         " FROM (tblPrivileges INNER JOIN tblPrivilegeGroup ON tblPrivileges.PrivilegeGroupID = tblPrivilegeGroup.PrivilegeGroupID) LEFT JOIN tblSecureEntity ON " +
                         " (tblSecureEntity.SecureEntityID = tblPrivileges.SecureEntityID) " +
                         " WHERE " +
                         " tblSecureEntity.DBGUID IS NULL AND tblSecureEntity.EntityTypeCode = " + ((int)peCoreEntityTypeCode).ToString() ;


            ////bind it to the repository
            CPrivileges oPrivileges = new CPrivileges();
            ((IObjectRepository)oPrivileges).Init(this.moPersistCtx);
            ((IObjectRepository)oPrivileges).Filter = oQuery;
            return oPrivileges;
        }//eo CoreEntityPrivileges

        /// <summary>
        /// Lists privileges of a secure entity identified by the pair of DBGUID and type code; both
        /// must match.
        /// </summary>
        public CPrivileges SecureEntityPrivileges(string psDBGUID, int plEntityTypeCode)
        {
            //build the query
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The GUID text goes through the adaptor's DBStringW with the arguments false and 255
            // before being placed in the SQL, while the type code is written as a plain integer.
            oQuery.SQL = " SELECT tblPrivileges.PrivilegeID, tblSecureEntity.DBGUID, tblSecureEntity.EntityTypeCode, tblSecureEntity.EntityTypeCodeName, " +
                         " tblPrivilegeGroup.PrivilegeGroupID, tblPrivilegeGroup.Name AS GroupName,tblPrivilegeGroup.Description, " +
                         " tblPrivilegeGroup.AllowedPrivilegeLevelMask, tblPrivilegeGroup.PrivilegeAccessBitMask " +
                         " FROM (tblPrivileges INNER JOIN tblPrivilegeGroup ON tblPrivileges.PrivilegeGroupID = tblPrivilegeGroup.PrivilegeGroupID) LEFT JOIN tblSecureEntity ON " +
                         " (tblSecureEntity.SecureEntityID = tblPrivileges.SecureEntityID) " +
                         " WHERE " +
                         " tblSecureEntity.DBGUID = " + this.moPersistCtx.Adaptor().DBStringW(psDBGUID,false,255) + " AND tblSecureEntity.EntityTypeCode = " + plEntityTypeCode.ToString();


            ////bind it to the repository
            CPrivileges oPrivileges = new CPrivileges();
            ((IObjectRepository)oPrivileges).Init(this.moPersistCtx);
            ((IObjectRepository)oPrivileges).Filter = oQuery;
            return oPrivileges;
        }//eo SecureEntityPrivileges


        /// <summary>
        /// Returns custom secure entities, the rows that carry a DBGUID, either all of them or
        /// those for one DBGUID.
        /// </summary>
        public CSecureEntities SecureCustomEntities(string psDBGUID)
        {
            //build the query
            CQuery oQuery = new CQuery();
            oQuery.EntityName = "tblSecureEntity";
            oQuery.MaxRows = -1;
            oQuery.Criteria = new ConditionExpression();

            // Null or empty psDBGUID selects every row whose DBGUID is not null; any other text
            // requires an equal DBGUID.
            if (string.IsNullOrEmpty(psDBGUID))
            {
                oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DBGUID", ConditionOperatorEnum.dcoNotNull, "", ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));
            }
            else
            {
                oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DBGUID", ConditionOperatorEnum.dcoEqualto, psDBGUID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));
            }

            CSecureEntities oSecureEntities = new CSecureEntities();
            ((IObjectRepository)oSecureEntities).Init(this.moPersistCtx);
            ((IObjectRepository)oSecureEntities).Filter = oQuery;
            return oSecureEntities;
        }//eo SecureCustomEntities

        /// <summary>
        /// Returns core secure entities, the rows of tblSecureEntity whose DBGUID is null, the
        /// complement of SecureCustomEntities called with an empty argument.
        /// </summary>
        public CSecureEntities SecureCoreEntities()
        {
            //build the query
            CQuery oQuery = new CQuery();
            oQuery.EntityName = "tblSecureEntity";
            oQuery.MaxRows = -1;
            oQuery.Criteria = new ConditionExpression();
            oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DBGUID", ConditionOperatorEnum.dcoNull, "", ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));
            

            CSecureEntities oSecureEntities = new CSecureEntities();
            ((IObjectRepository)oSecureEntities).Init(this.moPersistCtx);
            ((IObjectRepository)oSecureEntities).Filter = oQuery;
            return oSecureEntities;
        }//eo SecureCoreEntities


        /// <summary>
        /// Looks up one secure entity by its SecureEntityID and returns null when no row matches.
        /// </summary>
        public CSecureEntity RetriveSecureEntity(int plSecureEntityID)
        {
            CSecureEntity rObject = null;
            CSecureEntities oObjects = new CSecureEntities();
            ((IObjectRepository)oObjects).Init(this.moPersistCtx);
            // QueryByIDEx builds the key filter from the ID text, the table name and the key
            // column; the other single-row lookups by ID use the same helper.
            ((IObjectRepository)oObjects).Filter = moddmsHelper.QueryByIDEx((IDB)this.moPersistCtx, plSecureEntityID.ToString(), "tblSecureEntity", "SecureEntityID");
            // Only the first matching row is returned; an empty result leaves the null set above.
            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveSecureEntity

        /// <summary>
        /// Finds the secure entity matching both DBGUID and type code and returns the first match,
        /// or null when none matches.
        /// </summary>
        public CSecureEntity RetriveSecureEntityByTypecode(string psDBGUID, int plEntityTypeCode)
        {
            CSecureEntity rObject = null;
            CSecureEntities oObjects = new CSecureEntities();
            ((IObjectRepository)oObjects).Init(this.moPersistCtx);

            CQuery myQuery = new CQuery();
            myQuery.EntityName = "tblSecureEntity";
            myQuery.MaxRows = -1;
            myQuery.Criteria = new ConditionExpression();
            myQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DBGUID", ConditionOperatorEnum.dcoEqualto, psDBGUID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftSmallText));
            // Both conditions go into one ConditionExpression; the type code is passed as text but
            // marked ftInteger.
            myQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("EntityTypeCode", ConditionOperatorEnum.dcoEqualto, plEntityTypeCode.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));

            ((IObjectRepository)oObjects).Filter = myQuery;


            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveSecureEntityByTypecode

        /// <summary>
        /// Deletes a secure entity given as a proxy or as a loaded CSecureEntity and returns true
        /// only when the object's status afterwards is osDeleted.
        /// </summary>
        public bool DeleteSecureEntity(IEntity poSecureEntity, string psReason)
        {
            IPersistData loData = null;
            //let us check if we have a proxy
            if (poSecureEntity is CEntityProxy)
            {
                // A proxy is resolved against the master context to get the persisted object
                // before deletion.
                loData = (IPersistData)((CEntityProxy)poSecureEntity).GetEntity((IDB)this.moPersistCtx);
            }
            else if (poSecureEntity is CSecureEntity)
            {
                loData = (IPersistData)poSecureEntity;
            }
            else
            {
                // Any other IEntity implementation is refused with the message for error 13
                // instead of being deleted.
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check
            
            //delete
            loData.Delete();
            return (loData.Status == ObjectStatus.osDeleted);
        }//eo DeleteSecureEntity

        /// <summary>
        /// Inserts or updates a secure entity and returns its ID; a newly inserted entity is also
        /// passed to a stored procedure.
        /// </summary>
        public int SaveSecureEntity(CSecureEntity poSecureEntity)
        {
            IPersistData loData = (IPersistData)poSecureEntity;
            
        
            // The master context is attached before Insert so that the new row is written through
            // it.
            if (loData.Status == ObjectStatus.osNew)
            {
                
                loData.PersistContext = this.moPersistCtx;
                loData.Insert(true);
                // Status osOld after Insert is taken as success; only then does the new ID exist
                // to pass on.
                if (loData.Status == ObjectStatus.osOld)
                {
                    CInsertEntityPrivilegesArgs oInsertArgs = new CInsertEntityPrivilegesArgs();
                    oInsertArgs.SecurityEntityID = Convert.ToInt32(loData.ID);
                    // The new SecureEntityID reaches spInserttblPrivileges inside
                    // CInsertEntityPrivilegesArgs; when the insert does not reach osOld, the
                    // procedure is skipped.
                    this.moPersistCtx.Adaptor().ExecuteStoredProcedure(this.moPersistCtx, (int)StoredProceduresEnum.spInserttblPrivileges, this, oInsertArgs);
                }//eo insert succeeded

            }
            else if (loData.Status == ObjectStatus.osOld)
            {
                // Existing entities are updated; an object in any other status is neither written
                // nor refused, and its current ID is still returned.
                loData.Update(true);
            }
            // Convert.ToInt32 gives 0 for a null ID string and throws on text that is not a
            // number.
            return Convert.ToInt32(loData.ID);
        }//eo SaveSecureEntity

        /// <summary>
        /// Saves a role privilege link after checking pManageSecurityPrincipal and returns its ID,
        /// or 0 when the user lacks that privilege.
        /// </summary>
        public int SaveRolePrivilege(CRolePrivilege poRolePrivilege)
        {
            IPersistData loData = (IPersistData)poRolePrivilege;
            // AllowAccess returns an int that is compared with dmsFalse converted to int; any
            // other value counts as allowed.
            CAuthorizationManager oAM = new CAuthorizationManager();
            
            //role prvileges is a security principal
            if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                //privilege denied
                if (loData.Status == ObjectStatus.osNew)
                {
                    // Denial on a new link raises 4108 without writing an audit entry.
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_ROLE, "CSecurityManager:SaveRolePrivilege");
                }
                else
                {
                    // Denial on an existing link is audited as a modify of the security role given
                    // by RoleID, and then raises 4109.
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, "2015", EventGroupEnum.egModify, (int)EntityTypeCodeEnum.ettSecurityRole, poRolePrivilege.RoleID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_ROLE, "CSecurityManager:SaveRolePrivilege");
                }
                // Reached only if RaiseError returns; the caller then gets 0 instead of an ID.
                return 0;
            }//eo check perimissions
            
            //save now that we ahve the permission
            if (loData.Status == ObjectStatus.osNew)
            {
                // Same save rule as SaveSecureEntity: new rows get the master context and are
                // inserted, old rows are updated, and no stored procedure follows.
                loData.PersistContext = this.moPersistCtx;
                loData.Insert(true);

            }
            else if (loData.Status == ObjectStatus.osOld)
            {
                loData.Update(true);
            }
            return Convert.ToInt32(loData.ID);
        }//eo rolePrivilege

        /// <summary>
        /// Deletes a role privilege link after validating its type code and checking
        /// pManageSecurityPrincipal; returns true when the object reaches osDeleted.
        /// </summary>
        public bool DeleteRolePrivilege(IEntity poRolePrivilege)
        {
            IPersistData loData = null;
            //check origin
            if (poRolePrivilege.EntityTypeCode != (int)EntityTypeCodeEnum.ettRolePrivilege )
            {
                // The type code is tested before the runtime type, so a proxy for some other
                // entity type is refused without being loaded.
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poRolePrivilege is CEntityProxy)
            {
                // Proxies are loaded from the master context before the permission check, because
                // the RoleID for the audit entry is read from the loaded object.
                loData = (IPersistData)((CEntityProxy)poRolePrivilege).GetEntity((IDB)this.moPersistCtx);
            }
            else if (poRolePrivilege is CRolePrivilege)
            {
                loData = (IPersistData)poRolePrivilege;
            }
            else
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check
            //we need the id later for audit
            int lRoleID = ((CRolePrivilege)loData).RoleID;

            //role prvileges is a security principal
            CAuthorizationManager oAM = new CAuthorizationManager();
            // The privilege check comes after loading, so even a denied request loads the link
            // once.
            if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) ==  Convert.ToInt32(dmsFalseTrueEnum.dmsFalse ))
            {
                //privilege denied
                if (loData.Status == ObjectStatus.osNew)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_ROLE, "CSecurityManager:DeleteRolePrivilege");
                }
                else
                {
                    // Denied deletion of a stored link is audited against the role ID captured
                    // before the check, with the same event that SaveRolePrivilege writes.
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, "2015", EventGroupEnum.egModify, (int)EntityTypeCodeEnum.ettSecurityRole, lRoleID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_ROLE, "CSecurityManager:DeleteRolePrivilege");
                }
                return false;
            }//eo check perimissions

            //delete
            loData.Delete();
            // True when Delete moved the status to osDeleted; otherwise false with no error raised
            // here.
            return (loData.Status == ObjectStatus.osDeleted);
        }//eo DeleteRolePrivilege

        /// <summary>
        /// Loads one role privilege link by RolePrivilegeLinkID, or returns null.
        /// </summary>
        public CRolePrivilege RetriveRolePrivilege(int plRolePrivilegeID)
        {
            CRolePrivilege rObject = null;
            CRolePrivileges oObjects = new CRolePrivileges();
            ((IObjectRepository)oObjects).Init(this.moPersistCtx);
            ((IObjectRepository)oObjects).Filter = moddmsHelper.QueryByIDEx((IDB)this.moPersistCtx, plRolePrivilegeID.ToString(), "tblRolePrivilegeLink", "RolePrivilegeLinkID");
            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveRolePrivilege

        /// <summary>
        /// Lists the privilege links of one role; passing a user or any other principal type throws
        /// instead of returning an empty list.
        /// </summary>
        public CRolePrivileges RolePrivileges(ISecurityPrincipal poRole)
        {
            if (poRole.PrincipalType != SecurityPrincipalTypeEnum.Role )
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            //get the repositiry
            CQuery oQuery = new CQuery();
            oQuery.MaxRows = -1;
            oQuery.EntityName = "tblRolePrivilegeLink";
            oQuery.Criteria = new ConditionExpression();
            // The filter uses the principal's ID as RoleID, so every link row pointing at this
            // role is returned.
            oQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("RoleID", ConditionOperatorEnum.dcoEqualto, poRole.ID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));

            CRolePrivileges oRolePrivileges = new CRolePrivileges();
            ((IObjectRepository)oRolePrivileges).Init(this.moPersistCtx);
            ((IObjectRepository)oRolePrivileges).Filter = oQuery;
            return oRolePrivileges;

        }//eo RolePrivileges

        /// <summary>
        /// Binds label retrieval to a query built by the caller; the filter is used as given.
        /// </summary>
        public CSecurityLabels BulkRetriveSecurityLabels(IQuery poQuery)
        {
            //bind it to the repository
            CSecurityLabels oSecurityLabels = new CSecurityLabels();
            ((IObjectRepository)oSecurityLabels).Init(this.moPersistCtx);
            ((IObjectRepository)oSecurityLabels).Filter = poQuery;
            return oSecurityLabels;
        }//eo BulkRetriveSecurityLabels

        /// <summary>
        /// Loads one security label by SecurityLabelID, or returns null.
        /// </summary>
        public CSecurityLabel RetriveSecurityLabel(int plSecurityLabelID)
        {
            CSecurityLabel rObject = null;
            CSecurityLabels oObjects = new CSecurityLabels();
            ((IObjectRepository)oObjects).Init(this.moPersistCtx);
            ((IObjectRepository)oObjects).Filter = moddmsHelper.QueryByIDEx((IDB)this.moPersistCtx, plSecurityLabelID.ToString(), "tblSecurityLabel", "SecurityLabelID");
            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveSecurityLabel



        /// <summary>
        /// Checks pDeleteSecurityLabel first, then validates and resolves the label and calls
        /// Delete; returns true when the status becomes osDeleted.
        /// </summary>
        public bool DeactivateSecurityLabel(IEntity poSecurityLabel, string psReason)
        {
            IPersistData loData = null;
            //check for priv
            CAuthorizationManager oAM = new CAuthorizationManager();
            // The privilege is checked before the argument is validated, so a user without it gets
            // error 4121 even for a wrong entity type.
            if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pDeleteSecurityLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_SECURITYLABEL, "CSecurityManager:DeactivateSecurityLabel");
                return false;
            }//eo permission check


            //check origin
            if (poSecurityLabel.EntityTypeCode != (int)EntityTypeCodeEnum.ettSecurityLabel)
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poSecurityLabel is CEntityProxy)
            {
                loData = (IPersistData)((CEntityProxy)poSecurityLabel).GetEntity((IDB)this.moPersistCtx);
            }
            else if (poSecurityLabel is CSecurityLabel)
            {
                loData = (IPersistData)poSecurityLabel;
            }
            else
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check
            //delete
            loData.Delete();
            return (loData.Status == ObjectStatus.osDeleted);
        }//eo DeactivateSecurityLabel

        /// <summary>
        /// Reactivates a label after checking pModifySecurityLabel; returns true when the reload
        /// and update leave the status osOld, or when the label was not flagged Deactivated.
        /// </summary>
        public bool ReactivateSecurityLabel(IEntity poSecurityLabel)
        {
            // Starts false so that a denial and a failed update both return false.
            bool rResult = false;
            IPersistData loData = null;
            //check for priv
            CAuthorizationManager oAM = new CAuthorizationManager();
            // Reactivation needs the modify privilege, not the delete privilege that
            // DeactivateSecurityLabel checks.
            if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pModifySecurityLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_SECURITYLABEL, "CSecurityManager:ReactivateSecurityLabel");
                return rResult;
            }//eo permission check

            //check origin
            if (poSecurityLabel.EntityTypeCode != (int)EntityTypeCodeEnum.ettSecurityLabel)
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poSecurityLabel is CEntityProxy)
            {
                loData = (IPersistData)((CEntityProxy)poSecurityLabel).GetEntity((IDB)this.moPersistCtx);
            }
            else if (poSecurityLabel is CSecurityLabel)
            {
                loData = (IPersistData)poSecurityLabel;
            }
            else
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check


            //dtitem is delete flagged so let us reset it then save it
            if (((CSecurityLabel)loData).Deactivated)
            {
                int llID = Convert.ToInt32(loData.ID);
                CLoadReactivateArgs oArgs = new CLoadReactivateArgs();
                // Load runs with CLoadReactivateArgs before Update, so the update writes the state
                // that this load produced.
                loData.Load(oArgs);
                    
                loData.Update(true);
                // Only an osOld status after Update counts as success.
                if (loData.Status == ObjectStatus.osOld)
                {
                    rResult = true;
                }
            }
            else
            {
                //it wasnt deleted flagged in the first place
                rResult = true;
            }
            return rResult;
        }//eo ReactivateSecurityLabel

        /// <summary>
        /// Saves a label under separate privileges, pAddSecurityLabel for a new one and
        /// pModifySecurityLabel for an existing one; returns the ID, or 0 on denial.
        /// </summary>
        public int SaveSecurityLabel(CSecurityLabel poSecurityLabel)
        {
            IPersistData loData = (IPersistData)poSecurityLabel;

            CAuthorizationManager oAM = new CAuthorizationManager();

            //insert new
            if (loData.Status == ObjectStatus.osNew)
            {

                // New labels need the add privilege; denial raises 4122 before the context is
                // attached, so nothing is inserted.
                if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pAddSecurityLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_SECURITYLABEL, "CSecurityManager:SaveSecurityLabel");
                    return 0;
                }//eo permission check
                
                
                loData.PersistContext = this.moPersistCtx;
                loData.Insert(true);
            }
            //update
            else if (loData.Status == ObjectStatus.osOld)
            {

                // Existing labels need the modify privilege and raise 4123 on denial, the same
                // code the label ACE methods use.
                if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pModifySecurityLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_SECURITYLABEL, "CSecurityManager:SaveSecurityLabel");
                    return 0;
                }//eo permission check
                
                loData.Update(true);
            }
            return Convert.ToInt32(loData.ID);
        }//eo SaveSecurityLabel

        /// <summary>
        /// Saves an access entry of a label; any change to a label's entries requires
        /// pModifySecurityLabel, whether the entry is new or old.
        /// </summary>
        public int SaveSecurityLabelAce(CSecurityLabelAce poSecurityLabelAce)
        {
            CAuthorizationManager oAM = new CAuthorizationManager();

            if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pModifySecurityLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_SECURITYLABEL, "CSecurityManager:SaveSecurityLabelAce");
                return 0;
            }//eo permission check

            // The cast comes after the privilege check, so a denied call never touches the
            // argument.
            IPersistData loData = (IPersistData)poSecurityLabelAce;
            
            if (loData.Status == ObjectStatus.osNew)
            {
                loData.PersistContext = this.moPersistCtx;
                loData.Insert(true);
            }
            else if (loData.Status == ObjectStatus.osOld)
            {
                loData.Update(true);
            }
            return Convert.ToInt32(loData.ID);
        }//eo SaveSecurityLabelAce

        /// <summary>
        /// Deletes a label access entry under the same pModifySecurityLabel rule as
        /// SaveSecurityLabelAce, after checking the type code and resolving a proxy.
        /// </summary>
        public bool DeleteSecurityLabelAce(IEntity poSecurityLabelAce)
        {
            CAuthorizationManager oAM = new CAuthorizationManager();
            if ((int)oAM.AllowAccess(this.moSession.WhoAmI, PrivilegeGroupEnum.pModifySecurityLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_SECURITYLABEL, "CSecurityManager:DeleteSecurityLabelAce");
                return false;
            }//eo permission check
            
            IPersistData loData = null;
            //check origin
            if (poSecurityLabelAce.EntityTypeCode != (int)EntityTypeCodeEnum.ettSecurityLabelAce)
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poSecurityLabelAce is CEntityProxy)
            {
                loData = (IPersistData)((CEntityProxy)poSecurityLabelAce).GetEntity((IDB)this.moPersistCtx);
            }
            else if (poSecurityLabelAce is CSecurityLabelAce)
            {
                loData = (IPersistData)poSecurityLabelAce;
            }
            else
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check

            //delete
            loData.Delete();
            // True when the status after Delete is osDeleted.
            return (loData.Status == ObjectStatus.osDeleted);
        }//eo DeleteSecurityLabelAce

        /// <summary>
        /// Puts a security label on one record of a secured entity type and audits the result;
        /// returns false on any refusal.
        /// </summary>
        public bool SetSecurityLabel(IDB poDB, IEntity poEntity, IEntity poSecuritLabel)
        {
            string lsSQL = string.Empty;
            IPersistData loData = null;

            // The schema entity comes from the record's own type code, so lsEntityName and the
            // IsSecured test belong to the concrete type even for custom documents.
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(poEntity.EntityTypeCode);

            // An unknown type code returns false without raising an error or writing an audit
            // entry.
            if (oTargetEntity == null)
            {
                oTargetEntity = null;
                return false;
            }

            string lsEntityName = oTargetEntity.Name;
            // Unsecured entity types are refused with 8421 before any privilege work.
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_APPLY_SECURITYLABEL_ENTITY_UNSECURE, "CSecurityManager:SetSecurityLabel", lsEntityName);
                return false;
                
            }

            //get entity schema for the base types
            EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode));
            // Custom documents and documents switch to the base schema entity, so the privilege
            // check, table name, key column and audit name below come from the base type while
            // lsEntityName keeps the concrete name.
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
            }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // AllowAccessEx checks pSetLabel for the possibly switched entity using the master
            // session user, not poDB's session.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pSetLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                // Denial is audited as LogicalName plus _setsecuritylabel through the master
                // context before the error is raised.
                modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_setsecuritylabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SET_LABEL, "CSecurityManager:SetSecurityLabel", lsEntityName);
                return false;
            }


            // For documents, one in an unfinished workflow is audited as denied and raises 4269,
            // and one marked for deletion raises 8660 without an audit entry.
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                // The document is fetched through a CDocumentManager bound to poDB, not the master
                // context.
                IDocument oDocument = new CDocumentManager() { DB = (CDB)poDB }.RetriveDocument(poEntity.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_setsecuritylabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SET_SECURITY_LABEL_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:SetSecurityLabel", lsEntityName);
                    return false;
                }
                if (oDocument.IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SETSECURITYLABEL_DOCUMENT_MARKEDFORDELETION, "CSecurityManager:SetSecurityLabel", lsEntityName);
                    return false;
                }
            }//eo additional security checks

            else if (leBase >= EntityTypeCodeEnum.ettUser && leBase < EntityTypeCodeEnum.ettCustomDataList)
            {
                // Type codes from ettUser up to but not including ettCustomDataList are treated as
                // data list items; the item is read with the concrete type code, since no base
                // switch happens for them, and refused with 8661 if marked for deletion.
                if (new CDataManager() { DB = (CDB)poDB }.RetriveDataListItem(oTargetEntity.EntityTypeCode, poEntity.EntityID).IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SHARE_DATALISTITEM_MARKEDFORDELETION, "CSecurityManager:SetSecurityLabel", lsEntityName);
                    return false;
                }
            }//eo check for custom and core data lists

            

            // The label argument is validated only after all record checks; a wrong type code
            // throws.
            if (poSecuritLabel.EntityTypeCode != (int)EntityTypeCodeEnum.ettSecurityLabel)
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poSecuritLabel is CEntityProxy)
            {
                loData = (IPersistData)((CEntityProxy)poSecuritLabel).GetEntity((IDB)this.moPersistCtx);
            }
            else if (poSecuritLabel is CSecurityLabel)
            {
                loData = (IPersistData)poSecuritLabel;
            }//eo proxy check
            // loData stays null when the label is neither a proxy nor a CSecurityLabel, or when
            // the proxy yields nothing; both raise 8408.
            if (loData == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SECURITYLABEL_DOES_NOT_EXIST, "CSecurityManager:SetSecurityLabel");
                return false;
            }
            
            // poDB must also be an IPersistContext; the transaction, SQL and audit entries from
            // here on run on it.
            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The label ID comes from the argument's EntityID, not the resolved object; for record
            // 345 and label 12 the text is UPDATE name SET SecurityLabelID = 12 WHERE key = 345.
            oQuery.SQL = " UPDATE " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName) + " SET SecurityLabelID = " + poSecuritLabel.EntityID.ToString() + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + poEntity.EntityID.ToString();
            // The row-level condition is built for poDB's session user, while the privilege check
            // above used the master session.
            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for EDIT access privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pEditDeleteAddRevise).AccessLevel, (int)AceTypeEnum.atSetSecurityLabel, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            // AccessCheckCondition gets the user's ID and groups, the entity's edit access level
            // and the atSetSecurityLabel entry type; an empty string adds nothing, leaving the key
            // as the only filter.
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // Zero affected rows means either no such record or a row excluded by the access
            // condition; both are audited as denied and raise 4184.
            if (oPersistCtx.ExecuteNonQuery(oQuery) <= 0)
            {
                modAuditTrail.AuditEvent((IDB)oPersistCtx, oTargetEntity.LogicalName + "_setsecuritylabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST_OR_PERMISSION_DENIED_SETLABEL, "CSecurityManager:SetSecurityLabel", lsEntityName);
                return false;
            }


            // Success is audited before EndTrans, inside the same transaction as the update.
            modAuditTrail.AuditEvent((IDB)oPersistCtx, oTargetEntity.LogicalName + "_setsecuritylabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erSuccess, "");

            oPersistCtx.EndTrans();

            return true;
        }//eo SetSecurityLabel


        /// <summary>
        /// Clears a record's security label, using the same schema lookup, base-type switch,
        /// pSetLabel check and workflow check as SetSecurityLabel.
        /// </summary>
        public bool RemoveSecurityLabel(IDB poDB, IEntity poEntity)
        {
            string lsSQL = string.Empty;
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(poEntity.EntityTypeCode);

            if (oTargetEntity == null)
            {
                oTargetEntity = null;
                return false;
            }
            string lsEntityName = oTargetEntity.Name;
            // Unsecured types raise 12296 here, not the 8421 that SetSecurityLabel uses.
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY, "CSecurityManager:RemoveSecurityLabel", lsEntityName);
                return false;
            }
            //get entity schema for the base types
            EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode));
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
            }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // Removing needs the same pSetLabel privilege as setting; denial here raises 4141
            // without an audit entry.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pSetLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SET_LABEL, "CSecurityManager:RemoveSecurityLabel", lsEntityName);
                return false;
            }

            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                IDocument oDocument = new CDocumentManager() { DB = (CDB)poDB }.RetriveDocument(poEntity.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_removesecuritylabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_REMOVE_SECURITY_LABEL_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:RemoveSecurityLabel", lsEntityName);
                    return false;
                }
            }//eo additional security checks

            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Setting SecurityLabelID to NULL is the whole removal; for record 345 the text is
            // UPDATE name SET SecurityLabelID = NULL WHERE key = 345, plus any access condition.
            oQuery.SQL = " UPDATE " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName) + " SET SecurityLabelID = NULL " + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + poEntity.EntityID.ToString();
            
            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for EDIT access privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pEditDeleteAddRevise).AccessLevel, (int)AceTypeEnum.atSetSecurityLabel, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            // The condition reuses the edit access level and atSetSecurityLabel, so whoever may
            // set a label on the row may also clear it.
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // No affected row raises 4184, the same code SetSecurityLabel raises.
            if (oPersistCtx.ExecuteNonQuery(oQuery) <= 0)
            {
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST_OR_PERMISSION_DENIED_SETLABEL, "CSecurityManager:RemoveSecurityLabel", lsEntityName);
                return false;
            }

            oPersistCtx.EndTrans();

            return true;
        }//eo RemoveSecurityLabel


        /// <summary>
        /// Makes a user the owner of one record, setting both owner and owning group, after the
        /// same record checks used for labels.
        /// </summary>
        public bool Assign(IDB poDB, IEntity poEntity, ISecurityPrincipal poPrincipal)
        {
            string lsSQL = string.Empty;
            CUser loUser = null;

            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(poEntity.EntityTypeCode);

            if (oTargetEntity == null)
            {
                oTargetEntity = null;
                return false;
            }

            string lsEntityName = oTargetEntity.Name;
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY, "CSecurityManager:Assign", lsEntityName);
                return false;
            }
            //get entity schema for the base types
            EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode));
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
            }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // An ownership change needs pAssign; denial is audited as LogicalName plus _assign and
            // raises 4142.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pAssign) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_assign", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ASSIGN, "CSecurityManager:Assign", lsEntityName);
                return false;
            }

            // Documents are refused when in an unfinished workflow, which is audited and raises
            // 4275, or when marked for deletion, which raises 8659.
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                IDocument oDocument = new CDocumentManager() { DB = (CDB)poDB }.RetriveDocument(poEntity.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_assign", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ASSIGN_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:Assign", lsEntityName);
                    return false;
                }
                if (oDocument.IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ASSIGN_DOCUMENT_MARKEDFORDELETION, "CSecurityManager:Assign", lsEntityName);
                    return false;
                }
            }//eo additional security checks
            else if (leBase >= EntityTypeCodeEnum.ettUser && leBase < EntityTypeCodeEnum.ettCustomDataList)
            {
                // Data list items marked for deletion raise 8663.
                if (new CDataManager() { DB = (CDB)poDB }.RetriveDataListItem(oTargetEntity.EntityTypeCode, poEntity.EntityID).IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ASSIGN_DATALISTITEM_MARKEDFORDELETION, "CSecurityManager:Assign", lsEntityName);
                    return false;
                }
            }//eo check for custom and core data lists

            // Only user principals can own a record; groups and roles throw before any update.
            if (poPrincipal.PrincipalType != SecurityPrincipalTypeEnum.User)
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poPrincipal is CSecurityObjectProxy)
            {
                // A user proxy is resolved through the master database, not poDB.
                loUser = (CUser)((CSecurityObjectProxy)poPrincipal).GetPrincipal((CMasterDB)this.moPersistCtx);
            }
            else if (poPrincipal is CUser)
            {
                loUser = (CUser)poPrincipal;
            }//eo proxy check
            // Reached when the principal is a user but neither a proxy nor a CUser, or when the
            // proxy yields no user; raises 8410.
            if (loUser == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_PRINCIPAL_DOESNOT_EXIST, "CSecurityManager:Assign");
                return false;
            }

            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The owning group is the new owner's primary group, so both columns change together;
            // for user OID 8 with primary group 2 on record 345 the text is SET OwnerID =
            // 8,OwningGroupID = 2 WHERE key = 345.
            oQuery.SQL = " UPDATE " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName) + " SET OwnerID = " + loUser.OID.ToString() + ",OwningGroupID = " + loUser.PrimaryGroup.ID.ToString() + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + poEntity.EntityID.ToString();
            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for EDIT access privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pUpdateOwnerGroup).AccessLevel, (int)AceTypeEnum.atAssign, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            // The condition uses the entity's pUpdateOwnerGroup access level with atAssign, not
            // the edit level used for labels.
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // No affected row is audited as denied and raises 4185.
            if (oPersistCtx.ExecuteNonQuery(oQuery) <= 0)
            {
                modAuditTrail.AuditEvent((IDB)oPersistCtx, oTargetEntity.LogicalName + "_assign", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erPermissionDenied, "");
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST_OR_ACCESS_DENIED_ASSIGN, "CSecurityManager:Assign", lsEntityName);
                return false;
            }

            modAuditTrail.AuditEvent((IDB)oPersistCtx, oTargetEntity.LogicalName + "_assign", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poEntity.EntityID, EventResultEnum.erSuccess, "");

            oPersistCtx.EndTrans();

            return true;
        }//eo Assign

        /// <summary>
        /// Removes one share entry after verifying that the user may alter the ACL of the record it
        /// targets; returns true only when the entry was deleted.
        /// </summary>
        public bool RemoveShare(IDB poDB, IEntity poAce)
        {
            bool rResult = false;
            string lsSQL = string.Empty;
            IPersistData loData = null;
            //check origin
            if (poAce.EntityTypeCode != (int)EntityTypeCodeEnum.ettEntityAcl)
            {
                // Only entity ACL entries are accepted; the type code is tested before any proxy
                // is loaded.
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poAce is CEntityProxy)
            {
                // Proxies load from poDB, the same database the ACE retrieval methods below bind
                // to.
                loData = (IPersistData)((CEntityProxy)poAce).GetEntity(poDB);
            }
            else if (poAce is CEntityAccessAce)
            {
                loData = (IPersistData)poAce;
            }
            else
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check
            CEntityAccessAce loAce = (CEntityAccessAce)loData;
            // The protected record is named by the entry's Target, so every schema and document
            // check uses Target's type code and ID.
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(loAce.Target.EntityTypeCode);

            if (oTargetEntity == null)
            {
                oTargetEntity = null;
                return rResult;
            }

            string lsEntityName = oTargetEntity.Name;
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY, "CSecurityManager:RemoveShare", lsEntityName);
                return rResult;
            }
            
            //get entity schema for the base types
            EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(loAce.Target.EntityTypeCode));
            // As in Share, documents use the base schema entity from here on.
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
            }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // Removing a share needs pShare, the same privilege that creates one; denial raises
            // 4143 without an audit entry.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pShare) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SHARE, "CSecurityManager:RemoveShare", lsEntityName);
                return rResult;
            }

            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                IDocument oDocument = new CDocumentManager() {DB = (CDB)poDB}.RetriveDocument(loAce.Target.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_share", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, loAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_REMOVE_SHARE_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:RemoveShare", lsEntityName);
                    return false;
                }
            }//eo additional security checks

            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // Instead of an update, a SELECT of the key tests visibility: for target 345 it reads
            // SELECT key FROM name WHERE key = 345, followed by any access condition.
            oQuery.SQL = " SELECT " + oTargetEntity.Attributes.PrimaryKey.SchemaName + "";
            oQuery.SQL = oQuery.SQL + " FROM " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName) + "";
            oQuery.SQL = oQuery.SQL + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + loAce.Target.EntityID.ToString();

            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for alter acl privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pAclAlter).AccessLevel, (int)AceTypeEnum.atShare, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            // The condition uses the pAclAlter access level and the atShare entry type, the same
            // pair Share applies.
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // The scalar converted to int is 0 when no row passes the condition; that raises 4186
            // without an audit entry.
            if (Convert.ToInt32(oPersistCtx.ExecuteScalar(oQuery, Convert.ToString(0))) == 0)
            {
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACE_DOES_NOT_EXIST_OR_ACCESS_DENIED_DELETESHARE, "CSecurityManager:RemoveShare");

                return rResult;
            }

            oPersistCtx.EndTrans();
            //save or delete if allow or deny bits are zero
            if((int)loAce.AceTypeMask == 0)
            {
                // Only an entry whose AceTypeMask is 0, the kind BulkRetriveShareAce lists, is
                // deleted; any other mask leaves the entry in place and the method returns false.
                loData.Delete();
                rResult = (loData.Status == ObjectStatus.osDeleted);
            }
            return rResult;
        }//eo RemoveShare

        /// <summary>
        /// Removes one restriction entry under pRestrict and the pAclRestrict access level,
        /// following the same steps as RemoveShare.
        /// </summary>
        public bool RemoveRestriction(IDB poDB, IEntity poAce)
        {
            bool rResult = false;
            string lsSQL = string.Empty;
            IPersistData loData = null;
            //check origin
            if (poAce.EntityTypeCode != (int)EntityTypeCodeEnum.ettEntityAcl)
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }
            else if (poAce is CEntityProxy)
            {
                loData = (IPersistData)((CEntityProxy)poAce).GetEntity(poDB);
            }
            else if (poAce is CEntityAccessAce)
            {
                loData = (IPersistData)poAce;
            }
            else
            {
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }//eo proxy check
            CEntityAccessAce loAce = (CEntityAccessAce)loData;
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(loAce.Target.EntityTypeCode);

            if (oTargetEntity == null)
            {
                oTargetEntity = null;
                return rResult;
            }

            string lsEntityName = oTargetEntity.Name;
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY, "CSecurityManager:RemoveRestriction", lsEntityName);
                return rResult;
            }

            //get entity schema for the base types
            EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(loAce.Target.EntityTypeCode));
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
            }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // Denial raises 4144 without an audit entry; only the workflow refusal below is
            // audited.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pRestrict) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RESTRICT, "CSecurityManager:RemoveRestriction", lsEntityName);
                return rResult;
            }

            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                IDocument oDocument = new CDocumentManager() { DB = (CDB)poDB }.RetriveDocument(loAce.Target.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_restrict", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, loAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_REMOVE_RESTRICT_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:RemoveRestriction", lsEntityName);
                    return rResult;
                }
            }//eo additional security checks
            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT " + oTargetEntity.Attributes.PrimaryKey.SchemaName + "";
            oQuery.SQL = oQuery.SQL + " FROM " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName) + "";
            oQuery.SQL = oQuery.SQL + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + loAce.Target.EntityID.ToString();

            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for alter acl privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pAclRestrict).AccessLevel, (int)AceTypeEnum.atRestrict, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // Zero from the key SELECT raises 4187.
            if (Convert.ToInt32(oPersistCtx.ExecuteScalar(oQuery, Convert.ToString(0))) == 0)
            {
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACE_DOES_NOT_EXIST_OR_ACCESS_DENIED_DELETERESTRICTACE, "CSecurityManager:RemoveRestriction");

                return rResult;
            }

            oPersistCtx.EndTrans();
            //save or delete if allow or deny bits are zero
            if (loAce.AceTypeMask == AceTypeEnum.atRestrict)
            {
                // The entry is deleted only when its mask equals atRestrict; with any other type
                // it passes the checks but stays, and the method returns false.
                loData.Delete();
                rResult = (loData.Status == ObjectStatus.osDeleted);
            }
            return rResult;
        }//eo RemoveRestriction

        /// <summary>
        /// Adds or updates a share entry on a record after the record and ACL checks; returns the
        /// entry's ID, or 0 on any refusal.
        /// </summary>
        public int Share(IDB poDB, CEntityAccessAce poAce)
        {
            string lsSQL = string.Empty;
            //pull the document object
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(poAce.Target.EntityTypeCode);
            
            // An unknown target type returns 0 directly, without an error.
            if (oTargetEntity == null)
            {
                return 0;
            }
            string lsEntityName = oTargetEntity.Name;
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY, "CSecurityManager:Share", oTargetEntity.Name);
                return 0;
            }
            //get entity schema for the base types
             EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(poAce.Target.EntityTypeCode));
             if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument )
             {
                 oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
             }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // pShare is checked against the master session; denial is audited as LogicalName plus
            // _share and raises 4143.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pShare) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_share", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SHARE, "CSecurityManager:Share", lsEntityName);
                return 0;
            }

            // Documents in an unfinished workflow are audited and raise 4271, those marked for
            // deletion raise 8657; data list items marked for deletion raise 8661, the code
            // SetSecurityLabel also uses.
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                IDocument oDocument = new CDocumentManager() { DB = (CDB)poDB }.RetriveDocument(poAce.Target.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_share", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SHARE_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:Share", lsEntityName);
                    return 0;
                }
                if (oDocument.IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SHARE_DOCUMENT_MARKEDFORDELETION, "CSecurityManager:Share", lsEntityName);
                    return 0;
                }
            }//eo additional security checks
            else if (leBase >= EntityTypeCodeEnum.ettUser && leBase < EntityTypeCodeEnum.ettCustomDataList)
            {
                if (new CDataManager() { DB = (CDB)poDB }.RetriveDataListItem(oTargetEntity.EntityTypeCode, poAce.Target.EntityID).IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SHARE_DATALISTITEM_MARKEDFORDELETION, "CSecurityManager:Share", lsEntityName);
                    return 0;
                }
            }//eo check for custom and core data lists

            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The visibility probe is the same key SELECT as in RemoveShare, filtered by the
            // pAclAlter level and atShare.
            oQuery.SQL = " SELECT " + oTargetEntity.Attributes.PrimaryKey.SchemaName;
            oQuery.SQL = oQuery.SQL + " FROM " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName);
            oQuery.SQL = oQuery.SQL + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + poAce.Target.EntityID.ToString();

            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for alter acl privilege */
             lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pAclAlter).AccessLevel, (int)AceTypeEnum.atShare, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
             if (lsSQL.Length != 0)
             {
                 oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
             }    

             // 0 means the user cannot alter this record's ACL; it is audited as denied and raises
             // 4188.
             if (Convert.ToInt32(oPersistCtx.ExecuteScalar(oQuery, Convert.ToString(0))) == 0)
             {
                 modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_share", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                 oPersistCtx.EndTrans();
                 modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SHARE_RECORD, "CSecurityManager:Share");

                 return 0;
             }

             oPersistCtx.EndTrans();


             // The entry is saved through poDB, so it is stored in the record's database, not the
             // master one.
             IPersistData loData = (IPersistData)poAce;
             if (loData.Status == ObjectStatus.osNew)
             {
                 loData.PersistContext = (IPersistContext)poDB;
                 loData.Insert(true);
                 // The success audit is written only on insert.
                 modAuditTrail.AuditEvent(poDB, oTargetEntity.LogicalName + "_share", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erSuccess, "");
             }
             //update
             else if (loData.Status == ObjectStatus.osOld)
             {
                 loData.Update(true);
             }
             // Returns the ID through Convert.ToInt32, which gives 0 for a null ID string.
             return Convert.ToInt32(loData.ID);
        }//end share

        /// <summary>
        /// Adds or updates a restriction entry under pRestrict and the pAclRestrict access level;
        /// returns a boolean derived from the saved ID.
        /// </summary>
        public bool Restrict(IDB poDB, CEntityAccessAce poAce)
        {
            bool rResult = false;
            string lsSQL = string.Empty;
            //pull the document object
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode(poAce.Target.EntityTypeCode);
            
            if (oTargetEntity == null)
            {
                return rResult;
            }
            string lsEntityName = oTargetEntity.Name;
            if (!oTargetEntity.IsSecured)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_OPERATION_NOT_ALLOWED_ON_AN_UNSECURE_ENTITY, "CSecurityManager:Restrict", lsEntityName);
                return rResult;
            }
            //get entity schema for the base types
            EntityTypeCodeEnum leBase = (EntityTypeCodeEnum)(moddmsHelper.GetBaseEntityTypeCode(poAce.Target.EntityTypeCode));
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)leBase);
            }

            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // Denial is audited as LogicalName plus _restrict and raises 4144.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pRestrict) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_restrict", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RESTRICT, "CSecurityManager:Restrict", lsEntityName);
                return rResult;
            }

            // For documents, the workflow refusal is audited and raises 4273 and the deletion mark
            // raises 8658; data list items marked for deletion raise 8662.
            if (leBase == EntityTypeCodeEnum.ettCustomDocument || leBase == EntityTypeCodeEnum.ettDocument)
            {
                IDocument oDocument = new CDocumentManager() { DB = (CDB)poDB }.RetriveDocument(poAce.Target.EntityID);
                //restrict if the document is in a workflow and not concluded
                if (moddmsHelper.RestrictDocumentActionWhenInWorkflow((CDB)poDB, oDocument))
                {
                    modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_restrict", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RESTRICT_DOCUMENT_WHEN_IN_WORKFLOW, "CSecurityManager:Restrict", lsEntityName);
                    return rResult;
                }
                if (oDocument.IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_RESTRICT_DOCUMENT_MARKEDFORDELETION, "CSecurityManager:Restrict", lsEntityName);
                    return false;
                }
            }//eo additional security checks
            else if (leBase >= EntityTypeCodeEnum.ettUser && leBase < EntityTypeCodeEnum.ettCustomDataList)
            {
                if (new CDataManager() { DB = (CDB)poDB }.RetriveDataListItem(oTargetEntity.EntityTypeCode, poAce.Target.EntityID).IsMarkedForDeletion)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_RESTRICT_DATALISTITEM_MARKEDFORDELETION, "CSecurityManager:Restrict", lsEntityName);
                    return false;
                }
            }//eo check for custom and core data lists

            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT " + oTargetEntity.Attributes.PrimaryKey.SchemaName;
            oQuery.SQL = oQuery.SQL + " FROM " + moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName);
            oQuery.SQL = oQuery.SQL + " WHERE " + oTargetEntity.Attributes.PrimaryKey.SchemaName + " = " + poAce.Target.EntityID.ToString();

            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for alter acl privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pAclRestrict).AccessLevel, (int)AceTypeEnum.atRestrict, moddmsHelper.GetVirtualEntitySchemaName(oTargetEntity.SchemaName), oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // Zero from the probe is audited as denied and raises 4189.
            if (Convert.ToInt32(oPersistCtx.ExecuteScalar(oQuery, Convert.ToString(0))) == 0)
            {
                modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_restrict", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erPermissionDenied, "");
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RESTRICT_RECORD, "CSecurityManager:Restrict");

                return rResult;
            }

            oPersistCtx.EndTrans();

            IPersistData loData = (IPersistData)poAce;
            if (loData.Status == ObjectStatus.osNew)
            {
                loData.PersistContext = (IPersistContext)poDB;
                loData.Insert(true);
                // As in Share, only an insert writes the success audit.
                modAuditTrail.AuditEvent(poDB, oTargetEntity.LogicalName + "_restrict", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poAce.Target.EntityID, EventResultEnum.erSuccess, "");
            }
            //update
            else if (loData.Status == ObjectStatus.osOld)
            {
                loData.Update(true);
            }
            // The ID text becomes the result: Boolean.TryParse accepts only true or false text, so
            // a numeric ID such as 57 fails it, is parsed to 57 and converts to true, while an ID
            // of 0 gives false.
            string lsReturn = loData.ID;
            if (!Boolean.TryParse(lsReturn, out rResult))
            {
                // ID text that is neither numeric nor true or false makes Int32.Parse throw a
                // FormatException.
                return Convert.ToBoolean(Int32.Parse(lsReturn));
            }

            return rResult;
        }//eo Restrict

        /// <summary>
        /// Lists a record's share entries from poDB, with the creator and modifier names joined in.
        /// </summary>
        public CEntityAccessAces BulkRetriveShareAce(IDB poDB, IEntity poEntity)
        {
            //bind it to the repository
            CEntityAccessAces loAces = new CEntityAccessAces();
            ((IObjectRepository)loAces).Init((IPersistContext)poDB);
            CPassThroughQuery oQuery = new CPassThroughQuery();
            // The same column list is repeated in the other three ACE queries below, so a column
            // change has to be made in all four.
            oQuery.SQL = " SELECT tblExtLabelAce.ExtLabelAceID,tblExtLabelAce.AceAccessTypeMask,tblExtLabelAce.EntityObjectID,tblExtLabelAce.EntityTypeCode,"+
                       " tblExtLabelAce.PrincipalID,tblExtLabelAce.PrincipalIDName,tblExtLabelAce.PrincipalType,tblExtLabelAce.PermissionBitMask,tblExtLabelAce.CreatorID,"+
                       " Creator.UserFullName AS CreatorIDName,tblExtLabelAce.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,tblExtLabelAce.CreatedDate,"+
                       " tblExtLabelAce.ModifiedDate ";
            // The two tblUserAudit aliases supply CreatorIDName and ModifiedByUserIDName; being
            // inner joins, they drop any entry whose creator or modifier has no audit row.
            oQuery.SQL += " FROM ((" + "" + "" + "tblExtLabelAce" + "" + " " + "" + "" + " INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblExtLabelAce.CreatorID)  " +
                          "INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblExtLabelAce.ModifiedByUserID) ";
            // Entries are matched by EntityObjectID plus the base type code, so a custom
            // document's entries are found under its base type.
            oQuery.SQL = oQuery.SQL + " WHERE EntityObjectID = " + poEntity.EntityID.ToString();
            oQuery.SQL = oQuery.SQL + " AND BaseEntityTypeCode = " + moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode).ToString();
            oQuery.SQL = oQuery.SQL + " AND AceAccessTypeMask = " + 0.ToString();//only retrive the allows
            ((IObjectRepository)loAces).Filter = oQuery;
            return loAces;
        }//eo BulkRetriveShareAce

        /// <summary>
        /// Lists a record's restriction entries, built like BulkRetriveShareAce but filtered on
        /// AceAccessTypeMask 1.
        /// </summary>
        public CEntityAccessAces BulkRetriveRestrictAce(IDB poDB, IEntity poEntity)
        {
            //bind it to the repository
            CEntityAccessAces loAces = new CEntityAccessAces();
            ((IObjectRepository)loAces).Init((IPersistContext)poDB);
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT tblExtLabelAce.ExtLabelAceID,tblExtLabelAce.AceAccessTypeMask,tblExtLabelAce.EntityObjectID,tblExtLabelAce.EntityTypeCode,"+
                       " tblExtLabelAce.PrincipalID,tblExtLabelAce.PrincipalIDName,tblExtLabelAce.PrincipalType,tblExtLabelAce.PermissionBitMask,tblExtLabelAce.CreatorID,"+
                       " Creator.UserFullName AS CreatorIDName,tblExtLabelAce.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,tblExtLabelAce.CreatedDate,"+
                       " tblExtLabelAce.ModifiedDate ";
            oQuery.SQL += " FROM ((" + "" + "" + "tblExtLabelAce" + "" + " " + "" + "" + " INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblExtLabelAce.CreatorID)  " +
                          "INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblExtLabelAce.ModifiedByUserID) ";
            oQuery.SQL = oQuery.SQL + " WHERE EntityObjectID = " + poEntity.EntityID.ToString();
            oQuery.SQL = oQuery.SQL + " AND BaseEntityTypeCode = " + moddmsHelper.GetBaseEntityTypeCode(poEntity.EntityTypeCode).ToString();
            oQuery.SQL = oQuery.SQL + " AND AceAccessTypeMask = " + 1.ToString();//only retrive the denies
            ((IObjectRepository)loAces).Filter = oQuery;
            return loAces;
        }//eo BulkRetriveRestrictAce

        /// <summary>
        /// Loads one share entry by ExtLabelAceID; an ID that belongs to a restriction entry gives
        /// null because the mask must be 0.
        /// </summary>
        public CEntityAccessAce RetriveShareAce(IDB poDB, int plAceID)
        {
            CEntityAccessAce rObject = null;
            CEntityAccessAces oObjects = new CEntityAccessAces();
            ((IObjectRepository)oObjects).Init((IPersistContext)poDB);


            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT tblExtLabelAce.ExtLabelAceID,tblExtLabelAce.AceAccessTypeMask,tblExtLabelAce.EntityObjectID,tblExtLabelAce.EntityTypeCode," +
                       " tblExtLabelAce.PrincipalID,tblExtLabelAce.PrincipalIDName,tblExtLabelAce.PrincipalType,tblExtLabelAce.PermissionBitMask,tblExtLabelAce.CreatorID," +
                       " Creator.UserFullName AS CreatorIDName,tblExtLabelAce.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,tblExtLabelAce.CreatedDate," +
                       " tblExtLabelAce.ModifiedDate ";
            oQuery.SQL += " FROM ((" + "" + "" + "tblExtLabelAce" + "" + " " + "" + "" + " INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblExtLabelAce.CreatorID)  " +
                          "INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblExtLabelAce.ModifiedByUserID) ";
            oQuery.SQL = oQuery.SQL + " WHERE ExtLabelAceID = " + plAceID.ToString();
            oQuery.SQL = oQuery.SQL + " AND AceAccessTypeMask = " + 0.ToString();
            ((IObjectRepository)oObjects).Filter = oQuery;
            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveShareAce

        /// <summary>
        /// Loads an entry by ID whatever its mask, so it returns shares and restrictions alike.
        /// </summary>
        public CEntityAccessAce RetriveEntityAccessAce(IDB poDB, int plAceID)
        {
            CEntityAccessAce rObject = null;
            CEntityAccessAces oObjects = new CEntityAccessAces();
            ((IObjectRepository)oObjects).Init((IPersistContext)poDB);

            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT tblExtLabelAce.ExtLabelAceID,tblExtLabelAce.AceAccessTypeMask,tblExtLabelAce.EntityObjectID,tblExtLabelAce.EntityTypeCode," +
                       " tblExtLabelAce.PrincipalID,tblExtLabelAce.PrincipalIDName,tblExtLabelAce.PrincipalType,tblExtLabelAce.PermissionBitMask,tblExtLabelAce.CreatorID," +
                       " Creator.UserFullName AS CreatorIDName,tblExtLabelAce.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,tblExtLabelAce.CreatedDate," +
                       " tblExtLabelAce.ModifiedDate ";
            oQuery.SQL += " FROM ((tblExtLabelAce  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblExtLabelAce.CreatorID)  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblExtLabelAce.ModifiedByUserID) ";
            oQuery.SQL = oQuery.SQL + " WHERE ExtLabelAceID = " + plAceID.ToString();
            ((IObjectRepository)oObjects).Filter = oQuery;
            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveEntityAccessAce

        /// <summary>
        /// Loads one restriction entry; a share entry with the same ID gives null because of the
        /// mask filter.
        /// </summary>
        public CEntityAccessAce RetriveRestrictAce(IDB poDB, int plAceID)
        {
            CEntityAccessAce rObject = null;
            CEntityAccessAces oObjects = new CEntityAccessAces();
            ((IObjectRepository)oObjects).Init((IPersistContext)poDB);


            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT tblExtLabelAce.ExtLabelAceID,tblExtLabelAce.AceAccessTypeMask,tblExtLabelAce.EntityObjectID,tblExtLabelAce.EntityTypeCode," +
                       " tblExtLabelAce.PrincipalID,tblExtLabelAce.PrincipalIDName,tblExtLabelAce.PrincipalType,tblExtLabelAce.PermissionBitMask,tblExtLabelAce.CreatorID," +
                       " Creator.UserFullName AS CreatorIDName,tblExtLabelAce.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,tblExtLabelAce.CreatedDate," +
                       " tblExtLabelAce.ModifiedDate ";
            oQuery.SQL += " FROM ((tblExtLabelAce  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblExtLabelAce.CreatorID) " +
                          " INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblExtLabelAce.ModifiedByUserID) ";
            oQuery.SQL = oQuery.SQL + " WHERE ExtLabelAceID = " + plAceID.ToString();
            oQuery.SQL = oQuery.SQL + " AND AceAccessTypeMask = " + 1.ToString();
            ((IObjectRepository)oObjects).Filter = oQuery;
            if (oObjects.Count > 0)
            {
                rObject = oObjects.Item(0);
            }
            return rObject;
        }//eo RetriveRestrictAce

        /// <summary>
        /// Loads one label access entry through the master context, together with its label's name
        /// and LabelTypeMask.
        /// </summary>
        public CSecurityLabelAce RetriveSecurityLabelAce(int plAceID)
        {
            CSecurityLabelAce rObject = null;
            CSecurityLabelAces oAces = new CSecurityLabelAces();
            ((IObjectRepository)oAces).Init(this.moPersistCtx);

            //build the query
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT tblSecurityLabelAce.AceID,tblSecurityLabelAce.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName,"+
            " tblSecurityLabel.LabelTypeMask,tblSecurityLabelAce.PrincipalID,tblSecurityLabelAce.PrincipalIDName,tblSecurityLabelAce.PrincipalType,"+
            " tblSecurityLabelAce.PermissionBitMask,tblSecurityLabelAce.CreatedDate,tblSecurityLabelAce.ModifiedDate ";
            // The inner join to tblSecurityLabel supplies the label columns; an entry whose label
            // row is missing is not returned.
            oQuery.SQL += " FROM " + "" + "tblSecurityLabelAce" + "" + " INNER JOIN " + "" + "tblSecurityLabel" + "" + " ON " + "" + "tblSecurityLabelAce" + "" + "." + "SecurityLabelID" + "" + " = " + "tblSecurityLabel" + "" + "." + "SecurityLabelID" + "" + " ";
            oQuery.SQL = oQuery.SQL + " WHERE AceID = " + plAceID.ToString();

            ((IObjectRepository)oAces).Filter = oQuery;
            if (oAces.Count > 0)
            {
                rObject = oAces.Item(0);
            }
            return rObject;
        }//eo RetriveSecurityLabelAce

        /// <summary>
        /// Lists every access entry of one label, joined to the label the same way and keyed by the
        /// label's EntityID.
        /// </summary>
        public CSecurityLabelAces BulkRetriveSecurityLabelAce(IEntity poSecurityLabel)
        {
            //bind it to the repository
            CSecurityLabelAces oAces = new CSecurityLabelAces();
            ((IObjectRepository)oAces).Init(this.moPersistCtx);

            //build the query
            CPassThroughQuery oQuery = new CPassThroughQuery();
            oQuery.SQL = " SELECT tblSecurityLabelAce.AceID,tblSecurityLabelAce.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName," +
            " tblSecurityLabel.LabelTypeMask,tblSecurityLabelAce.PrincipalID,tblSecurityLabelAce.PrincipalIDName,tblSecurityLabelAce.PrincipalType," +
            " tblSecurityLabelAce.PermissionBitMask,tblSecurityLabelAce.CreatedDate,tblSecurityLabelAce.ModifiedDate ";
            oQuery.SQL += " FROM " + "" + "tblSecurityLabelAce" + "" + " INNER JOIN " + "" + "tblSecurityLabel" + "" + " ON " + "" + "tblSecurityLabelAce" + "" + "." + "SecurityLabelID" + "" + " = " + "tblSecurityLabel" + "" + "." + "SecurityLabelID" + "" + " ";
            oQuery.SQL = oQuery.SQL + " WHERE tblSecurityLabelAce.SecurityLabelID = " + poSecurityLabel.EntityID.ToString();

            ((IObjectRepository)oAces).Filter = oQuery;
            return oAces;
        }//eo BulkRetriveSecurityLabelAce


    
        /// <summary>
        /// Sets or clears the label a folder assigns to its content; a null label clears it.
        /// </summary>
        public bool SetContentSecurityLabel(IDB poDB, IEntity poFolder, IEntity poContentSecuritLabel)
        {
            string lsSQL = string.Empty;
            IPersistData loData = null;

            //validate
            if (poFolder.EntityTypeCode  != (int)EntityTypeCodeEnum.ettFolder)
            {
                // Only folders are accepted; any other type code throws before the schema is read.
                throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
            }

            // The folder's schema entity is taken directly by the folder type code, with no
            // base-type switch.
            CEntity oTargetEntity = poDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.ettFolder);
            if (oTargetEntity == null)
            {
                oTargetEntity = null;
                return false;
            }

            string lsEntityName = oTargetEntity.Name;
           
            //permission check
            CAuthorizationManager oAM = new CAuthorizationManager();
            // pSetLabel is checked on the folder entity; denial is audited as LogicalName plus
            // _SetContentSecurityLabel and raises 4141.
            if ((int)oAM.AllowAccessEx(this.moSession.WhoAmI, oTargetEntity, PrivilegeGroupEnum.pSetLabel) == Convert.ToInt32(dmsFalseTrueEnum.dmsFalse))
            {
                modAuditTrail.AuditEvent((IDB)this.moPersistCtx, oTargetEntity.LogicalName + "_SetContentSecurityLabel", EventGroupEnum.egOthers, (int)EntityTypeCodeEnum.ettFolder, poFolder.EntityID, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_SET_LABEL, "CSecurityManager:SetContentSecurityLabel", lsEntityName);
                return false;
            }




            // A non-null label is validated and resolved as in SetSecurityLabel; a null label
            // skips this and leads to clearing.
            if (poContentSecuritLabel != null)
            {
                if (poContentSecuritLabel.EntityTypeCode != (int)EntityTypeCodeEnum.ettSecurityLabel)
                {
                    throw new System.Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH/* Invalid cast*/, new string[] { }));
                }
                else if (poContentSecuritLabel is CEntityProxy)
                {
                    loData = (IPersistData)((CEntityProxy)poContentSecuritLabel).GetEntity((IDB)this.moPersistCtx);
                }
                else if (poContentSecuritLabel is CSecurityLabel)
                {
                    loData = (IPersistData)poContentSecuritLabel;
                }//eo proxy check
                if (loData == null)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SECURITYLABEL_DOES_NOT_EXIST, "CSecurityManager:SetContentSecurityLabel");
                    return false;
                }
            }

            IPersistContext oPersistCtx = (IPersistContext)poDB;
            oPersistCtx.BeginTrans();
            CPassThroughQuery oQuery = new CPassThroughQuery();

            // For folder 17 the clearing text is UPDATE tblFolder SET ContentSecurityLabelID =
            // NULL WHERE FolderID = 17, and with label 4 it sets ContentSecurityLabelID = 4
            // instead.
            if (poContentSecuritLabel == null)
            {
                oQuery.SQL = " UPDATE tblFolder SET ContentSecurityLabelID = NULL " +
                             "WHERE FolderID = " + poFolder.EntityID.ToString();
            }
            else
            {
                oQuery.SQL = " UPDATE tblFolder SET ContentSecurityLabelID = " + poContentSecuritLabel.EntityID.ToString() +
                             " WHERE FolderID = " + poFolder.EntityID.ToString();
            }
            // Unlike the other record methods, the access condition gets the plain SchemaName, not
            // the name from GetVirtualEntitySchemaName.
            CUserAccount loUA = poDB.Session.WhoAmI;
            /* Check for EDIT access privilege */
            lsSQL = oPersistCtx.Adaptor().AccessCheckCondition(loUA.UserID, loUA.PrimaryGroup.ID, loUA.OUGroups.GetString(), loUA.UserGroups.GetString(), (int)oTargetEntity.UserPrivileges.GetPrivilegeByGroup(PrivilegeGroupEnum.pEditDeleteAddRevise).AccessLevel, (int)AceTypeEnum.atSetSecurityLabel, oTargetEntity.SchemaName, oTargetEntity.Attributes.PrimaryKey.SchemaName, oTargetEntity.EntityTypeCode);
            if (lsSQL.Length != 0)
            {
                oQuery.SQL = oQuery.SQL + " AND (" + lsSQL + ")";
            }

            // No affected row is audited as denied and raises 4184, the same code SetSecurityLabel
            // uses.
            if (oPersistCtx.ExecuteNonQuery(oQuery) <= 0)
            {
                modAuditTrail.AuditEvent((IDB)oPersistCtx, oTargetEntity.LogicalName + "_SetContentSecurityLabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poFolder.EntityID, EventResultEnum.erPermissionDenied, "");
                oPersistCtx.EndTrans();
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST_OR_PERMISSION_DENIED_SETLABEL, "CSecurityManager:SetContentSecurityLabel", lsEntityName);
                return false;
            }


            // Success is audited inside the transaction, before EndTrans.
            modAuditTrail.AuditEvent((IDB)oPersistCtx, oTargetEntity.LogicalName + "_SetContentSecurityLabel", EventGroupEnum.egOthers, oTargetEntity.EntityTypeCode, poFolder.EntityID, EventResultEnum.erSuccess, "");

            oPersistCtx.EndTrans();

            return true;
        }//eo SetContentSecurityLabel
    }//eo CSecurityManager Class
}//eo namespace
