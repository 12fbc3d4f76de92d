/*
 * Stores and reads a process instance's parameter values in tblProcInstanceData, and joins them
 * with the parameter templates in tblProcessParams through the instance's process definition. Init
 * must be called first, because every method uses the stored connection. Add and Update take the
 * same eleven positional values and turn them into SQL literals the same way: each value goes into
 * either TextValue or NumericValue depending on its data type, and empty optional strings become
 * NULL. The readers return an IListIterator whose columns are the same in every query, so callers
 * can read template rows and value rows the same way.
 */
using System;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmysql
{
    /// <summary>
    /// Data provider for parameter values; one instance works through the single connection given
    /// to Init.
    /// </summary>
    public class CProcInstDataDP : IProcInstanceParamsDP, IDataSource
    {

        /// <summary>
        /// Set by Init and used by every query; a method called before Init has no connection.
        /// </summary>
        private IConnection moConn;
        /// <summary>
        /// Marks a process definition or instance that has not been saved yet;
        /// LoadProcessInstanceParams compares both of its ID arguments against it.
        /// </summary>
        private const int NEW_OBJECT_ID = -1;

        #region IProcParams Members

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        #endregion

        #region IProcInstanceParamsDP Members


        /// <summary>
        /// Returns the text unchanged, so Load inserts the caller's string into the SQL as it is.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
           

            return psQueryXML;
        }

        /// <summary>
        /// Inserts one value row and returns its new ProcInstanceDataID, or -1 when the insert
        /// affects no rows. poParams must hold, in order: instance ID (int), name, value, data type
        /// (int), attributes (int), min (double), max (double), parameter type (int), lookup type
        /// code, list attribute and relevance (strings). A wrong type throws InvalidCastException.
        /// A null string at index 8, 9 or 10 throws NullReferenceException when its Length is read.
        /// </summary>
        public int Add(params object[] poParams)
        {
            int liReturnID = 0;
            string lsSQLStatement = string.Empty;
            string lsValueText = string.Empty;
            string lsValueNumber = string.Empty;
            liReturnID = -1;
            int liProcInstID = (int)poParams[0];
            string lsParameterName = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            string lsValue = (string)poParams[2];
            int liDataType = (int)poParams[3];
            int liAttributes = (int)poParams[4];
            double ldMin = (double)poParams[5];
            double ldMax = (double)poParams[6];
            int liParameterType = (int)poParams[7];
            // A null, empty or whitespace-only value stores NULL in both TextValue and
            // NumericValue, whatever the data type is.
            if (string.IsNullOrEmpty(lsValue) || lsValue.Trim().Length == 0)
            {
                lsValueText = "NULL";
                lsValueNumber = "NULL";
            }
            else
            {
                switch (liDataType)
                {
                    // These four types are kept as quoted text; every other data type is treated
                    // as a number.
                    case (int)EnumParameterDataTypes.edtBoolean:
                    case (int)EnumParameterDataTypes.edtLookup:
                    case (int)EnumParameterDataTypes.edtCustomEntity:
                    case (int)EnumParameterDataTypes.edtProgramClass:
                        lsValueText = "'" + modGeneral.GetQuotedString(lsValue, false) + "'";
                        lsValueNumber = "NULL";
                        break;
                    default:
                        // double.Parse and ToString both use the current culture, and the comma is
                        // then changed to a dot for SQL. For example, under a comma-decimal
                        // culture "3,5" parses to 3.5, prints as "3,5" and is sent as 3.5. Text
                        // that is not a number throws FormatException before any session is
                        // opened.
                        lsValueNumber = double.Parse(lsValue).ToString().Replace(",", ".");
                        lsValueText = "NULL";
                        break;
                }
            }
            // The index-9 and index-8 strings are read in reverse order, but each one still goes
            // to its own column: an empty string becomes NULL, any other value a quoted literal.
            string lsListAttribute = (string)poParams[9];

            if (lsListAttribute.Length > 0)
            {
                lsListAttribute = "'" + modGeneral.GetQuotedString(lsListAttribute, true) + "'";

            }
            else
            {
                lsListAttribute = "NULL";
            }

            string lsLookupTypeCode = (string)poParams[8];
            if (lsLookupTypeCode.Length > 0)
            {
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString(lsLookupTypeCode, true) + "'";

            }
            else
            {
                lsLookupTypeCode = "NULL";
            }


            string lsRelevance = (string)poParams[10];
            if (lsRelevance.Length > 0)
            {
                lsRelevance = "'" + modGeneral.GetQuotedString(lsRelevance, true) + "'";

            }
            else
            {
                lsRelevance = "NULL";
            }
    

          
            // The new ID is fetched and the row inserted inside one session, so that both steps
            // share it.
            moConn.StartSession();
            try
            {
            // GetNextID returns text, which is parsed to int; text that is not a number throws and
            // reaches the catch below.
            liReturnID = int.Parse(modGeneral.GetNextID(moConn, (int)EnumObjects.ctProcessInstanceData));
            lsSQLStatement = "INSERT INTO tblProcInstanceData ";
            lsSQLStatement += " (ProcInstanceDataID,FKProcInstanceID,ParameterName,TextValue, DataType,`Attributes`,`Min`,`Max`,ParameterType,NumericValue,LookupTypeCode,ListAttribute,Relevance)";
            // Min and Max are formatted with the invariant culture, so the SQL always gets a dot
            // decimal separator whatever the thread culture is.
            lsSQLStatement += " VALUES (" + liReturnID.ToString() + "," + liProcInstID.ToString() + "," + lsParameterName + "," + lsValueText + "," + liDataType.ToString() + "," + liAttributes.ToString() + "," + ldMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + ldMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + liParameterType.ToString() + "," + lsValueNumber + "," + lsLookupTypeCode + "," + lsListAttribute + "," + lsRelevance + ")";
            // If zero rows are affected, the generated ID is still used up but the caller receives
            // -1.
            if (moConn.ExecuteNonQuery(lsSQLStatement) == 0)
            {
                liReturnID = -1;
            }
            }
            catch
            {
                // On any exception the session is ended with false before the exception is
                // rethrown. On the success path it is ended with true.
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return liReturnID;
        }

        /// <summary>
        /// When piProcInstanceID is greater than 0, every value row of that instance is deleted and
        /// piParameterID is ignored. For example, Delete(7, 12) deletes all rows of instance 12,
        /// not row 7. Otherwise only the row with ID piParameterID is deleted. The method always
        /// returns true, even when nothing was deleted.
        /// </summary>
        public bool Delete(int piParameterID, int piProcInstanceID)
        {
            string lsSQLStatement = string.Empty;
            if (piProcInstanceID > 0)
            { 
                lsSQLStatement = "DELETE FROM tblProcInstanceData WHERE FKProcInstanceID = " + piProcInstanceID.ToString();
            }
            else
            {
                lsSQLStatement = "DELETE FROM tblProcInstanceData WHERE ProcInstanceDataID = " + piParameterID.ToString();
            }
            
            moConn.ExecuteNonQuery(lsSQLStatement);
            return true;
        }

        public IListIterator GetParameterByID(int piParameterID)
        {
            // TemplateAttributes is an alias for the template's Attributes column, so it does not
            // clash with the value row's own Attributes column chosen below.
            string lsSQLStatement = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.`Attributes` AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.`Min`,tblProcessParams.`Max`,tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            lsSQLStatement += ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.`Attributes` AS `Attributes`";
            // A value row is matched to its template by parameter name, and the template is
            // reached through the instance's process definition.
            lsSQLStatement += " FROM (tblProcessParams INNER JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) INNER JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            // Because the joins are inner joins, no row is returned unless the value row exists,
            // its instance exists, and that instance's definition has a parameter with the same
            // name.
            lsSQLStatement += " WHERE ProcInstanceDataID = " + piParameterID.ToString() + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            return moConn.Execute(lsSQLStatement);
        }

        /// <summary>
        /// Returns the template parameters of one instance's definition together with that
        /// instance's stored values, if there are any.
        /// </summary>
        public IListIterator GetParameterForProcess(int piProcessInstanceID)
        {
            string lsSQLStatement = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.`Attributes` AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.`Min`,tblProcessParams.`Max`,tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            lsSQLStatement += ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.`Attributes` AS `Attributes`";
            // The LEFT JOINs keep template rows that have no matching value row; in that case the
            // value columns come back NULL.
            lsSQLStatement += " FROM (tblProcessParams LEFT JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) LEFT JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            // A row is kept when its value belongs to the requested instance or when no value row
            // matched the parameter name at all.
            lsSQLStatement += " WHERE (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL) AND tblProcessInstance.ProcInstanceID = " + piProcessInstanceID.ToString();
            return moConn.Execute(lsSQLStatement);
        }

        /// <summary>
        /// Returns joined template and value rows; psQueryXML is inserted into the SQL as raw text
        /// by way of ParseFilter.
        /// </summary>
        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQLStatement = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.`Attributes` AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.`Min`,tblProcessParams.`Max`,tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            lsSQLStatement += ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.`Attributes` AS `Attributes`";
            lsSQLStatement += " FROM (tblProcessParams INNER JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) INNER JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";

            // The filter is placed directly after the FROM clause and is followed by " AND (...)".
            // It must therefore begin with WHERE and a condition, or the SQL is invalid.
            string lsFilter = ParseFilter(psQueryXML);

            // With no filter, the query still joins each value row only to its own instance.
            if (string.IsNullOrEmpty(lsFilter))
            {
                lsSQLStatement += " WHERE (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            }
            else
            {
                lsSQLStatement += " " + lsFilter + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            }
           
            
            
            
            return moConn.Execute(lsSQLStatement);

        }
        /// <summary>
        /// Loads the parameter rows that an instance form needs, with the same columns as the other
        /// readers, so callers treat new and saved instances alike.
        /// </summary>
        public IListIterator LoadProcessInstanceParams(int piProcessDefID, int piProcessInstanceID)
        {
            string lsSQLStatement = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.`Attributes` AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.`Min`,tblProcessParams.`Max`,tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            // For an unsaved instance only the definition's templates are read, with the five
            // instance and value columns selected as NULL so the column set stays the same.
            if (piProcessInstanceID == NEW_OBJECT_ID)
            {
                lsSQLStatement += ",NULL AS ProcInstanceID,NULL AS ProcInstanceDataID,NULL AS TextValue,NULL AS NumericValue,NULL AS `Attributes`";
                lsSQLStatement += " FROM tblProcessParams ";
                lsSQLStatement += " WHERE tblProcessParams.FKProcDefID = " + piProcessDefID.ToString();
            }
            else
            {
                lsSQLStatement += ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.`Attributes` AS `Attributes`";
                // The join also accepts value rows whose ParameterName is NULL.
                lsSQLStatement += " FROM (tblProcessParams LEFT JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) LEFT JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName OR tblProcInstanceData.ParameterName IS NULL) ";
                // When only the definition ID is NEW_OBJECT_ID, rows are filtered by the instance
                // alone. When both IDs are real, the definition ID is also required to match.
                if (piProcessDefID == NEW_OBJECT_ID)
                {
                    lsSQLStatement += " WHERE tblProcessInstance.ProcInstanceID = " + piProcessInstanceID.ToString() + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL)";
                }
                else
                {
                    lsSQLStatement += " WHERE tblProcessParams.FKProcDefID = " + piProcessDefID.ToString() + " AND tblProcessInstance.ProcInstanceID = " + piProcessInstanceID.ToString() + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL)";
                }
            }
            return moConn.Execute(lsSQLStatement);
        }

        /// <summary>
        /// Tests whether the instance already has a value row whose name matches psName. The name
        /// is escaped for LIKE before quoting, so any wildcard characters in it are matched
        /// literally.
        /// </summary>
        public bool ParameterExist(string psName, int piProcessInstanceID)
        {
            string lsName = modQueryHelper.EscapeLikeExpression(psName);
            return modQueryHelper.Exists(moConn, "tblProcInstanceData", "FKProcInstanceID = " + piProcessInstanceID.ToString() + " AND ParameterName LIKE '" + modGeneral.GetQuotedString(lsName, true) + "'");
        }

        /// <summary>
        /// Overwrites the row piParameterID with the same eleven positional values that Add takes.
        /// Index 0 also rewrites FKProcInstanceID, so a row can be moved to another instance. No
        /// session is opened here. Returns true only when the database reports at least one
        /// affected row.
        /// </summary>
        public bool Update(int piParameterID, params object[] poParams)
        {
            bool lbReturnValue = false;
            string lsValueText = string.Empty;
            string lsValueNumber = string.Empty;
            int liProcInstID = (int)poParams[0];
            string lsParameterName = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            string lsValue = (string)poParams[2];
            int liDataType = (int)poParams[3];
            int liAttributes = (int)poParams[4];
            double ldMin = (double)poParams[5];
            double ldMax = (double)poParams[6];
            int liParameterType = (int)poParams[7];
            // The value conversion matches Add: blank means NULL in both columns; the four text
            // types go to TextValue; any other type is parsed as a number for NumericValue.
            if (string.IsNullOrEmpty(lsValue) || lsValue.Trim().Length == 0)
            {
                lsValueText = "NULL";
                lsValueNumber = "NULL";
            }
            else
            {
                switch (liDataType)
                {
                    case (int)EnumParameterDataTypes.edtBoolean:
                    case (int)EnumParameterDataTypes.edtLookup:
                    case (int)EnumParameterDataTypes.edtCustomEntity:
                    case (int)EnumParameterDataTypes.edtProgramClass:
                        lsValueText = "'" + modGeneral.GetQuotedString(lsValue, false) + "'";
                        lsValueNumber = "NULL";
                        break;
                    default:
                        // Uses the same current-culture parse and comma-to-dot change as Add, so a
                        // value that is not a number throws FormatException before any SQL runs.
                        lsValueNumber = double.Parse(lsValue).ToString().Replace(",", ".");
                        lsValueText = "NULL";
                        break;
                }
            }

            // An empty list attribute, lookup type code or relevance string clears its column to
            // NULL instead of keeping the old value.
            string lsListAttribute = (string)poParams[9];
            if (lsListAttribute.Length > 0)
            {
                lsListAttribute = "'" + modGeneral.GetQuotedString(lsListAttribute, true) + "'";
            }
            else
            {
                lsListAttribute = "NULL";
            }

            string lsLookupTypeCode = (string)poParams[8];
            if (lsLookupTypeCode.Length > 0)
            {
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString(lsLookupTypeCode, true) + "'";
            }
            else
            {
                lsLookupTypeCode = "NULL";
            }

            string lsRelevance = (string)poParams[10];
            if (lsRelevance.Length > 0)
            {
                lsRelevance = "'" + modGeneral.GetQuotedString(lsRelevance, true) + "'";
            }
            else
            {
                lsRelevance = "NULL";
            }
            // Every column is assigned, so all eleven values must be present even when only one of
            // them changes.
            string lsSQLStatement = "UPDATE tblProcInstanceData SET  ";
            lsSQLStatement += " FKProcInstanceID = " + liProcInstID.ToString() + " ";
            lsSQLStatement += ",ParameterName = " + lsParameterName + " ";
            lsSQLStatement += ",TextValue = " + lsValueText + " ";
            lsSQLStatement += ",DataType = " + liDataType.ToString() + " ";
            lsSQLStatement += ",`Attributes` = " + liAttributes.ToString() + " ";
            lsSQLStatement += ",`Min` = " + ldMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ";
            lsSQLStatement += ",`Max` = " + ldMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ";
            lsSQLStatement += ",ParameterType = " + liParameterType.ToString() + " ";
            lsSQLStatement += ",NumericValue = " + lsValueNumber + " ";
            lsSQLStatement += ",LookupTypeCode = " + lsLookupTypeCode + " ";
            lsSQLStatement += ",ListAttribute = " + lsListAttribute + " ";
            lsSQLStatement += ",Relevance = " + lsRelevance + " ";
            lsSQLStatement += " WHERE ProcInstanceDataID = " + piParameterID.ToString();
            if (moConn.ExecuteNonQuery(lsSQLStatement) > 0)
            {
                lbReturnValue = true;
            }
            return lbReturnValue;
        }
        #endregion
    }
}
