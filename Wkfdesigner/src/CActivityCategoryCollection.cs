/*
 * Keeps an ordered set of activity categories keyed by the name value of their data rows.
 * Deserialize with a filter argument empties the set, and Load fetches the matching rows from the
 * activity-category data source. LoadList then turns each row into a category object. Serialize
 * first sends any comma-separated pending deletions to the data source, then asks every held
 * category to save itself.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using WkfHelper;
using wkfdp;

namespace Wkfdesigner
{
    [System.Reflection.DefaultMember("Item")]
    public class CActivityCategoryCollection : ISerializable, IEnumerable
    {
        /// <summary>
        /// Keys are each row's name value and values are CActivityCategory objects; insertion order
        /// is kept, so integer indexes follow load order.
        /// </summary>
        private OrderedDictionary mcolActivityCatlog;
        private string msDeleted = string.Empty;
        private wkfEditModeEnum meEditMode;
        private bool mbIsDirty;

        internal CActivityCategoryCollection()
        {
            mcolActivityCatlog = new OrderedDictionary();
            meEditMode = wkfEditModeEnum.emEdit;
            this.mbIsDirty = false;
        }

        /// <summary>
        /// One CLoadFromDataset argument is reused for all rows, its ListItem pointed at the
        /// current row just before the new category deserializes from it. A null iterator leaves
        /// the collection unchanged.
        /// </summary>
        private void LoadList(IWkfDataHandler poDP, ref IListIterator poList)
        {
            ISerializable oCategory;
            if (poList == null)
            {
                return;
            }
            poList.Reset();
            var loadFromDataSet = new CLoadFromDataset();
            while (poList.GetNext())
            {
                loadFromDataSet.ListItem = poList.CurrentItem();
                oCategory = new CActivityCategory();
                oCategory.Deserialize(poDP, loadFromDataSet);
                // Two rows with the same name make OrderedDictionary.Add throw ArgumentException,
                // with the earlier rows already added and the later ones not read.
                mcolActivityCatlog.Add((string)poList.CurrentItem().GetValue("name"), oCategory);
                oCategory = null;
            }
            loadFromDataSet = null;
            poList = null;
        }

        /// <summary>
        /// Removing from the front until empty clears the same dictionary instance in place; the
        /// method returns true whether or not a list came back.
        /// </summary>
        private bool Load(IWkfDataHandler poDP, string psFilterXML)
        {
            while (mcolActivityCatlog.Count > 0)
            {
                mcolActivityCatlog.RemoveAt(0);
            }
            IActivityCategoryDP lodCategoryDP = (IActivityCategoryDP) poDP.GetDataSource(DataSourceEnum.wchActCategories);
            IListIterator loList = lodCategoryDP.Load(psFilterXML);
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
                return mcolActivityCatlog.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return mcolActivityCatlog.Values.GetEnumerator();
        }

        public bool IsDirty
        {
            get
            {
                bool isDirty = false;
                isDirty = this.mbIsDirty;
                if (!isDirty)
                {
                    foreach (CActivityCategory item in mcolActivityCatlog.Values)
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

        /// <summary>
        /// The range is checked before indexing, so with 3 items an index of 3 or -1 returns false
        /// instead of throwing.
        /// </summary>
        public bool Exist(int vntindexKey)
        {
            return vntindexKey >= 0 && vntindexKey < this.mcolActivityCatlog.Count && this.mcolActivityCatlog[vntindexKey] != null;
        }

        /// <summary>
        /// An unknown name makes the OrderedDictionary indexer return null, so this gives false; a
        /// null name throws ArgumentNullException.
        /// </summary>
        public bool Exist(string vntindexKey)
        {
            return this.mcolActivityCatlog[vntindexKey] != null;
        }

        public CActivityCategory Item(int vntindexKey)
        {
            return (CActivityCategory)this.mcolActivityCatlog[vntindexKey];
        }

        public CActivityCategory Item(string vntindexKey)
        {
            return (CActivityCategory)this.mcolActivityCatlog[vntindexKey];
        }

        /// <summary>
        /// Only a CLoadFilterArg is acted on; any other argument leaves the collection untouched.
        /// Pending deletions are dropped before reloading, and the edit mode is copied after the
        /// load.
        /// </summary>
        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadFilterArg)
            {
                msDeleted = "";
                CLoadFilterArg loadFilterArg = (CLoadFilterArg)(poArgument);
                Load(poProvider, loadFilterArg.FilterXML());
                this.meEditMode = loadFilterArg.EditMode;
                loadFilterArg = null;
            }

        }

        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            IActivityCategoryDP laoActivityCatalogDP = null;
            if (msDeleted.Length > 0)
            {
                laoActivityCatalogDP = (IActivityCategoryDP)poProvider.GetDataSource(DataSourceEnum.wchActCategories);
                // Example: "a,b" gives Delete("a") then Delete("b"); the length check skips this
                // block when nothing is pending.
                foreach (var lsItem in msDeleted.Split(','))
                {
                    laoActivityCatalogDP.Delete(lsItem);
                }
                laoActivityCatalogDP = null;
                msDeleted = string.Empty;
            }
            foreach (var vnt in this.mcolActivityCatlog.Values)
            {
                CActivityCategory _ActivityCategory = (CActivityCategory)vnt;
                _ActivityCategory.Serialize(poProvider, pbResetDirtyFlag);
            }
            // Only the collection's own flag is reset here; each category received
            // pbResetDirtyFlag for its own state.
            if (pbResetDirtyFlag)
            {
                mbIsDirty = false;
            }
        }
    }
}
