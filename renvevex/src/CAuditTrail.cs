/*
 * Gives lazy, read-only access to audit trail rows returned by a query run through a persist
 * context. Init must come first to supply the context, cache flag and object space, and Filter
 * must be set before any access, because Load runs only that query. Every public member loads the
 * DataTable on first use. Item builds a new CAuditRecord on each call, while enumeration reloads
 * one shared record for every row. The class is its own enumerator, so GetEnumerator restarts the
 * same cursor instead of making an independent one.
 */
using System.Collections.Generic;
using dmsHelper;
using System.Reflection;
using System;
using System.Collections;
using System.Data;

namespace renvevex
{
    [DefaultMember("Item")]
    public class CAuditTrail : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        /// <summary>
        /// The mo persist CTX
        /// </summary>
        private IPersistContext moPersistCtx;
		/// <summary>
		/// The me dependency type
		/// </summary>
		private DependencyTypeEnum meDependencyType;
		/// <summary>
		/// The ml reference ID
		/// </summary>
		private int mlReferenceID;
		/// <summary>
		/// The mb cache object
		/// </summary>
		private bool mbCacheObject;
		/// <summary>
		/// The mo query
		/// </summary>
		private IQuery moQuery;
		/// <summary>
		/// The mo audit record
		/// </summary>
		private IPersistData moAuditRecord;
		/// <summary>
		/// The mo load argument
		/// </summary>
		private CLoadFromDataset moLoadArgument;
		/// <summary>
		/// The m obj count
		/// </summary>
		private int mObjCount;
		/// <summary>
		/// The mb dataset loaded
		/// </summary>
		private bool mbDatasetLoaded;
		/// <summary>
		/// The mi index
		/// </summary>
		private int miIndex;
		/// <summary>
		/// The MRS events
		/// </summary>
		private DataTable mrsEvents;

		#region IObjectList functions
		/// <summary>
		/// Existses the specified pi index key.
		/// </summary>
		/// <param name="piIndexKey">The pi index key.</param>
		/// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
        public bool Exist(int piIndexKey)
        {
            // Load runs only while no table is held. Without a filter it leaves the table null, so
            // each later call queries again.
            if (!mbDatasetLoaded)
            {
                Load();
            }

            // Real check
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsEvents, ErrorModeEnum.IgnoreAndContinue);
        }

		/// <summary>
		/// Determines whether [contains] [the specified ps index key].
		/// </summary>
		/// <param name="psIndexKey">Key of the ps index.</param>
		/// <returns>
		/// 	<c>true</c> if [contains] [the specified ps index key]; otherwise, <c>false</c>.
		/// </returns>
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            // Real check
            return moddmsHelper.CheckIfObjectExists("AuditTrailID = %0", psIndexKey, mrsEvents, ErrorModeEnum.IgnoreAndContinue);
        }
		/// <summary>
		/// Gets the <see cref="IPersistData"/> at the specified pi index key.
		/// </summary>
		/// <value></value>
		/// <returns><see cref="IPersistData"/></returns>
        public CAuditRecord Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            if (mrsEvents == null) return null;
            // piIndexKey is a zero-based row position: with 3 rows, index 2 loads the last row and
            // index 3 returns null.
            if (mrsEvents.Rows.Count < (piIndexKey + 1)) return null;
           
                var targetRow = mrsEvents.Rows[piIndexKey];

                // A new load argument and record are made for each call. Returned records are
                // therefore independent of each other and of the record the enumerator reuses.
                var oLoadArgument = new CLoadFromDataset { Cache = mbCacheObject, ObjectSpaceID = msObjectSpaceID, Fields = targetRow };
                IPersistData oNote = new CAuditRecord();
                oNote.PersistContext = moPersistCtx;
                oNote.Load(oLoadArgument);
                return (CAuditRecord)(oNote);
            
        }

		/// <summary>
		/// Gets the <see cref="IPersistData"/> at the specified ps index key.
		/// </summary>
		/// <value></value>
		/// <returns><see cref="IPersistData"/></returns>
        public CAuditRecord Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            IPersistData oNote = null;
            if (mrsEvents != null && mrsEvents.Rows.Count > 0)
            {
                // The key is quoted into a DataTable filter and converted to the type of
                // AuditTrailID text. Only the first matching row is loaded, and no match returns
                // null.
                var targetRow = mrsEvents.Select("AuditTrailID = '" + psIndexKey.Replace("'", "''") + "'");
                if (targetRow != null && targetRow.Length > 0)
                {
                    var oLoadArgument = new CLoadFromDataset { Cache = mbCacheObject, ObjectSpaceID = msObjectSpaceID, Fields = targetRow[0] };
                    oNote = new CAuditRecord();
                    oNote.PersistContext = moPersistCtx;
                    oNote.Load(oLoadArgument);
                }
            }
            return (CAuditRecord)(oNote);
        }

		#endregion
		
		#region IObjectRepository Members
		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		/// <value>The filter.</value>
		IQuery IObjectRepository.Filter
		{
			get
			{
				return moQuery;
			}
			set
			{
				// Replacing the filter does not reset mbDatasetLoaded, so a table already loaded
				// stays in use.
				if (this.moQuery != null)
					this.moQuery = null;
				this.moQuery = value;
			}
		}

		/// <summary>
		/// Inits the specified p_o persist context.
		/// </summary>
		/// <param name="poPersistContext">The po persist context.</param>
		/// <param name="peDependencyType">Type of the pe dependency.</param>
		/// <param name="piReferenceID">The pi reference ID.</param>
		/// <param name="pbCacheObject">if set to <c>true</c> [pb cache object].</param>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			// The constructor creates moAuditRecord and moLoadArgument, so they exist when Init
			// gives them the context, cache flag and object space that enumeration uses.
			moAuditRecord.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;
		}

		#endregion

        private string msObjectSpaceID = string.Empty;
		#region IEnumerator Members

		/// <summary>
		/// Initializes a new instance of the <see cref="CAuditTrail"/> class.
		/// </summary>
		public CAuditTrail()
		{
			moLoadArgument = new CLoadFromDataset();
			moAuditRecord = new CAuditRecord();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}
		/// <summary>
		/// Loads this instance.
		/// </summary>
		/// <returns></returns>
        private bool Load()
        {
            // unload prev data
            if (mrsEvents != null)
            {
                mrsEvents = null;
            }
            // load the query
            if (moQuery != null)
            {
                // mrsEvents stays null when no filter has been set.
                mrsEvents = moPersistCtx.Execute(moQuery);
            }
            if (mrsEvents != null)
            {
                // mObjCount mirrors the row count, so Count needs no further query.
                mObjCount = mrsEvents.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

		/// <summary>
		/// Gets the element in the collection at the current position of the enumerator.
		/// </summary>
		/// <value></value>
		/// <returns>The element in the collection at the current position of the enumerator.</returns>
		object IEnumerator.Current
		{
			get
			{
				// -1 marks a cursor that is exhausted or had no rows.
				if (miIndex == -1)
				{
					return null;
				}
				// The same record instance is returned for every row, and each MoveNext overwrites
				// its fields. Callers that keep a reference will see later rows.
				return (moAuditRecord);
			}
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
		bool IEnumerator.MoveNext()
		{
			if (miIndex == -1)
			{
				return false;
			}
			// miIndex is the zero-based row to load next and is advanced after loading. With 2
			// rows and a cursor at 0, the first two calls load rows 0 and 1, and the third sets -1
			// and returns false.
			if (mrsEvents != null && mrsEvents.Rows.Count >= (miIndex + 1))
			{
				IPersistData poAuditRecord = moAuditRecord;
				moLoadArgument.Fields = mrsEvents.Rows[miIndex];
				poAuditRecord.Load(moLoadArgument);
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

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		void IEnumerator.Reset()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}
			if (mrsEvents != null && mrsEvents.Rows.Count > 0)
			{
				// Index 0 means the next MoveNext loads the first row. A missing or empty table
				// marks the cursor done at once.
				miIndex = 0;
			}
			else
			{
				miIndex = -1;
			}
		}

		#endregion

		#region IEntityIterator Members

		/// <summary>
		/// Return current count off object
		/// </summary>
		/// <value></value>
		int IEntityIterator.Count
		{
			get
			{
				return this.Count;
			}
		}

		/// <summary>
		/// Return current object in the list
		/// </summary>
		/// <returns></returns>
		IEntity IEntityIterator.CurrentItem()
		{
			// The result is only meaningful after a MoveNext that returned true.
			return ((IEntity)(moAuditRecord));
		}

		/// <summary>
		/// Determines whether this instance is done.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance is done; otherwise, <c>false</c>.
		/// </returns>
		bool IEntityIterator.IsDone()
		{
			if (miIndex == -1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reset iterator
		/// </summary>
		void IEntityIterator.Reset()
		{
			((IEnumerator)(this)).Reset();
			((IEnumerator)(this)).MoveNext();
		}

		/// <summary>
		/// Move to to next item
		/// </summary>
		void IEntityIterator.GetNext()
		{
			((IEnumerator)(this)).MoveNext();
		}

		/// <summary>
		/// Skip a number of records
		/// </summary>
		/// <param name="piSkipCount"></param>
		void IEntityIterator.Skip(int piSkipCount)
		{
			if (piSkipCount > 0 && miIndex != -1)
			{
				// This moves past piSkipCount - 1 rows and then loads the next one. From a cursor
				// at 2, Skip(3) sets 4, MoveNext loads row 4, and the cursor ends at 5. Skip(1) is
				// the same as GetNext, and zero or a negative count does nothing.
				miIndex += piSkipCount - 1;
				((IEnumerator)(this)).MoveNext();
			}
		}

		#endregion

		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>The count.</value>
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

		#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that can iterate through a collection.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Collections.IEnumerator"></see> that can be used to iterate through the collection.
		/// </returns>
		public IEnumerator GetEnumerator()
		{
			if (!mbDatasetLoaded)
			{
				Load();
			}

			((IEnumerator) this).Reset();
			// The method returns this instance, so two enumerations of the same CAuditTrail share
			// and reset one cursor.
			return this;
		}

		#endregion
	}
}
