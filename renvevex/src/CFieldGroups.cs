/*
 * Lazily runs a stored query and exposes the rows of the resulting DataTable as field groups, by
 * index, by ID or by iteration. Init and Filter must be set first, because the query runs on the
 * first Count, Exist, Item or enumeration and is not run again after a table is loaded. Each Item
 * call builds a fresh CFieldGroup, while both enumerator styles reload one shared instance for
 * every row, so an object taken during iteration changes as iteration moves on. miIndex holds the
 * next row to load, and -1 means finished.
 */
using System.Data;
using dmsHelper;

namespace renvevex
{
	[System.Reflection.DefaultMember("Item")]
	public class CFieldGroups : IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable, IEntityIterator
	{

		#region Member Variables

		IPersistContext moPersistCtx = null;
		DependencyTypeEnum meDependencyType = 0;
		int mlReferenceID = 0;
		bool mbCacheObject = false;
		dmsHelper.IQuery moQuery = null;
		string msObjectSpaceID = string.Empty;
		
		/// <summary>
		/// The single object that MoveNext reloads and that Current and CurrentItem return.
		/// </summary>
		private IPersistData moFieldGroup = null;
		private CLoadFromDataset moLoadArgument = null;
	
		int mObjCount = 0;
		bool mbDatasetLoaded = false;
		/// <summary>
		/// Index of the next row MoveNext loads; -1 means past the end or no rows.
		/// </summary>
		int miIndex = 0;
		DataTable mrsFieldGroups = null;
	
		#endregion

//'Class constructor
		public CFieldGroups()
		{
			this.moLoadArgument = new CLoadFromDataset();
			this.moFieldGroup = (IPersistData) new CFieldGroup();
			this.mObjCount = 0;
			this.mbDatasetLoaded = false;
			this.miIndex = 0;
		}

		#region Class Method Declarations

		public bool Exist(int piIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			return moddmsHelper.CheckIfObjectExists( piIndexKey, mrsFieldGroups, ErrorModeEnum.IgnoreAndContinue);
		}

		public bool Exist(string psIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			return moddmsHelper.CheckIfObjectExists("FieldGroupID = %0", psIndexKey, mrsFieldGroups, ErrorModeEnum.IgnoreAndContinue);
		}

		public CFieldGroup Item(int piIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			
			//replacement for rst.Absoluteposition

			if (mrsFieldGroups != null)
			{
				// The index is zero-based: index 2 needs at least three rows, and an index out of
				// range or a missing table gives null.
				if (mrsFieldGroups.Rows.Count >= (piIndexKey + 1))
				{
					DataRow oRow = mrsFieldGroups.Rows[piIndexKey];
					CLoadFromDataset oLoadArgument = new CLoadFromDataset();
					IPersistData oFieldGroup = (IPersistData) new CFieldGroup();
					oFieldGroup.PersistContext = this.moPersistCtx;
					oLoadArgument.Cache = this.mbCacheObject;
					oLoadArgument.ObjectSpaceID = msObjectSpaceID;
					oLoadArgument.Fields = oRow;
					oFieldGroup.Load(oLoadArgument);
					return (CFieldGroup) oFieldGroup;
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		public CFieldGroup Item(string psIndexKey)
		{
			if (!this.mbDatasetLoaded)
			{
				this.Load();
			}
			
			
			IPersistData oFieldGroup = null;
			if (mrsFieldGroups !=  null)
			{
				if (mrsFieldGroups.Rows.Count > 0)
				{
					// The key is quoted into a DataTable filter expression and converted to the ID;
					// no match returns null.
					DataRow[] oRow = mrsFieldGroups.Select("FieldGroupID = '" + psIndexKey.Replace("'", "''") + "'");
					if (oRow != null)
					{
						if (oRow.Length > 0)
						{
							CLoadFromDataset oLoadArgument = new CLoadFromDataset();
							oFieldGroup = (IPersistData) new CFieldGroup();
							oFieldGroup.PersistContext = this.moPersistCtx;
							oLoadArgument.Cache = this.mbCacheObject;
							oLoadArgument.ObjectSpaceID = msObjectSpaceID;
							oLoadArgument.Fields = oRow[0];
							oFieldGroup.Load(oLoadArgument);							
						}
					}

				}
			}
			return (CFieldGroup)oFieldGroup;

		}

		#endregion

		#region Class Properties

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
		#endregion


		#region Private/Protected Methods

		private bool Load()
		{
			if (moQuery != null)
			{
				mrsFieldGroups = moPersistCtx.Execute(moQuery);
			}
				
			// With no query set the table stays null, so the collection counts 0 and stays
			// unloaded, and the next access tries to load again.
			if (mrsFieldGroups != null)
			{
				mObjCount = mrsFieldGroups.Rows.Count;
				mbDatasetLoaded = true;
			}
			else
			{
				mbDatasetLoaded = false;
				mObjCount = 0;
			}
			return true;
		}
		#endregion


		#region Enumerator Members

		public System.Collections.IEnumerator GetEnumerator()
		{
			if (mbDatasetLoaded == false)
			{
				//Load the data set if not loaded yet
				Load();
			}
			//Reset the enumerator position
			((System.Collections.IEnumerator) this).Reset();
			// The collection returns itself as the enumerator, so two loops over the same
			// collection share one position.
			return this;
		}

		#endregion

		#region IObjectRepository Interface Implementation

		IQuery IObjectRepository.Filter
		{
			get
			{
				return moQuery;
			}
			set
			{
				// Replacing the filter doesn't clear a table that is already loaded; a new query
				// takes effect only if it is set before the first load.
				if (moQuery != null)
				{
					moQuery = null;
				}
				moQuery = value;
			}
		}

		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			this.moPersistCtx = poPersistContext;
			// The shared enumeration object gets the same context, and the shared load argument
			// gets the cache and object-space values that MoveNext passes with every row.
			this.moFieldGroup.PersistContext = this.moPersistCtx;
			this.meDependencyType = peDependencyType;
			this.mlReferenceID = piReferenceID;
			this.mbCacheObject = pbCacheObject;
			this.msObjectSpaceID = psObjectSpaceID;

			this.moLoadArgument.Cache = this.mbCacheObject;
			this.moLoadArgument.ObjectSpaceID = this.msObjectSpaceID;
		}

		#endregion

		#region IEnumerator interface implementation

		object System.Collections.IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}
				else
				{
					return moFieldGroup;
				}
			}
		}

		bool System.Collections.IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			// Loads row miIndex into the shared object and advances; when no row is left, miIndex
			// becomes -1 and false is returned.
			if (mrsFieldGroups != null && mrsFieldGroups.Rows.Count >= miIndex + 1)
			{
				this.moLoadArgument.Fields = mrsFieldGroups.Rows[miIndex];
				this.moFieldGroup.Load(this.moLoadArgument );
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
			return true;
		}

		void System.Collections.IEnumerator.Reset()
		{
			if (mbDatasetLoaded != true)
			{
				Load();
			}
			
			//reseting index
			if(mrsFieldGroups!= null && mrsFieldGroups.Rows.Count > 0)
			{
				// Setting 0 means the next MoveNext loads the first row.
				miIndex  = 0;
			}
			else
			{
				miIndex  = -1;
			}

		}

		#endregion

		#region IEntityIterator Implementation

		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}

		IEntity IEntityIterator.CurrentItem()
		{
			return (IEntity) moFieldGroup;
		}

		bool IEntityIterator.IsDone()
		{
			if (miIndex ==  - 1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Unlike IEnumerator.Reset, this leaves the first row already loaded, so CurrentItem is
		/// usable at once.
		/// </summary>
		void IEntityIterator.Reset()
		{
			((System.Collections.IEnumerator) this).Reset();
			((System.Collections.IEnumerator) this).MoveNext();
		}

		void IEntityIterator.GetNext()
		{
			((System.Collections.IEnumerator) this).MoveNext();
		}

		void IEntityIterator.Skip(int piSkipCount)
		{
			// Skip counts from the current row. After Reset the current row is 0 and miIndex is 1;
			// Skip(2) sets miIndex to 2, and MoveNext then loads row 2.
			if (piSkipCount > 0 && miIndex != -1)
			{
				miIndex = miIndex + (piSkipCount - 1);
				((System.Collections.IEnumerator) this).MoveNext();
			}
		}
		#endregion
	}
}
