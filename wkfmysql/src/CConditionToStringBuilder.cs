/*
 * Turns a tree of filter conditions into the text of a MySQL where clause, with backtick-quoted
 * columns qualified by an entity alias. ToStringHashCode resets the per-call state, pushes a
 * bottom marker on a shared string stack and hands itself as visitor to the tree's Accept. For
 * each leaf, Visit looks up the attribute, picks a rendering method by the attribute's data type
 * and pushes one predicate. VisitEnter pushes an opening marker for each group, and VisitLeave
 * pops everything above that marker, joins it with AND or OR and pushes the parenthesised group,
 * so a group's children must be visited between those two calls. When Accept returns, the finished
 * text sits directly above the bottom marker.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfmysql
{
    /// <summary>
    /// The visitor state lives in instance fields and the stack, so one instance can convert
    /// several trees one after another, but two conversions must not run on it at the same time.
    /// </summary>
    internal class CConditionToStringBuilder: IVisitor
    {
        #region constants ...

        /// <summary>
        /// The week-based date ranges use this to step from the start of one week to the start of
        /// the next.
        /// </summary>
        private const int NUMBER_OF_DAYS_IN_WEEK = 7;

        private const int BLOCK_SIZE = 50;
        /// <summary>
        /// Bottom-of-stack marker pushed by ToStringHashCode. VisitLeave stops popping when it
        /// reaches it, and ToStringHashCode checks that it lies directly under the final result.
        /// </summary>
        private const string START_TOKEN = "$";
        /// <summary>
        /// This is both the stack marker pushed by VisitEnter and the text that opens a finished
        /// group. A finished group is " (" plus content plus ") ", so it never equals the bare
        /// marker, and the equality test in VisitLeave still stops at the right entry.
        /// </summary>
        private const string OPEN_EXPRESSION = " (";
        /// <summary>
        /// Closes each group built in VisitLeave. With OPEN_EXPRESSION, every group gets a space on
        /// both sides, so groups joined to other text stay separated.
        /// </summary>
        private const string CLOSE_EXPRESSION = ") ";
        /// <summary>
        /// 24 * 3600 - 1. Added to a midnight value it gives 23:59:59 of the same day, so upper
        /// bounds take in the whole last day without reaching the next midnight.
        /// </summary>
        private const int SECONDS_IN_24_HOURS_MINUS_1_SECOND = 86399;

        #endregion

        #region Data Definations

        /// <summary>
        /// Holds the tree being converted. It is set at the start of ToStringHashCode and cleared
        /// to null before that method returns.
        /// </summary>
        private ICompositeNode moCriteria;
        /// <summary>
        /// Visit uses this lookup to turn each condition's AttributeName into a column name, entity
        /// alias and data type. It stays set after a call returns.
        /// </summary>
        private CAttributes moEntityAttributes;
        /// <summary>
        /// Alias written in front of every column by the rendering methods. Visit updates it from
        /// the leaf's attribute before rendering, so each predicate is qualified with the alias of
        /// its own attribute's entity.
        /// </summary>
        private string msAlias = string.Empty;
        /// <summary>
        /// The alias last copied into msAlias. Visit reassigns msAlias only when the attribute's
        /// alias differs from this value.
        /// </summary>
        private string msLastSetAlias = string.Empty;
        /// <summary>
        /// ToStringHashCode sets this to true on every call, and that lets Visit follow each
        /// attribute's entity alias.
        /// </summary>
        private bool mbAlwaysSetAlias;

        /// <summary>
        /// Working stack for the traversal. START_TOKEN sits at the bottom, OPEN_EXPRESSION marks
        /// each open group, and rendered predicates or finished groups lie above those markers.
        /// </summary>
        private Stack<string> maStack;

        #endregion

        #region Constructor

        public CConditionToStringBuilder()
        {
            // The stack is created once and cleared at the start of every ToStringHashCode call,
            // so it is reused across conversions.
            maStack = new Stack<string>();
        }

        #endregion

        #region Methods

        private void Push(string psValue)
        {
            maStack.Push(psValue);
        }

        /// <summary>
        /// Stack&lt;T&gt;.Pop throws InvalidOperationException on an empty stack. The VisitLeave
        /// loop stops at START_TOKEN, so it does not pop past the bottom.
        /// </summary>
        private string Pop()
        {
            return maStack.Pop();
        }

        /// <summary>
        /// Parses each number with the invariant culture and NumberStyles.Float, then writes it
        /// back in invariant form, so only the re-formatted decimal reaches the SQL text. With
        /// pbList the input is first split on commas, for IN lists. Example: " 7, 1e3" becomes
        /// "7,1000", because Float allows surrounding spaces and an exponent, while "1.50" stays
        /// "1.50" because decimal keeps its scale. Text that is not a number makes decimal.Parse
        /// throw.
        /// </summary>
        private static string GetNumericLiteral(string psValue, bool pbList)
        {
            // A single value is wrapped in a one-element array, so the loop and the Join below
            // serve both cases.
            string[] aParts = pbList ? psValue.Split(',') : new string[] { psValue };
            for (int i = 0; i < aParts.Length; i++)
            {
                aParts[i] = decimal.Parse(aParts[i], NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            // The items are joined with a bare comma, so spaces that stood around list items are
            // dropped.
            return string.Join(",", aParts);
        }

        /// <summary>
        /// Renders a predicate for a text or memo column. pbMemoField is true for dtMemo and is
        /// passed on, negated, as the second argument of modGeneral.GetQuotedString. The value goes
        /// into single-quoted literals and LIKE patterns. A second pass then widens the predicate,
        /// so empty values also match NULL columns and negated operators also match NULL columns.
        /// </summary>
        private string GetStringCondition(CCondition poCondition, CAttribute poAttribute, bool pbMemoField = false)
        {
            string sTemp = string.Empty;
            string sValue2 = string.Empty;


            // The value is read only for operators that compare against it, and only when the
            // value type is not user-defined. In every other case sValue2 stays empty and is
            // treated as an empty string below.
            if ((poCondition.Operator != ConditionOperatorEnum.dcoNull) &&
                (poCondition.Operator != ConditionOperatorEnum.dcoNotNull) && 
                (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined))
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sValue2 = "";
                }
                else
                {
                    sValue2 = poCondition.Value;
                }
            }           

            // Quoting runs on every path, the empty string included, before the value is placed
            // inside the '...' literals and LIKE patterns below.
            sValue2 = modGeneral.GetQuotedString(sValue2, !pbMemoField);

            switch (poCondition.Operator)
            {
                // For text columns, the null checks treat an empty string and SQL NULL alike, for
                // example "(a.`Name` = '' OR a.`Name` IS NULL) ".
                case ConditionOperatorEnum.dcoNull:
                    sTemp = "(" + msAlias + ".`" + poAttribute.SchemaName + "` = '' OR " + msAlias + ".`" + poAttribute.SchemaName + "` IS NULL) ";
                    break;
                case ConditionOperatorEnum.dcoNotNull:
                    sTemp = "(" + msAlias + ".`" + poAttribute.SchemaName + "` <> '' AND " + msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL) ";
                    break;
                case ConditionOperatorEnum.dcoBeginsWith:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` LIKE '" + sValue2 + "%'";
                    break;
                case ConditionOperatorEnum.dcoDoesNotBeginWith:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` NOT LIKE '" + sValue2 + "%'";
                    break;
                case ConditionOperatorEnum.dcoEndsWith:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` LIKE '%" + sValue2 + "'";
                    break;
                case ConditionOperatorEnum.dcoDoesNotEndWith:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` NOT LIKE '%" + sValue2 + "'";
                    break;
                // With an empty value this emits LIKE '' rather than LIKE '%%', so it matches only
                // empty strings, not every non-null row. The second switch then adds OR IS NULL.
                case ConditionOperatorEnum.dcoContains:
                    if (sValue2.Length != 0)
                    {
                        sTemp = msAlias + ".`" + poAttribute.SchemaName + "` LIKE '%" + sValue2 + "%'";
                    }
                    else
                        sTemp = msAlias + ".`" + poAttribute.SchemaName + "` LIKE ''";
                    break;
                // With an empty value this emits NOT LIKE '', which matches non-empty strings. The
                // second switch then adds AND IS NOT NULL.
                case ConditionOperatorEnum.dcoDoesNotContain:
                    if (sValue2.Length != 0)
                    {
                        sTemp = msAlias + ".`" + poAttribute.SchemaName + "` NOT LIKE '%" + sValue2 + "%'";
                    }
                    else
                        sTemp = msAlias + ".`" + poAttribute.SchemaName + "` NOT LIKE ''";
                    break;
                case ConditionOperatorEnum.dcoEqualto:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` = '" + sValue2 + "'";
                    break;
                case ConditionOperatorEnum.dconotequalto:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` <> '" + sValue2 + "'";
                    break;
                // Operators with no text meaning, such as less than or the date operators, go to
                // RaiseError with the operator's readable name and the column. If RaiseError
                // returns, the result is an empty string.
                default:
                    modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetStringCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }

            // In SQL a comparison with NULL is neither true nor false, so such rows drop out. This
            // pass adds explicit NULL handling. Example: Equalto with an empty value gives
            // "(a.`Name` = '' OR a.`Name` IS NULL)".
            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoBeginsWith:
                case ConditionOperatorEnum.dcoEndsWith:
                case ConditionOperatorEnum.dcoContains:
                    if (String.IsNullOrEmpty(sValue2))
                    {
                        sTemp = "(" + sTemp + " OR " + msAlias + ".`" + poAttribute.SchemaName + "` IS NULL)";
                    }
                    break;
                // For negated operators, an empty value adds AND IS NOT NULL, so "not equal to
                // empty" means a real non-empty value. A non-empty value adds OR IS NULL, so rows
                // with no value count as different, for example "(a.`Name` <> 'x' OR a.`Name` IS
                // NULL)".
                case ConditionOperatorEnum.dconotequalto:
                case ConditionOperatorEnum.dcoDoesNotBeginWith:
                case ConditionOperatorEnum.dcoDoesNotEndWith:
                case ConditionOperatorEnum.dcoDoesNotContain:
                    if (String.IsNullOrEmpty(sValue2))
                    {
                        sTemp = "(" + sTemp + " AND " + msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL)";
                    }
                    else
                    {
                        sTemp = "(" + sTemp + " OR " + msAlias + ".`" + poAttribute.SchemaName + "` IS NULL)";
                    }
                    break;
            }
            return sTemp;
        }

        /// <summary>
        /// Renders a predicate for a bit-flag column. The value is normalised through
        /// GetNumericLiteral, with an empty value treated as 0. Contains and DoesNotContain test
        /// bits with MySQL's &amp; operator, which binds tighter than =, so "col &amp; 6 = 6" reads
        /// as (col &amp; 6) = 6.
        /// </summary>
        private string GetBitMaskCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string sTemp = string.Empty;
            string sValue2 = string.Empty;

            // An empty value becomes 0 before it is parsed, so Equalto with no value gives "= 0".
            if (string.IsNullOrEmpty(poCondition.Value))
            {
                sValue2 = "0";
            }
            else
            {
                sValue2 = poCondition.Value;
            }

            if ((poCondition.Operator != ConditionOperatorEnum.dcoNull) &&
                (poCondition.Operator != ConditionOperatorEnum.dcoNotNull))
            {
                sValue2 = GetNumericLiteral(sValue2, false);
            }

            switch (poCondition.Operator)
            {
                // For a bitmask, null means that no flag is set, so the column is compared with 0
                // rather than tested with IS NULL.
                case ConditionOperatorEnum.dcoNull:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` = 0 ";
                    break;
                case ConditionOperatorEnum.dcoNotNull:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` <> 0 ";
                    break;

                case ConditionOperatorEnum.dcoEqualto:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` = " + sValue2;
                    break;
                case ConditionOperatorEnum.dconotequalto:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` <> " + sValue2;
                    break;
                // True when every bit of the value is set. Example with value 6: a column of 7
                // gives 7 & 6 = 6 and matches, while 4 gives 4 & 6 = 4 and does not.
                case ConditionOperatorEnum.dcoContains:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` & " + sValue2 + " = " + sValue2;
                    break;
                // True when none of the value's bits is set. With value 6, a column of 9 gives 9 &
                // 6 = 0 and matches.
                case ConditionOperatorEnum.dcoDoesNotContain:
                    sTemp = msAlias + ".`" + poAttribute.SchemaName + "` & " + sValue2 + " = 0 ";
                    break;
                // Ordering operators and text operators do not apply to bitmasks, so they go to
                // RaiseError.
                default:
                    modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetNumericCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }
            return sTemp;
        }

        /// <summary>
        /// Maps an operator to the readable words that the rendering methods pass to RaiseError. It
        /// builds no SQL, and an operator missing from this list yields an empty string.
        /// </summary>
        private string GetComparisonOperatorString(ConditionOperatorEnum peOperator)
        {
            string sRetVal = string.Empty;

            switch (peOperator)
            {
                case ConditionOperatorEnum.dcoEqualto:
                    sRetVal = @"equals";
                    break;
                case ConditionOperatorEnum.dconotequalto:
                    sRetVal = @"not equal to";
                    break;
                case ConditionOperatorEnum.dcoLessThan:
                    sRetVal = @"less than";
                    break;
                case ConditionOperatorEnum.dcoGreaterThan:
                    sRetVal = @"greater than";
                    break;
                case ConditionOperatorEnum.dcoLessThanEqualTo:
                    sRetVal = @"less than equal to";
                    break;
                case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                    sRetVal = @"greater than equal to";
                    break;
                case ConditionOperatorEnum.dcoBeginsWith:
                    sRetVal = @"begins with";
                    break;
                case ConditionOperatorEnum.dcoEndsWith:
                    sRetVal = @"ends with";
                    break;
                case ConditionOperatorEnum.dcoContains:
                    sRetVal = @"contains";
                    break;
                case ConditionOperatorEnum.dcoDoesNotBeginWith:
                    sRetVal = @"does not begin with";
                    break;
                case ConditionOperatorEnum.dcoDoesNotEndWith:
                    sRetVal = @"does not end with";
                    break;
                case ConditionOperatorEnum.dcoDoesNotContain:
                    sRetVal = @"does not contain";
                    break;
                case ConditionOperatorEnum.dcoContainsSimilar:
                    sRetVal = @"contains similar";
                    break;
                case ConditionOperatorEnum.dcoNull:
                    sRetVal = @"null";
                    break;
                case ConditionOperatorEnum.dcoNotNull:
                    sRetVal = @"not null";
                    break;
                case ConditionOperatorEnum.dcoYesterday:
                    sRetVal = @"yesterday";
                    break;
                case ConditionOperatorEnum.dcoToday:
                    sRetVal = @"today";
                    break;
                case ConditionOperatorEnum.dcoTomorrow:
                    sRetVal = @"tomorrow";
                    break;
                case ConditionOperatorEnum.dcoNextSevenDays:
                    sRetVal = @"next seven days";
                    break;
                case ConditionOperatorEnum.dcoLastSevenDays:
                    sRetVal = @"last seven days";
                    break;
                case ConditionOperatorEnum.dcoNextWeek:
                    sRetVal = @"next week";
                    break;
                case ConditionOperatorEnum.dcoLastWeek:
                    sRetVal = @"last week";
                    break;
                case ConditionOperatorEnum.dcoThisWeek:
                    sRetVal = @"this week";
                    break;
                case ConditionOperatorEnum.dcoThisMonth:
                    sRetVal = @"this month";
                    break;
                case ConditionOperatorEnum.dcoLastMonth:
                    sRetVal = @"last month";
                    break;
                case ConditionOperatorEnum.dcoNextMonth:
                    sRetVal = @"next month";
                    break;
                case ConditionOperatorEnum.dcoThisYear:
                    sRetVal = @"this year";
                    break;
                case ConditionOperatorEnum.dcoLastYear:
                    sRetVal = @"last year";
                    break;
                case ConditionOperatorEnum.dcoNextYear:
                    sRetVal = @"next year";
                    break;
                case ConditionOperatorEnum.dcoOn:
                    sRetVal = @"on";
                    break;
                case ConditionOperatorEnum.dcoOnOrBefore:
                    sRetVal = @"on or before";
                    break;
                case ConditionOperatorEnum.dcoOnOrAfter:
                    sRetVal = @"on or after";
                    break;
                case ConditionOperatorEnum.dcoLastXHours:
                    sRetVal = @"last X hours";
                    break;
                case ConditionOperatorEnum.dcoNextXHours:
                    sRetVal = @"next X hours";
                    break;
                case ConditionOperatorEnum.dcoLastXDays:
                    sRetVal = @"last X days";
                    break;
                case ConditionOperatorEnum.dcoNextXDays:
                    sRetVal = @"next X days";
                    break;
                case ConditionOperatorEnum.dcoLastXWeeks:
                    sRetVal = @"last X weeks";
                    break;
                case ConditionOperatorEnum.dcoNextXWeeks:
                    sRetVal = @"next X weeks";
                    break;
                case ConditionOperatorEnum.dcoLastXMonths:
                    sRetVal = @"last X months";
                    break;
                case ConditionOperatorEnum.dcoNextXMonths:
                    sRetVal = @"next X months";
                    break;
                case ConditionOperatorEnum.dcoLastXYears:
                    sRetVal = @"last X years";
                    break;
                case ConditionOperatorEnum.dcoNextXYears:
                    sRetVal = @"next X years";
                    break;
                case ConditionOperatorEnum.dcoBefore:
                    sRetVal = @"before";
                    break;
                case ConditionOperatorEnum.dcoAfter:
                    sRetVal = @"after";
                    break;
                case ConditionOperatorEnum.dcoIn:
                    sRetVal = @"in";
                    break;
            }
            return sRetVal;
        }

        /// <summary>
        /// Renders a predicate for number, lookup and enumerator columns. The text "NULL" marks an
        /// empty value internally. That case is turned into IS NULL or IS NOT NULL, not into a
        /// comparison with NULL.
        /// </summary>
        private string GetNumericCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string sRetVal = string.Empty;
            string sValue2 = string.Empty;

            if ((poCondition.Operator != ConditionOperatorEnum.dcoNull) &&
                (poCondition.Operator != ConditionOperatorEnum.dcoNotNull) && 
                (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined))
            {
                // Example: Equalto with an empty value becomes "NULL" here and renders as "a.`Qty`
                // IS NULL " below. A value that is literally the text NULL takes the same path.
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sValue2 = "NULL";
                }
                else
                {
                    sValue2 = poCondition.Value;
                }
            }

            // Null, NotNull and user-defined values leave sValue2 empty rather than "NULL", so
            // they take this branch. The length check skips parsing when the value is empty.
            if (sValue2 != "NULL")
            {
                if (sValue2.Length != 0)
                {
                    // Only In is parsed as a comma list. For any other operator, a comma in the
                    // value makes decimal.Parse throw, because NumberStyles.Float does not allow
                    // thousands separators.
                    sValue2 = GetNumericLiteral(sValue2, poCondition.Operator == ConditionOperatorEnum.dcoIn);
                }
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoNull:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                        break;
                    case ConditionOperatorEnum.dcoNotNull:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                        break;
                    case ConditionOperatorEnum.dcoEqualto:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + sValue2;
                        break;
                    case ConditionOperatorEnum.dconotequalto:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <> " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoLessThan:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` < " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoGreaterThan:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` > " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <= " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` >= " + sValue2;
                        break;
                    // Example: In with "1, 2,3" is normalised to "1,2,3" and renders as
                    // "a.`Status` IN ( 1,2,3)".
                    case ConditionOperatorEnum.dcoIn:
                        sRetVal = "" + msAlias + ".`" + poAttribute.SchemaName + "` IN ( " + sValue2 + ")";
                        break;
                    default:
                        modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetNumericCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            else
            {
                // Empty-value branch. Operators that include equality (=, <=, >=) become IS NULL,
                // and the strict or negated ones (<>, <, >) become IS NOT NULL. In and all other
                // operators are not accepted here and go to RaiseError.
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                        break;

                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoLessThan:
                    case ConditionOperatorEnum.dcoGreaterThan:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetNumericCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            return sRetVal;
        }

        /// <summary>
        /// Renders a predicate for a date-only column. Relative operators compute start and end
        /// bounds from the clock and the current culture's first day of week, and each bound is
        /// formatted with modGeneral.ConvertDateIntoSQLFormat. Fixed-date operators read the value
        /// with DateTime.Parse, which uses the current culture.
        /// </summary>
        private string GetDateCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string sRetVal = string.Empty;
            // FromOADate(0) is only an initial value. Every case that uses the bounds assigns them
            // first.
            DateTime oStartDate = DateTime.FromOADate(0);
            DateTime oEndDate = DateTime.FromOADate(0);
            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            string sValue2 = string.Empty;


            if ((poCondition.Operator != ConditionOperatorEnum.dcoNull) &&
                (poCondition.Operator != ConditionOperatorEnum.dcoNotNull) && 
                (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined))
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sValue2 = "NULL";
                }
                else
                {
                    sValue2 = poCondition.Value;
                }
            }

            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoNotNull:
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                    break;
                case ConditionOperatorEnum.dcoNull:
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    break;
                // Yesterday, Today and Tomorrow compare the column with one date, taken from
                // DateTime.Now and shifted by a day where needed.
                case ConditionOperatorEnum.dcoYesterday:
                    oStartDate = DateTime.Now.AddDays(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + sStartDate;
                    break;
                case ConditionOperatorEnum.dcoToday:
                    oStartDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + sStartDate;
                    break;
                case ConditionOperatorEnum.dcoTomorrow:
                    oStartDate = DateTime.Now.AddDays(1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + sStartDate;
                    break;
                // Runs from now to the same time seven days ahead. BETWEEN includes both ends.
                case ConditionOperatorEnum.dcoNextSevenDays:
                    oStartDate = DateTime.Now;
                    oEndDate = oStartDate.AddDays(7);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastSevenDays:
                    oEndDate = DateTime.Now;
                    oStartDate = oEndDate.AddDays(-7);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // DayOfWeek - FirstDayOfWeek is the number of days today lies past the start of
                // the week. Example with Sunday as the first day and today a Wednesday: 7 - (3 -
                // 0) = 4 days ahead gives next Sunday. The end is the Sunday after that minus one
                // second, which is Saturday 23:59:59.
                case ConditionOperatorEnum.dcoNextWeek:
                    oStartDate = DateTime.Today.AddDays((NUMBER_OF_DAYS_IN_WEEK - ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)));
                    oEndDate = oStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;

                    break;
                // Goes back to the start of this week, takes one second before it as the end, then
                // moves the start back seven days. With Sunday first and today a Wednesday, the
                // range runs from the previous week's Sunday 00:00:00 to last Saturday 23:59:59.
                case ConditionOperatorEnum.dcoLastWeek:
                    oStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = oStartDate.AddSeconds(-1);
                    oStartDate = oStartDate.AddDays(-NUMBER_OF_DAYS_IN_WEEK);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;

                    break;
                // Runs from this week's start at midnight to seven days later minus one second.
                case ConditionOperatorEnum.dcoThisWeek:
                    oStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = oStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // AddDays(1 - Day) moves to the first of the month; on the 17th it subtracts 16
                // days. Adding one month and subtracting one second gives the month's last day at
                // 23:59:59.
                case ConditionOperatorEnum.dcoThisMonth:
                    oStartDate = DateTime.Today.AddDays(1 - System.DateTime.Today.Day);
                    oEndDate = oStartDate.AddMonths(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The end is one second before the first of this month, which is the last day of
                // the previous month at 23:59:59. The start is one month before the first of this
                // month.
                case ConditionOperatorEnum.dcoLastMonth:
                    oStartDate = DateTime.Today.AddDays(1 - System.DateTime.Today.Day);
                    oEndDate = oStartDate.AddSeconds(-1);
                    oStartDate = oStartDate.AddMonths(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // AddMonths clamps to the target month's length, so from a 31st it lands on that
                // month's last day. The AddDays step then moves to day 1 in every case.
                case ConditionOperatorEnum.dcoNextMonth:
                    oStartDate = DateTime.Today.AddMonths(1);
                    oStartDate = oStartDate.AddDays(1 - oStartDate.Day);
                    oEndDate = oStartDate.AddMonths(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Calendar-year ranges run from 1 January 00:00:00 to one second before the next 1
                // January.
                case ConditionOperatorEnum.dcoThisYear:
                    oStartDate = new System.DateTime(System.DateTime.Now.Year, 1, 1);
                    oEndDate = oStartDate.AddYears(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastYear:
                    oStartDate = new System.DateTime(System.DateTime.Now.Year - 1, 1, 1);
                    oEndDate = oStartDate.AddYears(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextYear:
                    oStartDate = new System.DateTime(System.DateTime.Now.Year + 1, 1, 1);
                    oEndDate = oStartDate.AddYears(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Runs from now minus X days to now. Convert.ToInt32 needs a whole number, so text
                // such as "2.5" throws.
                case ConditionOperatorEnum.dcoLastXDays:
                    oEndDate = DateTime.Now;
                    oStartDate = oEndDate.AddDays(-1 * Convert.ToInt32(sValue2));
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Runs from now to X days ahead plus 86399 seconds, which is almost one more day
                // past that point.
                case ConditionOperatorEnum.dcoNextXDays:
                    oStartDate = DateTime.Now;
                    oEndDate = oStartDate.AddDays(Convert.ToInt32(sValue2));
                     oEndDate = oEndDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);                   
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Goes back 7 * X days from today, then adds 1 - (DayOfWeek - FirstDayOfWeek).
                // Example with X = 2, Sunday first and today a Wednesday: 14 days back is a
                // Wednesday, and 1 - 3 = -2 more days lands on a Monday. The end is now.
                // lastXWeeksTime and iDays1 only hold today and the constant 1.
                case ConditionOperatorEnum.dcoLastXWeeks:
                    DateTime lastXWeeksTime = DateTime.Today;
                    oStartDate = DateTime.Today.AddDays((-1 * NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue2)));
                    int iDays1 = 1;
                    lastXWeeksTime = DateTime.Today;
                    oStartDate = oStartDate.AddDays(iDays1 - ((int)lastXWeeksTime.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The end is found by jumping 7 * X days ahead, moving back to that week's first
                // day, then forward one week minus one second. Example with X = 1, Sunday first
                // and today a Wednesday: next Wednesday, back 3 days to Sunday, then forward to
                // the following Saturday 23:59:59.
                case ConditionOperatorEnum.dcoNextXWeeks:
                    oStartDate = DateTime.Today;
                    oEndDate = oStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue2));
                    oEndDate = oEndDate.AddDays((-1 * ((int)oEndDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)));
                    oEndDate = oEndDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The start is the first of the month X months back. It is built from
                // DateTime.Now, so the current time of day stays in the value given to the
                // formatter. The end is now.
                case ConditionOperatorEnum.dcoLastXMonths:
                    DateTime lastXMonthsTime = DateTime.Now;
                    oStartDate = lastXMonthsTime.AddMonths(-1 * int.Parse(sValue2));
                    oStartDate = oStartDate.AddDays(1 - oStartDate.Day);
                    oEndDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The end moves X months ahead, back to day 1 of that month, forward one month and
                // back one second. It starts from DateTime.Now, so the time of day is carried
                // along. The result is one second before the current time on the first day of the
                // month after the target month.
                case ConditionOperatorEnum.dcoNextXMonths:
                    oStartDate = DateTime.Now;
                    DateTime nextXMonthsTime = DateTime.Now;
                    oEndDate = nextXMonthsTime.AddMonths(int.Parse(sValue2));
                    oEndDate = oEndDate.AddDays(1 - oEndDate.Day);
                    oEndDate = oEndDate.AddMonths(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The start is 1 January of the year X years back; in year Y with X = 2 that is 1
                // January of Y - 2. The end is now.
                case ConditionOperatorEnum.dcoLastXYears:
                    DateTime lastXYearsTime = DateTime.Today;
                    oStartDate = new System.DateTime(lastXYearsTime.Year - Convert.ToInt32(sValue2), 1, 1);
                    oEndDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The start is now. The end is one second before 1 January of year Y + X + 1,
                // which is 31 December of Y + X at 23:59:59.
                case ConditionOperatorEnum.dcoNextXYears:
                    oStartDate = DateTime.Now;
                    DateTime nextXYears = System.DateTime.Today;
                    oEndDate = new System.DateTime(nextXYears.Year + Convert.ToInt32(sValue2) + 1, 1, 1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Before shares the strict < with LessThan, so the named day itself is left out.
                case ConditionOperatorEnum.dcoLessThan:
                case ConditionOperatorEnum.dcoBefore:
                    oStartDate = DateTime.Parse(sValue2);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` < " + sStartDate;
                    break;
                // Adding 86399 seconds moves the bound to 23:59:59 of the named day when the value
                // has no time part, so > matches only later days.
                case ConditionOperatorEnum.dcoGreaterThan:
                case ConditionOperatorEnum.dcoAfter:
                    oStartDate = DateTime.Parse(sValue2);
                    oStartDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` > " + sStartDate;
                    break;
                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoOn:
                    oStartDate = DateTime.Parse(sValue2);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + sStartDate;
                    break;
                // Inclusive upper bound at the last second of the named day, so a value anywhere
                // in that day matches.
                case ConditionOperatorEnum.dcoLessThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrBefore:
                    oStartDate = DateTime.Parse(sValue2);
                    oStartDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <= " + sStartDate;
                    break;
                // Compared with the parsed value unchanged, which means from the start of the
                // named day when the value has no time part.
                case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrAfter:
                    oStartDate = DateTime.Parse(sValue2);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` >= " + sStartDate;
                    break;
                case ConditionOperatorEnum.dconotequalto:
                    oStartDate = DateTime.Parse(sValue2);
                    sStartDate = modGeneral.ConvertDateIntoSQLFormat(oStartDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <> " + sStartDate;
                    break;
                // Operators not handled above, such as the hour operators and the text operators,
                // go to RaiseError.
                default:
                    modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetDateCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;

            }

            return sRetVal;
        }

        /// <summary>
        /// Renders a predicate for a time-of-day column. The value is parsed with DateTime.Parse
        /// and converted with modGeneral.ConvertTimeIntoSQLFormat as soon as it is read, so the
        /// comparison cases below insert it directly. An empty value uses the same "NULL" marker,
        /// mapped to IS NULL or IS NOT NULL, as in GetNumericCondition.
        /// </summary>
        private string GetTimeCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string sRetVal = string.Empty;
            DateTime oStartDate = DateTime.FromOADate(0);
            DateTime oEndDate = DateTime.FromOADate(0);
            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            string sValue2 = string.Empty;


            if ((poCondition.Operator != ConditionOperatorEnum.dcoNull) &&
                (poCondition.Operator != ConditionOperatorEnum.dcoNotNull) && 
                (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined))
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sValue2 = "NULL";
                }
                else
                {
                    // Because the value is converted here, one that DateTime.Parse cannot read
                    // fails before any operator is looked at.
                    sValue2 = modGeneral.ConvertTimeIntoSQLFormat(DateTime.Parse(poCondition.Value));
                }
            }
            // Null and NotNull leave sValue2 empty rather than "NULL", so they are rendered in
            // this branch.
            if (!(sValue2 == @"NULL"))
            {
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoNull:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                        break;
                    case ConditionOperatorEnum.dcoNotNull:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                        break;
                    // On, Before, After, OnOrBefore and OnOrAfter are treated as =, <, >, <= and
                    // >= on the converted time.
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoOn:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + sValue2;
                        break;
                    case ConditionOperatorEnum.dconotequalto:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <> " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoLessThan:
                    case ConditionOperatorEnum.dcoBefore:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` < " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoGreaterThan:
                    case ConditionOperatorEnum.dcoAfter:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` > " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoOnOrBefore:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <= " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                    case ConditionOperatorEnum.dcoOnOrAfter:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` >= " + sValue2;
                        break;
                    case ConditionOperatorEnum.dcoLastXHours:
                        oEndDate = DateTime.Now;
                        oStartDate = oEndDate.AddHours(-1 * Convert.ToInt32(sValue2));
                        oEndDate = oStartDate.AddHours(Convert.ToInt32(sValue2));
                        sStartDate = modGeneral.ConvertTimeIntoSQLFormat(oStartDate);
                        sEndDate = modGeneral.ConvertTimeIntoSQLFormat(oEndDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                        break;
                    case ConditionOperatorEnum.dcoNextXHours:
                        oStartDate = DateTime.Now;
                        oEndDate = oStartDate.AddHours(Convert.ToInt32(sValue2));
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                        sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                        break;
                    default:
                        modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetTimeCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            else
            {
                // Empty-value mapping, as for numbers: =, <= and >= become IS NULL, while <>, <
                // and > become IS NOT NULL. Any other operator goes to RaiseError.
                switch (poCondition.Operator)
                {
                    case ConditionOperatorEnum.dcoEqualto:
                    case ConditionOperatorEnum.dcoLessThanEqualTo:
                    case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                        break;

                    case ConditionOperatorEnum.dconotequalto:
                    case ConditionOperatorEnum.dcoLessThan:
                    case ConditionOperatorEnum.dcoGreaterThan:
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                        break;
                    default:
                        modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetTimeCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                        break;
                }
            }
            return sRetVal;
        }

        /// <summary>
        /// Renders = or &lt;&gt; against a boolean literal from modGeneral.ConvertBoolToSQLFormat.
        /// The value may be "yes" or "no" in any case, "true" or "false" as bool.TryParse accepts
        /// them, or an integer where zero means false and any other number means true. A
        /// user-defined value type leaves the value false.
        /// </summary>
        private string GetBooleanCondition(CCondition poCondition, CAttribute poAttribute)
        {
            bool bValue2 = false;
            string sTemp = string.Empty;
            string sRetVal = "";

            if (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined)
            {
                string sValue2 = string.Empty;

                if (null != poCondition.Value)
                {
                    if (poCondition.Value.ToLower() == "yes")
                    {
                        bValue2 = true;
                    }
                    else if (poCondition.Value.ToLower() == "no")
                    {
                        bValue2 = false;
                    }
                    else
                    {
                        // Examples: "True" parses directly. "0" fails TryParse, and int.Parse
                        // gives 0, which is false. "2" gives true. Text that fits none of these
                        // makes int.Parse throw.
                        bValue2 = (bool.TryParse(poCondition.Value, out bValue2)) ? bValue2 : Convert.ToBoolean(int.Parse(poCondition.Value));
                    }
                }
                else
                {
                    // A null value ends as false: bool.TryParse fails on null, and
                    // Convert.ToBoolean on a null string returns false.
                    sValue2 = poCondition.Value;
                    bValue2 = (bool.TryParse(sValue2, out bValue2)) ? bValue2 : Convert.ToBoolean(sValue2);
                }
            }

            // Only equality and inequality mean anything for booleans. Every other operator goes
            // to RaiseError.
            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoEqualto:
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` = " + modGeneral.ConvertBoolToSQLFormat(bValue2);
                    break;
                case ConditionOperatorEnum.dconotequalto:
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <> " + modGeneral.ConvertBoolToSQLFormat(bValue2);
                    break;

                default:
                    modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetBooleanCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;
            }

            return sRetVal;
        }

        /// <summary>
        /// Renders a predicate for a date-and-time column and formats the bounds with
        /// modGeneral.ConvertDateTimeIntoSQLFormat. Day-based operators cover whole days, from
        /// midnight to 23:59:59. A single-date Equalto or On becomes a BETWEEN over that day, so
        /// stored times within the day still match.
        /// </summary>
        private string GetDateTimeCondition(CCondition poCondition, CAttribute poAttribute)
        {
            string sRetVal = string.Empty;
            DateTime oStartDate = DateTime.FromOADate(0);
            DateTime oEndDate = DateTime.FromOADate(0);
            string sStartDate = string.Empty;
            string sEndDate = string.Empty;
            string sValue2 = string.Empty;


            if ((poCondition.Operator != ConditionOperatorEnum.dcoNull) &&
                (poCondition.Operator != ConditionOperatorEnum.dcoNotNull) && 
                (poCondition.ValueType != ConditionFieldValueTypeEnum.dcfvtUserDefined))
            {
                if (string.IsNullOrEmpty(poCondition.Value))
                {
                    sValue2 = "NULL";
                }
                else
                {
                    sValue2 = poCondition.Value;
                }
            }

            switch (poCondition.Operator)
            {
                case ConditionOperatorEnum.dcoNotNull:
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                    break;
                case ConditionOperatorEnum.dcoNull:
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    break;
                // Yesterday, Today and Tomorrow start from DateTime.Today, which is midnight, so
                // adding 86399 seconds gives that day's 23:59:59.
                case ConditionOperatorEnum.dcoYesterday:
                    oStartDate = DateTime.Today.AddDays(-1);
                    oEndDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoToday:
                    oStartDate = DateTime.Today;
                    oEndDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoTomorrow:
                    oStartDate = DateTime.Today.AddDays(1);
                    oEndDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Runs from now to seven days ahead plus 86399 seconds.
                case ConditionOperatorEnum.dcoNextSevenDays:
                    oStartDate = DateTime.Now;
                    oEndDate = oStartDate.AddDays(7);
                    oEndDate = oEndDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastSevenDays:
                    oEndDate = DateTime.Now;
                    oStartDate = oEndDate.AddDays(-7);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Week, month and year ranges use the same arithmetic as in GetDateCondition. Here
                // the time part is kept in the SQL, so the end bound of one second before the next
                // start is what stops the range at the period's last second.
                case ConditionOperatorEnum.dcoNextWeek:
                    oStartDate = DateTime.Today.AddDays(NUMBER_OF_DAYS_IN_WEEK - ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = oStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastWeek:
                    oStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = oStartDate.AddSeconds(-1);
                    oStartDate = oStartDate.AddDays(-NUMBER_OF_DAYS_IN_WEEK);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoThisWeek:
                    oStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = oStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoThisMonth:
                    oStartDate = DateTime.Today.AddDays(1 - System.DateTime.Today.Day);
                    oEndDate = oStartDate.AddMonths(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastMonth:
                    oStartDate = DateTime.Today.AddDays(1 - System.DateTime.Today.Day);
                    oEndDate = oStartDate.AddSeconds(-1);
                    oStartDate = oStartDate.AddMonths(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextMonth:
                    oStartDate = DateTime.Today.AddMonths(1);
                    oStartDate = oStartDate.AddDays(1 - oStartDate.Day);
                    oEndDate = oStartDate.AddMonths(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoThisYear:
                    oStartDate = new System.DateTime(System.DateTime.Now.Year, 1, 1);
                    oEndDate = oStartDate.AddYears(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastYear:
                    oStartDate = new System.DateTime(System.DateTime.Now.Year - 1, 1, 1);
                    oEndDate = oStartDate.AddYears(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextYear:
                    oStartDate = new System.DateTime(System.DateTime.Now.Year + 1, 1, 1);
                    oEndDate = oStartDate.AddYears(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastXDays:
                    oEndDate = DateTime.Now;
                    oStartDate = oEndDate.AddDays(-1 * Convert.ToInt32(sValue2));
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextXDays:
                    oStartDate = DateTime.Now;
                    oEndDate = oStartDate.AddDays(Convert.ToInt32(sValue2));
                    oEndDate = oEndDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);                       
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastXWeeks:
                    DateTime lastXWeeksTime = DateTime.Today;
                    oStartDate = DateTime.Today.AddDays((-1 * NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue2)));
                    int iDays2 = 1;
                    lastXWeeksTime = DateTime.Today;
                    oStartDate = oStartDate.AddDays(iDays2 - ((int)lastXWeeksTime.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
                    oEndDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextXWeeks:
                    oStartDate = DateTime.Today;
                    oEndDate = oStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK * int.Parse(sValue2));
                    oEndDate = oEndDate.AddDays((-1 * ((int)oEndDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)));
                    oEndDate = oEndDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastXMonths:
                    DateTime lastXMonthsTime = DateTime.Now;
                    oStartDate = lastXMonthsTime.AddMonths(-1 * int.Parse(sValue2));
                    oStartDate = oStartDate.AddDays(1 - oStartDate.Day);
                    oEndDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextXMonths:
                    oStartDate = DateTime.Now;
                    DateTime nextXMonthsTime = DateTime.Now;
                    oEndDate = nextXMonthsTime.AddMonths(int.Parse(sValue2));
                    oEndDate = oEndDate.AddDays(1 - oEndDate.Day);
                    oEndDate = oEndDate.AddMonths(1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLastXYears:
                    DateTime lastXYearsTime = DateTime.Today;
                    oStartDate = new System.DateTime(lastXYearsTime.Year - Convert.ToInt32(sValue2), 1, 1);
                    oEndDate = DateTime.Now;
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoNextXYears:
                    oStartDate = DateTime.Now;
                    DateTime nextXYears = System.DateTime.Today;
                    oEndDate = new System.DateTime(nextXYears.Year + Convert.ToInt32(sValue2) + 1, 1, 1);
                    oEndDate = oEndDate.AddSeconds(-1);
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // The start is now minus X hours, and the end is that start plus X hours again,
                // which is now.
                case ConditionOperatorEnum.dcoLastXHours:
                    oEndDate = DateTime.Now;
                    oStartDate = oEndDate.AddHours(-1 * Convert.ToInt32(sValue2));
                    oEndDate = oStartDate.AddHours(Convert.ToInt32(sValue2));
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                // Runs from now to X hours ahead.
                case ConditionOperatorEnum.dcoNextXHours:
                    oStartDate = DateTime.Now;
                    oEndDate = oStartDate.AddHours(Convert.ToInt32(sValue2));
                    sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                    sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                    sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    break;
                case ConditionOperatorEnum.dcoLessThan:
                case ConditionOperatorEnum.dcoBefore:
                    // sValue2 is empty here only when the value type is user-defined, because an
                    // empty Value was already turned into "NULL" above. In that case the predicate
                    // becomes IS NULL.
                    if (!string.IsNullOrEmpty(sValue2))
                    {
                        oStartDate = DateTime.Parse(sValue2);
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` < " + sStartDate;
                    }
                    else
                    {
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    }
                    break;
                case ConditionOperatorEnum.dcoGreaterThan:
                case ConditionOperatorEnum.dcoAfter:
                    if (!string.IsNullOrEmpty(sValue2))
                    {
                        oStartDate = DateTime.Parse(sValue2);
                        oStartDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` > " + sStartDate;
                    }
                    else
                    {
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    }
                    break;
                // Example: On with a value at midnight renders BETWEEN that midnight and 23:59:59
                // of the same day.
                case ConditionOperatorEnum.dcoEqualto:
                case ConditionOperatorEnum.dcoOn:
                    if (!string.IsNullOrEmpty(sValue2))
                    {
                        oStartDate = DateTime.Parse(sValue2);
                        oEndDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                        sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` BETWEEN " + sStartDate + " AND " + sEndDate;
                    }
                    else
                    {
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    }
                    break;
                case ConditionOperatorEnum.dcoLessThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrBefore:
                    if (!string.IsNullOrEmpty(sValue2))
                    {
                        oStartDate = DateTime.Parse(sValue2);
                        oStartDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);                       
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` <= " + sStartDate;
                    }
                    else
                    {
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    }
                    break;
                case ConditionOperatorEnum.dcoGreaterThanEqualTo:
                case ConditionOperatorEnum.dcoOnOrAfter:
                    if (!string.IsNullOrEmpty(sValue2))
                    {
                        oStartDate = DateTime.Parse(sValue2);
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` >= " + sStartDate;
                    }
                    else
                    {
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NULL ";
                    }
                    break;
                // Not equal is the complement of the On range, NOT BETWEEN the day's start and its
                // 23:59:59. With an empty sValue2 it becomes IS NOT NULL.
                case ConditionOperatorEnum.dconotequalto:
                    if (!string.IsNullOrEmpty(sValue2))
                    {
                        oStartDate = DateTime.Parse(sValue2);
                        oEndDate = oStartDate.AddSeconds(SECONDS_IN_24_HOURS_MINUS_1_SECOND);
                        sStartDate = modGeneral.ConvertDateTimeIntoSQLFormat(oStartDate);
                        sEndDate = modGeneral.ConvertDateTimeIntoSQLFormat(oEndDate);
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` NOT BETWEEN " + sStartDate + " AND " + sEndDate;
                    }
                    else
                    {
                        sRetVal = msAlias + ".`" + poAttribute.SchemaName + "` IS NOT NULL ";
                    }
                    break;
                default:
                    modErrorHandling.RaiseError(8195, "CConditionToStringBuilder:GetDateTimeCondition method", new string[] { GetComparisonOperatorString(poCondition.Operator), poAttribute.SchemaName });
                    break;

            }

            return sRetVal;
        }

        #endregion

        #region IVisitor Members

        /// <summary>
        /// Entry point. Converts a condition tree into where-clause text, using poEntityAttributes
        /// to resolve the columns. It resets the per-call state, pushes START_TOKEN and lets
        /// poCriteria.Accept walk the tree with this object as visitor. On success the finished
        /// text is on top of the stack with START_TOKEN directly under it. A null tree gives an
        /// empty string, and so does an Accept that returns false.
        /// </summary>
        public string ToStringHashCode(ICompositeNode poCriteria, CAttributes poEntityAttributes)
        {
            string sTemp = string.Empty;
            string sReturn = string.Empty;

            if (poCriteria == null)
            {
                return "";
            }

            moCriteria = poCriteria;
            moEntityAttributes = poEntityAttributes;

            // Resetting the alias fields makes the first leaf always copy its attribute's alias,
            // even when the previous call ended on the same alias.
            mbAlwaysSetAlias = true;
            msLastSetAlias = "";
            msAlias = "";

            // Clears anything left from an earlier call, such as one that stopped after Visit
            // returned false.
            maStack.Clear();

            Push(START_TOKEN);

            // Accept drives the Visit, VisitEnter and VisitLeave calls. When it returns false
            // nothing is popped, and the result stays empty.
            if (poCriteria.Accept(this))
            {
                sReturn = Pop();
                // The entry under the result must be START_TOKEN. Any other entry means the stack
                // did not reduce to a single result, and the text is discarded.
                if (Pop() != START_TOKEN)
                {
                    sReturn = "";
                }
            }
            string sConditionString = sReturn;
            // Releases the tree reference once the text is built. moEntityAttributes is kept.
            moCriteria = null;
            return sConditionString;
        }

        /// <summary>
        /// Called for each leaf. It resolves the leaf's attribute, updates the alias, renders one
        /// predicate by data type and pushes it for the enclosing VisitLeave to join.
        /// </summary>
        public bool Visit(ILeafNode poLeaf)
        {
            string sResult = string.Empty;

            // Leaves must be CCondition; any other leaf type makes this cast throw
            // InvalidCastException.
            CCondition oCondition = (CCondition)poLeaf;
            CAttribute oAttribute = moEntityAttributes.Item(oCondition.AttributeName);
            // An unknown attribute name is reported with RaiseError, and false is returned to
            // Accept. Nothing is pushed for that leaf.
            if (oAttribute == null)
            {
                modErrorHandling.RaiseError(8194, "CConditionToStringBuilder:IVisitor_Visit", new string[] { oCondition.AttributeName });
                return false;
            }

            // Copies the attribute's entity alias, so the predicate is qualified with the table
            // its attribute belongs to. For example, after a leaf from alias a, a leaf from alias
            // b switches msAlias to b.
            if (mbAlwaysSetAlias)
            {
                if (msLastSetAlias != oAttribute.EntityAlias)
                {
                    msAlias = oAttribute.EntityAlias;
                    msLastSetAlias = oAttribute.EntityAlias;
                }
            }

            // Memo and text both use GetStringCondition and differ only in the flag passed on to
            // the quoting call. Long, double, lookup and enumerator all use numeric rendering.
            switch (oAttribute.DataType)
            {
                case EnumQueryDataType.dtMemo:
                    sResult = GetStringCondition(oCondition, oAttribute, true);
                    break;
                case EnumQueryDataType.dtText:
                    sResult = GetStringCondition(oCondition, oAttribute, false);
                    break;
                case EnumQueryDataType.dtLong:
                case EnumQueryDataType.dtDouble:
                case EnumQueryDataType.dtLookup:
                case EnumQueryDataType.dtEnumerator:
                    sResult = GetNumericCondition(oCondition, oAttribute);
                    break;
                case EnumQueryDataType.dtDateTime:
                    sResult = GetDateTimeCondition(oCondition, oAttribute);
                    break;
                case EnumQueryDataType.dtDate:
                    sResult = GetDateCondition(oCondition, oAttribute);
                    break;
                case EnumQueryDataType.dtTime:
                    sResult = GetTimeCondition(oCondition, oAttribute);
                    break;
                case EnumQueryDataType.dtBool:
                    sResult = GetBooleanCondition(oCondition, oAttribute);
                    break;
                case EnumQueryDataType.dtBitMask:
                    sResult = GetBitMaskCondition(oCondition, oAttribute);
                    break;
            }
            // The result is pushed even when it is empty, so VisitLeave finds one entry for each
            // leaf.
            Push(sResult);
            return true;
        }

        /// <summary>
        /// Called when a group is entered. It pushes OPEN_EXPRESSION as the boundary that
        /// VisitLeave pops back to. The node must be a CConditionExpression, or the cast throws.
        /// </summary>
        public bool VisitEnter(ICompositeNode poComposite)
        {
            CConditionExpression oExpression = (CConditionExpression)poComposite;

            Push(OPEN_EXPRESSION);
            return true;
        }

        /// <summary>
        /// Called when a group is left. It pops the children's results back to the boundary, joins
        /// them with the group's logical operator and pushes one parenthesised string in their
        /// place, so the parent sees the group as a single child.
        /// </summary>
        public bool VisitLeave(ICompositeNode poComposite)
        {
            string sResult = string.Empty;
            string sLogicalOp = string.Empty;

            CConditionExpression oExpression = (CConditionExpression)poComposite;

            // Maps the group's operator to its SQL keyword, with a space on each side.
            switch (oExpression.LogicalOperator)
            {
                case LogicalOperatorEnum.dloAnd:
                    sLogicalOp = " AND ";
                    break;
                case LogicalOperatorEnum.dloOr:
                    sLogicalOp = " OR ";
                    break;            
            }

            // Pops come out last child first, so each new entry is put in front to keep the source
            // order. Example for children A, B, C under AND: first C, then "B AND C", then "A AND
            // B AND C". The loop also consumes the OPEN_EXPRESSION marker that ends it.
            for (string result = Pop(); result != OPEN_EXPRESSION && result != START_TOKEN; result = Pop())
            {
                if (String.IsNullOrEmpty(sResult))
                {
                    sResult = result;
                }
                else
                {
                    sResult = result + sLogicalOp + sResult;
                }
            }
            // A group with no children pushes nothing once its marker is removed, so it disappears
            // from the parent's list. Otherwise the result is " (A AND B AND C) ", and nested
            // groups appear wrapped inside their parent's text.
            if (sResult.Length != 0)
            {
                sResult = OPEN_EXPRESSION + sResult + CLOSE_EXPRESSION;
                Push(sResult);
            }

            return true;
        }
        #endregion
    }
}
