/*
 * Keeps the parameters of one process instance in load order, each found by name or by position,
 * and loads or saves them as a group. A load builds one CProcessParameter per row of a list
 * iterator: from a filter that replaces the current contents, or from a given list that adds to
 * them. A parent-info argument only records the process ID, and Serialize passes that ID to every
 * parameter before each one writes itself. The collection counts as dirty when any of its
 * parameters is dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace wkfeng
{
    public class CProcessParameterCollection : WkfHelper.ISerializable, wkflib.IParameterValueCollection, System.Collections.IEnumerable
    {
        /// <summary>
        /// Keyed by ParameterName; the insertion order serves as the integer index.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary mColParameter;
        private WkfHelper.IWkfDataHandler moDataHandler;
        //from db
        private int mlProcessID;

        //behaviour
        private wkfEditModeEnum meEditMode;
        #region Private methods
        //List the data, serialize a list from the dataset
        private void LoadList(WkfHelper.IWkfDataHandler poDP, WkfHelper.IListIterator poList)
        {
            // An empty list returns before Reset and adds nothing.
            if (poList.Count() == 0) return;

            poList.Reset();
            // One argument object serves every row; each parameter copies what it needs while it
            // deserializes.
            CLoadFromDataset arg = new CLoadFromDataset();
            while (poList.GetNext())
            {
                arg.ListItem = poList.CurrentItem();
                arg.EditMode = meEditMode;
                WkfHelper.ISerializable oSer = new CProcessParameter();
                oSer.Deserialize(poDP, arg);
                // The name column is the key, so a second row with the same name makes
                // OrderedDictionary.Add throw ArgumentException.
                mColParameter.Add((String)poList.CurrentItem().GetValue("ParameterName"), oSer);
            }
        }

        private bool Load(WkfHelper.IWkfDataHandler poDP, String psFilterXML)
        {
            while (mColParameter.Count > 0) mColParameter.RemoveAt(0);
            // Entries are cleared first; a null iterator leaves the collection empty.
            WkfHelper.IListIterator lIter = ((WkfHelper.IProcInstanceParamsDP)poDP.GetDataSource(WkfHelper.DataSourceEnum.wkfProcInstParams)).Load(psFilterXML);
            if (lIter == null) return true;
            this.LoadList(poDP, lIter);
            // Returns true on every path.
            return true;
        }
        #endregion

        #region Public Key requests
        //ItemKey Exist
        public bool Exist(int piIndexKey)
        {
            // True for any index below Count.
            return (piIndexKey < mColParameter.Count);
        }

        public bool Exist(String psIndexKey)
        {
            return (mColParameter.Contains(psIndexKey));
        }

        public CProcessParameter Item(int piIndexKey)
        {
            // The index is the position in load order.
            return (CProcessParameter)mColParameter[piIndexKey];
        }

        public CProcessParameter Item(String psIndexKey)
        {
            // The OrderedDictionary indexer returns null for a missing key, so this returns null
            // rather than throwing.
            return (CProcessParameter)mColParameter[psIndexKey];
        }
        #endregion

        public int Count
        {
            get
            {
                return this.mColParameter.Count;
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields the CProcessParameter objects in load order.
            return this.mColParameter.Values.GetEnumerator();
        }

        public bool IsDirty
        {
            get
            {
                return ((WkfHelper.ISerializable)this).IsDirty;
            }

        }

        public wkflib.EnumObjectState State
        {
            get
            {
                return (wkflib.EnumObjectState)this.meEditMode;
            }
        }

        /// <summary>
        ///Class initialize
        /// </summary>
        public CProcessParameterCollection()
        {
            this.mColParameter = new System.Collections.Specialized.OrderedDictionary();
            // Read-only until a filter or list load sets the edit mode from its argument.
            this.meEditMode = wkfEditModeEnum.emReadOnly;

            mlProcessID = -1;
        }
        #region ISerializable Members
        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                // Stops at the first dirty parameter; an empty collection is not dirty.
                bool bFlag = false;
                foreach (object oParameter in mColParameter.Values)
                {
                    if (((WkfHelper.ISerializable)oParameter).IsDirty)
                    {
                        bFlag = true;
                        break;
                    }
                }
                return bFlag;
            }
        }

        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            moDataHandler = poProvider;

            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo loargParentInfo = (CLoadParentInfo)poArgument;
                // Only records the process ID; the parameters receive it during Serialize.
                mlProcessID = Convert.ToInt32(loargParentInfo.Parent);
            }
            else if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg loLoad = (CLoadFilterArg)poArgument;
                meEditMode = loLoad.EditMode;
                // Replaces the current contents with the rows matched by the filter.
                this.Load(poProvider, loLoad.FilterXML());
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList loLoad = (CLoadFromList)poArgument;
                meEditMode = loLoad.EditMode;
                // Adds to the existing entries without clearing them, so names must not repeat
                // across loads.
                this.LoadList(poProvider, loLoad.List);
            }
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            if (mColParameter != null)
            {
                WkfHelper.ISerializable oSer = null;
                // One parent-info object is shared across the loop and tells each parameter which
                // process it belongs to.
                CLoadParentInfo loLoad = new CLoadParentInfo();
                loLoad.Parent = mlProcessID.ToString();

                foreach (object oParam in mColParameter.Values)
                {
                    oSer = (WkfHelper.ISerializable)oParam;
                    // The process ID is set before writing, so a new parameter is added under this
                    // process.
                    oSer.Deserialize(poProvider, loLoad);
                    oSer.Serialize(poProvider, pbResetDirtyFlag);
                }
            }
        }
        #endregion

        #region IParameterValueCollection Members
        int wkflib.IParameterValueCollection.Count
        {
            get
            {
                return this.mColParameter.Count;
            }
        }

        bool wkflib.IParameterValueCollection.Exist(int piIndexKey)
        {
            return this.Exist(piIndexKey);
        }

        bool wkflib.IParameterValueCollection.Exist(string psIndexKey)
        {
            return this.Exist(psIndexKey);
        }

        wkflib.IParameterValue wkflib.IParameterValueCollection.Item(int piIndexKey)
        {
            return this.Item(piIndexKey);
        }

        wkflib.IParameterValue wkflib.IParameterValueCollection.Item(string psIndexKey)
        {
            return this.Item(psIndexKey);
        }
        #endregion
    }
}
