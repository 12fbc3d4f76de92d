/*
 * Wraps the result of a job query as a lazily loaded list of CJob objects. Init supplies the
 * persistence context and the cache and object space settings, and Filter supplies the query. The
 * first call to Count, Exist, Item, GetEnumerator or Reset runs that query through Load. Indexed
 * and keyed Item calls each build their own CJob, whereas enumeration reloads one shared CJob from
 * each row in turn.
 */
using dmsHelper;
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace renvevex
{

    /// <summary>
    /// Enumeration state lives on the object itself and GetEnumerator returns this, so nested or
    /// parallel loops over one instance move the same cursor.
    /// </summary>
    [DefaultMember("Item")]
    public class CJobQueue : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        // object repository interface

        #region "Class data members"

        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID = 0;
        private string msObjectSpaceID = string.Empty;

        private bool mbCacheObject = false;

        private IQuery moQuery = null;
        /// <summary>
        /// This is the one CJob that every enumeration step reloads, so holding on to Current past
        /// the next step does not keep the earlier row.
        /// </summary>
        private IPersistData moJob = new CJob();
        private CLoadFromDataset moLoadArgument = new CLoadFromDataset();   // facilitator for load and save

        private int mObjCount = 0;
        /// <summary>
        /// Stays false if the query yielded no table, which makes each later access call Load
        /// again.
        /// </summary>
        private bool mbDatasetLoaded = false;
        /// <summary>
        /// Index of the row the next MoveNext loads; -1 marks the end, and Reset puts it at 0
        /// before a walk.
        /// </summary>
        private int miIndex = 0;

        #endregion

        #region "Data structures members"

        private DataTable mrsJobQueue = null;

        #endregion



        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded) { Load(); }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsJobQueue, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded) { Load(); }
            // The key and the %0 template are passed separately to the helper, with the
            // IgnoreAndContinue error mode.
            return moddmsHelper.CheckIfObjectExists("JobQueueID = %0", psIndexKey, mrsJobQueue, ErrorModeEnum.IgnoreAndContinue);
        }

        public CJob Item(int piIndexKey)
        {
            CLoadFromDataset loLoadArgument = null;
            IPersistData obj = null;
            DataRow ldrRow;

            if (!mbDatasetLoaded) { Load(); }

            if (mrsJobQueue == null)
            {
                return null;
            }

            // The index is zero-based, so Item(0) on an empty table and Item(5) on a five-row
            // table both return null.
            if (mrsJobQueue.Rows.Count < piIndexKey + 1)
            {
                return null;
            }
            ldrRow = mrsJobQueue.Rows[piIndexKey];
            loLoadArgument = new CLoadFromDataset();
            obj = new CJob();
            obj.PersistContext = moPersistCtx;
            loLoadArgument.Cache = mbCacheObject;
            loLoadArgument.ObjectSpaceID = msObjectSpaceID;
            loLoadArgument.Fields = ldrRow;
            obj.Load(loLoadArgument);
            return (CJob)obj;
        }


        public CJob Item(string psIndexKey)
        {
            DataRow[] ldrRow;
            CLoadFromDataset loLoadArgument = null;
            IPersistData obj = null;

            if (!mbDatasetLoaded) { Load(); }

            // The key goes into the filter text as a quoted literal. The first matching row is
            // loaded, and null comes back for an empty table or no match.
            if (mrsJobQueue != null) { if (mrsJobQueue.Rows.Count > 0) { ldrRow = mrsJobQueue.Select("JobQueueID = '" + psIndexKey.Replace("'", "''") + "'"); if (ldrRow != null) { if (ldrRow.Length > 0) { loLoadArgument = new CLoadFromDataset(); obj = new CJob(); obj.PersistContext = moPersistCtx; loLoadArgument.Cache = mbCacheObject; loLoadArgument.ObjectSpaceID = msObjectSpaceID; loLoadArgument.Fields = ldrRow[0]; obj.Load(loLoadArgument); } } } }
            return (CJob)obj;
        }

        public int Count
        {
            get
            {
                if (!mbDatasetLoaded) { Load(); }
                return mObjCount;
            }
        }
        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded) { Load(); }
            ((IEnumerator)this).Reset();
            return this;
        }
        private bool Load()
        {
            // Requires Init to have set moPersistCtx; without a filter no query runs, and the
            // existing table, if any, is counted.
            if (moQuery != null) { mrsJobQueue = moPersistCtx.Execute(moQuery); }
            if (mrsJobQueue != null)
            {
                mObjCount = mrsJobQueue.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

        IQuery IObjectRepository.Filter
        {
            set
            {
                // A new filter does not reset mbDatasetLoaded, so it must be set before anything
                // triggers the first load.
                if (moQuery != null) { moQuery = null; }
                moQuery = value;
            }
            get
            {
                return moQuery;
            }
        }





        void IObjectRepository.Init(IPersistContext poPersistContext,
                         DependencyTypeEnum peDependencyType,
                         int piReferenceID,
                         bool pbCacheObject,
                         string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moJob.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            // Copied into the shared argument now, since MoveNext only swaps in each row's fields.
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }





        // enumerator interface
        object IEnumerator.Current
        {
            get
            {
                if (miIndex == -1)
                {
                    return null;
                }
                return moJob;
            }
        }

        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            // After loading row miIndex the index moves on, so it always names the next row; once
            // it would pass the last row it becomes -1 and stays there until Reset.
            if ((mrsJobQueue != null) && (mrsJobQueue.Rows.Count >= miIndex + 1))
            {
                IPersistData loJob = moJob;
                moLoadArgument.Fields = mrsJobQueue.Rows[miIndex];
                loJob.Load(moLoadArgument);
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
            // Starts at 0 only when rows exist; otherwise -1 makes the first MoveNext return
            // false.
            miIndex = ((mrsJobQueue != null) && (mrsJobQueue.Rows.Count > 0)) ? 0 : -1;
        }

        // IEntityIterator interface

        int IEntityIterator.Count
        {
            get
            {
                return Count;
            }
        }
        IEntity IEntityIterator.CurrentItem()
        {
            // Returns the shared CJob whatever the cursor state, unlike IEnumerator.Current, which
            // gives null at -1.
            return (IEntity)moJob;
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
        /// Positions on the first row as well, so CurrentItem and IsDone are meaningful straight
        /// after the call.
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
            if ((piSkipCount > 0) && (miIndex != -1))
            {
                // Because miIndex is one past the current row, adding piSkipCount - 1 and moving
                // once loads the row piSkipCount ahead. Skip(1) is the same as GetNext, and counts
                // below 1 change nothing.
                miIndex = miIndex + (piSkipCount - 1);
                ((IEnumerator)this).MoveNext();
            }
        }
    }
}
