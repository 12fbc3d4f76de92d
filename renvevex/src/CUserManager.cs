/*
 * Performs administrator operations on users, groups and roles for the session held by the master
 * database context. Most public methods start with the same authorization check against the
 * session's current identity. When access is refused, they usually audit the refusal and raise an
 * error; otherwise they check the principal's type and resolve a proxy to its persisted object.
 * The change itself is an insert, update, delete or direct UPDATE on tblUsers, and successful
 * changes go to the audit trail. Password methods run the new password through the policy service,
 * using the ticket fetched when MasterDB is assigned, so MasterDB must be set before any other
 * member is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using dmsHelper;
namespace renvevex
{
	public class CUserManager
	{
	
		/// <summary>
		/// Session of the master database last assigned to MasterDB. It supplies WhoAmI for every
		/// authorization check and stays null until MasterDB is set.
		/// </summary>
		private CSessionContext moSession;
		/// <summary>
		/// Persistence context used for every insert, update, query and audit write; MasterDB
		/// exposes the same object cast to CMasterDB.
		/// </summary>
		private IPersistContext moPersistCtx;	
		/// <summary>
		/// Assigning this property is the only place the context, session and service ticket are
		/// set. The getter casts the stored context back, so it returns null after a null
		/// assignment.
		/// </summary>
		public CMasterDB MasterDB {
			get { return (CMasterDB) moPersistCtx; }
			set {
				moPersistCtx = value;
				// The session is cleared before the null test, so assigning null leaves no session
				// from the previous database behind.
				moSession = null;
				if(moPersistCtx == null){
					return;
				}
				moSession = value.Session;
				// The ticket is read once here from the session's config folder and connector and
				// reused by every policy-service start in this class. A null assignment returns
				// before this line and keeps the earlier ticket.
				msServiecTicket  = moddmsHelper.GetServiceTicket(moSession.ConfigFolder,moSession.MasterDB.DBConnector);
			}
		} 
		
		/// <summary>
		/// Brings a deactivated user back. An already active user returns true with no write and no
		/// audit entry. Otherwise the user is reloaded with CLoadReactivateArgs and updated, and
		/// the method returns true only if the object ends up committed. It throws when the
		/// principal is not a user.
		/// </summary>
		public bool ReactivateUser(ISecurityPrincipal poUser)
		{
			bool fSuccess = false;
			IPersistData loPersistData=null;
			string lsUserID = string.Empty;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			// A refusal is audited against the principal's ID before the error is raised, so
			// denied attempts still leave a trail. The false return is reached only if RaiseError
			// returns.
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2007)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otUser , poUser.ID, EventResultEnum.erPermissionDenied, "");
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePermissionDenied,"CUserManager:ReactivateUser");
				return false;
			}
			
			// The type is checked after the permission check, so an unauthorized caller passing a
			// non-user gets the permission error rather than this exception.
			if(poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			// A proxy carries only identity; GetPrincipal fetches the persisted user from the
			// master database, so Load and Update act on that object.
			if(poUser is CSecurityObjectProxy)
			{
			loPersistData = (IPersistData)((CSecurityObjectProxy) poUser).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poUser is CUser)
			{
				loPersistData = (IPersistData) poUser;
			}
			if(((CUser) loPersistData).Deactivated)
			{
				// The ID is captured before Load changes the object's state, so the audit entry
				// uses the ID the resolved object had.
				lsUserID = loPersistData.ID;
				CLoadReactivateArgs larg = new CLoadReactivateArgs();
				loPersistData.Load(larg);
				loPersistData.Update(true);
				// Success is decided by the status after Update; any other status returns false
				// without an audit entry.
				if(loPersistData.Status == ObjectStatus.OS_COMMITTED)
				{
					modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2007)).ToString(),EventGroupEnum.egModify, (int)ObjectTypeEnum.otUser, System.Convert.ToInt32(lsUserID), EventResultEnum.erSuccess, "");
					fSuccess = true;
				}
				
			}
			else
			{
				fSuccess = true;
			}
			return fSuccess;
		}
		
		/// <summary>
		/// Deactivates a user by calling Delete on its persistence object. Success means the status
		/// became deleted. The reason text is passed only to the audit entry.
		/// </summary>
		public bool DeactivateUser(ISecurityPrincipal poUser, string psReason)
		{
			bool fSuccess = false;
			IPersistData loPersistData=null;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2008)).ToString(), EventGroupEnum.egDelete, (int)ObjectTypeEnum.otUser, poUser.ID, EventResultEnum.erPermissionDenied,"");
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePermissionDenied,"CUserManager:DeactivateUser");
				return false;
			}
			
			if(poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if(poUser is CSecurityObjectProxy)
			{
			loPersistData = (IPersistData)((CSecurityObjectProxy) poUser).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poUser is CUser)
			{
				loPersistData = (IPersistData) poUser;
			}
			// Read before Delete so the ID is still at hand for the audit entry after the object's
			// state changes.
			string lsUserID = loPersistData.ID;
			loPersistData.Delete();
			if(loPersistData.Status == ObjectStatus.OS_DELETED)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2008)).ToString(), EventGroupEnum.egDelete, (int)ObjectTypeEnum.otUser, System.Convert.ToInt32(lsUserID), EventResultEnum.erSuccess,psReason);
				fSuccess = true;
			}
			return fSuccess;
		}

		/// <summary>
		/// Inserts an active audit identity keyed by the new user's OID and returns true when the
		/// insert yields a non-zero ID. The name falls back to Name when FullName is null or empty:
		/// FullName "" and Name "user1" store "user1".
		/// </summary>
		private bool GenerateAuditID(CUser poUser)
		{
			string lsFullName;
			if( string.IsNullOrEmpty(poUser.FullName) ){
				lsFullName = poUser.Name;
			}else{
				lsFullName = poUser.FullName;
			}
			CUserAuditIdentity aid = new CUserAuditIdentity();
			aid.UserID = poUser.OID;
			aid.UserFullName = lsFullName;
			aid.IsActive = true;
			((IPersistData)aid).PersistContext = moPersistCtx;
			((IPersistData)aid).Insert(true);
			return System.Convert.ToInt32(((IPersistData)aid).ID) != 00000000;
		}

		
		/// <summary>
		/// Inserts a new user or updates a committed one, and returns the user's ID as an int, or
		/// zero on refusal. For any other status nothing is written and the current ID is returned.
		/// Creating a user needs the manage privilege; updating is allowed either with that
		/// privilege or when callers edit their own account.
		/// </summary>
		public int SaveUser(CUser poUser)
		{
			IPersistData loData = poUser;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loData.Status == ObjectStatus.OS_NEW)
			{
				// Refusal to create raises the error without an audit entry, unlike a refused
				// update below.
				if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
				{
					modErrorHandling.RaiseError((int)ErrorMsgs.ErreUserAddPermissionDenied, "CUserManager:SaveUser");
					return 00000000;
				}
				// The context is assigned before Insert so the new user is written through this
				// database.
				loData.PersistContext = moPersistCtx;
				loData.Insert(true);
				// The audit identity is only created when the insert produced a non-zero ID; the
				// add audit entry below is written in either case.
				if(System.Convert.ToInt32(loData.ID) != 00000000){
					GenerateAuditID((CUser)loData);
				}
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2006)).ToString(), EventGroupEnum.egAdd, (int)ObjectTypeEnum.otUser, poUser.OID, EventResultEnum.erSuccess, poUser.Name);
			}
			else if(loData.Status == ObjectStatus.OS_COMMITTED)
			{
				// Self-edit exemption: if WhoAmI.UserID is 42 and poUser.OID is 42, the first test
				// is false, so the privilege check is skipped and the update proceeds. If the OID
				// is 43, the privilege decides.
				if(System.Convert.ToDouble(moSession.WhoAmI.UserID) != poUser.OID && loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied){
					modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2007)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otUser, poUser.OID, EventResultEnum.erPermissionDenied, poUser.Name);
					modErrorHandling.RaiseError((int)ErrorMsgs.ErreUserModifyPermissionDenied, "CUserManager:SaveUser");
					return 00000000;
				}
				loData.Update(true);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2007)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otUser, poUser.OID, EventResultEnum.erSuccess, poUser.Name);
			}
			return System.Convert.ToInt32(loData.ID);
		}

		
		/// <summary>
		/// Group counterpart of ReactivateUser. It has the same steps, but uses group error and
		/// event codes and casts to CGroup.
		/// </summary>
		public bool ReactivateGroup(ISecurityPrincipal poGroup)
		{
			bool fSuccess = false;
			IPersistData loPersistData=null;
			string lsGroupID = string.Empty;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2004)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otGroup, poGroup.ID, EventResultEnum.erPermissionDenied,"");
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrGroupPermissionDenied,"CUserManager:ReactivateGroup");
				return false;
			}
			
			if(poGroup.PrincipalType != SecurityPrincipalTypeEnum.Group)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if(poGroup is CSecurityObjectProxy)
			{
				loPersistData = (IPersistData)((CSecurityObjectProxy) poGroup).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poGroup is CGroup)
			{
				loPersistData = (IPersistData) poGroup;
			}
			// An already active group counts as success, with no write and no audit entry.
			if(((CGroup) loPersistData).Deactivated)
			{
				// The ID is saved before Load so the audit entry names the group as it was
				// resolved.
				lsGroupID = loPersistData.ID;
				CLoadReactivateArgs larg = new CLoadReactivateArgs();
				loPersistData.Load(larg);
				loPersistData.Update(true);
				if(loPersistData.Status == ObjectStatus.OS_COMMITTED)
				{
					modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2004)).ToString(),EventGroupEnum.egModify, (int)ObjectTypeEnum.otGroup, System.Convert.ToInt32(lsGroupID), EventResultEnum.erSuccess, "");
					fSuccess = true;
				}
			}
			else
			{
				fSuccess = true;
			}
			return fSuccess;
		}
		
		
		/// <summary>
		/// Deactivates a group through its persistence object's Delete. Success requires the
		/// deleted status, and the reason is recorded only in the audit entry.
		/// </summary>
		public bool DeactivateGroup(ISecurityPrincipal poGroup, string psReason)
		{
			bool fSuccess = false;
			IPersistData loPersistData=null;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2005)).ToString(), EventGroupEnum.egDelete, (int)ObjectTypeEnum.otGroup, poGroup.ID, EventResultEnum.erPermissionDenied,"");
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrGroupPermissionDenied,"CUserManager:DeactivateGroup");
				return false;
			}
			
			if(poGroup.PrincipalType != SecurityPrincipalTypeEnum.Group)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if(poGroup is CSecurityObjectProxy)
			{
				loPersistData = (IPersistData)((CSecurityObjectProxy) poGroup).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poGroup is CGroup)
			{
				loPersistData = (IPersistData) poGroup;
			}
			// Captured before Delete for use in the audit entry afterwards.
			string lsGroupID = loPersistData.ID;
			loPersistData.Delete();
			if(loPersistData.Status == ObjectStatus.OS_DELETED)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2005)).ToString(), EventGroupEnum.egDelete, (int)ObjectTypeEnum.otGroup, System.Convert.ToInt32(lsGroupID), EventResultEnum.erSuccess,psReason );
				fSuccess = true;
			}
			return fSuccess;
		}
		
		/// <summary>
		/// Inserts or updates a group and returns its ID, or zero on refusal. Unlike SaveUser, the
		/// privilege is checked for both create and update, with no self-edit exemption. A refused
		/// create raises without an audit entry; a refused update is audited first.
		/// </summary>
		public int SaveGroup(CGroup poGroup)
		{
			IPersistData loData;
			loData = poGroup;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				if(loData.Status == ObjectStatus.OS_NEW)
				{
					modErrorHandling.RaiseError((int)ErrorMsgs.ErreGrpCreatePermissionDenied, "CUserManager:SaveGroup");
				}
				else
				{
					modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2004)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otGroup, poGroup.OID, EventResultEnum.erPermissionDenied, "");
					modErrorHandling.RaiseError((int)ErrorMsgs.ErrGroupModificationDenied, "CUserManager:SaveGroup");
				}
				return 00000000;
			}	
				
			
			// Status selects insert or update. An object in any other status is neither written
			// nor audited, and its current ID is returned.
			if(loData.Status == ObjectStatus.OS_NEW)
			{
				loData.PersistContext = moPersistCtx;
				loData.Insert(true);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2003)).ToString(), EventGroupEnum.egAdd, (int)ObjectTypeEnum.otGroup, poGroup.OID, EventResultEnum.erSuccess, poGroup.Name);
			}
			else if(loData.Status == ObjectStatus.OS_COMMITTED)
			{
				loData.Update(true);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2004)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otGroup, poGroup.OID, EventResultEnum.erSuccess, poGroup.Name);
			}
			return System.Convert.ToInt32(loData.ID);
		}
		/// <summary>
		/// Removes a role through its persistence object's Delete. It follows the same steps as
		/// group deactivation, with role error and event codes, and returns true only when the
		/// status becomes deleted.
		/// </summary>
		public bool DeleteRole(ISecurityPrincipal poRole, string psReason)
		{
			bool fSuccess = false;
			IPersistData loPersistData=null;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2016)).ToString(), EventGroupEnum.egDelete, (int)ObjectTypeEnum.otRole,poRole.ID, EventResultEnum.erPermissionDenied,"");
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreRoleDeletePermissionDenied,"CUserManager:DeleteRole");
				return false;
			}
			
			if(poRole.PrincipalType != SecurityPrincipalTypeEnum.Role)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if(poRole is CSecurityObjectProxy)
			{
				loPersistData = (IPersistData)((CSecurityObjectProxy) poRole).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poRole is CRole)
			{
				loPersistData = (IPersistData) poRole;
			}
			// Read before Delete so the audit entry can still name the role.
			string lsRoleID = loPersistData.ID;
			loPersistData.Delete();
			if(loPersistData.Status == ObjectStatus.OS_DELETED)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2016)).ToString(), EventGroupEnum.egDelete,(int)ObjectTypeEnum.otRole, System.Convert.ToInt32(lsRoleID), EventResultEnum.erSuccess,psReason );
				fSuccess = true;
			}
			return fSuccess;
		}

		/// <summary>
		/// Role counterpart of SaveGroup: the privilege is checked for both create and update, and
		/// the method returns zero on refusal. A refused create raises without an audit entry, and
		/// a refused update is audited with the role's name.
		/// </summary>
		public int SaveRole(CRole poRole)
		{
			IPersistData loData;
			loData = poRole;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				if(loData.Status == ObjectStatus.OS_NEW)
				{
					modErrorHandling.RaiseError((int)ErrorMsgs.ErreRoleCreatePermissionDenied, "CUserManager:SaveRole");
				}
				else
				{
					modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2015)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otRole, poRole.OID, EventResultEnum.erPermissionDenied,poRole.Name);
					modErrorHandling.RaiseError((int)ErrorMsgs.ErreRoleModifyPermissionDenied, "CUserManager:SaveRole");
				}
				return 00000000;
			}	
				
			// Only new or committed roles are written; other statuses fall through and return the
			// current ID.
			if(loData.Status == ObjectStatus.OS_NEW)
			{
				loData.PersistContext = moPersistCtx;
				loData.Insert(true);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2014)).ToString(), EventGroupEnum.egAdd, (int)ObjectTypeEnum.otRole, poRole.OID, EventResultEnum.erSuccess, poRole.Name);
			}
			else if(loData.Status == ObjectStatus.OS_COMMITTED)
			{
				loData.Update(true);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2015)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otRole, poRole.OID, EventResultEnum.erSuccess,poRole.Name);
			}
			return  System.Convert.ToInt32(loData.ID);
		}
		
		/// <summary>
		/// Lets an administrator set any user's password. The new password must pass the minimum
		/// length, number, uppercase and symbol policies in that order, and the first failure
		/// raises its error and returns false. On success the hash is stored, PasswordLastModified
		/// becomes today, LogonAttempts is reset and ModifiedDate is set to now.
		/// </summary>
		public bool SetPassword(ISecurityPrincipal poUser, string psNewPassword)
		{
			bool fSuccess = false;
			IPersistData loPersistData=null;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				// The audit entries for this operation use otOther with object ID 0 and carry the
				// user's name as detail, rather than keying on the user's ID.
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2017)).ToString(), EventGroupEnum.egOthers, (int)ObjectTypeEnum.otOther, 0, EventResultEnum.erPermissionDenied, poUser.Name);
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrSetPasswordPermissionDenied,"CUserManager:SetPassword");
				return false;
			}
			if(poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			
			if(poUser is CSecurityObjectProxy)
			{
				loPersistData = (IPersistData)((CSecurityObjectProxy) poUser).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poUser is CUser)
			{
				loPersistData = (IPersistData) poUser;
			}
			CPolicyManagementService loUserPolicyService = new CPolicyManagementService();
			// The ticket comes from the MasterDB setter; the service stays started until
			// StopService below.
			loUserPolicyService.StartService(msServiecTicket);
			try
			{
			// Each Enforce call returns 0 on violation. The raised error carries the configured
			// policy value, such as the required minimum length, so the message can show it.
			if (loUserPolicyService.EnforceMinPswLengthPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckMinPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pMinPasswordLength));
				return false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresNumberPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckNumberInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresNumber));
				return false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresUpperCasePolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckUpperCaseInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresUpperCase));
				return false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresSymbolPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckSymbolInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresSymbol));
				return false;
			}
			CPassThroughQuery loQuery = new CPassThroughQuery();
			// Only the hash of the new password is written, formatted by the adaptor's string
			// helper with a 255 limit. The row is matched on the resolved user's ID.
			loQuery.SQL = "UPDATE tblUsers SET UserPassword = " + moPersistCtx.Adaptor().DBStringW(modEncryptDecryptDocument.HashText(psNewPassword), false,255) + ",PasswordLastModified = " + moPersistCtx.Adaptor().DBDate(DateTime.Today)+",LogonAttempts = 0,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE UserID = " + loPersistData.ID;

			// A row count above zero is success. If no row matches the ID, the method returns
			// false with no audit entry.
			if(moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				// Marks the user row as updated in the replication log, using the resolved user's ID.
				modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)ObjectTypeEnum.otUser, loPersistData.ID, (int)ReplicationLogActionEnum.TLA_UPDATE, modDateTime.UTCNow(), 16);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2017)).ToString(), EventGroupEnum.egOthers, (int)ObjectTypeEnum.otOther, 0, EventResultEnum.erSuccess, poUser.Name);
				fSuccess = true;
			}
			}
			finally
			{
				loUserPolicyService.StopService();
			}

			return fSuccess;
		}

		/// <summary>
		/// Changes the signed-in user's own password. It requires CanChangePassword instead of the
		/// manage privilege and applies the same four policies as SetPassword. The update succeeds
		/// only if the old password matches.
		/// </summary>
		public bool ChangePassword(string psOldPassword, string psNewPassword)
		{
			bool fSuccess = false;
			// The flag is passed through Convert.ToBoolean, so a false value is audited against
			// the context's user ID and refused.
			if(moSession.WhoAmI.CanChangePassword==false)
			{
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2009)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otUser, moPersistCtx.UserID, EventResultEnum.erPermissionDenied,"");
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreChangePasswordPermissionDenied,"CUserManager:ChangePassword");
				return false;
			}
			CPolicyManagementService loUserPolicyService = new CPolicyManagementService();
			loUserPolicyService.StartService(msServiecTicket);
			try
			{
			// The checks run in the same order as SetPassword, and each failure returns at once
			// with the policy value attached.
			if (loUserPolicyService.EnforceMinPswLengthPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckMinPasswordLength, "CUserManager:ChangePassword",loUserPolicyService.PolicyValue(PolicyEnum.pMinPasswordLength));
				return false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresNumberPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckNumberInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresNumber));
				return false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresUpperCasePolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckUpperCaseInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresUpperCase));
				return false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresSymbolPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckSymbolInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresSymbol));
				return false;
			}
			}
			finally
			{
				// The service is stopped here, before the update runs.
				loUserPolicyService.StopService();
			}
			
		// The hash is computed once and reused for the stored value, the event and the session
		// refresh.
		string lsPassword = modEncryptDecryptDocument.HashText(psNewPassword);
			CPassThroughQuery loQuery = new CPassThroughQuery();
			// The WHERE clause also matches the hash of the old password, so a wrong old password
			// matches no row and the update reports zero rows. A successful change also clears
			// MustChangePassword.
			loQuery.SQL = "UPDATE tblUsers SET UserPassword = " + moPersistCtx.Adaptor().DBStringW(lsPassword,false,255) + ",PasswordLastModified = " + moPersistCtx.Adaptor().DBDate(DateTime.Today) + ",LogonAttempts = 0,ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",MustChangePassword = " + moPersistCtx.Adaptor().DBBool(false) + " WHERE UserID = " + System.Convert.ToString(moSession.WhoAmI.UserID) + " AND UserPassword = " + moPersistCtx.Adaptor().DBStringW(modEncryptDecryptDocument.HashText(psOldPassword),false,255);
			fSuccess = moPersistCtx.ExecuteNonQuery(loQuery) > 0;

			// Replication, audit, event and session refresh happen only after a row actually
			// changed.
			if(fSuccess){
				modAuditTrail.UpdateReplicationLog(moPersistCtx, (int)ObjectTypeEnum.otUser, System.Convert.ToString(moSession.WhoAmI.UserID), (int)ReplicationLogActionEnum.TLA_UPDATE, modDateTime.UTCNow(), 16);
				modAuditTrail.AuditEvent((IDB)moPersistCtx,((int)(ErrorMsgs.Event2009)).ToString(), EventGroupEnum.egModify, (int)ObjectTypeEnum.otUser, moPersistCtx.UserID, EventResultEnum.erSuccess, "");
				//Raise a password changed event
				Dictionary<string,string> loEventArgs = new Dictionary<string, string>();
				// The event carries the new hash, never the plain text; the coalesce gives an
				// empty string instead of null.
				loEventArgs["newpassword"] = lsPassword ?? "";
				modEventSink.RegisterEvent(moSession, "userpasswordchanged",loEventArgs);
				//Update session details
				CLoadPasswordChangeArg larg = new CLoadPasswordChangeArg();
				// The session identity is deserialized with the new hash so the rest of the
				// session sees the change.
				larg.NewPassword = lsPassword;
				((ISerializable)moSession.WhoAmI).Deserialize(larg);
			}
			else{
				// Both a wrong old password and a missing user row end here.
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrPasswordUpdateFailed, "CUserManager:ChangePassword");
				return fSuccess;
			}
			return fSuccess;
		}

		/// <summary>
		/// Locks a user by a direct UPDATE that sets IsLocked and zeroes LogonAttempts, with no
		/// audit entry. Only a CUser passed in has its in-memory state updated; a proxy's resolved
		/// object is not refreshed.
		/// </summary>
		public bool LockUserAccount(ISecurityPrincipal poUser)
		{
			IPersistData loPersistData=null;
			bool fSuccess = false;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreChangeUserStatusPermissionDenied,"CUserManager:LockUserAccount");
				return false;
			}
			if(poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			
			if(poUser is CSecurityObjectProxy)
			{
				loPersistData = (IPersistData)((CSecurityObjectProxy) poUser).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poUser is CUser)
			{
				loPersistData = (IPersistData) poUser;
			}
			CPassThroughQuery loQuery = new CPassThroughQuery();
			// The UPDATE works on the row directly instead of going through the persistence
			// object, so its state is brought in line afterwards with a Load.
			loQuery.SQL = " UPDATE tblUsers SET IsLocked = " + moPersistCtx.Adaptor().DBBool(true) + ",LogonAttempts = 0 WHERE UserID = " + loPersistData.ID;
			
			if(moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				fSuccess = true;

				if(poUser is CUser)
				{
					// CLoadUserAccountStatusArg carries only the lock flag, so loading it changes
					// the lock state on the caller's object without rereading the row.
					CLoadUserAccountStatusArg larg = new CLoadUserAccountStatusArg();
					larg.Locked = true;
					loPersistData=(IPersistData) poUser;
					loPersistData.Load(larg);
				}
			}
			return fSuccess;
		}

		/// <summary>
		/// Mirror of LockUserAccount: it sets IsLocked false, zeroes LogonAttempts and refreshes
		/// only a CUser argument. No audit entry is written.
		/// </summary>
		public bool UnlockUserAccount(ISecurityPrincipal poUser)
		{
			IPersistData loPersistData = null;
			bool fSuccess = false;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreChangeUserStatusPermissionDenied,"CUserManager:UnlockUserAccount");
				return false;
			}
			if(poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			
			if(poUser is CSecurityObjectProxy)
			{
				loPersistData = (IPersistData)((CSecurityObjectProxy) poUser).GetPrincipal((CMasterDB)moPersistCtx);
			}
			else if(poUser is CUser)
			{
				loPersistData = (IPersistData) poUser;
			}
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " UPDATE tblUsers SET IsLocked = " + moPersistCtx.Adaptor().DBBool(false) + " ,LogonAttempts = 0 WHERE UserID = " + loPersistData.ID;
			
			// Success depends only on the row count; the in-memory refresh below is an extra step
			// for CUser arguments.
			if(moPersistCtx.ExecuteNonQuery(loQuery) > 0)
			{
				fSuccess = true;
				if(poUser is CUser)
				{
					CLoadUserAccountStatusArg larg = new CLoadUserAccountStatusArg();
					larg.Locked = false;
					loPersistData=(IPersistData) poUser;
					loPersistData.Load(larg);
				}
			}
			return fSuccess;
		}
		

		/// <summary>
		/// Links a user to a group as a non-primary link by inserting a CUserGroupLink. It returns
		/// true when the insert yields a non-zero ID and throws if either principal has the wrong
		/// type.
		/// </summary>
		public bool AddUserGroupLink(ISecurityPrincipal poUser, ISecurityPrincipal poGroup)
		{
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreAddUserGrpLnkPermissionDenied,"CUserManager:AddUserGroupLink");
				return false;
			}
			if(poGroup.PrincipalType != SecurityPrincipalTypeEnum.Group || poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CUserGroupLink loUserGrpLink = new CUserGroupLink();
			loUserGrpLink.UserID = poUser.ID;
			loUserGrpLink.GroupID = poGroup.ID;
			loUserGrpLink.PrimaryGroupLink = false;
			((IPersistData)loUserGrpLink).PersistContext = moPersistCtx;
			((IPersistData)loUserGrpLink).Insert(true);
			return System.Convert.ToInt32(((IPersistData)loUserGrpLink).ID) != 00000000;
		}
		
		/// <summary>
		/// Removes the link between a user and a group. The link row is loaded into a
		/// CUserGroupLink and deleted through the persistence object, not by a direct DELETE. It
		/// returns true when no link exists.
		/// </summary>
		public bool RemoveUserGroupLink(ISecurityPrincipal poUser, ISecurityPrincipal poGroup)
		{
			bool fSuccess = false;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreRemoveUserGrpLnkPermissionDenied,"CUserManager:RemoveUserGroupLink");
				return fSuccess;
			}
			if(poGroup.PrincipalType != SecurityPrincipalTypeEnum.Group || poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT tblGroupUserLink.* FROM tblGroupUserLink WHERE UserID = " + poUser.ID.ToString() +" AND GroupID = " + poGroup.ID.ToString() ;
			DataTable loTable = moPersistCtx.Execute(loQuery);
			// Preset to true so that a missing link counts as already removed.
			fSuccess = true;
			if(loTable != null && loTable.Rows.Count > 0)
			{
		
				CUserGroupLink loUserGrpLink = new CUserGroupLink();
				CLoadFromDataset loDSArg = new CLoadFromDataset();
				loDSArg.PersistContext = moPersistCtx;
				// Only the first matching row is loaded and deleted; success then depends on the
				// link reaching deleted status.
				loDSArg.Fields =  loTable.Rows[0];
				((IPersistData)loUserGrpLink).PersistContext = moPersistCtx;
				((IPersistData)loUserGrpLink).Load(loDSArg);
				((IPersistData)loUserGrpLink).Delete();
				fSuccess = ((IPersistData)loUserGrpLink).Status == ObjectStatus.OS_DELETED;
			}
			return fSuccess;
		}
		
		/// <summary>
		/// Links a user to a role by inserting a CUserRoleLink; success is a non-zero ID after the
		/// insert. It throws when the role or the user has the wrong type.
		/// </summary>
		public bool AddUserRoleLink(ISecurityPrincipal poUser, ISecurityPrincipal poRole)
		{
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreAddUserRoleLnkPermissionDenied,"CUserManager:AddUserRoleLink");
				return false;
			}
			if(poRole.PrincipalType != SecurityPrincipalTypeEnum.Role || poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CUserRoleLink loUserRoleLink = new CUserRoleLink();
			loUserRoleLink.UserID = poUser.ID;
			loUserRoleLink.RoleID = poRole.ID;
			((IPersistData)loUserRoleLink).PersistContext = moPersistCtx;
			((IPersistData)loUserRoleLink).Insert(true);
			return System.Convert.ToInt32(((IPersistData)loUserRoleLink).ID) != 00000000;
		}
		
		/// <summary>
		/// Role counterpart of RemoveUserGroupLink. The first matching tblUserRoleLink row is
		/// loaded and deleted through its persistence object, and the method returns true when no
		/// row matches.
		/// </summary>
		public bool RemoveUserRoleLink(ISecurityPrincipal poUser, ISecurityPrincipal poRole)
		{
			bool fSuccess = false;
			CAuthorizationManager loAuth = new CAuthorizationManager();
			if(loAuth.AllowAccess(moSession.WhoAmI, PrivilegeGroupEnum.pManageSecurityPrincipal) == PrivilegeAccessEnum.paDenied)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErreRemoveUserRoleLnkPermissionDenied,"CUserManager:RemoveUserRoleLink");
				return fSuccess;
			}
			
			if(poRole.PrincipalType != SecurityPrincipalTypeEnum.Role || poUser.PrincipalType != SecurityPrincipalTypeEnum.User)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT tblUserRoleLink.* FROM tblUserRoleLink WHERE UserID = " + poUser.ID.ToString() + " AND RoleID = " + poRole.ID.ToString() ;
			DataTable loTable = moPersistCtx.Execute(loQuery);
			// True by default so that an absent link reports success.
			fSuccess = true;
			if(loTable != null && loTable.Rows.Count > 0)
			{
				
				CUserRoleLink loUserRoleLink = new CUserRoleLink();
				CLoadFromDataset loDSArg = new CLoadFromDataset();
				loDSArg.PersistContext = moPersistCtx;
				loDSArg.Fields =  loTable.Rows[0];
				((IPersistData)loUserRoleLink).PersistContext = moPersistCtx;
				((IPersistData)loUserRoleLink).Load(loDSArg);
				((IPersistData)loUserRoleLink).Delete();
				fSuccess = ((IPersistData)loUserRoleLink).Status == ObjectStatus.OS_DELETED;
			}
			return fSuccess;
		}
		
		/// <summary>
		/// Returns a user collection bound to this context with the caller's query as its filter,
		/// using the same Init arguments as the single lookups below. No authorization check is
		/// made here.
		/// </summary>
		public CUsers BulkRetriveUsers(IQuery poQuery)
		{
			CUsers loUsers = new CUsers();
			((IObjectRepository)loUsers).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loUsers).Filter = poQuery;
			return loUsers;
		}
		
		/// <summary>
		/// Group version of BulkRetriveUsers: a CGroups collection initialised on this context and
		/// filtered by the given query.
		/// </summary>
		public CGroups BulkRetriveGroups(IQuery poQuery)
		{
			CGroups loGroups= new CGroups();
			((IObjectRepository)loGroups).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loGroups).Filter = poQuery;
			return loGroups;
		}
		
		/// <summary>
		/// Same as BulkRetriveGroups but for the special-group collection.
		/// </summary>
		public CSpecialGroups BulkRetriveSpecialGroups(IQuery poQuery)
		{
			CSpecialGroups loGroups= new CSpecialGroups();
			((IObjectRepository)loGroups).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loGroups).Filter = poQuery;
			return loGroups;
		}
		
		/// <summary>
		/// Role version: a CRoles collection on this context filtered by the given query.
		/// </summary>
		public CRoles BulkRetriveRoles(IQuery poQuery)
		{
			CRoles loRoles = new CRoles();
			((IObjectRepository)loRoles).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loRoles).Filter = poQuery;
			return loRoles;
		}
		
		
		/// <summary>
		/// Filters the user collection with the query QueryByIDEx builds for tblUsers.UserID and
		/// returns the first item, or null when nothing matches.
		/// </summary>
		public CUser RetriveUser(int plUserID)
		{
			CUser loUser = null;
			CUsers loUsers = new CUsers();
			((IObjectRepository)loUsers).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loUsers).Filter = moddmsHelper.QueryByIDEx((IDB)moPersistCtx, plUserID.ToString(), "tblUsers", "UserID");
			if(loUsers.Count > 0)
			{
				loUser = loUsers.Item(0);
			}
			return loUser;
		}
		
		/// <summary>
		/// Same lookup against tblGroups.GroupID, returning the first group or null.
		/// </summary>
		public CGroup RetriveGroup(int plGroupID)
		{
			CGroup loGroup = null;
			CGroups loGroups = new CGroups();
			((IObjectRepository)loGroups).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loGroups).Filter = moddmsHelper.QueryByIDEx((IDB)moPersistCtx, plGroupID.ToString(), "tblGroups", "GroupID");
			if(loGroups.Count > 0)
			{
				loGroup = loGroups.Item(0);
			}
			return loGroup;
		}
		
		
		/// <summary>
		/// Same lookup against tblRoles.RoleID, returning the first role or null.
		/// </summary>
		public CRole RetriveRole(int plRoleID)
		{
			CRole loRole = null;
			CRoles loRoles = new CRoles();
			((IObjectRepository)loRoles).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loRoles).Filter = moddmsHelper.QueryByIDEx((IDB)moPersistCtx, plRoleID.ToString(), "tblRoles", "RoleID");
			if(loRoles.Count > 0)
			{
				loRole = loRoles.Item(0);
			}
			return loRole;
		}
		
		/// <summary>
		/// Same lookup against tblSpecialGroups.SpecialGroupID, returning the first special group
		/// or null.
		/// </summary>
		public CSpecialGroup RetriveSpecialGroup(int plSpecialGroupID)
		{
			CSpecialGroup loSpGroup = null;
			CSpecialGroups loSpGroups = new CSpecialGroups();
			((IObjectRepository)loSpGroups).Init(moPersistCtx,DependencyTypeEnum.DE_N,0,true);
			((IObjectRepository)loSpGroups).Filter = moddmsHelper.QueryByIDEx((IDB)moPersistCtx, plSpecialGroupID.ToString(), "tblSpecialGroups", "SpecialGroupID");
			if(loSpGroups.Count > 0)
			{
				loSpGroup = loSpGroups.Item(0);
			}
			return loSpGroup;
		}


		
		/// <summary>
		/// Checks a password against the policies without storing anything. It tests six policies
		/// in order (minimum length, maximum length, number, uppercase, symbol, alphabet), so
		/// maximum length and alphabet are checked here but not in SetPassword or ChangePassword.
		/// The first failure raises its error and sets false; the service is stopped before
		/// returning in every path.
		/// </summary>
		public bool VerifyPasswordPolicy(string psNewPassword)
		{
			bool fSuccess = true;
			CPolicyManagementService loUserPolicyService = new CPolicyManagementService();
			loUserPolicyService.StartService(msServiecTicket);
			if (loUserPolicyService.EnforceMinPswLengthPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckMinPasswordLength, "CUserManager:ChangePassword",loUserPolicyService.PolicyValue(PolicyEnum.pMinPasswordLength));
				fSuccess = false;
			}
			else if(loUserPolicyService.EnforceMaxPswLengthPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckMaxPasswordLength, "CUserManager:ChangePassword",loUserPolicyService.PolicyValue(PolicyEnum.pMaxPasswordLength));
				fSuccess = false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresNumberPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckNumberInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresNumber));
				fSuccess = false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresUpperCasePolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckUpperCaseInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresUpperCase));
				fSuccess = false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresSymbolPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckSymbolInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresSymbol));
				fSuccess = false;
			}
			else if(loUserPolicyService.EnforcePasswordRequiresAlphabetPolicy(psNewPassword) == 0)
			{
				modErrorHandling.RaiseError((int)ErrorMsgs.ErrePolicyCheckAlphabetInPasswordLength, "CUserManager:SetPassword ",loUserPolicyService.PolicyValue(PolicyEnum.pPasswordRequiresAlphabet));
				fSuccess = false;
			}
			// Reached after a pass or a failure alike, because the failures only set the flag
			// instead of returning.
			loUserPolicyService.StopService();
			return fSuccess;
		}

		/// <summary>
		/// Set by the MasterDB setter and empty until then; it is passed as-is to every
		/// StartService call.
		/// </summary>
		string msServiecTicket = string.Empty;
	}

}
