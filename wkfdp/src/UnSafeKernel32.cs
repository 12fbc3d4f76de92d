/*
 * Declares the ANSI private-profile functions of kernel32.dll that the kernel32 wrappers call.
 * Strings marked VBByRefStr are marshalled as writable ANSI buffers and copied back, which is how
 * the read functions return text into a pre-sized string. Key and value arguments arrive as raw
 * pointers that the caller prepares.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace wkfdp
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's code-access security stack walk on each
    /// call into these functions.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class UnSafekernel32
    {
        [DllImportAttribute("kernel32.dll", EntryPoint = "GetPrivateProfileSectionA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetPrivateProfileSection([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpAppName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpReturnedString, int nSize, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName);

        [DllImportAttribute("kernel32.dll", EntryPoint = "GetPrivateProfileStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetPrivateProfileString([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpApplicationName, System.IntPtr lpKeyName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpDefault, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpReturnedString, int nSize, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName);

        [DllImportAttribute("kernel32.dll", EntryPoint = "WritePrivateProfileStringA", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int WritePrivateProfileString([MarshalAs(UnmanagedType.VBByRefStr)] ref string lpApplicationName, System.IntPtr lpKeyName, System.IntPtr lpString, [MarshalAs(UnmanagedType.VBByRefStr)] ref string lpFileName);
    }
}
