using System;
using System.Collections.Generic;
using System.Globalization;
using Renrato.Workflow.Common;
using WkfHelper;


#if ACCESS
namespace wkfAccess
#else
namespace wkfmssql
#endif
{
    class CConditionToStringBuilder : IVisitor
    {
        private const int NUMBER_OF_DAYS_IN_WEEK = 7;
        private const int BLOCK_SIZE = 50;
        private const string START_TOKEN = "$";
        private const string OPEN_EXPRESSION = " (";
        private const string CLOSE_EXPRESSION = ") ";

        private ICompositeNode moCriteria;
        private CAttributes moEntityAttributes;
        private bool mbAlwaysSetAlias = false;
        private string msAlias = string.Empty;
        private string msLastSetAlias = string.Empty;

        Stack<string> maStack;

        private void Push(string psValue)
        {
            this.maStack.Push(psValue);
        }

        private string Pop()
        {
            return this.maStack.Pop();
        }

        public string ToStringHashCode(ICompositeNode poCriteria, CAttributes poEntityAttributes)
        {
            string Result = string.Empty;

            if ((poCriteria == null))
            {
                return "";
            }

            this.moCriteria = poCriteria;
            this.moEntityAttributes = poEntityAttributes;
            this.mbAlwaysSetAlias = true;
            this.msLastSetAlias = "";
            this.msAlias = "";

            this.maStack.Clear();
            this.Push(START_TOKEN);


            if (poCriteria.Accept(this))
            {
                Result = this.Pop();
                string top = this.maStack.Count > 0 ? this.Pop() : string.Empty;

                if (top != START_TOKEN)
                {
                    Result = "";
                }
            }

            

            this.moCriteria = null;
            return Result;
        }



        public CConditionToStringBuilder()
        {
            this.maStack = new Stack<string>();
        }

      
        public bool Visit(ILeafNode poLeaf)
        {
            string Result = string.Empty;
            CCondition oNode = (CCondition)poLeaf;


            CAttribute oAttribute = moEntityAttributes.Item(oNode.AttributeName);
            if (oAttribute == null)
            {
                modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_ATTR_NOT_FOUND, "CConditionToStringBuilder:IVisitor_Visit", new string[] { oNode.AttributeName });
                return false;
            }

            if (this.mbAlwaysSetAlias && this.msLastSetAlias != oAttribute.EntityAlias)
            {
                this.msAlias = oAttribute.EntityAlias;
                this.msLastSetAlias = oAttribute.EntityAlias;
            }

            switch (oAttribute.DataType)
            {
                case EnumQueryDataType.dtMemo:
                    Result = this.GetStringCondition(oNode, oAttribute, true);
                    break;

                case EnumQueryDataType.dtText:
                    Result = this.GetStringCondition(oNode, oAttribute, false);
                    break;

                case EnumQueryDataType.dtLong:
                case EnumQueryDataType.dtDouble:
                case EnumQueryDataType.dtLookup:
                case EnumQueryDataType.dtEnumerator:
                    Result = this.GetNumericCondition(oNode, oAttribute);
                    break;

                case EnumQueryDataType.dtDateTime:
                    Result = this.GetDateTimeCondition(oNode, oAttribute);
                    break;

                case EnumQueryDataType.dtDate:
                    Result = this.GetDateCondition(oNode, oAttribute);
                    break;

                case EnumQueryDataType.dtTime:
                    Result = this.GetTimeCondition(oNode, oAttribute);
                    break;

                case EnumQueryDataType.dtBool:
                    Result = this.GetBooleanCondition(oNode, oAttribute);
                    break;

                case EnumQueryDataType.dtBitMask:
                    Result = this.GetBitMaskCondition(oNode, oAttribute);
                    break;

            }



            this.Push(Result);
            return true;
        }

        public bool VisitEnter(ICompositeNode poComposite)
        {
            CConditionExpression oNode = (CConditionExpression)poComposite;
            this.Push(OPEN_EXPRESSION);
            return true;
        }

        public bool VisitLeave(ICompositeNode poComposite)
        {
            string Result = string.Empty;
            string LogicalOp = string.Empty;

            CConditionExpression oNode = (CConditionExpression)poComposite;

            if (oNode.LogicalOperator == LogicalOperatorEnum.dloAnd)
            {
                LogicalOp = " AND ";
            }
            else if (oNode.LogicalOperator == LogicalOperatorEnum.dloOr)
            {
                LogicalOp = " OR ";
            }

            string str = this.Pop();
            while (str != OPEN_EXPRESSION & str != START_TOKEN)
            {
                if (string.IsNullOrEmpty(Result))
                {
                    Result = str;
                }
                else
                {
                    Result = str + LogicalOp + Result;
                }


                str = this.Pop();
            }

            if (Result.Length != 0)
            {
                Result = OPEN_EXPRESSION + Result + CLOSE_EXPRESSION;
                this.Push(Result);
            }

            return true;
        }

        private string GetBitMaskCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string Result = string.Empty;
            string sCondVal = string.Empty;
            
            if (string.IsNullOrEmpty(poCondition.Value))
            {
                sCondVal = "0";
            }
            else
            {
                sCondVal = poCondition.Value;
            }

            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoNull:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = 0 ";
                    break;

                case ConditionOperatorEnum.dcoNotNull:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> 0 ";
                    break;

                case ConditionOperatorEnum.dcoEqualto:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + ToNumericLiteral(sCondVal);
                    break;
                case ConditionOperatorEnum.dconotequalto:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> " + ToNumericLiteral(sCondVal);
                    break;
                case ConditionOperatorEnum.dcoContains:
#if ACCESS
                    // Jet's bitwise AND is BAND.
                    Result = "(" + this.msAlias + ".[" + poAttribute.SchemaName + "] BAND " + ToNumericLiteral(sCondVal) + ") = " + ToNumericLiteral(sCondVal);
#else
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] & " + ToNumericLiteral(sCondVal) + " = " + ToNumericLiteral(sCondVal);
#endif
                    break;
                case ConditionOperatorEnum.dcoDoesNotContain:
#if ACCESS
                    Result = "(" + this.msAlias + ".[" + poAttribute.SchemaName + "] BAND " + ToNumericLiteral(sCondVal) + ") = 0 ";
#else
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] & " + ToNumericLiteral(sCondVal) + " = 0 ";
#endif
                    break;
                default:
                    modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetNumericCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }
            
            return Result;
        }

        private string GetStringCondition(CCondition poCondition, CAttribute poAttribute, bool pbMemoField = false)
        {
            string Result = string.Empty;
            string sCondVal = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull & poCondition.Operator != ConditionOperatorEnum.dcoNotNull & poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sCondVal = "";
                }
                else
                {
                    sCondVal = poCondition.Value;
                }
            }

            sCondVal = modGeneral.GetQuotedString(sCondVal, !pbMemoField);

            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoNull:
                    Result = "(" + this.msAlias + ".[" + poAttribute.SchemaName + "] = '' OR " + this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL) ";
                    break;

                case ConditionOperatorEnum.dcoNotNull:
                    Result = "(" + this.msAlias + ".[" + poAttribute.SchemaName + "] <> '' AND " + this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL) ";
                    break;

                case ConditionOperatorEnum.dcoBeginsWith:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] LIKE '" + sCondVal + "%'";
                    break;

                case ConditionOperatorEnum.dcoDoesNotBeginWith:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] NOT LIKE '" + sCondVal + "%'";
                    break;
                case ConditionOperatorEnum.dcoEndsWith:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] LIKE '%" + sCondVal + "'";
                    break;

                case ConditionOperatorEnum.dcoDoesNotEndWith:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] NOT LIKE '%" + sCondVal + "'";
                    break;

                case ConditionOperatorEnum.dcoContains:
                    
                    if (sCondVal.Length != 0)
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] LIKE '%" + sCondVal + "%'";
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] LIKE ''";
                    }
                    break;

                case ConditionOperatorEnum.dcoDoesNotContain:
                    if (sCondVal.Length != 0)
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] NOT LIKE '%" + sCondVal + "%'";
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] NOT LIKE ''";
                    }
                    break;

                case ConditionOperatorEnum.dcoEqualto:                    
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = '" + sCondVal + "'";              
                    break;
               
                case ConditionOperatorEnum.dconotequalto:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> '" + sCondVal + "'";
                    break;
                default:
                    modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetStringCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }


            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoBeginsWith:                 
                case ConditionOperatorEnum.dcoEndsWith:
                case ConditionOperatorEnum.dcoContains:
                    if (string.IsNullOrEmpty(sCondVal))
                    {
                        Result = "("  + Result + " OR " + this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL)";
                    }
                    break;

                case ConditionOperatorEnum.dconotequalto:
                     
                case ConditionOperatorEnum.dcoDoesNotBeginWith:                     
                case ConditionOperatorEnum.dcoDoesNotEndWith:
                case ConditionOperatorEnum.dcoDoesNotContain:
                    if (string.IsNullOrEmpty(sCondVal))
                    {
                        Result = "(" + Result + " AND " + this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL)";
                    }
                    else
                    {
                        Result = "(" + Result + " OR " + this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL)";
                    }
                    break;
            }


            return Result;
        }

        private string GetNumericCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string Result = string.Empty;
            string sCondVal = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull & poCondition.Operator != ConditionOperatorEnum.dcoNotNull & poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sCondVal = string.Empty;
                }
                else
                {
                    sCondVal = poCondition.Value;
                }
            }

            if (sCondVal != "NULL")
            {
                if (poCondition.Operator == ConditionOperatorEnum.dcoIn)
                {
                    sCondVal = ToNumericList(sCondVal);
                }
                else
                {
                    sCondVal = ToNumericLiteral(sCondVal);
                }

                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoNull:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;

                    case ConditionOperatorEnum.dcoNotNull:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                        break;

                    case ConditionOperatorEnum.dcoEqualto:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + sCondVal;
                        break;
                   
                    case ConditionOperatorEnum.dconotequalto:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoLessThan:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] < " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoGreaterThan:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] > " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <= " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] >= " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoIn:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IN ( " + sCondVal + ")";
                        break;

                    default:
                        modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetNumericCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            else
            {
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;

                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoLessThan:
                    case ConditionOperatorEnum.dcoGreaterThan:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetNumericCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            

            return Result;
        }

        private string GetDateTimeCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string Result = string.Empty;
            string sCondVal = string.Empty;

            DateTime oFromDate = DateTime.FromOADate(0);
            DateTime oToDate = DateTime.FromOADate(0);

            string TodayDateString = string.Empty;
            string ToDateString = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull & poCondition.Operator != ConditionOperatorEnum.dcoNotNull & poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sCondVal = string.Empty;
                }
                else
                {
                    sCondVal = poCondition.Value;
                }
            }



            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoNotNull:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                    break;

                case ConditionOperatorEnum.dcoNull:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    break;

                case ConditionOperatorEnum.dcoYesterday:

                    oFromDate = DateTime.Today.AddDays(-1);
                    oToDate = oFromDate.AddSeconds(86399);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoToday:

                    oFromDate = DateTime.Today;
                    oToDate = oFromDate.AddSeconds(86399);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoTomorrow:

                    oFromDate = DateTime.Today.AddDays(1);
                    oToDate = oFromDate.AddSeconds(86399);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextSevenDays:

                    oFromDate = DateTime.Today;
                    oToDate = oFromDate.AddDays(7);
                    oToDate = oToDate.AddSeconds(86399);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoLastSevenDays:

                    oToDate = DateTime.Today;
                    oFromDate = oToDate.AddDays(-7);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextWeek:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK - ((int)DateTime.Now.DayOfWeek) + 1);
                    oToDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastWeek:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(-1 * ((int)DateTime.Now.DayOfWeek));
                    oToDate = oFromDate.AddSeconds(86399);
                    oFromDate = oFromDate.AddDays(-6);                    

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoThisWeek:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(1 - ((int)DateTime.Now.DayOfWeek));
                    oToDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoThisMonth:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(1 - DateTime.Today.Day);
                    oToDate = oFromDate.AddMonths(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastMonth:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(1 - DateTime.Today.Day);
                    oToDate = oFromDate.AddSeconds(-1);
                    oFromDate = oFromDate.AddMonths(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextMonth:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddMonths(1);
                    oFromDate = oFromDate.AddDays(1 - oFromDate.Day);

                    oToDate = oFromDate.AddMonths(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoThisYear:

                    oFromDate = DateTime.Now;
                    oFromDate = new DateTime(oFromDate.Year, 01, 01);
                    oToDate = oFromDate.AddYears(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoLastYear:                   

                    oFromDate = DateTime.Now;
                    oFromDate = new DateTime(oFromDate.Year - 1, 01, 01);
                    oToDate = oFromDate.AddYears(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoNextYear:

                    oFromDate = DateTime.Now;
                    oFromDate = new DateTime(oFromDate.Year + 1, 01, 01);
                    oToDate = oFromDate.AddYears(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoLastXDays:

                    oToDate = DateTime.Now;
                    oFromDate = oToDate.AddDays(-1 * Convert.ToInt32(sCondVal));

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextXDays:
                    oFromDate = DateTime.Now;
                    oToDate = DateTime.Today.AddDays(Convert.ToInt32(sCondVal));
                    oToDate = oToDate.AddSeconds(86399);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastXWeeks:
                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sCondVal));
                    oFromDate = oFromDate.AddDays(1 - ((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));

                    oToDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextXWeeks:


                    oFromDate = DateTime.Today;
                    oToDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sCondVal));
                    oToDate = oToDate.AddDays(-1 * ((int)oToDate.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oToDate = oToDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastXMonths:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddMonths(-1 * int.Parse(sCondVal));
                    oFromDate = oFromDate.AddDays(1 - oFromDate.Day);

                    oToDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoNextXMonths:

                    oFromDate = DateTime.Now;

                    oToDate = DateTime.Today.AddMonths(int.Parse(sCondVal));
                    oToDate = oToDate.AddDays(1 - oToDate.Day);
                    oToDate = oToDate.AddMonths(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;

                    break;

                case ConditionOperatorEnum.dcoLastXYears:
                    oFromDate = DateTime.Today;
                    oFromDate = new DateTime(oFromDate.Year - Convert.ToInt32(sCondVal), 1, 1);
                    oToDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextXYears:

                    oFromDate = DateTime.Now;

                    oToDate = DateTime.Today;
                    oToDate = new DateTime(oToDate.Year + Convert.ToInt32(sCondVal) + 1, 1, 1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastXHours:
                    oToDate = DateTime.Now;
                    oFromDate = oToDate.AddHours(-1 * Convert.ToInt32(sCondVal));
                    oToDate = oFromDate.AddHours(Convert.ToInt32(sCondVal));

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;

                    break;

                case ConditionOperatorEnum.dcoNextXHours:
                    oFromDate = DateTime.Now;
                    oToDate = oFromDate.AddHours(Convert.ToInt32(sCondVal));

                    TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);


                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLessThan:
                case ConditionOperatorEnum.dcoBefore:
                    if (sCondVal != "NULL")
                    {
                        oFromDate = DateTime.Parse(sCondVal);
                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] < " + TodayDateString;
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    }
                    break;

                case ConditionOperatorEnum.dcoGreaterThan:
                case ConditionOperatorEnum.dcoAfter:
                    if (sCondVal!="NULL")
                    {
                        oFromDate = DateTime.Parse(sCondVal);
                        oFromDate=oFromDate.AddSeconds(86399);
                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] > " + TodayDateString;
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    }
                    break;

                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoOn:
                    if (sCondVal!="NULL")
                    {
                        oFromDate = DateTime.Parse(sCondVal);
                        oToDate = oFromDate.AddSeconds(86399);
                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                        ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    }
                    break;

                case ConditionOperatorEnum.dcoLessThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrBefore:
                    if (sCondVal != "NULL")
                    {
                        oFromDate = DateTime.Parse(sCondVal);
                        oFromDate = oFromDate.AddSeconds(86399);
                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);

                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <= " + TodayDateString;
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    }
                    break;

                case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrAfter:
                    if (sCondVal != "NULL")
                    {

                        oFromDate = DateTime.Parse(sCondVal);
                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] >= " + TodayDateString;
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    }
                    break;
                        


                case ConditionOperatorEnum.dconotequalto:
                    if (sCondVal!="NULL")
                    {
                        oFromDate = DateTime.Parse(sCondVal);
                        oToDate = oFromDate.AddSeconds(86399);
                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                        ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);

                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] NOT BETWEEN " + TodayDateString + " AND " + ToDateString;
                    }
                    else
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                    }
                    break;

                default:
                    modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetDateTimeCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }

            return Result;
        }

        private string GetDateCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string Result = string.Empty;
            string sCondVal = string.Empty;

            DateTime oFromDate = DateTime.FromOADate(0);
            DateTime oToDate = DateTime.FromOADate(0);

            string TodayDateString = string.Empty;
            string ToDateString = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull & poCondition.Operator != ConditionOperatorEnum.dcoNotNull & poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sCondVal = string.Empty;
                }
                else
                {
                    sCondVal = poCondition.Value;
                }
            }

            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoNotNull:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                    break;

                case ConditionOperatorEnum.dcoNull:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                    break;

                case ConditionOperatorEnum.dcoYesterday:

                    oFromDate = DateTime.Now;
                    oFromDate = oFromDate.AddDays(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);                    

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + TodayDateString ;
                    break;

                case ConditionOperatorEnum.dcoToday:

                    oFromDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + TodayDateString;
                    break;


                case ConditionOperatorEnum.dcoTomorrow:

                    oFromDate = DateTime.Now;
                    oFromDate = oFromDate.AddDays(1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + TodayDateString;
                    break;

                case ConditionOperatorEnum.dcoNextSevenDays:

                    oFromDate = DateTime.Now;
                    oToDate = oFromDate.AddDays(7);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastSevenDays:

                    oToDate = DateTime.Now;
                    oFromDate = oToDate.AddDays(-7);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextWeek:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK - ((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oToDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastWeek:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(-1 * ((int)DateTime.Now.DayOfWeek));
                    oToDate = oFromDate.AddSeconds(86399);
                    oFromDate = oFromDate.AddDays(-6);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoThisWeek:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oToDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoThisMonth:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(1 - DateTime.Today.Day);
                    oToDate = oFromDate.AddMonths(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoLastMonth:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(1 - DateTime.Today.Day);
                    oToDate = oFromDate.AddSeconds(-1);
                    oFromDate = oFromDate.AddMonths(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;

                    break;


                case ConditionOperatorEnum.dcoNextMonth:

                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddMonths(1);
                    oFromDate = oFromDate.AddDays(1 - oFromDate.Day);

                    oToDate = oFromDate.AddMonths(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;

                    break;


                case ConditionOperatorEnum.dcoThisYear:

                    oFromDate = DateTime.Now;
                    oFromDate = new DateTime(oFromDate.Year, 1, 1);

                    oToDate = oFromDate.AddYears(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;

                    break;


                case ConditionOperatorEnum.dcoLastYear:

                    oFromDate = DateTime.Now;
                    oFromDate = new DateTime(oFromDate.Year - 1, 1, 1);

                    oToDate = oFromDate.AddYears(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoNextYear:

                    oFromDate = DateTime.Now;
                    oFromDate = new DateTime(oFromDate.Year + 1, 1, 1);

                    oToDate = oFromDate.AddYears(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoLastXDays:

                    oToDate = DateTime.Now;
                    oFromDate = oToDate.AddDays(-1 * Convert.ToInt32(sCondVal));

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextXDays:
                    oFromDate = DateTime.Now;
                    oToDate = DateTime.Today.AddDays(Convert.ToInt32(sCondVal));
                    oToDate = oToDate.AddSeconds(86399);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastXWeeks:
                    oFromDate = DateTime.Today;
                    oFromDate = oFromDate.AddDays(-NUMBER_OF_DAYS_IN_WEEK * int.Parse(sCondVal));
                    oFromDate = oFromDate.AddDays(1 - ((int)DateTime.Today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));

                    oToDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextXWeeks:


                    oFromDate = DateTime.Today;
                    oToDate = oFromDate.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sCondVal));
                    oToDate = oToDate.AddDays(-1 * ((int)oToDate.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oToDate = oToDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastXMonths:

                    oFromDate = DateTime.Now;
                    oFromDate = oFromDate.AddMonths(-1 * int.Parse(sCondVal));
                    oFromDate = oFromDate.AddDays(1 - oFromDate.Day);

                    oToDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;


                case ConditionOperatorEnum.dcoNextXMonths:

                    oFromDate = DateTime.Now;

                    oToDate = DateTime.Today.AddMonths(int.Parse(sCondVal));
                    oToDate = oToDate.AddDays(1 - oToDate.Day);
                    oToDate = oToDate.AddMonths(1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoLastXYears:
                    oFromDate = DateTime.Today;
                    oFromDate = new DateTime(oFromDate.Year - Convert.ToInt32(sCondVal), 1, 1);

                    oToDate = DateTime.Now;

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;

                case ConditionOperatorEnum.dcoNextXYears:

                    oFromDate = DateTime.Now;

                    oToDate = DateTime.Today;
                    oToDate = new DateTime(oToDate.Year + Convert.ToInt32(sCondVal) + 1, 1, 1);
                    oToDate = oToDate.AddSeconds(-1);

                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    ToDateString = modGeneral.ConvertDateIntoSQLFormat(oToDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                    break;



                case ConditionOperatorEnum.dcoLessThan:
                case ConditionOperatorEnum.dcoBefore:

                    if (sCondVal == "NULL")
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;
                    }
                    oFromDate = DateTime.Parse(sCondVal);
                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                    
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] < " + TodayDateString;

                    break;

                case ConditionOperatorEnum.dcoGreaterThan:
                case ConditionOperatorEnum.dcoAfter:


                    if (sCondVal == "NULL")
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;
                    }
                    oFromDate = DateTime.Parse(sCondVal);
                    oFromDate = oFromDate.AddSeconds(86399);
                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);
                   
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] > " + TodayDateString;

                    break;

                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoOn:


                    if (sCondVal == "NULL")
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;
                    }
                    oFromDate = DateTime.Parse(sCondVal);
                    
                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);

                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + TodayDateString;                                     
                  
                    break;

                case ConditionOperatorEnum.dcoLessThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrBefore:


                    if (sCondVal == "NULL")
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;
                    }
                    oFromDate = DateTime.Parse(sCondVal);
                    oFromDate = oFromDate.AddSeconds(86399);
                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);

                    
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <= " + TodayDateString;
                    break;

                case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrAfter:


                    if (sCondVal == "NULL")
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;
                    }
                    oFromDate = DateTime.Parse(sCondVal);
                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);

                   
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] >= " + TodayDateString;
                    break;

                

                case ConditionOperatorEnum.dconotequalto:
                    
                    if (sCondVal == "NULL")
                    {
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                        break;
                    }
                    oFromDate = DateTime.Parse(sCondVal);
                    TodayDateString = modGeneral.ConvertDateIntoSQLFormat(oFromDate);

                    
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> " + TodayDateString;
                    
                    break;

                default:
                    modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetDateCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }

            return Result;
        }

        private string GetTimeCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string Result = string.Empty;
            string sCondVal = string.Empty;

            DateTime oFromDate = DateTime.FromOADate(0);
            DateTime oToDate = DateTime.FromOADate(0);

            string TodayTimeString = string.Empty;
            string ToTimeString= string.Empty;

            string TodayDateString = string.Empty;
            string ToDateString = string.Empty;

            if (poCondition.Operator != ConditionOperatorEnum.dcoNull & poCondition.Operator != ConditionOperatorEnum.dcoNotNull & poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sCondVal = string.Empty;
                }
                else if (poCondition.Operator == ConditionOperatorEnum.dcoLastXHours || poCondition.Operator == ConditionOperatorEnum.dcoNextXHours || poCondition.Value == "NULL")
                {
                    sCondVal = poCondition.Value;
                }
                else
                {
                    sCondVal = modGeneral.ConvertTimeIntoSQLFormat(DateTime.Parse(poCondition.Value));
                }
            }


            if(sCondVal!="NULL")
            { 
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoNull:
                         
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;

                    case ConditionOperatorEnum.dcoNotNull:
                         
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                        break;


                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoOn:
                         
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dconotequalto:
                         
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoLessThan:
                    case ConditionOperatorEnum.dcoBefore:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] < " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoGreaterThan:
                    case ConditionOperatorEnum.dcoAfter:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] > " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoOnOrBefore:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <= " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                    case ConditionOperatorEnum.dcoOnOrAfter:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] >= " + sCondVal;
                        break;

                    case ConditionOperatorEnum.dcoLastXHours:
                        oToDate = DateTime.Now;
                        oFromDate = oToDate.AddHours(-1 * Convert.ToInt32(sCondVal));
                        oToDate= oFromDate.AddHours(Convert.ToInt32(sCondVal));
                        
                        TodayTimeString = modGeneral.ConvertTimeIntoSQLFormat(oFromDate);
                        ToTimeString = modGeneral.ConvertTimeIntoSQLFormat(oToDate);

                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayTimeString + " AND " + ToTimeString;

                        break;
                    
                    case ConditionOperatorEnum.dcoNextXHours:
                        oFromDate = DateTime.Now;
                        oToDate = oFromDate.AddHours(Convert.ToInt32(sCondVal) );

                        TodayDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oFromDate);
                        ToDateString = modGeneral.ConvertDateTimeIntoSQLFormat(oToDate);


                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] BETWEEN " + TodayDateString + " AND " + ToDateString;
                        break;

                   
                    default:
                        modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetTimeCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            else
            {
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NULL ";
                        break;

                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoLessThan:
                    case ConditionOperatorEnum.dcoGreaterThan:
                        Result = this.msAlias + ".[" + poAttribute.SchemaName + "] IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetTimeCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }

            
            return Result;
        }

        private string GetBooleanCondition(CCondition poCondition, CAttribute poAttribute)
        {
            bool condVal = false;
            string Result = "";
            

            

            if (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                string sCondVal = string.Empty;

                if (poCondition.Value != null)
                {
                    if (poCondition.Value.ToLower() == "yes")
                    {
                        condVal = true;
                    }
                    else if (poCondition.Value.ToLower() == "no")
                    {
                        condVal = false;
                    }
                    else if (bool.TryParse(poCondition.Value, out condVal))
                    {
                        condVal = condVal;
                    }
                    else
                    {
                        condVal = Convert.ToBoolean(int.Parse(poCondition.Value));
                    }
                }
                else
                {
                    sCondVal = poCondition.Value;
                    if (bool.TryParse(sCondVal, out condVal))
                    {
                        condVal = condVal;
                    }
                    else
                    {
                        condVal = Convert.ToBoolean(sCondVal);
                    }
                }
            }


            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoEqualto:               
                        
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] = " + modGeneral.ConvertBoolToSQLFormat(condVal);
                    break;

              
                case ConditionOperatorEnum.dconotequalto:
                    Result = this.msAlias + ".[" + poAttribute.SchemaName + "] <> " + modGeneral.ConvertBoolToSQLFormat(condVal);
                    break;

                default:
                    modErrorHandling.RaiseError((int)EnumExceptionCode.ERR_UNSUPPORTED_COMPARISON, "CConditionToStringBuilder:GetBooleanCondition method", new string[] { this.GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }

            return Result;
        }

        private static string ToNumericLiteral(string psValue)
        {
            if (string.IsNullOrEmpty(psValue))
            {
                return psValue;
            }

            double dValue;
            string sValue = psValue.Trim();
            if (!double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) || double.IsNaN(dValue) || double.IsInfinity(dValue))
            {
                throw new FormatException("Condition value '" + psValue + "' is not a valid number.");
            }

            return sValue;
        }

        private static string ToNumericList(string psValue)
        {
            if (string.IsNullOrEmpty(psValue))
            {
                return psValue;
            }

            string[] aItems = psValue.Split(',');
            for (int i = 0; i < aItems.Length; i++)
            {
                aItems[i] = ToNumericLiteral(aItems[i]);
            }

            return string.Join(",", aItems);
        }

        private string GetComparisonOperatorString(ConditionOperatorEnum peOperator)
        {
            string Result = string.Empty;
            switch (peOperator)
            {
                case ConditionOperatorEnum.dcoEqualto:
                    Result = "equals";
                    break;

                case ConditionOperatorEnum.dconotequalto:
                    Result = "not equal to";
                    break;

                case ConditionOperatorEnum.dcoLessThan:
                    Result = "less than";
                    break;

                case ConditionOperatorEnum.dcoGreaterThan:
                    Result = "greater than";
                    break;

                case ConditionOperatorEnum.dcoLessThanEqualTo:
                    Result = "less than equal to";
                    break;

                case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                    Result = "greater than equal to";
                    break;

                case ConditionOperatorEnum.dcoBeginsWith:
                    Result = "begins with";
                    break;

                case ConditionOperatorEnum.dcoEndsWith:
                    Result = "ends with";
                    break;

                case ConditionOperatorEnum.dcoContains:
                    Result = "contains";
                    break;

                case ConditionOperatorEnum.dcoDoesNotBeginWith:
                    Result = "does not begin with";
                    break;

                case ConditionOperatorEnum.dcoDoesNotEndWith:
                    Result = "does not end with";
                    break;

                case ConditionOperatorEnum.dcoDoesNotContain:
                    Result = "does not contain";
                    break;

                case ConditionOperatorEnum.dcoContainsSimilar:
                    Result = "contains similar";
                    break;

                case ConditionOperatorEnum.dcoNull:
                    Result = "null";
                    break;

                case ConditionOperatorEnum.dcoNotNull:
                    Result = "not null";
                    break;

                case ConditionOperatorEnum.dcoYesterday:
                    Result = "yesterday";
                    break;

                case ConditionOperatorEnum.dcoToday:
                    Result = "today";
                    break;

                case ConditionOperatorEnum.dcoTomorrow:
                    Result = "tomorrow";
                    break;

                case ConditionOperatorEnum.dcoNextSevenDays:
                    Result = "next seven days";
                    break;

                case ConditionOperatorEnum.dcoLastSevenDays:
                    Result = "last seven days";
                    break;

                case ConditionOperatorEnum.dcoNextWeek:
                    Result = "next week";
                    break;

                case ConditionOperatorEnum.dcoLastWeek:
                    Result = "last week";
                    break;

                case ConditionOperatorEnum.dcoThisWeek:
                    Result = "this week";
                    break;

                case ConditionOperatorEnum.dcoThisMonth:
                    Result = "this month";
                    break;

                case ConditionOperatorEnum.dcoLastMonth:
                    Result = "last month";
                    break;

                case ConditionOperatorEnum.dcoNextMonth:
                    Result = "next month";
                    break;

                case ConditionOperatorEnum.dcoThisYear:
                    Result = "this year";
                    break;

                case ConditionOperatorEnum.dcoLastYear:
                    Result = "last year";
                    break;

                case ConditionOperatorEnum.dcoNextYear:
                    Result = "next year";
                    break;

                case ConditionOperatorEnum.dcoOn:
                    Result = "on";
                    break;

                case ConditionOperatorEnum.dcoOnOrBefore:
                    Result = "on or before";
                    break;

                case ConditionOperatorEnum.dcoOnOrAfter:
                    Result = "on or after";
                    break;

                case ConditionOperatorEnum.dcoLastXHours:
                    Result = "last X hours";
                    break;

                case ConditionOperatorEnum.dcoNextXHours:
                    Result = "next X hours";
                    break;

                case ConditionOperatorEnum.dcoLastXDays:
                    Result = "last X days";
                    break;

                case ConditionOperatorEnum.dcoNextXDays:
                    Result = "next X days";
                    break;

                case ConditionOperatorEnum.dcoLastXWeeks:
                    Result = "last X weeks";
                    break;

                case ConditionOperatorEnum.dcoNextXWeeks:
                    Result = "next X weeks";
                    break;

                case ConditionOperatorEnum.dcoLastXMonths:
                    Result = "last X months";
                    break;

                case ConditionOperatorEnum.dcoNextXMonths:
                    Result = "next X months";
                    break;

                case ConditionOperatorEnum.dcoLastXYears:
                    Result = "last X years";
                    break;

                case ConditionOperatorEnum.dcoNextXYears:
                    Result = "next X years";
                    break;

                case ConditionOperatorEnum.dcoBefore:
                    Result = "before";
                    break;

                case ConditionOperatorEnum.dcoAfter:
                    Result = "after";
                    break;

                case ConditionOperatorEnum.dcoIn:
                    Result = "in";
                    break;
            }

            return Result;
        }
    }
}
