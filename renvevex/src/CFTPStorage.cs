using dmsHelper;
using System;
using System.Text.RegularExpressions;

namespace renvevex
{
    public class CFTPStorage : IStorageLocation, ISerializable
    {
        private const int SUCCESSFUL = 1;
        private const string PATH_SEPERATOR = "/";
        private const int DEFAULT_FTP_PORT = 21;
        private const int DEFAULT_FTP_TIMEOUT = 60;

        private CPropertyBag moProperties;
        private string msDeviceLabel = string.Empty;
        private string msDeviceType = string.Empty;

        /// <summary>
        /// Seeds every entry with its default: port 21, transfer mode 1, timeout 60, passive
        /// "False" and empty strings for the rest; the password is the only entry set with 1 as the
        /// third argument.
        /// </summary>
        public CFTPStorage()
        {
            moProperties = new CPropertyBag();
            moProperties.SetValue("servername", "", 0);
            moProperties.SetValue("rootdirectory", "", 0);
            moProperties.SetValue("port", DEFAULT_FTP_PORT.ToString(), 0);
            moProperties.SetValue("transfermode", 1.ToString(), 0);
            moProperties.SetValue("username", "", 0);
            moProperties.SetValue("password", "", 1);
            moProperties.SetValue("timeout", DEFAULT_FTP_TIMEOUT.ToString(), 0);
            moProperties.SetValue("passivemode", false.ToString(), 0);
        }

        public string ServerName
        {
            get
            {
                return moProperties.GetValue("servername");
            }
            set
            {
                // Rebuilds the address from the new server and the current root and reparses it,
                // so the root is kept. For example, server "host2/" with root "docs" gives
                // "host2/docs" and stores "host2" and "docs". A value with a slash in the middle
                // pushes its extra segments into the root.
                SetPath(basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR) + PATH_SEPERATOR + moProperties.GetValue("rootdirectory"));
            }
        }

        public string RootDirectory
        {
            get
            {
                return moProperties.GetValue("rootdirectory");
            }
            set
            {
                value = basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR);
                if (Regex.IsMatch(value, "^" + PATH_SEPERATOR + "+"))
                {
                    value = value.TrimStart(PATH_SEPERATOR.ToCharArray());
                }
                moProperties.SetValue("rootdirectory", value, 0);
            }
        }

        public int Port
        {
            get
            {
                // A blank port reads as 21; non-numeric text makes Convert.ToInt32 throw.
                return Convert.ToInt32((!string.IsNullOrEmpty(moProperties.GetValue("port")) ? moProperties.GetValue("port").Trim() :
                DEFAULT_FTP_PORT.ToString()));
            }
            set
            {
                moProperties.SetValue("port", value.ToString(), 0);
            }
        }

        public FtpTransferModes TransferMode
        {
            get
            {
                // A blank entry reads as mode 1, the same value the constructor stores.
                return (FtpTransferModes)Convert.ToInt32((!string.IsNullOrEmpty(moProperties.GetValue("transfermode").Trim()) ?
                moProperties.GetValue("transfermode").Trim() : 1.ToString()));
            }
            set
            {
                moProperties.SetValue("transfermode", Convert.ToInt32(value).ToString(), 0);
            }
        }

        public string UserName
        {
            get
            {
                return moProperties.GetValue("username");
            }
            set
            {
                moProperties.SetValue("username", value, 0);
            }
        }

        public string Password
        {
            get
            {
                return moProperties.GetValue("password");
            }
            set
            {
                moProperties.SetValue("password", value, 1);
            }
        }

        public int Timeout
        {
            get
            {
                // A blank timeout reads as 60.
                return Convert.ToInt32((!string.IsNullOrEmpty(moProperties.GetValue("timeout").Trim()) ? moProperties.GetValue("timeout").Trim() :
                DEFAULT_FTP_TIMEOUT.ToString()));
            }
            set
            {
                moProperties.SetValue("timeout", value.ToString(), 0);
            }
        }

        public bool PassiveMode
        {
            get
            {
                bool isPassive = false;
                // Accepts "True" or "False" text and otherwise reads an integer where non-zero
                // means passive; a blank reads as "0", so false. The setter always writes "True"
                // or "False".
                string strPassive = (!string.IsNullOrEmpty(moProperties.GetValue("passivemode").Trim()) ?
                moProperties.GetValue("passivemode").Trim() : Convert.ToInt32(false).ToString());
                return Boolean.TryParse(strPassive, out isPassive) ? isPassive : Convert.ToBoolean(Int32.Parse(strPassive));
            }
            set
            {
                moProperties.SetValue("passivemode", value.ToString(), 0);
            }
        }

        public string DeviceLabel
        {
            get
            {
                return msDeviceLabel;
            }
            set
            {
                msDeviceLabel = value;
            }
        }

        public string DeviceType
        {
            get
            {
                return msDeviceType;
            }
            set
            {
                msDeviceType = value;
            }
        }

        public string Path
        {
            get
            {
                ((IStorageLocation)this).Path = GetPath();
                return GetPath();
            }
            set
            {
                // Trailing separators are removed before SetPath splits the address into server
                // and root.
                SetPath(basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR));
            }
        }

        public string RelativePath
        {
            get
            {
                return GetPath();
            }
        }

        string IStorageLocation.DeviceLabel
        {
            get
            {
                return msDeviceLabel;
            }
            set
            {
                // The interface setters trim the label and type, unlike the public properties,
                // which store the values as given.
                msDeviceLabel = value.Trim();
            }
        }

        string IStorageLocation.DeviceType
        {
            get
            {
                return msDeviceType;
            }
            set
            {
                msDeviceType = value.Trim();
            }
        }

        string IStorageLocation.Path
        {
            get
            {
                return GetPath();
            }
            set
            {
                SetPath(basFileManagement.StripPathSeperatorFromRight(value, PATH_SEPERATOR));
            }
        }

        string IStorageLocation.PathSeperator
        {
            get
            {
                return PATH_SEPERATOR;
            }
        }

        string IStorageLocation.RelativePath
        {
            get
            {
                return GetPath();
            }
        }

        CPropertyBag IStorageLocation.Properties
        {
            get
            {
                // Returns the live bag, so changes made through it alter this location directly.
                return moProperties;
            }
        }

        FileSystemEnum IStorageLocation.Protocol
        {
            get
            {
                return FileSystemEnum.fsFTP;
            }
        }

        bool IStorageLocation.IsFeatureSupported(FileStoreFeatureEnum peFeature)
        {
            bool bSupported = false;
            // Only directory and subdirectory creation are reported as supported; every other
            // feature gives false.
            if (peFeature == FileStoreFeatureEnum.sfCreateDirectories ||
            peFeature == FileStoreFeatureEnum.stCreateSubDirectories)
            {
                bSupported = true;
            }
            else
            {
                bSupported = false;
            }

            return bSupported;
        }

        /// <summary>
        /// Checks reachability with its own client, always in firewall mode whatever PassiveMode
        /// holds. A configured timeout below 60 is raised to 60, and anything from 60 up becomes
        /// 300, so 30 gives 60 and 90 gives 300. A connection failure and a missing root both raise
        /// 8482 and return false.
        /// </summary>
        bool IStorageLocation.StorageLocationExists()
        {
            FTPClient oFtpClient = new FTPClient();

            oFtpClient.BlockingMode = true;
            oFtpClient.FireWallMode = true;
            oFtpClient.Port = Port;
            oFtpClient.HostName = ServerName;
            if (UserName.Length > 0)
            {
                oFtpClient.UserName = UserName;
                oFtpClient.UserPassword = Password;
            }
            if (Timeout < DEFAULT_FTP_TIMEOUT)
            {
                oFtpClient.ConnectTimeOut = DEFAULT_FTP_TIMEOUT;
            }
            else
            {
                oFtpClient.ConnectTimeOut = 300;
            }

            if (oFtpClient.Connect() != SUCCESSFUL)
            {
                modErrorHandling.RaiseError(modErrorNumbers.FTP_VALIDATION_ERROR, "CFTPStorage:StorageLocationExists", oFtpClient.GetErrorText());
                return false;
            }

            // An empty root skips the directory check, so a reachable server alone is enough.
            if (RootDirectory.Length > 0)
            {
                // A leading slash is added so the root is tested from the server's top level.
                if (oFtpClient.DirectoryExists(PATH_SEPERATOR + RootDirectory) != SUCCESSFUL)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.FTP_VALIDATION_ERROR, "CFTPStorage:StorageLocationExists", oFtpClient.GetErrorText());
                    oFtpClient.Close();
                    return false;
                }
            }

            oFtpClient.Close();

            return true;
        }

        /// <summary>
        /// A dataset row supplies the device type, the label and the property bag XML, while a
        /// load-by-id argument supplies an address for SetPath to parse. Any other argument type is
        /// ignored.
        /// </summary>
        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset oArg = (CLoadFromDataset)poArgument;
                var poDataRow = oArg.Fields;                
				// A null column becomes an empty string.
				this.msDeviceType = poDataRow["DeviceType"]?.ToString() ?? "";
				this.msDeviceLabel = poDataRow["DeviceLabel"]?.ToString() ?? "";
				((IXMLSerializer)this.moProperties).Deserialize(Convert.ToString(poDataRow["PropertyBagXML"]) ?? "");
                return;
            }

            if (poArgument is CLoadIDArg)
            {
                CLoadIDArg oArg = (CLoadIDArg)poArgument;
                SetPath(basFileManagement.StripPathSeperatorFromRight(oArg.ID, PATH_SEPERATOR));
            }
        }

        string ISerializable.Serialize()
        {
            DbGenericEncoder oEncoder = new DbGenericEncoder();
            string strXML = string.Empty;
            strXML += "<storagelocation>";
            strXML = strXML + "<devicetype>" + oEncoder.XmlEncodeString(msDeviceType) + "</devicetype>";
            strXML = strXML + "<devicelabel>" + oEncoder.XmlEncodeString(msDeviceLabel) + "</devicelabel>";
            strXML = strXML + "<basedir>" + oEncoder.XmlEncodeString(GetPath()) + "</basedir>";
            string strproxy = ((IXMLSerializer)this.moProperties).Serialize();
			if (string.IsNullOrEmpty(strproxy))
			{
				strXML += "<propertybag />";
			}
			else
			{
				strXML += strproxy;
			}
			strXML += "</storagelocation>";
            return strXML;
        }

        private void SetPath(string psPath)
        {
            string strNoProtocolPath = string.Empty;
            string strServerName = string.Empty;
            string strRootDirectory = string.Empty;

            int lProtocolIndex = psPath.IndexOf("ftp://", StringComparison.CurrentCultureIgnoreCase) + 1;
            if (lProtocolIndex > 0)
            {
                strNoProtocolPath = psPath.Substring(lProtocolIndex + 5);
            }
            else
            {
                strNoProtocolPath = psPath;
            }

            string[] strPathElements = strNoProtocolPath.Split(new string[] { PATH_SEPERATOR }, StringSplitOptions.None);
            int lLB = strPathElements.GetLowerBound(0);
            for (int i = lLB, UpperBound = strPathElements.GetUpperBound(0); i <= UpperBound; i++)
            {
                if (i == lLB)
                {
                    strServerName = strPathElements[i];
                }
                else
                {
                    // Empty segments are absorbed while the root is still empty, so "host//docs"
                    // still gives the root "docs".
                    if (string.IsNullOrEmpty(strRootDirectory))
                    {
                        strRootDirectory = strPathElements[i];
                    }
                    else
                    {
                        strRootDirectory = strRootDirectory + PATH_SEPERATOR + strPathElements[i];
                    }
                }
            }

            moProperties.SetValue("servername", strServerName, 0);
            moProperties.SetValue("rootdirectory", strRootDirectory, 0);
        }

        private string GetPath()
        {
            string strReturn = "ftp://" + moProperties.GetValue("servername");

            if (moProperties.GetValue("rootdirectory").Length > 0)
            {
                strReturn = strReturn + PATH_SEPERATOR + moProperties.GetValue("rootdirectory");
            }

            return strReturn;
        }
    }
}
