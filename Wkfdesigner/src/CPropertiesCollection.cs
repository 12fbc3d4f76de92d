/*
 * Holds an activity template's properties as CATProperty objects in insertion order, keyed by
 * property name, and mirrors the parameter collection's load and save cycle. Deserialize records
 * the owning template ID, reloads through the properties data provider with a filter, or appends
 * rows from a given list. Remove queues removed names in a comma-separated string. Serialize
 * issues those deletes under the template ID and then saves every remaining property after passing
 * it that ID. CLoadParentInfo must come before Serialize so that the ID is set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;

namespace Wkfdesigner {
    [System.Reflection.DefaultMember("Item")]
    public class CPropertiesCollection : ISerializable, IEnumerable {
        private OrderedDictionary mcolATProperties;
        private string msActivityTemplateID = string.Empty;
        /// <summary>
        /// Names removed since the last load or save, joined by commas; Serialize turns each into a
        /// delete call.
        /// </summary>
        private string msDeleted = string.Empty;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        /// <summary>
        /// Reuses one CLoadFromDataset for all rows and keys each new CATProperty by the row's
        /// "name" value. A duplicate name makes OrderedDictionary.Add throw ArgumentException, and
        /// existing entries are kept.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, ref IListIterator poList) {

            ISerializable loProperty = null;

            if (poList == null)
                return;

            poList.Reset();
            CLoadFromDataset loArgument = new CLoadFromDataset();

            while (poList.GetNext()) {
                {
                    loArgument.ListItem = poList.CurrentItem();
                    loProperty = new CATProperty();
                    loProperty.Deserialize(poDP, loArgument);
                    mcolATProperties.Add(( string ) poList.CurrentItem().GetValue("name") , loProperty);
                    loProperty = null;
                }
            }

            loArgument = null;
            poList = null;
        }

        /// <summary>
        /// The filter path empties the collection before loading; a null result leaves it empty,
        /// and the method returns true in every case.
        /// </summary>
        private Boolean Load(IWkfDataHandler poDP, string psFilterXML) {
            while (mcolATProperties.Count != 0)
                mcolATProperties.RemoveAt(0);
            IATPropertiesDP loDataProvider = (IATPropertiesDP)poDP.GetDataSource(DataSourceEnum.dsATProperties);
            IListIterator loList = loDataProvider.Load(psFilterXML);

            if (loList != null)
                LoadList(poDP, ref loList);
            return true;
        }

        #region Constructor/Destructor
        /// <summary>
        /// Internal constructor; collections start editable and clean until Deserialize sets the
        /// edit mode.
        /// </summary>
        internal CPropertiesCollection() {
            mcolATProperties = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emEdit;
            mbIsDirty = false;
        }

        #endregion
        #region Public Members

        /// <summary>
        /// The property's Name is the dictionary key, so two properties cannot share a name.
        /// </summary>
        public void Add(CATProperty poProperty ) {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192 , "CPropertiesCollection:Add");
            mcolATProperties.Add(poProperty.Name, poProperty);
            mbIsDirty = true;
        }

        /// <summary>
        /// Accepts either a position or a key and queues the removed property's name for deletion
        /// when it is not empty.
        /// </summary>
        public void Remove(object vntindexKey) {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CPropertiesCollection:Remove");

            // Only a boxed int selects the positional indexer; any other object is used as a key.
            // So Remove(0) takes the first entry, while Remove("0") looks up the name "0", as
            // would a boxed long.
            CATProperty loProperty = (CATProperty)(vntindexKey is int ? mcolATProperties[(int)vntindexKey] : mcolATProperties[vntindexKey]);
            if (loProperty.Name.Length != 0) {
                if (string.IsNullOrEmpty(msDeleted))
                    msDeleted += loProperty.Name;
                else
                    msDeleted += "," + loProperty.Name;
            }
            loProperty = null;
            if (vntindexKey is int)
                mcolATProperties.RemoveAt((int)vntindexKey);
            else
                mcolATProperties.Remove(vntindexKey);
            mbIsDirty = true;
        }

        public int Count {
            get { return mcolATProperties.Count; }
        }

        public IEnumerator GetEnumerator() {
            return mcolATProperties.Values.GetEnumerator();
        }

        public Boolean IsDirty {
            get { return ((ISerializable)this).IsDirty; }
        }

        public wkfEditModeEnum EditMode {
            get { return meEditMode; }
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Returns true on the collection's own flag, or else on the first property that reports
        /// itself dirty.
        /// </summary>
        Boolean ISerializable.IsDirty {
            get {
                Boolean llRetval = mbIsDirty;
                if (llRetval == false) {
                    foreach (ISerializable loItem in mcolATProperties.Values) {
                        if (loItem.IsDirty) {
                            llRetval = true;
                            break;
                        }
                    }
                }
                return llRetval;
            }
        }

        #endregion
        #region Public Members
        /// <summary>
        /// Bounds are checked first because the positional indexer throws on an out-of-range index.
        /// </summary>
        public Boolean Exist(int vntindexKey) {
            return vntindexKey >= 0 && vntindexKey < mcolATProperties.Count && mcolATProperties[vntindexKey] != null;
        }
        /// <summary>
        /// A missing key reads as null from OrderedDictionary, giving false.
        /// </summary>
        public Boolean Exist(string vntindexKey) {
            return mcolATProperties[vntindexKey] != null;
        }
        public CATProperty Item(int vntindexKey) {
            return (CATProperty)mcolATProperties[vntindexKey];
        }
        public CATProperty Item(string vntindexKey) {
            return (CATProperty)mcolATProperties[vntindexKey]; // indexed by name
        }
        #endregion
        #region ISerializable Members

        /// <summary>
        /// The parent form only sets the template ID. The filter and list forms reset pending
        /// deletions and adopt the argument's edit mode; only the filter form clears existing
        /// entries.
        /// </summary>
        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument) {
            if (poArgument is CLoadParentInfo) {
               
                CLoadParentInfo loArg = (CLoadParentInfo)poArgument;
                msActivityTemplateID =  loArg.Parent;
                loArg = null;
                return;
            }

            if (poArgument is CLoadFilterArg) {
                msDeleted = "";
                CLoadFilterArg loArg = (CLoadFilterArg)poArgument;
                meEditMode = loArg.EditMode;
                Load(poProvider, loArg.FilterXML());
                loArg = null;
                return;
            }

            if (poArgument is CLoadFromList) {
                msDeleted = "";
                CLoadFromList loArg = (CLoadFromList)poArgument;
                meEditMode = loArg.EditMode;
                IListIterator loList = loArg.List;
                LoadList(poProvider, ref loList);
                loArg = null;
                return;
            }
        }

        /// <summary>
        /// Deletes go out before the remaining properties are saved, and the pending list is
        /// emptied even when pbResetDirtyFlag is false.
        /// </summary>
        public void Serialize(IWkfDataHandler poProvider, Boolean pbResetDirtyFlag) {
            if (msDeleted.Length > 0) {
                IATPropertiesDP loPropertyDP = (IATPropertiesDP)poProvider.GetDataSource(DataSourceEnum.dsATProperties);
                string[] arrSplit = msDeleted.Split(',');
                foreach (var split in arrSplit)
                    loPropertyDP.Delete(msActivityTemplateID, split);
                loPropertyDP = null;
                msDeleted = string.Empty;
            }

             CLoadParentInfo loArg  = new CLoadParentInfo();
            loArg.Parent = msActivityTemplateID;
            // Each property is given the template ID through Deserialize immediately before its
            // own Serialize.
            foreach (ISerializable loItem in mcolATProperties.Values) {
                loItem.Deserialize(poProvider, loArg);
                loItem.Serialize(poProvider, pbResetDirtyFlag);
            }
            loArg = null;
            if (pbResetDirtyFlag == true)
                mbIsDirty = false;
        }

        #endregion
    }
}
