/*
 * Provides data access for five SQL Server tables of workflow definitions: activity parameter and
 * property bags, process parameters, activities and switches. Each class must get its connection
 * through Init before any other call, and every method builds SQL text by string concatenation and
 * runs it through that shared IConnection. Reads use a fixed column list and return the
 * IListIterator from Execute. String values go through modGeneral.GetQuotedString and are wrapped
 * as N'...' Unicode literals, and several empty strings are written as NULL. Each Add opens a
 * session, takes a new key from modGeneral.GetNextID with the class's negative constant, inserts
 * the row and ends the session.
 */
using WkfHelper;

namespace wkfmssql
{
    /// <summary>
    /// Reads and writes rows of tblActivityParamBag, the parameters attached to an activity. Add
    /// and Update take a positional object array whose slots must hold the exact boxed types the
    /// casts expect.
    /// </summary>
    public class CActivityParamBagDP : IParameterValueDP, IDataSource
	{
        /// <summary>
        /// Key passed to modGeneral.GetNextID in Add to draw the next ActivityParameterID; each
        /// class in this file passes its own constant.
        /// </summary>
        private const int CACTIVITYPARAM = -20;
        /// <summary>
        /// Set only by Init; every other method dereferences it, so calling any of them first
        /// throws NullReferenceException.
        /// </summary>
        private IConnection moConn;
        /// <summary>
        /// Stores the caller's connection without opening, testing or copying it; the caller keeps
        /// ownership of the connection.
        /// </summary>
        public void Init(IConnection poConn)
        {
            this.moConn = poConn;
        }

        /// <summary>
        /// Returns its input unchanged, so Load appends the caller's text to the SELECT exactly as
        /// given.
        /// </summary>
        private string ParseFilter(string psQueryXML)
		{
			//Abstract no implementation in this DP.
			return psQueryXML;
		}
		
		#region Generic parameter functions

		/// <summary>
		/// Chooses the rows by which argument is set: Delete(5, 12) removes every parameter of
		/// activity 12 and ignores 5, while Delete(5, 0) removes only parameter row 5.
		/// </summary>
		public bool Delete(int piParameterID, int piActivityID)
		{
			System.String sBSql = string.Empty;
			// Any activity ID above zero wins; zero or a negative value falls through to the
			// delete by parameter ID.
			if (piActivityID > 0)
			{
				sBSql = "DELETE FROM tblActivityParamBag WHERE FKActivityID = " + piActivityID.ToString();
			}
			else
			{
				sBSql = "DELETE FROM tblActivityParamBag WHERE ActivityParameterID = " + piParameterID.ToString();
			}
			// The affected row count is discarded, so the method reports true even when no row
			// matched.
			this.moConn.ExecuteNonQuery(sBSql);
			return true;
		}
		
		/// <summary>
		/// Returns at most one row because ActivityParameterID is the key that Add assigns; an
		/// unknown ID yields an empty result.
		/// </summary>
		public IListIterator GetParameterByID(int piParameterID)
		{
			System.String sSqlSelect = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,[Value],DataType,Attributes,Min,Max,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute FROM tblActivityParamBag ";
			sSqlSelect = sSqlSelect + " WHERE ActivityParameterID = " + piParameterID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}
		
		/// <summary>
		/// The entity ID is matched against FKActivityID, so this returns every parameter of one
		/// activity.
		/// </summary>
		public IListIterator GetParameterForEntity(int piEntityID)
		{
			System.String sSqlSelect = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,[Value],DataType,Attributes,Min,Max,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute FROM tblActivityParamBag ";
			sSqlSelect = sSqlSelect + " WHERE FKActivityID = " + piEntityID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}
		
		/// <summary>
		/// With the default empty argument the SELECT has no filter and returns the whole table.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			System.String sSqlSelect = "SELECT ActivityParameterID,FKActivityID,ParameterName,DisplayName,[Value],DataType,Attributes,Min,Max,ParameterType,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute FROM tblActivityParamBag ";
			// The text is appended after the column list, e.g. Load("WHERE FKActivityID = 4")
			// selects the parameters of activity 4.
			sSqlSelect = sSqlSelect + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sSqlSelect);
		}
		
		/// <summary>
		/// Params layout: 0 FKActivityID int, 1 name, 2 value, 3 DataType int, 4 Attributes int, 5
		/// Min double, 6 Max double, 7 ParameterType int, 8 ExtendedAttributes, 9 Mapping, 10
		/// Relevance, 11 LookupTypeCode, 12 ListAttribute, 13 DisplayName, 14 CreatorType int.
		/// Returns true only when the UPDATE touched a row.
		/// </summary>
		public bool Update(int piParameterID, params object[] Params)
		{
			bool Function = false;
			
			// Unboxing needs the exact boxed type: a long or short in this slot throws
			// InvalidCastException rather than converting.
			int lFKActivityID = (int)Params[0];
			// The name is always written as a quoted literal and never as NULL, even when it is
			// empty.
			System.String sParameterName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			System.String sValue = (string)Params[2];
			// An empty value is stored as SQL NULL; a null string throws NullReferenceException at
			// Length before any SQL runs.
			if (sValue.Length > 0)
			{
				// Value and ExtendedAttributes call GetQuotedString with one argument, while the
				// name-like fields also pass true.
				sValue = "N'" + modGeneral.GetQuotedString( sValue) + "'";
			}
			else
			{
				sValue = "NULL";
			}
			int lDataType = (int)Params[3];
			int lAttributes = (int)Params[4];
			// Min and Max must arrive boxed as double; a boxed int such as 0 instead of 0.0 fails
			// the cast.
			double lMin = (double)Params[5];
			double lMax = (double)Params[6];
			int lParameterType = (int)Params[7];
			System.String sExtendedAttributes = (string)Params[8];
			if (sExtendedAttributes.Length > 0)
			{
				sExtendedAttributes = "N'" + modGeneral.GetQuotedString(sExtendedAttributes) + "'";
			}
			else
			{
				sExtendedAttributes = "NULL";
			}
			System.String lMapping = (string)Params[9];
			if (lMapping.Length > 0)
			{
				lMapping = "N'" + modGeneral.GetQuotedString(lMapping, true) + "'";
			}
			else
			{
				lMapping = "NULL";
			}
			System.String lRelevance = (string)Params[10];
			if (lRelevance.Length > 0)
			{
				lRelevance = "N'" + modGeneral.GetQuotedString(lRelevance, true) + "'";
			}
			else
			{
				lRelevance = "NULL";
			}
			System.String llLookups = (string)Params[11];
			if (llLookups.Length > 0)
			{
				llLookups = "N'" + modGeneral.GetQuotedString(llLookups, true) + "'";
			}
			else
			{
				llLookups = "NULL";
			}
			System.String llListAttribute = (string)Params[12];
			if (llListAttribute.Length > 0)
			{
				llListAttribute = "N'" + modGeneral.GetQuotedString(llListAttribute, true) + "'";
			}
			else
			{
				llListAttribute = "NULL";
			}
			System.String lDisplayName = (string)Params[13];
			if (lDisplayName.Length > 0)
			{
				lDisplayName = "N'" + modGeneral.GetQuotedString(lDisplayName, true) + "'";
			}
			else
			{
				lDisplayName = "NULL";
			}

            int lCreatorType = (int)Params[14];

            // Min and Max are formatted with the invariant culture, so 2.5 is written as 2.5 and
            // not 2,5 on a machine set to a comma-decimal culture, which SQL would read as two
            // values. ActivityParameterID itself is never changed here.
            System.String sBSql = "UPDATE tblActivityParamBag SET " + " FKActivityID = " + lFKActivityID.ToString() + 
			" ,[ParameterName] = " + sParameterName + 
			" ,[Value] = " + sValue + 
			" ,[DataType] = " + lDataType.ToString() + 
			" ,[Attributes] = " + lAttributes.ToString() + 
			" ,[Min] = " + lMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
			" ,[Max] = " + lMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
			" ,[ParameterType] = " + lParameterType.ToString() + 
			" ,[ExtendedAttributes] = " + sExtendedAttributes +
			" ,Mapping = " + lMapping +
			" ,Relevance = " + lRelevance +
			" ,LookupTypeCode = " + llLookups +
			" ,ListAttribute = " + llListAttribute +
			" ,[DisplayName] = " + lDisplayName +
			" WHERE ActivityParameterID = " + piParameterID.ToString();
			// A missing ActivityParameterID makes the UPDATE affect zero rows, and the method then
			// returns false.
			if (this.moConn.ExecuteNonQuery(sBSql) > 0)
			{
				Function = true;
			}
			return Function;
		}
		
		/// <summary>
		/// Inserts one parameter using the same Params layout as Update and returns the new
		/// ActivityParameterID, or -1 when the INSERT affected no row.
		/// </summary>
		public int Add(params object[] Params)
		{
			int Function = 0;
			// Starts at -1 so a failed insert reports -1; it is replaced by the new key once
			// GetNextID succeeds.
			Function = -1;
			
			int lFKActivityID = (int)Params[0];
			System.String sParameterName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			System.String sValue = (string)Params[2];
			if (sValue.Length > 0)
			{
				sValue = "N'" + modGeneral.GetQuotedString( sValue) + "'";
			}
			else
			{
				sValue = "NULL";
			}
			int lDataType = (int)Params[3];
			int lAttributes = (int)Params[4];
			double lMin = (double)Params[5];
			double lMax = (double)Params[6];
			int lParameterType = (int)Params[7];
			System.String sExtendedAttributes = (string)Params[8];
			if (sExtendedAttributes.Length > 0)
			{
				sExtendedAttributes = "N'" + modGeneral.GetQuotedString(sExtendedAttributes) + "'";
			}
			else
			{
				sExtendedAttributes = "NULL";
			}
			System.String lMapping = (string)Params[9];
			if (lMapping.Length > 0)
			{
				lMapping = "N'" + modGeneral.GetQuotedString(lMapping, true) + "'";
			}
			else
			{
				lMapping = "NULL";
			}
			System.String lRelevance = (string)Params[10];
			if (lRelevance.Length > 0)
			{
				lRelevance = "N'" + modGeneral.GetQuotedString(lRelevance, true) + "'";
			}
			else
			{
				lRelevance = "NULL";
			}
			System.String llLookups = (string)Params[11];
			if (llLookups.Length > 0)
			{
				llLookups = "N'" + modGeneral.GetQuotedString(llLookups, true) + "'";
			}
			else
			{
				llLookups = "NULL";
			}
			System.String llListAttribute = (string)Params[12];
			if (llListAttribute.Length > 0)
			{
				llListAttribute = "N'" + modGeneral.GetQuotedString(llListAttribute, true) + "'";
			}
			else
			{
				llListAttribute = "NULL";
			}
			System.String lDisplayName = (string)Params[13];
			if (lDisplayName.Length > 0)
			{
				lDisplayName = "N'" + modGeneral.GetQuotedString(lDisplayName, true) + "'";
			}
			else
			{
				lDisplayName = "NULL";
			}
			int lCreatorType = (int)Params[14];
			
			// The session spans both the key allocation and the INSERT, so both run under one
			// session on this connection.
			this.moConn.StartSession();
			try
			{
			// GetNextID receives the same connection and this class's constant; Convert.ToInt32
			// throws OverflowException if the returned value exceeds the int range, which the
			// catch below handles.
			Function = System.Convert.ToInt32(modGeneral.GetNextID(this.moConn, CACTIVITYPARAM));
			
			// CreatorType comes last in both the column list and the value list, and DisplayName
			// is second after the name in both, so the two lists line up position by position.
			System.String sBSql = "INSERT INTO tblActivityParamBag " + " (ActivityParameterID,FKActivityID," + "[ParameterName],[DisplayName],[Value], [DataType],[Attributes],[Min],[Max],[ParameterType],[ExtendedAttributes],Mapping,Relevance,LookupTypeCode,ListAttribute" + ",CreatorType)" + " VALUES (" + Function.ToString() + "," + lFKActivityID.ToString() + "," + sParameterName + "," + lDisplayName + "," + sValue + "," + lDataType.ToString() + "," + lAttributes.ToString() + "," + lMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lParameterType.ToString() + "," + sExtendedAttributes + "," + lMapping + "," + lRelevance + "," + llLookups + "," + llListAttribute + "," + lCreatorType.ToString() + ")";

			// The drawn key is discarded in this case and the caller sees -1.
			if (this.moConn.ExecuteNonQuery(sBSql) == 0)
			{
				Function = -1;
			}
			}
			catch
			{
				// On any exception, including a failed cast inside GetNextID, the session is ended
				// with false before the exception is rethrown unchanged.
				this.moConn.EndSession(false);
				throw;
			}
			// Reached only when no exception occurred, including the case where the INSERT
			// affected zero rows and -1 is returned.
			this.moConn.EndSession(true);
			return Function;
		}
		#endregion
	}

	/// <summary>
	/// Reads and writes rows of tblActivityPropertyBag, the properties attached to an activity,
	/// following the same pattern as the parameter bag but with a different Params layout.
	/// </summary>
	public class CActivityPropertyBagDP : IPropertyValueDP, IDataSource
	{
		/// <summary>
		/// Key passed to modGeneral.GetNextID in Add to draw the next ActivityPropertyID.
		/// </summary>
		private const int CACTIVITYPROPERTY = -23;
		private WkfHelper.IConnection moConn;

		public void Init(WkfHelper.IConnection poConn)
		{
			this.moConn = poConn;
		}

		#region Generic Property functions
		/// <summary>
		/// Same rule as the parameter bag: an activity ID above zero deletes all of that activity's
		/// properties, otherwise only the row with piPropertyID is deleted. It always returns true.
		/// </summary>
		public bool Delete(int piPropertyID, int piActivityID)
		{
			System.String sBSql = string.Empty;
			if (piActivityID > 0)
			{
				sBSql = "DELETE FROM tblActivityPropertyBag WHERE FKActivityID = " + piActivityID.ToString();
			}
			else
			{
				sBSql = "DELETE FROM tblActivityPropertyBag WHERE ActivityPropertyID = " + piPropertyID.ToString();
			}
			this.moConn.ExecuteNonQuery(sBSql);
			return true;
		}

		private string ParseFilter(string psQueryXML)
		{
			//Abstract no implementation in this DP.
			return psQueryXML;
		}
		/// <summary>
		/// Returns every property whose FKActivityID equals the given ID, or an empty result if
		/// there is none.
		/// </summary>
		public WkfHelper.IListIterator GetPropertiesForEntity(int piEntityID)
		{
			System.String sSqlSelect = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,[Value],DataType,Attributes,Min,Max,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute FROM tblActivityPropertyBag ";
			sSqlSelect = sSqlSelect + " WHERE FKActivityID = " + piEntityID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}
		/// <summary>
		/// Looks up a single property by its key; an unknown ID yields an empty result.
		/// </summary>
		public WkfHelper.IListIterator GetPropertyByID(int PropertyID)
		{
			System.String sSqlSelect = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,[Value],DataType,Attributes,Min,Max,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute FROM tblActivityPropertyBag ";
			sSqlSelect = sSqlSelect + " WHERE ActivityPropertyID = " + PropertyID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// With no argument the whole table is returned; any text given is appended after the
		/// column list unchanged.
		/// </summary>
		public WkfHelper.IListIterator Load(string psQueryXML = "")
		{
			System.String sSqlSelect = "SELECT ActivityPropertyID,FKActivityID,PropertyName,DisplayName,PropertyDescription,[Value],DataType,Attributes,Min,Max,ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute FROM tblActivityPropertyBag ";
			sSqlSelect = sSqlSelect + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// Params layout: 0 FKActivityID int, 1 name, 2 DisplayName, 3 description, 4 DataType int,
		/// 5 value, 6 Attributes int, 7 Min double, 8 Max double, 9 ExtendedAttributes, 10 Mapping,
		/// 11 relevance, 12 LookupTypeCode, 13 ListAttribute, 14 CreatorType. Note that DataType
		/// precedes the value here, unlike the parameter bag.
		/// </summary>
		public bool Update(int PropertyID, params object[] Params)
		{
			bool Function = false;
			int lFKActivityID = (int)Params[0];
			// Name, display name and description are always quoted, so an empty input is stored as
			// an empty N'' literal and never as NULL.
			System.String sPropertyName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			System.String sDisplayName = "N'" + modGeneral.GetQuotedString((string)Params[2], true) + "'";
			System.String sPropertyDescription = "N'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
			int lDataType = (int)Params[4];
			System.String sValue = (string)Params[5];
			if (sValue.Length > 0)
			{
				sValue = "N'" + modGeneral.GetQuotedString( sValue) + "'";
			}
			else
			{
				sValue = "NULL";
			}
			int lAttributes = (int)Params[6];
			double lMin = (double)Params[7];
			double lMax = (double)Params[8];
			System.String sExtendedAttributes = (string)Params[9];
			if (sExtendedAttributes.Length > 0)
			{
				sExtendedAttributes = "N'" + modGeneral.GetQuotedString(sExtendedAttributes) + "'";
			}
			else
			{
				sExtendedAttributes = "NULL";
			}
			System.String lMapping = (string)Params[10];
			if (lMapping.Length > 0)
			{
				lMapping = "N'" + modGeneral.GetQuotedString(lMapping, true) + "'";
			}
			else
			{
				lMapping = "NULL";
			}
			System.String lRelevance = (string)Params[11];
			if (lRelevance.Length > 0)
			{
				lRelevance = "N'" + modGeneral.GetQuotedString(lRelevance, true) + "'";
			}
			else
			{
				lRelevance = "NULL";
			}
			System.String lLookupTypeCode = (string)Params[12];
			if (lLookupTypeCode.Length > 0)
			{
				lLookupTypeCode = "N'" + modGeneral.GetQuotedString(lLookupTypeCode, true) + "'";
			}
			else
			{
				lLookupTypeCode = "NULL";
			}
			System.String lListAttribute = (string)Params[13];
			if (lListAttribute.Length > 0)
			{
				lListAttribute = "N'" + modGeneral.GetQuotedString(lListAttribute, true) + "'";
			}
			else
			{
				lListAttribute = "NULL";
			}
			// Any boxed type is accepted because ToString is used, and the text goes into the SQL
			// unquoted, so it must render as a number for the statement to be valid.
			string lCreatorType = Params[14].ToString();
			// The row is chosen by the PropertyID argument alone; FKActivityID from Params[0] is
			// written as data and can move the property to another activity.
			System.String sBSql = "UPDATE tblActivityPropertyBag SET " + " FKActivityID = " + lFKActivityID.ToString() + 
					" ,[PropertyName] = " + sPropertyName + 
					" ,[DisplayName] = " + sDisplayName + 
					" ,[PropertyDescription] = " + sPropertyDescription + 
					" ,[Value] = " + sValue + 
					" ,[DataType] = " + lDataType.ToString() + 
					" ,[Attributes] = " + lAttributes.ToString() + 
					" ,[Min] = " + lMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
					" ,[Max] = " + lMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
					" ,[ExtendedAttributes] = " + sExtendedAttributes + 
					" ,[CreatorType] = " + lCreatorType +
					" ,[Mapping] = " + lMapping + 
					" ,[relevance] = " + lRelevance + 
					" ,[LookupTypeCode] = " + lLookupTypeCode + 
					" ,[ListAttribute] = " + lListAttribute + " WHERE ActivityPropertyID = " + PropertyID.ToString();
			// Returns true only when at least one row was updated, so an unknown PropertyID yields
			// false.
			if (this.moConn.ExecuteNonQuery(sBSql) > 0)
			{
				Function = true;
			}
			return Function;
		}

		/// <summary>
		/// Inserts one property with the same Params layout as Update and returns the new
		/// ActivityPropertyID, or -1 when the INSERT affected no row.
		/// </summary>
		public int Add(params object[] Params)
		{
			int Function = 0;
			Function = -1;
			int lFKActivityID = (int)Params[0];
			System.String sPropertyName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			System.String sDisplayName = "N'" + modGeneral.GetQuotedString((string)Params[2], true) + "'";
			System.String sPropertyDescription = "N'" + modGeneral.GetQuotedString((string)Params[3], true) + "'";
			int lDataType = (int)Params[4];
			System.String sValue = (string)Params[5];
			if (sValue.Length > 0)
			{
				sValue = "N'" + modGeneral.GetQuotedString( sValue) + "'";
			}
			else
			{
				sValue = "NULL";
			}
			int lAttributes = (int)Params[6];
			double lMin = (double)Params[7];
			double lMax = (double)Params[8];
			System.String sExtendedAttributes = (string)Params[9];
			if (sExtendedAttributes.Length > 0)
			{
				sExtendedAttributes = "N'" + modGeneral.GetQuotedString(sExtendedAttributes) + "'";
			}
			else
			{
				sExtendedAttributes = "NULL";
			}
			System.String lMapping = (string)Params[10];
			if (lMapping.Length > 0)
			{
				lMapping = "N'" + modGeneral.GetQuotedString(lMapping, true) + "'";
			}
			else
			{
				lMapping = "NULL";
			}
			System.String lRelevance = (string)Params[11];
			if (lRelevance.Length > 0)
			{
				lRelevance = "N'" + modGeneral.GetQuotedString(lRelevance, true) + "'";
			}
			else
			{
				lRelevance = "NULL";
			}
			System.String lLookupTypeCode = (string)Params[12];
			if (lLookupTypeCode.Length > 0)
			{
				lLookupTypeCode = "N'" + modGeneral.GetQuotedString(lLookupTypeCode, true) + "'";
			}
			else
			{
				lLookupTypeCode = "NULL";
			}
			System.String lListAttribute = (string)Params[13];
			if (lListAttribute.Length > 0)
			{
				lListAttribute = "N'" + modGeneral.GetQuotedString(lListAttribute, true) + "'";
			}
			else
			{
				lListAttribute = "NULL";
			}
			string lCreatorType = Params[14].ToString();

			// The key allocation and the INSERT share one session; the catch below ends it with
			// false on failure and the line after the try ends it with true on success.
			this.moConn.StartSession();
			try
			{
			// Draws the next key for this table using the same connection as the INSERT.
			Function = System.Convert.ToInt32(modGeneral.GetNextID(this.moConn, CACTIVITYPROPERTY));
			
			// Here the value list follows the column list: CreatorType sits between
			// ExtendedAttributes and Mapping in both.
			System.String sBSql = "INSERT INTO tblActivityPropertyBag " + " (ActivityPropertyID,FKActivityID," + "[PropertyName],[DisplayName],PropertyDescription,[Value], [DataType],[Attributes],[Min],[Max],ExtendedAttributes,CreatorType,Mapping,relevance,LookupTypeCode,ListAttribute)" + " VALUES " + " (" + Function.ToString() + "," + lFKActivityID.ToString() + "," + sPropertyName + "," + sDisplayName + "," + sPropertyDescription + "," + sValue + "," + lDataType.ToString() + "," + lAttributes.ToString() + "," + lMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + sExtendedAttributes + "," + lCreatorType + "," + lMapping + "," + lRelevance + "," + lLookupTypeCode + "," + lListAttribute + ")";

			if (this.moConn.ExecuteNonQuery(sBSql) == 0)
			{
				Function = -1;
			}
			}
			catch
			{
				// Ends the session with false and rethrows, so the caller sees the original
				// exception.
				this.moConn.EndSession(false);
				throw;
			}
			this.moConn.EndSession(true);
			return Function;
		}

		#endregion
	}
	
	/// <summary>
	/// Reads and writes tblProcessParams, the parameters declared on a process definition, and
	/// offers a name-existence check for one process.
	/// </summary>
	public class CProcessParamsDP : IProcessParamsDP, IDataSource
	{
		private const int NEW_OBJECT_ID = -1;
		private const int CPROCESSPARAM = -24;
		private WkfHelper.IConnection moConn;
		/// <summary>
		/// Passes the text through unchanged, so Load appends whatever the caller supplies.
		/// </summary>
		private string ParseFilter(string psQueryXML)
		{
			//Abstract no implementation in this DP.
			return psQueryXML;
		}

		#region Generic parameter functions
		/// <summary>
		/// Returns the row whose ParameterID matches, or an empty result.
		/// </summary>
		public IListIterator GetParameterByID(int ParameterID)
		{
			System.String sSqlSelect = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,[Attributes],ParameterType,[Min],[Max],CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute FROM tblProcessParams ";
			sSqlSelect = sSqlSelect + " WHERE ParameterID = " + ParameterID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// The process ID is matched against FKProcDefID, so this returns every parameter declared
		/// on one process definition.
		/// </summary>
		public IListIterator GetParameterForProcess(int ProcessID)
		{
			System.String sSqlSelect = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,[Attributes],ParameterType,[Min],[Max],CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute FROM tblProcessParams ";
			sSqlSelect = sSqlSelect + " WHERE FKProcDefID = " + ProcessID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// With the default empty argument every process parameter is returned.
		/// </summary>
		public IListIterator Load(string psQueryXML = "")
		{
			System.String sSqlSelect = "SELECT ParameterID,FKProcDefID,ParameterName,DisplayName,DataType,DefaultValue,[Attributes],ParameterType,[Min],[Max],CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute FROM tblProcessParams ";
			sSqlSelect = sSqlSelect + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sSqlSelect);
		}
		
		/// <summary>
		/// Reports whether process ProcessID already has a parameter whose name matches psName
		/// under LIKE, for example ParameterExist("Amount", 3) checks definition 3 only.
		/// </summary>
		public bool ParameterExist(string psName, int ProcessID)
		{
            // LIKE wildcards in the name are escaped first, so a name such as "a%b" is matched
            // literally and not as a pattern.
            string sName = modQueryHelper.EscapeLikeExpression(psName);
			return modQueryHelper.Exists(moConn, "tblProcessParams", "FKProcDefID = " + ProcessID.ToString() + " AND ParameterName LIKE N'" + modGeneral.GetQuotedString(sName,true) + "'");
		}
		
		/// <summary>
		/// Params layout: 0 FKProcDefID int, 1 name, 2 DisplayName, 3 DataType int, 4 DefaultValue,
		/// 5 Attributes int, 6 ParameterType int, 7 Min double, 8 Max double, 9 CreatorType int, 10
		/// ExtendedAttributes, 11 Relevance, 12 LookupTypeCode, 13 ListAttribute. Returns true only
		/// when a row was updated.
		/// </summary>
		public bool Update(int vParameterID, params object[] Params)
		{
			bool Function = false;
			
			int lFKProcDefID = (int)Params[0];
			System.String sParameterName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			System.String sDisplayName = (string)Params[2];
			if (sDisplayName.Length > 0)
			{
				sDisplayName = "N'" + modGeneral.GetQuotedString( sDisplayName, true) + "'";
			}
			else
			{
				// An empty display name takes the already quoted name literal, so a parameter
				// named Amount with no display name is stored with DisplayName N'Amount'.
				sDisplayName = sParameterName;
			}
			int lDataType = (int)Params[3];
			// Unlike the activity bags, the default value is quoted with the extra true argument;
			// an empty default becomes NULL.
			System.String sDefaultValue = (string)Params[4];
			if (sDefaultValue.Length > 0)
			{
				sDefaultValue = "N'" + modGeneral.GetQuotedString( sDefaultValue, true) + "'";
			}
			else
			{
				sDefaultValue = "NULL";
			}
			int lAttributes = (int)Params[5];
			int lParameterType = (int)Params[6];
			double lMin = (double)Params[7];
			double lMax = (double)Params[8];
			
			int lCreatorType = (int)Params[9];


			System.String sExtendedAttributes = (string)Params[10];
			if (sExtendedAttributes.Length > 0)
			{
				sExtendedAttributes = "N'" + modGeneral.GetQuotedString(sExtendedAttributes) + "'";
			}
			else
			{
				sExtendedAttributes = "NULL";
			}
			System.String sRelevance = (string)Params[11];
			if (sRelevance.Length > 0)
			{
				sRelevance = "N'" + modGeneral.GetQuotedString(sRelevance, true) + "'";
			}
			else
			{
				sRelevance = "NULL";
			}
			System.String sLookupTypeCode = (string)Params[12];
			if (sLookupTypeCode.Length > 0)
			{
				sLookupTypeCode = "N'" + modGeneral.GetQuotedString(sLookupTypeCode, true) + "'";
			}
			else
			{
				sLookupTypeCode = "NULL";
			}
			System.String sListAttribute = (string)Params[13];
			if (sListAttribute.Length > 0)
			{
				sListAttribute = "N'" + modGeneral.GetQuotedString(sListAttribute, true) + "'";
			}
			else
			{
				sListAttribute = "NULL";
			}
			// The int fields are concatenated directly, which uses their current-culture ToString,
			// while Min and Max use the invariant culture.
			System.String sBSql = "UPDATE tblProcessParams SET " + " FKProcDefID =" + 
				lFKProcDefID + " ,[ParameterName] =" + sParameterName + " ,[DisplayName] =" + sDisplayName + 
				" ,[DataType] =" + lDataType + " ,[DefaultValue] =" + sDefaultValue + " ,[Attributes] =" + 
				lAttributes + " ,[ParameterType] =" + lParameterType + " ,[Min] =" + lMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ,[Max] =" + lMax.ToString(System.Globalization.CultureInfo.InvariantCulture)+
				" ,CreatorType =" + lCreatorType + " ,ExtendedAttributes =" + sExtendedAttributes + 
				" ,Relevance = " + sRelevance +
				" ,LookupTypeCode = " + sLookupTypeCode +
				" ,ListAttribute = " + sListAttribute + 
				" WHERE ParameterID = " + vParameterID.ToString();
			// An unknown vParameterID makes the UPDATE affect zero rows, and the method returns
			// false.
			if (this.moConn.ExecuteNonQuery(sBSql) > 0)
			{
				Function = true;
			}
			return Function;
		}
		/// <summary>
		/// Inserts a process parameter with the same Params layout as Update and returns the new
		/// ParameterID, or -1 when the INSERT affected no row.
		/// </summary>
		public int Add(params object[] Params)
		{
			int Function = 0;
			Function = -1;
			int lFKProcDefID = (int)Params[0];
			System.String sParameterName = "N'" + modGeneral.GetQuotedString((string)Params[1], true) + "'";
			System.String sDisplayName = (string)Params[2];
			if (sDisplayName.Length > 0)
			{
				sDisplayName = "N'" + modGeneral.GetQuotedString( sDisplayName, true) + "'";
			}
			else
			{
				sDisplayName = sParameterName;
			}
			int lDataType = (int)Params[3];
			System.String sDefaultValue = (string)Params[4];
			if (sDefaultValue.Length > 0)
			{
				sDefaultValue = "N'" + modGeneral.GetQuotedString( sDefaultValue, true) + "'";
			}
			else
			{
				sDefaultValue = "NULL";
			}
			int lAttributes = (int)Params[5];
			int lParameterType = (int)Params[6];
			double lMin = (double)Params[7];
			double lMax = (double)Params[8];
			
			int lCreatorType = (int)Params[9];

			System.String sExtendedAttributes = (string)Params[10];
			if (sExtendedAttributes.Length > 0)
			{
				sExtendedAttributes = "N'" + modGeneral.GetQuotedString(sExtendedAttributes) + "'";
			}
			else
			{
				sExtendedAttributes = "NULL";
			}
			System.String sRelevance = (string)Params[11];
			if (sRelevance.Length > 0)
			{
				sRelevance = "N'" + modGeneral.GetQuotedString(sRelevance, true) + "'";
			}
			else
			{
				sRelevance = "NULL";
			}
			System.String sLookupTypeCode = (string)Params[12];
			if (sLookupTypeCode.Length > 0)
			{
				sLookupTypeCode = "N'" + modGeneral.GetQuotedString(sLookupTypeCode, true) + "'";
			}
			else
			{
				sLookupTypeCode = "NULL";
			}
			System.String sListAttribute = (string)Params[13];
			if (sListAttribute.Length > 0)
			{
				sListAttribute = "N'" + modGeneral.GetQuotedString(sListAttribute, true) + "'";
			}
			else
			{
				sListAttribute = "NULL";
			}
			// The session opens only after all Params have been read, so a bad cast above throws
			// before any session exists.
			this.moConn.StartSession();
			try
			{
				// The key comes from GetNextID with this class's constant, drawn inside the
				// session.
				Function = System.Convert.ToInt32(modGeneral.GetNextID(this.moConn, CPROCESSPARAM));
				System.String sBSql = "INSERT INTO tblProcessParams " + " (ParameterID,FKProcDefID,[ParameterName],[DisplayName], [DataType],[DefaultValue],[Attributes],[ParameterType],[Min],[Max], CreatorType,ExtendedAttributes,Relevance,LookupTypeCode,ListAttribute)" + " VALUES (" + Function.ToString() + "," + lFKProcDefID + "," + sParameterName + "," + sDisplayName + "," + lDataType + "," + sDefaultValue + "," + lAttributes + "," + lParameterType + "," + lMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + lCreatorType + "," + sExtendedAttributes + "," + sRelevance + "," + sLookupTypeCode + "," + sListAttribute + ")";
				// Zero affected rows discards the drawn key and reports -1.
				if (this.moConn.ExecuteNonQuery(sBSql) == 0)
				{
					Function = -1;
				}
			}
			finally
			{
				// This finally ends the session with true on every path, including when GetNextID
				// or the INSERT throws, and then the exception continues to propagate.
				this.moConn.EndSession(true);
			}
			return Function;
		}
		#endregion
		
		/// <summary>
		/// Deletes by ParameterID only and returns true whether or not a row existed.
		/// </summary>
		public bool Delete(int ParameterID)
		{
			string sBSql = "DELETE FROM tblProcessParams WHERE ParameterID = " + ParameterID.ToString();
			this.moConn.ExecuteNonQuery(sBSql);
			return true;
		}
		/// <summary>
		/// Must be called before any other method of this class, since every query uses the stored
		/// connection.
		/// </summary>
		public void Init(WkfHelper.IConnection poConn)
		{
			this.moConn = poConn;
		}
	}

    /// <summary>
    /// Reads and writes tblActivities and, on delete, also removes the activity's rows in both bag
    /// tables within one session.
    /// </summary>
    public class CActivitiesDP : WkfHelper.IActivitiesDP, IDataSource
    {
        /// <summary>
        /// Key passed to modGeneral.GetNextID when Add allocates an ActivityID.
        /// </summary>
        private const int CACTIVITY = -7;
        private WkfHelper.IConnection moConn;
        public void Init(WkfHelper.IConnection poConn)
        {
            this.moConn = poConn;
        }
        #region Generic Activities functions
        private string ParseFilter(string psQueryXML)
        {
            //Abstract no implementation in this DP.
            return psQueryXML;
        }
        /// <summary>
        /// Removes parameter-bag rows, then property-bag rows, then the activity row, all matched
        /// against psActivityID and run inside one session that ends with true in the finally
        /// block. It returns true regardless of how many rows were deleted.
        /// </summary>
        public bool Delete(int piwkfDefinitionID, string psActivityID)
        {
            //Delete first all the parameters that are linked to the Activity
            this.moConn.StartSession();
            try
            {
                // The activity ID is sent as a quoted N'...' literal rather than a bare number, so
                // SQL Server compares it against the numeric key columns after converting it.
                string sActivityID = "N'" + modGeneral.GetQuotedString(psActivityID) + "'";
                // The bag rows that point at the activity are removed first, so that no bag row is
                // left referring to an activity row that no longer exists.
                string sBSql = "DELETE FROM tblActivityParamBag WHERE FKActivityID = " + sActivityID;
                this.moConn.ExecuteNonQuery(sBSql);

                //Delete then the properties
                sBSql = "DELETE FROM tblActivityPropertyBag WHERE FKActivityID = " + sActivityID;
                this.moConn.ExecuteNonQuery(sBSql);

                //Delete the Activity itself
                sBSql = "DELETE FROM tblActivities WHERE ActivityID = " + sActivityID;
                this.moConn.ExecuteNonQuery(sBSql);
            }
            finally
            {
                // The session is ended with true even if one of the deletes throws; the exception
                // still reaches the caller.
                this.moConn.EndSession(true);
            }
            return true;
        }
        /// <summary>
        /// Returns every activity whose FKProcDefinitionID equals the given process ID.
        /// </summary>
        public WkfHelper.IListIterator GetActivitiesForProcess(int piProcessID)
        {
            System.String sSqlSelect = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID FROM tblActivities ";
            sSqlSelect = sSqlSelect + " WHERE FKProcDefinitionID = " + piProcessID.ToString();
            return this.moConn.Execute(sSqlSelect);
        }
        /// <summary>
        /// Looks up one activity by its numeric ActivityID; an unknown ID yields an empty result.
        /// </summary>
        public WkfHelper.IListIterator GetActivityByID(int piActivityID)
        {
            System.String sSqlSelect = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID FROM tblActivities ";
            sSqlSelect = sSqlSelect + " WHERE ActivityID = " + piActivityID.ToString();
            return this.moConn.Execute(sSqlSelect);
        }
        /// <summary>
        /// With no argument the whole table is returned; otherwise the caller's text is appended
        /// after the column list.
        /// </summary>
        public WkfHelper.IListIterator Load(string psQueryXML = "")
        {
            System.String sSqlSelect = "SELECT ActivityID,ActivityName,Description,ActivityType,StartTime,StartTimeUnit,Duration,DurationUnit,Timeout,TimeoutUnit,FKProcDefinitionID,Priority,Subject,Message,ActivityProcDefID,ActivityTypeMask,ClassID FROM tblActivities ";
            sSqlSelect = sSqlSelect + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sSqlSelect);
        }

        /// <summary>
        /// Checks whether another activity in the same definition already has a matching name; the
        /// current activity is excluded so it does not clash with its own name.
        /// </summary>
        public bool ActivityExist(string psName, int piWkfDefID, int piActivityID)
        {
            string sName = modQueryHelper.EscapeLikeExpression(psName);
            // ActivityExist("Review", 3, 10) is true only if some activity other than 10 in
            // definition 3 has a name LIKE "Review"; passing 0 or a negative ID as piActivityID
            // checks every activity in the definition.
            return modQueryHelper.Exists(this.moConn, "tblActivities", "FKProcDefinitionID = " + piWkfDefID.ToString() + " AND ActivityID <> " + piActivityID.ToString() + " AND ActivityName LIKE N'" + modGeneral.GetQuotedString(sName,true) + "'");
        }
        /// <summary>
        /// Params layout: 0 name, 1 description, 2 ActivityType, 3 StartTime, 4 StartTimeUnit, 5
        /// Duration, 6 DurationUnit, 7 FKProcDefinitionID, 8 Priority, 9 subject, 10 message, 11
        /// ActivityProcDefID, 12 Timeout, 13 TimeoutUnit, 14 ActivityTypeMask, 15 ClassID; the int
        /// slots must be boxed ints. It returns the new ActivityID, or -1.
        /// </summary>
        public int Add(params object[] Params)
        {
            int Activityfunction = 0;
            Activityfunction = -1;
            System.String sActivityName = "N'" + modGeneral.GetQuotedString((string)Params[0], true) + "'";
            System.String sDescription = (string)Params[1];
            if (sDescription.Length > 0)
            {
                sDescription = "N'" + modGeneral.GetQuotedString( sDescription) + "'";
            }
            else
            {
                sDescription = "NULL";
            }
            int lActivityType = (int)Params[2];
            int lStartTime = (int)Params[3];
            int lStartTimeUnit = (int)Params[4];
            int lDuration = (int)Params[5];
            int lDurationUnit = (int)Params[6];
            int lFKProcDefinitionID = (int)Params[7];
            int lPriority = (int)Params[8];
            System.String sSubject = (string)Params[9];
            if (sSubject.Length > 0)
            {
                sSubject = "N'" + modGeneral.GetQuotedString( sSubject, true) + "'";
            }
            else
            {
                sSubject = "NULL";
            }
            System.String sMessages = (string)Params[10];
            if (sMessages.Length > 0)
            {
                sMessages = "N'" + modGeneral.GetQuotedString( sMessages) + "'";
            }
            else
            {
                sMessages = "NULL";
            }
            // A null ActivityProcDefID is replaced by an empty string before quoting, so the
            // column receives an empty literal and not NULL; ClassID below is handled the same
            // way.
            System.String sActivityProcDefId = "N'" + modGeneral.GetQuotedString((string)Params[11] ?? string.Empty) + "'";
            int lTimeout = (int)Params[12];
            int lTimeoutUnit = (int)Params[13];
            int lActivityTypeMask = (int)Params[14];
            System.String sClassID = "N'" + modGeneral.GetQuotedString((string)Params[15] ?? string.Empty) + "'";

            // The key allocation and the INSERT share a session, which the finally block ends with
            // true on success and on exception alike.
            this.moConn.StartSession();
            try
            {
                // Draws the new ActivityID from GetNextID with this class's constant.
                Activityfunction = System.Convert.ToInt32(modGeneral.GetNextID(this.moConn, CACTIVITY));
            
                // Timeout and TimeoutUnit come from Params[12] and Params[13] but are placed after
                // DurationUnit here, to match the column order of the INSERT.
                System.String sBSql = "INSERT INTO tblActivities " + " ([ActivityID],[ActivityName],[Description],[ActivityType],[StartTime],[StartTimeUnit],[Duration],[DurationUnit],[Timeout],[TimeoutUnit],[FKProcDefinitionID],[Priority],[Subject],[Message],[ActivityProcDefID],[ActivityTypeMask],ClassID)" + " VALUES (" + Activityfunction.ToString() + "," + sActivityName + "," + sDescription + "," + lActivityType.ToString() + "," + lStartTime.ToString() + "," + lStartTimeUnit.ToString() + "," + lDuration.ToString() + "," + lDurationUnit.ToString() + "," + lTimeout.ToString() + "," + lTimeoutUnit.ToString() + "," + lFKProcDefinitionID.ToString() + "," + lPriority.ToString() + "," + sSubject + "," + sMessages + "," + sActivityProcDefId + "," + lActivityTypeMask.ToString() + "," + sClassID + ")";

                // A zero row count discards the drawn ID and makes Add return -1.
                if (this.moConn.ExecuteNonQuery(sBSql) == 0)
                {
                    Activityfunction = -1;
                }
            }
            finally
            {
                this.moConn.EndSession(true);
            }
            return Activityfunction;
        }
        /// <summary>
        /// Changes the name, description, timing, priority, subject and message of matching
        /// activities and returns true when at least one row changed. Params uses the same layout
        /// as Add, without ClassID.
        /// </summary>
        public bool Update(int piwkfDefinitionID, string psActivityID, params object[] Params)
        {
            bool Function = false;
            System.String sActivityName = "N'" + modGeneral.GetQuotedString((string)Params[0], true) + "'";
            System.String sDescription = (string)Params[1];
            if (sDescription.Length > 0)
            {
                sDescription = "N'" + modGeneral.GetQuotedString( sDescription) + "'";
            }
            else
            {
                sDescription = "NULL";
            }
            int lActivityType = (int)Params[2];
            int lStartTime = (int)Params[3];
            int lStartTimeUnit = (int)Params[4];
            int lDuration = (int)Params[5];
            int lDurationUnit = (int)Params[6];
            int lFKProcDefinitionID = (int)Params[7];
            int lPriority = (int)Params[8];
            System.String sSubject = (string)Params[9];
            if (sSubject.Length > 0)
            {
                sSubject = "N'" + modGeneral.GetQuotedString( sSubject, true) + "'";
            }
            else
            {
                sSubject = "NULL";
            }
            System.String sMessages = (string)Params[10];
            if (sMessages.Length > 0)
            {
                sMessages = "N'" + modGeneral.GetQuotedString( sMessages) + "'";
            }
            else
            {
                sMessages = "NULL";
            }
            System.String sActivityProcDefId = "N'" + modGeneral.GetQuotedString((string)Params[11] ?? string.Empty) + "'";
            int lTimeout = (int)Params[12];
            int lTimeoutUnit = (int)Params[13];
            int lActivityTypeMask = (int)Params[14];
            // The target rows are chosen by FKProcDefinitionID from Params[7] together with
            // ActivityProcDefID from Params[11], so every activity matching that pair is updated.
            System.String sBSql = " UPDATE tblActivities SET " + " [ActivityName] = " + sActivityName + 
                                                                ",[Description] = " + sDescription + 
                                                                ",[StartTime] = " + lStartTime.ToString() + 
                                                                ",[StartTimeUnit] = " + lStartTimeUnit.ToString() + 
                                                                ",[Duration] = " + lDuration.ToString() + 
                                                                ",[DurationUnit] = " + lDurationUnit.ToString() + 
                                                                ",[Timeout] = " + lTimeout.ToString() + 
                                                                ",[TimeoutUnit] = " + lTimeoutUnit.ToString() + 
                                                                ",[Priority] = " + lPriority.ToString() + 
                                                                ",[Subject] = " + sSubject + 
                                                                ",[Message] = " + sMessages + 
                                                                " WHERE FKProcDefinitionID = " + lFKProcDefinitionID.ToString() +
                                                                " AND ActivityProcDefID = " + sActivityProcDefId;

            // No match leaves the table unchanged and the method returns false.
            if (this.moConn.ExecuteNonQuery(sBSql) > 0)
            {
                Function = true;
            }
            return Function;
        }
        #endregion

    }
	
    /// <summary>
    /// Reads and writes tblSwitches rows that belong to a process definition.
    /// </summary>
    public class CSwitchesDP : ISwitchesDP, IDataSource
	{
		/// <summary>
		/// Key passed to modGeneral.GetNextID when Add allocates a SwitchID.
		/// </summary>
		private const int CSWITCH = -6;
		private WkfHelper.IConnection moConn;
		public void Init(WkfHelper.IConnection poConn)
		{
			this.moConn = poConn;
		}
		private string ParseFilter(string psQueryXML)
		{
			//Abstract no implementation in this DP.
			return psQueryXML;
		}
		#region Generic Switches functions
		/// <summary>
		/// Deletes only when both the switch ID, sent as a quoted literal, and the definition ID
		/// match. It returns true even if nothing was deleted.
		/// </summary>
		public bool Delete(int wkfDefinitionID, string SwitchID)
		{
			System.String sBSql = "DELETE FROM tblSwitches WHERE SwitchID = N'" + modGeneral.GetQuotedString(SwitchID) + "' AND FKProcDefinitionID = " + wkfDefinitionID.ToString();
			this.moConn.ExecuteNonQuery(sBSql);
			return true;
		}
		/// <summary>
		/// Looks up one switch by its numeric SwitchID.
		/// </summary>
		public WkfHelper.IListIterator GetSwitchByID(int SwitchID)
		{
			System.String sSqlSelect = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID FROM tblSwitches ";
			sSqlSelect = sSqlSelect + " WHERE SwitchID = " + SwitchID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// Returns every switch whose FKProcDefinitionID equals the given process ID.
		/// </summary>
		public WkfHelper.IListIterator GetSwitchesForProcess(int ProcessID)
		{
			System.String sSqlSelect = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID FROM tblSwitches ";
			sSqlSelect = sSqlSelect + " WHERE FKProcDefinitionID = " + ProcessID.ToString();
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// With no argument every switch is returned; otherwise the caller's text is appended after
		/// the column list.
		/// </summary>
		public WkfHelper.IListIterator Load(string psQueryXML = "")
		{
			System.String sSqlSelect = "SELECT SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID FROM tblSwitches ";
			sSqlSelect = sSqlSelect + " " + ParseFilter(psQueryXML);
            return this.moConn.Execute(sSqlSelect);
		}

		/// <summary>
		/// Params layout: 0 SwitchType int, 1 DisplayName, 2 FKProcDefinitionID of any type. Only
		/// SwitchType and DisplayName are written, and the method returns true when a row changed.
		/// </summary>
		public bool Update(int wkfDefinitionID, string SwitchID, params object[] Params)
		{
			bool Function = false;
			string sBSql = string.Empty;
			int lSwitchType = (int)Params[0];
			System.String sDisplayName = (string)Params[1];
			if (sDisplayName.Length > 0)
			{
				sDisplayName = "N'" + modGeneral.GetQuotedString(sDisplayName, true) + "'";
			}
			else
			{
				sDisplayName = "NULL";
			}
			// ToString accepts any boxed type here; the text is then quoted as a literal in the
			// WHERE clause, so 7 becomes N'7'.
			string vFKProcDefinitionID = Params[2].ToString();

			// The row must match both the SwitchID and the definition ID from Params[2]; the
			// wkfDefinitionID argument does not take part in the filter.
			sBSql = " UPDATE tblSwitches SET " + " SwitchType = " + lSwitchType.ToString() + ",DisplayName = " + sDisplayName + " WHERE SwitchID = N'" + modGeneral.GetQuotedString(SwitchID) + "' AND FKProcDefinitionID = N'" + modGeneral.GetQuotedString(vFKProcDefinitionID) + "'";
			if (this.moConn.ExecuteNonQuery(sBSql) > 0)
			{
				Function = true;
			}
			return Function;
		}

		/// <summary>
		/// Params layout: 0 SwitchType int, 1 DisplayName, 2 FKProcDefinitionID, 3 SwitchProcDefID.
		/// It returns the new SwitchID, or -1 when the INSERT affected no row.
		/// </summary>
		public int Add(params object[] Params)
		{
			// No -1 default is set here: if GetNextID throws, the exception propagates instead of
			// a value being returned.
			int Function = 0;
			int lSwitchType = (int)Params[0];
			System.String sDisplayName = (string)Params[1];
			if (sDisplayName.Length > 0)
			{
				sDisplayName = "N'" + modGeneral.GetQuotedString( sDisplayName, true) + "'";
			}
			else
			{
				sDisplayName = "NULL";
			}
			string vFKProcDefinitionID = Params[2].ToString();
			// A null SwitchProcDefID becomes an empty quoted literal instead of NULL.
			System.String vSwitchProcDefID = "N'" + modGeneral.GetQuotedString((string)Params[3] ?? string.Empty) + "'";

			this.moConn.StartSession();
			try
			{
				// Draws the next SwitchID inside the session, using this class's constant.
				Function = System.Convert.ToInt32(modGeneral.GetNextID(this.moConn, CSWITCH));
				// FKProcDefinitionID is written as a quoted literal taken from the ToString text
				// of Params[2].
				System.String sBSql = "INSERT INTO tblSwitches " + " (SwitchID,SwitchType,DisplayName,FKProcDefinitionID,SwitchProcDefID)" + " VALUES (" + Function.ToString() + "," + lSwitchType.ToString() + "," + sDisplayName + ",N'" + modGeneral.GetQuotedString(vFKProcDefinitionID) + "'," + vSwitchProcDefID + ")";
				// Zero affected rows discards the drawn key and reports -1.
				if (this.moConn.ExecuteNonQuery(sBSql) == 0)
				{
					Function = -1;
				}
			}
			finally
			{
				// Ends the session with true whether the try block finished normally or threw.
				this.moConn.EndSession(true);
			}
			return Function;
		}
		#endregion
	}
}
