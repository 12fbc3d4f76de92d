/*
 * Defines a private value type inside the adaptor class that groups four SQL text pieces for one
 * query view, plus a factory that builds a fresh instance.
 */
#pragma warning disable 168, 219, 414
namespace renvevex
{

    #region "일일 지식문서 통계"
    internal partial class CDBMSAccess : dmsHelper.IDBAdaptor {
        private struct QueryView {
            public string DERIVED_TABLE_SELECT;
            public string DERIVED_TABLE_FROM;
            public string DERIVED_TABLE_PH;
            public string ENTITY_VIEW_SQL;

            /// <summary>
            /// Unlike new QueryView(), whose string fields stay null, every field here starts as
            /// string.Empty.
            /// </summary>
            public static QueryView CreateInstance() {
                QueryView rs = new QueryView();
                rs.DERIVED_TABLE_SELECT = string.Empty;
                rs.DERIVED_TABLE_FROM = string.Empty;
                rs.DERIVED_TABLE_PH = string.Empty;
                rs.ENTITY_VIEW_SQL = string.Empty;
                return rs;
            }
        }
    }
    #endregion
}
