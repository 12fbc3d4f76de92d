/*
 * Keeps the task contexts of a set of workitems in an OrderedDictionary, keyed by each workitem ID
 * as a string and in the order the rows were read. Deserialize fills it either by running a filter
 * through the workitem data source, which first clears the collection, or straight from a given
 * list iterator, which appends to it. Each row becomes a CTaskContext that is deserialized from
 * that row. Lookups work by position or by key, both through the public members and through
 * ITaskContextCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using Renrato.Common;

using WkfHelper;
using wkflib;
using wkfdp;

namespace wkfeng
{
    public class CTaskContextCollection : ISerializable, ITaskContextCollection, System.Collections.IEnumerable
    {
        IWkfDataHandler moDataHandler;
        /// <summary>
        /// The values are CTaskContext objects, stored as objects and cast back in Item.
        /// </summary>
        OrderedDictionary mColTaskCtx = null;
        wkfEditModeEnum meEditMode;

        /// <summary>
        /// A single CLoadFromDataset is reused for every row. This works because
        /// CTaskContext.Deserialize copies the row's values into its own fields.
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
                ISerializable oTaskContext = new CTaskContext();
                oTaskContext.Deserialize(poDP, oDataLoad);
                // If two rows have the same WorkitemID, OrderedDictionary.Add throws, and the
                // contexts added before that row stay in the collection.
                mColTaskCtx.Add(poList.CurrentItem().GetValue("WorkitemID").ToString(), oTaskContext);
            }
        }
        /// <summary>
        /// The collection is emptied before the filter query runs. A null result from the data
        /// source still counts as success and leaves the collection empty.
        /// </summary>
        bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mColTaskCtx.Count > 0)
            {
                mColTaskCtx.RemoveAt(0);
            }
            IWorkitemsDP odpWorkitems = (IWorkitemsDP)poDP.GetDataSource(DataSourceEnum.dpWorkitemInstance);
            IListIterator oList = odpWorkitems.Load(psFilterXML);
            if (oList == null)
                return true;
            LoadList(poDP, oList);
            return true;
        }

        public CTaskContextCollection()
        {
            mColTaskCtx = new OrderedDictionary();
        }

        /// <summary>
        /// This is true whenever the index is below Count. The lower end of the range is not
        /// checked.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mColTaskCtx.Count);
        }
        public bool Exist(string psIndexKey)
        {
            return mColTaskCtx.Contains(psIndexKey);
        }
        /// <summary>
        /// An index outside the range makes OrderedDictionary throw ArgumentOutOfRangeException.
        /// </summary>
        public CTaskContext Item(int piIndexKey)
        {
            return (CTaskContext)mColTaskCtx[piIndexKey];
        }
        /// <summary>
        /// A key that is not present gives null rather than an exception.
        /// </summary>
        public CTaskContext Item(string psIndexKey)
        {
            return (CTaskContext)mColTaskCtx[psIndexKey];
        }
        public int Count
        {
            get { return mColTaskCtx.Count; }
        }
        /// <summary>
        /// The contexts are enumerated in the order they were added.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mColTaskCtx.Values.GetEnumerator();
        }

        #region ISerializable Members

        bool ISerializable.IsDirty
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The data handler is stored before loading. A CLoadFromList argument adds to any contexts
        /// already present, because only the filter path clears first.
        /// </summary>
        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            moDataHandler = poProvider;
            if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg oArg = (CLoadFilterArg)poArgument;
                Load(poProvider, oArg.FilterXML());
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList oArg = (CLoadFromList)poArgument;
                LoadList(poProvider, oArg.List);
            }
        }

        /// <summary>
        /// Empty: the collection writes nothing back.
        /// </summary>
        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
        }

        #endregion

        #region ITaskContextCollection Members

        int ITaskContextCollection.Count { get => Count; }
        bool ITaskContextCollection.Exist(int piIndexKey)
        {
            return Exist(piIndexKey);
        }
        bool ITaskContextCollection.Exist(string psIndexKey)
        {
            return Exist(psIndexKey);
        }
        ITaskContext ITaskContextCollection.Item(int piIndexKey)
        {
            return Item(piIndexKey);
        }
        ITaskContext ITaskContextCollection.Item(string psIndexKey)
        {
            return Item(psIndexKey);
        }

        #endregion
    }
}
