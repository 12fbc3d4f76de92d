using WkfHelper;

namespace wkfmssql
{
    /// <summary>
    /// Query helpers of the SQL Server data provider: LIKE escaping and row existence tests.
    /// </summary>
    internal static class modQueryHelper
    {
        /// <summary>
        /// Escapes the SQL Server LIKE wildcards so that the text matches itself: [ % _ become [[] [%] [_].
        /// </summary>
        internal static string EscapeLikeExpression(string psExpression)
        {
            return psExpression.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
        }

        /// <summary>
        /// True when the table holds at least one row that meets the condition.
        /// </summary>
        internal static bool Exists(IConnection poConn, string psTableName, string psCondition)
        {
            string lsSQL = "SELECT COUNT(*) FROM " + psTableName + " WHERE " + psCondition;
            return System.Convert.ToInt32(poConn.ExecuteScalar(lsSQL, "0")) > 0;
        }
    }
}
