/*
 * Reads a set of tblSpecialGroups rows through the query assigned as the repository filter, and
 * exposes them by position, by ID, by count and through two iteration styles. Init must come first
 * so the persist context, cache flag and object space ID are in place. The first access that needs
 * data runs the query and keeps the table. Item builds a fresh CSpecialGroup per call, while
 * enumeration reloads one shared CSpecialGroup from each row in turn, so anything read from
 * Current changes after every MoveNext. The iterator position is a zero-based row index, with -1
 * meaning finished or empty.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
	/// <summary>Object that represents a collection of special groups in the database.</summary>
	[DefaultMemberAttribute("Item")]
	public class CSpecialGroups:
		IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		#region member variables

		/// <summary>Stores the query string stating how the dataset was gotten.</summary>
		private IQuery moQuery;

		/// <summary>The special group class this collection resembles.</summary>
		private IPersistData moSG;

		/// <summary>Connectivity with the DBMS.</summary>
		private IPersistContext moPersistCtx;

		/// <summary>Used for loading arguments with dataset gotten from a query.</summary>
		private CLoadFromDataset moLoadArgument;

		/// <summary>Variable to determine if the class caches its information in the SessionContext object.</summary>
		private bool mbCacheObject;

		/// <summary>Determines if the class is part of another collection.</summary>
		private DependencyTypeEnum meDependencyType;

		/// <summary>The primary key for the class.</summary>
		private int mlReferenceID;
		
		/// <summary>Actual count of the object collections.</summary>
		private int mObjCount;
		
		/// <summary>Determines if the dataset has been loaded.</summary>
		private bool mbDatasetLoaded;

		/// <summary>The index of the current item for the enumerator.</summary>
		private int miIndex;

		/// <summary>Dataset containing the data of all the special groups.</summary>
		private DataTable mrsSG;

		/// <summary>The object ID of the space that this class will be part of.</summary>
		private string msObjectSpaceID = String.Empty;
		#endregion

		#region constructor
		/// <summary>Instantiates a new instance of the <c>CSpecialGroups</c> class with the count at zero and the data set not yet loaded.</summary>
		public CSpecialGroups()
		{
			moLoadArgument = new CLoadFromDataset();
			moSG = new CSpecialGroup();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
		#endregion

		#region Properties

		/// <summary>Determines if the collection contains the object with the specified index key.</summary>
		/// <param name="piIndexKey">The primary key of the object to look for.</param>
		/// <returns>
		///   <c>True</c> if found, <c>False</c> if not.</returns>
		public bool Exist(int piIndexKey)
		{
			if (!(mbDatasetLoaded))
			{
				Load();
			}
			// Loads on first use, then has the helper search the cached table with errors ignored.
			return (moddmsHelper.CheckIfObjectExists(piIndexKey, mrsSG, ErrorModeEnum.IgnoreAndContinue));
		}

		/// <summary>Determines if the collection contains the object with the specified index key.</summary>
		/// <param name="psIndexKey">The ID of the special group to look for.</param>
		/// <returns>
		///   <c>True</c> if found, <c>False</c> if not.</returns>
		public bool Exist(string psIndexKey)
		{
			if ((!(mbDatasetLoaded)))
			{
				Load();
			}
			return (moddmsHelper.CheckIfObjectExists("SpecialGroupID = %0", psIndexKey, mrsSG, ErrorModeEnum.IgnoreAndContinue));
		}

		/// <summary>Get the item that is located on the piIndexKey position in the collection.</summary>
		/// <param name="piIndexKey">Position of the special group we are looking for.</param>
		/// <returns>The instance of the object that is/was created.</returns>
		public CSpecialGroup Item(int piIndexKey)
		{
			IPersistData lozSG = null;

			if (!(mbDatasetLoaded))
			{
				Load();
			}

			if (!(mrsSG == null))
			{
				// The key is a zero-based row position, not an ID: index 2 needs at least three
				// rows, and an index past the end returns null.
				if (mrsSG.Rows.Count >= (piIndexKey + 1))
				{
					DataRow loDRow = mrsSG.Rows[piIndexKey];
					CLoadFromDataset lozArgs = new CLoadFromDataset();
					
					// Each call makes a new group bound to this collection's persist context, so
					// it can be changed and updated apart from the enumerator's shared object.
					lozSG = new CSpecialGroup();
					lozSG.PersistContext = moPersistCtx;
					lozArgs.Cache = mbCacheObject;
					lozArgs.ObjectSpaceID = msObjectSpaceID;
					lozArgs.Fields = loDRow;
					lozSG.Load(lozArgs);
				}
			}
			return ((CSpecialGroup)lozSG);
		}

		/// <summary>Get the item with the given special group ID.</summary>
		/// <param name="psIndexKey">ID of the special group we are looking for.</param>
		/// <returns>The instance of the object that is/was created.</returns>
		public CSpecialGroup Item(string psIndexKey)
		{
			IPersistData lozSG = null;
			DataRow[] loRows;
			if (!(mbDatasetLoaded))
			{
				Load();
			}

			if (!(mrsSG == null))
			{
				if ((mrsSG.Rows.Count > 0))
				{
					// The ID is quoted into a DataTable.Select filter and converted to the
					// column's type, so "7" matches 7. Only the first matching row is used, and no
					// match returns null.
					loRows = mrsSG.Select(("SpecialGroupID = '" + psIndexKey.Replace("'", "''") + "'"));
					if (loRows != null && loRows.Length > 0)
					{
						CLoadFromDataset lozArgs = new CLoadFromDataset();
						lozSG = new CSpecialGroup();
						lozSG.PersistContext = moPersistCtx;
						lozArgs.Cache = mbCacheObject;
						lozArgs.ObjectSpaceID = msObjectSpaceID;
						lozArgs.Fields = loRows[0];
						lozSG.Load(lozArgs);
					}
				}
			}
			return ((CSpecialGroup)lozSG);
		}

		/// <summary>Gets the number of items in the collection.</summary>
		/// <value>the number of items in a special groups collection</value>
		public int Count
		{
			get
			{
				if (!(mbDatasetLoaded))
				{
					Load();
				}
				// This is the row count captured by the last Load, or 0 while no dataset has
				// loaded.
				return (mObjCount);
			}
		}
		#endregion
  
		#region Methods

		/// <summary>Gets an enumerator to loop in the collection.</summary>
		/// <returns>An instance of this object.</returns>
		public IEnumerator GetEnumerator()
		{
			if (!(mbDatasetLoaded))
			{
				Load();
			}
			((IEnumerator)this).Reset();
			return (this);
		}
		#endregion

		#region Property Interface: IObjectRepository
		
		/// <summary>The filter for the dataset of special groups to be gotten from the query.</summary>
		IQuery IObjectRepository.Filter
		{
			get { return (moQuery); }
			set
			{
				// Setting a new filter after the first load doesn't re-run the query, because
				// mbDatasetLoaded stays true.
				if (!(moQuery == null))
				{
					moQuery = null;
				}
				moQuery = value;
			}
		}
		#endregion		
		#region Method Interface: IObjectRepository

		#region Load routine

		/// <summary>The main load method alternative to constructor.</summary>
		/// <param name="poPersistContext">Connection with the database.</param>
		/// <param name="piReferenceID">The primary key of the collection.</param>
		/// <param name="peDependencyType">Determines if this collection is part of another collection.</param>
		/// <param name="pbCacheObject">Determines if this collection caches its information.</param>
		/// <param name="psObjectSpaceID">The object ID of the space that this class will be part of.</param>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			// The shared enumeration object gets the same context. The cache flag and object space
			// ID are copied into the reusable load argument that MoveNext passes to each row load.
			moSG.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}

		private bool Load()
		{
			// Without a filter no query runs, and on a fresh collection mrsSG stays null, so the
			// loaded flag stays false and every later access tries Load again. Otherwise the count
			// becomes the row count. The result is always true.
			if (moQuery != null)
			{
				mrsSG = moPersistCtx.Execute(moQuery);
			}
			if ((mrsSG != null))
			{
				mObjCount = mrsSG.Rows.Count;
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

		#region Enumerator Interface: IEnumerator
		
		/// <summary>Gets the current item.</summary>
		/// <value>The element in the collection at the current position of the enumerator</value>
		object IEnumerator.Current
		{
			get
			{
				// -1 means finished or empty and gives null; otherwise the shared object holds the
				// row most recently loaded by MoveNext.
				if ((miIndex == -1))
				{
					return (null);
				}
				return (moSG);
			}
		}

		/// <summary>Advances the enumerator to the next item of the collection.</summary>
		/// <returns>
		///    <c>True</c> if the enumerator was successfully advanced to the next
		///     element; <c>false</c> if the enumerator has passed the end of the
		///     collection.</returns>
		/// <remarks>A call to <c>Current</c> method is invalid if the last <c>MoveNext</c> call returns <c>False</c>.</remarks>
		bool IEnumerator.MoveNext()
		{
			IPersistData loItem;

			if (miIndex == -1)
			{
				return false;
			}

			// Loads row miIndex into the shared object and moves the index on. With two rows,
			// Reset sets 0. The first call loads row 0 and returns true, and the second loads row
			// 1. The third finds 2 rows fewer than 3, sets -1 and returns false, as do all later
			// calls.
			if (mrsSG != null && mrsSG.Rows.Count >= miIndex + 1)
			{
				loItem = moSG;
				moLoadArgument.Fields = mrsSG.Rows[miIndex];
				loItem.Load(moLoadArgument);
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

		/// <summary>Sets the enumerator to its initial position, which is before the first element in the collection.</summary>
		void IEnumerator.Reset()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
				// An empty or missing table sets -1, so the next MoveNext returns false at once.
				miIndex = (mrsSG != null) && (mrsSG.Rows.Count > 0) ? 0 : -1;
		}
		#endregion

		#region Method Interface:IEntityIterator
		/// <summary>Gets the number of items in the collection.</summary>
		/// <value>The number of items in the collection.</value>
		int IEntityIterator.Count
		{
			get { return (this.Count); }
		}
		
		/// <summary>Returns the current special group object in the collection.</summary>
		/// <returns>The current IEntity object.</returns>
		IEntity IEntityIterator.CurrentItem()
		{
			// Returns the shared object, which holds whichever row the last Reset, GetNext or Skip
			// loaded.
			return ((IEntity)(this.moSG));
		}
		
		/// <summary>Checks whether the collection is ended.</summary>
		/// <returns>
		///   <c>True</c> if we reach the end of the collection, <c>False</c> if not finished yet.</returns>
		bool IEntityIterator.IsDone()
		{
			if ((this.miIndex == -1))
			{
				return (true);
			}
			return (false);
		}
		
		/// <summary>Resets the collection to the position 0 (first item).</summary>
		void IEntityIterator.Reset()
		{
			((IEnumerator)this).Reset();
			((IEnumerator)this).MoveNext();
		}
		
		/// <summary>Advances to the next item in the collection.</summary>
		void IEntityIterator.GetNext()
		{
			((IEnumerator)this).MoveNext();
		}
		
		/// <summary>Skips a specified number of items in the collection.</summary>
		/// <param name="piSkipCount">The number of items to skip.</param>
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// The current item is row miIndex - 1, so moving the index by piSkipCount - 1 and
				// calling MoveNext lands piSkipCount rows further on. From row 0 (index 1),
				// Skip(3) sets the index to 3 and loads row 3. A count of zero or less does
				// nothing.
				miIndex = (miIndex + (piSkipCount - 1));
				((IEnumerator)this).MoveNext();
			}
		}

		#endregion
		#endregion
	}
}
