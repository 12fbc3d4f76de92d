/*
 * Serves configuration values as a service. Settings come from an INI file, read and written
 * through the Windows profile API, except the ENVIORNMENT section, which is answered from the
 * environment service. Start looks up that environment service and builds the INI path from its
 * ROOT_FOLDER and CONFIGFILE_NAME variables, so the handler methods depend on Start having run.
 * Stop drops the environment service and marks the service stopped.
 */
namespace wkfeng
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using wkflib;

    public class ConfigurationAdaptor : IService, IConfigurationHandler
    {
        private const int MAX_PATH = 260;
        private const string CONFIGURATION_SERVICE = "ConfigurationService";

        private EnumServiceState m_eState = EnumServiceState.lsStopped;

        private string msConfigFilePath = string.Empty;

        private CEnviornment moEnv;

        private string TrimNull(string psStrIn)
        {
            return psStrIn.Trim();
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int GetPrivateProfileSection(string lpAppName, byte[] lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int GetPrivateProfileString(string lpApplicationName, string lsKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        private string GetSection(string psIniFileName, string psSection)
        {
            // Starts with 260 bytes and doubles while the API reports truncation, which for a
            // section read shows as a return of size minus 2; for example, a 260-byte buffer
            // filled to 258 is retried with 520 bytes.
            byte[] vRet = new byte[MAX_PATH];
            int lRet = GetPrivateProfileSection(psSection, vRet, MAX_PATH, psIniFileName);
            while (lRet == vRet.Length - 2)
            {
                vRet = new byte[vRet.Length * 2];
                lRet = GetPrivateProfileSection(psSection, vRet, vRet.Length, psIniFileName);
            }

            // The returned count excludes the final terminator, and the text keeps the null
            // separators between its key=value entries.
            return Encoding.Default.GetString(vRet, 0, lRet);
        }

        private string GetSettings(string IniFileName, string Section, string Key, string Default = "")
        {
            int lSize = MAX_PATH;
            StringBuilder vRet = new StringBuilder(lSize);
            int lRet = GetPrivateProfileString(Section, Key, Default, vRet, lSize, IniFileName);
            // For a single value, truncation shows as a return of size minus 1, so a return of 259
            // from a 260-character buffer triggers a retry at 520.
            while (lRet == lSize - 1)
            {
                lSize *= 2;
                vRet = new StringBuilder(lSize);
                lRet = GetPrivateProfileString(Section, Key, Default, vRet, lSize, IniFileName);
            }

            return vRet.ToString();
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int WritePrivateProfileString(string lpApplicationName, string lsKeyName, string lsString, string lpFileName);

        private bool SaveSettings(string IniFileName, string Section, string Key, string Setting)
        {
            int lRet = WritePrivateProfileString(Section, Key, Setting, IniFileName);

            // The API returns zero on failure, so any nonzero result counts as saved.
            return lRet != 0;
        }

        string IConfigurationHandler.GetSection(string psSection)
        {
            return GetSection(msConfigFilePath, psSection);
        }

        string IConfigurationHandler.GetSettings(string psSection, string psKey, string psDefaultValue)
        {
            string sValue = string.Empty;

            // The comparison is case-sensitive, so only the exact section name ENVIORNMENT goes to
            // the environment service.
            if (string.Compare(psSection, "ENVIORNMENT") == 0)
            {
                if (moEnv == null)
                {
                    // Before Start or after Stop there is no environment service, so the caller's
                    // default is returned.
                    sValue = psDefaultValue;
                }
                else
                {
                    sValue = moEnv.GetEnviornmentVariable(psKey);
                    // An empty or missing variable also falls back to the default.
                    if (string.IsNullOrEmpty(sValue))
                    {
                        sValue = psDefaultValue;
                    }
                }
            }
            else
            {
                sValue = GetSettings(msConfigFilePath, psSection, psKey, psDefaultValue);
            }

            return sValue;
        }

        bool IConfigurationHandler.SaveSettings(string psSection, string psKey, string psValue)
        {
            return SaveSettings(msConfigFilePath, psSection, psKey, psValue);
        }

        public string ServiceName
        {
            get
            {
                return CONFIGURATION_SERVICE;
            }
        }

        public EnumServiceState State
        {
            get
            {
                return m_eState;
            }
        }

        public bool Start(IServiceManager pServiceManager)
        {
            // The cast assumes the manager returns a CEnviornment for this name.
            moEnv = (CEnviornment)pServiceManager.GetService("EnviornmentService");

            msConfigFilePath = moEnv.GetEnviornmentVariable("ROOT_FOLDER") + "\\" + moEnv.GetEnviornmentVariable("CONFIGFILE_NAME");

            m_eState = EnumServiceState.lsRunning;
            return true;

        }
        
        public bool Stop()
        {
            moEnv = null;
            m_eState = EnumServiceState.lsStopped;
            return true;
        }
    }

}
