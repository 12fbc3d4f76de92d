/*
 * Reads and writes per-instance parameter rows in tblActivityInstanceData through an IConnection
 * supplied by Init, building every statement as SQL text. Reads join those rows to the activity's
 * template parameters in tblActivityParamBag through tblActivityInstance. Data rows are matched to
 * templates by ParameterName and to instances by FKActivityInstanceID. Query-XML reads go through
 * ParseFilter, which uses the column map from GetAttributes to turn criteria and sort expressions
 * into WHERE and ORDER BY clauses. Add and Update share one positional parameter layout and one
 * rule for splitting a value between TextValue and NumericValue.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfAccess
{
	/// <summary>
	/// Init must run before any other member, since every method sends its SQL through moConn.
	/// </summary>
	public class CActivityInstanceDataDP : ITaskParamsDP, IDataSource
	{
		/// <summary>
		/// Set only by Init; every query and command in the class runs through it.
		/// </summary>
		IConnection moConn = null;
		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}
		
		/// <summary>
		/// Built on the first request and kept for the life of the instance, so later queries reuse
		/// the same map.
		/// </summary>
		CAttributes moWorkitemParametersView = null;
		/// <summary>
		/// "vWorkitemParameters" is the only recognised view name, and any other name returns null.
		/// Each entry gives the source table, the column, the name exposed to queries and the data
		/// type. For example, the Value column of tblActivityParamBag is listed under
		/// TemplateValue, matching the alias in ParseFilter's SELECT.
		/// </summary>
		private CAttributes GetAttributes(string psViewName)
		{
			CAttributes oReturnValue = null;
			
			if (psViewName == "vWorkitemParameters") {
				if (moWorkitemParametersView == null) {
					moWorkitemParametersView = new CAttributes();
					
					moWorkitemParametersView.Add("tblActivityParamBag", "ActivityParameterID", "ActivityParameterID", EnumQueryDataType.dtLong);
					moWorkitemParametersView.Add("tblActivityParamBag", "ParameterName", "ParameterName", EnumQueryDataType.dtText);
					moWorkitemParametersView.Add("tblActivityParamBag", "DisplayName", "DisplayName", EnumQueryDataType.dtText);
					moWorkitemParametersView.Add("tblActivityParamBag", "Value", "TemplateValue", EnumQueryDataType.dtMemo);
					moWorkitemParametersView.Add("tblActivityParamBag", "DataType", "DataType", EnumQueryDataType.dtLong);
					moWorkitemParametersView.Add("tblActivityParamBag", "Attributes", "TemplateAttributes", EnumQueryDataType.dtLong);
					moWorkitemParametersView.Add("tblActivityParamBag", "Min", "Min", EnumQueryDataType.dtDouble);
					moWorkitemParametersView.Add("tblActivityParamBag", "Max", "Max", EnumQueryDataType.dtDouble);
					moWorkitemParametersView.Add("tblActivityParamBag", "ParameterType", "ParameterType", EnumQueryDataType.dtLong);
					moWorkitemParametersView.Add("tblActivityParamBag", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
					moWorkitemParametersView.Add("tblActivityParamBag", "CreatorType", "CreatorType", EnumQueryDataType.dtLong);
					moWorkitemParametersView.Add("tblActivityParamBag", "Mapping", "Mapping", EnumQueryDataType.dtText);
					moWorkitemParametersView.Add("tblActivityParamBag", "relevance", "relevance", EnumQueryDataType.dtText);
					moWorkitemParametersView.Add("tblActivityParamBag", "LookupTypeCode", "LookupTypeCode", EnumQueryDataType.dtText);
					moWorkitemParametersView.Add("tblActivityParamBag", "ListAttribute", "ListAttribute", EnumQueryDataType.dtText);
					
					moWorkitemParametersView.Add("tblActivityInstance", "ActivityInstanceID", "ActivityInstanceID", EnumQueryDataType.dtLong);
					
					moWorkitemParametersView.Add("tblActivityInstanceData", "AIParameterID", "AIParameterID", EnumQueryDataType.dtLong);
					moWorkitemParametersView.Add("tblActivityInstanceData", "TextValue", "TextValue", EnumQueryDataType.dtMemo);
					moWorkitemParametersView.Add("tblActivityInstanceData", "NumericValue", "NumericValue", EnumQueryDataType.dtDouble);
					moWorkitemParametersView.Add("tblActivityInstanceData", "Attributes", "Attributes", EnumQueryDataType.dtLong);
				}
				oReturnValue = moWorkitemParametersView;
			}
			
			return oReturnValue;
		}
		
		/// <summary>
		/// Parses the query XML into a CQuery, then appends WHERE and ORDER BY clauses to a fixed
		/// SELECT. The link between instance and data row lives in WHERE rather than in the join,
		/// so it is added whether or not the query has criteria. pbExcludeDefaultIndex adds
		/// TaskIndex &lt;&gt; 0, which drops rows at index 0.
		/// </summary>
		string ParseFilter(string psQueryXML, bool pbExcludeDefaultIndex = false)
		{
			string sReturnValue = string.Empty;
			string sWhere = string.Empty;
			string sOrderBy = string.Empty;
			CAttribute oAttribute = null;
			
			CQuery oQuery = new CQuery();
			oQuery.FromXML(psQueryXML);
			
			sReturnValue = @" SELECT tblActivityParamBag.ActivityParameterID, tblActivityParamBag.ParameterName, tblActivityParamBag.DisplayName, tblActivityParamBag.[Value] AS TemplateValue,  tblActivityParamBag.DataType, tblActivityParamBag.Attributes AS TemplateAttributes, tblActivityParamBag.Min, tblActivityParamBag.Max, tblActivityParamBag.ParameterType,  tblActivityParamBag.ExtendedAttributes, tblActivityParamBag.CreatorType, tblActivityParamBag.Mapping, tblActivityParamBag.relevance, tblActivityParamBag.LookupTypeCode, tblActivityParamBag.ListAttribute,  tblActivityInstance.ActivityInstanceID AS ActivityInstanceID, tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],  tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.TaskIndex, tblActivityInstanceData.Attributes AS Attributes  FROM (tblActivityParamBag INNER JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID)  INNER JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName) ";
			// The entity name in the XML picks the attribute map that criteria and sort names are
			// resolved against.
			CAttributes moAttributes = GetAttributes(oQuery.EntityName);
			
			if (oQuery.Criteria != null) {
				CConditionToStringBuilder oCondition = new CConditionToStringBuilder();
				sWhere = oCondition.ToStringHashCode(oQuery.Criteria, moAttributes);
				
				if (sWhere.Trim().Length > 0) {
					sWhere = " WHERE " + sWhere;
				}
			}
			
			// The second join matches on parameter name only. Without this clause each instance
			// would also pair with other instances' data rows that share a name.
			if (string.IsNullOrEmpty(sWhere)) {
				sWhere = " WHERE (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
			} else {
				sWhere += " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
			}
			if (pbExcludeDefaultIndex) {
				sWhere += " AND tblActivityInstanceData.TaskIndex <> 0";
			}
			
			// Each sort expression is appended with a leading comma, and the first comma is
			// removed afterwards. For example, two expressions give ",T1.A ASC,T2.B DESC", which
			// becomes " ORDER BY  T1.A ASC,T2.B DESC".
			if (oQuery.OrderBy.Count > 0) {
				sOrderBy = "";
				foreach (COrderExpression oExpression in oQuery.OrderBy) {
					oAttribute = moAttributes.Item(oExpression.AttributeName);
					
					if (oExpression.SortOrder == EnumSortOrder.soAscending) {
						sOrderBy = sOrderBy + "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " ASC";
					} else {
						sOrderBy = sOrderBy + "," + oAttribute.EntityAlias + "." + oAttribute.SchemaName + " DESC";
					}
					
					oAttribute = null;
				}
				if (sOrderBy.Trim().Length > 0) {
					sOrderBy = " " + sOrderBy.Substring(1);
					sOrderBy = " ORDER BY " + sOrderBy;
				}
			}
			// The pieces are joined with spaces, so an empty ORDER BY leaves only trailing
			// whitespace.
			return sReturnValue + " " + sWhere + " " + sOrderBy;
		}
		
		/// <summary>
		/// Params must hold, in order: instance ID (int), name, value (strings), data type,
		/// attributes (ints), min, max (doubles), parameter type, task index (ints), then
		/// LookupTypeCode, ListAttribute and relevance (non-null strings). Each entry is cast
		/// directly, so a boxed value of another type throws InvalidCastException. Returns the new
		/// AIParameterID, or -1 when the insert affects no rows.
		/// </summary>
		public int Add(params object[] Params)
		{
			int iReturnValue = 0;
			string sValue = string.Empty;
			string sNumVal = string.Empty;
			iReturnValue = -1;
			
			int piInstanceID = (int)Params[0];
			string psName = "'" + WkfHelper.modGeneral.GetQuotedString((string)Params[1], true) + "'";
			string psValue = (string)Params[2];
			int piType = (int)Params[3];
			int piAttributes = (int)Params[4];
			double pdMin = (double)Params[5];
			double pdMax = (double)Params[6];
			int piParameterType = (int)Params[7];
			
			// A null, empty or whitespace value stores NULL in both value columns, whatever the
			// data type.
			if (string.IsNullOrEmpty(psValue) || psValue.Trim().Length == 0) {
				sValue = "NULL";
				sNumVal = "NULL";
			} else {
				// Data types 1, 6, 7 and 8 store the value quoted in TextValue. Any other type
				// parses it as a double into NumericValue, so a non-numeric value throws
				// FormatException here, before any session starts.
				switch (piType) {
					case 1:
					case 6:
					case 7:
					case 8:
						sValue = "'" + WkfHelper.modGeneral.GetQuotedString(psValue, true) + "'";
						sNumVal = "NULL";
						break;
					default:
						// double.Parse and ToString use the current culture, and the replace turns
						// a comma decimal mark into a dot. For example, "2,5" parses to 2.5,
						// prints as "2,5" and is sent as 2.5. Min and Max use the invariant
						// culture instead and need no replace.
						sNumVal = double.Parse(psValue).ToString().Replace(",", ".");
						sValue = "NULL";
						break;
				}
			}
			int piTaskIndex = (int)Params[8];
			
			string LookupTypeCode = (string)Params[9];
			// An empty optional string becomes an unquoted SQL NULL rather than an empty string.
			if (LookupTypeCode.Length > 0) {
				LookupTypeCode = "'" + WkfHelper.modGeneral.GetQuotedString(LookupTypeCode, true) + "'";
			} else LookupTypeCode = "NULL";
			
			string ListAttribute = (string)Params[10];
			if (ListAttribute.Length > 0) {
				ListAttribute = "'" + WkfHelper.modGeneral.GetQuotedString(ListAttribute, true) + "'";
			} else ListAttribute = "NULL";
			
			string relevance = (string)Params[11];
			if (relevance.Length > 0) {
				relevance = "'" + WkfHelper.modGeneral.GetQuotedString(relevance, true) + "'";
			} else relevance = "NULL";
			
			
			// The session opens before the ID is taken, so GetNextID and the INSERT both run
			// inside it. The finally block ends it even when either of them throws.
			moConn.StartSession();
			
			try {
			// The ID comes from GetNextID on the same connection and is also the value returned to
			// the caller.
			iReturnValue = Convert.ToInt32(WkfHelper.modGeneral.GetNextID(moConn, -9));
			
			string strSQL = "INSERT INTO tblActivityInstanceData "
				+ " (AIParameterID,FKActivityInstanceID,ParameterName,TextValue, DataType,[Attributes],[Min],[Max],ParameterType,NumericValue,TaskIndex,LookupTypeCode,ListAttribute,Relevance)"
				+ " VALUES (" + iReturnValue.ToString() + "," + piInstanceID.ToString() + "," + psName + "," + sValue + "," + piType.ToString() + "," + piAttributes.ToString() + "," + pdMin.ToString(CultureInfo.InvariantCulture) + "," + pdMax.ToString(CultureInfo.InvariantCulture) + "," + piParameterType.ToString() + "," + sNumVal + "," + piTaskIndex.ToString() + "," + LookupTypeCode + "," + ListAttribute + "," + relevance + ")";
			
			// Zero affected rows discards the generated ID and reports -1.
			if (moConn.ExecuteNonQuery(strSQL) == 0) {
				iReturnValue = -1;
			}
			} finally {
				moConn.EndSession(true);
			}
			
			return iReturnValue;
		}
		
		/// <summary>
		/// A piTaskID other than -1 removes every data row of that instance and ignores
		/// piParameterID. A piTaskID of -1 removes only the row with that AIParameterID. Returns
		/// true whatever the number of rows deleted.
		/// </summary>
		public bool Delete(int piParameterID, int piTaskID)
		{
			string strSQL = string.Empty;
			
			if (piTaskID != -1) {
				strSQL = "DELETE FROM tblActivityInstanceData WHERE FKActivityInstanceID = " + piTaskID.ToString();
			} else {
				strSQL = "DELETE FROM tblActivityInstanceData WHERE AIParameterID = " + piParameterID.ToString();
			}
			moConn.ExecuteNonQuery(strSQL);
			
			return true;
		}
		
		/// <summary>
		/// Uses the same columns and joins as ParseFilter's SELECT, without TaskIndex, narrowed to
		/// one AIParameterID. The instance condition keeps the name-only join from pairing that row
		/// with other instances.
		/// </summary>
		public IListIterator GetParameterByID(int piParameterID)
		{
			string strSQL = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.[Value] AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
			strSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.Attributes AS Attributes ";
			strSQL += " FROM (tblActivityParamBag INNER JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName) ";
			strSQL = strSQL + " WHERE AIParameterID = " + piParameterID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
			
			return moConn.Execute(strSQL);
		}
		/// <summary>
		/// Runs ParseFilter with rows at the default index included.
		/// </summary>
		public IListIterator Load(string psQueryXML)
		{
			string strSQL = ParseFilter(psQueryXML);
			
			return moConn.Execute(strSQL);
		}
		
		/// <summary>
		/// Checks for a data row of the instance whose ParameterName matches by LIKE. The name
		/// passes through EscapeLikeExpression and then GetQuotedString before being placed in
		/// quotes.
		/// </summary>
		public bool ParameterExist(string psName, int piTaskID)
		{
			string psName2 = modQueryHelper.EscapeLikeExpression(psName);
			return modQueryHelper.Exists(moConn, "tblActivityInstanceData", "FKActivityInstanceID = " + piTaskID.ToString() + " AND ParameterName LIKE '" + WkfHelper.modGeneral.GetQuotedString(psName2, true) + "'");
		}
		
		/// <summary>
		/// Takes the same Params layout and value rules as Add. It rewrites every column of the row
		/// with AIParameterID piParameterID, including its instance and name. Returns true only if
		/// at least one row changed, and opens no session, unlike Add.
		/// </summary>
		public bool Update(int piParameterID, params object[] Params)
		{
			bool bReturnValue = false;
			
			string sValue = string.Empty;
			string sNumVal = string.Empty;
			
			int piInstanceID = (int)Params[0];
			string psName = "'" + WkfHelper.modGeneral.GetQuotedString((string)Params[1], true) + "'";
			string psValue = (string)Params[2];
			int piType = (int)Params[3];
			int piAttributes = (int)Params[4];
			double pdMin = (double)Params[5];
			double pdMax = (double)Params[6];
			int piParameterType = (int)Params[7];
			
			if (string.IsNullOrEmpty(psValue) || psValue.Trim().Length == 0) {
				sValue = "NULL";
				sNumVal = "NULL";
			} else {
				switch (piType) {
					case 1:
					case 6:
					case 7:
					case 8:
						sValue = "'" + WkfHelper.modGeneral.GetQuotedString(psValue, true) + "'";
						sNumVal = "NULL";
						break;
					default:
						sNumVal = double.Parse(psValue).ToString().Replace(",", ".");
						sValue = "NULL";
						break;
				}
			}
			int piTaskIndex = (int)Params[8];
			
			string LookupTypeCode = (string)Params[9];
			if (LookupTypeCode.Length > 0) {
				LookupTypeCode = "'" + WkfHelper.modGeneral.GetQuotedString(LookupTypeCode, true) + "'";
			} else LookupTypeCode = "NULL";
			
			string ListAttribute = (string)Params[10];
			if (ListAttribute.Length > 0) {
				ListAttribute = "'" + WkfHelper.modGeneral.GetQuotedString(ListAttribute, true) + "'";
			} else ListAttribute = "NULL";
			
			string relevance = (string)Params[11];
			if (relevance.Length > 0) {
				relevance = "'" + WkfHelper.modGeneral.GetQuotedString(relevance, true) + "'";
			} else relevance = "NULL";
			
			string strSQL = "UPDATE tblActivityInstanceData"
				+ " SET "
				+ " FKActivityInstanceID = " + piInstanceID.ToString()
				+ " ,ParameterName = " + psName
				+ " ,TextValue = " + sValue
				+ " ,DataType = " + piType.ToString()
				+ " ,[Attributes] = " + piAttributes.ToString()
				+ " ,[Min] = " + pdMin.ToString(CultureInfo.InvariantCulture)
				+ " ,[Max] = " + pdMax.ToString(CultureInfo.InvariantCulture)
				+ " ,ParameterType = " + piParameterType.ToString()
				+ " ,NumericValue = " + sNumVal
				+ " ,TaskIndex = " + piTaskIndex.ToString()
				+ " ,LookupTypeCode = " + LookupTypeCode
				+ " ,ListAttribute = " + ListAttribute
				+ " ,Relevance = " + relevance
				+ " WHERE AIParameterID = " + piParameterID.ToString();
			
			if (moConn.ExecuteNonQuery(strSQL) > 0) {
				bReturnValue = true;
			}
			
			return bReturnValue;
		}
		/// <summary>
		/// With left joins and the IS NULL tests, a template parameter for which the join finds no
		/// data row at all comes back with NULL data columns instead of being dropped.
		/// </summary>
		public IListIterator GetParametersForTask(int piTaskID, int piTaskIndexID)
		{
			string strSQL = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.[Value] AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
			strSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.Attributes AS Attributes ";
			strSQL += " FROM (tblActivityParamBag LEFT JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName OR tblActivityInstanceData.ParameterName IS NULL) ";
			strSQL = strSQL + " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL) AND tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString();
			// When an index is given, rows with a NULL TaskIndex fail the comparison, so only
			// parameters that have a data row at that index are returned.
			if (piTaskIndexID != -1) {
				strSQL = strSQL + " AND tblActivityInstanceData.TaskIndex = " + piTaskIndexID.ToString();
			}
			
			return moConn.Execute(strSQL);
		}
		
		/// <summary>
		/// A TaskID of -1 reads only the activity's template parameters, returning the instance and
		/// data columns as NULL under the same names as the other branch. Otherwise an ActivityID
		/// of -1 selects by instance alone, and any other ActivityID also requires the template to
		/// belong to that activity.
		/// </summary>
		public IListIterator LoadTaskInstanceParameters(int ActivityID, int TaskID, int TaskIndexID)
		{
			string strSQL = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.[Value] AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
			
			if (TaskID == -1) {
				strSQL += ",NULL AS ActivityInstanceID,NULL AS [AIParameterID], NULL AS [TextValue],NULL AS [NumericValue], NULL AS Attributes ";
				strSQL += " FROM tblActivityParamBag ";
				strSQL = strSQL + " WHERE tblActivityParamBag.FKActivityID = " + ActivityID.ToString();
			} else {
				strSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.Attributes AS Attributes ";
				strSQL += " FROM (tblActivityParamBag LEFT JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName OR tblActivityInstanceData.ParameterName IS NULL) ";
				if (ActivityID == -1) {
					strSQL = strSQL + " WHERE tblActivityInstance.ActivityInstanceID = " + TaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL)";
				} else {
					strSQL = strSQL + " WHERE tblActivityParamBag.FKActivityID = " + ActivityID.ToString() + " AND tblActivityInstance.ActivityInstanceID = " + TaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL)";
				}
				// As in GetParametersForTask, a given index drops template rows that have no data
				// row.
				if (TaskIndexID != -1) {
					strSQL = strSQL + " AND tblActivityInstanceData.TaskIndex = " + TaskIndexID.ToString();
				}
			}
			
			return moConn.Execute(strSQL);
		}
		
		/// <summary>
		/// Reads the raw data rows of one instance without the template join, ordered by
		/// AIParameterID. pbExcludeDefaultIndex drops rows whose TaskIndex is 0.
		/// </summary>
		public IListIterator GetActivityInstanceData(int piTaskID, bool pbExcludeDefaultIndex)
		{
			string strSQL = " SELECT AIParameterID,FKActivityInstanceID,ParameterName,TextValue,DataType,Attributes,Min,Max,ParameterType,NumericValue,TaskIndex, ";
			strSQL += " LookupTypeCode,ListAttribute,Relevance,Mapping ";
			strSQL += " FROM tblActivityInstanceData ";
			strSQL = strSQL + " WHERE FKActivityInstanceID = " + piTaskID.ToString();
			if (pbExcludeDefaultIndex) {
				strSQL += " AND TaskIndex <> 0 ";
			}
			strSQL += " ORDER BY AIParameterID ASC";
			
			return moConn.Execute(strSQL);
		}
		
		/// <summary>
		/// Query-XML form of the method above: ParseFilter builds the joined SELECT and applies the
		/// same TaskIndex 0 exclusion.
		/// </summary>
		public IListIterator GetActivityInstanceData(string QueryXml, bool ExcludeDefaultIndex)
		{
			string strSQL = ParseFilter(QueryXml, ExcludeDefaultIndex);
			return moConn.Execute(strSQL);
		}
	}
}
