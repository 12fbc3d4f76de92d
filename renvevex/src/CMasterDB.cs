/*
 * Manages one session's connection to the master database. Mount binds a connector and a session,
 * builds the adaptor, settles the database version and read-only state, and resets the session
 * caches. Unmount undoes all of this. Every query path calls Open, runs one OLE DB command and
 * then calls Close. mlTransaction counts nested BeginTrans calls; it decides whether Open takes
 * its short path and whether Close calls Close() on the connection before disposing it. Execute,
 * ExecuteNonQuery and ExecuteScalar share one retry scheme for lock errors, which waits on a
 * shared event between attempts, while blob reads and writes run only once.
 */
#region Imports
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using Renrato.Common;
using Newtonsoft.Json.Linq;
using LogHelper;
using System.Linq;
using System.Threading;
using System;
using System.Collections.Generic;
using Renrato.Sdk.Base;
using dmsHelper;
using Renrato.Dms.CalloutBase;
using System.Text;
#endregion

namespace renvevex
{
    public class CMasterDB : IPersistContext, IDB
    {
        #region Constructor/Destructor

        /// <summary>
        /// The retry loops compare each OLE DB or ODBC error's SQLState text with the decimal string of
        /// these two values; any other state ends the loop and rethrows.
        /// </summary>
        const int RECORD_LOCKED = 3218;
        const int DATABASE_LOCKED = 3734;
        /// <summary>MySQL's lock wait timeout and deadlock, as the ODBC driver reports them in NativeError.</summary>
        const int MYSQL_LOCK_WAIT_TIMEOUT = 1205;
        const int MYSQL_LOCK_DEADLOCK = 1213;

        /// <summary>
        /// The SQLState of each error of an OLE DB or ODBC exception; an ODBC lock error (MySQL) is
        /// given as RECORD_LOCKED so that the retry loops treat both providers' locks alike.
        /// </summary>
        static string[] LockErrorStates(DbException poErr)
        {
            if (poErr is OleDbException loOleDb)
                return loOleDb.Errors.Cast<OleDbError>().Select(e => e.SQLState).ToArray();
            return ((System.Data.Odbc.OdbcException)poErr).Errors.Cast<System.Data.Odbc.OdbcError>()
                .Select(e => e.NativeError == MYSQL_LOCK_WAIT_TIMEOUT || e.NativeError == MYSQL_LOCK_DEADLOCK ? RECORD_LOCKED.ToString() : e.SQLState).ToArray();
        }
        /// <summary>
        /// Set by Mount from CAdaptorFactory and cleared by Unmount. It builds SQL for CQuery
        /// objects, reports supported features and probes tables during version detection.
        /// </summary>
        private IDBAdaptor moDBAdaptor;
        /// <summary>
        /// Created lazily by Open and set back to null by every Close, so each query usually gets a
        /// newly created connection object.
        /// </summary>
        private DbConnection moDBConn;
        /// <summary>
        /// Set to open by Mount and to closed by Unmount or the constructor. The full path of Open
        /// raises an error while this is closed.
        /// </summary>
        private DBStateEnum meState;
        private bool mbIsReadOnly;
        /// <summary>
        /// Chooses which reason text the read-only guards in ExecuteNonQuery and SaveBlob attach.
        /// Mount sets it only when the database file carries the read-only attribute.
        /// </summary>
        private modDBSchemaHelper.DBReadOnlyStatusFlag meReadOnlyStatus;
        private CSessionContext moSessionCtx;
        private IDBConnector moDBConnector;
        private CDBSchemaManager moDBSchemaMgr;
        private CAuditEventList moAuditEvents;
        /// <summary>
        /// Nesting count of BeginTrans calls. BeginTrans opens only at zero, EndTrans hands off to
        /// Close only when the count falls from one to zero, and Close calls Close() on the
        /// connection only while it is zero or less.
        /// </summary>
        private int mlTransaction;
        /// <summary>
        /// Taken from the adaptor during Mount. When it is false, Mount holds one BeginTrans for
        /// the life of the mount, and Open's short path needs a count above one instead of above
        /// zero.
        /// </summary>
        private bool mbDBCanPoolConnection;
        /// <summary>
        /// DbCommand timeout in seconds. It is 120 until Open finds a drkCommandTimeout registry
        /// value; a value that does not parse makes int.TryParse write 0 here.
        /// </summary>
        private int miCommandTimeout;

        private string msDBName = string.Empty;
        private string msDBVersion = string.Empty;
        private DBTypeEnum meDBType = DBTypeEnum.dbUnknown;
        private string msGUID = string.Empty;
        private string msDataRootFolder = string.Empty;
        /// <summary>
        /// One event serves every lock-retry wait. A timer's Elapsed handler sets it and the
        /// waiting query thread wakes on WaitOne.
        /// </summary>
        private AutoResetEvent moAutoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Starts closed with no read-only status. Nothing can be queried until Mount has set the
        /// state to open.
        /// </summary>
        public CMasterDB()
        {
            meState = DBStateEnum.dbStateClosed;
            meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsNotset;
            miCommandTimeout = 120;
        }

        #endregion

        #region Properties
        public bool IsReadonly
        {
            get
            {
                return mbIsReadOnly;
            }
        }

        /// <summary>
        /// Resolved once per mount from the registry, defaulting to ".\". The whole value is
        /// lower-cased.
        /// </summary>
        public string RootDataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(msDataRootFolder))
                {
                    var loRegistry = new CRegistry();
                    msDataRootFolder = loRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkRootDataFolder, -1, ".\\");
                    // "..\" must be replaced before ".\", because ".\" also matches inside "..\"
                    // and would turn "..\data" into ".<location>data". The config folder takes the
                    // place of "..\" and the database location takes the place of ".\".
                    msDataRootFolder = msDataRootFolder.ToLower().Replace(@"..\", moSessionCtx.ConfigFolder.ToLower());
                    msDataRootFolder = msDataRootFolder.ToLower().Replace(@".\", ((CDBConnector)moDBConnector).DBLocation.ToLower());
                    // Only the trailing backslash is removed, so callers append their own
                    // separator.
                    msDataRootFolder = modGeneral.StripBackSlashFromRight(msDataRootFolder);
                }
                return msDataRootFolder;
            }
        }

        /// <summary>
        /// Created on first use and bound to this object, so schema calls run through this
        /// connection and session.
        /// </summary>
        public CDBSchemaManager Schema
        {
            get
            {
                if (moDBSchemaMgr == null)
                {
                    moDBSchemaMgr = new CDBSchemaManager();                    
                    moDBSchemaMgr.DB = this;
                }
                return moDBSchemaMgr;
            }
        }

        public CSessionContext Session
        {
            get
            {
                return moSessionCtx;
            }
        }

        public DBStateEnum State
        {
            get
            {
                return meState;
            }
        }

        public CDBConnector DBConnector
        {
            get
            {
                return (CDBConnector)moDBConnector;
            }
        }

        public string DBName
        {
            get
            {
                return msDBName;
            }
        }

        public DBTypeEnum DBType
        {
            get
            {
                return meDBType;
            }
        }

        /// <summary>
        /// Read from the registry on first use and kept until Unmount. An empty registry result
        /// leaves the field empty, so the lookup repeats on the next call.
        /// </summary>
        public string DBGUID
        {
            get
            {
                if (string.IsNullOrEmpty(msGUID))
                {
                    var loRegistry = new CRegistry();
                    msGUID = loRegistry.GetDBRegistryValueForKey(this, DBRegKeysEnum.dbrkDBGuid, 0, "");
                }
                return msGUID;
            }
        }

        /// <summary>
        /// Same lazy read as DBGUID, but from the master version key. Mount may already have filled
        /// the field from the connector or from GetDBVersion, in which case the registry is not
        /// touched.
        /// </summary>
        public string DBVersion
        {
            get
            {
                if (string.IsNullOrEmpty(msDBVersion))
                {
                    var loRegistry = new CRegistry();
                    IPersistContext loPersistCtx = (IPersistContext)this;
                    msDBVersion = loRegistry.GetDBRegistryValueForKey(loPersistCtx, DBRegKeysEnum.dbrkMasterDBVersion, 0, "");
                }
                return msDBVersion;
            }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// Forwards to the explicit IDB implementation, so both entry points share its cache and
        /// rules.
        /// </summary>
        public int IsEventAudited(string psEventCode)
        {
            return ((IDB)this).IsEventAudited(psEventCode);
        }
        /// <summary>
        /// Accepts only a version whose number is exactly 4017; each failure raises its own error
        /// and returns false. For example, the legacy default "3900" gives 3900 &lt; 4017 and
        /// raises 61449. An empty version raises 61451 before any number conversion, while a
        /// non-numeric version makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public bool CheckDBVersion()
        {
            bool loRet = false;
            if(string.IsNullOrEmpty(msDBVersion))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_SECURITYDB_INVALID_VERSION, "CAuthenticationManager:CheckDBVersion");
                return loRet;
            }
            if (Convert.ToInt32(msDBVersion) < Convert.ToInt32("4017"))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_SECURITYDB_IS_OF_OLDER_VERSION, "CAuthenticationManager:CheckDBVersion");
                return loRet;
            }
            if (Convert.ToInt32(msDBVersion) > Convert.ToInt32("4017"))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_SECURITYDB_IS_OF_NEWER_VERSION, "CAuthenticationManager:CheckDBVersion");
                return loRet;
            }
            return true;
            
        }
       

        /// <summary>
        /// The order of steps matters. The state must be open before BeginTrans, because Open
        /// raises an error while the state is closed. The adaptor must exist before GetDBVersion,
        /// which probes tables through it and may query FileHeader. The version is checked before
        /// any read-only detection.
        /// </summary>
        public void Mount(IDBConnector poConnector, CSessionContext poSessionCtx)
        {
            moSessionCtx = poSessionCtx;
            moDBConnector = poConnector;
            var loDBConnector = (CDBConnector)moDBConnector;
            msDBName = loDBConnector.DBName;
            meDBType = loDBConnector.DBType;
            var loDBAdaptorFact = new CAdaptorFactory();
            moDBAdaptor = loDBAdaptorFact.GetDBAdaptor(loDBConnector);
            mbDBCanPoolConnection = moDBAdaptor.IsSupported(DBFeatureEnum.dbFeatConnectionPooling);
            meState = DBStateEnum.dbStateOpen;
            // Without pooling, this outer BeginTrans raises the count to one. Later Open calls
            // then skip the short path until a nested BeginTrans raises the count above one.
            if (!mbDBCanPoolConnection)
            {
                ((IPersistContext)this).BeginTrans();
            }

            // A version already known to the connector avoids probing the schema; otherwise
            // GetDBVersion works it out from the tables that exist.
            try
            {
            if (string.IsNullOrEmpty(moDBConnector.DBVersion))
            {
                GetDBVersion();
            }
            else
            {
                msDBVersion = moDBConnector.DBVersion;
            }
            // The result is not used here; a mismatch surfaces only through the error that
            // CheckDBVersion raises.
            CheckDBVersion();
            }
            catch (Exception)
            {
                ((IPersistContext)this).EndTrans(TransactionEnum.dbTransAbort);
                ((IPersistContext)this).Close();
                meState = DBStateEnum.dbStateClosed;
                throw;
            }
            // The file check applies only to adaptors that report the read-only attribute. The
            // database file path is built from the connector's location and name, and a missing
            // file throws because ThrowException mode is passed.
            if (moDBAdaptor.DBAttributes(DBAttributeEnum.attrReadOnly))
            {
                basFileManagement.CheckIfFileExists(loDBConnector.DBLocation + "\\" + loDBConnector.DBName,FileAttribute.Normal, ErrorModeEnum.ThrowException);
                System.IO.FileInfo loDBFile = new System.IO.FileInfo(loDBConnector.DBLocation + "\\" + loDBConnector.DBName);
                mbIsReadOnly = loDBFile.IsReadOnly;
                if (mbIsReadOnly)
                {
                    meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsFileMarkedAsReadonly;
                }
            }
            
            // The three cache entries tied to the previous master database are removed, and an
            // empty MASTER_DB_CACHE is added in their place so that lookups start fresh for this
            // mount.
            CSessionContext loSessCtx = moSessionCtx;
            ((ICache)loSessCtx).Remove("MDB_ATTRIBUTE_CACHE");
            ((ICache)loSessCtx).Remove("MDB_PRIVILEGE_CACHE");
            ((ICache)loSessCtx).Remove("MASTER_DB_CACHE");
            CGenericCache loCgenericcache = new CGenericCache();                       
            ((ICacheItem)loCgenericcache).Key = "MASTER_DB_CACHE";
            ((ICache)loSessCtx).Add(loCgenericcache);
        }

        /// <summary>
        /// EndTrans ignores the abort value and only lowers the count. The explicit Close that
        /// follows then disposes any remaining connection whatever the count is.
        /// </summary>
        public void Unmount()
        {
            ((IPersistContext)this).EndTrans(TransactionEnum.dbTransAbort);
            ((IPersistContext)this).Close();
            // Clearing the lazily filled fields makes RootDataFolder, DBGUID and DBVersion read
            // the registry again after the next Mount. With the state closed, Open raises an error
            // until Mount runs again.
            meState = DBStateEnum.dbStateClosed;
            mbIsReadOnly = false;
           meReadOnlyStatus = modDBSchemaHelper.DBReadOnlyStatusFlag.rsNotset;
           msGUID = string.Empty;
           msDBVersion = string.Empty;
            msDataRootFolder = string.Empty;
            moDBConn = null;
            moDBConnector = null;
            moDBAdaptor = null;
            moSessionCtx = null;
            moAuditEvents = null;
        }

        #endregion

        #region IDB Interface Implemenatation
        /// <summary>
        /// These IDB members read the connector on every call rather than the copies Mount took.
        /// After Unmount clears the connector they throw NullReferenceException.
        /// </summary>
        int IDB.DBID
        {
            get
            {
                return moDBConnector.DBID;
            }
        }
        string IDB.DBName
        {
            get
            {
                return moDBConnector.DBName;
            }
        }
        string IDB.DisplayName
        {
            get
            {
                return moDBConnector.DisplayName;
            }
        }
        string IDB.GUID
        {
            get
            {
                return moDBConnector.GUID;
            }
        }
        CDBSchemaManager IDB.Schema
        {
            get
            {
                return this.Schema;
            }
        }
        CSessionContext IDB.Session
        {
            get
            {
                return this.Session;
            }
        }

        /// <summary>
        /// Returns the event's numeric code when it is audited and 0 otherwise. A read-only
        /// database always returns 0 before the cache is touched.
        /// </summary>
        int IDB.IsEventAudited(string psEventCode)
        {
            CAuditEventList loAuditEvents = null;
            var liRetVal = 0;

            if (this.IsReadonly)
                return 0;

            var loCache = moddmsHelper.GetDBCache(this);

            // The audited list is loaded once per database cache and reused. It holds
            // tblAuditEvent rows whose DBMask equals the instance-only scope and whose yes/no
            // IsAudited field equals -1.
            if (!loCache.Exist("AUDITED_EVENTS"))
            {
                var loAuditMgr = new CAuditManager();
                loAuditMgr.DB = this;
                var loQuery = new CQuery();
                loQuery.EntityName = "tblAuditEvent";
                loQuery.MaxRows = -1;
                loQuery.Criteria = new ConditionExpression();
                loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DBMask", ConditionOperatorEnum.dcoEqualto, ((int)EventAuditScopeEnum.edbaInstanceOnly).ToString(),
                    ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsAudited", ConditionOperatorEnum.dcoEqualto, "-1",
                    ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftYesNo));
                loAuditEvents = loAuditMgr.BulkRetriveAuditEvent(loQuery);
                loCache.Add(loAuditEvents, "AUDITED_EVENTS");
            }
            // An empty list gives 0 for every code without parsing psEventCode.
            loAuditEvents = (CAuditEventList)loCache.Item("AUDITED_EVENTS");
            if (loAuditEvents.Count > 0)
            {
                int liCode = 0;
                // Numeric codes are looked up under the key "_EC_" plus the code. For example,
                // "1203" is found as "_EC_1203" and returns 1203. Any other text is treated as a
                // direct key, and the EventCode stored on that entry is returned.
                if(int.TryParse(psEventCode, out liCode))
                {
                   if (loAuditEvents.Exist("_EC_" + psEventCode))
                   {
                        liRetVal = Convert.ToInt32(psEventCode);
                   }
                }
                else if (loAuditEvents.Exist(psEventCode))
                {
                    liRetVal = loAuditEvents.Item(psEventCode).EventCode;
                } else
                    liRetVal = 0;
            }
            return liRetVal;
        }

        /// <summary>
        /// Reports every feature as disabled, whatever peFeature is.
        /// </summary>
        bool IDB.IsFeatureEnabled(FeatureTypeEnum peFeature)
        {
            return false;
        }

        #endregion IDB Interface Impelementations

        #region IPersistContext Interface Impelementations

        /// <summary>
        /// Only the first, outermost call opens the connection; nested calls just raise the count.
        /// Open runs while the count is still zero, so that call takes Open's full path with the
        /// ticket check.
        /// </summary>
        void IPersistContext.BeginTrans()
        {
            
            if (mlTransaction == 0)
            {
                ((IPersistContext)this).Open();
            }

            mlTransaction++;
        }

        /// <summary>
        /// The state argument is not read. Above one the call only lowers the count; at exactly one
        /// the count drops to zero and Close runs; at zero or below nothing happens.
        /// </summary>
        void IPersistContext.EndTrans(TransactionEnum peTransState)
        {
            if (mlTransaction > 1)
            {
                mlTransaction--;
                return;
            }
            if (mlTransaction == 1)
            {
                mlTransaction--;
                ((IPersistContext)this).Close();
            }
        }

        IDBAdaptor IPersistContext.Adaptor()
        {
            return moDBAdaptor;
        }

        /// <summary>
        /// Has two paths. The short path, taken inside a transaction, only makes sure a connection
        /// exists and is open. The full path also checks ticket expiry and the mounted state before
        /// doing the same.
        /// </summary>
        void IPersistContext.Open()
        {

            modGeneral.Log(LogType.TIntegrationLog, null, null, "BEGIN");
            // The short path applies when pooling and the count is above zero, or when not pooling
            // and the count is above one. The non-pooling case needs more than one because Mount's
            // own BeginTrans already holds the first level.
            if ((mbDBCanPoolConnection && mlTransaction > 0) || (!mbDBCanPoolConnection && mlTransaction > 1))
            {
                if (moDBConn == null)
                {
                    moDBConn = AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(moDBConnector.DBType)).CreateConnection();
                    moDBConn.ConnectionString = moDBConnector.ConnectionString;
                }
                // The command timeout is re-read from the registry only when a closed connection
                // is actually opened, so every reconnect picks up changes.
                if (moDBConn.State == ConnectionState.Closed)
                {
                    moDBConn.Open();
                    var loReg = new CRegistry();
                    var lsValue = loReg.GetValueForKey(RegKeysEnum.drkCommandTimeout, moSessionCtx.ConfigFolder);
                    if (!string.IsNullOrEmpty(lsValue))
                    {
                        int.TryParse(lsValue, out miCommandTimeout);
                    }
                }
                return;
            }

            // Seconds left on the session ticket; a ticket that has already expired gives a
            // negative value. For example, 45 seconds left is at or under 60, so the ticket is
            // renewed before the database is touched.
            double ldblDiff = (moSessionCtx.Ticket.TicketExpiresOn - System.DateTime.Now).TotalSeconds;
            modGeneral.LogTimeout(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|TicketExpiresOn={2}|TotalSeconds={3}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, moSessionCtx.Ticket.TicketExpiresOn.ToString("yyyy-MM-dd HH:mm:ss"), ldblDiff));
            modGeneral.LogTimeout(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|TotalSeconds={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, ldblDiff));
            if (ldblDiff <= 60)
            {
                modGeneral.LogTimeout(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName
                    + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|Calling RenewTicket...");
                moSessionCtx.Ticket.RenewTicket();
            }
            // Runs after the ticket check, so an unmounted object may still renew the ticket
            // before this error is raised. The method returns without a connection.
            if (meState == DBStateEnum.dbStateClosed)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DB_NOT_MOUNTED, "CMasterDB:Open");
                return;
            }
            // The connection is built from the provider factory for the connector's database type
            // and its connection string.
            if (moDBConn == null)
            {
                moDBConn = AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(moDBConnector.DBType)).CreateConnection();
                moDBConn.ConnectionString = moDBConnector.ConnectionString;
                modGeneral.LogTimeout(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|moDBConn=null|TicketExpiresOn={2}|TotalSeconds={3}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, moSessionCtx.Ticket.TicketExpiresOn.ToString("yyyy-MM-dd HH:mm:ss"), ldblDiff));
                modGeneral.LogTimeout(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|moDBConn=null|TotalSeconds={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, ldblDiff));
                if (ldblDiff <= 60)
                {
                    modGeneral.LogTimeout(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID
                        + "|moDBConn=null|Calling RenewTicket...");
                    moSessionCtx.Ticket.RenewTicket();
                }
            }
            if (moDBConn.State == ConnectionState.Closed)
            {
                moDBConn.Open();
                var loReg = new CRegistry();
                var lsValue = loReg.GetValueForKey(RegKeysEnum.drkCommandTimeout, moSessionCtx.ConfigFolder);
                if (!string.IsNullOrEmpty(lsValue))
                {
                    int.TryParse(lsValue, out miCommandTimeout);
                }
            }
        }

        /// <summary>
        /// Close() is called on the connection only when it is open and no transaction level is
        /// held. After that check, any existing connection is always disposed and the field set to
        /// null, so the next Open creates a new one.
        /// </summary>
        void IPersistContext.Close()
        {
            modGeneral.Log(LogType.TQuery, null, null, "Connection Closed begin");
            if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open && mlTransaction <= 0)
                {
                    moDBConn.Close();
                    mlTransaction = 0;
                }
                modGeneral.Log(LogType.TQuery, null, null, "Connection Disposed");
                moDBConn.Dispose();
                modGeneral.Log(LogType.TQuery, null, null, "Connection Disposed");
                moDBConn = null;
            }

            modGeneral.Log(LogType.TQuery, null, null, "Connection Closed End");
        }

        /// <summary>
        /// Opens the connection, loads every row the SQL returns into a DataTable, closes the
        /// connection and returns the table. Lock errors are retried; all other OLE DB errors close
        /// the connection and are rethrown.
        /// </summary>
        DataTable IPersistContext.Execute(IQuery poQuery)
        {
            modGeneral.Log(LogType.TIntegrationLog, null, null, "BEGIN");
            String lsSQL = GetQueryString(poQuery);
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(lsSQL," "));
            ((IPersistContext)this).Open();
            // For status queries, when the adaptor lacks the dbFeatRecordEchoesUseSharedLockEver
            // feature, the connection is replaced before reading. The count is zeroed for the
            // moment so that Close calls Close() on the connection, then it is restored. Here this
            // happens once, before the retry loop.
            if (poQuery is CStatusQuery && !moDBAdaptor.IsSupported(DBFeatureEnum.dbFeatRecordEchoesUseSharedLockEver))
            {
                var loTrans = mlTransaction;
                mlTransaction = 0;
                ((IPersistContext)this).Close();
                ((IPersistContext)this).Open();
                mlTransaction = loTrans;
            }
            modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|CommandTimeout={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, miCommandTimeout));
            var loTable = new DataTable();
            modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|CommandTimeout={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, miCommandTimeout));
            int liSecondTry = 0;
            DbDataReader loReader = null;
            bool lbDataLoaded = true;

            // The flag means "run again". Success clears it; a lock error sets it back to true
            // after the wait.
            while (lbDataLoaded)
            {
                try
                {
                    DbCommand loQuery = moDBConn.CreateCommand();
                    loQuery.CommandType = CommandType.Text;
                    loQuery.CommandTimeout = miCommandTimeout;
                    loQuery.CommandText = lsSQL;
                    modGeneral.BindParameters(loQuery, poQuery, moDBConnector.DBType);
                    loQuery.Connection = moDBConn;
                    loReader = loQuery.ExecuteReader();
                    loTable.Load(loReader);
                    loReader.Close();
                    lbDataLoaded = false;
                }
                catch (System.Data.Common.DbException loErrDB) when (loErrDB is OleDbException || loErrDB is System.Data.Odbc.OdbcException)
                {
                    string[] laErrStates = LockErrorStates(loErrDB);
                    modGeneral.Log(LogType.TIntegrationLog, null, null, loErrDB.Message + Environment.NewLine + loErrDB.StackTrace);
                    lbDataLoaded = false;
                    // Only the first matching lock error among the exception's errors triggers a
                    // retry; the break stops the scan.
                    for (int liErrCnt = 0; liErrCnt < laErrStates.Length; liErrCnt++)
                    {
                        modGeneral.Log(LogType.TIntegrationLog, null, null, laErrStates[liErrCnt]);
                        if (laErrStates[liErrCnt] == RECORD_LOCKED.ToString() ||
                            laErrStates[liErrCnt] == DATABASE_LOCKED.ToString())
                        {
                            // The wait grows by 500 ms per retry and is capped at 10000 ms. For
                            // example, the third retry waits 1500 ms and every retry from the
                            // twentieth onward waits the full 10000 ms.
                            liSecondTry += 1;
                            // Zeroing the count around Close and Open forces a real reconnect even
                            // inside a transaction, so the next attempt runs on a new connection.
                            var loTrans = mlTransaction;
                            mlTransaction = 0;
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            ((IPersistContext)this).Close();
                            ((IPersistContext)this).Open();
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            mlTransaction = loTrans;
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            mlTransaction = loTrans;
                            int liThreadSleep = liSecondTry * 500;
                            liThreadSleep = liThreadSleep > 10000 ? 10000 : liThreadSleep;
                            // The thread blocks on the shared event until the timer fires once.
                            // The handler stops the timer and sets the event, which lets WaitOne
                            // return.
                            System.Timers.Timer loTimer = new System.Timers.Timer(liThreadSleep);
                            loTimer.Elapsed += (sender, e) =>
                            {
                                Console.WriteLine(e.SignalTime.ToString());
                                loTimer.Stop();
                                moAutoResetEvent.Set();
                                return;
                            };
                            loTimer.Start();
                            moAutoResetEvent.WaitOne();
                            loTimer.Dispose();
                            lbDataLoaded = true;
                            break;
                        }
                    }
                    // A non-lock error ends the loop at once. On the 51st consecutive lock error
                    // the wait still happens, and then the count above 50 makes this branch
                    // rethrow.
                    if (lbDataLoaded == false || liSecondTry > 50)
                    {
                        ((IPersistContext)this).Close();
                        throw loErrDB;
                    }
                }
                finally
                {
                    // Runs after every attempt, successful or not, so each reader is disposed
                    // before the next attempt creates a new one.
                    if (loReader != null)
                    {
                        loReader.Dispose();
                    }
                }
            }
            modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|RecordCount={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, loTable.Rows.Count));
            ((IPersistContext)this).Close();
            modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|RecordCount={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, loTable.Rows.Count));
            modGeneral.Log(LogType.TIntegrationLog, null, null, "END");
            return loTable;
        }

        /// <summary>
        /// Returns the number of affected rows. Lock errors are retried as in Execute, but here the
        /// status-query reconnect sits inside the try, so it repeats on every attempt.
        /// </summary>
        int IPersistContext.ExecuteNonQuery(IQuery poQuery)
        {
            modGeneral.Log(LogType.TIntegrationLog, null, null, "BEGIN");
            int liRows = 0;
            String lsReadOnlyReason = String.Empty;

            // A read-only mount refuses writes before any SQL is built. The reason text depends on
            // why the database is read-only; for any other status the reason stays empty. The
            // method raises 12321 and returns 0.
            if (mbIsReadOnly)
            {
                if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsFileMarkedAsReadonly)
                {
                    lsReadOnlyReason = modErrorHandling.GetString(modErrorNumbers.STR_FILE_MARKED_AS_READONLY);
                }
                else if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsIncompatableMasterDB)
                {
                    lsReadOnlyReason = modErrorHandling.GetString(modErrorNumbers.STR_INCOMPATABLE_MASTERDB);
                }
                modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_READONLY, "ExecuteNonQuery", lsReadOnlyReason);
                return 0;
            }
            String lsSQL = GetQueryString(poQuery);
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(lsSQL," "));
            ((IPersistContext)this).Open();
            int SecondAttempt = 0;
            bool bDatasaved = true;           
            while (bDatasaved)
            {
                try
                {
                    if (poQuery is CStatusQuery && !moDBAdaptor.IsSupported(DBFeatureEnum.dbFeatRecordEchoesUseSharedLockEver))
                    {
                        var lsTrans = mlTransaction;
                        mlTransaction = 0;
                        ((IPersistContext)this).Close();
                        ((IPersistContext)this).Open();
                        mlTransaction = lsTrans;
                    }
                    modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|CommandTimeout={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, miCommandTimeout));
                    DbCommand loQuery = moDBConn.CreateCommand();
                    loQuery.CommandText = lsSQL;
                    modGeneral.BindParameters(loQuery, poQuery, moDBConnector.DBType);
                    loQuery.CommandTimeout = miCommandTimeout;
                    loQuery.CommandType = CommandType.Text;
                                        
                    liRows = loQuery.ExecuteNonQuery();
                    bDatasaved = false;
                }
                catch (System.Data.Common.DbException loErrDB) when (loErrDB is OleDbException || loErrDB is System.Data.Odbc.OdbcException)
                {
                    string[] laErrStates = LockErrorStates(loErrDB);
                    modGeneral.Log(LogType.TIntegrationLog, null, null, loErrDB.Message + Environment.NewLine + loErrDB.StackTrace);
                    bDatasaved = false;
                    for (int liErrCnt = 0; liErrCnt < laErrStates.Length; liErrCnt++)
                    {
                        modGeneral.Log(LogType.TIntegrationLog, null, null, laErrStates[liErrCnt]);
                        if (laErrStates[liErrCnt] == RECORD_LOCKED.ToString() ||
                                laErrStates[liErrCnt] == DATABASE_LOCKED.ToString())
                        {
                            SecondAttempt += 1;
                            var lsTrans = mlTransaction;
                            mlTransaction = 0;
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            ((IPersistContext)this).Close();
                            ((IPersistContext)this).Open();
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            mlTransaction = lsTrans;
                            int liThreadSleep = SecondAttempt * 500;
                            liThreadSleep = liThreadSleep > 10000 ? 10000 : liThreadSleep;

                            System.Timers.Timer loTimer = new System.Timers.Timer(liThreadSleep);
                            loTimer.Elapsed += (sender, e) =>
                            {
                                Console.WriteLine(e.SignalTime.ToString());
                                loTimer.Stop();
                                moAutoResetEvent.Set();
                                return;
                            };
                            Console.WriteLine(DateTime.Now.ToString());
                            loTimer.Start();
                            moAutoResetEvent.WaitOne();
                            loTimer.Dispose();

                            bDatasaved = true;
                            break;
                        }
                    }

                    if (bDatasaved == false || SecondAttempt > 50)
                    {
                        ((IPersistContext)this).Close();
                        throw loErrDB;
                    }
                }
            }
            modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|RowsAffected={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, liRows));
            ((IPersistContext)this).Close();
            modGeneral.Log(LogType.TIntegrationLog, null, null, "END");
            return liRows;
        }

        /// <summary>
        /// Returns the first column of the first row as a string. Both an empty result and an empty
        /// or null value give psDefaultValue instead. For example, a DBNull converts to an empty
        /// string and so yields the default.
        /// </summary>
        string IPersistContext.ExecuteScalar(IQuery poQuery, string psDefaultValue)
        {
            
            modGeneral.Log(LogType.TIntegrationLog, null, null, "BEGIN");
            string lsRetVal = string.Empty;
            String lsSQL = GetQueryString(poQuery);
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(lsSQL," "));
            ((IPersistContext)this).Open();
            DataTable loTable = new DataTable();
            int SecondAttempt = 0;
            bool bDatasaved = true;
            while (bDatasaved)
            {

                try
                {
                    if (poQuery is CStatusQuery && !moDBAdaptor.IsSupported(DBFeatureEnum.dbFeatRecordEchoesUseSharedLockEver))
                    {
                        var lsTrans = mlTransaction;
                        mlTransaction = 0;
                        ((IPersistContext)this).Close();
                        ((IPersistContext)this).Open();
                        mlTransaction = lsTrans;
                    }
                    modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|CommandTimeout={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, miCommandTimeout));
                    DbCommand loCmd = moDBConn.CreateCommand();
                    loCmd.CommandType = CommandType.Text;
                    loCmd.CommandTimeout = miCommandTimeout;
                    loCmd.CommandText = lsSQL;
                    modGeneral.BindParameters(loCmd, poQuery, moDBConnector.DBType);
                    loCmd.Connection = moDBConn;
                    // A provider data adapter fills the table through the command. The retry and
                    // reconnect rules are the same as in ExecuteNonQuery.
                    DbDataAdapter loOleDBAdaptor = AdoFactoryManager.GetFactory(modGeneral.GetFactoryName(moDBConnector.DBType)).CreateDataAdapter();
                    loOleDBAdaptor.SelectCommand = loCmd;
                    loOleDBAdaptor.Fill(loTable);
                    bDatasaved = false;
                }
                catch (System.Data.Common.DbException loErrDB) when (loErrDB is OleDbException || loErrDB is System.Data.Odbc.OdbcException)
                {
                    string[] laErrStates = LockErrorStates(loErrDB);
                    modGeneral.Log(LogType.TIntegrationLog, null, null, loErrDB.Message + Environment.NewLine + loErrDB.StackTrace);
                    bDatasaved = false;
                    for (int liErrCnt = 0; liErrCnt < laErrStates.Length; liErrCnt++)
                    {
                        modGeneral.Log(LogType.TIntegrationLog, null, null, laErrStates[liErrCnt]);
                        if (laErrStates[liErrCnt] == RECORD_LOCKED.ToString() ||
                                laErrStates[liErrCnt] == DATABASE_LOCKED.ToString())
                        {
                            SecondAttempt += 1;
                            var lsTrans = mlTransaction;
                            mlTransaction = 0;
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            ((IPersistContext)this).Close();
                            ((IPersistContext)this).Open();
                            modGeneral.Log(LogType.TIntegrationLog, null, null, moDBConn.State.ToString());
                            mlTransaction = lsTrans;
                            int liThreadSleep = SecondAttempt * 500;
                            liThreadSleep = liThreadSleep > 10000 ? 10000 : liThreadSleep;
                            System.Timers.Timer loTimer = new System.Timers.Timer(liThreadSleep);
                            loTimer.Elapsed += (sender, e) =>
                            {
                                Console.WriteLine(e.SignalTime.ToString());
                                loTimer.Stop();
                                moAutoResetEvent.Set();
                                return;
                            };
                            loTimer.Start();
                            moAutoResetEvent.WaitOne();
                            loTimer.Dispose();
                            bDatasaved = true;
                            break;
                        }
                    }

                    if (bDatasaved == false || SecondAttempt > 50)
                    {
                        ((IPersistContext)this).Close();
                        throw loErrDB;
                    }
                }
            }
            ((IPersistContext)this).Close();
            if (loTable.Rows.Count > 0)
            {
                lsRetVal = Convert.ToString(loTable.Rows[0][0]);
                if (string.IsNullOrEmpty(lsRetVal)) {
                    lsRetVal = psDefaultValue;
                }
            } else
                lsRetVal = psDefaultValue;

            modGeneral.Log(LogType.TQuery, null, null, string.Format("User={0}|Ticket={1}|RecordCount={2}", moSessionCtx.WhoAmI.UserName, moSessionCtx.Ticket.TicketID, loTable.Rows.Count));
            modGeneral.Log(LogType.TIntegrationLog, null, null, "END");
            
            return lsRetVal;
        }

        /// <summary>
        /// These identity members read the session's current user on each call; PrincipalType
        /// always reports a user.
        /// </summary>
        int IPersistContext.PrimaryGroupID
        {
            get
            {
                return moSessionCtx.WhoAmI.PrimaryGroup.ID;
            }
        }

        string IPersistContext.PrimaryGroupName
        {
            get
            {
                return moSessionCtx.WhoAmI.PrimaryGroup.Name;
            }
        }

        int IPersistContext.PrincipalType
        {
            get
            {
                return (int)PrincipalTypeEnum.tUser;
            }
        }

        int IPersistContext.UserAuditID
        {
            get
            {
                return moSessionCtx.WhoAmI.AuditID;
            }
        }

        int IPersistContext.UserID
        {
            get
            {
                return moSessionCtx.WhoAmI.UserID;
            }
        }

        string IPersistContext.UserName
        {
            get
            {
                return moSessionCtx.WhoAmI.UserFullName;
            }
        }

        /// <summary>
        /// Reads column 0 of each returned row in chunks of up to 100 bytes or characters and loads
        /// the result into the CImage passed in, once per row. This path has no read-only guard and
        /// no retry loop.
        /// </summary>
        void IPersistContext.RetriveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType)
        {

            CImage loImage = (CImage)poBlob;
            ((IPersistContext)this).Open();
            DbCommand loCmd = moDBConn.CreateCommand();
            loCmd.Connection = moDBConn;
            loCmd.CommandType = CommandType.Text;
            loCmd.CommandTimeout = miCommandTimeout;
            loCmd.CommandText = GetQueryString(poQuery);
            DbDataReader loReader = loCmd.ExecuteReader();
            try
            {
            int bufferSize = 100; // Size of the BLOB buffer.
            while (loReader.Read())
            {
                int lpLngStartPointerPosition = 0;
                long retval = 0;
                if (peBlobType == BlobTypeEnum.btBinary)
                {
                    using (MemoryStream fs = new MemoryStream())
                    {
                        using (BinaryWriter outFile = new BinaryWriter(fs))
                        {
                            byte[] outbyte = new byte[bufferSize];
                            retval = loReader.IsDBNull(0) ? 0 : loReader.GetBytes(0, lpLngStartPointerPosition, outbyte, 0, bufferSize);
                            // A chunk shorter than the buffer marks the end of the field, so the
                            // loop keeps appending only while a full 100-byte chunk comes back.
                            while (retval == bufferSize)
                            {
                                outFile.Write(outbyte);

                                outFile.Flush();
                                lpLngStartPointerPosition += bufferSize;
                                retval = loReader.GetBytes(0, lpLngStartPointerPosition, outbyte, 0, bufferSize);

                            }
                            outFile.Write(outbyte, 0, (int)retval);
                            outFile.Flush();
                            outFile.Close();
                        }
                        loImage.FromArray(fs.ToArray(), "", "");
                        fs.Close();

                    }
                }
                else
                {
                    using (MemoryStream fs = new MemoryStream())
                    {
                        using (StreamWriter outFile = new StreamWriter(fs))
                        {
                            char[] outchar = new char[bufferSize];
                            // A null field yields 0 characters, so the loop is skipped and an
                            // empty text is loaded. For example, a 250-character memo is read as
                            // 100 and 100 characters, then a final chunk of 50.
                            retval = loReader.IsDBNull(0) ? 0 : loReader.GetChars(0, lpLngStartPointerPosition, outchar, 0, bufferSize);
                            while (retval == bufferSize)

                            {
                                outFile.Write(outchar);
                                outFile.Flush();
                                lpLngStartPointerPosition += bufferSize;
                                retval = loReader.GetChars(0, lpLngStartPointerPosition, outchar, 0, bufferSize);
                            }
                            outFile.Write(outchar, 0, ((int)retval));
                            outFile.Flush();
                            using (StreamReader SReader = new StreamReader(fs))
                            {
                                // The memory stream is rewound after the writer has flushed, so
                                // the reader sees the whole text. The blob type then decides
                                // whether the text is decoded as Base64 or loaded as plain text.
                                fs.Position = 0;
                                if (peBlobType == BlobTypeEnum.btBase64)
                                    loImage.FromBase64(SReader.ReadToEnd(), "", "");
                                else
                                    loImage.FromText(SReader.ReadToEnd(), "", "");
                                SReader.Close();
                            }
                            outFile.Close();
                        }
                        fs.Close();

                    }

                }
            }
            }
            finally
            {
                loReader.Close();
                ((IPersistContext)this).Close();
            }
        }

        /// <summary>
        /// Writes the image as the single parameter of an update query, with no retry. It is
        /// guarded against read-only mounts with the same reason text as ExecuteNonQuery.
        /// </summary>
        void IPersistContext.SaveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType)
        {
            modGeneral.Log(LogType.TIntegrationLog, null, null, "BEGIN");
            var lsReadOnlyReason = string.Empty;
            if (mbIsReadOnly)
            {
                if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsFileMarkedAsReadonly)
                {
                    lsReadOnlyReason = modErrorHandling.GetString(modErrorNumbers.STR_FILE_MARKED_AS_READONLY);
                }
                else if (meReadOnlyStatus == modDBSchemaHelper.DBReadOnlyStatusFlag.rsIncompatableMasterDB)
                {
                    lsReadOnlyReason = modErrorHandling.GetString(modErrorNumbers.STR_INCOMPATABLE_MASTERDB);
                }
                modErrorHandling.RaiseError(modErrorNumbers.SYS_DB_IS_READONLY, "SaveBlob", lsReadOnlyReason);
                return;
            }
            CImage loImage = (CImage)poBlob;
            ((IPersistContext)this).Open();
            DbCommand loUpdatecommand = moDBConn.CreateCommand();
            loUpdatecommand.Connection = moDBConn;
            loUpdatecommand.CommandType = CommandType.Text;
            String lsSQL = GetQueryString(poQuery);
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|SQL=" + modGeneral.HexEncodeStr(lsSQL," "));
            loUpdatecommand.CommandText = lsSQL;
            DbParameter loparam = loUpdatecommand.CreateParameter();
            // Binary blobs start as a binary parameter and every other blob type as a string
            // parameter; the memo branch below may switch the type to binary.
            loparam.DbType = (peBlobType == BlobTypeEnum.btBinary) ? System.Data.DbType.Binary : System.Data.DbType.String;
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|BlobType=" + peBlobType.ToString());
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|ParamDbType=" + loparam.DbType.ToString());
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|ImageSize=" + loImage.ImageSize.ToString());
            modGeneral.Log(LogType.TQuery, null, null, "User=" + moSessionCtx.WhoAmI.UserName + "|Ticket=" + moSessionCtx.Ticket.TicketID + "|ImageFileSource=" + loImage.FileSource.ToString());

            // An empty image always writes a database null whatever the blob type. A memo writes text
            // when the image came from text and bytes otherwise. Base64 writes the encoded string,
            // and any other type writes the raw byte array.
            if (loImage.ImageSize == 0)
                loparam.Value = DBNull.Value;
            else
              if (peBlobType == BlobTypeEnum.btMemo)
            {
                if (loImage.FileSource == FileSourceEnum.fsText)
                {
                    loparam.Value = loImage.ToText();
                }
                else
                {
                    loparam.DbType = DbType.Binary;
                    loparam.Value = loImage.ToArray();
                }

            }
            else if (peBlobType == BlobTypeEnum.btBase64)
                loparam.Value = loImage.ToBase64();
            else
                loparam.Value = loImage.ToArray();
            loUpdatecommand.Parameters.Add(loparam);


            loUpdatecommand.ExecuteNonQuery();
            ((IPersistContext)this).Close();
            modGeneral.Log(LogType.TIntegrationLog, null, null, "END");
        }
        #endregion IPersistContext Interface Implementation

        #region Private Methods

        /// <summary>
        /// Chooses where the SQL text comes from. Pass-through and status queries carry their own
        /// SQL, while CQuery is converted by the adaptor. Any other IQuery type fails the
        /// CStatusQuery cast with an InvalidCastException.
        /// </summary>
        private string GetQueryString(IQuery poQuery)
        {
            string lsSQL = string.Empty;
            if (poQuery is CPassThroughQuery)
            {
                lsSQL = ((CPassThroughQuery)poQuery).SQL.Trim();
            }
            else if (poQuery is CQuery)
            {
                lsSQL = moDBAdaptor.PrepareSQL(this, poQuery).Trim();
            }
            else
            {
                lsSQL = ((CStatusQuery)poQuery).SQL.Trim();
            }
            return lsSQL;
        }

        /// <summary>
        /// Identifies the schema by probing for tables. If the current tables (tblRoles, tblGroups,
        /// tblUsers) exist, the version comes from the registry through DBVersion. If the legacy
        /// tables (FileHeader, Groups, Users) exist, the version is read from the FileHeader row
        /// keyed Version, with "3900" as the default. If neither set is found, error 61447 is
        /// raised with the database's display name.
        /// </summary>
        private void GetDBVersion()
        {
            string[] TableList = "tblRoles|tblGroups|tblUsers".Split('|');
            if (!IsValidDBSchema(this, this, TableList, ErrorModeEnum.LogAndContinue))
            {
                Array.Clear(TableList, 0, TableList.Length);
                TableList = "FileHeader|Groups|Users".Split('|');

                if (!IsValidDBSchema(this, this, TableList, ErrorModeEnum.LogAndContinue))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_MASTER_DB, "CMasterDB:GetDBVersion ", moDBConnector.DisplayName);
                    return;
                }
                var aQuery = new CPassThroughQuery();
                // The key literal is built by the adaptor's string formatter rather than quoted
                // inline.
                aQuery.SQL = "SELECT FileHeaderValue FROM FileHeader WHERE FileHeaderKey = " + moDBAdaptor.DBStringW("Version", false, 255);
                msDBVersion = ((IPersistContext)this).ExecuteScalar(aQuery, "3900");
                return;
            }
            msDBVersion = DBVersion;
            return;
        }

        /// <summary>
        /// Probes each table through adaptor procedure 16 and treats any exception as a missing
        /// table. The pRaiseErr argument is not read, so no error mode changes this result.
        /// </summary>
        private bool IsValidDBSchema(CMasterDB poSender, IPersistContext poPersistCtx, string[] pTableList, ErrorModeEnum pRaiseErr)
        {
            bool loResult = true;
            var loArgs = new CTableInfoArg();
            try
            {

                foreach (var t in pTableList)
                {
                    loArgs.TableName = t;
                    poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, 16, poSender, loArgs);
                }
            }
            catch
            {
                loResult = false;
            }
            return loResult;
        }

        /// <summary>
        /// Delegates with ThrowException, which the overload above does not read.
        /// </summary>
        private bool IsValidDBSchema(CMasterDB poSender, IPersistContext poPersistCtx, string[] pTableList)
        {
            return IsValidDBSchema(poSender, poPersistCtx, pTableList, ErrorModeEnum.ThrowException);
        }
        #endregion Private Methods
    }
}
