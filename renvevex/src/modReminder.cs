/*
 * Maps reminder-to-entity links onto rows of tblEntityReminderLink, wraps query results for links
 * and reminders in lazily loaded, enumerable repositories, and defines a report as one master
 * query plus detail queries. A CReminderEntityLink is filled from a DataRow by Load, records edits
 * in a dirty flag, and writes itself back with Insert, Update or Delete through its persist
 * context. The two repositories run their Filter query on first access. They then either build a
 * new object for each Item call or reuse one object that MoveNext reloads row by row. CReport
 * checks each detail view against a schema relation, clones itself through its own XML form, and
 * adds a join to each cloned detail query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Newtonsoft.Json.Linq;

using dmsHelper;

namespace renvevex
{
    /// <summary>
    /// Holds one link row: the reminder, the linked entity with its derived base type code, the
    /// list position and a DBGUID. Setters only change fields and mark the object dirty; nothing
    /// reaches the database until Insert or Update runs with a persist context assigned.
    /// </summary>
    public class CReminderEntityLink : IPersistData, IEntity
    {
        // variables
        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;
        /// <summary>
        /// Lifecycle state: osCreated from the constructor, osLoaded after Load, Insert or Update,
        /// osDeleted after Delete.
        /// </summary>
        private ObjectStatus meObjectStatus;
        /// <summary>
        /// Holds efIsDirty once any setter runs; Load, Insert and Update clear it through
        /// ResetDirty.
        /// </summary>
        private ReminderLinkObjEditFlags meEditFlag;
        private ReminderLinkObjValidateFlags meValidateFlag;
        private Int32 mlOID;
        private IEntity moReminder = null;
        /// <summary>
        /// Derived from the entity's type code by the Entity setter, or read straight from the row
        /// by Load, and written as its own column.
        /// </summary>
        private Int32 mlBaseEntityTypeCode;
        private IEntity moEntity = null;
        private Int32 mlListOrder;
        private string msObjectSpaceID = string.Empty;
        private string msDBGUID = string.Empty;

        // enum
        [Flags]
        private enum ReminderLinkObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1 << 0                    // 0x0001
        }

        [Flags]
        private enum ReminderLinkObjValidateFlags
        {
            vfNotSet = 0
        }

        // constructor
        public CReminderEntityLink()
        {
            // A new link has no database key until Insert assigns one from the ID generator.
            mlOID = 0;
            meObjectStatus = ObjectStatus.osCreated;
        }

        // properties
        public Int32 OID
        {
            get
            {
                return mlOID;
            }
        }

        public IEntity Reminder
        {
            get
            {
                return moReminder;
            }
        }

        /// <summary>
        /// Write-only counterpart of Reminder; it stores the given entity and marks the link dirty
        /// so the next Update writes it.
        /// </summary>
        public IEntity ReminderID
        {
            set
            {
                moReminder = value;
                meEditFlag |= ReminderLinkObjEditFlags.efIsDirty;
            }
        }

        public string DBGUID
        {
            get
            {
                return msDBGUID;
            }
            set
            {
                msDBGUID = value;
                meEditFlag |= ReminderLinkObjEditFlags.efIsDirty;
            }
        }

        public IEntity Entity
        {
            get
            {
                return moEntity;
            }

            set
            {
                moEntity = value;
                // The value is dereferenced here, so assigning null throws a
                // NullReferenceException; the base type code is kept in step with every entity
                // change.
                mlBaseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(moEntity.EntityTypeCode);
                meEditFlag |= ReminderLinkObjEditFlags.efIsDirty;
            }
        }

        public Int32 ListOrder
        {
            get
            {
                return mlListOrder;
            }
            set
            {
                mlListOrder = value;
                meEditFlag |= ReminderLinkObjEditFlags.efIsDirty;
            }
        }

        #region IEntity

        /// <summary>
        /// The link uses its own OID as its entity identity, and its display name is just that
        /// number as text.
        /// </summary>
        Int32 IEntity.EntityID
        {
            get
            {
                return mlOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return mlOID.ToString();
            }
        }

        Int32 IEntity.EntityTypeCode
        {
            get
            {
                // A fixed type code for links; Insert passes the same value, 50, to the ID
                // generator.
                return 50;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        Int32 IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        Int32 IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }

        #endregion IEntity

        #region IPersistEntity

        string IPersistData.ID
        {
            get
            {
                return mlOID.ToString();
            }
        }

        Int32 IPersistData.IsDirty
        {
            get
            {
                // Returns -1 when dirty and 0 when clean, so callers test against 0, as Update
                // does, rather than against 1.
                Int32 lReturn = default;
                lReturn = 0;
                if ((meEditFlag & ReminderLinkObjEditFlags.efIsDirty) == ReminderLinkObjEditFlags.efIsDirty)
                {
                    lReturn = -1;
                }
                return lReturn;
            }
        }

        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        void IPersistData.Load(IArguments poArgument)
        {
            // Expects a CLoadFromDataset argument; any other IArguments type makes this cast throw
            // InvalidCastException. A DBNull in any numeric column read below makes
            // Convert.ToInt32 throw.
            CLoadFromDataset loLoadArgument = (CLoadFromDataset)poArgument;
            DataRow loFields = loLoadArgument.Fields;

            mlOID = Convert.ToInt32(loFields["EntityReminderLinkID"]);
            // The null-conditional ToString turns DBNull into an empty string, so DBGUID and the
            // reminder name are never null after Load.
            msDBGUID = loFields["DBGuid"]?.ToString() ?? "";
            mlBaseEntityTypeCode = Convert.ToInt32(loFields["BaseEntityTypeCode"]);
            mlListOrder = Convert.ToInt32(loFields["ListOrder"]);

            // The reminder is rebuilt as a lightweight proxy carrying only its ID, name and the
            // type code 49, not a fully loaded reminder.
            CEntityProxy loEntity1 = new CEntityProxy();
            loEntity1.EntityID = Convert.ToInt32(loFields["ReminderID"]);
            loEntity1.EntityIDName = loFields["ReminderIDName"]?.ToString() ?? "";
            loEntity1.EntityTypeCode = 49;
            moReminder = loEntity1;


            // The linked entity proxy gets no name, since the row only supplies its ID and type
            // code.
            CEntityProxy loEntity2 = new CEntityProxy();
            loEntity2.EntityID = Convert.ToInt32(loFields["EntityID"]);
            loEntity2.EntityIDName = null;
            loEntity2.EntityTypeCode = Convert.ToInt32(loFields["EntityTypeCode"]);
            moEntity = loEntity2;

            ((IPersistData)this).ResetDirty();
            mbCacheInfo = loLoadArgument.Cache;
            msObjectSpaceID = loLoadArgument.ObjectSpaceID;
            meObjectStatus = ObjectStatus.osLoaded;
        }

        void IPersistData.ResetDirty()
        {
            meEditFlag = ReminderLinkObjEditFlags.efNoChange;
        }

        void IPersistData.Update(bool pbValidate)
        {
            string lsSQL = string.Empty;

            // A clean link returns without touching the database, so Update after Load with no
            // setter calls does nothing.
            if (((IPersistData)this).IsDirty == 0)
            {
                return;
            }

            if (pbValidate == true)
            {
                // When validation fails the method returns with the dirty flag still set, so a
                // later Update tries the write again.
                if (((IPersistData)this).Validate() == false)
                {
                    return;
                }
            }

            // ModifiedDate is stamped in UTC on each write; CreatedDate keeps the value written by
            // Insert.
            DateTime ldDate = modDateTime.UTCNow();

            // Every column is rewritten, not only the changed ones; reminder and entity values are
            // read from the proxies, so both must be non-null, which Validate checks when
            // pbValidate is true.
            lsSQL = " UPDATE tblEntityReminderLink SET ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(ldDate);
            lsSQL += ",ReminderID = " + moReminder.EntityID.ToString();
            lsSQL += ",DBGUID = " + moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255);
            lsSQL += ",EntityTypeCode = " + moEntity.EntityTypeCode.ToString();
            lsSQL += ",BaseEntityTypeCode = " + mlBaseEntityTypeCode.ToString();
            lsSQL += ",EntityID = " + moEntity.EntityID.ToString();
            lsSQL += ",ListOrder = " + mlListOrder.ToString();

            // The row is addressed by mlOID, which Load or Insert must have set.
            lsSQL += " WHERE EntityReminderLinkID = " + mlOID.ToString();

            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = lsSQL;
            moPersistCtx.ExecuteNonQuery(loQuery);
            meObjectStatus = ObjectStatus.osLoaded;
            ((IPersistData)this).ResetDirty();
        }

        void IPersistData.Delete()
        {
            // Deletes the row by OID without checking the dirty flag or validating; the fields
            // keep their values and only the status changes to osDeleted.
            string lsSQL = string.Empty;

            lsSQL = " DELETE FROM tblEntityReminderLink WHERE EntityReminderLinkID = " + mlOID.ToString();
            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = lsSQL;
            moPersistCtx.ExecuteNonQuery(loQuery);
            meObjectStatus = ObjectStatus.osDeleted;
        }

        void IPersistData.Insert(bool pbValidate)
        {
            // Unlike Update, Insert runs even when the link is not dirty, so calling it twice runs
            // two INSERT statements.
            string lsSQL;
            string lsID = string.Empty;

            if (pbValidate == true)
            {
                if (((IPersistData)this).Validate() == false)
                {
                    return;
                }
            }

            DateTime ldDate = modDateTime.UTCNow();

            CAutoValueGenerator loAutoValue = new CAutoValueGenerator();
            // The new key is fetched before the INSERT as text, placed into the SQL unchanged, and
            // converted to an integer only after the statement has run.
            lsID = loAutoValue.GetNextID(moPersistCtx, 50);

            // CreatedDate and ModifiedDate both receive the same timestamp, so a new row shows
            // equal creation and modification times.
            lsSQL = " INSERT INTO tblEntityReminderLink (EntityReminderLinkID,ReminderID,DBGUID,EntityTypeCode,BaseEntityTypeCode,EntityID,ListOrder,CreatedDate,ModifiedDate) VALUES (";
            lsSQL += lsID + ",";
            lsSQL += moReminder.EntityID.ToString() + ",";
            lsSQL += moPersistCtx.Adaptor().DBStringW(msDBGUID, false, 255) + ",";
            lsSQL += moEntity.EntityTypeCode.ToString() + ",";
            lsSQL += mlBaseEntityTypeCode.ToString() + ",";
            lsSQL += moEntity.EntityID.ToString() + ",";
            lsSQL += mlListOrder.ToString() + ",";
            lsSQL += moPersistCtx.Adaptor().DBDateTime(ldDate) + ",";
            lsSQL += moPersistCtx.Adaptor().DBDateTime(ldDate);
            lsSQL += ")";

            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = lsSQL;
            moPersistCtx.ExecuteNonQuery(loQuery);

            // The OID and osLoaded status are set only after ExecuteNonQuery returns; if it
            // throws, a new link keeps OID 0 and status osCreated.
            mlOID = Convert.ToInt32(lsID);
            meObjectStatus = ObjectStatus.osLoaded;
            ((IPersistData)this).ResetDirty();
        }

        bool IPersistData.Validate()
        {
            // Checks reminder, entity, then DBGUID in that order, reporting only the first missing
            // item through RaiseError with its own task error code before returning false; an
            // empty DBGUID counts as missing.
            if (moReminder == null)
            {
                modErrorHandling.RaiseError(((int)CTaskErrors.teEntityReminderLinkReminderNotSpecified), "CReminderEntityLink:IPersistData_Validate");
                return false;
            }
            if (moEntity == null)
            {
                modErrorHandling.RaiseError(((int)CTaskErrors.teEntityReminderLinkEntityNotSpecified), "CReminderEntityLink:IPersistData_Validate");
                return false;
            }
            if (string.IsNullOrEmpty(msDBGUID) == true)
            {
                modErrorHandling.RaiseError(((int)CTaskErrors.teEntityReminderLinkDBGUIDNotSpecified), "CReminderEntityLink:IPersistData_Validate");
                return false;
            }
            return true;
        }

        #endregion IPersistEntity
    }

    /// <summary>
    /// Repository of link rows returned by the Filter query. Item builds a fresh
    /// CReminderEntityLink for each call, while enumeration reuses the single moReminderEntityLink
    /// instance and reloads it for every row, so an object taken from Current changes on the next
    /// MoveNext. DefaultMember names Item as the default member for late-bound callers.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CReminderEntityList : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private Int32 mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery = null;

        /// <summary>
        /// The one object that enumeration reloads row by row; it also backs Current and
        /// CurrentItem.
        /// </summary>
        private IPersistData moReminderEntityLink = null;
        /// <summary>
        /// Reused load argument for enumeration; Init fills its Cache and ObjectSpaceID, and
        /// MoveNext swaps in each row.
        /// </summary>
        private CLoadFromDataset moLoadArgument;

        private Int32 mObjCount = 0;
        /// <summary>
        /// Stays false while no table has been fetched, so every Count, Exist, Item or enumeration
        /// call retries Load until a Filter returns a table.
        /// </summary>
        private bool mbDatasetLoaded = false;
        /// <summary>
        /// Index of the next row MoveNext will load, or -1 once enumeration has ended; it starts at
        /// 0, as Reset, which GetEnumerator runs, sets it.
        /// </summary>
        private int miIndex = 0;
        private DataTable mrsReminderEntityLink = null;
        private string msObjectSpaceID = string.Empty;

        // constructor
        public CReminderEntityList()
        {
            moLoadArgument = new CLoadFromDataset();
            moReminderEntityLink = new CReminderEntityLink();
        }

        // methods

        public bool Exist(int piIndexKey)
        {
            // Loads on demand, then lets the helper look up the key in the fetched table, asking
            // it to ignore errors and continue.
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsReminderEntityLink, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            // The string overload passes a filter template in which %0 stands for the given key.
            return moddmsHelper.CheckIfObjectExists("EntityReminderLinkID = %0", psIndexKey, mrsReminderEntityLink, ErrorModeEnum.IgnoreAndContinue);
        }

        public CReminderEntityLink Item(int piIndexKey)
        {
            // Treats piIndexKey as a zero-based row position, not an ID: with 3 rows, index 2
            // loads the last row and index 3 fails the 3 < 4 test and returns null. Each call
            // builds a new link bound to this repository's context, so the result is unaffected by
            // enumeration.
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            if (mrsReminderEntityLink == null)
            {
                return null;
            }
            if (mrsReminderEntityLink.Rows.Count < piIndexKey + 1)
            {
                return null;
            }
            DataRow loRow = mrsReminderEntityLink.Rows[piIndexKey];
            CLoadFromDataset loArgument = new CLoadFromDataset();
            CReminderEntityLink loEntity = new CReminderEntityLink();
            ((IPersistData)loEntity).PersistContext = moPersistCtx;
            loArgument.Cache = mbCacheObject;
            loArgument.ObjectSpaceID = msObjectSpaceID;
            loArgument.Fields = loRow;
            ((IPersistData)loEntity).Load(loArgument);
            return loEntity;
        }

        public CReminderEntityLink Item(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            IPersistData moPersistEntity = null;
            if (mrsReminderEntityLink != null && mrsReminderEntityLink.Rows.Count > 0)
            {
                DataRow[] loFoundRows;
                // Looks up by EntityReminderLinkID with a DataTable filter expression; when
                // several rows match only the first is loaded, and no match or an empty table
                // returns null.
                loFoundRows = mrsReminderEntityLink.Select("EntityReminderLinkID = '" + psIndexKey.Replace("'", "''") + "'");
                if (loFoundRows != null && loFoundRows.Length != 0)
                {
                    CLoadFromDataset loArgument = new CLoadFromDataset();
                    moPersistEntity = new CReminderEntityLink();
                    moPersistEntity.PersistContext = moPersistCtx;
                    loArgument.Cache = mbCacheObject;
                    loArgument.ObjectSpaceID = msObjectSpaceID;
                    loArgument.Fields = loFoundRows[0];
                    moPersistEntity.Load(loArgument);
                }
            }
            return (CReminderEntityLink)moPersistEntity;
        }

        // properties

        public int Count
        {
            get
            {
                // Reflects the rows of the fetched table; with no Filter set, Load fetches nothing
                // and Count stays 0.
                if (mbDatasetLoaded == false)
                {
                    Load();
                }
                return mObjCount;
            }
        }

        #region IObjectRepository members
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Returns this object itself as the enumerator, so two loops over the same list share
            // one position and one current object.
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            ((System.Collections.IEnumerator)this).Reset();
            return (System.Collections.IEnumerator)this;
        }

        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            // Setting a new query neither clears a table already loaded nor resets
            // mbDatasetLoaded, so it only takes effect if set before the first access that loads
            // data.
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }
                moQuery = value;
            }
        }

        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            // Must run before any loading: it hands the context to the shared enumeration object
            // and copies the cache flag and object space ID into the reusable load argument. Item
            // calls read these fields too.
            moPersistCtx = poPersistContext;
            moReminderEntityLink.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }
        #endregion IObjectRepository members

        private bool Load()
        {
            // Runs the Filter query through the persist context when one is set; otherwise it
            // keeps whatever table it already had, which starts as null. Returns true in every
            // case, so callers rely on the fields it sets rather than on the result.
            if (moQuery != null)
            {
                mrsReminderEntityLink = moPersistCtx.Execute(moQuery);
            }
            if (mrsReminderEntityLink != null)
            {
                mObjCount = mrsReminderEntityLink.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

        #region IEnumerator members
        object System.Collections.IEnumerator.Current
        {
            get
            {
                // Returns the shared object whenever enumeration has not ended, including before
                // the first MoveNext, when it holds whatever row was last loaded or none.
                if (miIndex != -1)
                {
                    return moReminderEntityLink;
                }
                return null;
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            // Loads the row at miIndex into the shared object and then advances, so after a
            // successful call miIndex points one past the current row. Reaching the end sets -1,
            // and further calls return false until Reset.
            if (miIndex == -1)
            {
                return false;
            }
            if (mrsReminderEntityLink != null && mrsReminderEntityLink.Rows.Count >= miIndex + 1)
            {
                IPersistData loEntity = moReminderEntityLink;
                moLoadArgument.Fields = mrsReminderEntityLink.Rows[miIndex];
                loEntity.Load(moLoadArgument);
                miIndex += 1;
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

        void System.Collections.IEnumerator.Reset()
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            // An empty or missing table sets -1 at once, so the first MoveNext returns false.
            if (mrsReminderEntityLink != null && mrsReminderEntityLink.Rows.Count > 0)
            {
                miIndex = 0;
            }
            else
            {
                miIndex = -1;
            }
        }
        #endregion IEnumerator members

        #region IEntityIterator members
        int IEntityIterator.Count
        {
            get
            {
                return Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moReminderEntityLink;
        }

        bool IEntityIterator.IsDone()
        {
            // Stays false while the last row is current; it turns true only after the GetNext that
            // runs past the end.
            if (miIndex == -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the IEnumerator Reset, this also loads the first row, so CurrentItem is valid at
        /// once. With 2 rows: Reset loads row 0 and leaves miIndex 1; GetNext loads row 1, leaving
        /// 2; the next GetNext finds 2 rows too few for index 2, sets -1, and IsDone turns true.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((System.Collections.IEnumerator)this).Reset();
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((System.Collections.IEnumerator)this).MoveNext();
        }
        void IEntityIterator.Skip(int piSkipCount)
        {
            // Moves the current item forward by piSkipCount rows: with row 2 current miIndex is 3,
            // Skip(2) raises it to 4 and MoveNext loads row 4, leaving 5. A count of 0 or less
            // does nothing, and skipping beyond the last row sets -1.
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += piSkipCount - 1;
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }
        #endregion IEntityIterator members
    }

    /// <summary>
    /// Same lazy repository and enumeration pattern as CReminderEntityList, applied to CReminder
    /// rows keyed by ReminderID. Item returns a new object per call, while enumeration reloads the
    /// single moReminder instance.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CReminders : IEntityIterator, IObjectRepository, System.Collections.IEnumerator, System.Collections.IEnumerable
    {
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private Int32 mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery = null;

        /// <summary>
        /// Shared CReminder that MoveNext reloads for each row and that Current and CurrentItem
        /// return.
        /// </summary>
        private IPersistData moReminder = null;
        private CLoadFromDataset moLoadArgument;

        private Int32 mObjCount = 0;
        private bool mbDatasetLoaded = false;
        /// <summary>
        /// Next row to load, or -1 after the end; GetEnumerator's Reset sets it to 0 before use.
        /// </summary>
        private int miIndex = 0;
        private DataTable mrsReminder = null;
        private string msObjectSpaceID = string.Empty;

        // constructor
        public CReminders()
        {
            moLoadArgument = new CLoadFromDataset();
            moReminder = new CReminder();
        }

        // methods

        public bool Exist(Int32 piIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsReminder, ErrorModeEnum.IgnoreAndContinue);
        }

        public bool Exist(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            // Key lookups use the ReminderID column, both here and in the string Item overload.
            return moddmsHelper.CheckIfObjectExists("ReminderID = %0", psIndexKey, mrsReminder, ErrorModeEnum.IgnoreAndContinue);
        }

        public CReminder Item(Int32 piIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            if (mrsReminder == null)
            {
                return null;
            }
            // Zero-based position check: with 5 rows, 4 is the last valid index and 5 returns
            // null.
            if (mrsReminder.Rows.Count < piIndexKey + 1)
            {
                return null;
            }
            DataRow loRow = mrsReminder.Rows[piIndexKey];
            CLoadFromDataset loArgument = new CLoadFromDataset();
            CReminder loEntity = new CReminder();
            ((IPersistData)loEntity).PersistContext = moPersistCtx;
            loArgument.Cache = mbCacheObject;
            loArgument.ObjectSpaceID = msObjectSpaceID;
            loArgument.Fields = loRow;
            ((IPersistData)loEntity).Load(loArgument);
            return loEntity;
        }

        public CReminder Item(string psIndexKey)
        {
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            IPersistData moPersistEntity = null;
            if (mrsReminder != null && mrsReminder.Rows.Count > 0)
            {
                DataRow[] loFoundRows;
                // Only the first matching row is loaded; no match returns null.
                loFoundRows = mrsReminder.Select("ReminderID = '" + psIndexKey.Replace("'", "''") + "'");
                if (loFoundRows != null && loFoundRows.Length != 0)
                {
                    CLoadFromDataset loArgument = new CLoadFromDataset();
                    moPersistEntity = new CReminder();
                    moPersistEntity.PersistContext = moPersistCtx;
                    loArgument.Cache = mbCacheObject;
                    loArgument.ObjectSpaceID = msObjectSpaceID;
                    loArgument.Fields = loFoundRows[0];
                    moPersistEntity.Load(loArgument);
                }
            }
            return (CReminder)moPersistEntity;
        }

        // properties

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

        #region IObjectRepository members
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Hands out this object as its own enumerator after a Reset, so two loops over one
            // CReminders share a single position.
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            ((System.Collections.IEnumerator)this).Reset();
            return (System.Collections.IEnumerator)this;
        }

        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            // As in the link list, replacing the query after data has loaded does not trigger a
            // reload.
            set
            {
                if (moQuery != null)
                {
                    moQuery = null;
                }
                moQuery = value;
            }
        }

        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            // Must run before loading so the shared reminder and the reusable load argument carry
            // the context, cache flag and object space ID.
            moPersistCtx = poPersistContext;
            moReminder.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }
        #endregion IObjectRepository members

        private bool Load()
        {
            // Executes only when a Filter is set; without one mrsReminder stays null and Count
            // reports 0.
            if (moQuery != null)
            {
                mrsReminder = moPersistCtx.Execute(moQuery);
            }
            if (mrsReminder != null)
            {
                mObjCount = mrsReminder.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }
            return true;
        }

        #region IEnumerator members
        object System.Collections.IEnumerator.Current
        {
            get
            {
                if (miIndex != -1)
                {
                    return moReminder;
                }
                return null;
            }
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            // The CReminder returned through Current is the same instance for every row; values
            // that must outlive the next call have to be copied out.
            if (miIndex == -1)
            {
                return false;
            }
            if (mrsReminder != null && mrsReminder.Rows.Count >= miIndex + 1)
            {
                IPersistData loEntity = moReminder;
                moLoadArgument.Fields = mrsReminder.Rows[miIndex];
                loEntity.Load(moLoadArgument);
                miIndex += 1;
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

        void System.Collections.IEnumerator.Reset()
        {
            // Loads on demand, then positions at row 0, or at -1 when there is nothing to
            // enumerate.
            if (mbDatasetLoaded == false)
            {
                Load();
            }
            if (mrsReminder != null && mrsReminder.Rows.Count > 0)
            {
                miIndex = 0;
            }
            else
            {
                miIndex = -1;
            }
        }
        #endregion IEnumerator members

        #region IEntityIterator members
        int IEntityIterator.Count
        {
            get
            {
                return Count;
            }
        }

        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moReminder;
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
        /// Loads the first row at once so CurrentItem and IsDone work in a Reset, IsDone, GetNext
        /// loop.
        /// </summary>
        void IEntityIterator.Reset()
        {
            ((System.Collections.IEnumerator)this).Reset();
            ((System.Collections.IEnumerator)this).MoveNext();
        }

        void IEntityIterator.GetNext()
        {
            ((System.Collections.IEnumerator)this).MoveNext();
        }
        void IEntityIterator.Skip(int piSkipCount)
        {
            // Advances the current row by piSkipCount; counts of 0 or less are ignored.
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += piSkipCount - 1;
                ((System.Collections.IEnumerator)this).MoveNext();
            }
        }
        #endregion IEntityIterator members
    }

    /// <summary>
    /// A report is a master query plus detail views, each tied to the master by a column map, and a
    /// layout string kept as opaque text. Validate checks the relations, Prepare returns a joined
    /// copy, and the IXMLSerializer members read and write the whole report.
    /// </summary>
    public class CReport : IXMLSerializer
    {
        private CQuery moMasterView = null;
        private CDetailViews mcolDetailViews;
        /// <summary>
        /// Stored and serialized as-is inside a CDATA section; its content is never parsed here.
        /// </summary>
        private string msReportLayout = string.Empty;
        private bool mbPrepared = false;

        // constructor
        public CReport()
        {
            mcolDetailViews = new CDetailViews();
        }

        // properties
        public CDetailViews DetailViews
        {
            get
            {
                return mcolDetailViews;
            }
        }

        public string ReportLayout
        {
            get
            {
                return msReportLayout;
            }
            set
            {
                msReportLayout = value;
            }
        }

        public CQuery MasterView
        {
            get
            {
                return moMasterView;
            }
            set
            {
                moMasterView = value;
            }
        }

        // methods
        public bool Validate(IDB poDB)
        {
            // Requires a master view, then checks each detail view in order and stops at the first
            // failure, returning false after RaiseError. Only the first entry of a detail view's
            // column map is used to find the relation, and the lookup tries master-to-detail
            // first, then the reversed pair, so a relation defined in either direction passes.
            CRelationship moReln = null;
            CEntity moSchemaEntity = null;
            if (moMasterView == null)
            {
                modErrorHandling.RaiseError(((int)CTaskErrors.teReportMasterViewNotDefined), "CReport:Validate");
                return false;
            }

            foreach(CDetailView currentMoDetailView in mcolDetailViews)
            {
                // Any parameter count above zero fails, so detail queries must carry no parameters
                // of their own.
                if (Convert.ToDouble(currentMoDetailView.Query.Parameters.Count) > 0)
                {
                    modErrorHandling.RaiseError(((int)CTaskErrors.teReportDetailViewCriteriaIsInvalid), "CReport:Validate");
                    return false;
                }

                moSchemaEntity = poDB.Schema.Entities.GetEntityBySchemaName(moMasterView.EntityName);
                moReln = moSchemaEntity.Relationship.GetRelationBySchemaName(moMasterView.EntityName, currentMoDetailView.Relation.ColumnMap.Item(0).MasterColumn, currentMoDetailView.Query.EntityName, currentMoDetailView.Relation.ColumnMap.Item(0).DetailColumn);
                if (moReln == null)
                {
                    moReln = moSchemaEntity.Relationship.GetRelationBySchemaName(currentMoDetailView.Query.EntityName, currentMoDetailView.Relation.ColumnMap.Item(0).DetailColumn, moMasterView.EntityName, currentMoDetailView.Relation.ColumnMap.Item(0).MasterColumn);
                }

                if (moReln == null)
                {
                    // The error carries the master and detail entity names as arguments.
                    modErrorHandling.RaiseError(((int)CTaskErrors.teReportRelationNotDefined), "CReport:Validate", new string[]{ moMasterView.EntityName, currentMoDetailView.Query.EntityName});
                    return false;
                }

            }
            return true;
        }

        public CReport Prepare(IDB poDB)
        {
            // Returns null when Validate fails; otherwise a new report, leaving this one
            // unchanged. The copy is made by serializing this report and deserializing it into a
            // fresh CReport, so the joins added below never reach the original detail queries.
            CReport loReportClone = null;
            CReport loResult = null;
            CRelationship moReln = null;
            CEntity moSchemaEntity = null;

            mbPrepared = false;

            if (Validate(poDB) == false)
            {
                return loResult;
            }
            loReportClone = new CReport();
            ((IXMLSerializer)loReportClone).Deserialize(((IXMLSerializer)this).Serialize());

            // The master schema entity is fetched once, since every detail view joins to the same
            // master.
            moSchemaEntity = poDB.Schema.Entities.GetEntityBySchemaName(loReportClone.MasterView.EntityName);

            foreach (CDetailView currentLoDetailView in loReportClone.DetailViews)
            {
                CJoinExpression moJoinExpression = new CJoinExpression();
                // Same two-direction lookup as Validate, again using only the first column map
                // entry.
                moReln = moSchemaEntity.Relationship.GetRelationBySchemaName(loReportClone.MasterView.EntityName, currentLoDetailView.Relation.ColumnMap.Item(0).MasterColumn, currentLoDetailView.Query.EntityName, currentLoDetailView.Relation.ColumnMap.Item(0).DetailColumn);
                if (moReln == null)
                {
                    moReln = moSchemaEntity.Relationship.GetRelationBySchemaName(currentLoDetailView.Query.EntityName, currentLoDetailView.Relation.ColumnMap.Item(0).DetailColumn, loReportClone.MasterView.EntityName, currentLoDetailView.Relation.ColumnMap.Item(0).MasterColumn);
                }
                // A detail view whose relation is not found gets no join and stays in the result
                // unchanged; after Validate passed on the same schema, every lookup here succeeds.
                if (moReln != null)
                {
                    // The join takes its entity and attribute names from the schema relation, so
                    // primary and related sides follow the relation's own direction, which may be
                    // the reverse of master and detail.
                    moJoinExpression.PrimaryEntityName = moReln.PrimaryEntityName;
                    moJoinExpression.PrimaryAttributeName = moReln.PrimaryEntityAttributeName;
                    moJoinExpression.RelatedEntityName = moReln.RelatedEntityName;
                    moJoinExpression.RelatedAttributeName = moReln.RelatedEntityAttributeName;
                    // The master's criteria and joins are attached to the join expression, so the
                    // detail query also holds the master's filter and joins.
                    moJoinExpression.Criteria = loReportClone.MasterView.Criteria;

                    moJoinExpression.Joins = loReportClone.MasterView.Joins;

                    currentLoDetailView.Query.Joins.Add(moJoinExpression);
                }
            }
            loResult = loReportClone;
            return loResult;
        }

        // interface members
        void IXMLSerializer.Deserialize(string psXML)
        {
            // Expects a reportitems root with queryxml and layoutxml children, as Serialize
            // writes. SelectSingleNode returns null for a missing element, and reading InnerText
            // then throws NullReferenceException. Detail views are added to the existing
            // collection without clearing it, so this is meant for a fresh CReport, as in Prepare.
            string lsQueryXML = string.Empty;

            System.Xml.XmlDocument loDoc = new System.Xml.XmlDocument();
            loDoc.LoadXml(psXML);

            System.Xml.XmlNode loNode = loDoc.SelectSingleNode("/reportitems/queryxml");
            // InnerText yields the CDATA content, which is itself an XML document parsed
            // separately.
            lsQueryXML = loNode.InnerText;
            DeserializeReportViews(lsQueryXML);

            loNode = loDoc.SelectSingleNode("/reportitems/layoutxml");
            msReportLayout = loNode.InnerText;
        }

        string IXMLSerializer.Serialize()
        {
            // Wraps the view XML and layout in CDATA sections so neither is escaped; neither may
            // contain the sequence ]]>, which ends a CDATA section. A report with no master view
            // cannot be serialized, since SerializeReportViews dereferences it.
            return "<reportitems>" + "<queryxml><![CDATA[" + SerializeReportViews() + "]]></queryxml>" + "<layoutxml><![CDATA[" + msReportLayout + "]]></layoutxml>" + "</reportitems>";
        }

        private void DeserializeReportViews(string psQueryXML)
        {
            mbPrepared = false;
            // Empty or whitespace-only input returns early, leaving the master view and detail
            // views as they were.
            if (string.IsNullOrEmpty(psQueryXML) || psQueryXML.Trim().Length == 0)
            {
                return;
            }

            System.Xml.XmlDocument loDoc = new System.Xml.XmlDocument();
            loDoc.LoadXml(psQueryXML);

            // The master query element is read directly under masterview, so CQuery's serialized
            // form must have a query root for the round trip through SerializeReportViews to work.
            System.Xml.XmlNode loNode = loDoc.SelectSingleNode("/report/masterview/query");
            moMasterView = new CQuery();
            IXMLSerializer loDeserializer = (IXMLSerializer)moMasterView;
            loDeserializer.Deserialize(loNode.OuterXml);

            loNode = loDoc.SelectSingleNode("/report/detailviews");
            // Each child node of detailviews becomes one CDetailView, in document order; the empty
            // form written for zero views yields no children.
            foreach (System.Xml.XmlNode loChildNode in loNode.ChildNodes)
            {
                loDeserializer = new CDetailView();
                loDeserializer.Deserialize(loChildNode.OuterXml);
                mcolDetailViews.Add((CDetailView)loDeserializer);
            }
        }


        private string SerializeReportViews()
        {
            // Builds the report XML by hand: masterview holds the master's entity name as a
            // viewname attribute and wraps the master query's own XML, and detailviews holds each
            // detail view's XML in collection order.
            System.Text.StringBuilder loBuilder = new System.Text.StringBuilder();

            loBuilder.Append("<report>");
            loBuilder.Append("<masterview viewname=\"" + moMasterView.EntityName + "\">");

            IXMLSerializer loSerializer = (IXMLSerializer)moMasterView;
            loBuilder.Append(loSerializer.Serialize());

            loBuilder.Append("</masterview>");
            if (mcolDetailViews.Count == 0)
            {
                loBuilder.Append("<detailviews />");
            }
            else
            {
                loBuilder.Append("<detailviews>");

                foreach (CDetailView currentLoSerializer in mcolDetailViews)
                {
                    loSerializer = (IXMLSerializer)currentLoSerializer;
                    loBuilder.Append(loSerializer.Serialize());
                }
                loSerializer = null;
                loBuilder.Append("</detailviews>");
            }
            loBuilder.Append("</report>");

            return loBuilder.ToString();
        }

    }

}
