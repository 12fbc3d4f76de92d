/*
 * Presents a DataTable as a forward-only list through IListIterator. Init stores the table, then
 * Reset positions at the first row, and each GetNext copies the next row into one reused
 * CRSListItem that CurrentItem returns. Because that item is shared, a reference taken from
 * CurrentItem shows a different row after the next GetNext or Skip.
 */
using System;
using WkfHelper;
using System.Data;
using System.Data.Common;

namespace wkfmysql
{
   public class CRSList : IListIterator
   {

      /// <summary>
      /// Index of the next row to load; -1 means the table was empty or null at Reset.
      /// </summary>
      private Int32 miIndex;
      private DataTable moRS;
      private CRSListItem moListItem;
      /// <summary>
      /// True while moListItem holds a loaded row; CurrentItem returns null otherwise.
      /// </summary>
      private Boolean mbNextItem;
      private String msKey = System.String.Empty;

      public void Init(DataTable poRecordset)
      {
         this.moRS = poRecordset;
         this.moListItem = new CRSListItem();
      }

      public void SetKey(String psKey)
      {
         this.msKey = psKey;
      }

      public Int32 Count()
      {
         Int32 l = 0;
         if (this.moRS == null)
         {
            l = 0;
         }
         else
         {
            l = this.moRS.Rows.Count;
         }
         return l;
      }

      public IListItem CurrentItem()
      {
         IListItem oRetVal = null;
         if (this.mbNextItem)
         {
            oRetVal = this.moListItem;
         }
         return oRetVal;
      }

      public Boolean Exists(ref System.Object pvIndexKey)
      {
         return false;
      }

      public IListItem GetItem(ref System.Object pvIndexKey)
      {
         return null;
      }

      public Boolean GetNext()
      {
         // Reset sets -1 for a null or empty table, so iteration ends at once.
         if (this.miIndex == -1)
         {
            return false;
         }
         if ((this.moRS == null) || (this.miIndex > (this.moRS.Rows.Count - 1)))
         {
            Boolean bRetVal = false;
            this.mbNextItem = false;
            return bRetVal;
         }
         this.moListItem.Init(this.moRS.Rows[this.miIndex]);
         this.miIndex = this.miIndex + 1;
         // After a row is loaded the index is at most Count, so this is true; the end is reported
         // by the bounds check above on the following call.
         this.mbNextItem = this.miIndex <= this.moRS.Rows.Count;
         return this.mbNextItem;
      }

      public void Reset()
      {
         this.miIndex = -1;
         if (this.moRS != null)
         {
            // A table with rows starts at 0; an empty one gets -1.
            this.miIndex = (this.moRS.Rows.Count > 0) ? 0 : -1;
            if (this.moListItem == null && this.miIndex != -1)
            {
               this.moListItem = new CRSListItem();
            }
         }
         if (this.miIndex != -1)
         {
            this.mbNextItem = false;
         }
      }

      public void Skip(Int32 plSkipCount)
      {
         if (this.moRS != null && this.moRS.Rows.Count > 0 )
         {
            // plSkipCount is a 1-based row position: with 5 rows, Skip(3) loads row index 2 and
            // leaves the index at 3, Skip(10) clamps to the last row, and Skip(0) leaves no
            // current item with the index at 0.
            this.miIndex = (plSkipCount > this.moRS.Rows.Count) ? (this.moRS.Rows.Count - 1) : (plSkipCount - 1);
            if (this.miIndex < 0)
            {
               this.miIndex = 0;
               this.mbNextItem = false;
               return;
            }
            this.moListItem.Init(this.moRS.Rows[this.miIndex]);
            this.miIndex = this.miIndex + 1;
            this.mbNextItem = true;
            return;
         }
         this.mbNextItem = false;
      }
   }
}
