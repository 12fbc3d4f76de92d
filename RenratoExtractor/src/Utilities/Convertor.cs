/*
 * Converts between typed values and the invariant-culture strings used in metadata XML, and turns
 * schema XML into a DataTable. DateTimeToString and ToDateTime share a fixed 15-character layout,
 * and BooleanToString writes the "1"/"0" pair that ToBoolean reads back. The parsing helpers
 * return 0 rather than throwing when a string cannot be parsed.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Data;
using System.IO;

namespace Renrato.Extractor.Utilities {
    public sealed class Convertor {
        public static DataTable SchemaToDataTable(string psSchemaXML) {
            DataTable loTable = new DataTable();
            XmlTextReader loSchemaReader = new XmlTextReader(new System.IO.StringReader(psSchemaXML));
            loSchemaReader.XmlResolver = null;

            loTable.Columns.Add("schemaname", typeof(string));
            loTable.Columns.Add("name", typeof(string));
            loTable.Columns.Add("type", typeof(string));

            // Each node with attributes becomes one row; the attribute-less root is skipped. An
            // attribute other than schemaname, name or type has no matching column, so assigning
            // it throws.
            while(loSchemaReader.Read()) {
                if((loSchemaReader.NodeType != XmlNodeType.XmlDeclaration) && loSchemaReader.HasAttributes) {
                    DataRow row = loTable.NewRow();
                    while(loSchemaReader.MoveToNextAttribute()) {
                        row[loSchemaReader.Name] = loSchemaReader.Value;
                    }
                    loTable.Rows.Add(row);
                }
            }
            loSchemaReader.Close();
            return loTable;
        }

        public static string BooleanToString(bool pbValue) {
            if(pbValue) {
                return "1";
            } else {
                return "0";
            }
        }

        public static string DateTimeToString(DateTime ptValue) {
            // The 'T' is copied as a literal: month, day, four-digit year, 'T', then 24-hour time,
            // giving 15 characters.
            return ptValue.ToString("MMddyyyyTHHmmss", CultureInfo.InvariantCulture);
        }
        
        public static string DoubleToString(double pdValue) {
            return pdValue.ToString(CultureInfo.InvariantCulture);
        }
        
        public static string IntergerToString(int plValue) {
            return plValue.ToString(CultureInfo.InvariantCulture);
        }
        
        public static string LongToString(long plValue) {
            return plValue.ToString(CultureInfo.InvariantCulture);
        }

        public static long ToLong(string psValue) {
            long plValue;
            // A failed parse leaves 0 in the out value, so bad input returns 0; a null string
            // throws on Trim.
            long.TryParse(psValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out plValue);
            return plValue;
        }

        public static int ToInt(string psValue) {
            int plValue;
            // Currency style accepts thousands separators and parentheses, so "(1,200)" gives
            // -1200.
            int.TryParse(psValue.Trim(), NumberStyles.Currency, CultureInfo.InvariantCulture, out plValue);
            return plValue;
        }

        public static double ToDouble(string psValue) {
            double plValue;
            double.TryParse(psValue.Trim(), NumberStyles.Currency, CultureInfo.InvariantCulture, out plValue);
            return plValue;
        }

        public static DateTime ToDateTime(string psValue) {
            // Check if the string is invalid i.e not in the expected XML DATETIME Format
            if(psValue.Length != 15) {
                throw new Exception(Renrato.Extractor.Resource.Resource.InvalidDateTimeEncodedString);
            }

            int lYear;
            int lMonth;
            int lDay;
            int lHour;
            int lMinute;
            int lSecond;
            // Offsets mirror DateTimeToString: month 0–1, day 2–3, year 4–7, hour 9–10, minute
            // 11–12, second 13–14.
            int.TryParse(psValue.Substring(4, 4), out lYear);
            int.TryParse(psValue.Substring(0, 2), out lMonth);
            int.TryParse(psValue.Substring(2, 2), out lDay);

            int.TryParse(psValue.Substring(9, 2), out lHour);
            int.TryParse(psValue.Substring(11, 2), out lMinute);
            int.TryParse(psValue.Substring(13, 2), out lSecond);

            // A field that failed to parse is 0, so a zero month or day makes this constructor
            // throw.
            return new DateTime(lYear, lMonth, lDay, lHour, lMinute, lSecond);
        }
        
        public static bool ToBoolean(string psValue) {
            // Only "0" is false; "", "no" and null all give true.
            if(string.Compare(psValue, "0", true) == 0) {
                return false;
            } else {
                return true;
            }
        }
    }
}
