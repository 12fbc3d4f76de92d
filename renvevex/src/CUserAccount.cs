/*
 * Holds one user account's login state, password policy, access type and impersonation target,
 * filled only through ISerializable.Deserialize from several argument kinds rather than through
 * setters. A CLoadFromDataset row sets every field, makes the user impersonate itself and keeps
 * the persist context, which the lazy SystemPrivileges, OUGroups, UserGroups and UserRoles
 * collections need before they can be built. A CLoadDefaultUserAccount clears that context, so
 * those collections stay null. Later arguments patch single pieces: lock state, logon attempts,
 * access type, password hash or the impersonated user, which also drops the cached collections so
 * they rebuild with the new identity.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CUserAccount : ISerializable
	{
		public CUserAccount()
		{
		}

		public int UserType
		{
			get
			{
				return (int)(meUserType);
			}
		}
		/// <summary>
		/// Persist context captured from a dataset load; it is null before that and after a
		/// default-account load, and while it is null the four collection properties return null
		/// instead of querying.
		/// </summary>
		private IPersistContext moPersistCtx;
		/// <summary>
		/// User whose roles and privileges are queried; it equals miUserID after a dataset load or
		/// a session check-out and changes to another user only through CLoadImpersonateArgs.
		/// </summary>
		private int miImpersonateUserID;
		private int miImpersonateAuditID;
		/// <summary>
		/// Super-admin flag of the impersonated user; IsInSuperAdminRole reports this field, not
		/// mbIsInSuperAdminRole.
		/// </summary>
		private bool mbImpUserIsInSuperAdminRole;
		private int miUserID;

		private bool mbLocked;
		private int miFailedLogonAttempts;
		private bool mbPasswordExpires;
		private AccessTypeEnum meAccessType;
		private bool mbMustChangePassword;
		private CSecurityObjectProxy moPrimaryGroup;
		private bool mbCannotChangePassword;
		/// <summary>
		/// The account's own super-admin flag, copied back into mbImpUserIsInSuperAdminRole on
		/// session check-out.
		/// </summary>
		private bool mbIsInSuperAdminRole;
		private int miAuditID;
		private UserTypeEnum meUserType;
		/// <summary>
		/// Lazily built collections; null means not yet built or discarded after an identity
		/// change.
		/// </summary>
		private CUserPrivileges mcolUserSysPrivileges;
		private CUserGroups mcolUserGroups;
		private CUserGroups mcolOUGroups;
		private CUserRoles mcolUserRoles;

		/// <summary>
		/// Maximum password age in days; zero or less turns the age policy off even when the
		/// password is set to expire.
		/// </summary>
		private int miMaxPasswordAge;

		
		public int AuditID
		{
			get
			{
				return miAuditID;
			}
		}

		/// <summary>
		/// Reports the impersonated user's flag, so during impersonation it can differ from the
		/// account's own role.
		/// </summary>
		public bool IsInSuperAdminRole
		{
			get
			{
				return mbImpUserIsInSuperAdminRole;
			}
		}

		public int ImpersonateUserID
		{
			get
			{
				return miImpersonateUserID;
			}
		}

		public int UserID
		{
			get
			{
				return miUserID;
			}
		}

		public string UserName
		{
			get
			{
				return msUserName;
			}
		}

		public string UserFullName
		{
			get
			{
				return msUserFullName;
			}
		}

		public string EmailAddress
		{
			get
			{
				return msEmailAddress;
			}
		}

		public bool Locked
		{
			get
			{
				return mbLocked;
			}
		}

		public bool CanChangePassword
		{
			get
			{
				return !mbCannotChangePassword;
			}
		}

		public int FailedLogonAttempts
		{
			get
			{
				return miFailedLogonAttempts;
			}
		}

		/// <summary>
		/// True only when the password is not marked never-expires and a positive maximum age is
		/// set.
		/// </summary>
		public bool EnforcePasswordAgePolicy
		{
			get
			{
				return (mbPasswordExpires) && (miMaxPasswordAge > 0);
			}
		}

		/// <summary>
		/// Days left before the password expires: -1 when the age policy is off, otherwise whole
		/// days, never below zero.
		/// </summary>
		public int PasswordExpiresAfter
		{
			get
			{
				int liDays = 0;
				if (!this.EnforcePasswordAgePolicy)
				{
					liDays = -1;
				}
				else
				{
					// The expiry moment is rounded to a whole day through its OLE Automation
					// value, then the current time is subtracted and the cast drops the fraction.
					// Example: an expiry at 18:00 on day N rounds up to midnight of day N+1, one
					// at 06:00 rounds down to midnight of day N, and 2.9 remaining days read as 2.
					liDays = (int)(DateTime.FromOADate(Convert.ToInt32(mtPasswordLastModified.AddDays(miMaxPasswordAge).ToOADate())) - DateTime.Now).TotalDays;
					// A passed expiry reports 0 rather than a negative count, so -1 stays reserved
					// for no policy.
					if (liDays < 0)
					{
						liDays = 0;
					}
				}
				return liDays;
			}
		}

		public DateTime PasswordLastModified
		{
			get
			{
				return mtPasswordLastModified;
			}
		}

		public AccessTypeEnum AccessType
		{
			get
			{
				return meAccessType;
			}
		}

		public bool ChangePasswordForNextLogin
		{
			get
			{
				return mbMustChangePassword;
			}
		}

		public CSecurityObjectProxy PrimaryGroup
		{
			get
			{
				return moPrimaryGroup;
			}
		}

		/// <summary>
		/// Builds, on first read, the list of every privilege not tied to a secure entity, each
		/// with the highest level granted through any of the impersonated user's roles.
		/// </summary>
		public CUserPrivileges SystemPrivileges
		{
			get
			{
				if ((mcolUserSysPrivileges == null) && (moPersistCtx != null))
				{
					CPassThroughQuery loQuery = new CPassThroughQuery();
					// Rows carry miUserID as UserID but are computed from miImpersonateUserID's
					// roles. The RIGHT JOIN keeps privileges the user holds through no role, with
					// a null PrivilegeAccessLevel, and MAX picks the strongest level when several
					// roles grant the same privilege.
					loQuery.SQL = "  SELECT " + miUserID.ToString() + " AS UserID,tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID, MAX(tblUserRolePrivilege.PrivilegeLevel) AS PrivilegeAccessLevel  FROM (SELECT tblUsers.UserID, tblUserRoleLink.RoleID, tblRolePrivilegeLink.PrivilegeID, tblRolePrivilegeLink.PrivilegeLevel             FROM (tblUsers LEFT JOIN tblUserRoleLink ON tblUsers.UserID = tblUserRoleLink.UserID) LEFT JOIN tblRolePrivilegeLink ON tblUserRoleLink.RoleID = tblRolePrivilegeLink.RoleID             WHERE tblUsers.UserID = " + miImpersonateUserID.ToString() + ") AS tblUserRolePrivilege RIGHT JOIN tblPrivileges ON tblUserRolePrivilege.PrivilegeID = tblPrivileges.PrivilegeID  WHERE tblPrivileges.SecureEntityID IS NULL  GROUP BY tblPrivileges.PrivilegeID, tblPrivileges.PrivilegeGroupID";

					mcolUserSysPrivileges = new CUserPrivileges();
					IObjectRepository loRepository = mcolUserSysPrivileges;
					// Init is called before Filter is assigned, the same order every collection
					// property here uses.
					loRepository.Init(moPersistCtx, DependencyTypeEnum.dtOneToMany, 0, true, "");
					loRepository.Filter = loQuery;
				}
				return mcolUserSysPrivileges;
			}
		}

		/// <summary>
		/// The primary group plus every group whose tblGroupMap row names it as AncestorGroupID,
		/// each row tagged with miUserID.
		/// </summary>
		public CUserGroups OUGroups
		{
			get
			{
				if ((mcolOUGroups == null) && (moPersistCtx != null) && (moPrimaryGroup != null))
				{
					CPassThroughQuery loQuery = new CPassThroughQuery();
					// Reads moPrimaryGroup.ID, which the dataset load sets only when
					// PrimaryGroupID is not null.
					loQuery.SQL = " SELECT " + miUserID.ToString() + " AS UserID, tblGroups.GroupID, tblGroups.GroupName AS GroupIDName " +
						" FROM tblGroups " +
						" WHERE tblGroups.GroupID = " + moPrimaryGroup.ID.ToString() + " OR " +
						" tblGroups.GroupID IN (SELECT  tblGroupMap.GroupID FROM tblGroupMap WHERE tblGroupMap.AncestorGroupID = " +
						moPrimaryGroup.ID.ToString() + ")";

					mcolOUGroups = new CUserGroups();
					IObjectRepository loRepository = mcolOUGroups;
					loRepository.Init(moPersistCtx, DependencyTypeEnum.dtOneToMany, 0, true, "");
					loRepository.Filter = loQuery;
				}
				return mcolOUGroups;
			}
		}
		/// <summary>
		/// Direct memberships from tblGroupUserLink for the account's own miUserID; unlike roles
		/// and privileges, this list does not follow the impersonated user.
		/// </summary>
		public CUserGroups UserGroups
		{
			get
			{
				if ((mcolUserGroups == null) && (moPersistCtx != null))
				{
					CPassThroughQuery loQuery = new CPassThroughQuery();
					loQuery.SQL = " SELECT tblGroupUserLink.UserID, tblGroupUserLink.GroupID, tblGroups.GroupName AS GroupIDName " +
						" FROM tblGroupUserLink INNER JOIN tblGroups ON tblGroupUserLink.GroupID = tblGroups.GroupID " +
						" WHERE tblGroupUserLink.UserID = " + miUserID.ToString() ;
					mcolUserGroups = new CUserGroups();
					IObjectRepository loRepository = mcolUserGroups;
					loRepository.Init(moPersistCtx, DependencyTypeEnum.dtOneToMany, 0, true, "");
					loRepository.Filter = loQuery;
				}
				return mcolUserGroups;
			}
		}

		/// <summary>
		/// Roles of the impersonated user, with rows tagged with the account's own miUserID.
		/// </summary>
		public CUserRoles UserRoles
		{
			get
			{
				if ((mcolUserRoles == null) && (moPersistCtx != null))
				{
					CPassThroughQuery loQuery = new CPassThroughQuery();
					loQuery.SQL = " SELECT " + miUserID.ToString() + " AS UserID, tblUserRoleLink.RoleID, tblRoles.RoleName AS RoleIDName " +
						" FROM tblUserRoleLink INNER JOIN tblRoles ON tblUserRoleLink.RoleID = tblRoles.RoleID " +
						" WHERE tblUserRoleLink.UserID = " + miImpersonateUserID.ToString() ;
					mcolUserRoles = new CUserRoles();
					IObjectRepository loRepository = mcolUserRoles;
					loRepository.Init(moPersistCtx, DependencyTypeEnum.dtOneToMany, 0, true, "");
					loRepository.Filter = loQuery;
				}
				return mcolUserRoles;
			}
		}
		
		/// <summary>
		/// Compares the HashText result of the given text with the stored value by string equality;
		/// the stored value is never decrypted.
		/// </summary>
		public bool VerifyPassword(string psPassword)
		{
			return (msPassword == modEncryptDecryptDocument.HashText(psPassword));
		}

		/// <summary>
		/// Delegates to a new CUserManager bound to the given master database; this object's stored
		/// password is replaced only when a CLoadPasswordChangeArg arrives.
		/// </summary>
		public bool ChangePassword(CMasterDB poMasterDB, string psOldPassword, string psNewPassword)
		{
			CUserManager loMgr = new CUserManager();
			loMgr.MasterDB = poMasterDB;
			return loMgr.ChangePassword(psOldPassword, psNewPassword);
		}
		#region ISerializable Members

		/// <summary>
		/// Dispatches on the runtime type of the argument; an argument of any other type leaves the
		/// account unchanged.
		/// </summary>
		void ISerializable.Deserialize(IArguments poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset loArg = (CLoadFromDataset)poArgument;
				System.Data.DataRow loFields = loArg.Fields;

				// Convert.ToInt32, ToBoolean and ToDateTime throw on DBNull, so these columns must
				// have values, while ToString turns DBNull into an empty string.
				miUserID = System.Convert.ToInt32(loFields["UserID"]);
				msUserName = System.Convert.ToString(loFields["UserName"]);
				msUserFullName = System.Convert.ToString(loFields["UserFullName"]);
				msEmailAddress = System.Convert.ToString(loFields["UserEmailID"]);
				miAuditID = System.Convert.ToInt32(loFields["AuditID"]);
				meUserType = (UserTypeEnum)System.Convert.ToInt32(loFields["UserType"]);
				msPassword = System.Convert.ToString(loFields["UserPassword"]);
				mbLocked = System.Convert.ToBoolean(loFields["IsLocked"]);
				mbCannotChangePassword = System.Convert.ToBoolean(loFields["CannotChangePassword"]);
				miMaxPasswordAge = System.Convert.ToInt32(loFields["MaxPasswordAge"]);
				mtPasswordLastModified = System.Convert.ToDateTime(loFields["PasswordLastModified"]);
				miFailedLogonAttempts = System.Convert.ToInt32(loFields["LogonAttempts"]);
				
				// A null PrimaryGroupID drops any earlier primary group; otherwise the existing
				// proxy is reused and overwritten.
				if (loFields["PrimaryGroupID"] != System.DBNull.Value)
				{
					if (moPrimaryGroup == null)
					{
						moPrimaryGroup = new CSecurityObjectProxy();
					}
					moPrimaryGroup.ID = System.Convert.ToInt32(loFields["PrimaryGroupID"]);
					moPrimaryGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
					moPrimaryGroup.Name = System.Convert.ToString(loFields["PrimaryGroupIDName"]);
				}
				else
				{
					moPrimaryGroup = null;
				}

				mbMustChangePassword = System.Convert.ToBoolean(loFields["MustChangePassword"]);
				// The column holds the opposite sense, hence the negation.
				mbPasswordExpires = !System.Convert.ToBoolean(loFields["PasswordNeverExpires"]);
				// Only the column's presence counts: any non-null value, even false, marks the
				// account as super-admin.
				mbIsInSuperAdminRole = !(System.Convert.IsDBNull(loFields["IsInSuperAdminRole"]));
				
				// Mask 1 gives full access, 2 gives view-only and DBNull gives full access; any
				// other number leaves meAccessType as it was before this load.
				if (loFields["AccessTypeMask"] != System.DBNull.Value)
				{
					switch (System.Convert.ToInt32(loFields["AccessTypeMask"]))
					{
						case 1:
							meAccessType = AccessTypeEnum.atFullAccess;
							break;
						case 2:
							meAccessType = AccessTypeEnum.atViewOnly;
							break;
					}
				}
				else
				{
					meAccessType = AccessTypeEnum.atFullAccess;
				}

				// A fresh load makes the user act as itself until a CLoadImpersonateArgs arrives.
				miImpersonateUserID = miUserID;
				miImpersonateAuditID = miAuditID;
				mbImpUserIsInSuperAdminRole = mbIsInSuperAdminRole;

				// Storing the context enables the lazy collection properties.
				moPersistCtx = loArg.PersistContext;
			}
			else if (poArgument is CLoadAccessTypeArg)
			{
				CLoadAccessTypeArg loArg = (CLoadAccessTypeArg)poArgument;
				meAccessType = loArg.AccessType;
			}
			else if (poArgument is CLoadDefaultUserAccount)
			{
				// Fills the account from values carried by the argument instead of from a database
				// row.
				CLoadDefaultUserAccount loArg = (CLoadDefaultUserAccount)poArgument;
				miUserID = loArg.UserID;
				msUserName = loArg.UserName;
				msUserFullName = loArg.UserFullName;
				msEmailAddress = loArg.EmailAddress;
				msPassword = loArg.Password;
				mbLocked = loArg.Locked;
				mbCannotChangePassword = loArg.CannotChangePassword;
				miMaxPasswordAge = loArg.MaxPasswordAge;
				mtPasswordLastModified = loArg.PasswordLastModified;
				miFailedLogonAttempts = loArg.FailedLogonAttempts;

				// Unlike the dataset branch, this branch always leaves a primary group proxy in
				// place.
				if (moPrimaryGroup == null)
				{
					moPrimaryGroup = new CSecurityObjectProxy();
				}
				moPrimaryGroup.ID = loArg.PrimaryGroupID;
				moPrimaryGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;
				moPrimaryGroup.Name = loArg.PrimaryGroupName;

				mbMustChangePassword = loArg.MustChangePassword;
				mbPasswordExpires = loArg.PasswordExpires;
				mbIsInSuperAdminRole = loArg.IsInSuperAdminRole;
				meAccessType = loArg.AccessType;

				miImpersonateUserID = miUserID;
				miImpersonateAuditID = miAuditID;
				mbImpUserIsInSuperAdminRole = mbIsInSuperAdminRole;

				// Clearing the context keeps the four collection properties returning null for
				// this account.
				moPersistCtx = null;
			}
			else if (poArgument is CLoadUserAccountStatusArg)
			{
				CLoadUserAccountStatusArg loArg = (CLoadUserAccountStatusArg)poArgument;
				mbLocked = loArg.Locked;
				// Locking resets the failed-attempt counter to 0; unlocking keeps the current
				// count.
				if(mbLocked)
				{
					miFailedLogonAttempts = 0;
				}
			}
			else if (poArgument is CLoadUserLogonAttemptsArg)
			{
				CLoadUserLogonAttemptsArg loArg = (CLoadUserLogonAttemptsArg)poArgument;
				miFailedLogonAttempts = loArg.LogonAttempt;
			}
			else if (poArgument is CLoadImpersonateArgs)
			{
				//impersonate
				CLoadImpersonateArgs loArgs = (CLoadImpersonateArgs)poArgument;
				// Switches the identity used for roles, privileges and the super-admin flag, while
				// UserID, UserName and AuditID keep the real user's values.
				miImpersonateUserID = loArgs.ImpersonateUser.UserID;
				miImpersonateAuditID = loArgs.ImpersonateUser.AuditID;
				mbImpUserIsInSuperAdminRole = loArgs.ImpersonateUser.IsInSuperAdminRole;
				// Drops all four caches so the next read rebuilds them with the impersonated
				// user's ID.
				mcolUserSysPrivileges = null;
				mcolUserGroups = null;
				mcolOUGroups = null;
				mcolUserRoles = null;
			}
			else if (poArgument is CLoadSessionStateArgs)
			{
				// On session check-out, the account's own user, audit ID and super-admin flag are
				// restored and the SystemPrivileges, UserGroups and UserRoles caches are dropped;
				// other session states change nothing.
				if (((CLoadSessionStateArgs)poArgument).SessionState == SessionStateEnum.emSessionCheckOut)
				{
					miImpersonateUserID = miUserID;
					miImpersonateAuditID = miAuditID;
					mbImpUserIsInSuperAdminRole = mbIsInSuperAdminRole;
					mcolUserSysPrivileges = null;
					mcolUserGroups = null;
					mcolUserRoles = null;
				}
			}
			else if (poArgument is CLoadPasswordChangeArg)
			{
				CLoadPasswordChangeArg loArgs = (CLoadPasswordChangeArg)poArgument;
				// Stores the value as given; VerifyPassword compares HashText output against it.
				msPassword = loArgs.NewPassword;
			}
		}	
		
		/// <summary>
		/// Always returns an empty string, so the account is never written out through this
		/// interface.
		/// </summary>
		string ISerializable.Serialize()
		{
			return String.Empty;
		}

		#endregion
		
		/// <summary>
		/// These initialisers give the string properties an empty value and the password date OLE
		/// Automation date 0 before any load.
		/// </summary>
		private string msUserName = String.Empty;
		private string msUserFullName = String.Empty;
		private string msEmailAddress = String.Empty;
		private string msPassword = String.Empty;
		private DateTime mtPasswordLastModified = System.DateTime.FromOADate(0);

	}
}
