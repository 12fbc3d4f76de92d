/*
 * Gives COM clients a creatable class for the IDbSqlBuilder interface, with
 * ClassInterfaceType.None so its members are reached only through that default interface. Every
 * method ignores all its arguments and returns an empty string, never null. Any caller that joins
 * or runs the text it gets back receives zero-length SQL from this class, whatever table, column,
 * index or database names it passes.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace mrg
{
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]

    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(mrg.IDbSqlBuilder))]
    [Guid("D0B8972D-3963-4767-832F-6A565E9157DC")]
    [ComVisible(true)]
    public class IDbSqlBuilder_CoClass : IDbSqlBuilder
    {
        /// <summary>
        /// The three delimiter methods also return empty, so text built with them gets no separator
        /// or comment marker from here.
        /// </summary>
        public string CommandDelimiter()
        {
            return string.Empty;
        }

        public string InlineCommentDelimiter()
        {
            return string.Empty;
        }

        public string BlockCommentDelimiter()
        {
            return string.Empty;
        }

        public string CreateTableSql(string psTableName, string psColumns, string psIndexes)
        {
            return string.Empty;
        }

        public string DropTableSql(string psTableName)
        {
            return string.Empty;
        }

        /// <summary>
        /// plFlagBitMask is not read; no flag combination changes the empty result.
        /// </summary>
        public string CreateIndexSql(string psIndexName, string psTableName, string psIdxColumns, int plFlagBitMask)
        {
            return string.Empty;
        }

        public string DropIndexSql(string psIndexName, string psTableName, int plFlagBitMask)
        {
            return string.Empty;
        }

        public string CreateKeySql()
        {
            return string.Empty;
        }

        public string DropKeySql()
        {
            return string.Empty;
        }

        /// <summary>
        /// The data type and operator codes are ignored, so this yields no criteria text for any
        /// Alias, column or value.
        /// </summary>
        public string CriteriaClause(string Alias, string psColumn, int plDataType, int plOperator, string psValue)
        {
            return string.Empty;
        }

        public string SelectSql(string psTableName, string psColumnSet, string psFilter)
        {
            return string.Empty;
        }

        public string SelectByAttributeSql(string psTableName, string psColumnSet, string psAttributes, string psAttributeValue)
        {
            return string.Empty;
        }

        /// <summary>
        /// psBlobValueSubstibute, like the other arguments of the insert and update builders below,
        /// has no effect on the result.
        /// </summary>
        public string InsertSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
        {
            return string.Empty;
        }

        public string BulkInsertSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
        {
            return string.Empty;
        }

        public string UpdateSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
        {
            return string.Empty;
        }

        /// <summary>
        /// The attribute name and value are ignored too, so no text is produced for the attribute
        /// match.
        /// </summary>
        public string UpdateByAttributeSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute, string psAttributes, string psAttributeValue)
        {
            return string.Empty;
        }

        public string DeleteSql(string psTableName)
        {
            return string.Empty;
        }

        /// <summary>
        /// The database create and drop calls give empty text for any database name, including
        /// null.
        /// </summary>
        public string CreateDBSql(string psDatabaseName)
        {
            return string.Empty;
        }

        public string DropDBSql(string psDatabaseName)
        {
            return string.Empty;
        }

        /// <summary>
        /// The column alter, modify, rename, add and drop builders likewise return empty whatever
        /// column details are passed.
        /// </summary>
        public string AlterColumnSql(string psTableName, string psColumnDetail)
        {
            return string.Empty;
        }

        public string ModifyColumnSql(string psTableName, string psColumnDetail)
        {
            return string.Empty;
        }

        public string RenameColumnSql(string psTableName, string psColumnName, string psNewColumnName, string psColumnDetail)
        {
            return string.Empty;
        }

        public string AddColumnSql(string psTableName, string psColumns)
        {
            return string.Empty;
        }

        public string DropColumnSql(string psTableName, string psColumns)
        {
            return string.Empty;
        }

        /// <summary>
        /// CountSql, the last builder, also returns empty for any table name.
        /// </summary>
        public string CountSql(string psTableName)
        {
            return string.Empty;
        }
    }
}
