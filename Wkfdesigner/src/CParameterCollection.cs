/*
 * Holds an activity template's parameters as CATParameter objects in insertion order, keyed by
 * parameter name. Deserialize either records the owning template ID, reloads through the parameter
 * data provider with a filter, or appends rows from a supplied list. Remove records removed names
 * in a comma-separated pending list. Serialize first deletes those names under the template ID,
 * then hands the ID to each remaining parameter and saves it. The template ID must be supplied
 * through CLoadParentInfo before Serialize, or deletes and child saves use an empty ID. Dirtiness
 * combines the collection's own flag with that of every parameter.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;

namespace Wkfdesigner
{
    [System.Reflection.DefaultMember("Item")]
    public class CParameterCollection : ISerializable, IEnumerable
    {
        /// <summary>
        /// Ordered by insertion and keyed by parameter name, so both positional and name lookups
        /// work.
        /// </summary>
        private OrderedDictionary mcolATParameters;
        private string msActivityTemplateID = string.Empty;
        /// <summary>
        /// Comma-separated names removed since the last load or save, for example "a,b"; only
        /// Serialize acts on them.
        /// </summary>
        private  string msDeleted = string.Empty;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

         /// <summary>
         /// Rewinds the iterator and reuses one CLoadFromDataset argument for every row. Each row
         /// becomes a new CATParameter keyed by its "name" column. Entries are appended to what the
         /// collection already holds, and a duplicate name makes OrderedDictionary.Add throw
         /// ArgumentException.
         /// </summary>
         private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
        {
           
            ISerializable loParameter = null;
  
            if (poList == null)
                return;

            poList.Reset();
             CLoadFromDataset loArgument = new CLoadFromDataset();
    
        while (poList.GetNext()) {
        {
              loArgument.ListItem = poList.CurrentItem();
        loParameter = new CATParameter();
           loParameter.Deserialize(poDP, loArgument);
        mcolATParameters.Add((string) poList.CurrentItem().GetValue("name"), loParameter);
            loParameter = null;
        }
            }

            loArgument = null;
            // Because the list is passed by ref, the caller's variable is nulled as well.
            poList = null;
        }

  /// <summary>
  /// Empties the collection, then loads whatever the provider returns for the filter; a null list
  /// leaves it empty. Always returns true.
  /// </summary>
  private bool Load(IWkfDataHandler poDP, string psFilterXML)
    {
           while (mcolATParameters.Count != 0)
               mcolATParameters.RemoveAt(0);

        IATParametersDP loDataProvider = (IATParametersDP)poDP.GetDataSource(DataSourceEnum.dsATParameter);
  
  IListIterator loList = loDataProvider.Load(psFilterXML);

        if (loList != null)
            LoadList(poDP, ref loList);

        return true;
    }

        #region Constructor/Destructor
        /// <summary>
        /// Internal, so only this assembly creates collections; they start editable and clean.
        /// </summary>
        internal CParameterCollection()
        {
            mcolATParameters = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emEdit;
            mbIsDirty = false;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Keyed by the parameter's Name, so adding a second parameter with the same name throws
        /// ArgumentException.
        /// </summary>
        public void Add(CATParameter poParameter)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CParameterCollection:Add");
            mcolATParameters.Add(poParameter.Name, poParameter);
            mbIsDirty = true;

        }

        /// <summary>
        /// Before removing, the parameter's name is queued for deletion; parameters with an empty
        /// name are removed without being queued. Example: removing "a" then "b" leaves msDeleted
        /// as "a,b".
        /// </summary>
        public void Remove(int vntindexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CParameterCollection:Remove");

            CATParameter loParameter = (CATParameter)mcolATParameters[vntindexKey];
            if (loParameter.Name.Length != 0)
            {
                if (string.IsNullOrEmpty( msDeleted))
                    msDeleted += loParameter.Name;
                else
                    msDeleted += ("," + loParameter.Name);
            }
            loParameter = null;
            mcolATParameters.RemoveAt(vntindexKey);
            mbIsDirty = true;
        }

        public void Remove(string vntindexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
                Renrato.Common.modErrorHandling.RaiseError(8192, "CParameterCollection:Remove");

            CATParameter loParameter = (CATParameter)mcolATParameters[vntindexKey];
            if (loParameter.Name.Length != 0)
            {
                if (string.IsNullOrEmpty(msDeleted))
                    msDeleted += loParameter.Name;
                else
                    msDeleted += ("," + loParameter.Name);
            }
            loParameter = null;
            mcolATParameters.Remove(vntindexKey);
            mbIsDirty = true;

        }

        public int Count
        {
            get { return mcolATParameters.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return mcolATParameters.Values.GetEnumerator();
        }

        public bool IsDirty
        {
            get { return ((ISerializable)this).IsDirty; }
        }

        public wkfEditModeEnum EditMode
        {
            get { return meEditMode; }
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Dirty when the collection itself changed or when any parameter reports changes; the loop
        /// stops at the first dirty parameter.
        /// </summary>
        bool ISerializable.IsDirty
        {
            get
            {
                bool llRetval = mbIsDirty;
                if (llRetval == false)
                {
                    foreach (ISerializable loItem in mcolATParameters.Values)
                    {
                        if (loItem.IsDirty == true)
                        {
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
        /// The range check keeps the positional indexer from throwing ArgumentOutOfRangeException,
        /// so bad indexes yield false.
        /// </summary>
        public bool Exist(int vntindexKey)
        {
            return vntindexKey >= 0 && vntindexKey < mcolATParameters.Count && mcolATParameters[vntindexKey] != null;
        }
        /// <summary>
        /// OrderedDictionary returns null for a missing key, so unknown names give false.
        /// </summary>
        public bool Exist(string vntindexKey)
        {
            return mcolATParameters[vntindexKey] != null;
        }
        public  CATParameter Item(int vntindexKey)
        {
            return  ((CATParameter)( mcolATParameters[vntindexKey]));
        }
        public CATParameter Item(string vntindexKey)
        {
            return ((CATParameter)( mcolATParameters[vntindexKey])); // indexed by name
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// CLoadParentInfo only stores the owning template ID and leaves the contents alone. The
        /// filter and list forms take the edit mode and drop pending deletions. The filter form
        /// replaces the contents, while the list form appends to them.
        /// </summary>
        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadParentInfo)
            {
                CLoadParentInfo loArg = (CLoadParentInfo)poArgument;
                msActivityTemplateID =loArg.Parent;
                loArg = null;
                return;
            }

            if (poArgument is CLoadFilterArg)
            {
                msDeleted = "";
                CLoadFilterArg loArg = (CLoadFilterArg)poArgument;
                meEditMode = loArg.EditMode;
                this.Load(poProvider,loArg. FilterXML());
                loArg = null;
                return;
            }

            if (poArgument is CLoadFromList)
            {
                msDeleted = "";
                CLoadFromList loArg =(CLoadFromList)poArgument;
                meEditMode = loArg.EditMode;
                IListIterator loList = loArg.List;
                this.LoadList(poProvider, ref loList);
                loArg = null;
                return ;
            }
        }

        /// <summary>
        /// Pending deletions are cleared once sent, whether or not the dirty flag is reset. Each
        /// parameter receives the template ID before it saves, because a parameter may not know its
        /// parent until then.
        /// </summary>
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            if (msDeleted.Length > 0)
            {
                IATParametersDP loParameterDP = (IATParametersDP)poProvider.GetDataSource(DataSourceEnum.dsATParameter);
                // Example: "a,b" becomes Delete(id, "a") then Delete(id, "b").
                string[] arrSplit = msDeleted.Split(',');
                foreach (var split in arrSplit)
                    loParameterDP.Delete(msActivityTemplateID, split);
            
                loParameterDP = null;
                msDeleted = string.Empty;
            }

            CLoadParentInfo loArg = new CLoadParentInfo();
            loArg.Parent = msActivityTemplateID;
            foreach (ISerializable loItem in mcolATParameters.Values)
            {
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
