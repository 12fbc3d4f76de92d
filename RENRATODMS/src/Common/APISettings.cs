/*
 * Reads and writes per-user client settings as string values under a current-user registry key
 * built from the app family given to the constructor, with some settings in a further subkey named
 * by the caller's psAppName. Every getter and setter goes through GetNodeValue and SetNodeValue,
 * which swallow all exceptions, so a missing key or an access error reads back as empty and a
 * failed write is silent. Boolean options are stored as "1" for on and an empty string for off.
 * The upload service's XML config path is fixed at construction and replaced by
 * InitilizeUploadServiceConfig, and setting the user name also edits that file when it exists and
 * can be opened exclusively.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace RENRATO.DMS.Common
{
    public class APISettings
    {
        #region Data Members
        /// <summary>
        /// Registry value names; api_USERNAME and api_USERID are also the attribute names on the
        /// DmsLogin element of the config file, so renaming either changes both stores.
        /// </summary>
        private const string api_SERVERURL  = "serverurl";
        private const string api_USERNAME   = "username";
        private const string api_PASSWORD   = "password";
        private const string api_USERID     = "userid";
        private const string api_TOKEN      = "token";

        /// <summary>
        /// These two, with the capture folder and notification values, are read and written under
        /// the caller's application subkey; every other value lives directly under the family key.
        /// </summary>
        private const string api_AUTOLOGIN = "autologin";
        private const string api_REMEMBERPASSWORD = "rememberpassword";

        private const string api_SINGLESIGNIN = "singlesignin";
        private const string api_LOGOUTMODE = "logoutmode";
        private const string api_DEFAULTCAPTUREFOLDER = "defaultcapfolder";
        private const string api_SHOWNOTIFICATION = "showcapturenotification";

        private const string api_CREATELOG = "createlog";
        private const string api_KEEPLOGFORDAYS = "keeplogfordays";

        /// <summary>
        /// Family name inserted into every registry path and into the default config file path.
        /// </summary>
        private string msAppFamily;
        /// <summary>
        /// Config file path used by the SetXml helpers, set in the constructor and overwritten by
        /// InitilizeUploadServiceConfig after a successful save.
        /// </summary>
        private string msUploadServiceConfigFile;
        #endregion

        #region CTOR
        /// <summary>
        /// Only composes the default path under CommonApplicationData, a vendor folder, the family
        /// name and a Document Uploader Service folder; nothing is created on disk here.
        /// </summary>
        public APISettings(string psAppFamily) {
            msAppFamily = psAppFamily;
            msUploadServiceConfigFile = string.Format(
                        "{0}\\RENRATO\\{1}\\Document Uploader Service\\uploadservice.config",
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        psAppFamily);
        }
        #endregion

        #region Getters
        public string GetUserName() {
            // An empty subkey reads from the family key itself; the result is null when the key
            // exists without this value, and empty when the key is missing.
            return GetNodeValue(Registry.CurrentUser, string.Empty, api_USERNAME);
        }
        public string GetPassword() {
            return GetNodeValue(Registry.CurrentUser, string.Empty, api_PASSWORD);
        }
        public string GetUserID() {
            return GetNodeValue(Registry.CurrentUser, string.Empty, api_USERID);
        }
        public string GetToken() {
            return GetNodeValue(Registry.CurrentUser, string.Empty, api_TOKEN);
        }
        public string GetLogoutMode() {
            return GetNodeValue(Registry.CurrentUser, string.Empty, api_LOGOUTMODE);
        }
        public bool IsSingleSignIn() {
            bool lbSignIn = false;
            string loValue = GetNodeValue(Registry.CurrentUser, string.Empty, api_SINGLESIGNIN);
            // Only the exact text "1" counts as enabled; string.Compare orders null before any
            // string, so a missing value gives false, as do empty text and values such as "true".
            if (string.Compare(loValue, "1", ignoreCase: true) == 0)
                lbSignIn = true;

            return lbSignIn;
        }
        public bool IsRememberPassword(string psAppName) {
            bool lbRemember = false;
            string loValue = GetNodeValue(Registry.CurrentUser, psAppName, api_REMEMBERPASSWORD);
            if (string.Compare(loValue, "1", ignoreCase: true) == 0)
                lbRemember = true;

            return lbRemember;
        }
        public bool IsAutoLogin(string psAppName) {
            bool lbIsAuto = false;
            string loValue = GetNodeValue(Registry.CurrentUser, psAppName, api_AUTOLOGIN);
            if (string.Compare(loValue, "1", ignoreCase: true) == 0)
                lbIsAuto = true;

            return lbIsAuto;
        }
        public string GetDefaultCaptureFolder(string psAppName) {
            string loFolder = string.Empty;
            // Returns whatever text is stored, with no check that the folder exists; null or empty
            // means none has been saved.
            loFolder = GetNodeValue(Registry.CurrentUser, psAppName, api_DEFAULTCAPTUREFOLDER);
            return loFolder;
        }
        public bool IsShowNotificationEnabled(string psAppName) {
            bool lbValue = false;
            string loValue = GetNodeValue(Registry.CurrentUser, psAppName, api_SHOWNOTIFICATION);
            if (string.Compare(loValue, "1", ignoreCase: true) == 0)
                lbValue = true;

            return lbValue;
        }
        public bool IsCreateLog() {
            bool lbIsCreateLog = false;
            string loValue = GetNodeValue(Registry.CurrentUser, string.Empty, api_CREATELOG);
            if (string.Compare(loValue, "1", ignoreCase: true) == 0)
                lbIsCreateLog = true;

            return lbIsCreateLog;
        }
        public int GetKeepLogForDays() {
            string loValue = GetNodeValue(Registry.CurrentUser, string.Empty, api_KEEPLOGFORDAYS);
            // Falls back to 3 when the value is missing, empty or not an integer; TryParse sets
            // liValue to 0 on failure, so the reassignment restores the default. For example "abc"
            // gives 3 and "7" gives 7, while a stored "0" or negative number is returned
            // unchanged.
            int liValue = 3;
            if (!int.TryParse(loValue, out liValue))
                liValue = 3;
            return liValue;
        }
        #endregion

        #region Setters
        public void SetUserName(string psValue) {
            SetNodeValue(Registry.CurrentUser, string.Empty, api_USERNAME, psValue);
            // The registry is written first, then the name is mirrored into the config file; that
            // second step is not inside a try block, so a malformed file throws to the caller
            // after the registry already holds the new name.
            SetXmlUserName(psValue);
        }
        public void SetPassword(string psValue) {
        }
        public void SetUserID(string psValue) {
            SetNodeValue(Registry.CurrentUser, string.Empty, api_USERID, psValue);
        }
        public void SetToken(string psValue) {
            SetNodeValue(Registry.CurrentUser, string.Empty, api_TOKEN, psValue);
        }
        public void SetLogoutMode(string psValue) {
            SetNodeValue(Registry.CurrentUser, string.Empty, api_LOGOUTMODE, psValue);
        }
        public void SetSingelSignIn(bool pbEnable) {
            // Off is stored as an empty string rather than removing the value, which
            // IsSingleSignIn treats the same as a missing value.
            if (pbEnable)
                SetNodeValue(Registry.CurrentUser, string.Empty, api_SINGLESIGNIN, "1");
            else
                SetNodeValue(Registry.CurrentUser, string.Empty, api_SINGLESIGNIN, string.Empty);
        }
        public void SetAutoLogin(bool pbEnable, string psAppName) {
            if (pbEnable)
                SetNodeValue(Registry.CurrentUser, psAppName, api_AUTOLOGIN, "1");
            else
                SetNodeValue(Registry.CurrentUser, psAppName, api_AUTOLOGIN, string.Empty);
        }
        public void SetRememberPassword(bool pbEnable, string psAppName) {
            if (pbEnable)
                SetNodeValue(Registry.CurrentUser, psAppName, api_REMEMBERPASSWORD, "1");
            else
                SetNodeValue(Registry.CurrentUser, psAppName, api_REMEMBERPASSWORD, string.Empty);
        }
        public void SetDefaultCaptureFolder(string psValue, string psAppName) {
            SetNodeValue(Registry.CurrentUser, psAppName, api_DEFAULTCAPTUREFOLDER, psValue);
        }
        public void SetShowNotification(bool pbEnable, string psAppName) {
            if (pbEnable)
                SetNodeValue(Registry.CurrentUser, psAppName, api_SHOWNOTIFICATION, "1");
            else
                SetNodeValue(Registry.CurrentUser, psAppName, api_SHOWNOTIFICATION, string.Empty);
        }
        public void SetCreateLog(bool pbEnable) {
            if (pbEnable)
                SetNodeValue(Registry.CurrentUser, string.Empty, api_CREATELOG, "1");
            else
                SetNodeValue(Registry.CurrentUser, string.Empty, api_CREATELOG, string.Empty);
        }
        public void SetKeepLogForDays(int piValue) {
            // Stored as decimal text so GetKeepLogForDays can parse it back; 14 is written as
            // "14".
            SetNodeValue(Registry.CurrentUser, string.Empty, api_KEEPLOGFORDAYS, piValue.ToString());
        }
        #endregion

        #region deletes
        public void DeleteToken() {
            // Clears by writing an empty string, so the value name remains and GetToken returns
            // empty rather than null afterwards.
            SetNodeValue(Registry.CurrentUser, string.Empty, api_TOKEN, string.Empty);
        }
        public void DeleteUserName() {
            // The user ID is cleared together with the name; unlike SetUserName, the config file's
            // DmsLogin attributes are left as they are.
            SetNodeValue(Registry.CurrentUser, string.Empty, api_USERNAME, string.Empty);
            SetNodeValue(Registry.CurrentUser, string.Empty, api_USERID, string.Empty);
        }
        public void DeletePassword() {
            SetNodeValue(Registry.CurrentUser, string.Empty, api_PASSWORD, string.Empty);
        }
        #endregion

        #region XML Reders & Writers
        /// <summary>
        /// Builds the whole document from scratch and overwrites any file at the path, starting
        /// with a polling interval and debug level of 1, an empty upload URL, native server
        /// authentication and an empty QueueFolders element.
        /// </summary>
        public void InitilizeUploadServiceConfig(string psConfigFilePath) {
            System.Xml.XmlDocument loXML = new System.Xml.XmlDocument();
            System.Xml.XmlDeclaration loDeclar = loXML.CreateXmlDeclaration("1.0", null, "yes");
            loXML.AppendChild(loDeclar);

            System.Xml.XmlElement loRoot = loXML.CreateElement("RENRATOUploadSrvConfig");
            loXML.AppendChild(loRoot);

            System.Xml.XmlElement loPollingInterval = loXML.CreateElement("PollingInterval");
            loPollingInterval.InnerText = "1";
            loRoot.AppendChild(loPollingInterval);

            System.Xml.XmlElement loUploadURL = loXML.CreateElement("UploadUrl");
            loUploadURL.InnerText = string.Empty;
            loRoot.AppendChild(loUploadURL);

            System.Xml.XmlElement loEncryptUpload = loXML.CreateElement("EncryptUpload");
            loEncryptUpload.InnerText = "false";
            loRoot.AppendChild(loEncryptUpload);

            System.Xml.XmlElement loServerAuthMode = loXML.CreateElement("ServerAuthenticationMode");
            loServerAuthMode.InnerText = "native";
            loRoot.AppendChild(loServerAuthMode);

            System.Xml.XmlElement loDebugLevel = loXML.CreateElement("DebugLevel");
            loDebugLevel.InnerText = "1";
            loRoot.AppendChild(loDebugLevel);

            // These attribute names must match the ones the SetXml helpers look up, since they
            // index Attributes by name.
            System.Xml.XmlElement loDmsLogin = loXML.CreateElement("DmsLogin");
            loDmsLogin.SetAttribute(api_USERNAME, "");
            loDmsLogin.SetAttribute("encryptedpassword", "");
            loDmsLogin.SetAttribute(api_USERID, "");
            loRoot.AppendChild(loDmsLogin);

            System.Xml.XmlElement loQueueFolders = loXML.CreateElement("QueueFolders");
            loRoot.AppendChild(loQueueFolders);

            // XmlDocument.Save does not create missing folders, so the target directory is made
            // first.
            string lsSaveToDir = Path.GetDirectoryName(psConfigFilePath);
            if (!Directory.Exists(lsSaveToDir))
                Directory.CreateDirectory(lsSaveToDir);

            System.Xml.XmlElement loLastModifiedOn = loXML.CreateElement("LastModifiedOn");
            // Local time with the format month, day, four-digit year, a literal T, then 24-hour
            // hours, minutes and seconds, with no separators.
            loLastModifiedOn.InnerText = DateTime.Now.ToString("MMddyyyyTHHmmss");
            loRoot.AppendChild(loLastModifiedOn);

            loXML.Save(psConfigFilePath);
            // The instance switches to this path only after Save returns, so later SetXml calls
            // edit the file just written.
            msUploadServiceConfigFile = psConfigFilePath;
        }
        private void SetXmlBaseURL(string psBaseURL) {
            // The edit happens only when the file exists and can be opened exclusively; otherwise
            // the new URL is dropped without notice. The XPath is absolute from the root element,
            // so a file with another root name gives null here.
            if (File.Exists(msUploadServiceConfigFile) && !IsFileLocked(msUploadServiceConfigFile)) {
                System.Xml.XmlDocument loXML = new System.Xml.XmlDocument();
                loXML.Load(msUploadServiceConfigFile);
                System.Xml.XmlNode loUploadUrl = loXML.SelectSingleNode("/RENRATOUploadSrvConfig/UploadUrl");
                loUploadUrl.InnerText = psBaseURL;
                loXML.Save(msUploadServiceConfigFile);
            }
        }
        private void SetXmlUserName(string psUserName) {
            if (File.Exists(msUploadServiceConfigFile) && !IsFileLocked(msUploadServiceConfigFile)) {
                System.Xml.XmlDocument loXML = new System.Xml.XmlDocument();
                loXML.Load(msUploadServiceConfigFile);
                System.Xml.XmlNode loDmsLogin = loXML.SelectSingleNode("/RENRATOUploadSrvConfig/DmsLogin");
                // Attributes returns null for an absent attribute, so a file not produced by
                // InitilizeUploadServiceConfig needs a username attribute on DmsLogin for this
                // assignment to succeed.
                loDmsLogin.Attributes[api_USERNAME].Value = psUserName;
                loXML.Save(msUploadServiceConfigFile);
            }
        }
        private void SetXmlPassword(string psPassword) {
            if (File.Exists(msUploadServiceConfigFile) && !IsFileLocked(msUploadServiceConfigFile)) {
                System.Xml.XmlDocument loXML = new System.Xml.XmlDocument();
                loXML.Load(msUploadServiceConfigFile);
                System.Xml.XmlNode loDmsLogin = loXML.SelectSingleNode("/RENRATOUploadSrvConfig/DmsLogin");
                // Unlike the sibling helpers, a missing DmsLogin element is tolerated and the file
                // is saved back unchanged.
                if (loDmsLogin != null)
                    loDmsLogin.Attributes["encryptedpassword"].Value = psPassword;

                loXML.Save(msUploadServiceConfigFile);
            }
        }
        private void SetXmlUserID(string psUserID) {
            if (File.Exists(msUploadServiceConfigFile) && !IsFileLocked(msUploadServiceConfigFile)) {
                System.Xml.XmlDocument loXML = new System.Xml.XmlDocument();
                loXML.Load(msUploadServiceConfigFile);
                System.Xml.XmlNode loDmsLogin = loXML.SelectSingleNode("/RENRATOUploadSrvConfig/DmsLogin");
                loDmsLogin.Attributes[api_USERID].Value = psUserID;
                loXML.Save(msUploadServiceConfigFile);
            }
        }
        /// <summary>
        /// Returns the inner text of the first element with this tag anywhere in the tree, in
        /// document order, or "0" for null or empty input or no match; malformed XML throws from
        /// LoadXml. For example, ("&lt;a&gt;&lt;b&gt;5&lt;/b&gt;&lt;b&gt;6&lt;/b&gt;&lt;/a&gt;",
        /// "b") gives "5".
        /// </summary>
        public string GetXmlNodeValue(string psXML, string psNodeName) {
            string lsValue = "0";
            if (!string.IsNullOrEmpty(psXML)) {
                System.Xml.XmlDocument loXml = new System.Xml.XmlDocument();
                loXml.LoadXml(psXML);
                System.Xml.XmlNodeList loNodeList = loXml.GetElementsByTagName(psNodeName);
                if (loNodeList.Count != 0) {
                    lsValue = loNodeList[0].InnerText;
                }
            }

            return lsValue;
        }
        public string GetXmlNodeAttributeValue(string psXML, string psNodeName, string psAtributeName) {
            // Same "0" default when no element matches, but with no empty-input check, so null or
            // empty XML throws from LoadXml, and a matching element without the attribute throws
            // on the null attribute.
            string lsValue = "0";
            System.Xml.XmlDocument loXml = new System.Xml.XmlDocument();
            loXml.LoadXml(psXML);
            System.Xml.XmlNodeList loNodeList = loXml.GetElementsByTagName(psNodeName);
            if (loNodeList.Count != 0) {
                lsValue = loNodeList[0].Attributes[psAtributeName].Value;
            }

            return lsValue;
        }
        #endregion

        #region Password functions
        /// <summary>
        /// Expects text of the form secret:[machine|user] with both names lower-cased. With exactly
        /// one colon it returns the part before it when the suffix matches this machine and user,
        /// otherwise the whole input; any other number of parts returns an empty string. On machine
        /// PC1 for user User1, "abc:[pc1|user1]" gives "abc" and "abc:[pc2|user1]" gives the input
        /// unchanged.
        /// </summary>
        private string GetVerifiedPassword(string psPassword) {
            string lsPassword = string.Empty;
            string lsFinger = string.Format("[{0}|{1}]", Environment.MachineName.ToLower(), Environment.UserName.ToLower());
            string[] loEncrypted = psPassword.Split(':');
            if (loEncrypted.Length > 2) {
                loEncrypted = psPassword.Split(new string[] { ":[" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else if (loEncrypted.Length == 2) {
                if (string.Compare(lsFinger, loEncrypted[1]) == 0) lsPassword = loEncrypted[0];
                else lsPassword = psPassword;
            }

            return lsPassword;
        }
        #endregion

        #region ---- Registry Value Readers/Writers  ----

        /// <summary>
        /// Opens Software, a vendor key, the family and an optional subkey read-only under the
        /// given base key, and casts the named value to string. Any exception, including a value of
        /// a non-string registry kind failing the cast, leaves the result empty.
        /// </summary>
        public string GetNodeValue(RegistryKey peBaseKey, string psSubKey, string psValueName) {
            string lsValue = string.Empty;
            try {
                var loSB = new System.Text.StringBuilder(@"Software\RENRATO\");
                loSB.Append(msAppFamily);
                if (!string.IsNullOrEmpty(psSubKey))
                    loSB.AppendFormat(@"\{0}", psSubKey);

                RegistryKey loKey = peBaseKey.OpenSubKey(loSB.ToString(), false);
                if (loKey != null) {
                    lsValue = (string)loKey.GetValue(psValueName);
                    loKey.Close();
                }
            }
            catch { }

            return lsValue;
        }

        /// <summary>
        /// CreateSubKey opens or creates the whole path writable, so the first write creates the
        /// family and application keys, and every value is stored as REG_SZ. A null psValue makes
        /// SetValue throw, which is swallowed like access errors, leaving the old value in place.
        /// </summary>
        public void SetNodeValue(RegistryKey peBaseKey, string psSubKey, string psValueName, string psValue) {
            try {
                var loSB = new System.Text.StringBuilder(@"Software\RENRATO\");
                loSB.Append(msAppFamily);
                if (!string.IsNullOrEmpty(psSubKey))
                    loSB.AppendFormat(@"\{0}", psSubKey);

                RegistryKey loKey = peBaseKey.CreateSubKey(loSB.ToString());
                if (loKey != null) {
                    loKey.SetValue(psValueName, psValue, RegistryValueKind.String);
                    loKey.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Removes the value name entirely, unlike the Delete methods above, which write empty
        /// strings. DeleteValue throws when the name is absent, and that is swallowed, as is a
        /// missing key.
        /// </summary>
        public void DeleteRegistryValue(RegistryKey peBaseKey, string psSubKey, string psValueName) {
            try {
                var loSB = new System.Text.StringBuilder(@"Software\RENRATO\");
                loSB.Append(msAppFamily);
                if (!string.IsNullOrEmpty(psSubKey))
                    loSB.AppendFormat(@"\{0}", psSubKey);

                RegistryKey loKey = peBaseKey.OpenSubKey(loSB.ToString(), true);
                if (loKey != null) {
                    loKey.DeleteValue(psValueName);
                    loKey.Close();
                }
            }
            catch { }
        }
        #endregion

        #region Utility functions
        /// <summary>
        /// Reports locked when an exclusive read-write open fails with IOException, and closes the
        /// probe stream in finally before returning. FileNotFoundException and
        /// DirectoryNotFoundException derive from IOException, so a missing file also counts as
        /// locked, while UnauthorizedAccessException is not caught and propagates.
        /// </summary>
        public static bool IsFileLocked(string psFileName) {
            FileStream loStream = null;
            try {
                FileInfo loFile = new FileInfo(psFileName);
                loStream = loFile.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException) {
                return true;
            }
            finally {
                if (loStream != null) loStream.Close();
            }

            return false;
        }
        #endregion

    }
}
