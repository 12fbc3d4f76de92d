namespace wkfAccess
{
    /// <summary>
    /// Data sources are initialized through Init with a WkfHelper.IConnection.
    /// </summary>
    public interface IDataSource
    {
        void Init(WkfHelper.IConnection poConn);
    }
}
