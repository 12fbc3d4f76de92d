/*
 * Reads and writes INI settings through the Windows private-profile functions for the file path
 * last given to Mount, and serves them through the configuration-handler interface. Each interface
 * method passes the stored path to a private helper. The read helpers grow their buffer until the
 * result fits, and GetSettings then cuts the result at the first NUL. The kernel32 wrapper copies
 * key and value strings into unmanaged ANSI memory around each raw call. Mount must come before
 * any read or write, and Unmount clears the path to empty.
 */
using System.Runtime.InteropServices;

namespace wkfdp
{
    public class CIniFileHandler : wkflib.IConfigurationHandler
    {
        private string msConfigFilePath = string.Empty;
        /// <summary>
        /// Starting buffer length in characters for both read helpers, which double it whenever a
        /// result fills the buffer.
        /// </summary>
        private const int MAX_PATH = 260;

        /// <summary>
        /// The API writes a NUL after the value into the space-filled buffer, so cutting there and
        /// trimming drops the filler; "abc\0" followed by spaces becomes "abc".
        /// </summary>
        private string TrimNull(string StrIn)
        {
            int liNull = StrIn.IndexOf('\0');
            return (liNull >= 0 ? StrIn.Substring(0, liNull) : StrIn).Trim();
        }

        private string GetSection(ref string psIniFileName, ref string psSection)
        {

            // Retrieves all of the keys in a section of an INI file.
            // Returns all the lines in a section in the INI file.

            string scSection = new string(' ', MAX_PATH);

            // Retrieves all of the keys in a section of an INI file.
            int iAnswer = kernel32.GetPrivateProfileSection(ref psSection, ref scSection, MAX_PATH, ref psIniFileName);

            // The API returns the buffer size minus two when the section was truncated, so the
            // buffer doubles (260, 520, 1040, ...) until the section fits.
            while (iAnswer == scSection.Length - 2)
            {
                scSection = new string(' ', scSection.Length * 2);
                iAnswer = kernel32.GetPrivateProfileSection(ref psSection, ref scSection, scSection.Length, ref psIniFileName);
            }

            // No NUL trimming here, since the section's entries are themselves separated by NUL
            // characters.
            return scSection;
        }

        private string GetSettings(ref string IniFileName, ref string Section, string Key, ref string Default)
        {
            string strTmp = new string(' ', MAX_PATH);

            // Retrieves a string from the specified section in an initialization file
            // Returns the retrieved string from the ini file.

            int iAnswer = kernel32.GetPrivateProfileString(ref Section, Key, ref Default, ref strTmp, MAX_PATH, ref IniFileName);

            // A truncated value makes the API return size minus one, so the buffer doubles and the
            // read repeats.
            while (iAnswer == strTmp.Length - 1)
            {
                strTmp = new string(' ', strTmp.Length * 2);
                iAnswer = kernel32.GetPrivateProfileString(ref Section, Key, ref Default, ref strTmp, strTmp.Length, ref IniFileName);
            }

            return TrimNull(strTmp);
        }

        private string GetSettings(ref string IniFileName, ref string Section, string Key)
        {
            // Retrieves a string from the specified section in an initialization file
            // Returns the retrieved string from the ini file.
            string strTemp = string.Empty;
            // With an empty default, a missing key comes back as an empty string.
            return GetSettings(ref IniFileName, ref Section, Key, ref strTemp);
        }

        /// <summary>
        /// Returns false when the API reports failure by returning zero; the key and value go
        /// through the ANSI-copying wrapper.
        /// </summary>
        private bool SaveSettings(string IniFileName, string Section, string Key, string Setting)
        {
            // Copies a string into the specified section of an INI file
            // 'source: http://support.microsoft.com/kb/186030

            if (kernel32.WritePrivateProfileString(ref Section, Key, Setting, ref IniFileName) == 0)
                return false;
            else
                return true;
        }

        string wkflib.IConfigurationHandler.GetSection(string psSection)
        {
            return GetSection(ref msConfigFilePath, ref psSection);
        }

        string wkflib.IConfigurationHandler.GetSettings(string psSection, string psKey, string psDefaultValue)
        {
            return GetSettings(ref msConfigFilePath, ref psSection, psKey, ref psDefaultValue);
        }

        bool wkflib.IConfigurationHandler.SaveSettings(string psSection, string psKey, string psValue)
        {
            return SaveSettings(msConfigFilePath, psSection, psKey, psValue);
        }

        /// <summary>
        /// Only stores the path, which every later read and write passes to the API.
        /// </summary>
        public void Mount(string psIniFilePath)
        {
            msConfigFilePath = psIniFilePath;
        }

        public void Unmount()
        {
            msConfigFilePath = string.Empty;
        }
    }


    /// <summary>
    /// Copies key and value strings to unmanaged ANSI memory for the raw imports and frees that
    /// memory in finally, so it is released even if the call throws.
    /// </summary>
    internal static class kernel32
    {
        public static int GetPrivateProfileSection(ref string lpAppName, ref string lpReturnedString, int nSize, ref string lpFileName)
        {
            return UnSafekernel32.GetPrivateProfileSection(ref lpAppName, ref lpReturnedString, nSize, ref lpFileName);
        }

        public static int GetPrivateProfileString(ref string lpApplicationName, string lpKeyName, ref string lpDefault, ref string lpReturnedString, int nSize, ref string lpFileName)
        {
            int iReturn = 0;
            var ptr1 = Marshal.StringToHGlobalAnsi(lpKeyName);

            try
            {
                iReturn = UnSafekernel32.GetPrivateProfileString(ref lpApplicationName, ptr1, ref lpDefault, ref lpReturnedString, nSize, ref lpFileName);
                lpKeyName = Marshal.PtrToStringAnsi(ptr1);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr1);
            }

            return iReturn;
        }

        public static int WritePrivateProfileString(ref string lpApplicationName, string lpKeyName, string lpString, ref string lpFileName)
        {
            int iReturn = 0;
            var ptr1 = Marshal.StringToHGlobalAnsi(lpKeyName);
            var ptr2 = Marshal.StringToHGlobalAnsi(lpString);
            try
            {
                iReturn = UnSafekernel32.WritePrivateProfileString(ref lpApplicationName, ptr1, ptr2, ref lpFileName);
                lpString = Marshal.PtrToStringAnsi(ptr2);
                lpKeyName = Marshal.PtrToStringAnsi(ptr1);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr1);
                Marshal.FreeHGlobal(ptr2);
            }

            return iReturn;
        }
    }
}
