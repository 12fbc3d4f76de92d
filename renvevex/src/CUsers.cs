/*
 * Lists users from a query and loads the result table lazily on first use. Users can be read by
 * position, by UserID, or through either .NET enumeration or the IEntityIterator cursor. Init must
 * run before any access, because it gives the shared user and the query execution their persist
 * context. Item builds a new CUser bound to that context on each call. Both iteration styles share
 * one reloaded instance and one index, so mixing them moves a single cursor.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using dmsHelper;
using renvevex;

namespace renvevex
{
	[DefaultMember("Item")]
	public class CUsers : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;

		private DependencyTypeEnum meDependencyType;

		private int mlReferenceID;

		private bool mbCacheObject;

		private string msObjectSpaceID = string.Empty;

		private IQuery moQuery;

		/// <summary>
		/// Shared user that MoveNext reloads for each row and that Current and CurrentItem return.
		/// </summary>
		private IPersistData moUser;

		private CLoadFromDataset moLoadArgument;

		private int mObjCount;

		private bool mbDatasetLoaded;

		private int miIndex;

		private DataTable mrsUsers;

		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsUsers, ErrorModeEnum.IgnoreAndContinue);
		}

		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			// Numeric match: the key is substituted for %0 without quotes.
			return moddmsHelper.CheckIfObjectExists("UserID = %0", psIndexKey, mrsUsers, ErrorModeEnum.IgnoreAndContinue);
		}

		public CUser Item(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsUsers == null)
			{
				return null;
			}
			// The index is zero-based: with 2 rows, index 2 gives 2 < 3, so the method returns
			// null.
			if (mrsUsers.Rows.Count < piIndexKey + 1)
			{
				return null;
			}
			DataRow dataRow = mrsUsers.Rows[piIndexKey];
			CLoadFromDataset cLoadFromDataset = new CLoadFromDataset();
			CUser cUser = new CUser();
			((IPersistData)cUser).PersistContext = moPersistCtx;
			cLoadFromDataset.Cache = mbCacheObject;
			cLoadFromDataset.ObjectSpaceID = msObjectSpaceID;
			cLoadFromDataset.Fields = dataRow;
			((IPersistData)cUser).Load(cLoadFromDataset);
			return cUser;
		}

		public CUser Item(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			IPersistData persistData = null;
			if (mrsUsers != null && mrsUsers.Rows.Count > 0)
			{
				// The key is quoted into the Select filter and converted to the UserID type;
				// only the first match is used.
				DataRow[] array = mrsUsers.Select("UserID = '" + psIndexKey.Replace("'", "''") + "'");
				if (array != null && array.Length != 0)
				{
					CLoadFromDataset cLoadFromDataset = new CLoadFromDataset();
					persistData = new CUser();
					persistData.PersistContext = moPersistCtx;
					cLoadFromDataset.Cache = mbCacheObject;
					cLoadFromDataset.ObjectSpaceID = msObjectSpaceID;
					cLoadFromDataset.Fields = array[0];
					persistData.Load(cLoadFromDataset);
				}
			}
			return (CUser)persistData;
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

		public CUsers()
		{
			moLoadArgument = new CLoadFromDataset();
			moUser = new CUser();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

		private bool Load()
		{
			// With no query set, the table stays null and every later access tries to load again.
			// Once a load has succeeded, a new Filter does not reload.
			if (mrsUsers != null)
			{
				mrsUsers = null;
			}
			if (moQuery != null)
			{
				mrsUsers = moPersistCtx.Execute(moQuery);
			}
			if (mrsUsers != null)
			{
				mObjCount = mrsUsers.Rows.Count;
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
			{
				Load();
			}
			((IEnumerator)this).Reset();
			return this;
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
				{
					moQuery = null;
				}
				moQuery = value;
			}
		}

		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moUser.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}

		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}
				return moUser;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			// Example with 3 rows: the index runs 0, 1, 2 as rows are loaded. At index 3 the test
			// 3 >= 4 fails, the index becomes -1 and the result is false.
			if (mrsUsers != null && mrsUsers.Rows.Count >= miIndex + 1)
			{
				IPersistData persistData = moUser;
				moLoadArgument.Fields = mrsUsers.Rows[miIndex];
				persistData.Load(moLoadArgument);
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
			miIndex = ((mrsUsers != null && mrsUsers.Rows.Count > 0) ? 0 : (-1));
		}

		int IEntityIterator.Count => Count;

		/// <summary>
		/// Returns the shared user whatever the cursor state, so after the end it still holds the
		/// last row loaded.
		/// </summary>
		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)moUser;
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
			{
				return true;
			}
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
				// Example: after Reset row 0 is loaded and the index is 1. Skip(3) raises it to 3,
				// and MoveNext loads row 3, so the cursor moves forward by exactly three rows.
				// Zero or negative counts do nothing.
				miIndex += piSkipCount - 1;
				((IEnumerator)this).MoveNext();
			}
		}
	}
}
