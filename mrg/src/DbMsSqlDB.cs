/*
 * Wraps one SQL Server database, reached through an OLE DB connection string, behind the
 * IDBSession contract. Callers first pass semicolon-separated key=value attributes to Connect,
 * which caches a connection string. Each Execute* call then opens the shared connection, runs its
 * SQL and closes it again. Between BeginTransaction and the matching EndTransaction or
 * RollbackTransaction, a nesting counter keeps one connection and one DbTransaction alive, and
 * every command is enlisted in that transaction. The full-text-search methods on top of this build
 * T-SQL and system-procedure calls and run them through those same Execute* methods.
 */
namespace mrg
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Data;
	using System.Data.OleDb;
	using System.Text;
	using mrg;
	using LogHelper;
	using Renrato.Sdk.Base;

	public class DbMsSqlDB : IDBSession, IDisposable
	{
		/// <summary>
		/// Values are read from the numeric "protocol" attribute in GetConnectionString, so the
		/// attribute must use this order: 0 default, 1 TCP/IP, 2 named pipe, 3 SPX/IPX, 4 RPC.
		/// </summary>
		private enum NetworkProtocolEnum
		{
			npDefault = 0,
			npTCPIP,
			npNamedPipe,
			npSPXIPX,
			npWinRPC
		}

		private enum FTSTrackingActionEnum
		{
			ftaNone = 0,
			ftaStart,
			ftaStop
		}

		/// <summary>
		/// Selects which sp_fulltext_catalog action PopulateFTSCatalog sends; fpaNone matches no
		/// case there.
		/// </summary>
		private enum FTSPoputateActionEnum
		{
			fpaNone = 0,
			fpaStartFull,
			fpaStartIncremental,
			fpaRebuild,
			fpaStop
		}

		/// <summary>
		/// Names the integers 0–9 in order. FTSCatalogStatus returns the raw integer and does not
		/// convert it to this enum.
		/// </summary>
		private enum FTSPopulateStatusEnum
		{
			fpsIdle = 0,
			fpsFullpopulationinprogress,
			fpsPaused,
			fpsThrottled,
			fpsRecovering,
			fpsShutdown,
			fpsIncrementalpopulationinprogress,
			fpsBuildingIndex,
			fpsDiskfullPaused,
			fpsChangetracking
		}

		/// <summary>
		/// Written as "dbtypeid=1" into the attribute string by the constructor, so
		/// AttributeValue("dbtypeid") returns "1" before any Connect call.
		/// </summary>
		private const int DBTYPE_ID = 1;
		/// <summary>
		/// Appended as ",1433" to the data source when TCP/IP is chosen and no "port" attribute is
		/// given.
		/// </summary>
		private const int DEFAULT_MSSQL_PORT = 1433;

		/// <summary>
		/// Shared connection used by every Execute* call. It is created lazily by OpenConnection
		/// and is disposed and set to null by CloseConnection whenever no transaction is open.
		/// </summary>
		private System.Data.Common.DbConnection moDBConn;
		/// <summary>
		/// Transaction started by the outermost BeginTransaction; it is null outside a transaction,
		/// so commands built then run without one.
		/// </summary>
		private System.Data.Common.DbTransaction moDBTrans;
		/// <summary>
		/// Nesting depth of BeginTransaction calls. While it is above zero, OpenConnection and
		/// CloseConnection do nothing, which keeps the transaction's connection open.
		/// </summary>
		private int mlTransaction;
		/// <summary>
		/// Set by Connect and cleared by Disconnect. It means attributes have been supplied, not
		/// that a connection is open; OpenConnection refuses to run while it is false.
		/// </summary>
		private bool mbIsConnected;
		/// <summary>
		/// Cached reader handed out by DbReader, so repeated calls share one instance bound to this
		/// session.
		/// </summary>
		private DbMsSQLReader moDBReader;
		/// <summary>
		/// Accumulated "key=value;key=value" text that AttributeValue parses on every lookup.
		/// </summary>
		private string msAttribute = string.Empty;
		/// <summary>
		/// Connection string cached by Connect. OpenConnection uses this value, not a freshly built
		/// one.
		/// </summary>
		private string msConnStr = string.Empty;

		/// <summary>
		/// Seeds the attribute string so the database type id is always present, even before
		/// Connect.
		/// </summary>
		public DbMsSqlDB()
		{
			msAttribute = "dbtypeid=" + DBTYPE_ID.ToString();
		}

		/// <summary>
		/// Creates the reader on first use and calls Init(this) once, so later calls return the
		/// same object already bound to this session.
		/// </summary>
		public IDBReader DbReader()
		{
			if (moDBReader == null)
			{
				moDBReader = new DbMsSQLReader();
				moDBReader.Init(this);
			}

			return moDBReader;
		}

		/// <summary>
		/// Returns a new builder on each call; no builder state is kept here.
		/// </summary>
		public IDbSqlBuilder DbSqlBuilder()
		{
			return new DbMsSqlSQLBuilder();
		}

		/// <summary>
		/// Creates the database named by the "dbname" attribute. It uses its own server-level
		/// connection (no Initial Catalog), separate from moDBConn and from any open transaction.
		/// It returns true once the statement has run; failures propagate as exceptions, because
		/// there is no catch.
		/// </summary>
		public bool CreateDB()
		{
			bool bResult = false;
			System.Data.Common.DbConnection oDBConn = null;

			try
			{
				// A local connection is used because the shared one targets the database that may
				// not exist yet.
				oDBConn = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();

				//1. Build the SQL
				DbMsSqlSQLBuilder oMSSQLBuilder = new DbMsSqlSQLBuilder();
				string sDBName = AttributeValue("dbname");
				// The builder turns the name into the CREATE statement; this method runs it as
				// given.
				string sSQL = ((IDbSqlBuilder)oMSSQLBuilder).CreateDBSql(sDBName);

				//2. Open Connection (while is in opening state it uses MASTER).
				modGeneral.OpenConnection_Server(oDBConn, GetConnectionString(true), this);

				//3. Build and execute DB Creation SQl.
				System.Data.Common.DbCommand oDBCmd = oDBConn.CreateCommand();
				oDBCmd.CommandText = sSQL;

				oDBCmd.ExecuteNonQuery();

				bResult = true;
			}
			finally
			{
				// The finally block runs on both success and failure, so the server connection is
				// released either way once it is open.
				if ((oDBConn != null) && (oDBConn.State == ConnectionState.Open))
				{
					oDBConn.Close();
					oDBConn.Dispose();
				}
			}

			return bResult;
		}

		/// <summary>
		/// Mirror of CreateDB: it builds the drop SQL for the "dbname" attribute and runs it on a
		/// separate server-level connection, so the target database is not the connection's current
		/// catalog. It returns true or throws.
		/// </summary>
		public bool DropDB()
		{
			bool bResult = false;
			System.Data.Common.DbConnection oDBConn = null;

			try
			{
				oDBConn = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();

				//1. Build the SQL
				DbMsSqlSQLBuilder oMSSQLBuilder = new DbMsSqlSQLBuilder();
				string sDBName = AttributeValue("dbname");
				string sSQL = ((IDbSqlBuilder)oMSSQLBuilder).DropDBSql(sDBName);

				//2. Open Connection (while is in opening state it uses MASTER).
				modGeneral.OpenConnection_Server(oDBConn, GetConnectionString(true), this);

				//3. Build and execute DB Drop SQl.
				System.Data.Common.DbCommand oDBCmd = oDBConn.CreateCommand();
				oDBCmd.CommandText = sSQL;

				oDBCmd.ExecuteNonQuery();
				bResult = true;
			}
			finally
			{
				if ((oDBConn != null) && (oDBConn.State == ConnectionState.Open))
				{
					oDBConn.Close();
					oDBConn.Dispose();
				}
			}

			return bResult;
		}

		/// <summary>
		/// Re-parses msAttribute on every call, so values added by a later Connect are seen at
		/// once.
		/// </summary>
		public string AttributeValue(string psAttribute)
		{
			// 1. Parse all the attributes into a dictionary.
			Dictionary<string, string> odAttr = new Dictionary<string, string>();
			// Empty pieces from ";;" or a trailing ";" are skipped.
			foreach(string s in msAttribute.Split(new string[] { ";" },StringSplitOptions.RemoveEmptyEntries))
			{
				// Splits at most once, so a value may contain "=". For example, "password=a=b"
				// yields key "password" and value "a=b". Each piece needs at least one "=", or
				// oAttr[1] is out of range.
				string[] oAttr = s.Split(new string[] { "=" },2,StringSplitOptions.None);
				// Later entries overwrite earlier ones. After Connect appends "dbname=B" to an
				// attribute string that already holds "dbname=A", the lookup returns "B". Keys are
				// matched case-sensitively.
				odAttr[oAttr[0]] = oAttr[1];
			}
			//2. Return the attribute.
			if(odAttr.ContainsKey(psAttribute))
			{
				return odAttr[psAttribute];
			}
			else
			{
				// An unknown key yields an empty string rather than null.
				return string.Empty;
			}
		}

		/// <summary>
		/// Only the outermost call opens the connection and starts the DbTransaction; nested calls
		/// only increase the depth.
		/// </summary>
		public void BeginTransaction()
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|BeginTransaction|START");
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|BeginTransaction|mlTransaction=" + mlTransaction);
			// OpenConnection must run while the depth is still zero, because it returns at once
			// when mlTransaction > 0.
			if (mlTransaction == 0)
			{
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|BeginTransaction|Opening connection...");
				OpenConnection();
				moDBTrans = moDBConn.BeginTransaction();
			}

			// Example: Begin, Begin leaves depth 2. The first EndTransaction drops it to 1, and
			// the second commits.
			mlTransaction++;

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|BeginTransaction|mlTransaction=" + mlTransaction);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|BeginTransaction|END");
		}

		/// <summary>
		/// Rebuilt from the current attributes on every read, so it can differ from the msConnStr
		/// that Connect cached if attributes changed since then.
		/// </summary>
		public string ConnectionString { get { return GetConnectionString(); } }
		
		/// <summary>
		/// Does not open a connection. It stores the attributes, builds the connection string, and
		/// marks the session usable for OpenConnection.
		/// </summary>
		public void Connect(string psAttributes)
		{
			if (psAttributes.Length > 0)
			{
				// Appends rather than replaces, so calling Connect again adds entries whose values
				// take precedence in AttributeValue.
				msAttribute = msAttribute + ";" + psAttributes;
			}

			//Build connection string.
			msConnStr = GetConnectionString();
			mbIsConnected = true;
		}

		/// <summary>
		/// Closes and disposes the shared connection whatever the transaction depth, and resets the
		/// depth to zero.
		/// </summary>
		public void Disconnect()
		{
			modGeneral.Log(LogType.DBSQL, null, null, "MsSqlDB|Disconnect|START");
			if (moDBConn != null)
			{
				modGeneral.Log(LogType.DBSQL, null, null, "MsSqlDB|Disconnect|Closing Connection...");
				moDBConn.Close();
				modGeneral.Log(LogType.DBSQL, null, null, "MsSqlDB|Disconnect|Disposing Connection...");
				moDBConn.Dispose();
				moDBConn = null;
				// The transaction reference is dropped without calling Commit or Rollback on it.
				moDBTrans = null;
				modGeneral.Log(LogType.DBSQL, null, null, "MsSqlDB|Disconnect|Closed and Disposed");

				mlTransaction = 0;
			}
			mbIsConnected = false;
			modGeneral.Log(LogType.DBSQL, null, null, "MsSqlDB|Disconnect|END");
		}

		public void EndTransaction()
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EndTransaction|START");
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EndTransaction|mlTransaction=" + mlTransaction);
			if (mlTransaction > 1) //mlTransaction is > 1, we are within a transaction, just decrement transaction and exit.
			{
				mlTransaction--;
			}
			else if (mlTransaction == 1) //mlTransaction is 1, we are at the end of a transaction, commit, decrement transasction and closeconnection.
			{
				// Commit happens only when the outermost level ends. With depth 0, this method
				// only logs.
				moDBTrans.Commit(); moDBTrans = null;
				mlTransaction--;

				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EndTransaction|Closing Connection...");
				// The depth must already be zero here; CloseConnection does nothing while
				// mlTransaction is nonzero.
				CloseConnection();
			}
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EndTransaction|END");
		}

		/// <summary>
		/// Executes the specified string sql and fetches the records into the data table.
		/// This method will open and close database connection for you, so you need not worry
		/// about opening and closing the database  connection.
		/// </summary>
		/// <param name="psSQL">SQL to be executed.</param>
		/// <returns>Returns Datatable with the records</returns>
		public System.Data.DataTable Execute(string psSQL)
		{
			// Stays null only if an exception is thrown before it is created, and in that case the
			// exception is rethrown.
			System.Data.DataTable oDT = null;
			string sSQL = string.Empty;

			try
			{
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|SQL Received=" + modGeneral.HexEncodeStr(psSQL, " "));
				//Open connection (in TE or internal transaction, or OPEN it if ADO connection is off).
				//If the ADO connection is already open this method does not have any effect.
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|OpenConnection");
				OpenConnection();
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Connection Opened");

				oDT = new System.Data.DataTable();

				//Populate data table
				System.Data.Common.DbCommand oDBCmd = moDBConn.CreateCommand();
				// Enlists the command in the open transaction if there is one; outside a
				// transaction moDBTrans is null.
				oDBCmd.Transaction = moDBTrans;
				oDBCmd.CommandText = sSQL;

				// For executing SELECT sql, use a DATAADAPTER
				System.Data.Common.DbDataAdapter oDBAdp = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateDataAdapter();
				oDBAdp.SelectCommand = oDBCmd;

				// A leading "!" is stripped before execution. For example, "!SELECT 1" runs as
				// "SELECT 1".
				sSQL = (psSQL.StartsWith("!")) ? psSQL.Substring(1) : psSQL;

				// The command text is set here, after the prefix is stripped, and this is the text
				// the adapter's Fill executes.
				oDBCmd.CommandText = sSQL;

				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Executing SQL=" + modGeneral.HexEncodeStr(sSQL, " "));

				// Fill the datatable.
				oDBAdp.Fill(oDT);
			}
			catch (Exception ex)
			{
				// Preserves the original stack trace before the exception is logged and rethrown
				// to the caller.
				SDKException.PreserveStackTrace(ex);
				modGeneral.Log(LogHelper.LogType.Error, null, ex, "MsSqlDB|Error=" + ex.Message);
				throw ex;
			}
			finally
			{
				// Closes the connection after every call outside a transaction, success or
				// failure. Inside a transaction it is a no-op, so the connection stays open.
				CloseConnection();
			}

			return oDT;
		}

		/// <summary>
		/// Execute the SQL provided, does not return any result rows.
		/// Use this method when executing a INSERT/UPDATE/DELETE SQL against the DB.
		/// This method will open and close database connection for you, so you need not worry
		/// about opening and closing the database  connection.
		/// </summary>
		/// <param name="psSQL">SQL to execute.</param>
		/// <returns>Returns number of rows affected.</returns>
		public int ExecuteNoQuery(string psSQL)
		{
			int i = 0;

		    try
		    {
		        //Open connection (in TE or internal transaction, or OPEN it if ADO connection is off).
		        //If the ADO connection is already open this method does not have any effect.
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Opening connection...");
		        // Within a transaction this returns at once and the existing connection and
		        // transaction are reused.
		        OpenConnection();
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Connection Opened.");

		        //create the command object and set the attributes.
		        System.Data.Common.DbCommand oDBCmd = moDBConn.CreateCommand();
		        // Without this assignment, a command on a connection with a pending transaction
		        // would not be part of it.
		        oDBCmd.Transaction = moDBTrans;
		        oDBCmd.CommandText = psSQL;

				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));

		        //Execute.
		        i = oDBCmd.ExecuteNonQuery();

				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Records affected=" + i);
		    }
		    catch (Exception ex)
		    {
				modGeneral.Log(LogHelper.LogType.Error, null, ex, "MsSqlDB|Error=" + ex.Message);
				SDKException.PreserveStackTrace(ex);
				modGeneral.Log(LogHelper.LogType.Error, null, ex, "MsSqlDB|Error=" + ex.Message);
				throw ex;
		    }
		    finally
		    {
		        // As in Execute, the connection is released here only when no transaction is open.
		        CloseConnection();
		    }

		    return i;
		}

		/// <summary>
		/// Same open, run and close cycle as ExecuteNoQuery, with optional parameters. A null
		/// dictionary runs the SQL without parameters.
		/// </summary>
		public int ExecuteNoQueryEx(string psSQL, System.Collections.Specialized.OrderedDictionary poParameters)
		{
			int i = 0;

			try
			{
			    //Open connection (in TE or internal transaction, or OPEN it if ADO connection is off).
			    //If the ADO connection is already open this method does not have any effect.
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Opening Connection...");
			    OpenConnection();
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Connection Opened.");

			    if (poParameters != null)
			    {
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Parameters available=true");
			        System.Data.Common.DbCommand oDBCmd = moDBConn.CreateCommand();
			        oDBCmd.Transaction = moDBTrans;
			        oDBCmd.CommandType = CommandType.Text;
			        oDBCmd.CommandText = psSQL;

					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Parameters found=" + poParameters.Count);
			        // Each dictionary value must be a DbParameter, or the cast throws. Only
			        // DbType, Size and Value are copied into new OleDbParameter objects. Names and
			        // directions are not copied, so the values bind by their position in the
			        // dictionary's insertion order.
			        for (int iParm = 0; iParm < poParameters.Count; iParm++)
			        {
			            System.Data.Common.DbParameter oParm = (System.Data.Common.DbParameter)poParameters[iParm];
			            oDBCmd.Parameters.Add(new OleDbParameter());
			            // Indexing by iParm relies on the command's Parameters collection starting
			            // empty, so the parameter just added sits at position iParm.
			            oDBCmd.Parameters[iParm].DbType = oParm.DbType;
			            oDBCmd.Parameters[iParm].Size = oParm.Size;
			            oDBCmd.Parameters[iParm].Value = oParm.Value;
			        }

			        i = oDBCmd.ExecuteNonQuery();
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Affected Records=" + i);
			    }
			    else
			    {
			        //create the command object and set the attributes.
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Parameters available=false");
			        System.Data.Common.DbCommand oDBCmd = moDBConn.CreateCommand();
			        oDBCmd.Transaction = moDBTrans;
			        oDBCmd.CommandText = psSQL;
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
			        i = oDBCmd.ExecuteNonQuery();
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Affected Records=" + i);
			    }
			}
			catch (Exception ex)
			{
				SDKException.PreserveStackTrace(ex);
				modGeneral.Log(LogHelper.LogType.Error, null, ex, "MsSqlDB|Error=" + ex.Message);
				throw ex;
			}
			finally
			{
				CloseConnection();
			}

			return i;
		}

		/// <summary>
		/// Executes the given psSQL SQL this method is useful for returning a single value.
		/// Example of MIN, MAX, COUNT aggregate methods etc.
		/// This method will open and close database connection for you, so you need not worry
		/// about opening and closing the database  connection.
		/// </summary>
		/// <param name="psSQL">SQL to be executed.</param>
		/// <param name="psDefault">Default value to return if the query returns no value.</param>
		/// <returns></returns>
		public string ExecuteScalar(string psSQL, string psDefault)
		{
			// Holds the first column of the first row, or null when the query returns no rows.
			object oRes = null;
			string sRes = string.Empty;

			try
			{
			    //Open connection (in TE or internal transaction, or OPEN it if ADO connection is off). 
			    //If the ADO connection is already open this method does not have any effect.
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Opening Connection...");
			    OpenConnection();
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Connection Opened.");

			    //Create the command object and set the attributes.
				modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Executing SQL=" + modGeneral.HexEncodeStr(psSQL, " "));
				System.Data.Common.DbCommand oDBCmd = moDBConn.CreateCommand();
				// Joins the current transaction so the scalar reads uncommitted changes made
				// earlier in that transaction.
				oDBCmd.Transaction = moDBTrans;
			    oDBCmd.CommandText = psSQL;
			    oDBCmd.CommandType = CommandType.Text;

			    oRes = oDBCmd.ExecuteScalar();

			    // A NULL column and an empty result both yield psDefault. For example, MAX over no
			    // rows gives NULL and returns the caller's default.
			    if((oRes == System.DBNull.Value)||(oRes == null))
			        sRes = psDefault;
			    else
			        sRes = System.Convert.ToString(oRes);
			}
			catch (Exception ex)
			{
				SDKException.PreserveStackTrace(ex);
				modGeneral.Log(LogHelper.LogType.Error, null, ex, "MsSqlDB|Error=" + ex.Message);
				throw ex;
			}
			finally
			{
			    CloseConnection();
			}

			return sRes;
		}

		/// <summary>
		/// Rolls back the whole transaction at any nesting depth. Inner levels are discarded too,
		/// because the depth is reset to zero rather than decremented.
		/// </summary>
		public void RollbackTransaction()
		{
			if (mlTransaction > 0)
			{
				moDBTrans.Rollback(); moDBTrans = null;
				mlTransaction = 0;
				// Runs after the depth is reset, so the connection really closes.
				CloseConnection();
			}
		}

		public bool IsFeatureSupported(string psFeature)
		{
			bool bRes = false;
			// Feature names are lowercased first, so "FTS" and "fts" match the same case.
			switch (psFeature.ToLower())
			{
				case "full_text_search":
				case "fts":
						// Full-text support depends on the server, so this case runs a query.
						bRes = IsFTSInstalledOnServer();
					break;
				case "connection_pooling":
				case "bulk_load_preffered":
						bRes = true;
					break;
				case "create_index_in_create_table":
				case "multi_row_insert":
				// The two named cases and any unknown name all return false.
				default:
						bRes = false;
					break;
			}

			return bRes;
		}

		/// <summary>
		/// Only asks the server whether full-text search is installed; it does not inspect existing
		/// catalogs or indexes.
		/// </summary>
		public bool CanEnableFTS()
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CanEnableFTS|START");
			bool bRes = false;
			bRes = IsFTSInstalledOnServer();
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CanEnableFTS=" + bRes);
			return bRes;
		}

		/// <summary>
		/// True only when the catalog, the table in that catalog, and the column in the table's
		/// index all exist, and the field list also marks the column as enabled.
		/// </summary>
		public bool IsFTSEnabledFor(string psCatalogName, string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|IsFTSEnabledFor|START");
			bool bRes = false;
			// Each check runs only if the previous one succeeded, so a missing catalog costs one
			// query.
			if (FTSCatalogExists(psCatalogName))
			{
				if (FTSCatalogTableExists(psCatalogName, psTableName))
				{
					if (FTSCatalogTableColumnExists(psTableName, psColumnName))
					{
						bRes = true;
					}
				}
			}

			// The && short-circuits, so the field-list query runs only when all server-side checks
			// have passed.
			bRes = (bRes) && (IsFTSFlagSetForColumnInFieldList(psColumnName));

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|IsFTSEnabledFor|" +
													psCatalogName + "," +
													psTableName + "," +
													psColumnName + "=" + bRes);
			return bRes;
		}

		/// <summary>
		/// Builds whatever is missing, in dependency order: catalog, then index on the table
		/// (created with the column), then the column if the index exists without it. It then
		/// enables the index and sets the field-list flag. It returns false only when full-text
		/// search is not installed; other failures throw.
		/// </summary>
		public bool EnableFTS(string psCatalogName, string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTS|START");
			bool bRes = false;

			//You CANT enable FTS if the SERVER does not have FTS installation.
			if (!IsFTSInstalledOnServer())
			{
				return bRes;
			}

			if (!FTSCatalogExists(psCatalogName))
			{
				CreateFTSCatalog(psCatalogName);
			}

			if (!FTSCatalogTableExists(psCatalogName, psTableName))
			{
				// The new index already includes psColumnName, so the column check that follows
				// usually finds it.
				CreateFTSIndex(psCatalogName, psTableName, psColumnName);
			}

			if (!FTSCatalogTableColumnExists(psTableName, psColumnName))
			{
				AddToFTSCataLog(psTableName, psColumnName);
			}

			// Runs even when everything already existed, so a disabled index is switched back on
			// with change tracking.
			EnableFTSIndex(psTableName);

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTS|Enable FTS on field in FieldList");
			// Updates the single field-list row with EntityID 5 and SchemaName 'DocumentText',
			// whatever column was passed in.
			string sSQL = " UPDATE tblFieldList SET FTSEnabled = 1 WHERE tblFieldList.EntityID = 5 " +
						  					   "AND tblFieldList.SchemaName = 'DocumentText' ";
			ExecuteNoQuery(sSQL);

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTS|" +
													psCatalogName + "," +
													psTableName + "," +
													psColumnName);
			bRes = true;

			return bRes;
		}

		/// <summary>
		/// Clears the field-list flag first, then either only disables the index (pbKeepIndex true)
		/// or drops the index and the catalog. It returns true even when the catalog does not
		/// exist, because then only the flag changes.
		/// </summary>
		public bool DisableFTS(string psCatalogName, string psTableName, string psColumnName, bool pbKeepIndex)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DisableFTS|START");
			bool bRes = false;

			//You CANT disable FTS if the SERVER does not have FTS installation.
			if (!IsFTSInstalledOnServer())
			{
				return bRes;
			}
			
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DisableFTS|Disable FTS on field in FieldList");
			// Targets the same fixed field-list row that EnableFTS sets.
			string sSQL = " UPDATE tblFieldList SET FTSEnabled = 0 WHERE tblFieldList.EntityID = 5 " +
						  					   "AND tblFieldList.SchemaName = 'DocumentText' ";
			ExecuteNoQuery(sSQL);
			
			if (FTSCatalogExists(psCatalogName))
			{
				if (pbKeepIndex)
				{
					// Keeps the index definition so EnableFTS can switch it back on without
					// recreating it.
					DisableFTSIndex(psTableName);
				}
				else
				{
					// The index is dropped before the catalog that holds it.
					if (FTSCatalogTableExists(psCatalogName, psTableName))
					{
						DeleteFTSIndex(psCatalogName, psTableName, psColumnName);
					}

					// The catalog is checked again after the index drop, before it is deleted.
					if (FTSCatalogExists(psCatalogName))
					{
						DeleteFTSCatalog(psCatalogName);
					}
				}
			}

			bRes = true;
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DisableFTS|" +
													psCatalogName + "," +
													psTableName + "," +
													psColumnName);
			return bRes;
		}

		/// <summary>
		/// Returns the catalog's populatestatus as an integer. A NULL result, such as for an
		/// unknown catalog, becomes 0 through the default passed to ExecuteScalar.
		/// </summary>
		public int FTSCatalogStatus(string psCatalogName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|FTSCatalogStatus|START");
			int iRes = 0;
			
			// The name sits inside a quoted literal, so single quotes are doubled. For example,
			// O'Cat becomes O''Cat.
			string sSQL = " SELECT fulltextcatalogproperty('" + EscapeSqlLiteral(psCatalogName) + "', 'populatestatus') AS Status ";
			iRes = Int32.Parse(ExecuteScalar(sSQL, iRes.ToString()));

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|FTSCatalogStatus={0}", iRes));
			
			return iRes;
		}

		public float FTSCatalogSize(string psCatalogName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|FTSCatalogSize|START");
			
			string sSQL = " SELECT fulltextcatalogproperty('" + EscapeSqlLiteral(psCatalogName) + "', 'IndexSize') " +
						  "AS SizeOfCatalog; ";
			// A NULL size falls back to "0", so float.Parse always receives a value.
			string sRes = ExecuteScalar(sSQL, "0");

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|FTSCatalogSize=" + sRes);

			return float.Parse(sRes);
		}

		/// <summary>
		/// Opens the shared connection only outside a transaction. It reuses a closed connection
		/// object if one exists, otherwise it creates a new one from the cached msConnStr.
		/// </summary>
		private void OpenConnection()
		{
			// Inside a transaction the connection opened by BeginTransaction must stay as it is.
			if (mlTransaction > 0)
			{
				return;
			}

			if (!mbIsConnected)
			{
				// Connect must have been called first; the error is reported through
				// modErrorHandling.RaiseError.
				modErrorHandling.RaiseError(modErrorNumbers.SYS_ERR_DB_NOT_MOUNTED, "DbMsSqlDB:OpenConnection");
			}
			else
			{
				try
				{
					if (moDBConn == null)
					{
						//Connection not instantiated yet
						moDBConn = Renrato.Common.AdoFactoryManager.GetFactory("SQLServer").CreateConnection();
						moDBConn.ConnectionString = msConnStr;
						moDBConn.Open();
					}
					else
					{
						// Only a closed connection is reopened; any other state is left alone.
						if (moDBConn.State == ConnectionState.Closed)
						{
							moDBConn.Open();
						}
					}
				}
				catch (OleDbException err)
				{
					//Handle only OleDbException errors out here only.
					int iErrNo = 0;
					string sErrDesc = string.Empty;
					string sErrDetails = string.Empty;

					// Only OleDbException is translated here. Any other exception from creating or
					// opening the connection propagates unchanged.
					iErrNo = err.ErrorCode;
					sErrDesc = err.Message;

					if (moDBConn != null)
					{
						foreach (OleDbError oErr in err.Errors)
						{
							// Each provider error becomes one line of the form
							// "[source#native][state] message".
							sErrDetails += "[" + oErr.Source + "#" + oErr.NativeError + "][" + oErr.SQLState + "] " + oErr.Message + Environment.NewLine;
						}
					}

					// With provider details, the resource text str61441 is filled in with the
					// error number and those details in place of "%1".
					if (sErrDetails.Length > 0)
					{
						sErrDesc = Migrator.Strings.ResourceManager.GetString("str61441").Replace("%1", "ErrNo:" + iErrNo.ToString() + Environment.NewLine + " Details:" + sErrDetails);
					}
					else
					{
						// With no provider details, an error whose Source contains "dmsMrg" is
						// rethrown as mrgException with its own number and message, skipping the
						// resource text.
						if (err.Source.IndexOf("dmsMrg") >= 0)
						{
							throw new mrgException(iErrNo, sErrDesc);
						}
						else
						{
							sErrDesc = Migrator.Strings.ResourceManager.GetString("str61441").Replace("%1", "ErrNo:" + iErrNo.ToString() + Environment.NewLine + " Details:" + sErrDesc);
						}
					}

					// "%0" in the formatted text is replaced with the database name.
					sErrDesc = sErrDesc.Replace("%0", AttributeValue("dbname"));

					// The failed connection is disposed before the wrapped error is thrown, so the
					// next call starts with a fresh connection object.
					CloseConnection();

					// Callers receive CtlOBJDBFailed as the error number, with the formatted
					// description.
					throw new mrgException((int)ErrorControlValues.CtlOBJDBFailed, sErrDesc);
				}
			}
		}

		/// <summary>
		/// Outside a transaction it closes, disposes and sets the connection to null, so the next
		/// OpenConnection creates a new connection object.
		/// </summary>
		private void CloseConnection()
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CloseConnection|START");
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|mlTransaction=" + mlTransaction);
			// Keeps the connection alive for the rest of the transaction.
			if (mlTransaction != 0)
				return;

			if (moDBConn != null)
			{
				if (moDBConn.State == ConnectionState.Open)
				{
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Closing connection...");
					moDBConn.Close();
					modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|Connection CLOSED");
				}

				moDBConn.Dispose();
				moDBConn = null;
			}

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CloseConnection|END");
		}

		/// <summary>
		/// Builds an SQLOLEDB connection string from the attributes. With pbConnectToServer true it
		/// omits Initial Catalog, for server-level work such as creating or dropping the database.
		/// </summary>
		private string GetConnectionString(bool pbConnectToServer = false)
		{
			string sConnString = string.Empty;
			string sPassword = string.Empty;
			string sUserName = string.Empty;
			string sProtocol = string.Empty;
			string sPort = string.Empty;
			string sAuthMode = string.Empty;
			string sDBLocation = string.Empty;
			string sDBName = string.Empty;
			string sPoolingAttr = string.Empty;
			string sTrimChars = string.Empty;


			//Get  user id to connect
			sUserName = AttributeValue("username");
			// Missing attributes come back as empty strings; only "protocol" must hold a number.
			sPassword = AttributeValue("password");
			sDBLocation = AttributeValue("dblocation");
			sDBName = AttributeValue("dbname");
			sProtocol = AttributeValue("protocol");
			sPort = AttributeValue("port");
			sAuthMode = AttributeValue("auth_mode");
			sPoolingAttr = AttributeValue("pooling");

			//Build connection string.
			switch ((NetworkProtocolEnum)int.Parse(sProtocol))
			{
				// Each protocol adds a Network Library clause; the default protocol (0) adds none.
				case NetworkProtocolEnum.npWinRPC:
					sProtocol = "Network Library=DBMSRPCN;";
					break;
				case NetworkProtocolEnum.npTCPIP:
					sProtocol = "Network Library=DBMSSOCN;";
					// The port is used only for TCP/IP and is appended to the data source with a
					// comma. For example, dblocation "srv" with no port gives "Data
					// Source=srv,1433;".
					if (sPort.Length > 0)
					{
						sTrimChars = "," + sPort;
					}
					else
					{
						sTrimChars = "," + DEFAULT_MSSQL_PORT.ToString();
					}
					break;
				case NetworkProtocolEnum.npSPXIPX:
					sProtocol = "Network Library=DBMSSPXN;";
					break;
				case NetworkProtocolEnum.npNamedPipe:
					sProtocol = "Network Library=DBNMPNTW;";
					break;
				default:
					sProtocol = "";
					break;
			}

			//Check Authentication Mode
			if (string.Compare(sAuthMode, "os", true) == 0)
			{
				// Auth mode "os", in any letter case, uses Windows authentication, and the
				// username and password are ignored.
				sAuthMode = "Integrated Security=SSPI;";
			}
			else
			{
				//DSN less, ado
				sAuthMode = "User ID=" + sUserName + ";Password=" + sPassword + ";";
			}

			//Check Pooling Attrinute
			if (!string.IsNullOrEmpty(sPoolingAttr) && sPoolingAttr == "0")
			{
				// Only the exact value "0" disables pooling; any other value adds no clause.
				sPoolingAttr = "OLE DB Services=-4;";
			}

			//OLEDB_SERVICES=-4:   (0000 0100) --> Enables all OLE DB Component except connection pooling.
			if (!pbConnectToServer)
			{
				// Leading and trailing NUL characters are trimmed from the name, location and
				// port. Example: protocol 1, auth_mode os, dblocation srv, dbname Db gives
				// "Provider=SQLOLEDB.1;Persist Security Info=False;Network
				// Library=DBMSSOCN;Integrated Security=SSPI;Initial Catalog=Db;Data
				// Source=srv,1433;".
				sConnString = "Provider=SQLOLEDB.1;Persist Security Info=False;" + sPoolingAttr +
							   sProtocol + sAuthMode + "Initial Catalog=" + sDBName.Trim(new char[] { (char)0 }) + ";" +
							   "Data Source=" + sDBLocation.Trim(new char[] { (char)0 }) +
							   sTrimChars.Trim(new char[] { (char)0 }) + ";";
			}
			else
			{
				sConnString = "Provider=SQLOLEDB.1;Persist Security Info=False;" + sPoolingAttr +
							   sProtocol + sAuthMode +
							   "Data Source=" + sDBLocation.Trim(new char[] { (char)0 }) +
							   sTrimChars.Trim(new char[] { (char)0 }) + ";";
			}

			return sConnString;
		}

		/// <summary>
		/// Asks the server property IsFulltextInstalled. A NULL result counts as 0, meaning not
		/// installed.
		/// </summary>
		private bool IsFTSInstalledOnServer()
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|IsFTSInstalledOnServer|START");
			bool bRes = false;

			string sSQL = string.Empty;
			sSQL = " SELECT fulltextserviceproperty('IsFulltextInstalled') AS IsInstalled ";

			// Int32.Parse requires the scalar text to be an integer, such as "0" or "1".
			if (Int32.Parse(ExecuteScalar(sSQL,"0")) != 0)
			{
				bRes = true;
			}

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|IsFTSInstalledOnServer={0}", bRes));
			return bRes;
		}

		/// <summary>
		/// Unlike the other existence checks, this one catches and logs any error and reports
		/// false, so a failed query looks the same as a missing catalog.
		/// </summary>
		private bool FTSCatalogExists(string psCatalogName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|FTSCatalogExists|START");
			bool bRes = false;

			string sSQL = " EXEC sp_help_fulltext_catalogs '" + EscapeSqlLiteral(psCatalogName) + "' ";
			try
			{
				// Execute opens and closes its own connection unless a transaction is open.
				System.Data.DataTable oDT = Execute(sSQL);

				if ((oDT != null) && (oDT.Rows.Count > 0)) 
				{
					bRes = true;
				}
			}
			catch (Exception ex)
			{
				modGeneral.Log(LogHelper.LogType.Error, null, ex, "MsSqlDB|FTSCatalogExists|" + ex.Message);
			}

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|FTSCatalogExists={0}", bRes));
			return bRes;
		}

		/// <summary>
		/// Any row returned by sp_help_fulltext_tables for this catalog and table counts as
		/// existing; errors propagate.
		/// </summary>
		private bool FTSCatalogTableExists(string psCatalogName, string psTableName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|FTSCatalogTableExists|START");
			bool bRes = false;

			string sSQL = " EXEC sp_help_fulltext_tables '" + EscapeSqlLiteral(psCatalogName) + "', '" + EscapeSqlLiteral(psTableName) + "' ";
			System.Data.DataTable oDT = Execute(sSQL);

			if ((oDT != null) && (oDT.Rows.Count > 0))
			{
				bRes = true;
			}

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|FTSCatalogTableExists={0}", bRes));
			return bRes;
		}

		/// <summary>
		/// Any row returned by sp_help_fulltext_columns for the table and column counts as indexed;
		/// errors propagate.
		/// </summary>
		private bool FTSCatalogTableColumnExists(string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|FTSCatalogTableColumnExists|START");
			bool bRes = false;

			string sSQL = " EXEC sp_help_fulltext_columns '" + EscapeSqlLiteral(psTableName) + "', '" + EscapeSqlLiteral(psColumnName) + "'";

			System.Data.DataTable oDT = Execute(sSQL);

			if ((oDT != null) && (oDT.Rows.Count > 0))
			{
				bRes = true;
			}

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|FTSCatalogTableColumnExists={0}", bRes));
			return bRes;
		}

		/// <summary>
		/// Creates the catalog accent-insensitive and as the database default. Brackets surround
		/// the name, so "]" is doubled. Returns true unless ExecuteNoQuery throws.
		/// </summary>
		private bool CreateFTSCatalog(string psCatalogName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CreateFTSCatalog|START");
			string sSQL = " CREATE FULLTEXT CATALOG [" + EscapeSqlIdentifier(psCatalogName) + "] WITH ACCENT_SENSITIVITY = OFF AS DEFAULT ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CreateFTSCatalog=" + psCatalogName);
			return true;
		}

		/// <summary>
		/// Drops the bracketed catalog; the call fails if an index still uses it, which is why
		/// DisableFTS drops the index first.
		/// </summary>
		private bool DeleteFTSCatalog(string psCatalogName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DeleteFTSCatalog|START");
			string sSQL = " DROP FULLTEXT CATALOG [" + EscapeSqlIdentifier(psCatalogName) + "] ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DeleteFTSCatalog=" + psCatalogName);
			return true;
		}

		/// <summary>
		/// Names the unique key index idx_ plus the table name, so table tblDoc needs an index
		/// called idx_tblDoc. Table, column and catalog names are concatenated without escaping, so
		/// callers must pass valid identifiers.
		/// </summary>
		private bool CreateFTSIndex(string psCatalogName, string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CreateFTSIndex|START");
			string sSQL = " CREATE FULLTEXT INDEX ON " + psTableName + " (" + psColumnName + ") " +
						  "KEY INDEX idx_" + psTableName + " ON " + psCatalogName + " " +
						  "WITH CHANGE_TRACKING AUTO, STOPLIST OFF";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|CreateFTSIndex=" + psCatalogName + "," + psTableName + "," + psColumnName);
			return true;
		}

		/// <summary>
		/// Drops the table's only full-text index; psCatalogName and psColumnName are used only in
		/// the log line.
		/// </summary>
		private bool DeleteFTSIndex(string psCatalogName, string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DeleteFTSIndex|START");
			string sSQL = " DROP FULLTEXT INDEX ON " + psTableName + " ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|DeleteFTSIndex=" + psCatalogName + "," + psTableName + "," + psColumnName);
			return true;
		}

		/// <summary>
		/// Enables the index first, then sets automatic change tracking on the enabled index.
		/// </summary>
		private bool EnableFTSIndex(string psTableName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTSIndex|START");
			string sSQL = " ALTER FULLTEXT INDEX ON " + psTableName + " ENABLE ";
			ExecuteNoQuery(sSQL);
			sSQL = " ALTER FULLTEXT INDEX ON " + psTableName + " SET CHANGE_TRACKING AUTO ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTSIndex=" + psTableName);
			return true;
		}

		/// <summary>
		/// Reverses EnableFTSIndex: tracking is turned off before the index is disabled.
		/// </summary>
		private bool DisableFTSIndex(string psTableName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTSIndex|START");
			string sSQL = " ALTER FULLTEXT INDEX ON " + psTableName + " SET CHANGE_TRACKING OFF ";
			ExecuteNoQuery(sSQL);
			sSQL = " ALTER FULLTEXT INDEX ON " + psTableName + " DISABLE ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|EnableFTSIndex=" + psTableName);
			return true;
		}

		/// <summary>
		/// The query filters on FTSEnabled = 1, so no matching row yields the default "0" and
		/// false.
		/// </summary>
		private bool IsFTSFlagSetForColumnInFieldList(string psColumnName)
		{
			bool bRes = false;

			//Check if column FTSEnabled = 1 in tblFieldList
			string sSQL = " SELECT FTSEnabled FROM tblFieldList WHERE tblFieldList.EntityID = 5 " +
						  "AND tblFieldList.SchemaName = '" + EscapeSqlLiteral(psColumnName) + "' AND FTSEnabled = 1";

			// Any returned value other than the text "0" counts as set.
			bRes = (ExecuteScalar(sSQL, "0") != "0");
			return bRes;

		}

		/// <summary>
		/// For values placed inside '...' literals: doubles single quotes and passes null through.
		/// </summary>
		private static string EscapeSqlLiteral(string psValue)
		{
			return (psValue == null) ? psValue : psValue.Replace("'", "''");
		}

		/// <summary>
		/// For names placed inside [...] identifiers: doubles "]" (a]b becomes a]]b) and passes
		/// null through.
		/// </summary>
		private static string EscapeSqlIdentifier(string psValue)
		{
			return (psValue == null) ? psValue : psValue.Replace("]", "]]");
		}

		/// <summary>
		/// Adds the column to the table's existing full-text index; EnableFTS calls it only when
		/// that index lacks the column.
		/// </summary>
		private bool AddToFTSCataLog(string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|AddToFTSCataLog|START");
			string sSQL = " ALTER FULLTEXT INDEX ON " + psTableName + 
						  " ADD (" + psColumnName + ") ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|AddToFTSCataLog=" + psTableName + "," + psColumnName);
			return true;
		}

		/// <summary>
		/// Removes the column from the table's full-text index, the reverse of AddToFTSCataLog.
		/// </summary>
		private bool RemoveFromFTSCataLog(string psTableName, string psColumnName)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|RemoveFromFTSCataLog|START");
			string sSQL = " ALTER FULLTEXT INDEX ON " + psTableName + 
						  " DROP (" + psColumnName + ") ";
			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|RemoveFromFTSCataLog=" + psTableName + "," + psColumnName);
			return true;
		}

		private bool ActivateDeactivateFTSCatalog(string psTableName, bool pbStatus)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|ActivateDeactivateFTSCatalog|START");
			string sSQL;
			// pbStatus true sends 'activate' and false sends 'deactivate' to sp_fulltext_table.
			sSQL = pbStatus ? " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'activate' " 
							: " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'deactivate' ";

			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|ActivateDeactivateFTSCatalog={0},{1}", psTableName, pbStatus));
			return true;
		}

		private bool PopulateFTSCatalog(string psCatalogName, FTSPoputateActionEnum peAction)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|PopulateFTSCatalog|START");
			string sSQL = string.Empty;
			// Maps each action to the matching sp_fulltext_catalog argument: start_full,
			// start_incremental, Rebuild or stop.
			switch (peAction)
			{
				case FTSPoputateActionEnum.fpaStartFull:
					sSQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'start_full' ";
					break;
				case FTSPoputateActionEnum.fpaStartIncremental:
					sSQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'start_incremental' ";
					break;
				case FTSPoputateActionEnum.fpaRebuild:
					sSQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'Rebuild' ";
					break;
				case FTSPoputateActionEnum.fpaStop:
					sSQL = " sp_fulltext_catalog '" + EscapeSqlLiteral(psCatalogName) + "', 'stop' ";
					break;
				default:
					break;
			}

			ExecuteNoQuery(sSQL);
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|PopulateFTSCatalog={0},{1}", psCatalogName, peAction));
			return true;
		}

		private bool SetFTSTracking(string psTableName, FTSTrackingActionEnum peTrackingAction)
		{
			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, "MsSqlDB|SetFTSTracking|START");
			string sSQL = string.Empty;
			switch (peTrackingAction)
			{
				// Start enables change tracking before the background index update.
				case FTSTrackingActionEnum.ftaStart:
					sSQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'start_change_tracking' ";
					ExecuteNoQuery(sSQL);
					sSQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'start_background_updateindex' ";
					ExecuteNoQuery(sSQL);
					break;
				// Stop runs in reverse order: the background update stops before change tracking;
				// ftaNone runs nothing.
				case FTSTrackingActionEnum.ftaStop:
					sSQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'stop_background_updateindex' ";
					ExecuteNoQuery(sSQL);
					sSQL = " EXEC sp_fulltext_table '" + EscapeSqlLiteral(psTableName) + "', 'stop_change_tracking' ";
					ExecuteNoQuery(sSQL);
					break;
				default:
					break;
			}

			modGeneral.Log(LogHelper.LogType.DBSQL, null, null, String.Format("MsSqlDB|SetFTSTracking={0},{1}", psTableName, peTrackingAction));
			return true;
		}

		/// <summary>
		/// Releases only the shared connection. The transaction reference and depth counter are
		/// left unchanged.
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
