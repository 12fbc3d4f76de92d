/*
 * Runs a query and exposes the resulting System.Data.DataTable as rows of typed cells. Init must
 * supply the persist context, and Filter must supply the query, before any other access. Every
 * public member lazily calls Load, which prepares the query, derives the view columns, builds a
 * template CDataRow and executes the query. Item builds a new CDataRow per call. Enumeration and
 * the IEntityIterator members instead reload the single shared moDataRow in place, using miIndex
 * as the next row to read and -1 as the end marker. Serialize writes the whole table as XML.
 */
using dmsHelper;
using System;
using System.Reflection;
using System.IO;
using System.Collections;

namespace renvevex {

	[DefaultMember("Item")]public class CDataView:IEntityIterator
,IEnumerator
,IObjectRepository
,IXMLSerializer
,IEnumerable {

		private IPersistContext moPersistCtx;
		
		private DependencyTypeEnum meDependencyType;
		
		private int mlReferenceID;
		
		private bool mbCacheObject;
		
		private IQuery moQuery;
		
		private CViewColumns moColumns;
		
		/// <summary>
		/// Shared row object, created once by Load and overwritten by every MoveNext. A reference
		/// kept from one iteration therefore shows the next row's values.
		/// </summary>
		private IPersistData moDataRow;
		
		/// <summary>
		/// Reused argument for MoveNext; Init copies the cache and object-space settings into it.
		/// </summary>
		private CLoadFromDataset moLoadArgument;
		
		private string msObjectSpaceID = string.Empty;
		
		/// <summary>
		/// Zero-based index of the next row MoveNext will load. It is -1 once iteration has passed
		/// the last row or the table is empty.
		/// </summary>
		private int miIndex;
		
		private string msPrimaryKey = string.Empty;

		System.Data.DataTable mrsDataView;
		
		public CViewColumns Columns {
			get {
				return moColumns;
			}
		}


		public string PrimaryKey {
			get {
				return msPrimaryKey;
			}
			set {
				msPrimaryKey = value;
			}
		}
		public CDataView () {
			moLoadArgument = new CLoadFromDataset();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

		public bool Exist(int piIndexKey) {
			if (!mbDatasetLoaded) {
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsDataView, ErrorModeEnum.IgnoreAndContinue);
		}


		public bool Exist(string psIndexKey) {
			if (!mbDatasetLoaded) {
				Load();
			}
			// The filter names PrimaryKey with a %0 placeholder and passes the key separately, so
			// PrimaryKey must be set first.
			return moddmsHelper.CheckIfObjectExists(msPrimaryKey + " = %0", psIndexKey, mrsDataView, ErrorModeEnum.IgnoreAndContinue);
		}


		public CDataRow Item(int piIndexKey) {

			IPersistData row;
			System.Data.DataRow rw ;

			if (!mbDatasetLoaded) {
				Load();
			}
			if (mrsDataView == null) {
				return null;
			}
			// The index is zero-based: with 3 rows, 0 to 2 return a row and 3 or more return null.
			if (piIndexKey >= mrsDataView.Rows.Count) {
				return null;
			}
			rw = mrsDataView.Rows[piIndexKey];
			// A new CDataRow is built on each call, so returned rows stay independent of each
			// other and of the enumerator's shared row.
			row = new CDataRow();
			row.PersistContext = moPersistCtx;
			CLoadViewColumns oArgument = new CLoadViewColumns();
			oArgument.ViewColumns = Columns;
			row.Load(oArgument);

			var oLoadArgument = new CLoadFromDataset();
			oLoadArgument.Cache = mbCacheObject;
			oLoadArgument.ObjectSpaceID = msObjectSpaceID;
			oLoadArgument.Fields = rw;
			row.Load(oLoadArgument);
			return (CDataRow)row;
		}


		public CDataRow Item(string psIndexKey) {
			IPersistData row = null;
			if (!mbDatasetLoaded) {
				Load();
			}
			if (mrsDataView != null && mrsDataView.Rows.Count > 0) {
				// The key goes into the DataTable.Select expression as a quoted literal. Only the
				// first match is used.
				System.Data.DataRow[] oRows = mrsDataView.Select(msPrimaryKey + " = '" + psIndexKey.Replace("'", "''") + "'");
				if (oRows != null && oRows.Length > 0) {

					row = new CDataRow();
					row.PersistContext = moPersistCtx;
					CLoadViewColumns oArgument = new CLoadViewColumns();
					oArgument.ViewColumns = Columns;
					row.Load(oArgument);

					var oLoadArgument = new CLoadFromDataset();
					oLoadArgument.Cache = mbCacheObject;
					oLoadArgument.ObjectSpaceID = msObjectSpaceID;
					oLoadArgument.Fields = oRows[0];
					row.Load(oLoadArgument);
				}
			}
			// Returns null when the table is empty or nothing matches.
			return (CDataRow)row;
		}


		public string ExportData(ExportFormatEnum plFormat) {
			return string.Empty;
		}

		long mObjCount;
		bool mbDatasetLoaded;
		


		public int Count {
			
			get {
				if (!mbDatasetLoaded) {
					Load();
				}
				// Returns 0 when the query returned no table. The next access then tries Load
				// again, because mbDatasetLoaded stays false.
				return (int)mObjCount;
			}
		}

		private bool Load() {
			mrsDataView = null;
			// Columns and the template row are built only while moDataRow is null, so they follow
			// the query used at the first load. The query itself is executed again on every call.
			if (moDataRow == null) {
				((CQuery)moQuery).Prepare((IDB)moPersistCtx);
				CQueryAnalyser oAnalayser = new CQueryAnalyser();
				moColumns = new CViewColumns();
				oAnalayser.GetCustomQueryColumns(moColumns, (IDB)moPersistCtx, (CQuery)moQuery);

				moDataRow = new CDataRow();
				moDataRow.PersistContext = moPersistCtx;
				CLoadViewColumns oArgument = new CLoadViewColumns();
				oArgument.ViewColumns = Columns;
				moDataRow.Load(oArgument);
			}

			mrsDataView = moPersistCtx.Execute(moQuery);
			if (mrsDataView != null) {
				mObjCount = mrsDataView.Rows.Count;
				mbDatasetLoaded = true;
			}
			else {
				mObjCount = 0;
				mbDatasetLoaded = false;
			}
			return true;
		}
		
		public IEnumerator GetEnumerator () {
			if (!mbDatasetLoaded) {
				Load();
			}
			((IEnumerator)this).Reset();
			// The view is its own enumerator, so only one enumeration can run at a time. Reset has
			// already put miIndex on the first row.
			return this;
		}


		IQuery IObjectRepository.Filter {
			get {
				return moQuery;
			}
			set {
				if (moQuery != null) {
					moQuery = null;
				}
				// Setting a new query leaves mbDatasetLoaded unchanged, so a table already loaded
				// is kept until Load runs again.
				moQuery = value;
			}
		}


		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID) {
			moPersistCtx = poPersistContext;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}
		
		#region IEntityIterator Interface

		int IEntityIterator.Count {
			get {
				return Count;
			}
		}
		/// <summary>
		/// Returns the shared row whatever miIndex is, so after the end it still holds the last row
		/// loaded.
		/// </summary>
		IEntity IEntityIterator.CurrentItem() {
			return (IEntity)moDataRow;
		}
		bool IEntityIterator.IsDone() {
			if (miIndex == -1) {
				return true;
			}
			return false;

		}
		/// <summary>
		/// After Reset, MoveNext loads the first row into the shared row, so CurrentItem is valid
		/// straight away.
		/// </summary>
		void IEntityIterator.Reset() {
			((IEnumerator)this).Reset();
			((IEnumerator)this).MoveNext();
		}
		void IEntityIterator.GetNext() {
			((IEnumerator)this).MoveNext();
		}
		void IEntityIterator.Skip(int piSkipCount) {
			if (piSkipCount > 0 && miIndex != -1) {
				// miIndex is already one past the current row, so subtracting one makes MoveNext
				// land piSkipCount rows ahead. After Reset, row 0 is loaded and miIndex is 1;
				// Skip(2) sets miIndex to 2, MoveNext loads row 2 and leaves miIndex at 3.
				miIndex = miIndex + piSkipCount - 1;
				((IEnumerator)this).MoveNext();
			}
		}
		#endregion
		#region IEnumerator Interface
		object IEnumerator.Current {
			
			get {
				if (miIndex == -1) {
					return null;
				}
				else {
					return moDataRow;
				}
			}
		} 
		//implementation of the MoveNext method
		bool IEnumerator.MoveNext() {

			if (miIndex == -1) {
				return false;
			}
			else {
				// This is the same as miIndex < Count. With 3 rows, indices 0, 1 and 2 load, and
				// the fourth call sets -1 and returns false.
				if (mrsDataView != null && mrsDataView.Rows.Count >=  miIndex + 1) {
					var row = moDataRow;
					moLoadArgument.Fields = mrsDataView.Rows[miIndex];
					row.Load(moLoadArgument);
					miIndex++;
				}
				else {
					miIndex = -1;
				}
			}

			if (miIndex == -1) {
				return false;
			}
			return true;
		}
		//implementation of Reset
		void IEnumerator. Reset () {
			if (!mbDatasetLoaded) {
				Load();
			}
			if (mrsDataView != null && mrsDataView.Rows.Count > 0) {
				miIndex = 0;
			}
			else {
				miIndex = -1;
			}

		}
		#endregion
		#region IXMLSerializer Interface 
		void IXMLSerializer.Deserialize(string psXML) {
			//No Code
		}
		string IXMLSerializer.Serialize() {

			string ret = string.Empty;

			if (!mbDatasetLoaded) {
				Load();
			}
			if (mrsDataView == null) {
				return ret;
			}
			// DataTable.WriteXml needs a table name, so one is set before writing; it also names
			// each row element in the output.
			mrsDataView.TableName = "MasterView";
			using(MemoryStream stm = new MemoryStream()) {
				using(System.IO.StreamWriter wtr = new StreamWriter(stm)) {
					mrsDataView.WriteXml(wtr);
					// Flush pushes buffered text into the memory stream before it is read back.
					wtr.Flush();
					using(StreamReader stmRdr = new StreamReader(stm)) {
						// The stream is rewound because writing left its position at the end.
						stm.Position = 0;
						ret = stmRdr.ReadToEnd();
						stmRdr.Close();
					}
					wtr.Close();
				}
				stm.Close();
			}
			return ret;
		}
		#endregion
	}
}
