/*
 * Loads the column catalog of one table into a DataTable through the catalog session's reader and
 * exposes each row as a DbColumn, either by position or name through Item and Exist, or by
 * enumeration. The collection is its own enumerator: GetEnumerator resets the shared cursor
 * miIndex and returns this, so loops nested over the same instance share one position. Each
 * MoveNext and each Item call builds a new DbColumn from a row, so callers get separate snapshots.
 * Init must run first; until then Count is 0, GetString returns an empty string and Item throws.
 */
using System;
using System.Collections;
using System.Data;


namespace mrg
{
	public class DbColumns :IEnumerator , IEnumerable
	{
		private IDBReader moDBReader;
		private DataTable moRSColumnsTable;
		/// <summary>
		/// Last DbColumn built by MoveNext and returned by Current. The constructor seeds it with
		/// an empty column.
		/// </summary>
		private DbColumn moColumn;
		/// <summary>
		/// Row that the next MoveNext reads. -1 means the table is empty or enumeration has
		/// finished, and MoveNext returns false until Reset.
		/// </summary>
		private int miIndex = -1;
		
		public DbColumns()
		{
			moColumn = new DbColumn();
		}

        /// <summary>
        /// Load RecordSet with all columns properties
        /// </summary>

		public void Init(DbCatalog poDB, string psTableName)
        {
			IDBSession loSession;
			
			loSession = poDB.Session;
			moDBReader = loSession.DbReader();
			loSession = null;

			// The returned table must carry the columns table_name through is_nullable that
			// MoveNext and Item read; a missing one makes those lookups throw.
			moRSColumnsTable = moDBReader.TableColumns(psTableName);

			// An empty result leaves the cursor at -1, so enumeration yields nothing.
			miIndex = (moRSColumnsTable.Rows.Count > 0 ? 0 : -1);
		}



		public bool Exist(int vntIndexKey)
        {
			return(this.Exist<int>(vntIndexKey));
		}
		
        public bool Exist(string vntIndexKey)
        {
		    return(this.Exist<string>(vntIndexKey));
		}
		
        public DbColumn Item(int vntIndexKey)
        {
			return(this.Item<int>(vntIndexKey));
		}

		public DbColumn Item(string vntIndexKey)
        {
			return(this.Item<string>(vntIndexKey));
		}



		public int Count
        {
            get
            {
				if(moRSColumnsTable == null)
                {
					return(0);
				}
				else
					{
					return(moRSColumnsTable.Rows.Count);
				}				
			}
		}
		
        



		public IEnumerator GetEnumerator()
        {
			((IEnumerator) this).Reset();

			return (IEnumerator) this;
		}



        /// <summary>
        /// Dumps the raw rows, using every column of the reader's table in table order, not only
        /// the eleven mapped fields; DBNull cells become empty text. With "," and ";", rows (a, b)
        /// and (c, DBNull) give "a,b;c,", because each row gets a trailing row delimiter and the
        /// last one is cut off.
        /// </summary>
        public string GetString(string psColumnDelimiter, string psRowDelimiter)
        {
			string lsBuf = String.Empty;

			if(moRSColumnsTable != null && moRSColumnsTable.Rows.Count > 0)
            {
				System.Text.StringBuilder lobjBuffer = new System.Text.StringBuilder();

				foreach(DataRow loRow in moRSColumnsTable.Rows)
                {
					int liCellPos = 0;
					foreach (object loCell in loRow.ItemArray)
					{
						if(loRow.IsNull(liCellPos))
                        {
							lobjBuffer.Append(String.Empty);
						}
                        else
                        {
							lobjBuffer.Append(loCell.ToString());
						}

						liCellPos ++;
						
						// The delimiter goes only between cells, so a row never ends with one.
						if(liCellPos != loRow.ItemArray.Length)
                        {
							lobjBuffer.Append(psColumnDelimiter);
						}
					}
					
                    lobjBuffer.Append(psRowDelimiter);
				}

				lsBuf = lobjBuffer.ToString();
				// A null row delimiter appended nothing, so nothing is trimmed.
				lsBuf = lsBuf.Substring(0, lsBuf.Length - (psRowDelimiter == null ? 0 : psRowDelimiter.Length));
			}
			
			return(lsBuf);
		}




      object IEnumerator.Current
      {
          get
          {
				// After the end, or on an empty table, Current is null. Before the first MoveNext
				// it is the seeded empty column.
				if(miIndex == -1)
                {
					return(null);
				}

				return(moColumn); 
			}
		}

		bool IEnumerator.MoveNext()
        {
			bool llRet = false;
			
			if(miIndex == -1)
            {
				return(llRet);
			}

			if(moRSColumnsTable != null)
            {
				if(miIndex < moRSColumnsTable.Rows.Count)
                {
					// A new instance on each step leaves columns already handed out unchanged.
					moColumn = new DbColumn();
					moColumn.Init(
						Convert.ToString(moRSColumnsTable.Rows[miIndex]["table_name"]),
						Convert.ToString(moRSColumnsTable.Rows[miIndex]["column_name"]),
						Convert.ToInt32(moRSColumnsTable.Rows[miIndex]["ordinal_position"]),
						Convert.ToInt32(moRSColumnsTable.Rows[miIndex]["data_type"]),
						Convert.ToInt32(moRSColumnsTable.Rows[miIndex]["data_type_group"]),
						Convert.ToBoolean(moRSColumnsTable.Rows[miIndex]["has_default"]),
						Convert.ToString(moRSColumnsTable.Rows[miIndex]["column_default"]),
						Convert.ToInt32(moRSColumnsTable.Rows[miIndex]["numeric_precision"]),
						Convert.ToInt32(moRSColumnsTable.Rows[miIndex]["numeric_scale"]),
						Convert.ToInt32(moRSColumnsTable.Rows[miIndex]["character_maximum_length"]),
						Convert.ToBoolean(moRSColumnsTable.Rows[miIndex]["is_nullable"])
						);
					
					// The cursor advances only after the row is built, so Current refers to the
					// row just read.
					miIndex = (miIndex + 1);
					
					llRet = true;
				}
                else
                {
					// Past the last row the cursor becomes -1, so repeated calls keep returning
					// false until Reset.
					miIndex = -1;
				}
			}
			
			return(llRet);
		}


		void IEnumerator.Reset()
        {
			miIndex = -1;
			
			if(moRSColumnsTable != null)
            {
				if(moColumn == null)
                {
					moColumn = new DbColumn();
				}

				// Rewinds to row 0 rather than before it, because MoveNext reads the row at
				// miIndex before advancing.
				miIndex = (moRSColumnsTable.Rows.Count > 0 ? 0 : -1);
			}
		}
		
		/// <summary>
		/// Turns lookup failures into false. Item throws NullReferenceException when nothing
		/// matches, and an IndexOutOfRangeException is caught as well.
		/// </summary>
		private bool Exist<T>(T vntIndexKey)
        {
			bool llRet = false;
			
			try	{
				llRet = (this.Item<T>(vntIndexKey) == null) ? false : true;
			}
			catch(IndexOutOfRangeException)	{
				llRet = false;
			}
			catch(NullReferenceException)	{
				llRet = false;
			}
			
			return(llRet);
		}



        private DbColumn Item<T>(T vntIndexKey)
        {
			DataRow loRow = null;
			var loReturn = (DbColumn) null;

			if(moRSColumnsTable != null && moRSColumnsTable.Rows.Count > 0)
            {
				// The runtime type of the key picks the lookup: a string matches column_name, and
				// any other key is converted to an int row position.
				if(vntIndexKey.GetType() == typeof(String))
                {
					// Single quotes are doubled, so a name such as a'b stays one literal inside
					// the Select filter. Only the first matching row is used.
					DataRow[] loDrs = moRSColumnsTable.Select("column_name = '" + Convert.ToString(vntIndexKey).Replace("'", "''") + "'");
					loRow = ((loDrs != null) && (loDrs.Length > 0) ? loDrs[0] : null); 
				}
                else
                {
					// A position at or past Count yields no row, and so leads to the not-found
					// exception below.
					loRow = (Convert.ToInt32(vntIndexKey) < moRSColumnsTable.Rows.Count ? moRSColumnsTable.Rows[Convert.ToInt32(vntIndexKey)] : null); 
				}
				
				if(loRow != null)
                {
					loReturn = new DbColumn();

					loReturn.Init(
						Convert.ToString(loRow["table_name"]),
						Convert.ToString(loRow["column_name"]),
						Convert.ToInt32(loRow["ordinal_position"]),
						Convert.ToInt32(loRow["data_type"]),
						Convert.ToInt32(loRow["data_type_group"]),
						Convert.ToBoolean(loRow["has_default"]),
						Convert.ToString(loRow["column_default"]),
						Convert.ToInt32(loRow["numeric_precision"]),
						Convert.ToInt32(loRow["numeric_scale"]),
						Convert.ToInt32(loRow["character_maximum_length"]),
						Convert.ToBoolean(loRow["is_nullable"])
						);
				}
			}

			// A missing item throws instead of returning null; Exist relies on this to answer
			// false.
			if(loReturn == null)
            {
				throw new NullReferenceException("Requested item does not exist in the collection.");
			}

			return(loReturn);
		}
	}
}
