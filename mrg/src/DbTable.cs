/*
 * Wraps table metadata. DbTable pairs a catalog with one table name and builds new column and
 * index collections on demand. DbTables lists the catalog's tables from the DataTable its session
 * reader returns. DbTables.Init must run before lookups or enumeration. Lookups by name or index
 * create a new DbTable on every call, and a miss throws NullReferenceException, which Exist turns
 * into false. Each GetEnumerator call gets its own copy, so nested loops over one DbTables do not
 * share a position.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace mrg
{
	/// <summary>
	/// Summary description for DbTable.
	/// </summary>
	public class DbTable
	{
		private string msTablename = string.Empty;
		private DbCatalog moDB;

		public string TableName
		{
			get { return msTablename; }
		}

		public DbColumns Columns
		{
			get
			{
				// Each read makes and initialises a new collection from the catalog and table
				// name, so repeated reads repeat that work and return different objects.
				DbColumns loCols
					= new DbColumns();
				loCols.Init(moDB, msTablename);
				return loCols;
			}
		}
		
		public DbIndexes Indexes
		{
			get
			{
				// As with Columns, every read returns a newly initialised collection.
				DbIndexes loIndexes
					= new DbIndexes();
				loIndexes.Init(moDB, msTablename);
				return loIndexes;
			}
		}
		
		/// <summary>
		/// Identify the DB and the table.
		/// </summary>
		/// <param name="poDB"></param>
		/// <param name="psTableName"></param>
		public void Init(DbCatalog poDB, string psTableName)
		{
			moDB = poDB;
			
			msTablename = psTableName;
		}

		/// <summary>
		/// Return the table name.
		/// </summary>
		/// <param name="psColumnDelimiter"></param>
		/// <returns></returns>
		public string GetString(string psColumnDelimiter)
		{
			// The delimiter is ignored, because the text for a table is only its name.
			return msTablename;
		}
	}
	
	/// <summary>
	/// Summary description for DbTables.
	/// </summary>
	public class DbTables : IEnumerator, IEnumerable
	{
		private int miIndex = -1;
		private DbCatalog moDB;
		/// <summary>
		/// Rows from the session reader's Tables, kept from Init. Lookups use its table_name
		/// column.
		/// </summary>
		private DataTable moRSTablesTable;
		private DbTable moTable;
		
		public DbTables()
		{
			moTable = new DbTable();
		}
		
		public void Init(DbCatalog poDB)
		{
			moDB = poDB;
			IDBSession loDbSession = moDB.Session;
			// The DataTable returned here is kept and used by every later lookup, Count, GetString
			// and enumeration.
			moRSTablesTable = loDbSession.DbReader().Tables;
			// 0 marks rows ready to enumerate and -1 an empty list, matching the enumerator's
			// convention.
			miIndex = (moRSTablesTable.Rows.Count > 0 ? 0 : -1);
		}
		
		public bool Exist(int vntIndexKey)
		{
			return Exist<int>(vntIndexKey);
		}
		
		public bool Exist(string vntIndexKey)
		{
			return Exist<string>(vntIndexKey);
		}
		
		public DbTable Item(int vntIndexKey)
		{
			return Item<int>(vntIndexKey);
		}

		public DbTable Item(string vntIndexKey)
		{
			return Item<string>(vntIndexKey);
		}
		
		private bool Exist<T>(T vntIndexKey)
		{
			bool lbIsExist = false;

			try
			{
				// A negative index throws IndexOutOfRangeException and a miss throws
				// NullReferenceException. Both mean absent.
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

		private DbTable Item<T>(T vntIndexKey)
		{
			DataRow loRow = null;
			DbTable loTable = null;

			if (moRSTablesTable != null && moRSTablesTable.Rows.Count > 0)
			{
				if (vntIndexKey.GetType() == typeof(System.String))
				{
					// Name lookup doubles single quotes for the Select filter and takes the first
					// match.
					DataRow[] laRow = moRSTablesTable.Select("table_name = '" + Convert.ToString(vntIndexKey).Replace("'", "''") + "'");
					loRow = (laRow != null && laRow.Length > 0 ? laRow[0] : null);
				}
				else
					loRow = (Convert.ToInt32(vntIndexKey) < moRSTablesTable.Rows.Count ? moRSTablesTable.Rows[Convert.ToInt32(vntIndexKey)] : null);

				if (loRow != null)
				{
					loTable = new DbTable();
					loTable.Init(moDB, Convert.ToString(loRow["table_name"]));
				}
			}

			// Also thrown before Init, when no table list is loaded.
			if (loTable == null)
				throw new NullReferenceException("Requested item does not exist in the collection.");

			return loTable;
		}
		
		public int Count
		{
			get
			{
				if (moRSTablesTable == null)
					return 0;

				return moRSTablesTable.Rows.Count;
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			// The copy shares the catalog and DataTable but has its own index, so each loop starts
			// at the first table without disturbing another.
			DbTables loCopy = new DbTables();
			loCopy.moDB = moDB;
			loCopy.moRSTablesTable = moRSTablesTable;
			IEnumerator loEnumerator = (IEnumerator)loCopy;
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
			string lsGetString = string.Empty;
			if (moRSTablesTable == null || moRSTablesTable.Rows.Count == 0)
				return lsGetString;

			StringBuilder sb = new StringBuilder();

			foreach (DataRow row in moRSTablesTable.Rows)
			{
				int iCnt = 0;

				// All columns of the reader's table are written, with nulls as empty text and the
				// column delimiter only between fields.
				foreach (Object data in row.ItemArray)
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

			lsGetString = sb.ToString();
			// Removes the final row delimiter. A null delimiter counts as length 0, so nothing is
			// cut.
			return lsGetString.Substring(0, lsGetString.Length - (psRowDelimiter ?? string.Empty).Length);
		}

		object IEnumerator.Current
		{
			get
			{
				// Current stays on the last table after the final successful MoveNext and becomes
				// null once MoveNext returns false.
				return (miIndex == -1 ? null : moTable);
			}
		}
		
		bool IEnumerator.MoveNext()
		{
			bool lbMoveNext = false;

			if (miIndex == -1)
				return lbMoveNext;

			if (moRSTablesTable != null)
			{
				// Builds the table for row miIndex before advancing the index.
				if (miIndex < moRSTablesTable.Rows.Count)
				{
					moTable = new DbTable();
					moTable.Init(moDB, Convert.ToString(moRSTablesTable.Rows[miIndex]["table_name"]));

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
			if (moRSTablesTable != null)
			{
				if (moTable == null)
					moTable = new DbTable();

				// Returns to the first row when any exist. An empty list stays at -1, so MoveNext
				// returns false at once.
				miIndex = (moRSTablesTable.Rows.Count > 0 ? 0 : -1);
			}
		}
	}
}
