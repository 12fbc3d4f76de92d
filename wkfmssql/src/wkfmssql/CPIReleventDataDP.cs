/*
 * Stores and reads named parameter values of process instances in tblPIReleventData. Each row
 * belongs to a process instance through FKProcInstanceID and to an entity through EntityID and
 * EntityType. Init supplies the connection that every query and write uses. Reads join each row to
 * its activity instance and activity so that ActivityName comes back with it. Add and Update take
 * a fourteen-slot positional array and split the value into TextValue or NumericValue by data
 * type, leaving the other column NULL.
 */
using System;
using WkfHelper;
namespace wkfmssql
{
	public class CPIReleventDataDP: IParameterValueDP, IDataSource
	{
		
#region IDataSource Members
		
		private const int ENTITYTYPE_PROCESS = 0;
		/// <summary>
		/// The EntityType value Delete uses to find rows that belong to an activity instance.
		/// </summary>
		private const int ENTITYTYPE_ACTIVITY = 1;
		
		/// <summary>
		/// Set by Init and used by every database call below, so Init must come first.
		/// </summary>
		private IConnection moConn;
		
		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}
		
		/// <summary>
		/// A positive ActivityInstanceID removes every row whose entity is that activity instance
		/// (EntityType 1) and ignores ParameterID. Otherwise only the row with PIReleventDataID =
		/// ParameterID is removed. The result is always true.
		/// </summary>
		public bool Delete(int ParameterID, int ActivityInstanceID)
		{
			string sSQL = string.Empty;
			if (ActivityInstanceID > 0)
			{
				sSQL = "DELETE FROM tblPIReleventData " + "WHERE EntityID = " + ActivityInstanceID.ToString() + " " +  "AND EntityType = " + ENTITYTYPE_ACTIVITY.ToString();
			}
			else
			{
				sSQL = "DELETE FROM tblPIReleventData " + "WHERE PIReleventDataID = " + ParameterID.ToString();
			}
			
			moConn.ExecuteNonQuery(sSQL);
			
			return true;
		}
		
		/// <summary>
		/// Returns the text unchanged.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			return psQueryXML;
		}
		
		/// <summary>
		/// The inner joins return the row only if its EntityID names an activity instance whose
		/// activity exists; otherwise the result is empty.
		/// </summary>
		public IListIterator GetParameterByID(int ParameterID)
		{
			string sSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName" + "  FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID) INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			
			sSQL += " WHERE PIReleventDataID = " + ParameterID.ToString();
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Despite the parameter name, rows are selected by FKProcInstanceID, that is, by process
		/// instance. They come back in ascending key order, which is insertion order as long as
		/// GetNextID hands out increasing keys.
		/// </summary>
		public IListIterator GetParameterForEntity(int ProcessID)
		{
			string sSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName" + "  FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID) INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			
			sSQL += " WHERE tblPIReleventData.FKProcInstanceID = " + ProcessID.ToString();
			
			sSQL += " ORDER BY tblPIReleventData.PIReleventDataID ASC ";
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Returns every row that joins to an activity instance and activity, in ascending key
		/// order.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			string sSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName" + "  FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID) INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
			
			sSQL += " ORDER BY tblPIReleventData.PIReleventDataID ASC ";
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Params layout is: 0 entity id, 1 name, 2 value, 3 data type, 4 attributes (ints except
		/// name and value), 5 Min and 6 Max (double), 7 parameter type, 8 task index (int), 9
		/// resource id, 10 resource type, 11 resource name (strings), 12 process instance id, 13
		/// entity type (int). The value may be null; the three resource strings may not.
		/// </summary>
		public bool Update(int ParameterID, params object[] Params)
		{
#region "Get Parameters"
			bool result = false;
			string sTextValue = string.Empty;
			string sNumericValue = string.Empty;
			int lEntityId = (int) Params[0];
			string sParameterName = "N'" + modGeneral.GetQuotedString((string) Params[1],true) + "'";
			string sValue = (string) Params[2];
			int lDataType = (int) Params[3];
			int lAttributes = (int) Params[4];
			double dbMin = (double) Params[5];
			double dbMax = (double) Params[6];
			int lParameterType = (int) Params[7];
			
			// A null, empty or whitespace-only value clears both value columns to NULL.
			if (string.IsNullOrEmpty(sValue) || sValue.Trim().Length == 0)
			{
				sTextValue = "NULL";
				sNumericValue = "NULL";
			}
			else
			{
				switch (lDataType)
				{
				// Data types 1, 6, 7 and 8 are kept as Unicode text in TextValue; every other type
				// goes to NumericValue.
				case 1:
				case 6:
				case 7:
				case 8:
					sTextValue = "N'" + modGeneral.GetQuotedString(sValue) + "'";
					sNumericValue = "NULL";
					break;
				default:
					// The value is parsed and printed with the current culture, and any comma is
					// then turned into a dot for SQL. For example, in a comma-decimal culture
					// "2,5" gives 2.5, then "2,5", then "2.5". Text that does not parse throws
					// FormatException.
					sNumericValue = double.Parse(sValue).ToString().Replace(",",".");
					sTextValue = "NULL";
					break;
				}
			}
			
			int TaskIndex = (int) Params[8];
			string sResourceID = (string) Params[9];
			// An empty resource id is written as NULL; resource type and name below follow the
			// same rule.
			if (sResourceID.Length > 0)
			{
				sResourceID = "N'" + modGeneral.GetQuotedString((string) Params[9],true) + "'";
			}
			else
			{
				sResourceID = "NULL";
			}
			
			string sResourceType = (string) Params[10];
			if (sResourceType.Length > 0)
			{
				sResourceType = "N'" + modGeneral.GetQuotedString((string) Params[10],true) + "'";
			}
			else
			{
				sResourceType = "NULL";
			}
			
			string sResourceName = (string) Params[11];
			if (sResourceName.Length > 0)
			{
				sResourceName = "N'" + modGeneral.GetQuotedString((string) Params[11],true) + "'";
			}
			else
			{
				sResourceName = "NULL";
			}
			
			int lProcessID = (int) Params[12];
			int lEntityType = (int) Params[13];
#endregion
			string sSQL = "UPDATE tblPIReleventData SET " +
				" FKProcInstanceID = " + lProcessID.ToString() + 
				" ,ParameterName = " + sParameterName + 
				" ,TextValue = " + sTextValue + 
				" ,DataType = " + lDataType.ToString() + 
				" ,[Attributes] = " + lAttributes.ToString() + 
				" ,[Min] = " + dbMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
				" ,[Max] = " + dbMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
				" ,ParameterType = " + lParameterType.ToString() + 
				" ,NumericValue = " + sNumericValue + 
				" ,EntityID = " + lEntityId.ToString() + 
				" ,EntityType = " + lEntityType.ToString() + 
				" ,TaskIndex = " + TaskIndex.ToString() + 
				" ,ResourceID = " + sResourceID + 
				" ,ResourceType = " + sResourceType + 
				" ,ResourceName = " + sResourceName + 
				" WHERE PIReleventDataID = " + ParameterID.ToString();
			
			// True only when a row with this PIReleventDataID was changed.
			if (moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Params has the same layout and value rules as Update. Any cast or parse error is raised
		/// before the session starts. The result is the new PIReleventDataID, or -1 if the INSERT
		/// affected no rows.
		/// </summary>
		public int Add(params object[] Params)
		{
			int result = 0;
			string sTextValue = string.Empty;
			string sNumericValue = string.Empty;
			result = -1;
			
			
#region "Get Parameters"
			int lEntityId = (int) Params[0];
			string sParameterName = "N'" + modGeneral.GetQuotedString((string) Params[1],true) + "'";
			string sValue = (string) Params[2];
			int lDataType = (int) Params[3];
			int lAttributes = (int) Params[4];
			double dbMin = (double) Params[5];
			double dbMax = (double) Params[6];
			int lParameterType = (int) Params[7];
			
			if (string.IsNullOrEmpty(sValue) || sValue.Trim().Length == 0)
			{
				sTextValue = "NULL";
				sNumericValue = "NULL";
			}
			else
			{
				switch (lDataType)
				{
				case 1:
				case 6:
				case 7:
				case 8:
					sTextValue = "N'" + modGeneral.GetQuotedString(sValue) + "'";
					sNumericValue = "NULL";
					break;
				default:
					sNumericValue = double.Parse(sValue).ToString().Replace(",",".");
					sTextValue = "NULL";
					break;
				}
				
			}
			
			int TaskIndex = (int) Params[8];
			string sResourceID = (string) Params[9];
			
			if (sResourceID.Length > 0)
			{
				sResourceID = "N'" + modGeneral.GetQuotedString((string) Params[9],true) + "'";
			}
			else
			{
				sResourceID = "NULL";
			}
			
			string sResourceType = (string) Params[10];
			if (sResourceType.Length > 0)
			{
				sResourceType = "N'" + modGeneral.GetQuotedString((string) Params[10],true) + "'";
			}
			else
			{
				sResourceType = "NULL";
			}
			string sResourceName = (string) Params[11];
			if (sResourceName.Length > 0)
			{
				sResourceName = "N'" + modGeneral.GetQuotedString((string) Params[11],true) + "'";
			}
			else
			{
				sResourceName = "NULL";
			}
			
			int lProcessID = (int) Params[12];
			int lEntityType = (int) Params[13];
#endregion
			
			// Both the ID request and the INSERT happen inside one session.
			moConn.StartSession();
			try
			{
				// The key is drawn from GetNextID for otPIReleventData and written explicitly.
				result = Convert.ToInt32(modGeneral.GetNextID(moConn, OBJECT_TYPE_ENUM.otPIReleventData));
			
				string sSQL = "INSERT INTO tblPIReleventData " + 
					" (PIReleventDataID,FKProcInstanceID,ParameterName,TextValue, DataType,[Attributes],[Min],[Max],ParameterType,NumericValue,EntityID, EntityType, TaskIndex, ResourceID, ResourceType, ResourceName) VALUES (" + 
					result.ToString() + "," + lProcessID.ToString() + "," + sParameterName + "," + sTextValue + "," + lDataType.ToString() + "," + lAttributes.ToString() + "," + dbMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dbMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lParameterType.ToString() + "," + sNumericValue + "," + lEntityId.ToString() + "," + lEntityType.ToString() + "," + TaskIndex.ToString() + "," + sResourceID + "," + sResourceType + "," + sResourceName + ")";
			
				if (moConn.ExecuteNonQuery(sSQL) == 0)
				{
					result = -1;
				}
			
			}
			finally
			{
				// The session is ended with true in every case, including when the ID request or
				// INSERT threw, and the exception then keeps propagating.
				moConn.EndSession(true);
			}
			
			return result;
		}
		
#endregion
		
	}
}
