/*
 * Defines the enumerations that describe a query condition: a column's data-type group, the
 * comparison operator, whether the compared value is a constant or user defined, and the logical
 * operator that joins conditions.
 */
namespace mrg
{
    /// <summary>
    /// Field type group
    /// </summary>
    public enum DataTypeGroupEnum { dtUnknown, dtVarChar, dtCharBLOB, dtInteger, 
        dtUnsignedInteger, dtDate, dtTime, dtDateTime, dtBoolean, dtDouble, 
        dtBinaryBLOB, dtSingle, dtDecimal, dtCurrency,
        dtgString = dtVarChar, dtText = dtVarChar, dtgNumber = dtInteger, dtgDateTime = dtDateTime, dtTimestamp = dtDateTime };
    
    /// <summary>
    /// Database query comparison operators
    /// </summary>
    public enum DbConditionOperatorEnum
    {
        //basic numeric and string operator
        dcoEqualto = 1,
        /// <summary>
        /// Each member after dcoEqualto takes the next integer, so dconotequalto is 2, dcoNull is
        /// 14 and dcoNotNull is 15. No member has the value 0, so a default-initialised value names
        /// no operator.
        /// </summary>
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
        //basic date operator and calender function
        //basic date operator can function on all the basic numeric and string operator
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
        //other date operator
        dcoBefore,
        dcoAfter,
        //IN Operator
        dcoIn,
        dcoNotIn,
        dcoEqual = dcoEqualto,
        dcoLessThanOrEqual = dcoLessThanEqualTo,
        dcoGreaterThanOrEqual = dcoGreaterThanEqualTo
    };

    /// <summary>
    /// Value type for comparison operator
    /// </summary>
    public enum DbConditionValueTypeEnum
    {
        dcvtConstant,
        dcvtUserDefined,
        dcvLiteral = dcvtConstant
    }

    /// <summary>
    /// Logical operator for database query condition
    /// </summary>
    public enum DbLogicalOperatorEnum
    {
        /// <summary>
        /// dloNotSet is 0, so it is what an uninitialised field of this type holds.
        /// </summary>
        dloNotSet,
        dloAnd,
        dloOr,
        dloNot
    }

}
