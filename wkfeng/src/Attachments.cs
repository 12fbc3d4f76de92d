/*
 * Keeps a message's attachments in insertion order under generated GUID keys, loads them from the
 * attachment data source and saves them back. Deserialize picks its action by argument type: a
 * parent-info argument only records the message ID, a filter argument clears and reloads, and a
 * list argument appends rows. Add and Remove change only the in-memory list. Removed IDs are
 * gathered in a comma string and deleted only when Serialize runs, before each remaining child is
 * given the message ID and saved. In read-only mode Add and Remove return without doing anything.
 */
using System;
using System.Collections.Specialized;
using WkfHelper;
using wkflib;

namespace wkfeng
{
    public class Attachments : WkfHelper.ISerializable, wkflib.IAttachments, System.Collections.IEnumerable
    {
        /// <summary>
        /// Values are attachment objects and keys are GUID strings. .NET already writes GUIDs in
        /// lower case, so the lower-casing lookups through IAttachments match keys made by either
        /// LoadList or Add.
        /// </summary>
        private OrderedDictionary mcolAttachments;

        private WkfHelper.IWkfDataHandler moDataHandler = null;
        private bool mbIsDirty = false;
        /// <summary>
        /// Parent message ID, -1 until a parent-info argument arrives; Serialize hands it to every
        /// child.
        /// </summary>
        private int mlMessageId = -1;
        /// <summary>
        /// IDs removed since the last save, each preceded by a comma; removing IDs 7 and 12 gives
        /// ",7,12".
        /// </summary>
        private string msDeleted = string.Empty;
        private wkfEditModeEnum meEditMode = wkfEditModeEnum.emEdit;

        /// <summary>
        /// Highest AttachmentNumber seen while loading; Add places a new item one past it.
        /// </summary>
        private int mlListCount = 0;
        public Attachments()
        {
            mcolAttachments = new OrderedDictionary();
        }
        private void ResetDirty()
        {
            mbIsDirty = false;
        }
        private void LoadList(WkfHelper.IWkfDataHandler poDP, WkfHelper.IListIterator poList)
        {
            // An empty iterator returns before Reset, leaving the collection as it was.
            if (poList.Count() == 0) return;
            poList.Reset();
            WkfHelper.ISerializable oAtt = null;
            // One argument object is reused for every row, with only ListItem swapped before each
            // child reads it.
            CLoadFromDataset oArg = new CLoadFromDataset();
            int val = 0;

            while (poList.GetNext())
            {
                oArg.ListItem = poList.CurrentItem();
                oAtt = new Attachment();
                oAtt.Deserialize(poDP, oArg);
                this.mcolAttachments.Add(Guid.NewGuid().ToString(), oAtt);
                // The unboxing cast needs the AttachmentNumber column to hold an Int32; with rows
                // numbered 1, 4, 2 the counter ends at 4.
                val = (int)(poList.CurrentItem().GetValue("AttachmentNumber"));
                if (val > this.mlListCount)
                {
                    this.mlListCount = val;
                }
            }
        }
        private bool Load(WkfHelper.IWkfDataHandler poDP, string psFilterXML)
        {
            //First delete any existings data
            while (mcolAttachments.Count > 0)
            {
                mcolAttachments.RemoveAt(0);
            }
            // The data source is queried after clearing, so a null list leaves the collection
            // empty and the method still reports success.
            WkfHelper.IAttachmentDP oDP = (WkfHelper.IAttachmentDP)poDP.GetDataSource(WkfHelper.DataSourceEnum.edsAttachment);
            WkfHelper.IListIterator oList = oDP.Load(psFilterXML);
            if (oList == null) return true;
            LoadList(poDP, oList);
            return true;
        }

        #region "Methods exposed to Backstage Projects"
        public void Add(Attachment poAttachment)
        {
            if (this.meEditMode == wkfEditModeEnum.emReadOnly)
            {
                return;
            }
            // With mlListCount at 4, the new item gets list position 5.
            poAttachment.ListPosition = ++mlListCount;
            mcolAttachments.Add(Guid.NewGuid().ToString().ToLower(), poAttachment);
            mbIsDirty = true;
        }

        public void Remove(int piIndexKey)
        {
            if (this.meEditMode == wkfEditModeEnum.emReadOnly)
            {
                return;
            }
            // The ID is read before removal and recorded so that Serialize can delete the stored
            // row; an index out of range throws here, before anything changes.
            this.msDeleted  = this.msDeleted +    ","+ ((Attachment)mcolAttachments[piIndexKey]).ID.ToString();
            mcolAttachments.RemoveAt(piIndexKey);
            mbIsDirty = true;
        }

        public void Remove(string psIndexKey)
        {
            if (this.meEditMode == wkfEditModeEnum.emReadOnly)
            {
                return;
            }

            // The key must exist, because a missing key yields null and reading its ID then fails.
            this.msDeleted = this.msDeleted + "," + ((Attachment)mcolAttachments[psIndexKey]).ID.ToString();
            mcolAttachments.Remove(psIndexKey);
            mbIsDirty = true;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mcolAttachments.Values.GetEnumerator();
        }
        public int Count
        {
            get
            {
                return mcolAttachments.Count;
            }
        }
        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mcolAttachments.Count);
        }
        public bool Exist(string psIndexKey)
        {
            return mcolAttachments.Contains(psIndexKey);
        }
        public Attachment Item(int piIndexKey)
        {
            return (Attachment)mcolAttachments[piIndexKey];
        }
        public Attachment Item(string psIndexKey)
        {
            return (Attachment)mcolAttachments[psIndexKey];
        }
        #endregion "Methods exposed to Backstage Projects"

        #region "ISerializable Interface Impelementation"
        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                bool lbRetVal = false;

                lbRetVal = mbIsDirty;
                // Removals set this object's own flag, so pending deletes count as changes even
                // when every remaining child is clean.
                if (!lbRetVal)
                {
                    foreach (WkfHelper.ISerializable oAtt in this.mcolAttachments.Values)
                    {
                        if (oAtt.IsDirty)
                        {
                            lbRetVal = true;
                            break;
                        }
                    }
                }

                return lbRetVal;    //the object itself is dirty or any of its children is dirty
            }
        }

        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            moDataHandler = poProvider;
            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo oParent = (CLoadParentInfo)poArgument;
                // Only the message ID is taken: nothing is loaded, and the edit mode and dirty
                // flag stay as they were.
                mlMessageId = Convert.ToInt32(oParent.Parent);
            }
            else if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg oFilter = (CLoadFilterArg)poArgument;
                this.meEditMode = oFilter.EditMode;
                Load(poProvider, oFilter.FilterXML());
                // Only this object's flag is cleared; each loaded child reports its own state.
                ResetDirty();
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList List = (CLoadFromList)poArgument;
                this.meEditMode = List.EditMode;
                // Rows from the list are added to what is already held, because unlike the filter
                // path nothing is cleared first.
                this.LoadList(poProvider, List.List);
                ResetDirty();
            }
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            CLoadParentInfo oArg;
            //Delete the removed items
            if (this.msDeleted.Length > 1)
            {
                // Deletes run first, through the provider passed in. The length check skips the
                // step when nothing was removed.
                WkfHelper.IAttachmentDP oDP = (WkfHelper.IAttachmentDP)poProvider.GetDataSource(WkfHelper.DataSourceEnum.edsAttachment);
                // Continuing the example, ",7,12" becomes "7,12", and rows 7 and 12 are deleted in
                // that order.
                this.msDeleted = this.msDeleted.Substring(1); //TRUNCATE the leading comma
                foreach (string sID in this.msDeleted.Split(','))
                {
                    oDP.Delete(Convert.ToInt32(sID));
                }
                this.msDeleted = string.Empty;
            }

            //Save the children
            oArg = new CLoadParentInfo();
            // Each child first receives the message ID through a parent-info argument and is then
            // saved. Both calls use the handler captured by the last Deserialize, or the provider
            // passed in when none was captured.
            oArg.Parent = mlMessageId.ToString();
            foreach (WkfHelper.ISerializable oObject in this.mcolAttachments.Values)
            {
                //init the child with the parent Id, deserialize then serialize
                oObject.Deserialize(this.moDataHandler ?? poProvider, oArg);
                oObject.Serialize(this.moDataHandler ?? poProvider, pbResetDirtyFlag);
            }

            if (pbResetDirtyFlag) this.ResetDirty();    //Reset this object's dirty only
        }
        #endregion

        #region IAttachments Members

        IAttachment IAttachments.Item(int piIndexKey)
        {
            return (IAttachment)mcolAttachments[piIndexKey];
        }

        IAttachment IAttachments.Item(string psIndexKey)
        {
            // The key is lower-cased before lookup, unlike in the public Item(string), so callers
            // of this interface may pass the key in any case.
            return (IAttachment)mcolAttachments[psIndexKey.ToLower()];
        }

        bool IAttachments.Exist(int piIndexKey)
        {
            return (piIndexKey < mcolAttachments.Count);
        }

        bool IAttachments.Exist(string psIndexKey)
        {
            return mcolAttachments.Contains(psIndexKey.ToLower());
        }

        int IAttachments.Count
        {
            get { return mcolAttachments.Count; }
        }

        #endregion
    }
}
