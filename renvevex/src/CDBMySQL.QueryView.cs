/*
 * Declares a private value type inside the MySQL adaptor that holds four SQL text fragments for
 * building a query view. CreateInstance returns one with every fragment set to an empty string
 * instead of null.
 */
using System.Xml.XPath;

namespace renvevex
{
    internal partial class CDBMySQL : dmsHelper.IDBAdaptor
    {
        private struct QueryView
        {
            public string DERIVED_TABLE_SELECT;
            public string DERIVED_TABLE_FROM;
            public string DERIVED_TABLE_PH;
            public string ENTITY_VIEW_SQL;

            public static QueryView CreateInstance()
            {
                QueryView struct_init = new QueryView();
                struct_init.DERIVED_TABLE_SELECT = string.Empty;
                struct_init.DERIVED_TABLE_FROM = string.Empty;
                struct_init.DERIVED_TABLE_PH = string.Empty;
                struct_init.ENTITY_VIEW_SQL = string.Empty;
                return struct_init;
            }
        }
    }
}
