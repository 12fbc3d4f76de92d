/*
 * The rows of a data set: Init selects the given columns of a table (with an optional filter)
 * through the session's SQL builder, and the rows are handed out as DbDataRow objects whose
 * cells are typed by the columns' data type groups. Mode tells how the rows are to be written
 * elsewhere (DbDataObject.DataOrganization).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace mrg
{
    public class DbDataRows : IEnumerable
    {
        private List<DbDataRow> mcolRows = new List<DbDataRow>();
        private int mlMode;

        /// <summary>Reads the rows; psColumnSet lists "column_name,data_type_group,ordinal_position,column_type,column_expression" per column, separated by ";".</summary>
        public void Init(DbCatalog poDB, string psTableName, string psColumnSet, string psFilter, int plMode)
        {
            mlMode = plMode;
            mcolRows.Clear();

            StringBuilder loSelect = new StringBuilder();
            StringBuilder loRowFormat = new StringBuilder();
            List<string> laNames = new List<string>();
            foreach (string lsColumn in psColumnSet.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] laFields = lsColumn.Split(new char[] { ',' }, StringSplitOptions.None);
                bool lbExpression = laFields.Length > 3 && laFields[3] == ((int)modGeneral.DateColumnTypeEnum.dctColumnExpression).ToString();
                loSelect.Append(",").Append(lbExpression ? laFields[4] : laFields[0]);
                loRowFormat.Append(",").Append(Int32.Parse(laFields[1]).ToString("00")).Append(laFields[0]);
                laNames.Add(laFields[0]);
            }
            if (laNames.Count == 0)
                return;

            IDBSession loSession = poDB.Session;
            string lsSQL = loSession.DbSqlBuilder().SelectSql(psTableName, loSelect.ToString().Substring(1), psFilter ?? string.Empty);
            DataTable loRS = loSession.Execute(lsSQL);
            string lsRowFormat = loRowFormat.ToString().Substring(1);
            string[] laFormats = lsRowFormat.Split(',');
            foreach (DataRow loSourceRow in loRS.Rows)
            {
                DbDataRow loRow = new DbDataRow();
                loRow.Init(lsRowFormat);
                for (int liPos = 0; liPos < laNames.Count && liPos < loRS.Columns.Count; liPos++)
                {
                    loRow[laNames[liPos]] = CellValue(loSourceRow[liPos], laFormats[liPos]);
                }
                mcolRows.Add(loRow);
            }
        }

        // Blob cells hold a DbBlob: character blobs as text, binary blobs as bytes.
        private static object CellValue(object poValue, string psFormattedColumn)
        {
            if (poValue == null || poValue == DBNull.Value)
                return null;
            int liType = Int32.Parse(psFormattedColumn.Substring(0, 2));
            if (liType == (int)DataTypeGroupEnum.dtCharBLOB)
            {
                DbBlob loBlob = new DbBlob();
                loBlob.text = poValue is byte[] ? Encoding.UTF8.GetString((byte[])poValue) : Convert.ToString(poValue);
                return loBlob;
            }
            if (liType == (int)DataTypeGroupEnum.dtBinaryBLOB)
            {
                DbBlob loBlob = new DbBlob();
                loBlob.DataBytes = poValue is byte[] ? (byte[])poValue : Encoding.UTF8.GetBytes(Convert.ToString(poValue));
                return loBlob;
            }
            return poValue;
        }

        public int Mode
        {
            get { return mlMode; }
        }

        public int Count
        {
            get { return mcolRows.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return mcolRows.GetEnumerator();
        }
    }

    public class DbDataObject
    {
        /// <summary>How a data set's rows are written: as literal values read by table or by snapshot; a data set with blob columns is filled in mode 1, written through parameters.</summary>
        public static class DataOrganization
        {
            public const int BY_TABLE = 0;
            public const int BY_SNAPSHOT = 2;
        }
    }
}
