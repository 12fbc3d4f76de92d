/*
 * Keeps an ordered set of workflow activity objects that can be reached by string key or by
 * position, and tracks edits until they are written back through the data handler. Deserialize can
 * do one of three things: bind the owning workflow definition, reload the whole set through the
 * activity data source with a filter, or append entries from a supplied list iterator. Remove
 * records each removed activity's ID in a comma-separated string. Serialize first deletes those
 * IDs, then hands the definition to every remaining activity and asks it to save itself. The
 * collection counts as dirty when its own flag is set or when any activity reports dirty.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;
using Renrato.Common;

namespace Wkfdesigner
{
    /// <summary>
    /// Marks Item as the type's default member, so callers that use default-member access reach the
    /// Item overloads.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    
    public class CActivityCollection : ISerializable, IEnumerable
    {
        /// <summary>
        /// Keys are strings. The int overloads below work by insertion position, the string
        /// overloads work by key, and enumeration yields the values in insertion order.
        /// </summary>
        private OrderedDictionary mcolActivities;
        private CWkfDefinition moWkfDef;
        /// <summary>
        /// Holds the comma-separated IDs of removed activities until Serialize deletes them; for
        /// example, removing ID 12 and then ID 15 leaves "12,15".
        /// </summary>
        private string msDeleted = string.Empty;
        /// <summary>
        /// Starts as emEdit and is changed only by the filter and list branches of Deserialize;
        /// emReadOnly makes Add and Remove raise error 8192.
        /// </summary>
        private wkfEditModeEnum meEditMode;
        /// <summary>
        /// Set by Add and Remove and cleared only by Serialize when it is asked to reset; changes
        /// made inside activities are picked up separately by the IsDirty getter.
        /// </summary>
        private bool mbIsDirty;


        internal CActivityCollection()
        {
            mcolActivities = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emEdit;
            mbIsDirty = false;
        }

        /// <summary>
        /// Builds one activity per item of the iterator, loads it from the current row and keys it
        /// by that row's ActivityProcDefID. Existing entries are kept, so a key that is already
        /// present makes OrderedDictionary.Add throw.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
        {
            ISerializable loActivity = null;
            CLoadFromDataset loLoadFromDataset;

            if (poList == null) return;

            poList.Reset();
            loLoadFromDataset = new CLoadFromDataset();

            while (poList.GetNext())
            {
                loLoadFromDataset.ListItem = poList.CurrentItem();
                loActivity = new CActivity();
                loActivity.Deserialize(poDP, loLoadFromDataset);
                mcolActivities.Add((string)poList.CurrentItem().GetValue("ActivityProcDefID"), loActivity); //Add to collection
                loActivity = null;
            }

            loLoadFromDataset = null;
            // Because the iterator is passed by ref, this also clears the caller's variable.
            poList = null;

        }

        /// <summary>
        /// Empties the collection first, then fills it from the activity data source's Load for the
        /// given filter; it returns true both when the source yields no list and after a load.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mcolActivities.Count > 0)
            {
                mcolActivities.RemoveAt(0);
            }
            IListIterator loList = ((IActivitiesDP)poDP.GetDataSource(DataSourceEnum.wkfDS_Activity)).Load(psFilterXML);
            if (loList == null)
            {
                return true;
            }
            LoadList(poDP, ref loList);
            return true;
        }

        public bool IsDirty => ((ISerializable)this).IsDirty;


        // immutable
        public wkfEditModeEnum EditMode => meEditMode;
               

        public int Count => mcolActivities.Count;


        public IEnumerator GetEnumerator()
        {
            return ((ICollection)mcolActivities.Values).GetEnumerator();
        }



        // explicit
        bool ISerializable.IsDirty
        {
            get
            {
                // The collection's own changes decide first; otherwise the loop stops at the first
                // activity that reports dirty.
                bool lbDirty = mbIsDirty;
                if (!lbDirty)
                {

                    foreach (CActivity item in mcolActivities.Values)
                    {
                        if (((ISerializable)item).IsDirty)
                        {
                            lbDirty = true;
                            break;
                        }
                    }

                }
                return lbDirty;
            }
        }

        /// <summary>
        /// The range is checked first, so an out-of-range position yields false instead of reaching
        /// the indexer.
        /// </summary>
        public bool Exist(int vntindexKey)
        {
            return vntindexKey >= 0 && vntindexKey < mcolActivities.Count && mcolActivities[vntindexKey] != null;
        }

        /// <summary>
        /// OrderedDictionary returns null for a missing key, so an unknown key yields false.
        /// </summary>
        public bool Exist(string vntindexKey)
        {
            return mcolActivities[vntindexKey] != null;

        }

        public CActivity Item(int vntindexKey)
        {
            return (CActivity)mcolActivities[vntindexKey];
        }

        public CActivity Item(string vntindexKey)
        {
            return (CActivity)mcolActivities[vntindexKey];
        }

        public void Remove(int vntindexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CActivityCollection: Remove Sub");
            }

            CActivity loActivity = (CActivity)mcolActivities[vntindexKey];


            // Shared activities notify their observers with event 2; CTransition.Update treats
            // that event as a removal and drops the sender from its condition expression.
            if (loActivity.IsShared)
            {
                ((ISubject)loActivity).Notify(2);
            }

            // The first ID starts the list and each later ID is appended after a comma.
            if (string.IsNullOrEmpty(msDeleted))
            {
                msDeleted = loActivity.ID.ToString();
            }
            else
            {
                msDeleted = $"{msDeleted},{loActivity.ID}";
            }

            loActivity = null;
            mcolActivities.RemoveAt(vntindexKey);
            mbIsDirty = true;
        }

        public void Remove(string vntindexKey)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CActivityCollection: Remove Sub");
            }

            var loActivity = (CActivity)mcolActivities[vntindexKey]; ;

            if (loActivity.IsShared)
            {
                ((ISubject)loActivity).Notify(2);
            }

            if (string.IsNullOrEmpty(msDeleted))
            {
                msDeleted = loActivity.ID.ToString();

            }
            else
            {
                msDeleted = $"{msDeleted},{loActivity.ID}";

            }

            loActivity = null;
            mcolActivities.Remove(vntindexKey);
            mbIsDirty = true;
        }

        /// <summary>
        /// Stores the given instance itself under its GUID, marks the collection dirty and returns
        /// the same instance; a GUID that is already present makes OrderedDictionary.Add throw.
        /// </summary>
        public CActivity Add(CActivity pActivity)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CActivityCollection: Add Sub");
            }
            //create a new object
            var loActivity = pActivity;

            //set the properties passed into the method
            mcolActivities.Add(loActivity.GUID, loActivity);

            // return the object created
            CActivity loReturn = loActivity;
            loActivity = null;
            mbIsDirty = true;

            return loReturn;
        }

        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            CLoadWkfDefinition loLoadWkfDef = null;
            CLoadFilterArg loLoadFilterArgs;
            CLoadFromList loLoadFromList;

            //need to load from workflow definition?
            if (poArgument is CLoadWkfDefinition)
            {
                // Only binds the owning definition, which Serialize needs for the definition ID
                // and passes on to each activity; nothing is loaded.
                loLoadWkfDef = (CLoadWkfDefinition)poArgument;
                moWkfDef = null;
                moWkfDef = loLoadWkfDef.WkfDefinition;
                loLoadWkfDef = null;
                return;
            } 
            else if (poArgument is CLoadFilterArg) //need to load using a filter
            {
                // A filter load drops pending deletions and replaces all entries with the filtered
                // result.
                msDeleted = "";
                loLoadFilterArgs = (CLoadFilterArg)poArgument;
                meEditMode = loLoadFilterArgs.EditMode;
                Load(poProvider, loLoadFilterArgs.FilterXML());

                loLoadFilterArgs = null;
                return;

            }
            else if (poArgument is CLoadFromList)
            {
                // A list load also drops pending deletions, but it adds to whatever entries are
                // already present.
                msDeleted = "";
                loLoadFromList = (CLoadFromList)poArgument;
                meEditMode = loLoadFromList.EditMode;
                var loList = loLoadFromList.List;

                LoadList(poProvider, ref loList);

                loLoadFromList = null;
            }
        }

        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IActivitiesDP loDP = null;
            CLoadWkfDefinition loLoadWkfDef;

            // Deletions run first, each ID sent together with the owning definition's ID; the list
            // is then emptied so the same IDs are not sent again.
            if (msDeleted.Length > 0)
            {
                loDP = (IActivitiesDP)poProvider.GetDataSource(DataSourceEnum.wkfDS_Activity);

                foreach (string psActivityID in msDeleted.Split(','))
                {
                    loDP.Delete(moWkfDef.ID, psActivityID);
                }

                loDP = null;
                msDeleted = string.Empty;
            }

            loLoadWkfDef = new CLoadWkfDefinition();
            loLoadWkfDef.WkfDefinition = moWkfDef;

            //save activities            
            foreach (ISerializable item in mcolActivities.Values)
            {
                // Each activity is bound to this collection's current definition just before it
                // saves.
                item.Deserialize(poProvider, loLoadWkfDef);
                item.Serialize(poProvider, pbResetDirtyFlag);
            }

            loLoadWkfDef = null;

            // When the flag is false, the collection's own dirty flag stays set and IsDirty keeps
            // reporting true.
            if (pbResetDirtyFlag)
            {
                mbIsDirty = false;
            }
        }

    }

}
