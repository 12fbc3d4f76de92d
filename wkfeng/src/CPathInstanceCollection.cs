/*
 * Loads path instances from the path data source into an ordered map keyed by PathID text, and
 * exposes them by position, by key and by enumeration. Loading starts in Deserialize: a filter
 * argument clears the map and queries the data source, while a list argument adds rows from an
 * iterator that is already loaded. The collection itself reports no changes and writes nothing on
 * Serialize.
 */
namespace wkfeng
{
    using Renrato.Common;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using WkfHelper;

    public class CPathInstanceCollection : ISerializable, System.Collections.IEnumerable
    {
        private OrderedDictionary mcolPaths;
        private IWkfDataHandler moDataHandler;
        private wkfEditModeEnum meEditMode;

        private void LoadList(IWkfDataHandler poDP, IListIterator poList)
        {
            // An empty iterator adds nothing; otherwise the iterator is rewound so rows read
            // before this call are not skipped.
            if (poList.Count() == 0)
            {
                return;
            }

            poList.Reset();

            // One argument object is reused for every row, because each CPathInstance copies the
            // values into its own fields during Deserialize.
            CLoadFromDataset loLoadFromDataset = new CLoadFromDataset();
            ISerializable loPath;
            
            while (poList.GetNext())
            {
                loLoadFromDataset.ListItem = poList.CurrentItem();
                loLoadFromDataset.EditMode = meEditMode;

                loPath = new CPathInstance();
                loPath.Deserialize(poDP, loLoadFromDataset);

                // Keyed by PathID text, so a duplicate PathID makes OrderedDictionary.Add throw.
                mcolPaths.Add(Convert.ToString(poList.CurrentItem().GetValue("PathID")), loPath);
            }
        }

        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            // Clearing first means a filtered load replaces the earlier contents instead of adding
            // to them.
            while (mcolPaths.Count > 0)
            {
                mcolPaths.RemoveAt(0);
            }
            
            IPathInstanceDP loDPPathInstance = (IPathInstanceDP)poDP.GetDataSource(DataSourceEnum.Path);

            IListIterator loList = loDPPathInstance.Load(psFilterXML);
            if (loList == null)
            {
                //assume that no path exists in the database as a result no path instances will exist
                return true;
            }

            LoadList(poDP, loList);
            return true;

        }

        public CPathInstanceCollection() : base()
        {
            mcolPaths = new OrderedDictionary();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return mcolPaths.Values.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return mcolPaths.Count;
            }
        }

        public bool Exist(int piIndexKey)
        {
            if (piIndexKey < mcolPaths.Count)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool Exist(string psIndexKey)
        {
            if (mcolPaths.Contains(psIndexKey))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public CPathInstance Item(int piIndexKey)
        {
            // The cast holds because LoadList only ever adds CPathInstance objects to the map.
            return (CPathInstance)mcolPaths[piIndexKey];
        }

        public CPathInstance Item(string psIndexKey)
        {
            return (CPathInstance)mcolPaths[psIndexKey];
        }

        bool ISerializable.IsDirty
        {
            get
            {
                return false;
            }
        }

        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            moDataHandler = poProvider;

            if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg loFilter = (CLoadFilterArg)poArgument;

                // The edit mode is stored before loading because LoadList passes it on to each new
                // path.
                meEditMode = loFilter.EditMode;
                Load(poProvider, loFilter.FilterXML());
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList loLoadFromCurrentList = (CLoadFromList)poArgument;

                meEditMode = loLoadFromCurrentList.EditMode;
                // Unlike the filter branch, this branch adds to the existing entries without
                // clearing them.
                LoadList(poProvider, loLoadFromCurrentList.List);
            }
        }

        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
        }
    }
    
}
