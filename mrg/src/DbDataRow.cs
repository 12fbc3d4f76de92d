/*
 * Stores one record as an ordered set of named cells whose layout comes from a column-set string
 * of two-digit type-group prefixes followed by names. Init builds the cells, all null, and records
 * whether any column is a BLOB. The two indexers then read and write values by name or position,
 * converting each assigned value into the storage field for the cell's group. GetString serialises
 * the cells in column order through DbGenericEncoder, writing NULL for empty cells and using a
 * substitute argument to choose how BLOBs appear.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using renvevex;


namespace mrg
{
    public class DbDataRow
    {
        /// <summary>
        /// One cell. Type selects which typed field holds the value while the others stay at their
        /// defaults, and IsNull overrides all of them.
        /// </summary>
        struct DataCell
        {
            public string Name;
            public int Type;
            public bool IsNull;
            public string StringData;		// char, varchar, text
            public int IntegerData;			// int, short, byte
            public DateTime DateData;		// datetime, smalldatetime
            public bool BoolData;			// bool
            public double DblData;			// double
            public float SngData;			// single
            public decimal DecData;			// decimal, numeric
            public decimal CurrData;		// money, small money
            public DbBlob Blob;				// image, binary, blob

            /// <summary>
            /// A bare struct would leave Name and StringData null; this seeds both with empty
            /// strings.
            /// </summary>
            public static DataCell CreateInstance()
            {
                var loDataCell = new DataCell();

                loDataCell.Name = String.Empty;
                loDataCell.StringData = String.Empty;

                return (loDataCell);
            }
        }

        private const int BLOC_SIZE = 255;

        /// <summary>
        /// Encoder GetString uses to format each non-null value except integers.
        /// </summary>
        private DbGenericEncoder moEncoder;
        /// <summary>
        /// Keyed by column name and kept in column-set order, so a cell can be reached by name or
        /// by zero-based position. Values are boxed DataCell structs.
        /// </summary>
        private OrderedDictionary maCells;

        private bool mbHasBlob = false;

        public DbDataRow()
        {
            moEncoder = new DbGenericEncoder();
            maCells = new OrderedDictionary();
        }

        /// <summary>
        /// Replaces any previous layout. Cells and the BLOB flag are cleared first, so a second
        /// Init rebuilds the row instead of appending to it.
        /// </summary>
        public void Init(string psColumnSet)
        {
            // A null or empty set returns before anything is cleared, leaving the row as it was.
            if (String.IsNullOrEmpty(psColumnSet))
                return;

            var laColumns = (string[]) null;
            var lsColumnName = String.Empty;
            var liDataType = 0;

            if (maCells == null)
                maCells = new OrderedDictionary();

            maCells.Clear();
            mbHasBlob = false;

            // Entries are split on commas with empty ones dropped, so "02Id,,05Note" gives two
            // columns.
            laColumns = psColumnSet.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            for (int loPos = 0; loPos < laColumns.Length; loPos++)
            {
                // The first two characters are the type group and the rest is the name: "05Note"
                // gives type 5 and name Note. A non-numeric prefix makes Int32.Parse throw, and a
                // one-character entry fails on the name substring.
                liDataType = Int32.Parse(laColumns[loPos].Substring(0, Math.Min(2, laColumns[loPos].Length)));
                lsColumnName = laColumns[loPos].Substring(2, laColumns[loPos].Length - 2);

                var loDataCell = DataCell.CreateInstance();

                loDataCell.Name = lsColumnName;
                loDataCell.Type = liDataType;
                // New cells start null, so a column that is never set serialises as NULL.
                loDataCell.IsNull = true;

                mbHasBlob = (mbHasBlob || (liDataType == (int)DataTypeGroupEnum.dtCharBLOB) || (liDataType == (int)DataTypeGroupEnum.dtBinaryBLOB));

                // A repeated column name makes Add throw, because OrderedDictionary keys must be
                // unique.
                maCells.Add(lsColumnName, loDataCell);
            }
        }


        public bool HasBlob
        {
            get
            {
                return (mbHasBlob);
            }
        }



        public bool Isnullvalue(int piIndexKey)
        {
            // Both overloads report a bad position or an unknown name with
            // IndexOutOfRangeException instead of returning a default.
            if (piIndexKey < 0 || piIndexKey >= maCells.Count)
            {
                throw new IndexOutOfRangeException();
            }

            var loCell = (DataCell)maCells[piIndexKey];
            return (loCell.IsNull);
        }

        public bool Isnullvalue(string psIndexKey)
        {
            if (maCells.Contains(psIndexKey) == false)
            {
                throw new IndexOutOfRangeException();
            }

            var loCell = (DataCell)maCells[psIndexKey];
            return (loCell.IsNull);
        }


        public object this[int piIndexKey]
        {
            get
            {
                if (piIndexKey < 0 || piIndexKey >= maCells.Count)
                {
                    throw new IndexOutOfRangeException();
                }

                // Positional access resolves the cell's name and goes through the string indexer,
                // so both paths share one conversion.
                return this[((DataCell)maCells[piIndexKey]).Name];
            }
            set
            {
                if (piIndexKey < 0 || piIndexKey >= maCells.Count)
                {
                    throw new	IndexOutOfRangeException();
                }

                this[((DataCell)maCells[piIndexKey]).Name] = value;
            }
        }

        public object this[string psIndexKey]
        {
            get
            {
                object returnValue = null;

                if (maCells.Contains(psIndexKey) == false)
                {
                    throw new IndexOutOfRangeException();
                }

                var loCell = (DataCell)maCells[psIndexKey];

                // A null cell returns null whatever its type, not the zeroed typed field.
                if (loCell.IsNull)
                {
                    returnValue = null;
                }
                else
                {
                    // The group decides the runtime type returned: int for both integer groups,
                    // DateTime for the date and time groups, decimal for decimal and currency, and
                    // DbBlob for both BLOB groups.
                    switch (loCell.Type)
                    {
                        case (int)DataTypeGroupEnum.dtVarChar:
                            returnValue = loCell.StringData;
                            break;
                        case (int)DataTypeGroupEnum.dtInteger:
                        case (int)DataTypeGroupEnum.dtUnsignedInteger:
                            returnValue = loCell.IntegerData;
                            break;
                        case (int)DataTypeGroupEnum.dtDate:
                        case (int)DataTypeGroupEnum.dtTime:
                        case (int)DataTypeGroupEnum.dtDateTime:
                            returnValue = loCell.DateData;
                            break;
                        case (int)DataTypeGroupEnum.dtBoolean:
                            returnValue = loCell.BoolData;
                            break;
                        case (int)DataTypeGroupEnum.dtDouble:
                            returnValue = loCell.DblData;
                            break;
                        case (int)DataTypeGroupEnum.dtCharBLOB:
                        case (int)DataTypeGroupEnum.dtBinaryBLOB:
                            returnValue = loCell.Blob;
                            break;
                        case (int)DataTypeGroupEnum.dtSingle:
                            returnValue = loCell.SngData;
                            break;
                        case (int)DataTypeGroupEnum.dtDecimal:
                            returnValue = Convert.ToDecimal(loCell.DecData);
                            break;
                        case (int)DataTypeGroupEnum.dtCurrency:
                            returnValue = loCell.CurrData;
                            break;

                        // An unknown or unlisted group reads as null even when the cell is marked
                        // non-null.
                        case (int)DataTypeGroupEnum.dtUnknown:
                        default:
                            returnValue = null;
                            break;
                    }
                }

                return (returnValue);
            }
            set
            {
                if (maCells.Contains(psIndexKey) == false)
                {
                    throw new IndexOutOfRangeException();
                }

                // loCell is a copy of the boxed struct; changes reach the row only through the
                // write-back at the end of the setter.
                var loCell = (DataCell)maCells[psIndexKey];

                if ((value != null) && (value is DbBlob) && (loCell.Type == ((int)DataTypeGroupEnum.dtCharBLOB) || loCell.Type == ((int)DataTypeGroupEnum.dtBinaryBLOB)))
                {
                    loCell.Blob = (DbBlob)value;
                    loCell.IsNull = false;
                }
                else if (value == null || value == System.DBNull.Value)
                {
                    loCell.IsNull = true;

                    switch (loCell.Type)
                    {
                        case (int)DataTypeGroupEnum.dtVarChar:
                            loCell.StringData = String.Empty;
                            break;
                        case (int)DataTypeGroupEnum.dtCharBLOB:
                        case (int)DataTypeGroupEnum.dtBinaryBLOB:
                            loCell.Blob = null;
                            break;

                        case (int)DataTypeGroupEnum.dtInteger:
                        case (int)DataTypeGroupEnum.dtUnsignedInteger:
                            loCell.IntegerData = 0;
                            break;

                        case (int)DataTypeGroupEnum.dtDate:
                        case (int)DataTypeGroupEnum.dtTime:
                        case (int)DataTypeGroupEnum.dtDateTime:
                            loCell.DateData = DateTime.FromOADate(0);
                            break;

                        case (int)DataTypeGroupEnum.dtBoolean:
                            loCell.BoolData = false;
                            break;

                        case (int)DataTypeGroupEnum.dtDouble:
                            loCell.DblData = 0;
                            break;
                        case (int)DataTypeGroupEnum.dtSingle:
                            loCell.SngData = 0;
                            break;

                        case (int)DataTypeGroupEnum.dtDecimal:
                            loCell.DecData = 0;
                            break;
                        case (int)DataTypeGroupEnum.dtCurrency:
                            loCell.CurrData = 0;
                            break;
                    }
                }
                else
                {
                    // Any other value is converted to the cell's group with Convert, so the string
                    // "42" stored into an integer cell becomes 42. An unconvertible value throws
                    // before the write-back, leaving the stored cell untouched.
                    loCell.IsNull = false;

                    switch (loCell.Type)
                    {
                        case (int)DataTypeGroupEnum.dtVarChar:
                            loCell.StringData = Convert.ToString(value);
                            break;

                        case (int)DataTypeGroupEnum.dtInteger:
                        case (int)DataTypeGroupEnum.dtUnsignedInteger:
                            loCell.IntegerData = Convert.ToInt32(value);
                            break;

                        case (int)DataTypeGroupEnum.dtDate:
                        case (int)DataTypeGroupEnum.dtTime:
                        case (int)DataTypeGroupEnum.dtDateTime:
                            loCell.DateData = Convert.ToDateTime(value);
                            break;

                        case (int)DataTypeGroupEnum.dtBoolean:
                            loCell.BoolData = Convert.ToBoolean(value);
                            break;

                        case (int)DataTypeGroupEnum.dtDouble:
                            loCell.DblData = Convert.ToDouble(value);
                            break;
                        case (int)DataTypeGroupEnum.dtCharBLOB:
                        case (int)DataTypeGroupEnum.dtBinaryBLOB:
                            // A BLOB cell accepts only a DbBlob; any other type fails the cast.
                            loCell.Blob = (DbBlob)value;
                            break;
                        case (int)DataTypeGroupEnum.dtSingle:
                            loCell.SngData = Convert.ToSingle(value);
                            break;

                        case (int)DataTypeGroupEnum.dtDecimal:
                            loCell.DecData = Convert.ToDecimal(value);
                            break;
                        case (int)DataTypeGroupEnum.dtCurrency:
                            loCell.CurrData = Convert.ToDecimal(value);
                            break;
                    }
                }

                // Stores the modified copy back; without this step, every change made to the
                // struct would be lost.
                maCells[psIndexKey] = loCell;
            }
        }

        public string GetString(string psColumnDelimiter)
        {
            // The "=" substitute tells the overload below to write BLOB contents rather than a
            // placeholder.
            return GetString(psColumnDelimiter, "=");
        }

        /// <summary>
        /// Each cell is preceded by the delimiter, and the first delimiter is removed at the end.
        /// Cells Id=5 and Name null with "," give ",5,NULL", then "5,NULL". A row with no cells
        /// returns an empty string.
        /// </summary>
        public string GetString(string psColumnDelimiter, string psBlobValueSubstibute)
        {
            string lsBuf = String.Empty;
            string lsDataString = String.Empty;

            var loBuffer = new System.Text.StringBuilder();

            for (int loPos = 0; loPos < maCells.Count; loPos++)
            {
                loBuffer.Append(psColumnDelimiter);

                var loCell = (DataCell)maCells[loPos];

                if (loCell.IsNull)
                {
                    // A null BLOB cell gets the substitute instead of NULL unless the substitute
                    // is "=". Together with the non-null case below, a placeholder such as "?"
                    // marks every BLOB column whether it is set or not.
                    if (loCell.Type == ((int)DataTypeGroupEnum.dtBinaryBLOB) || loCell.Type == ((int)DataTypeGroupEnum.dtCharBLOB))
                    {
                        if (psBlobValueSubstibute == "=")
                        {
                            loBuffer.Append("NULL");
                        }
                        else
                        {
                            loBuffer.Append(psBlobValueSubstibute);
                        }
                    }
                    else
                    {
                        loBuffer.Append("NULL");
                    }
                }
                else
                {
                    switch (loCell.Type)
                    {
                        case (int)DataTypeGroupEnum.dtVarChar:
                            // Text goes to the encoder together with the delimiter and "%2C", the
                            // percent-encoded comma, as arguments.
                            lsDataString = moEncoder.EncodeString(loCell.StringData, psColumnDelimiter, "%2C");
                            break;

                        case (int)DataTypeGroupEnum.dtInteger:
                        case (int)DataTypeGroupEnum.dtUnsignedInteger:
                            // Integers are written with plain ToString, the only group that
                            // bypasses the encoder.
                            lsDataString = loCell.IntegerData.ToString();
                            break;

                        case (int)DataTypeGroupEnum.dtDate:
                        case (int)DataTypeGroupEnum.dtTime:
                        case (int)DataTypeGroupEnum.dtDateTime:
                            lsDataString = moEncoder.EncodeDate(loCell.DateData);
                            break;

                        case (int)DataTypeGroupEnum.dtBoolean:
                            lsDataString = moEncoder.EncodeBoolean(loCell.BoolData);
                            break;

                        case (int)DataTypeGroupEnum.dtDouble:
                            lsDataString = moEncoder.EncodeDouble(loCell.DblData);
                            break;

                        case (int)DataTypeGroupEnum.dtCharBLOB:
                        case (int)DataTypeGroupEnum.dtBinaryBLOB:
                            // With "=", a character BLOB is written as its encoded text and a
                            // binary BLOB as the literal NULL even though the cell is non-null.
                            // Any other substitute is written as given for both kinds.
                            if (psBlobValueSubstibute == "=")
                            {
                                if (loCell.Type == ((int)DataTypeGroupEnum.dtCharBLOB))
                                {
                                    lsDataString = moEncoder.EncodeString(loCell.Blob.text, psColumnDelimiter, "%2C");
                                }
                                else
                                {
                                    lsDataString = "NULL";
                                }
                            }
                            else
                            {
                                lsDataString = psBlobValueSubstibute;
                            }
                            break;

                        case (int)DataTypeGroupEnum.dtSingle:
                            lsDataString = moEncoder.EncodeSingle(loCell.SngData);
                            break;

                        case (int)DataTypeGroupEnum.dtDecimal:
                            lsDataString = moEncoder.EncodeDecimal(loCell.DecData);
                            break;

                        case (int)DataTypeGroupEnum.dtCurrency:
                            lsDataString = moEncoder.EncodeCurrency(loCell.CurrData);
                            break;

                        // An unknown group writes an empty field, keeping the number of fields in
                        // the line unchanged.
                        default:
                            lsDataString = String.Empty;
                            break;
                    }

                    loBuffer.Append(lsDataString);
                }
            }

            // Drops the delimiter written before the first cell. This is skipped for an empty row,
            // where nothing was written.
            if (maCells.Count > 0)
                loBuffer.Remove(0, psColumnDelimiter.Length);

            lsBuf = loBuffer.ToString();

            return (lsBuf);
        }
    }
}
