/*
 * Lists the groups returned by a query for one user and turns each row into a CUserGroup. Rows can
 * be looked up by position, by GroupID or by group name, and listed as a comma string. The table
 * is loaded lazily: every public entry point calls Load first if it isn't loaded yet, and Load
 * runs the query set through Filter. Enumeration and the entity iterator share one cursor
 * (miIndex) and one reused CUserGroup instance, so only one walk can be active at a time.
 */
#region  Imports
using dmsHelper;
using System;
using System.Collections;
using System.Reflection;
using System.Data;
#endregion
namespace renvevex
{
	[DefaultMemberAttribute("Item")]
	public class CUserGroups : IObjectRepository, IEnumerator, IEnumerable, IEntityIterator
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		private IQuery moQuery;
		private ISerializable moUserGroup;
		private CLoadFromDataset moLoadArgument;
		private string msObjectSpaceID = string.Empty;
		private int mObjCount;
		private bool mbDatasetLoaded;
		/// <summary>
		/// Cursor for the next row to load; -1 means the walk is finished or there are no rows.
		/// </summary>
		private int miIndex;
		private DataTable mrsUserGroup;
		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				// If no filter has been set, Load leaves the table unloaded, so every call tries
				// again.
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsUserGroup, ErrorModeEnum.IgnoreAndContinue);
		}
		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists("GroupID = %0", psIndexKey, mrsUserGroup, ErrorModeEnum.IgnoreAndContinue);
		}
		public CUserGroup Item(int piIndexKey)
		{
			CLoadFromDataset loCLFD;
			CUserGroup loMember;
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsUserGroup == null)
			{
				return null;
			}
			// Zero-based; with 3 rows, index 3 gives 3 < 4 and returns null rather than throwing.
			if (mrsUserGroup.Rows.Count < piIndexKey + 1)
			{
				return null;
			}
			DataRow rsUserGroup = mrsUserGroup.Rows[piIndexKey];
			loCLFD = new CLoadFromDataset();
			loMember = new CUserGroup();
			loCLFD.PersistContext = moPersistCtx;
			loCLFD.Cache = mbCacheObject;
			loCLFD.ObjectSpaceID = msObjectSpaceID;
			loCLFD.Fields = rsUserGroup;
			((ISerializable)loMember).Deserialize(loCLFD);
			return loMember;
		}
		public CUserGroup Item(string psIndexKey)
		{
			CLoadFromDataset loCLFD;
			CUserGroup loMember = null;
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsUserGroup != null)
			{
				if (mrsUserGroup.Rows.Count > 0)
				{
					// Only the first matching row is used; null is returned when nothing matches.
					DataRow[] rsRow = mrsUserGroup.Select("GroupID = '" + psIndexKey.Replace("'", "''") + "'");
					if (rsRow != null)
					{
						if (rsRow.Length > 0)
						{
							loCLFD = new CLoadFromDataset();
							loMember = new CUserGroup();
							loCLFD.PersistContext = moPersistCtx;
							loCLFD.Cache = mbCacheObject;
							loCLFD.ObjectSpaceID = msObjectSpaceID;
							loCLFD.Fields = rsRow[0];
							((ISerializable)loMember).Deserialize(loCLFD);
						}
					}
				}
			}
			return loMember;
		}
		public CUserGroup GetUserGroupByName(string psGroupName)
		{
			CLoadFromDataset loCLFD = null;
			CUserGroup oUserGroup = null;
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsUserGroup != null && mrsUserGroup.Rows.Count > 0)
			{
				// Use the select method to find any rows that match the filter.
				DataRow[] foundRows = mrsUserGroup.Select("GroupIDName = '" + (psGroupName ?? string.Empty).Replace("'", "''") + "'");
				if (foundRows.Length > 0)
				{
					loCLFD = new CLoadFromDataset();
					oUserGroup = new CUserGroup();
					loCLFD.PersistContext = moPersistCtx;
					loCLFD.Cache = mbCacheObject;
					loCLFD.ObjectSpaceID = msObjectSpaceID;
					loCLFD.Fields = foundRows[0];
					((ISerializable)oUserGroup).Deserialize(loCLFD);
				}
			}
			return oUserGroup;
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
		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}
				else
				{
					// Returns the same shared object for every row, so a reference kept from an
					// earlier step shows the later row's data.
					return moUserGroup;
				}
			}
		}
		bool IEnumerator.MoveNext()
		{
			IPersistData oPD;
			if (miIndex == -1)
			{
				return false;
			}

			// Loads the row at miIndex and then advances. With 2 rows starting at 0, calls return
			// true for row 0 and true for row 1, then 2 rows ≥ 3 fails, the cursor becomes -1 and
			// the call returns false.
			if (mrsUserGroup != null && mrsUserGroup.Rows.Count >= miIndex + 1)
			{
				oPD = (IPersistData)moUserGroup;
				moLoadArgument.Fields = mrsUserGroup.Rows[miIndex];
				oPD.Load(moLoadArgument);
				miIndex += 1;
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
			{ Load(); }
			if ((mrsUserGroup != null) && (mrsUserGroup.Rows.Count > 0))
			{
				miIndex = 0;
			}
			else
			{
				miIndex = -1;
			}
		}
		public IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			((IEnumerator)this).Reset();
			// Returns itself, so calling it again restarts any walk already in progress.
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
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			// Copies the settings into the shared load argument that MoveNext reuses for every
			// row.
			moLoadArgument.PersistContext = moPersistCtx;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}
		private string msToString = string.Empty;
		public string GetString()
		{
			// get a string of all user groups
			string GetString = "";
			if (!mbDatasetLoaded)
			{
				Load();
				msToString = string.Empty;
			}
			// The cached string is rebuilt only after this method triggers a load. With GroupIDs 4
			// and 7 it builds ",4,7" and trims the leading comma to "4,7".
			if (string.IsNullOrEmpty(msToString) && mrsUserGroup != null && mrsUserGroup.Rows.Count > 0)
			{
				foreach (DataRow drGroup in mrsUserGroup.Rows)
				{
					msToString += "," + Convert.ToString(drGroup["GroupID"]);
				}
				msToString = msToString.Substring(1);
			}
			GetString = msToString;
			return GetString;
		}
		public CUserGroups()
		{
			moLoadArgument = new CLoadFromDataset();
			moUserGroup = new CUserGroup();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
		private bool Load()
		{
			if (moQuery != null)
			{
				mrsUserGroup = moPersistCtx.Execute(moQuery);
			}
			if (mrsUserGroup != null)
			{
				mObjCount = mrsUserGroup.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				mObjCount = 0;
			}
			return true;
		}
		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}
		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity)moUserGroup;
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
			// After Reset, row 0 is current and miIndex is 1. Skip(2) sets it to 2 and MoveNext
			// loads row 2, so the cursor moves forward two rows. A zero or negative count does
			// nothing.
			if (piSkipCount > 0 && miIndex != -1)
			{
				miIndex += (piSkipCount - 1);
				((IEnumerator)this).MoveNext();
			}
		}
	}
}
