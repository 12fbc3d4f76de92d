/*
 * Turns one data row into a single delimited text line by walking a column map in order and
 * emitting one encoded field per map entry. Each entry takes its value from an expression, a
 * constant or a row column, and a column value is converted when the map's data type group differs
 * from the column's. BLOB fields are written as a substitute text unless the substitute is "=",
 * and null values become NULL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using renvevex;

namespace mrg
{
    internal static class basUtility
    {
        /// <summary>
        /// Flags enum in which tmSimple is the absence of the 256 bit and tmCompound sets it.
        /// </summary>
        [Flags]
        internal enum MapTypeMaskEnum
        {
            tmSimple = 0,

            tmCompound = 256
        }

        /// <summary>
        /// psBlobValueSubstibute is written in place of BLOB values. The special value "=" makes
        /// character BLOBs encode like ordinary values and makes null BLOBs print as NULL.
        /// </summary>
        internal static string MappedValueString(DbDataRow poDataRow, DbColumnMap poColumnMap, string psColumnDelimiter, string psBlobValueSubstibute)
        {
            string functionReturnValue = string.Empty;
            DbColumn loColumn;
            object lvValue = null;
            int liFromDataType = 0;

            System.Text.StringBuilder loTemp = new System.Text.StringBuilder();
            DbGenericEncoder loEncoder = new DbGenericEncoder();

            // Each iteration appends the delimiter and then one field, and only the leading
            // delimiter is removed afterwards; e.g. with "|" and two entries, "|A|NULL" becomes
            // "A|NULL". An empty map leaves nothing to remove, so the removal throws unless the
            // delimiter is empty.
            foreach(DbMap loMap in poColumnMap)
            {
                loTemp.Append(psColumnDelimiter); //start with delimiter (make it easy to trim at the end)

                // The mask test sends every map type that contains the mtExpression bits into this
                // branch. Within it, mtFunction yields null and only mtExpression itself evaluates
                // the expression against the row.
                if ((loMap.MapType & DbMap.MapTypeEnum.mtExpression) == DbMap.MapTypeEnum.mtExpression)
                {
                    // == handle Expression
                    switch (loMap.MapType)
                    {
                        case DbMap.MapTypeEnum.mtFunction:
                            lvValue = null;
                            break;
                        case DbMap.MapTypeEnum.mtExpression:
                            lvValue = ((DbMapExpression)loMap.MapTo).GetValue(poDataRow, loMap.DataTypeGroup);
                            liFromDataType = (int)loMap.DataTypeGroup;
                            break;
                    }
                }
                else
                {
                    // == handle Column
                    switch (loMap.MapType)
                    {
                        case DbMap.MapTypeEnum.mtColumn:
                            loColumn = (DbColumn)loMap.MapTo;
                            liFromDataType = (int)loMap.DataTypeGroup;

                            // When the column's group already equals the map's group, the raw row
                            // value is used unchanged, for BLOB and other types alike.
                            if (loColumn.DataTypeGroup == liFromDataType)
                            {
                                if (loColumn.DataTypeGroup == (int)DataTypeGroupEnum.dtBinaryBLOB ||
                                    loColumn.DataTypeGroup == (int)DataTypeGroupEnum.dtCharBLOB)
                                {
                                    lvValue = poDataRow[loColumn.ColumnName];
                                }
                                else
                                {
                                    lvValue = poDataRow[loColumn.ColumnName];
                                }
                            }
                            else if (liFromDataType == (int)DataTypeGroupEnum.dtText)
                            {
                                // Conversion to text: a null column stays null, a character BLOB
                                // yields its text, and any other value goes through
                                // Convert.ToString.
                                if (poDataRow.Isnullvalue(loColumn.ColumnName))
                                {
                                    lvValue = null;
                                }
                                else
                                {
                                    if (loColumn.DataTypeGroup == (int)DataTypeGroupEnum.dtCharBLOB)
                                    {
                                        lvValue = ((DbBlob)poDataRow[loColumn.ColumnName]).text;
                                    }
                                    else
                                    {
                                        lvValue = Convert.ToString(poDataRow[loColumn.ColumnName]);
                                    }
                                }

                            }
                            else
                            {
                                // For date and time targets a stored DateTime is kept; otherwise
                                // the value must be a boxed double, read as an OLE Automation
                                // date. For example, 45000.5 becomes noon, 45000 days after 30
                                // December 1899.
                                switch (liFromDataType)
                                {
                                    case (int)DataTypeGroupEnum.dtTimestamp:
                                    case (int)DataTypeGroupEnum.dtTime:
                                    case (int)DataTypeGroupEnum.dtDate:
                                        if (!poDataRow.Isnullvalue(loColumn.ColumnName))
                                        {
                                            lvValue = (poDataRow[loColumn.ColumnName] is DateTime) ? poDataRow[loColumn.ColumnName] : DateTime.FromOADate((double)poDataRow[loColumn.ColumnName]);
                                        }
                                        else
                                        {
                                            lvValue = null;
                                        }

                                        break;

                                    default:
                                        lvValue = poDataRow[loColumn.ColumnName];
                                        break;
                                }
                            }
                            loColumn = null;
                            break;
                        case DbMap.MapTypeEnum.mtConstant:
                            lvValue = loMap.MapTo;
                            liFromDataType = (int)loMap.DataTypeGroup;
                            break;
                    }
                }

                // BLOB-typed maps write the substitute text. With "=", a character BLOB is encoded
                // like other values, while a binary BLOB still writes "=" itself.
                if (lvValue != null)
                {
                    if (loMap.DataTypeGroup == DataTypeGroupEnum.dtBinaryBLOB ||
                        loMap.DataTypeGroup == DataTypeGroupEnum.dtCharBLOB)
                    {
                        if (psBlobValueSubstibute == "=" && loMap.DataTypeGroup == DataTypeGroupEnum.dtCharBLOB)
                        {
                            loTemp.Append(loEncoder.Encode(lvValue, liFromDataType, psColumnDelimiter, "%2C"));
                        }
                        else
                        {
                            loTemp.Append(psBlobValueSubstibute);
                        }
                    }
                    else
                    {
                        loTemp.Append(loEncoder.Encode(lvValue, liFromDataType, psColumnDelimiter, "%2C"));
                    }
                }
                else
                {
                    // Null values print as NULL. The exception is a BLOB map under a substitute
                    // other than "=", which prints the substitute, so null and non-null BLOBs look
                    // alike.
                    if (loMap.DataTypeGroup == DataTypeGroupEnum.dtBinaryBLOB ||
                        loMap.DataTypeGroup == DataTypeGroupEnum.dtCharBLOB)
                    {
                        if (psBlobValueSubstibute == "=")
                        {
                            loTemp.Append("NULL");
                        }
                        else
                        {
                            loTemp.Append(psBlobValueSubstibute);
                        }
                    }
                    else
                    {
                        loTemp.Append("NULL");
                    }
                }
            }

            //trip the starting delimeter
            loTemp.Remove(0, psColumnDelimiter.Length);

            functionReturnValue = loTemp.ToString();
            loEncoder = null;
            loTemp = null;

            return functionReturnValue;
        }
    }
}
