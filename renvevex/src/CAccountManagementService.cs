/*
 * Runs account operations against the master database. StartService decrypts the service ticket
 * into pipe- and equals-separated key/value pairs, checks that the named config file exists and
 * mounts the master database context; StopService unmounts it. Every lookup and update first
 * checks the started flag and returns null or false when the service is not running. Lookups run
 * one joined SELECT and deserialize the row into a CUserAccount. The counter and lock methods run
 * UPDATE statements and, when a row changed, push the new state into the passed account through
 * its Deserialize method.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CAccountManagementService
	{
		/// <summary>
		/// Set only after the database is mounted; it gates every public query so none runs against
		/// a null context.
		/// </summary>
		private bool mbServiceStarted;

		private IPersistContext moPersistCtx;

		/// <summary>
		/// Kept so NullSession can be asked for the master database, both when mounting and for
		/// each loaded account.
		/// </summary>
		private string msServiceTicket = string.Empty;

		public bool StartService(string psServiceTicket)
		{
			CKeyValueList cKeyValueList;
			string psKVPair;
			string argPsKVPair;

			cKeyValueList = new CKeyValueList();
			// The ticket must decrypt to text such as configfile=path|other=value; a missing
			// configfile key gives an empty path to the existence check.
			argPsKVPair = modSecurity.EncryptDecrypt(psServiceTicket, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
			cKeyValueList.Load(argPsKVPair, "|", "=");
			psKVPair = cKeyValueList.GetValue("configfile", "");
			if (!basFileManagement.CheckIfFileExists(psKVPair, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_SERVICE_TICKET, "CAccountManagementService:StartService");
				return false;
			}
			msServiceTicket = psServiceTicket;
			this.MountMasterDB();
			this.mbServiceStarted = true;
			return true;
		}

		public bool StopService()
		{
			this.UnmountMasterDB();
			this.mbServiceStarted = false;
			return false;
		}

		private void MountMasterDB()
		{
			// A second mount keeps the existing context.
			if (this.moPersistCtx == null)
			{
				this.moPersistCtx = moddmsHelper.NullSession(msServiceTicket).MasterDB;
			}
		}

		private void UnmountMasterDB()
		{
			if (this.moPersistCtx != null)
			{
				((CMasterDB)this.moPersistCtx).Unmount();
				this.moPersistCtx = null;
			}
		}

		public CUserAccount GetUserAccountByID(int plUserID)
		{
			CLoadFromDataset cLoadFromDataset;
			CPassThroughQuery cPassThroughQuery;
			DataTable dataTables;
			DataRow record;
			CUserAccount cUserAccount = null;
			if (!this.mbServiceStarted)
			{
				return null;
			}
			cPassThroughQuery = new CPassThroughQuery();
			// Joins the user to policy 1 (as MaxPasswordAge), to an optional role-1 link that is
			// null when the user lacks that role, to the primary group name and to the active
			// audit row. The inner joins mean a user without a group or an active audit row is not
			// found, and deactivated users are filtered out.
			cPassThroughQuery.SQL = string.Concat(new string[] { "SELECT tblUsers.*,tblPolicy.PolicyValue AS MaxPasswordAge,tblUserRoleLink.RoleID AS IsInSuperAdminRole,tblGroups.GroupName AS PrimaryGroupIDName,tblUserAudit.AuditID FROM (((tblUsers INNER JOIN tblPolicy ON (tblUsers.UserID = ", plUserID.ToString(), "  AND tblPolicy.PolicyID = ", 1.ToString(), ")) LEFT JOIN tblUserRoleLink ON (tblUsers.UserID = tblUserRoleLink.UserID AND tblUserRoleLink.RoleID = ", 1.ToString(), "))  INNER JOIN tblGroups ON (tblUsers.PrimaryGroupID = tblGroups.GroupID)) INNER JOIN tblUserAudit ON (tblUserAudit.UserID = tblUsers.UserID AND tblUserAudit.IsActive = ", this.moPersistCtx.Adaptor().DBBool(true), ") WHERE tblUsers.Deactivated = ", this.moPersistCtx.Adaptor().DBBool(false) });
			dataTables = this.moPersistCtx.Execute(cPassThroughQuery);
			if (dataTables.Rows.Count > 0)
			{
				DataRowCollection rows = dataTables.Rows;
				// If several rows match, each one is deserialized in turn and only the last
				// account is returned.
				foreach (DataRow row in rows)
				{
					record = row;
					cLoadFromDataset = new CLoadFromDataset
					{
						Fields = record,
						PersistContext = moddmsHelper.NullSession(msServiceTicket).MasterDB
					};
					cUserAccount = new CUserAccount();
					((ISerializable)cUserAccount).Deserialize(cLoadFromDataset);
				}
			}
			else
			{
				// With no rows, error 8336 is raised; if that call returns, the result is null.
				modErrorHandling.RaiseError(modErrorNumbers.ERR_USER_ACCOUNT_DOES_NOT_EXIST, "CAccountManagementService:GetUserAccount Ln ", new string[] { "" });
				return cUserAccount;
			}
			return cUserAccount;
		}

		public CUserAccount GetUserAccount(string psUserName, UserAuthenticationModeEnum peAuthenticationMode)
		{
			CLoadFromDataset cLoadFromDataset;
			CPassThroughQuery cPassThroughQuery;
			DataTable dataTables;
			DataRow record;
			CUserAccount cUserAccount = null;
			if (!this.mbServiceStarted)
			{
				return null;
			}
			cPassThroughQuery = new CPassThroughQuery();
			// Same query as GetUserAccountByID, but matched by user name and limited to the given
			// authentication mode, so the same name under another mode is not found.
			cPassThroughQuery.SQL = string.Concat(new string[] { "SELECT tblUsers.*,tblPolicy.PolicyValue AS MaxPasswordAge,tblUserRoleLink.RoleID AS IsInSuperAdminRole,tblGroups.GroupName AS PrimaryGroupIDName,tblUserAudit.AuditID FROM (((tblUsers INNER JOIN tblPolicy ON (tblUsers.UserName = ", this.moPersistCtx.Adaptor().DBStringW(psUserName, false, 255), "  AND tblPolicy.PolicyID = ", 1.ToString(), ")) LEFT JOIN tblUserRoleLink ON (tblUsers.UserID = tblUserRoleLink.UserID AND tblUserRoleLink.RoleID = ", 1.ToString(), "))  INNER JOIN tblGroups ON (tblUsers.PrimaryGroupID = tblGroups.GroupID)) INNER JOIN tblUserAudit ON (tblUserAudit.UserID = tblUsers.UserID AND tblUserAudit.IsActive = ", this.moPersistCtx.Adaptor().DBBool(true), ") WHERE tblUsers.Deactivated = ", this.moPersistCtx.Adaptor().DBBool(false), " AND tblUsers.AuthenticationMode = ", ((int)peAuthenticationMode).ToString() });
			dataTables = this.moPersistCtx.Execute(cPassThroughQuery);
			if (dataTables.Rows.Count > 0)
			{
				DataRowCollection rows = dataTables.Rows;
				foreach (DataRow row in rows)
				{
					record = row;
					cLoadFromDataset = new CLoadFromDataset
					{
						Fields = record,
						PersistContext = moddmsHelper.NullSession(msServiceTicket).MasterDB
					};
					cUserAccount = new CUserAccount();
					((ISerializable)cUserAccount).Deserialize(cLoadFromDataset);
				}
			}
			else
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_USER_ACCOUNT_DOES_NOT_EXIST, "CAccountManagementService:GetUserAccount Ln ", new string[] { psUserName });
				return cUserAccount;
			}
			return cUserAccount;
		}

		public bool LogFailedLoginAttempts(CUserAccount poUserAccount)
		{
			bool updated = false;
			if (!this.mbServiceStarted)
			{
				return updated;
			}
			CLoadUserLogonAttemptsArg cLoadUserLogonAttemptsArg = null;
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			CPassThroughQuery cSelectQuery = new CPassThroughQuery();
			int logonAttempts = 0;
			// Optimistic increment: the row changes only if its stored count still equals the
			// account object's count. Example: object and row both hold 2, the row becomes 3, one
			// row is affected and the object is set to 3.
			cPassThroughQuery.SQL = string.Concat(" UPDATE tblUsers SET LogonAttempts = (LogonAttempts + 1) WHERE UserID = ", poUserAccount.UserID.ToString(), " AND LogonAttempts = ", poUserAccount.FailedLogonAttempts.ToString());
			int rowsAffected = this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery);
			// If the stored count differed, the row is incremented unconditionally and read back,
			// and the account object is set to the value read.
			if (rowsAffected <= 0)
			{
				cPassThroughQuery.SQL = string.Concat(" UPDATE tblUsers SET LogonAttempts = (LogonAttempts + 1) WHERE UserID = ", poUserAccount.UserID.ToString());
				rowsAffected = this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery);
				cSelectQuery.SQL = string.Concat(" SELECT LogonAttempts FROM tblUsers WHERE UserID = ", poUserAccount.UserID.ToString());
				logonAttempts = Convert.ToInt32(this.moPersistCtx.ExecuteScalar(cSelectQuery, "0"));
			}
			else
			{
				int currentAttempts = poUserAccount.FailedLogonAttempts;
				logonAttempts = currentAttempts + 1;
			}
			if (rowsAffected > 0)
			{
				updated = true;
				cLoadUserLogonAttemptsArg = new CLoadUserLogonAttemptsArg();
				cLoadUserLogonAttemptsArg.LogonAttempt = logonAttempts;
				((ISerializable)poUserAccount).Deserialize(cLoadUserLogonAttemptsArg);
			}
			return updated;
		}

		public bool LockUserAccount(CUserAccount poUserAccount)
		{
			bool updated = false;
			if (!this.mbServiceStarted)
			{
				return updated;
			}
			CLoadUserAccountStatusArg cLoadUserAccountStatusArg = null;
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			int rowsAffected = 0;
			// Locking and clearing the failed-logon counter happen in one statement.
			cPassThroughQuery.SQL = string.Concat(new string[] { " UPDATE tblUsers SET IsLocked = ", this.moPersistCtx.Adaptor().DBBool(true), " ,LogonAttempts = 0 WHERE UserID = ", poUserAccount.UserID.ToString() });
			rowsAffected = this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery);
			// The object is marked locked only when a row changed; an unknown UserID returns
			// false.
			if (rowsAffected > 0)
			{
				updated = true;
				cLoadUserAccountStatusArg = new CLoadUserAccountStatusArg();
				cLoadUserAccountStatusArg.Locked = true;
				((ISerializable)poUserAccount).Deserialize(cLoadUserAccountStatusArg);
			}
			return updated;
		}

		public bool ResetLoginAttemps(CUserAccount poUserAccount)
		{
			bool updated = false;
			if (!this.mbServiceStarted)
			{
				return updated;
			}
			CLoadUserLogonAttemptsArg cLoadUserLogonAttemptsArg = null;
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			int rowsAffected = 0;
			// Clears the stored counter whatever its value; the object's counter becomes 0 only
			// when the user row exists.
			cPassThroughQuery.SQL = string.Concat(" UPDATE tblUsers SET LogonAttempts = 0 WHERE UserID = ", poUserAccount.UserID.ToString());
			rowsAffected = this.moPersistCtx.ExecuteNonQuery(cPassThroughQuery);
			if (rowsAffected > 0)
			{
				updated = true;
				cLoadUserLogonAttemptsArg = new CLoadUserLogonAttemptsArg();
				cLoadUserLogonAttemptsArg.LogonAttempt = 0;
				((ISerializable)poUserAccount).Deserialize(cLoadUserLogonAttemptsArg);
			}
			return updated;
		}
	}
}
