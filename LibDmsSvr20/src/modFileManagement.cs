using System.Text;

namespace LibDmsSvr20
{
    internal static class modFileManagement
    {
        // the characters a Windows file name may not hold, whatever system the service runs on
        private const string INVALID_FILENAME_CHARS = "\\/:*?\"<>|";

        /// <summary>
        /// Makes a text usable as a file name: each character a file name may not hold (control
        /// characters and \ / : * ? " &lt; &gt; |) becomes "_".
        /// </summary>
        internal static string EscapeInvalidPathCharacters(string psText)
        {
            StringBuilder sbName = new StringBuilder(psText);
            for (int i = 0; i < sbName.Length; i++)
            {
                if (sbName[i] < ' ' || INVALID_FILENAME_CHARS.IndexOf(sbName[i]) >= 0)
                {
                    sbName[i] = '_';
                }
            }
            return sbName.ToString();
        }
    }
}
