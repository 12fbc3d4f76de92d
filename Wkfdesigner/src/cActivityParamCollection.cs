/*
 * Keeps the parameters of one activity in an OrderedDictionary. Deserialize chooses the source by
 * argument type: an initial list whose rows are keyed by "name", stored rows keyed by
 * "ParameterName", or a filtered query on the parameters data source. A CLoadParentInfo argument
 * records the activity ID. Serialize uses that ID for deletions and also pushes it into every
 * parameter before saving the parameter. Serialize first deletes the IDs queued in a
 * comma-separated string, then saves the parameters in insertion order.
 */
using System;
using System.Collections;
using Renrato.Common;
using System.Collections.Specialized;
using WkfHelper;

namespace Wkfdesigner
{
    /// <summary>
    /// Marks Item as the default member for reflection-based callers.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CActivityParamCollection : ISerializable, IEnumerable
    {

        // collection code
        private OrderedDictionary mcolParameters;

        //... routine to Initialize a Set of Signatures from a list interator

        private void InitList(IWkfDataHandler poDP, ref IListIterator poList)
        {
            ISerializable oParam = null;

            if (poList == null)
            {
                return ;
            }
            // Rewinds first. A single CLoadInitListItemArg is reused for every row, with only its
            // ListItem changed.
            poList.Reset();
            CLoadInitListItemArg olArg = new CLoadInitListItemArg();
            while ((poList.GetNext()))
            {
                olArg.ListItem = poList.CurrentItem();
                oParam = new CActivityParameter();
                oParam.Deserialize(poDP, olArg);
                // Keyed by the row's name value. A repeated name makes OrderedDictionary.Add throw
                // ArgumentException.
                mcolParameters.Add((string)poList.CurrentItem().GetValue("name"), oParam);

                oParam = null;
            }
            olArg = null;
            poList = null;
            return ;
        }

        //... routine to create a Set of Signatures from a list iterator

        private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
        {
            ISerializable oParam = null;

            if (poList == null)
            {
                return ; 
            }


            poList.Reset();

            var oldArg = new CLoadFromDataset();
            while ((poList.GetNext()))
            {
                oldArg.ListItem = poList.CurrentItem();
                oParam = new CActivityParameter();
                oParam.Deserialize(poDP, oldArg);
                // Keyed by ParameterName here, unlike InitList. Both loops add to whatever entries
                // are already present.
                mcolParameters.Add((string)poList.CurrentItem().GetValue("ParameterName"), oParam);

                oParam = null;
            }
            oldArg = null;
            poList = null;
            return ;
        }
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            IListIterator oList = null;

            //...if it is not new we will clear it out
            while (mcolParameters.Count > 0)
            {
                // Emptied before the query, so a null list leaves the collection empty. True is
                // returned in both cases.
                mcolParameters.RemoveAt(0);
            }


            //'... select the Sets for this activity
            var oP = (IParameterValueDP)poDP.GetDataSource(DataSourceEnum.dsParameters);
            oList = oP.Load(psFilterXML);

            if ( oList== null)
            {
                return true; 
            }

            //.. populate the object's internal list
            LoadList(poDP, ref oList);
            return true;
        }

        //---


        private int mlActivityId;
        /// <summary>
        /// Starts as emEdit. The filter and list load paths replace it, while the initial-list path
        /// leaves it unchanged.
        /// </summary>
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        /// <summary>
        /// Comma-separated IDs to delete on the next Serialize. Each list-loading path resets it.
        /// </summary>
        private string msDeleted = string.Empty;

        public CActivityParamCollection()
        {
            mcolParameters = new OrderedDictionary();

            this.meEditMode = wkfEditModeEnum.emEdit;
            this.mbIsDirty = false;
        }
        public int Count
        {
            get
            {
                return mcolParameters.Count;
            }
        }
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return mcolParameters.Values.GetEnumerator();
        }

        public bool IsDirty
        {
            get
            {
                bool bDirty = false;
                bDirty = mbIsDirty;
                if (bDirty == false)
                {
                    // True when the collection's own flag is set or when any parameter reports
                    // dirty. The scan stops at the first dirty parameter.
                    foreach (ISerializable codePart in mcolParameters.Values)
                    {
                        if (codePart.IsDirty)
                        {
                            bDirty = true;
                            break;
                        }
                    }

                }
                return bDirty;

            }
        }
        public bool Exist(int vntindexKey)
        {
            // The range is checked first because the positional indexer throws outside 0..Count-1.
            return (vntindexKey >= 0 && vntindexKey < mcolParameters.Count && mcolParameters[vntindexKey] != null);
        }

        public bool Exist(string vntindexKey)
        {
            // A missing key reads as null and so gives false.
            return (mcolParameters[vntindexKey] != null);
        }

        public CActivityParameter Item(int vntindexKey)
        {
            return (CActivityParameter)mcolParameters[vntindexKey];
        }

        public CActivityParameter Item(string vntindexKey)
        {
            return (CActivityParameter)mcolParameters[vntindexKey];
        }

        public void Deserialize(IWkfDataHandler poProvider,
                   IArgument poArgument)
        {
            CLoadParentInfo oParentInfoArg;
            CLoadFromList oFromList;
            CLoadFilterArg oFilterInfoArg;

            if (poArgument is CLoadInitListArg)
            {
                msDeleted = "";
                IListIterator oList = ((CLoadInitListArg)poArgument).List;

                this.InitList(poProvider, ref oList);

            }
            else if (poArgument is CLoadFilterArg)
            {

                msDeleted = "";
                oFilterInfoArg = (CLoadFilterArg)poArgument;
                this.meEditMode = oFilterInfoArg.EditMode;
                Load(poProvider, oFilterInfoArg.FilterXML());
                oFilterInfoArg = null;
            }
            else if (poArgument is CLoadFromList)
            {
                msDeleted = "";
                oFromList = (CLoadFromList)poArgument;
                this.meEditMode = oFromList.EditMode;
                IListIterator oList = oFromList.List;
                this.LoadList(poProvider, ref oList);
                oFromList = null;

            }
            else if (poArgument is CLoadParentInfo)
            {
                oParentInfoArg = (CLoadParentInfo)poArgument;


                // Parent arrives as text. Convert.ToInt32 gives 0 for null and throws
                // FormatException for text that is not a whole number.
                mlActivityId = Convert.ToInt32(oParentInfoArg.Parent);
                oParentInfoArg = null;
            }
        }
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IParameterValueDP oProvider = null;
            CLoadParentInfo oParentInfoArg;

            //signatures deletion
            if (msDeleted.Length > 0)
            {

                oProvider = (IParameterValueDP)poProvider.GetDataSource(DataSourceEnum.dsParameters);

                // Each queued ID is converted back to an int and deleted together with the
                // activity ID. For example, "3,8" makes two Delete calls, with 3 and then 8.
                foreach (var sDeleted in msDeleted.Split(','))
                {
                    oProvider.Delete(Convert.ToInt32(sDeleted), mlActivityId);
                }
                oProvider = null;
                msDeleted = string.Empty;
            }


            //Saving signature
            //Create a parent info arg to push the parent ID


            oParentInfoArg = new CLoadParentInfo();
            // The activity ID travels as text, and each parameter receives it just before its own
            // Serialize.
            oParentInfoArg.Parent = mlActivityId.ToString();

            //... loop to save all the signatures
            foreach (ISerializable codePart in mcolParameters.Values)
            {
                codePart.Deserialize(poProvider, oParentInfoArg);
                codePart.Serialize(poProvider, pbResetDirtyFlag);
            }
            oParentInfoArg = null;


            // The collection's own flag is cleared only when pbResetDirtyFlag is true, while the
            // same flag is also handed to every parameter.
            if (pbResetDirtyFlag)
            {
                mbIsDirty = false;
            }
        }



    }//end CActivityParamCollection
}//end namespace
