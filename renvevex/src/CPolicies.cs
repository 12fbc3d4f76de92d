/*
 * Lazily runs the filter query through the persist context into a DataTable of policy rows, then
 * exposes them by index, by PolicyID, by count and by iteration. The first access that finds no
 * loaded table runs the query, so Init and the Filter need to be in place before it. Item builds a
 * fresh CPolicy on each call. Enumeration and the entity iterator instead reload one shared
 * CPolicy row by row, so a reference taken from Current changes on the next move.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;
using Renrato.Dms.CalloutBase;

namespace renvevex
{
	[DefaultMemberAttribute("Item")]
	public class CPolicies : IObjectRepository, IEnumerator, IEnumerable, IEntityIterator
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		private IQuery moQuery;
		/// <summary>
		/// Shared load argument reused by MoveNext; Init copies the cache flag and object space ID
		/// into it.
		/// </summary>
		private CLoadFromDataset moLoadArgument;
		private IPersistData moPolicy;

		private int mObjCount;
		private bool mbDatasetLoaded;

		private string msObjectSpaceID = string.Empty;
		/// <summary>
		/// Zero-based index of the next row to load; -1 marks that iteration is finished or the
		/// table is empty.
		/// </summary>
		private int miIndex;

		private DataTable mrsPolicy;

		public CPolicies()
		{
			moLoadArgument = new CLoadFromDataset();
			moPolicy = new CPolicy();

			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

		private bool Load()
		{
			// With no filter, the table stays as it was (null at first), which leaves a count of
			// zero.
			if (moQuery != null)
			{
				mrsPolicy = moPersistCtx.Execute(moQuery);
			}

			if (mrsPolicy != null)
			{
				mObjCount = mrsPolicy.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				mObjCount = 0;
			}

			return true;
		}

		/// <summary>
		/// Checks if the object instance exists with the specified index key
		/// </summary>
		public bool Exist(int piIndexKey)
		{
			if (! mbDatasetLoaded)
			{
				Load();
			}

			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsPolicy, ErrorModeEnum.IgnoreAndContinue);
		}

		/// <summary>
		/// Checks if the object instance exists with the specified index key
		/// </summary>
		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}

			return moddmsHelper.CheckIfObjectExists("PolicyID = %0", psIndexKey, mrsPolicy, ErrorModeEnum.IgnoreAndContinue);
		}

		/// <summary>
		/// Get object instance from the collection with the specified index key
		/// </summary>
		public CPolicy Item(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}

			if (mrsPolicy == null)
			{
				return null;
			}

			// Indexes are zero-based: with 3 rows, index 2 loads the last row and index 3 returns
			// null.
			if (mrsPolicy.Rows.Count < piIndexKey + 1)
			{
				return null;
			}

			DataRow PolicyRow = mrsPolicy.Rows[piIndexKey];

			CLoadFromDataset loadArgument = new CLoadFromDataset();
			CPolicy policy= new CPolicy();
			((IPersistData)policy).PersistContext = moPersistCtx;
			loadArgument.Cache = this.mbCacheObject;
			loadArgument.ObjectSpaceID = msObjectSpaceID;
			loadArgument.Fields = PolicyRow;
			((IPersistData)policy).Load(loadArgument);

			return policy;
		}

		/// <summary>
		/// Get object instance from the collection with the specified index key
		/// </summary>
		public CPolicy Item(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}

			IPersistData policy = null;

			if (mrsPolicy != null  && mrsPolicy.Rows.Count > 0)
			{
				// Only the first matching row is used; with no match the method returns null.
				DataRow[] PolicyRow = mrsPolicy.Select("PolicyID = '" + psIndexKey.Replace("'", "''") + "'");

				if (PolicyRow != null && PolicyRow.Length > 0)
				{
					CLoadFromDataset loadArgument = new CLoadFromDataset();
					policy = new CPolicy();
					policy.PersistContext = moPersistCtx;
					loadArgument.Cache = this.mbCacheObject;
					loadArgument.ObjectSpaceID = msObjectSpaceID;
					loadArgument.Fields = PolicyRow[0];
					policy.Load(loadArgument);
				}
			}

			return (CPolicy)policy;
		}

		public int Count
		{
			get
			{
				if (! mbDatasetLoaded)
				{
					Load();
				}
				return mObjCount;
			}

		}
		
		public IEnumerator GetEnumerator()
		{
			if (! mbDatasetLoaded)
			{
				Load();
			}
			((IEnumerator)this).Reset(); 
			return this;
		}

		#region " IObjectRepository Members "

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

		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;			
			// The shared enumeration policy receives the context here, so Init has to run before
			// iterating.
			moPolicy.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;			
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;			
		}

		#endregion

		#region " IEnumerator Members "
		
		object  IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}

				return moPolicy;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}

			if (mrsPolicy != null  && mrsPolicy.Rows.Count >= miIndex + 1)
			{
				// Loads row miIndex into the shared policy and then advances. Running past the
				// last row sets -1, so later calls keep returning false.
				moLoadArgument.Fields = mrsPolicy.Rows[miIndex];
				moPolicy.Load(moLoadArgument);
				miIndex = miIndex + 1;
			}
			else
			{
				miIndex = - 1;
			}

			if (miIndex == -1)
			{
				return false;
			}

			return true;
		}

		void IEnumerator.Reset()
		{
			if (! mbDatasetLoaded)
			{
				Load();
			}

			if (mrsPolicy != null  && mrsPolicy.Rows.Count > 0)
			{
				miIndex = 0;
			}
			else
			{
				miIndex = - 1;
			}
		}
		#endregion

		#region " IEntityIterator Implementations"

		/// <summary>
		/// The Reset-plus-MoveNext pair leaves the first row loaded as CurrentItem, which is why
		/// CurrentItem needs no move of its own.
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

		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// miIndex already points one past the current row, so adding the count minus one
				// and then moving loads the row that many places ahead. For example, with row 0
				// current (index 1), Skip(2) loads row 2.
				miIndex = miIndex + (piSkipCount - 1);
				((IEnumerator)this).MoveNext();
			}
		}

		bool IEntityIterator.IsDone()
		{
			// Done once MoveNext or Reset has set the -1 end marker.
			if (miIndex == -1)
			{
				return true;
			}
			return false;
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity) moPolicy;
		}

		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}
		#endregion

	}
}
