/*
 * Runs SQL against a MySQL server through a pooled ADO factory connection, and reads its settings
 * from a semicolon-separated attribute string supplied to Connect. Connect only records attributes
 * and builds the connection string. Each Execute* call opens a connection through OpenConnection
 * and releases it through CloseConnection in a finally block. A nesting counter keeps one
 * connection and one transaction alive across calls between BeginTransaction and the matching
 * EndTransaction or RollbackTransaction. Full-text helpers build MySQL SHOW/ALTER statements from
 * escaped names and keep a flag row in tblFieldList in step with the index.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using Renrato.Common;
using Renrato.Sdk.Base;

namespace mrg
{
    public class DbMySqlDB: IDBSession, IDisposable
    {
        #region variables
        private enum NetworkProtocolEnum
        {
            npDefault,
            npTCPIP,
            npNamedPipe,
            npSPXIPX,
            npWinRPC
        }
        /// <summary>
        /// moDBConn is the shared session connection and moDBTrans its open transaction; both stay
        /// null outside a transaction and between calls. mlTransaction counts nested
        /// BeginTransaction calls, and any value above zero pins the connection open.
        /// </summary>
        DbConnection moDBConn;
        DbTransaction moDBTrans;
        int mlTransaction;

        /// <summary>
        /// Raw "key=value;key=value" attribute list: the constructor seeds it and Connect appends
        /// to it; AttributeValue parses it again on every lookup.
        /// </summary>
        private string msAttribute = string.Empty;
        /// <summary>
        /// Connection string snapshot taken in Connect; OpenConnection uses it, so attributes
        /// appended later only take effect after another Connect.
        /// </summary>
        private string msConnStr = string.Empty;
        private bool mbIsConnected = false;

        /// <summary>
        /// Written into the attribute string as the first entry, so AttributeValue("dbtypeid")
        /// returns "2" unless a later attribute overrides it.
        /// </summary>
        private const int DBTYPE_ID= 2;
        /// <summary>
        /// Emitted verbatim as the OPTION value of both connection-string variants.
        /// </summary>
        private const int CONN_STR_OPTIONS= 3 ;

        DbMySQLReader moDBReader;
        
        /// <summary>
        /// Used by GetConnectionString when the "port" attribute is missing or empty.
        /// </summary>
        private const int DEFAULT_MYSQL_PORT = 3306;
        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Seeds the attribute list so that Connect can append to it with a leading ";".
        /// </summary>
        public DbMySqlDB()
        {
            msAttribute = "dbtypeid=" + DBTYPE_ID.ToString();
        }
        #endregion

        #region IDBSession Members

        /// <summary>
        /// Creates the reader lazily on first call, binds it to this session through Init, and
        /// returns that same cached instance on every later call.
        /// </summary>
        public IDBReader DbReader()
        {
            if (moDBReader == null)
            {
                moDBReader = new DbMySQLReader();
                moDBReader.Init(this);
            }
            return moDBReader;
        }

        /// <summary>
        /// Returns a fresh builder on each call; the builder holds no link to this session.
        /// </summary>
        public IDbSqlBuilder DbSqlBuilder()
        {
            return new mrg.DbMySqlSQLBuilder();
        }

        /// <summary>
        /// Creates the database named by the "dbname" attribute over a separate server-level
        /// connection (DATABASE=mysql), so the session connection and any open transaction are left
        /// alone. An affected count of 0 raises DB_REC_NOT_FOUND and returns false; a positive
        /// count returns true; a negative count returns false without raising.
        /// </summary>
        public bool CreateDB()
        {
            bool functionReturnValue = false;

            DbConnection loCn = null;
            try
            {
                loCn = AdoFactoryManager.GetFactory("MySQL").CreateConnection();
                IDbSqlBuilder lDBSQLBuilder = new mrg.DbMySqlSQLBuilder();
                var lsDBName = AttributeValue("dbname");

                var lsSQL = lDBSQLBuilder.CreateDBSql(lsDBName);

                modGeneral.OpenConnection_Server(loCn, this.GetConnectionString(true), this);

                var loCmd = loCn.CreateCommand();
                loCmd.CommandText = lsSQL;
                int llRecordsAffected = loCmd.ExecuteNonQuery();
                modGeneral.CloseConnection(loCn);

                if (llRecordsAffected == 0)
                {
                    modErrorHandling.RaiseError((int)modGeneral.ReturnValues.DB_REC_NOT_FOUND, "DbMySqlDB:CreateDB");
                    return functionReturnValue;
                }
                else if (llRecordsAffected > 0)
                {
                    functionReturnValue = true;
                }
            }
            finally
            {
                // The finally block closes and disposes the connection only when it is still open,
                // for example after an exception thrown by ExecuteNonQuery.
                if (loCn != null && loCn.State == ConnectionState.Open)
                {
                    loCn.Close();
                    loCn.Dispose();
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Drops the "dbname" database over the same kind of server-level connection as CreateDB.
        /// The affected count is ignored, so it returns true whenever no exception is thrown.
        /// </summary>
        public bool DropDB()
        {
            bool functionReturnValue = false;

            DbConnection loCn = null;
            try
            {
                loCn = AdoFactoryManager.GetFactory("MySQL").CreateConnection();
                IDbSqlBuilder lDBSQLBuilder = new mrg.DbMySqlSQLBuilder();
                var lsDBName = AttributeValue("dbname");

                var lsSQL = lDBSQLBuilder.DropDBSql(lsDBName);


                modGeneral.OpenConnection_Server(loCn, this.GetConnectionString(true), this);

                var loCmd = loCn.CreateCommand();
                loCmd.CommandText = lsSQL;
                loCmd.ExecuteNonQuery();
                modGeneral.CloseConnection(loCn);

                functionReturnValue = true;
            }
            finally
            {
                if (loCn != null && loCn.State == ConnectionState.Open)
                {
                    loCn.Close();
                    loCn.Dispose();
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Parses msAttribute into a dictionary on every call, splitting entries on ";" and each
        /// entry on its first "=" only. A later duplicate key overwrites an earlier one, and a
        /// missing key returns an empty string. Example: "dbtypeid=2;dbname=arch;password=a=b"
        /// gives "a=b" for "password" and "" for "port".
        /// </summary>
        public string AttributeValue(string psAttribute)
        {
            var loDictAttrib = new Dictionary<string, string>();
            string[] laAttrs = msAttribute.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string lsAttr in laAttrs)
            {
                string[] laAttrSet = lsAttr.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                loDictAttrib[laAttrSet[0]] = laAttrSet[1];
            }
            if (loDictAttrib.ContainsKey(psAttribute))
            {
                return loDictAttrib[psAttribute];
            }
            return string.Empty;
        }

        /// <summary>
        /// Nests by counting: only the outermost call opens the connection and starts the real
        /// transaction. OpenConnection runs before the counter is incremented because it returns
        /// early whenever the counter is above zero.
        /// </summary>
        public void BeginTransaction()
        {
            if (mlTransaction == 0)
            {
                OpenConnection();
                moDBTrans = moDBConn.BeginTransaction();
            }
            mlTransaction += 1;
        }
        
        /// <summary>
        /// Rebuilds the string from the current attributes on each read, unlike msConnStr, which is
        /// fixed at Connect.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return GetConnectionString();
            }
        }

        /// <summary>
        /// Marks the session usable without opening anything. OpenConnection refuses to run until
        /// this has been called. An empty argument keeps only the existing attributes.
        /// </summary>
        public void Connect(string psAttributes)
        {
            if (psAttributes.Length != 0)
            {
                this.msAttribute = this.msAttribute + ";" + psAttributes;
            }
            this.msConnStr = GetConnectionString();
            mbIsConnected = true;
        }

        /// <summary>
        /// Closes and disposes the session connection and drops the transaction reference and
        /// counter without committing or rolling back. The transaction fields are only reset when a
        /// connection exists.
        /// </summary>
        public void Disconnect()
        {
            if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open)
                {
                    moDBConn.Close();
                }
                moDBConn.Dispose();
                moDBConn = null;
                moDBTrans = null;
                mlTransaction = 0;
            }
            mbIsConnected = false;
        }

        /// <summary>
        /// Only the outermost call commits. Example: Begin, Begin, End leaves the counter at 1 with
        /// nothing committed, and the next End commits, sets the counter to 0 and releases the
        /// connection. A call at depth 0 does nothing.
        /// </summary>
        public void EndTransaction()
        {
            if (mlTransaction > 1)
            {
                mlTransaction -= 1;
            }
            else if (mlTransaction == 1)
            {
                moDBTrans.Commit(); moDBTrans = null;
                mlTransaction -= 1; CloseConnection();
            }
        }

        /// <summary>
        /// Fills a DataTable from a query run on the session connection, enlisted in the current
        /// transaction if there is one. Errors are logged and rethrown. CloseConnection in the
        /// finally block releases the connection unless a transaction holds it.
        /// </summary>
        public DataTable Execute(string psSQL)
        {
            DataTable loDT = null;

            string lsCallSQL = string.Empty;
            try
            {

                // The SQL is logged hex-encoded through HexEncodeStr rather than as plain text.
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|SQL Received=" + modGeneral.HexEncodeStr(psSQL, " "));


                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|OpenConnection");
                this.OpenConnection();

                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Connection Opened");

                loDT = new DataTable();

                DbCommand loCmd = moDBConn.CreateCommand();
                loCmd.Transaction = moDBTrans;
                loCmd.CommandText = lsCallSQL;

                DbDataAdapter lodataAdapter = AdoFactoryManager.GetFactory("MySQL").CreateDataAdapter();
                lodataAdapter.SelectCommand = loCmd;
                // A leading "!" is stripped before execution: "!SELECT 1" runs as "SELECT 1".
                if (psSQL.StartsWith("!"))
                    lsCallSQL = psSQL.Substring(1);
                else
                    lsCallSQL = psSQL;
                loCmd.CommandText = lsCallSQL;
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Executing SQL=" + modGeneral.HexEncodeStr(lsCallSQL, " "));
                lodataAdapter.Fill(loDT);

            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MySqlDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }

            return loDT;
        }

        /// <summary>
        /// Runs a statement that returns no rows and gives the provider's affected-row count. It
        /// uses the same open/enlist/close pattern as Execute.
        /// </summary>
        public int ExecuteNoQuery(string psSQL)
        {
            int llRecords = 0;
            try
            {
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Opening connection...");
                this.OpenConnection();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Connection Opened.");
                DbCommand loCmd = moDBConn.CreateCommand();
                loCmd.Transaction = moDBTrans;
                loCmd.CommandText = psSQL;
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                llRecords = loCmd.ExecuteNonQuery();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Records affected=" + string.Format("{0}", llRecords));
            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MySqlDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }
            return llRecords;
        }

        /// <summary>
        /// With a null dictionary, the statement runs like ExecuteNoQuery. Otherwise every value in
        /// the dictionary must be a DbParameter. Each one is copied by position into a new
        /// OdbcParameter (DbType, Size and Value only; names and keys are not carried over), so the
        /// SQL has to use positional markers in the same order as the dictionary.
        /// </summary>
        public int ExecuteNoQueryEx(string psSQL, System.Collections.Specialized.OrderedDictionary poParameters)
        {
            int llAffectedRecord = 0;
            try
            {
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Opening Connection...");

                this.OpenConnection();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Connection Opened.");
                
               
                if (poParameters != null)
                {
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Parameters available=true");

                    DbCommand loCmd = moDBConn.CreateCommand();
                    loCmd.Transaction = moDBTrans;
                    loCmd.CommandType = CommandType.Text;
                    loCmd.CommandText = psSQL;
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Parameters found=" + string.Format("{0}", poParameters.Count));

                    loCmd.Prepare();

                    for (int i = 0; i < poParameters.Count; i++)
                    {
                        // A value that is not a DbParameter makes this cast throw. The exception
                        // is logged and rethrown like any other failure.
                        System.Data.Common.DbParameter loDBAttributes = (System.Data.Common.DbParameter)poParameters[i];
                        loCmd.Parameters.Add(new OdbcParameter());
                        loCmd.Parameters[i].DbType = loDBAttributes.DbType;
                        loCmd.Parameters[i].Size= loDBAttributes.Size;
                        loCmd.Parameters[i].Value = loDBAttributes.Value;
                    }

                    llAffectedRecord = loCmd.ExecuteNonQuery();
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Affected Records=" + string.Format("{0}", llAffectedRecord));
                }
                else
                {
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Parameters available=false");
                    DbCommand loCmd = moDBConn.CreateCommand();
                    loCmd.Transaction = moDBTrans;
                    loCmd.CommandText = psSQL;
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                    llAffectedRecord = loCmd.ExecuteNonQuery();
                    modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Affected Records=" + string.Format("{0}", llAffectedRecord));
                }
            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MySqlDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }
            return llAffectedRecord;
        }

        /// <summary>
        /// Returns the first column of the first row as a string. Both a null result (no rows) and
        /// DBNull map to psDefault. Example: a query matching nothing with default "0" returns "0".
        /// </summary>
        public string ExecuteScalar(string psSQL, string psDefault)
        {
            object loRetValue = null;
            string lsScalarValue = string.Empty;
            try
            {
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Opening Connection...");

                this.OpenConnection();
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Connection Opened.");
                modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MySqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
                DbCommand loCmd = moDBConn.CreateCommand();
                loCmd.Transaction = moDBTrans;
                loCmd.CommandText = psSQL;
                loCmd.CommandType = CommandType.Text;
                loRetValue = loCmd.ExecuteScalar();
                lsScalarValue = (loRetValue == DBNull.Value || loRetValue == null) ? psDefault : Convert.ToString(loRetValue);
            }
            catch (System.Exception ex)
            {
                SDKException.PreserveStackTrace(ex);
                modGeneral.Log(LogHelper.LogType.ERROR, null, ex, "MySqlDB|Error=" + ex.Message);                

                throw ex;
            }
            finally
            {
                this.CloseConnection();
            }
            return lsScalarValue;
        }

        /// <summary>
        /// Rolls back the whole transaction at any nesting depth and resets the counter to 0, so
        /// any outer EndTransaction calls that follow do nothing.
        /// </summary>
        public void RollbackTransaction()
        {
            if (mlTransaction > 0)
            {
                moDBTrans.Rollback(); moDBTrans = null;
                mlTransaction = 0;
                CloseConnection();
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. The five listed names return true;
        /// "bulk_load_preffered" and any unknown name return false.
        /// </summary>
        public bool IsFeatureSupported(string psFeature)
        {
            bool functionReturnValue = false;

            switch (psFeature.ToLower())
            {
                case "full_text_search":
                case "fts":
                case "connection_pooling":
                case "create_index_in_create_table":
                case "multi_row_insert":
                    functionReturnValue = true;
                    break;
                case "bulk_load_preffered":
                    functionReturnValue = false;
                    break;
            }

            return functionReturnValue;
        }

        public bool CanEnableFTS()
        {
            return IsFeatureSupported("fts");
        }

        /// <summary>
        /// The catalog name is not read. The check is true only when a FULLTEXT index exists on the
        /// column and the column's tblFieldList row has FTSEnabled = 1. Because &amp;&amp;
        /// short-circuits, the flag query runs only after the index check succeeds.
        /// </summary>
        public bool IsFTSEnabledFor(string psCatalogName, string psTableName, string psColumnName)
        {
            return FTSCatalogTableColumnExists(psTableName, psColumnName) && IsFTSFlagSetForColumnInFieldList(psColumnName);
        }

        /// <summary>
        /// The index is created only when the feature is supported and no FULLTEXT index on the
        /// column exists yet, so a repeated call does not add a duplicate. The flag update that
        /// follows always targets the EntityID 5 / 'DocumentText' row, whatever column was passed,
        /// and the method always returns true.
        /// </summary>
        public bool EnableFTS(string psCatalogName, string psTableName, string psColumnName)
        {
            if (IsFeatureSupported("fts"))
            {
                if (!FTSCatalogTableColumnExists(psTableName, psColumnName))
                {
                    EnableDisableFTS(psTableName, psColumnName, true);
                }
            }

            string sql = " UPDATE tblFieldList SET FTSEnabled = 1 WHERE tblFieldList.EntityID = 5 AND tblFieldList.SchemaName = 'DocumentText' ";
            ExecuteNoQuery(sql);

            return true;
        }

        /// <summary>
        /// Drops the FT_ index only when one exists on the column, then clears the flag on the same
        /// fixed EntityID 5 / 'DocumentText' row that EnableFTS sets. It always returns true.
        /// </summary>
        public bool DisableFTS(string psCatalogName, string psTableName, string psColumnName, bool pbKeepIndex)
        {
            if (IsFeatureSupported("fts") && FTSCatalogTableColumnExists(psTableName, psColumnName))
            {
                EnableDisableFTS(psTableName, psColumnName, false);
            }

            string sql = " UPDATE tblFieldList SET FTSEnabled = 0 WHERE tblFieldList.EntityID = 5 AND tblFieldList.SchemaName = 'DocumentText' ";

            ExecuteNoQuery(sql);

            return true;
        }

        /// <summary>
        /// Always returns 0 whatever catalog name is passed.
        /// </summary>
        public int FTSCatalogStatus(string psCatalogName)
        {
            return 0;
        }

        /// <summary>
        /// Reports the index size of tbldocversions in megabytes from SHOW TABLE STATUS, reading
        /// only the first row. No rows gives 0. Example: an Index_length of 5242880 bytes gives
        /// 5242880 / 1048576 = 5.0.
        /// </summary>
        public float FTSCatalogSize(string psCatalogName)
        {
            modGeneral.Log(LogHelper.LogType.DEBUG, null, null, "MsSqlDB|FTSCatalogSize|START");
            float lfRetVal = 0;
            string sql = " SHOW TABLE STATUS WHERE Name LIKE 'tbldocversions'; ";
            System.Data.DataTable ldt = Execute(sql);
            if (ldt.Rows.Count > 0)
                lfRetVal = Convert.ToInt64(ldt.Rows[0]["Index_length"]) / (1024f * 1024f);

            modGeneral.Log(LogHelper.LogType.DEBUG, null, null, string.Format("MsSqlDB|FTSCatalogSize={0}", lfRetVal));
            return lfRetVal;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Inside a transaction it returns at once, because the connection is already open and must
        /// be reused. Without a prior Connect it raises DB_NO_SESSION_AVAILABLE. Otherwise it
        /// creates and opens a connection when none exists, or reopens a closed one.
        /// </summary>
        private void OpenConnection()
        {
            if (mlTransaction > 0)
            {
                return;
            }
            if (!mbIsConnected)
            {
                modErrorHandling.RaiseError((int)modGeneral.ReturnValues.DB_NO_SESSION_AVAILABLE, "DbMySqlDB:OpenConnection");
                return;
            }
            try
            {
                if (moDBConn == null)
                {

                    moDBConn = AdoFactoryManager.GetFactory("MySQL").CreateConnection();
                    moDBConn.ConnectionString = msConnStr;
                    moDBConn.Open();
                }
                else
                {
                    if (moDBConn.State == ConnectionState.Closed)
                        moDBConn.Open();
                }
            }
            catch (OdbcException ex)
            {
                int llErrNumber = 0;
                string lsErrDescription = string.Empty;
                string lsDetailedErrDescription = string.Empty;

                llErrNumber = ex.ErrorCode;
                lsErrDescription = ex.Message;

                if (moDBConn != null)
                {
                    if (ex.Errors.Count > 0)
                    {
                        // Each ODBC error becomes one line of the form
                        // "[SQLState#NativeError][Source] message".
                        foreach (OdbcError loErr in ex.Errors)
                        {
                            lsDetailedErrDescription = lsDetailedErrDescription + "[" + loErr.SQLState + "#"+ loErr.NativeError + "]["+loErr.Source+"] " + loErr.Message + Environment.NewLine;
                        }
                    }
                }

                // With no per-error detail and a source containing "dmsMrg", the raw code and
                // message are thrown directly. In every other case the details fill the %1
                // placeholder of the resource template.
                if (lsDetailedErrDescription.Length == 0)
                {
                    if (ex.Source.IndexOf("dmsMrg") >= 0)
                    {
                        throw new mrgException(llErrNumber, lsErrDescription);
                    }
                    else
                    {
                        lsErrDescription = Migrator.Strings.ResourceManager.GetString("str61441").Replace("%1", ("ErrNo:" + llErrNumber.ToString() + Environment.NewLine + " Details:" + lsErrDescription));
                    }
                }
                else
                {
                    lsErrDescription = Migrator.Strings.ResourceManager.GetString("str61441").Replace("%1", ("ErrNo:" + llErrNumber.ToString() + Environment.NewLine + " Details:" + lsDetailedErrDescription));
                }
                // The %0 placeholder in the template receives the database name from the
                // attributes.
                lsErrDescription = lsErrDescription.Replace("%0",this.AttributeValue("dbname"));

                // The connection is released before throwing so the next OpenConnection starts
                // fresh.
                this.CloseConnection();

                throw new mrgException((int)ErrorControlValues.CtlOBJDBFailed, lsErrDescription);
            }

            return;
        }

        /// <summary>
        /// Does nothing while a transaction is open, so statements inside it share one connection.
        /// Otherwise it disposes and nulls the connection, which makes the next OpenConnection
        /// create a new one.
        /// </summary>
        private void CloseConnection()
        {
            if (mlTransaction != 0)
            {
                return;
            }
            if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open)
                {
                    moDBConn.Close();
                }
                moDBConn.Dispose();
                moDBConn = null;
            }
        }

        /// <summary>
        /// Builds an ODBC-style string from the username, password, dblocation, dbname and port
        /// attributes. Trailing or leading NUL characters are trimmed from the user, password and
        /// port. With pbConnectToServer set, DATABASE is the "mysql" system schema instead of
        /// dbname, so CreateDB and DropDB can connect even when the target database does not exist.
        /// </summary>
        private string GetConnectionString(bool pbConnectToServer = false)
        {

            string lsConnStr = string.Empty;
            string lsUserName = string.Empty;
            string lsPassword = string.Empty;
            string lsLocation = string.Empty;
            string lsArchiveName = string.Empty;
            string lsPort = string.Empty;

            lsUserName = this.AttributeValue("username");
            lsPassword = this.AttributeValue("password");

            lsLocation = this.AttributeValue("dblocation");
            lsArchiveName = this.AttributeValue("dbname");
            lsPort = this.AttributeValue("port");

            if (string.IsNullOrEmpty(lsPort))
            {
                lsPort = DEFAULT_MYSQL_PORT.ToString();
            }
            if (pbConnectToServer == false)
            {
                lsConnStr = "Driver=RENRATO-MySQL Unicode;DATABASE=" + lsArchiveName + ";SERVER=" + lsLocation + ";UID=" + lsUserName.Trim('\0') + ";PASSWORD=" + lsPassword.Trim('\0') +
                            ";PORT=" + lsPort.Trim('\0') + ";OPTION=" + CONN_STR_OPTIONS.ToString() + ";";
            }
            else
            {
                lsConnStr = "Driver=RENRATO-MySQL Unicode;DATABASE=mysql;SERVER=" + lsLocation + ";UID=" + lsUserName.Trim('\0') + ";PASSWORD=" + lsPassword.Trim('\0') +
                            ";PORT=" + lsPort.Trim('\0') + ";OPTION=" + CONN_STR_OPTIONS.ToString() + ";";
            }
            return lsConnStr;
        }

        /// <summary>
        /// SHOW INDEX returns one row per matching index column. ExecuteScalar yields its first
        /// column (the table name), so any match gives a non-empty string and no match gives "".
        /// </summary>
        private bool FTSCatalogTableColumnExists(string psTableName, string psColumnName)
        {
            string sql = string.Empty;
            sql = " SHOW INDEX FROM `" + EscapeIdentifier(psTableName) + "` WHERE Column_name = '" + EscapeLiteral(psColumnName) + "' AND Index_type = 'FULLTEXT'";
            return ExecuteScalar(sql, "").Length != 0;
        }

        /// <summary>
        /// The index is always named FT_ plus the column name. Dropping therefore only removes an
        /// index created under that name. The method always returns true.
        /// </summary>
        private bool EnableDisableFTS(string psTableName, string psColumnName, bool pbEnable)
        {
            string sql = string.Empty;
            if (pbEnable)
            {
                sql = " ALTER TABLE `" + EscapeIdentifier(psTableName) + "` ADD FULLTEXT `FT_" + EscapeIdentifier(psColumnName) + "` (`" + EscapeIdentifier(psColumnName) + "`) ";
            }
            else
            {
                sql = " ALTER TABLE `" + EscapeIdentifier(psTableName) + "` DROP INDEX `FT_" + EscapeIdentifier(psColumnName) + "` ";
            }
            ExecuteNoQuery(sql);
            return true;
        }

        /// <summary>
        /// A matching row returns "1", which differs from the "0" default and gives true; no row
        /// returns "0" and gives false.
        /// </summary>
        private bool IsFTSFlagSetForColumnInFieldList(string psColumnName)
        {
            string sql = " SELECT FTSEnabled FROM tblFieldList WHERE tblFieldList.EntityID = 5 AND tblFieldList.SchemaName = '" + EscapeLiteral(psColumnName) + "' AND FTSEnabled = 1";
            return ExecuteScalar(sql, "0") != "0";
        }

        /// <summary>
        /// Makes a value safe for a single-quoted MySQL literal by doubling backslashes and single
        /// quotes; null becomes empty. Example: O'Brien becomes O''Brien and a\b becomes a\\b.
        /// </summary>
        private static string EscapeLiteral(string psValue)
        {
            return (psValue ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Doubles backticks so a name can sit inside backtick quoting: a`b becomes a``b. Null
        /// becomes empty.
        /// </summary>
        private static string EscapeIdentifier(string psName)
        {
            return (psName ?? string.Empty).Replace("`", "``");
        }
        #endregion

        /// <summary>
        /// Releases only the connection. Unlike Disconnect, it leaves the transaction reference,
        /// the counter and the connected flag as they are.
        /// </summary>
        public void Dispose()
        {
           if (moDBConn != null)
            {
                if (moDBConn.State == ConnectionState.Open)
                {
                    moDBConn.Close();
                }
                moDBConn.Dispose();
                moDBConn = null;
            }
        }
    }
}
