/*
 * Presents the rows returned by a filter query as CSecureEntity objects, with keyed lookup, a
 * count and a forward-only cursor. The table is fetched on first use, and only once Init has
 * supplied a context and Filter a query. Item builds a new object per call. The enumerator and
 * IEntityIterator members reload one shared CSecureEntity row by row, tracking the next row in
 * miIndex and setting it to -1 once finished.
 */
using System;
using dmsHelper;
using System.Collections;


namespace renvevex
{
	/// <summary>
	/// Makes Item the default member for late-bound callers.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
    public class CSecureEntities : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		private System.Data.DataTable mrsSecureEntities;
		private IQuery moQuery;
		/// <summary>
		/// Reused by the enumerator and returned by Current and CurrentItem; its contents change on
		/// every step.
		/// </summary>
		private IPersistData moSecureEntity;
		private CLoadFromDataset moLoadArgument;
		private string msObjectSpaceID = string.Empty;

		// Define local variables.
		private int mObjCount;
		private bool mbDatasetLoaded;
		/// <summary>
		/// Zero-based index of the next row to load, or -1 when the cursor is finished or there are
		/// no rows.
		/// </summary>
		private int miIndex;
		public bool Exist(int piIndexKey)
		{
			//Check to see if the Dataset is loaded.
			//If it has not been loaded then call the load method
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsSecureEntities, ErrorModeEnum.IgnoreAndContinue);
		}
		public bool Exist(string psIndexKey)
		{
			//Check to see if the Dataset is loaded.
			//If it has not been loaded then call the load method
			if (mbDatasetLoaded == false)
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists("SecureEntityID = %0", psIndexKey, mrsSecureEntities, ErrorModeEnum.IgnoreAndContinue);
		}

		/// <summary>
		/// Zero-based row position. For example, with 3 rows, index 2 is the last row and index 3
		/// returns null.
		/// </summary>
		public CSecureEntity Item(int piIndexKey)
		{

			//Check to see if the Dataset is loaded.
			//If it has not been loaded then call the load method
			if (mbDatasetLoaded == false)
			{
				Load();
			}

			if (mrsSecureEntities == null)
			{
				return null;
			}

			if (mrsSecureEntities.Rows.Count < piIndexKey + 1)
			{
				return null;
			}
            System.Data.DataRow loRow = mrsSecureEntities.Rows[piIndexKey];
			CLoadFromDataset loLoadArgument = new CLoadFromDataset() ;
			// A new object per call, independent of the shared enumerator item.
			CSecureEntity obj = new CSecureEntity();

            ((IPersistData)obj).PersistContext = this.moPersistCtx;

			loLoadArgument.Cache = mbCacheObject;
			loLoadArgument.ObjectSpaceID = msObjectSpaceID;
			loLoadArgument.Fields = loRow;
			((IPersistData)obj).Load(loLoadArgument);
            
			return obj;
		}


		/// <param name="psIndexKey">Takes in the Primary key of the object on which the operations are to be performed.</param>
		public CSecureEntity Item(string psIndexKey)
		{
			//Check to see if the Dataset is loaded.
			//If it has not been loaded then call the load method
			if (mbDatasetLoaded == false)
			{
				Load();
			}

			IPersistData obj = null;
			if (mrsSecureEntities != null)
			{
				if (mrsSecureEntities.Rows.Count > 0)
				{
					// Looks up by SecureEntityID and loads the first matching row into a new
					// object. Returns null when nothing matches.
					System.Data.DataRow[] filteredRows = mrsSecureEntities.Select("SecureEntityID = '" + psIndexKey.Replace("'", "''") + "'");

					if ((filteredRows != null) && (filteredRows.Length > 0))
					{

						CLoadFromDataset loLoadArgument = new CLoadFromDataset() ;
						obj = new CSecureEntity();

						obj.PersistContext = moPersistCtx;

						loLoadArgument.Cache = mbCacheObject;
						loLoadArgument.ObjectSpaceID = msObjectSpaceID;
						loLoadArgument.Fields = filteredRows[0];
						obj.Load(loLoadArgument);
					}
				}
			}
			return(CSecureEntity) obj;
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
		/// <summary>
		/// Hands back this collection, reset, as its own enumerator, so two loops over the same
		/// instance share one cursor.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{

		        if (mbDatasetLoaded == false)
		        {
		            Load();
		        }
		        ((IEnumerator)this).Reset();
		        return this; //Return myself as the Enumerator which I implement
			
		}


		IQuery IObjectRepository.Filter
		{
			get
			{
				return moQuery;
			}
			// Replacing the query doesn't clear the loaded flag, so it affects the rows only when
			// set before the first successful load.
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
		/// Must precede first access, because Load calls Execute on the stored context.
		/// </summary>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moSecureEntity.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}


		public CSecureEntities()
		{
            moLoadArgument = new CLoadFromDataset();
			moSecureEntity = new CSecureEntity();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

		/// <summary>
		/// Drops any previous table before running the query, so a call without a filter ends with
		/// no rows and the loaded flag false.
		/// </summary>
		private bool Load()
		{
			if (mrsSecureEntities != null)
			{
				mrsSecureEntities = null;
			}

			if (moQuery != null)
			{
				mrsSecureEntities = moPersistCtx.Execute(moQuery);
			}
			if (mrsSecureEntities is System.Data.DataTable)
			{
				mObjCount = mrsSecureEntities.Rows.Count;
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
				else
				{
					return moSecureEntity;
				}
			}
		}

		/// <summary>
		/// Loads row miIndex into the shared item and advances. It sets -1 and returns false once
		/// the next index is past the last row.
		/// </summary>
		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			if ((mrsSecureEntities != null) && (mrsSecureEntities.Rows.Count >= miIndex + 1))
			{
				IPersistData tempVar = moSecureEntity;
				moLoadArgument.Fields = mrsSecureEntities.Rows[miIndex];
				tempVar.Load(moLoadArgument);
				miIndex = miIndex + 1;
			}
			else
			{
				miIndex = -1;
			}

			if (miIndex == -1)
			{
				return false;
			}
			else
			{
				return true;
			}

		}

		/// <summary>
		/// Sets the cursor to row 0, or to -1 when there is no table or it is empty.
		/// </summary>
		void IEnumerator.Reset()
		{

			if (mbDatasetLoaded == false)
			{
				Load();
			}
			miIndex = 0;
			if (mrsSecureEntities != null)
			{
				if (mrsSecureEntities.Rows.Count == 0)
				{
					miIndex = -1;
				}
			}
			else
			{
				miIndex = -1;
			}

		}

		//Methods from IEntityIterator

		int IEntityIterator.Count
		{
			get
			{
				return Count;
			}
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity) moSecureEntity;
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Resets and then steps once, so the first row is current.
		/// </summary>
		void IEntityIterator.Reset()
		{
			((IEnumerator) this).Reset();
			((IEnumerator) this).MoveNext();
		}
        void IEntityIterator.GetNext()
        {
            ((IEnumerator)this).MoveNext();
        }
		/// <summary>
		/// After IEntityIterator.Reset, Skip(2) moves miIndex from 1 to 2 and loads row 2. Counts
		/// below 1 are ignored.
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
