/*
 * Contract for one database connection session. It connects from an attribute string and runs SQL
 * that returns a table, an affected count or a single value. It also groups work in transactions,
 * checks features and full-text search, creates or drops the database, and hands out the matching
 * schema reader and SQL builder.
 */
using System.Collections.Specialized;
using System.Data;

namespace mrg
{
    public interface IDBSession
    {
        DataTable Execute(string psSQL);

        /// <summary>
        /// ExecuteNoQueryEx takes its parameters in an OrderedDictionary, which keeps their
        /// insertion order as well as their names.
        /// </summary>
        int ExecuteNoQueryEx(string psSQL, OrderedDictionary poParameters);

        int ExecuteNoQuery(string psSQL);

        string ExecuteScalar(string psSQL, string psDefault);
        void Connect(string psAttributes);
        void Disconnect();
        /// <summary>
        /// BeginTransaction opens work that EndTransaction or RollbackTransaction then closes, so
        /// calls come in that order.
        /// </summary>
        void BeginTransaction();
        void EndTransaction();
        void RollbackTransaction();

        string ConnectionString
        {
            get;
        }
        /// <summary>
        /// AttributeValue takes a single attribute name, matching the attribute string that Connect
        /// receives.
        /// </summary>
        string AttributeValue(string psAttribute);
        /// <summary>
        /// Common Database features written as constants throughout the B.E.
        /// Very much depends on newer version of the DBs
        /// FeatureOLAP,
        /// FeatureDistributedTransactions, 
        /// FeatureNestedTransactions, 
        /// FeatureMultiplePhasedDBSave, 
        /// FeatureSpatialIndexer, 
        /// FeatureBulkLoad, 
        /// FeatureNativeCurrency, 
        /// FeatureFullTextSearch
        /// FeatureDynaSet
        /// and LatestFeature)
        /// </summary>
        /// <param name="psFeature"></param>
        /// <returns></returns>
        bool IsFeatureSupported(string psFeature);
        bool CanEnableFTS();
        bool IsFTSEnabledFor(string psCatalogName, string psTableName, string psColumnName);
        bool EnableFTS(string psCatalogName, string psTableName, string psColumnName);
        bool DisableFTS(string psCatalogName, string psTableName,
                        string psColumnName, bool pbKeepIndex);
        int FTSCatalogStatus(string psCatalogName);
        float FTSCatalogSize(string psCatalogName);

        /// <summary>
        /// Physically create a database
        /// </summary>
        /// <returns></returns>
        bool CreateDB();

        /// <summary>
        /// Physically destroy a database
        /// </summary>
        /// <returns></returns>
        bool DropDB();

        /// <summary>
        /// DbReader and DbSqlBuilder return the schema reader and the SQL generator paired with
        /// this session.
        /// </summary>
        IDBReader DbReader();
        IDbSqlBuilder DbSqlBuilder();
    }
}
