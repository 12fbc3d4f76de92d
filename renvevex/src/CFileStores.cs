/*
 * Lazily runs the filter query through the persistence context into a DataTable of file store
 * rows, then serves them by position, by FileStoreID or by iteration. Item builds a new CFileStore
 * for each call, but enumeration reloads one shared CFileStore from each row in turn, so an object
 * taken from Current changes when the iteration moves on. Init must run before any data access,
 * because Load executes the query on the context it stores, and a Filter must be set for rows to
 * load at all. miIndex is the position of the next row to load, and -1 means finished or empty.
 */
using System;
using dmsHelper;
using System.Collections;

namespace renvevex
{
	/// <summary>
	/// <img src="classCFileStores.gif"/>
	/// This class is used to work with a group of <see cref="CFileStore"/> objects. 
	/// It is used to iterate through <see cref="CFileStore"/> objects. 
	/// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CFileStores : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
        /// <summary>
        /// Set by Init; used by Load to run the query and given to every CFileStore this class
        /// creates.
        /// </summary>
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// The shared instance that MoveNext reloads row by row and that Current and CurrentItem
        /// return.
        /// </summary>
        private IPersistData moFileStore;
        /// <summary>
        /// Reused by MoveNext; Init fills in cache, context and object space once, so only Fields
        /// changes for each row.
        /// </summary>
        private CLoadFromDataset moLoadArgument;
        /// <summary>
        /// This property contains the recordset this object works with.
        /// </summary>
		private System.Data.DataTable mrsFileStore;
        /// <summary>
        /// This property indicates the index of the current active object that this class is pointing at.
        /// </summary>
		private int miIndex;
		/// <summary>
		/// This property indicates the total number of items present in this class.
		/// </summary>
		private int mObjCount;
		/// <summary>
		/// This property indicates if the data was loaded by executing the query.
		/// </summary>
		private bool  mbDatasetLoaded;
    
        /// <summary>
        /// Loads the table on first use, then leaves the check to the helper with errors ignored.
        /// </summary>
        public Boolean Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsFileStore, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// The helper gets a FileStoreID filter template and the key to match, instead of a row
        /// position.
        /// </summary>
        public Boolean Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            return moddmsHelper.CheckIfObjectExists("FileStoreID = %0", psIndexKey, mrsFileStore, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// The key is a zero-based row position, so with 3 rows, keys 0 to 2 load a store and key 3
        /// returns null because 3 &lt; 3 + 1; null is also returned when no table was loaded.
        /// </summary>
        public CFileStore Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
                Load();
            if ((mrsFileStore == null))
                return null;
            if (((mrsFileStore.Rows.Count) < (piIndexKey + 1)))
                return null;
            System.Data.DataRow loFields = mrsFileStore.Rows[piIndexKey];
            CLoadFromDataset loLoadArgument = new CLoadFromDataset();
            CFileStore loTempObj = new CFileStore();
            ((IPersistData)(loTempObj)).PersistContext = moPersistCtx;
            loLoadArgument.Cache = mbCacheObject;
            loLoadArgument.ObjectSpaceID = msObjectSpaceID;
            loLoadArgument.Fields = loFields;

            ((IPersistData)(loTempObj)).Load(loLoadArgument);
            return loTempObj;
        }

        /// <summary>
        /// psIndexKey is quoted into the DataTable.Select expression and converted to the ID's
        /// type, so "12" matches FileStoreID 12; only the first matching row is loaded, and null comes back
        /// when there are no rows or no match.
        /// </summary>
        public CFileStore Item(string psIndexKey) 
		{
			if (!mbDatasetLoaded)
				Load();
			IPersistData loTempObj = null;
			if ((mrsFileStore != null) && (mrsFileStore.Rows.Count > 0))
			{
				System.Data.DataRow[] loFields = mrsFileStore.Select("FileStoreID = '" + psIndexKey.Replace("'", "''") + "'");
				if ((loFields != null) && (loFields.Length != 0))
				{
					CLoadFromDataset loLoadArgument = new CLoadFromDataset();
					loTempObj = new CFileStore();
					loTempObj.PersistContext = moPersistCtx;
					loLoadArgument.Cache = mbCacheObject;
					loLoadArgument.ObjectSpaceID = msObjectSpaceID;
					loLoadArgument.Fields = loFields[0];
                
					loTempObj.Load(loLoadArgument);
				}
			}
			return (CFileStore)loTempObj;
		}
		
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
		/// Returns the collection itself as the enumerator, so two loops over one instance share
		/// the same position.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
				Load();
			((IEnumerator)this).Reset();
			return this;
		}

        #region IObjectRepository Members

        /// <summary>
        /// Load runs this query only while no table is loaded, so setting a new filter after the
        /// first successful load does not reload the rows.
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                if (moQuery != null)
                    moQuery = null;
                moQuery = value;
            }
        }

        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moFileStore.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.PersistContext = moPersistCtx;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        #endregion
        public CFileStores()
        {
					  moLoadArgument = new CLoadFromDataset();
            moFileStore = new CFileStore();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }
        /// <summary>
        /// This method is used to obtain the path of a FileStore object based on the FileStoreID.
        /// </summary>
        /// <param name="vFileStoreID">The FileStoreID of the FileStore object whose path has to be obtained.</param>
        /// <returns>The path of the FileStore object with the FileStoreID specified.</returns>
        /// <remarks>
        /// <para>The path of the FileStore object is the Path property of the StorageLocation object.</para>
        /// </remarks>
        public string GetPath(int vFileStoreID)
        {
            CFileStore loFileStore = Item(vFileStoreID.ToString());
            if (loFileStore == null)
                return null;
            return loFileStore.StorageLocation.Path;
        }

        /// <summary>
        /// With no filter, the table stays null, so the count is 0 and mbDatasetLoaded stays false,
        /// and every later access tries Load again; the return value is always true.
        /// </summary>
        private bool Load()
        {
            if (moQuery != null)
                mrsFileStore = moPersistCtx.Execute(moQuery);

            if (mrsFileStore != null)
            {
                mObjCount = mrsFileStore.Rows.Count;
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

        object IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                    return null;
                else
                    return moFileStore;
            }
        }

        /// <summary>
        /// Loads the row at miIndex into the shared object and moves on; with 2 rows, Reset sets 0,
        /// the first call loads row 0 and returns true, the second loads row 1, and the third finds
        /// 2 &gt;= 3 false, sets -1 and returns false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;
            if ((mrsFileStore != null) && (mrsFileStore.Rows.Count >= (miIndex + 1)))
            {
                moLoadArgument.Fields = mrsFileStore.Rows[miIndex];
                moFileStore.Load((IArguments)moLoadArgument);
                miIndex++;
            }
            else
                miIndex = -1;

            if (miIndex == -1)
                return false;
            return true;
        }

        void IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
                Load();
            if ((mrsFileStore != null) && (mrsFileStore.Rows.Count > 0))
                miIndex = 0;
            else
                miIndex = -1;
        }

        #endregion

        #region IEntityIterator Members

        int IEntityIterator.Count
        {
            get { return Count ;}
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moFileStore;
        }

        bool IEntityIterator.IsDone()
        {
		    if (miIndex == -1)
			    return true;
		    else
			    return false;

        }

        /// <summary>
        /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is usable at
        /// once; with no rows IsDone is true straight away.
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
        /// miIndex already points past the current row, so adding count - 1 and calling MoveNext
        /// lands count rows further on: from row 0 (miIndex 1), Skip(2) sets 2 and loads row 2; a
        /// count of 0 or less does nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex = miIndex + piSkipCount - 1;
                ((IEnumerator)this).MoveNext();
            }

        }

        #endregion
    }
}
