using System;
using System.Data.OleDb;
using Renrato.Common;
using System.Runtime.InteropServices;


namespace Wkfdesigner
{
    /// <summary>   General helper functions. </summary>

    internal static class modgeneral
    {
        public const int LOCALE_SDECIMAL = 14;
        public const int LOCALE_STHOUSAND = 15;

        public const int NEW_OBJECT_ID = -1;            //  New object identifier

        /// <summary>   Values that represent the enumerated DatabaseProvider Database constants. </summary>

        public enum DBTypeEnum
        {
            dbAccess = 0,

            dbMSSQL = 1,

            dbMySQL = 2
        }

        /// <summary>   Values that represent the enumerated MSSQL Connection constants. </summary>

        public enum MSSQLConnectionTypeEnum
        {
            ctDefault = 0,

            ctDBMSSOCN = 1,

            ctDBNMPNTW = 2,

            ctDBMSSPXN = 3,

            ctDBMSRPCN = 4
        }

        /// <summary>   Structure that represents the stores the DatabaseProvider Database details. </summary>

        public struct StructDBDetails
        {
            /// <summary>   The database location. </summary>

            public string sDBLocation;

            /// <summary>   Name of the user. </summary>

            public string sUserName;

            /// <summary>   The password. </summary>

            public string sPassword;

            /// <summary>   The port. </summary>

            public string sPort;

            /// <summary>   Type of the database. </summary>

            public DBTypeEnum eDBType;

            /// <summary>   Type of the connection. </summary>

            public MSSQLConnectionTypeEnum eConnectionType;

            /// <summary>   Name of the database. </summary>

            public string sDBName;

            /// <summary>   Creates a new instance of a StructDBDetails. </summary>
            ///
            /// <returns> The new instance. </returns>

            public static StructDBDetails CreateInstance()
            {
                StructDBDetails result = new StructDBDetails();
                result.sDBLocation = string.Empty;
                result.sUserName = string.Empty;
                result.sPassword = string.Empty;
                result.sPort = string.Empty;
                result.sDBName = string.Empty;
                return result;
            }
        }

        /// <summary>   Constructs the  connection string. </summary>
        ///
        /// <param name="pDBDetails">   pDBDetails. </param>

        internal static string ConstructConnectionString(StructDBDetails pDBDetails)
        {
            string sSQLString = string.Empty;
            string sPassword = string.Empty;
            string sNetwork = string.Empty;
            string sUserInformation = string.Empty;

            // Determine the DatabaseProvider Database type
            switch (pDBDetails.eDBType)
            {

                case DBTypeEnum.dbAccess:

                    // If the password is not empty then include it in the passowrd string
                    if (pDBDetails.sPassword.Length != 0)
                    {
                        sPassword = pDBDetails.sPassword;
                    }

                    // Access Database
                    sSQLString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
                                    pDBDetails.sDBLocation + pDBDetails.sDBName +
                                    ";Persist Security Info=False;" +
                                    "Jet OLEDB:Database Password=" + sPassword;
                    break;

                case DBTypeEnum.dbMSSQL:
                    // Determine the Network Libarary Type
                    switch (pDBDetails.eConnectionType)
                    {
                        case MSSQLConnectionTypeEnum.ctDBMSRPCN:

                            // TCP/IP (Multiprotocol)
                            sNetwork = "Network Library=DBMSRPCN;";

                            break;

                        case MSSQLConnectionTypeEnum.ctDBMSSOCN:

                            // TCP/IP
                            sNetwork = "Network Library=DBMSSOCN;";

                            break;

                        case MSSQLConnectionTypeEnum.ctDBMSSPXN:

                            // NWLink IPX/SPX
                            sNetwork = "Network Library=DBMSSPXN;";

                            break;

                        case MSSQLConnectionTypeEnum.ctDBNMPNTW:

                            // Named Pipes
                            sNetwork = "Network Library=DBNMPNTW;";

                            break;

                        default:
                            sNetwork = "";

                            break;
                    }

                    // If the username is empty then use NT security
                    if (string.IsNullOrEmpty(pDBDetails.sUserName))
                    {
                        sUserInformation = "Integrated Security=SSPI;";
                    }
                    else
                    {
                        sUserInformation = "User ID=" + pDBDetails.sUserName + ";Password=" + pDBDetails.sPassword + ";";
                    }

                    // MS SQL Server / MS Data Engine Database
                    sSQLString = "Provider=SQLOLEDB.1;Persist Security Info=False;" + sNetwork +
                                sUserInformation + "Data Source=" + pDBDetails.sDBLocation +
                                ";Initial Catalog=" + pDBDetails.sDBName + ";" +
                                "Port=" + pDBDetails.sPort + ";";

                    break;

                case DBTypeEnum.dbMySQL:
                    sSQLString = "Driver=MySQL ODBC 3.51 Driver;" +
                                 "database=" + pDBDetails.sDBName + ";" +
                                 "server=" + pDBDetails.sDBLocation + ";" +
                                 "uid=" + pDBDetails.sUserName + ";" +
                                 "pwd=" + pDBDetails.sPassword + ";" +
                                 "port=" + pDBDetails.sPort + ";" +
                                 "option=3;stmt=;";
                    break;

                default:
                    sSQLString = "";
                    break;
            }

            return sSQLString;

        }

        /// <summary>   Returns a GUID string. </summary>
        ///
        /// <returns>   The guid. </returns>

        internal static string GetGUID()
        {
            return System.Guid.NewGuid().ToString();
        }
    }
}
