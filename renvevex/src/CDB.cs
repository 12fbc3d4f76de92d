/*
 * Mounts and serves one document database for a session. Mount checks the open privilege, builds
 * an adaptor and validates the schema version. It then caches feature bits from the database
 * registry and decides whether the database is read-only, before compacting it and resetting the
 * session caches. All reads and writes go through the IPersistContext members, which turn a query
 * object into SQL, open the shared connection, run the command and close the connection again;
 * Execute, ExecuteNonQuery and ExecuteScalar retry on lock errors with growing waits. A
 * transaction depth counter decides when Open and Close really create or release the connection,
 * and Unmount commits, closes and clears the mounted state so the object can be mounted again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Timers;
using dmsHelper;
using Renrato.Common;
using Renrato.Dms.CalloutBase;
using Renrato.Sdk.Base;
using LogHelper;

namespace renvevex
{	
	public class CDB : IPersistContext, IDB
	{
		/// <summary>
		/// SQLState codes treated as retryable lock errors. The three query methods compare
		/// SQLState against the same values written as literals rather than these constants.
		/// </summary>
		private const int RECORD_LOCKED = 3218;

		private const int DATABASE_LOCKED = 3734;

		/// <summary>
		/// Single connection shared by every query method. Open creates it on demand, and Close
		/// disposes it and sets it to null.
		/// </summary>
		private DbConnection moDBConn;

		/// <summary>
		/// GUID read from the database registry during CacheDBRegistryInfo. The public GUID
		/// property returns the connector's value instead.
		/// </summary>
		private string mGUID = string.Empty;

		private string mDBVersion = string.Empty;

		/// <summary>
		/// Master database GUID recorded in this database's registry. When it differs from
		/// msCurrentMasterDBGuid, Mount marks the database read-only, and CompactEx and Resync do
		/// nothing.
		/// </summary>
		private string msAssociatedMasterDBGuid = string.Empty;

		/// <summary>
		/// Refreshed from the session's master database on every registry cache pass.
		/// </summary>
		private string msCurrentMasterDBGuid = string.Empty;

		private DBStateEnum meState;

		private int miDBCreatorID;

		private int miDBOwnerID;

		private int miDBOwningGroupID;

		/// <summary>
		/// Bitmask of enabled features. SetFeatureState builds it, and IsFeatureEnabled and
		/// IsEventAudited test it.
		/// </summary>
		private int miFeatureList;

		/// <summary>
		/// Once true, ExecuteNonQuery and SaveBlob refuse to run and IsEventAudited returns 0. Only
		/// Unmount resets it.
		/// </summary>
		private bool mbIsReadOnly;

		/// <summary>
		/// Reason the database is read-only. It picks the message shown when a write is refused.
		/// </summary>
		private modDBSchemaHelper.DBReadOnlyStatusFlag meReadOnlyStatus;

		private IDBConnector moConnector;

		private CDBRegistry moDBRegistry;

		private IDBAdaptor moDBAdaptor;

		private CIndexingService moIndexer;

		private CSessionContext moSessionCtx;

		private CDBSchemaManager moDBSchemaMgr;

		private CFileStoreManager moStorageMgr;

		private CEncryptionManager moEncryptionMgr;

		/// <summary>
		/// 0 until the registry is cached; then -1 when the registry has no version limit,
		/// otherwise the registry value.
		/// </summary>
		private int mDocVersionLimit;

		/// <summary>
		/// Nesting depth of BeginTrans calls. Open uses it to choose between its short and full
		/// paths, and Close uses it to decide whether to close explicitly and reset the count.
		/// </summary>
		private int miTransaction;

		/// <summary>
		/// Whether the adaptor reports pooled connections. When false, Mount holds one BeginTrans
		/// level open until Unmount.
		/// </summary>
		private bool mbDBCanPoolConnection;

		/// <summary>
		/// Command timeout in seconds. It is 120 by default and is replaced from the configuration
		/// registry each time a connection is physically opened.
		/// </summary>
		private int miCommandTimeout;

		/// <summary>
		/// Set by the retry timer while the calling thread blocks on it for the backoff interval.
		/// All three retry loops share it.
		/// </summary>
		private AutoResetEvent moAutoResetEvent = new AutoResetEvent(false);

		/// <summary>
		/// Cached result of RootFileStoreFolder; empty means it has not been computed yet.
		/// </summary>
		private string msRootFSFolder = string.Empty;

		public bool IsReadonly => mbIsReadOnly;

		public string RootFileStoreFolder
		{
			get
			{
				// Computed once and cached until Unmount clears it. The registry value defaults to
				// ".\\" and is lowercased. "..\\" is replaced with the configuration folder before
				// ".\\" is replaced with the database location, because ".\\" is also the tail of
				// "..\\" and replacing it first would leave a stray dot before the location. For
				// example, "..\\store" becomes the configuration folder followed by "store", the
				// trailing backslash is removed last, and the whole path comes out lowercase.
				if (string.IsNullOrEmpty(msRootFSFolder))
				{
					CRegistry cRegistry = new CRegistry();
					msRootFSFolder = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkRootFileStoreFolder, -1, ".\\");
					msRootFSFolder = msRootFSFolder.ToLower().Replace("..\\", moSessionCtx.ConfigFolder.ToLower());
					CDBConnector cDBConnector = (CDBConnector)(object)moConnector;
					msRootFSFolder = msRootFSFolder.ToLower().Replace(".\\", cDBConnector.DBLocation.ToLower());
					msRootFSFolder = modGeneral.StripBackSlashFromRight(msRootFSFolder);
				}
				return msRootFSFolder;
			}
		}

		public string DBVersion => mDBVersion;

		public CSecurityObjectProxy Creator => moConnector.Creator;

		public CSecurityObjectProxy Owner => moConnector.Owner;

		public CSecurityObjectProxy OwningGroup => moConnector.OwningGroup;

		public string Description => moConnector.DBDescription;

		public CSessionContext Session => moSessionCtx;

		public string GUID => moConnector.GUID;

		public CDBConnector DBConnector => (CDBConnector)(object)moConnector;

		public DBStateEnum State => meState;

		public CDBRegistry Registry
		{
			get
			{
				// Created on first use and given this object as its DB, so the helper works
				// against this database. FileIndexer, FileEncryptionManager, FileStorageManager
				// and Schema use the same lazy pattern.
				if (moDBRegistry == null)
				{
					moDBRegistry = new CDBRegistry();
					moDBRegistry.DB = this;
				}
				return moDBRegistry;
			}
		}

		public CIndexingService FileIndexer
		{
			get
			{
				if (moIndexer == null)
				{
					moIndexer = new CIndexingService();
					moIndexer.DB = this;
				}
				return moIndexer;
			}
		}

		public CEncryptionManager FileEncryptionManager
		{
			get
			{
				if (moEncryptionMgr == null)
				{
					moEncryptionMgr = new CEncryptionManager();
					moEncryptionMgr.DB = (IDB)(object)this;
				}
				return moEncryptionMgr;
			}
		}

		public CFileStoreManager FileStorageManager
		{
			get
			{
				if (moStorageMgr == null)
				{
					moStorageMgr = new CFileStoreManager();
					moStorageMgr.DB = this;
				}
				return moStorageMgr;
			}
		}

		public CDBSchemaManager Schema
		{
			get
			{
				if (moDBSchemaMgr == null)
				{
					moDBSchemaMgr = new CDBSchemaManager();
					moDBSchemaMgr.DB = (IDB)(object)this;
				}
				return moDBSchemaMgr;
			}
		}

		public int DBID => moConnector.DBID;

		public string DBName => moConnector.DBName;

		public string DisplayName => moConnector.DisplayName;

		/// <summary>
		/// The explicit IDB members forward to the public ones, so callers holding the interface
		/// see the same values.
		/// </summary>
		string IDB.GUID => moConnector.GUID;

		CDBSchemaManager IDB.Schema => Schema;

		CSessionContext IDB.Session => Session;

		int IDB.IsEventAudited(string psEventCode)
		{
			return IsEventAudited(psEventCode);
		}

		bool IDB.IsFeatureEnabled(FeatureTypeEnum peFeature)
		{
			return IsFeatureEnabled(peFeature);
		}

		/// <summary>
		/// Starts closed, with no feature bits and no read-only reason. Mount must run before any
		/// query, because Open raises an error while the state is closed.
		/// </summary>
		public CDB()
		{	
			meState = DBStateEnum.dbStateClosed;
			mDocVersionLimit = 0;
			meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsNotset;
			miCommandTimeout = 120;
		}

		/// <summary>
		/// Picks the working schema version from the connector and the database registry, then
		/// requires it to equal 3820 exactly. If the connector has no version, the registry value
		/// is used. If the registry value is lower than the connector's, the master list row is
		/// updated to the registry value and that value is used; otherwise the connector value
		/// stands. Example: connector 3900 with registry 3820 rewrites the master row to 3820 and
		/// passes, while connector 3700 with registry 3820 keeps 3700 and fails the lower-bound
		/// check.
		/// </summary>
		public string CheckDBVersion()
		{
			CRegistry cRegistry = new CRegistry();
			string dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkVersion, 0, "");
			if (string.IsNullOrEmpty(moConnector.DBVersion))
			{
				mDBVersion = dBRegistryValueForKey;
			}
			else
			{
				int connectorVersion = Convert.ToInt32(moConnector.DBVersion);
				// When the connector has a version, an empty registry value makes Convert.ToInt32
				// throw here before the empty-version check below is reached.
				if (Convert.ToInt32(dBRegistryValueForKey) < connectorVersion)
				{
					CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
					IPersistContext masterDB = moSessionCtx.MasterDB;
					cPassThroughQuery.SQL = "UPDATE tblDBList SET DBVersion = " + masterDB.Adaptor().DBStringW(dBRegistryValueForKey, false, 255) + ",ModifiedDate = " + masterDB.Adaptor().DBDateTime(modDateTime.UTCNow()) + "  WHERE DBListID = " + moConnector.DBID;
					masterDB.ExecuteNonQuery(cPassThroughQuery);
					mDBVersion = dBRegistryValueForKey;
				}
				else
				{
					mDBVersion = moConnector.DBVersion;
				}
			}
			// Empty, lower and higher versions each raise their own error. If RaiseError returns,
			// the caller gets an empty string instead of a version.
			if (string.IsNullOrEmpty(mDBVersion))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_INVALID_VERSION, "CDB:CheckDBVersion", new string[1] { moConnector.DisplayName });
				return string.Empty;
			}
			if (Convert.ToInt32(mDBVersion) < Convert.ToInt32("3820"))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_OF_OLDER_VERSION, "CDB:CheckDBVersion", new string[1] { moConnector.DisplayName });
				return string.Empty;
			}
			if (Convert.ToInt32(mDBVersion) > Convert.ToInt32("3820"))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_OF_NEWER_VERSION, "CDB:CheckDBVersion", new string[1] { moConnector.DisplayName });
				return string.Empty;
			}
			return mDBVersion;
		}

		/// <summary>
		/// Resyncs only a data database: one that is not the master itself (its connector GUID
		/// differs from the current master GUID), is bound to the current master, and is writable.
		/// CompactEx applies the same test.
		/// </summary>
		public void Resync()
		{
			if (!(moConnector.GUID == msCurrentMasterDBGuid) && !(msAssociatedMasterDBGuid != msCurrentMasterDBGuid) && !mbIsReadOnly)
			{
				CDataDBCompact cDataDBCompact = new CDataDBCompact();
				cDataDBCompact.Resync(this);
			}
		}

		public void Compact()
		{
			CompactEx(false);
		}

		/// <summary>
		/// Drops the schema, storage and indexer helpers so they are rebuilt on next use, then
		/// re-reads the registry; the encryption manager and the registry object are kept. Because
		/// CacheDBRegistryInfo clears the feature bits first, any feature whose key is now missing
		/// ends up off.
		/// </summary>
		public void Refresh()
		{
			moDBSchemaMgr = null;
			moStorageMgr = null;
			moIndexer = null;
			CacheDBRegistryInfo();
		}

		public void Mount(IDBConnector poConnector, CSessionContext poSessionCtx)
		{
			// The privilege check runs before any field is set, so a refused caller leaves the
			// object unmounted. The refusal is audited with the same event code as a successful
			// mount before the error is raised.
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if (cAuthorizationManager.AllowAccess(poSessionCtx.WhoAmI, PrivilegeGroupEnum.pOpenDB) == ObjectOperationAccessEnum.refused)
			{
				modAuditTrail.AuditEvent(poSessionCtx.MasterDB, 1004.ToString(), EventGroupEnum.egOthers, 0, 0, EventResultEnum.erPermissionDenied, poConnector.DisplayName);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_OPENDB, "CDB:Mount");
				return;
			}
			moSessionCtx = poSessionCtx;
			moConnector = poConnector;
			moDBAdaptor = new CAdaptorFactory().GetDBAdaptor((CDBConnector)(object)moConnector);
			mbDBCanPoolConnection = moDBAdaptor.IsSupported(DBFeatureEnum.dftPooledConnection);
			// An inactive connector is tested before it is used.
			if (((IPersistData)(object)poConnector).Status == ObjectStatus.dsINACTIVE)
			{
				moConnector.TestConnection();
			}
			// The state must be open before BeginTrans, because Open raises an error while the
			// state is closed.
			meState = DBStateEnum.dbStateOpen;
			// Without pooling, one transaction level is held for the whole mount and is balanced
			// by the EndTrans in Unmount.
			if (!mbDBCanPoolConnection)
			{
				((IPersistContext)this).BeginTrans();
			}
			// The version is validated and the registry cached before the read-only checks, which
			// depend on the master GUIDs read there.
			try
			{
				CheckDBVersion();
				CacheDBRegistryInfo();
			}
			catch (Exception)
			{
				if (!mbDBCanPoolConnection)
				{
					((IPersistContext)this).EndTrans(TransactionEnum.dbtrAbort);
				}
				((IPersistContext)this).Close();
				meState = DBStateEnum.dbStateClosed;
				throw;
			}
			// A mismatched master makes the database read-only outright. Otherwise, a read-only
			// file attribute is consulted only when the adaptor reports file-locked databases, and
			// an on-hold connector overrides that reason with its own.
			if (!mbIsReadOnly)
			{
				if (msAssociatedMasterDBGuid != msCurrentMasterDBGuid)
				{
					mbIsReadOnly = true;
					meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsIncompatableMasterDB;
				}
				else
				{
					CDBConnector cDBConnector = (CDBConnector)(object)moConnector;
					if (moDBAdaptor.DBAttributes(DBAttributeEnum.dmsDBAttrFileLocked))
					{
						basFileManagement.CheckIfFileExists(cDBConnector.DBLocation + "\\" + cDBConnector.DBName, FileAttribute.Normal, ErrorModeEnum.ThrowException);
						FileInfo fileInfo = new FileInfo(cDBConnector.DBLocation + "\\" + cDBConnector.DBName);
						mbIsReadOnly = fileInfo.IsReadOnly;
						if (mbIsReadOnly)
						{
							meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsFileMarkedAsReadonly;
						}
					}
					if (cDBConnector.OnHold)
					{
						mbIsReadOnly = true;
						meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsDBPutOnHold;
					}
				}
			}
			// After a successful mount, the database is audited, then compacted with change
			// checking, which is skipped for the master, for a database bound to another master,
			// and for read-only databases. The per-database session caches are removed and a fresh
			// empty DATA_DB_CACHE is registered, so cached values from an earlier mount do not
			// survive.
			modAuditTrail.AuditEvent(poSessionCtx.MasterDB, 1004.ToString(), EventGroupEnum.egOthers, 0, 0, EventResultEnum.erSuccess, poConnector.DisplayName);
			CompactEx(true);
			CSessionContext cSessionContext = moSessionCtx;
			((ICache)cSessionContext).Remove("DDB_ATTRIBUTE_CACHE");
			((ICache)cSessionContext).Remove("DDB_PRIVILEGE_CACHE");
			((ICache)cSessionContext).Remove("DATA_DB_CACHE");
			ICacheItem iCacheItem = new CGenericCache();
			iCacheItem.Key = "DATA_DB_CACHE";
			((ICache)cSessionContext).Add(iCacheItem);
		}

		/// <summary>
		/// EndTrans with commit balances the level Mount opened when pooling is off; with pooling
		/// the depth is normally 0 and the call does nothing. The session context and the schema,
		/// indexer and registry helpers are not reset.
		/// </summary>
		public void Unmount()
		{
			((IPersistContext)this).EndTrans(TransactionEnum.dbtrCommit);
			((IPersistContext)this).Close();
			meState = DBStateEnum.dbStateClosed;
			// The audit must run before moConnector is cleared below, because it reads the
			// connector's display name.
			modAuditTrail.AuditEvent(moSessionCtx.MasterDB, 1005.ToString(), EventGroupEnum.egOthers, 0, 0, EventResultEnum.erSuccess, moConnector.DisplayName);
			mbIsReadOnly = false;
			meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsNotset;
			msAssociatedMasterDBGuid = string.Empty;
			msCurrentMasterDBGuid = string.Empty;
			msRootFSFolder = string.Empty;
			moDBConn = null;
			moDBAdaptor = null;
			miDBCreatorID = 1;
			miDBOwnerID = 1;
			miDBOwningGroupID = 1;
			mGUID = null;
			moStorageMgr = null;
			moConnector = null;
			mDBVersion = "0";
			miFeatureList = 0;
			moEncryptionMgr = null;
			mDocVersionLimit = 0;
		}

		/// <summary>
		/// First requires every bit of the feature value to be set, then some features also need
		/// other bit values. CreateNewVersionOnCheckIn needs 8, AutoEncryptOnCheckIn needs 2 and 1,
		/// SelectiveEncryptDocument needs 2, and IndexDocumentTextOnCheckIn needs 0x40. Example:
		/// with AutoEncryptOnCheckIn's own bits set but bit value 1 clear, the result is false.
		/// </summary>
		public bool IsFeatureEnabled(FeatureTypeEnum peFeature)
		{
			bool flag = false;
			flag = (miFeatureList & (int)peFeature) == (int)peFeature;
			if (peFeature == FeatureTypeEnum.CreateNewVersionOnCheckIn)
			{
				flag = flag && (miFeatureList & 8) == 8;
			}
			else if (peFeature == FeatureTypeEnum.AutoEncryptOnCheckIn)
			{
				flag = flag && (miFeatureList & 2) == 2;
				flag = flag && (miFeatureList & 1) == 1;
			}
			else if (peFeature == FeatureTypeEnum.SelectiveEncryptDocument)
			{
				flag = flag && (miFeatureList & 2) == 2;
			}
			else if (peFeature == FeatureTypeEnum.IndexDocumentTextOnCheckIn)
			{
				flag = flag && (miFeatureList & 0x40) == 64;
			}
			return flag;
		}

		/// <summary>
		/// Returns the event code to audit. It returns 0 when the database is read-only, when bit
		/// value 0x100 is clear in the feature list, or when the code is not in the audited list.
		/// </summary>
		public int IsEventAudited(string psEventCode)
		{
			if (IsReadonly)
			{
				return 0;
			}
			int result = 0;
			CAuditEventList cAuditEventList = null;
			if ((miFeatureList & 0x100) == 256)
			{
				CGenericCache dBCache = moddmsHelper.GetDBCache(this);
				// The audited-event list is loaded only once into the database cache under
				// AUDITED_EVENTS and reused after that. The query takes all rows (MaxRows -1)
				// whose DBMask is 0 and whose IsAudited is true.
				if (!dBCache.Exist("AUDITED_EVENTS"))
				{
					CAuditManager cAuditManager = new CAuditManager();
					cAuditManager.DB = this;
					CQuery cQuery = new CQuery();
					cQuery.EntityName = "tblAuditEvent";
					cQuery.MaxRows = -1;
					cQuery.Criteria = new ConditionExpression();
					cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DBMask", ConditionOperatorEnum.dcoEqualto, 0.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
					cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsAudited", ConditionOperatorEnum.dcoEqualto, true.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftYesNo));
					cAuditEventList = cAuditManager.BulkRetriveAuditEvent(cQuery);
					dBCache.Add(cAuditEventList, "AUDITED_EVENTS");
				}
				cAuditEventList = (CAuditEventList)dBCache.Item("AUDITED_EVENTS");
				if (cAuditEventList.Count > 0)
				{
					int result2 = 0;
					// Numeric codes are looked up under "_EC_" plus the code and returned as
					// given, so "1004" matches key "_EC_1004" and returns 1004. Any other text is
					// looked up directly, and the stored EventCode is returned.
					if (int.TryParse(psEventCode, out result2))
					{
						if (cAuditEventList.Exist("_EC_" + psEventCode))
						{
							result = Convert.ToInt32(psEventCode);
						}
					}
					else if (cAuditEventList.Exist(psEventCode))
					{
						result = cAuditEventList.Item(psEventCode).EventCode;
					}
					else
					{
						result = 0;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The identity members read the session's current user; PrincipalType is always 2.
		/// </summary>
		int IPersistContext.UserID => moSessionCtx.WhoAmI.UserID;

		string IPersistContext.UserName => moSessionCtx.WhoAmI.UserFullName;

		int IPersistContext.PrimaryGroupID => moSessionCtx.WhoAmI.PrimaryGroup.ID;

		string IPersistContext.PrimaryGroupName => moSessionCtx.WhoAmI.PrimaryGroup.Name;

		int IPersistContext.PrincipalType => 2;

		int IPersistContext.UserAuditID => moSessionCtx.WhoAmI.AuditID;

		IDBAdaptor IPersistContext.Adaptor()
		{
			return moDBAdaptor;
		}

		/// <summary>
		/// Only the first level opens the connection; nested calls just raise the depth, so
		/// BeginTrans and EndTrans calls must be paired.
		/// </summary>
		void IPersistContext.BeginTrans()
		{
			if (miTransaction == 0)
			{
				((IPersistContext)this).Open();
			}
			miTransaction++;
		}

		/// <summary>
		/// The depth changes the same way for commit and abort. Leaving the last level closes the
		/// connection, and a call at depth 0 does nothing.
		/// </summary>
		void IPersistContext.EndTrans(TransactionEnum peTransState)
		{
			if (miTransaction > 1)
			{
				miTransaction--;
			}
			else if (miTransaction == 1)
			{
				miTransaction--;
				((IPersistContext)this).Close();
			}
		}

		void IPersistContext.Open()
		{
			modGeneral.Log(LogType.logFunction, null, null, "BEGIN");
			// The short path applies when an enclosing level already exists: any level with
			// pooling, or a second level without pooling. It only makes sure the connection exists
			// and is open, and skips the ticket renewal and the closed-state check. Without
			// pooling, depth 1 is the level Mount holds, so ordinary calls still take the full
			// path.
			if (mbDBCanPoolConnection && miTransaction > 0 || !mbDBCanPoolConnection && miTransaction > 1)
			{
				if (moDBConn == null)
				{
					moDBConn = AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(moConnector.DBType)).CreateConnection();
					moDBConn.ConnectionString = moConnector.ConnectionString;
				}
				if (moDBConn.State == ConnectionState.Closed)
				{
					moDBConn.Open();
					CRegistry cRegistry2 = new CRegistry();
					string valueForKey2 = cRegistry2.GetValueForKey(RegKeysEnum.drkCommandTimeout, moSessionCtx.ConfigFolder);
					if (!string.IsNullOrEmpty(valueForKey2))
					{
						int.TryParse(valueForKey2, out miCommandTimeout);
					}
				}
				return;
			}
			// Seconds left on the session ticket. When 60 or fewer remain, the ticket is renewed
			// before the database is touched; for example, a ticket expiring in 45 seconds is
			// renewed here.
			double num = (moSessionCtx.Ticket.TicketExpiresOn - DateTime.Now).TotalSeconds;
			modGeneral.LogTimeout(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|TicketExpiresOn={moSessionCtx.Ticket.TicketExpiresOn.ToString("yyyy-MM-dd HH:mm:ss")}|TotalSeconds={num}");
			modGeneral.LogTimeout(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|TotalSeconds={num}");
			if (num <= 60.0)
			{
				modGeneral.LogTimeout(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|Calling RenewTicket...");
				moSessionCtx.Ticket.RenewTicket();
			}
			if (meState == DBStateEnum.dbStateClosed)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_DB_NOT_MOUNTED, "CDB:Open");
				return;
			}
			if (moDBConn == null)
			{
				moDBConn = AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(moConnector.DBType)).CreateConnection();
				moDBConn.ConnectionString = moConnector.ConnectionString;
				modGeneral.LogTimeout(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|moDBConn=null|TicketExpiresOn={moSessionCtx.Ticket.TicketExpiresOn.ToString("yyyy-MM-dd HH:mm:ss")}|TotalSeconds={num}");
				modGeneral.LogTimeout(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|moDBConn=null|TotalSeconds={num}");
				if (num <= 60.0)
				{
					modGeneral.LogTimeout(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|moDBConn=null|Calling RenewTicket...");
					moSessionCtx.Ticket.RenewTicket();
				}
			}
			// Each physical open re-reads the command timeout. A non-numeric value leaves
			// miCommandTimeout at 0, because TryParse writes 0 on failure, and ADO.NET treats a 0
			// command timeout as no limit.
			if (moDBConn.State == ConnectionState.Closed)
			{
				moDBConn.Open();
				CRegistry cRegistry = new CRegistry();
				string valueForKey = cRegistry.GetValueForKey(RegKeysEnum.drkCommandTimeout, moSessionCtx.ConfigFolder);
				if (!string.IsNullOrEmpty(valueForKey))
				{
					int.TryParse(valueForKey, out miCommandTimeout);
				}
			}
			modGeneral.Log(LogType.logFunction, null, null, "END");
		}

		void IPersistContext.Close()
		{
			modGeneral.Log(LogType.logDebug, null, null, "Connection Closed begin");
			// Whenever a connection exists, it is disposed and set to null. The explicit Close and
			// the reset of the depth to 0 happen only at depth 0 or below.
			if (moDBConn != null)
			{
				if (moDBConn.State == ConnectionState.Open && miTransaction <= 0)
				{
					moDBConn.Close();
					miTransaction = 0;
				}
				moDBConn.Dispose();
				modGeneral.Log(LogType.logDebug, null, null, "Connection Disposed");
				moDBConn = null;
			}
			modGeneral.Log(LogType.logDebug, null, null, "Connection Closed end");
		}

		/// <summary>
		/// Returns all rows of the query as a DataTable, opening the connection before the query
		/// and closing it after. The SQL is logged hex-encoded.
		/// </summary>
		DataTable IPersistContext.Execute(IQuery poQuery)
		{
			modGeneral.Log(LogType.logFunction, null, null, "BEGIN");
			string queryString = GetQueryString(poQuery);
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(queryString, " "));
			((IPersistContext)this).Open();
			DataTable dataTable = new DataTable();
			modGeneral.Log(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|CommandTimeout={miCommandTimeout}");
			int retryCount = 0;
			DbDataReader dbDataReader = null;
			bool retry = true;
			while (retry)
			{
				try
				{
					DbCommand dbCommand = moDBConn.CreateCommand();
					dbCommand.CommandType = CommandType.Text;
					dbCommand.CommandTimeout = miCommandTimeout;
					dbCommand.CommandText = queryString;
					modGeneral.BindParameters(dbCommand, poQuery, moConnector.DBType);
					dbCommand.Connection = moDBConn;
					dbDataReader = dbCommand.ExecuteReader();
					dataTable.Load(dbDataReader);
					dbDataReader.Close();
					retry = false;
				}
				catch (OleDbException ex)
				{
					modGeneral.Log(LogType.logFunction, null, null, ex.Message + Environment.NewLine + ex.StackTrace);
					retry = false;
					// Each error's SQLState is checked in turn. The first record-locked or
					// database-locked code triggers a retry, and an exception with no such code
					// closes the connection and is rethrown.
					for (int i = 0; i < ex.Errors.Count; i++)
					{
						modGeneral.Log(LogType.logFunction, null, null, ex.Errors[i].SQLState);
						if (!(ex.Errors[i].SQLState == 3218.ToString()) && !(ex.Errors[i].SQLState == 3734.ToString()))
						{
							continue;
						}
						retryCount++;
						// The depth is zeroed around Close and Open so the connection is really
						// closed and reopened through the full path. It is then restored so
						// enclosing transaction levels keep their count.
						int miTransaction = this.miTransaction;
						this.miTransaction = 0;
						modGeneral.Log(LogType.logFunction, null, null, moDBConn.State.ToString());
						((IPersistContext)this).Close();
						((IPersistContext)this).Open();
						modGeneral.Log(LogType.logFunction, null, null, moDBConn.State.ToString());
						this.miTransaction = miTransaction;
						// The wait grows by 500 ms per retry and is capped at 10 seconds: retry 3
						// waits 1500 ms, and retry 20 and later wait 10000 ms.
						int waitMs = retryCount * 500;
						waitMs = ((waitMs > 10000) ? 10000 : waitMs);
						// The timer fires on a pool thread, stops itself and sets
						// moAutoResetEvent, which this thread blocks on. Because the event resets
						// automatically, it is ready for the next wait.
						System.Timers.Timer loTimer = new System.Timers.Timer(waitMs);
						loTimer.Elapsed += delegate(object sender, ElapsedEventArgs e)
						{
							Console.WriteLine(e.SignalTime.ToString());
							loTimer.Stop();
							moAutoResetEvent.Set();
						};
						Console.WriteLine(DateTime.Now.ToString());
						loTimer.Start();
						moAutoResetEvent.WaitOne();
						loTimer.Dispose();
						retry = true;
						break;
					}
					// At most 50 retries are made: the 51st lock error closes the connection and
					// rethrows. In the worst case the waits total 500 ms × (1+…+20) = 105 s, plus
					// 30 × 10 s = 300 s, about 405 s in all.
					if (retry && retryCount <= 50)
					{
						continue;
					}
					((IPersistContext)this).Close();
					throw ex;
				}
				finally
				{
					// Runs after every attempt, including attempts that end in a retry, so each
					// reader is disposed.
					dbDataReader?.Dispose();
				}
			}
			modGeneral.Log(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|RecordCount={dataTable.Rows.Count}");
			((IPersistContext)this).Close();
			modGeneral.Log(LogType.logFunction, null, null, "END");
			return dataTable;
		}

		/// <summary>
		/// Returns the number of rows affected. On a read-only database it raises with a message
		/// chosen by the read-only reason (an unknown reason leaves the message empty), and returns
		/// 0 if RaiseError returns.
		/// </summary>
		int IPersistContext.ExecuteNonQuery(IQuery poQuery)
		{
			modGeneral.Log(LogType.logFunction, null, null, "BEGIN");
			int rowsAffected = 0;
			string readOnlyMessage = string.Empty;
			if (mbIsReadOnly)
			{
				if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsFileMarkedAsReadonly)
				{
					readOnlyMessage = modErrorHandling.GetString(modErrorNumbers.STR_FILE_MARKED_AS_READONLY);
				}
				else if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsIncompatableMasterDB)
				{
					readOnlyMessage = modErrorHandling.GetString(modErrorNumbers.STR_INCOMPATABLE_MASTERDB);
				}
				else if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsDBPutOnHold)
				{
					readOnlyMessage = modErrorHandling.GetString(modErrorNumbers.ERR_CANNOT_MODIFY_DB_ONHOLD);
				}
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_READONLY, "ExecuteNonQuery", readOnlyMessage);
				return 0;
			}
			string queryString = GetQueryString(poQuery);
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(queryString, " "));
			((IPersistContext)this).Open();
			int retryCount = 0;
			bool retry = true;
			while (retry)
			{
				try
				{
					// For a CStatusQuery on an adaptor without dftSupportonConnectStatement
					// support, the connection is closed and reopened at depth 0 before each
					// attempt, so the statement runs on a freshly opened connection.
					if (poQuery is CStatusQuery && !moDBAdaptor.IsSupported(DBFeatureEnum.dftSupportonConnectStatement))
					{
						int miTransaction = this.miTransaction;
						this.miTransaction = 0;
						((IPersistContext)this).Close();
						((IPersistContext)this).Open();
						this.miTransaction = miTransaction;
					}
					modGeneral.Log(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|CommandTimeout={miCommandTimeout}");
					DbCommand dbCommand = moDBConn.CreateCommand();
					dbCommand.CommandText = queryString;
					modGeneral.BindParameters(dbCommand, poQuery, moConnector.DBType);
					dbCommand.CommandTimeout = miCommandTimeout;
					dbCommand.CommandType = CommandType.Text;
					rowsAffected = dbCommand.ExecuteNonQuery();
					retry = false;
				}
				catch (OleDbException ex)
				{
					modGeneral.Log(LogType.logFunction, null, null, ex.Message + Environment.NewLine + ex.StackTrace);
					retry = false;
					for (int i = 0; i < ex.Errors.Count; i++)
					{
						modGeneral.Log(LogType.logFunction, null, null, ex.Errors[i].SQLState);
						if (!(ex.Errors[i].SQLState == 3218.ToString()) && !(ex.Errors[i].SQLState == 3734.ToString()))
						{
							continue;
						}
						// Same lock retry and backoff as in Execute. Here the field miTransaction
						// is used directly, because the local copy declared in the try block is
						// out of scope.
						retryCount++;
						int miTransaction2 = miTransaction;
						miTransaction = 0;
						modGeneral.Log(LogType.logFunction, null, null, moDBConn.State.ToString());
						((IPersistContext)this).Close();
						((IPersistContext)this).Open();
						modGeneral.Log(LogType.logFunction, null, null, moDBConn.State.ToString());
						miTransaction = miTransaction2;
						int waitMs = retryCount * 500;
						waitMs = ((waitMs > 10000) ? 10000 : waitMs);
						System.Timers.Timer loTimer = new System.Timers.Timer(waitMs);
						loTimer.Elapsed += delegate(object sender, ElapsedEventArgs e)
						{
							Console.WriteLine(e.SignalTime.ToString());
							loTimer.Stop();
							moAutoResetEvent.Set();
						};
						Console.WriteLine(DateTime.Now.ToString());
						loTimer.Start();
						moAutoResetEvent.WaitOne();
						loTimer.Dispose();
						retry = true;
						break;
					}
					if (retry && retryCount <= 50)
					{
						continue;
					}
					((IPersistContext)this).Close();
					throw ex;
				}
			}
			modGeneral.Log(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|RowsAffected={rowsAffected}");
			((IPersistContext)this).Close();
			modGeneral.Log(LogType.logFunction, null, null, "END");
			return rowsAffected;
		}

		/// <summary>
		/// Fills a table through a data adapter and returns the first column of the first row as
		/// text. No rows, a null value (Convert.ToString of DBNull gives an empty string) or empty
		/// text all return psDefaultValue.
		/// </summary>
		string IPersistContext.ExecuteScalar(IQuery poQuery, string psDefaultValue)
		{
			modGeneral.Log(LogType.logFunction, null, null, "BEGIN");
			string scalarText = string.Empty;
			string queryString = GetQueryString(poQuery);
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(queryString, " "));
			((IPersistContext)this).Open();
			DataTable dataTable = new DataTable();
			int retryCount = 0;
			bool retry = true;
			while (retry)
			{
				try
				{
					if (poQuery is CStatusQuery && !moDBAdaptor.IsSupported(DBFeatureEnum.dftSupportonConnectStatement))
					{
						int miTransaction = this.miTransaction;
						this.miTransaction = 0;
						((IPersistContext)this).Close();
						((IPersistContext)this).Open();
						this.miTransaction = miTransaction;
					}
					modGeneral.Log(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|CommandTimeout={miCommandTimeout}");
					DbCommand dbCommand = moDBConn.CreateCommand();
					dbCommand.CommandType = CommandType.Text;
					dbCommand.CommandTimeout = miCommandTimeout;
					dbCommand.CommandText = queryString;
					modGeneral.BindParameters(dbCommand, poQuery, moConnector.DBType);
					dbCommand.Connection = moDBConn;
					DbDataAdapter dbDataAdapter = AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(moConnector.DBType)).CreateDataAdapter();
					dbDataAdapter.SelectCommand = dbCommand;
					dbDataAdapter.Fill(dataTable);
					retry = false;
				}
				catch (OleDbException ex)
				{
					modGeneral.Log(LogType.logFunction, null, null, ex.Message + Environment.NewLine + ex.StackTrace);
					retry = false;
					for (int i = 0; i < ex.Errors.Count; i++)
					{
						modGeneral.Log(LogType.logFunction, null, null, ex.Errors[i].SQLState);
						if (!(ex.Errors[i].SQLState == 3218.ToString()) && !(ex.Errors[i].SQLState == 3734.ToString()))
						{
							continue;
						}
						// Same lock retry, backoff and 50-retry limit as in Execute.
						retryCount++;
						int miTransaction2 = miTransaction;
						miTransaction = 0;
						modGeneral.Log(LogType.logFunction, null, null, moDBConn.State.ToString());
						((IPersistContext)this).Close();
						((IPersistContext)this).Open();
						modGeneral.Log(LogType.logFunction, null, null, moDBConn.State.ToString());
						miTransaction = miTransaction2;
						int waitMs = retryCount * 500;
						waitMs = ((waitMs > 10000) ? 10000 : waitMs);
						System.Timers.Timer loTimer = new System.Timers.Timer(waitMs);
						loTimer.Elapsed += delegate(object sender, ElapsedEventArgs e)
						{
							Console.WriteLine(e.SignalTime.ToString());
							loTimer.Stop();
							moAutoResetEvent.Set();
						};
						Console.WriteLine(DateTime.Now.ToString());
						loTimer.Start();
						moAutoResetEvent.WaitOne();
						loTimer.Dispose();
						retry = true;
						break;
					}
					if (retry && retryCount <= 50)
					{
						continue;
					}
					((IPersistContext)this).Close();
					throw ex;
				}
			}
			((IPersistContext)this).Close();
			modGeneral.Log(LogType.logDebug, null, null, $"User={moSessionCtx.WhoAmI.UserName}|Ticket={moSessionCtx.Ticket.TicketID}|RecordCount={dataTable.Rows.Count}");
			if (dataTable.Rows.Count > 0)
			{
				scalarText = Convert.ToString(dataTable.Rows[0][0]);
				if (string.IsNullOrEmpty(scalarText))
				{
					scalarText = psDefaultValue;
				}
			}
			else
			{
				scalarText = psDefaultValue;
			}
			modGeneral.Log(LogType.logFunction, null, null, "END");
			return scalarText;
		}

		/// <summary>
		/// Reads column 0 of each row in 100-unit chunks and passes the value to the image. The
		/// loop continues while a full chunk comes back, so a 250-unit value is read as 100 at
		/// offset 0, 100 at offset 100, then 50 at offset 200. This method has no lock retry and no
		/// read-only check.
		/// </summary>
		void IPersistContext.RetriveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType)
		{
			CImage cImage = (CImage)poBlob;
			((IPersistContext)this).Open();
			DbCommand dbCommand = moDBConn.CreateCommand();
			dbCommand.Connection = moDBConn;
			dbCommand.CommandType = CommandType.Text;
			dbCommand.CommandTimeout = miCommandTimeout;
			dbCommand.CommandText = GetQueryString(poQuery);
			DbDataReader dbDataReader = dbCommand.ExecuteReader();
			try
			{
			int chunkSize = 100;
			while (dbDataReader.Read())
			{
				int offset = 0;
				long readCount = 0L;
				if (peBlobType == BlobTypeEnum.btObject)
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
						{
							byte[] buffer = new byte[chunkSize];
							readCount = (dbDataReader.IsDBNull(0) ? 0 : dbDataReader.GetBytes(0, offset, buffer, 0, chunkSize));
							while (readCount == chunkSize)
							{
								binaryWriter.Write(buffer);
								binaryWriter.Flush();
								offset += chunkSize;
								readCount = dbDataReader.GetBytes(0, offset, buffer, 0, chunkSize);
							}
							binaryWriter.Write(buffer, 0, (int)readCount);
							binaryWriter.Flush();
							binaryWriter.Close();
						}
						cImage.FromArray(memoryStream.ToArray());
						memoryStream.Close();
					}
					continue;
				}
				using (MemoryStream memoryStream2 = new MemoryStream())
				{
					using (StreamWriter streamWriter = new StreamWriter(memoryStream2))
					{
						char[] charBuffer = new char[chunkSize];
						// For text and base64 values, a null column counts as zero length, so
						// nothing is read.
						readCount = (dbDataReader.IsDBNull(0) ? 0 : dbDataReader.GetChars(0, offset, charBuffer, 0, chunkSize));
						while (readCount == chunkSize)
						{
							streamWriter.Write(charBuffer);
							streamWriter.Flush();
							offset += chunkSize;
							readCount = dbDataReader.GetChars(0, offset, charBuffer, 0, chunkSize);
						}
						streamWriter.Write(charBuffer, 0, (int)readCount);
						streamWriter.Flush();
						// The writer is flushed and the stream rewound before reading, so the
						// reader sees every character. Base64 text goes to FromBase64; plain text
						// goes to FromText.
						using (StreamReader streamReader = new StreamReader(memoryStream2))
						{
							memoryStream2.Position = 0L;
							if (peBlobType == BlobTypeEnum.btBase64)
							{
								cImage.FromBase64(streamReader.ReadToEnd());
							}
							else
							{
								cImage.FromText(streamReader.ReadToEnd());
							}
							streamReader.Close();
						}
						streamWriter.Close();
					}
					memoryStream2.Close();
				}
			}
			}
			finally
			{
				dbDataReader.Close();
				((IPersistContext)this).Close();
			}
		}

		/// <summary>
		/// Writes the image through the single parameter added to the query's command. Unlike
		/// ExecuteNonQuery, it has no lock retry and leaves the command timeout at its default
		/// instead of miCommandTimeout.
		/// </summary>
		void IPersistContext.SaveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType)
		{
			modGeneral.Log(LogType.logFunction, null, null, "BEGIN");
			string readOnlyMessage = string.Empty;
			// Raises with a message for the file and master reasons; any other read-only reason
			// raises with an empty message.
			if (mbIsReadOnly)
			{
				if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsFileMarkedAsReadonly)
				{
					readOnlyMessage = modErrorHandling.GetString(modErrorNumbers.STR_FILE_MARKED_AS_READONLY);
				}
				else if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsIncompatableMasterDB)
				{
					readOnlyMessage = modErrorHandling.GetString(modErrorNumbers.STR_INCOMPATABLE_MASTERDB);
				}
				modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_READONLY, "SaveBlob", readOnlyMessage);
				return;
			}
			CImage cImage = (CImage)poBlob;
			((IPersistContext)this).Open();
			DbCommand dbCommand = moDBConn.CreateCommand();
			dbCommand.Connection = moDBConn;
			dbCommand.CommandType = CommandType.Text;
			string queryString = GetQueryString(poQuery);
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(queryString, " "));
			dbCommand.CommandText = queryString;
			DbParameter dbParameter = dbCommand.CreateParameter();
			// The parameter is String unless the blob is an object. Text that does not come from a
			// text source is switched to Binary below.
			dbParameter.DbType = ((peBlobType != BlobTypeEnum.btObject) ? DbType.String : DbType.Binary);
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|BlobType=" + peBlobType.ToString());
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|ParamDbType=" + dbParameter.DbType.ToString());
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|ImageSize=" + cImage.ImageSize.ToString());
			modGeneral.Log(LogType.logDebug, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|ImageFileSource=" + cImage.FileSource.ToString());
			// The value depends on the blob type. An empty image of any type other than text sends
			// an empty string. Text from a text source sends the text, or DBNull when it is empty,
			// and text from another source sends a byte array. Base64 sends the base64 string, and
			// an object sends a byte array. Example: a zero-size btObject sends an empty string,
			// while a zero-size btText from a text source sends DBNull.
			if (cImage.ImageSize == 0 && peBlobType != BlobTypeEnum.btText)
			{
				dbParameter.Value = string.Empty;
			}
			else if (peBlobType == BlobTypeEnum.btText)
			{
				if (cImage.FileSource == FileSourceEnum.fsText)
				{
					if (cImage.ImageSize == 0)
					{
						dbParameter.Value = DBNull.Value;
					}
					else
					{
						dbParameter.Value = cImage.ToText();
					}
				}
				else
				{
					dbParameter.DbType = DbType.Binary;
					dbParameter.Value = cImage.ToArray();
				}
			}
			else if (peBlobType == BlobTypeEnum.btBase64)
			{
				dbParameter.Value = cImage.ToBase64();
			}
			else
			{
				dbParameter.Value = cImage.ToArray();
			}
			dbCommand.Parameters.Add(dbParameter);
			dbCommand.ExecuteNonQuery();
			((IPersistContext)this).Close();
			modGeneral.Log(LogType.logFunction, null, null, "END");
		}

		/// <summary>
		/// Rebuilds miFeatureList from scratch, so any feature whose key is missing ends up off.
		/// The reads run inside one BeginTrans/EndTrans level, and any exception ends that level
		/// with abort before it is rethrown, keeping the depth balanced.
		/// </summary>
		private void CacheDBRegistryInfo()
		{
			miFeatureList = 0;
			try
			{
				CRegistry cRegistry = new CRegistry();
				((IPersistContext)this).BeginTrans();
				string dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBSecured);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result = false;
					// Flags accept "true"/"false" or integer text: "1" gives true and "0" gives
					// false. Text such as "yes" makes int.Parse throw, which aborts the whole
					// cache pass.
					SetFeatureState(FeatureTypeEnum.SecureDB, bool.TryParse(dBRegistryValueForKey, out result) ? result : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBOwnerID);
				if (dBRegistryValueForKey.Length != 0)
				{
					miDBOwnerID = Convert.ToInt32(dBRegistryValueForKey);
					miDBCreatorID = Convert.ToInt32(dBRegistryValueForKey);
				}
				else
				{
					miDBOwnerID = 1;
					miDBCreatorID = 1;
				}
				// When bit value 4 is set, the owner and creator IDs are both forced to 1 whatever
				// the registry holds; a missing key also gives 1.
				if ((miFeatureList & 4) == 4)
				{
					miDBOwnerID = 1;
					miDBCreatorID = 1;
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBOwningGroupID);
				if (dBRegistryValueForKey.Length != 0)
				{
					miDBOwningGroupID = Convert.ToInt32(dBRegistryValueForKey);
				}
				else
				{
					miDBOwningGroupID = 1;
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBAuditEventsEnabled);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result2 = false;
					SetFeatureState(FeatureTypeEnum.AuditEvents, bool.TryParse(dBRegistryValueForKey, out result2) ? result2 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBDocCheckInOutFlag);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result3 = false;
					SetFeatureState(FeatureTypeEnum.CheckinCheckout, bool.TryParse(dBRegistryValueForKey, out result3) ? result3 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBCreateNewVerOnCheckIn);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result4 = false;
					SetFeatureState(FeatureTypeEnum.CreateNewVersionOnCheckIn, bool.TryParse(dBRegistryValueForKey, out result4) ? result4 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBGuid);
				if (string.IsNullOrEmpty(dBRegistryValueForKey))
				{
					mGUID = string.Empty;
				}
				else
				{
					mGUID = dBRegistryValueForKey;
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBDocumentEncryptionFlag);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result5 = false;
					SetFeatureState(FeatureTypeEnum.EncryptDecrypt, bool.TryParse(dBRegistryValueForKey, out result5) ? result5 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
				// This feature is not read from the registry. It is on whenever AllowAccess
				// returns a value other than 0 for the user's selective-encrypt privilege.
				SetFeatureState(FeatureTypeEnum.SelectiveEncryptDocument, cAuthorizationManager.AllowAccess(moSessionCtx.WhoAmI, PrivilegeGroupEnum.pSelectiveEncrypt) != 0);
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBAutoDocEncryptionFlag);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result6 = false;
					SetFeatureState(FeatureTypeEnum.AutoEncryptOnCheckIn, bool.TryParse(dBRegistryValueForKey, out result6) ? result6 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBDocVersioningEnabled);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result7 = false;
					SetFeatureState(FeatureTypeEnum.Versioning, bool.TryParse(dBRegistryValueForKey, out result7) ? result7 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBDocVersionLimit);
				// A missing limit key gives -1; otherwise the value is parsed, and non-numeric
				// text throws.
				if (string.IsNullOrEmpty(dBRegistryValueForKey))
				{
					mDocVersionLimit = -1;
				}
				else
				{
					mDocVersionLimit = Convert.ToInt32(dBRegistryValueForKey);
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkFulltextSearchFlag);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result8 = false;
					SetFeatureState(FeatureTypeEnum.IndexDocument, bool.TryParse(dBRegistryValueForKey, out result8) ? result8 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkExtratctDocTextOnCheckIn);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result9 = false;
					SetFeatureState(FeatureTypeEnum.IndexDocumentTextOnCheckIn, bool.TryParse(dBRegistryValueForKey, out result9) ? result9 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBExpiryDateEnabled);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result10 = false;
					SetFeatureState(FeatureTypeEnum.SetExpiryDate, bool.TryParse(dBRegistryValueForKey, out result10) ? result10 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBRecycleBinEnabled);
				if (dBRegistryValueForKey.Length != 0)
				{
					bool result11 = false;
					SetFeatureState(FeatureTypeEnum.RecycleBin, bool.TryParse(dBRegistryValueForKey, out result11) ? result11 : Convert.ToBoolean(int.Parse(dBRegistryValueForKey)));
				}
				dBRegistryValueForKey = cRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkMasterDBGuid);
				// The associated master GUID is overwritten only when the key is present;
				// otherwise the previous value stays, which is empty after Unmount.
				if (dBRegistryValueForKey.Length != 0)
				{
					msAssociatedMasterDBGuid = dBRegistryValueForKey;
				}
				// The current master GUID is always refreshed from the session, even when the
				// registry has no associated master.
				msCurrentMasterDBGuid = moSessionCtx.MasterDB.DBGUID;
				((IPersistContext)this).EndTrans(TransactionEnum.dbtrCommit);
			}
			catch (Exception ex)
			{
				SDKException.PreserveStackTrace(ex);
				((IPersistContext)this).EndTrans(TransactionEnum.dbtrAbort);
				throw ex;
			}
		}

		/// <summary>
		/// Compacts only a writable data database that is bound to the current master and is not
		/// the master itself. pbCheckForChanges is passed through unchanged: Mount passes true and
		/// Compact passes false.
		/// </summary>
		private void CompactEx(bool pbCheckForChanges)
		{
			if (!(moConnector.GUID == msCurrentMasterDBGuid) && !(msAssociatedMasterDBGuid != msCurrentMasterDBGuid) && !mbIsReadOnly)
			{
				CDataDBCompact cDataDBCompact = new CDataDBCompact();
				cDataDBCompact.Compact(this, pbCheckForChanges);
			}
		}

		/// <summary>
		/// Pass-through and status queries supply their SQL directly. A CQuery is first prepared by
		/// the helper and then turned into SQL by the adaptor. Any other IQuery type reaches the
		/// cast to CStatusQuery, which throws InvalidCastException. The result is trimmed.
		/// </summary>
		private string GetQueryString(IQuery poQuery)
		{
			string result = string.Empty;
			if (poQuery is CPassThroughQuery)
			{
				result = ((CPassThroughQuery)(object)poQuery).SQL.Trim();
			}
			else if (poQuery is CQuery)
			{
				moddmsHelper.PrepareQuery(this, (CQuery)(object)poQuery);
				result = moDBAdaptor.PrepareSQL(this, poQuery).Trim();
			}
			else
			{
				result = ((CStatusQuery)(object)poQuery).SQL.Trim();
			}
			return result;
		}

		/// <summary>
		/// Setting a feature ORs its bits in. Clearing XORs them out only when all of them are set,
		/// so a feature that shares only some bits is not partly toggled. Example: with list 0x0B,
		/// clearing 0x03 gives 0x08, but clearing 0x06 leaves 0x0B because bit value 4 is not set.
		/// </summary>
		private void SetFeatureState(FeatureTypeEnum peFeature, bool pbState)
		{
			if (!pbState)
			{
				if ((miFeatureList & (int)peFeature) == (int)peFeature)
				{
					miFeatureList ^= (int)peFeature;
				}
			}
			else
			{
				miFeatureList |= (int)peFeature;
			}
		}
	}
}
