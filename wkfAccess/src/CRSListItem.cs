/*
 * Holds one data row's values keyed by lowercased column name, in column order, with database
 * nulls stored as null. The first Init builds the dictionary from the row's table columns; later
 * Init calls overwrite values by name, so one item can be refilled row after row.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using WkfHelper;

namespace wkfAccess {
	public class CRSListItem : IListItem {
		OrderedDictionary moProperties;
		object[] msArray = new object[301];

		public object GetValue(string psColumnHeader) {
			if (moProperties != null) {
				// Lowercasing the header makes lookups ignore case.
				return moProperties[psColumnHeader.ToLower()];
			} else {
				return null;
			}
		}

		/// <param name="poDataRow"></param>
		public void Init(DataRow poDataRow) {
			if (moProperties == null) {
				LoadSchema(poDataRow);
			} else {
				foreach (DataColumn oCol in poDataRow.Table.Columns) {
					moProperties[oCol.ColumnName.ToLower()] = poDataRow[oCol.ColumnName] == DBNull.Value ? null : poDataRow[oCol.ColumnName];
				}
			}
		}

		/// <param name="poDataRow"></param>
		private void LoadSchema(DataRow poDataRow) {
			if (poDataRow.Table.Columns.Count == 0) {
				moProperties = null;
				return;
			}

			moProperties = new OrderedDictionary();
			foreach (DataColumn oCol in poDataRow.Table.Columns) {
				moProperties.Add(oCol.ColumnName.ToLower(), poDataRow[oCol.ColumnName] == DBNull.Value ? null : poDataRow[oCol.ColumnName]);
			}
		}
	}
}
