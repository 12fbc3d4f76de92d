/*
 * Exposes database connection settings by reading each one from the "general" section of the
 * configuration handler given to Init. Nothing is cached: every property read asks the handler
 * again, so Init must be called before any property is used.
 */
namespace wkfdp
{
    public class CGenericDPConnector : wkflib.IDPConnector
    {
        private wkflib.IConfigurationHandler moConfigHandler;

        public void Init(wkflib.IConfigurationHandler poConfigHandler)
        {
            moConfigHandler = poConfigHandler;
        }


        public string DBLocation
        {
            get { return moConfigHandler.GetSettings("general", "dblocation", ""); }
        }

        public string DBName
        {
            get { return moConfigHandler.GetSettings("general", "dbname", ""); }
        }

        public string DBType
        {
            get { return moConfigHandler.GetSettings("general", "dbtype", ""); }
        }

        public wkflib.EnumNetworkProtocol NetworkProtocol
        {
            get
            {
                int liTmp = 0;

                // A missing or non-numeric dbprotocol leaves liTmp at 0, so "abc" yields protocol
                // 0. The number is cast without a range check, so "7" gives (EnumNetworkProtocol)7
                // whether or not that value is defined.
                int.TryParse(moConfigHandler.GetSettings("general", "dbprotocol", "0"), out liTmp);

                return (wkflib.EnumNetworkProtocol)liTmp;
            }
        }

        public string Password
        {
            get { return moConfigHandler.GetSettings("general", "dbpassword", ""); }
        }

        public string Port
        {
            get { return moConfigHandler.GetSettings("general", "dbport", ""); }
        }

        public string UserName
        {
            get { return moConfigHandler.GetSettings("general", "dbusername", ""); }
        }
    }
}
