/*
 * Read-only schema view of a connected database that returns tables, columns, indexes, index
 * columns and keys. Refresh reloads whatever these members report.
 */
using System.Data;
using System.Configuration.Assemblies;

namespace mrg
{
    /// <summary>
    /// Every member except Refresh returns a DataTable, so callers read the results through rows
    /// and columns rather than typed objects. IndexColumns takes the index name first and the table
    /// name second.
    /// </summary>
    public interface IDBReader
    {
        /// <summary>
        /// Return a list of existign tables.
        /// </summary>
        DataTable Tables { get;}

        /// <summary>
        /// Return a list of columns in a specified table.
        /// </summary>
        /// <param name="psTableName"></param>
        /// <returns></returns>
        DataTable TableColumns(string psTableName);

        /// <summary>
        /// Return a list of columns referenced in an index.
        /// </summary>
        /// <param name="psIndexName"></param>
        /// <param name="psTableName"></param>
        /// <returns></returns>
        DataTable IndexColumns(string psIndexName, string psTableName);

        /// <summary>
        /// Return a list of indexes in a specified table/query
        /// </summary>
        /// <param name="psTableName"></param>
        /// <returns></returns>
        DataTable Indexes(string psTableName);

        /// <summary>
        /// Return a list of key columns.
        /// </summary>
        /// <param name="psTableName"></param>
        /// <returns></returns>
        DataTable Keys(string psTableName);

        /// <summary>
        /// Refresh the above informaiton
        /// </summary>
        void Refresh();
    }
}
