/*
 * Holds a lazily loaded list of comments. Init must be called with a persist context and the
 * Filter set before any read. The first call to Count, Exist, Item, GetEnumerator or Reset then
 * runs the query once into a DataTable. Item builds a new CComment from a row on each call, while
 * enumeration reloads the one shared moComment row by row, so a reference kept from an earlier
 * step shows later data. The collection is its own enumerator, so two walks over it at once share
 * one position.
 */
using dmsHelper;
using System;
using System.Collections;
using System.Reflection;
using System.Data;

namespace renvevex
{
    [DefaultMemberAttribute("Item")]
    public class CComments : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		private IQuery moQuery;
		private IPersistData	moComment;
		private CLoadFromDataset moLoadArgument;
		private int mObjCount;
		private bool mbDatasetLoaded;
		/// <summary>
		/// The next row to load, or -1 once the walk has ended or there are no rows. It starts at 0,
		/// as Reset sets it.
		/// </summary>
		private int miIndex;
		private DataTable mrsComments;

		public bool Exist(int piIndexKey)
		{
			if (!(mbDatasetLoaded)) 
			{
				Load();
			}
			return moddmsHelper.CheckIfObjectExists(piIndexKey,mrsComments, ErrorModeEnum.IgnoreAndContinue);
		}
		public bool Exist(string psIndexKey)
		{	
			if (!(mbDatasetLoaded)) 
			{
				Load();
			}
			return	moddmsHelper.CheckIfObjectExists("CommentID = %0",psIndexKey,mrsComments, ErrorModeEnum.IgnoreAndContinue);
		}
		public int Count
		{
			get
			{
				if (!(mbDatasetLoaded)) 
				{
					Load();
				}
				return mObjCount;
			}
		}
		public CComment Item(int piIndexKey)
		{
			IPersistData loComment = null;
			DataRow		 loRow = null;
			CLoadFromDataset loLoadArgument = new CLoadFromDataset();
			
			if (!(mbDatasetLoaded)) 
			{
				Load();
			}
			if (mrsComments == null)
			{
				return null;
			}
			// An index past the last row returns null rather than throwing.
			if (mrsComments.Rows.Count < piIndexKey + 1)
			{
				return null;
			}

			loRow = mrsComments.Rows[piIndexKey];
			loLoadArgument.Cache = mbCacheObject;
			CComment commentObject = new CComment();
			loComment = commentObject; 
			loComment.PersistContext = moPersistCtx;
			loLoadArgument.ObjectSpaceID = msObjectSpaceID;
			loLoadArgument.Fields = loRow;
			loComment.Load(loLoadArgument);
			
			return (CComment)loComment;
		}

		public CComment Item(string psIndexKey)
		{
			DataRow[]	loFoundRow =  null;
			IPersistData loComment = null;
			CLoadFromDataset loLoadArgument = new CLoadFromDataset();
			

			if (!(mbDatasetLoaded)) 
			{
				Load();
			}
			if ((mrsComments != null) && (mrsComments.Rows.Count > 0))
			{
				// The key is quoted into a DataTable.Select filter on CommentID. When no row
				// matches, loComment stays null and null is returned.
				loFoundRow = mrsComments.Select("CommentID = '" + psIndexKey.Replace("'", "''") + "'");
				if (loFoundRow != null)
				{
					if (loFoundRow.Length != 0)
					{
						loLoadArgument.Cache = mbCacheObject;
						loComment = new CComment();
						loComment.PersistContext = moPersistCtx;
						loLoadArgument.ObjectSpaceID = msObjectSpaceID;
						loLoadArgument.Fields = loFoundRow[0];
						loComment.Load(loLoadArgument);
					}
				}
			}
			
			return (CComment)loComment;
		}

		public CComments()
		{
			moLoadArgument = new CLoadFromDataset();
			moComment = new CComment();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

		private string msObjectSpaceID = string.Empty; 
		/// <summary>
		/// Without a Filter nothing is queried. If the table stays null the loaded flag stays
		/// false, so each later read tries Load again and Count reports 0.
		/// </summary>
		private bool Load()
		{
			if (moQuery != null)
			{
				mrsComments = moPersistCtx.Execute(moQuery);
			}
			if (mrsComments != null)
			{
				mObjCount = mrsComments.Rows.Count;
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
			if (!(mbDatasetLoaded)) 
			{
				Load();
			}
			((IEnumerator)this).Reset();

			return (IEnumerator)this;
		}

		IQuery IObjectRepository.Filter
		{
			get
			{
				return moQuery;
			}
			set
			{
				// Setting a new Filter does not clear the loaded flag, so the filter only takes
				// effect if set before the first load.
				if (moQuery != null)
				{
					moQuery = null;
				}
				moQuery = value;
			}
		}

		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject,string psObjectSpaceID) 
		{
			moPersistCtx = poPersistContext;
			moComment.PersistContext = moPersistCtx;
			meDependencyType= peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}

		#region IEnumerator Members

		object IEnumerator.Current
		{
			get
			{
				if (miIndex == -1)
				{
					return null;
				}
				return moComment;
			}
		}

		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			
			if (mrsComments != null)
			{
				// Loads row miIndex into the shared moComment and then advances. E.g. after Reset
				// miIndex is 0, so the first MoveNext loads row 0 and leaves 1.
				if (mrsComments.Rows.Count >= miIndex + 1)
				{
					IPersistData loPersist = moComment;
					moLoadArgument.Fields = mrsComments.Rows[miIndex];
					loPersist.Load(moLoadArgument as IArguments);
					miIndex++;
				}
				else
				{
					miIndex = -1;
				}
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
			if (!(mbDatasetLoaded)) 
			{
				Load();
			}
			if (mrsComments != null)
			{
				if (mrsComments.Rows.Count > 0)
				{
					miIndex = 0;
				}
				else
				{
					miIndex = -1;
				}
			}
			else
			{
				miIndex = -1;
			}
		}

		#endregion

		#region IEntityIterator Members

		int IEntityIterator.Count
		{
			get
			{
				return Count;
			}
		}

		IEntity	IEntityIterator.CurrentItem()
		{
			return (IEntity)moComment;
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
		/// Reset followed by MoveNext leaves the first row current, so CurrentItem is valid right
		/// away and IsDone turns true only after GetNext passes the last row.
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
				// miIndex already points one past the current row, so adding count minus one and
				// moving lands count rows on. E.g. with row 0 current (miIndex 1), Skip(3) sets 3,
				// loads row 3 and leaves 4.
				miIndex = miIndex + (piSkipCount - 1);
				((IEnumerator)this).MoveNext();
			}
		}

		#endregion
	}
}
