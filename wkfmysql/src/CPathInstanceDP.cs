/*
 * Persists workflow path instances in tblProcPathInstance through the IConnection set by Init. Add
 * inserts rows under new PathIDs, Update and ChangePathState rewrite them, Delete removes them,
 * and Load and GetAllOpenPathFromASplit read them. Only Add opens a connection session.
 */
using System;

using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfmysql
{
	public class CPathInstanceDP : IPathInstanceDP,IDataSource 
	{
		#region private members

		/// <summary>
		/// Path state values for tblProcPathInstance, unrelated to CMessageDP's constants of the
		/// same names.
		/// </summary>
		const int STATE_OPEN = 1;
		const int STATE_CLOSE = 2;
		IConnection moConn;

		#endregion

		#region public methods

		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}

		/// <summary>
		/// Returns the filter unchanged, so Load appends psQueryXML verbatim after the FROM clause;
		/// the empty default selects every row.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			return psQueryXML;
		}

		public bool Delete(int piwkfInstanceID,int piPathInstanceID)
		{
			string sSQL =  "DELETE FROM tblProcPathInstance WHERE PathID = " + piPathInstanceID.ToString() + 
				" AND FKProcInstanceID = " + piwkfInstanceID.ToString() + "";

			moConn.ExecuteNonQuery(sSQL);

			return true;
		}

		public bool ChangePathState(int piPathInstanceID,int piState)
		{
			bool bOutResult = false;
			string sSQL = string.Empty;

			

			// Closing succeeds only when no activity instance on this path has State AND 134217728
			// equal to 0. A single such activity leaves the path unchanged and makes the method
			// return false. Other states are set unconditionally.
			if(piState == STATE_CLOSE)
			{
				sSQL =  "UPDATE tblProcPathInstance SET " +  
					" `State` = " + piState.ToString() +  
					" WHERE PathID = " + piPathInstanceID.ToString() +
					" AND NOT EXISTS (SELECT 1 FROM tblActivityInstance WHERE FKPathInstanceID = " + 
					piPathInstanceID.ToString() +
					" AND (tblActivityInstance.State & 134217728) = 0) ";
			}
			else
			{
				sSQL =  "UPDATE tblProcPathInstance SET " +  
					" `State` = " + piState.ToString() +  
					" WHERE PathID = " + piPathInstanceID.ToString();
			}


			if(moConn.ExecuteNonQuery(sSQL)>0)
			{
				bOutResult = true;
			}
			
			return bOutResult;
		}

		/// <summary>
		/// Looks up the split instance of the given path and returns every open (State 1) path of
		/// that split, including the given path if it is open.
		/// </summary>
		public IListIterator GetAllOpenPathFromASplit(int piSplitPathID)
		{
			string sSQL = " SELECT PathID,FKSplitInstanceID,FKProcInstanceID,State FROM tblProcPathInstance "
				+ " WHERE tblProcPathInstance.State = " + STATE_OPEN.ToString() + " AND tblProcPathInstance.FKSplitInstanceID IN "
				+ "(" 
				+ "  SELECT tblProcPathInstance.FKSplitInstanceID" 
				+ "  FROM tblProcPathInstance WHERE tblProcPathInstance.PathID = " + piSplitPathID.ToString()
				+ ")";
			
			return moConn.Execute(sSQL); 
		}

		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT PathID,FKSplitInstanceID,FKProcInstanceID,State FROM tblProcPathInstance ";
			sSQL = sSQL + " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQL); 
		}

		/// <summary>
		/// Takes positional boxed ints: split instance ID, workflow instance ID and state. Returns
		/// true only when a row is reported as affected.
		/// </summary>
		public bool Update(int piPathInstanceID,params object[] poParams)
		{
			bool bOutResult = false;
	
			int iSplitInstanceID = (int)(poParams[0]);
			int iwkfInstanceID = (int)(poParams[1]);
			int iState = (int) poParams[2];
	
			int iPathInstanceID = piPathInstanceID;

			string sSQL = "UPDATE tblProcPathInstance SET " +  
				" FKProcInstanceID = " + iwkfInstanceID.ToString() + "," + 
				"FKSplitInstanceID = " + iSplitInstanceID.ToString() + "," + 
				"State = " + iState.ToString() +  
				" WHERE PathID = " + iPathInstanceID.ToString();

			if(moConn.ExecuteNonQuery(sSQL)>0)
			{
				bOutResult = true;
			}
			
			return bOutResult;
		}

		/// <summary>
		/// Takes the same positional values as Update and returns the new PathID, or -1 when the
		/// insert affected no rows.
		/// </summary>
		public int Add(params object[] poParams)
		{
			int iOutPathInstanceID = 0;
			iOutPathInstanceID = -1;
			
			int iSplitInstanceID = (int)(poParams[0]);
			int iwkfInstanceID = (int)(poParams[1]);
			int iState = (int) poParams[2];
				
			
			moConn.StartSession();
			try
			{
				//Get the next ID
				iOutPathInstanceID = Int32.Parse(modGeneral.GetNextID(moConn,EnumLongIDIndexes.lngPathInstanceId));
		 
				//Insert in DB
				string sSQL = "INSERT INTO tblProcPathInstance  (PathID,FKSplitInstanceID,FKProcInstanceID,`State`) VALUES " + 
					"(" + iOutPathInstanceID.ToString() + "," + iSplitInstanceID.ToString() + "," + iwkfInstanceID.ToString() + 
					"," + iState.ToString() + ")";
			
				if(moConn.ExecuteNonQuery(sSQL)==0)
				{
					iOutPathInstanceID = -1;
				} 



			}
			finally
			{
				// Runs in finally, so the session ends with true both after success and when an
				// exception propagates.
				moConn.EndSession(true);
			}
			
			return iOutPathInstanceID;
		}

		#endregion
	}

}
