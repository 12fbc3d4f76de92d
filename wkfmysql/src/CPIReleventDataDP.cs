/*
 * Persists workflow parameter values in tblPIReleventData and task-instance property values in
 * tblAIPropertyData on MySQL by building SQL text and running it through the IConnection that Init
 * stores. Both classes follow one pattern: Add and Update take positional object arrays, turn each
 * slot into a quoted literal or NULL, and Add draws a new key from modGeneral.GetNextID inside a
 * StartSession/EndSession pair. Read methods return the IListIterator produced by Execute. Filters
 * given to Load are spliced in verbatim after the FROM clause, so callers write the SQL clause
 * themselves. Property reads pair each instance value with its template row from
 * tblActivityPropertyBag.
 */
using System;
using System.Linq;
using WkfHelper;

namespace wkfmysql
{
    /// <summary>
    /// Data provider for tblPIReleventData rows, each of which names an owning process instance
    /// (FKProcInstanceID) and an entity through EntityID plus EntityType.
    /// </summary>
    public class CPIReleventDataDP : IParameterValueDP, IDataSource
    {
        /// <summary>
        /// EntityType column codes; Delete writes ENTITYTYPE_ACTIVITY into its WHERE clause so it
        /// removes only rows marked as tied to an activity instance.
        /// </summary>
        const int ENTITYTYPE_PROCESS = 0;
        const int ENTITYTYPE_ACTIVITY = 1;
        /// <summary>
        /// Connection stored by Init; every public method other than Init dereferences it, so
        /// calling one before Init throws NullReferenceException.
        /// </summary>
        private IConnection moConn = null;

        public void Init(WkfHelper.IConnection poConn)
        {
            moConn = poConn;
        }

        /// <summary>
        /// Returns the filter text unchanged, so whatever Load receives is spliced into the SQL as
        /// written.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }
        #region ==================== Public methods ====================

        #region Public methods implements methods from IParameterValueDP interface
        /// <summary>
        /// piActivityInstanceID picks the target: any value above zero deletes every row whose
        /// EntityID is that instance and whose EntityType is the activity code, ignoring
        /// piParameterID; zero or a negative value deletes only the row keyed by piParameterID. For
        /// example Delete(12, 40) clears all activity rows of instance 40, while Delete(12, 0)
        /// removes row 12. The result is true whatever the affected row count.
        /// </summary>
        public bool Delete(int piParameterID, int piActivityInstanceID)
        {
            // MySQL.
            string lsSQL = string.Empty;
            if (piActivityInstanceID > 0)
                // MySQL.
                lsSQL = "DELETE FROM tblPIReleventData"
                        + " WHERE EntityID = " + piActivityInstanceID.ToString()
                        + " AND EntityType = " + CPIReleventDataDP.ENTITYTYPE_ACTIVITY.ToString();
            else
                // MySQL.
                lsSQL = "DELETE FROM tblPIReleventData"
                        + " WHERE PIReleventDataID = " + piParameterID.ToString();
            moConn.ExecuteNonQuery(lsSQL);
            return true;
        }

        /// <summary>
        /// Returns the row keyed by piParameterID plus the ActivityName reached through
        /// tblActivityInstance and tblActivities. Both joins are inner, so a row whose EntityID
        /// matches no ActivityInstanceID, or whose instance points at no activity, gives an empty
        /// result.
        /// </summary>
        public IListIterator GetParameterByID(int piParameterID)
        {
            
            // MySQL.
            string lsSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName"
                           + " FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID)"
                           + " INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
            lsSQL = lsSQL + " WHERE PIReleventDataID = " + piParameterID.ToString();

            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Lists the rows of one process instance in ascending key order, each with its activity
        /// name; the inner joins drop rows whose EntityID is not an activity instance ID.
        /// </summary>
        public IListIterator GetParameterForEntity(int piProcessID)
        {
            // MySQL.
            string lsSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName"
                            + " FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID)"
                            + " INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
            lsSQL = lsSQL + " WHERE tblPIReleventData.FKProcInstanceID = " + piProcessID.ToString();
            lsSQL += " ORDER BY tblPIReleventData.PIReleventDataID ASC ";
            return moConn.Execute(lsSQL);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            
            // MySQL.
            string lsSQL = "SELECT  tblPIReleventData.*,tblActivities.ActivityName "
                            + " FROM (tblPIReleventData INNER JOIN tblActivityInstance ON tblPIReleventData.EntityID = tblActivityInstance.ActivityInstanceID)"
                            + " INNER JOIN tblActivities ON tblActivityInstance.FKActivityID = tblActivities.ActivityID ";
            // The filter sits between the FROM clause and ORDER BY, so it must be a complete
            // clause such as "WHERE tblPIReleventData.FKProcInstanceID = 5"; a null or empty
            // filter returns every joined row.
            String lsFilter = ParseFilter(psQueryXML);
            if (!string.IsNullOrEmpty(lsFilter))
                lsSQL = lsSQL + " " + lsFilter;
            lsSQL += " ORDER BY tblPIReleventData.PIReleventDataID ASC ";
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Rewrites every column of the row keyed by piParameterID from poParams, laid out as in
        /// Add: 0 EntityID, 1 name, 2 value text, 3 DataType, 4 Attributes, 5 Min, 6 Max, 7
        /// ParameterType, 8 TaskIndex, 9 ResourceID, 10 ResourceType, 11 ResourceName, 12
        /// FKProcInstanceID, 13 EntityType. Each slot is unboxed to an exact type, so a boxed int
        /// in slot 5 or 6 throws InvalidCastException. Returns true only when the UPDATE reports at
        /// least one affected row.
        /// </summary>
        public bool Update(int piParameterID, params object[] poParams)
        {
            bool retValue = false;
            string sTextValueDB = string.Empty;
            string sTextValue = string.Empty;
            int iEntityID = (int)poParams[0];
            string sName_QUOTED = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            string sValue = (string)poParams[2];
            int iDataType = (int)poParams[3];
            int iAttributes = (int)poParams[4];
            // Min and Max are later written with the invariant culture, so 0.5 always reaches SQL
            // as 0.5 whatever the current culture.
            double dMin = (double)poParams[5];
            double dMax = (double)poParams[6];
            int iparType = (int)poParams[7];
            // A null, empty or whitespace-only value sets both TextValue and NumericValue to NULL.
            if (string.IsNullOrEmpty(sValue) || (sValue.Trim().Length == 0))
            {
                sTextValueDB = "NULL";
                sTextValue = "NULL";
            }
            else
            {
                // DataType 1, 6, 7 and 8 store the value as quoted text in TextValue; any other
                // type is parsed into NumericValue, so exactly one of the two columns holds the
                // value and the other is NULL.
                if ((iDataType == 1) || (iDataType == 6) || (iDataType == 7) || (iDataType == 8))
                {
                    sTextValueDB = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
                    sTextValue = "NULL";
                }
                else
                {
                    // Double.Parse and ToString both use the current culture, and Replace turns a
                    // decimal comma into a point: under a comma culture "2,5" parses to 2.5,
                    // prints as "2,5" and is written as 2.5. Text that does not parse throws
                    // FormatException before any SQL runs.
                    sTextValue = Double.Parse(sValue).ToString().Replace(",", ".");
                    sTextValueDB = "NULL";
                }
            }

            // Slots 9 to 11 become quoted strings when non-empty and SQL NULL when empty; a null
            // in any of them throws NullReferenceException on Length.
            int parIndex = (int) poParams[8];
            string parValue = (string)poParams[9];
            if (parValue.Length > 0)
                parValue = "'" + modGeneral.GetQuotedString(parValue , true) + "'";
            else
                parValue = "NULL";
            string parRefType = (string)poParams[10];
            if (parRefType.Length > 0)
                parRefType = "'" + modGeneral.GetQuotedString(parRefType , true) + "'";
            else
                parRefType = "NULL";
            string parRefName = (string)poParams[11];
            if (parRefName.Length > 0)
                parRefName = "'" + modGeneral.GetQuotedString(parRefName , true) + "'";
            else
                parRefName = "NULL";

            int iFKProcInstanceID = (int)poParams[12];
            int iEntityType = (int)poParams[13];
            // MySQL.
            string lsSQL = "UPDATE tblPIReleventData"
                            + " SET "
                            + " FKProcInstanceID = " + iFKProcInstanceID.ToString()
                            + " ,ParameterName = " + sName_QUOTED
                            + " ,TextValue = " + sTextValueDB
                            + " ,DataType = " + iDataType.ToString()
                            + " ,`Attributes` = " + iAttributes.ToString()
                            + " ,`Min` = " + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + " ,`Max` = " + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + " ,ParameterType = " + iparType.ToString()
                            + " ,NumericValue = " + sTextValue
                            + " ,EntityID = " + iEntityID.ToString()
                            + " ,EntityType = " + iEntityType.ToString()
                            + " ,TaskIndex = " + parIndex.ToString()
                            + " ,ResourceID = " + parValue
                            + " ,ResourceType = " + parRefType
                            + " ,ResourceName = " + parRefName
                            + " WHERE PIReleventDataID = " + piParameterID.ToString();

            // ExecuteNonQuery's affected-row count decides the result, so an unknown piParameterID
            // returns false rather than throwing.
            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                retValue = true;

            return retValue;
        }

        /// <summary>
        /// Inserts a new row from the same fourteen poParams slots as Update, with the same value
        /// split and quoting, and returns its new key.
        /// </summary>
        public int Add(params object[] poParams)
        {
            int stiPIReleventDataID = 0;
            string sTextValueDB = string.Empty;
            string sTextValue = string.Empty;
            // This -1 is what the caller gets back if the INSERT reports zero rows.
            stiPIReleventDataID = -1;
            int iEntityID = (int)poParams[0];
            string sName_QUOTED = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            string sValue = (string)poParams[2];
            int iDataType = (int)poParams[3];
            int iAttributes = (int)poParams[4];
            double dMin = (double)poParams[5];
            double dMax = (double)poParams[6];
            int iparType = (int)poParams[7];
            if ((string.IsNullOrEmpty(sValue)) || (sValue.Trim().Length == 0))
            {
                sTextValueDB = "NULL";
                sTextValue = "NULL";
            }
            else
            {
                if ((iDataType == 1) || (iDataType == 6) || (iDataType == 7) || (iDataType == 8))
                {
                    sTextValueDB = "'" + modGeneral.GetQuotedString(sValue, false) + "'";
                    sTextValue = "NULL";
                }
                else
                {
                    sTextValue = Double.Parse(sValue).ToString().Replace(",", ".");
                    sTextValueDB = "NULL";
                }
            }

            int parIndex = (int) poParams[8];
            string parValue = (string)poParams[9];
            if (parValue.Length > 0)
                parValue = "'" + modGeneral.GetQuotedString(parValue , true) + "'";
            else
                parValue = "NULL";
            string parRefType = (string)poParams[10];
            if (parRefType.Length > 0)
                parRefType = "'" + modGeneral.GetQuotedString(parRefType , true) + "'";
            else
                parRefType = "NULL";
            string parRefName = (string)poParams[11];
            if (parRefName.Length > 0)
                parRefName = "'" + modGeneral.GetQuotedString(parRefName , true) + "'";
            else
                parRefName = "NULL";

            int iFKProcInstanceID = (int)poParams[12];
            int iEntityType = (int)poParams[13];
            // The key is drawn and the row inserted inside one session; EndSession(true) in the
            // finally block runs even when GetNextID, int.Parse or the INSERT throws, and the
            // exception then propagates instead of a return value.
            this.moConn.StartSession();
            try
            {
                // GetNextID is called with this table's fixed code and returns the key as text;
                // int.Parse throws FormatException if that text is not a number.
                stiPIReleventDataID = int.Parse(modGeneral.GetNextID(moConn, -21));
                // MySQL.
                string lsSQL = "INSERT INTO tblPIReleventData "
                                + " (PIReleventDataID,FKProcInstanceID,ParameterName,TextValue,"
                                + " DataType,`Attributes`,`Min`,`Max`,ParameterType,NumericValue,EntityID,"
                                + " EntityType, TaskIndex, ResourceID, ResourceType, ResourceName)"
                                + " VALUES ("
                                + stiPIReleventDataID.ToString() + ","
                                + iFKProcInstanceID.ToString() + ","
                                + sName_QUOTED + ","
                                + sTextValueDB + ","
                                + iDataType.ToString() + ","
                                + iAttributes.ToString() + ","
                                + dMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                                + dMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                                + iparType.ToString() + ","
                                + sTextValue + ","
                                + iEntityID.ToString() + ","
                                + iEntityType.ToString() + ","
                                + parIndex.ToString() + ","
                                + parValue + ","
                                + parRefType + ","
                                + parRefName + ")";

                if (moConn.ExecuteNonQuery(lsSQL) == 0)
                    stiPIReleventDataID = -1;
            
            }
            finally
            {
                this.moConn.EndSession(true);
            }
            return stiPIReleventDataID;
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Data provider for tblAIPropertyData, the per-task-instance values of properties whose
    /// template rows (display name, template value, lookup data) live in tblActivityPropertyBag.
    /// </summary>
    public class CAIPropertyDataDP : ITaskPropertyDP, IDataSource
    {
        #region ==================== Data Members ====================
        private IConnection moConn = null;
        #endregion
        public void Init(WkfHelper.IConnection poConn)
        {
            moConn = poConn;
        }

        #region Public methods implements methods from ITaskPropertyDP interface

        /// <summary>
        /// Any piActivityInstanceID above zero deletes every property row of that task instance and
        /// ignores piPropertyID; otherwise only the row keyed by piPropertyID goes. Always returns
        /// true.
        /// </summary>
        public bool Delete(int piPropertyID, int piActivityInstanceID)
        {
            // MySQL.
            string lsSQL = string.Empty;
            if (piActivityInstanceID > 0)
                // MySQL.
                lsSQL = "DELETE FROM tblAIPropertyData"
                        + " WHERE FKActivityInstanceID = " + piActivityInstanceID.ToString();
            else
                // MySQL.
                lsSQL = "DELETE FROM tblAIPropertyData"
                        + " WHERE AIPropertyID = " + piPropertyID.ToString();
            moConn.ExecuteNonQuery(lsSQL);            
            return true;
        }

        /// <summary>
        /// Joins the template rows of the instance's activity to data rows by property name,
        /// keeping data rows owned by TaskID or having no instance. Template Value and Attributes
        /// are aliased TemplateValue and TemplateAttributes so the instance columns keep their
        /// plain names. The joins are inner, so a template property with no data row of the same
        /// name and no data row with a NULL name is left out; LoadTaskInstanceProperties uses left
        /// joins instead.
        /// </summary>
        public IListIterator GetPropertiesForTask(int TaskID)
        {
            // MySQL.
            string lsSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.`PropertyName`,tblActivityPropertyBag.`DisplayName`,tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.`Value` AS TemplateValue,tblActivityPropertyBag.`DataType`,tblActivityPropertyBag.`Attributes` AS TemplateAttributes,tblActivityPropertyBag.`Min`,tblActivityPropertyBag.`Max`,tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
            lsSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.`AIPropertyID`, tblAIPropertyData.`Value` AS `Value`, tblAIPropertyData.Attributes AS Attributes ";
            lsSQL+= " FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
            lsSQL = lsSQL + " WHERE tblActivityInstance.ActivityInstanceID = " + TaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL) AND tblActivityInstance.ActivityInstanceID = " + TaskID.ToString();
            
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Returns template and data columns for the data row keyed by piPropertyID. That row meets
        /// every instance of the template's activity, and the WHERE keeps the instance that owns
        /// it, or all of them when its FKActivityInstanceID is NULL.
        /// </summary>
        public IListIterator GetPropertyByID(int piPropertyID)
        {
            // MySQL.
            string lsSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.`PropertyName`,tblActivityPropertyBag.`DisplayName`,tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.`Value` AS TemplateValue,tblActivityPropertyBag.`DataType`,tblActivityPropertyBag.`Attributes` AS TemplateAttributes,tblActivityPropertyBag.`Min`,tblActivityPropertyBag.`Max`,tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
            lsSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.`AIPropertyID`, tblAIPropertyData.`Value` AS `Value`, tblAIPropertyData.Attributes AS Attributes ";
            lsSQL += " FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
            lsSQL = lsSQL + " WHERE AIPropertyID = " + piPropertyID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Loads every property with no filter.
        /// </summary>
        public IListIterator Load()
        {
            return this.Load("");
        }

        public IListIterator Load(string psQueryXML)
        {
            // MySQL.
            string lsSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.`PropertyName`,tblActivityPropertyBag.`DisplayName`,tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.`Value` AS TemplateValue,tblActivityPropertyBag.`DataType`,tblActivityPropertyBag.`Attributes` AS TemplateAttributes,tblActivityPropertyBag.`Min`,tblActivityPropertyBag.`Max`,tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
            lsSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.`AIPropertyID`, tblAIPropertyData.`Value` AS `Value`, tblAIPropertyData.Attributes AS Attributes ";
            lsSQL += " FROM (tblActivityPropertyBag INNER JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
            
            String lsFilter = ParseFilter(psQueryXML);

            // With no filter, only data rows owned by an instance are returned. A filter is
            // inserted as written and the ownership test is ANDed after it, so it must start with
            // WHERE: "WHERE tblActivityInstance.ActivityInstanceID = 5" ends up followed by "AND
            // (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)".
            if (string.IsNullOrEmpty(lsFilter))
                lsSQL += " WHERE  (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)";
            else
                lsSQL = lsSQL + " " + lsFilter + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID)";
            return moConn.Execute(lsSQL);
        }

        /// <summary>
        /// Reports what modQueryHelper.Exists finds for rows of task piTaskID whose PropertyName
        /// matches under LIKE; psName passes through EscapeLikeExpression and then GetQuotedString
        /// before it becomes the pattern.
        /// </summary>
        public bool PropertyExist(string psName, int piTaskID)
        {
            string s = modQueryHelper.EscapeLikeExpression(psName);
            
            return modQueryHelper.Exists(moConn,
                "tblAIPropertyData",
                "FKActivityInstanceID = " + piTaskID.ToString() + " AND PropertyName LIKE '" + modGeneral.GetQuotedString(s, true) + "'");
        }

        /// <summary>
        /// Rewrites the row keyed by piPropertyID from poParams laid out as in Add: 0
        /// FKActivityInstanceID, 1 name, 2 value, 3 DataType, 4 Attributes, 5 Min and 6 Max as
        /// doubles, 7 LookupTypeCode, 8 ListAttribute, 9 Relevance. Returns true when at least one
        /// row changed.
        /// </summary>
        public bool Update(int piPropertyID, params object[] poParams)
        {
            bool retValue = false;

            int liFKActivityInstanceID = (int)poParams[0];
            string lsPropertyName_QUOTED = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            string lsValue = (string)poParams[2];
            // Only an empty value becomes NULL; unlike the parameter provider, a whitespace-only
            // value is stored as quoted text, and a null value throws NullReferenceException.
            if( lsValue.Length>0)
                lsValue = "'" + modGeneral.GetQuotedString(lsValue , false ) + "'";
            else
                lsValue = "NULL";

            int liDataType = (int)poParams[3];
            int liAttributes = (int)poParams[4];
            double dblMin = (double)poParams[5];
            double dblMax = (double)poParams[6];

            // Slots 7 to 9 follow the same rule: quoted when non-empty, NULL when empty.
            string lsLookupTypeCode_QUOTED = (string)poParams[7];
            if (lsLookupTypeCode_QUOTED.Length > 0)
                lsLookupTypeCode_QUOTED = "'" + modGeneral.GetQuotedString(lsLookupTypeCode_QUOTED, true) + "'";
            else
                lsLookupTypeCode_QUOTED = "NULL";

            string lsListAttribute_QUOTED = (string)poParams[8];
            if (lsListAttribute_QUOTED.Length > 0)
                lsListAttribute_QUOTED = "'" + modGeneral.GetQuotedString(lsListAttribute_QUOTED, true) + "'";
            else
                lsListAttribute_QUOTED = "NULL";

            string lsRelevance_QUOTED = (string)poParams[9];
            if (lsRelevance_QUOTED.Length > 0)
                lsRelevance_QUOTED = "'" + modGeneral.GetQuotedString(lsRelevance_QUOTED, true) + "'";
            else
                lsRelevance_QUOTED = "NULL";
            // MySQL.
            string lsSQL = "UPDATE tblAIPropertyData"
                            + " SET "
                            + " FKActivityInstanceID = " + liFKActivityInstanceID.ToString()
                            + " ,`PropertyName` = " + lsPropertyName_QUOTED
                            + " ,`Value` = " + lsValue
                            + " ,`DataType` = " + liDataType.ToString()
                            + " ,`Attributes` = " + liAttributes.ToString()
                            + " ,`Min` = " + dblMin.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + " ,`Max` = " + dblMax.ToString(System.Globalization.CultureInfo.InvariantCulture)
                            + " ,LookupTypeCode = " + lsLookupTypeCode_QUOTED
                            + " ,ListAttribute = " + lsListAttribute_QUOTED
                            + " ,Relevance = " + lsRelevance_QUOTED
                            + " WHERE AIPropertyID = " + piPropertyID.ToString();

            if (moConn.ExecuteNonQuery(lsSQL) > 0)
                retValue = true;
            return retValue;
        }

        /// <summary>
        /// Inserts a property row from the same ten slots as Update and returns its new
        /// AIPropertyID, or -1 when the INSERT affects no rows.
        /// </summary>
        public int Add(params object[] poParams)
        {
            int liAIPropertyID = 0;
            liAIPropertyID = -1;

            int liFKActivityInstanceID = (int)poParams[0];
            string lsPropertyName_QUOTED = "'" + modGeneral.GetQuotedString((string)poParams[1], true) + "'";
            string lsValue = (string)poParams[2];
            if (lsValue.Length > 0)
                lsValue = "'" + modGeneral.GetQuotedString(lsValue , false) + "'";
            else
                lsValue = "NULL";

            int liDataType = (int)poParams[3];
            int liAttributes = (int)poParams[4];
            double dblMin = (double)poParams[5];
            double dblMax = (double)poParams[6];

            string lsLookupTypeCode_QUOTED = (string)poParams[7];
            if (lsLookupTypeCode_QUOTED.Length > 0)
                lsLookupTypeCode_QUOTED = "'" + modGeneral.GetQuotedString(lsLookupTypeCode_QUOTED, true) + "'";
            else
                lsLookupTypeCode_QUOTED = "NULL";

            string lsListAttribute_QUOTED = (string)poParams[8];
            if (lsListAttribute_QUOTED.Length > 0)
                lsListAttribute_QUOTED = "'" + modGeneral.GetQuotedString(lsListAttribute_QUOTED, true) + "'";
            else
                lsListAttribute_QUOTED = "NULL";

            string lsRelevance_QUOTED = (string)poParams[9];
            if (lsRelevance_QUOTED.Length > 0)
                lsRelevance_QUOTED = "'" + modGeneral.GetQuotedString(lsRelevance_QUOTED, true) + "'";
            else
                lsRelevance_QUOTED = "NULL";
            // Key allocation and INSERT share one session, which EndSession(true) closes in the
            // finally block even if either step throws.
            this.moConn.StartSession();
            try
            {
            // The key text from GetNextID, called with this table's fixed code, goes through
            // int.Parse, which throws on non-numeric text.
            liAIPropertyID = int.Parse(modGeneral.GetNextID(moConn, -8));
            // MySQL.
            string lsSQL = "INSERT INTO tblAIPropertyData "
                            + " (AIPropertyID,`FKActivityInstanceID`,`PropertyName`,`Value`,"
                            + " `DataType`,`Attributes`,`Min`,`Max`,LookupTypeCode,ListAttribute,Relevance)"
                            + " VALUES ("
                            + liAIPropertyID.ToString() + ","
                            + liFKActivityInstanceID.ToString() + ","
                            + lsPropertyName_QUOTED + ","
                            + lsValue + ","
                            + liDataType.ToString() + ","
                            + liAttributes.ToString() + ","
                            + dblMin.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                            + dblMax.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                            + lsLookupTypeCode_QUOTED + ","
                            + lsListAttribute_QUOTED + ","
                            + lsRelevance_QUOTED + ")";
            if (moConn.ExecuteNonQuery(lsSQL) == 0)
                liAIPropertyID = -1;
            }
            finally
            {
                this.moConn.EndSession(true);
            }

            return liAIPropertyID;
        }

        /// <summary>
        /// This method loads the properties of a task instance together with its template properties
        /// </summary>
        /// <param name="piActivityID">Task ID</param>
        /// <param name="piTaskID">Task Instance ID</param>
        /// <returns></returns>
        public IListIterator LoadTaskInstanceProperties(int piActivityID, int piTaskID)
        {
            // MySQL.
            string lsSQL = " SELECT tblActivityPropertyBag.ActivityPropertyID,tblActivityPropertyBag.`PropertyName`,tblActivityPropertyBag.`DisplayName`,tblActivityPropertyBag.PropertyDescription,tblActivityPropertyBag.`Value` AS TemplateValue,tblActivityPropertyBag.`DataType`,tblActivityPropertyBag.`Attributes` AS TemplateAttributes,tblActivityPropertyBag.`Min`,tblActivityPropertyBag.`Max`,tblActivityPropertyBag.ExtendedAttributes,tblActivityPropertyBag.CreatorType,tblActivityPropertyBag.Relevance,tblActivityPropertyBag.LookupTypeCode,tblActivityPropertyBag.ListAttribute,tblActivityPropertyBag.Mapping ";
            // A piTaskID of -1 returns only the activity's template rows, with NULL placeholders
            // under the same instance column names, so callers read one row shape either way.
            if (piTaskID == -1)
            {
                lsSQL += ",NULL AS ActivityInstanceID,NULL AS `AIPropertyID`, NULL AS `Value`, NULL AS Attributes ";
                lsSQL += " FROM tblActivityPropertyBag ";
                lsSQL = lsSQL + " WHERE tblActivityPropertyBag.FKActivityID = " + piActivityID.ToString();
            }
            else
            {
                // The left joins keep template rows for which no data row was found at all, and
                // the IS NULL branch in the WHERE then admits them with NULL instance columns. The
                // test on ActivityInstanceID still drops template rows when no instance of the
                // activity has that ID.
                lsSQL += ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblAIPropertyData.`AIPropertyID`, tblAIPropertyData.`Value` AS `Value`, tblAIPropertyData.Attributes AS Attributes ";
                lsSQL += " FROM (tblActivityPropertyBag LEFT JOIN tblActivityInstance ON tblActivityPropertyBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblAIPropertyData ON (tblAIPropertyData.PropertyName=tblActivityPropertyBag.PropertyName OR tblAIPropertyData.PropertyName IS NULL) ";
                // With piActivityID -1 rows are picked by task instance alone; otherwise activity
                // and instance must both match, so a mismatched pair returns no rows. When both
                // are -1 the template branch runs and looks for FKActivityID -1.
                if (piActivityID == -1)
                {
                    lsSQL = lsSQL + " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
                }
                else
                {
                    lsSQL = lsSQL + " WHERE tblActivityPropertyBag.FKActivityID = " + piActivityID.ToString() + " AND tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblAIPropertyData.FKActivityInstanceID OR tblAIPropertyData.FKActivityInstanceID IS NULL)";
                }
            }
           
            return moConn.Execute(lsSQL);
        }
        /// <summary>
        /// Returns the filter unchanged, so Load splices the caller's text into the SQL as written.
        /// </summary>
        private string ParseFilter(string psQueryXML)
        {
            return psQueryXML;
        }
        #endregion
    }
}
