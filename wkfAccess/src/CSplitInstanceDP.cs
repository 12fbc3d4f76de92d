using System;
using WkfHelper;

namespace wkfAccess
{
	/// <summary>
	/// Summary description for SplitInstance.
	/// </summary>
	public class CSplitInstanceDP : ISplitInstanceDP, IDataSource
	{
		private const int STATE_OPEN = 1;
		private const int STATE_CLOSE = 2;
		IConnection moConn;

		//// <method>
		//// <name>Init</name>
		//// <desc> Provides the connection object to work with during this data source session.</desc>
		//// <param name="poConn">
		//// <type>IConnection</type>
		//// <desc>The current connection object.</desc>
		//// </param>
		//// <return_type></return_type>
		//// <body><![CDATA[
		////!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE ( Init(IConnection) ) WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}
		//// ]]></body>
		//// </method>
		private string ParseFilter(string psQueryXML)
		{
			return psQueryXML;
		}

		//// <method>
		//// <name>Delete</name>
		//// <desc>This method deletes a split instance row by the ID of the targeted row and the ID of the parent row </desc>
		//// <param name="piwkfInstanceID">
		//// <type>Integer</type>
		//// <desc>ID of the parent row</desc>
		//// </param>
		//// <param name="piSplitInstanceID">
		//// <type>Integer</type>
		//// <desc>ID of the targeted row</desc>
		//// </param>
		//// <return_type>Boolean</return_type>
		//// <body><![CDATA[
		public bool Delete(int piwkfInstanceID, int piSplitInstanceID)
		{
			string strSQL = "DELETE FROM tblProcSplitInstance WHERE SplitInstanceID = " + piSplitInstanceID.ToString() +
				" AND FKProcInstanceID = " + piwkfInstanceID.ToString();
			//Execute SQL
			moConn.ExecuteNonQuery(strSQL);
			return true;
		}
		//// ]]></body>
		//// </method>

		public bool ChangeSIState(int pSplitInstanceID, int pState)
		{
			bool bRes = false;

			// We do not count pathes. State must always be True.

			string sSQL = "UPDATE tblProcSplitInstance SET  [State] = " + pState.ToString() + " WHERE SplitInstanceID = " + pSplitInstanceID.ToString();

			int iresult = moConn.ExecuteNonQuery(sSQL);
			if (iresult > 0)
			{
				bRes = true;
			}
			return bRes;


		}

		//GetSplitForAndJoin gets the latest split instance of a And Join split 
		//// <method>
		//// <name>GetSplitForAndJoin</name>
		//// <desc>This method  gets the latest split instance of a And Join split for the given path, 
		//// which is the last split that occurs before the pPathID </desc>
		//// <param name="piPathID">
		//// <type>Integer</type>
		//// <desc> Path instance ID</desc>
		//// </param>
		//// <return_type>Iterator</return_type>
		//// <body><![CDATA[
		public IListIterator GetSplitForAndJoin(int piPathID)
		{
			string sSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID " +
				" WHERE tblProcPathInstance.PathID = " + piPathID.ToString() +
				" AND NOT EXISTS " +
				" ( SELECT * FROM tblProcPathInstance " +
				" WHERE tblProcPathInstance.FKSplitInstanceID = tblProcSplitInstance.SplitInstanceID " +
				" AND tblProcPathInstance.State = " + STATE_OPEN.ToString() +
				" )" ;

			return moConn.Execute(sSQL);
		}
		//// ]]></body>
		//// </method>

		public IListIterator GetSplitForOrJoin(int plPathID)
		{
					string sSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID " +
				" WHERE tblProcPathInstance.FKSplitInstanceID IN (SELECT FKSplitInstanceID FROM tblProcPathInstance WHERE tblProcPathInstance.PathInstanceID = " + plPathID.ToString() + ") " +
				" AND NOT EXISTS " +
				" ( SELECT * FROM tblProcPathInstance " +
				" WHERE tblProcPathInstance.FKSplitInstanceID = tblProcSplitInstance.SplitInstanceID " +
				" AND tblProcPathInstance.State = " + STATE_OPEN.ToString() +
				" )" ;
			return moConn.Execute(sSQL);
		}

		public IListIterator GetSplitForXorJoin(int piPathID)
		{
			string sSQL = " SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID " +
				" WHERE tblProcPathInstance.PathID = " + piPathID.ToString();

			return moConn.Execute(sSQL);
		}

		//// <method>
		//// <name>Load</name>
		//// <desc>This method returns all rows from the targeted table in the DB according to the given Criteria.</desc>
		//// <param name="psQueryXML">
		//// <type>String</type>
		//// <desc>Filter appended to the query</desc>
		//// </param>
		//// <return_type>Iterator</return_type>
		//// <body><![CDATA[
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT * FROM tblProcSplitInstance ";
			sSQL += " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQL);
		}
		//// ]]></body>
		//// </method>

		public IListIterator LoadSplitPathInfo(string psQueryXML = "")
		{
			string sSQL = "SELECT SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,tblProcSplitInstance.FKProcInstanceID,tblProcSplitInstance.State AS [tblProcSplitInstance_State],SplitType,PathID,FKSplitInstanceID,tblProcPathInstance.State AS [tblProcPathInstance_State] FROM tblProcSplitInstance INNER JOIN tblProcPathInstance ON tblProcSplitInstance.SplitInstanceID = tblProcPathInstance.FKSplitInstanceID ";
			sSQL += " " + ParseFilter(psQueryXML);
			return moConn.Execute(sSQL);
		}

		//// <method>
		//// <name>Update</name>
		//// <desc>This method updates an existing split instance in the DB according to the assigned values.</desc>
		//// <param name="SplitInstanceID">
		//// <type>Integer</type>
		//// <desc>ID of the targeted row</desc>
		//// </param>
		//// <param name="Params">
		//// <type>items</type>
		//// <desc>Array of Integers or strings that contain the targeted row data</desc>
		//// </param>
		//// <return_type>Boolean</return_type>
		//// <body><![CDATA[
		public bool Update(int SplitInstanceID, params object[] Params)
		{
			//!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
			bool bRes = false;
			// ParentID
			int lParentID = (int)Params[0];
			// FKThreadInstanceId
			string sFKThreadInstanceId = "'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
			// FKPathInstanceID
			int lFKPathInstanceID = (int)Params[2];
			// iwkfInstanceID
			int liwkfInstanceID = (int)Params[3];
			// State
			int lState = (int)Params[4];
			// SplitType
			int lSplitType = (int)Params[5];

			string sSQL;
			sSQL = "UPDATE tblProcSplitInstance SET  [ParentID] = " + lParentID.ToString() +
				",[FKThreadInstanceID] = " + sFKThreadInstanceId + ",[FKPathInstanceID] = " + lFKPathInstanceID.ToString() +
				",[FKProcInstanceID] = " + liwkfInstanceID.ToString() + ",[State] = " + lState.ToString() + ",[SplitType] = " + lSplitType.ToString() +
				" WHERE SplitInstanceID = " + SplitInstanceID.ToString();
			int iresult = moConn.ExecuteNonQuery(sSQL);
			if (iresult > 0)
			{
				bRes = true;
			}
			return bRes;
		}
		//// ]]></body>
		//// </method>

		//// <method>
		//// <name>Add</name>
		//// <desc>This method adds a new split instance in the DB according to the assigned values.</desc>
		//// <param name="Params">
		//// <type>items</type>
		//// <desc>Array of Integers or strings that contain the required row data</desc>
		//// </param>
		//// <return_type>Integer</return_type>
		//// <body><![CDATA[
		public int Add(params object[] Params)
		{
			//!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
			int iSplitInstanceID = 0;
			iSplitInstanceID = -1;
			// ParentID
			int lParentID = (int)Params[0];
			// FKThreadInstanceId
			string sFKThreadInstanceId = "'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
			// FKPathInstanceID
			int lFKPathInstanceID = (int)Params[2];
			// iwkfInstanceID
			int liwkfInstanceID = (int)Params[3];
			// State
			int lState = (int)Params[4];
			// SplitType
			int lSplitType = (int)Params[5];

			moConn.StartSession();
			try
			{
			iSplitInstanceID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, -15));
			string sSQL = "INSERT INTO tblProcSplitInstance" +
				"  (SplitInstanceID,ParentID,FKThreadInstanceID,FKPathInstanceID,FKProcInstanceID,[State],SplitType)" +
				" VALUES (" + iSplitInstanceID.ToString() + "," + lParentID.ToString() +
				"," + sFKThreadInstanceId + "," + lFKPathInstanceID.ToString() +
				"," + liwkfInstanceID.ToString() + "," + lState.ToString() + "," + lSplitType.ToString() + ")";
			if (moConn.ExecuteNonQuery(sSQL) == 0)
			{
				iSplitInstanceID = -1;
			}
			}
			finally
			{
				moConn.EndSession(true);
			}
			return iSplitInstanceID;
		}
		//// ]]></body>
		//// </method>

	}//end of class
}//end of namespace
