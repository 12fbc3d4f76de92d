using System;
using System.Globalization;
using System.Threading;

namespace Wkfdesigner
{
    /// <summary>Class to decode values saved in XML</summary>
    internal class DbGenericDecoder
    {
        private const int LOCALE_SDECIMAL = 0xE;
        private const int LOCALE_STHOUSAND = 0xF;

        private const int GMEM_MOVEABLE = 0x2;
        private const int GMEM_ZEROINIT = 0x40;

        // This contains the decimal seperator that we'll use
        private string msDecimalSeperator = string.Empty;

        /// <summary>Setup the class so we can convert the values later</summary>
        public DbGenericDecoder()
        {
            msDecimalSeperator = GetDecimalSeparator();
        }

        /// <summary>Placeholder for decoding a value by its data type group; does nothing</summary>
        public void Decode(string poValue, string psDataTypeGroup)
        {
        }

        /// <summary>Reverse the "XML encoding" that we did on the string</summary>
        public string XmlDecodeString(string psValue)
        {
            if (string.IsNullOrEmpty(psValue))
                return string.Empty;
            return
                psValue.Replace("&apos;", "'").Replace("&#37;", "%").Replace("&gt;", ">").Replace("&lt;", "<")
                    .Replace("&quot;", "\"").Replace("&amp;", "&");
        }

        /// <summary>Encodes a string to another character with a duplication</summary>
        public string DecodeString(string poValue, string psChar, string psDecodeTo)
        {
            return poValue.Replace(psChar, psDecodeTo).Replace(psDecodeTo + psDecodeTo, psChar);
        }

        /// <summary>Convert XML (yyyyMMddTHHmmss) into a DateTime value</summary>
        public DateTime DecodeDate(string psValue)
        {
            int iYear = int.Parse(psValue.Substring(0, Math.Min(4, psValue.Length)));
            int iMonth = int.Parse(psValue.Substring(4, Math.Min(2, psValue.Length - 4)));
            int iDay = int.Parse(psValue.Substring(6, Math.Min(2, psValue.Length - 6)));
            int iHour = int.Parse(psValue.Substring(9, Math.Min(2, psValue.Length - 9)));
            int iMinute = int.Parse(psValue.Substring(11, Math.Min(2, psValue.Length - 11)));
            int iSecond = int.Parse(psValue.Substring(13, Math.Min(2, psValue.Length - 13)));

            return new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);
        }

        /// <summary>Convert XML to over Decimal into a String</summary>
        public string DecodeDecimal(string psValue)
        {
            return
                decimal.Parse(psValue.Replace(".", msDecimalSeperator), NumberStyles.Currency).ToString();
        }

        /// <summary>Convert XML over Decimal back to a Decimal</summary>
        public decimal DecodeCurrency(string psValue)
        {
            return decimal.Parse(psValue.Replace(".", msDecimalSeperator), NumberStyles.Currency);
        }

        /// <summary>Decode a bollean string from XML; numeric values such as -1 and 0 are accepted too</summary>
        public bool DecodeBoolean(string psValue)
        {
            bool bVal;
            if (!bool.TryParse(psValue, out bVal))
            {
                int iVal;
                if (int.TryParse(psValue, out iVal))
                    return iVal != 0;
                return Convert.ToBoolean(psValue);
            }
            return bVal;
        }

        /// <summary>Converts XML to a double value</summary>
        public double DecodeDouble(string psValue)
        {
            return
                double.Parse(psValue.Replace(".", msDecimalSeperator));
        }

        /// <summary>Converts XML to a Single value</summary>
        public float DecodeSingle(string psValue)
        {
            return
                float.Parse(psValue.Replace(".", msDecimalSeperator));
        }

        /// <summary>Gets the decimal separator as defined in the current thread culture.</summary>
        private string GetDecimalSeparator()
        {
            return Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }
    }
}
