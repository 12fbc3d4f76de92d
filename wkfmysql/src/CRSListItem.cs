/*
 * Exposes one database row as a lookup keyed by lower-cased column name, with DBNull stored as
 * null. The first Init with a non-empty table builds the dictionary through LoadSchema. Later Init
 * calls overwrite entries in place, so one item can be refilled from successive rows.
 */
using System;
using WkfHelper;
using System.Data;
using System.Collections.Specialized;

namespace wkfmysql
{

   public class CRSListItem : WkfHelper.IListItem
   {

      private System.Object[] msArray = new System.Object[301];
      /// <summary>
      /// Null until a row with at least one column is loaded, and entries keep the table's column
      /// order.
      /// </summary>
      private OrderedDictionary moProperties;

      /// <summary>
      /// Lower-casing the header makes lookups ignore case: a column "UserId" holding DBNull is
      /// stored as "userid" → null, so GetValue("USERID") returns null, as it does for an unknown
      /// name.
      /// </summary>
      public System.Object GetValue(System.String psColumnHeader)
      {
         if ((this.moProperties != null))
         {
            return this.moProperties[psColumnHeader.ToLower()];
         } else
            return null;
      }

      public void Init(DataRow poDataRow)
      {
         if ((this.moProperties == null))
         {
            this.LoadSchema(poDataRow);
         } else
         {
            DataColumnCollection dataColumns;
            dataColumns = poDataRow.Table.Columns;
            foreach (DataColumn oDataColumn in dataColumns)
            {
               // The indexer setter adds any column name not seen before, so a row with extra
               // columns grows the dictionary.
               this.moProperties[oDataColumn.ColumnName.ToLower()] = ((poDataRow[oDataColumn.ColumnName] == System.DBNull.Value) ? null : poDataRow[oDataColumn.ColumnName]);
            }
         }
      }

      private void LoadSchema(DataRow poDataRow)
      {
         // A table with no columns leaves moProperties null, so the next Init tries LoadSchema
         // again.
         if ((poDataRow.Table.Columns.Count == 0))
         {
            this.moProperties = null;
         } else
         {
            this.moProperties = new OrderedDictionary();
            DataColumnCollection dataColumns = poDataRow.Table.Columns;
            foreach (DataColumn oDataColumn in dataColumns)
            {
               this.moProperties.Add(oDataColumn.ColumnName.ToLower(), ((poDataRow[oDataColumn.ColumnName] == System.DBNull.Value) ? null : poDataRow[oDataColumn.ColumnName]));
            }
         }
      }
   }
}
