/*
 * Reads and writes INI files through the ANSI kernel32 profile calls: whole sections, single key
 * values with a default, and saving one key. Reads start with a MAX_PATH-sized buffer and repeat
 * the call with a larger buffer when the count returned shows the buffer was filled.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace renvevex
{
	internal static class BASIni
	{
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int GetPrivateProfileSection(string lpAppName, [Out] char[] lpReturnedString, int nSize, string lpFileName);
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int GetPrivateProfileString(string lpApplicationName, string lsKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);
		[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int WritePrivateProfileString(string lpApplicationName, string lsKeyName, string lsString, string lpFileName);
		public const int MAX_PATH = 260;

		/// <summary>
		/// String.Trim removes whitespace only, so this does not remove NUL characters.
		/// </summary>
		private static string TrimNull(string psStrIn)
		{
			return psStrIn.Trim();
		}

		internal static string GetSection(string psIniFileName, string psSection)
		{
			//'This function reads a section in INI file and returns a key/value pair string of it
			char[] lsBuff;
			int lRet;
			int lSize = MAX_PATH;

			lsBuff = new char[MAX_PATH];
			//'Get Section Values

			lRet = GetPrivateProfileSection(psSection, lsBuff, lSize, psIniFileName);
			// When the call reports that the buffer was filled, the buffer is doubled
			// and the read repeated.
			while (lRet == lSize - 2)
			{
				lSize *= 2;
				lsBuff = new char[lSize];
				lRet = GetPrivateProfileSection(psSection, lsBuff, lSize, psIniFileName);
			}
			return new string(lsBuff, 0, lRet);
		}

		/// <summary>
		/// Default is what the API copies into the buffer when the section or key is not in the
		/// file.
		/// </summary>
		internal static string GetSettings(string IniFileName, string Section, string Key, string Default = "")
		{
			StringBuilder lsBuff = new StringBuilder(MAX_PATH);
			int lRet;

			int lSize = MAX_PATH;
			lRet = GetPrivateProfileString(Section, Key, Default, lsBuff, lSize, IniFileName);
			while (lRet == lSize - 1)
			{
				lSize *= 2;
				lsBuff = new StringBuilder(lSize);
				lRet = GetPrivateProfileString(Section, Key, Default, lsBuff, lSize, IniFileName);
			}
			return lsBuff.ToString();
		}

		/// <summary>
		/// WritePrivateProfileString returns nonzero on success, so the result is true only when
		/// the write succeeded.
		/// </summary>
		internal static bool SaveSettings(string IniFileName, string Section, string Key, string Setting)
		{
			return WritePrivateProfileString(Section, Key, Setting, IniFileName) != 0;
		}
	}
}
