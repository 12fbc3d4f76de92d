/*
 * Reads and writes the parameter values of workflow process instances in tblProcInstanceData. It
 * builds SQL text and runs it through the IConnection handed to Init, so Init must be called
 * before any other method. Add and Update take the same positional object array and turn each
 * element into a SQL literal or the keyword NULL. The read methods join the template parameters in
 * tblProcessParams to tblProcessInstance by process definition, and to the stored values by
 * parameter name. Each returned row therefore carries both the template's settings and the
 * instance's own value.
 */
using System;
using WkfHelper;
using wll;

namespace wkfAccess
{
    public class CProcInstDataDP : IProcInstanceParamsDP, IDataSource
    {
        #region Internal Fields
        /// <summary>
        /// Set only by Init and null until then, so calling any other method first throws
        /// NullReferenceException.
        /// </summary>
        private IConnection moConn;
		/// <summary>
		/// Sentinel ID for an object that has not been saved yet; LoadProcessInstanceParams
		/// compares both of its IDs against it.
		/// </summary>
		private const int NEW_OBJECT_ID = -1;
		#endregion Internal Fields

        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Returns the filter unchanged, so Load inserts the caller's text into the SQL exactly as
        /// written.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        /// <summary>
        /// Params is positional: 0 instance ID, 3 data type, 4 attributes and 7 parameter type are
        /// ints; 5 and 6 are min and max as boxed doubles, so a boxed int there throws
        /// InvalidCastException; 1 name, 2 value, 8 lookup type code, 9 list attribute and 10
        /// relevance are strings. The last three must not be null because their Length is read.
        /// Returns the new ProcInstanceDataID, or -1 when the insert affects no rows.
        /// </summary>
        public int Add(params object[] Params)
        {
            int liResult = 0;
            string lsSQL = string.Empty;
            string lsNumericValue = string.Empty;
            string lsTextValue = string.Empty;

            liResult = -1;
            int piProcessInstanceID = (int)Params[0];
            string lsParameterName = "'" + modGeneral.GetQuotedString((string)Params[1],true) + "'";
            string lsValue = (string)Params[2];
            int liDataType = (int)Params[3];
            int liAttributes = (int)Params[4];
            double liMinValue = (double)Params[5];
            double liMaxValue = (double)Params[6];
            int liParameterType = (int)Params[7];
            // A null, empty or whitespace-only value stores NULL in both TextValue and
            // NumericValue, whatever the data type.
            if (string.IsNullOrEmpty(lsValue) || lsValue.Trim().Length == 0)
            {
                lsTextValue = "NULL";
                lsNumericValue = "NULL";
            }
            else
            {
                switch (liDataType)
                {
                    case (int)CDataProcessHelper.EnumDataType.EDTInteger:
                    case (int)CDataProcessHelper.EnumDataType.EDTBoolean:
                    case (int)CDataProcessHelper.EnumDataType.EDTReal:
                    case (int)CDataProcessHelper.EnumDataType.EDTLong:
                        {
                            lsTextValue = "'" + modGeneral.GetQuotedString(lsValue) + "'";
                            lsNumericValue = "NULL";
                            break;
                        }
                    default:
                        {
                            // double.Parse uses the current culture and throws FormatException on
                            // non-numeric text. The replace turns a decimal comma into the dot a
                            // SQL literal needs, so 2,5 is written as 2.5.
                            lsNumericValue = double.Parse(lsValue).ToString().Replace(",",".");
                            lsTextValue = "NULL";
                            break;
                        }
                }
            }
            string lsLookupTypeCode = (string)Params[8];
            // An empty optional string becomes the SQL keyword NULL rather than an empty quoted
            // string; the list attribute and relevance below follow the same rule.
            if (lsLookupTypeCode.Length > 0)
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString((string)Params[8], true) + "'";
            else
                lsLookupTypeCode = "NULL";
            string lsListAttribute = (string)Params[9];
            if (lsListAttribute.Length > 0)
                lsListAttribute = "'" + modGeneral.GetQuotedString((string)Params[9], true) + "'";
            else
                lsListAttribute = "NULL";

            string lsRelevance = (string)Params[10];
            if (lsRelevance.Length > 0)
                lsRelevance = "'" + modGeneral.GetQuotedString((string)Params[10], true) + "'";
            else
                lsRelevance = "NULL";

            // The ID is drawn and the row inserted within one session. Any exception ends the
            // session with false and is rethrown; only a normal run ends it with true.
            moConn.StartSession();
            try
            {
            // The key comes from modGeneral.GetNextID inside the session, so drawing the ID and
            // inserting the row share that session.
            liResult = Convert.ToInt32(modGeneral.GetNextID(moConn, -22));
            // Min and max get the same comma-to-dot replacement as numeric values. Without it, 1,5
            // under a decimal-comma culture would be read by SQL as two separate values and shift
            // every later column.
            lsSQL = "INSERT INTO tblProcInstanceData " +
                    " (ProcInstanceDataID,FKProcInstanceID,ParameterName,TextValue, " +
                    "DataType,[Attributes],[Min],[Max],ParameterType,NumericValue,LookupTypeCode,ListAttribute,Relevance) " +
                    "VALUES ("
                        + liResult.ToString() + "," +
                        piProcessInstanceID.ToString() + "," +
                        lsParameterName + "," +
                        lsTextValue + "," +
                        liDataType.ToString() + "," +
                        liAttributes.ToString() + "," +
                        liMinValue.ToString().Replace(",", ".") + "," +
                        liMaxValue.ToString().Replace(",", ".") + "," +
                        liParameterType.ToString() + "," +
                        lsNumericValue + "," +
                        lsLookupTypeCode + "," +
                        lsListAttribute + "," +
                        lsRelevance +
                    ")";
            // A zero row count turns the already drawn ID back into -1, so callers cannot tell an
            // unused ID from a failed insert.
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
            {
                liResult = -1;
            }
            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);

            return liResult;
        }

        /// <summary>
        /// A positive piProcInstanceID takes precedence and removes every value row of that
        /// instance; otherwise only row piParameterID is removed. Always returns true.
        /// </summary>
        public bool Delete(int piParameterID, int piProcInstanceID)
        {
            string lsSQL = string.Empty;

            if (piProcInstanceID > 0)
            {
               lsSQL = "DELETE FROM tblProcInstanceData WHERE FKProcInstanceID = " + piProcInstanceID.ToString();
            }
            else
            {
                lsSQL = "DELETE FROM tblProcInstanceData WHERE ProcInstanceDataID = " + piParameterID.ToString();
            }

            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        /// <summary>
        /// The inner joins require the value row, its process instance, and a template parameter
        /// with the same name on that instance's definition, all at once. The template's Attributes
        /// are aliased TemplateAttributes so they do not clash with the value row's own
        /// [Attributes] column.
        /// </summary>
        public IListIterator GetParameterByID(int piParameterID)
        {
            string lsSQL = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            lsSQL +=              ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
            lsSQL +=       " FROM (tblProcessParams INNER JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) INNER JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            // The extra instance match keeps a value row from being paired with an instance of the
            // same definition that it does not belong to.
            lsSQL = lsSQL + " WHERE ProcInstanceDataID = " + piParameterID.ToString() + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Left joins plus the IS NULL alternative let template parameters that have no value row
        /// at all still appear for the instance, with null value columns.
        /// </summary>
        public IListIterator GetParameterForProcess(int piProcessInstanceID)
        {
            string lsSQL = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            lsSQL += ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
            lsSQL += " FROM (tblProcessParams LEFT JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) LEFT JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            lsSQL = lsSQL + " WHERE (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL) AND tblProcessInstance.ProcInstanceID = " + piProcessInstanceID.ToString();
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Without a filter, every stored value is listed with its template. A filter must be a
        /// complete clause beginning with WHERE, because the instance match is appended with AND.
        /// For example, "WHERE tblProcInstanceData.ParameterName = 'X'" yields "... WHERE
        /// tblProcInstanceData.ParameterName = 'X' AND (...)".
        /// </summary>
        public IListIterator Load(string psQueryXML = "")
        {
            string lsSQL = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            lsSQL +=      ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
            lsSQL +=      " FROM (tblProcessParams INNER JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) INNER JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            string lsWHERE = this.ParseFilter(psQueryXML);
            if (string.IsNullOrEmpty(lsWHERE))
            {
                lsSQL = lsSQL + " WHERE (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            }
            else
            {
                lsSQL = lsSQL + " " + lsWHERE + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            }
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Chooses one of three queries. For an unsaved instance (-1) it lists the definition's
        /// template parameters with NULL placeholders in the instance columns, so callers see the
        /// same column set as for a saved instance. For a saved instance with definition -1 it
        /// filters by instance only; otherwise it filters by both definition and instance.
        /// </summary>
        public IListIterator LoadProcessInstanceParams(int piProcessDefID, int piProcessInstanceID)
        {
            string lsSQL = "SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            //Yeni nesne oluşturma aşamasında
            if (piProcessInstanceID == NEW_OBJECT_ID)
            {
                lsSQL += ",NULL AS ProcInstanceID,NULL AS ProcInstanceDataID,NULL AS TextValue,NULL AS NumericValue,NULL AS [Attributes]";
                lsSQL += " FROM tblProcessParams ";
                lsSQL = lsSQL + " WHERE tblProcessParams.FKProcDefID = " + piProcessDefID.ToString();
            }
            else
            {
                lsSQL += ",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
                lsSQL += " FROM (tblProcessParams LEFT JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) LEFT JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName OR tblProcInstanceData.ParameterName IS NULL) ";
                if (piProcessDefID == NEW_OBJECT_ID)
                {
                    lsSQL = lsSQL + " WHERE tblProcessInstance.ProcInstanceID = " + piProcessInstanceID.ToString() + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL)";
                }
                else
                {
                    lsSQL = lsSQL + " WHERE tblProcessParams.FKProcDefID = " + piProcessDefID.ToString() + " AND tblProcessInstance.ProcInstanceID = " + piProcessInstanceID.ToString() + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL)";

                }
            }
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// The name is compared with LIKE within one instance, so it is passed through
        /// modQueryHelper.EscapeLikeExpression before being quoted.
        /// </summary>
        public bool ParameterExist(string psName, int piProcessInstanceID)
        {
            string lsParameter = modQueryHelper.EscapeLikeExpression(psName);
            return modQueryHelper.Exists(moConn, "tblProcInstanceData", "FKProcInstanceID = " + piProcessInstanceID.ToString() + " AND ParameterName LIKE '" + modGeneral.GetQuotedString(lsParameter,true)+ "'");
        }
        /// <summary>
        /// Takes the same positional Params layout as Add and rewrites every column of row
        /// piParameterID, including its instance and name. Unlike Add, it runs outside a session.
        /// Returns true only when at least one row was affected.
        /// </summary>
        public bool Update(int piParameterID, params object[] Params)
        {
            bool lbResult = false;
            string lsSQL = string.Empty;
            string lsNumericValue = string.Empty;
            string lsTextValue = string.Empty;

            int piProcessInstanceID = (int)Params[0];
            string lsParameterName = "'" + modGeneral.GetQuotedString((string)Params[1],true) + "'";
            string lsValue = (string)Params[2];
            int liDataType = (int)Params[3];
            int liAttributes = (int)Params[4];
            double liMinValue = (double)Params[5];
            double liMaxValue = (double)Params[6];
            int liParameterType = (int)Params[7];

            // Same empty-value rule as Add: both value columns become NULL.
            if (string.IsNullOrEmpty(lsValue) || lsValue.Trim().Length == 0)
            {
                lsTextValue = "NULL";
                lsNumericValue = "NULL";
            }
            else
            {
                switch (liDataType)
                {
                    case (int)CDataProcessHelper.EnumDataType.EDTInteger:
                    case (int)CDataProcessHelper.EnumDataType.EDTBoolean:
                    case (int)CDataProcessHelper.EnumDataType.EDTReal:
                    case (int)CDataProcessHelper.EnumDataType.EDTLong:
                        {
                            lsTextValue = "'" + modGeneral.GetQuotedString(lsValue,true) + "'";
                            lsNumericValue = "NULL";
                            break;
                        }
                    default:
                        {
                            lsNumericValue = double.Parse(lsValue).ToString().Replace(",", ".");
                            lsTextValue = "NULL";
                            break;
                        }
                }
            }
            string lsLookupTypeCode = (string)Params[8];
            if (lsLookupTypeCode.Length > 0)
                lsLookupTypeCode = "'" + modGeneral.GetQuotedString((string)Params[8],true) + "'";
            else
                lsLookupTypeCode = "NULL";
            string lsListAttribute = (string)Params[9];
            if (lsListAttribute.Length > 0)
                lsListAttribute = "'" + modGeneral.GetQuotedString((string)Params[9], true) + "'";
            else
                lsListAttribute = "NULL";

            string lsRelevance = (string)Params[10];
            if (lsRelevance.Length > 0)
                lsRelevance = "'" + modGeneral.GetQuotedString((string)Params[10],true) + "'";
            else
                lsRelevance = "NULL";

            // Min and max use the comma-to-dot replacement for the same reason as in Add; the key
            // itself is never changed.
            lsSQL = "UPDATE tblProcInstanceData SET  FKProcInstanceID = " +
                                        piProcessInstanceID.ToString() + " ,ParameterName = " +
                                        lsParameterName + " ,TextValue = " +
                                        lsTextValue + " ,DataType = " +
                                        liDataType.ToString() + " ,[Attributes] = " +
                                        liAttributes.ToString() + " ,[Min] = " +
                                        liMinValue.ToString().Replace(",", ".") + " ,[Max] = " +
                                        liMaxValue.ToString().Replace(",", ".") + " ,ParameterType = " +
                                        liParameterType.ToString() + " ,NumericValue = " +
                                        lsNumericValue + " ,LookupTypeCode = " +
                                        lsLookupTypeCode + " ,ListAttribute = " +
                                        lsListAttribute + " ,Relevance = " +
                                        lsRelevance +

                                    " WHERE ProcInstanceDataID = " + piParameterID.ToString();
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
            {
                lbResult = true;
            }

            return lbResult;
        }
    }
}
