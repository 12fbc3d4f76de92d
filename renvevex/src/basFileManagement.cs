/*
 * Wraps file-system work for the rest of the program: existence checks, copy, move, delete,
 * length, timestamps, temp files and folders, and free-space checks, mostly through System.IO with
 * a few kernel32 calls. The copy, move, delete and length helpers share one error mapping: a
 * caught exception's HRESULT picks a numeric message to rethrow as a plain Exception, and any
 * other code goes to modErrorHandling.RaiseError under an id for that helper. CheckIfFileExists
 * normalises directory paths with StripPathSeperatorFromRight and, in RaiseErrorAndStop mode, uses
 * DirectoryVisible to add the access error to the reported message.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace renvevex
{
	internal static class basFileManagement
	{
		/// <summary>
		/// Both FILETIME conversions take their arguments by ref and write the result into the
		/// second struct.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "FileTimeToLocalFileTime", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int FileTimeToLocalFileTime(ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime, ref System.Runtime.InteropServices.ComTypes.FILETIME lpLocalFileTime);
		[DllImport("kernel32.dll", EntryPoint = "LocalFileTimeToFileTime", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int LocalFileTimeToFileTime(ref System.Runtime.InteropServices.ComTypes.FILETIME lpLocalFileTime, ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime);

		private const int API_FAILED = 0;
		private const int INVALID_HANDLE_VALUE = -1;
		private const int API_FALSE = 0;
		private const int API_TRUE = -1;
		private const int SEM_SYSTEMDEFAULT = 0;
		private const int SEM_FAILCRITICALERRORS = 1;
		private const int SEM_NOGPFAULTERRORBOX = 2;
		private const int SEM_NOALIGNMENTFAULTEXCEPT = 0x4000;
		private const int SEM_NOOPENFILEERRORBOX = 0x8000;
		/// <summary>
		/// 0x80000000 is above int.MaxValue, so the unchecked cast wraps it to int.MinValue, which
		/// keeps the same bit pattern for an int access mask.
		/// </summary>
		public static readonly int GENERIC_READ = unchecked((int)0x80000000);
		public const int GENERIC_WRITE = 0x40000000;
		private const int FILE_ATTRIBUTE_NORMAL = 0x80;
		public const int CREATE_NEW = 1;
		public const int CREATE_ALWAYS = 2;
		public const int OPEN_ALWAYS = 4;
		public const int OPEN_EXISTING = 3;
		public const int FILE_EXCLUSIVE = 0;
		public const int FILE_SHARE_READ = 0x1;
		public const int FILE_SHARE_WRITE = 0x2;
		public const int FILE_BEGIN = 0;
		public const int FILE_CURRENT = 1;
		public const int FILE_END = 2;

		[DllImport("kernel32.dll", EntryPoint = "GetTempFileNameA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int GetTempFileName(string lpszPath, string lpPrefixString, int wUnique, StringBuilder lpTempFileName);
		[DllImport("kernel32.dll", EntryPoint = "GetDiskFreeSpaceExA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int GetDiskFreeSpaceEx(string lpRootPathName, ref long lpFreeBytesAvailableToCaller, ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);
		[DllImport("kernel32.dll", EntryPoint = "GetVolumeInformationA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int GetVolumeInformation([MarshalAs(UnmanagedType.VBByRefStr)]

			ref string lpRootPathName, [MarshalAs(UnmanagedType.VBByRefStr)]
			ref string lpVolumeNameBuffer, int nVolumeNameSize, ref int lpVolumeSerialNumber, ref int lpMaximumComponentLength, ref int lpFileSystemFlags, [MarshalAs(UnmanagedType.VBByRefStr)]
			ref string lpFileSystemNameBuffer, int nFileSystemNameSize);
		[DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int CloseHandle(int hObject);
		[DllImport("kernel32.dll", EntryPoint = "WriteFile", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int WriteFile(int hFile, IntPtr lpBuffer, int nNumberOfBytesToWrite, ref int lpNumberOfBytesWritten, int lpOverlapped);
		[DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int CreateFileW(int lpFileName, int dwDesiredAccess, int dwShareMode, int lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, int hTemplateFile);
		[DllImport("kernel32.dll", EntryPoint = "FlushFileBuffers", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int FlushFileBuffers(int hFile);
		[DllImport("kernel32.dll", EntryPoint = "SetFilePointer", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetFilePointer(int hFile, int lDistanceToMove, ref int lpDistanceToMoveHigh, int dwMoveMethod);

		private static int Win32CodeFromHR(int hr)
		{
			return (hr & 0x1FFF0000) == 0x00070000 ? hr & 0xFFFF : hr;
		}

		/// <summary>
		/// Builds month/day/year hour:minute:second text and hands it to DateTime.Parse, so the
		/// result depends on the current culture reading the month first; a culture that puts the
		/// day first will swap or reject the values.
		/// </summary>
		private static DateTime SystemTimeToDate(CFileProperties.SYSTEMTIME System_Time)
		{
			return DateTime.Parse(System_Time.wMonth.ToString() + "/" + System_Time.wDay.ToString() + "/" + System_Time.wYear.ToString() + " " + System_Time.wHour.ToString() + ":" + System_Time.wMinute.ToString("00") + ":" + System_Time.wSecond.ToString("00"));
		}

		/// <summary>
		/// Only year through second are copied, so any fraction of a second in dteDate is lost.
		/// </summary>
		private static CFileProperties.SYSTEMTIME DateToSystemTime(DateTime dteDate)
		{
			return new CFileProperties.SYSTEMTIME
			{
				wYear = (short)dteDate.Year, wMonth = (short)dteDate.Month, wDay = (short)dteDate.Day, wHour = (short)dteDate.Hour, wMinute = (short)dteDate.Minute, wSecond = (short)dteDate.Second
			};
		}

		/// <summary>
		/// Goes FILETIME to SYSTEMTIME through CFileProperties.FileTimeToSystemTime, then through
		/// SystemTimeToDate's text parse.
		/// </summary>
		private static DateTime FileTimeToDate(System.Runtime.InteropServices.ComTypes.FILETIME File_Time)
		{
			CFileProperties.SYSTEMTIME System_Time = default(CFileProperties.SYSTEMTIME);
			CFileProperties.FileTimeToSystemTime(ref File_Time, ref System_Time);
			return SystemTimeToDate(System_Time);
		}

		/// <summary>
		/// Converts through DateToSystemTime, so the resulting FILETIME has whole-second precision.
		/// </summary>
		private static System.Runtime.InteropServices.ComTypes.FILETIME DateToFileTime(DateTime dteDate)
		{
			System.Runtime.InteropServices.ComTypes.FILETIME File_Time = default(System.Runtime.InteropServices.ComTypes.FILETIME);
			DateToSystemTime(dteDate).GetFileTime(ref File_Time);
			return File_Time;
		}

		/// <summary>
		/// ToUniversalTime treats a date of Unspecified kind as local, so for local or unspecified
		/// input both branches store the same instant; only a date already of Utc kind passes
		/// unchanged into the UTC setter.
		/// </summary>
		internal static void SetFileModifiedDate(string psFilePath, DateTime pdtNewDate, bool pbUseLocalTime)
		{

			if (pbUseLocalTime)
			{
				File.SetLastWriteTime(psFilePath, pdtNewDate);
			}
			else
			{
				File.SetLastWriteTimeUtc(psFilePath, pdtNewDate.ToUniversalTime());
			}
		}

		/// <summary>
		/// Same local/UTC choice as SetFileModifiedDate, applied to the last-access time.
		/// </summary>
		internal static void SetFileAccessedDate(string psFilePath, DateTime pdtNewDate, bool pbUseLocalTime)
		{
			if (pbUseLocalTime)
			{
				File.SetLastAccessTime(psFilePath, pdtNewDate);
			}
			else
			{
				File.SetLastAccessTimeUtc(psFilePath, pdtNewDate.ToUniversalTime());
			}

		}

		/// <summary>
		/// Same local/UTC choice as SetFileModifiedDate, applied to the creation time.
		/// </summary>
		internal static void SetFileCreatedDate(string psFilePath, DateTime pdtNewDate, bool pbUseLocalTime)
		{
			if (pbUseLocalTime)
			{
				File.SetCreationTime(psFilePath, pdtNewDate);
			}
			else
			{
				File.SetCreationTimeUtc(psFilePath, pdtNewDate.ToUniversalTime());
			}
		}

		/// <summary>
		/// A null or empty source or target returns without doing anything and without raising an
		/// error.
		/// </summary>
		internal static void MoveFileW(string psSourcePath, string psTargetPath)
		{

			if (string.IsNullOrEmpty(psSourcePath))
			{
				return;
			}

			if (string.IsNullOrEmpty(psTargetPath))
			{
				return;
			}

			try
			{
				Directory.Move(psSourcePath, psTargetPath);
			}
			catch (Exception ex)
			{
				// Mapping shared by the copy, move, delete and length helpers: code 2 or 3
				// rethrows "53", 53 or 21 rethrows "52", 5 rethrows "70" and 123 rethrows "64";
				// any other code goes to RaiseError.
				switch (Win32CodeFromHR(Marshal.GetHRForException(ex)))
				{
					case 2:
					case 3:
						throw new Exception(53.ToString());
					case 53:
					case 21:
						throw new Exception(52.ToString());
					case 5:
						throw new Exception(70.ToString());
					case 123:
						throw new Exception(64.ToString());
					default:
						// The message and text here are built from the caught exception's HRESULT.
						modErrorHandling.RaiseError(modErrorNumbers.ERR_MOVE_FILE, "MoveFileW (" + Marshal.GetHRForException(ex).ToString() + ")", modErrorHandling.GetSystemErrorText(Marshal.GetHRForException(ex)));
						break;
				}
			}
		}

		/// <summary>
		/// peFileAttribute chooses between File.Delete and Directory.Delete; the non-recursive
		/// Directory.Delete throws when the folder still holds entries.
		/// </summary>
		internal static void DeleteFileW(string psPath, FileAttribute peFileAttribute)
		{

			if (string.IsNullOrEmpty(psPath))
			{
				return;
			}

			try
			{
				if (peFileAttribute == FileAttribute.File)
				{
					File.Delete(psPath);
				}
				else
				{
					Directory.Delete(psPath);
				}
			}
			catch (Exception ex)
			{
				switch (Win32CodeFromHR(Marshal.GetHRForException(ex)))
				{
					case 2:
					case 3:
						throw new Exception(53.ToString());
					case 53:
					case 21:
						throw new Exception(52.ToString());
					case 5:
						throw new Exception(70.ToString());
					case 123:
						throw new Exception(64.ToString());
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_DELETE_FILE, "DeleteFileW (" + Marshal.GetHRForException(ex).ToString() + ")", modErrorHandling.GetSystemErrorText(Marshal.GetHRForException(ex)));
						break;
				}
			}

		}

		/// <summary>
		/// File.Copy is called without overwrite, so an existing destination throws an IOException
		/// that then goes through the code mapping.
		/// </summary>
		internal static void FileCopyW(string psSrcFilePath, string psDestFilePath)
		{
			try
			{
				File.Copy(psSrcFilePath, psDestFilePath);
			}
			catch (Exception ex)
			{
				int lngError = Marshal.GetHRForException(ex);
				switch (Win32CodeFromHR(lngError))
				{
					case 2:
					case 3:
						throw new Exception(53.ToString());
					case 53:
					case 21:
						throw new Exception(52.ToString());
					case 5:
						throw new Exception(70.ToString());
					case 123:
						throw new Exception(64.ToString());
					default:
						// Like the move, delete and length helpers, this passes the caught
						// exception's HRESULT to RaiseError.
						modErrorHandling.RaiseError(modErrorNumbers.ERR_COPY_FILE, "FileCopyW (" + lngError.ToString() + ")", modErrorHandling.GetSystemErrorText(lngError));
						break;
				}

			}
		}

		/// <summary>
		/// Returns the FileInfo length in bytes; if the default branch of the error mapping
		/// returns, the result is 0.
		/// </summary>
		internal static long FileLenW(string psFilePath)
		{
			long lngLen = 0;

			try
			{
				FileInfo objFileInfo = new FileInfo(psFilePath);
				lngLen = objFileInfo.Length;
			}
			catch (Exception ex)
			{
				lngLen = 0;
				switch (Win32CodeFromHR(Marshal.GetHRForException(ex)))
				{
					case 2:
					case 3:
						throw new Exception(53.ToString());
					case 53:
					case 21:
						throw new Exception(52.ToString());
					case 5:
						throw new Exception(70.ToString());
					case 123:
						throw new Exception(64.ToString());
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_LEN_FILE, "FileLenW (" + Marshal.GetHRForException(ex).ToString() + ")", modErrorHandling.GetSystemErrorText(Marshal.GetHRForException(ex)));
						break;
				}

			}
			return lngLen;
		}

		/// <summary>
		/// Returns an empty string when the folder's access control list can be read, otherwise the
		/// exception's message, for use as error detail.
		/// </summary>
		internal static string DirectoryVisible(string path)
		{
			try
			{
				System.IO.Directory.GetAccessControl(path);
				return "";
			}
			catch (UnauthorizedAccessException e)
			{
				return e.Message;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		/// <summary>
		/// Returns whether the path exists as the requested kind; only in RaiseErrorAndStop mode is
		/// a miss also reported, with id 8201 for a folder and 8200 for a file.
		/// </summary>
		internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib, ErrorModeEnum peErrorMode)
		{
			bool CheckIfFileExists = true;

			if (peFileAttrib == FileAttribute.Directory)
			{
				// Regex.IsMatch is unanchored, and both patterns need the literal text [!] in the
				// name, after a character and a colon or after a backslash; matching names only
				// lose trailing backslashes.
				if (Regex.IsMatch(psFileName, ".:\\[!\\].*"))
				{
					psFileName = StripPathSeperatorFromRight(psFileName, "\\");
				}
				else if (Regex.IsMatch(psFileName, "\\\\.*\\.*\\[!\\].*"))
				{
					psFileName = StripPathSeperatorFromRight(psFileName, "\\");
				}
				else
				{
					// Every other name ends up with exactly one trailing backslash, e.g.
					// "C:\data\\" becomes "C:\data\".
					psFileName = StripPathSeperatorFromRight(psFileName, "\\") + "\\";
				}

				if (string.IsNullOrEmpty(psFileName) || psFileName.Trim().Length == 0 || !(Directory.Exists(psFileName)))
				{
					CheckIfFileExists = false;
				}
			}
			else
			{
				if (string.IsNullOrEmpty(psFileName) || psFileName.Trim().Length == 0 || !File.Exists(psFileName))
				{
					CheckIfFileExists = false;
				}
			}

			if (CheckIfFileExists == false && peErrorMode == ErrorModeEnum.RaiseErrorAndStop)
			{
				if (peFileAttrib == FileAttribute.Directory)
				{

					// For a folder, the access error text from DirectoryVisible is appended to the
					// name so the reported message shows why the folder could not be seen.
					string spms = DirectoryVisible(psFileName);
					if (!string.IsNullOrEmpty(spms))
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CheckIfFileExists", psFileName + " Error: " + spms);
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CheckIfFileExists", psFileName);
					}

				}
				else
				{

					modErrorHandling.RaiseError(modErrorNumbers.ERR_FILE_DOES_NOT_EXIST, "CheckIfFileExists", psFileName);
				}
			}

			return CheckIfFileExists;
		}

		/// <summary>
		/// Convenience overload that only tests and never reports a missing path.
		/// </summary>
		internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib = FileAttribute.Normal)
		{
			return CheckIfFileExists(psFileName, peFileAttrib, ErrorModeEnum.IgnoreAndContinue);
		}

		/// <summary>
		/// The caller-available figure from GetDiskFreeSpaceEx, in bytes, is used directly in the
		/// strict comparison; the call's return value is not read, so if the figures stay zero, any
		/// size of zero or more gives false.
		/// </summary>
		internal static bool IsSpaceAvailable(string psDstFolderName, int plFileSizeInBytes)
		{
			bool IsSpaceAvailable = false;
			long ddQuotaFreeSpace = 0;
			long ddNumberOfBytes = 0;
			long ddFreeSpace = 0;
			GetDiskFreeSpaceEx(psDstFolderName, ref ddQuotaFreeSpace, ref ddNumberOfBytes, ref ddFreeSpace);
			IsSpaceAvailable = (long)plFileSizeInBytes < ddQuotaFreeSpace;
			return IsSpaceAvailable;
		}

		/// <summary>
		/// Scans back from the end for the last backslash or colon and returns the text up to and
		/// including that character: "C:\docs\a.txt" gives "C:\docs\". With no separator, or an
		/// empty string, i ends at -1 and "" is returned.
		/// </summary>
		internal static string ExtractFolderPath(string psPath)
		{
			int i = 0;

			i = psPath.Length - 1;
			for (; i >= 0; --i)
			{
				if (psPath.Substring(i, 1) == "\\" || psPath.Substring(i, 1) == ":")
					break;
			}
			return psPath.Substring(0, i + 1);

		}

		/// <summary>
		/// A blank path returns true without creating anything; CreateDirectory builds every
		/// missing level and does nothing for a folder that already exists, and its exceptions
		/// reach the caller.
		/// </summary>
		internal static bool ForceDirectories(string psDirPath)
		{
			string psDirectory = psDirPath.Trim();
			if (string.IsNullOrEmpty(psDirectory))
				return true;

			Directory.CreateDirectory(psDirectory);
			return true;
		}

		/// <summary>
		/// With a unique value of 0, GetTempFileName creates an empty file under a new unique name
		/// in the temp folder, using up to the first three characters of the prefix; if the call
		/// fails, the buffer stays empty and "" is returned.
		/// </summary>
		internal static string CreateTempFile()
		{

			StringBuilder lsNewTempFileName = new StringBuilder(4096);
			GetTempFileName(Path.GetTempPath(), "~gdx", 0, lsNewTempFileName);
			return lsNewTempFileName.ToString().Trim();
		}

		/// <summary>
		/// Defaults to a "dqtemp" subfolder, creates it on first use and returns its path with a
		/// trailing backslash.
		/// </summary>
		internal static string GetWindowsTempFolder(string psNewFolder = "")
		{
			string FunctionReturnValue = string.Empty;
			string lsNewDirPath = Path.GetTempPath();
			if (string.IsNullOrEmpty(psNewFolder))
			{
				psNewFolder = "dqtemp";
			}

			if (lsNewDirPath.Trim().Length != 0)
			{
				lsNewDirPath = Path.Combine(lsNewDirPath, psNewFolder) + "\\";
				if (!(Directory.Exists(lsNewDirPath)))
					Directory.CreateDirectory(lsNewDirPath);
			}

			FunctionReturnValue = lsNewDirPath;
			return FunctionReturnValue;

		}

		internal static string ExtractFileExtension(string psFileName)
		{
			return Path.GetExtension(psFileName);
		}

		/// <summary>
		/// Same as ExtractFileExtension without the leading dot: "report.pdf" gives "pdf" and a
		/// name without an extension gives "".
		/// </summary>
		internal static string ExtractFileExtensionEx(string psFileName)
		{

			string rstrExt = Path.GetExtension(psFileName);

			if ((rstrExt.Length > 0) && (rstrExt.Substring(0, 1) == "."))
			{
				rstrExt = rstrExt.Substring(1);
			}

			return rstrExt;
		}

		internal static string ExtractFileNameWithoutExt(string psPathName)
		{
			return Path.GetFileNameWithoutExtension(psPathName);
		}

		/// <summary>
		/// psPathSeperator is not used; Path.GetFileName splits on both the backslash and the
		/// forward slash.
		/// </summary>
		internal static string ExtractFileName(string psPathName, string psPathSeperator = "\\")
		{
			return Path.GetFileName(psPathName);
		}

		/// <summary>
		/// Removes one character per pass while the string ends with the separator, so "C:\data\\"
		/// becomes "C:\data"; each pass removes only the final character, so the separator is
		/// expected to be a single character.
		/// </summary>
		internal static string StripPathSeperatorFromRight(string psFileName, string psPathSeperator)
		{
			string lsTempStr = string.Empty;

			lsTempStr = psFileName;
			while (lsTempStr.EndsWith(psPathSeperator))
			{
				lsTempStr = lsTempStr.Substring(0, lsTempStr.Length - 1);
			}

			return lsTempStr;
		}

		/// <summary>
		/// Tries to open the file for read/write with no sharing and closes it again right away;
		/// any IOException, including FileNotFoundException for a missing file, counts as locked,
		/// while UnauthorizedAccessException is not caught and reaches the caller.
		/// </summary>
		internal static bool IsFileLocked(System.IO.FileInfo file)
		{
			FileStream stream = null;
			try
			{
				stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException)
			{
				//the file is unavailable because it is:
				//still being written to
				//or being processed by another thread
				//or does not exist (has already been processed)
				return true;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
			//file is not locked
			return false;
		}


	}
}
