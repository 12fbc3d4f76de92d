/*
 * Exposes the rows of a query result as entities and reads them lazily. The first call to Exist,
 * Item, Count, GetEnumerator or Reset runs the filter query through the persist context, so Init
 * and the Filter setter must come before it. The resulting DataTable and its row count are cached.
 * Enumeration reuses one template entity that is created on the first load and refilled from each
 * row, so the object seen through Current changes on every MoveNext. Item, by contrast, builds a
 * new entity through the class factory on each call. The IEntityIterator members drive the same
 * cursor, where an index of -1 means the cursor is exhausted.
 */
using System;
using System.Collections;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Makes Item the member that late-bound callers reach without naming it.
    /// </summary>
    [DefaultMember("Item")]
    public class CEntityItemList : IEntityIterator, System.Collections.IEnumerator, dmsHelper.IObjectRepository, System.Collections.IEnumerable
    {

        /// <summary>
        /// Builds concrete entities by type code, both for Item and for the enumeration template.
        /// </summary>
        private CEntityClassFactory moClassFactory = null;
        private dmsHelper.IPersistContext moPersistCtx = null;
        private dmsHelper.DependencyTypeEnum meDependencyType = 0;
        private int mlReferenceID = 0;
        private bool mbCacheObject = false;
        private dmsHelper.IQuery moQuery = null;
        /// <summary>
        /// Template entity for enumeration, filled from the current row; CurrentItem and Current
        /// return it.
        /// </summary>
        private renvevex.IEntity moEntity = null;
        /// <summary>
        /// Shared load argument: Init copies the cache flag and object space ID into it, and
        /// InitCurrentItem swaps in the row to read before each load.
        /// </summary>
        private CLoadFromDataset moLoadArgument = new CLoadFromDataset();
        private int mlObjectTypeCode = 0;
        private System.Data.DataTable mrsEntityList = null;
        /// <summary>
        /// Zero-based position of the row the next MoveNext will load, or -1 once the rows are used
        /// up or there are none; Reset sets it before any enumeration.
        /// </summary>
        private int miIndex = 0;
        private object mlObjectPtr = -1;
        private int mObjCount = 0;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// Set only when Execute returned a table; while it is false every accessor calls Load
        /// again.
        /// </summary>
        private bool mbDatasetLoaded = false;


        public CEntityItemList()
        {
            moClassFactory = new CEntityClassFactory();
            mObjCount = 0;
            mbDatasetLoaded = false;
            mlObjectPtr = -1;
            miIndex = 0;
        }
        /// <summary>
        /// Treats the key as a zero-based row position: with 3 rows, keys 0 to 2 give true and 3
        /// gives false, as does any key when the query returned no table.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsEntityList == null || piIndexKey >= mrsEntityList.Rows.Count)
                return false;

            return true;
        }
        /// <summary>
        /// Parses the key as an entity ID (a non-numeric key makes Convert throw) and walks the
        /// list's own cursor, so it moves any enumeration already in progress and leaves the
        /// template holding the matched row.
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            bool isExist = false;
            int tempEntityID = Convert.ToInt32(psIndexKey);
            System.Collections.IEnumerator oEnumItems = GetEnumerator();
            oEnumItems.Reset();
            while (oEnumItems.MoveNext())
            {

                IEntity entity = oEnumItems.Current as IEntity;
                if (entity != null && tempEntityID == entity.EntityID)
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }
        /// <summary>
        /// Returns a new entity filled from the row at the zero-based position, independent of the
        /// enumeration template; returns null when no table loaded or the position is past the end.
        /// </summary>
        public IEntity Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsEntityList == null)
                return null;

            if (piIndexKey >= mrsEntityList.Rows.Count)
                return null;

            int iIndex = piIndexKey;
            IEntity item = null;

            // This retrieval is based on the physical savings point of view
            item = (IEntity)moClassFactory.CreateObject(moPersistCtx, mlObjectTypeCode);
            // Gives the new entity the list's context so it can persist itself afterwards.
            if (item is IPersistData)
                ((IPersistData)item).PersistContext = moPersistCtx;

            //Then update its contents
            InitCurrentItem(item, mrsEntityList.Rows[iIndex]);
            return item;
        }
        /// <summary>
        /// Finds the entity by ID by loading each row in turn into one new object and stopping when
        /// its EntityID equals the parsed key; returns null when no row has that ID or no table
        /// loaded.
        /// </summary>
        public IEntity Item(string psIndexKey)
        {

            if (!mbDatasetLoaded)
                Load();

            long iIndex = 0;
            IEntity item = null;

            // This retrieval is based on the physical savings point of view
            iIndex = Convert.ToInt32(psIndexKey);
            if (mrsEntityList == null)
                return null;
            item = (IEntity)moClassFactory.CreateObject(moPersistCtx, mlObjectTypeCode);
            if (item is IPersistData)
                ((IPersistData)item).PersistContext = moPersistCtx;

            foreach (System.Data.DataRow rowItem in mrsEntityList.Rows)
            {
                //Then update its contents
                InitCurrentItem(item, rowItem);
                if (item != null && iIndex == item.EntityID)
                    return item;
            }

            return null;
        }
        /// <summary>
        /// Row count from the last load, or 0 when the query returned no table.
        /// </summary>
        public int Count
        {
            get
            {
                if (!mbDatasetLoaded)
                    Load();

                return mObjCount;
            }
        }

        /// <summary>
        /// Returns the list itself after a reset, so nested loops over the same list share one
        /// cursor.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded)
                Load();

            ((IEnumerator)this).Reset();
            return this;
        }


        /// <summary>
        /// Query that Load executes; changing it after the first successful load does not refresh
        /// the cached table.
        /// </summary>
        IQuery dmsHelper.IObjectRepository.Filter
        {
            get
            {
                return this.moQuery;
            }
            set
            {
                if (this.moQuery != null)
                { this.moQuery = null; };
                this.moQuery = value;
            }
        }
        /// <summary>
        /// Stores the context and options; Load later casts the context to IDB, so it must
        /// implement that interface.
        /// </summary>
        void dmsHelper.IObjectRepository.Init(IPersistContext poPersistContext, dmsHelper.DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            this.moPersistCtx = poPersistContext;
            this.meDependencyType = peDependencyType;
            this.mlReferenceID = piReferenceID;
            this.mbCacheObject = pbCacheObject;
            this.msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        /// <summary>
        /// Fills the entity from the row, preferring ISerializable.Deserialize (as CEntityProxy
        /// uses) over IPersistData.Load; returns false and changes nothing when the entity or the
        /// row is null.
        /// </summary>
        private bool InitCurrentItem(IEntity poEntityTemplate, System.Data.DataRow poRow)
        {
            if (poEntityTemplate == null)
                return false;

            if (poRow == null)
                return false;

            moLoadArgument.Fields = poRow;

            if (poEntityTemplate is ISerializable)
                ((ISerializable)poEntityTemplate).Deserialize(moLoadArgument);
            else
                ((IPersistData)poEntityTemplate).Load(moLoadArgument);

            return true;
        }


        /// <summary>
        /// Pass-through queries and identity-only column sets produce a CEntityProxy. Any other
        /// query is cast to CQuery, and its EntityName is looked up in the schema to create the
        /// concrete entity type.
        /// </summary>
        private IEntity CreateTemplateObject(IQuery poQuery, IDB poDB)
        {
            IEntity oEntity = null;

            if (poQuery is CPassThroughQuery)
            {
                oEntity = new CEntityProxy();
            }
            else
            {
                CQuery oCQuery = (CQuery)poQuery;
                if (oCQuery.ColumnSet == ColumnSetEnum.csIdentity)
                {
                    oEntity = new CEntityProxy();
                }
                else
                {
                    oEntity = (IEntity)moClassFactory.CreateObject((IPersistContext)poDB, poDB.Schema.Entities.GetEntityBySchemaName(oCQuery.EntityName).EntityTypeCode);
                }
            }

            // Set ctx      
            if (oEntity is IPersistData)
                ((IPersistData)oEntity).PersistContext = (IPersistContext)poDB;

            return oEntity;
        }

        /// <summary>
        /// Drops any previous table and re-executes the filter; the template is created only on the
        /// first call and reused afterwards.
        /// </summary>
        bool Load()
        {
            if (mrsEntityList != null)
                mrsEntityList = null;
            if (moEntity == null)
                //Create    Template Object
                moEntity = CreateTemplateObject(moQuery, (IDB)moPersistCtx);
            //get  the dataset   
            mrsEntityList = moPersistCtx.Execute(moQuery);

            if (mrsEntityList != null)
            {
                mObjCount = mrsEntityList.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }


        #region IEnumerator Members

        /// <summary>
        /// Yields the template holding the row loaded by the last MoveNext, or null once the cursor
        /// is exhausted.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get
            {
                //Return the actual item
                if (this.miIndex == -1) return null;
                else return this.moEntity;

            }
        }

        /// <summary>
        /// Loads row miIndex into the template and then advances. With 2 rows, Reset sets the index
        /// to 0; the first MoveNext loads row 0 and returns true, the second loads row 1 and
        /// returns true, and the third finds 2 &gt;= 3 false, sets -1 and returns false.
        /// </summary>
        bool System.Collections.IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;

            if (mrsEntityList != null)
            {
                if (mrsEntityList.Rows.Count >= (miIndex + 1))
                {
                    this.InitCurrentItem(moEntity, mrsEntityList.Rows[miIndex]);
                    miIndex += 1;
                }
                else
                    miIndex = -1;
            }
            else
                miIndex = -1;

            if (miIndex == -1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Loads if needed, then points at row 0, or sets -1 when there is no table or it has no
        /// rows.
        /// </summary>
        void System.Collections.IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
                Load();

            if (mrsEntityList != null)
            {
                if (mrsEntityList.Rows.Count > 0)
                    miIndex = 0;
                else
                    miIndex = -1;
            }
            else
                miIndex = -1;
        }
        #endregion

        #region SUPPORT FOR IEntityIterator

        int IEntityIterator.Count
        {
            get { return this.Count; }
        }

        /// <summary>
        /// Returns the template without checking IsDone.
        /// </summary>
        IEntity IEntityIterator.CurrentItem()
        {
            return moEntity;
        }


        /// <summary>
        /// True only after a MoveNext has run past the last row, not while the last row is current.
        /// </summary>
        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Resets and immediately loads the first row, so CurrentItem is valid right after this
        /// call.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((IEnumerator)this).Reset();
            ((IEnumerator)this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((IEnumerator)this).MoveNext();
        }

        /// <summary>
        /// Moves the current row forward by the count. After Reset, row 0 is current and the index
        /// is 1; Skip(2) sets the index to 2 and MoveNext loads row 2. A count of zero or less does
        /// nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += (piSkipCount - 1);
                ((IEnumerator)this).MoveNext();
            }
        }

        #endregion

    }

}
