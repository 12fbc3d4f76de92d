/*
 * Walks the rows of a filled DataTable one at a time for callers of IListIterator. A single
 * CRSListItem is reused: GetNext and Skip point it at a row and advance miIndex. CurrentItem hands
 * that item out only while mbNextItem says the last move landed on a row. Init must run before
 * GetNext or Skip, because it creates the item.
 */
using System;
using System.Data;
using WkfHelper;
using Renrato.Common;

namespace wkfmssql
{
    public class CRSList : IListIterator
    {

        /// <summary>
        /// Index of the next row to load; after Reset on an empty table it is -1, which stops
        /// GetNext.
        /// </summary>
        int miIndex = 0;
        DataTable moRS = null;
        CRSListItem moListItem = null;
        string msKey = string.Empty;

        bool mbNextItem = false;
        public void Init(System.Data.DataTable poRecordset)
        {
            moRS = poRecordset ;
            moListItem = new CRSListItem();
        }

        public void SetKey(string psKey)
        {
            msKey = psKey;
        }
        public int Count()
        {
            int ret = 0;

            if (moRS == null)
            {
                ret = 0;
            }
            else
            {
                ret = moRS.Rows.Count;
            }
            return ret;
        }

        public IListItem CurrentItem()
        {
            IListItem ret = null;

            if (mbNextItem)
                ret = moListItem;

            return ret;

        }

        public bool Exists(ref object pvIndexKey)
        {
            return false;
        }

        public IListItem GetItem(ref object pvIndexKey)
        {
            return null;
        }

        /// <summary>
        /// Loads row miIndex and then advances; with 3 rows, three calls return true for rows 0, 1
        /// and 2, and the fourth returns false.
        /// </summary>
        public bool GetNext()
        {
            bool ret = false;

            if (miIndex == -1)
                return ret;

            if (moRS == null || miIndex > moRS.Rows.Count -1)
            {
                mbNextItem = false;
                return ret;
            }

            moListItem.Init(moRS.Rows[miIndex]);

            miIndex = miIndex + 1;

            // Always true here, because miIndex was at most Count-1 before the increment.
            if (miIndex <= moRS.Rows.Count)
                mbNextItem = true;
            else
                mbNextItem = false;

            return mbNextItem;

        }

        public void Reset()
        {
            miIndex = -1 ;

            if (moRS != null)
            {
                // An empty table gives -1, so the next GetNext returns false at once.
                miIndex = moRS.Rows.Count > 0 ? 0 : -1;

                if ((moListItem == null) && (miIndex != -1))
                    moListItem = new CRSListItem();
            }

            if (miIndex != -1)
                mbNextItem = false;
        }

        public void Skip(int plSkipCount)
        {
            if (moRS != null && moRS.Rows.Count > 0)
            {
                // Skip(n) makes row n-1 current and leaves miIndex at n; n beyond Count lands on
                // the last row. For example, Skip(2) on 5 rows loads row 1 and sets miIndex to 2,
                // so the next GetNext reads row 2.
                miIndex = plSkipCount > moRS.Rows.Count ? moRS.Rows.Count-1 : plSkipCount - 1;
                // An n of 0 or less leaves no current item and restarts from row 0.
                if (miIndex < 0)
                {
                    miIndex = 0;
                    mbNextItem = false;
                    return;
                }
                moListItem.Init(moRS.Rows[miIndex]);
                miIndex = miIndex + 1;

                mbNextItem = true;
            }
            else
                mbNextItem = false;
        }
    }
}
