/*
 * Runs a filter query into a DataTable and hands out CRecordSeries objects built from its rows.
 * Init must supply the persist context before any access. The Filter query runs lazily on the
 * first Count, Exist, Item or enumeration call. Item builds a fresh object on each call, while
 * enumeration and the IEntityIterator methods reload one shared CRecordSeries from each row, so an
 * object kept from Current changes on the next MoveNext.
 */
using System;
using System.Collections;
using System.Data;
using dmsHelper;

#pragma warning disable CS1591

namespace renvevex
{
    [System.Reflection.DefaultMember("Item")]
    
    public class CRecordSeriesList : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
	{
		private IPersistContext moPersistCtx;

		// Parent object       
		// the object that has an internal relationship with this collection
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;

		// child object caching
		// specifies if the child items should be cached in memory
		// or for every execution go to the DB
		private bool mbCacheObject;
		private string msObjectSpaceID = string.Empty;

		private IQuery moQuery;
		private IPersistData moRecordSeries;
        private CLoadFromDataset moLoadArgument;

		private int mObjCount;
		private bool mbDatasetLoaded;
		/// <summary>
		/// Zero-based position of the next row MoveNext loads, or -1 once enumeration has ended or
		/// the table is empty.
		/// </summary>
		private int miIndex;
		private System.Data.DataTable mrsRecordSeries;
		public CRecordSeriesList()
			: base()
		{
			moLoadArgument = new CLoadFromDataset();
			moRecordSeries = new CRecordSeries();

			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsRecordSeries, ErrorModeEnum.IgnoreAndContinue);
		}
		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists("RecordSeriesID = %0", psIndexKey, mrsRecordSeries, ErrorModeEnum.IgnoreAndContinue);
		}
		/// <summary>
		/// piIndexKey is a zero-based row position, not an ID. Example: with 3 rows, index 2 loads
		/// the last row and index 3 returns null, as does a list with no table.
		/// </summary>
		public CRecordSeries Item(int piIndexKey)
		{
			DataRow rsRecordSeries;
			CLoadFromDataset loLoadArg;
			CRecordSeries loRecordSeries;

			if (!mbDatasetLoaded)
			{
				Load();
			}

			if (mrsRecordSeries == null)
				return null;
			if (mrsRecordSeries.Rows.Count < piIndexKey + 1)
				return null;

			rsRecordSeries = mrsRecordSeries.Rows[piIndexKey];
			loLoadArg = new CLoadFromDataset();
			loRecordSeries = new CRecordSeries();
			((IPersistData)loRecordSeries).PersistContext = moPersistCtx;

			loLoadArg.Cache = mbCacheObject;
			loLoadArg.ObjectSpaceID = msObjectSpaceID;
			loLoadArg.Fields = rsRecordSeries;
			((IPersistData)loRecordSeries).Load(loLoadArg);

			return loRecordSeries;
		}
		/// <summary>
		/// Finds the series by RecordSeriesID through DataTable.Select, with psIndexKey placed into
		/// the filter expression as given. Returns null when no row matches.
		/// </summary>
		public CRecordSeries Item(string psIndexKey)
		{
			IPersistData loRecordSeries = null;
            
            if ( !mbDatasetLoaded )
            {
                 this.Load();
                
                
            }

			if (mrsRecordSeries != null && mrsRecordSeries.Rows.Count > 0)
			{
				//this works because the index is specified as RecordSeriesID in the design time
				DataRow[] loRecordSeriesItem = mrsRecordSeries.Select("RecordSeriesID = '" + psIndexKey.Replace("'", "''") + "'");

				if (loRecordSeriesItem != null && loRecordSeriesItem.Length > 0)
				{
					CLoadFromDataset loLoadArg = new CLoadFromDataset();
					loRecordSeries = new CRecordSeries();
					loRecordSeries.PersistContext = moPersistCtx;
					loLoadArg.Cache = mbCacheObject;
					loLoadArg.ObjectSpaceID = msObjectSpaceID;
					loLoadArg.Fields = loRecordSeriesItem[0];
					loRecordSeries.Load(loLoadArg);
				}
			}
			return (CRecordSeries)loRecordSeries;
		}
		public int Count
		{
			get
			{
				if (!mbDatasetLoaded)
				{
					Load();
				}
				return mObjCount;
			}
		}
		/// <summary>
		/// Resets and returns the list itself, so two loops over the same list share one position.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			((IEnumerator)this).Reset();
			return this;
		}
		#region IObjectRepository Members
		IQuery IObjectRepository.Filter
		{
			get
			{
				return moQuery;
			}
			set
			{
				if (moQuery != null)
				{
					moQuery = null;

				}
				moQuery = value;
			}
		}
		/// <summary>
		/// Also passes the context, cache flag and object space to the shared enumeration object
		/// and the reused load argument, so every row loaded during enumeration carries them.
		/// </summary>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moRecordSeries.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;

			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}
		#endregion

		/// <summary>
		/// With no Filter set, any earlier table is kept. While the table is null, mbDatasetLoaded
		/// stays false, so the next access tries again.
		/// </summary>
		private bool Load()
		{
			if (moQuery != null)
			{
				mrsRecordSeries = moPersistCtx.Execute(moQuery);
			}

			if (mrsRecordSeries != null)
			{
				mObjCount = mrsRecordSeries.Rows.Count;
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
				{
					return null;
				}
				return moRecordSeries;
			}
		}
		/// <summary>
		/// Loads row miIndex into the shared object and advances. When no row is left it sets -1,
		/// which also makes IsDone true. Example: with 2 rows, after Reset the first two calls load
		/// rows 0 and 1 and return true, and the third returns false.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}

			if (mrsRecordSeries != null && mrsRecordSeries.Rows.Count >= miIndex + 1)
			{
				moLoadArgument.Fields = mrsRecordSeries.Rows[miIndex];
				moRecordSeries.Load(moLoadArgument);
				miIndex++;
			}
			else
			{
				miIndex = -1;
			}

			if (miIndex == -1)
			{
				return false;
			}

			return true;
		}
		void IEnumerator.Reset()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}

			if (mrsRecordSeries != null && mrsRecordSeries.Rows.Count > 0)
			{
				miIndex = 0;
			}
			else
			{
				miIndex = -1;
			}

			return;
		}
		#endregion

		#region IEntityIterator Members
		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)moRecordSeries;
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Also loads the first row, so CurrentItem is valid right after Reset without a GetNext.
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
		/// miIndex already points one past the current row, so adding piSkipCount - 1 and loading
		/// the next row lands piSkipCount rows ahead. Example: on row 0 (miIndex 1), Skip(3) sets
		/// miIndex to 3 and MoveNext loads row 3.
		/// </summary>
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				miIndex += piSkipCount - 1;
				((IEnumerator)this).MoveNext();
			}
		}
		#endregion
	}
}
