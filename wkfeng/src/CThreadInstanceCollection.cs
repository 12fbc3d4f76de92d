/*
 * Keeps the thread instances of a process in an OrderedDictionary, keyed by thread ID and in the
 * order the rows were read. Deserialize takes the edit mode from its argument and then either runs
 * a filter through the thread-instance data source, which first clears the collection, or reads
 * straight from a given list iterator, which appends to it. Each row becomes a CThreadInstance
 * that gets the same edit mode, so that mode decides whether saving each thread later adds it or
 * updates it. Items can be read by position or by key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using WkfHelper;
using Renrato.Common;
using wkfdp;
using wkflib;

namespace wkfeng
{
    public class CThreadInstanceCollection : ISerializable, System.Collections.IEnumerable
    {
        private OrderedDictionary mcolThreads;
        IWkfDataHandler moDataHandler;
		wkfEditModeEnum meEditMode;

        /// <summary>
        /// One load argument is reused for all rows. Each thread copies the row's values and the
        /// edit mode into its own fields.
        /// </summary>
        void LoadList(IWkfDataHandler poDP, IListIterator poList)
        {
            if (poList.Count() == 0)
                return;

            poList.Reset();
            CLoadFromDataset oDataLoad = new CLoadFromDataset();

            while (poList.GetNext())
            {
                oDataLoad.ListItem = poList.CurrentItem();
                oDataLoad.EditMode = meEditMode;
                
                ISerializable oTemp = new CThreadInstance();
                oTemp.Deserialize(poDP, oDataLoad);
                
                // Convert.ToString turns a null ThreadID into an empty string. If two rows share a
                // key, Add throws.
                mcolThreads.Add(Convert.ToString(poList.CurrentItem().GetValue("ThreadID")), oTemp);
            }
        }
        /// <summary>
        /// The collection is emptied before the query runs. A null list from the data source leaves
        /// it empty and still returns true.
        /// </summary>
        bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mcolThreads.Count > 0)
            {
                mcolThreads.RemoveAt(0);
            }
            IThreadInstanceDP odpThreadInst = (IThreadInstanceDP)poDP.GetDataSource(DataSourceEnum.dpThreadInst);
            IListIterator oList = odpThreadInst.Load(psFilterXML);
            if (oList == null)
                return true;
            LoadList(poDP, oList);
            return true;
        }

        public CThreadInstanceCollection()
        {
            mcolThreads = new OrderedDictionary();
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mcolThreads.Values.GetEnumerator();
        }

        public int Count
        {
            get { return mcolThreads.Count; }
        }
        /// <summary>
        /// This only checks that the index is below Count.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mcolThreads.Count);
        }
        public bool Exist(string psIndexKey)
        {
            return mcolThreads.Contains(psIndexKey);
        }
        public CThreadInstance Item(int piIndexKey)
        {
            return (CThreadInstance)mcolThreads[piIndexKey];
        }
        /// <summary>
        /// A key that is not present gives null.
        /// </summary>
        public CThreadInstance Item(string psIndexKey)
        {
            return (CThreadInstance)mcolThreads[psIndexKey];
        }

        #region ISerializable Members

        bool ISerializable.IsDirty
        {
            get { return false; }
        }

        /// <summary>
        /// The edit mode must be set before loading, because LoadList passes it to every thread it
        /// creates.
        /// </summary>
        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            moDataHandler = poProvider;
            if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg oLoadArg = (CLoadFilterArg)poArgument;
				meEditMode = oLoadArg.EditMode;
                Load(poProvider, oLoadArg.FilterXML());
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList oLoadArg = (CLoadFromList)poArgument;
				meEditMode = oLoadArg.EditMode;
                LoadList(poProvider, oLoadArg.List);
			}
        }

        /// <summary>
        /// Empty: each thread saves itself through its own Serialize.
        /// </summary>
        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
        }

        #endregion
    }
}
