/*
 * Common helpers shared by the components. They build empty DataTable schemas for table, column,
 * key and index listings, escape commas as "%2C" and read separators from the current culture.
 * They also parse "name=value;" attribute strings, open OLE DB connections, keep a lazily created
 * log wrapper and hex-encode UTF-8 text. The two OpenConnection methods differ only in where the
 * connection string comes from, and both close the connection before throwing a localized
 * mrgException for a provider failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.OleDb;
using Migrator;

namespace mrg
{
    internal static class modGeneral
    {
        //Among others, this module is intended to contain common subroutines that can
        //be used by all components.

        internal enum DateColumnTypeEnum
        {
            dctColumn = 0,
            dctColumnExpression = 1
        }

        /// <summary>Error numbers raised for a failed database call (resource ids of their messages).</summary>
        internal enum ReturnValues
        {
            DB_REC_NOT_FOUND = 61443,
            DB_NO_SESSION_AVAILABLE = 61444
        }

        // == Attribute Key Constants
        public const int ATTRIBUTE_NAME_INDEX = 0;
        /// <summary>
        /// The value sits at index 1 after the name, matching the order in which AttributeValue
        /// splits "name=value".
        /// </summary>
        public const int ATTRIBUTE_VALUE_INDEX = 1;
        /// <summary>
        /// These are the Win32 locale identifiers for the decimal and thousand separators; the
        /// getters below read the .NET culture instead.
        /// </summary>
        public const int LOCALE_SDECIMAL = 14;
        public const int LOCALE_STHOUSAND = 15;
        public const int CP_UTF8 = 65001; //UTF-8 Code Page

        /// <summary>
        /// Returns the operator's numeric enum value as decimal text rather than a symbol; an
        /// operator whose value is 3 yields "3".
        /// </summary>
        internal static string GetComparisonOperatorString(DbConditionOperatorEnum peOperator)
        {
            return ((int)peOperator).ToString();
        }

        /// <summary>
        /// Reads CurrentCulture, which modErrorHandling.SetLocale leaves alone because it changes
        /// only the UI culture.
        /// </summary>
        internal static string GetDecimalSeparator()
        {

            return System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        }

        internal static string GetThousandSeparator()
        {
            return System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator;

        }

        /// <summary>
        /// Escapes only commas, e.g. "a,b" becomes "a%2Cb", and Decode reverses that; a null input
        /// throws.
        /// </summary>
        internal static string Encode (string psUrlDecoded)
        {
            string functionReturnValue = string.Empty;
            string lsString = psUrlDecoded;

            lsString = lsString.Replace(",", "%2C");

            functionReturnValue = lsString;

            return functionReturnValue;

        }
        /// <summary>
        /// Turns each "%2C" back into a comma, e.g. "a%2Cb" gives "a,b".
        /// </summary>
        internal static string Decode(string psUrlEncoded)
        {
            string functionReturnValue = string.Empty;
            string lsString = string.Empty;
            
            lsString = psUrlEncoded;

            lsString = lsString.Replace("%2C", ",");

            functionReturnValue = lsString;

            return functionReturnValue;

        }

        /// <summary>
        /// Each factory returns a new, empty DataTable; the collection initializer adds the columns
        /// in the listed order. This one has two string columns.
        /// </summary>
        internal static DataTable TableRS()
        {
            
            return new DataTable()
            {
                Columns = {   
                              {"table_name", typeof(string)},
                              {"type", typeof(string)}     
                          }
            };
        }
        
        /// <summary>
        /// Five columns, with the data type group, ordinal position and column type stored as
        /// integers.
        /// </summary>
        internal static DataTable DataColumnRS()
        {
            
            return new DataTable()
            {
                Columns = {   
                              {"column_name", typeof(string)},
                              {"data_type_group", typeof(int)},
                              {"ordinal_position", typeof(int)},
                              {"column_type", typeof(int)},
                              {"column_expression", typeof(string)}
                          }
            };
        }
        
        /// <summary>
        /// Eleven columns. The type codes, precision, scale and length are integers, and
        /// has_default and is_nullable are booleans.
        /// </summary>
        internal static DataTable ColumnRS()
        {
            
            return new DataTable()
            {
                Columns =  {   
                              {"table_name", typeof(string)},
                              {"column_name", typeof(string)},
                              {"ordinal_position", typeof(int)},
                              {"data_type", typeof(int)},
                              {"data_type_group", typeof(int)},
                              {"has_default", typeof(bool)},
                              {"column_default", typeof(string)},
                              {"numeric_precision", typeof(int)},
                              {"numeric_scale", typeof(int)},
                              {"character_maximum_length", typeof(int)},
                              {"is_nullable", typeof(bool)}
                          }
            };
        }
        
        /// <summary>
        /// Nine columns that pair a primary-key column with a foreign-key column, along with the
        /// ordinal, the rules and both constraint names.
        /// </summary>
        internal static DataTable KeyRS()
        {
            
            return new DataTable()
            {
                Columns = {
                              {"pk_table_name", typeof(string)},
                              {"pk_column_name", typeof(string)},
                              {"fk_table_name", typeof(string)},
                              {"fk_column_name", typeof(string)},
                              {"ordinal", typeof(int)},
                              {"update_rule", typeof(string)},
                              {"delete_rule", typeof(string)},
                              {"pk_name", typeof(string)},
                              {"fk_name", typeof(string)}
                            }
            };
        }
        
        /// <summary>
        /// Four columns: table, index name and two boolean flags for primary key and uniqueness.
        /// </summary>
        internal static DataTable IndexRS()
        {
            
            return new DataTable()
            {
                Columns = {
                             {"table_name", typeof(string)},
                             {"index_name", typeof(string)},
                             {"primary_key", typeof(bool)},
                             {"unique", typeof(bool)}
                         }
            };
        }
        
        /// <summary>
        /// Five columns that list each index column with its integer ordinal position and sort
        /// order.
        /// </summary>
        internal static DataTable IdxColumnRS()
        {
            
            return new DataTable()
            {
                Columns = {
                              {"table_name", typeof(string)},
                              {"index_name", typeof(string)},
                              {"column_name", typeof(string)},
                              {"ordinal_position", typeof(int)},
                              {"sort_order", typeof(int)}
                          }
            };
        }
        
        /// <summary>
        /// Creates or overwrites the file with UTF-8 text without a byte order mark; it returns
        /// true or throws.
        /// </summary>
        internal static bool CopyToFile(string psBuffer, string psFileName)
        {
            File.WriteAllText(psFileName, psBuffer);
            return true;
        }

        /// <summary>
        /// The session's connection string is read first, so poDBSession must be non-null here.
        /// Only OleDbException is caught; other failures propagate and the connection is left as it
        /// is.
        /// </summary>
        internal static bool OpenConnection_DB(System.Data.Common.DbConnection poConn, IDBSession poDBSession)
        {

            try
            {
                poConn.ConnectionString = poDBSession.ConnectionString;
                poConn.Open();
            }
            catch (System.Data.OleDb.OleDbException oleEx)
            {
                string errMsg = oleEx.Message;
                string innerErrMsg = string.Empty;
                var oleDbErrorCollection = oleEx.Errors;
                if (oleDbErrorCollection != null)
                {
                    // Only provider errors with a non-zero native error contribute, one message
                    // per line; if none do, the exception's own message becomes the details.
                    foreach (OleDbError oleDbError in oleDbErrorCollection)
                    {
                        if (oleDbError.NativeError != 0)
                        {
                            if (innerErrMsg.Length > 0)
                            {
                                innerErrMsg += Environment.NewLine + oleDbError.Message;
                            }
                            else
                            {
                                innerErrMsg = oleDbError.Message;
                            }
                        }
                    }
                }
                if (!String.IsNullOrEmpty(innerErrMsg))
                {
                    // In the resource text, %1 becomes "ErrNo:" plus the error code, a new line,
                    // then "Details:" plus the collected messages.
                    errMsg = Strings.ResourceManager.GetString("str61441").Replace("%1", string.Format("ErrNo:{0}{1}Details:{2}", oleEx.ErrorCode.ToString(), Environment.NewLine, innerErrMsg));
                }
                else
                {
                    errMsg = Strings.ResourceManager.GetString("str61441").Replace("%1", string.Format("ErrNo:{0}{1}Details:{2}", oleEx.ErrorCode.ToString(), Environment.NewLine, errMsg));
                }
                // %0 becomes the session's dbname attribute, or is removed when there is no
                // session.
                errMsg = (poDBSession != null) ? errMsg.Replace("%0", poDBSession.AttributeValue("dbname")) : errMsg.Replace("%0", "");
                // The connection is closed before throwing; CloseConnection acts only when the
                // state is Open.
                CloseConnection(poConn);
                throw new mrgException((int)ErrorControlValues.CtlOBJDBFailed, errMsg);
            }

            return true;
        }

        /// <summary>
        /// Same as OpenConnection_DB, but the connection string is passed in, and the session,
        /// which may be null, serves only for the dbname in the message.
        /// </summary>
        internal static bool OpenConnection_Server(System.Data.Common.DbConnection poConn, string psConnStr, IDBSession poDBSession)
        {

            try
            {
                poConn.ConnectionString = psConnStr;
                poConn.Open();
            }
            catch (System.Data.OleDb.OleDbException oleEx)
            {
                string errMsg = oleEx.Message;
                string innerErrMsg = string.Empty;
                var oleDbErrorCollection = oleEx.Errors;
                if (oleDbErrorCollection != null)
                {
                    foreach (OleDbError oleDbError in oleDbErrorCollection)
                    {
                        if (oleDbError.NativeError != 0)
                        {
                            if (innerErrMsg.Length > 0)
                            {
                                innerErrMsg += Environment.NewLine + oleDbError.Message;
                            }
                            else
                            {
                                innerErrMsg = oleDbError.Message;
                            }
                        }
                    }
                }
                if (!String.IsNullOrEmpty(innerErrMsg))
                {
                    errMsg = Strings.ResourceManager.GetString("str61441").Replace("%1", string.Format("ErrNo:{0}{1}Details:{2}", oleEx.ErrorCode.ToString(), Environment.NewLine, innerErrMsg));
                }
                else
                {
                    errMsg = Strings.ResourceManager.GetString("str61441").Replace("%1", string.Format("ErrNo:{0}{1}Details:{2}", oleEx.ErrorCode.ToString(), Environment.NewLine, errMsg));
                }
                errMsg = (poDBSession != null) ? errMsg.Replace("%0", poDBSession.AttributeValue("dbname")) : errMsg.Replace("%0", "");
                CloseConnection(poConn);
                throw new mrgException((int)ErrorControlValues.CtlOBJDBFailed, errMsg);
            }

            return true;
        }

        /// <summary>
        /// Only an Open connection is closed; any other state is left untouched.
        /// </summary>
        internal static void CloseConnection(System.Data.Common.DbConnection poConn)
        {
            if (poConn.State == System.Data.ConnectionState.Open)
            {
                poConn.Close();
            }
        }
        /// <summary>
        /// Splits on semicolons, skipping empty segments, and splits each segment at its first "="
        /// only, so a value may contain "="; e.g. ("dbname=Sales;opt=a=b", "opt") returns "a=b".
        /// Names match case-sensitively and are not trimmed, a repeated name keeps its last value,
        /// and an absent name gives an empty string. A segment without "=" throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal static string AttributeValue(string psAttributeStr, string psAttribute)
        {
            Dictionary<string, string> attributeDict = new Dictionary<string, string>(); foreach (string attribute in psAttributeStr.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] attributePair = attribute.Split(new string[] { "=" }, 2, StringSplitOptions.None);
                attributeDict[attributePair[0]] = attributePair[1];
            }
            if (attributeDict.ContainsKey(psAttribute))
            {
                return attributeDict[psAttribute];
            }

            return string.Empty;
        }

        /// <summary>
        /// Created on the first Log call and reused for all later calls.
        /// </summary>
        static LogHelper.LogWrapper _logWrapper;

        
        /// <summary>
        /// Writes into the log
        /// </summary>
        public static void Log(LogHelper.LogType pLogType,  IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {

            if (_logWrapper == null)
            {
                _logWrapper = new LogHelper.LogWrapper("000000", "DmsMrgSDK", string.Empty);
            }
            // A null args array is replaced with an empty one before it reaches the wrapper.
            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, Array.Empty<object>());
            }
        }

        /// <summary>
        /// Hex encodes a string
        /// </summary>
        /// <param name="lsBuffer">input string</param>
        /// <param name="psSubstituteChar">an optional hex delimiter to use</param>
        public static string HexEncodeStr(string lsBuffer, string psSubstituteChar = " ")
        {
            // Each UTF-8 byte becomes two upper-case hex digits, and the dashes BitConverter puts
            // between them are replaced. For example, "Hi" gives "48-69", then "48 69", or "4869"
            // with an empty substitute; an empty input gives an empty string.
            return BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(lsBuffer)).Replace("-", psSubstituteChar);
        }
    }
}
