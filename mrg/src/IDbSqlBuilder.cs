/*
 * Builds vendor-specific SQL text: statement and comment delimiters, DDL for tables, indexes,
 * keys, columns and databases, and select, insert, update, delete and count statements. Every
 * member returns a string and runs nothing itself, so execution is left to a session such as
 * IDBSession's Execute or ExecuteNoQuery.
 */
namespace mrg
{
    public interface IDbSqlBuilder
    {
        string CommandDelimiter();
        string InlineCommentDelimiter();
        string BlockCommentDelimiter();

        string CreateTableSql(string psTableName, string psColumns, string psIndexes);

        string DropTableSql(string psTableName);

        /// <summary>
        /// plFlagBitMask is a plain integer, so any combination of bits can be passed in one value.
        /// </summary>
        string CreateIndexSql(string psIndexName, string psTableName,
                              string psIdxColumns, int plFlagBitMask);

        /// <summary>
        /// Dropping an index takes the same flag mask as creating it, as well as both names.
        /// </summary>
        string DropIndexSql(string psIndexName, string psTableName, int plFlagBitMask);
        string CreateKeySql();
        string DropKeySql();

        /// <summary>
        /// Construct and return a SQL criteria clause
        /// Column set [columns]<[type]<[operator]<[expression],+[columns]<[type]<[operator]<[expression],+...
        /// </summary>
        /// <param name="Alias"></param>
        /// <param name="psColumn"></param>
        /// <param name="plDataType"></param>
        /// <param name="plOperator"></param>
        /// <param name="psValue"></param>
        /// <returns></returns>
        string CriteriaClause(string Alias, string psColumn,
                                int plDataType, int plOperator, string psValue);

        /// <summary>
        /// Column sets, values and filters are passed as single strings rather than lists, so their
        /// format is a convention shared between the caller and the builder.
        /// </summary>
        string SelectSql(string psTableName, string psColumnSet, string psFilter);
        string SelectByAttributeSql(string psTableName, string psColumnSet,
                                    string psAttributes, string psAttributeValue);

        /// <summary>
        /// The insert, bulk insert and both update builders take a separate psBlobValueSubstibute
        /// string alongside the value list.
        /// </summary>
        string InsertSql(string psTableName, string psColumnSet,
                            string psValue, string psBlobValueSubstibute);
        string BulkInsertSql(string psTableName, string psColumnSet,
                             string psValue, string psBlobValueSubstibute);

        string UpdateSql(string psTableName, string psColumnSet,
                            string psValue, string psBlobValueSubstibute);

        /// <summary>
        /// UpdateByAttributeSql adds an attribute name and value to the UpdateSql parameters,
        /// matching the pair that SelectByAttributeSql takes.
        /// </summary>
        string UpdateByAttributeSql(string psTableName, string psColumnSet,
                            string psValue, string psBlobValueSubstibute, 
                            string psAttributes, string psAttributeValue);

        /// <summary>
        /// DeleteSql takes only a table name and has no filter parameter.
        /// </summary>
        string DeleteSql(string psTableName);

        string CreateDBSql(string psDatabaseName);
        string DropDBSql(string psDatabaseName);

        /// <summary>
        /// The alter and modify builders take a single column-detail string, and RenameColumnSql
        /// takes one too alongside the old and new names.
        /// </summary>
        string AlterColumnSql(string psTableName, string psColumnDetail);
        string ModifyColumnSql(string psTableName, string psColumnDetail);
        string RenameColumnSql(string psTableName, string psColumnName,
                               string psNewColumnName, string psColumnDetail);
        string AddColumnSql(string psTableName, string psColumns);
        string DropColumnSql(string psTableName, string psColumns);

        /// <summary>
        /// CountSql, like DeleteSql, takes only a table name.
        /// </summary>
        string CountSql(string psTableName);
    }
}
