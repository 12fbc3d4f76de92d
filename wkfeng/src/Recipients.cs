/*
 * Keeps a message's recipients as CResource objects in an OrderedDictionary keyed by resource
 * name, so they keep their load order and can be reached by index or by name. Deserialize fills
 * the list: a CLoadParentInfo argument only supplies the message id, while filter and list
 * arguments load rows through LoadList and then clear the dirty flag. Unless the edit mode is
 * read-only, Add and Remove change the list, set the dirty flag and queue removed entries in
 * maDeleted. Serialize then sends the queued deletions first and inserts only recipients whose ID
 * is -1, using the stored message id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using WkfHelper;
using wkflib;

namespace wkfeng
{
    public class Recipients : ISerializable, IReceipents, IEnumerable
    {
        /// <summary>
        /// Name-keyed and in insertion order; Add silently skips a second entry with the same name,
        /// while OrderedDictionary.Add in LoadList throws on one.
        /// </summary>
        private OrderedDictionary mcolReceipents;
        private IWkfDataHandler moDataHandler;
        private bool mbIsDirty;
        /// <summary>
        /// Holds -1 until a CLoadParentInfo argument reaches Deserialize; both the delete and the
        /// insert calls in Serialize pass it on.
        /// </summary>
        private int mlMessageId;
        /// <summary>
        /// Removed recipients, keyed by ResourceID with the name as value; Serialize sends the
        /// name, not the key.
        /// </summary>
        private Dictionary<string, string> maDeleted;
        /// <summary>
        /// Starts as emEdit; only the filter and list loads in Deserialize change it.
        /// </summary>
        private wkfEditModeEnum meEditMode;
        public Recipients()
        {
            mcolReceipents = new OrderedDictionary();
            mlMessageId = -1;
            meEditMode = wkfEditModeEnum.emEdit;
            maDeleted = new Dictionary<string, string>();
        }

        /// <summary>
        /// Appends one CResource per row without clearing the list or touching the dirty flag.
        /// PartyID becomes ID, so Serialize inserts a loaded row only if its PartyID is -1.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, IListIterator poList)
        {
            // An empty iterator returns before Reset is called.
            if (poList.Count() == 0)
                return;
            poList.Reset();
            while (poList.GetNext())
            {
                IListItem loItem = poList.CurrentItem();
                CResource loRcpt = new CResource();
                loRcpt.ID = (int)loItem.GetValue("PartyID");
                loRcpt.ResourceEmailID = (string)loItem.GetValue("RecepientEmailID");
                loRcpt.ResourceID = (string)loItem.GetValue("RecepientID");
                loRcpt.ResourceName = (string)loItem.GetValue("RecepientName");
                loRcpt.ResourceType = (string)loItem.GetValue("RecepientType");
                mcolReceipents.Add(loRcpt.ResourceName, loRcpt);
            }
        }

        /// <summary>
        /// Empties the list one entry at a time, then asks the message data source for the rows
        /// matching the filter XML. A null iterator leaves the list empty. Both paths return true.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mcolReceipents.Count > 0)
                mcolReceipents.RemoveAt(0);
            IListIterator loListItr = ((IMessageDP)poDP.GetDataSource(DataSourceEnum.edsMessage)).LoadReceipent(psFilterXML);
            if (loListItr == null)
                return true;
            LoadList(poDP, loListItr);
            return true;
        }

        /// <summary>
        /// Does nothing in read-only mode, for a null or empty name, or for a name already present,
        /// so the first recipient with a given name wins.
        /// </summary>
        public void Add(CResource poReceipent)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;
            if (string.IsNullOrEmpty(poReceipent.ResourceName))
                return;
            if (Exist(poReceipent.ResourceName))
                return;
            mcolReceipents.Add(poReceipent.ResourceName, poReceipent);
            mbIsDirty = true;
        }

        /// <summary>
        /// The ID-to-name pair is queued once per ResourceID, so if two entries share an ID the
        /// first name queued is the one Serialize deletes. An index past the end makes the
        /// OrderedDictionary lookup throw before anything changes.
        /// </summary>
        public void Remove(int piIndexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;
            string lsID = Item(piIndexKey).ResourceID;
            if (!maDeleted.ContainsKey(lsID))
            {
                maDeleted.Add(lsID, Item(piIndexKey).ResourceName);
            }
            mcolReceipents.RemoveAt(piIndexKey);
            mbIsDirty = true;
        }

        /// <summary>
        /// A name not in the list makes Item return null, so reading ResourceID throws before
        /// anything is removed.
        /// </summary>
        public void Remove(string psIndexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                return;
            string lsID = Item(psIndexKey).ResourceID;
            if (!maDeleted.ContainsKey(lsID))
            {
                maDeleted.Add(lsID, Item(psIndexKey).ResourceName);
            }
            mcolReceipents.Remove(psIndexKey);
            mbIsDirty = true;
        }

        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mcolReceipents.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mcolReceipents.Contains(psIndexKey);
        }

        public CResource Item(int piIndexKey)
        {
            return (CResource)mcolReceipents[piIndexKey];
        }

        public CResource Item(string psIndexKey)
        {
            return (CResource)mcolReceipents[psIndexKey];
        }

        public IEnumerator GetEnumerator()
        {
            return (mcolReceipents.Values.GetEnumerator());
        }

        public int Count { get { return mcolReceipents.Count; } }

        /// <summary>
        /// Reads through the explicit ISerializable member, so both views report the same flag.
        /// </summary>
        public bool IsDirty { get { return ((ISerializable)this).IsDirty; } }
        bool ISerializable.IsDirty { get { return mbIsDirty; } }
        /// <summary>
        /// The provider is stored for every argument; the three argument types below decide what
        /// else happens, and any other argument does nothing more. CLoadFilterArg replaces the list
        /// and CLoadFromList appends to it; both set the edit mode and clear the dirty flag, so
        /// freshly loaded data does not count as a change.
        /// </summary>
        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            moDataHandler = poProvider;
            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo loInfo = (CLoadParentInfo)poArgument;
                this.mlMessageId = Convert.ToInt32(loInfo.Parent);
            }
            else if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg loArg = (CLoadFilterArg)poArgument;
                meEditMode = loArg.EditMode;
                Load(poProvider, loArg.FilterXML());
                ResetDirty();
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList loArg = (CLoadFromList)poArgument;
                meEditMode = loArg.EditMode;
                LoadList(poProvider, loArg.List);
                ResetDirty();
            }
        }
        /// <summary>
        /// Deletions go first, so a recipient that was removed and then added again under the same
        /// name is deleted and then inserted again when the new object has ID -1. Recipients with
        /// any other ID count as already stored and are skipped.
        /// </summary>
        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IMessageDP loDP = (IMessageDP)poProvider.GetDataSource(DataSourceEnum.edsMessage);
            if (maDeleted.Count > 0)
            {
                foreach (KeyValuePair<string, string> kvp in maDeleted)
                {
                    loDP.DeleteReceipent(mlMessageId, kvp.Value);
                }
            }
            foreach (CResource loReceipent in mcolReceipents.Values)
            {
                if (loReceipent.ID == -1)
                {
                    loDP.AddReceipent(mlMessageId, loReceipent.ResourceID, loReceipent.ResourceType, loReceipent.ResourceName, loReceipent.ResourceEmailID, 0);
                }
            }
            if (pbResetDirtyFlag)
                ResetDirty();
        }

        int IReceipents.Count
        {
            get { return mcolReceipents.Count; }
        }

        bool IReceipents.Exist(int piIndexKey)
        {
            return Exist(piIndexKey);
        }

        bool IReceipents.Exist(string psIndexKey)
        {
            return Exist(psIndexKey);
        }

        IResource IReceipents.Item(int piIndexKey)
        {
            return Item(piIndexKey);
        }

        IResource IReceipents.Item(string psIndexKey)
        {
            return Item(psIndexKey);
        }
        private void ResetDirty()
        {
            mbIsDirty = false;
        }
    }
}
