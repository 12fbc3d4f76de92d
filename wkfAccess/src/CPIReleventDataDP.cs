using System;
using WkfHelper;

namespace wkfAccess
{
	/// <summary>
	/// Summary description for CPIReleventData.
	/// </summary>
	public class CPIReleventDataDP : IParameterValueDP, IDataSource
	{
		private const int ENTITYTYPE_PROCESS = 0;
		private const int ENTITYTYPE_ACTIVITY = 1;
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
		//// <desc>This method deletes a parameter row by the ID of the targeted row, or all parameter rows of the given activity instance</desc>
		//// <param name="piParameterID">
		//// <type>Integer</type>
		//// <desc>ID of the targeted row</desc>
		//// </param>
		//// <param name="piActivityInstanceID">
		//// <type>Integer</type>
		//// <desc>ID of the parent row</desc>
		//// </param>
		//// <return_type>Boolean</return_type>
		//// <body><![CDATA[
		public bool Delete(int piParameterID, int piActivityInstanceID)
		{
			string strSQL = string.Empty;

			if(piActivityInstanceID > 0)
			{
				strSQL = "DELETE FROM tblPIReleventData WHERE EntityID = " + piActivityInstanceID.ToString() + " AND EntityType = " + ENTITYTYPE_ACTIVITY.ToString() ;
			}
			else
			{
				strSQL = "DELETE FROM tblPIReleventData WHERE PIReleventDataID = " + piParameterID.ToString() ;
			}

			//Execute SQL
			moConn.ExecuteNonQuery(strSQL);
			return true;
		}
		//// ]]></body>
		//// </method>

		public IListIterator GetParameterByID(int piParameterID)
		{
			string sSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID) INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			sSQL += " WHERE PIReleventDataID = " + piParameterID.ToString();
			return moConn.Execute(sSQL);
		}

		public IListIterator GetParameterForEntity(int piProcessID)
		{
			string sSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID) INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			sSQL += " WHERE tblPIReleventData.FKProcInstanceID = " + piProcessID.ToString();
			sSQL += " ORDER BY tblPIReleventData.PIReleventDataID ASC ";
			return moConn.Execute(sSQL);
		}


		//// <method>
		//// <name>Load</name>
		//// <desc>This method returns all rows from the targeted table in the DB.</desc>
		//// <param name="psQueryXML">
		//// <type>Irrelevant</type>
		//// <desc>Its necessary for update purposes in the future</desc>
		//// </param>
		//// <return_type>Iterator</return_type>
		//// <body><![CDATA[
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID) INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			sSQL += " ORDER BY tblPIReleventData.PIReleventDataID ASC ";
			return moConn.Execute(sSQL);
		}
		//// ]]></body>
		//// </method>

		//// <method>
		//// <name>Update</name>
		//// <desc>This method updates an existing parameter row in the DB according to the assigned values.</desc>
		//// <param name="piParameterID">
		//// <type>Integer</type>
		//// <desc>ID of the targeted row</desc>
		//// </param>
		//// <param name="Params">
		//// <type>items</type>
		//// <desc>Array of Integers or strings that contain the targeted row data</desc>
		//// </param>
		//// <return_type>Boolean</return_type>
		//// <body><![CDATA[
		public bool Update(int piParameterID, params object[] Params)
		{
			//!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
			bool bRes = false;
			string numericValueInStringForQuery = string.Empty;

			int lActivityInstanceID = (int)Params[0];
			string sParameterName = "'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
			string sTextValue = (string)Params[2];
			int lDataType = (int)Params[3];
			int lAttributes = (int)Params[4];
			double dMin = (double)Params[5];
			double dMax = (double)Params[6];
			int lParameterType = (int)Params[7];

			if (string.IsNullOrEmpty(sTextValue) || sTextValue.Trim().Length == 0) {
				sTextValue = "NULL";
				numericValueInStringForQuery = "NULL";
			} else {
				if (lDataType == 1 || lDataType == 6 || lDataType == 7 || lDataType == 8) {
					sTextValue = "'" + modGeneral.GetQuotedString(sTextValue) + "'";
					numericValueInStringForQuery = "NULL";
				} else {
					numericValueInStringForQuery = double.Parse(sTextValue).ToString().Replace(",", ".");
					sTextValue = "NULL";
				}
			}

			int lTaskIndex = (int)Params[8];
			string sResourceID = (string)Params[9];
			if (sResourceID.Length > 0)
			{
				sResourceID = "'" + modGeneral.GetQuotedString(sResourceID) + "'";
			}
			else
			{
				sResourceID = "NULL";
			}

			string sResourceType = (string)Params[10];
			if (sResourceType.Length > 0)
			{
				sResourceType = "'" + modGeneral.GetQuotedString(sResourceType) + "'";
			}
			else
			{
				sResourceType = "NULL";
			}

			string sResourceName = (string)Params[11];
			if (sResourceName.Length > 0)
			{
				sResourceName = "'" + modGeneral.GetQuotedString(sResourceName) + "'";
			}
			else
			{
				sResourceName = "NULL";
			}

			int FKProcInstanceID = (int)Params[12];
			int EntityTypeToUse = (int)Params[13];

			string sSQL;
			sSQL = "UPDATE tblPIReleventData SET " +
				" FKProcInstanceID = " + FKProcInstanceID.ToString() +
				" ,ParameterName = " + sParameterName +
				" ,TextValue = " + sTextValue +
				" ,DataType = " + lDataType.ToString() +
				" ,[Attributes] = " + lAttributes.ToString() +
				" ,[Min] = " + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				" ,[Max] = " + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				" ,ParameterType = " + lParameterType.ToString() +
				" ,NumericValue = " + numericValueInStringForQuery +
				" ,EntityID = " + lActivityInstanceID.ToString() +
				" ,EntityType = " + EntityTypeToUse.ToString() +
				" ,TaskIndex = " + lTaskIndex.ToString() +
				" ,ResourceID = " + sResourceID +
				" ,ResourceType = " + sResourceType +
				" ,ResourceName = " + sResourceName +
				" WHERE PIReleventDataID = " + piParameterID.ToString();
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
		//// <desc>This method adds a new parameter row in the DB according to the assigned values.</desc>
		//// <param name="Params">
		//// <type>items</type>
		//// <desc>Array of Integers or strings that contain the required row data</desc>
		//// </param>
		//// <return_type>Integer</return_type>
		//// <body><![CDATA[
		public int Add(params object[] Params)
		{
			//!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
			
			int PIReleventDataID = 0;
			string numericValueInStringForQuery = string.Empty;

			PIReleventDataID = -1;
			int lActivityInstanceID = (int)Params[0];
			string sParameterName = "'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
			string sTextValue = (string)Params[2];
			int lDataType = (int)Params[3];
			int lAttributes = (int)Params[4];
			double dMin = (double)Params[5];
			double dMax = (double)Params[6];
			int lParameterType = (int)Params[7];

			if (string.IsNullOrEmpty(sTextValue) || sTextValue.Trim().Length == 0) {
				sTextValue = "NULL";
				numericValueInStringForQuery = "NULL";
			} else {
				if (lDataType == 1 || lDataType == 6 || lDataType == 7 || lDataType == 8) {
					sTextValue = "'" + modGeneral.GetQuotedString(sTextValue) + "'";
					numericValueInStringForQuery = "NULL";
				} else {
					numericValueInStringForQuery = double.Parse(sTextValue).ToString().Replace(",", ".");
					sTextValue = "NULL";
				}
			}


		int lTaskIndex = (int)Params[8];
		string sResourceID = (string)Params[9];
		if (sResourceID.Length > 0) {
			sResourceID = "'" + modGeneral.GetQuotedString(sResourceID) + "'";
		} else {
			sResourceID = "NULL";
		}

		string sResourceType = (string)Params[10];
		if (sResourceType.Length > 0) {
			sResourceType = "'" + modGeneral.GetQuotedString(sResourceType) + "'";
		} else {
			sResourceType = "NULL";
		}

		string sResourceName = (string)Params[11];
		if (sResourceName.Length > 0) {
			sResourceName = "'" + modGeneral.GetQuotedString(sResourceName) + "'";
		} else {
			sResourceName = "NULL";
		}

			int FKProcInstanceID = (int)Params[12];
			int EntityTypeToUse = (int)Params[13];

			moConn.StartSession();
			try
			{
				PIReleventDataID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, -21));
				string sSQL = "INSERT INTO tblPIReleventData " +
					" (PIReleventDataID,FKProcInstanceID,ParameterName,TextValue," +
					" DataType,[Attributes],[Min],[Max],ParameterType,NumericValue,EntityID," +
					" EntityType, TaskIndex, ResourceID, ResourceType, ResourceName)" +
					" VALUES (" + PIReleventDataID.ToString() + "," + FKProcInstanceID.ToString() +
					"," + sParameterName + "," + sTextValue + "," + lDataType.ToString() + "," +
					lAttributes.ToString() + "," + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
					lParameterType.ToString() + "," + numericValueInStringForQuery + "," + lActivityInstanceID.ToString() + "," +
					EntityTypeToUse.ToString() + "," + lTaskIndex.ToString() + "," + sResourceID + "," +
					sResourceType + "," + sResourceName + ")";
				if (moConn.ExecuteNonQuery(sSQL) == 0)
				{
					PIReleventDataID = -1;
				}
			}
			finally
			{
				moConn.EndSession(true);
			}

			return PIReleventDataID;
		}
		//// ]]></body>
		//// </method>
	} //end of class
}//end of namespace
