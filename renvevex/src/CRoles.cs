/*
 * Loads role records through a caller-supplied query on first use and serves them by zero-based
 * position, by RoleID, by count, or through a forward-only iterator. Init must run before any
 * access, because Load executes the Filter query through the context given there, and nothing
 * loads until Filter is set. Item builds a new CRole on every call. Iteration instead reloads the
 * one moRole instance row by row, so a reference taken from Current changes on the next MoveNext.
 * Both iterator interfaces share miIndex as the next row to read, with -1 meaning exhausted or
 * empty.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;

using dmsHelper;

namespace renvevex
{
	[System.Reflection.DefaultMember("Item")]
	public class CRoles: IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		public bool Exist(int piIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsRoles, ErrorModeEnum.IgnoreAndContinue); 
		}
		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			// The key is handed to the helper with a "%0" filter template rather than joined into
			// the filter here.
			return moddmsHelper.CheckIfObjectExists("RoleID = %0", psIndexKey, mrsRoles, ErrorModeEnum.IgnoreAndContinue); 
		}

		public CRole Item(int piIndexKey)
		{
			DataRow drRow;
			CRole oRole;
			CLoadFromDataset oDatasetLoadArg;
			
			if (!mbDatasetLoaded)
			{
				Load(); 
			}
			
			if (mrsRoles == null)
			{
				return null; 
			}

			// Position is zero-based: with 3 rows, index 2 passes (3 < 3 is false), while index 3
			// returns null (3 < 4).
			if (mrsRoles.Rows.Count < piIndexKey + 1)
			{
				return null; 
			}

			drRow = mrsRoles.Rows[piIndexKey];

			oDatasetLoadArg = new CLoadFromDataset();
			oRole = new CRole();
			((IPersistData) oRole).PersistContext = moPersistCtx;
			 
			oDatasetLoadArg.Cache = mbCacheObject;
			 oDatasetLoadArg.ObjectSpaceID = msObjectSpaceID;
			oDatasetLoadArg.Fields = drRow;
			((IPersistData) oRole).Load(oDatasetLoadArg);
			return oRole;
		}
		
		public CRole Item(string psIndexKey)
		{
			DataRow[] drRow;
			CRole oRole;
			CLoadFromDataset oDatasetLoadArg;
			
			if (!mbDatasetLoaded)
			{
				Load(); 
			}

			oRole = null;
			if (mrsRoles != null && mrsRoles.Rows.Count > 0)
			{
				// The key is quoted into the DataTable filter expression and converted to the type
				// of RoleID; only the first matching row is used.
				drRow = mrsRoles.Select("RoleID = '" + psIndexKey.Replace("'", "''") + "'"); 
				if (!(drRow == null) && drRow.Length > 0)
				{
					oDatasetLoadArg = new CLoadFromDataset();
					oRole = new CRole();
					((IPersistData) oRole).PersistContext = moPersistCtx;
					oDatasetLoadArg.Cache = mbCacheObject;
					oDatasetLoadArg.ObjectSpaceID = msObjectSpaceID;
					oDatasetLoadArg.Fields = drRow[0];
					((IPersistData) oRole).Load(oDatasetLoadArg);
				}
			}
			return oRole;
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
		/// The single shared CRole that MoveNext reloads for every row and that Current and
		/// CurrentItem return.
		/// </summary>
		private IPersistData moRole;
		private CLoadFromDataset moLoadArgument;
		private int mObjCount;
		private bool mbDatasetLoaded;
		private int miIndex;
		private DataTable mrsRoles;
		
		public CRoles()
		{
			moLoadArgument = new CLoadFromDataset(); 
			moRole = new CRole();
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
			moRole.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}
		
		/// <summary>
		/// The query runs only when Filter is set. Without a Filter, mbDatasetLoaded stays false,
		/// so every later access tries again. Once a table is loaded, a new Filter has no effect,
		/// because callers only call Load while mbDatasetLoaded is false.
		/// </summary>
		private bool Load()
		{
			
			if ( !(moQuery == null))
			{
				mrsRoles = moPersistCtx.Execute(moQuery); 
			}
			
			if (mrsRoles != null)
			{
				mObjCount = mrsRoles.Rows.Count;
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
				return moRole;
			}
		}
		bool IEnumerator.MoveNext()
		{
			
			if (mrsRoles != null && miIndex >= 0 && mrsRoles.Rows.Count >= miIndex + 1)
			{
				IPersistData oRole = moRole;
				// Loads the row at miIndex into the shared object and then advances, so after a
				// successful call miIndex names the next unread row.
				moLoadArgument.Fields = mrsRoles.Rows[miIndex];
				oRole.Load(moLoadArgument);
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
			
			if (mrsRoles != null && mrsRoles.Rows.Count > 0)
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
			return (IEntity) moRole;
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
		/// Unlike IEnumerator.Reset, this also moves onto the first row, so CurrentItem is valid at
		/// once; on an empty table IsDone is already true.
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
				// miIndex already points one past the current row, so adding count - 1 and reading
				// one more row moves exactly count rows. From current row 1 (miIndex 2), Skip(3)
				// sets miIndex to 4 and GetNext loads row 4.
				miIndex += piSkipCount - 1;
				((IEntityIterator) this).GetNext();
			}
		}
	}
}
