/*
 * Writes values into a fixed text form for storage that DbGenericDecoder reads back: XML-escaped
 * strings, a yyyyMMddTHHmmss date layout, a period as decimal point, and -1 or 0 for booleans.
 */
using System;

namespace renvevex{
    public class DbGenericEncoder{	
    
       
    public void Encode(object poValue, string psDataTypeGroup)
    {

    }

        /// <summary>
        /// &amp; is replaced first so the ampersands of entities added afterwards are not escaped
        /// again; for example, &lt; becomes &amp;lt;, not &amp;amp;lt;. % is also escaped, as
        /// &amp;#37;.
        /// </summary>
        public string XmlEncodeString(string psValue)
        {

            if (string.IsNullOrEmpty(psValue))
            {
                return String.Empty;
            }


            return psValue.Replace("&", "&amp;")
                .Replace("\"", "&quot;")
                .Replace("<", "&lt;")
                .Replace(">" , "&gt;" )
                .Replace("'" , "&apos;")
                .Replace("%","&#37;")
;
        }

        public string EncodeString(string psValue, string psChar, string psEncodeTo)
    {
        return psValue.Replace(psChar, psEncodeTo);
    }

    /// <summary>
    /// Month, day, hour, minute and second are padded to two digits, and fractions of a second are
    /// dropped.
    /// </summary>
    public string EncodeDate(DateTime ptValue)
    {
        return ptValue.Year.ToString() + ptValue.Month.ToString("00") + ptValue.Day.ToString("00") + "T" + ptValue.Hour.ToString("00") + ptValue.Minute.ToString("00") + ptValue.Second.ToString("00");
    }

    /// <summary>
    /// The argument must be a boxed decimal; a boxed int or double throws InvalidCastException on
    /// the unboxing cast. Formatting uses the current culture, and any comma becomes a period, so
    /// 12,5 is written as 12.5.
    /// </summary>
    public string EncodeDecimal(object pdValue)
    {

            return ((decimal)pdValue).ToString().Replace(",", ".");
    }
    public string EncodeCurrency(decimal pdValue)
    {
        return pdValue.ToString().Replace(",", ".");
    }
    /// <summary>
    /// True is written as -1 and false as 0, the form DecodeBoolean reads through its integer
    /// branch.
    /// </summary>
    public string EncodeBoolean(bool pbValue)
    {
        return (pbValue ? -1 : 0).ToString();
    }
    public string EncodeDouble(double pdValue)
    {
        return pdValue.ToString().Replace(",", ".");
    }
    public string EncodeSingle(float pdValue)
    {
        return pdValue.ToString().Replace(",", ".");
    }

    /// <summary>
    /// Writes a value in the form of its data type group (mrg.DataTypeGroupEnum), as a data row
    /// does: strings and character blobs with psChar replaced by psEncodeTo, dates in the
    /// EncodeDate layout, numbers with a period as decimal point, booleans as -1 or 0.
    /// </summary>
    public string Encode(object poValue, int plDataTypeGroup, string psChar, string psEncodeTo)
    {
        switch ((mrg.DataTypeGroupEnum)plDataTypeGroup)
        {
            case mrg.DataTypeGroupEnum.dtVarChar:
                return EncodeString(Convert.ToString(poValue), psChar, psEncodeTo);
            case mrg.DataTypeGroupEnum.dtCharBLOB:
                return EncodeString(poValue is mrg.DbBlob ? ((mrg.DbBlob)poValue).text : Convert.ToString(poValue), psChar, psEncodeTo);
            case mrg.DataTypeGroupEnum.dtDate:
            case mrg.DataTypeGroupEnum.dtTime:
            case mrg.DataTypeGroupEnum.dtDateTime:
                return EncodeDate(Convert.ToDateTime(poValue));
            case mrg.DataTypeGroupEnum.dtBoolean:
                return EncodeBoolean(Convert.ToBoolean(poValue));
            case mrg.DataTypeGroupEnum.dtDouble:
                return EncodeDouble(Convert.ToDouble(poValue));
            case mrg.DataTypeGroupEnum.dtSingle:
                return EncodeSingle(Convert.ToSingle(poValue));
            case mrg.DataTypeGroupEnum.dtDecimal:
                return EncodeDecimal(Convert.ToDecimal(poValue));
            case mrg.DataTypeGroupEnum.dtCurrency:
                return EncodeCurrency(Convert.ToDecimal(poValue));
            default:
                return Convert.ToString(poValue);
        }
    }
}
}
