/*
 * Holds the transitions of one workflow definition in an OrderedDictionary, which keeps insertion
 * order and allows lookup by position or by key. Transitions are filled either from a filtered
 * query on the transition data source or from a list iterator. Each transition is given the parent
 * definition first and its own row second. Add and Remove mark the collection dirty, and Remove
 * also queues the removed transition's ID in a comma-separated string. Serialize first deletes the
 * queued IDs through the data source, then pushes the definition into every transition and saves
 * it, so a CLoadWkfDefinition argument must have supplied the definition beforehand.
 */
using System;
using System.Collections;
using Renrato.Common;
using System.Collections.Specialized;
using WkfHelper;

namespace Wkfdesigner
{
    /// <summary>
    /// Declares Item as the default member for reflection and late-bound callers; C# code still
    /// calls Item(...) as a method.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CTransitionCollection : ISerializable, IEnumerable
    {

        // collection code

        private OrderedDictionary mcolTransistions;


        //... routine to create a Set of Transitions from a list iterator

        private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
        {
            ISerializable oTransition = null;
            CLoadFromDataset oFromDataset;

            if (poList == null)
            {
                return ;
            }

            // Rewinds the iterator so every row is read, even if the caller already advanced it.
            poList.Reset();
            // One argument object of each kind is reused for all rows, and only its ListItem
            // changes per row.
            oFromDataset = new CLoadFromDataset();
            var oWkfDefInfoArg = new CLoadWkfDefinition();
            oWkfDefInfoArg.WkfDefinition = moWkfDef;
            while ((poList.GetNext()))
            {
                oFromDataset.ListItem = poList.CurrentItem();
                oTransition = new CTransition();
                // The definition goes in before the row, so the transition already knows its
                // parent definition when it reads its own data.
                oTransition.Deserialize(poDP, oWkfDefInfoArg);
                oTransition.Deserialize(poDP, oFromDataset);
                // Keyed by the row's TransitionProcDefID. OrderedDictionary.Add throws
                // ArgumentException on a repeated key, and the rows added before it stay in place.
                mcolTransistions.Add((string)poList.CurrentItem().GetValue("TransitionProcDefID"), oTransition);
                oTransition = null;
            }
            oFromDataset = null;
            oWkfDefInfoArg = null;
            // poList is passed by ref, so this also clears the caller's variable.
            poList = null;

        }
        /// <summary>
        /// Replaces the contents with the rows matched by psFilterXML. It returns true on every
        /// path, including when the data source gives no list, which leaves the collection empty.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            IListIterator oList = null;

            //...if it is not new we will clear it out
            while (mcolTransistions.Count > 0)
            {
                // Clears one entry at a time. The dropped transitions are not queued for deletion.
                mcolTransistions.RemoveAt(0);
            }

            //'... select the Sets for this activity
            var oTransitionDP = (ITransitionsDP)poDP.GetDataSource(DataSourceEnum.dsTransitionProcedureDefinition);
            oList = oTransitionDP.Load(psFilterXML);

            if (oList == null)
            {
                return true;
            }

            //.. populate the object's internal list
            LoadList(poDP, ref oList);

            return true;
        }
        //---


        private string msDeleted = string.Empty;

        private IWkfDataHandler moDataHandler;
        /// <summary>
        /// Parent workflow definition, set only by a CLoadWkfDefinition argument. It is passed to
        /// every transition on load, add and save, and its ID accompanies each deletion in
        /// Serialize.
        /// </summary>
        private CWkfDefinition moWkfDef;
        /// <summary>
        /// Starts as emEdit and is replaced by the filter and list load arguments. In emReadOnly,
        /// Add and Remove raise error 8192.
        /// </summary>
        private wkfEditModeEnum meEditMode;
        /// <summary>
        /// Set by Add and Remove and cleared by Serialize. IsDirty also reports true when any
        /// contained transition is dirty.
        /// </summary>
        private bool mbIsDirty;

        public CTransitionCollection()
        {
            moDataHandler = null;
            mcolTransistions = new OrderedDictionary();
            this.meEditMode = wkfEditModeEnum.emEdit;
        }
        /// <summary>
        /// Gives the transition the current definition, then stores it under its GUID rather than
        /// its row ID. A repeated GUID makes OrderedDictionary.Add throw after that definition step
        /// has already run. Returns the same instance it was given.
        /// </summary>
        public CTransition Add(CTransition poTransition)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CTransitionCollection:Add");
            }

            var olLoadDefInfo = new CLoadWkfDefinition();
            olLoadDefInfo.WkfDefinition = moWkfDef;
            ((ISerializable)poTransition).Deserialize(moDataHandler, olLoadDefInfo);
            olLoadDefInfo = null;

            mcolTransistions.Add(poTransition.GUID, poTransition);
            CTransition oReturnValue = poTransition;
            mbIsDirty = true;
            return oReturnValue;
        }

        public int Count
        {
            get
            {
                return mcolTransistions.Count;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mcolTransistions.Values.GetEnumerator();
        }


        public bool IsDirty
        {
            get
            {
                // Forwards to the explicit ISerializable implementation, so both views give the
                // same answer.
                return ((ISerializable)this).IsDirty;
            }
        }

        /// <summary>
        /// Gets the current edit mode
        /// </summary>
        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }

        bool ISerializable.IsDirty
        {
            get
            {
                // The collection's own flag decides first. The scan over the transitions runs only
                // when that flag is false, and it stops at the first dirty transition.
                bool bDirty = mbIsDirty;
                if (bDirty == false)
                {
                    foreach (CTransition oTransition in mcolTransistions.Values)
                    {
                        if (oTransition.IsDirty)
                        {
                            bDirty = true;
                            break;
                        }
                    }
                }
                return bDirty;

            }
        }

        #region  Set/Let CmdLine

        #region  Exist
        public bool Exist(int vntindexKey)
        {
            // The range is checked first because the positional indexer throws outside 0..Count-1
            // instead of returning null.
            return (vntindexKey >= 0 && vntindexKey < mcolTransistions.Count && mcolTransistions[vntindexKey] != null);
        }

        public bool Exist(string vntindexKey)
        {
            // The key indexer returns null for a missing key, so unknown keys give false.
            return (mcolTransistions[vntindexKey] != null);
        }
        #endregion

        #region  Item
        public CTransition Item(int vntindexKey)
        {
            // An int argument selects the positional indexer, so an out-of-range index throws.
            return (CTransition)mcolTransistions[vntindexKey];
        }

        public CTransition Item(string vntindexKey)
        {
            // A string argument selects the key indexer, so an unknown key yields null.
            return (CTransition)mcolTransistions[vntindexKey];
        }
        #endregion

        #region  Remove
        public void Remove(int vntindexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CTransitionCollection: Remove Sub");
            }
            var oTransition = (CTransition)mcolTransistions[vntindexKey];
            // IDs are joined with commas. For example, removing IDs 5 then 9 gives "5,9", which
            // Serialize splits back into two deletions.
            if (string.IsNullOrEmpty(msDeleted))
            {
                msDeleted += oTransition.ID.ToString();

            }
            else
            {
                msDeleted = msDeleted + "," + oTransition.ID.ToString();
            }
            oTransition = null;

            mcolTransistions.RemoveAt(vntindexKey);
            mbIsDirty = true;
        }

        public void Remove(string vntindexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CTransitionCollection: Remove Sub");
            }
            // The key must exist, because the found transition's ID is read before the entry is
            // removed.
            CTransition oTransition =
               (CTransition)mcolTransistions[vntindexKey];
            if (string.IsNullOrEmpty(msDeleted))
            {
                msDeleted += oTransition.ID.ToString();

            }
            else
            {
                msDeleted = msDeleted + "," + oTransition.ID.ToString();
            }
            oTransition = null;

            mcolTransistions.Remove(vntindexKey);
            mbIsDirty = true;
        }
        #endregion


        #endregion Set/Let CmdLine


        //xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx
        //Methods that satisfy the requirements of hte iserializable interface
        //xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx

        #region  ISerializable

        public void Deserialize(IWkfDataHandler poProvider,
                   IArgument poArgument)
        {

            CLoadWkfDefinition oWkfDefInfoArg;
            CLoadFilterArg oFilterInfoArg;
            CLoadFromList oFromList;

            // The argument's type selects the action, and any other argument type is ignored.
            if (poArgument is CLoadWkfDefinition)
            {
                oWkfDefInfoArg = (CLoadWkfDefinition)poArgument;
                moWkfDef = null;
                moWkfDef = oWkfDefInfoArg.WkfDefinition;
                oWkfDefInfoArg = null;
            }
            else if (poArgument is CLoadFilterArg)
            {
                // A fresh load discards deletions queued by Remove, so a later Serialize does not
                // send them.
                msDeleted = "";
                oFilterInfoArg = (CLoadFilterArg)poArgument;
                this.meEditMode = oFilterInfoArg.EditMode;
                Load(poProvider, oFilterInfoArg.FilterXML());
                oFilterInfoArg = null;

            }
            else if (poArgument is CLoadFromList)
            {
                // This appends to the current contents without clearing them first. A local copy
                // of the list is passed, so the ref clearing in LoadList leaves oFromList.List
                // set.
                msDeleted = "";
                oFromList = (CLoadFromList)poArgument;
                this.meEditMode = oFromList.EditMode;
                IListIterator oList = oFromList.List;
                LoadList(poProvider, ref oList);
                oFromList = null;

            }
        }
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {

            ITransitionsDP oProvider = null;
            CLoadWkfDefinition loWkfInfo;

            // Deletions run first. Each queued ID is passed as text together with the definition's
            // ID, and the queue is then emptied so the IDs are not sent again.
            if (msDeleted.Length > 0)
            {
                oProvider = (ITransitionsDP)poProvider.GetDataSource(DataSourceEnum.dsTransitionProcedureDefinition);

                foreach (string sDeleted in msDeleted.Split(','))
                {
                    oProvider.Delete(moWkfDef.ID, sDeleted);
                }
                oProvider = null;
                msDeleted = string.Empty;
            }


            if ((mcolTransistions != null))
            {

                //Create a Wkf def info arg to push the parent workflow process definition
                loWkfInfo = new CLoadWkfDefinition();
                loWkfInfo.WkfDefinition = moWkfDef;

                //... Save all transitions
                foreach (CTransition oTransition in mcolTransistions.Values)
                {
                    ISerializable oSerializable = (ISerializable)oTransition;
                    // The definition is pushed into each transition right before that transition
                    // saves.
                    oSerializable.Deserialize(poProvider, loWkfInfo);
                    oSerializable.Serialize(poProvider, pbResetDirtyFlag);
                }
                loWkfInfo = null;
            }

            // Cleared whatever pbResetDirtyFlag says; the flag itself is only passed on to the
            // transitions.
            mbIsDirty = false;

        }


        #endregion ISerializable

    }//end CTransitionCollection
}//end namespace
