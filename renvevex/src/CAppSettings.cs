/*
 * Holds application-wide settings and derives database and policy facts from them. The config
 * folder starts as the executing assembly's directory. It feeds two lazily built values: the
 * registration info, and the service ticket used to locate the security database connector.
 * Changing ConfigFolder drops the cached registration info, so the next RegInfo read uses the new
 * folder. Version checks mount the master database through the security connector and compare its
 * version with a fixed value. The authentication mode combines a stored policy value with a
 * registration flag.
 */
using System;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    public class CAppSettings
    {
        #region Private contants
        private const string SEC_STARTUP = "StartUp";
        private const int ftFile = 1;
        private const int ftFolder = 2;
        #endregion

        #region Private Variables
        private AppTypeEnum meAppType;
        #endregion

        #region Public Methods
        /// <summary>
        /// Assigns the config folder field directly, so the existence check in the ConfigFolder
        /// setter is not applied to the default assembly directory.
        /// </summary>
        public CAppSettings()
        {
            meAppType = AppTypeEnum.atDmsAddOn;
            msAppName = modAppConstants.APP_NAME;
            msConfigFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            msLocaleID = "en-US";
            msTenantName = String.Empty;
            moLogOptions = new LogOptions(false);
        }

        /// <summary>
        /// The locale ID is stored before the culture is built, so Locale reports the new ID even
        /// if the CultureInfo constructor rejects the name. The shared string resources then follow
        /// whatever UI culture the current thread ends up with. Only the calling thread's UI
        /// culture changes.
        /// </summary>
        public void SetLocale(string psLocaleID)
        {
            msLocaleID = psLocaleID;
            System.Globalization.CultureInfo oCulture = new System.Globalization.CultureInfo(psLocaleID);
            if (oCulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = oCulture;
            }
            idms.Strings.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }

        #endregion

        #region Public Properties
        public string Locale
        {
            get { return msLocaleID; }
        }

        /// <summary>
        /// Built on first read: a location reader is fed a service ticket for the config folder,
        /// and its master connector is cached for later reads. Assigning a value replaces the
        /// cache, and assigning null makes the next read rebuild it.
        /// </summary>
        public CDBConnector SecurityDBConnector
        {
            get
            {
                if (moMasterDBConnector == null)
                {
                    CLocationDXSReader obj = new CLocationDXSReader();

                    obj.Read(moddmsHelper.GetServiceTicket(ConfigFolder, moMasterDBConnector));
                    moMasterDBConnector = obj.MasterDBConnector;
                }

                return moMasterDBConnector;
            }
            set { moMasterDBConnector = value; }
        }

        public string CompatableDBVersion
        {
            get { return "3820"; }
        }

        public string CompatableSecurityFileVersion
        {
            get { return "0"; }
        }

        /// <summary>
        /// CheckSecurityDBVersion compares against its own "4017" literal, so this value and that
        /// literal must change together or the reported and enforced versions will disagree.
        /// </summary>
        public string CompatableSecurityDBVersion
        {
            get { return "4017"; }
        }

        /// <summary>
        /// Each SDK version property reads the executing assembly's file version on every call.
        /// Revision maps to the fourth (private) part and Build to the third.
        /// </summary>
        public int SDKMajorVersion
        {
            get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMajorPart; }
        }

        public int SDKMinorVersion
        {
            get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileMinorPart; }
        }

        public int SDKRevisionVersion
        {
            get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FilePrivatePart; }
        }

        public int SDKBuildVersion
        {
            get { return System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileBuildPart; }
        }

        public string SDKDllPath
        {
            get { return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location); }
        }

        public AppTypeEnum AppType
        {
            get { return meAppType; }
            set { meAppType = value; }
        }

        private string msAppName = String.Empty;
        public string AppName
        {
            get { return msAppName; }
            set { msAppName = value; }
        }

        private string msConfigFolder = String.Empty;
        public string ConfigFolder
        {
            get
            {
                return msConfigFolder;
            }
            // The value is trimmed before the directory check and before it is stored, and a
            // trailing backslash is removed. A null value fails at Trim. A missing directory
            // raises error 8201 with the rejected value and leaves the old folder in place.
            set
            {
                if (basFileManagement.CheckIfFileExists(value.Trim(), FileAttribute.Directory, ErrorModeEnum.IgnoreAndContinue))
                {
                    msConfigFolder = modGeneral.StripBackSlashFromRight(value.Trim());
                    // Clearing the cached registration info makes RegInfo re-read from the new
                    // folder on its next access.
                    moRegInfo = null;
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CAppSettings:ConfigFolder Property", new string[] { value });
                }
            }
        }

        public dmsHelper.LogOptions LogOptions
        {
            get { return moLogOptions; }
            set { moLogOptions = value; }
        }

        /// <summary>
        /// Recomputed on every read: a new policy service is started with a ticket built from the
        /// config folder and security connector, and the authentication-mode policy is converted to
        /// the enum. A registration extended value of "0" for "activedirectory" overrides the
        /// policy and forces application authentication.
        /// </summary>
        public UserAuthenticationModeEnum UserAuthenticationMode
        {
            get
            {
                UserAuthenticationModeEnum @enum = UserAuthenticationModeEnum.uaApplication;

                CPolicyManagementService oPMService = new CPolicyManagementService();
                oPMService.StartService(moddmsHelper.GetServiceTicket(ConfigFolder, SecurityDBConnector));
                @enum = (UserAuthenticationModeEnum)Convert.ToInt32(oPMService.PolicyValue(PolicyEnum.pAuthenticationMode));
                if (RegInfo.ExtendedInfo("activedirectory") == "0")
                {
                    @enum = UserAuthenticationModeEnum.uaApplication;
                }
                return @enum;
            }
        }

        private CRegInfo moRegInfo;
        /// <summary>
        /// Read lazily from the current config folder and kept until ConfigFolder is set again.
        /// </summary>
        public CRegInfo RegInfo
        {
            get
            {
                if (moRegInfo == null)
                {
                    moRegInfo = new CRegInfo();
                    moRegInfo.Read(msConfigFolder);
                }

                return moRegInfo;
            }
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// The result does not come from TestConnection; the method returns true once that call
        /// returns.
        /// </summary>
        public bool SecurityDBExist()
        {
            ((IDBConnector)SecurityDBConnector).TestConnection();

            return true;
        }

        public DBTypeEnum SecurityDBType()
        {
            return ((IDBConnector)SecurityDBConnector).DBType;
        }

        /// <summary>
        /// Mounts the master database with a null session built from a service ticket, reads its
        /// version, and unmounts it before any comparison. The version must equal "4017" exactly.
        /// Missing, lower and higher versions each raise their own error, and on those paths the
        /// method's return is an empty string.
        /// </summary>
        public string CheckSecurityDBVersion()
        {
            string sSecurityDBVersion = string.Empty;
            CDBConnector moSecurityDBConnector = this.SecurityDBConnector;

            string serviceTicket = moddmsHelper.GetServiceTicket(this.ConfigFolder, this.SecurityDBConnector);

            CMasterDB moMasterDB = new CMasterDB();
            moMasterDB.Mount(moSecurityDBConnector, moddmsHelper.NullSession(serviceTicket));
            string dbVersion = moMasterDB.DBVersion;
            moMasterDB.Unmount();
            moSecurityDBConnector = null;

            if (String.IsNullOrEmpty(dbVersion))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_SECURITYDB_INVALID_VERSION, "CAppSettings:CheckSecurityDBVersion");

                return sSecurityDBVersion;
            }

            // For example, "4016" raises 61449, "4018" raises 61450, and only "4017" reaches the
            // final return. A non-numeric version makes Convert.ToInt32 throw a FormatException.
            if (Convert.ToInt32(dbVersion) < Convert.ToInt32("4017"))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_SECURITYDB_IS_OF_OLDER_VERSION, "CAppSettings:CheckSecurityDBVersion");

                return sSecurityDBVersion;
            }

            if (Convert.ToInt32(dbVersion) > Convert.ToInt32("4017"))
            {
                modErrorHandling.RaiseError(modErrorNumbers.SYS_SECURITYDB_IS_OF_NEWER_VERSION, "CAppSettings:CheckSecurityDBVersion");

                return sSecurityDBVersion;
            }

            return dbVersion;
        }

        public string CheckSecurityFileVersion()
        {
            return "0";
        }

        /// <summary>
        /// Reports true when the registry holds a non-empty multi-user config file path for the
        /// current config folder.
        /// </summary>
        public bool SecurityFileExist()
        {
            CRegistry regGEN = new CRegistry();

            return regGEN.GetValueForKey(RegKeysEnum.drkMultiuserConfigFilePath, msConfigFolder).Length > 0;
        }

        #endregion

        #region Private Variables
        private CDBConnector moMasterDBConnector;
        private dmsHelper.LogOptions moLogOptions;
        private String msTenantName;
        private string msLocaleID = String.Empty;
        #endregion

        public string TenantName
        {
            get { return msTenantName; }
            set { msTenantName = value; }
        }
    }
}
