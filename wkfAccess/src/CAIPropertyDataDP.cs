/*
 * Reads and writes per-instance property values in tblAIPropertyData, and on reads joins them to
 * the template rows in tblActivityPropertyBag through tblActivityInstance. Init must run first,
 * because every other method sends its SQL through the stored connection. Each query method builds
 * its SQL by string concatenation and hands back the iterator from moConn.Execute. Writes go
 * through ExecuteNonQuery. Add wraps ID allocation and the insert in one StartSession/EndSession
 * pair.
 */
using System;
using WkfHelper;

namespace wkfAccess
{
	/// <summary>
	/// Summary description for CAIProperyData.
	/// </summary>
	public class CAIPropertyDataDP : ITaskPropertyDP, IDataSource
	{
		/// <summary>
		/// Set only by Init and null until then, so calling any other member first throws a
		/// NullReferenceException.
		/// </summary>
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
			// Returns its input unchanged, so Load places the caller's text into the SQL as
			// written. That text sits right after the FROM clause and must read as SQL there,
			// since Load follows it directly with AND.
			return psQueryXML;
		}

		//// <method>
		//// <name>Delete</name>
		//// <desc>When piActivityInstanceID is positive, all properties of that activity instance are deleted; otherwise the property piPropertyID is deleted</desc>
		//// <param name="piPropertyID">
		//// <type>Integer</type>
		//// <desc>AIPropertyID</desc>
		//// </param>
		//// <param name="piActivityInstanceID">
		//// <type>Integer</type>
		//// <desc>activityInstanceID</desc>
		//// </param>
		//// <return_type>Boolean</return_type>
		//// <body><![CDATA[
		////!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE ( Delete(piPropertyID As Integer, piActivityInstanceID As Integer) ) WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
		//// Include Condition that the query should be executed for a set Activity Instance only and not for the entire set of Activity Instances
		public bool Delete(int piPropertyID, int piActivityInstanceID)
		{
			// The instance ID takes priority. Delete(7, 12) removes every row of instance 12 and
			// ignores 7, while Delete(7, 0) or Delete(7, -1) removes only row 7.
			string sSQL = string.Empty;

			if(piActivityInstanceID > 0)
			{
				sSQL = "DELETE FROM tblAIPropertyData WHERE FKActivityInstanceID = " + piActivityInstanceID.ToString();
			}
			else
			{
				sSQL = "DELETE FROM tblAIPropertyData WHERE AIPropertyID = " + piPropertyID.ToString();
			}

			//Execute SQL
			moConn.ExecuteNonQuery(sSQL);
			// Returns true whatever row count ExecuteNonQuery reports, including zero. Exceptions
			// from the call still propagate to the caller.
			return true;
		}
		//// ]]></body>
		//// </method>

		public IListIterator GetPropertiesForTask(int piTaskID)
		{
			// This select list is shared by every read query here. The template Value and
			// Attributes are aliased TemplateValue and TemplateAttributes, so the instance's own
			// Value and Attributes keep their plain column names in the result.
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
			sSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes ";
			// Both joins are INNER. A data row also matches a template when its PropertyName is
			// NULL, and the WHERE then drops data rows owned by another instance while keeping
			// rows whose FKActivityInstanceID is NULL.
			sSQL += " FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) " +
				" WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() +
				" AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL) AND tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString();
			return moConn.Execute(sSQL);
		}

		//// <method>
		//// <name>GetPropertyByID</name>
		//// <desc>This method returns a specific row from the targeted table in the DB according to the given piPropertyID.</desc>
		//// <param name="piPropertyID">
		//// <type>Integer</type>
		//// <desc>The pirmary key value of the targeted row</desc>
		//// </param>
		//// <return_type>Iterator</return_type>
		//// <body><![CDATA[
		public IListIterator GetPropertyByID(int piPropertyID)
		{
			// Uses the same column set as GetPropertiesForTask, so callers can read either result
			// with the same field names.
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
			sSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes ";
			// The instance condition ties each data row to the instance that owns it, so one
			// AIPropertyID gives one row per matching template property rather than one per
			// instance of the activity.
			sSQL += " FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) " +
				" WHERE AIPropertyID = " + piPropertyID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
			return moConn.Execute(sSQL);
		}
		//// ]]></body>
		//// </method>

		public IListIterator Load()
		{
			// An empty filter sends Load down the unfiltered branch.
			return Load("");
		}
		public IListIterator Load(string psQueryXML)
		{
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
			sSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes ";
			sSQL += " FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";

			string sFilter = ParseFilter(psQueryXML);
			// Unlike the other queries, neither branch here accepts a NULL FKActivityInstanceID.
			// Data rows without an instance never appear in Load results.
			if (string.IsNullOrEmpty(sFilter)) {
				sSQL += " WHERE  (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)";
			} else {
				// For example, the filter "WHERE tblActivityInstance.ActivityInstanceID = 5"
				// produces "... WHERE tblActivityInstance.ActivityInstanceID = 5 AND (...)".
				sSQL = sSQL + " " + sFilter + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)";
			}
			return moConn.Execute(sSQL);
		}

		public bool PropertyExist(string psName, int piTaskID)
		{
			// The name is matched with LIKE rather than =, so it passes through
			// EscapeLikeExpression first. It then goes through GetQuotedString before being
			// wrapped in single quotes.
			string sFilter = modQueryHelper.EscapeLikeExpression(psName);

			// Only rows of the given instance are checked, so the same name under another instance
			// does not count.
			return modQueryHelper.Exists(moConn, "tblAIPropertyData", "FKActivityInstanceID = " + piTaskID.ToString() + " AND PropertyName LIKE '" + modGeneral.GetQuotedString(sFilter) + "'");
		}

		//// <method>
		//// <name>Update</name>
		//// <desc>This method updates an existing property row in the DB according to the assigned values.</desc>
		//// <param name="piPropertyID">
		//// <type>Integer</type>
		//// <desc>AIPropertyID</desc>
		//// </param>
		//// <param name="Params">
		//// <type>Collection or  array of varients</type>
		//// <desc>piPropertyID , piPropertyID1,piPropertyID2,...,</desc>
		//// </param>
		//// <return_type>Boolean</return_type>
		//// <body><![CDATA[
		public bool Update(int piPropertyID, params object[] Params)
		{
			//!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
			bool bRes = false;

			// Params layout: 0 instance ID (int), 1 name, 2 value, 3 data type (int), 4 attributes
			// (int), 5 Min (double), 6 Max (double), 7 lookup type code, 8 list attribute, 9
			// relevance. The casts unbox exactly, so a boxed long where an int is expected throws
			// InvalidCastException, and fewer than ten items throws IndexOutOfRangeException.
			int lActivityInstanceID = (int)Params[0];
			string sPropertyName = "'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
			string sValue = (string)Params[2];
			// A null string in slot 2, 7, 8 or 9 throws on .Length. An empty string is stored as
			// SQL NULL rather than ''. Only Value passes the extra false argument to
			// GetQuotedString.
			if (sValue.Length > 0) {
				sValue = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
			} else {
				sValue = "NULL";
			}
			int lDataType = (int)Params[3];
			int lAttributes = (int)Params[4];
			// Slots 5 and 6 must hold boxed doubles. A boxed int such as 5 fails here, while 5.0
			// works.
			double dMin = (double)Params[5];
			double dMax = (double)Params[6];
			string sLookupTypeCode = (string)Params[7];
			if (sLookupTypeCode.Length > 0) {
				sLookupTypeCode = "'" + modGeneral.GetQuotedString(sLookupTypeCode) + "'";
			} else {
				sLookupTypeCode = "NULL";
			}
			string sListAttribute = (string)Params[8];
			if (sListAttribute.Length > 0) {
				sListAttribute = "'" + modGeneral.GetQuotedString(sListAttribute) + "'";
			} else {
				sListAttribute = "NULL";
			}
			string sRelevance = (string)Params[9];
			if (sRelevance.Length > 0) {
				sRelevance = "'" + modGeneral.GetQuotedString(sRelevance) + "'";
			} else {
				sRelevance = "NULL";
			}
			string sSQL;
			// Min and Max are formatted with the invariant culture, so 2.5 is written as 2.5.
			// Under a comma-decimal culture it would become 2,5, which SQL reads as two values.
			sSQL = "UPDATE tblAIPropertyData SET " +
				" FKActivityInstanceID = " + lActivityInstanceID.ToString() +
				" ,[PropertyName] = " + sPropertyName +
				" ,[Value] = " + sValue +
				" ,[DataType] = " + lDataType.ToString() +
				" ,[Attributes] = " + lAttributes.ToString() +
				" ,[Min] = " + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				" ,[Max] = " + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				" ,LookupTypeCode = " + sLookupTypeCode +
				" ,ListAttribute = " + sListAttribute +
				" ,Relevance = " + sRelevance +
				" WHERE AIPropertyID = " + piPropertyID.ToString();
			int iresult = moConn.ExecuteNonQuery(sSQL);
			// Returns true only when at least one row has this AIPropertyID. A missing row yields
			// false, not an exception.
			if (iresult > 0)
			{
				bRes = true;
			}

			return bRes;

		}
		//// ]]></body>
		//// </method>

		public int Add(params object[] Params)
		{
			//!!!!!!!!! WARNING !!!!!!!! DO NOT BREAK THIS INTERFACE WITHOUT MODIFY REKASOURCE TO SUPPORT THE NEW STRUCTURE
			int lAIPropertyID = 0;
			// -1 is the value returned when the insert affects no rows.
			lAIPropertyID = -1;

			// Uses the same ten-slot Params layout and the same NULL-for-empty rules as Update.
			int lActivityInstanceID = (int)Params[0];
			string sPropertyName = "'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
			string sValue = (string)Params[2];
			if (sValue.Length > 0) {
				sValue = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
			} else {
				sValue = "NULL";
			}
			int lDataType = (int)Params[3];
			int lAttributes = (int)Params[4];
			double dMin = (double)Params[5];
			double dMax = (double)Params[6];
			string sLookupTypeCode = (string)Params[7];
			if (sLookupTypeCode.Length > 0) {
				sLookupTypeCode = "'" + modGeneral.GetQuotedString(sLookupTypeCode) + "'";
			} else {
				sLookupTypeCode = "NULL";
			}
			string sListAttribute = (string)Params[8];
			if (sListAttribute.Length > 0) {
				sListAttribute = "'" + modGeneral.GetQuotedString(sListAttribute) + "'";
			} else {
				sListAttribute = "NULL";
			}
			string sRelevance = (string)Params[9];
			if (sRelevance.Length > 0) {
				sRelevance = "'" + modGeneral.GetQuotedString(sRelevance) + "'";
			} else {
				sRelevance = "NULL";
			}

			// The ID is allocated and the row inserted inside one session. On any exception the
			// session ends with false and the exception is rethrown, and on the normal path it
			// ends with true.
			moConn.StartSession();
			try
			{
			// The key comes from GetNextID on the same connection, so the INSERT supplies
			// AIPropertyID explicitly instead of relying on the database.
			lAIPropertyID = System.Convert.ToInt32(modGeneral.GetNextID(moConn, -8));
			string sSQL = "INSERT INTO tblAIPropertyData " +
				" (AIPropertyID,[FKActivityInstanceID],[PropertyName],[Value]," +
				" [DataType],[Attributes],[Min],[Max],LookupTypeCode,ListAttribute,Relevance)" +
				" VALUES (" + lAIPropertyID.ToString() + "," + lActivityInstanceID.ToString() +
				"," + sPropertyName + "," + sValue + "," + lDataType.ToString() +
				"," + lAttributes.ToString() + "," + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				"," + sLookupTypeCode + "," + sListAttribute + "," + sRelevance + ")";
			// Zero affected rows returns -1, yet the session is still ended with true below.
			if (moConn.ExecuteNonQuery(sSQL) == 0)
			{
				lAIPropertyID = -1 ;
			}

			}
			catch
			{
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
			return lAIPropertyID;

		}

		/// <summary>
		/// Produces the same column set as the other reads, so callers can handle template-only and
		/// instance results alike.
		/// </summary>
		public IListIterator LoadTaskInstanceProperties(int piActivityID, int piTaskID)
		{
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
			// With piTaskID of -1, only the activity's template rows are read, and the instance
			// columns are filled with NULL. This lists the properties before any instance exists.
			if( piTaskID == -1)
			{
				sSQL += ",NULL AS ActivityInstanceID,NULL AS [AIPropertyID], NULL AS [Value], NULL AS Attributes ";
				sSQL += " FROM tblActivityPropertyBag ";
				sSQL += " WHERE tblActivityPropertyBag.FKActivityID = " + piActivityID.ToString();
			}
			else
			{
				sSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes ";
				// Uses LEFT JOINs here, unlike the other reads. A template property with no
				// matching data row at all still comes back once with NULL data columns, because
				// the IS NULL test accepts the unmatched side.
				sSQL += " FROM (tblActivityPropertyBag LEFT JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
				// With piActivityID of -1, rows are filtered by instance alone. Otherwise both
				// must match, so (3, 12) returns nothing if instance 12 belongs to another
				// activity.
				if( piActivityID == -1)
				{
					sSQL += " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
				}
				else
				{
					sSQL += " WHERE tblActivityPropertyBag.FKActivityID = " + piActivityID.ToString() + " AND tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
				}
			}

			return moConn.Execute(sSQL);
		}

	}
}//end of namespace
