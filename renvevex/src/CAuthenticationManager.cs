/*
 * Logs users in and out of the DMS. Login authenticates the credentials through the adaptor that
 * the authentication-mode policy names, writes the tblLogonSession row that CSessionContext.Activate
 * and CConnectionManager read, and activates a session context on its ticket. Logout deactivates the
 * session and deletes its row. ImpersonateUser and RevertToself switch the session's WhoAmI.
 */
using System;
using System.Data.Common;
using dmsHelper;

namespace renvevex
{
	public class CAuthenticationManager
	{
		private CAppSettings moAppSettings = new CAppSettings();

		public CAppSettings AppSettings
		{
			get { return moAppSettings; }
			set { moAppSettings = value; }
		}

		/// <summary>
		/// Returns the activated session, or null when the credentials are refused (the error is
		/// raised first).
		/// </summary>
		public CSessionContext Login(ICredentials poCredentials, AccessModeEnum peAccessMode)
		{
			CSessionContext loSession = null;
			string lsServiceTicket = moddmsHelper.GetServiceTicket(moAppSettings.ConfigFolder, moAppSettings.SecurityDBConnector);

			CAccountManagementService loAccountSrv = new CAccountManagementService();
			CPolicyManagementService loPolicySrv = new CPolicyManagementService();
			loAccountSrv.StartService(lsServiceTicket);
			loPolicySrv.StartService(lsServiceTicket);
			try
			{
				IAuthenticationAdaptor loAdaptor = new CAdaptorFactory().GetAuthenticationAdaptor(moAppSettings.UserAuthenticationMode);
				loAdaptor.Init(loAccountSrv, loPolicySrv);
				CUserAccount loAccount = loAdaptor.AuthenticateUser(poCredentials);
				if (loAccount == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_LOGIN_FAILED, "CAuthenticationManager:Login");
					return loSession;
				}

				LicenseTypeEnum leLicenseType = LicenseTypeEnum.ltFullaccess;
				if (peAccessMode == AccessModeEnum.amViewOnly || loAccount.AccessType == AccessTypeEnum.atViewOnly)
				{
					leLicenseType = LicenseTypeEnum.ltViewOnly;
				}

				string lsTicketID = Guid.NewGuid().ToString().ToUpper();
				DateTime ldNow = modDateTime.UTCNow();
				ExecuteWithParameters(moAppSettings.SecurityDBConnector,
					"INSERT INTO tblLogonSession (TicketID,UserID,AppType,AppName,MachineName,LogonDateTime,LastAccessedDateTime,LicenseType) VALUES (?,?,?,?,?,?,?,?)",
					lsTicketID, loAccount.UserID, (int)moAppSettings.AppType, moAppSettings.AppName, Environment.MachineName, ldNow, ldNow, (int)leLicenseType);

				loSession = new CSessionContext();
				if (!loSession.Activate(lsTicketID, moAppSettings))
				{
					loSession = null;
				}
			}
			finally
			{
				loPolicySrv.StopService();
				loAccountSrv.StopService();
			}
			return loSession;
		}

		/// <summary>
		/// Deactivates the session and removes its logon-session row.
		/// </summary>
		public bool Logout(CSessionContext poSession)
		{
			if (poSession == null || poSession.Ticket == null)
			{
				return false;
			}
			string lsTicketID = poSession.Deactivate();
			return ExecuteWithParameters(moAppSettings.SecurityDBConnector, "DELETE FROM tblLogonSession WHERE TicketID = ?", lsTicketID) > 0;
		}

		/// <summary>
		/// Authenticates the given user on behalf of the session's user and makes that account the
		/// session's WhoAmI.
		/// </summary>
		public bool ImpersonateUser(CSessionContext poSession, ICredentials poCredentials)
		{
			moAppSettings.ConfigFolder = poSession.ConfigFolder;
			string lsServiceTicket = moddmsHelper.GetServiceTicket(moAppSettings.ConfigFolder, moAppSettings.SecurityDBConnector);
			CAccountManagementService loAccountSrv = new CAccountManagementService();
			CPolicyManagementService loPolicySrv = new CPolicyManagementService();
			loAccountSrv.StartService(lsServiceTicket);
			loPolicySrv.StartService(lsServiceTicket);
			try
			{
				CImpersonateUser loImpersonate = new CImpersonateUser();
				loImpersonate.Impersonate = poCredentials;
				loImpersonate.ImpersonatedBy = poSession.WhoAmI.UserName;

				IAuthenticationAdaptor loAdaptor = new CAdaptorFactory().GetAuthenticationAdaptor(moAppSettings.UserAuthenticationMode);
				loAdaptor.Init(loAccountSrv, loPolicySrv);
				CUserAccount loAccount = loAdaptor.AuthenticateUser(loImpersonate);
				if (loAccount == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_LOGIN_FAILED, "CAuthenticationManager:ImpersonateUser");
					return false;
				}

				CLoadImpersonateArgs loArgs = new CLoadImpersonateArgs();
				loArgs.ImpersonateUser = loAccount;
				((ISerializable)poSession).Deserialize(loArgs);
				return true;
			}
			finally
			{
				loPolicySrv.StopService();
				loAccountSrv.StopService();
			}
		}

		public bool RevertToself(CSessionContext poSession)
		{
			((ISerializable)poSession).Deserialize(new CLoadSessionStateArgs());
			return true;
		}

		/// <summary>
		/// Runs one statement on the security database with its values bound as parameters
		/// ("?" marks each value in order) and returns the rows affected.
		/// </summary>
		private static int ExecuteWithParameters(CDBConnector poConnector, string psSQL, params object[] poValues)
		{
			DBTypeEnum leDBType = ((IDBConnector)poConnector).DBType;
			DbProviderFactory loFactory = Renrato.Common.AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(leDBType));
			using (DbConnection loConn = loFactory.CreateConnection())
			{
				loConn.ConnectionString = ((IDBConnector)poConnector).ConnectionString;
				loConn.Open();
				using (DbCommand loCmd = loConn.CreateCommand())
				{
					string lsSQL = psSQL;
					for (int i = 0; i < poValues.Length; i++)
					{
						DbParameter loParam = loCmd.CreateParameter();
						loParam.ParameterName = "@p" + i.ToString();
						loParam.Value = poValues[i] ?? DBNull.Value;
						loCmd.Parameters.Add(loParam);
						if (leDBType == DBTypeEnum.dbMSSQL)
						{
							int liPos = lsSQL.IndexOf('?');
							lsSQL = lsSQL.Substring(0, liPos) + loParam.ParameterName + lsSQL.Substring(liPos + 1);
						}
					}
					loCmd.CommandText = lsSQL;
					return loCmd.ExecuteNonQuery();
				}
			}
		}
	}
}
