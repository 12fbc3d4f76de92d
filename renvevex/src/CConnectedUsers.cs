/*
 * Lists connected sessions from a query and loads the result table lazily, on the first use of
 * Count, Item, Exist or enumeration. Init supplies the persist context and Filter supplies the
 * query; both must be set before the first access. Item returns a new CConnectedUser on each call,
 * while enumeration refills one shared instance row by row. The collection is its own enumerator,
 * so only one enumeration can run at a time.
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
	public class CConnectedUsers : IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;

		private DependencyTypeEnum meDependencyType;

		private int mlReferenceID;

		private bool mbCacheObject;

		private string msObjectSpaceID = string.Empty;

		private IQuery moQuery;

		/// <summary>
		/// Shared instance that MoveNext reloads for each row and Current returns.
		/// </summary>
		private CConnectedUser moConnectedUser;

		private CLoadFromDataset moLoadArgument;

		private int mObjCount;

		private bool mbDatasetLoaded;

		/// <summary>
		/// Zero-based index of the next row to load, or -1 once the rows are exhausted or the table
		/// is empty.
		/// </summary>
		private int miIndex;

		private DataTable mrsConnectedUsers;

		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsConnectedUsers, ErrorModeEnum.IgnoreAndContinue);
		}

		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			// Matches on TicketID through a quoted pattern in which %0 takes the key.
			return moddmsHelper.CheckIfObjectExists("TicketID = '%0'", psIndexKey, mrsConnectedUsers, ErrorModeEnum.IgnoreAndContinue);
		}

		public CConnectedUser Item(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsConnectedUsers == null)
			{
				return null;
			}
			// The index is zero-based: with 3 rows, index 3 gives 3 < 4, so the method returns
			// null.
			if (mrsConnectedUsers.Rows.Count < piIndexKey + 1)
			{
				return null;
			}
			DataRow dataRow = mrsConnectedUsers.Rows[piIndexKey];
			CLoadFromDataset cLoadFromDataset = new CLoadFromDataset();
			CConnectedUser cConnectedUser = new CConnectedUser();
			cLoadFromDataset.Cache = mbCacheObject;
			cLoadFromDataset.ObjectSpaceID = msObjectSpaceID;
			cLoadFromDataset.Fields = dataRow;
			((ISerializable)cConnectedUser).Deserialize(cLoadFromDataset);
			return cConnectedUser;
		}

		public CConnectedUser Item(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			ISerializable serializable = null;
			if (mrsConnectedUsers != null && mrsConnectedUsers.Rows.Count > 0)
			{
				// The key is placed in a quoted DataTable.Select filter, and only the first
				// matching row is used.
				DataRow[] array = mrsConnectedUsers.Select("TicketID = '" + psIndexKey.Replace("'", "''") + "'");
				if (array != null && array.Length != 0)
				{
					CLoadAttributeMetaData cLoadAttributeMetaData = new CLoadAttributeMetaData();
					serializable = new CConnectedUser();
					cLoadAttributeMetaData.Cache = mbCacheObject;
					cLoadAttributeMetaData.ObjectSpaceID = msObjectSpaceID;
					cLoadAttributeMetaData.ParentEntity = mlReferenceID;
					cLoadAttributeMetaData.Fields = array[0];
					serializable.Deserialize(cLoadAttributeMetaData);
				}
			}
			return (CConnectedUser)serializable;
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

		public CConnectedUsers()
		{
			moLoadArgument = new CLoadFromDataset();
			moConnectedUser = new CConnectedUser();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

		private bool Load()
		{
			// With no query set, the table stays null and mbDatasetLoaded stays false, so every
			// later access tries to load again. Once a load has succeeded, setting a new Filter
			// does not reload.
			if (mrsConnectedUsers != null)
			{
				mrsConnectedUsers = null;
			}
			if (moQuery != null)
			{
				mrsConnectedUsers = moPersistCtx.Execute(moQuery);
			}
			if (mrsConnectedUsers != null)
			{
				mObjCount = mrsConnectedUsers.Rows.Count;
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

		public void Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID = 0, bool pbCacheObject = false, string psObjectSpaceID = "")
		{
			moPersistCtx = poPersistContext;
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
				return moConnectedUser;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			// Example with 2 rows: after Reset the index is 0. MoveNext loads row 0 and returns
			// true, then loads row 1 and returns true. On the third call 2 >= 3 fails, the index
			// becomes -1 and the result is false.
			if (mrsConnectedUsers != null && mrsConnectedUsers.Rows.Count >= miIndex + 1)
			{
				CConnectedUser cConnectedUser = moConnectedUser;
				moLoadArgument.Fields = mrsConnectedUsers.Rows[miIndex];
				((ISerializable)cConnectedUser).Deserialize(moLoadArgument);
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
			// Starts at row 0, or at -1 when there are no rows, so the first MoveNext returns
			// false at once.
			miIndex = ((mrsConnectedUsers != null && mrsConnectedUsers.Rows.Count > 0) ? 0 : (-1));
		}
	}
}
