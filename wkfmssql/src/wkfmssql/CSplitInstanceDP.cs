/*
 * Records split instances in tblProcSplitInstance. Each split fans a process instance out into
 * paths stored in tblProcPathInstance, linked back by FKSplitInstanceID. Init supplies the
 * connection. Add creates a split with a key from GetNextID, and ChangeSIState sets its state. The
 * three GetSplitFor...Join queries return the split of a finishing path joined to its path rows.
 * The AND and OR variants return rows only when none of that split's paths is still open, so an
 * empty result means the join must keep waiting.
 */
using System;
using WkfHelper;
namespace wkfmssql
{
	public class CSplitInstanceDP: ISplitInstanceDP, IDataSource
	{
		
		/// <summary>
		/// State values; only STATE_OPEN is used in the queries, to test whether a path of the
		/// split is still open.
		/// </summary>
		private const int STATE_OPEN = 1;
		private const int STATE_CLOSE = 2;
		
		private IConnection moConn;
		
		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}
		
		/// <summary>
		/// Deletes only when both the split id and its process instance match; always returns true.
		/// </summary>
		public bool Delete(int wkfInstanceID, int SplitInstanceID)
		{
			string sSQL = "DELETE FROM tblProcSplitInstance WHERE SplitInstanceID = " + SplitInstanceID.ToString() + " AND FKProcInstanceID = " + wkfInstanceID.ToString();
			moConn.ExecuteNonQuery(sSQL);
			
			return true;
		}
		
		/// <summary>
		/// Writes the state without any check on the split's paths; true only if the
		/// SplitInstanceID exists.
		/// </summary>
		public bool ChangeSIState(int pSplitInstanceID, int pState)
		{
			bool result = false;
			string sSQL = "UPDATE tblProcSplitInstance SET " +
				" [State] = " + pState.ToString() +
				" WHERE SplitInstanceID = " + pSplitInstanceID.ToString();
			
			if (moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			
			return result;
		}
		
		private string ParseFilter(string psQueryXML)
		{
			return psQueryXML;
		}
		
		/// <summary>
		/// Returns the split of the given path with that path's row, but only if no path of the
		/// split has State = STATE_OPEN. For example, with three paths of which one is still open
		/// the result is empty, and once all three are closed it has one row.
		/// </summary>
		public IListIterator GetSplitForAndJoin(int PathID)
		{
			string sSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] " +
				" FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID " +
				" WHERE tblProcPathInstance.PathID = " + PathID.ToString() +
				" AND NOT EXISTS " +
				" ( SELECT * FROM tblProcPathInstance " +
				"  WHERE tblProcPathInstance.FKSplitInstanceID = tblProcSplitInstance.SplitInstanceID " +
				"  AND tblProcPathInstance.State = " + STATE_OPEN.ToString() + " )";
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Finds the split through the paths whose PathInstanceID equals the argument. It returns
		/// one row per path of that split, and only when none of them is still open.
		/// </summary>
		public IListIterator GetSplitForOrJoin(int plPathID)
		{
			string sSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] " +
				" FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID " +
				" WHERE tblProcPathInstance.FKSplitInstanceID IN " +
				"(SELECT FKSplitInstanceID FROM tblProcPathInstance WHERE tblProcPathInstance.PathInstanceID = " + plPathID.ToString() + ") " +
				" AND NOT EXISTS " +
				" ( SELECT * FROM tblProcPathInstance " +
				"  WHERE tblProcPathInstance.FKSplitInstanceID = tblProcSplitInstance.SplitInstanceID " +
				"  AND tblProcPathInstance.State = " + STATE_OPEN.ToString() + " )";
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Returns the split of the given path with that path's row, whatever the state of its
		/// sibling paths.
		/// </summary>
		public IListIterator GetSplitForXorJoin(int PathID)
		{
			string sSQL =
				" SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] " +
				" FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID " +
				" WHERE tblProcPathInstance.PathID = " + PathID.ToString();
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// The filter is appended as it stands and must be a complete clause; an empty filter
		/// returns every split.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT * FROM tblProcSplitInstance ";
			
			sSQL += " " + ParseFilter(psQueryXML);
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Same split-and-path columns as the join queries; each path state is aliased separately
		/// so the two State columns do not clash.
		/// </summary>
		public IListIterator LoadSplitPathInfo(string psQueryXML = "")
		{
			string sSQL = "SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] " +
				"FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID ";
			
			sSQL += " " + ParseFilter(psQueryXML);
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Params: 0 parent id (int), 1 thread instance id (string, stored as N'...' text), 2 path
		/// instance id, 3 process instance id, 4 state, 5 split type (int). True only if the
		/// SplitInstanceID matched.
		/// </summary>
		public bool Update(int SplitInstanceID, params object[] Params)
		{
#region "Get Parameters"
			bool result = false;
			int lParentID = (int) Params[0];
			string sThreadInstanceID = "N'" + modGeneral.GetQuotedString((string) Params[1], true) + "'";
			int lFKPathInstanceID = (int) Params[2];
			int lFKProcInstanceID = (int) Params[3];
			int lState = (int) Params[4];
			int lSplitType = (int) Params[5];
#endregion
			string sSQL = "UPDATE tblProcSplitInstance SET " +
				" [ParentID] = " + lParentID.ToString() +
				",[FKThreadInstanceID] = " + sThreadInstanceID +
				",[FKPathInstanceID] = " + lFKPathInstanceID.ToString() +
				",[FKProcInstanceID] = " + lFKProcInstanceID.ToString() +
				",[State] = " + lState.ToString() +
				",[SplitType] = " + lSplitType.ToString() +
				" WHERE SplitInstanceID = " + SplitInstanceID.ToString();
			
			if (moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Params have the same layout as Update; returns the new SplitInstanceID, or -1 if the
		/// INSERT reported no affected rows.
		/// </summary>
		public int Add(params object[] Params)
		{
			int result = 0;
			result = -1;
			
#region "Get Parameters"
			int lParentID = (int) Params[0];
			string sThreadInstanceID = "N'" + modGeneral.GetQuotedString((string) Params[1], true) + "'";
			int lFKPathInstanceID = (int) Params[2];
			int lFKProcInstanceID = (int) Params[3];
			int lState = (int) Params[4];
			int lSplitType = (int) Params[5];
#endregion
			
			moConn.StartSession();
			try
			{
				// The key is drawn from GetNextID for otProcSplitInstance inside the same session
				// as the INSERT.
				result = Convert.ToInt32(modGeneral.GetNextID(moConn, OBJECT_TYPE_ENUM.otProcSplitInstance));
			
				string sSQL = "INSERT INTO tblProcSplitInstance " +
					" (SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,FKProcInstanceID,[State],SplitType) VALUES (" +
					result.ToString() + "," + lParentID.ToString() + "," + sThreadInstanceID + "," +
					lFKPathInstanceID.ToString() + "," + lFKProcInstanceID.ToString() + "," +
					lState.ToString() + "," + lSplitType.ToString() + ")";
			
				if (moConn.ExecuteNonQuery(sSQL) == 0)
				{
					result = -1;
				}
			
			}
			finally
			{
				// The session ends with true whether or not the ID request or INSERT threw.
				moConn.EndSession(true);
			}
			
			return result;
		}
	}
}
