/*
 * Lets callers walk a set of related-document rows, fetched by the query assigned as Filter, as
 * either an enumerator or an entity iterator. The query runs once, on the first access through
 * Count, Exist, Item or enumeration. During iteration one shared CRelatedDocument and one load
 * argument are reloaded from each row, so the object returned by Current or CurrentItem changes as
 * iteration moves. Item, by contrast, builds a separate record on every call. Init must run first,
 * because it passes the context and cache settings to the shared record and load argument.
 */
using System;
using System.Collections;
using System.Data;
using dmsHelper;

namespace renvevex
{
	[System.Reflection.DefaultMember("Item")]
	public class CRelatedDocumentList : IEntityIterator, IEnumerator, IObjectRepository, IEnumerable
	{
		#region "Implemented interface Methods"
			#region "IObjectRepository"

			IQuery IObjectRepository.Filter 
			{
				get{return moQuery;}
				// Assigning a new filter clears the loaded state, so the next access runs the new
				// query.
				set{if (moQuery != null) {moQuery = null;} moQuery = value; mbDatasetLoaded = false;}
			}

			void IObjectRepository.Init(IPersistContext poPersistContext, 
				dmsHelper.DependencyTypeEnum peDependencyType, int piReferenceID, 
				bool pbCacheObject, string psObjectSpaceID)
			{
				moPersistCtx = poPersistContext;
				meDependencyType = peDependencyType;
				mlReferenceID = piReferenceID;
				mbCacheObject = pbCacheObject;
				msObjectSpaceID = psObjectSpaceID;
				// Copied into the shared load argument so that every row loaded during iteration
				// uses these settings.
				moLoadArgument.Cache = mbCacheObject;
				moLoadArgument.ObjectSpaceID = msObjectSpaceID;
				moObj.PersistContext = moPersistCtx;
			}
			#endregion

			#region "IEnumerator"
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
						return(moObj);
					}
				}

			}

			bool IEnumerator.MoveNext()
			{
				// miIndex is the position of the next row to load. Once it is -1 it stays there
				// until Reset.
				if (miIndex == -1)
				{
					return false;
				}

				// With two rows, for example, index 0 loads row 0 and becomes 1, and index 1 loads
				// row 1 and becomes 2. The next call finds 2 < 3, sets -1 and returns false.
				if (mrsList != null && mrsList.Rows.Count >= miIndex+1)
				{	
					IPersistData oPersistData = moObj;
					moLoadArgument.Fields = mrsList.Rows[miIndex];		
					oPersistData.Load(moLoadArgument);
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
				else
				{
					return true;
				}
			}

			void IEnumerator.Reset()
			{
				if (!mbDatasetLoaded)
				{
					Load();
				}

				// A missing or empty dataset starts at -1, so the first MoveNext returns false.
				if (mrsList != null && mrsList.Rows.Count > 0)
				{ 
					miIndex = 0;
				}
				else
				{
					miIndex = -1;
				}
			}
			#endregion
			#region "IEntityIterator"
			int IEntityIterator.Count 
				{
				get{return Count;}
			}

			IEntity IEntityIterator.CurrentItem()
			{
				return (IEntity)moObj;
			}
			
			bool IEntityIterator.IsDone()
			{
				if (miIndex == -1)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			
			/// <summary>
			/// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is usable at
			/// once.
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
				if (piSkipCount>0 && miIndex != -1)
				{
					// miIndex already points one past the current row, so adding the count minus
					// one and moving loads the row that many places on. For example, on row 0
					// (index 1), Skip(2) loads row 2. Counts of zero or less do nothing.
					miIndex = miIndex + piSkipCount - 1;
					((IEnumerator) this).MoveNext();
				}
			}
			#endregion
		#endregion


		#region "Private Variables"
		//Dependencies
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;

		private IQuery moQuery;
		private bool mbCacheObject;
		/// <summary>
		/// A single record reused for every row visited during iteration.
		/// </summary>
		private IPersistData moObj;
		private CLoadFromDataset moLoadArgument;
		
		private int miIndex;
		private DataTable mrsList;
		private int mObjCount;
		private bool mbDatasetLoaded;
		private string msObjectSpaceID = string.Empty;
		#endregion
		
		public CRelatedDocumentList()
		{
			moLoadArgument = new CLoadFromDataset();
			moObj = new CRelatedDocument(); 	

			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
	
		
		// 	Method: Exists
		//  	Check if an object instance with the given key exists within the collection
		//
		public bool Exist(int piIndexKey)
		{	
			if (!mbDatasetLoaded)	{Load(); }
			
			return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsList, ErrorModeEnum.IgnoreAndContinue);
		}
		//  Method: Exists(string)
		//  Check if an object instance with the given key exists within the collection
		//
		public bool Exist(string psIndexKey)
		{
			if (!mbDatasetLoaded)	{Load();	}

			return moddmsHelper.CheckIfObjectExists("DocumentID = %0", psIndexKey, mrsList, ErrorModeEnum.IgnoreAndContinue);
		}
		/// <summary>
		/// Takes a zero-based row position and returns null when no dataset is loaded or the
		/// position is past the end. Each call loads a fresh CRelatedDocument, so the result does
		/// not depend on iteration.
		/// </summary>
		public CRelatedDocument Item(int piIndexKey)
		{
			CRelatedDocument Item;
			DataRow Rs;

			if (!mbDatasetLoaded) {	Load();}
			
			if (mrsList == null)
			{
				return null; //return empty object
			}
			
			if (mrsList.Rows.Count < (piIndexKey+1) ) //recordset index starts at 0
			{
				return null;//return empty object
			}
			else
			{
				Rs = mrsList.Rows[(piIndexKey)];
				
				CLoadFromDataset tmploadArgument = new CLoadFromDataset();
				Item = new CRelatedDocument(); //decleare a new working obect
				
				((IPersistData)Item).PersistContext = moPersistCtx;
				tmploadArgument.Cache = mbCacheObject;
				tmploadArgument.ObjectSpaceID = msObjectSpaceID;
				tmploadArgument.Fields = Rs;
				
				((IPersistData)Item).Load(tmploadArgument);
				return(Item);
			}
		}
		
		public CRelatedDocument Item(string psIndexKey)
		{
			CRelatedDocument Item = null;
			DataRow[] Rs;
			
			if (!mbDatasetLoaded) {Load();}

			if (mrsList != null &&  mrsList.Rows.Count > 0 )
			{
				// The key is inserted into a DataTable.Select filter on DocumentID. The first
				// match is loaded, and null is returned when nothing matches.
				Rs = mrsList.Select("DocumentID = '" + psIndexKey.Replace("'", "''") + "'");

				if (Rs != null && Rs.Length != 0)
				{
					CLoadFromDataset tmploadArgument = new CLoadFromDataset();
					Item = new CRelatedDocument(); //decleare a new working obect
					
					((IPersistData)Item).PersistContext = moPersistCtx;
					tmploadArgument.Cache = mbCacheObject;
					tmploadArgument.ObjectSpaceID = msObjectSpaceID;
					tmploadArgument.Fields = Rs[0];

					((IPersistData)Item).Load(tmploadArgument);
				}
			}
			return Item;
		}
		public int Count
		{

			get
			{
				if (!mbDatasetLoaded)
				{Load();}
				return(mObjCount);
			}
		}
		public IEnumerator GetEnumerator()
		{			
			if (!mbDatasetLoaded)
			{
				Load();
			}
			((IEnumerator)this).Reset();
			// The collection is its own enumerator, so starting a new enumeration resets any one
			// already in progress.
			return this;
		}

		#region "Private Functions"
		private bool Load()
		{
			// Without a filter, mrsList keeps whatever it held before. A null result leaves the
			// collection unloaded, so the next access queries again.
			if (moQuery != null)
			{
				mrsList = moPersistCtx.Execute(moQuery);
			}

			if (mrsList != null)
			{
				mObjCount = mrsList.Rows.Count; 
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
	}
}
