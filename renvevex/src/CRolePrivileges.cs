/*
 * Loads role-privilege link rows through a caller-supplied query on first use and serves them by
 * zero-based position, by RolePrivilegeLinkID, by count, or through a forward-only iterator. Init
 * must run before any access, since Load executes the Filter query through the context given
 * there, and Filter must be set or nothing loads. Item returns a new CRolePrivilege on each call.
 * Iteration instead reloads the one moRolePrivilege instance row by row, so a reference taken from
 * Current is overwritten by the next MoveNext. miIndex is the next row to read for both iterator
 * interfaces, with -1 meaning exhausted or empty.
 */
using System;
using System.Collections;
using System.Data;
using System.Reflection;

using dmsHelper;

namespace renvevex
{
	/// <summary>
	/// A collection of role privilege links.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class CRolePrivileges: IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsRolePrivilege, ErrorModeEnum.IgnoreAndContinue); 
		}
		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			return moddmsHelper.CheckIfObjectExists("RolePrivilegeLinkID = %0", psIndexKey, mrsRolePrivilege, ErrorModeEnum.IgnoreAndContinue); 
		}

		public CRolePrivilege Item(int piIndexKey)
		{
			DataRow drRow;
			CRolePrivilege oRolePriv;
			CLoadFromDataset oDatasetLoadArg;
			
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			
			if (mrsRolePrivilege == null)
			{
				return null; 
			}

			// Indexes are zero-based: with 2 rows, indexes 0 and 1 pass, and index 2 gives 2 < 3
			// and returns null.
			if (mrsRolePrivilege.Rows.Count < piIndexKey + 1)
			{
				return null; 
			}

			drRow = mrsRolePrivilege.Rows[piIndexKey];

			oDatasetLoadArg = new CLoadFromDataset();
			oRolePriv = new CRolePrivilege();
			((IPersistData) oRolePriv).PersistContext = moPersistCtx;
			 
			oDatasetLoadArg.Cache = mbCacheObject;
			 oDatasetLoadArg.ObjectSpaceID = msObjectSpaceID;
			oDatasetLoadArg.Fields = drRow;
			((IPersistData) oRolePriv).Load(oDatasetLoadArg);
			return oRolePriv;
		}
		
		/// <summary>
		/// Get the role privilege link with the given link ID
		/// </summary>
		public CRolePrivilege Item(string psIndexKey)
		{
			DataRow[] drRow;
			CRolePrivilege oRolePriv;
			CLoadFromDataset oDatasetLoadArg;
			
			if (!mbDatasetLoaded)
			{
				Load(); 
			}

			oRolePriv = null;
			if (mrsRolePrivilege != null && mrsRolePrivilege.Rows.Count > 0)
			{
				// The key is quoted into the DataTable filter expression and converted to the
				// link ID's type; only the first matching row is used.
				drRow = mrsRolePrivilege.Select("RolePrivilegeLinkID = '" + psIndexKey.Replace("'", "''") + "'"); 
				if (!(drRow == null) && drRow.Length > 0)
				{
					oDatasetLoadArg = new CLoadFromDataset();
					oRolePriv = new CRolePrivilege();
					((IPersistData) oRolePriv).PersistContext = moPersistCtx;
					oDatasetLoadArg.Cache = mbCacheObject;
					oDatasetLoadArg.ObjectSpaceID = msObjectSpaceID;
					oDatasetLoadArg.Fields = drRow[0];
					((IPersistData) oRolePriv).Load(oDatasetLoadArg);
				}
			}
			return oRolePriv;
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
		public IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			((IEnumerator) this).Reset();
			return this; 
		}
		
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType = 0;
		private int mlReferenceID = 0;
		private bool mbCacheObject = false;
		private string msObjectSpaceID = string.Empty;
		
		private IQuery moQuery;
		/// <summary>
		/// This shared instance is what Current and CurrentItem return; each MoveNext overwrites
		/// its fields with the next row.
		/// </summary>
		private IPersistData moRolePrivilege;
		private CLoadFromDataset moLoadArgument;
		private int mObjCount;
		private bool mbDatasetLoaded;
		private int miIndex;
		private DataTable mrsRolePrivilege;
		
		public CRolePrivileges()
		{
			moLoadArgument = new CLoadFromDataset(); 
			moRolePrivilege = new CRolePrivilege();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
		
		IQuery IObjectRepository.Filter
		{
			get { return moQuery; }
			set
			{
				if ( !(moQuery == null))
				{
					moQuery = null; 
				}
				moQuery = value;
			}
		}
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moRolePrivilege.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}
		
		private bool Load()
		{
			
			// Without a Filter the table stays null and mbDatasetLoaded stays false, so each later
			// access tries again. Once a table is loaded, a new Filter has no effect.
			if ( !(moQuery == null))
			{
				mrsRolePrivilege = moPersistCtx.Execute(moQuery); 
			}
			
			if (mrsRolePrivilege != null)
			{
				mObjCount = mrsRolePrivilege.Rows.Count;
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
				return moRolePrivilege;
			}
		}
		bool IEnumerator.MoveNext()
		{
			
			// Once the rows are exhausted, further calls keep returning false instead of reading
			// row -1.
			if (miIndex == -1)
			{
				return false; 
			}

			if (mrsRolePrivilege != null && mrsRolePrivilege.Rows.Count >= miIndex + 1)
			{
				IPersistData oRolePriv = moRolePrivilege;
				// Loads row miIndex and then advances, so miIndex always names the next unread
				// row. On a 2-row table the first two calls load rows 0 and 1, and the third
				// returns false.
				moLoadArgument.Fields = mrsRolePrivilege.Rows[miIndex];
				oRolePriv.Load(moLoadArgument);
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
			
			if (mrsRolePrivilege != null && mrsRolePrivilege.Rows.Count > 0)
			{
				miIndex = 0; 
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
			return (IEntity) moRolePrivilege;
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
		/// Moves onto the first row so CurrentItem is valid right after Reset; an empty table
		/// leaves IsDone true.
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
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// Because miIndex is already one past the current row, adding count - 1 and
				// reading one more row moves exactly count rows. From row 0 (miIndex 1), Skip(2)
				// sets miIndex to 2 and loads row 2.
				miIndex += piSkipCount - 1;
				((IEntityIterator) this).GetNext();
			}
		}
	}
}
