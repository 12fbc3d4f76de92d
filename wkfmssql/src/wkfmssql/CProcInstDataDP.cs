/*
 * Reads and writes per-instance parameter rows in tblProcInstanceData by building SQL text and
 * running it through the IConnection stored by Init, so Init must run before any other method. Add
 * and Update take the same eleven-slot positional array. They turn each text slot into an N'…'
 * literal or NULL and put a non-blank value into either TextValue or NumericValue, chosen by the
 * data type code. The read methods join tblProcessParams, tblProcessInstance and
 * tblProcInstanceData on definition ID and parameter name, so each row carries the template's
 * metadata next to the instance's stored value. Delete removes either one row or every row of an
 * instance.
 */
using System;
using System.Globalization;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmssql
{
    /// <summary>
    /// MSS data procider for process instance parameters
    /// </summary>
    public class CProcInstDataDP : IProcInstanceParamsDP, IDataSource
    {
        /// <summary>
        /// Compared with both IDs in LoadProcessInstanceParams: -1 as the instance ID reads only
        /// template rows, and -1 as the definition ID drops the definition filter.
        /// </summary>
        const int NEW_OBJECT_ID = -1;
        /// <summary>
        /// Set by Init and dereferenced by every query method, so a call made before Init throws
        /// NullReferenceException.
        /// </summary>
        IConnection moConn;

        /// <summary>
        /// Initialize new instance
        /// </summary>
        /// <param name="poConn"></param>
        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Returns its input unchanged, so Load places the caller's string directly after the FROM
        /// clause; the caller supplies finished SQL clause text rather than anything this method
        /// converts.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }

        /// <summary>
        /// Add new process instance parameter object
        /// </summary>
        /// <param name="Params"></param>
        /// <returns></returns>
        public int Add(params object[] Params)
        {
            int NewID;
            string valueText;
            string valueNumeric;
            // Stays -1 unless the insert runs and affects a row, so -1 is the failure result seen
            // by callers.
            NewID = -1;

            //Get all parameters
            var lintFKProcInstanceID    = (int)Params[0];
            // Slot order is fixed: 0 instance ID, 1 name, 2 value, 3 data type, 4 attributes, 5
            // min, 6 max, 7 parameter type, 8 lookup code, 9 list attribute, 10 relevance; a slot
            // holding another type throws InvalidCastException here.
            var strParameterName        = "N'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
            var value                   = (string)Params[2];
            var intDataType             = (int)Params[3];
            var intAttributes           = (int)Params[4];
            // These casts unbox, so min and max must arrive as boxed doubles; a boxed int throws
            // InvalidCastException. Both are later written with the invariant culture so the
            // decimal separator is always a dot.
            var dblMin                  = (double)Params[5];
            var dblMax                  = (double)Params[6];
            var intParameterType        = (int)Params[7];
            var strLookupTypeCode       = (string)Params[8];
            // An empty lookup code is written as SQL NULL rather than an empty literal; the list
            // attribute and relevance below follow the same rule, and a null string in any of
            // these slots throws at .Length.
            if (strLookupTypeCode.Length > 0)
                strLookupTypeCode = "N'" + modGeneral.GetQuotedString(strLookupTypeCode) + "'";
            else
                strLookupTypeCode = "NULL";
            var strListAttribute        = (string)Params[9];
            if (strListAttribute.Length > 0)
                strListAttribute = "N'" + modGeneral.GetQuotedString(strListAttribute) + "'";
            else
                strListAttribute = "NULL";
            var strRelevance            = (string)Params[10];
            if (strRelevance.Length > 0)
                strRelevance = "N'" + modGeneral.GetQuotedString(strRelevance) + "'";
            else
                strRelevance = "NULL";

            //Need to take care for a client issue when a empty text box is passed. That will break the integer 
            //convert.Workaraound it.
            if ((String.IsNullOrEmpty(value) || (value.Trim().Length == 0)))
            {
                // A null, empty or whitespace-only value writes NULL to both value columns, so
                // numeric types never reach Double.Parse with blank input.
                valueText = "NULL";
                valueNumeric = "NULL";
            }
            else
            {
                // For a non-blank value exactly one of TextValue and NumericValue receives a
                // literal and the other stays NULL.
                switch (intDataType)
                {
                    //Text based data types are stored as text
                    case 1:
                    case 6:
                    case 7:
                    case 8:
                        // Codes 1, 6, 7 and 8 keep the raw string, quoted by GetQuotedString and
                        // prefixed with N so SQL Server reads it as a Unicode literal.
                        valueText = "N'" + modGeneral.GetQuotedString(value) + "'";
                        valueNumeric = "NULL";
                        break;

                    default:
                        // Every other code must parse as a double, so a value such as "abc" throws
                        // FormatException before the session opens. Parse and ToString use the
                        // current culture; under a comma-decimal culture "3,5" becomes 3.5, prints
                        // as "3,5", and the Replace yields "3.5" for the SQL text.
                        valueNumeric = Double.Parse(value).ToString()
                                                          .Replace(",", ".");
                        valueText = "NULL";
                        break;
                }
            }

            // The session covers the ID allocation and the insert; the catch ends it with false
            // and rethrows, and only the normal path ends it with true.
            moConn.StartSession();
            try
            {
            // Allocated inside the session and before the insert, because the INSERT supplies
            // ProcInstanceDataID explicitly instead of leaving it to the database.
            NewID = Convert.ToInt32(modGeneral.GetNextID(moConn, -22));
            //Try to insert the new parameter.
            string SQLCmd = @"INSERT INTO tblProcInstanceData " +
                            @" (ProcInstanceDataID,FKProcInstanceID,ParameterName,TextValue, " +
                            @"  DataType,[Attributes],[Min],[Max],ParameterType,NumericValue,LookupTypeCode,ListAttribute,Relevance) " +
                            @" VALUES (" + NewID.ToString() + "," + lintFKProcInstanceID.ToString() + "," + strParameterName + "," + valueText
                            + "," + intDataType.ToString() + "," + intAttributes.ToString() + "," + dblMin.ToString(CultureInfo.InvariantCulture) + "," + dblMax.ToString(CultureInfo.InvariantCulture)
                            + "," + intParameterType.ToString()
                            + "," + valueNumeric + "," + strLookupTypeCode + "," + strListAttribute + "," + strRelevance + ")";
            
            // A zero row count turns the result into -1, yet the session is still ended with true
            // below.
            if (moConn.ExecuteNonQuery(SQLCmd) == 0)
                NewID = -1;

            }
            catch
            {
                moConn.EndSession(false);
                throw;
            }
            moConn.EndSession(true);
            return NewID;
        }

        /// <summary>
        /// Delete a process instance parameter
        /// </summary>
        /// <param name="ParameterID"></param>
        /// <param name="ProcInstanceID"></param>
        /// <returns></returns>
        public bool Delete(int ParameterID, int ProcInstanceID)
        {
            // A positive ProcInstanceID takes precedence and deletes every parameter row of that
            // instance, ignoring ParameterID; only a zero or negative instance ID deletes the
            // single row named by ParameterID.
            string SQLCmd = string.Empty;

            if (ProcInstanceID > 0)
            {
                SQLCmd = "DELETE FROM tblProcInstanceData WHERE FKProcInstanceID = " + ProcInstanceID.ToString();
            }
            else
            {
                SQLCmd = "DELETE FROM tblProcInstanceData WHERE ProcInstanceDataID = " + ParameterID.ToString();
            }

            // The affected row count is discarded, so true comes back even when nothing matched.
            moConn.ExecuteNonQuery(SQLCmd);
            return true;
        }

        /// <summary>
        /// Returns a list with all parameters for a specified process
        /// </summary>
        /// <param name="ParameterID"></param>
        /// <returns></returns>
        public IListIterator GetParameterByID(int ParameterID)
        {
            string SQLCmd;

            SQLCmd = @"SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,";
            SQLCmd += @"tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,";
            // The template's [Attributes] is aliased TemplateAttributes so that the plain
            // [Attributes] column in the result belongs to the instance data row.
            SQLCmd += @"tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,";
            SQLCmd += @"tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,";
            SQLCmd += @"tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            SQLCmd += @",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
            // Inner joins return nothing unless template, instance and data row all exist; the
            // name join alone would pair a data row with every instance of the definition, which
            // the ProcInstanceID test in the WHERE clause narrows to the row's own instance.
            SQLCmd += @" FROM (tblProcessParams INNER JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) INNER JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            SQLCmd = SQLCmd + " WHERE ProcInstanceDataID = " + ParameterID.ToString() + @" AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            return moConn.Execute(SQLCmd);
        }

        /// <summary>
        /// Get parameters of a process instance
        /// </summary>
        /// <param name="ProcessInstanceID"></param>
        /// <returns></returns>
        public IListIterator GetParameterForProcess(int ProcessInstanceID)
        {
            string SQLCmd;

            SQLCmd = @"SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,";
            SQLCmd += @"tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,";
            SQLCmd += @"tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,";
            SQLCmd += @"tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,";
            SQLCmd += @"tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            SQLCmd += @",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
            // Left joins combined with the IS NULL test keep a template parameter with NULL data
            // columns when no tblProcInstanceData row has its name; data rows that belong to other
            // instances fail the first WHERE test and are dropped.
            SQLCmd += @" FROM (tblProcessParams LEFT JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) LEFT JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            // The instance filter sits in the WHERE clause, so only parameters of the definition
            // behind ProcessInstanceID are returned.
            SQLCmd = SQLCmd + @" WHERE (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL) AND tblProcessInstance.ProcInstanceID = " + ProcessInstanceID.ToString();
            return moConn.Execute(SQLCmd);
        }

        /// <summary>
        /// Load data from source
        /// </summary>
        /// <param name="psQueryXML"></param>
        /// <returns></returns>
        public IListIterator Load(string psQueryXML = "")
        {
            string SQLCmd;
            string qryWhere;

            SQLCmd = @"SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,";
            SQLCmd += @"tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,";
            SQLCmd += @"tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,";
            SQLCmd += @"tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,";
            SQLCmd += @"tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            SQLCmd += @",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
            SQLCmd += @" FROM (tblProcessParams INNER JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) INNER JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName) ";
            // An empty filter returns every instance's parameters.
            qryWhere = ParseFilter(psQueryXML);
            if (String.IsNullOrEmpty(qryWhere))
            {
                SQLCmd = SQLCmd + @" WHERE (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            }
            else
            {
                // The filter is placed after the FROM clause and followed by " AND (...)", so a
                // non-empty filter must begin with WHERE, e.g. "WHERE
                // tblProcessInstance.ProcInstanceID = 5".
                SQLCmd = SQLCmd + @" " + qryWhere + " AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID)";
            }
            return moConn.Execute(SQLCmd);
        }

        /// <summary>
        /// Load parameters for new instance
        /// </summary>
        /// <param name="ProcessDefID"></param>
        /// <param name="ProcessInstanceID"></param>
        /// <returns></returns>
        public IListIterator LoadProcessInstanceParams(int ProcessDefID, int ProcessInstanceID)
        {
            string SQLCmd;

            SQLCmd =  @"SELECT tblProcessParams.ParameterID,tblProcessParams.FKProcDefID,tblProcessParams.ParameterName,";
            SQLCmd += @"tblProcessParams.DisplayName,tblProcessParams.DataType,tblProcessParams.DefaultValue,";
            SQLCmd += @"tblProcessParams.[Attributes] AS TemplateAttributes,tblProcessParams.ParameterType,";
            SQLCmd += @"tblProcessParams.[Min],tblProcessParams.[Max],tblProcessParams.CreatorType,tblProcessParams.ExtendedAttributes,";
            SQLCmd += @"tblProcessParams.Relevance,tblProcessParams.LookupTypeCode,tblProcessParams.ListAttribute";
            // With instance ID -1 only tblProcessParams is read for ProcessDefID, and the NULL
            // columns keep the column set identical to the other branch, so readers can treat both
            // results alike.
            if (ProcessInstanceID == NEW_OBJECT_ID)
            {
                SQLCmd += @",NULL AS ProcInstanceID,NULL AS ProcInstanceDataID,NULL AS TextValue,NULL AS NumericValue,NULL AS [Attributes]";
                SQLCmd += @" FROM tblProcessParams ";
                SQLCmd = SQLCmd + @" WHERE tblProcessParams.FKProcDefID = " + ProcessDefID.ToString();
            }
            else
            {
                SQLCmd += @",tblProcessInstance.ProcInstanceID AS ProcInstanceID,tblProcInstanceData.ProcInstanceDataID AS ProcInstanceDataID, tblProcInstanceData.TextValue AS TextValue, tblProcInstanceData.NumericValue AS NumericValue, tblProcInstanceData.[Attributes] AS [Attributes]";
                // Unlike GetParameterForProcess, this data join also matches rows whose
                // ParameterName is NULL.
                SQLCmd += @" FROM (tblProcessParams LEFT JOIN tblProcessInstance ON tblProcessParams.FKProcDefID=tblProcessInstance.FKProcDefID) LEFT JOIN tblProcInstanceData ON (tblProcInstanceData.ParameterName=tblProcessParams.ParameterName OR tblProcInstanceData.ParameterName IS NULL) ";
                // A definition ID of -1 filters by instance only and takes the definition from the
                // instance join; otherwise both IDs must match.
                if (ProcessDefID == NEW_OBJECT_ID)
                {
                    SQLCmd = SQLCmd + @" WHERE tblProcessInstance.ProcInstanceID = " + ProcessInstanceID.ToString() + @" AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL)";
                }
                else
                {
                    SQLCmd = SQLCmd + @" WHERE tblProcessParams.FKProcDefID = " + ProcessDefID.ToString() + @" AND tblProcessInstance.ProcInstanceID = " + ProcessInstanceID.ToString() + @" AND (tblProcessInstance.ProcInstanceID=tblProcInstanceData.FKProcInstanceID OR tblProcInstanceData.FKProcInstanceID IS NULL)";
                }
            }
            return moConn.Execute(SQLCmd);
        }

        /// <summary>
        /// Check if parameter exist for process
        /// </summary>
        /// <param name="psName"></param>
        /// <param name="ProcessInstanceID"></param>
        /// <returns></returns>
        public bool ParameterExist(string psName, int ProcessInstanceID)
        {
            // The name is escaped for LIKE first and only then quoted by GetQuotedString, so
            // quoting applies to the escaped text.
            string lsName = modQueryHelper.EscapeLikeExpression(psName);

            // Scoped to FKProcInstanceID, so the same name under another instance does not count.
            return modQueryHelper.Exists(moConn, "tblProcInstanceData", "FKProcInstanceID = " + ProcessInstanceID.ToString() 
                + " AND ParameterName LIKE N'" + modGeneral.GetQuotedString(lsName) + "'");
        }

        /// <summary>
        /// Update process instance parameter
        /// </summary>
        /// <param name="ParameterID"></param>
        /// <param name="Params"></param>
        /// <returns></returns>
        public bool Update(int ParameterID, params object[] Params)
        {
            // Parses Params exactly as Add does, with the same eleven slots, NULL rules and
            // text/numeric split; only the statement differs, and no session is opened.
            var lbRetVal = false;
            string valueText;
            string valueNumeric;

            //Get all parameters
            var lintFKProcInstanceID    = (int)Params[0];
            var strParameterName        = "N'" + modGeneral.GetQuotedString((string)Params[1]) + "'";
            var value                   = (string)Params[2];
            var intDataType             = (int)Params[3];
            var intAttributes           = (int)Params[4];
            var dblMin                  = (double)Params[5];
            var dblMax                  = (double)Params[6];
            var intParameterType        = (int)Params[7];
            var strLookupTypeCode       = (string)Params[8];
            if (strLookupTypeCode.Length > 0)
                strLookupTypeCode = "N'" + modGeneral.GetQuotedString(strLookupTypeCode) + "'";
            else
                strLookupTypeCode = "NULL";
            var strListAttribute        = (string)Params[9];
            if (strListAttribute.Length > 0)
                strListAttribute = "N'" + modGeneral.GetQuotedString(strListAttribute) + "'";
            else
                strListAttribute = "NULL";
            var strRelevance            = (string)Params[10];
            if (strRelevance.Length > 0)
                strRelevance = "N'" + modGeneral.GetQuotedString(strRelevance) + "'";
            else
                strRelevance = "NULL";

            //Need to take care for a client issue when a empty text box is passed. That will break the integer 
            //convert.Workaraound it.
            if ((String.IsNullOrEmpty(value) || (value.Trim().Length == 0)))
            {
                // Blank input clears both stored values instead of keeping the old ones.
                valueText = "NULL";
                valueNumeric = "NULL";
            }
            else
            {
                switch (intDataType)
                {
                    //Text based data types are stored as text
                    case 1:
                    case 6:
                    case 7:
                    case 8:
                        valueText = "N'" + modGeneral.GetQuotedString(value) + "'";
                        valueNumeric = "NULL";
                        break;

                    default:
                        // A non-numeric value for a non-text code throws FormatException here,
                        // before any SQL runs.
                        valueNumeric = Double.Parse(value).ToString()
                                                          .Replace(",", ".");
                        valueText = "NULL";
                        break;
                }
            }

            // Every column is overwritten, including FKProcInstanceID and ParameterName, so
            // callers must pass the full row rather than only the changed fields.
            string SQLCmd = "UPDATE tblProcInstanceData SET " 
                          + " FKProcInstanceID = " + lintFKProcInstanceID.ToString()
                          + " ,ParameterName = " + strParameterName
                          + " ,TextValue = " + valueText 
                          + " ,DataType = "+intDataType.ToString()
                          + " ,[Attributes] = "+intAttributes.ToString()
                          + " ,[Min] = "+dblMin.ToString(CultureInfo.InvariantCulture)
                          + " ,[Max] = "+dblMax.ToString(CultureInfo.InvariantCulture)
                          + " ,ParameterType = "+intParameterType.ToString()
                          + " ,NumericValue = " + valueNumeric
                          + " ,LookupTypeCode = " + strLookupTypeCode
                          + " ,ListAttribute = " + strListAttribute
                          + " ,Relevance = " + strRelevance
                          + " WHERE ProcInstanceDataID = " + ParameterID.ToString();
            // True only when at least one row matched ParameterID.
            if (moConn.ExecuteNonQuery(SQLCmd) > 0) 
                lbRetVal = true;

            return lbRetVal;
        }
    }
}
