/*
 * Lazily runs a filter query into a DataTable of schedule rows and exposes it as a keyed list, a
 * count and a forward-only cursor. Item returns a new CSchedule on each call. The enumerator and
 * IEntityIterator members instead reload one shared CSchedule from each row in turn, so an object
 * kept from an earlier step shows later row values. Init must supply the persist context, and
 * Filter the query, before first access, because Load runs on first use and only when a query is
 * set.
 */
using dmsHelper;
using System.Collections;

namespace renvevex
{
	/// <summary>
	/// Makes Item the default member for late-bound callers.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public class CSchedules: IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
	{
		private IPersistContext moPersistCtx;
		private DependencyTypeEnum meDependencyType;
		private int mlReferenceID;
		private bool mbCacheObject;
		private System.Data.DataTable mrsSchedule;
		private IQuery moQuery;
		/// <summary>
		/// Single CSchedule reused by the enumerator; each step reloads it from the next row.
		/// </summary>
		private IPersistData moSchedule;
		private CLoadFromDataset moLoadArgument;
		private string msObjectSpaceID = string.Empty;

		// Define local variables.
        private int mObjCount;
        private bool mbDatasetLoaded;
        /// <summary>
        /// Zero-based index of the next row MoveNext will load. A value of -1 means the cursor is
        /// finished or the table is empty.
        /// </summary>
        private int miIndex;

        /// <summary>
        /// Each Exist overload loads the table on first use, then asks the helper for a match,
        /// ignoring errors rather than raising them.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            //Check to see if the Dataset is loaded.
            //If it has not been loaded then call the load method
            if (mbDatasetLoaded == false)
            {
                this.Load();
            }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsSchedule, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            //Check to see if the Dataset is loaded.
            //If it has not been loaded then call the load method
            if (mbDatasetLoaded == false)
            {
                this.Load();
            }
            return moddmsHelper.CheckIfObjectExists("ScheduleID = %0", psIndexKey, mrsSchedule, ErrorModeEnum.IgnoreAndContinue);
        }

        public CSchedule Item(int piIndexKey)
        {

            CSchedule moObject;
            moObject = (CSchedule)ItemObject(piIndexKey);

            return moObject;
        }

        /// <param name="psIndexKey">Takes in the Primary key of the object on which the operations are to be performed.</param>
        public CSchedule Item(string psIndexKey)
        {
            CSchedule moObject;
            moObject = (CSchedule)ItemObject(psIndexKey);

            return moObject;

        }


        /// <param name="piIndexKey">Takes in the Primary key of the object on which the operations are to be performed.</param>
        private IPersistData ItemObject(int piIndexKey)
        {
            // Treats piIndexKey as a zero-based row position. For example, with 3 rows, index 2
            // returns the last row and index 3 returns null.
            if (mbDatasetLoaded == false)
            {
                this.Load();
            }
            if (mrsSchedule == null)
            {
                return null;
            }

            if (mrsSchedule.Rows.Count < piIndexKey + 1)
            {
                return null;
            }

            System.Data.DataRow loRow = mrsSchedule.Rows[piIndexKey];
            CLoadFromDataset loLoadArgument = new CLoadFromDataset();
            // A fresh object is created per call, so results of Item don't change when the
            // collection is enumerated.
            IPersistData moObject = new CSchedule();
            moObject.PersistContext = moPersistCtx;
            loLoadArgument.Cache = mbCacheObject;
            loLoadArgument.ObjectSpaceID = msObjectSpaceID;
            loLoadArgument.Fields = loRow;
            moObject.Load(loLoadArgument);

            return moObject;

        }

        /// <param name="psIndexKey">Takes in the Primary key of the object on which the operations are to be performed.</param>
        private IPersistData ItemObject(string psIndexKey)
        {

            if (mbDatasetLoaded == false)
            {
                this.Load();
            }



            IPersistData obj = null;
            if (mrsSchedule != null)
            {
                if (mrsSchedule.Rows.Count > 0)
                {
                    // Matches on ScheduleID by quoting the key into the filter expression; the
                    // first matching row is used.
                    System.Data.DataRow[] filteredRows = mrsSchedule.Select("ScheduleID = '" + psIndexKey.Replace("'", "''") + "'");

                    if ((filteredRows != null) && (filteredRows.Length > 0))
                    {

                        CLoadFromDataset loLoadArgument = new CLoadFromDataset();
                        obj = new CSchedule();

                        obj.PersistContext = moPersistCtx;

                        loLoadArgument.Cache = mbCacheObject;
                        loLoadArgument.ObjectSpaceID = msObjectSpaceID;
                        loLoadArgument.Fields = filteredRows[0];
                        obj.Load(loLoadArgument);
                    }
                }
            }

            return obj;

        }


		/// <summary>
		/// Loads on first use. The count stays 0 while no filter query has produced a table.
		/// </summary>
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
        /// Returns the collection itself as the enumerator after Reset, so only one enumeration can
        /// be active at a time.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
		{

		        if (mbDatasetLoaded == false)
		        {
		            this.Load();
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
			// Replacing the query doesn't clear the loaded flag, so a new filter changes the rows
			// only when set before the first successful load.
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
		/// Passes the context to the shared item and the cache and object-space settings to the
		/// reused load argument. It must run before anything triggers Load.
		/// </summary>
		void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
		{
			moPersistCtx = poPersistContext;
			moSchedule.PersistContext = moPersistCtx;
			meDependencyType = peDependencyType;
			mlReferenceID = piReferenceID;
			mbCacheObject = pbCacheObject;
			msObjectSpaceID = psObjectSpaceID;
			moLoadArgument.Cache = mbCacheObject;
			moLoadArgument.ObjectSpaceID = msObjectSpaceID;

		}


		public CSchedules()
		{
			moLoadArgument = new CLoadFromDataset() ;
			moSchedule = new CSchedule();
			mObjCount = 0;
			mbDatasetLoaded = false;
			miIndex = 0;
		}

        /// <summary>
        /// Leaves the table untouched when no query is set, so without a filter nothing loads and
        /// every later access tries again.
        /// </summary>
        private bool Load()
        {
            if (moQuery != null)
            {
                mrsSchedule = moPersistCtx.Execute(moQuery);
            }
            if (mrsSchedule is System.Data.DataTable)
            {
                mObjCount = mrsSchedule.Rows.Count;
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
                    return moSchedule;
                }
            }
        }

        /// <summary>
        /// Loads row miIndex into the shared item, then advances. It returns true for each row
        /// loaded, so on a two-row table it returns true, true, then false and sets -1.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            if ((mrsSchedule != null) && (mrsSchedule.Rows.Count >= miIndex + 1))
            {
                IPersistData tempVar = moSchedule;
                moLoadArgument.Fields = mrsSchedule.Rows[miIndex];
                tempVar.Load(moLoadArgument);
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

        /// <summary>
        /// Sets the cursor to row 0, or straight to -1 when there is no table or the table has no
        /// rows.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            miIndex = 0;
            if (mrsSchedule != null)
            {
                if (mrsSchedule.Rows.Count == 0)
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
                return this.Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moSchedule;
        }

        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Also steps once, so CurrentItem is the first row right after the call, unlike
        /// IEnumerator.Reset.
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

        /// <summary>
        /// Moves piSkipCount rows past the current one. After IEntityIterator.Reset, miIndex is 1
        /// with row 0 current; Skip(3) then sets it to 3 and loads row 3. Counts of 0 or less do
        /// nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex = miIndex + (piSkipCount - 1);
                ((IEnumerator)this).MoveNext();
            }
        }


    }
}
