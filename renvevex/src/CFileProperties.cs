/*
 * Wraps one file path and caches what Windows reports about it: its sizes, attributes, three
 * timestamps as OLE automation dates, long and 8.3 names, and the shell's display name, type name
 * and icon. Assigning FullPathName resolves the path and calls Refresh, which fills every cached
 * field from FindFirstFile, GetShortPathName, GetCompressedFileSize and SHGetFileInfo. The
 * attribute and time setters write to disk only when the last Refresh found the file, and then
 * call Refresh again so the getters show what the OS now holds. FormatFileDate and FormatFileSize
 * turn the cached values into display strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace renvevex
{
    /// <summary>
    /// All getters return values cached by the last Refresh, so FullPathName must be assigned
    /// before anything else is meaningful. An instance owns the icon handle in mhIcon.
    /// </summary>
    public class CFileProperties
    {
        /*'======================================================================================================
        '                            ROUTINES DEALING WITH OPERATING SYSTEM API
        '======================================================================================================*/
        //'________________________________STRUCTURES____________________________________
        public struct WIN32_FIND_DATA
        {
            /// <summary>
            /// Field order and types follow the native find-data record, because FindFirstFile
            /// writes into it by reference.
            /// </summary>
            public int dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public int nFileSizeHigh;
            public int nFileSizeLow;
            public int dwReserved0;
            public int dwReserved1;
            /// <summary>
            /// The name buffers are fixed-length. Their getters return the whole buffer, trailing
            /// nulls included, which is why every caller passes them through TrimNull.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PATH)]
            char[] _cFileName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            char[] _cAlternate;
            public string cFileName
            {
                get { return new String(_cFileName); }
                set { _cFileName = value.ToCharArray(); }
            }
            public string cAlternate
            {
                get { return new String(_cAlternate); }
                set { _cAlternate = value.ToCharArray(); }
            }
            /// <summary>
            /// Use this rather than the default constructor. It sizes both char arrays to the
            /// lengths declared in the MarshalAs attributes before the struct is handed to
            /// FindFirstFile.
            /// </summary>
            public static WIN32_FIND_DATA CreateInstance()
            {
                WIN32_FIND_DATA result = new WIN32_FIND_DATA();
                InitStruct(ref result, true);
                return result;
            }

            private static void InitStruct(ref WIN32_FIND_DATA result, bool init)
            {
                result._cFileName = new char[MAX_PATH];
                result._cAlternate = new char[14];
            }
        }

        /// <summary>
        /// Eight 16-bit fields in the native order, so FileTimeToSystemTime can fill it by
        /// reference.
        /// </summary>
        public struct SYSTEMTIME
        {
            // Programmer's note: Windows API uses SYSTEMTIME to store time info but converts
            // it into FILETIME structure when it needs to make calculations.
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;

            /// <summary>
            /// Builds a DateTime from the fields and throws if any field is out of range, for
            /// example a month of 0.
            /// </summary>
            private DateTime GetDateTime()
            {
                return new DateTime((int)wYear, (int)wMonth, (int)wDay, (int)wHour, (int)wMinute, (int)wSecond, (int)wMilliseconds);
            }

            /// <summary>
            /// Copies every field, including the day of week, from the given DateTime. Ticks finer
            /// than a millisecond are dropped.
            /// </summary>
            public void LoadDateTime(DateTime dt)
            {
                wYear = (short)dt.Year;
                wMonth = (short)dt.Month;
                wDayOfWeek = (short)dt.DayOfWeek;
                wDay = (short)dt.Day;
                wHour = (short)dt.Hour;
                wMinute = (short)dt.Minute;
                wSecond = (short)dt.Second;
                wMilliseconds = (short)dt.Millisecond;
            }

            /// <summary>
            /// Loads the local clock. GetSystemTime below loads UTC instead.
            /// </summary>
            public void GetLocalTime()
            {
                LoadDateTime(DateTime.Now);
            }

            public void GetSystemTime()
            {
                LoadDateTime(DateTime.UtcNow);
            }

            // Returns value in 100-nanosecond intervals since January 1, 1601
            public long GetFileTime(ref System.Runtime.InteropServices.ComTypes.FILETIME ft)
            {
                // The DateTime has Unspecified kind, and ToFileTime treats such a value as local
                // time, converting it to UTC before producing the tick count.
                DateTime dt = GetDateTime();
                long lFt = dt.ToFileTime();
                // Splits the 64-bit count into the two 32-bit halves of FILETIME. For example,
                // 0x01D0000012345678 gives low 0x12345678 and high 0x01D00000.
                ft.dwLowDateTime = (int)(lFt & 0xFFFFFFFF);
                ft.dwHighDateTime = (int)(lFt >> 32);
                return lFt;
            }
        }

        /// <summary>
        /// Output record for SHGetFileInfo. Its size is measured with Marshal.SizeOf at the call
        /// site and passed as cbFileInfo.
        /// </summary>
        public struct SHFILEINFO
        {
            public int hIcon;
            public int iIcon;
            public int dwAttributes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PATH)]
            char[] _szDisplayName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            char[] _szTypeName;
            public string szDisplayName
            {
                get { return new String(_szDisplayName); }
                set { _szDisplayName = value.ToCharArray(); }
            }
            public string szTypeName
            {
                get { return new String(_szTypeName); }
                set { _szTypeName = value.ToCharArray(); }
            }
            /// <summary>
            /// Pre-sizes the display-name and type-name buffers to MAX_PATH and 80 characters.
            /// Without this, the arrays are null when the struct is marshalled.
            /// </summary>
            public static SHFILEINFO CreateInstance()
            {
                SHFILEINFO result = new SHFILEINFO();
                InitStruct(ref result, true);
                return result;
            }

            private static void InitStruct(ref SHFILEINFO result, bool init)
            {
                result._szDisplayName = new char[MAX_PATH];
                result._szTypeName = new char[80];
            }
        }

        //'________________________________CONSTANTS_____________________________________
        const int MAX_PATH = 260;
        /// <summary>
        /// FindFirstFile returns this value when nothing matches. Every FindFirstFile result below
        /// is compared against it before FindClose is called.
        /// </summary>
        const int INVALID_HANDLE_VALUE = -1;

        //'See API FILETIME : http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/fs/filetime.asp
        //'See also List File Info : http://support.microsoft.com/support/kb/articles/q158/1/88.asp
        //'FILETIME typedef at MSDN :
        //'    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/fs/filetime.asp
        //'FindFirstFile, FindFirstFileEx at MSDN :
        //'    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/fs/findfirstfileex.asp
        //'FileTimeToLocalFileTime, LocalFileTimeToFileTime at MSDN :
        //'    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/fileio/fs/filetimetolocalfiletime.asp
        //'FileTimeToSystemTime, SystemTimeToFileTime at MSDN:
        //'    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/sysinfo/base/filetimetosystemtime.asp
        //'SHFILEINFO at MSDN:
        //'    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/shellcc/platform/Shell/reference/structures/shfileinfo.asp

        const int FILE_ATTRIBUTE_READONLY = 0x00000001;
        /// <summary>
        /// Bit flags within dwFileAttributes. The attr* properties below test and toggle single
        /// bits of the cached miAttributes.
        /// </summary>
        const int FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        const int FILE_ATTRIBUTE_SYSTEM = 0x00000004;
        const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        const int FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
        const int FILE_ATTRIBUTE_NORMAL = 0x00000080;
        const int FILE_ATTRIBUTE_TEMPORARY = 0x00000100;
        const int FILE_ATTRIBUTE_COMPRESSED = 0x00000800;

        // SHFILEINFO flag constants
        const int SHGFI_ICON = 0x000000100;
        const int SHGFI_DISPLAYNAME = 0x000000200;
        const int SHGFI_TYPENAME = 0x000000400;
        const int SHGFI_ATTRIBUTES = 0x000000800;
        const int SHGFI_ICONLOCATION = 0x000001000;
        const int SHGFI_EXETYPE = 0x000002000;
        const int SHGFI_SYSICONINDEX = 0x000004000;
        const int SHGFI_LINKOVERLAY = 0x000008000;
        const int SHGFI_SELECTED = 0x000010000;
        const int SHGFI_LARGEICON = 0x000000000;  // 'Large icon.
        const int SHGFI_SMALLICON = 0x000000001;  // 'Small icon
        const int SHGFI_OPENICON = 0x000000002;   // 'Open icon
        const int SHGFI_SHELLICONSIZE = 0x000000004;  // 'Shell size icon
        const int SHGFI_PIDL = 0x000000008;          // 'pszPath is a pidl
        const int SHGFI_USEFILEATTRIBUTES = 0x000000010;  // 'Use passed dwFileAttribute

        // File share modes
        const int FILE_SHARE_READ = 0x00000001;
        const int FILE_SHARE_WRITE = 0x00000002;

        // File access modes
        const int GENERIC_WRITE = 0x40000000;

        // File creation modes
        const int OPEN_EXISTING = 3;

        // File attribute/flag constants
        const int FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        //'Now declare the global variables used herein
        int mhIcon;
        /// <summary>
        /// Set true by a successful Refresh and false by a failed one. It gates SetAttr and
        /// SetTime.
        /// </summary>
        bool mbFileExists;
        /// <summary>
        /// Only ever set to true, by a successful Refresh. A later failed Refresh leaves it
        /// unchanged.
        /// </summary>
        bool mbPathExists;
        /// <summary>
        /// Low 32 bits of the size as a signed int. The full size is FileSizeHigh * 2^32 + the
        /// unsigned low word; a 5 GB file gives high 1 and low 1,073,741,824.
        /// </summary>
        int miFileSize;
        int miFileSizeHigh;
        /// <summary>
        /// Same split as the plain size, taken from GetCompressedFileSize's return value (low word)
        /// and its by-reference high word.
        /// </summary>
        int miCompFileSize;
        int miCompFileSizeHigh;
        int miAttributes;
        /// <summary>
        /// The three times are OLE automation dates in local time, produced by FileTimeToDouble,
        /// with seconds precision.
        /// </summary>
        double mtmCreation;
        double mtmAccess;
        double mtmWrite;

        // static declarations needed herein
        [DllImport("kernel32.dll", EntryPoint = "GetFullPathNameA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetFullPathName([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName, int nBufferLength, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpBuffer, ref int lpFilePart);

        /// <summary>
        /// The A entry points take ANSI strings. VBByRefStr marshals each string by reference, so
        /// text the API writes into a pre-filled buffer string comes back in that managed string.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetShortPathNameA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpszLongPath, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpszShortPath, int nBufferLength);

        /// <summary>
        /// Returns a search handle, or INVALID_HANDLE_VALUE when no match exists. Every successful
        /// call must be paired with FindClose.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FindFirstFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FindFirstFile([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName, ref WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FindClose(int hFindFile);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FileTimeToLocalFileTime(ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime, ref System.Runtime.InteropServices.ComTypes.FILETIME lpLocalFileTime);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int FileTimeToSystemTime(ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime, ref SYSTEMTIME lpSystemTime);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int LocalFileTimeToFileTime(ref System.Runtime.InteropServices.ComTypes.FILETIME lpLocalFileTime, ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int SystemTimeToFileTime(ref SYSTEMTIME lpSystemTime, ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime);

        /// <summary>
        /// Returns the low 32 bits of the on-disk size and writes the high 32 bits into
        /// lpFileSizeHigh.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetCompressedFileSizeA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetCompressedFileSize([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName, ref int lpFileSizeHigh);

        /// <summary>
        /// Frees the icon handle that SHGetFileInfo returns with SHGFI_ICON. Refresh calls it
        /// before overwriting mhIcon.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int DestroyIcon(int hIcon);

        [DllImport("kernel32.dll", EntryPoint = "CreateFileA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int CreateFile([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName, int dwDesiredAccess, int dwShareMode, IntPtr lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, int hTemplateFile);

        [DllImport("kernel32.dll", EntryPoint = "SetFileAttributesA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int SetFileAttributes([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName, int dwFileAttributes);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int SetFileTime(int hFile, IntPtr lpCreationTime, IntPtr lpLastAccessTime, IntPtr lpLastWriteTime);

        [DllImport("kernel32.dll", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int CloseHandle(int hObject);
        /// <summary>
        /// Fills the referenced SHFILEINFO according to the uFlags bits. With SHGFI_ICON the caller
        /// receives an icon handle it then owns.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetFileInfo(string pszPath, int dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, int uFlags);

        /// <summary>
        /// Resolved full path of the file. FullPathName sets it, and Refresh rebuilds it from the
        /// properly cased directory plus the on-disk name.
        /// </summary>
        string msPathName = string.Empty;
        string msName = string.Empty;
        string msPath = string.Empty;
        string msExtension = string.Empty;
        string msDisplayName = string.Empty;
        string msTypeName = string.Empty;
        string msPathNameShort = string.Empty;
        string msNameShort = string.Empty;
        string msPathShort = string.Empty;

        //'======================================================================================================
        //'                                 Safe Control File Manipulation Routines
        //'======================================================================================================

        //'The main file path: full name path (may be a partial path, if so, is just a prefix and custom file name given by FileName).
        public string FullPathName
        {
            get { return msPathName; }
            // Resolves a relative or partial path against the current directory through
            // GetFullPathName, then refreshes everything. When the API returns 0, meaning failure,
            // the previous path and cached values stay as they were.
            set
            {
                int iStartS = 0;
                // A MAX_PATH-long string of spaces acts as the output buffer, which the API
                // overwrites through VBByRefStr.
                string sBuffer = new String(' ', MAX_PATH);
                string x = value;
                // The return value is the number of characters written, not counting the
                // terminator. That is why only that many characters are kept below.
                int iRet = GetFullPathName(ref x, sBuffer.Length, ref sBuffer, ref iStartS);
                value = x;
                if (iRet != 0 && iRet < sBuffer.Length)
                {
                    msPathName = sBuffer.Substring(0, iRet);
                    Refresh();
                }
            }
        }

        //'Just the file name and extension of the file name.
        public string FileName { get { return msName; } }

        //'Just the directory path of the file name.
        public string FilePath { get { return msPath; } }

        //'Just the extension of the file name.
        public string FileExtension { get { return msExtension; } }

        //'The full 8.3 path referred to by ShortName.
        public string ShortPathName { get { return msPathNameShort; } }

        //'The 8.3 filename of the file (can be a custom filename given to an Extender file object, see FileName above).
        public string ShortName { get { return msNameShort; } }

        //'The 8.3 directory path of the file (as retrieved by GetShortPathName from the known long file path.
        public string ShortPath { get { return msPathShort; } }

        //'Ready returns the display name for the file (in the current display language on the system).
        public string DisplayName { get { return msDisplayName; } }

        //'Ready returns the type-name of file as specified in registry representing the file's type.
        public string TypeName { get { return msTypeName; } }

        //'Indicates whether the short FullPathName actually exists (file must exist).
        public bool FileExists { get { return mbFileExists; } }

        //'Defaults to mbFileExists if no FullPath is given with file name (case that the file doesn't exist).
        public bool PathExists { get { return mbPathExists; } }

        //'Ready gets the file size in bytes (less than 2^32).
        public int FileSize { get { return miFileSize; } }

        //'Ready gets the high-order bytes of file size (if size is 2^32 bytes or more).
        public int FileSizeHigh { get { return miFileSizeHigh; } }

        //'Ready gets the compressed file size in bytes (less than 2^32).
        public int CompressedFileSize { get { return miCompFileSize; } }

        //'Ready gets the high-order bytes for compressed file size.
        public int CompressedFileSizeHigh { get { return miCompFileSizeHigh; } }

        //'Gets and sets the creation time of the file ICLWriteProperty1 always immediately refreshes file properties.
        public double CreationTime
        {
            get { return mtmCreation; }
            // Writes the time through SetTime and re-reads it with Refresh. When the file was not
            // found at the last Refresh, nothing is written and the cached value stays.
            set
            {
                if (SetTime(value, FileTimes.ftCreationTime))
                {
                    Refresh();
                }
            }
        }

        //'Ready gets and sets the last access time for the file, LastAccess = Now updates file's last access date ICLWriteProperty1
        //'This proc automatically refreshes file properties following a new value.
        public double LastAccessTime
        {
            get { return mtmAccess; }
            set
            {
                if (SetTime(value, FileTimes.ftLastAccessTime))
                {
                    Refresh();
                }
            }
        }

        //'Ready gets and sets the last time file was modified, Dates: [Universally-adjusted],.ModifyTime = Now
        public double ModifyTime
        {
            get { return mtmWrite; }
            set
            {
                if (SetTime(value, FileTimes.ftLastWriteTime))
                {
                    Refresh();
                }
            }
        }

        //'***Get/Set whole file attribute property: These attributes may all be set using specific file attributes:
        //'These file status/attribute constants are named andare defined at the top of form for reference code.
        //'Bit values currently supported herein: Qfile.Attributes = 32 ==> Makes file an archive file
        public int Attributes
        {
            get { return miAttributes; }
            // Writes the whole attribute word through SetAttr, then re-reads it so the getter
            // reflects what the file system accepted.
            set
            {
                // Assigning the current value makes no API call and no refresh.
                if (value != miAttributes)
                {
                    if (SetAttr(value))
                    {
                        Refresh();
                    }
                }
            }
        }

        //'Attribute whether ReadOnly: Test and set flag to true to make this read-only (there are more than one way to set them all):
        public bool attrReadOnly
        {
            get { return (miAttributes & FILE_ATTRIBUTE_READONLY) != 0; }
            set
            {
                // Starts from the cached attributes and changes one bit. For example, with
                // miAttributes 0x20 (archive), setting true gives 0x21, and clearing from 0x21
                // gives 0x20 again. The result goes through Attributes, so it is written and
                // refreshed.
                int iNewAttr = 0;
                if (value == true)
                {
                    iNewAttr = miAttributes | FILE_ATTRIBUTE_READONLY;
                }
                else
                {
                    iNewAttr = miAttributes & ~FILE_ATTRIBUTE_READONLY;
                }
                Attributes = iNewAttr;
            }
        }



        /// <summary>
        /// Same pattern as attrReadOnly, applied to the hidden bit 0x02.
        /// </summary>
        public bool attrHidden
        {
            get { return (miAttributes & FILE_ATTRIBUTE_HIDDEN) != 0; }
            set
            {
                int iNewAttr = 0;
                if (value == true)
                {
                    iNewAttr = miAttributes | FILE_ATTRIBUTE_HIDDEN;
                }
                else
                {
                    iNewAttr = miAttributes & ~FILE_ATTRIBUTE_HIDDEN;
                }
                Attributes = iNewAttr;
            }
        }

        public bool attrSystem
        {
            get { return (miAttributes & FILE_ATTRIBUTE_SYSTEM) != 0; }
            set
            {
                int iNewAttr = 0;
                if (value == true)
                {
                    iNewAttr = miAttributes | FILE_ATTRIBUTE_SYSTEM;
                }
                else
                {
                    iNewAttr = miAttributes & ~FILE_ATTRIBUTE_SYSTEM;
                }
                Attributes = iNewAttr;
            }
        }

        public bool attrArchive
        {
            get { return (miAttributes & FILE_ATTRIBUTE_ARCHIVE) != 0; }
            set
            {
                int iNewAttr = 0;
                if (value == true)
                {
                    iNewAttr = miAttributes | FILE_ATTRIBUTE_ARCHIVE;
                }
                else
                {
                    iNewAttr = miAttributes & ~FILE_ATTRIBUTE_ARCHIVE;
                }
                Attributes = iNewAttr;
            }
        }

        public bool attrTemporary
        {
            get { return (miAttributes & FILE_ATTRIBUTE_TEMPORARY) != 0; }
            set
            {
            }
        }

        public bool attrCompressed
        {
            get { return (miAttributes & FILE_ATTRIBUTE_COMPRESSED) != 0; }
            set
            {
            }
        }

        /// <summary>
        /// Icon handle from the last Refresh. It stays owned by this object and is destroyed by the
        /// next Refresh that finds the file, or when the object is finalized.
        /// </summary>
        public int hIcon
        {
            get { return mhIcon; }
        }

        ~CFileProperties()
        {
            if (mhIcon != 0)
            {
                DestroyIcon(mhIcon);
                mhIcon = 0;
            }
        }

        //'======================================================================================================
        //'                                    Public Control Interface Methods
        //'======================================================================================================

        //'Refreshes all file properties.
        public void Refresh()
        {
            // The find-data and shell-info records must be pre-sized through CreateInstance before
            // the API calls below fill them.
            WIN32_FIND_DATA WFD = WIN32_FIND_DATA.CreateInstance();
            string sBufferS = string.Empty;
            int iRet = 0;              //'Result of API call: string buffer length.
            SHFILEINFO SHFI = SHFILEINFO.CreateInstance();
            // Finding the file both tests that it exists and returns its size, attributes, times
            // and exact on-disk name in one call.
            int hFile = FindFirstFile(ref msPathName, ref WFD);
            if (hFile != INVALID_HANDLE_VALUE)
            {
                // Only the single record is needed, so the search handle is closed immediately.
                FindClose(hFile);
                mbFileExists = true;
                mbPathExists = true;
                // Low and high halves are stored separately, exactly as the API returned them.
                miFileSize = WFD.nFileSizeLow;
                miFileSizeHigh = WFD.nFileSizeHigh;
                miAttributes = WFD.dwFileAttributes;
                mtmCreation = FileTimeToDouble(WFD.ftCreationTime);    // Only a double can store date-time values like this in VBA.
                mtmAccess = FileTimeToDouble(WFD.ftLastAccessTime);
                mtmWrite = FileTimeToDouble(WFD.ftLastWriteTime);
                // The API returns the name with its on-disk capitalisation, so a path typed in a
                // different case ends up with the stored case.
                msName = TrimNull(WFD.cFileName);
                // Scans backwards for the last backslash. The directory part, including that
                // backslash, is passed to ProperCasePath.
                for (int i = msPathName.Length; i >= 1; i -= 1)
                {
                      // 'Get just the path part therein
                    if (msPathName.Substring(i - 1, 1) == "\\")
                    {
                        // For example, "c:\data\report.txt" yields "c:\data\", which
                        // ProperCasePath turns into "C:\Data". The check below then appends the
                        // backslash back.
                        msPath = ProperCasePath(msPathName.Substring(0, i)); //'Get proper drive letter path
                        // 'Small bug for folders in root dir (adding second slash):
                        if (msPath.EndsWith("\\"))
                        {
                            // A drive root such as "C:\" already ends with a backslash, so nothing
                            // is added.
                            break;
                        }
                        else
                        {
                            msPath = msPath + "\\";
                            break;
                        }
                    }
                }
                // The full path is rebuilt from the cased directory and the on-disk name. Later
                // calls in this method and the setters use this rebuilt form.
                msPathName = msPath + msName;
                // Names without a dot get an empty extension. Otherwise the text after the last
                // dot is kept.
                if (msName.IndexOf('.') >= 0)
                {
                    for (int i = msName.Length; i >= 1; i -= 1)
                    {   // 'Get extension of file name                        
                        if (msName.Substring(i - 1, 1) == ".")
                        {
                            // The index i is 1-based and points at the dot, so Substring(i)
                            // excludes the dot. "archive.tar.gz" gives "gz".
                            msExtension = msName.Substring(i);               // 'Everything to end of file name is extension
                            break;
                        }
                    }
                }
                else
                {
                    msExtension = string.Empty;
                }

                // The first character being null means the API returned no alternate name. This is
                // the case when the long name already fits 8.3, and the uppercase long name is
                // used instead.
                if (WFD.cAlternate.IndexOf("\0") + 1 == 1)
                {
                    // 'Empty alternate from API call: Then short-name manually derived here is just name.
                    msNameShort = msName.ToUpper();
                }
                else
                {
                    msNameShort = TrimNull(WFD.cAlternate); //True short name
                }
                // A fresh buffer of spaces is needed for each call, because the API writes into
                // this string through VBByRefStr.
                sBufferS = new String(' ', MAX_PATH);
                // On success, the return value is the short path's length. On failure it is 0, and
                // the previous short-path values are kept.
                iRet = GetShortPathName(ref msPathName, ref sBufferS, sBufferS.Length);
                if (iRet != 0)
                {
                    msPathNameShort = sBufferS.Substring(0, iRet);
                    // The short directory is the short full path minus the short name's length.
                    // For example, "C:\PROGRA~1\APP.EXE" minus "APP.EXE" gives "C:\PROGRA~1\".
                    msPathShort = msPathNameShort.Substring(0, msPathNameShort.Length - msNameShort.Length);
                }
                // The return value is the low word, and the high word is written straight into its
                // field through the ref argument.
                miCompFileSize = GetCompressedFileSize(ref msPathName, ref miCompFileSizeHigh);
                // Each refresh obtains a new icon handle, so the previous one is destroyed first
                // to avoid leaking a handle per refresh.
                if (mhIcon != 0)
                {
                    DestroyIcon(mhIcon);
                    mhIcon = 0;
                }
                // Asks for the display name, the type name and the icon in one call. The return
                // value is not checked; the fields read below are whatever the struct holds
                // afterwards.
                iRet = SHGetFileInfo(msPathName, 0, ref SHFI, Marshal.SizeOf(SHFI),
                                      SHGFI_DISPLAYNAME | SHGFI_TYPENAME | SHGFI_ICON);
                msDisplayName = TrimNull(SHFI.szDisplayName);
                msTypeName = TrimNull(SHFI.szTypeName);
                mhIcon = SHFI.hIcon;
                // When the shell supplies a name but no type, a type is derived from the
                // extension. "txt" gives "TXT File", and an empty extension gives "File" after the
                // Trim.
                if (!string.IsNullOrEmpty(msDisplayName) && ((msTypeName ?? string.Empty).Trim().Length == 0))
                {
                    msTypeName = (msExtension.ToUpper() + " File").Trim(); // 'Check that this is not just a file name
                    return;
                }
            }
            else
            {
                // Only the existence flag changes. Every other cached field keeps the values from
                // the last successful refresh.
                mbFileExists = false;
            }
        }

        //'Format date into short-date/time string format Windows uses.
        public string FormatFileDate(double dt, bool NoTime)
        {
            string sRetS = string.Empty;
            // Both branches use the current culture's long date pattern "D"; the time, added
            // unless NoTime is true, uses the long time pattern "T".
            if (!NoTime)
            {
                // The value is an OLE automation date. For example, 36526.5 is noon on 1 January
                // 2000.
                sRetS = DateTime.FromOADate(dt).ToString("D") + " " + DateTime.FromOADate(dt).ToString("T");
            }
            else
            {
                sRetS = DateTime.FromOADate(dt).ToString("D");
            }
            return sRetS;
        }

        //'Format file size (up to 2^32=4 GB).
        public string FormatFileSize(int Size)
        {
            string sRetS = string.Empty;
            // Sizes below 1 KB, including negative values, are shown as bytes only, with thousands
            // separators.
            if (Size < 1024)
            {
                sRetS = Size.ToString("#,##0") + " bytes";
            }
            else
            {
                // The integer quotient picks the unit and the number of decimals, so about three
                // significant digits are shown. For example, 5000 bytes gives 5000/1024 = 4, so
                // the result is "4.88KB (5,000 bytes)", and 150,000 bytes gives "146KB (150,000
                // bytes)".
                if (Size / 1024 < 10)
                {
                    sRetS = (Size / 1024.0).ToString("0.00") + "KB";
                }
                else if (Size / 1024 < 100)
                {
                    sRetS = (Size / 1024.0).ToString("0.0") + "KB";
                }
                else if (Size / 1024 < 1000)
                {
                    sRetS = (Size / 1024.0).ToString("0") + "KB";
                }
                else if (Size / 1024 < 10000)
                {
                    // From 1,000 KB upwards the unit switches to MB. For example, 3,000,000 bytes
                    // gives "2.86MB (3,000,000 bytes)".
                    sRetS = (Size / (1024.0 * 1024.0)).ToString("0.00") + "MB";
                }
                else if (Size / 1024 < 100000)
                {
                    sRetS = (Size / (1024.0 * 1024.0)).ToString("0.0") + "MB";
                }
                else if (Size / 1024 < 1000000)
                {
                    sRetS = (Size / (1024.0 * 1024.0)).ToString("0") + "MB";
                }
                else if (Size / 1024 < 10000000)
                {
                    // An int holds at most about 2 GB, so this is the last range this parameter
                    // can reach.
                    sRetS = (Size / (1024.0 * 1024.0 * 1024.0)).ToString("0.00") + "GB";
                }
                // Every size of 1 KB or more is followed by the exact byte count in brackets.
                sRetS = sRetS + " (" + Size.ToString("#,##0") + " bytes)";
            }
            return sRetS;
        }

        //'======================================================================================================
        //'                                      PRIVATE CONTROL METHODS   (Private Helper Functions)
        //'======================================================================================================

        System.Runtime.InteropServices.ComTypes.FILETIME DoubleToFileTime(double ftDbl, bool Universalize = true)
        {
            System.Runtime.InteropServices.ComTypes.FILETIME ft = new System.Runtime.InteropServices.ComTypes.FILETIME();
            System.Runtime.InteropServices.ComTypes.FILETIME ftLoc = new System.Runtime.InteropServices.ComTypes.FILETIME();
            SYSTEMTIME SysTime = new SYSTEMTIME();
            SysTime.wYear = (short)DateTime.FromOADate(ftDbl).Year;
            SysTime.wMonth = (short)DateTime.FromOADate(ftDbl).Month;
            SysTime.wDay = (short)DateTime.FromOADate(ftDbl).Day;
            SysTime.wDayOfWeek = (short)DateTime.FromOADate(ftDbl).DayOfWeek;
            SysTime.wHour = (short)DateTime.FromOADate(ftDbl).Hour;
            SysTime.wMinute = (short)DateTime.FromOADate(ftDbl).Minute;
            SysTime.wSecond = (short)DateTime.FromOADate(ftDbl).Second;
            SysTime.GetFileTime(ref ft);
            if (Universalize)
            {
                LocalFileTimeToFileTime(ref ft, ref ftLoc);
            }
            else
            {
                ftLoc = ft;
            }
            return ftLoc;
        }

        //'Convert FILETIME to Double:
        double FileTimeToDouble(System.Runtime.InteropServices.ComTypes.FILETIME ftUTC, bool Localize = true)
        {
            // Converts a file time to an OLE automation date. The value is shifted to local time
            // when Localize is true, split into calendar fields, and rebuilt as a DateTime.
            System.Runtime.InteropServices.ComTypes.FILETIME ftRet = new System.Runtime.InteropServices.ComTypes.FILETIME();
            SYSTEMTIME st = new SYSTEMTIME();
            if (Localize)
            {
                // Converts the UTC time stored by the file system into the machine's local time
                // zone.
                FileTimeToLocalFileTime(ref ftUTC, ref ftRet);
            }
            else
            {
                ftRet = ftUTC;
            }
            // Breaks the 64-bit tick count into year, month, day and so on, written into st by
            // reference.
            FileTimeToSystemTime(ref ftRet, ref st);
            // Milliseconds are not passed on, so the result has one-second precision. ToOADate
            // counts days since 30 December 1899, with the time of day as the fraction.
            return (new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond).ToOADate());
        }

        bool SetAttr(int piNewAttr)
        {
            bool bRetB = false;
            // Nothing is written when the last Refresh did not find the file, and false is
            // returned. SetFileAttributes signals success with a nonzero result.
            if (mbFileExists)
            {
                bRetB = (SetFileAttributes(ref msPathName, piNewAttr) != 0);
            }
            return bRetB;
        }

        //'Write Time to File (main worker routine here)
        enum FileTimes
        {
            /// <summary>
            /// Selects which of the three timestamps SetTime writes.
            /// </summary>
            ftCreationTime,
            ftLastAccessTime,
            ftLastWriteTime
        }
        /// <summary>
        /// Returns false only when the last Refresh did not find the file. In every other case it
        /// returns true, and IO errors from System.IO.File propagate as exceptions.
        /// </summary>
        bool SetTime(double pdNewTime, FileTimes peWhichTime)
        {
            if (!mbFileExists)
            {
                return false;
            }
            switch (peWhichTime)
            {
                case FileTimes.ftCreationTime:
                    {
                        // The value is converted from an OLE automation date to a DateTime of
                        // Unspecified kind. The System.IO.File setters interpret such a value as
                        // local time, matching the local values the getters return.
                        System.IO.File.SetCreationTime(msPathName, DateTime.FromOADate(pdNewTime));
                        break;
                    }

                case FileTimes.ftLastAccessTime:
                    {
                        System.IO.File.SetLastAccessTime(msPathName, DateTime.FromOADate(pdNewTime));
                        break;
                    }

                case FileTimes.ftLastWriteTime:
                    {
                        System.IO.File.SetLastWriteTime(msPathName, DateTime.FromOADate(pdNewTime));
                        break;
                    }
            }

            return true;
        }


        //'Generic method for getting the proper long-proper-cased version of a file or path name...
        //'(Either one)
        string ProperCasePath(string psPathIn)
        {
            // Builds the on-disk capitalisation of a directory path by recursing from the drive or
            // server root outwards. For example, "c:\data\sub" gives "C:\Data\Sub". The result is
            // an empty string when a component cannot be found or is not a directory.
            string sRet = string.Empty;
            int hFile = 0;
            WIN32_FIND_DATA DirInfo = WIN32_FIND_DATA.CreateInstance();
            string sAPath = string.Empty;
            int iRetP = 0;
            // A trailing backslash is removed, so the last component can be looked up by name. A
            // drive root such as "c:\" is instead returned uppercased at once.
            if (psPathIn.EndsWith("\\"))
            {
                if (!psPathIn.EndsWith(":\\"))
                {
                    psPathIn = psPathIn.Substring(0, psPathIn.Length - 1);
                }
                else
                {
                    sRet = psPathIn.ToUpper();  //'Simple drive letter is already as proper as is possible
                    return sRet;
                }
            }
            // A path starting with two backslashes is a UNC path. A path with only the server and
            // share parts, such as "\\server\share", is returned unchanged, which also ends the
            // recursion for UNC paths.
            if (psPathIn.IndexOf("\\\\") == 0)
            {
                //'must be a server path, ensure it is not just. psPathIn = "\\" again after reassignment.
                iRetP = psPathIn.IndexOf("\\", 2);
                // Searching starts at index 2, past the leading pair, to find the backslash after
                // the server name.
                if (iRetP > 0)
                {
                    if (psPathIn.IndexOf("\\", iRetP + 1) < 0)
                    {
                        //'This is a server path that must not be propercased any further at this point
                        sRet = psPathIn;
                        return sRet;
                    }
                }
            }
            // 'Note: Don't get hung up on the debugging: This recursive algorithm will not overly
            // 'digress (for a real filename string, which ComDlg32 provides us anyway)

            if (psPathIn.IndexOf('\\') >= 0)
            {
                // Works backwards to the last backslash, which splits the path into a parent and a
                // final component.
                iRetP = psPathIn.Length; //'Process from end of string backwards
                for (; iRetP >= 1; iRetP -= 1)
                {
                    if (psPathIn.Substring(iRetP - 1, 1) == "\\") //'Break: 1st \ found working backwards
                    {
                        // The recursion handles the parent first. For "c:\data" the parent "c:"
                        // has no backslash and comes back as "C:", then becomes "C:\".
                        sAPath = ProperCasePath(psPathIn.Substring(0, iRetP - 1)) + "\\";
                        // FindFirstFile on the full path returns the final component with its
                        // stored capitalisation. For example, "data" becomes "Data".
                        hFile = FindFirstFile(ref psPathIn, ref DirInfo);
                        if (hFile == INVALID_HANDLE_VALUE)
                        {
                            break;
                        }
                        FindClose(hFile);
                        // Only directories are accepted here. A file or a failed lookup ends the
                        // loop with sRet still empty.
                        if ((DirInfo.dwFileAttributes & FILE_ATTRIBUTE_DIRECTORY) == 0) //'Must be only since '\\' detected above
                        {
                            break;
                        }
                        sRet = sAPath + TrimNull(DirInfo.cFileName); //'Should always be directory
                        break;
                    }
                }
            }
            else
            {
                //'This is just a drive-letter, and is as proper cased a string as we can ask for..
                sRet = psPathIn.ToUpper(); //'Drive letter (or at least the current directory drive letter)
            }
            // When the path has no backslash at all, as with a bare drive such as "c:", the
            // uppercased input is returned, giving "C:".
            return sRet;
        }

        //'File system functions filling buffers with null-padded strings terminated with single null unicode char
        string TrimNull(string psStrIn)
        {
            // Cuts an API buffer at its first null character. "abc\0\0" gives "abc".
            string sRet = string.Empty;
            // iRetP is the 1-based position of the first null, or 0 when the string has none.
            int iRetP = psStrIn.IndexOf("\0") + 1;
            if (iRetP > 1)
            {
                sRet = psStrIn.Substring(0, iRetP - 1);
            }
            else if (iRetP == 1)
            {
                // A buffer whose first character is null produces null, not an empty string, so
                // callers receive null for an empty API field.
                sRet = null;
            }
            else if (iRetP == 0)
            {
                // With no null present the whole string is kept, with surrounding whitespace
                // removed, for example the space padding of a buffer string.
                sRet = psStrIn.Trim();
            }
            return sRet;
        }
    }
}
