/*
 * Exposes one data row as values keyed by lower-cased column name. The first Init builds the
 * dictionary from the row; later calls overwrite values by column, adding unseen columns, with
 * DBNull stored as null.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using WkfHelper;
using Renrato.Common;

namespace wkfmssql
{
    public class CRSListItem : IListItem
    {

        object[] msArray = new object[301];
        OrderedDictionary moProperties;

        /// <summary>
        /// Keys are stored lower-cased, so lookup ignores case; returns null before a schema loads
        /// or for an unknown column.
        /// </summary>
        public object GetValue(string psColumnHeader)
        {
            if (moProperties != null)
                return moProperties[psColumnHeader.ToLower()];
            else
                return null;
        }

        public void Init(DataRow poDataRow)
        {
            if (moProperties == null)
            {
                LoadSchema(poDataRow);
                return;
            }

            foreach (DataColumn objCol in poDataRow.Table.Columns)
            {
                moProperties[objCol.ColumnName.ToLower()] = poDataRow[objCol.ColumnName] == System.DBNull.Value ? null : poDataRow[objCol.ColumnName];
            }
        }

        private void LoadSchema(DataRow poDataRow)
        {
            // With no columns the dictionary stays null, so the next Init tries LoadSchema again.
            if (poDataRow.Table.Columns.Count == 0)
            {
                moProperties = null;
                return ;
            }

            moProperties = new OrderedDictionary();
            foreach (DataColumn objCol in poDataRow.Table.Columns)
            {
                moProperties.Add(objCol.ColumnName.ToLower(), poDataRow[objCol.ColumnName] == System.DBNull.Value ? null : poDataRow[objCol.ColumnName]);
            }
        }

    }
}
