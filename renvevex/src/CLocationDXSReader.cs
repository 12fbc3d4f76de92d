/*
 * Reads the master database connection settings in two stages. First the service ticket goes
 * through modSecurity.EncryptDecrypt and is parsed as tag=value pairs split by "|", which yields
 * the config folder and the config file path. Then that file is decrypted with
 * basRegEncrypt.DecryptLocationDQS and parsed as one tag=value pair per line. Read must run before
 * the properties or MasterDBConnector hold anything but empty defaults. MasterDBConnector passes
 * this reader itself to a new CDBConnector's Load, so the connector takes its settings from these
 * properties.
 */
using System;


namespace renvevex
{
#pragma warning disable CA1060

    internal class CLocationDXSReader : dmsHelper.IArguments
    {
        private string msDBLocation = string.Empty;
        private string msDBUserName = string.Empty;
        private string msDBPassword = string.Empty;
        private NetworkProtocolEnum meNetworkProtocol;
        private string msPort = string.Empty;
        private DBTypeEnum meDBType =  DBTypeEnum.dbUnknown;
        private string msDBName = string.Empty;
        private string msDisplayName = string.Empty;
        private string msDescription = string.Empty;
        private string msDBVersion = string.Empty;
        private DBAuthenticationModeEnum meAuthenticationMode;
        private string msRootFolder =  string.Empty;
        private string msConfigFile = string.Empty;
        private int mlDBAttributes;
        private bool mbIsAssociated;


        public void Read(string psServiceTicket)
        {
            string lsConfigFile = string.Empty;

            // split up parameters in tag=value form using "|" separator
            CKeyValueList loParameters = new CKeyValueList();
            string lsServiceTickettagvalue = modSecurity.EncryptDecrypt(psServiceTicket, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
            string lsSeparator = "|";
            string lsKeyValueSeparator = "=";
            loParameters.Load(lsServiceTickettagvalue, lsSeparator, lsKeyValueSeparator);
            msRootFolder = loParameters.GetValue("configfolder");
            msConfigFile = loParameters.GetValue("configfile");

            // RaiseError receives 61457 when the config file is missing; if it returns, Read stops
            // here with msRootFolder and msConfigFile already replaced but every connection field
            // unchanged.
            if (basFileManagement.CheckIfFileExists(msConfigFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
                lsConfigFile = basRegEncrypt.DecryptLocationDQS(msConfigFile).Trim();
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DMS_MULTIUSER_CONFIG_NOT_FOUND, "CLocationDXSReader:Read");
                return;
            }

            loParameters = new CKeyValueList();
            loParameters.Load(lsConfigFile, Environment.NewLine, "=");

            // Fewer than nine parsed pairs raises 61446, and no connection field is assigned. Nine
            // is only a count, not a list of required keys, so a file with nine pairs still takes
            // the fallbacks below for any key it lacks.
            if (loParameters.Count < 9)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DMS_INVALID_MULTIUSER_CONFIG_FILE, "CLocationDXSReader:Read");
                return;
            }

            msDBLocation = loParameters.GetValue("dblocation");
            msDBUserName = loParameters.GetValue("dbusername");
            msDBPassword = modEncryptDecryptDocument.DecryptDocumentPassword(loParameters.GetValue("dbpassword"));
            msDBName = loParameters.GetValue("dbname").Trim();
            // dbtype, auth_mode, protocol and dbattributes go through Convert.ToInt32, so a
            // present but non-numeric value throws FormatException. The second GetValue argument
            // is the fallback text, for example -1 for dbtype.
            meDBType = (DBTypeEnum)Convert.ToInt32(loParameters.GetValue("dbtype", (-1).ToString()));
            msDisplayName = basFileManagement.ExtractFileNameWithoutExt(msDBName);
            meAuthenticationMode = (DBAuthenticationModeEnum)Convert.ToInt32(loParameters.GetValue("auth_mode", 0.ToString()));
            msDBVersion = loParameters.GetValue("dbversion", "4017").Trim();
            msPort = loParameters.GetValue("port", "");
            meNetworkProtocol = (NetworkProtocolEnum)Convert.ToInt32(loParameters.GetValue("protocol", 0.ToString()));
            msDescription = "Master DB";
            mlDBAttributes = Convert.ToInt32(loParameters.GetValue("dbattributes", "0"));

            string IsAssociatedConfigVal = loParameters.GetValue("isassociated", "0");
            // isassociated accepts a boolean word or an integer. "true" or "false" parse directly;
            // any other text goes through int.Parse, and a nonzero result is true. So "1" gives
            // true and the fallback "0" gives false, while text such as "yes" throws
            // FormatException.
            mbIsAssociated = bool.TryParse(IsAssociatedConfigVal, out mbIsAssociated) ? mbIsAssociated : Convert.ToBoolean(int.Parse(IsAssociatedConfigVal));
        }

        public string DBLocation => msDBLocation;
        public string DBUserName => msDBUserName;
        public string DBPassword => msDBPassword;
        public NetworkProtocolEnum NetworkProtocol => meNetworkProtocol;
        public string Port => msPort;
        public DBTypeEnum DBType => meDBType;
        public string DBName => msDBName;
        public string DisplayName => msDisplayName;
        public string Description => msDescription;
        public string DBVersion => msDBVersion;
        public DBAuthenticationModeEnum AuthenticationMode => meAuthenticationMode;
        public string RootFolder => msRootFolder;
        public int Attributes => mlDBAttributes;
        public bool IsAssociated => mbIsAssociated;

        public CDBConnector MasterDBConnector
        {
            get
            {
                // Returns null until Read has stored a config file path, or when the ticket had no
                // configfile tag, so callers must test for null. Each read builds and loads a new
                // connector.
                if (string.IsNullOrEmpty(msConfigFile))
                    return null;

                CDBConnector loMasterDBConnector = new CDBConnector();
                ((dmsHelper.IPersistData)loMasterDBConnector).Load(this);
                return loMasterDBConnector;
            }
        }
    }
}
#pragma warning restore CA1060
