/*
 * Builds and serves the described result columns of a query, held as rows of a DataTable. Init
 * fills that table either from every column of a DbColumns set or from a comma-separated column
 * list. In that list, unknown names are dropped and entries starting with COUNT( or MAX( become
 * expression columns. Init must run before lookups, Count or enumeration see any data. Lookups by
 * index or name create a new DbDataColumn from the matching row, and GetString flattens the whole
 * table into delimited text. The collection is its own enumerator, so loops over one instance
 * share one position.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace mrg
{
	/// <summary>
	/// Summary description for DbDataColumns.
	/// </summary>
	public class DbDataColumns : IEnumerator, IEnumerable
	{
		/// <summary>
		/// One row per column, with column_name, data_type_group, ordinal_position, column_type
		/// and, for aggregates, column_expression. Null until Init runs.
		/// </summary>
		private DataTable moRSColumns;
		/// <summary>
		/// 0 means ready to read the first row and -1 means empty or finished, not the usual
		/// before-first position.
		/// </summary>
		private int miIndex = -1;
		/// <summary>
		/// Column built by the latest MoveNext and returned by Current.
		/// </summary>
		private DbDataColumn moColumn;
		private string msGetString = string.Empty;

		public DbDataColumns()
		{
			moColumn = new DbDataColumn();
		}

		public void Init(DbColumns poColumns, string psColumnSet)
		{
			string[] laColSet = null;
			DbColumn loColumn = null;

			// The field is reassigned here, so rows from an earlier Init are no longer reached
			// through this instance.
			moRSColumns = modGeneral.DataColumnRS();

			// An empty or null column set takes every column in order, with ordinals 1 to Count.
			if (string.IsNullOrEmpty(psColumnSet))
			{
				for (int iCnt = 0; iCnt < poColumns.Count; iCnt++)
				{
					loColumn = poColumns.Item(iCnt);
					DataRow loRow = moRSColumns.NewRow();
					loRow["column_name"] = loColumn.ColumnName;
					loRow["data_type_group"] = loColumn.DataTypeGroup;
					loRow["ordinal_position"] = iCnt + 1;
					loRow["column_type"] = modGeneral.DateColumnTypeEnum.dctColumn;
					moRSColumns.Rows.Add(loRow);
					loColumn = null;
				}
			}
			else
			{
				// Empty entries are dropped but entries are not trimmed. Text after ", " keeps its
				// leading space, so " COUNT(*) AS n" does not reach the aggregate branches below.
				laColSet = psColumnSet.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				for (int iCnt = 0; iCnt < laColSet.Length; iCnt++)
				{
					try
					{
						// A lookup that throws NullReferenceException is treated as a name not in
						// the set.
						loColumn = poColumns.Item(laColSet[iCnt]);
					}
					catch (System.NullReferenceException ex)
					{
						loColumn = null;
					}

					if (loColumn != null)
					{
						DataRow loRow = moRSColumns.NewRow();
						loRow["column_name"] = loColumn.ColumnName;
						loRow["data_type_group"] = loColumn.DataTypeGroup;
						// The ordinal is the entry's 1-based place in the list, counting skipped
						// entries. If "bogus" is neither a known column nor an aggregate,
						// "a,bogus,b" yields ordinals 1 and 3.
						loRow["ordinal_position"] = iCnt + 1;
						loRow["column_type"] = modGeneral.DateColumnTypeEnum.dctColumn;
						moRSColumns.Rows.Add(loRow);
					}
					else if (laColSet[iCnt].ToUpper().StartsWith("COUNT("))
					{
						// The pattern's parentheses form a group and do not match literally, so
						// any upper-cased entry with " AS " after COUNT matches.
						if (Regex.IsMatch(laColSet[iCnt].ToUpper(), @"COUNT(.*) AS .*"))
						{
							DataRow loRow = moRSColumns.NewRow();
							// The name is the last space-separated word. For "COUNT(*) AS total",
							// LastIndexOf(" ") is 11, Substring(11) is " total" and Trim gives
							// "total".
							loRow["column_name"] = laColSet[iCnt].Substring(((laColSet[iCnt] == string.Empty ? 0 : laColSet[iCnt].LastIndexOf(" ") + 1))-1).Trim();
							loRow["data_type_group"] = DataTypeGroupEnum.dtInteger;
							loRow["ordinal_position"] = iCnt + 1;
							loRow["column_type"] = modGeneral.DateColumnTypeEnum.dctColumnExpression;
							// The expression is the text before the first space, for example
							// "COUNT(*)" from the same entry.
							loRow["column_expression"] = laColSet[iCnt].Substring(0, Math.Min(laColSet[iCnt].IndexOf(' ') + 1, laColSet[iCnt].Length)).Trim();
							moRSColumns.Rows.Add(loRow);
						}
						else
						{
							DataRow loRow = moRSColumns.NewRow();
							// Without an alias the name is made from the ordinal, so "COUNT(*)" as
							// third entry becomes "Column3", and the whole entry is the
							// expression.
							loRow["column_name"] = "Column" + (iCnt + 1).ToString();
							loRow["data_type_group"] = DataTypeGroupEnum.dtInteger;
							loRow["ordinal_position"] = iCnt + 1;
							loRow["column_type"] = modGeneral.DateColumnTypeEnum.dctColumnExpression;
							loRow["column_expression"] = laColSet[iCnt];
							moRSColumns.Rows.Add(loRow);
						}
					}
					else if (laColSet[iCnt].ToUpper().StartsWith("MAX("))
					{
						if (Regex.IsMatch(laColSet[iCnt].ToUpper(), @"MAX(.*) AS .*"))
						{
							DataRow loRow = moRSColumns.NewRow();
							loRow["column_name"] = laColSet[iCnt].Substring(((laColSet[iCnt] == string.Empty ? 0 : laColSet[iCnt].LastIndexOf(" ") + 1))-1).Trim();
							// MAX results are typed as text, while COUNT results above are
							// integers.
							loRow["data_type_group"] = DataTypeGroupEnum.dtVarChar;
							loRow["ordinal_position"] = iCnt + 1;
							loRow["column_type"] = modGeneral.DateColumnTypeEnum.dctColumnExpression;
							loRow["column_expression"] = laColSet[iCnt].Substring(0, Math.Min(laColSet[iCnt].IndexOf(' ') + 1, laColSet[iCnt].Length)).Trim();
							moRSColumns.Rows.Add(loRow);
						}
						else
						{
							DataRow loRow = moRSColumns.NewRow();
							loRow["column_name"] = "Column" + (iCnt + 1).ToString();
							loRow["data_type_group"] = DataTypeGroupEnum.dtVarChar;
							loRow["ordinal_position"] = iCnt + 1;
							loRow["column_type"] = modGeneral.DateColumnTypeEnum.dctColumnExpression;
							loRow["column_expression"] = laColSet[iCnt];
							moRSColumns.Rows.Add(loRow);
						}
					}
					
					loColumn = null;
				}
			}

			miIndex = (moRSColumns.Rows.Count > 0 ? 0 : -1);
		}
		/// <summary>
		/// Check if DbDataColumn object identified by an index exist in the collection.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public bool Exist(int vntIndexKey)
		{
			return Exist<int>(vntIndexKey);
		}
		
		/// <summary>
		/// Check if DbDataColumn object identified by a key exist in the collection.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public bool Exist(string vntIndexKey)
		{
			return Exist<string>(vntIndexKey);
		}

		/// <summary>
		/// Returns DbDataColumn object identified by an index value.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public DbDataColumn Item(int vntIndexKey)
		{
			return Item<int>(vntIndexKey);
		}
		
		/// <summary>
		/// Returns DbDataColumn object identified by a key value.
		/// </summary>
		/// <param name="vntIndexKey"></param>
		/// <returns></returns>
		public DbDataColumn Item(string vntIndexKey)
		{
			return Item<string>(vntIndexKey);
		}
		
		private bool Exist<T>(T vntIndexKey)
		{
			bool lbIsExist = false;

			try
			{
				// Item signals a miss by throwing, so Exist turns the two exceptions it can raise
				// into false.
				lbIsExist = (Item<T>(vntIndexKey) != null);
			}
			catch (System.IndexOutOfRangeException ex)
			{
				lbIsExist = false; 
			}
			catch (System.NullReferenceException ex)
			{
				lbIsExist = false; 
			}
			return lbIsExist;
		}

		private DbDataColumn Item<T>(T vntIndexKey)
		{
			DataRow loRow = null;
			DbDataColumn loColumn = null;

			if (moRSColumns != null && moRSColumns.Rows.Count > 0)
			{
				// A string key searches column_name. Any other key is converted to an int index:
				// an index at or past Count finds no row, and a negative one makes the row indexer
				// throw IndexOutOfRangeException.
				if (vntIndexKey.GetType() == typeof(System.String))
				{
					// Quotes are doubled for the DataTable filter syntax, so "it's" is matched as
					// 'it''s'. The first matching row wins.
					DataRow[] laRow = moRSColumns.Select("column_name = '" + Convert.ToString(vntIndexKey).Replace("'", "''") + "'");
					loRow = (laRow != null && laRow.Length > 0 ? laRow[0] : null);
				}
				else
					loRow = (Convert.ToInt32(vntIndexKey) < moRSColumns.Rows.Count ? moRSColumns.Rows[Convert.ToInt32(vntIndexKey)] : null);

				if (loRow != null)
				{
					loColumn = new DbDataColumn();
					// Each call returns a new object that carries only the name, type group and
					// ordinal. column_type and column_expression stay in the table.
					loColumn.Init(Convert.ToString(loRow["column_name"]), Convert.ToInt32(loRow["data_type_group"]), Convert.ToInt32(loRow["ordinal_position"]));
				}
			}

			// A miss, including any lookup before Init, throws NullReferenceException rather than
			// returning null.
			if (loColumn == null)
				throw new NullReferenceException("Requested item does not exist in the collection.");

			return loColumn;
		}
		
		/// <summary>
		/// Return the no. of elements in the collection.
		/// </summary>
		public int Count
		{
			get
			{
			    if (moRSColumns == null)
					return 0;

				return moRSColumns.Rows.Count;
			}
		}
		
		/// <summary>
		/// Required to satisfy IEnumerable interface.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// Returns this same instance after Reset, so nested loops over one collection move one
			// shared position.
			IEnumerator loEnumerator = (IEnumerator)this;
			loEnumerator.Reset();
			return loEnumerator;
		}

		/// <summary>
		/// Return a serialized stream of string with caller supplied column and row delimiters.
		/// </summary>
		/// <param name="psColumnDelimiter"></param>
		/// <param name="psRowDelimiter"></param>
		/// <returns></returns>
		public string GetString(string psColumnDelimiter, string psRowDelimiter)
		{
				if (moRSColumns == null || moRSColumns.Rows.Count == 0)
					msGetString = string.Empty;
				else
				{
					StringBuilder sb = new StringBuilder();

					foreach (DataRow row in moRSColumns.Rows)
					{
						int iCnt = 0;
			
						// Every table column is written, including column_type and
						// column_expression, with nulls as empty text and the column delimiter
						// only between fields.
						foreach(Object data in row.ItemArray)
						{
							if (row.IsNull(iCnt) == false)
								sb.Append(data.ToString());
							else
								sb.Append(string.Empty);

							iCnt++;

							if (iCnt != row.ItemArray.Length)
								sb.Append(psColumnDelimiter);
						}
						sb.Append(psRowDelimiter);
					}

					msGetString = sb.ToString();
					// Drops the trailing row delimiter, so with ";" two rows give "row1;row2"
					// rather than "row1;row2;". The result is also kept in msGetString.
					msGetString = msGetString.Substring(0, msGetString.Length - (psRowDelimiter == null ? 0 : psRowDelimiter.Length));
				}

			return msGetString;
		}

		object IEnumerator.Current
		{
			get
			{
				// After the last successful MoveNext, Current still returns that last column. Once
				// MoveNext has returned false it is null.
				return (miIndex == -1 ? null : moColumn);
			}
		}
		
		bool IEnumerator.MoveNext()
		{
			bool lbMoveNext = false;

			if (miIndex == -1) 
				return lbMoveNext;

			if (moRSColumns != null)
			{
				// Reads row miIndex and then advances, so the index already points at the next row
				// while Current holds this one.
				if (miIndex < moRSColumns.Rows.Count)
				{
					moColumn = new DbDataColumn();
					moColumn.Init(Convert.ToString(moRSColumns.Rows[miIndex]["column_name"]),
									Convert.ToInt32(moRSColumns.Rows[miIndex]["data_type_group"]),
									Convert.ToInt32(moRSColumns.Rows[miIndex]["ordinal_position"]));

					miIndex++;

					lbMoveNext = true;
				}
				else
					miIndex = -1;
			}

			return lbMoveNext;
		}

		void IEnumerator.Reset()
		{
			miIndex = -1;
			if (moRSColumns != null)
			{
				if (moColumn == null)
					moColumn = new DbDataColumn();

				// Sets the index to 0 when rows exist, as Init does, so enumeration restarts from
				// the first row.
				miIndex = (moRSColumns.Rows.Count > 0 ? 0 : -1);
			}
		}
	}
}
