using System;
namespace Wkfdesigner
{
    /// <summary>Class to encode values for saving in XML</summary>
    internal class DbGenericEncoder
    {
        /// <summary>Placeholder for encoding a value by its data type group; does nothing</summary>
        public void Encode(object poValue, string psDataTypeGroup)
        {
        }

        /// <summary>Encode a string tp XML</summary>
        public string XmlEncodeString(string psValue)
        {
            if (string.IsNullOrEmpty(psValue))
                return string.Empty;
            return psValue.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("'", "&apos;").Replace("%", "&#37;");
        }

        /// <summary>Encode a DateTime for XML transfer as yyyyMMddTHHmmss</summary>
        public string EncodeDate(DateTime ptValue)
        {
            return ptValue.Year.ToString("0000") + ptValue.Month.ToString("00") + ptValue.Day.ToString("00") + "T" +
                   ptValue.Hour.ToString("00") + ptValue.Minute.ToString("00") + ptValue.Second.ToString("00");
        }

        /// <summary>Encodes a Decimal for XML</summary>
        public string EncodeDecimal(object pdValue)
        {
            return Convert.ToDecimal(pdValue).ToString().Replace(",", ".");
        }

        /// <summary>Encodes a currency value for XML</summary>
        public string EncodeCurrency(decimal pdValue)
        {
            return Convert.ToDecimal(pdValue).ToString().Replace(",", ".");
        }

        /// <summary>Encodes a Boolean into a string for XML, "-1" for true and "0" for false</summary>
        public string EncodeBoolean(bool pbValue)
        {
            return (pbValue == true ? -1 : 0).ToString();
        }

        /// <summary>Encodes a double value for XML</summary>
        public string EncodeDouble(double pdValue)
        {
            return pdValue.ToString().Replace(",", ".");
        }

        /// <summary>Encoes a Single value for XML</summary>
        public string EncodeSingle(float pdValue)
        {
            return pdValue.ToString().Replace(",", ".");
        }
    }
}
