/*
 * Keeps the branches (paths) of split instances in tblProcPathInstance. Each path has a state, a
 * parent split and a process instance. Init supplies the connection that every query and write
 * uses. Add creates a path with a key from GetNextID. ChangePathState opens or closes a path, and
 * GetAllOpenPathFromASplit lists the still-open siblings of a path.
 */
using System;
using WkfHelper;
namespace wkfmssql
{
	public class CPathInstanceDP: IPathInstanceDP, IDataSource
	{
		
#region IDataSource Members
		
		/// <summary>
		/// Path state values written to and compared against the State column.
		/// </summary>
		private const int STATE_OPEN = 1;
		private const int STATE_CLOSE = 2;
		
		private IConnection moConn;
		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}
		
		/// <summary>
		/// The row is removed only when both the path id and its process instance match. The result
		/// is true even if nothing was deleted.
		/// </summary>
		public bool Delete(int wkfInstanceID, int PathInstanceID)
		{
			string sSQL = "DELETE FROM tblProcPathInstance " + "WHERE PathID = " + PathInstanceID.ToString() + " " + "AND FKProcInstanceID = " + wkfInstanceID.ToString();
			moConn.ExecuteNonQuery(sSQL);
			return true;
		}
		
		public bool ChangePathState(int pPathInstanceID, int pState)
		{
			bool result = false;
			string sSQL = string.Empty;
			// Closing succeeds only if no activity instance on this path has a State outside 256,
			// 512, 1024 and 2048. Otherwise zero rows change and the method returns false.
			if (pState == STATE_CLOSE)
			{
				sSQL = "UPDATE tblProcPathInstance SET "+
					" [State] = " + pState.ToString() + 
					" WHERE PathID = " + pPathInstanceID.ToString() +
					" AND NOT EXISTS (SELECT 1 FROM tblActivityInstance WHERE " +
					" FKPathInstanceID = " + pPathInstanceID.ToString() +
					" AND tblActivityInstance.State NOT IN (256,512,1024,2048)) " ;
			}
			else
			{
				sSQL = "UPDATE tblProcPathInstance SET "+
					" [State] = " + pState.ToString() + 
					" WHERE PathID = " + pPathInstanceID.ToString();
			}
			
			// Any other state is written unconditionally, so it fails only if the PathID does not
			// exist.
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
		/// Looks up the split the given path belongs to and returns all of that split's paths whose
		/// State is open, including the given path if it is still open.
		/// </summary>
		public IListIterator GetAllOpenPathFromASplit(int plSplitPathID)
		{
			string sSQL = " SELECT PathID,FKSplitInstanceID,FKProcInstanceID,State" +
				" FROM tblProcPathInstance " +
				" WHERE tblProcPathInstance.State = " + STATE_OPEN.ToString() +
				" AND tblProcPathInstance.FKSplitInstanceID IN (" +
				" SELECT tblProcPathInstance.FKSplitInstanceID " +
				" FROM tblProcPathInstance " +
				" WHERE tblProcPathInstance.PathID = " + plSplitPathID.ToString() + ")";
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// The filter text is appended as it stands, so it must be a complete clause such as "WHERE
		/// ..."; an empty filter returns all paths.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT PathID,FKSplitInstanceID,FKProcInstanceID,State FROM " + "tblProcPathInstance ";
			sSQL += " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Params: 0 split instance id, 1 process instance id, 2 state (all int). True only if the
		/// PathID matched a row.
		/// </summary>
		public bool Update(int PathInstanceID, params object[] Params)
		{
#region "Get Parameters"
			bool result = false;
			int lFKSplitInstanceID = (int) Params[0];
			int lFKProcInstanceID = (int) Params[1];
			int lState = (int) Params[2];
			int lPathInstanceID = PathInstanceID;
#endregion
			string sSQL = "UPDATE tblProcPathInstance SET " + 
				" FKProcInstanceID = " + lFKProcInstanceID.ToString() + "," +
				"FKSplitInstanceID = " + lFKSplitInstanceID.ToString() + "," +
				"State = " + lState.ToString() +
				" WHERE PathID = " + lPathInstanceID.ToString();
			
			if (moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Params have the same layout as Update; returns the new PathID or -1.
		/// </summary>
		public int Add(params object[] Params)
		{
			int result = 0;
			result = -1;
			
#region "Get Parameters"
			
			int lFKSplitInstanceID = (int) Params[0];
			int lFKProcInstanceID = (int) Params[1];
			int lState = (int) Params[2];
#endregion
			
			moConn.StartSession();
			try
			{
				result = Convert.ToInt32(modGeneral.GetNextID(moConn, OBJECT_TYPE_ENUM.otProcPathInstance));
			
				string sSQL = "INSERT INTO tblProcPathInstance " +
					" (PathID,FKSplitInstanceID,FKProcInstanceID,[State]) VALUES (" +
					result.ToString() + "," + lFKSplitInstanceID.ToString() + "," +
					lFKProcInstanceID.ToString() + "," + lState.ToString() + ")";
			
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
		
#endregion
		
	}
}
