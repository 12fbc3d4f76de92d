/*
 * Reads and writes process-thread rows in tblProcThreadInstance by building SQL text and running
 * it on the connection given to Init, which must be called first because every method uses it. Add
 * creates a row under a new GUID thread ID and returns that ID; Update, ChangeThreadState and
 * Delete then find rows by that ID. Thread IDs are passed through modGeneral.GetQuotedString
 * before being placed inside quotes.
 */
using WkfHelper;
using Renrato.Workflow.Common;


namespace wkfmysql
{
	public class CThreadInstanceDP : IThreadInstanceDP ,IDataSource
	{
		#region private members

		IConnection moConn;

		#endregion 

		#region public methods

		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}

		private string ParseFilter(string psQueryXML)
		{
			// Returns the text unchanged, so Load appends whatever the caller passes after the
			// table name; with the default empty string, every row is selected.
			return psQueryXML;
		}

		public bool Delete(int piwkfInstanceID,string psThreadInstanceID)
		{
			string sSQL =  "DELETE FROM tblProcThreadInstance WHERE ThreadID = '" + modGeneral.GetQuotedString(psThreadInstanceID ?? string.Empty,true) + 
				"' AND FKProcInstanceID = " + piwkfInstanceID.ToString();

			moConn.ExecuteNonQuery(sSQL);

			// Reports true whatever the affected-row count, even when no row matched.
			return true;
		}

		public bool ChangeThreadState(string psThreadInstanceID,int piState)
		{
			bool bOutResult = false;

			string sSQL =  "UPDATE tblProcThreadInstance SET " +  
				" `State` = " + piState.ToString() +  
				" WHERE ThreadID = '" + modGeneral.GetQuotedString(psThreadInstanceID ?? string.Empty,true) + "'";

			// False when no row has that thread ID.
			if(moConn.ExecuteNonQuery(sSQL)>0)
			{
				bOutResult = true;
			}
			
			return bOutResult;
		}

		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT ThreadID,FKProcInstanceID,State FROM tblProcThreadInstance ";
			sSQL = sSQL + " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQL); 
		}

		public bool Update(string psThreadInstanceID,params object[] poParams)
		{
			bool bOutResult = false;
		
			// poParams must hold the instance ID and then the state, both as boxed ints; any other
			// type fails the cast.
			int iwkfInstanceID = (int)(poParams[0]);
			int iState = (int) poParams[1];
			
			string sThreadInstanceID = "'" + modGeneral.GetQuotedString(psThreadInstanceID ?? string.Empty,true) + "'";

			string sSQL = "UPDATE tblProcThreadInstance SET " +  
				" FKProcInstanceID = " + iwkfInstanceID.ToString() + "," + 
				"State = " + iState.ToString() +  
				" WHERE ThreadID = " + sThreadInstanceID;

			if(moConn.ExecuteNonQuery(sSQL)>0)
			{
				bOutResult = true;
			}
			
			return bOutResult;
		}

		public string Add(params object[] poParams)
		{
			string sOutResult = string.Empty;
			sOutResult = "";
			
			int iwkfInstanceID = (int)(poParams[0]);
			int iState = (int) poParams[1];
			
			//Create a new ThreadID
			string sThreadInstanceID = modGeneral.GetGUID();
		 
			//Insert in DB
			string sSQL = "INSERT INTO tblProcThreadInstance  (ThreadID,FKProcInstanceID,State) VALUES " + 
				"('" + sThreadInstanceID + "'," + iwkfInstanceID.ToString() + "," + iState.ToString() + ")";
			
			if(moConn.ExecuteNonQuery(sSQL)>0)
			{
				// An empty result tells callers the insert affected no rows.
				sOutResult = sThreadInstanceID;
			}

			return sOutResult; 
		}

		#endregion
	}

}
