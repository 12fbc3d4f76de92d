/*
 * Mutable holder of database connection settings that is handed to CDataProviderService.Mount as
 * an IDPConnector. The public properties let callers set the location, name, type, port, user
 * name, password and network protocol. The explicit IDPConnector members give the provider
 * read-only access to the same fields.
 */
namespace wkfeng
{
    using wkflib;

    public class CDatabaseConnector : IDPConnector
    {
        /// <summary>
        /// Provides the database information for any database connection.
        /// </summary>
        private string msDBLocation = string.Empty;
        private string msDBName = string.Empty;
        private string msDBType = string.Empty;
        private string msPassword = string.Empty;
        private string msPort = string.Empty;
        private string msUserName = string.Empty;
        /// <summary>
        /// Local protocol enum; the interface exposes it as EnumNetworkProtocol.
        /// </summary>
        private DBNetworkProtocolEnum meNetworkProtocol;

        /// <summary>
        /// Every string starts empty and the protocol starts at npDefault, so unset settings reach
        /// the provider as empty strings, not null.
        /// </summary>
        public CDatabaseConnector()
        {
            msDBLocation = string.Empty;
            msDBName = string.Empty;
            msDBType = string.Empty;
            meNetworkProtocol = DBNetworkProtocolEnum.npDefault;
            msPassword = string.Empty;
            msPort = string.Empty;
            msUserName = string.Empty;
        }

        /// <summary>
        /// The interface members return the fields directly, so a value changed through a public
        /// setter shows up on the next read of the interface property.
        /// </summary>
        string IDPConnector.DBLocation
        {
            get
            {
                return msDBLocation;
            }
        }

        string IDPConnector.DBName
        {
            get
            {
                return msDBName;
            }
        }

        string IDPConnector.DBType
        {
            get
            {
                return msDBType;
            }
        }

        EnumNetworkProtocol IDPConnector.NetworkProtocol
        {
            get
            {
                // The cast maps by underlying number, so each DBNetworkProtocolEnum member must
                // share its value with the matching EnumNetworkProtocol member to mean the same
                // protocol.
                return (EnumNetworkProtocol)meNetworkProtocol;
            }
        }
        string IDPConnector.Password
        {
            get
            {
                return msPassword;
            }
        }
        string IDPConnector.Port
        {
            get
            {
                return msPort;
            }
        }
        string IDPConnector.UserName
        {
            get
            {
                return msUserName;
            }
        }

        public string DBLocation
        {
            get
            {
                return msDBLocation;
            }
            // The setters store values as given, with no trimming and no null check.
            set
            {
                msDBLocation = value;
            }
        }

        public string DBName
        {
            get
            {
                return msDBName;
            }
            set
            {
                msDBName = value;
            }
        }

        public string DBType
        {
            get
            {
                return msDBType;
            }
            set
            {
                msDBType = value;
            }
        }

        public DBNetworkProtocolEnum NetworkProtocol
        {
            get
            {
                return meNetworkProtocol;
            }
            set
            {
                meNetworkProtocol = value;
            }
        }

        public string Password
        {
            get
            {
                return msPassword;
            }
            set
            {
                msPassword = value;
            }
        }

        public string Port
        {
            get
            {
                return msPort;
            }
            set
            {
                msPort = value;
            }
        }

        public string UserName
        {
            get
            {
                return msUserName;
            }
            set
            {
                msUserName = value;
            }
        }
    }
}
