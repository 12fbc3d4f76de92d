/*
 * Holds one cache entry (type, item ID, key and value text) with its record ID and timestamps, and
 * tracks whether it has changed since it was loaded or saved. Each setter marks the item dirty.
 * Deserialize copies a dataset row into it. Serialize skips clean items, and otherwise adds a new
 * record or updates the stored one through the cache-items data source.
 */
using System;
using WkfHelper;
namespace wkfeng
{
    public class CWkfCacheItem : ISerializable
    {
        /// <summary>
        /// Stays -1 until a row is loaded or an add returns the new ID.
        /// </summary>
        private int mlCacheItemID;

        private IWkfDataHandler moDataHandler;

        private wkfEditModeEnum meEditMode;

        private bool mbIsDirty;

        string msItemType =  string.Empty;

        string msItemID  = string.Empty;

        string msItemKey = string.Empty;

        string msItemValue = string.Empty;

        /// <summary>
        /// The constructor replaces this with the default date; it is later set from the row or to
        /// the current time on save.
        /// </summary>
        DateTime mtCreatedDate = DateTime.FromOADate(0);

        DateTime mtModifiedDate = DateTime.FromOADate(0);

        public CWkfCacheItem()
        {
            // New items start in new mode, so their first dirty save adds them.
            meEditMode = wkfEditModeEnum.emNew;
            mtCreatedDate = basAppconstants.DEFAULT_DATE;
            mtModifiedDate = basAppconstants.DEFAULT_DATE;
            mlCacheItemID = -1;
        }

        /// <summary>
        /// Cache Item Record ID
        /// </summary>
        public int ID
        { 
            get
            { 
                return mlCacheItemID; 
            } 
        }

        public string ItemType
        { 
            get
            { 
                return msItemType; 
            } 
            set
            { 
                msItemType = value; 
                mbIsDirty = true;
            }
        }

        public string ItemID
        { 
            get
            { 
                return msItemID; 
            } 
            set
            { 
                msItemID = value; 
                mbIsDirty = true;
            }
        }

        public string ItemKey
        { 
            get
            { 
                return msItemKey; 
            } 
            set
            { 
                msItemKey = value; 
                mbIsDirty = true;
            }
        }

        public string ItemValue
        { 
            get
            { 
                return msItemValue; 
            } 
            set
            { 
                msItemValue = value; 
                mbIsDirty = true;
            }
        }

        public DateTime CreateDate
           { get { return mtCreatedDate; } }

        public DateTime ModifiedDate
            { get { return mtModifiedDate; } }

        public bool IsDirty
        {
            get
            {
                return ((ISerializable)this).IsDirty; ;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }
        private void ResetDirty()
        {
            mbIsDirty = false;
        }

        #region "ISerializable Implementations"
        bool ISerializable.IsDirty
        {
            get
            {
                return mbIsDirty;
            }

        }

        void ISerializable.Deserialize(IWkfDataHandler poProvider,
                                        IArgument poArgument)
        {
            // Only a dataset argument loads fields; any other argument just records the provider.
            // The (int) and (DateTime) casts need the row to hold exactly those types and throw on
            // null. Null text columns become empty strings, except ItemType, which stays null.
            if(poArgument is CLoadFromDataset)
            {
                CLoadFromDataset poDataSet = (CLoadFromDataset) poArgument;
                IListItem oListItem = poDataSet.ListItem;
                mlCacheItemID = (int)(oListItem.GetValue("CacheItemID"));
                msItemType = (string)(oListItem.GetValue("ItemType"));
                msItemID = oListItem.GetValue("ItemID")?.ToString() ?? "";
                msItemKey = oListItem.GetValue("ItemKey")?.ToString() ?? "";
                msItemValue = oListItem.GetValue("ItemValue")?.ToString() ?? "";
                mtCreatedDate = (DateTime)(oListItem.GetValue("CreatedDate"));
                mtModifiedDate =(DateTime)(oListItem.GetValue("ModifiedDate"));
                meEditMode = poDataSet.EditMode;
                // Loading does not count as a change, so the dirty flag is cleared after the
                // fields are copied.
                ResetDirty();
            }
            moDataHandler = poProvider;
        }

        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            // A clean item is not written, so a new item with no setter call since construction is
            // never added.
            if(! IsDirty)
                return;
            ICacheItemsDP oDP = (ICacheItemsDP)(poProvider.GetDataSource(DataSourceEnum.dsCacheItems));

            // A new item is added and takes the returned ID, then switches to edit mode whatever
            // that ID is; later saves update the record by that ID. The timestamps are set in
            // memory only, since neither call is passed them.
            if(meEditMode == wkfEditModeEnum.emNew)
            {
                mtCreatedDate = DateTime.Now;
                mlCacheItemID = oDP.Add(msItemType, msItemID, msItemKey, msItemValue);
                meEditMode = wkfEditModeEnum.emEdit;
            }
            else
            {
                mtModifiedDate = DateTime.Now;
                oDP.Update(mlCacheItemID, msItemType, msItemID, msItemKey, msItemValue);
            }
            // With pbResetDirtyFlag false the item stays dirty, so the next call writes it again.
            if(pbResetDirtyFlag)
                ResetDirty();
        }
    #endregion
    
    }
}
