/*
 * Read-only collection of audit events backed by a DataTable that is filled lazily from the query
 * given through IObjectRepository.Filter. Init must supply the persist context first, then Filter
 * is set. The first call to Count, Exist, Item, the GetEvent methods, GetEnumerator or Reset then
 * runs the query once. Lookups build a fresh CAuditEvent from the matching row on each call.
 * Enumeration through IEnumerator and IEntityIterator instead reloads one shared CAuditEvent,
 * moEvent, from successive rows, with miIndex as the shared cursor.
 */
using dmsHelper;
using System;
using System.Collections;

namespace renvevex
{
    [System.Reflection.DefaultMember("Item")]
    public class CAuditEventList : IObjectRepository, IEnumerator, IEnumerable, IEntityIterator
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        private string msObjectSpaceID = string.Empty;

        /// <summary>
        /// Single instance reused by enumeration; each MoveNext overwrites its fields, so a
        /// reference kept from an earlier step shows the latest row.
        /// </summary>
        private IPersistData moEvent;
        /// <summary>
        /// Load argument reused for every enumerated row; Init copies the cache flag and object
        /// space ID into it.
        /// </summary>
        private CLoadFromDataset moLoadArgument;
        private int mObjCount;
        private bool mbDatasetLoaded;
        /// <summary>
        /// Index of the next row to load, or -1 once enumeration is finished; Reset, which
        /// GetEnumerator calls, replaces the constructor's 1.
        /// </summary>
        private int miIndex;

        private System.Data.DataTable mrsEvents;

        public CAuditEventList()
        {
            moLoadArgument = new CLoadFromDataset();
            moEvent = new CAuditEvent();
            mObjCount = 0;
            mbDatasetLoaded = false;
            miIndex = 0;

        }

        /// <summary>
        /// Compares against Count, which triggers the load; with 3 rows, keys 0 to 2 give true and
        /// 3 gives false.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            return piIndexKey < Count;
        }

        /// <summary>
        /// Chooses a filter by the form of the key. A number matches EventID. A key such as _EC_12
        /// matches EventCode 12, with the digits placed straight into the filter. Anything else
        /// matches SchemaName. The numeric and name templates carry %0, and the raw key is passed
        /// with them to CheckIfObjectExists in ignore-and-continue error mode.
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }

            string sFilter = string.Empty;
            double dummyOut = 0;
            // Parsing uses the current culture, so what counts as numeric depends on the machine's
            // number settings.
            if (double.TryParse(psIndexKey, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out dummyOut))
            {
                sFilter = "EventID = %0";
            }
            else if (psIndexKey.StartsWith("_EC_"))
            {
                sFilter = "EventCode = " + psIndexKey.Substring(4);
            }
            else
            {

                sFilter = "SchemaName = '%0'";
            }

            return moddmsHelper.CheckIfObjectExists(sFilter, psIndexKey, mrsEvents, ErrorModeEnum.IgnoreAndContinue);


        }

        /// <summary>
        /// Treats the key as a zero-based row position: a value outside 0 to Count-1 throws from
        /// the Rows indexer, and an empty table returns null.
        /// </summary>
        public CAuditEvent Item(int piIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            CAuditEvent poRetObject = null;
            if (mrsEvents.Rows.Count > 0)
            {
                System.Data.DataRow strFields = mrsEvents.Rows[piIndexKey];
                CLoadFromDataset oCLoaddataset = new CLoadFromDataset();
                CAuditEvent oTempAuditEvent = new CAuditEvent();
                ((IPersistData)oTempAuditEvent).PersistContext = moPersistCtx;
                oCLoaddataset.Cache = mbCacheObject;
                oCLoaddataset.ObjectSpaceID = msObjectSpaceID;
                oCLoaddataset.Fields = strFields;
                ((IPersistData)oTempAuditEvent).Load((IArguments)oCLoaddataset);

                poRetObject = oTempAuditEvent;
            }

            return poRetObject;
        }


        /// <summary>
        /// Accepts the same key forms as Exist(string). Single quotes in a schema name are doubled
        /// so DataTable.Select reads them literally; for example, It's becomes 'It''s'. Returns the
        /// event for the first matching row, or null when none match.
        /// </summary>
        public CAuditEvent Item(string psIndexKey)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            CAuditEvent poRetObject = null;
            if (mrsEvents.Rows.Count > 0)
            {
                System.Data.DataRow[] oDataRows = null;

                double dummyOut = 0;
                if (double.TryParse(psIndexKey, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture.NumberFormat, out dummyOut))
                {
                    oDataRows = mrsEvents.Select("EventID = " + psIndexKey);
                }
                else if (psIndexKey.StartsWith("_EC_"))
                {
                    oDataRows = mrsEvents.Select("EventCode = '" + psIndexKey.Substring(4).Replace("'", "''") + "'");
                }
                else
                {
                    oDataRows = mrsEvents.Select("SchemaName = '" + psIndexKey.Replace("'", "''") + "'");
                }
                if (oDataRows.Length > 0)
                {
                    System.Data.DataRow strFields = oDataRows[0];
                    CLoadFromDataset oCLoaddataset = new CLoadFromDataset();
                    CAuditEvent oTempAuditEvent = new CAuditEvent();
                    ((IPersistData)oTempAuditEvent).PersistContext = moPersistCtx;
                    oCLoaddataset.Cache = mbCacheObject;
                    oCLoaddataset.ObjectSpaceID = msObjectSpaceID;
                    oCLoaddataset.Fields = strFields;
                    ((IPersistData)oTempAuditEvent).Load((IArguments)oCLoaddataset);

                    poRetObject = oTempAuditEvent;
                }
            }

            return poRetObject;
        }

        /// <summary>
        /// Finds the first row with the given EventCode in the cached table; returns null when
        /// there is none.
        /// </summary>
        public CAuditEvent GetEventByCode(int plEventCode)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            CAuditEvent poRetObject = null;
            if (mrsEvents.Rows.Count > 0)
            {

                System.Data.DataRow[] oDataRows = mrsEvents.Select("EventCode = " + plEventCode.ToString());

                if (oDataRows.Length > 0)
                {
                    System.Data.DataRow strFields = oDataRows[0];
                    CLoadFromDataset oCLoaddataset = new CLoadFromDataset();
                    CAuditEvent oTempAuditEvent = new CAuditEvent();
                    ((IPersistData)oTempAuditEvent).PersistContext = moPersistCtx;
                    oCLoaddataset.Cache = mbCacheObject;
                    oCLoaddataset.ObjectSpaceID = msObjectSpaceID;
                    oCLoaddataset.Fields = strFields;
                    ((IPersistData)oTempAuditEvent).Load((IArguments)oCLoaddataset);

                    poRetObject = oTempAuditEvent;
                }
            }


            return poRetObject;
        }

        public CAuditEvent GetEventByName(string psEventName)
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            CAuditEvent poRetObject = null;
            if (mrsEvents.Rows.Count > 0)
            {
                // A null name is treated as empty, so it matches only rows whose SchemaName is
                // empty.
                System.Data.DataRow[] oDataRows = mrsEvents.Select("SchemaName = '" + (psEventName ?? string.Empty).Replace("'", "''") + "'");

                if (oDataRows.Length > 0)
                {
                    System.Data.DataRow strFields = oDataRows[0];
                    CLoadFromDataset oCLoaddataset = new CLoadFromDataset();
                    CAuditEvent oTempAuditEvent = new CAuditEvent();
                    ((IPersistData)oTempAuditEvent).PersistContext = moPersistCtx;
                    oCLoaddataset.Cache = mbCacheObject;
                    oCLoaddataset.ObjectSpaceID = msObjectSpaceID;
                    oCLoaddataset.Fields = strFields;
                    ((IPersistData)oTempAuditEvent).Load((IArguments)oCLoaddataset);

                    poRetObject = oTempAuditEvent;
                }
            }

            return poRetObject;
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
            ((IEnumerator)this).Reset();
            return this;
        }

        /// <summary>
        /// Without a filter query, mrsEvents keeps its current value, normally null, and
        /// mbDatasetLoaded stays false so later calls try again. Once loaded, the table is not
        /// queried again, so Filter must be set before the first call that reads data. Always
        /// returns true.
        /// </summary>
        private bool Load()
        {
            if (moQuery != null)
            {
                mrsEvents = moPersistCtx.Execute(moQuery);
            }

            if (mrsEvents != null)
            {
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


        #region "IObjectRepository "

        /// <summary>
        /// Replaces the stored query; the new query takes effect only if no data has been loaded
        /// yet.
        /// </summary>
        IQuery IObjectRepository.Filter
        {
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }

                moQuery = value;
            }
            get
            {
                return moQuery;
            }
        }
        /// <summary>
        /// Must run before any load, because Load and Item use moPersistCtx; moEvent gets the same
        /// context so enumerated events can be saved.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moEvent.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;

            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }
        #endregion

        #region "IEnumerator"
        /// <summary>
        /// Returns the shared moEvent holding the row last loaded by MoveNext, or null once
        /// enumeration is finished.
        /// </summary>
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
                    return moEvent;
                }
            }
        }


        /// <summary>
        /// Loads row miIndex into moEvent and advances. With 3 rows after Reset, three calls load
        /// rows 0, 1 and 2 and return true. The fourth finds that 3 rows are not at least 4, sets
        /// -1 and returns false, as do all later calls.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1)
            {
                return false;
            }
            if (mrsEvents != null)
            {
                if (mrsEvents.Rows.Count >= miIndex + 1)
                {

                    IPersistData oPersistData =  moEvent;
                    moLoadArgument.Fields = mrsEvents.Rows[miIndex];
                    oPersistData.Load(moLoadArgument);
                    miIndex = miIndex + 1;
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




        /// <summary>
        /// Positions at row 0 when rows exist, otherwise at -1 so that MoveNext returns false at
        /// once.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (!mbDatasetLoaded)
            {
                Load();
            }
            if ((mrsEvents != null))
            {
                if (mrsEvents.Rows.Count > 0)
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

        #region "IEntityIterator"

        int IEntityIterator.Count
        {
            get
            {
                return this.Count;
            }
        }
        /// <summary>
        /// Returns moEvent even after IsDone is true, in which case it still holds the last row
        /// loaded.
        /// </summary>
        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moEvent;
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
        /// Unlike IEnumerator.Reset, this also loads the first row, so CurrentItem is valid at once
        /// and a loop can test IsDone before reading.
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
        /// miIndex already points one past the current row, so adding piSkipCount - 1 and loading
        /// moves the current row piSkipCount rows ahead. With row 1 current (miIndex 2), Skip(3)
        /// sets 4 and loads row 4. Zero or negative counts do nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += piSkipCount - 1;
                ((IEnumerator)this).MoveNext();
            }
        }
        #endregion

    }
}
