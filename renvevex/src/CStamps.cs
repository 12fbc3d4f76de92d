/*
 * Holds the result of a stamp query as a DataTable and hands out stamps either by row position or
 * StampID, or through enumeration. Init supplies the context and load options, Filter supplies the
 * query, and the table is fetched lazily on first use. Item builds a new CStamp on every call.
 * Enumeration instead reloads one shared CStamp from each row, so a reference taken from Current
 * changes as iteration goes on. The class is its own enumerator, so only one iteration can be
 * active at a time.
 */
using System;
using System.Collections;
using System.Data;
using dmsHelper;
namespace renvevex
{
	[System.Reflection.DefaultMember("Item")]
	public class CStamps : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		IQuery moQuery;
		IPersistData moStamp;
		private string msObjectSpaceID = string.Empty;
		CLoadFromDataset moLoadArgument;
		/// <summary>
		/// Row count of mrsStamps after Load, and 0 when no table was returned.
		/// </summary>
		int mObjCount;
		bool mbDatasetLoaded;
		/// <summary>
		/// Index of the next row MoveNext will load; -1 means enumeration is finished or there are
		/// no rows.
		/// </summary>
		int miIndex;
		DataTable mrsStamps;
		public CStamps()
		{
			
				moLoadArgument = new CLoadFromDataset();
				moStamp = new CStamp();
				mObjCount = 0;
				mbDatasetLoaded = false;
				// Reset, which GetEnumerator calls, replaces this starting value with 0 or -1
				// before any iteration.
				miIndex = 0;
		}
		public bool Exist(int piIndexKey)
		{
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsStamps, ErrorModeEnum.IgnoreAndContinue);
		}
		public bool Exist(string psIndexKey)
		{
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists("StampID = %0", psIndexKey, mrsStamps, ErrorModeEnum.IgnoreAndContinue);
		}
		public CStamp Item(int piIndexKey)
		{
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			if (mrsStamps == null)
			{
				return null;
			}
			// piIndexKey is a zero-based row position, not a StampID. With 3 rows, positions 0 to
			// 2 return stamps and 3 returns null.
			if (mrsStamps.Rows.Count < piIndexKey + 1)
			{
				return null;
			}
			DataRow lvItem = mrsStamps.Rows[piIndexKey];
			CLoadFromDataset loLoadArgument = new CLoadFromDataset();
			IPersistData loStamp = new CStamp();
			loStamp.PersistContext = moPersistCtx;
			loLoadArgument.Cache = mbCacheObject;
			loLoadArgument.ObjectSpaceID = msObjectSpaceID;
			loLoadArgument.Fields = lvItem;
			loStamp.Load(loLoadArgument);
			return (CStamp) loStamp;
		}
		/// <summary>
		/// Finds the stamp by StampID with DataTable.Select and returns null when the table is
		/// empty or nothing matches.
		/// </summary>
		public CStamp Item(string psIndexKey)
		{
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			IPersistData loStamp = null;
			if (mrsStamps != null && mrsStamps.Rows.Count > 0)
			{
				DataRow[] lrsFilterRows = mrsStamps.Select("StampID = '" + psIndexKey.Replace("'", "''") + "'");
				if (lrsFilterRows != null && lrsFilterRows.Length != 0)
				{
					CLoadFromDataset loLoadArgument = new CLoadFromDataset();
					loStamp = new CStamp();
					loStamp.PersistContext = moPersistCtx;
					loLoadArgument.Cache = mbCacheObject;
					loLoadArgument.ObjectSpaceID = msObjectSpaceID;
					loLoadArgument.Fields = lrsFilterRows[0];
					loStamp.Load(loLoadArgument);
				}
			}
			return (CStamp) loStamp;
		}
		public int Count
		{
			get
			{
				if (mbDatasetLoaded == false)
				{
					Load();
				}
				return mObjCount;
			}
		}
		public IEnumerator GetEnumerator()
		{
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			((IEnumerator) this).Reset();
			return this;
		}
		IQuery IObjectRepository.Filter
		{
			set
			{
				// Assigning a filter does not reload the data. Load runs again only while
				// mbDatasetLoaded is false.
				if (moQuery != null)
				{
					moQuery = null;
				}
				moQuery = value;
			}
			get
			{
				return moQuery;
			}
		}
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moStamp.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}
		/// <summary>
		/// Runs the filter query when one is set; without a filter, any previously loaded table is
		/// kept. A null result leaves mbDatasetLoaded false, so the next access tries again. Always
		/// returns true.
		/// </summary>
		private bool Load()
		{
			if (moQuery != null)
			{
				mrsStamps = moPersistCtx.Execute(moQuery);
			}
			if (mrsStamps != null)
			{
				mObjCount = mrsStamps.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				mObjCount = 0;
			}
			return true;
		}
		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}
				return (CStamp) moStamp;
			}
		}
		/// <summary>
		/// Loads row miIndex into the shared moStamp and advances. Example with 2 rows: after
		/// Reset, index 0 loads row 0, index 1 loads row 1, and then index 2 becomes -1 and the
		/// call returns false. The -1 stays until Reset.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			if (mrsStamps != null)
			{
				if (mrsStamps.Rows.Count >= miIndex + 1)
				{
					IPersistData loStamp = moStamp;
					moLoadArgument.Fields = mrsStamps.Rows[miIndex];
					loStamp.Load(moLoadArgument);
					miIndex++;
				}
				else
				{
					miIndex = -1;
				}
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
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			if (mrsStamps != null)
			{
				if (mrsStamps.Rows.Count > 0)
				{
					miIndex = 0;
				}
				else
				{
					miIndex = -1;
				}
			}
			else
			{
				miIndex = -1;
			}
		}
		int IEntityIterator.Count
		{
			get
			{
				return Count;
			}
		}
		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity) (moStamp);
		}
		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Moves straight onto the first row so CurrentItem is usable before GetNext. Afterwards
		/// miIndex points one row past the current item.
		/// </summary>
		void IEntityIterator.Reset()
		{
			((IEnumerator) this).Reset();
			((IEnumerator) this).MoveNext();
		}
		void IEntityIterator.GetNext()
		{
			((IEnumerator) this).MoveNext();
		}
		/// <summary>
		/// Because miIndex already points past the current item, adding piSkipCount - 1 and then
		/// moving once lands that many rows ahead. Example: at row 0 (miIndex 1), Skip(2) sets
		/// miIndex to 2 and loads row 2.
		/// </summary>
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				miIndex = miIndex + (piSkipCount - 1);
				((IEnumerator) this).MoveNext();
			}
		}
	}
}
