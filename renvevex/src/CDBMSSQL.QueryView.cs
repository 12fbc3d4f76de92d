/*
 * Holds the fragments of a generated SQL Server query in a private value type whose factory starts
 * every fragment as an empty string.
 */
using System.Data.SqlClient;

namespace renvevex
{
    internal partial class CDBMSSQL : dmsHelper.IDBAdaptor
    {
        private struct QueryView
        {
            public string DERIVED_TABLE_SELECT;
            public string DERIVED_TABLE_FROM;
            public string DERIVED_TABLE_PH;
            public string ENTITY_VIEW_SQL;
            /// <summary>
            /// Use this rather than new QueryView() or default(QueryView), because those leave all
            /// four string fields null.
            /// </summary>
            public static QueryView CreateInstance()
            {
                return new QueryView()
                {
                    DERIVED_TABLE_SELECT = string.Empty,
                    DERIVED_TABLE_FROM = string.Empty,
                    DERIVED_TABLE_PH = string.Empty,
                    ENTITY_VIEW_SQL = string.Empty,
                };
            }
        }
    }
    
}
