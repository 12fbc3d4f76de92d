/*
 * Works like CFileStores, but for file templates: it lazily runs the filter query into a
 * DataTable, builds a new CFileTemplate for each Item call, and reloads one shared CFileTemplate
 * for each row during enumeration. Init must run first, because it supplies the context Load
 * executes on and the one handed to each template. An object returned while enumerating changes as
 * the iteration moves on. miIndex is the position of the next row to load, and -1 means finished
 * or empty.
 */
using System;
using System.Collections;
using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// <img src="classCFileTemplates.gif"/>
    /// This class is used to work with a group of <see cref="CFileTemplate"/> objects. 
    /// It is used to iterate through <see cref="CFileTemplate"/> object. 
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CFileTemplates : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        private string msObjectSpaceID = string.Empty;
        /// <summary>
        /// The shared template reloaded by MoveNext and returned by Current and CurrentItem; Init
        /// gives it the context.
        /// </summary>
        private IPersistData moFileTemplate;
        /// <summary>
        /// Holds cache and object space from Init; MoveNext changes only Fields for each row.
        /// </summary>
        private CLoadFromDataset moLoadArgument;
        /// <summary>
        /// This property indicates the total number of items present in this class.
        /// </summary>
        private int mObjCount;
        /// <summary>
        /// This property indicates if the data was loaded by executing the query.
        /// </summary>
        private bool mbDatasetLoaded;
        /// <summary>
        /// This property indicates the index of the current active object that this class is pointing at.
        /// </summary>
		private int miIndex;
        /// <summary>
        /// This property contains the recordset this object works with.
        /// </summary>
		private System.Data.DataTable mrsFileTemplate;
    
    #region "Methods"
        /// <summary>
        /// Loads on first use, then leaves the check to the helper with errors ignored.
        /// </summary>
        public Boolean Exist(int piIndexKey)
        {
            if (mbDatasetLoaded==false)
                Load();
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsFileTemplate, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// Passes the helper a FileTemplateID filter template and the key instead of a row
        /// position.
        /// </summary>
        public Boolean Exist(string psIndexKey)
        {
            if (mbDatasetLoaded==false)
                Load();
            return moddmsHelper.CheckIfObjectExists("FileTemplateID = %0", psIndexKey, mrsFileTemplate, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// The key is a zero-based row position; with 4 rows, key 4 returns null because 4 &lt; 4 +
        /// 1, as does any key when no table loaded.
        /// </summary>
        public CFileTemplate Item(int piIndexKey) 
		{
            if (mbDatasetLoaded == false)
                Load();
            if ((mrsFileTemplate == null))
                return null;
            if (((mrsFileTemplate.Rows.Count) < (piIndexKey + 1)))
                return null;
            System.Data.DataRow loFields = mrsFileTemplate.Rows[piIndexKey];
            CLoadFromDataset loLoadArgument = new CLoadFromDataset();
            CFileTemplate loTempObj = new CFileTemplate();
            ((IPersistData)(loTempObj)).PersistContext = moPersistCtx;
            loLoadArgument.Cache = mbCacheObject;
            loLoadArgument.ObjectSpaceID = msObjectSpaceID;
            loLoadArgument.Fields = loFields;

            ((IPersistData)(loTempObj)).Load(loLoadArgument);
            return loTempObj;
		}

        /// <summary>
        /// The key is put into the DataTable.Select expression as a quoted literal; only the first
        /// match is loaded, and null is returned when nothing matches.
        /// </summary>
        public CFileTemplate Item(string psIndexKey) 
		{
			if (mbDatasetLoaded == false)
				Load();
			IPersistData loTempObj = null;
			if ((mrsFileTemplate != null) && (mrsFileTemplate.Rows.Count > 0))
			{
				System.Data.DataRow[] loFields = mrsFileTemplate.Select("FileTemplateID = '" + psIndexKey.Replace("'", "''") + "'");
				if ((loFields != null) && (loFields.Length != 0))
				{
					CLoadFromDataset loLoadArgument = new CLoadFromDataset();
					loTempObj = new CFileTemplate();
					loTempObj.PersistContext = moPersistCtx;
					loLoadArgument.Cache = mbCacheObject;
					loLoadArgument.ObjectSpaceID = msObjectSpaceID;
					loLoadArgument.Fields = loFields[0];
                
					loTempObj.Load(loLoadArgument);
				}
			}
			return (CFileTemplate)loTempObj;
		}
		
		public int Count 
		{
			get 
			{
				if (mbDatasetLoaded==false)
					Load();
				return mObjCount;
			}
		}
		
		/// <summary>
		/// Returns the collection itself, so nested or parallel loops over one instance share a
		/// single position.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			if (mbDatasetLoaded==false)
				Load();
			((IEnumerator)this).Reset();
			return this;
		}
        #endregion

        #region IObjectRepository Members

        /// <summary>
        /// A new filter takes effect only while no table has loaded yet, because Load is skipped
        /// once mbDatasetLoaded is true.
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

        /// <summary>
        /// Unlike CFileStores, the context is not copied into moLoadArgument; CFileTemplate.Load
        /// reads only Fields, Cache and ObjectSpaceID from it.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, 
            bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moFileTemplate.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

    #endregion
        public CFileTemplates()
        {
					  moLoadArgument = new CLoadFromDataset();
            moFileTemplate = new CFileTemplate();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;
        }
    
        /// <summary>
        /// Without a filter the table stays null, so Count is 0 and Load is tried again on the next
        /// access; the result is always true.
        /// </summary>
        private bool  Load()
        {
            if (moQuery != null)
                mrsFileTemplate = moPersistCtx.Execute(moQuery);

            if (mrsFileTemplate != null)
            {
                mObjCount = mrsFileTemplate.Rows.Count;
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
                    return moFileTemplate;
            }
        }

        /// <summary>
        /// With 1 row: after Reset the first call loads row 0 and returns true, and the second
        /// finds 1 &gt;= 2 false, sets -1 and returns false.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
                return false;
            if ((mrsFileTemplate != null) && (mrsFileTemplate.Rows.Count >= (miIndex + 1)))
            {
                moLoadArgument.Fields = mrsFileTemplate.Rows[miIndex];
                moFileTemplate.Load((IArguments)moLoadArgument);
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
            if (mbDatasetLoaded == false)
                Load();
            if ((mrsFileTemplate != null) && (mrsFileTemplate.Rows.Count > 0))
                miIndex = 0;
            else
                miIndex = -1;
        }

        #endregion

        #region IEntityIterator Members

        int IEntityIterator.Count
        {
            get { return Count; }
        }

        /// <summary>
        /// Returns the shared instance, which still holds the last loaded row after iteration ends.
        /// </summary>
        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moFileTemplate;
        }

        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Also loads the first row, so CurrentItem is ready at once; with an empty table IsDone is
        /// immediately true.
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
        /// Since miIndex is one past the current row, from row 1 (miIndex 2) Skip(3) sets 4 and
        /// loads row 4; counts of 0 or less are ignored.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if ((piSkipCount > 0) && (miIndex != -1))
            {
                miIndex = miIndex + piSkipCount - 1;
                ((IEnumerator)this).MoveNext();
            }
        }

        #endregion
    }
}
