/*
 * Empty IDataSource implementation; Init accepts a connection and does nothing.
 */
using wkfmssql;
using WkfHelper;

namespace wkfmssql
{
    public class IDataSource_CoClass :IDataSource
    {

        public void Init(IConnection poConn)
        {

        }
    }
}
