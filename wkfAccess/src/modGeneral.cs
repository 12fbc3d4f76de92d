using System;
using System.Globalization;
using WkfHelper;
using Renrato.Workflow.Common;

namespace wkfAccess
{
    /// <summary>
    /// General helpers of the MS Access data provider: SQL literals in the Jet dialect, next IDs
    /// from the key generator table, GUIDs and the log.
    /// </summary>
    internal static class modGeneral
    {
        private const int SMALL_TEXT_LENGTH = 255;
        private const int MAX_KEY_TRIES = 100;

        private static LogHelper.LogWrapper moLogWrapper;

        internal static string GetGUID()
        {
            return Guid.NewGuid().ToString();
        }

        internal static string GetQuotedString(string psQuotedString)
        {
            return GetQuotedString(psQuotedString, false);
        }

        /// <summary>
        /// Doubles the single quotes for a SQL string literal; small text is cut to 255 characters first.
        /// </summary>
        internal static string GetQuotedString(string psQuotedString, bool pbIsSmallText)
        {
            string sNewString = psQuotedString;
            if (pbIsSmallText && sNewString.Length > SMALL_TEXT_LENGTH)
            {
                sNewString = sNewString.Substring(0, SMALL_TEXT_LENGTH);
            }
            return sNewString.Replace("'", "''");
        }

        /// <summary>
        /// An empty text parameter is stored as NULL.
        /// </summary>
        internal static object NullIfEmpty(object poValue)
        {
            string lsValue = (string)poValue;
            return string.IsNullOrEmpty(lsValue) ? null : lsValue;
        }

        internal static string ConvertDateTimeIntoSQLFormat(DateTime pdtSourceDateTime)
        {
            return pdtSourceDateTime.ToString("#MM\\/dd\\/yyyy HH\\:mm\\:ss#", CultureInfo.InvariantCulture);
        }

        internal static string ConvertDateIntoSQLFormat(DateTime pdtSourceDate)
        {
            return pdtSourceDate.ToString("#MM\\/dd\\/yyyy#", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time of day is stored on Jet's zero date, 12/30/1899.
        /// </summary>
        internal static string ConvertTimeIntoSQLFormat(DateTime pdtSourceTime)
        {
            return "#12/30/1899 " + pdtSourceTime.ToString("HH\\:mm\\:ss", CultureInfo.InvariantCulture) + "#";
        }

        /// <summary>
        /// Jet stores True as -1.
        /// </summary>
        internal static string ConvertBoolToSQLFormat(bool pbValue)
        {
            return pbValue ? "-1" : "0";
        }

        /// <summary>
        /// Takes the next key of an entity type code from tblKeyGen: the row's LastAllocatedKey is
        /// moved on by one only where it still holds the value read, so two callers never get the
        /// same key; a lost race reads the counter again.
        /// </summary>
        internal static string GetNextID(IConnection poConn, int plEntityTypeCode)
        {
            CConnection oConn = (CConnection)poConn;
            int iNewKey = 0;
            int iRowsAffected = 0;
            int iTries = 0;

            poConn.StartSession();
            try
            {
                do
                {
                    int iExistingKey = Convert.ToInt32(oConn.ExecuteScalar("SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = ?", "0", plEntityTypeCode));
                    iNewKey = iExistingKey + 1;
                    iRowsAffected = oConn.ExecuteNonQuery("UPDATE tblKeyGen SET LastAllocatedKey = ? WHERE EntityTypeCode = ? AND LastAllocatedKey = ?", iNewKey, plEntityTypeCode, iExistingKey);
                    iTries++;
                }
                while (iRowsAffected == 0 && iTries <= MAX_KEY_TRIES);
            }
            finally
            {
                poConn.EndSession(true);
            }

            if (iRowsAffected == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_WHILE_GENERATING_PRIMARY_KEY, "modGeneral:GetNextID");
            }
            return iNewKey.ToString();
        }

        internal static void Log(LogHelper.LogType peLogType, string psMessage)
        {
            if (moLogWrapper == null)
            {
                moLogWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            }
            moLogWrapper.Log(peLogType, null, null, psMessage);
        }
    }
}
