/*
 * Picks a data provider class from the connector's database type, initialises it with that same
 * connector and hands it back as the library's data provider interface.
 */
namespace wkfdp
{
    public class CDataProvideClassFactory
    {
        public wkflib.IDataProvider GetDataProvider(wkflib.IDPConnector poDBConnector)
        {
            WkfHelper.IWkfDataHandler loClass = null;

            // Uppercasing makes the match case-insensitive, so a DBType of "MySql" selects
            // CMYSqlDP.
            switch (poDBConnector.DBType.ToUpper())
            {
                case "MSACCESS":
                    loClass = new wkfAccess.CMSAccessDP();
                    break;

                case "MSSQLSERVER":
                    loClass = new wkfmssql.CMSSqlDP();
                    break;

                case "MYSQL":
                    loClass = new wkfmysql.CMYSqlDP();
                    break;

                case "XML":
                    loClass = new wkfxml.CXMLDP();
                    break;
            }

            loClass.Init(poDBConnector);

            return (wkflib.IDataProvider)loClass;
        }
    }
}
