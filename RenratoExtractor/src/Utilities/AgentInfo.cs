namespace Renrato.Extractor.Utilities {
    /// <summary>
    /// Structure to hold the source application info. 
    /// </summary>
    public struct AgentInfo {

        /// <summary>
        /// Name of the source application. Example: System.Indexing.Agent
        /// </summary>
        public string Name;

        /// <summary>
        /// Type of the source application
        /// </summary>
        public string Type;

        /// <summary>
        /// Name of the file share or data source or Type of the data store
        /// </summary>
        public string DataSource;

        /// <summary>
        /// Alias name of the datastore or file share
        /// </summary>
        public string DataSourceAlias;

        /// <summary>
        /// Creates a new structure
        /// </summary>
        /// <param name="psName">Name of the source application. Example: System.Indexing.Agent</param>
        /// <param name="psType">Type of the source application</param>
        /// <param name="psDataSource">Name of the file share or data source or Type of the data store</param>
        /// <param name="psDataSourceAlias">Alias name of the datastore or file share</param>
        public AgentInfo(string psName, string psType, string psDataSource, string psDataSourceAlias) {
            Name = psName;
            Type = psType;
            DataSource = psDataSource;
            DataSourceAlias = psDataSourceAlias;
        }
    }
}
