/*
 * Ties a table's column selection to its rows. Init builds the DbDataColumns from the catalog's
 * columns and psColumnSet, picks a fill mode, and loads DbDataRows with the columns as a
 * ";"-separated, ","-delimited string plus the filter. NewRow turns the same column string into
 * the two-digit-prefixed set that DbDataRow.Init expects, so Init must run before NewRow.
 */
using System;
using System.Linq;
using System.Text;

namespace mrg
{
    public class DbDataSet
    {
        private DbDataColumns moColumns;
        private DbDataRows moRows;

        public void Init(DbCatalog poDB, string psTableName, string psColumnSet, string psFilter)
        {
            Init(poDB, psTableName, psColumnSet, psFilter, -1);
        }

        public void Init(DbCatalog poDB, string psTableName, string psColumnSet, string psFilter, int plFillMode)
        {
            int liFillMode = 0;

            moColumns = new DbDataColumns();
            moColumns.Init(poDB.Tables().Item(psTableName).Columns, psColumnSet);

            // -1 requests the automatic mode: 1 when any selected column is in a BLOB group,
            // otherwise 0. Any other value is passed through unchanged.
            if (plFillMode == -1)
            {
                liFillMode = 0;
                foreach (DbDataColumn loColumn in moColumns)
                {
                    if (loColumn.DataTypeGroup == (int)DataTypeGroupEnum.dtBinaryBLOB || loColumn.DataTypeGroup == (int)DataTypeGroupEnum.dtCharBLOB)
                    {
                        liFillMode = 1;
                        break;
                    }
                }
            }
            else
            {
                liFillMode = plFillMode;
            }

            moRows = new DbDataRows();
            moRows.Init(poDB, psTableName, moColumns.GetString(",", ";"), psFilter, liFillMode);
        }

        public DbDataColumns Columns
        {
            get
            {
                return (moColumns);
            }
        }

        public DbDataRows Rows
        {
            get
            {
                return (moRows);
            }
        }

        public DbDataRow NewRow()
        {
            var loDataRow = new DbDataRow();
            loDataRow.Init(ColumnSetFormat(moColumns.GetString(",", ";")));

            return (loDataRow);
        }




        private string ColumnSetFormat(string psDataColumnSet)
        {
            var lsBuf = String.Empty;

            System.Text.StringBuilder lobjBuffer = default(System.Text.StringBuilder);
            string[] laFields = null;
            string[] laColumns = null;

            lobjBuffer = new System.Text.StringBuilder(null);

            laColumns = psDataColumnSet.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string lsField in laColumns)
            {
                laFields = lsField.Split(new String[] { "," }, StringSplitOptions.None);

                // "Id,2,1;Note,5,2" becomes ",02Id,05Note". A group above 99 would take three
                // digits, more than the two-character prefix DbDataRow.Init reads.
                lobjBuffer.Append("," + Int32.Parse(laFields[1]).ToString("00") + laFields[0]);
            }

            lsBuf = lobjBuffer.ToString();
            // Strips the leading comma. An empty column string leaves nothing to strip, and
            // Substring throws.
            lsBuf = lsBuf.Substring(1, lsBuf.Length - 1);

            return (lsBuf);
        }
    }
}
