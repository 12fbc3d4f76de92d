/*
 * Reads policy rows from tblPolicy into CPolicies repositories bound to the master database, and
 * saves a single policy after a permission check, writing audit entries. MasterDB must be set
 * before any member is used, because the repositories take their persist context from it and
 * SavePolicy takes the current user from its session.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public class CPolicyManager
    {
        private CMasterDB moMasterDB;
        public CMasterDB MasterDB
        {
            get
            {
                return moMasterDB;
            }
            set
            {
                moMasterDB = value;
            }
        }
        /// <summary>
        /// Each read builds a new query and a new collection with no caching here;
        /// CPolicyManagementService keeps its own copy.
        /// </summary>
        public CPolicies Policies
        {
            get
            {
                CPassThroughQuery lpoQuery = new CPassThroughQuery();
                lpoQuery.SQL = " SELECT * FROM tblPolicy ";

                return this.BulkRetrivePolicies(lpoQuery);
            }
        }

        public CPolicies RetrivePoliciesByCategory(PolicyCategoryEnum peCategory)
        {
            CPassThroughQuery lpoQuery = new CPassThroughQuery();
            // The category's integer value goes straight into the WHERE clause.
            lpoQuery.SQL = " SELECT * FROM tblPolicy WHERE PoliCatID = " + ((int)peCategory).ToString();

            return this.BulkRetrivePolicies(lpoQuery);
        }
        /// <summary>
        /// Save change of policies and return PolicyID
        /// </summary>
        public int SavePolicy(CTicket poTicket, CPolicy poPolicy)
        {
            CAuthorizationManager lpoUserMgr = new CAuthorizationManager();
            // Only an explicit deny blocks the save: it writes a permission-denied audit entry,
            // raises an error and returns 0.
            if (lpoUserMgr.AllowAccess(moMasterDB.Session.WhoAmI, PrivilegeGroupEnum.pChangePolicySettings) == PrivilegeLevelEnum.plNone)
            {
                modAuditTrail.AuditEvent(moMasterDB, ((int)AuditEventEnum.aeChangePolicySettingsFailed).ToString(), EventGroupEnum.egModify, (int)EntityTypeCodeEnum.gecPolicy, poPolicy.OID, EventResultEnum.erPermissionDenied, "", 0, 0);
                modErrorHandling.RaiseError((int)StandardErrorsEnum.seChangePolicyPermissionDeny, "CPolicyManager:SavePolicy");
                return 0;
            }

            IPersistData lpoPersistData = poPolicy;
            // A policy with unknown status is treated as new and is given the master database as
            // its context before inserting; any other status is updated through the context it
            // already has.
            if (lpoPersistData.Status == ObjectStatus.stUnknown)
            {
                lpoPersistData.PersistContext = moMasterDB;
                lpoPersistData.Insert(true);
            }
            else
            {
                lpoPersistData.Update(true);
                // Success is audited only on update, with a password event for password-category
                // policies and a security event for all others; inserts write no success entry.
                if (poPolicy.PolicyCategory == PolicyCategoryEnum.pcPassword)
                {
                    modAuditTrail.AuditEvent(moMasterDB, ((int)AuditEventEnum.aeChangePasswordPolicySettingsSuccess).ToString(), EventGroupEnum.egModify, (int)EntityTypeCodeEnum.gecPolicy, poPolicy.OID, EventResultEnum.erSuccess, "", 0, 0);
                }
                else
                {
                    modAuditTrail.AuditEvent(moMasterDB, ((int)AuditEventEnum.aeChangeSecurityPolicySettingsSuccess).ToString(), EventGroupEnum.egModify, (int)EntityTypeCodeEnum.gecPolicy, poPolicy.OID, EventResultEnum.erSuccess, "", 0, 0);
                }
            }

            // The persisted ID string is turned into the returned PolicyID, so it must hold an
            // integer.
            return Convert.ToInt32(lpoPersistData.ID);
        }
        
        private CPolicies BulkRetrivePolicies(IQuery poQuery)
        {
            // The repository is bound to the master database with value dependency, reference ID
            // 0, caching on and no object space; the query passed in becomes its filter.
            CPolicies poPolicies = new CPolicies();
            ((IObjectRepository)poPolicies).Init(moMasterDB, DependencyTypeEnum.dtValEx, 0, true, "");
            ((IObjectRepository)poPolicies).Filter = poQuery;

            return poPolicies;
        }
    }
}
