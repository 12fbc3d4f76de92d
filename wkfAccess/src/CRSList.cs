using System.Data;
using WkfHelper;

namespace wkfAccess {
	/// <summary> 
	/// Implementation of an IListIterator for the MS Access provider 
	/// </summary>
	public class CRSList :IListIterator {
		private int miIndex;
		private DataTable moRS;
		/// <summary> the current list item </summary>
		private CRSListItem moListItem;
		/// <summary> any more items left in the list? </summary>
		private bool mbNextItem = false;
		private string msKey = string.Empty;

		/// <summary> Initializes the list with the supplied data set. </summary>
		/// <param name="poRecordset">The data table set with the data.</param>
		public void Init( DataTable poRecordset ) {
			moRS = poRecordset;
			moListItem = new CRSListItem();
		}

		/// <summary> Define the key to be used for the ccurrent list iterator. </summary>
		/// <param name="psKey">The column to be used as an index key</param>
		public void SetKey( string psKey ) {
			msKey = psKey;
		}

		/// <summary> Returns the number of rows in the list </summary>
		/// <returns>Returns the number of rows (the Records collection in an ADO RS model)</returns>
		public int Count() {
			int Count = 0;
			if (moRS == null) {
				Count = 0;
			} else {
				Count = moRS.Rows.Count;
			}
			return Count;
		}

		/// <summary> Returns the current list item from the list. </summary>
		/// <remarks> This supports the current list item maintained for an ADO recordset </remarks>
		/// <returns>Returns the current list item (Ado Recordset)</returns>
		public IListItem CurrentItem() {
			var oRet = ( IListItem )null;

			if (mbNextItem) {
				oRet = moListItem;
			}// else returing a null object

			return oRet;
		}

		public bool Exists( ref object pvIndexKey ) {
			return false;
		}

		/// <summary> Returning a null object
		/// </summary>
		/// <param name="pvIndexKey"></param>
		/// <returns> null as appropriate. </returns>
		public IListItem GetItem( ref object pvIndexKey ) {
			return null;
		}

		/// <summary> 
		/// Returns a boolean if there is another row to iterate over
		/// as well as updating the internal current record pointer. 
		/// </summary>
		/// <returns> true if 'another' row exists. false if no more rows exist</returns>
		public bool GetNext() {
			if (miIndex == -1) {
				return false;
			}
			if (( moRS == null ) || ( miIndex > ( moRS.Rows.Count - 1 ) )) {
				var oRet = false;
				mbNextItem = false;
				return oRet;
			}
			moListItem.Init( moRS.Rows[miIndex] );
			miIndex++;
			mbNextItem = ( miIndex <= moRS.Rows.Count );
			return mbNextItem;
		}

		/// <summary> Resets the internal current record pointer to the first record.</summary>
		public void Reset() {
			miIndex = -1;
			if (moRS != null) {
				miIndex = moRS.Rows.Count > 0 ? 0 : -1;
				if (moListItem == null && miIndex != -1) {
					moListItem = new CRSListItem();
				}
			}
			if (miIndex != -1) {
				mbNextItem = false;
			}
		}

		/// <summary> Does the GetNext() to the number of records in the list.</summary>
		/// <param name="plSkipCount">The number of items to move the list iterator</param>
		public void Skip( int plSkipCount ) {
			if (moRS != null && moRS.Rows.Count > 0) {
				miIndex = ( plSkipCount > moRS.Rows.Count ) ? ( moRS.Rows.Count - 1 ) : ( plSkipCount - 1 );
				if (miIndex < 0) {
					miIndex = 0;
					mbNextItem = false;
					return;
				}
				moListItem.Init( moRS.Rows[miIndex] );
				miIndex++;
				mbNextItem = true ;
			} else {
				mbNextItem = false;
			}
		}
	}
}
