/*
 * Reads and writes the per-instance parameter rows of tblActivityInstanceData over a
 * WkfHelper.IConnection, building each SQL statement by string concatenation. Init must be called
 * first, because every other method goes through the stored connection. Add and Update take the
 * same positional object array, turn each value into a SQL literal or NULL, and run a single
 * INSERT or UPDATE. Delete and ParameterExist act on one row or on all rows of an instance. The
 * read methods join data rows with tblActivityParamBag and tblActivityInstance, so each result row
 * carries the template definition and the instance value side by side. Load and the string
 * overload of GetActivityInstanceData build that query from query XML through ParseFilter, which
 * resolves attribute names through the cached column map from GetAttributes.
 */
using System;
using System.Data;
using System.Diagnostics;
using Renrato.Workflow.Common;

namespace wkfmssql
{
	public class CActivityInstanceDataDP : WkfHelper.ITaskParamsDP, IDataSource
	{

		/// <summary>
		/// Set only by Init; until then it is null, so any other public method throws
		/// NullReferenceException when it reaches the connection.
		/// </summary>
		private WkfHelper.IConnection moConn;
		/// <summary>
		/// Column map for the "vWorkitemParameters" entity, built on the first GetAttributes call
		/// and then reused for the life of this object.
		/// </summary>
		private CAttributes moWorkitemParametersView;
		
		public void Init(WkfHelper.IConnection poConn)
		{
			this.moConn = poConn;
		}

		/// <summary>
		/// Params layout: [0] instance id (int), [1] name, [2] value, [3] data type (int), [4]
		/// attributes (int), [5] min and [6] max (double), [7] parameter type (int), [8] task index
		/// (int), [9] lookup type code, [10] list attribute, [11] relevance (strings). The casts
		/// unbox, so a boxed long or float in an int or double slot throws InvalidCastException.
		/// Returns the new AIParameterID, or -1 when the insert affects no rows.
		/// </summary>
		public int Add(params object[] Params)
		{
			int iParameterID = 0;
			string sDecimalValue = string.Empty;
			string sTextValue = string.Empty;


			int iActivityInstanceID;
			string sParameterName;
			string sValue;
			int iDataType;
			int iAttributes;
			double dMin;
			double dMax;
			int iParameterType;
			int iTaskindex;
			string sLookupListType;
			string sListNodeValue;
			string sRelevance;

			
			// A cast or parse failure below throws before StartSession, so no session is opened
			// for bad input.
			iParameterID = -1;

			iActivityInstanceID = (int)Params[0];
			// The name becomes an N'...' Unicode literal; the same wrapping is applied to every
			// non-empty string column below.
			sParameterName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			sValue = (string)Params[2];
			iDataType = (int)Params[3];
			iAttributes = (int)Params[4];
			dMin = (double)Params[5];
			dMax = (double)Params[6];
			iParameterType = (int)Params[7];

			// A null, empty or whitespace-only value writes NULL to both TextValue and
			// NumericValue, whatever the data type.
			if (string.IsNullOrEmpty(sValue) || sValue.Trim().Length == 0)
			{
				sTextValue = "NULL";
				sDecimalValue = "NULL";
			}
			else
			{
                // Data types 1, 6, 7 and 8 go to TextValue. Any other type must parse as a double
                // under the current culture, or FormatException is thrown. Example with a
                // comma-decimal culture: "3,5" parses to 3.5, ToString gives "3,5", and Replace
                // yields the SQL literal 3.5.
                switch (iDataType)
                {
                    case 1:
                    case 6:
                    case 7:
                    case 8:

                        sTextValue = "N'" + modGeneral.GetQuotedString(sValue) + "'";
                        sDecimalValue = "NULL";
                        break;
                    default:
                        sDecimalValue = double.Parse(sValue).ToString().Replace(",", ".");
                        sTextValue = "NULL";
                        break;
                }     
			}

			iTaskindex = (int)Params[8];
			sLookupListType = (string)Params[9];
			// Slots 9 to 11 must be non-null strings, because .Length is read on them directly. An
			// empty string is stored as SQL NULL rather than as an empty literal.
			if (sLookupListType.Length > 0)
			{
				sLookupListType = "N'" + modGeneral.GetQuotedString((string)Params[9], true) + "'";
			}
			else
			{
				sLookupListType = "NULL";
			}
			sListNodeValue = (string)Params[10];
			if (sListNodeValue.Length > 0)
			{
				sListNodeValue = "N'" + modGeneral.GetQuotedString((string)Params[10], true) + "'";
			}
			else
			{
				sListNodeValue = "NULL";
			}
			sRelevance = (string)Params[11];
			if (sRelevance.Length > 0)
			{
				sRelevance = "N'" + modGeneral.GetQuotedString((string)Params[11], true) + "'";
			}
			else
			{
				sRelevance = "NULL";
			}

			// Id generation and the insert share one session, and finally makes EndSession run
			// whether GetNextID or the insert succeeds or throws.
			moConn.StartSession();
			try
			{
				// The result of GetNextID goes through Convert.ToInt32, so it must be convertible
				// to int.
				iParameterID = Convert.ToInt32(modGeneral.GetNextID(moConn, -9));
			
				// The column list and the VALUES list are matched by position. Min and Max use the
				// invariant culture, so their decimal point is always '.', matching the
				// NumericValue handling above.
				string sSql = "INSERT INTO tblActivityInstanceData " +
					" (AIParameterID,FKActivityInstanceID,ParameterName,TextValue, DataType,[Attributes],[Min],[Max],ParameterType,NumericValue,TaskIndex,LookupTypeCode,ListAttribute,Relevance) " +
					" VALUES (" + iParameterID + "," + iActivityInstanceID + "," + sParameterName + "," + sTextValue + "," + iDataType + "," + iAttributes + "," + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + iParameterType + "," + sDecimalValue + "," + iTaskindex + "," + sLookupListType + "," + sListNodeValue + "," + sRelevance + ")";

			
				// A zero row count reports -1, even though GetNextID has already produced an id.
				if (moConn.ExecuteNonQuery(sSql) == 0)
				{
					iParameterID = -1;
				}
			}
			finally
			{
				moConn.EndSession(true);
			}
			
			return iParameterID;
		}
		
		/// <summary>
		/// A piTaskID other than -1 deletes every data row of that activity instance and ignores
		/// piParameterID. With -1, only the row with that AIParameterID is deleted. Example:
		/// Delete(5, 12) clears instance 12; Delete(5, -1) removes row 5. The result is true even
		/// when nothing matched.
		/// </summary>
		public bool Delete(int piParameterID, int piTaskID)
		{
			string sSQL;

			if (piTaskID != -1)
			{			
				sSQL = "DELETE FROM tblActivityInstanceData WHERE FKActivityInstanceID = " + piTaskID;
			}
			else
			{
				sSQL = "DELETE FROM tblActivityInstanceData WHERE AIParameterID = " + piParameterID;
			}

			moConn.ExecuteNonQuery(sSQL);
			return true;
		}
		
		/// <summary>
		/// Inner joins, so a row comes back only when the data row's name matches a template
		/// parameter of its own instance's activity. The WHERE link to FKActivityInstanceID keeps
		/// out same-named data rows of other instances. An empty iterator means no match.
		/// </summary>
		public WkfHelper.IListIterator GetParameterByID(int piParameterID)
		{
			string sSQLString;

			sSQLString = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.[Value] AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
			sSQLString = sSQLString + ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.Attributes AS Attributes ";
			sSQLString = sSQLString + " FROM (tblActivityParamBag INNER JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName) ";
			sSQLString = sSQLString + " WHERE AIParameterID = " + piParameterID + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";

			return moConn.Execute(sSQLString);
		}

		/// <summary>
		/// Calls ParseFilter with pbExcludeDefaultIndex left false, so rows with TaskIndex 0 are
		/// included.
		/// </summary>
		public WkfHelper.IListIterator Load(string psQueryXML)
		{
			string sSQLString = this.ParseFilter(psQueryXML);
			return moConn.Execute(sSQLString);
		}
		
		/// <summary>
		/// The name passes through EscapeLikeExpression and then GetQuotedString before the LIKE
		/// comparison. The search is limited to rows of the given instance.
		/// </summary>
		public bool ParameterExist(string psName, int piTaskID)
		{
            string sFilter = modQueryHelper.EscapeLikeExpression(psName);

            return modQueryHelper.Exists(moConn, "tblActivityInstanceData", ("FKActivityInstanceID = " + piTaskID + " AND ParameterName LIKE N'" + modGeneral.GetQuotedString(sFilter, true) + "'"));
		
		}

		/// <summary>
		/// Uses the same Params layout and literal rules as Add, keyed by piParameterID. Unlike
		/// Add, it opens no session. Returns true only when at least one row was changed.
		/// </summary>
		public bool Update(int piParameterID, params object[] Params)
		{
			bool result = false;
			string sDecimalValue = string.Empty;
			string sTextValue = string.Empty;

			int iActivityInstanceID;
			string sParameterName;
			string sValue;
			int iDataType;
			int iAttributes;
			double dMin;
			double dMax;
			int iParameterType;
			int iTaskindex;

			string sLookupListTypeCode;
			string sListNodeValue;
			string sRelevance;

			iActivityInstanceID = (int)Params[0];
			sParameterName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			sValue = (string)Params[2];
			iDataType = (int)Params[3];
			iAttributes = (int)Params[4];
			dMin = (double)Params[5];
			dMax = (double)Params[6];
			iParameterType = (int)Params[7];

			if (string.IsNullOrEmpty(sValue) || sValue.Trim().Length == 0)
			{
				sTextValue = "NULL";
				sDecimalValue = "NULL";
			}
			else
			{
                // Same type split as Add. Changing the set of text types in one method without the
                // other makes inserts and updates store values in different columns.
                switch (iDataType)
				{
					case 1:
					case 6:
					case 7:
					case 8:
						sTextValue = "N'" + modGeneral.GetQuotedString(sValue) + "'";
						sDecimalValue = "NULL";
						break;
					default:
						sDecimalValue = double.Parse(sValue).ToString().Replace(",", ".") ;
						sTextValue = "NULL";
						break;
				}
			}

			iTaskindex = (int)Params[8];
			sLookupListTypeCode = (string)Params[9];
			if (sLookupListTypeCode.Length > 0)
			{
				sLookupListTypeCode = "N'" + modGeneral.GetQuotedString((string)Params[9], true) + "'";
			}
			else
			{
				sLookupListTypeCode = "NULL";
			}
			sListNodeValue = (string)Params[10];
			if (sListNodeValue.Length > 0)
			{
				sListNodeValue = "N'" + modGeneral.GetQuotedString((string)Params[10], true) + "'";
			}
			else
			{
				sListNodeValue = "NULL";
			}

			sRelevance = (string)Params[11];
			if (sRelevance.Length > 0)
			{
				sRelevance = "N'" + modGeneral.GetQuotedString((string)Params[11], true) + "'";
			}
			else
			{
				sRelevance = "NULL";
			}
			
			// Every column is rewritten, including FKActivityInstanceID and ParameterName, so
			// callers must pass the full set of values, not only the changed ones.
			string sSql = "UPDATE tblActivityInstanceData SET " 
				+ " FKActivityInstanceID = " + iActivityInstanceID 
				+ " ,ParameterName = " + sParameterName
				+ " ,TextValue = " + sTextValue
				+ " ,DataType = " + iDataType
				+ " ,[Attributes] = " + iAttributes
				+ " ,[Min] = " + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture)
				+ " ,[Max] = " + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture)
				+ " ,ParameterType = " + iParameterType
				+ " ,NumericValue = " + sDecimalValue 
				+ " ,TaskIndex = " + iTaskindex
				+ " ,LookupTypeCode = " + sLookupListTypeCode
				+ " ,ListAttribute = " + sListNodeValue
				+ " ,Relevance = " + sRelevance
				+ " WHERE AIParameterID = " + piParameterID;

			
			if (moConn.ExecuteNonQuery(sSql) > 0)
			{
				result = true;
			}
			return result;
		}
		
		//Get All the Activity Parameters for the specific Task Instance
		public WkfHelper.IListIterator GetParametersForTask(int piTaskID, int piTaskIndexID)
		{
			// LEFT JOINs keep template parameters that have no data row yet, with NULL data
			// columns; the IS NULL alternatives let those rows pass the instance link. A
			// piTaskIndexID of -1 means no index filter. Any other value also drops those
			// unmatched template rows, since their NULL TaskIndex never equals a number.
			string sSQLString;
			
			sSQLString =  " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.[Value] AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
			sSQLString = sSQLString + ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.Attributes AS Attributes ";
			sSQLString = sSQLString + " FROM (tblActivityParamBag LEFT JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName OR tblActivityInstanceData.ParameterName IS NULL) ";
			sSQLString = sSQLString + " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL) ";

			if (piTaskIndexID != -1)
			{
				sSQLString = sSQLString + " AND tblActivityInstanceData.TaskIndex = " + piTaskIndexID ;			
			}
			
			return moConn.Execute(sSQLString);
		}

		public WkfHelper.IListIterator LoadTaskInstanceParameters(int piActivityID, int piTaskID, int piTaskIndexID)
		{
			string sSQLString;
			// The select list is shared by both branches, and both branches produce the same
			// column names, so readers can treat template-only and instance results alike.
			sSQLString = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.[Value] AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
			
			// With piTaskID -1, only the template parameters of piActivityID are returned, with
			// NULL instance columns, and piTaskIndexID is ignored. Example: (7, -1, 2) returns the
			// template rows of activity 7.
			if (piTaskID == -1)
			{
				sSQLString = sSQLString + ",NULL AS ActivityInstanceID,NULL AS [AIParameterID], NULL AS [TextValue],NULL AS [NumericValue], NULL AS Attributes ";
				sSQLString = sSQLString + " FROM tblActivityParamBag ";
				sSQLString = sSQLString + " WHERE tblActivityParamBag.FKActivityID = " + piActivityID; 
			}
			else
			{
				sSQLString = sSQLString + ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue],tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.Attributes AS Attributes ";
				sSQLString = sSQLString + " FROM (tblActivityParamBag LEFT JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName OR tblActivityInstanceData.ParameterName IS NULL) ";
				
				// A piActivityID of -1 drops the activity filter and selects by instance alone.
				// The join is then the same as in GetParametersForTask.
				if (piActivityID == -1)
				{
					sSQLString = sSQLString + " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL)";
				}
				else
				{
					sSQLString = sSQLString + " WHERE tblActivityParamBag.FKActivityID = " + piActivityID + " AND tblActivityInstance.ActivityInstanceID = " + piTaskID + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL)";
				}
				
				if (piTaskIndexID != -1)
				{
					sSQLString = sSQLString + " AND tblActivityInstanceData.TaskIndex = " + piTaskIndexID ; 
					
				}
			}
			return moConn.Execute(sSQLString);
		}

		/// <summary>
		/// Returns raw data rows with no template join, ordered by AIParameterID.
		/// pbExcludeDefaultIndex drops rows whose TaskIndex is 0.
		/// </summary>
		public WkfHelper.IListIterator GetActivityInstanceData(int piTaskID, bool pbExcludeDefaultIndex)
		{
			string sSQLString;

			sSQLString = " SELECT AIParameterID,FKActivityInstanceID,ParameterName,TextValue,DataType,Attributes,Min,Max,ParameterType,NumericValue,TaskIndex, ";
			sSQLString = sSQLString + " LookupTypeCode,ListAttribute,Relevance,Mapping ";
			sSQLString = sSQLString + " FROM tblActivityInstanceData ";
			sSQLString = sSQLString + " WHERE FKActivityInstanceID = " + piTaskID ;
			if (pbExcludeDefaultIndex)
			{
				sSQLString = sSQLString + " AND TaskIndex != 0 ";
			}
			sSQLString = sSQLString + "ORDER BY AIParameterID ASC";
				
			return moConn.Execute(sSQLString);
		}

		public WkfHelper.IListIterator GetActivityInstanceData(string QueryXml, bool ExcludeDefaultIndex)
		{
			string sSQLString;

			// Same as Load, except the caller chooses whether TaskIndex 0 rows are excluded.
			sSQLString = this.ParseFilter(QueryXml, ExcludeDefaultIndex);

			return moConn.Execute(sSQLString);
		}

		/// <summary>
		/// Only the entity name "vWorkitemParameters" is recognized; any other name returns null.
		/// </summary>
		private CAttributes GetAttributes(string psViewName)
		{
			CAttributes oResult = null;

			if (psViewName == "vWorkitemParameters")
			{
				if (this.moWorkitemParametersView == null)
				{

					this.moWorkitemParametersView = new CAttributes();

					// Each entry pairs a table and column from ParseFilter's SQL with its name in
					// the select list, for example tblActivityParamBag.Value with TemplateValue.
					// Keep these entries in step with that SELECT, or filters and sorts on a
					// column will not line up.
					this.moWorkitemParametersView.Add("tblActivityParamBag", "ActivityParameterID", "ActivityParameterID", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "ParameterName", "ParameterName", EnumQueryDataType.dtText);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "DisplayName", "DisplayName", EnumQueryDataType.dtText);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "Value", "TemplateValue", EnumQueryDataType.dtMemo);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "DataType", "DataType", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "Attributes", "TemplateAttributes", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "Min", "Min", EnumQueryDataType.dtDouble);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "Max", "Max", EnumQueryDataType.dtDouble);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "ParameterType", "ParameterType", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "ExtendedAttributes", "ExtendedAttributes", EnumQueryDataType.dtMemo);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "CreatorType", "CreatorType", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "Mapping", "Mapping", EnumQueryDataType.dtText);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "relevance", "relevance", EnumQueryDataType.dtText);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "LookupTypeCode", "LookupTypeCode", EnumQueryDataType.dtText);
					this.moWorkitemParametersView.Add("tblActivityParamBag", "ListAttribute", "ListAttribute", EnumQueryDataType.dtText);
					this.moWorkitemParametersView.Add("tblActivityInstance", "ActivityInstanceID", "ActivityInstanceID", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityInstanceData", "AIParameterID", "AIParameterID", EnumQueryDataType.dtLong);
					this.moWorkitemParametersView.Add("tblActivityInstanceData", "TextValue", "TextValue", EnumQueryDataType.dtMemo);
					this.moWorkitemParametersView.Add("tblActivityInstanceData", "NumericValue", "NumericValue", EnumQueryDataType.dtDouble);
					this.moWorkitemParametersView.Add("tblActivityInstanceData", "Attributes", "Attributes", EnumQueryDataType.dtLong);

				}

				oResult = this.moWorkitemParametersView;
			}

			return oResult;

		}

		/// <summary>
		/// Builds a fixed inner-join SELECT and adds a WHERE clause built from the query criteria.
		/// The instance-to-data link condition is always added, followed by the optional TaskIndex
		/// != 0 condition and an ORDER BY built from the query's sort list.
		/// </summary>
		private string ParseFilter(string psQueryXML, bool pbExcludeDefaultIndex = false)
		{
			string sSQLString = string.Empty;
			string sWhereClause = string.Empty;
			string sOrderByString = string.Empty;

			CAttribute oSortAttribute = null;

			CQuery loQuery = new CQuery();
			loQuery.FromXML(psQueryXML);

			sSQLString = " SELECT tblActivityParamBag.ActivityParameterID, tblActivityParamBag.ParameterName, tblActivityParamBag.DisplayName, tblActivityParamBag.[Value] AS TemplateValue, " + 
					" tblActivityParamBag.DataType, tblActivityParamBag.Attributes AS TemplateAttributes, tblActivityParamBag.Min, tblActivityParamBag.Max, tblActivityParamBag.ParameterType, " + 
					" tblActivityParamBag.ExtendedAttributes, tblActivityParamBag.CreatorType, tblActivityParamBag.Mapping, tblActivityParamBag.relevance, tblActivityParamBag.LookupTypeCode, tblActivityParamBag.ListAttribute, " +
					" tblActivityInstance.ActivityInstanceID AS ActivityInstanceID, tblActivityInstanceData.[AIParameterID], tblActivityInstanceData.[TextValue] AS [TextValue], " + 
					" tblActivityInstanceData.[NumericValue] AS [NumericValue], tblActivityInstanceData.TaskIndex, tblActivityInstanceData.Attributes AS Attributes " +
					" FROM (tblActivityParamBag INNER JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) " +
					" INNER JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName) ";

			// Null for any entity other than vWorkitemParameters. In that case any ORDER BY entry
			// throws NullReferenceException when Item is called on it.
			CAttributes oViewAttributes = this.GetAttributes(loQuery.EntityName);
		    
			if (loQuery.Criteria != null)
			{
				CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
				// The criteria are turned into SQL text using the view map, so attribute names in
				// the XML are resolved through GetAttributes entries.
				sWhereClause = loBuilder.ToStringHashCode(loQuery.Criteria, oViewAttributes);
				
				if (sWhereClause.Trim().Length != 0)
				{
					sWhereClause = " WHERE " + sWhereClause;
				}
			}
			
			// If there are no criteria, or they produce only blanks, the link condition opens the
			// WHERE clause; otherwise it is appended with AND.
			if (string.IsNullOrEmpty(sWhereClause))
			{
				sWhereClause = " WHERE (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
			}
			else
			{
				sWhereClause = sWhereClause + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
			}
			if (pbExcludeDefaultIndex)
			{
				sWhereClause = sWhereClause + " AND tblActivityInstanceData.TaskIndex != 0";
			}


			if (loQuery.OrderBy.Count > 0)
			{
				sOrderByString = "";

				// Every entry is prefixed with a comma, which Substring(1) later drops. Example:
				// two entries give ",A.x ASC,B.y DESC", which becomes " ORDER BY  A.x ASC,B.y
				// DESC".
				foreach(COrderExpression oExpr in loQuery.OrderBy)
				{
					oSortAttribute = oViewAttributes.Item(oExpr.AttributeName);

					if (oExpr.SortOrder == EnumSortOrder.soAscending)
					{
						sOrderByString = sOrderByString + "," + oSortAttribute.EntityAlias + "." + oSortAttribute.SchemaName + " ASC";
					}
					else
					{
						sOrderByString = sOrderByString + "," + oSortAttribute.EntityAlias + "." + oSortAttribute.SchemaName + " DESC";
					}

					oSortAttribute = null;
				}
				 
				if (sOrderByString.Trim().Length != 0)
				{
					sOrderByString = " " + sOrderByString.Substring(1);
					sOrderByString = " ORDER BY " + sOrderByString;
				}
			}

			// The WHERE and ORDER BY parts are joined with spaces, so an empty sort list leaves
			// only trailing blanks.
			return sSQLString + " " + sWhereClause + " " + sOrderByString;
		}
	}
}
