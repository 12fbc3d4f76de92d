/*
 * Lists workflow instance rows from the filter query. The query runs on the first Exist, Item,
 * Count, enumeration or Reset, and the resulting DataTable becomes the cache that every lookup
 * reads. Item builds a new CWkfInstanceLogItem on each call. Enumeration and the IEntityIterator
 * members instead reload one shared item per row, so a reference taken from Current changes as
 * iteration moves on. Init must supply the persist context, and Filter must supply the query,
 * before the first access.
 */
using dmsHelper;
using System;
using System.Data;

namespace renvevex
{    
    [System.Reflection.DefaultMember("Item")]
    public class CWkfInstanceLogItemList : System.Collections.IEnumerator, IEntityIterator, dmsHelper.IObjectRepository, System.Collections.IEnumerable
    {
        private IPersistContext moPersistCtx;

        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private CQuery moQuery = null;
        
        
        // The IPersistData member that is reused while iterating.
        private IPersistData moWkfInstanceLog = null;

        // Argument to use when checking if dataset rows are loaded into the object
        private CLoadFromDataset moLoadArgument;

        //Dataset cache from where all the information comes from
        private DataTable mrsWkfLog = null;

        //Iterator index
        private int miIndex = 0;

        //variable to keep track of the number of objects if the list is reloaded..
        private int mObjCount = 0;
        /// <summary>
        /// Stays false when Load finds no table, for instance with no filter set, so each later
        /// access tries the query again.
        /// </summary>
        private bool mbDatasetLoaded = false;
        private string msObjectSpaceID = string.Empty;

        public CWkfInstanceLogItemList()
        {            
            moWkfInstanceLog = new CWkfInstanceLogItem();
            moLoadArgument = new CLoadFromDataset();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }

        public bool Exist(int piIndexKey)
        {
            if (mbDatasetLoaded == false)
                Load();

            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsWkfLog, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(String psIndexKey)
        {
            if (mbDatasetLoaded == false)
                Load();

            // The key is put into the "ProcessID = %0" template, while the integer overload passes
            // its number straight to CheckIfObjectExists.
            return moddmsHelper.CheckIfObjectExists("ProcessID = %0", psIndexKey, mrsWkfLog, ErrorModeEnum.IgnoreAndContinue);
        }

        public new CWkfInstanceLogItem Item(int piIndexKey)
        {
            if (mbDatasetLoaded == false)
                Load();

            if (mrsWkfLog == null)
                return null;
            // Positions are zero-based row indexes: with 3 rows, 0 to 2 return an item and 3 or
            // more return null. Each call returns a new item loaded from that row, independent of
            // the enumeration item.
            if (mrsWkfLog.Rows.Count < piIndexKey + 1)
                return null;


            DataRow oRow = mrsWkfLog.Rows[piIndexKey];
            CLoadFromDataset oArgument = new CLoadFromDataset();
            CWkfInstanceLogItem oWkfInstanceLogItem = new CWkfInstanceLogItem();

            ((IPersistData)oWkfInstanceLogItem).PersistContext = moPersistCtx;
            oArgument.Cache = mbCacheObject;
            oArgument.ObjectSpaceID = msObjectSpaceID;
            oArgument.Fields = oRow;
            ((IPersistData)oWkfInstanceLogItem).Load(oArgument);            

            return oWkfInstanceLogItem;
        }

        public new CWkfInstanceLogItem Item(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
                Load();

            IPersistData oWkfInstanceLogItem = null;
            if (mrsWkfLog != null)
            {
                if (mrsWkfLog.Rows.Count > 0)
                {
                    // The key is quoted into a DataTable.Select filter expression and converted to the
                    // column's type, so "42" matches 42. Only the first matching row is used, and
                    // no match returns null.
                    DataRow[] oRows = mrsWkfLog.Select("ProcessID = '" + psIndexKey.Replace("'", "''") + "'");

                    if (oRows != null)
                    {
                        if (oRows.Length > 0)
                        {
                            CLoadFromDataset oArgument = new CLoadFromDataset();
                            oWkfInstanceLogItem = new CWkfInstanceLogItem();
                            oWkfInstanceLogItem.PersistContext = moPersistCtx;
                            oArgument.Cache = mbCacheObject;
                            oArgument.ObjectSpaceID = msObjectSpaceID;
                            oArgument.Fields = oRows[0];
                            oWkfInstanceLogItem.Load(oArgument);
                        }
                    }
                }
            }
            return (CWkfInstanceLogItem)oWkfInstanceLogItem;
        }

        public int Count
        {
            //To make this work, we need to load the list first.
            get
            {
                if (mbDatasetLoaded == false)
                    Load();

                return mObjCount;
            }
        }

        #region IEnumerable interface functions
        public System.Collections.IEnumerator GetEnumerator()
        {
            if (mbDatasetLoaded == false)
                Load();

            //Call Reset to set the properties
            ((System.Collections.IEnumerator)this).Reset();
            return (System.Collections.IEnumerator)this;
        }
        #endregion

        #region IObjectRepository Members

        dmsHelper.IQuery IObjectRepository.Filter
        {
            get 
            { 
                return moQuery; 
            }
            set 
            {
                if (moQuery != null)
                    moQuery = null;

                moQuery = (CQuery)value;
            }
        }

        private Boolean Load()
        {
            // Any earlier table is dropped first, so with no filter set the list ends up empty
            // with a count of 0 rather than keeping old rows. The method always returns true.
            if (mrsWkfLog != null)
                mrsWkfLog = null;

            if (moQuery != null)
            {
                mrsWkfLog = moPersistCtx.Execute(moQuery);
            }

            if (mrsWkfLog != null)
            {
                mObjCount = mrsWkfLog.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType
                                        , int piReferenceID, Boolean pbCacheObject, String psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            // The shared item gets the same context, so its loads behave like those done through
            // Item.
            moWkfInstanceLog.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            // Cache and object space settings are copied once into the reused load argument, while
            // Item builds its own argument from the same fields on every call.
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        #endregion

        #region IEnumerator interface functions

        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                    return null;

                return moWkfInstanceLog;
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {            
            if (miIndex == -1)
                return false;

            // miIndex is the next row to load. With 2 rows and Reset having set 0, the first call
            // loads row 0 and returns true with index 1. The second loads row 1 with index 2, and
            // the third finds fewer than 3 rows, sets -1 and returns false. Once the index is -1,
            // only Reset starts over.
            if (mrsWkfLog != null && mrsWkfLog.Rows.Count >= miIndex + 1)
            {
                IPersistData moCurrentObj = moWkfInstanceLog;
                moLoadArgument.Fields = mrsWkfLog.Rows[miIndex]; ;
                moCurrentObj.Load(moLoadArgument);
                miIndex = miIndex + 1;
            }
            else           
            {
                //Past the last element the index is set to -1,
                //which marks the end of the collection.
                miIndex = -1;
            }
            
            if (miIndex == -1)
                return false;

            return true;
        }

        void System.Collections.IEnumerator.Reset()
        {
            if (mbDatasetLoaded == false)
                Load();
            
            // An empty or missing table sets -1 at once, so the first MoveNext returns false.
            if (mrsWkfLog != null && mrsWkfLog.Rows.Count > 0)
                miIndex = 0;
            else
                miIndex = -1;
        }
        #endregion



        #region IEntityIterator

        int IEntityIterator.Count
        {
            get { return this.Count; }
        }

        // This function ignores the value that was in piCurritem
        IEntity IEntityIterator.CurrentItem()
        {
            // The current IPersistData item also implements IEntity, so it is returned as the current entity.
            return (IEntity)moWkfInstanceLog;
        }

        bool IEntityIterator.IsDone()
        {
            // IsDone turns true only after a move past the last row. While the last item is
            // current, the index equals the row count, not -1, and the next GetNext sets -1.
            if (miIndex == -1)
                return true;
            
            return false;
        }

        /// <summary>
        /// Loads the first row straight away, so CurrentItem holds a loaded row right after Reset
        /// without a separate GetNext.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((System.Collections.IEnumerator)this).Reset();

            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                // miIndex already points past the current row, so adding n - 1 and loading makes
                // the n-th following row current. From row 0 (index 1), Skip(3) sets index 3 and
                // loads row 3. Skip(1) matches GetNext, and zero or negative counts do nothing.
                miIndex = miIndex + piSkipCount - 1;
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }

        #endregion
    }
}
