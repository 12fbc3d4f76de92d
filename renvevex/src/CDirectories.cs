/*
 * Lazily runs a filter query against the persist context and exposes the resulting folder rows as
 * CDirectory objects, by row index, by DirectoryID or by enumeration. Init must supply the persist
 * context before first access, and Filter must be set or nothing loads. Item builds a new
 * CDirectory on each call. Enumeration and the entity iterator instead reuse one shared CDirectory
 * reloaded from each row, and the collection is its own enumerator, so every iteration shares one
 * position.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
	[DefaultMember("Item")]
	public class CDirectories : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		private IQuery moQuery;
		private DataTable mrsStorage;
		/// <summary>
		/// Zero-based index of the next row to load; -1 means finished or no rows.
		/// </summary>
		private int miIndex;
		/// <summary>
		/// Shared instance reloaded by each MoveNext, so a reference a caller keeps changes as
		/// iteration advances.
		/// </summary>
		private IPersistData moDirectory;
		private CLoadFromDataset moLoadArgument;
		private int mObjCount;
		private bool mbDatasetLoaded;
        string msObjectSpaceID = string.Empty;
		
		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
				Load();
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsStorage);
		}

		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
				Load();
			return moddmsHelper.CheckIfObjectExists("DirectoryID = %0", psIndexKey, mrsStorage);
		}

		public CDirectory Item(int piIndexKey)
		{
			if (!mbDatasetLoaded)
				Load();
			if (mrsStorage == null)
				return null;
			// piIndexKey is a zero-based row position, not an ID: with 3 rows, 0 to 2 succeed and
			// 3 returns null.
			if (mrsStorage.Rows.Count < piIndexKey + 1)
				return null;
			DataRow oRow = mrsStorage.Rows[piIndexKey];
			CLoadFromDataset foLoadArgument = new CLoadFromDataset();
			CDirectory foDirectory = new CDirectory();
			((IPersistData)foDirectory).PersistContext = moPersistCtx;
			foLoadArgument.Cache = mbCacheObject;
			foLoadArgument.ObjectSpaceID = msObjectSpaceID;
			foLoadArgument.Fields = oRow;
			((IPersistData)foDirectory).Load(foLoadArgument);
			return foDirectory;
		}

		public CDirectory Item(string psIndexKey)
		{
			if (!mbDatasetLoaded)
				Load();
			IPersistData loDirectory = null;
			if ((mrsStorage != null) && (mrsStorage.Rows.Count > 0))
			{
				// Looks the row up by DirectoryID; returns null when no row matches or nothing is
				// loaded.
				DataRow[] rows = mrsStorage.Select("DirectoryID = '" + psIndexKey.Replace("'", "''") + "'");
				if ((rows != null) && (rows.Length > 0))
				{
					DataRow oRow = rows[0];
					CLoadFromDataset foLoadArgument = new CLoadFromDataset();
					loDirectory = new CDirectory();
					loDirectory.PersistContext = moPersistCtx;
					foLoadArgument.Cache = mbCacheObject;
					foLoadArgument.ObjectSpaceID = msObjectSpaceID;
					foLoadArgument.Fields = oRow;
					loDirectory.Load(foLoadArgument);
				}
			}
			return (CDirectory)loDirectory;
		}

		public string GetRelativePath(int vStorageID)
		{
			CDirectory loDirectory = Item(vStorageID.ToString());
			return (loDirectory == null) ? null : loDirectory.RelativePath;
		}

		public string GetAbsolutePath(int vStorageID)
		{
			CDirectory loDirectory = Item(vStorageID.ToString());
			return (loDirectory == null) ? null : loDirectory.AbsolutePath;
		}

		public CDirectories()
		{
			moLoadArgument = new CLoadFromDataset();
			moDirectory = new CDirectory();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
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

		private bool Load()
		{
			// With no filter set, storage stays null, the count is 0 and the loaded flag stays
			// false, so every later access tries to load again.
			if (mrsStorage != null)
				mrsStorage = null;
			if (moQuery != null)
			{
				mrsStorage = moPersistCtx.Execute(moQuery);
			}
			if (mrsStorage != null)
			{
				mObjCount = mrsStorage.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				mObjCount = 0;
			}
			return true;
		}
		
        public IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
                Load();
			((IEnumerator)this).Reset();
			return (IEnumerator)this;
		}
		
        void IObjectRepository.Init(IPersistContext poPersistContext, 
            DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			// Passes the context to the shared directory, and the cache and space ID to the shared
			// load argument that MoveNext uses.
			moPersistCtx = poPersistContext;
			moDirectory.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}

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

		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
					return null;
				return moDirectory;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
				return false;
			// With two rows: Reset sets 0, the first MoveNext loads row 0 and moves to 1, and the
			// second loads row 1 and moves to 2. The third finds only 2 rows, sets -1 and returns
			// false.
			if ((mrsStorage != null) && (mrsStorage.Rows.Count >= miIndex + 1))
			{
				IPersistData loStorage = moDirectory;
				moLoadArgument.Fields = mrsStorage.Rows[miIndex];
				loStorage.Load(moLoadArgument);
				miIndex++;
			}
            else
            {
                miIndex = -1;
            }
			if (miIndex == -1)
				return false;
			return true;
		}

		void IEnumerator.Reset()
		{
			if (!mbDatasetLoaded)
				Load();
			miIndex = ((mrsStorage != null) && (mrsStorage.Rows.Count > 0)) ? 0 : -1;
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)moDirectory;
		}

		int IEntityIterator.Count
		{
			get
			{
				return Count;
			}
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
				return true;
			return false;
		}

		void IEntityIterator.Reset()
		{
			((IEnumerator)this).Reset();
			((IEnumerator)this).MoveNext();
		}

		void IEntityIterator.GetNext()
		{
			((IEnumerator)this).MoveNext();
		}

		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// miIndex already points one past the current row, so adding n-1 and then loading
				// moves the current row by n. From row 0, Skip(3) loads row 3 and Skip(1) acts
				// like GetNext. Zero or a negative count leaves the position unchanged.
				miIndex += piSkipCount - 1;
				((IEnumerator)this).MoveNext();
			}
		}
	}
}
