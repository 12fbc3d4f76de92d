namespace wkfxml
{
    /// <summary>A data source of the XML provider, initialized with the provider's connection.</summary>
    public interface IDataSource
    {
        void Init(WkfHelper.IConnection poConn);
    }
}
