/*
 * Turns table, column and index definitions and row operations into request text for one database
 * back end. Schema changes come out as XML documents whose sql element names the operation in its
 * type, sql_type and entity attributes; insert, select, update and count come out as SQL
 * statements with bracketed names, and DeleteSql comes out as XML. Callers pass flat delimited
 * strings: semicolons between records, commas between fields, and a two-character numeric type
 * code in front of each typed column name. Each raw value goes through GetValue or DecodeValue,
 * which pick a formatter by data type group and use the builder's single decoder. CriteriaClause
 * hands each value to a per-type condition builder that turns an operator code into an
 * alias-qualified WHERE fragment, and the date builders take their period bounds from the current
 * clock.
 */
using System;
using System.Globalization;
using renvevex;

namespace mrg
{
	/// <summary>
	/// Keeps no per-call state in its own fields; the decoder set in the constructor is the only
	/// instance field, and every method builds and returns a new string.
	/// </summary>
	public class DbMsXMLSQLBuilder: IDbSqlBuilder
	{
		/// <summary>
		/// Created once in the constructor and reused by every decoding path (strings, dates,
		/// booleans and numbers), so it must be set before any builder method runs.
		/// </summary>
		private DbGenericDecoder moDecoder;

		/// <summary>
		/// Used by the week operators of both date condition builders as the step from one week
		/// start to the next and as the length of a week.
		/// </summary>
		private const int NUMBER_OF_DAYS_IN_WEEK = 7;
		//Default Constructor
		public DbMsXMLSQLBuilder()
		{
			// Setting the decoder here lets DecodeValue, GetValue and the date and time condition
			// builders call it without null checks.
			moDecoder = new DbGenericDecoder();
		}
		// Common SQL
		public string CommandDelimiter()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

		/// <summary>
		/// Like the other stubs, this returns an empty string, so joining its result into a larger
		/// text adds nothing.
		/// </summary>
		public string InlineCommentDelimiter()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

		public string BlockCommentDelimiter()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}
		// DDL
		public string DropDBSql(string psDatabaseName)
		{
			// Do nothing, just the signature purpose
			return string.Empty;

		}
		public string CreateDBSql(string psDatabaseName)
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

		/// <summary>
		/// psIdxColumns is a comma list of tokens. Each token has a first character that is
		/// dropped, and its last character sets the sort order: a final &gt; gives sort_order 2 and
		/// anything else gives 1. For example, the token xName gives column_name Name with
		/// sort_order 1.
		/// </summary>
		public string CreateIndexSql(string psIndexName, string psTableName, string psIdxColumns, int plFlagBitMask)
		{
			string lsSql = string.Empty;
			System.Text.StringBuilder sbBuffer = new System.Text.StringBuilder();
			string[] lsIdxColumns = null;
			int i = 0;

			// An empty column list builds no index element, so the result is the wrapper around an
			// empty indexes element.
			if (!psIdxColumns.Length.Equals(0))
			{
				sbBuffer.Append("<index table_name=\"" + psTableName + "\" index_name=\"" + psIndexName + "\"");
				// The bit test needs every bit of the mask. When BM_ISPRIMARY is set, primary_key
				// is written as 0, and otherwise as 1; unique uses the same mapping on the next
				// line.
				sbBuffer.Append(" primary_key=\"" + ((plFlagBitMask & modAppConstants.BM_ISPRIMARY).Equals(modAppConstants.BM_ISPRIMARY) ? "0" : "1") + "\"");
				sbBuffer.Append(" unique=\"" + ((plFlagBitMask & modAppConstants.BM_ISUNIQUE).Equals(modAppConstants.BM_ISUNIQUE) ? "0" : "1") + "\"");
				sbBuffer.Append(" >");
				// RemoveEmptyEntries drops blank tokens, so a,,b, gives two tokens, not four, and
				// the ordinal positions stay consecutive.
				lsIdxColumns = psIdxColumns.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				for (int j = lsIdxColumns.GetLowerBound(0); j <= lsIdxColumns.GetUpperBound(0); j++)
				{
					// i counts from 1 and becomes ordinal_position, so the columns keep the order
					// in which they were listed.
					i++;
					sbBuffer.Append("<idx_column table_name=\"" + psTableName + "\" index_name=\"" + psIndexName + "\"");
					// Substring(1, Length - 1) keeps everything after the first character, so a
					// one-character token becomes an empty name.
					sbBuffer.Append(" column_name=\"" + lsIdxColumns[j].Substring(1, lsIdxColumns[j].Length - 1) + "\" ordinal_position=\"" + i + "\"");
					// Only a final > gives sort_order 2; any other last character gives 1.
					sbBuffer.Append(" sort_order=\"" + (lsIdxColumns[j].Substring(lsIdxColumns[j].Length - 1).Equals(">") ? "2" : "1") + "\"");
					sbBuffer.Append(" />");
				}
				sbBuffer.Append("</index>");
			}

			// The header and the wrapper are written even when no index element was built.
			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"insert\" entity=\"index\">";
			lsSql += "<indexes>" + sbBuffer.ToString() + "</indexes>";
			lsSql += "</sql>";

			return lsSql;
		}
		/// <summary>
		/// Builds a delete request for one index, identified by its table name and index name.
		/// </summary>
		public string DropIndexSql(string psIndexName, string psTableName, int plFlagBitMask)
		{
			string lsSql = string.Empty;

			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"delete\" entity=\"index\">";
			lsSql += "<index table_name=\"" + psTableName + "\" index_name=\"" + psIndexName + "\"/>";
			lsSql += "</sql>";

			return lsSql;

		}
		public string CreateKeySql()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}
		public string DropKeySql()
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

		/// <summary>
		/// psColumnDetail is one comma-separated column record read by position. Field 1 is the
		/// name, 2 the ordinal position, 4 the data type, 6 the default, 7 the precision, 8 the
		/// scale, 9 the character length and 10 the nullable flag; fields 0, 3 and 5 are not read.
		/// The record needs at least eleven fields, or indexing past the split result throws.
		/// </summary>
		public string AlterColumnSql(string psTableName, string psColumnDetail)
		{
			string lsSql = string.Empty;
			string[] lsColumnDetail = null;
			string lsColumns = string.Empty;
			bool lbIsNullable = false;

			// An empty detail string skips the column element, and the bare modify wrapper is
			// returned.
			if (!psColumnDetail.Length.Equals(0))
			{
				// StringSplitOptions.None keeps empty fields, so a blank default or scale still
				// holds its slot and the fields after it keep their indexes.
				lsColumnDetail = psColumnDetail.Split(new string[] { "," }, StringSplitOptions.None);
				lsColumns = "<column table_name=\"" + psTableName + "\"";
				lsColumns += " column_name=\"" + lsColumnDetail[1] + "\"";
				lsColumns += " ordinal_position=\"" + lsColumnDetail[2] + "\"";
				// Field 4 fills both data_type and data_type_group.
				lsColumns += " data_type=\"" + lsColumnDetail[4] + "\"";
				lsColumns += " data_type_group=\"" + lsColumnDetail[4] + "\"";
				// has_default is 1 when the default field is empty and 0 when it holds text.
				lsColumns += " has_default=\"" + (lsColumnDetail[6].Length.Equals(0) ? "1" : "0") + "\"";
				lsColumns += " column_default=\"" + lsColumnDetail[6] + "\"";
				lsColumns += " numeric_precision=\"" + lsColumnDetail[7] + "\"";
				lsColumns += " numeric_scale=\"" + lsColumnDetail[8] + "\"";
				lsColumns += " character_maximum_length=\"" + lsColumnDetail[9] + "\"";

				// The nullable field may be a boolean word or an integer. True or false in any
				// letter case parses directly; otherwise int.Parse runs and any non-zero number
				// counts as true, so 1 gives true and 0 gives false. Text that is neither throws
				// FormatException.
				if (!bool.TryParse(lsColumnDetail[10], out lbIsNullable))
				{
					lbIsNullable = Convert.ToBoolean(int.Parse(lsColumnDetail[10]));
				}

				// A nullable column is written as is_nullable 0 and a non-nullable one as 1.
				lsColumns += " is_nullable=\"" + (lbIsNullable ? "0" : "1") + "\"";
				lsColumns += " />";
			}

			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"modify\" entity=\"column\">" + lsColumns + "</sql>";
			return lsSql;
		}

		/// <summary>
		/// Produces the same modify request as AlterColumnSql for the same arguments; the
		/// positional field layout and the nullable parsing described there apply unchanged.
		/// </summary>
		public string ModifyColumnSql(string psTableName, string psColumnDetail)
		{
			string lsSql = string.Empty;
			string[] lsColumnDetail = null;
			string lsColumns = string.Empty;
			bool lbIsNullable = false;

			if (!psColumnDetail.Length.Equals(0))
			{
				lsColumnDetail = psColumnDetail.Split(new string[] { "," }, StringSplitOptions.None);
				lsColumns = "<column table_name=\"" + psTableName + "\"";
				lsColumns += " column_name=\"" + lsColumnDetail[1] + "\"";
				lsColumns += " ordinal_position=\"" + lsColumnDetail[2] + "\"";
				lsColumns += " data_type=\"" + lsColumnDetail[4] + "\"";
				lsColumns += " data_type_group=\"" + lsColumnDetail[4] + "\"";
				lsColumns += " has_default=\"" + (lsColumnDetail[6].Length.Equals(0) ? "1" : "0") + "\"";
				lsColumns += " column_default=\"" + lsColumnDetail[6] + "\"";
				lsColumns += " numeric_precision=\"" + lsColumnDetail[7] + "\"";
				lsColumns += " numeric_scale=\"" + lsColumnDetail[8] + "\"";
				lsColumns += " character_maximum_length=\"" + lsColumnDetail[9] + "\"";

				if (!bool.TryParse(lsColumnDetail[10], out lbIsNullable))
				{
					lbIsNullable = Convert.ToBoolean(int.Parse(lsColumnDetail[10]));
				}

				lsColumns += " is_nullable=\"" + (lbIsNullable ? "0" : "1") + "\"";
				lsColumns += " />";
			}

			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"modify\" entity=\"column\">" + lsColumns + "</sql>";
			return lsSql;
		}
		public string RenameColumnSql(string psTableName, string psColumnName, string psNewColumnName, string psColumnDetail)
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

		/// <summary>
		/// psColumns holds column records separated by semicolons, each in the positional comma
		/// layout of AlterColumnSql. psIndexes holds index records separated by semicolons, each
		/// written as attributes|columns: attribute field 1 is the index name, 2 the primary flag
		/// and 3 the unique flag. The columns part uses the dropped-prefix and final &gt;
		/// convention of CreateIndexSql. The result contains tables, columns and indexes elements,
		/// in that order.
		/// </summary>
		public string CreateTableSql(string psTableName, string psColumns, string psIndexes)
		{
			string lsSql = string.Empty;
            string[] lsColumns = null;
            string[] lsColumnDetail = null;
            string lsXmlTableColumn = string.Empty;
            string[] lsIndicesDetail = null;
            string[] lsColumnDetailAttributes = null;
			string[] lsIdxColumns = null;
			string lsXmlTableIndex = string.Empty;
			int i = 0;
			int j = 0;
			int k = 0;
			bool lbIsNullable = false;
			bool lbIsPrimaryKey = false;
			bool lbIsUnique = false;

			if (psColumns.Length != 0)
			{
				// Empty records from doubled or trailing semicolons are dropped before any record
				// is indexed.
				lsColumns = psColumns.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                for (i = 0; i <= lsColumns.GetUpperBound(0); i++)
                {
                    // Inside a record, empty fields are kept so the positional indexes hold; each
                    // record is read exactly as in AlterColumnSql.
                    lsColumnDetail = lsColumns[i].Split(new string[] { "," }, StringSplitOptions.None);

                    lsXmlTableColumn += "<column table_name=\"" + psTableName + "\"";
                    lsXmlTableColumn += " column_name=\"" + lsColumnDetail[1] + "\"";
                    lsXmlTableColumn += " ordinal_position=\"" + lsColumnDetail[2] + "\"";
                    lsXmlTableColumn += " data_type=\"" + lsColumnDetail[4] + "\"";
                    lsXmlTableColumn += " data_type_group=\"" + lsColumnDetail[4] + "\"";
                    lsXmlTableColumn += " has_default=\"" + (lsColumnDetail[6].Length.Equals(0) ? "1" : "0") + "\"";
                    lsXmlTableColumn += " column_default=\"" + lsColumnDetail[6] + "\"";
                    lsXmlTableColumn += " numeric_precision=\"" + lsColumnDetail[7] + "\"";
                    lsXmlTableColumn += " numeric_scale=\"" + lsColumnDetail[8] + "\"";
                    lsXmlTableColumn += " character_maximum_length=\"" + lsColumnDetail[9] + "\"";

                    if (!bool.TryParse(lsColumnDetail[10], out lbIsNullable))
                    {
                        lbIsNullable = Convert.ToBoolean(int.Parse(lsColumnDetail[10]));
                    }

                    lsXmlTableColumn += " is_nullable=\"" + (lbIsNullable ? "0" : "1") + "\"";
                    lsXmlTableColumn += " />";
                }

                // Both empty cases become a self-closing columns element; for example, psColumns
                // of ;; splits into no records and yields <columns/>.
                if (string.IsNullOrEmpty(lsXmlTableColumn))
				{
					lsXmlTableColumn = "<columns/>";
				}
				else
				{
					lsXmlTableColumn = "<columns>" + lsXmlTableColumn + "</columns>";
				}


			}
			else
			{
				lsXmlTableColumn = "<columns/>";
			}
			

			// Null or empty index text goes straight to an empty indexes element.
			if (!string.IsNullOrEmpty(psIndexes))
			{
				foreach (string lsIndices in psIndexes.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
				{
					// The bar splits an index record into its attribute part at index 0 and its
					// column list at index 1.
					lsIndicesDetail = lsIndices.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
					// RemoveEmptyEntries drops blank attribute fields, so each field must be
					// non-empty to keep the name, primary flag and unique flag at positions 1, 2
					// and 3; field 0 is not read.
					lsColumnDetailAttributes = lsIndicesDetail[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (!lsIndicesDetail[1].Length.Equals(0))
					{
						lsXmlTableIndex += "<index table_name=\"" + psTableName + "\" index_name=\"" + lsColumnDetailAttributes[1] + "\"";
						// The conditional reads as TryParse ? word result : (integer result ? 0 :
						// 1), so both forms map true to 0 and false to 1. For example, 1 fails the
						// word parse, parses as a non-zero integer and writes primary_key 0, while
						// False writes 1.
						lsXmlTableIndex += " primary_key=\"" + (bool.TryParse(lsColumnDetailAttributes[2], out lbIsPrimaryKey) ? (lbIsPrimaryKey ? "0" : "1") : Convert.ToBoolean(int.Parse(lsColumnDetailAttributes[2])) ? "0" : "1") + "\"";
						lsXmlTableIndex += " unique=\"" + (bool.TryParse(lsColumnDetailAttributes[3], out lbIsUnique) ? (lbIsUnique ? "0" : "1") : Convert.ToBoolean(int.Parse(lsColumnDetailAttributes[3])) ? "0" : "1") + "\"";
						lsXmlTableIndex += " >";

						lsIdxColumns = lsIndicesDetail[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						// Resetting j for each index restarts ordinal_position at 1 for that
						// index; without the reset, positions would continue from the previous
						// index.
						j = 0;
						for (k = lsIdxColumns.GetLowerBound(0); k <= lsIdxColumns.GetUpperBound(0); k++)
						{
							j++;
							lsXmlTableIndex += "<idx_column table_name=\"" + psTableName + "\" index_name=\"" + lsColumnDetailAttributes[1] + "\"";
							// Column tokens are read as in CreateIndexSql: the first character is
							// dropped, and a final > sets sort_order 2.
							lsXmlTableIndex += " column_name=\"" + lsIdxColumns[k].Substring(1, lsIdxColumns[k].Length - 1) + "\" ordinal_position=\"" + j + "\"";
							lsXmlTableIndex += " sort_order=\"" + (lsIdxColumns[k].Substring(lsIdxColumns[k].Length - 1).Equals(">") ? "2" : "1") + "\"";
							lsXmlTableIndex += " />";
						}
						lsXmlTableIndex += "</index>";
					}
				}

				// Index text whose records produce no index element still yields a self-closing
				// indexes element.
				if (string.IsNullOrEmpty(lsXmlTableIndex))
				{
					lsXmlTableIndex = "<indexes/>";
				}
				else
				{
					lsXmlTableIndex = "<indexes>" + lsXmlTableIndex + "</indexes>";
				}

			}
			else
			{
				lsXmlTableIndex = "<indexes/>";
			}

			// The table element is written with type TABLE, followed by the columns and indexes
			// fragments built above.
			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"insert\" entity=\"table\">";
			lsSql += "<tables><table table_name=\"" + psTableName + "\" type=\"TABLE\"/></tables>";
			lsSql += lsXmlTableColumn;
			lsSql += lsXmlTableIndex;
			lsSql += "</sql>";

			return lsSql;
		}

		public string DropTableSql(string psTableName)
		{
			string lsSql = string.Empty;

			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"delete\" entity=\"table\">";
			lsSql += "<table table_name=\"" + psTableName + "\" />";
			lsSql += "</sql>";

			return lsSql;
		}

		/// <summary>
		/// The body of this delete request is plain text rather than elements. For psColumns a,b
		/// the loop builds ", DROP COLUMN a, DROP COLUMN b", and removing the first character
		/// leaves " DROP COLUMN a, DROP COLUMN b" with a leading space.
		/// </summary>
		public string DropColumnSql(string psTableName, string psColumns)
		{
			string lsSql = string.Empty;
			string[] lsColumnName = null;
			string lsDropClause = string.Empty;
			int i = 0;

			// An empty psColumns leaves the body empty; a non-empty one must hold at least one
			// name so that the Substring below has a character to remove.
			if (psColumns.Length != 0)
			{
				lsColumnName = psColumns.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries); //Spliting on Comma
				for (i = 0; i <= lsColumnName.GetUpperBound(0); i++)
				{
					lsDropClause += ", DROP COLUMN " + lsColumnName[i];
				}

				lsDropClause = lsDropClause.Substring(1); //Trimming comma in the begining
			}

			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"delete\" entity=\"column\">" + lsDropClause + "</sql>";
			return lsSql;
		}

		/// <summary>
		/// Takes the same semicolon-separated positional column records as CreateTableSql and wraps
		/// them in an add request; empty input, or input made only of separators, yields a
		/// self-closing columns element.
		/// </summary>
		public string AddColumnSql(string psTableName, string psColumns)
		{
			string lsSql = string.Empty;
			string[] lsColumns = null;
			string[] lsColumnDetail = null;
			string lsXmlTableColumn = string.Empty;
			bool lbIsNullable = false;

			if (psColumns.Length != 0)
			{
				lsColumns = psColumns.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
				{
					lsColumnDetail = lsColumns[i].Split(new string[] { "," }, StringSplitOptions.None);

					lsXmlTableColumn += "<column table_name=\"" + psTableName + "\"";
					lsXmlTableColumn += " column_name=\"" + lsColumnDetail[1] + "\"";
					lsXmlTableColumn += " ordinal_position=\"" + lsColumnDetail[2] + "\"";
					lsXmlTableColumn += " data_type=\"" + lsColumnDetail[4] + "\"";
					lsXmlTableColumn += " data_type_group=\"" + lsColumnDetail[4] + "\"";
					lsXmlTableColumn += " has_default=\"" + (lsColumnDetail[6].Length.Equals(0) ? "1" : "0") + "\"";
					lsXmlTableColumn += " column_default=\"" + lsColumnDetail[6] + "\"";
					lsXmlTableColumn += " numeric_precision=\"" + lsColumnDetail[7] + "\"";
					lsXmlTableColumn += " numeric_scale=\"" + lsColumnDetail[8] + "\"";
					lsXmlTableColumn += " character_maximum_length=\"" + lsColumnDetail[9] + "\"";

					if (!bool.TryParse(lsColumnDetail[10], out lbIsNullable))
					{
						lbIsNullable = Convert.ToBoolean(int.Parse(lsColumnDetail[10]));
					}

					lsXmlTableColumn += " is_nullable=\"" + (lbIsNullable ? "0" : "1") + "\"";
					lsXmlTableColumn += " />";
				}

				if (string.IsNullOrEmpty(lsXmlTableColumn))
				{
					lsXmlTableColumn = "<columns/>";
				}
				else
				{
					lsXmlTableColumn = "<columns>" + lsXmlTableColumn + "</columns>";
				}

			}
			else
			{
				lsXmlTableColumn = "<columns/>";
			}

			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"ddl\" sql_type=\"add\" entity=\"column\">" + lsXmlTableColumn + "</sql>";
			return lsSql;
		}

		// DML
		public string DeleteSql(string psTableName)
		{
			string lsSql = string.Empty;
			// The request names the table in a query element with an empty criteria element, so it
			// carries no row filter.
			lsSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><sql type=\"dml\" sql_type=\"delete\" entity=\"table_rows\">";
			lsSql += "<query entity=\"" + psTableName + "\"><criteria /></query>";
			lsSql += "</sql>";
			return lsSql;
		}
		/// <summary>
		/// Callers get an empty string here; InsertSql is the member that produces an INSERT
		/// statement, one row at a time.
		/// </summary>
		public string BulkInsertSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
		{
			// Do nothing, just the signature purpose
			return string.Empty;
		}

		/// <summary>
		/// psColumnSet and psValue are parallel comma lists. Each column token is a two-digit type
		/// code followed by the column name, and the value at the same position is formatted by
		/// GetValue for that code. For example, tokens 05Name,03Age with values Ann,7 give INSERT
		/// INTO [T] ([Name],[Age]) VALUES (…), with each value formatted according to its code.
		/// </summary>
		public string InsertSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
		{
			string lsSql = string.Empty;
			string[] lsColumn = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string lsColumns = string.Empty;
			string[] lsValue = null;
			string lsValues = string.Empty;

			// An empty column set returns an empty string instead of a statement.
			if (psColumnSet.Length != 0)
			{
				lsColumn = psColumnSet.Split(new string[] { "," }, StringSplitOptions.None);
				// Values are split on every comma, so a raw comma inside a value would shift every
				// later value one column to the right; for string values the decoder is given the
				// %2C token along with a comma.
				lsValue = psValue.Split(new string[] { "," }, StringSplitOptions.None);
				for (int i = lsColumn.GetLowerBound(0); i <= lsColumn.GetUpperBound(0); i++)
				{
					// Math.Min keeps Substring within a one-character token; the code text must
					// parse as an integer, or int.Parse throws.
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumn[i].Substring(0, System.Math.Min(2, lsColumn[i].Length)));
					// Everything after the two-character code is the column name, which is placed
					// inside square brackets.
					lsColumnName = lsColumn[i].Substring(2);
					lsColumns += ",[" + lsColumnName + "]";
					// The blob substitute is passed on so that a BLOB column can take
					// caller-supplied text in place of its value.
					lsValues += "," + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
				}
				// Each piece was added with a leading comma; dropping the first character removes
				// the comma before the first column and before the first value.
				lsColumns = lsColumns.Substring(1);
				lsValues = lsValues.Substring(1);

				lsSql = "INSERT INTO [" + psTableName + "] (" + lsColumns + ") VALUES (" + lsValues + ")";
			}

			return lsSql;
		}

		//DQL
		public string CriteriaClause(string psAlias, string psColumn, int plDataType, int plOperator, string psValue)
		{
			string lsRtnValue = string.Empty;

			// Picks the condition builder by data type group. String and numeric values are
			// decoded first, so a null value reaches those builders as the text NULL; date and
			// time values go in raw and are decoded by their own builder. A group with no case
			// here, such as dtBinaryBLOB or dtUnknown, returns an empty string.
			switch ((DataTypeGroupEnum)plDataType)
			{
				case DataTypeGroupEnum.dtVarChar:
				case DataTypeGroupEnum.dtCharBLOB:
					// CharBLOB values are decoded as VarChar, so both groups share the same string
					// decoding and the same condition forms.
					lsRtnValue = GetStringCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, (int)DataTypeGroupEnum.dtVarChar));
					break;
				case DataTypeGroupEnum.dtDouble:
				case DataTypeGroupEnum.dtSingle:
				case DataTypeGroupEnum.dtDecimal:
				case DataTypeGroupEnum.dtCurrency:
					lsRtnValue = GetDecimalCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, plDataType));
					break;
				case DataTypeGroupEnum.dtInteger:
				case DataTypeGroupEnum.dtUnsignedInteger:
					lsRtnValue = GetIntegerCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, plDataType));
					break;
				case DataTypeGroupEnum.dtDateTime:
					lsRtnValue = GetDateTimeCondition(psAlias, psColumn, plOperator, psValue);
					break;
				case DataTypeGroupEnum.dtDate:
					lsRtnValue = GetDateCondition(psAlias, psColumn, plOperator, psValue);
					break;
				case DataTypeGroupEnum.dtTime:
					lsRtnValue = GetTimeCondition(psAlias, psColumn, plOperator, psValue);
					break;
				case DataTypeGroupEnum.dtBoolean:
					lsRtnValue = GetBooleanCondition(psAlias, psColumn, plOperator, DecodeValue(psValue, plDataType));
					break;
			}
			return lsRtnValue;

		}

		/// <summary>
		/// With no columns given this returns SELECT *; otherwise it brackets each name. psFilter
		/// is appended after WHERE exactly as given, and an empty filter adds no WHERE.
		/// </summary>
		public string SelectSql(string psTableName, string psColumnSet, string psFilter)
		{
			string lsSql = string.Empty;
			string lsColumns = string.Empty;

			if (psColumnSet.Length.Equals(0))
			{
				lsSql = "SELECT * FROM [" + psTableName + "]";
			}
			else
			{
				// Replacing each comma with ],[ and adding the outer brackets brackets every name
				// without splitting, so A,B becomes [A],[B]; spaces around the commas stay inside
				// the brackets.
				lsColumns = psColumnSet.Replace(",", "],[");
				lsColumns = "[" + lsColumns + "]";

				lsSql = "SELECT " + lsColumns + " FROM [" + psTableName + "]";
			}

			if (psFilter.Length != 0)
			{
				lsSql += " WHERE " + psFilter;
			}

			return lsSql;
		}

		/// <summary>
		/// Builds an AND-joined equality filter from typed attribute tokens and their parallel
		/// values, then hands it to SelectSql as the WHERE text. A value of null in any letter case
		/// becomes IS NULL; for example, attributes 03Id,05Name with values 4,null give [Id] =
		/// &lt;formatted 4&gt; AND [Name] IS NULL.
		/// </summary>
		public string SelectByAttributeSql(string psTableName, string psColumnSet, string psAttributes, string psAttributeValue)
		{

			string lsSql = string.Empty;
			string[] lsColumns = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string[] lsValue = null;
			string lsCriteria = string.Empty;

			// With no attributes the filter stays empty, so SelectSql returns an unfiltered
			// select.
			if (psAttributes.Length != 0)
			{
				lsColumns = psAttributes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				// Values keep empty entries so the i-th value stays aligned with the i-th
				// attribute.
				lsValue = psAttributeValue.Split(new string[] { "," }, StringSplitOptions.None);
				for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[i].Substring(0, System.Math.Min(2, lsColumns[i].Length)));
					lsColumnName = lsColumns[i].Substring(2);
					if (string.Compare(lsValue[i], "null", true) == 0)
					{
						lsCriteria += " AND [" + lsColumnName + "] IS NULL ";
					}
					else
					{
						// The literal NULL is passed as the blob substitute, so a BLOB-typed
						// attribute renders as NULL rather than its value.
						lsCriteria += " AND [" + lsColumnName + "] = " + GetValue(lsValue[i], (int)lOutputNeDataType, "NULL");
					}
				}
				// Each term starts with the five characters " AND ", and Substring(5) removes them
				// from the first term only.
				lsCriteria = lsCriteria.Substring(5);

			}

			lsSql = SelectSql(psTableName, psColumnSet, lsCriteria);
			return lsSql;
		}

		/// <summary>
		/// Appends a WHERE clause to the output of UpdateSql in one of three shapes. With one
		/// attribute, a whole value of null gives IS NULL, a single value gives =, and several
		/// comma-separated values give IN. With several attributes, each pairs with its value and
		/// the terms are AND-joined. For example, one integer-typed attribute Id with values 4,7
		/// yields " WHERE  [Id] IN (4,7)".
		/// </summary>
		public string UpdateByAttributeSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute, string psAttributes, string psAttributeValue)
		{
			string lsUpdateSql = string.Empty;
			string[] lsColumns = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string[] lsValue = null;
			string lsCriteria = string.Empty;
			string lsValues = string.Empty;

			if (psAttributes.Length != 0)
			{
				lsColumns = psAttributes.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				// Unlike the select builder, this drops empty values, so with several attributes
				// every value must be non-empty to stay aligned with its attribute.
				lsValue = psAttributeValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

				// An upper bound of 0 means there is exactly one attribute token.
				if (lsColumns.GetUpperBound(0).Equals(0))
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[0].Substring(0, System.Math.Min(2, lsColumns[0].Length)));
					lsColumnName = lsColumns[0].Substring(2);
					// The null test looks at the whole value string, so only a lone null value
					// selects IS NULL; null inside a list does not.
					if (string.Compare(psAttributeValue, "null", true) == 0)
					{
						lsCriteria = " [" + lsColumnName + "] IS NULL ";
					}
					else if (lsValue.GetUpperBound(0).Equals(0))
					{
						lsValues = GetValue(lsValue[0], (int)lOutputNeDataType, psBlobValueSubstibute);
						lsCriteria = " [" + lsColumnName + "] = " + lsValues;
					}
					else
					{
						for (int i = 0; i <= lsValue.GetUpperBound(0); i++)
						{
							// Each listed value gets the caller's blob substitute, so BLOB values
							// in the filter follow the same substitution as in the SET list.
							lsValues += "," + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
						}
						lsValues = lsValues.Substring(1);
						lsCriteria = " [" + lsColumnName + "] IN (" + lsValues + ")";
					}
				}
				else
				{
					for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
					{
						lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[i].Substring(0, System.Math.Min(2, lsColumns[i].Length)));
						lsColumnName = lsColumns[i].Substring(2);
						if (string.Compare(lsValue[i], "null", true) == 0)
						{
							lsCriteria += " AND [" + lsColumnName + "] IS NULL ";
						}
						else
						{
							lsCriteria += " AND [" + lsColumnName + "] = " + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
						}

					}
					// Removes the leading " AND " of the first term, as in SelectByAttributeSql.
					lsCriteria = lsCriteria.Substring(5);
				}

				lsCriteria = " WHERE " + lsCriteria;

			}
			// With no attributes the criteria stay empty, and the plain UpdateSql text, which has
			// no WHERE clause, is returned.
			lsUpdateSql = this.UpdateSql(psTableName, psColumnSet, psValue, psBlobValueSubstibute) + lsCriteria;
			return lsUpdateSql;
		}

		/// <summary>
		/// Pairs each typed column token with the value at the same position and joins the [name] =
		/// value pairs with commas. The returned text starts with a space before UPDATE, and an
		/// empty column set leaves nothing after SET.
		/// </summary>
		public string UpdateSql(string psTableName, string psColumnSet, string psValue, string psBlobValueSubstibute)
		{
			string lsSql = string.Empty;
			string[] lsColumns = null;
			string lsColumnName = string.Empty;
			DataTypeGroupEnum lOutputNeDataType = DataTypeGroupEnum.dtUnknown;
			string[] lsValue = null;
			string lsUpdateList = string.Empty;

			if (psColumnSet.Length != 0)
			{
				lsColumns = psColumnSet.Split(new string[] { "," }, StringSplitOptions.None);
				lsValue = psValue.Split(new string[] { "," }, StringSplitOptions.None);
				for (int i = 0; i <= lsColumns.GetUpperBound(0); i++)
				{
					lOutputNeDataType = (DataTypeGroupEnum)int.Parse(lsColumns[i].Substring(0, System.Math.Min(2, lsColumns[i].Length)));
					lsColumnName = lsColumns[i].Substring(2);
					lsUpdateList += ",[" + lsColumnName + "] = " + GetValue(lsValue[i], (int)lOutputNeDataType, psBlobValueSubstibute);
				}

				// Strips the comma placed before the first pair.
				lsUpdateList = lsUpdateList.Substring(1);
			}

			lsSql = " UPDATE [" + psTableName + "] SET " + lsUpdateList;

			return lsSql;
		}

		public string CountSql(string psTableName)
		{
			string lsSql = string.Empty;
			lsSql = "SELECT COUNT(*) FROM [" + psTableName + "]";
			return lsSql;
		}

		/// <summary>
		/// Maps a data type group and its sizes to a column type name. VarChar uses plCharLen, and
		/// 0 means VARCHAR(255). Signed and unsigned integers are chosen by precision bands; for
		/// example, precision 5 gives SMALLINT when signed and INTEGER when unsigned. A precision
		/// of 1 or less, or above 10, gives an empty string, as does any group not listed.
		/// </summary>
		string GetDataType(DataTypeGroupEnum peDataTypeGroup, int plDataType, int plPrecision, int plScale, int plCharLen)
		{
			string lsRtnValue = string.Empty;

			if (peDataTypeGroup == DataTypeGroupEnum.dtVarChar)
			{
				if (plCharLen.Equals(0))
				{
					lsRtnValue = "VARCHAR(255)";
				}
				else if (!plCharLen.Equals(0))
				{
					lsRtnValue = "VARCHAR(" + plCharLen + ")";
				}
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtCharBLOB)
			{
				lsRtnValue = "LONGTEXT";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtInteger)
			{
				// Precision 3 is the last TINYINT value and 4 the first SMALLINT; precision 0 or 1
				// matches no band and leaves the empty string.
				if (plPrecision > 1 && plPrecision <= 3)
				{
					lsRtnValue = "TINYINT";
				}
				else if (plPrecision > 3 && plPrecision <= 5)
				{
					lsRtnValue = "SMALLINT";
				}
				else if (plPrecision > 5 && plPrecision <= 10)
				{
					lsRtnValue = "INTEGER";
				}
				else if (plPrecision > 10)
				{
					lsRtnValue = string.Empty;
				}
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtUnsignedInteger)
			{
				if (plPrecision > 1 && plPrecision <= 3)
				{
					lsRtnValue = "TINYINT";
				}
				else if (plPrecision > 3 && plPrecision <= 5)
				{
					lsRtnValue = "INTEGER";
				}
				else if (plPrecision > 5 && plPrecision <= 10)
				{
					lsRtnValue = "LONG INTEGER";
				}
				else if (plPrecision > 10)
				{
					lsRtnValue = string.Empty;
				}
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtSingle)
			{
				lsRtnValue = "REAL";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDouble)
			{
				lsRtnValue = "FLOAT";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtCurrency)
			{
				lsRtnValue = "MONEY";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDecimal)
			{
				// DECIMAL takes both precision and scale, so precision 10 with scale 2 gives
				// DECIMAL(10,2).
				lsRtnValue = "DECIMAL(" + plPrecision + "," + plScale + ")";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDate)
			{
				// The date, time and date-time groups all map to DATETIME.
				lsRtnValue = "DATETIME";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtTime)
			{
				lsRtnValue = "DATETIME";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtDateTime)
			{
				lsRtnValue = "DATETIME";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtBoolean)
			{
				lsRtnValue = "BIT";
			}
			else if (peDataTypeGroup == DataTypeGroupEnum.dtBinaryBLOB)
			{
				lsRtnValue = "IMAGE";
			}
			else
			{
				lsRtnValue = string.Empty;
			}
			return lsRtnValue;
		}

		/// <summary>
		/// Turns a raw criteria value into text for the condition builders called by
		/// CriteriaClause. The word null in any letter case becomes the exact text NULL, which the
		/// numeric and time builders test for. Booleans are written by bool.ToString as True or
		/// False, and numbers by their parameterless ToString, which follows the current culture.
		/// Groups with no case return an empty string.
		/// </summary>
		string DecodeValue(string psValue, int peDataTypeGroup)
		{
			string lsRtnValue = string.Empty;

			if (string.Compare(psValue, "null", true) == 0)
			{
				return "NULL";
			}
			else
			{
				switch ((DataTypeGroupEnum)peDataTypeGroup)
				{
					case DataTypeGroupEnum.dtVarChar:
					case DataTypeGroupEnum.dtCharBLOB:
						lsRtnValue = moDecoder.DecodeString(psValue, "%2C", ",");
						break;
					case DataTypeGroupEnum.dtInteger:
					case DataTypeGroupEnum.dtUnsignedInteger:
						// DBInteger keeps comma-separated lists intact, so IN and NOT IN
						// conditions receive a list such as 1,2,3.
						lsRtnValue = DBInteger(psValue);
						break;
					case DataTypeGroupEnum.dtDate:
						lsRtnValue = DBDate(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtTime:
						lsRtnValue = DBTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtDateTime:
						lsRtnValue = DBDateTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtBoolean:
						lsRtnValue = moDecoder.DecodeBoolean(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtDouble:
						lsRtnValue = moDecoder.DecodeDouble(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtSingle:
						lsRtnValue = moDecoder.DecodeSingle(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtDecimal:
						lsRtnValue = moDecoder.DecodeDecimal(psValue).ToString();
						break;
					case DataTypeGroupEnum.dtCurrency:
						lsRtnValue = moDecoder.DecodeCurrency(psValue).ToString();
						break;
				}
			}
			return lsRtnValue;
		}

		/// <summary>
		/// Formats one value as an SQL literal for INSERT, UPDATE and attribute filters. Null in
		/// any letter case becomes NULL for every group except the two BLOB groups, which handle
		/// null in their own cases. A psBlobValueSubstibute of = means the real value is used; any
		/// other text is emitted verbatim in place of a BLOB value.
		/// </summary>
		string GetValue(string psValue, int peDataTypeGroup, string psBlobValueSubstibute)
		{
			string lsRtnValue = string.Empty;

			// ToLower makes the null test case-insensitive; the BLOB exclusions send null BLOB
			// values on to their own cases below.
			if (psValue.ToLower().Equals("null") && !peDataTypeGroup.Equals((int)DataTypeGroupEnum.dtCharBLOB) && !peDataTypeGroup.Equals((int)DataTypeGroupEnum.dtBinaryBLOB))
			{
				return "NULL";
			}
			else
			{
				switch ((DataTypeGroupEnum)peDataTypeGroup)
				{
					case DataTypeGroupEnum.dtVarChar:
						lsRtnValue = DBString(moDecoder.DecodeString(psValue, "%2C", ","), false, 255);
						break;
					case DataTypeGroupEnum.dtCharBLOB:
						// When a substitute is given, it is used even if the value is null.
						if (!psBlobValueSubstibute.Equals("="))
						{
							lsRtnValue = psBlobValueSubstibute;
						}
						else if (string.Compare(psValue, "null", true) == 0)
						{
							lsRtnValue = "NULL";
						}
						else
						{
							lsRtnValue = DBString(moDecoder.DecodeString(psValue, "%2C", ","), true, 255);
						}
						break;
					case DataTypeGroupEnum.dtInteger:
					case DataTypeGroupEnum.dtUnsignedInteger:
						lsRtnValue = DBInteger(psValue);
						break;
					case DataTypeGroupEnum.dtDate:
						lsRtnValue = DBDate(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtTime:
						lsRtnValue = DBTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtDateTime:
						lsRtnValue = DBDateTime(moDecoder.DecodeDate(psValue));
						break;
					case DataTypeGroupEnum.dtBoolean:
						// DBBool turns booleans into 0 or -1, unlike DecodeValue, which writes
						// True or False.
						lsRtnValue = DBBool(moDecoder.DecodeBoolean(psValue));
						break;
					case DataTypeGroupEnum.dtDouble:
						// Numbers are decoded, written as culture text and then normalized by
						// DBNumber so that a dot is the decimal mark.
						lsRtnValue = DBNumber(moDecoder.DecodeDouble(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtSingle:
						lsRtnValue = DBNumber(moDecoder.DecodeSingle(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtDecimal:
						lsRtnValue = DBNumber(moDecoder.DecodeDecimal(psValue).ToString());
						break;
					case DataTypeGroupEnum.dtCurrency:
						lsRtnValue = DBNumber(moDecoder.DecodeCurrency(psValue).ToString());
						break;
					// A binary BLOB is never written from its value here: it becomes either the
					// substitute text or NULL.
					case DataTypeGroupEnum.dtBinaryBLOB:
						if (!psBlobValueSubstibute.Equals("="))
						{
							lsRtnValue = psBlobValueSubstibute;
						}
						else
						{
							lsRtnValue = "NULL";
						}
						break;
					// dtUnknown, like any group with no case, returns an empty string.
					case DataTypeGroupEnum.dtUnknown:
						break;
				}
			}
			return lsRtnValue;
		}

		/// <summary>
		/// Checks and normalizes integer text, including comma-separated lists. Each part is parsed
		/// as a decimal with NumberStyles.Integer and the invariant culture, which allows
		/// surrounding white space and a leading sign but no decimal point, so " 42,-7" becomes
		/// 42,-7. Parsing into decimal accepts values wider than a 64-bit integer. An empty part,
		/// as in 1,,2, or a part such as 1.5 throws FormatException with the whole input in its
		/// message.
		/// </summary>
		private string DBInteger(string psValue)
		{
			string[] lsParts = psValue.Split(',');
			for (int i = 0; i < lsParts.Length; i++)
			{
				decimal ldValue;
				if (!decimal.TryParse(lsParts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out ldValue))
				{
					throw new FormatException("Invalid integer value: " + psValue);
				}
				// Writing the part back from the parsed decimal drops leading zeros and a plus
				// sign, so +007 becomes 7.
				lsParts[i] = ldValue.ToString(CultureInfo.InvariantCulture);
			}
			return string.Join(",", lsParts);
		}

		/// <summary>
		/// false gives 0 and true gives -1.
		/// </summary>
		string DBBool(bool pbBoolean)
		{
			if (!pbBoolean)
			{
				return "0";
			}
			else
			{
				return "-1";
			}
		}

		/// <summary>
		/// The backslash escapes make the # signs and the colons literal, so the result looks like
		/// " #yyyyMMdd 14:05:09# " with a single space on each side. No format provider is passed,
		/// so the current culture's calendar sets the year, month and day digits.
		/// </summary>
		string DBDateTime(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\#yyyyMMdd HH\\:mm\\:ss\\# ");
		}

		/// <summary>
		/// Same form without the time, " #yyyyMMdd# " with surrounding spaces, so date filters
		/// compare whole days.
		/// </summary>
		string DBDate(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\#yyyyMMdd\\# ");
		}

		/// <summary>
		/// The date part is a fixed literal in the pattern, so only the time of day varies. The
		/// invariant culture keeps / and : exactly as written, which places every time condition on
		/// one shared date.
		/// </summary>
		string DBTime(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\#12/30/1899 HH:mm:ss\\# ", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Removes the thousands separator first and then swaps the decimal separator for a dot.
		/// With . as thousands and , as decimal, 1.234,5 becomes 1234,5 and then 1234.5; swapping
		/// first would give 1.234.5, and removing the dots would then leave 12345.
		/// </summary>
		string DBNumber(string psNumberstr)
		{
			string lsNum = string.Empty;

			return psNumberstr.Trim().Replace(mrg.modGeneral.GetThousandSeparator(), "").Replace(mrg.modGeneral.GetDecimalSeparator(), ".");
		}

		/// <summary>
		/// Quotes text as an SQL string literal. Null or empty text gives two quotes, NUL
		/// characters become backslash-zero, single quotes are doubled, and unless pbIsLargeText is
		/// set the text is cut to plLength characters.
		/// </summary>
		string DBString(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
		{

			string sRet = string.Empty;

			if (string.IsNullOrEmpty(psParameterValue))
            {
				return "''";
            }

			sRet = psParameterValue;

			sRet = sRet.Replace(((char)0000).ToString(), "\\0");

			// Doubling comes before truncation, so the length limit also counts the doubled
			// quotes.
			sRet = sRet.Replace("'", "''");


			if (!pbIsLargeText)
			{
				if (sRet.Length > plLength)
				{
					sRet = sRet.Substring(0, plLength);
				}
			}

			// If it was a quote character and the slash was added to it. If you trim the 
			//last character you cause a bad thing to happen by leaving a trailing slash.
			if ((sRet.Length - sRet.TrimEnd('\'').Length) % 2 == 1)
			{
				// An odd number of trailing quotes means the cut split a doubled pair. ab'' cut to
				// three characters is ab', which ends in one quote, so that quote is removed to
				// give ab; without a cut the trailing count is always even, because every quote
				// was doubled.
				sRet = sRet.Substring(0, sRet.Length - 1);
			}


			return "'" + sRet + "'";
		}

		/// <summary>
		/// Builds a condition on alias.[column] for text values. Every value passes through
		/// DBString with its default 255-character cut, and the pattern operators add % before
		/// DBString runs. For example, begins-with ab gives LIKE 'ab%' and contains ab gives LIKE
		/// '%ab%'.
		/// </summary>
		string GetStringCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;

			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoBeginsWith:
					lsCondition = psAlias + ".[" + psColumn + "] LIKE " + DBString(psValue + "%");
					break;
				case DbConditionOperatorEnum.dcoDoesNotBeginWith:
					lsCondition = psAlias + ".[" + psColumn + "] NOT LIKE " + DBString(psValue + "%");
					break;
				case DbConditionOperatorEnum.dcoEndsWith:
					lsCondition = psAlias + ".[" + psColumn + "] LIKE " + DBString("%" + psValue);
					break;
				case DbConditionOperatorEnum.dcoDoesNotEndWith:
					lsCondition = psAlias + ".[" + psColumn + "] NOT LIKE " + DBString("%" + psValue);
					break;
				case DbConditionOperatorEnum.dcoContains:
					// With an empty value, contains becomes LIKE '' rather than '%%', so it
					// matches only empty text; does-not-contain mirrors this with NOT LIKE ''.
					if (!psValue.Length.Equals(0))
					{
						lsCondition = psAlias + ".[" + psColumn + "] LIKE " + DBString("%" + psValue + "%");
					}
					else
					{
						lsCondition = psAlias + ".[" + psColumn + "] LIKE " + DBString("");
					}
					break;
				case DbConditionOperatorEnum.dcoDoesNotContain:
					if (!psValue.Length.Equals(0))
					{
						lsCondition = psAlias + ".[" + psColumn + "] NOT LIKE " + DBString("%" + psValue + "%");
					}
					else
					{
						lsCondition = psAlias + ".[" + psColumn + "] NOT LIKE " + DBString("");
					}
					break;
				case DbConditionOperatorEnum.dcoEqualto:
					lsCondition = psAlias + ".[" + psColumn + "] = " + DBString(psValue);
					break;
				case DbConditionOperatorEnum.dconotequalto:
					lsCondition = psAlias + ".[" + psColumn + "] <> " + DBString(psValue);
					break;
				default:
					// An operator that has no text form is reported through RaiseError with the
					// operator name and the column; if control returns, the condition stays empty.
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetStringCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}

			return lsCondition;
		}

		/// <summary>
		/// Receives the value already decoded by DecodeValue and inserts it unquoted after the
		/// operator. When the value is the exact text NULL, comparisons become null tests: =,
		/// &lt;=, &gt;= and the null operator give IS NULL, while &lt;&gt;, &lt;, &gt; and not-null
		/// give IS NOT NULL.
		/// </summary>
		string GetDecimalCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;

			//Fix for the isue with Char operation always fetches and dsiplays records
			if (!psValue.Equals("NULL"))
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
						break;
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
						break;
					case DbConditionOperatorEnum.dcoEqualto:
						lsCondition = psAlias + ".[" + psColumn + "] = " + psValue;
						break;
					case DbConditionOperatorEnum.dconotequalto:
						lsCondition = psAlias + ".[" + psColumn + "] <> " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThan:
						lsCondition = psAlias + ".[" + psColumn + "] < " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThan:
						lsCondition = psAlias + ".[" + psColumn + "] > " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
						lsCondition = psAlias + ".[" + psColumn + "] <= " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
						lsCondition = psAlias + ".[" + psColumn + "] >= " + psValue;
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetDecimalCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}

			}
			else
			{
				// A comparison with NULL never evaluates to true in SQL, so each operator is
				// mapped onto IS NULL or IS NOT NULL instead.
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
						break;
					case DbConditionOperatorEnum.dconotequalto:
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetDecimalCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			return lsCondition;
		}

		/// <summary>
		/// Works like GetDecimalCondition and adds bit tests and list operators. psValue is the
		/// output of DBInteger, so for IN and NOT IN it may be a comma list, giving for example IN
		/// (1,2,3).
		/// </summary>
		string GetIntegerCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			//Fix for the isue with Char operation always fetches and dsiplays records
			if (!psValue.Equals("NULL"))
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
						break;
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
						break;
					case DbConditionOperatorEnum.dcoEqualto:
						lsCondition = psAlias + ".[" + psColumn + "] = " + psValue;
						break;
					case DbConditionOperatorEnum.dconotequalto:
						lsCondition = psAlias + ".[" + psColumn + "] <> " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThan:
						lsCondition = psAlias + ".[" + psColumn + "] < " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThan:
						lsCondition = psAlias + ".[" + psColumn + "] > " + psValue;
						break;
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
						lsCondition = psAlias + ".[" + psColumn + "] <= " + psValue;
						break;
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
						lsCondition = psAlias + ".[" + psColumn + "] >= " + psValue;
						break;
					case DbConditionOperatorEnum.dcoContains:
						// The C# \\ emits one backslash. Reading \ as integer division, (col\v)
						// mod 2 = 1 tests whether the bit worth v is set when v is a power of two:
						// for col 6 and v 4, 6\4 is 1 and 1 mod 2 is 1, so it matches, while col 3
						// gives 0 and does not.
						lsCondition = "(" + psAlias + ".[" + psColumn + "]\\" + psValue + ") mod 2 = 1 ";
						break;
					case DbConditionOperatorEnum.dcoDoesNotContain:
						lsCondition = "(" + psAlias + ".[" + psColumn + "]\\" + psValue + ") mod 2 = 0 ";
						break;
					case DbConditionOperatorEnum.dcoIn:
						lsCondition = psAlias + ".[" + psColumn + "] IN (" + psValue + ")";
						break;
					case DbConditionOperatorEnum.dcoNotIn:
						lsCondition = psAlias + ".[" + psColumn + "] NOT IN (" + psValue + ")";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetIntegerCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			else
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
						break;
					case DbConditionOperatorEnum.dconotequalto:
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetIntegerCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			return lsCondition;
		}

		/// <summary>
		/// Builds date-time conditions: period bounds are taken from DateTime.Today or DateTime.Now
		/// and formatted with DBDateTime into BETWEEN or comparison clauses. Only the exact text
		/// NULL skips decoding and leaves the parameter at OLE date 0. The count operators read
		/// their count as the decoded date's OLE Automation serial rounded to an integer, so a
		/// value that decodes to serial 3 means 3 units and NULL means 0.
		/// </summary>
		string GetDateTimeCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			DateTime ldParameterDate1 = DateTime.FromOADate(0);
			DateTime ldPeriodStartDate = DateTime.FromOADate(0);
			DateTime ldPeriodEndDate = DateTime.FromOADate(0);
			string lsFilterStartDate = string.Empty;
			string lsFilterEndDate = string.Empty;

			if (!psValue.Equals("NULL"))
			{
				ldParameterDate1 = moDecoder.DecodeDate(psValue);
			}

			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoYesterday:
					ldPeriodStartDate = DateTime.Today.AddDays(-1);
					// 86399 seconds is one second short of a day, so the range runs from midnight
					// to 23:59:59 of yesterday.
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoToday:
					ldPeriodStartDate = DateTime.Today;
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoTomorrow:
					ldPeriodStartDate = DateTime.Today.AddDays(1);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextSevenDays:
					// Starts at the current moment rather than at midnight and ends 7 days plus
					// 86399 seconds later.
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastSevenDays:
					// Runs back exactly 7 days from the current moment.
					ldPeriodEndDate = DateTime.Now;
					ldPeriodStartDate = ldPeriodEndDate.AddDays(-7);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextWeek:
					// DayOfWeek counts Sunday as 0, so adding 7 - day + 1 lands on a Monday: on a
					// Wednesday (3) it adds 5, and on a Sunday (0) it adds 8. The end is 7 days
					// later minus one second, the following Sunday at 23:59:59.
					ldPeriodStartDate = DateTime.Today.AddDays(NUMBER_OF_DAYS_IN_WEEK - (int)DateTime.Today.DayOfWeek + 1);
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastWeek:
					// Subtracting the day number goes back to this week's Sunday. One second
					// before that is last Saturday at 23:59:59, and the start then moves back 7
					// days. On a Wednesday the range runs from the Sunday ten days earlier to the
					// Saturday four days earlier.
					ldPeriodStartDate = DateTime.Today.AddDays(-1 * (int)DateTime.Today.DayOfWeek);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(-7); // For US WEEK start with sunday add 

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				// 1 - day lands on this week's Monday for Monday through Saturday (a Wednesday
				// adds -2) and on the next day for a Sunday (adds 1); the range ends 7 days later
				// minus one second.
				case DbConditionOperatorEnum.dcoThisWeek:
					// for US WEEK start Adding 1 for sunday, for ROW we need to remove 1 akaa +2
					ldPeriodStartDate = DateTime.Today.AddDays(1 - (int)DateTime.Today.DayOfWeek);
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;

				case DbConditionOperatorEnum.dcoThisMonth:
					// Subtracting Day - 1 days moves to the first of the month, so on the 17th it
					// goes back 16 days; adding a month and removing a second then gives the last
					// day at 23:59:59.
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					// The end is taken one second before the first of this month, before the start
					// moves back a month, so the range covers the whole previous month whatever
					// its length.
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddMonths(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextMonth:
					// AddMonths clamps a 31st to the last day of a shorter month, and the
					// following move to day 1 then gives the first of next month in every case.
					ldPeriodStartDate = DateTime.Today.AddMonths(1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisYear:
					// Year bounds run from 1 January at midnight to 31 December at 23:59:59 of the
					// year taken from DateTime.Now.
					ldPeriodStartDate = new DateTime(DateTime.Now.Year, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year - 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXDays:
					ldPeriodEndDate = DateTime.Now;
					// The count is subtracted from the current moment, so the range is a rolling
					// window that ends now.
					ldPeriodStartDate = ldPeriodEndDate.AddDays((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXDays:
					ldPeriodStartDate = DateTime.Now;
					// Ends the counted number of days ahead, plus 86399 seconds.
					ldPeriodEndDate = ldPeriodStartDate.AddDays((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXWeeks:
					ldPeriodStartDate = DateTime.Today.AddDays(-7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					// Goes back 7 × count days, then shifts by 1 - (today's day number - the
					// current culture's first day of the week). Whole weeks keep the weekday, so
					// with Sunday as the first day and today a Wednesday the shift is -2, landing
					// on the Monday of that earlier week.
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXWeeks:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					// After moving 7 × count days ahead, steps back to the culture's first day of
					// that week and removes one second. The time of day comes from DateTime.Now,
					// so the end is one second before that clock time on the week's first day.
					ldPeriodEndDate = ldPeriodEndDate.AddDays(-1 * ((int)ldPeriodEndDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXMonths:
					// Moves back count months from now and then to the first of that month; the
					// time of day stays that of DateTime.Now.
					ldPeriodStartDate = DateTime.Now.AddMonths((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXMonths:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddMonths((Convert.ToInt32(ldParameterDate1.ToOADate())));
					// Moves count months ahead, to the 1st, one more month ahead and back one
					// second. The range therefore ends one second before the current clock time on
					// the first of the month after the target month.
					ldPeriodEndDate = ldPeriodEndDate.AddDays(1 - ldPeriodEndDate.Day);
					ldPeriodEndDate = ldPeriodEndDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXYears:
					// Starts on 1 January of the year count years back and runs until now; a count
					// of 0 starts on this year's 1 January.
					ldPeriodStartDate = new DateTime(DateTime.Today.Year - Convert.ToInt32(ldParameterDate1.ToOADate()), 1, 1);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXYears:
					ldPeriodStartDate = DateTime.Now;
					// Adding count + 1 to the year and removing one second ends at the last second
					// of the year count years ahead; with count 2, that is 31 December of the year
					// after next.
					ldPeriodEndDate = new DateTime(DateTime.Today.Year + Convert.ToInt32(ldParameterDate1.ToOADate()) + 1, 1, 1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXHours:
					ldPeriodEndDate = DateTime.Now;
					// Hour windows use the same count as the day operators, stepped in hours from
					// the current moment.
					ldPeriodStartDate = ldPeriodEndDate.AddHours((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXHours:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddHours((Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLessThan:
				case DbConditionOperatorEnum.dcoBefore:
					// The comparison operators use the decoded value itself as the bound, written
					// with its time of day.
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + ".[" + psColumn + "] < " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThan:
				case DbConditionOperatorEnum.dcoAfter:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + ".[" + psColumn + "] > " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoEqualto:
				case DbConditionOperatorEnum.dcoOn:
					ldPeriodStartDate = ldParameterDate1;
					// Equality covers the 86399 seconds after the given moment, which is the whole
					// day when the value is at midnight; the not-equal case below excludes the
					// same span with NOT BETWEEN.
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLessThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrBefore:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + ".[" + psColumn + "] <= " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrAfter:
					lsFilterEndDate = DBDateTime(ldParameterDate1);
					lsCondition = psAlias + ".[" + psColumn + "] >= " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dconotequalto:
					ldPeriodStartDate = ldParameterDate1;
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(86399);

					lsFilterStartDate = DBDateTime(ldPeriodStartDate);
					lsFilterEndDate = DBDateTime(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] NOT BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsAccessSQLBuilder:GetDateTimeCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}
			return lsCondition;
		}

		/// <summary>
		/// Follows GetDateTimeCondition but formats every bound with DBDate, so the time of day is
		/// dropped; a bound such as start + 7 days - 1 second prints as the date six days after the
		/// start. The single-day operators compare with = instead of BETWEEN, and the week
		/// operators measure from the current culture's first day of the week.
		/// </summary>
		string GetDateCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			DateTime ldParameterDate1 = DateTime.FromOADate(0);
			DateTime ldPeriodStartDate = DateTime.FromOADate(0);
			DateTime ldPeriodEndDate = DateTime.FromOADate(0);
			string lsFilterStartDate = string.Empty;
			string lsFilterEndDate = string.Empty;

			if (!psValue.Equals("NULL"))
			{
				ldParameterDate1 = moDecoder.DecodeDate(psValue);
			}

			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoYesterday:
					ldPeriodStartDate = DateTime.Today.AddDays(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoToday:
					ldPeriodStartDate = DateTime.Today;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoTomorrow:
					ldPeriodStartDate = DateTime.Today.AddDays(1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoNextSevenDays:
					ldPeriodStartDate = DateTime.Today;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastSevenDays:
					ldPeriodEndDate = DateTime.Today;
					ldPeriodStartDate = ldPeriodEndDate.AddDays(-7);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);
					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextWeek:
					// With Sunday as the first day (0) and today a Wednesday (3), 7 - 3 + 0 = 4
					// moves to next Sunday; the end, 7 days later less one second, prints as the
					// following Saturday.
					ldPeriodStartDate = DateTime.Today.AddDays(NUMBER_OF_DAYS_IN_WEEK - (int)DateTime.Today.DayOfWeek + (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastWeek:
					// Goes back (day - first day) days to the start of this week. The end is the
					// day before that, and the start then moves back 7 days, which gives the whole
					// previous week as dates.
					ldPeriodStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodStartDate.AddDays(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(-7); // For US WEEK start with sunday add 

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisWeek:
					// Uses the same start as the last-week case; the end prints as the sixth day
					// after it.
					ldPeriodStartDate = DateTime.Today.AddDays(-1 * ((int)DateTime.Today.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodStartDate.AddDays(NUMBER_OF_DAYS_IN_WEEK);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastMonth:
					ldPeriodStartDate = DateTime.Today.AddDays(1 - DateTime.Today.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddSeconds(-1);
					ldPeriodStartDate = ldPeriodStartDate.AddMonths(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextMonth:
					// Starts from DateTime.Now rather than Today, but DBDate drops the time, so
					// the printed bounds are whole dates.
					ldPeriodStartDate = DateTime.Now.AddMonths(1);
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = ldPeriodStartDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoThisYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year - 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextYear:
					ldPeriodStartDate = new DateTime(DateTime.Now.Year + 1, 1, 1);
					ldPeriodEndDate = ldPeriodStartDate.AddYears(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXDays:
					ldPeriodEndDate = DateTime.Now;
					// DBDate drops the time from DateTime.Now, so the range runs over whole dates
					// from count days ago to today.
					ldPeriodStartDate = ldPeriodEndDate.AddDays((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXDays:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(86399);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXWeeks:
					ldPeriodStartDate = DateTime.Today.AddDays(-7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					// Uses the shifted start's own weekday, which equals today's because whole
					// weeks were subtracted, so the start matches the one in the date-time
					// builder.
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ((int)ldPeriodStartDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXWeeks:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddDays(7 * (Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddDays(-1 * ((int)ldPeriodEndDate.DayOfWeek - (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek));
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXMonths:
					ldPeriodStartDate = DateTime.Now.AddMonths((-1 * Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodStartDate = ldPeriodStartDate.AddDays(1 - ldPeriodStartDate.Day);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXMonths:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = ldPeriodStartDate.AddMonths((Convert.ToInt32(ldParameterDate1.ToOADate())));
					ldPeriodEndDate = ldPeriodEndDate.AddDays(1 - ldPeriodEndDate.Day);
					ldPeriodEndDate = ldPeriodEndDate.AddMonths(1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLastXYears:
					ldPeriodStartDate = new DateTime(DateTime.Today.Year - Convert.ToInt32(ldParameterDate1.ToOADate()), 1, 1);
					ldPeriodEndDate = DateTime.Now;

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoNextXYears:
					ldPeriodStartDate = DateTime.Now;
					ldPeriodEndDate = new DateTime(DateTime.Today.Year + Convert.ToInt32(ldParameterDate1.ToOADate()) + 1, 1, 1);
					ldPeriodEndDate = ldPeriodEndDate.AddSeconds(-1);

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsFilterEndDate = DBDate(ldPeriodEndDate);

					lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsFilterStartDate + " AND " + lsFilterEndDate;
					break;
				case DbConditionOperatorEnum.dcoLessThan:
				case DbConditionOperatorEnum.dcoBefore:
					// The parameter is printed with the current culture and parsed back before
					// DBDate drops its time; each comparison below uses the resulting date.
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] < " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThan:
				case DbConditionOperatorEnum.dcoAfter:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] > " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoEqualto:
				case DbConditionOperatorEnum.dcoOn:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] = " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoLessThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrBefore:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] <= " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
				case DbConditionOperatorEnum.dcoOnOrAfter:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] >= " + lsFilterStartDate;
					break;
				case DbConditionOperatorEnum.dconotequalto:
					ldPeriodStartDate = DateTime.Parse(ldParameterDate1.ToString());

					lsFilterStartDate = DBDate(ldPeriodStartDate);
					lsCondition = psAlias + ".[" + psColumn + "] <> " + lsFilterStartDate;
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetDateCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}
			return lsCondition;
		}

		/// <summary>
		/// Compares times through DBTime, which places every time on one fixed date, so only the
		/// time of day takes part. A non-null value is decoded once and reused for each operator;
		/// the exact text NULL switches to the same null-test mapping as the numeric builders.
		/// </summary>
		string GetTimeCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			DateTime ldTime = DateTime.FromOADate(0);
			string lsTime = string.Empty;
			DateTime ldStartTime = DateTime.FromOADate(0);
			DateTime ldEndTime = DateTime.FromOADate(0);
			string lsStartTime = string.Empty;
			string lsEndTime = string.Empty;

			if (!psValue.Equals("NULL"))
			{
				ldTime = moDecoder.DecodeDate(psValue);
				lsTime = DBTime(ldTime);

				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
						break;
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
						break;
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoOn:
						lsCondition = psAlias + ".[" + psColumn + "] = " + lsTime;
						break;
					case DbConditionOperatorEnum.dconotequalto:
						lsCondition = psAlias + ".[" + psColumn + "] <> " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoBefore:
						lsCondition = psAlias + ".[" + psColumn + "] < " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoAfter:
						lsCondition = psAlias + ".[" + psColumn + "] > " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoOnOrBefore:
						lsCondition = psAlias + ".[" + psColumn + "] <= " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoOnOrAfter:
						lsCondition = psAlias + ".[" + psColumn + "] >= " + lsTime;
						break;
					case DbConditionOperatorEnum.dcoLastXHours:
						ldEndTime = DateTime.Now;
						// The hour count is the decoded value's OLE serial rounded to an integer,
						// as in the date builders; after DBTime, both bounds keep only their time
						// of day.
						ldStartTime = ldEndTime.AddHours((-1 * Convert.ToInt32(ldTime.ToOADate())));

						lsStartTime = DBTime(ldStartTime);
						lsEndTime = DBTime(ldEndTime);

						lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsStartTime + " AND " + lsEndTime;
						break;
					case DbConditionOperatorEnum.dcoNextXHours:
						ldStartTime = DateTime.Now;
						ldEndTime = ldStartTime.AddHours((Convert.ToInt32(ldTime.ToOADate())));

						lsStartTime = DBTime(ldStartTime);
						lsEndTime = DBTime(ldEndTime);

						lsCondition = psAlias + ".[" + psColumn + "] BETWEEN " + lsStartTime + " AND " + lsEndTime;
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetTimeCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}
			else
			{
				switch ((DbConditionOperatorEnum)plOperator)
				{
					case DbConditionOperatorEnum.dcoEqualto:
					case DbConditionOperatorEnum.dcoLessThanEqualTo:
					case DbConditionOperatorEnum.dcoGreaterThanEqualTo:
					case DbConditionOperatorEnum.dcoNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
						break;
					case DbConditionOperatorEnum.dconotequalto:
					case DbConditionOperatorEnum.dcoLessThan:
					case DbConditionOperatorEnum.dcoGreaterThan:
					case DbConditionOperatorEnum.dcoNotNull:
						lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
						break;
					default:
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetTimeCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
						break;
				}
			}

			return lsCondition;
		}

		/// <summary>
		/// psValue comes from DecodeValue, so it is True, False or NULL, and it is inserted
		/// unquoted after = or &lt;&gt;; any operator other than these and the two null tests goes
		/// to RaiseError.
		/// </summary>
		string GetBooleanCondition(string psAlias, string psColumn, int plOperator, string psValue)
		{
			string lsCondition = string.Empty;
			switch ((DbConditionOperatorEnum)plOperator)
			{
				case DbConditionOperatorEnum.dcoNotNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NOT NULL ";
					break;
				case DbConditionOperatorEnum.dcoNull:
					lsCondition = psAlias + ".[" + psColumn + "] IS NULL ";
					break;
				case DbConditionOperatorEnum.dcoEqualto:
					lsCondition = psAlias + ".[" + psColumn + "] = " + psValue;
					break;
				case DbConditionOperatorEnum.dconotequalto:
					lsCondition = psAlias + ".[" + psColumn + "]<> " + psValue;
					break;
				default:
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CONDITION_COMPARISON_OPERATOR_IS_NOT_VALID, "DbMsXMLSQLBuilder:GetBooleanCondition method", modGeneral.GetComparisonOperatorString((DbConditionOperatorEnum)plOperator), psColumn);
					break;
			}
			return lsCondition;
		}
	}
}
