using System.IO;

namespace LibDmsSvr20
{
    internal static class basFileManagement
    {
        internal static string ExtractFileNameWithoutExt(string psPathName)
        {
            return Path.GetFileNameWithoutExtension(psPathName);
        }

        /// <summary>
        /// Removes the separator from the right while the string ends with it: "C:\data\\" becomes
        /// "C:\data".
        /// </summary>
        internal static string StripPathSeperatorFromRight(string psFileName, string psPathSeperator)
        {
            string lsTempStr = psFileName;
            while (lsTempStr.EndsWith(psPathSeperator))
            {
                lsTempStr = lsTempStr.Substring(0, lsTempStr.Length - 1);
            }
            return lsTempStr;
        }
    }
}
