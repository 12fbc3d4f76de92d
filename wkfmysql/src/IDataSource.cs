namespace wkfmysql
{
    /// <summary>A data source of the MySQL provider, initialized with the provider's connection.</summary>
    public interface IDataSource
    {
        void Init(WkfHelper.IConnection poConn);
    }
}
