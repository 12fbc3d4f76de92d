/*
 * Holds workflow cache items, keyed by each row's CacheItemID as a string and kept in load order.
 * Items are loaded either by a filter query through the cache-items data source or from a list
 * already in hand. Both paths end in LoadList, which builds one CWkfCacheItem per row and has it
 * read its own fields. Deserialize picks the path from the argument type and records the edit mode
 * that every loaded item inherits.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;

namespace wkfeng
{
    public class CCacheItemCollection : ISerializable, IEnumerable
    {
        // Key = CacheItemID
        private OrderedDictionary mcolCacheItems;
        private IWkfDataHandler moDataHandler;
        /// <summary>
        /// Starts read-only and is replaced by the load argument's edit mode. LoadList hands it to
        /// each item it builds, so it must be set before loading.
        /// </summary>
        private wkfEditModeEnum meEditMode;
        /// <summary>
        /// Returns at once on an empty list; otherwise it rewinds the list and walks it row by row.
        /// One argument object is reused for every row, which works because CWkfCacheItem copies
        /// the row values out and keeps no reference to it. A duplicate CacheItemID makes
        /// OrderedDictionary.Add throw ArgumentException partway through, and the earlier rows stay
        /// loaded.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, IListIterator poList)
        {
            if(poList.Count() == 0)
                return;
            poList.Reset();
            CLoadFromDataset oLoadDataSetArg = new CLoadFromDataset();
            while(poList.GetNext()) 
                {
                oLoadDataSetArg.ListItem = poList.CurrentItem();
                oLoadDataSetArg.EditMode = meEditMode;
                ISerializable oCacheItem = new CWkfCacheItem();
                oCacheItem.Deserialize(poDP, oLoadDataSetArg);
                mcolCacheItems.Add(Convert.ToString(poList.CurrentItem().GetValue("CacheItemID")), oCacheItem);
                }
            return;

        }

        /// <summary>
        /// Empties the collection before querying, so a reload replaces the contents rather than
        /// appending to them. A null result leaves the collection empty and still reports true.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mcolCacheItems.Count>0)
                mcolCacheItems.RemoveAt(0);
            IListIterator oList = ((ICacheItemsDP)poDP.GetDataSource(DataSourceEnum.dsCacheItems)).Load(psFilterXML);
            if(oList == null)
                return true;
            LoadList(poDP, oList);
            return true;

        }

        public CCacheItemCollection()
        {
            mcolCacheItems = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emReadOnly;
        }
        public IEnumerator GetEnumerator()
        {
            return mcolCacheItems.Values.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return mcolCacheItems.Count;
            }
        }

        /// <summary>
        /// Treats the integer as a position, not an ID: with three items, 0 to 2 exist and 3 does
        /// not.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mcolCacheItems.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mcolCacheItems.Contains(psIndexKey);
        }

        /// <summary>
        /// Looks up by position, and OrderedDictionary throws ArgumentOutOfRangeException past the
        /// end. The string overload below returns null for an unknown key instead.
        /// </summary>
        public CWkfCacheItem Item(int piIndexKey)
        {
            return (CWkfCacheItem)(mcolCacheItems[piIndexKey]);
        }

        public CWkfCacheItem Item(string psIndexKey)
        {
            return (CWkfCacheItem)(mcolCacheItems[psIndexKey]);
        }

        #region "Class Serializable Implementation"

        bool ISerializable.IsDirty
        {
            get
            {
                return false;
            }
        }

        void ISerializable.Deserialize( IWkfDataHandler poProvider,
                                        IArgument poArgument)
        {
            moDataHandler = poProvider;
            // Any argument other than the two load types only records the data handler and loads
            // nothing.
            if(poArgument is CLoadFilterArg)
            {
                CLoadFilterArg oLoadArg =(CLoadFilterArg)poArgument;
                meEditMode = oLoadArg.EditMode;
                Load(poProvider, oLoadArg.FilterXML());
                
            }
            else if(poArgument is CLoadFromList)
            {
                CLoadFromList oList = (CLoadFromList)poArgument;
                meEditMode = oList.EditMode;
                LoadList(poProvider, oList.List);
            }
 
            
        }
       
        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
        }

        #endregion
    }
}
