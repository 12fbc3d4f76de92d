using System;
using System.Data;
using System.Globalization;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmysql
{
    public class CActivityInstanceDataDP : ITaskParamsDP, IDataSource
    {

        private IConnection moConn;
        Renrato.Workflow.Common.CAttributes moWorkitemParametersView = null;
              
        public void Init(IConnection poConn)
        {
            moConn = poConn;
        }

        public int Add(params object[] poParams)
        {
            int result = 0;
            string sValue = string.Empty;
            string sNumericValue = string.Empty;
            result = -1;
            int piTaskID = (Int32)poParams[0];
            string psName = "'" + modGeneral.GetQuotedString((string)poParams[1],true) + "'";
            string psValue = (string)poParams[2];
            int piValueType = (Int32)poParams[3];
            int piAttributes = (Int32)poParams[4];
            double piMin = (Double)poParams[5];
            double piMax = (Double)poParams[6];
            int piParameterType = (Int32)poParams[7];

            if (string.IsNullOrEmpty(psValue) || psValue.Trim().Length == 0)
            {
                sValue = "NULL";
                sNumericValue = "NULL";
            }
            else
            {
                switch (piValueType)
                {
                    // the parameter's own data types that hold text (as wkfmssql stores them): text, lookup, custom entity, program class
                    case 1:
                    case 6:
                    case 7:
                    case 8:
                        sValue = "'" + modGeneral.GetQuotedString(psValue,false) + "'";
                        sNumericValue = "NULL";
                        break;
                    default:
                        sNumericValue = psValue.Replace(",", ".");
                        double dNumericValue;
                        if (!double.TryParse(sNumericValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dNumericValue))
                        {
                            sNumericValue = "NULL";
                        }
                        sValue = "NULL";
                        break;
                }
            }
            // TaskIndex
            int piTaskIndex = (Int32)poParams[8];
            string psLookupTypeCode = (string)poParams[9];
            if (psLookupTypeCode.Length > 0)
            {
                psLookupTypeCode = "'" + modGeneral.GetQuotedString(psLookupTypeCode,true) + "'";
            }
            else
            {
                psLookupTypeCode = "NULL";
            }

            string psListAttribute = (string)poParams[10];
            if (psListAttribute.Length > 0)
            {
                psListAttribute = "'" + modGeneral.GetQuotedString(psListAttribute,true) + "'";
            }
            else
            {
                psListAttribute = "NULL";
            }
            string psRelevance = (string)poParams[11];
            if (psRelevance.Length > 0)
            {
                psRelevance = "'" + modGeneral.GetQuotedString(psRelevance,true) + "'";
            }
            else
            {
                psRelevance = "NULL";
            }


            moConn.StartSession();
            try
            {
                result = System.Int32.Parse(modGeneral.GetNextID(moConn, -9));
                string sql = "INSERT INTO tblActivityInstanceData " +
                            " (AIParameterID,FKActivityInstanceID,ParameterName," +
                            "TextValue, DataType,`Attributes`,`Min`,`Max`,ParameterType,NumericValue,TaskIndex,LookupTypeCode,ListAttribute,Relevance)" +
                            " VALUES (" + result.ToString() + "," + piTaskID.ToString() + "," + psName + "," + sValue + "," +
                            piValueType.ToString() + "," + piAttributes.ToString() + "," + piMin.ToString(CultureInfo.InvariantCulture) + "," + piMax.ToString(CultureInfo.InvariantCulture) + "," +
                            piParameterType.ToString() + "," + sNumericValue + "," + piTaskIndex.ToString() + "," + psLookupTypeCode + "," + psListAttribute +
                            "," + psRelevance + ")";

                if (moConn.ExecuteNonQuery(sql) == 0)
                {
                    result = -1;
                }
            }
            finally
            {
                moConn.EndSession(true);
            }
            return result;
        }

        public bool Delete(int piParameterID,int piTaskID)
        {
            string sql = string.Empty;

            if (piTaskID != -1)
            {
                sql = "DELETE FROM tblActivityInstanceData " +
                  "WHERE FKActivityInstanceID = " + piTaskID.ToString();
            }
            else
            {
                sql = "DELETE FROM tblActivityInstanceData " +
                  "WHERE AIParameterID = " + piParameterID.ToString();
            }

            moConn.ExecuteNonQuery(sql);
            return true;
        }

        public IListIterator GetParameterByID(int piParameterID)
        {
            string sql = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.`Value` AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
            sql = sql + ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.`AIParameterID`, tblActivityInstanceData.`TextValue` AS `TextValue`,tblActivityInstanceData.`NumericValue` AS `NumericValue`, tblActivityInstanceData.Attributes AS Attributes ";
            sql = sql + " FROM (tblActivityParamBag INNER JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) INNER JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName) ";
            sql = sql + " WHERE AIParameterID = " + piParameterID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";

            return moConn.Execute(sql);
        }

        public IListIterator Load(string psQueryXML = "")
        {
            string sql = ParseFilter(psQueryXML);
            return moConn.Execute(sql);
        }
        
        public bool ParameterExist(string psName, int piTaskID)
        {
            string queryName = modQueryHelper.EscapeLikeExpression(psName);
            return modQueryHelper.Exists(moConn, "tblActivityInstanceData",
                "FKActivityInstanceID = " + piTaskID.ToString() + " " +
                "AND ParameterName LIKE '" + modGeneral.GetQuotedString(queryName, true) + "'");
        }

        public bool Update(int ParameterID, params object[] poParams)
        {
            bool result = false;
            string sValue = string.Empty;
            string sNumericValue = string.Empty;

            int piTaskID = (Int32)poParams[0];
            string psName = "'" + modGeneral.GetQuotedString((string)poParams[1],true) + "'";
            string psValue = (string)poParams[2];
            int piValueType = (Int32)poParams[3];
            int piAttributes = (Int32)poParams[4];
            double piMin = (Double)poParams[5];
            double piMax = (Double)poParams[6];
            int piParameterType = (Int32)poParams[7];

            if (string.IsNullOrEmpty(psValue) || psValue.Trim().Length == 0)
            {
                sValue = "NULL";
                sNumericValue = "NULL";
            }
            else
            {
                switch (piValueType)
                {
                    // the parameter's own data types that hold text (as wkfmssql stores them): text, lookup, custom entity, program class
                    case 1:
                    case 6:
                    case 7:
                    case 8:
                        sValue = "'" + modGeneral.GetQuotedString(psValue,false) + "'";
                        sNumericValue = "NULL";
                        break;
                    default:
                        sNumericValue = Double.Parse(psValue).ToString().Replace(",", ".");
                        sValue = "NULL";
                        break;
                }
            }
            // TaskIndex
            int piTaskIndex = (Int32)poParams[8];
            string psLookupTypeCode = (string)poParams[9];
            if (psLookupTypeCode.Length > 0)
            {
                psLookupTypeCode = "'" + modGeneral.GetQuotedString(psLookupTypeCode,true) + "'";
            }
            else
            {
                psLookupTypeCode = "NULL";
            }

            string psListAttribute = (string)poParams[10];
            if (psListAttribute.Length > 0)
            {
                psListAttribute = "'" + modGeneral.GetQuotedString(psListAttribute,true) + "'";
            }
            else
            {
                psListAttribute = "NULL";
            }
            string psRelevance = (string)poParams[11];
            if (psRelevance.Length > 0)
            {
                psRelevance = "'" + modGeneral.GetQuotedString(psRelevance,true) + "'";
            }
            else
            {
                psRelevance = "NULL";
            }
            string sql = "UPDATE tblActivityInstanceData SET " +
                " FKActivityInstanceID = " + piTaskID.ToString() + " " +
                ",ParameterName = " + psName + " " +
                ",TextValue = " + sValue + " " +
                ",DataType = " + piValueType.ToString() + " " +
                ",`Attributes` = " + piAttributes.ToString() + " " +
                ",`Min` = " + piMin.ToString(CultureInfo.InvariantCulture) + " " +
                ",`Max` = " + piMax.ToString(CultureInfo.InvariantCulture) + " " +
                ",ParameterType = " + piParameterType.ToString() + " " +
                ",NumericValue = " + sNumericValue + " " +
                ",TaskIndex = " + piTaskIndex.ToString() + " " +
                ",LookupTypeCode = " + psLookupTypeCode + " " +
                ",ListAttribute = " + psListAttribute + " " +
                ",Relevance = " + psRelevance + " " +
                "WHERE AIParameterID = " + ParameterID.ToString();

            if (moConn.ExecuteNonQuery(sql) > 0)
                result = true;

            return result;
        }
        // taskindexet is hozza kell adni, kulonben sok indexos parameter
        // eseten nem mukodik jol
        public IListIterator GetParametersForTask(int piTaskID, int piTaskIndexID)
        {
            string sql = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.`Value` AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
            sql = sql + ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.`AIParameterID`, tblActivityInstanceData.`TextValue` AS `TextValue`,tblActivityInstanceData.`NumericValue` AS `NumericValue`, tblActivityInstanceData.Attributes AS Attributes ";
            sql = sql + " FROM (tblActivityParamBag LEFT JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName OR tblActivityInstanceData.ParameterName IS NULL) ";
            sql = sql + " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL) AND tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + "";
            if (piTaskIndexID != -1)
                sql = sql + " AND tblActivityInstanceData.TaskIndex = " + piTaskIndexID.ToString() + "";

            return moConn.Execute(sql);
        }

        // taskindexet is hozza kell adni, kulonben sok indexos parameter
        // eseten nem mukodik jol
        public IListIterator LoadTaskInstanceParameters(int piActivityID, int piTaskID, int piTaskIndexID)
        {
            string sql = " SELECT tblActivityParamBag.ActivityParameterID,tblActivityParamBag.ParameterName,tblActivityParamBag.DisplayName,tblActivityParamBag.`Value` AS TemplateValue,tblActivityParamBag.DataType,tblActivityParamBag.Attributes AS TemplateAttributes,tblActivityParamBag.Min,tblActivityParamBag.Max,tblActivityParamBag.ParameterType,tblActivityParamBag.ExtendedAttributes,tblActivityParamBag.CreatorType,tblActivityParamBag.Mapping,tblActivityParamBag.relevance,tblActivityParamBag.LookupTypeCode,tblActivityParamBag.ListAttribute ";
            if (piTaskID == -1)
            {
                sql = sql + ",NULL AS ActivityInstanceID,NULL AS `AIParameterID`, NULL AS `TextValue`,NULL AS `NumericValue`, NULL AS Attributes ";
                sql = sql + " FROM tblActivityParamBag ";
                sql = sql + " WHERE tblActivityParamBag.FKActivityID = " + piActivityID.ToString();
            }

            else
            {
                sql = sql + ",tblActivityInstance.ActivityInstanceID AS ActivityInstanceID,tblActivityInstanceData.`AIParameterID`, tblActivityInstanceData.`TextValue` AS `TextValue`,tblActivityInstanceData.`NumericValue` AS `NumericValue`, tblActivityInstanceData.Attributes AS Attributes ";
                sql = sql + " FROM (tblActivityParamBag LEFT JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) LEFT JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName OR tblActivityInstanceData.ParameterName IS NULL) ";

                if (piActivityID == -1)
                    sql = sql + " WHERE tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL)";
                else
                    sql = sql + " WHERE tblActivityParamBag.FKActivityID = " + piActivityID.ToString() + " AND tblActivityInstance.ActivityInstanceID = " + piTaskID.ToString() + " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID OR tblActivityInstanceData.FKActivityInstanceID IS NULL)";

                if (piTaskIndexID != -1)
                    sql = sql + " AND tblActivityInstanceData.TaskIndex = " + piTaskIndexID.ToString() + "";
            }
            return moConn.Execute(sql);
        }

        public IListIterator GetActivityInstanceData(int piTaskID, bool pbExcludeDefaultIndex)
        {
            string sql = " SELECT AIParameterID,FKActivityInstanceID,ParameterName,TextValue,DataType,Attributes,Min,Max,ParameterType,NumericValue,TaskIndex, ";
            sql = sql + " LookupTypeCode,ListAttribute,Relevance,Mapping ";
            sql = sql + " FROM tblActivityInstanceData ";
            sql = sql + " WHERE FKActivityInstanceID = " + piTaskID.ToString();
            if (pbExcludeDefaultIndex)//csak azok a parameterek, amik nem default taskindexa-ek
                sql = sql + " AND TaskIndex != 0 ";
            sql = sql + "ORDER BY AIParameterID ASC";
            return moConn.Execute(sql);
        }

        public IListIterator GetActivityInstanceData(string QueryXml, bool ExcludeDefaultIndex)
        {
            string sql = ParseFilter(QueryXml, ExcludeDefaultIndex);
            return moConn.Execute(sql);
        }

        private Renrato.Workflow.Common.CAttributes GetAttributes(string psViewName)
        {
            Renrato.Workflow.Common.CAttributes result = null;

            if (psViewName == "vWorkitemParameters")
            {
                if (moWorkitemParametersView == null)
                {
                    moWorkitemParametersView = new Renrato.Workflow.Common.CAttributes();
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
                result = moWorkitemParametersView;
            }
            return result;
        }

        private string ParseFilter(string psQueryXML, bool pbExcludeDefaultIndex = false)
        {
            string result = string.Empty;
            string sWhereClause = string.Empty;
            string sOrderClause = string.Empty;
            Renrato.Workflow.Common.CAttribute attribute = null;
            Renrato.Workflow.Common.CQuery query = new Renrato.Workflow.Common.CQuery();

            query.FromXML(psQueryXML);


            result = " SELECT tblActivityParamBag.ActivityParameterID, tblActivityParamBag.ParameterName, tblActivityParamBag.DisplayName, tblActivityParamBag.`Value` AS TemplateValue, tblActivityParamBag.DataType, tblActivityParamBag.Attributes AS TemplateAttributes, tblActivityParamBag.Min, tblActivityParamBag.Max, tblActivityParamBag.ParameterType, tblActivityParamBag.ExtendedAttributes, tblActivityParamBag.CreatorType, tblActivityParamBag.Mapping, tblActivityParamBag.relevance, tblActivityParamBag.LookupTypeCode, tblActivityParamBag.ListAttribute, ";
            result = result + " tblActivityInstance.ActivityInstanceID AS ActivityInstanceID, tblActivityInstanceData.`AIParameterID`, tblActivityInstanceData.`TextValue` AS `TextValue`, tblActivityInstanceData.`NumericValue` AS `NumericValue`, tblActivityInstanceData.TaskIndex, tblActivityInstanceData.Attributes AS Attributes ";
            result = result + " FROM (tblActivityParamBag INNER JOIN tblActivityInstance ON tblActivityParamBag.FKActivityID=tblActivityInstance.FKActivityID) ";
            result = result + " INNER JOIN tblActivityInstanceData ON (tblActivityInstanceData.ParameterName=tblActivityParamBag.ParameterName) ";
            Renrato.Workflow.Common.CAttributes olocAttributes = GetAttributes(query.EntityName);

            if (query.Criteria != null)
            {
                CConditionToStringBuilder loBuilder = new CConditionToStringBuilder();
                sWhereClause = loBuilder.ToStringHashCode(query.Criteria, olocAttributes);

                if (sWhereClause.Trim().Length != 0)
                {
                    sWhereClause = " WHERE " + sWhereClause;
                }
            }
            if (string.IsNullOrEmpty(sWhereClause))
            {
                sWhereClause = " WHERE (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
            }
            else
            {
                sWhereClause += " AND (tblActivityInstance.ActivityInstanceID=tblActivityInstanceData.FKActivityInstanceID)";
            }
            if (pbExcludeDefaultIndex)
            {
                sWhereClause += " AND tblActivityInstanceData.TaskIndex != 0";
            }
            if (query.OrderBy.Count > 0)
            {
                sOrderClause = "";
                foreach (COrderExpression orderExpr in query.OrderBy)
                {
                    attribute = olocAttributes.Item(orderExpr.AttributeName);
                    if (orderExpr.SortOrder == EnumSortOrder.soAscending)
                    {
                        sOrderClause = sOrderClause + "," + attribute.EntityAlias + "." + attribute.SchemaName + " ASC";
                    }
                    else
                    {
                        sOrderClause = sOrderClause + "," + attribute.EntityAlias + "." + attribute.SchemaName + " DESC";
                    }
                    attribute = null;

                }
                if (sOrderClause.Trim().Length != 0)
                {
                    sOrderClause = " " + sOrderClause.Substring(1);
                    sOrderClause = " ORDER BY " + sOrderClause;


                }
            }

            return result + " " + sWhereClause + " " + sOrderClause;
        }  
    }
}
