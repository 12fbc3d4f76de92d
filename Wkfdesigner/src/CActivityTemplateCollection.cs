/*
 * Holds activity templates keyed by the name value of their rows, in load order. Deserialize fills
 * it either by querying the activity-template data source with a filter (CLoadFilterArg) or from a
 * row iterator the caller already holds (CLoadFromList). Both paths end in LoadList, which builds
 * one CActivityTemplate per row. Serialize asks every template to save itself, and IsDirty is true
 * when the collection's flag or any template's flag is set.
 */
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;
using wkfdp;

namespace Wkfdesigner
{
    [System.Reflection.DefaultMember("Item")]
    public class CActivityTemplateCollection : ISerializable, IEnumerable
    {
        private OrderedDictionary mcolActivityTemplate;
        private string msDeleted = string.Empty;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        internal CActivityTemplateCollection()
        {
            mcolActivityTemplate = new OrderedDictionary();
            this.meEditMode = wkfEditModeEnum.emEdit;
            this.mbIsDirty = false;
        }

        /// <summary>
        /// Reuses one CLoadFromDataset for all rows, pointing it at the current row before each new
        /// template deserializes; a null iterator leaves the collection as it was.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
        {
            ISerializable oTemplate;
            if (poList == null)
            {
                return;
            }
            poList.Reset();
            var loadFromDataSet = new CLoadFromDataset();
            while (poList.GetNext())
            {
                loadFromDataSet.ListItem = poList.CurrentItem();
                oTemplate = new CActivityTemplate();
                oTemplate.Deserialize(poDP, loadFromDataSet);
                // A repeated name makes OrderedDictionary.Add throw ArgumentException after the
                // earlier rows are already in.
                mcolActivityTemplate.Add((string)poList.CurrentItem().GetValue("name"), oTemplate);
                oTemplate = null;
            }
            loadFromDataSet = null;
            poList = null;
        }

        /// <summary>
        /// Clears the existing templates in place before querying, so a filter that matches nothing
        /// leaves the collection empty; returns true in every case.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mcolActivityTemplate.Count > 0)
            {
                mcolActivityTemplate.RemoveAt(0);
            }
            IActivityTemplateDP lodTemplateDP = (IActivityTemplateDP) poDP.GetDataSource(DataSourceEnum.wchActTemplates);
            IListIterator loList = lodTemplateDP.Load(psFilterXML);
            if (loList == null)
            {
                return true;
            }
            LoadList(poDP, ref loList);
            return true;
        }

        public int Count
        {
            get
            {
                return mcolActivityTemplate.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return mcolActivityTemplate.Values.GetEnumerator();
        }

        public bool IsDirty
        {
            get
            {
                bool isDirty = false;
                isDirty = mbIsDirty;
                if (!isDirty)
                {
                    foreach (CActivityTemplate item in mcolActivityTemplate.Values)
                    {
                        if (item.IsDirty)
                        {
                            isDirty = true;
                            break;
                        }
                    }
                }
                return isDirty;
            }
        }

        public bool Exist(int vntindexKey)
        {
            // Bounds are checked before indexing, so -1 or Count returns false instead of
            // throwing.
            return vntindexKey >= 0 && vntindexKey < this.mcolActivityTemplate.Count && this.mcolActivityTemplate[vntindexKey] != null;
        }

        public bool Exist(string vntindexKey)
        {
            // Missing names give null from the indexer and thus false; a null name throws
            // ArgumentNullException.
            return this.mcolActivityTemplate[vntindexKey] != null;
        }

        public CActivityTemplate Item(int vntindexKey)
        {
            return (CActivityTemplate)this.mcolActivityTemplate[vntindexKey];
        }

        public CActivityTemplate Item(string vntindexKey)
        {
            return (CActivityTemplate)this.mcolActivityTemplate[vntindexKey];
        }

        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            // In both branches the edit mode is set before loading; any other argument type is
            // ignored.
            if (poArgument is CLoadFilterArg)
            {
                msDeleted = "";
                CLoadFilterArg loadFilterArg = (CLoadFilterArg)(poArgument);
                meEditMode = loadFilterArg.EditMode;
                Load(poProvider, loadFilterArg.FilterXML());
                loadFilterArg = null;
            }
            else if (poArgument is CLoadFromList)
            {
                // Unlike the filter branch, held templates are not removed first, so the list's
                // rows are added to whatever is already in the collection.
                msDeleted = "";
                CLoadFromList loadFromList = (CLoadFromList)(poArgument);
                meEditMode = loadFromList.EditMode;
                var loList = loadFromList.List;
                // LoadList nulls its by-ref argument; passing this local copy leaves
                // loadFromList.List itself unchanged.
                LoadList(poProvider, ref loList);
                loadFromList = null;
            }
        }

        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IActivityTemplateDP laoActivityCatalogDP = (IActivityTemplateDP)poProvider.GetDataSource(DataSourceEnum.wchActTemplates);
            foreach (var vnt in this.mcolActivityTemplate.Values)
            {
                CActivityTemplate _ActivityTemplate = (CActivityTemplate)vnt;
                _ActivityTemplate.Serialize(poProvider, pbResetDirtyFlag);
            }
            // Only the collection's own flag is reset; each template got pbResetDirtyFlag for its
            // own state.
            if (pbResetDirtyFlag)
            {
                mbIsDirty = false;
            }
        }
    }
}
