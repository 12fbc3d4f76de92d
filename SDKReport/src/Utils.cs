using System;
using System.Text;
using System.Security;

namespace SDKReport
{
    /// <summary>
    /// Utility class for SDK Report.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    class Utils
    {
        private Utils() { } // Private constructor to prevent inheritance

        #region Methods

        /// <summary>
        /// Tranforms a unicode string into an encoded string.
        /// </summary>
        /// <param name="toEncode">Unicode string to encode.</param>
        /// <returns>Encoded string.</returns>
        public static string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = System.Text.Encoding.Unicode.GetBytes(toEncode);
            return System.Convert.ToBase64String(toEncodeAsBytes);
        }

        /// <summary>
        /// Decodes a encoded string into a unicode string.
        /// </summary>
        /// <param name="encodedData">Sting to decode.</param>
        /// <returns>Unicode string</returns>
        public static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            return System.Text.Encoding.Unicode.GetString(encodedDataAsBytes);
        }
        /// <summary>
        /// Returns a connection attribute value from a connection string.
        /// </summary>
        /// <param name="attributeName">Attribute name to search</param>
        /// <param name="connStr">Connection string</param>
        /// <param name="defaultValue">Default value of the attribute.</param>
        /// <returns></returns>
        public static string ConnAttributeValue(string attributeName, string connStr, string defaultValue)
        {
            string value = defaultValue;
            string[] attributes = connStr.Split(';');

            foreach (string oStr in attributes)
            {
                string[] atributStr = oStr.Split(new char[] { '=' }, 2);
                if (atributStr[0].Equals(attributeName))
                {
                    value = atributStr[1];
                    break;
                }

            }
            return value;

        }

        public static renvevex.CQuery DeserializeQuery(string psQueryXML)
        {
            renvevex.CQuery oXMLQuery = new renvevex.CQuery();
            ((renvevex.IXMLSerializer)oXMLQuery).Deserialize(psQueryXML);

            return oXMLQuery;
        }

        /// <summary>
        /// Opens a Database.
        /// </summary>
        /// <param name="poSessionCtx">Session Context object of IDMS SDK API.</param>
        /// <param name="plDBID">Database OID</param>
        /// <returns>IDMS SDK Database object.</returns>
        public static renvevex.CDB OpenDB(renvevex.CSessionContext poSessionCtx, int plDBID)
        {
            renvevex.CDB oDB = new renvevex.CDB();
            renvevex.CDBManager oDBMgr = new renvevex.CDBManager();
            oDBMgr.MasterDB = poSessionCtx.MasterDB;
            oDB.Mount(oDBMgr.Retrive(plDBID), poSessionCtx);

            return oDB;
        }
        /// <summary>
        /// Closes an IDMS SDK Database object.
        /// </summary>
        /// <param name="poDB">IDMS SDK Database object.</param>
        /// <returns>True if the method was successful</returns>
        public static bool CloseDB(renvevex.CDB poDB)
        {
            poDB.Unmount();

            return true;
        }

        public static renvevex.COrderExpression OrderByExpression(string attributeName, renvevex.SortOrderEnum sortOrder)
        {
            renvevex.COrderExpression oOrder = new renvevex.COrderExpression();
            oOrder.AttributeName = attributeName;
            oOrder.SortOrder = sortOrder;

            return oOrder;
             
        }
        #endregion
    }
}
