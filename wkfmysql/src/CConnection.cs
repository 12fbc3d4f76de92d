/*
 * Wraps a MySQL ADO.NET connection built through AdoFactoryManager and runs SQL text for the data
 * classes; Init must run first to build the connection string. Outside a session each Execute,
 * ExecuteNonQuery or ExecuteScalar call opens a fresh connection and closes it afterward.
 * StartSession and EndSession keep a nesting counter, and while it is above zero all calls reuse
 * one open connection and one ReadCommitted transaction. Query results are copied fully into a
 * DataTable and handed back as a CRSList, so they stay readable after the connection closes. Each
 * statement is logged before it runs.
 */
using System;
using Renrato.Common;
using System.Data;
using System.Data.Common;
using LogHelper;

namespace wkfmysql
{

   /// <summary>
   ///    CConnection Wrapper function to simplify data access
   /// </summary>
   public class CConnection : WkfHelper.IConnection
   {

      // Constants
      private const System.String DEFAULT_MYSQL_PORT = "3306";

      // Locals
      private DbConnection moConn;
      private System.String msConnStr = System.String.Empty;
      /// <summary>
      /// Session nesting depth: 0 means no session; each StartSession adds one, and only the
      /// EndSession that brings it from 1 to 0 commits or rolls back.
      /// </summary>
      private System.Int32 mlTransaction;
      /// <summary>
      /// Transaction of the outermost session, null outside one; every command is given it so that
      /// it joins the session's work.
      /// </summary>
      private DbTransaction moTrans;

      private System.String ConnectionString(wkflib.IDPConnector poDPConnector)
      {
         System.String sPassword = System.String.Empty;
         System.String sUserName = System.String.Empty;
         System.String sPort = System.String.Empty;
         System.String sConnStr = System.String.Empty;
         sUserName = poDPConnector.UserName;
         sPassword = poDPConnector.Password;
         // An empty Port falls back to 3306; user name and password have NUL characters trimmed
         // from both ends before being placed in the string.
         if (poDPConnector.Port.Length != 0)
         {
            sPort = poDPConnector.Port;
         } else
         {
            sPort = DEFAULT_MYSQL_PORT;
         }
         sConnStr = "Driver=RENRATO-MySQL Unicode;DATABASE=" + poDPConnector.DBName + ";SERVER=" + poDPConnector.DBLocation + ";UID=" + sUserName.Trim('\0') + ";";
         sConnStr = sConnStr + "PASSWORD=" + sPassword.Trim('\0') + ";PORT=" + sPort + ";OPTION=18475;";
         return sConnStr;
      }

      public void Init(wkflib.IDPConnector poDPConnector)
      {
         this.msConnStr = this.ConnectionString(poDPConnector);
      }

      private void OpenConn()
      {
         // Inside a session the session's open connection is reused, so every command shares the
         // session's transaction.
         if ((this.mlTransaction > 0))
         {
            return;
         }
         this.moConn = AdoFactoryManager.GetFactory("MySQL").CreateConnection();
         this.moConn.ConnectionString = this.msConnStr;
         this.moConn.Open();
      }

      private void CloseConn()
      {
         System.String sSQL = System.String.Empty;
         if ((this.moConn.State == ConnectionState.Open))
         {
            // Inside a session the connection stays open for the next statement; it is closed here
            // only once EndSession has dropped the count to 0.
            if ((this.mlTransaction == 0))
            {
               this.moConn.Close();
               this.moConn.Dispose();
               this.moConn = null;
            }
         }
      }

      System.String WkfHelper.IConnection.ConnectionString()
      {
         return this.msConnStr;
      }

      void WkfHelper.IConnection.StartSession()
      {
         // Only the outermost call opens the connection and begins the transaction; nested calls
         // just raise the count.
         if (this.mlTransaction == 0)
         {
            this.OpenConn();
            this.moTrans = this.moConn.BeginTransaction(IsolationLevel.ReadCommitted);
         }
         this.mlTransaction = this.mlTransaction + 1;
      }

      void WkfHelper.IConnection.EndSession(Boolean Commit)
      {
         // Example: after two StartSession calls the count is 2; the first EndSession lowers it to
         // 1 and ignores Commit, and the second commits or rolls back. With a count of 0 nothing
         // happens.
         if (this.mlTransaction > 1)
         {
            this.mlTransaction = this.mlTransaction - 1;
            return;
         }
         if (this.mlTransaction == 1)
         {
            // The count drops to 0 before CloseConn runs; otherwise CloseConn would leave the
            // connection open.
            this.mlTransaction = this.mlTransaction - 1;
            try
            {
               if (Commit)
               {
                  this.moTrans.Commit();
               } else
               {
                  this.moTrans.Rollback();
               }
            } finally
            {
               // The transaction is disposed and the connection closed even if Commit or Rollback
               // throws.
               this.moTrans.Dispose();
               this.moTrans = null;
               this.CloseConn();
            }
         }
      }

      Boolean WkfHelper.IConnection.TestConnection()
      {
         return false;
      }

      WkfHelper.IListIterator WkfHelper.IConnection.Execute(String psSQL)
      {
         WkfHelper.IListIterator objListIterator = null;
         this.OpenConn();
         modGeneral.Log( LogType.LOGTYP_FULL, "SQL=" + psSQL );
         DataTable oRs = new DataTable();
         try
         {
            DbCommand selectCmd = this.moConn.CreateCommand();
            selectCmd.CommandType = CommandType.Text;
            selectCmd.CommandText = psSQL;
            selectCmd.Connection = this.moConn;
            // moTrans is null outside a session, so the command then runs without an explicit
            // transaction.
            selectCmd.Transaction = this.moTrans;

            DbDataAdapter adapter = AdoFactoryManager.GetFactory("MySQL").CreateDataAdapter();
            adapter.SelectCommand = selectCmd;
            // Fill reads all rows before the finally closes the connection, so the returned list
            // never goes back to the database.
            adapter.Fill(oRs);
         } finally
         {
            this.CloseConn();
         }
         CRSList oListIterator = new CRSList();
         oListIterator.Init(oRs);
         objListIterator = oListIterator;
         modGeneral.Log( LogType.LOGTYP_FULL, String.Format("RowsFound={0}", objListIterator.Count()) );
         return objListIterator;
      }

      Int32 WkfHelper.IConnection.ExecuteNonQuery(System.String psQuery)
      {
         modGeneral.Log( LogType.LOGTYP_FULL, "SQL=" + psQuery );
         System.String sSQL = System.String.Empty;
         Int32 l = 0;
         this.OpenConn();
         try
         {
            DbCommand updateCmd = this.moConn.CreateCommand();
            updateCmd.CommandText = psQuery;
            updateCmd.CommandType = CommandType.Text;
            updateCmd.Connection = this.moConn;
            updateCmd.Transaction = this.moTrans;
            l = updateCmd.ExecuteNonQuery();
            modGeneral.Log( LogType.LOGTYP_FULL, String.Format("RowsAffected={0}", l) );
         } finally
         {
            this.CloseConn();
         }
         return l;
      }

      System.String WkfHelper.IConnection.ExecuteScalar(System.String psQuery, System.String psDefaultValue)
      {
         System.Object oResult = null;
         System.String sRetVal = System.String.Empty;
         modGeneral.Log( LogType.LOGTYP_FULL, "SQL=" + psQuery );
         this.OpenConn();
         try
         {
            DbCommand readCmd = this.moConn.CreateCommand();
            readCmd.CommandText = psQuery;
            readCmd.CommandType = CommandType.Text;
            readCmd.Connection = this.moConn;
            readCmd.Transaction = this.moTrans;
            oResult = readCmd.ExecuteScalar();
         } finally
         {
            this.CloseConn();
         }
         // A query returning no row gives null and a NULL column gives DBNull; both return
         // psDefaultValue, so a MAX over an empty table yields the default.
         if (oResult != null && oResult != System.DBNull.Value)
         {
            sRetVal = System.Convert.ToString(oResult);
         } else
         {
            sRetVal = psDefaultValue;
         }
         modGeneral.Log( LogType.LOGTYP_FULL, "Result=" + sRetVal );
         return sRetVal;
      }

      // Parameterized forms of Execute, ExecuteNonQuery and ExecuteScalar: the values are bound to
      // the statement's ? markers in order.
      private DbCommand CreateCommand(System.String psSQL, System.Object[] poParams)
      {
         // moConn must already be open; each caller runs OpenConn before building the command.
         DbCommand oCmd = this.moConn.CreateCommand();
         oCmd.CommandType = CommandType.Text;
         oCmd.CommandText = psSQL;
         oCmd.Connection = this.moConn;
         oCmd.Transaction = this.moTrans;
         foreach (System.Object oValue in poParams)
         {
            DbParameter oParam = oCmd.CreateParameter();
            // Null values are sent as DBNull so they reach the database as SQL NULL.
            oParam.Value = (oValue == null) ? System.DBNull.Value : oValue;
            oCmd.Parameters.Add(oParam);
         }
         return oCmd;
      }

      /// <summary>
      /// Same flow as the interface Execute, but the values travel as parameters and the row count
      /// is not logged.
      /// </summary>
      public WkfHelper.IListIterator Execute(System.String psSQL, params System.Object[] poParams)
      {
         this.OpenConn();
         modGeneral.Log( LogType.LOGTYP_FULL, "SQL=" + psSQL );
         DataTable oRs = new DataTable();
         try
         {
            DbDataAdapter adapter = AdoFactoryManager.GetFactory("MySQL").CreateDataAdapter();
            adapter.SelectCommand = this.CreateCommand(psSQL, poParams);
            adapter.Fill(oRs);
         } finally
         {
            this.CloseConn();
         }
         CRSList oListIterator = new CRSList();
         oListIterator.Init(oRs);
         return oListIterator;
      }

      public Int32 ExecuteNonQuery(System.String psQuery, params System.Object[] poParams)
      {
         this.OpenConn();
         modGeneral.Log( LogType.LOGTYP_FULL, "SQL=" + psQuery );
         Int32 l = 0;
         try
         {
            l = this.CreateCommand(psQuery, poParams).ExecuteNonQuery();
         } finally
         {
            this.CloseConn();
         }
         return l;
      }

      public System.String ExecuteScalar(System.String psQuery, System.String psDefaultValue, params System.Object[] poParams)
      {
         this.OpenConn();
         modGeneral.Log( LogType.LOGTYP_FULL, "SQL=" + psQuery );
         System.Object oResult = null;
         try
         {
            oResult = this.CreateCommand(psQuery, poParams).ExecuteScalar();
         } finally
         {
            this.CloseConn();
         }
         return (oResult != null && oResult != System.DBNull.Value) ? System.Convert.ToString(oResult) : psDefaultValue;
      }
   }
}
