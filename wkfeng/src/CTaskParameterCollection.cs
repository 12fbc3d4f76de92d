/*
 * Holds a task's parameters in load order, keyed by parameter name, and passes loading and saving
 * down to each CTaskParameter. Deserialize chooses by argument type: parent info records the task
 * ID, a filter argument clears and reloads from the task-parameter source, and a list argument
 * appends rows. Serialize gives every child the task ID and then saves it through the provider
 * passed in. The collection never reports itself dirty; only each parameter tracks
 * changes.
 */
using System;
using System.Collections.Specialized;
using WkfHelper;
using wkflib;

namespace wkfeng
{
    public class CTaskParameterCollection : WkfHelper.ISerializable, wkflib.IParameterValueCollection, System.Collections.IEnumerable
    {
        private WkfHelper.IWkfDataHandler moDataHandler = null;
        private OrderedDictionary mColParameter = null;
        private int mlTaskID = -1;
        /// <summary>
        /// Starts read-only and changes only when a filter or list argument supplies a mode.
        /// </summary>
        private wkfEditModeEnum meEditMode = wkfEditModeEnum.emReadOnly;

        public CTaskParameterCollection()
        {
            mColParameter = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emReadOnly;
            mlTaskID = -1;
        }
        private void LoadList(WkfHelper.IWkfDataHandler poDP, WkfHelper.IListIterator poList)
        {
            if (poList.Count() == 0) return;
            poList.Reset();
            WkfHelper.ISerializable oParam = null;
            CLoadFromDataset oArg = new CLoadFromDataset();

            while (poList.GetNext())
            {
                oArg.ListItem = poList.CurrentItem();
                // Each child receives this edit mode, but a child without a stored ID sets itself
                // to new regardless.
                oArg.EditMode = meEditMode;
                oParam = new CTaskParameter();
                oParam.Deserialize(poDP, oArg);
                // The name is the key, so two rows with the same ParameterName make
                // OrderedDictionary.Add throw. Lookups by name are case sensitive.
                this.mColParameter.Add((string)poList.CurrentItem().GetValue("ParameterName"), oParam);
            }
        }
        private bool Load(WkfHelper.IWkfDataHandler poDP, string psFilterXML)
        {
            //First delete any existings data
            while (mColParameter.Count > 0)
            {
                mColParameter.RemoveAt(0);
            }
            // Clearing first makes a filter load replace the contents; a null list leaves the
            // collection empty and still returns true.
            WkfHelper.ITaskParamsDP oTaskParamsDP = (WkfHelper.ITaskParamsDP)poDP.GetDataSource(WkfHelper.DataSourceEnum.edsTaskParams);
            WkfHelper.IListIterator oList = oTaskParamsDP.Load(psFilterXML);
            if (oList == null) return true;
            LoadList(poDP, oList);
            return true;
        }

        #region "Methods exposed to Backstage Projects"

        public bool Exist(int piIndexKey)
        {
            return (piIndexKey < mColParameter.Count);
        }

        public bool Exist(string psIndexKey)
        {
            return mColParameter.Contains(psIndexKey);
        }

        public CTaskParameter Item(int piIndexKey)
        {
            // OrderedDictionary throws for an index outside the list.
            return (CTaskParameter)mColParameter[piIndexKey];
        }

        public CTaskParameter Item(string psIndexKey)
        {
            // A name that is not in the collection gives null.
            return (CTaskParameter)mColParameter[psIndexKey];
        }

        public int Count
        {
            get
            {
                return mColParameter.Count;
            }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mColParameter.Values.GetEnumerator();
        }

        public bool IsDirty
        {
            get
            {
                // Goes through the explicit implementation, which always returns false, so callers
                // must check each parameter's IsDirty.
                return ((WkfHelper.ISerializable)this).IsDirty;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return this.meEditMode;
            }
        }
        #endregion "Methods exposed to Backstage Projects"

        #region "IParameterValueCollection Interface Impelementation"

        /// <summary>
        /// Implements the IParameterValueCollection State
        /// </summary>
        public wkflib.EnumObjectState State
        {
            // The edit mode also serves as the state reported through the interface.
            get { return (wkflib.EnumObjectState)EditMode; }
        }

        /// <summary>
        /// Implements the IParameterValueCollection Item
        /// </summary>
        wkflib.IParameterValue wkflib.IParameterValueCollection.Item(int piIndexKey)
        {
            return (wkflib.IParameterValue)this.mColParameter[piIndexKey];
        }

        /// <summary>
        /// Implements the IParameterValueCollection Item
        /// </summary>
        wkflib.IParameterValue wkflib.IParameterValueCollection.Item(string psIndexKey)
        {
            return (wkflib.IParameterValue)this.mColParameter[psIndexKey];
        }

        /// <summary>
        /// Implements the IParameterValueCollection Exist
        /// </summary>
        bool wkflib.IParameterValueCollection.Exist(int piIndexKey)
        {
            return (piIndexKey < mColParameter.Count);
        }

        /// <summary>
        /// Implements the IParameterValueCollection Exist
        /// </summary>
        bool wkflib.IParameterValueCollection.Exist(string psIndexKey)
        {
            return mColParameter.Contains(psIndexKey);
        }

        /// <summary>
        /// Implements the IParameterValueCollection Count
        /// </summary>
        int wkflib.IParameterValueCollection.Count
        {
            get { return mColParameter.Count; }
        }
        #endregion

        #region "ISerializable Interface Impelementation"
        bool WkfHelper.ISerializable.IsDirty
        {
            get
            {
                return false;    //child is the only that can be dirty
            }
        }

        void WkfHelper.ISerializable.Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
        {
            moDataHandler = poProvider;
            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo oParent = (CLoadParentInfo)poArgument;
                // Only the task ID is stored here; Serialize passes it to each child.
                this.mlTaskID = Convert.ToInt32(oParent.Parent);
            }
            else if (poArgument is CLoadFilterArg)
            {
                CLoadFilterArg oFilter = (CLoadFilterArg)poArgument;
                this.meEditMode = oFilter.EditMode;
                // The filter path clears and reloads, while the list path in the next branch
                // appends without clearing.
                Load(poProvider, oFilter.FilterXML());
            }
            else if (poArgument is CLoadFromList)
            {
                CLoadFromList List = (CLoadFromList)poArgument;
                this.meEditMode = List.EditMode;
                this.LoadList(poProvider, List.List);
            }
        }

        void WkfHelper.ISerializable.Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            //Save the children
            if (this.mColParameter != null)
            {
                CLoadParentInfo oArg = new CLoadParentInfo();
                // Each child is pointed at this task through a parent-info argument and then
                // saved, using the handler from its own last load. Every child is written whether
                // or not it changed.
                oArg.Parent = this.mlTaskID.ToString();
                foreach (WkfHelper.ISerializable oObject in this.mColParameter.Values)
                {
                    //init the child with the parent Id, deserialize then serialize
                    oObject.Deserialize(poProvider, oArg);
                    oObject.Serialize(poProvider, pbResetDirtyFlag);
                }
            }
        }
        #endregion
    }
}
