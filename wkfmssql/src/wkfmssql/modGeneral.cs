using System;
using System.Globalization;
using Renrato.Workflow.Common;
using WkfHelper;

namespace wkfmssql
{
    /// <summary>
    /// General helpers of the SQL Server data provider: SQL literals in the SQL Server dialect,
    /// next IDs from the key generator table, GUIDs and the log.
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
            string lsNewString = psQuotedString;
            if (pbIsSmallText && lsNewString.Length > SMALL_TEXT_LENGTH)
            {
                lsNewString = lsNewString.Substring(0, SMALL_TEXT_LENGTH);
            }
            return lsNewString.Replace("'", "''");
        }

        internal static string ConvertDateTimeIntoSQLFormat(DateTime pdtSourceDateTime)
        {
            return "'" + pdtSourceDateTime.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        internal static string ConvertDateIntoSQLFormat(DateTime pdtSourceDate)
        {
            return "'" + pdtSourceDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'";
        }

        internal static string ConvertTimeIntoSQLFormat(DateTime pdtSourceTime)
        {
            return "'" + pdtSourceTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'";
        }

        internal static string ConvertBoolToSQLFormat(bool pbValue)
        {
            return pbValue ? "1" : "0";
        }

        internal static string GetNextID(IConnection poConn, OBJECT_TYPE_ENUM peObjectType)
        {
            return GetNextID(poConn, (int)peObjectType);
        }

        /// <summary>
        /// Takes the next key of an entity type code from tblKeyGen: the row's LastAllocatedKey is
        /// moved on by one only where it still holds the value read, so two callers never get the
        /// same key; a lost race reads the counter again.
        /// </summary>
        internal static string GetNextID(IConnection poConn, int plEntityTypeCode)
        {
            CConnection loConn = (CConnection)poConn;
            int liNewKey = 0;
            int liRowsAffected = 0;
            int liTries = 0;

            poConn.StartSession();
            try
            {
                do
                {
                    int liExistingKey = Convert.ToInt32(loConn.ExecuteScalar("SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = ?", "0", plEntityTypeCode));
                    liNewKey = liExistingKey + 1;
                    liRowsAffected = loConn.ExecuteNonQuery("UPDATE tblKeyGen SET LastAllocatedKey = ? WHERE EntityTypeCode = ? AND LastAllocatedKey = ?", liNewKey, plEntityTypeCode, liExistingKey);
                    liTries++;
                }
                while (liRowsAffected == 0 && liTries <= MAX_KEY_TRIES);
            }
            finally
            {
                poConn.EndSession(true);
            }

            if (liRowsAffected == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_WHILE_GENERATING_PRIMARY_KEY, "modGeneral:GetNextID");
            }
            return liNewKey.ToString();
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
