/*
 * Builds a database connection string from a StructDBDetails value. eDBType picks the Jet OLE DB,
 * SQLOLEDB or MySQL ODBC format. For SQL Server, eConnectionType also picks the network library,
 * and the login style depends on whether a user name is set. Field values are concatenated as they
 * are, and an unrecognised database type gives an empty string.
 */
namespace wkfeng
{
    internal static class basConnection
    {
        /// <summary>
        /// Returns the finished string; nothing is opened or checked here.
        /// </summary>
        internal static string ConstructConnectionString(StructDBDetails pDBDetails)
        {
            string sConnectionString = string.Empty;
            string sPassword = string.Empty;
            string sNetworkLibrary = string.Empty;
            string sAuthenticationMode = string.Empty;
            switch (pDBDetails.eDBType)
            {
                case DBTypeEnum.dbAccess:
                    {
                        // A null or empty password is written as an empty value.
                        if (!string.IsNullOrEmpty(pDBDetails.sPassword))
                        {
                            sPassword = pDBDetails.sPassword;
                        }
                        // Location and name are joined without a separator, so sDBLocation must
                        // already end with a path separator for the file path to be correct.
                        sConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + pDBDetails.sDBLocation + pDBDetails.sDBName
                            + ";Persist Security Info=False;Jet OLEDB:Database Password=" + sPassword;
                        break;
                    }

                case DBTypeEnum.dbMSSQL:
                    {
                        switch (pDBDetails.eConnectionType)
                        {
                            case MSSQLConnectionTypeEnum.ctDBMSRPCN:
                                {
                                    sNetworkLibrary = "Network Library=DBMSRPCN;";
                                    break;
                                }

                            case MSSQLConnectionTypeEnum.ctDBMSSOCN:
                                {
                                    sNetworkLibrary = "Network Library=DBMSSOCN;";
                                    break;
                                }

                            case MSSQLConnectionTypeEnum.ctDBMSSPXN:
                                {
                                    sNetworkLibrary = "Network Library=DBMSSPXN;";
                                    break;
                                }

                            case MSSQLConnectionTypeEnum.ctDBNMPNTW:
                                {
                                    sNetworkLibrary = "Network Library=DBNMPNTW;";
                                    break;
                                }

                            // ctDefault adds no Network Library part, so the provider uses its own
                            // default.
                            default:
                                {
                                    sNetworkLibrary = "";
                                    break;
                                }
                        }
                        // With no user name, Windows integrated security is used and any password
                        // is ignored; otherwise the user name and password are written inline.
                        if (string.IsNullOrEmpty(pDBDetails.sUserName))
                        {
                            sAuthenticationMode = "Integrated Security=SSPI;";
                        }
                        else
                        {
                            sAuthenticationMode = "User ID=" + pDBDetails.sUserName + ";Password=" + pDBDetails.sPassword + ";";
                        }
                        // The Port part is always written, even when empty. For example, location
                        // srv, name wf, no user and ctDefault give: Provider=SQLOLEDB.1;Persist
                        // Security Info=False;Integrated Security=SSPI;Data Source=srv;Initial
                        // Catalog=wf;Port=;
                        sConnectionString = "Provider=SQLOLEDB.1;Persist Security Info=False;"
                            + sNetworkLibrary + sAuthenticationMode + "Data Source=" + pDBDetails.sDBLocation
                                + ";Initial Catalog=" + pDBDetails.sDBName + ";Port=" + pDBDetails.sPort + ";";
                        break;
                    }

                case DBTypeEnum.dbMySQL:
                    {
                        // The user name and password are written as given, even when empty.
                        sConnectionString = "Driver=MySQL ODBC 3.51 Driver;database=" + pDBDetails.sDBName + ";server=" + pDBDetails.sDBLocation + ";uid=" + pDBDetails.sUserName + ";pwd=" + pDBDetails.sPassword + ";port=" + pDBDetails.sPort + ";option=3;stmt=;";
                        break;
                    }

                default:
                    {
                        sConnectionString = "";
                        break;
                    }
            }
            return sConnectionString;
        }
        /// <summary>
        /// Selects the connection string format above; the value 0 is dbAccess.
        /// </summary>
        public enum DBTypeEnum
        {
            dbAccess = 0,
            dbMSSQL = 1,
            dbMySQL = 2
        }

        // Microsoft SQL Network Library constant
        public enum MSSQLConnectionTypeEnum
        {
            /// <summary>
            /// default value is TCP/IP
            /// </summary>
            ctDefault = 0,

            /// <summary>
            ///  TCP/IP
            /// </summary>
            ctDBMSSOCN = 1,

            /// <summary>
            /// Named Pipes
            /// </summary>
            ctDBNMPNTW = 2,

            /// <summary>
            /// SPX/IPX
            /// </summary>
            ctDBMSSPXN = 3,

            /// <summary>
            /// Multiprotocol ctDBMSRPCN(4)
            /// </summary>
            ctDBMSRPCN = 4
        }


        // Structure to hold informations about DB
        public struct StructDBDetails
        {
            /// <summary>
            /// Text parts copied into the connection string.
            /// </summary>
            public string sDBLocation;
            public string sUserName;
            public string sPassword;
            public string sPort;

            /// <summary>
            /// Left at 0 in a default instance, which means dbAccess and ctDefault.
            /// </summary>
            public DBTypeEnum eDBType;
            public MSSQLConnectionTypeEnum eConnectionType;
            public string sDBName;

            /// <summary>
            /// Sets every string field to empty rather than null. The enums keep their default 0,
            /// so a fresh instance describes an Access database with the default network library.
            /// </summary>
            public static StructDBDetails CreateInstance()
            {
                var structstrdbdetails = new StructDBDetails()
                {
                    sDBLocation = string.Empty,
                    sUserName = string.Empty,
                    sPassword = string.Empty,
                    sPort = string.Empty,
                    sDBName = string.Empty
                };
                return structstrdbdetails;
            }
        }
    }
}
