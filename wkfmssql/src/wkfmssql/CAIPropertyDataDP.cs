/*
 * Reads and writes per-instance property values in tblAIPropertyData, matched to the template
 * definitions in tblActivityPropertyBag through the owning row in tblActivityInstance. Init must
 * run first, because the query and write methods send their SQL through the stored IConnection.
 * The read methods share one column list: template columns come back as TemplateValue and
 * TemplateAttributes, next to the instance's own Value and Attributes. Add and Update take the
 * same positional parameter array, turn empty strings into SQL NULL and write Min and Max in the
 * invariant culture. Add also takes its new key from modGeneral.GetNextID inside a connection
 * session.
 */
using System;
using WkfHelper;
namespace wkfmssql
{
	public class CAIPropertyDataDP: ITaskPropertyDP, IDataSource
	{
		
		
#region IDataSource Members
		
		/// <summary>
		/// Set only by Init; every other method that touches the database reads it, so calling one
		/// of them before Init dereferences null.
		/// </summary>
		private IConnection moConn;
		public void Init(IConnection poConn)
		{
			moConn = poConn;
		}
		
		/// <summary>
		/// With ActivityInstanceID above zero, every data row of that instance is removed and
		/// PropertyID is ignored. With 0 or a negative value, only the row whose AIPropertyID
		/// equals PropertyID is removed, so Delete(7, 0) deletes row 7. The result is true whatever
		/// the affected row count.
		/// </summary>
		public bool Delete(int PropertyID, int ActivityInstanceID)
		{
			string sSQL = string.Empty;
			if (ActivityInstanceID > 0)
			{
				sSQL = "DELETE FROM tblAIPropertyData " + "WHERE FKActivityInstanceID = " + ActivityInstanceID.ToString();
			}
			else
			{
				sSQL = "DELETE FROM tblAIPropertyData " + "WHERE AIPropertyID = " + PropertyID.ToString();
			}
			
			moConn.ExecuteNonQuery(sSQL);
			
			return true;
		}
		
		/// <summary>
		/// Returns its input unchanged, so whatever a caller passes as the filter is pasted into
		/// the SQL text as it stands.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			return psQueryXML;
		}
		
		/// <summary>
		/// The inner joins return only template properties of the instance's activity that have a
		/// data row for this instance, or a data row with a NULL instance or NULL name. Template
		/// properties with no stored value are left out here, unlike in LoadTaskInstanceProperties.
		/// </summary>
		public IListIterator GetPropertiesForTask(int TaskID)
		{
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping " +
			",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes " +
			" FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) " +
				" WHERE tblActivityInstance.ActivityInstanceID = " + TaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL) AND tblActivityInstance.ActivityInstanceID = " + TaskID.ToString();
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// Selects by the data row key AIPropertyID, with the same column shape as
		/// GetPropertiesForTask. The extra condition keeps only the instance that row belongs to,
		/// or rows with a NULL instance key.
		/// </summary>
		public IListIterator GetPropertyByID(int PropertyID)
		{
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping " +
			",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes " +
			" FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) " +
			" WHERE AIPropertyID = " + PropertyID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
			
			return moConn.Execute(sSQL);
		}
		
		public IListIterator Load()
		{
			return Load("");
		}
		
		/// <summary>
		/// The filter must be a full clause that starts with WHERE, because " AND (...)" is
		/// appended to it. For example, "WHERE tblActivityInstance.ActivityInstanceID = 5" becomes
		/// "... WHERE tblActivityInstance.ActivityInstanceID = 5 AND
		/// (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)".
		/// </summary>
		public IListIterator Load(string psQueryXML)
		{
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping " +
			",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes " +
			" FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
			
			string where = ParseFilter(psQueryXML);
			// Null or empty input (the parameterless Load passes "") still gets a WHERE that pairs
			// each data row with its own instance. Without it, the joins would cross every
			// instance of an activity with every other instance's data.
			if (string.IsNullOrEmpty(where))
			{
				sSQL += " WHERE  (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)";
			}
			else
			{
				sSQL += " " + where + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)";
			}
			
			return moConn.Execute(sSQL);
		}
		
		/// <summary>
		/// The name is passed through EscapeLikeExpression and GetQuotedString before being placed
		/// in an N'...' literal for a LIKE test. The check is limited to rows of the given
		/// instance, so the same name under another instance does not count.
		/// </summary>
		public bool PropertyExist(string psName, int TaskID)
		{
			string escapedExpression = modQueryHelper.EscapeLikeExpression(psName);
			
			return modQueryHelper.Exists(moConn, "tblAIPropertyData", "FKActivityInstanceID = " + TaskID.ToString() + " AND PropertyName LIKE N" + "'" + modGeneral.GetQuotedString(escapedExpression, true) + "'");
		}
		
		/// <summary>
		/// Params layout is: 0 instance id (int), 1 name, 2 value, 3 data type (int), 4 attributes
		/// (int), 5 Min and 6 Max (double), 7 lookup type code, 8 list attribute, 9 relevance
		/// (strings). Each unboxing cast needs the exact boxed type. A short array, a wrong type or
		/// a null string throws before any SQL runs.
		/// </summary>
		public bool Update(int PropertyID, params object[] Params)
		{
#region "Get Parameters"
			bool result = false;
			int lTaskId = (int) Params[0];
			string sPropertyName = "N'" + modGeneral.GetQuotedString((string) Params[1], true) + "'";
			string sValue = (string) Params[2];
			
			// An empty value is stored as SQL NULL rather than an empty string; the lookup type,
			// list attribute and relevance below follow the same rule.
			if (sValue.Length > 0)
			{
				sValue = "N'" + modGeneral.GetQuotedString(sValue, false) + "'";
			}
			else
			{
				sValue = "NULL";
			}
			
			int viType = (int) Params[3];
			int mtAtt = (int) Params[4];
			// Unboxing requires a boxed double here; a boxed int such as 0 throws
			// InvalidCastException.
			double mdbMin = (double) Params[5];
			double mdbMax = (double) Params[6];
			string mLookupType = (string) Params[7];
			if (mLookupType.Length > 0)
			{
				mLookupType = "N'" + modGeneral.GetQuotedString((string) Params[7], true) + "'";
			}
			else
			{
				mLookupType = "NULL";
			}
			
			string mListAttribute = (string) Params[8];
			if (mListAttribute.Length > 0)
			{
				mListAttribute = "N'" + modGeneral.GetQuotedString((string) Params[8], true) + "'";
			}
			else
			{
				mListAttribute = "NULL";
			}
			
			string Relevance = (string) Params[9];
			if (Relevance.Length > 0)
			{
				Relevance = "N'" + modGeneral.GetQuotedString((string) Params[9], true) + "'";
			}
			else
			{
				Relevance = "NULL";
			}
#endregion
			// Min and Max use the invariant culture so the SQL literal always has a dot separator;
			// 1.5 becomes "1.5" even where the current culture writes "1,5".
			string sSQL = "UPDATE tblAIPropertyData SET " + 
				" FKActivityInstanceID = " + lTaskId.ToString() + " ,[PropertyName] = " + sPropertyName + " ,[Value] = " + sValue + " ,[DataType] = " + viType.ToString() + " ,[Attributes] = " + mtAtt.ToString() + " ,[Min] = " + mdbMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ,[Max] = " + mdbMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ,LookupTypeCode = " + mLookupType + " ,ListAttribute = " + mListAttribute + " ,Relevance = " + Relevance + " WHERE AIPropertyID = " + PropertyID.ToString();
			
			// True only when at least one row matched AIPropertyID; an unknown PropertyID gives
			// false.
			if (moConn.ExecuteNonQuery(sSQL) > 0)
			{
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Params has the same layout and NULL rules as Update. The result is the new AIPropertyID,
		/// or -1 when the INSERT reports no affected rows.
		/// </summary>
		public int Add(params object[] Params)
		{
			int result = 0;
			result = -1;
			
#region "Get Parameters"
			
			int lTaskId = (int) Params[0];
			string sPropertyName = "N'" + modGeneral.GetQuotedString((string) Params[1], true) + "'";
			string sValue = (string) Params[2];
			if (sValue.Length > 0)
			{
				sValue = "N'" + modGeneral.GetQuotedString(sValue, false) + "'";
			}
			else
			{
				sValue = "NULL";
			}
			
			int viType = (int) Params[3];
			int mtAtt = (int) Params[4];
			double mdbMin = (double) Params[5];
			double mdbMax = (double) Params[6];
			string mLookupType = (string) Params[7];
			if (mLookupType.Length > 0)
			{
				mLookupType = "N'" + modGeneral.GetQuotedString((string) Params[7], true) + "'";
			}
			else
			{
				mLookupType = "NULL";
			}
			
			string mListAttribute = (string) Params[8];
			if (mListAttribute.Length > 0)
			{
				mListAttribute = "N'" + modGeneral.GetQuotedString((string) Params[8], true) + "'";
			}
			else
			{
				mListAttribute = "NULL";
			}
			string Relevance = (string) Params[9];
			if (Relevance.Length > 0)
			{
				Relevance = "N'" + modGeneral.GetQuotedString((string) Params[9], true) + "'";
			}
			else
			{
				Relevance = "NULL";
			}
#endregion
			
			// The ID request and the INSERT run inside one session, so the number GetNextID hands
			// out and the row that uses it are ended together.
			moConn.StartSession();
			try
			{
			
			// The new key comes from GetNextID for otAIPropertyData, not from the database, and is
			// written explicitly into AIPropertyID.
			result = Convert.ToInt32(modGeneral.GetNextID(moConn, OBJECT_TYPE_ENUM.otAIPropertyData));
			
			string sSQL = "INSERT INTO tblAIPropertyData " + 
				" (AIPropertyID,[FKActivityInstanceID],[PropertyName],[Value], [DataType],[Attributes],[Min],[Max],LookupTypeCode,ListAttribute,Relevance) VALUES (" + 
				result.ToString() + "," + lTaskId.ToString() + "," + sPropertyName + "," + sValue + "," + viType.ToString() + "," + mtAtt.ToString() + "," + mdbMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + mdbMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + mLookupType + "," + mListAttribute + "," + Relevance + ")";
			
			if (moConn.ExecuteNonQuery(sSQL) == 0)
			{
				result = -1;
			}
			
			}
			catch
			{
				// On any exception the session is ended with false and the exception is rethrown.
				// The EndSession(true) below is then skipped and no ID is returned.
				moConn.EndSession(false);
				throw;
			}
			moConn.EndSession(true);
			
			return result;
		}
		
		/// <summary>
		/// Returns one row per template property of an activity, with the instance's stored value
		/// when there is one. The column set always matches the other read methods, so callers can
		/// read every result the same way.
		/// </summary>
		public IListIterator LoadTaskInstanceProperties(int ActivityID, int TaskID)
		{
			string sSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.[PropertyName],tblActivityPropertyBag.[DisplayName],tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.[Value] AS TemplateValue,tblActivityPropertyBag.[DataType],tblActivityPropertyBag.[Attributes] AS TemplateAttributes,tblActivityPropertyBag.[Min],tblActivityPropertyBag.[Max],tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
			// TaskID of -1 means no instance, so the instance columns are filled with NULL and
			// only the template bag for ActivityID is read.
			if (TaskID == -1)
			{
				sSQL += ",NULL AS ActivityInstanceID,NULL AS [AIPropertyID], NULL AS [Value], NULL AS Attributes ";
				sSQL += " FROM tblActivityPropertyBag ";
				sSQL += " WHERE tblActivityPropertyBag.FKActivityID = " + ActivityID.ToString();
			}
			else
			{
				sSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.[AIPropertyID], tblAIPropertyData.[Value] AS [Value], tblAIPropertyData.Attributes AS Attributes ";
				// Left joins keep template properties that have no data row yet; those rows carry
				// NULL in AIPropertyID, Value and Attributes.
				sSQL += " FROM (tblActivityPropertyBag LEFT JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
				// ActivityID of -1 selects by instance only, so the activity is taken from the
				// instance row itself.
				if (ActivityID == -1)
				{
					sSQL += " WHERE tblActivityInstance.ActivityInstanceID = " + TaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
				}
				else
				{
					sSQL += " WHERE tblActivityPropertyBag.FKActivityID = " + ActivityID.ToString() + " AND tblActivityInstance.ActivityInstanceID = " + TaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
				}
			}
			
			return moConn.Execute(sSQL);
		}
		
#endregion
		
	}
}
