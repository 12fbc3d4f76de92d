/*
 * Holds an index's table, name and primary-key and unique flags, all set through Init, and
 * serializes them for the SQL builders; its column collection is rebuilt from the catalog on every
 * access.
 */
using System.Text;

namespace mrg {
	public class DbIndex {
		private DbCatalog moDB;
		private string msTablename = string.Empty;
		private string msIndexName = string.Empty;
		private bool mbPrimaryKey = false;
		private bool mbUnique = false;

		public string IndexName {
			get {
				return msIndexName;
			}
		}
		public string TableName {
			get {
				return msTablename;
			}
		}

		public bool PrimaryKey {
			get {
				return mbPrimaryKey;
			}
		}
		public bool Unique {
			get {
				return mbUnique;
			}
		}

		public DbIdxColumns Columns {
			get {
				// Every access builds a new DbIdxColumns for this table and index.
				DbIdxColumns loIdxColumns = new DbIdxColumns();
				loIdxColumns.Init(moDB, msTablename, msIndexName);
				return loIdxColumns;
			}
		}

		/// <summary>
		/// True is written as -1; table t with index ix, primary but not unique, gives "t,ix,-1,0".
		/// </summary>
		public string GetString(string psColumnDelimiter) {
			StringBuilder lsBuilder = new StringBuilder();
			lsBuilder.Append(msTablename);
			lsBuilder.Append(psColumnDelimiter);
			lsBuilder.Append(msIndexName);
			lsBuilder.Append(psColumnDelimiter);
			lsBuilder.Append((mbPrimaryKey ? -1 : 0).ToString());
			lsBuilder.Append(psColumnDelimiter);
			lsBuilder.Append((mbUnique ? -1 : 0).ToString());
			return lsBuilder.ToString();
		}

		public void Init(DbCatalog poDB, string psTableName, string psIndexName, bool pbPrimaryKey, bool pbUnique) {
			moDB = poDB;
			msTablename = psTableName;
			msIndexName = psIndexName;
			mbPrimaryKey = pbPrimaryKey;
			mbUnique = pbUnique;
		}

		/// <summary>Flag bits of an index (the plFlagBitMask of the SQL builders).</summary>
		public enum IndexPropertyOptions {
			pmPrimaryKey = 1,
			pmUnique = 2
		}
	}
}
