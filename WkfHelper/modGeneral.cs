using System;

namespace WkfHelper
{
    /// <summary>Helpers the data providers share: SQL string quoting and the key generator.</summary>
    public static class modGeneral
    {
        private const int SMALLTEXT_LENGTH = 255;
        private const int MAX_KEY_RETRIES = 100;

        /// <summary>Doubles the single quotes of a text for a SQL literal; a small text is cut to 255 characters first.</summary>
        public static string GetQuotedString(string psString, bool pbIsSmallText)
        {
            if (psString == null)
            {
                return string.Empty;
            }
            string sText = psString;
            if (pbIsSmallText && sText.Length > SMALLTEXT_LENGTH)
            {
                sText = sText.Substring(0, SMALLTEXT_LENGTH);
            }
            return sText.Replace("'", "''");
        }

        /// <summary>
        /// Returns the next key of an object type (the negative data source code) by advancing
        /// LastAllocatedKey of its tblKeyGen row; the update matches only the value read, so two
        /// callers never take the same key.
        /// </summary>
        public static string GetNextID(IConnection poConn, int plEntityTypeCode)
        {
            IParameterizedConnection loConn = (IParameterizedConnection)poConn;
            string sSelect = "SELECT LastAllocatedKey FROM tblKeyGen WHERE EntityTypeCode = ?";
            string sKey = loConn.ExecuteScalar(sSelect, string.Empty, plEntityTypeCode);
            if (sKey.Length == 0)
            {
                throw new Exception("GetNextID: no key generator for object type " + plEntityTypeCode.ToString());
            }
            for (int iTry = 0; iTry < MAX_KEY_RETRIES; iTry++)
            {
                long lExistingKey = Convert.ToInt64(sKey);
                long lNewKey = lExistingKey + 1;
                int iRows = loConn.ExecuteNonQuery("UPDATE tblKeyGen SET LastAllocatedKey = ? WHERE EntityTypeCode = ? AND LastAllocatedKey = ?",
                    lNewKey, plEntityTypeCode, lExistingKey);
                if (iRows == 1)
                {
                    return lNewKey.ToString();
                }
                sKey = loConn.ExecuteScalar(sSelect, string.Empty, plEntityTypeCode);
            }
            throw new Exception("GetNextID: no key could be allocated for object type " + plEntityTypeCode.ToString());
        }
    }
}
