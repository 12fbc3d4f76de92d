/*
 * Turns the fixed text forms written by DbGenericEncoder back into values: XML-escaped strings,
 * compact date-time strings, booleans, and numbers written with a period as decimal point. The
 * number decoders replace the period with the separator captured at construction, then parse with
 * the current culture.
 */
using System;
using System.Globalization;
using mrg;

namespace renvevex{
    public class DbGenericDecoder{
    	
    	private string msDecimalSeperator = string.Empty;
    	


        /// <summary>
        /// The separator is captured once per instance and reused by every number decoder.
        /// </summary>
        public DbGenericDecoder()
        {
		    msDecimalSeperator = modGeneral.GetDecimalSeparator();
	
	
}
    public void Decode(string poValue, string psDataTypeGroup)
    {

    }

        /// <summary>
        /// &amp;amp; is replaced last, so an escaped entity survives one level: &amp;amp;lt;
        /// becomes &amp;lt;, not &lt;.
        /// </summary>
        public string XmlDecodeString(string psValue)
        {

            if (string.IsNullOrEmpty(psValue))
            {
                return String.Empty;
            }


            return (psValue.Replace("&apos;", "'") )
                .Replace("&#37;","%")
                .Replace("&gt;" , ">" )
                .Replace("&lt;"  , "<" )
                .Replace("&quot;" , "\"")
                .Replace("&amp;", "&");

        }
        public string DecodeString(string poValue, string psChar, string psDecodeTo)
    {
        return poValue.Replace(psChar, psDecodeTo);
    }
    /// <summary>
    /// Expects the EncodeDate layout. Characters 0-3 are the year, 4-5 the month and 6-7 the day.
    /// The separator at position 8 is skipped, then 9-10 are the hour, 11-12 the minute and 13-14
    /// the second. Shorter input throws from Substring.
    /// </summary>
    public DateTime DecodeDate(string psValue)
    {
        int lYear = Convert.ToInt32(psValue.Substring(0, 4));
        int lMonth = Convert.ToInt32(psValue.Substring(4, 2));
        int lDay = Convert.ToInt32(psValue.Substring(6, 2));
        int lHour = Convert.ToInt32(psValue.Substring(9, 2));
        int lMin = Convert.ToInt32(psValue.Substring(11, 2));
        int lSec = Convert.ToInt32(psValue.Substring(13, 2));


                return new DateTime(lYear, lMonth, lDay, lHour, lMin, lSec);
    }

    /// <summary>
    /// With a comma separator, 12.5 becomes 12,5 and parses to 12.5; Currency style also accepts a
    /// currency symbol, parentheses and group separators.
    /// </summary>
    public decimal DecodeDecimal(string psValue)
    {
        return decimal.Parse(psValue.Replace(".", msDecimalSeperator),NumberStyles.Currency);
    }
    public decimal DecodeCurrency(string psValue)
    {
        return decimal.Parse(psValue.Replace(".", msDecimalSeperator), NumberStyles.Currency);
    }

    /// <summary>
    /// Accepts True or False in any case. Otherwise it expects an integer, where any non-zero
    /// value, such as the -1 from EncodeBoolean, is true. Other text throws from int.Parse.
    /// </summary>
    public bool DecodeBoolean(string psValue)
    {
        bool toReturn=false;
        if (!bool.TryParse(psValue, out toReturn))
          toReturn =  Convert.ToBoolean(int.Parse(psValue));
        return toReturn;
    }
    public double DecodeDouble(string psValue)
    {
        return double.Parse(psValue.Replace(".", msDecimalSeperator));
    }
    public float DecodeSingle(string psValue)
    {
        return float.Parse(psValue.Replace(".", msDecimalSeperator));
    }
}
}
