/*
 * Provides a lazily loaded, forward-only collection of client-cache items. Init supplies the
 * persist context and load options; the Filter query runs on first access through Count,
 * GetEnumerator, Exist or Item, and the resulting DataTable is kept for later calls. Enumeration
 * reuses one CCacheItem and reloads it from each row, while Item builds a separate object on every
 * call. miIndex is the next row to load, and -1 means done.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
	[DefaultMember("Item")]
	public class CCacheItems : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;

		private DependencyTypeEnum meDependencyType;

		private int mlReferenceID;

		private bool mbCacheObject;

		private string msObjectSpaceID = string.Empty;

		private IQuery moQuery;

		private int mObjCount;

		private bool mbDatasetLoaded;

		/// <summary>
		/// MoveNext reloads this one object for every row, so a reference kept from an earlier step
		/// changes as enumeration moves on.
		/// </summary>
		private IPersistData moCacheItem;

		private CLoadFromDataset moLoadArgument;

		private int miIndex;

		private DataTable mrsCache;

		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}

		public int Count
		{
			get
			{
				if (!this.mbDatasetLoaded)
				{
					this.Load();
				}
				return this.mObjCount;
			}
		}

		object System.Collections.IEnumerator.Current
		{
			get
			{
				if (this.miIndex == -1)
				{
					return null;
				}
				return this.moCacheItem;
			}
		}

		IQuery dmsHelper.IObjectRepository.Filter
		{
			get
			{
				return this.moQuery;
			}
			set
			{
				if (this.moQuery != null)
				{
					this.moQuery = null;
				}
				this.moQuery = value;
			}
		}

		public CCacheItems()
		{
			this.moLoadArgument = new CLoadFromDataset();
			this.moCacheItem = new CCacheItem();
			this.mObjCount = 0;
			this.mbDatasetLoaded = false;
			this.miIndex = 0;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			((System.Collections.IEnumerator)this).Reset();
			return this;
		}

		bool System.Collections.IEnumerator.MoveNext()
		{
			if (this.miIndex == -1)
			{
				return false;
			}
			// Loads the row at miIndex, then advances. With two rows: Reset sets 0, MoveNext loads
			// row 0 (index 1), then row 1 (index 2), and the third call finds 2 not below 2, sets
			// -1 and returns false.
			if (this.mrsCache != null && this.miIndex < this.mrsCache.Rows.Count)
			{
				IPersistData persistDatum = this.moCacheItem;
				this.moLoadArgument.Fields = this.mrsCache.Rows[this.miIndex];
				persistDatum.Load(this.moLoadArgument);
				this.miIndex++;
			}
			else
			{
				this.miIndex = -1;
			}
			if (this.miIndex == -1)
			{
				return false;
			}
			return true;
		}

		public bool Exist(int piIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, this.mrsCache, ErrorModeEnum.IgnoreAndContinue);
		}

		public bool Exist(string psIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			return moddmsHelper.CheckIfObjectExists("CacheItemID = %0", psIndexKey, this.mrsCache, ErrorModeEnum.IgnoreAndContinue);
		}

		public CCacheItem Item(int piIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			if (this.mrsCache == null)
			{
				return null;
			}
			// The key is a zero-based row position, not a CacheItemID; positions past the end give
			// null.
			if (piIndexKey >= this.mrsCache.Rows.Count)
			{
				return null;
			}
			DataRow item = this.mrsCache.Rows[piIndexKey];
			CLoadFromDataset cLoadFromDataset = new CLoadFromDataset();
			CCacheItem cCacheItem = new CCacheItem();
			((IPersistData)cCacheItem).PersistContext = this.moPersistCtx;
			cLoadFromDataset.Cache = this.mbCacheObject;
			cLoadFromDataset.ObjectSpaceID = this.msObjectSpaceID;
			cLoadFromDataset.Fields = item;
			((IPersistData)cCacheItem).Load(cLoadFromDataset);
			return cCacheItem;
		}

		public CCacheItem Item(string psIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			CCacheItem cCacheItem = null;
			if (this.mrsCache != null && this.mrsCache.Rows.Count > 0)
			{
				// Matches on the CacheItemID column and returns the first match, or null when
				// nothing matches or the table is empty.
				DataRow[] dataRowArray = this.mrsCache.Select(string.Concat("CacheItemID = ", psIndexKey));
				if (dataRowArray != null && dataRowArray.Length != 0)
				{
					CLoadFromDataset cLoadFromDataset = new CLoadFromDataset()
					{
						Cache = this.mbCacheObject,
						ObjectSpaceID = this.msObjectSpaceID,
						Fields = dataRowArray[0]
					};
					cCacheItem = new CCacheItem();
					((IPersistData)cCacheItem).PersistContext = this.moPersistCtx;
					((IPersistData)cCacheItem).Load(cLoadFromDataset);
				}
			}
			return cCacheItem;
		}

		private bool Load()
		{
			// Init must run first, because the query runs on the stored context. Without a Filter
			// the table stays null and the loaded flag stays false, so every access calls Load
			// again and Count returns 0.
			if (this.moQuery != null)
			{
				this.mrsCache = this.moPersistCtx.Execute(this.moQuery);
			}
			if (this.mrsCache != null)
			{
				this.mObjCount = this.mrsCache.Rows.Count;
				this.mbDatasetLoaded = true;
			}
			else
			{
				this.mbDatasetLoaded = false;
				this.mObjCount = 0;
			}
			return true;
		}

		void dmsHelper.IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			this.moPersistCtx = poPersistContext;
			// The shared item gets the same context, so rows reloaded during enumeration use this
			// repository's database.
			this.moCacheItem.PersistContext = this.moPersistCtx;
			this.meDependencyType = peDependencyType;
			this.mlReferenceID = piReferenceID;
			this.mbCacheObject = pbCacheObject;
			this.msObjectSpaceID = psObjectSpaceID;
			this.moLoadArgument.Cache = this.mbCacheObject;
			this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
		}

		void System.Collections.IEnumerator.Reset()
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			// Rewinds to row 0, or to -1 when there are no rows.
			this.miIndex = (this.mrsCache == null || this.mrsCache.Rows.Count <= 0 ? -1 : 0);
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)this.moCacheItem;
		}

		void IEntityIterator.GetNext()
		{
			((System.Collections.IEnumerator)this).MoveNext();
		}

		bool IEntityIterator.IsDone()
		{
			if (this.miIndex == -1)
			{
				return true;
			}
			return false;
		}

		void IEntityIterator.Reset()
		{
			((System.Collections.IEnumerator)this).Reset();
			((System.Collections.IEnumerator)this).MoveNext();
		}

		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && this.miIndex != -1)
			{
				// Adds one less than the count because MoveNext advances too: after Reset the
				// first row is current and miIndex is 1, so Skip(2) sets 2 and loads row 2.
				this.miIndex += piSkipCount - 1;
				((System.Collections.IEnumerator)this).MoveNext();
			}
		}
	}
}
