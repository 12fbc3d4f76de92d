/*
 * Wraps a SQL Server connection behind IConnection. Init builds a connection string once from the
 * connector settings. Each Execute, ExecuteNonQuery or ExecuteScalar call opens a connection, runs
 * one text command and closes it again. StartSession and EndSession nest through a counter: the
 * first StartSession opens the connection and begins a transaction, later calls only count, and
 * the matching last EndSession commits or rolls back and then closes. While the counter is above
 * zero, OpenConn and CloseConn do nothing, so every command in between runs on the same connection
 * and transaction. The internal overloads follow the same cycle but pass positional parameters
 * instead of literal values.
 */
using System;
using System.Data.Common;

using System.Data;
using WkfHelper;
using Renrato.Common;

namespace wkfmssql
{
    public class CConnection : IConnection
    {

        /// <summary>
        /// Filled by Init and read by OpenConn, so Init must run before any command.
        /// </summary>
        string msConnStr = string.Empty;

        /// <summary>
        /// Set by OpenConn and set back to null when CloseConn actually closes it.
        /// </summary>
        private DbConnection moConn;
        private DbTransaction moTrans = null;
        /// <summary>
        /// Depth of StartSession nesting; 0 means there is no transaction and each command gets its
        /// own connection.
        /// </summary>
        private int mlTransaction = 0;

        /// <summary>
        /// The connector's NetworkProtocol integer is cast straight to this enum, so its numbers
        /// must match the connector's values.
        /// </summary>
        enum NetworkProtocolEnum
        {
            npDefault = 0,
            npTCPIP = 1,
            npNamedPipe = 2,
            npSPXIPX = 3,
            npWinRPC = 4
        }

        /// <summary>
        /// For example, TCP/IP with an empty Port, no user name, database D and location H gives
        /// Provider=SQLOLEDB.1;Persist Security Info=False;Network Library=DBMSSOCN;Integrated
        /// Security=SSPI;Initial Catalog=D;Data Source=H,1433;
        /// </summary>
        string ConnectionString(wkflib.IDPConnector poDPConnector)
        {
            string lsConnStr = string.Empty;
            string lsUserName = string.Empty;
            string lsPassword = string.Empty;

            string lsNetwork = string.Empty;
            string lsSecurity = string.Empty;
            string lsServer = string.Empty;
            string lsPort = string.Empty;

            lsUserName = poDPConnector.UserName;
            lsPassword = poDPConnector.Password;

            // Values outside 1 to 4, including 0, fall to the default case and add no Network
            // Library entry.
            NetworkProtocolEnum UseNetwork = (NetworkProtocolEnum)poDPConnector.NetworkProtocol;

            switch (UseNetwork)//Network Types DBMSSOCN :TCP/IP Socket, DBN/IPN, DBMSSPXN :SPX/IPX, DBNMPNTW : NamedPiper
            {
                case NetworkProtocolEnum.npWinRPC:
                    lsNetwork = "Network Library=DBMSRPCN;";
                    break;
                case NetworkProtocolEnum.npTCPIP:
                    lsNetwork = "Network Library=DBMSSOCN;";
                    // Only TCP/IP appends a port to Data Source, and it uses 1433 when the
                    // connector's Port is empty.
                    if (poDPConnector.Port.Length > 0)
                        lsPort = "," + poDPConnector.Port;
                    else
                        lsPort = "," + "1433";
                    break;
                case NetworkProtocolEnum.npSPXIPX:
                    lsNetwork = "Network Library=DBMSSPXN;";
                    break;
                case NetworkProtocolEnum.npNamedPipe:
                    lsNetwork = "Network Library=DBNMPNTW;";
                    break;
                default:
                    lsNetwork = "";
                    break;
            }

            // An empty user name selects integrated Windows security; otherwise the user name and
            // password are placed in the string as given.
            if (String.IsNullOrEmpty(lsUserName))
                lsSecurity = "Integrated Security=SSPI;";
            else
                lsSecurity = "User ID=" + lsUserName + ";" + "Password=" + lsPassword + ";";

            lsServer = "Provider=SQLOLEDB.1;Persist Security Info=False;" + lsNetwork;
            lsConnStr = lsServer + lsSecurity + "Initial Catalog=" + poDPConnector.DBName + ";" + "Data Source=" + poDPConnector.DBLocation + lsPort + ";";

            return lsConnStr;
        }

        public void Init(wkflib.IDPConnector poDPConnector)
        {
            msConnStr = ConnectionString(poDPConnector);
        }


        void OpenConn()
        {
            // Inside a session, the connection opened by StartSession is reused instead of
            // creating a new one.
            if (mlTransaction > 0)
                return;

            moConn = AdoFactoryManager.GetFactory("SQLServer").CreateConnection();


            moConn.ConnectionString = msConnStr;
            moConn.Open();
        }

        void CloseConn()
        {
            // Keeps the connection open while a transaction is active; the outermost EndSession
            // calls this again once the counter is back to zero.
            if (moConn.State == System.Data.ConnectionState.Open && mlTransaction == 0)
            {
                moConn.Close();
                moConn.Dispose();
                moConn = null;
            }
        }

        #region IConnection Members

        string IConnection.ConnectionString()
        {
            return msConnStr;
        }

        void IConnection.EndSession(bool Commit)
        {

            // Inner sessions only lower the count; commit or rollback happens once, at the
            // outermost end, so an inner EndSession(false) does not roll anything back by itself.
            if (mlTransaction > 1)
            {
                mlTransaction = mlTransaction - 1;
                return;
            }

            // A call with the counter already at 0 does nothing.
            if (mlTransaction == 1)
            {
                // The counter drops before Commit or Rollback so that CloseConn in finally sees
                // zero and really closes, even if Commit throws.
                mlTransaction = mlTransaction - 1;
                try
                {
                    if (Commit)
                        moTrans.Commit();
                    else
                        moTrans.Rollback();
                    moTrans.Dispose();
                }
                finally
                {
                    moTrans = null;
                    CloseConn();
                }
            }

        }

        IListIterator IConnection.Execute(string psSQL)
        {
            IListIterator ret = null;
            DbCommand moCmd = null;
            DataTable moRS = null;
            DbDataAdapter oDA = null;
            CRSList oRSList = null;

            // Outside a session this opens a fresh connection that the finally block closes;
            // inside one it reuses the session's connection.
            OpenConn();

            modGeneral.Log(LogHelper.LogType.ltVerbose, "SQL=" + psSQL);

            try
            {
                moCmd = moConn.CreateCommand();
                moCmd.CommandType = System.Data.CommandType.Text;
                moCmd.CommandText = psSQL;
                moCmd.Connection = moConn;
                // moTrans is null outside a session, which leaves the command without a
                // transaction.
                moCmd.Transaction = moTrans;

                oDA = AdoFactoryManager.GetFactory("SQLServer").CreateDataAdapter();
                moRS = new DataTable(String.Empty);

                oDA.SelectCommand = moCmd;
                // Fill copies every row into memory, so the list built below stays usable after
                // the connection closes.
                oDA.Fill(moRS);
            }
            finally
            {
                CloseConn();
            }

            oRSList = new CRSList();
            oRSList.Init(moRS);

            ret = oRSList;

            modGeneral.Log(LogHelper.LogType.ltVerbose, String.Format("RowsFound={0}", ret.Count()));


            return ret;

        }


        int IConnection.ExecuteNonQuery(string psQuery)
        {
            modGeneral.Log(LogHelper.LogType.ltVerbose, "SQL=" + psQuery);

            int lRowsAffected = 0;

            OpenConn();

            try
            {
                DbCommand objCmd = moConn.CreateCommand();
                objCmd.CommandText = psQuery;
                objCmd.CommandType = System.Data.CommandType.Text;
                objCmd.Connection = moConn;
                objCmd.Transaction = moTrans;

                lRowsAffected = objCmd.ExecuteNonQuery();

                modGeneral.Log(LogHelper.LogType.ltVerbose, String.Format("RowsAffected={0}", lRowsAffected));
            }
            finally
            {
                CloseConn();
            }

            return lRowsAffected;
        }

        string IConnection.ExecuteScalar(string psQuery,string psDefaultValue)
        {
            object varScalar = null;
            string sResult = string.Empty;

            modGeneral.Log(LogHelper.LogType.ltVerbose, "SQL=" + psQuery);

            OpenConn();

            try
            {
                DbCommand objCmd = moConn.CreateCommand();
                objCmd.CommandText = psQuery;
                objCmd.CommandType = System.Data.CommandType.Text;
                objCmd.Connection = moConn;
                objCmd.Transaction = moTrans;

                varScalar = objCmd.ExecuteScalar();
            }
            finally
            {
                CloseConn();
            }

            // Both null (no row) and DBNull (a NULL value) yield psDefaultValue; for example, MAX
            // over an empty table returns DBNull, so the default comes back.
            if (varScalar != null && varScalar != DBNull.Value)
                sResult = Convert.ToString(varScalar);
            else
                sResult = psDefaultValue;

            modGeneral.Log(LogHelper.LogType.ltVerbose, "Result=" + sResult);

            return sResult;
        }

        void IConnection.StartSession()
        {
            // Only the outermost call opens the connection and begins the transaction; nested
            // calls just raise the counter.
            if (mlTransaction == 0)
            {
                OpenConn();
                moTrans = moConn.BeginTransaction();
            }

            mlTransaction = mlTransaction + 1;
        }

        bool IConnection.TestConnection()
        {

            return false;
        }

        #endregion

        #region Parameterised commands

        // The values go to the command as positional OLE DB parameters, one per ? in the text.
        private DbCommand CreateCommand(string psQuery, object[] paValues)
        {
            DbCommand loCmd = moConn.CreateCommand();
            loCmd.CommandText = psQuery;
            loCmd.CommandType = System.Data.CommandType.Text;
            loCmd.Connection = moConn;
            loCmd.Transaction = moTrans;
            // A null value is sent as DBNull.Value; parameters carry no names, so their order must
            // match the markers in the text.
            foreach (object loValue in paValues)
            {
                DbParameter loParam = loCmd.CreateParameter();
                loParam.Value = loValue ?? DBNull.Value;
                loCmd.Parameters.Add(loParam);
            }
            return loCmd;
        }

        /// <summary>
        /// Same open, fill and close cycle as IConnection.Execute, but the values are bound as
        /// parameters instead of being written into the text.
        /// </summary>
        internal IListIterator Execute(string psSQL, params object[] paValues)
        {
            OpenConn();
            modGeneral.Log(LogHelper.LogType.ltVerbose, "SQL=" + psSQL);

            DbDataAdapter oDA = AdoFactoryManager.GetFactory("SQLServer").CreateDataAdapter();
            DataTable moRS = new DataTable(String.Empty);
            try
            {
                oDA.SelectCommand = CreateCommand(psSQL, paValues);
                oDA.Fill(moRS);
            }
            finally
            {
                CloseConn();
            }

            CRSList oRSList = new CRSList();
            oRSList.Init(moRS);
            modGeneral.Log(LogHelper.LogType.ltVerbose, String.Format("RowsFound={0}", oRSList.Count()));
            return oRSList;
        }

        /// <summary>
        /// Parameterised counterpart of IConnection.ExecuteNonQuery, with the same session-aware
        /// open and close.
        /// </summary>
        internal int ExecuteNonQuery(string psQuery, params object[] paValues)
        {
            modGeneral.Log(LogHelper.LogType.ltVerbose, "SQL=" + psQuery);
            OpenConn();
            int lRowsAffected = 0;
            try
            {
                lRowsAffected = CreateCommand(psQuery, paValues).ExecuteNonQuery();
                modGeneral.Log(LogHelper.LogType.ltVerbose, String.Format("RowsAffected={0}", lRowsAffected));
            }
            finally
            {
                CloseConn();
            }
            return lRowsAffected;
        }

        /// <summary>
        /// Parameterised counterpart of IConnection.ExecuteScalar, with the same fallback to
        /// psDefaultValue for null or DBNull.
        /// </summary>
        internal string ExecuteScalar(string psQuery, string psDefaultValue, params object[] paValues)
        {
            modGeneral.Log(LogHelper.LogType.ltVerbose, "SQL=" + psQuery);
            OpenConn();
            object varScalar = null;
            try
            {
                varScalar = CreateCommand(psQuery, paValues).ExecuteScalar();
            }
            finally
            {
                CloseConn();
            }
            string sResult = (varScalar != null && varScalar != DBNull.Value) ? Convert.ToString(varScalar) : psDefaultValue;
            modGeneral.Log(LogHelper.LogType.ltVerbose, "Result=" + sResult);
            return sResult;
        }

        #endregion
    }
}
