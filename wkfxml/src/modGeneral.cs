/*
 * Provides string helpers for writing values into XML. They generate a GUID string, escape text
 * and build date, time and date-time text wrapped in # marks. The date-time formats escape their
 * slashes and colons, so these separators appear literally whatever the current culture's
 * separators are.
 */
using Renrato.Workflow.Common;
using System;

namespace wkfxml
{
    internal static class modGeneral
    {
        #region Private Constant Variables

        private const int LOCALE_SDECIMAL = 14;
        private const int LOCALE_STHOUSAND = 15;

        #endregion Private Constant Variables

        #region Mandatory Functions

        internal static string GetGUID()
        {
            return Guid.NewGuid().ToString();
        }

        internal static string GetQuotedString(string psQuotedString)
        {
            return GetQuotedString(psQuotedString, false);
        }

        internal static string GetQuotedString(string psQuotedString, bool pbIsSmallText)
        {
            // A non-empty string made only of whitespace returns empty, while other strings go on
            // to escaping.
            if (!String.IsNullOrEmpty(psQuotedString) && psQuotedString.Trim().Length == 0)
            {
                return String.Empty;
            }
            // The ampersand is replaced first, so the entities added afterwards are not escaped a
            // second time. Double quotes are not escaped.
            String sNewString = psQuotedString.Replace("&", "&amp;");
            sNewString = sNewString.Replace("'", "&apos;");
            sNewString = sNewString.Replace(">", "&gt;");
            sNewString = sNewString.Replace("<", "&lt;");
            // For small text the escaped result is cut to 255 characters, which can split an
            // entity at the cut.
            if (pbIsSmallText && sNewString.Length > 255)
            {
                sNewString = sNewString.Substring(0, Math.Min(255, sNewString.Length));
            }
            // A trailing double quote is dropped when the character before it is not also a quote,
            // so `ab"` becomes `ab` but `a""` is kept.
            if (sNewString.EndsWith("\"") && sNewString.Substring(sNewString.Length - 2, Math.Min(1, 2)) != "\"")
            {
                sNewString = sNewString.Substring(0, Math.Min(sNewString.Length - 1, sNewString.Length));
            }
            return sNewString;
        }

        internal static string ConvertDateIntoXMLFormat(DateTime pdtSourceDate)
        {
            String sXMLDate = String.Empty;
            // Produces two digits for month and day and four for the year, with a space before and
            // after the # marks.
            String sSourceDate = pdtSourceDate.ToString(" #MM\\/dd\\/yyyy# ");
            if (sSourceDate.Trim().Length != 0)
            {
                sXMLDate = sSourceDate;
            }
            return sXMLDate;
        }

        internal static string ConvertTimeIntoXMLFormat(DateTime pdtSourceTime)
        {
            // The 24-hour time follows a fixed date part inside the # marks, so only the time of
            // pdtSourceTime is kept.
            String sXMLTime = "#12/30/1899 " + pdtSourceTime.ToString("HH\\:mm\\:ss") + "#";
            if (!String.IsNullOrEmpty(sXMLTime) && sXMLTime.Trim().Length == 0)
            {
                sXMLTime = "";
            }
            return sXMLTime;
        }

        #endregion Mandatory Functions

        internal static string ConvertDateTimeIntoXMLFormat(DateTime pdtSourceDateTime)
        {
            // Uses the same spaced # layout as the date helper, with a 24-hour time after the
            // date.
            String sXMLDteTime = pdtSourceDateTime.ToString(" #MM\\/dd\\/yyyy HH\\:mm\\:ss# ");
            if ((string.IsNullOrEmpty(sXMLDteTime)) && sXMLDteTime.Trim().Length == 0)
            {
                sXMLDteTime = "";
            }
            return sXMLDteTime;
        }
    }
}
