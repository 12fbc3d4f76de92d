/*
 * Presents the rows returned by a query as job metadata objects, and fetches the table only on
 * first use. Init must run first to supply the persistence context and the cache and object space
 * settings. Load then executes the Filter query the first time Count, Exist, Item, GetEnumerator
 * or Reset needs the rows. Item builds a new CJobMetadata for each call, while both enumeration
 * interfaces walk the table with one shared CJobMetadata that is reloaded from each row in turn.
 */
using dmsHelper;
using System;
using System.Collections;
using System.Data;
using System.Reflection;

namespace renvevex
{

    /// <summary>
    /// GetEnumerator hands back this instance, so IEnumerable and IEntityIterator share one cursor
    /// and only one walk over the rows can be in progress at a time.
    /// </summary>
    [DefaultMember("Item")]
    public class CJobMetadataItems : IEntityIterator, IObjectRepository, IEnumerator, IEnumerable
    {
        // object repository interface

        #region "Class data members"

        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int miReferenceID = 0;
        private string msObjectSpaceID = string.Empty;

        private bool mbCacheObject = false;

        private IQuery moQuery = null;
        /// <summary>
        /// A single object is reused for every enumeration step, and Current and CurrentItem return
        /// it, so a reference kept from an earlier step shows the fields of the latest row.
        /// </summary>
        private IPersistData moJobMetadata = new CJobMetadata();
        /// <summary>
        /// MoveNext replaces only Fields on each step, while Cache and ObjectSpaceID are set once,
        /// in Init.
        /// </summary>
        private CLoadFromDataset moLoadArgument = new CLoadFromDataset();   // facilitator for load and save

        private int miObjCount = 0;
        /// <summary>
        /// True only once the query has produced a table; while it is false, every access runs Load
        /// again.
        /// </summary>
        private bool mbDatasetLoaded = false;
        /// <summary>
        /// Position of the next row MoveNext will load, or -1 when there are no more rows; Reset
        /// sets it to 0.
        /// </summary>
        private int miIndex = 0;

        #endregion

        #region "Data structures members"

        private DataTable mrsJobMetadata = null;

        #endregion

        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded) { Load(); }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsJobMetadata, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded) { Load(); }
            return moddmsHelper.CheckIfObjectExists("JobMetadataID = %0", psIndexKey, mrsJobMetadata, ErrorModeEnum.IgnoreAndContinue);
        }

        public CJobMetadata Item(int piIndexKey)
        {
            CLoadFromDataset loLoadArgument = null;
            IPersistData obj = null;
            DataRow ldrRow;

            if (!mbDatasetLoaded) { Load(); }

            if (mrsJobMetadata == null)
            {
                return null;
            }

            // Positions are zero-based: with 3 rows, index 2 passes (3 < 3 is false) and index 3
            // returns null (3 < 4).
            if (mrsJobMetadata.Rows.Count < piIndexKey + 1)
            {
                return null;
            }
            ldrRow = mrsJobMetadata.Rows[piIndexKey];
            loLoadArgument = new CLoadFromDataset();
            obj = new CJobMetadata();
            obj.PersistContext = moPersistCtx;
            loLoadArgument.Cache = mbCacheObject;
            loLoadArgument.ObjectSpaceID = msObjectSpaceID;
            loLoadArgument.Fields = ldrRow;
            obj.Load(loLoadArgument);
            return (CJobMetadata)obj;
        }


        public CJobMetadata Item(string psIndexKey)
        {
            DataRow[] ldrRow;
            CLoadFromDataset loLoadArgument = null;
            IPersistData obj = null;

            if (!mbDatasetLoaded) { Load(); }

            // The key is quoted into a DataTable filter expression and converted to the type of
            // JobMetadataID, so "42" matches 42. Only the first matching row is
            // loaded, and an empty table or no match leaves obj null, so null is returned.
            if (mrsJobMetadata != null) { if (mrsJobMetadata.Rows.Count > 0) { ldrRow = mrsJobMetadata.Select("JobMetadataID = '" + psIndexKey.Replace("'", "''") + "'"); if (ldrRow != null) { if (ldrRow.Length > 0) { loLoadArgument = new CLoadFromDataset(); obj = new CJobMetadata(); obj.PersistContext = moPersistCtx; loLoadArgument.Cache = mbCacheObject; loLoadArgument.ObjectSpaceID = msObjectSpaceID; loLoadArgument.Fields = ldrRow[0]; obj.Load(loLoadArgument); } } } }
            return (CJobMetadata)obj;
        }

        public int Count
        {
            get
            {
                if (!mbDatasetLoaded) { Load(); }
                return miObjCount;
            }
        }
        private bool Load()
        {
            // Uses the context set by Init; with no filter set, the table is left as it was, and
            // mbDatasetLoaded stays false while it is null.
            if (moQuery != null) { mrsJobMetadata = moPersistCtx.Execute(moQuery); }

            if (mrsJobMetadata != null)
            {
                miObjCount = mrsJobMetadata.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                miObjCount = 0;
            }
            return true;
        }


        IQuery IObjectRepository.Filter
        {
            set
            {
                // Assigning a filter does not clear mbDatasetLoaded, so a filter only takes effect
                // if it is set before the rows are first loaded.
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
            moJobMetadata.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            miReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            // Stored in the shared load argument because MoveNext reuses it without setting these
            // values again.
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
                return moJobMetadata;
            }
        }

        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            // Loads row miIndex, then advances. With 2 rows, after Reset the first call loads row
            // 0 (index 1), the second loads row 1 (index 2), and the third needs 3 rows but finds
            // 2, so it sets -1 and returns false.
            if ((mrsJobMetadata != null) && (mrsJobMetadata.Rows.Count >= miIndex + 1))
            {
                IPersistData loJobMetadata = moJobMetadata;
                moLoadArgument.Fields = mrsJobMetadata.Rows[miIndex];
                loJobMetadata.Load(moLoadArgument);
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
            // A missing or empty table goes straight to -1, so the first MoveNext returns false.
            miIndex = ((mrsJobMetadata != null) && (mrsJobMetadata.Rows.Count > 0)) ? 0 : -1;
        }

        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded) { Load(); }
            ((IEnumerator)this).Reset();
            return this;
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
            return (IEntity)moJobMetadata;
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
        /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem holds it right
        /// away when rows exist.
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
                // miIndex already points one past the current row, so adding piSkipCount - 1
                // before moving lands piSkipCount rows ahead: with row 0 current (index 1),
                // Skip(3) sets index 3 and loads row 3.
                miIndex = miIndex + (piSkipCount - 1);
                ((IEnumerator)this).MoveNext();
            }
        }
    }
}
