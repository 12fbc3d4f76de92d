/*
 * The indexes of a table and the columns of an index, read through the session's schema reader
 * (rowsets laid out as modGeneral.IndexRS and modGeneral.IdxColumnRS).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace mrg
{
    public class DbIndexes : IEnumerable
    {
        private List<DbIndex> mcolIndexes = new List<DbIndex>();

        public void Init(DbCatalog poDB, string psTableName)
        {
            mcolIndexes.Clear();
            DataTable loRS = poDB.Session.DbReader().Indexes(psTableName);
            foreach (DataRow loRow in loRS.Rows)
            {
                DbIndex loIndex = new DbIndex();
                loIndex.Init(poDB, Convert.ToString(loRow["table_name"]), Convert.ToString(loRow["index_name"]),
                             Convert.ToBoolean(loRow["primary_key"]), Convert.ToBoolean(loRow["unique"]));
                mcolIndexes.Add(loIndex);
            }
        }

        public int Count
        {
            get { return mcolIndexes.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return mcolIndexes.GetEnumerator();
        }
    }

    public class DbIdxColumns : IEnumerable
    {
        private List<DbIdxColumn> mcolColumns = new List<DbIdxColumn>();

        public void Init(DbCatalog poDB, string psTableName, string psIndexName)
        {
            mcolColumns.Clear();
            DataTable loRS = poDB.Session.DbReader().IndexColumns(psIndexName, psTableName);
            foreach (DataRow loRow in loRS.Rows)
            {
                DbIdxColumn loColumn = new DbIdxColumn();
                loColumn.Init(Convert.ToString(loRow["column_name"]), (DbIdxColumn.SortOrderEnum)Convert.ToInt32(loRow["sort_order"]));
                mcolColumns.Add(loColumn);
            }
        }

        public int Count
        {
            get { return mcolColumns.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return mcolColumns.GetEnumerator();
        }
    }

    public class DbIdxColumn
    {
        /// <summary>Sort order of an index column, as the schema readers report it (0, 1 = "A", 2).</summary>
        public enum SortOrderEnum
        {
            soUnknown = 0,
            soAscending = 1,
            soDescending = 2
        }

        private string msColumnName = string.Empty;
        private SortOrderEnum meSortOrder;

        public void Init(string psColumnName, SortOrderEnum peSortOrder)
        {
            msColumnName = psColumnName;
            meSortOrder = peSortOrder;
        }

        public string ColumnName
        {
            get { return msColumnName; }
        }

        public SortOrderEnum SortOrder
        {
            get { return meSortOrder; }
        }
    }
}
