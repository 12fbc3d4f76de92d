using System;
using System.Data;
using System.Data.Common;
using Renrato.Common;
using LogHelper;
using WkfHelper;

namespace wkfAccess {
	/// <summary>Connection as maintained for an MS Access DB</summary>
	/// <remarks>Maintains the connection, builds and executes SQL commands to the backend.
	/// as per the details in the attached connection string</remarks>
	public class CConnection : IConnection, IParameterizedConnection {
		private string msConnStr = string.Empty;
		/// <summary>reference connection to the DB is maintained in this class member</summary>
		private DbConnection moConn;
		private DbTransaction moTrans;

		// a counter for if the current connection. If its " zero" it means that there are no
		//   active connections. If its more than zero, there is one or more pending active
		//   connections active.
		private int mlTransaction;

		/// <summary>Opens the connection</summary>
		private void OpenConn() {
			if (mlTransaction > 0) {
				return;
			}
			moConn = AdoFactoryManager.GetFactory("Access").CreateConnection();
			moConn.ConnectionString = msConnStr;
			moConn.Open();
		}

		/// <summary>Closes the database connection</summary>
		private void CloseConn() {
			if (moConn.State == ConnectionState.Open) {
				if (mlTransaction == 0) {
					moConn.Close();
					moConn.Dispose();
					moConn = null;
				}
			}
		}

		/// <summary> Opens the connection to the content service as per the connection
		/// parameters held in the connection string.</summary>
		/// <param name="psDBLocation">The location of the backend DB on disk</param>
		/// <param name="psPassword">The password to login to the DB</param>
		public void Init(string psDBLocation, string psPassword) {
			msConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + psDBLocation + ";"
				+ "Persist Security Info=False;Jet OLEDB:Database Password="
				+ psPassword;
		}

		/// <summary>Returns the connection string.</summary>
		/// <returns>The raw connection string allowing any caller to build their own connection model.</returns>
		public string ConnectionString() {
			return msConnStr;
		}

		/// <summary>Starts a session (a transaction) in the database </summary>
		/// <returns> </returns>
		public void StartSession() {
			if (mlTransaction == 0) {
				OpenConn();
				moTrans = moConn.BeginTransaction();
			}
			mlTransaction++;
		}

		/// <summary>Ends the transaction</summary>
		/// <param name="pbCommit">Should the processed 'commited' or 'rolledback'</param>
		public void EndSession(bool pbCommit) {
			if (mlTransaction > 1) {
				mlTransaction--;
			} else if (mlTransaction == 1) {
				mlTransaction--;
				try {
					if (pbCommit) {
						moTrans.Commit();
					} else {
						moTrans.Rollback();
					}
					moTrans.Dispose();
				} finally {
					moTrans = null;
					CloseConn();
				}
			}
		}

		/// <summary>Always reports failure.</summary>
		/// <remarks>MS Access does not have the 'login/pwd validity' check as per "sp_ExecuteSQL" model</remarks>
		/// <returns>false</returns>
		public bool TestConnection() {
			return false;
		}

		/// <summary>Executes a query and returns its rows as a list iterator.</summary>
		/// <param name="psSQL">The SQL text to be executed by the query engine</param>
		/// <returns>The rows found</returns>
		public IListIterator Execute(string psSQL) {
			IListIterator oRS = null;

			OpenConn();
			DataTable oTable = new DataTable();
			try {
				modGeneral.Log(LogType.INFO, "SQL=" + psSQL);

				DbCommand oCmd = moConn.CreateCommand();
				oCmd.CommandType = CommandType.Text;
				oCmd.CommandText = psSQL;
				oCmd.Connection = moConn;
				oCmd.Transaction = moTrans;

				var da = AdoFactoryManager.GetFactory("Access").CreateDataAdapter();
				da.SelectCommand = oCmd;
				da.Fill(oTable);
				oCmd.Dispose();
			} finally {
				CloseConn();
			}

			// create the rs that will be returned to the caller.
			var crsList = new CRSList();
			crsList.Init( oTable );
			oRS = crsList;
			modGeneral.Log(LogType.INFO, string.Format("RowsFound={0}", oRS.Count()));

			return oRS;
		}

	
		public int ExecuteNonQuery( string psQuery ) {
			modGeneral.Log( LogType.INFO, "SQL=" + psQuery );

			int lRetVal = 0;
			OpenConn();
			try {
				var oCmd = moConn.CreateCommand();
				oCmd.CommandText = psQuery;
				oCmd.CommandType = CommandType.Text;
				oCmd.Connection = moConn;
				oCmd.Transaction = moTrans;

				lRetVal = oCmd.ExecuteNonQuery();
				modGeneral.Log( LogType.INFO, string.Format( "RowsAffected={0}", lRetVal ) );
			} finally {
				CloseConn();
			}
			return lRetVal;
		}

		/// <summary>Executes a query and returns its first value as a string.</summary>
		/// <param name="psQuery"></param>
		/// <param name="psDefaultValue"></param>
		/// <returns></returns>
		public string ExecuteScalar( string psQuery, string psDefaultValue ) {
			Object oRetVal = null;
			string sRetVal = string.Empty;

			modGeneral.Log( LogType.INFO, "SQL=" + psQuery );
			OpenConn();
			try {
				var oCmd = moConn.CreateCommand();
				oCmd.CommandText = psQuery;
				oCmd.CommandType = System.Data.CommandType.Text;
				oCmd.Connection = moConn;
				oCmd.Transaction = moTrans;
				oRetVal = oCmd.ExecuteScalar();
			} finally {
				CloseConn();
			}

			if (oRetVal != null && !(oRetVal is DBNull)) {
				sRetVal = Convert.ToString(oRetVal);
			} else {
				sRetVal = psDefaultValue;
			}

			modGeneral.Log(LogType.INFO, "Result=" + sRetVal);
			return sRetVal;
		}

		// The values go to the command as positional OLE DB parameters, one per ? in the text; Jet
		// takes date parameters in whole seconds.
		private DbCommand CreateCommand(string psQuery, object[] paValues) {
			DbCommand oCmd = moConn.CreateCommand();
			oCmd.CommandText = psQuery;
			oCmd.CommandType = CommandType.Text;
			oCmd.Connection = moConn;
			oCmd.Transaction = moTrans;
			foreach (object oValue in paValues) {
				DbParameter oParam = oCmd.CreateParameter();
				if (oValue is DateTime) {
					DateTime dtValue = (DateTime)oValue;
					oParam.Value = new DateTime(dtValue.Ticks - dtValue.Ticks % TimeSpan.TicksPerSecond);
				} else {
					oParam.Value = oValue ?? DBNull.Value;
				}
				oCmd.Parameters.Add(oParam);
			}
			return oCmd;
		}

		internal IListIterator Execute(string psSQL, params object[] paValues) {
			OpenConn();
			modGeneral.Log(LogType.INFO, "SQL=" + psSQL);

			DataTable oTable = new DataTable();
			try {
				var da = AdoFactoryManager.GetFactory("Access").CreateDataAdapter();
				da.SelectCommand = CreateCommand(psSQL, paValues);
				da.Fill(oTable);
			} finally {
				CloseConn();
			}

			var crsList = new CRSList();
			crsList.Init(oTable);
			modGeneral.Log(LogType.INFO, string.Format("RowsFound={0}", crsList.Count()));
			return crsList;
		}

		public int ExecuteNonQuery(string psQuery, params object[] paValues) {
			modGeneral.Log(LogType.INFO, "SQL=" + psQuery);
			OpenConn();
			int lRetVal = 0;
			try {
				lRetVal = CreateCommand(psQuery, paValues).ExecuteNonQuery();
				modGeneral.Log(LogType.INFO, string.Format("RowsAffected={0}", lRetVal));
			} finally {
				CloseConn();
			}
			return lRetVal;
		}

		public string ExecuteScalar(string psQuery, string psDefaultValue, params object[] paValues) {
			modGeneral.Log(LogType.INFO, "SQL=" + psQuery);
			OpenConn();
			object oRetVal = null;
			try {
				oRetVal = CreateCommand(psQuery, paValues).ExecuteScalar();
			} finally {
				CloseConn();
			}
			string sRetVal = (oRetVal != null && oRetVal != DBNull.Value) ? Convert.ToString(oRetVal) : psDefaultValue;
			modGeneral.Log(LogType.INFO, "Result=" + sRetVal);
			return sRetVal;
		}
	}
}
