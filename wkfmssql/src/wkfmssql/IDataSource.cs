/*
 * Data sources are initialized through Init with a WkfHelper.IConnection.
 */
namespace wkfmssql
{
    public interface IDataSource
    {
        void Init(WkfHelper.IConnection poConn);
    }
}
