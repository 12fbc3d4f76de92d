/*
 * Application login: resolves the user name to an account of the application authentication mode
 * and checks the password against the stored hash. A wrong password counts a failed attempt and
 * locks the account once the maximum-logon-attempts policy is reached; a right one resets the
 * count. Credentials arrive directly or wrapped in CImpersonateUser. A service login needs a locked
 * service account (UserType 1) and its password; it counts no failed attempts.
 */
namespace renvevex
{
	internal class CDmsEnterpriseAuthentication : IAuthenticationAdaptor
	{
		private CAccountManagementService moAccountMgrSrv;
		private CPolicyManagementService moPolicyMgrSrv;

		public void Init(CAccountManagementService poAccountMgrSrv, CPolicyManagementService poPolicyMgrSrv)
		{
			moAccountMgrSrv = poAccountMgrSrv;
			moPolicyMgrSrv = poPolicyMgrSrv;
		}

		public bool RequiresUserCredentials
		{
			get { return true; }
		}

		public string AuthenticationType
		{
			get { return "Application"; }
		}

		/// <summary>
		/// Returns the account, or null when the name is unknown, the account is locked or the
		/// password does not match.
		/// </summary>
		public CUserAccount AuthenticateUser(ICredentials poCredentials)
		{
			CCredentials loCredentials;
			if (poCredentials is CImpersonateUser)
			{
				loCredentials = (CCredentials)((CImpersonateUser)poCredentials).Impersonate;
			}
			else
			{
				loCredentials = (CCredentials)poCredentials;
			}

			CUserAccount loAccount = moAccountMgrSrv.GetUserAccount(loCredentials.UserName, UserAuthenticationModeEnum.uaApplication);
			if (loAccount == null)
			{
				return null;
			}

			if (loCredentials.ServiceLogin)
			{
				if (loAccount.UserType != 1)
				{
					return null;
				}
				if (!loAccount.Locked)
				{
					modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_SERVICE_ACCOUNT_NOT_LOCKED, "CDmsEnterpriseAuthentication:AuthenticateUser ");
					return null;
				}
				if (loAccount.VerifyPassword(loCredentials.Password))
				{
					return loAccount;
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_LOGIN_FAILED, "CDmsEnterpriseAuthentication:AuthenticateUser ");
				return null;
			}

			if (loAccount.Locked)
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_ACCOUNT_LOCKED, "CDmsEnterpriseAuthentication:AuthenticateUser ");
				return null;
			}

			if (!loAccount.VerifyPassword(loCredentials.Password))
			{
				moAccountMgrSrv.LogFailedLoginAttempts(loAccount);
				int liMaxAttempts = System.Convert.ToInt32(moPolicyMgrSrv.PolicyValue(PolicyEnum.pMaxLogonAttempts));
				if (liMaxAttempts > 0 && loAccount.FailedLogonAttempts >= liMaxAttempts)
				{
					moAccountMgrSrv.LockUserAccount(loAccount);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_LOGIN_FAILED, "CDmsEnterpriseAuthentication:AuthenticateUser ");
				return null;
			}

			if (loAccount.FailedLogonAttempts > 0)
			{
				moAccountMgrSrv.ResetLoginAttemps(loAccount);
			}
			return loAccount;
		}
	}
}
