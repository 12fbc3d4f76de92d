/*
 * Declares the enums that describe query conditions: where a compared value comes from, the
 * comparison operator, the field data type, how conditions are combined and the sort direction.
 * None set explicit values, so each member's number is its position counted from 0.
 */
namespace Renrato.Workflow.Common
{
    public enum ConditionFieldValueTypeEnum
    {
        dcfvtConstant,
        dcfvtUserDefined,
    }

    public enum ConditionOperatorEnum
    {
        /// <summary>
        /// dcoNotset is 0, the value of an operator field that was never assigned; adding members
        /// anywhere but the end renumbers all later ones.
        /// </summary>
        dcoNotset,
        dcoEqualto,
        dconotequalto,
        dcoLessThan,
        dcoGreaterThan,
        dcoLessThanEqualTo,
        dcoGreaterThanEqualTo,
        dcoBeginsWith,
        dcoEndsWith,
        dcoContains,
        dcoDoesNotBeginWith,
        dcoDoesNotEndWith,
        dcoDoesNotContain,
        dcoContainsSimilar,
        dcoNull,
        dcoNotNull,
        dcoYesterday,
        dcoToday,
        dcoTomorrow,
        dcoNextSevenDays,
        dcoLastSevenDays,
        dcoNextWeek,
        dcoLastWeek,
        dcoThisWeek,
        dcoThisMonth,
        dcoLastMonth,
        dcoNextMonth,
        dcoThisYear,
        dcoLastYear,
        dcoNextYear,
        dcoOn,
        dcoOnOrBefore,
        dcoOnOrAfter,
        dcoLastXHours,
        dcoNextXHours,
        dcoLastXDays,
        dcoNextXDays,
        dcoLastXWeeks,
        dcoNextXWeeks,
        dcoLastXMonths,
        dcoNextXMonths,
        dcoLastXYears,
        dcoNextXYears,
        dcoBefore,
        dcoAfter,
        dcoIn,
    }

    /// <summary>
    /// The only enum here declared without public, so it is internal to this assembly.
    /// </summary>
    enum EnumQueryDataType
    {
        dtUnknown,
        dtMemo,
        dtText,
        dtLong,
        dtDouble,
        dtDateTime,
        dtDate,
        dtTime,
        dtBool,
        dtBitMask,
        dtLookup,
        dtEnumerator
    }

    public enum LogicalOperatorEnum
    {
        /// <summary>
        /// dloNotSet is 0, the value of an unassigned logical operator.
        /// </summary>
        dloNotSet,
        dloAnd,
        dloOr,
        dloNot,
    }

    public enum SortOrderEnum
    {
        dsAscending,
        dsDescending,
        /// <summary>The spellings the data providers compare with (EnumSortOrder).</summary>
        soAscending = dsAscending,
        ssAscending = dsAscending,
    }
}
