/*
 * Keeps saved report definitions from tblReports in memory and writes changes back to the table.
 * CReportList runs its filter query once through the persist context and caches the resulting
 * DataTable. It then hands rows out in two ways: as fresh CReportListItem objects through Item, or
 * by reloading one shared item as the enumerator advances. Because of this, Init and Filter must
 * be set before the first access. CReportListItem loads its fields from a DataRow, records edits
 * as flag bits, and converts its CReport to and from XML when Report is read or the item is saved.
 * Insert, Update and Delete build SQL text through the context's adaptor, and saving a default
 * report clears IsDefault on the other reports of the same entity type.
 */
using System;
using System.Xml;
using System.Collections;
using System.Data;
using dmsHelper;
using System.Reflection;

// CReportListItem represents a single reports object that is stored in the
// tblReports, and CReportList represents a collection of that object.

#pragma warning disable IDE0060 // unused parameter

namespace renvevex
{
    /// <summary>
    /// Lazily loaded, read-only view over the rows returned by one query. The DefaultMember
    /// attribute marks Item as the member that reflection-based callers invoke by default. Every
    /// public entry point calls Load the first time it is needed. The enumerator reuses a single
    /// item object, so a value taken from Current is overwritten by the next MoveNext.
    /// </summary>
    [DefaultMember("Item")]
    public class CReportList : IObjectRepository, IEnumerator, IEnumerable, IEntityIterator
    {
        // member data to store the list of Report objects.
        private IPersistContext moPersistCtx;
        private DependencyTypeEnum meDependencyType;
        private int mlReferenceID;
        private bool mbCacheObject;
        private IQuery moQuery;
        /// <summary>
        /// Shared item that MoveNext reloads for each row; Current and CurrentItem both return this
        /// same instance.
        /// </summary>
        private IPersistData moReportListItem;
        /// <summary>
        /// Load argument reused across MoveNext calls. Init copies the cache flag and object space
        /// ID into it once, and MoveNext only swaps in the next row.
        /// </summary>
        private CLoadFromDataset moLoadArgument;
        /// <summary>
        /// Row count captured by Load; it stays 0 until a load produces a table.
        /// </summary>
        private int mObjCount;
        /// <summary>
        /// Set only when Load obtains a table; while it is false, every access tries Load again.
        /// </summary>
        private bool mbDatasetLoaded;
        /// <summary>
        /// Zero-based position of the next row MoveNext will load. The value -1 marks the end or an
        /// empty list and makes Current return null.
        /// </summary>
        private int miIndex;
        private DataTable mrsReportList;
        private string msObjectSpaceID = string.Empty;	// private member to store the object space ID which is used by the client cache

        #region API

        /// <summary>
        /// Loads the table on first use, then asks the helper whether the key exists in it. Errors
        /// are set to be ignored rather than raised.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            if (!mbDatasetLoaded) Load();

            return moddmsHelper.CheckIfObjectExists(piIndexKey, mrsReportList, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// The string form matches the key against the ReportID column through the "%0" placeholder
        /// filter.
        /// </summary>
        public bool Exist(string psIndexKey)
        {
            if (!mbDatasetLoaded) Load();

            return moddmsHelper.CheckIfObjectExists("ReportID = %0", psIndexKey, mrsReportList, ErrorModeEnum.IgnoreAndContinue);
        }

        /// <summary>
        /// Treats the key as a zero-based row position, not a ReportID. With 3 rows, keys 0 to 2
        /// return items and 3 returns null. Each call builds a new CReportListItem, so unlike the
        /// enumerator's shared item, the result stays valid after later calls.
        /// </summary>
        public CReportListItem Item(int piIndexKey)
        {
            if (!mbDatasetLoaded) Load();

            if (mrsReportList == null) return null;

            if (mrsReportList.Rows.Count < (piIndexKey + 1)) return null;

            DataRow loDataRow = mrsReportList.Rows[piIndexKey];
            CLoadFromDataset loLoadArg = new CLoadFromDataset();
            CReportListItem loReportItem = new CReportListItem();

            ((IPersistData)loReportItem).PersistContext = moPersistCtx;

            // The new item gets the cache flag and object space ID that Init stored on the list.
            loLoadArg.Cache = mbCacheObject;
            loLoadArg.ObjectSpaceID = msObjectSpaceID;

            loLoadArg.Fields = loDataRow;

            ((IPersistData)loReportItem).Load(loLoadArg);

            return loReportItem;
        }

        /// <summary>
        /// Looks up by ReportID instead of by position, putting the key into a DataTable.Select
        /// filter. Only the first matching row is loaded. Null is returned when the table is
        /// missing, empty or has no match.
        /// </summary>
        public CReportListItem Item(string psIndexKey)
        {
            IPersistData loPersistData = null;

            if (!mbDatasetLoaded) Load();

            if (mrsReportList != null && mrsReportList.Rows.Count > 0)
            {
                var loRows = mrsReportList.Select("ReportID = '" + psIndexKey.Replace("'", "''") + "'");

                if (loRows != null && loRows.Length > 0)
                {
                    CLoadFromDataset loLoadArg = new CLoadFromDataset();
                    loPersistData = new CReportListItem();

                    loPersistData.PersistContext = moPersistCtx;

                    loLoadArg.Cache = mbCacheObject;
                    loLoadArg.ObjectSpaceID = msObjectSpaceID;

                    loLoadArg.Fields = loRows[0];

                    loPersistData.Load(loLoadArg);
                }
            }

            return (CReportListItem)loPersistData;
        }

        /// <summary>
        /// Triggers the load on first use and returns 0 when no table could be loaded.
        /// </summary>
        public int Count
        {
            get
            {
                if (!mbDatasetLoaded) Load();

                return mObjCount;
            }
        }

        /// <summary>
        /// Returns the list itself after resetting it, so all enumerations share one position.
        /// Starting a second foreach restarts the first one.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (!mbDatasetLoaded) Load();

            ((IEnumerator)this).Reset();

            return this;
        }

        #endregion

        #region "Implements IObRepository"

        //Property that sets the query or filter to return a subset of objects
        IQuery IObjectRepository.Filter
        {
            get
            {
                return moQuery;
            }
            // Replacing the query does not clear mbDatasetLoaded, so once a load has happened, a
            // new filter does not change the rows of this instance.
            set
            {
                //if there is an existing query, release it
                if (moQuery != null) moQuery = null;

                moQuery = value;
            }
        }

        /// <summary>
        /// Must run before any access. It supplies the context that Load executes against, and it
        /// copies the cache flag and object space ID into the shared load argument used by
        /// MoveNext. Item builds its own argument from the same fields.
        /// </summary>
        void IObjectRepository.Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType, int piReferenceID, bool pbCacheObject, string psObjectSpaceID)
        {
            moPersistCtx = poPersistContext;
            moReportListItem.PersistContext = moPersistCtx;
            meDependencyType = peDependencyType;
            mlReferenceID = piReferenceID;
            mbCacheObject = pbCacheObject;
            msObjectSpaceID = psObjectSpaceID;
            moLoadArgument.Cache = mbCacheObject;
            moLoadArgument.ObjectSpaceID = msObjectSpaceID;
        }

        // This method will use the moQuery member to execute the query and store the
        // resulting recordset in the mrsReportList record. This method will be called
        // during any of the API which use the CReportList dataset and will happen only once
        // if the dataset has been loaded, no further loads will happen till the destruction
        // of the object. Hence to refresh a object, destroy the object and construct the Object
        // again.
        //
        private bool Load()
        {
            //execute the query

            if (moQuery != null)
                mrsReportList = moPersistCtx.Execute(moQuery);

            // A null table (no filter was set, or the query returned nothing) leaves the list
            // unloaded, so the next access tries again. Any table, even one with no rows, marks
            // the list as loaded for good.
            if (mrsReportList != null)
            {
                mObjCount = mrsReportList.Rows.Count;
                mbDatasetLoaded = true;
            }
            else
            {
                mbDatasetLoaded = false;
                mObjCount = 0;
            }

            // Always returns true; callers can tell success only through mrsReportList and
            // mObjCount.
            return true;
        }

        #endregion

        #region "Implements Collection Enumerator"

        /// <summary>
        /// Creates the reusable item and load argument, which Init configures later.
        /// </summary>
        public CReportList()
        {
            moLoadArgument = new CLoadFromDataset();
            moReportListItem = new CReportListItem();

            mObjCount = 0;
            mbDatasetLoaded = false;
            // The starting index set here is replaced by Reset before any enumeration begins.
            miIndex = 0;
        }

        /// <summary>
        /// Returns the shared item as MoveNext last loaded it, or null once the end has been
        /// reached.
        /// </summary>
        object IEnumerator.Current
        {
            get
            {
                if (miIndex == -1) return null;

                return moReportListItem;
            }
        }

        /// <summary>
        /// Loads the row at miIndex into the shared item and advances. Example with 2 rows after
        /// Reset: at index 0 it loads row 0 and moves to 1; at index 1 it loads row 1 and moves to
        /// 2. The third call finds that 2 rows is fewer than 3, sets -1 and returns false. Once at
        /// -1, it stays there until Reset.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (miIndex == -1) return false;

            if (mrsReportList != null && mrsReportList.Rows.Count >= miIndex + 1)
            {
                IPersistData oPersistData = moReportListItem;
                moLoadArgument.Fields = mrsReportList.Rows[miIndex];
                // The item is not recreated, so a caller still holding an earlier Current sees its
                // fields replaced.
                oPersistData.Load(moLoadArgument);
                miIndex++;
            }
            else
            {
                miIndex = -1;
            }

            if (miIndex == -1) return false;

            return true;
        }

        /// <summary>
        /// Loads the table if needed, then points at row 0. If there are no rows it sets -1, so
        /// MoveNext returns false at once.
        /// </summary>
        void IEnumerator.Reset()
        {
            if (!mbDatasetLoaded) Load();
            miIndex = (mrsReportList != null && mrsReportList.Rows.Count > 0) ? 0 : -1;
        }

        int IEntityIterator.Count
        {
            get
            {
                return Count;
            }
        }

        /// <summary>
        /// Returns the shared item without checking the position, so after the end it still holds
        /// the last row that was loaded.
        /// </summary>
        IEntity IEntityIterator.CurrentItem()
        {
            return (IEntity)moReportListItem;
        }

        /// <summary>
        /// True only after MoveNext has run past the last row, or after Reset found no rows.
        /// </summary>
        bool IEntityIterator.IsDone()
        {
            if (miIndex == -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Unlike the IEnumerator reset, this leaves the iterator on the first row already loaded.
        /// Callers therefore read CurrentItem before they call GetNext.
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
        /// Moves forward piSkipCount rows and loads the row it lands on. Example: with row 2
        /// current the index is 3; Skip(2) sets it to 4, and MoveNext loads row 4 and moves to 5,
        /// two rows past the old current row. A count of zero or less does nothing.
        /// </summary>
        void IEntityIterator.Skip(int piSkipCount)
        {
            if (piSkipCount > 0 && miIndex != -1)
            {
                miIndex += (piSkipCount - 1);
                ((IEnumerator)this).MoveNext();
            }
        }

        #endregion
    }

    /// <summary>
    /// One saved report definition. Its fields come from a DataRow in Load, and the setters only
    /// record edit flags. Nothing reaches the database until Insert, Update or Delete runs against
    /// the persist context, which must be set beforehand.
    /// </summary>
    public class CReportListItem : IPersistData, IEntity
    {
        /// <summary>
        /// The bits combine. efIsDirty marks any change, efReportChanged marks a newly assigned
        /// Report, and efDefaultChanged marks an IsDefault assignment. ResetDirty clears them all
        /// back to efNoChange.
        /// </summary>
        [Flags()] private enum ReportObjEditFlags
        {
            efNoChange = 0,
            efIsDirty = 1,
            efReportChanged = 2,
            efDefaultChanged = 4
        }

        /// <summary>
        /// vfValidateName is set whenever the name changes; ResetDirty clears it.
        /// </summary>
        [Flags()] private enum ReportObjValidateFlags
        {
            vfNotSet = 0,
            vfValidateName = 1
        }

        private IPersistContext moPersistCtx;
        private bool mbCacheInfo;	// private member to store the caching flag which tells if to cache the object
        /// <summary>
        /// Persistent after Load or a successful Insert, and TransientDirty after Delete. The
        /// Report getter reads from the database only while the item is Persistent.
        /// </summary>
        private ObjectStatus meObjectStatus;

        private ReportObjEditFlags meEditFlag;
        private ReportObjValidateFlags meValidateFlag;

        private int miOID;
        private string msObjectSpaceID = string.Empty;	// private member to store the object space ID which is used by the client cache 

        private string msReportName = string.Empty;
        private bool mbIsParameterized;
        private int miPosition;
        private ReportTypeEnum meReportType;

        private CSecurityObjectProxy moCreator;
        private CSecurityObjectProxy moOwner;
        private CSecurityObjectProxy moModifiedBy;
        private CSecurityObjectProxy moOwningGroup;
        private CEntityProxy moSecurityLabel;
        /// <summary>
        /// Both dates keep this default until a loaded row or a save supplies a real value.
        /// </summary>
        private DateTime mdtCreatedDate = DateTime.FromOADate(0);
        private DateTime mdtModifiedDate = DateTime.FromOADate(0);

        private bool mbIsSystemDefined;
        private int miEntityTypeCode;
        private string msEntityTypeCodeName = string.Empty;
        private bool mbIsDefault;

        /// <summary>
        /// Report object built lazily from msQueryXML and msLayoutXML. It is null after Load until
        /// the Report getter runs.
        /// </summary>
        private CReport moReport;
        /// <summary>
        /// Query and layout XML as stored in the table. DeserializeReport refreshes both from
        /// moReport before every save.
        /// </summary>
        private string msQueryXML = string.Empty;
        private string msLayoutXML = string.Empty;

        /// <summary>
        /// Gives each principal proxy ID 1 and its principal type, so a new, unsaved item already
        /// has an owner, group, creator and modifier. Load and Insert overwrite these IDs.
        /// </summary>
        public CReportListItem()
        {
            //instantiate cownership and cuser
            moOwner = new CSecurityObjectProxy();
            moOwningGroup = new CSecurityObjectProxy();
            moCreator = new CSecurityObjectProxy();
            moModifiedBy = new CSecurityObjectProxy();

            moOwner.ID = 1;
            moOwner.PrincipalType = SecurityPrincipalTypeEnum.User;

            moOwningGroup.ID = 1;
            moOwningGroup.PrincipalType = SecurityPrincipalTypeEnum.Group;

            moCreator.ID = 1;
            moCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;

            moModifiedBy.ID = 1;
            moModifiedBy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
        }

        #region API

        public int OID
        {
            get
            {
                return miOID;
            }
        }

        public ReportTypeEnum ReportType
        {
            get
            {
                return meReportType;
            }
        }

        public string ReportName
        {
            get
            {
                return msReportName;
            }
            // Trims the value, so surrounding spaces never reach the database; a null value throws
            // when Trim is called. Marks the item dirty and flags the name for validation.
            set
            {
                msReportName = value.Trim();
                meEditFlag |= ReportObjEditFlags.efIsDirty;
                meValidateFlag |= ReportObjValidateFlags.vfValidateName;
            }
        }

        /// <summary>
        /// When the report object is loaded, the answer comes from its live parameter count, so an
        /// unsaved edit shows at once. Otherwise the stored column value is returned.
        /// </summary>
        public bool IsParameterized
        {
            get
            {
                bool lbIsParameterized = false;

                if (moReport == null)
                {
                    lbIsParameterized = mbIsParameterized;
                }
                else
                {
                    if (moReport.MasterView.Parameters.Count > 0)
                        lbIsParameterized = true;
                    else
                        lbIsParameterized = false;
                }

                return lbIsParameterized;
            }
        }

        public int Position
        {
            get
            {
                return miPosition;
            }
            // Saved as DisplayPosition; any integer is accepted.
            set
            {
                miPosition = value;
                meEditFlag |= ReportObjEditFlags.efIsDirty;
            }
        }

        public CSecurityObjectProxy Creator
        {
            get
            {
                return moCreator;
            }
        }

        public CSecurityObjectProxy Owner
        {
            get
            {
                return moOwner;
            }
        }

        public CSecurityObjectProxy OwningGroup
        {
            get
            {
                return moOwningGroup;
            }
        }

        public CEntityProxy SecurityLabel
        {
            get
            {
                return moSecurityLabel;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return mdtCreatedDate;
            }
        }

        public DateTime ModifiedDate
        {
            get
            {
                return mdtModifiedDate;
            }
        }

        public CSecurityObjectProxy ModifiedBy
        {
            get
            {
                return moModifiedBy;
            }
        }

        /// <summary>
        /// Delete raises an error for system-defined items and leaves the database untouched.
        /// </summary>
        public bool IsSystemDefined
        {
            get
            {
                return mbIsSystemDefined;
            }
            set
            {
                mbIsSystemDefined = value;
                meEditFlag |= ReportObjEditFlags.efIsDirty;
            }
        }

        public int EntityTypeCode
        {
            get
            {
                return miEntityTypeCode;
            }
        }

        public bool IsDefault
        {
            get
            {
                return mbIsDefault;
            }
            // Also sets efDefaultChanged, which Update requires before it clears the default flag
            // on other reports of the same entity type. Setting false still sets the bit, but the
            // clearing runs only when the value is true.
            set
            {
                mbIsDefault = value;
                meEditFlag |= ReportObjEditFlags.efIsDirty;
                meEditFlag |= ReportObjEditFlags.efDefaultChanged;
            }
        }


        public CReport Report
        {
            get
            {
                // Builds the report only once, and only for a persistent item. A new item returns
                // null here until a report is assigned.
                if ((moReport == null) && (meObjectStatus == ObjectStatus.Persistent))
                {
                    string lsMessage = string.Empty;

                    // When the loaded query XML is empty, both XML columns are read again from
                    // tblReports by ReportID. If that still finds nothing, the empty strings are
                    // wrapped as they are.
                    if ((string.IsNullOrEmpty(msQueryXML)))
                    {
                        // We must restore from the DB!
                        CPassThroughQuery loQuery = new CPassThroughQuery();
                        DataTable mrsReport = null;
                        lsMessage = string.Empty;
                        loQuery.SQL = "SELECT QueryXML,LayoutXML" + " FROM " + "tblReports" + " WHERE " + "ReportID" + " = " + miOID.ToString();;

                        mrsReport = moPersistCtx.Execute(loQuery);

                        if (mrsReport != null && mrsReport.Rows.Count > 0)
                        {
                            msQueryXML = mrsReport.Rows[0]["QueryXML"]?.ToString() ?? "";
                            msLayoutXML = mrsReport.Rows[0]["LayoutXML"]?.ToString() ?? "";
                        }
                    }

                    IXMLSerializer loReport = new CReport();
                    // Wraps both strings in CDATA sections inside a reportitems element, the same
                    // shape that DeserializeReport reads back from Serialize.
                    lsMessage = "<reportitems><queryxml><![CDATA[" + msQueryXML + "]]></queryxml>";
                    lsMessage = lsMessage + "<layoutxml><![CDATA[" + msLayoutXML + "]]></layoutxml></reportitems>";
                    loReport.Deserialize(lsMessage);
                    moReport = (CReport)loReport;
                }

                return moReport;
            }
            // Marks the item dirty and report-changed. The XML strings are not rebuilt here; they
            // are regenerated from this object at the next Insert or Update.
            set
            {
                moReport = value;
                meEditFlag |= ReportObjEditFlags.efIsDirty;
                meEditFlag |= ReportObjEditFlags.efReportChanged;
            }
        }

        #endregion

        #region "Implements of IEntity"

        int IEntity.EntityID
        {
            get
            {
                return miOID;
            }
        }

        string IEntity.EntityIDName
        {
            get
            {
                return msReportName;
            }
        }

        /// <summary>
        /// The interface reports a fixed code. The public EntityTypeCode instead holds the entity
        /// type that the report's master view targets.
        /// </summary>
        int IEntity.EntityTypeCode
        {
            get
            {
                return 55;
            }
        }

        string IEntity.EntityTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        int IEntity.MajorVersion
        {
            get
            {
                return 0;
            }
        }

        int IEntity.MinorVersion
        {
            get
            {
                return 0;
            }
        }

        #endregion

        #region "Implements of IPersistData"

        string IPersistData.ID
        {
            get
            {
                return miOID.ToString();
            }
        }

        /// <summary>
        /// Returns -1 for dirty and 0 for clean, so callers should test for non-zero rather than
        /// for 1.
        /// </summary>
        int IPersistData.IsDirty
        {
            get
            {
                if ((meEditFlag & ReportObjEditFlags.efIsDirty) == ReportObjEditFlags.efIsDirty)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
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

        /// <summary>
        /// Clears every edit and validation bit; it is called after Load and after successful
        /// saves.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            meEditFlag = ReportObjEditFlags.efNoChange;
            meValidateFlag = ReportObjValidateFlags.vfNotSet;
        }

        /// <summary>
        /// Ignores any argument other than CLoadFromDataset. It reads every column from the row, so
        /// the list's query must return all of them, including the Name and XML columns. Convert
        /// throws on a DBNull in the integer, boolean and date columns, while the string columns
        /// fall back to empty text.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                CLoadFromDataset oArgument;
                DataRow rsReport;

                oArgument = (CLoadFromDataset)poArgument;
                rsReport = oArgument.Fields;
                miOID = Convert.ToInt32(rsReport["ReportID"]);
                msReportName = Convert.ToString(rsReport["ReportName"]);
                meReportType = (ReportTypeEnum)Convert.ToInt32(rsReport["ReportType"]);
                mbIsParameterized = Convert.ToBoolean(rsReport["IsParameterized"]);
                miPosition = Convert.ToInt32(rsReport["DisplayPosition"]);
                moCreator.ID = Convert.ToInt32(rsReport["CreatorId"]);
                moCreator.Name = rsReport["CreatorIDName"]?.ToString() ?? "";
                moOwner.ID = Convert.ToInt32(rsReport["OwnerID"]);
                moOwner.Name = rsReport["OwnerIDName"]?.ToString() ?? "";
                moOwningGroup.ID = Convert.ToInt32(rsReport["OwningGroupID"]);
                moOwningGroup.Name = rsReport["OwningGroupIDName"]?.ToString() ?? "";
                moModifiedBy.ID = Convert.ToInt32(rsReport["ModifiedByUserID"]);
                moModifiedBy.Name = rsReport["ModifiedByUserIDName"]?.ToString() ?? "";

                // SecurityLabelID is the only nullable column handled this way. The label proxy is
                // created once and reused, and a null label clears it.
                if (rsReport["SecurityLabelID"] != System.DBNull.Value)
                {
                    if (moSecurityLabel == null)
                    {
                        moSecurityLabel = new CEntityProxy();
                        moSecurityLabel.EntityTypeCode = 30;
                    }
                    moSecurityLabel.EntityID = Convert.ToInt32(rsReport["SecurityLabelID"]);
                    moSecurityLabel.EntityIDName = rsReport["SecurityLabelIDName"]?.ToString() ?? "";
                }
                else
                {
                    moSecurityLabel = null;
                }
                mdtCreatedDate = Convert.ToDateTime(rsReport["CreatedDate"]);
                mdtModifiedDate = Convert.ToDateTime(rsReport["ModifiedDate"]);
                moModifiedBy.ID = Convert.ToInt32(rsReport["ModifiedByUserID"]);
                mbIsSystemDefined = Convert.ToBoolean(rsReport["IsSystemDefined"]);
                miEntityTypeCode = Convert.ToInt32(rsReport["EntityTypeCode"]);
                msEntityTypeCodeName = rsReport["EntityTypeCodeName"]?.ToString() ?? "";
                mbIsDefault = Convert.ToBoolean(rsReport["IsDefault"]);

                // Drops any previously built report, so the next Report read rebuilds it from the
                // freshly loaded XML.
                moReport = null;
                msQueryXML = rsReport["QueryXML"]?.ToString() ?? "";
                msLayoutXML = rsReport["LayoutXML"]?.ToString() ?? "";

                // Marks the item persistent and clean, since its fields now match the row.
                meObjectStatus = ObjectStatus.Persistent;
                mbCacheInfo = oArgument.Cache;
                msObjectSpaceID = oArgument.ObjectSpaceID;

                ((IPersistData)this).ResetDirty();
            }
        }

        /// <summary>
        /// Refuses system-defined items before touching the database. Otherwise, inside a
        /// transaction, it deletes the row only if the row also meets the adaptor's access
        /// condition for the current user, then removes label entries for the same ID. When no row
        /// is affected, an error is raised.
        /// </summary>
        void IPersistData.Delete()
        {
            string sAccessCheck = string.Empty;

            if (mbIsSystemDefined)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_DELETE_SYSTEM_DEFINED_REPORT, "CReportListItem:IPersistData_Delete");
                return;
            }

            moPersistCtx.BeginTrans();
            
            CPassThroughQuery loQuery = new CPassThroughQuery();

            loQuery.SQL = "DELETE FROM " + "tblReports" + " WHERE " + "ReportID" + " = " + miOID.ToString();

            // fetch the user and super objects
            var loDB = (IDB)moPersistCtx;

            //fetch the current user
            var loUser = loDB.Session.WhoAmI;
            sAccessCheck = moPersistCtx.Adaptor().AccessCheckCondition(loUser.UserID, loUser.PrimaryGroup.ID, loUser.OUGroups.GetString(), loUser.UserGroups.GetString(), (int)loDB.Schema.Entities.GetEntityByTypeCode(55).UserPrivileges.GetPrivilegeByGroup(39).AccessLevel, 8, "tblReports", "ReportID", 55);

            // An empty condition means no restriction, so the base DELETE runs as it is. A
            // non-empty condition is ANDed in parentheses, so its OR terms cannot widen the match.
            if (sAccessCheck.Length > 0)
            {
                loQuery.SQL = loQuery.SQL + " AND (" + sAccessCheck + ")";
            }
                        
            // More than zero affected rows means the row existed and passed the access condition;
            // only then are the label entries removed.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                // delete label ace entries 
                loQuery.SQL = " DELETE FROM " + "tblExtLabelAce" + " WHERE " + "EntityObjectID" + " = " + miOID.ToString() + " AND " + "BaseEntityTypeCode" + " = " + 55.ToString();
                moPersistCtx.ExecuteNonQuery(loQuery);

                meObjectStatus = ObjectStatus.TransientDirty;
            }
            else
            {
                moPersistCtx.EndTrans(TransactionEnum.RollbackTransaction);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_REPORT, "CReportListItem:IPersistData_Delete");
                return;
            }
        
            meObjectStatus = ObjectStatus.TransientDirty;

            moPersistCtx.EndTrans(TransactionEnum.CommitTransaction);

        }

        /// <summary>
        /// Opens the transaction first so that a failed validation can roll back. The XML and
        /// parameter flag are regenerated from moReport, and the entity type code is looked up from
        /// its master view before the INSERT, so a report must be assigned. The new ID comes from
        /// the value generator and is kept only when the INSERT affects a row.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            var loDB = (IDB)moPersistCtx;

            moPersistCtx.BeginTrans();

            if (pbValidate && !((IPersistData)this).Validate())
            {
                moPersistCtx.EndTrans(TransactionEnum.RollbackTransaction);
                return;
            }
            
            DeserializeReport(moReport);
            // The stored entity type always follows the report's master view, replacing any
            // earlier value.
            miEntityTypeCode = loDB.Schema.Entities.GetEntityBySchemaName(moReport.MasterView.EntityName).EntityTypeCode;

            // Save the current date and time
            DateTime tdtNow = modDateTime.UTCNow();

            // Get an objectID for the object that we are creating.
            CAutoValueGenerator loObjectID = new CAutoValueGenerator();
            // The generator returns the ID as a string. It goes into the SQL unchanged and is
            // converted to int only after the insert succeeds.
            string objIDString = loObjectID.GetNextID(moPersistCtx, 55);
            CPassThroughQuery loQuery = new CPassThroughQuery();

            loQuery.SQL = " INSERT INTO " + "tblReports" + " (" + "ReportID" + "," + "ReportName" + "," + "ReportType" + "," + "IsParameterized" + "," + "DisplayPosition" + "," + "SecurityLabelID" + "," + "CreatorID" + "," + "OwnerID" + "," + "OwningGroupID" + "," + "CreatedDate" + "," + "ModifiedDate" + "," + "ModifiedByUserID" + "," + "IsSystemDefined" + "," + "EntityTypeCode" + "," + "IsDefault" + "," + "QueryXML" + "," + "LayoutXML" + ") VALUES (";
            loQuery.SQL = loQuery.SQL + objIDString + "," + moPersistCtx.Adaptor().DBStringW(msReportName, false, 255) + ",";
            loQuery.SQL = loQuery.SQL + ((int)meReportType).ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsParameterized) + ",";
            loQuery.SQL = loQuery.SQL + miPosition.ToString() + ",";
            // New reports always start without a security label.
            loQuery.SQL = loQuery.SQL + "NULL" + ",";	// empty security label 
            // The creator column takes the audit user ID, while the owner takes UserID and the
            // group takes PrimaryGroupID.
            loQuery.SQL = loQuery.SQL + moPersistCtx.UserAuditID.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.UserID.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.PrimaryGroupID.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBDateTime(tdtNow) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBDateTime(tdtNow) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.UserAuditID.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined) + ",";
            loQuery.SQL = loQuery.SQL + miEntityTypeCode.ToString() + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBBool(mbIsDefault) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBStringW(msQueryXML, true, 255) + ",";
            loQuery.SQL = loQuery.SQL + moPersistCtx.Adaptor().DBStringW(msLayoutXML, true, 255) + ")";

            // If no row was inserted, miOID, the principals and the status stay unchanged, and the
            // transaction is still committed.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                miOID = Convert.ToInt32(objIDString);

                moCreator.ID = moPersistCtx.UserAuditID;
                moOwner.ID = moPersistCtx.UserID;
                moOwningGroup.ID = moPersistCtx.PrimaryGroupID;
                moModifiedBy.ID = moPersistCtx.UserAuditID; ;
                mdtCreatedDate = tdtNow;
                mdtModifiedDate = tdtNow;

                // Keeps a single default per entity type. Every other report with the same
                // EntityTypeCode has IsDefault cleared and ModifiedDate touched, within the same
                // transaction. Example: inserting a default report for entity type 7 clears
                // IsDefault on all other type 7 rows.
                if (mbIsDefault == true)
                {
                    loQuery.SQL = " UPDATE " + "tblReports" + " SET " + "IsDefault" + " = " + moPersistCtx.Adaptor().DBBool(false);
                    loQuery.SQL = loQuery.SQL + "," + "ModifiedDate" + " = " + moPersistCtx.Adaptor().DBDateTime(tdtNow);
                    loQuery.SQL = loQuery.SQL + " WHERE " + "ReportID" + " <> " + miOID.ToString() + " AND " + "EntityTypeCode" + " = " + miEntityTypeCode.ToString();

                    moPersistCtx.ExecuteNonQuery(loQuery);
                }

                ((IPersistData)this).ResetDirty();
                meObjectStatus = ObjectStatus.Persistent;
            }

            moPersistCtx.EndTrans(TransactionEnum.CommitTransaction);
        }

        /// <summary>
        /// Regenerates the XML and entity type from moReport, then writes every editable column for
        /// this ReportID, limited by the adaptor's access condition. The creator, owner, group and
        /// report type columns are never changed here.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            string sAccessCheck = string.Empty;

            if (pbValidate && !((IPersistData)this).Validate())
                return;
            
            var loDB = (IDB)moPersistCtx;

            // The XML written is always rebuilt from the report; reading Report fills it on a
            // persistent item whose report was never read.
            DeserializeReport(Report);
            miEntityTypeCode = loDB.Schema.Entities.GetEntityBySchemaName(moReport.MasterView.EntityName).EntityTypeCode;

            DateTime tdtNow = modDateTime.UTCNow();

            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = " UPDATE " + "tblReports" + " SET ";
            loQuery.SQL = loQuery.SQL + "ReportName" + " = " + moPersistCtx.Adaptor().DBStringW(msReportName, false, 255);
            loQuery.SQL = loQuery.SQL + "," + "DisplayPosition" + " = " + miPosition.ToString();
            loQuery.SQL = loQuery.SQL + "," + "ModifiedByUserID" + " = " + moPersistCtx.UserAuditID.ToString();
            loQuery.SQL = loQuery.SQL + "," + "ModifiedDate" + " = " + moPersistCtx.Adaptor().DBDateTime(tdtNow);
            loQuery.SQL = loQuery.SQL + "," + "IsSystemDefined" + " = " + moPersistCtx.Adaptor().DBBool(mbIsSystemDefined);
            loQuery.SQL = loQuery.SQL + "," + "IsDefault" + " = " + moPersistCtx.Adaptor().DBBool(mbIsDefault);
            loQuery.SQL = loQuery.SQL + "," + "EntityTypeCode" + " = " + miEntityTypeCode.ToString();
            loQuery.SQL = loQuery.SQL + "," + "IsParameterized" + " = " + moPersistCtx.Adaptor().DBBool(mbIsParameterized);
            loQuery.SQL = loQuery.SQL + "," + "QueryXML" + " = " + moPersistCtx.Adaptor().DBStringW(msQueryXML, true, 255);
            loQuery.SQL = loQuery.SQL + "," + "LayoutXML" + " = " + moPersistCtx.Adaptor().DBStringW(msLayoutXML, true, 255);
            loQuery.SQL = loQuery.SQL + " WHERE " + "ReportID" + " = " + miOID.ToString();

            // fetch the user and super objects
            loDB = (IDB)moPersistCtx;

            //fetch the current user
            var loUser = loDB.Session.WhoAmI;
            sAccessCheck = moPersistCtx.Adaptor().AccessCheckCondition(loUser.UserID, loUser.PrimaryGroup.ID, loUser.OUGroups.GetString(), loUser.UserGroups.GetString(), (int)loDB.Schema.Entities.GetEntityByTypeCode(55).UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, 4, "tblReports", "ReportID", 55);

            if (sAccessCheck.Length > 0)
            {
                loQuery.SQL = loQuery.SQL + " AND (" + sAccessCheck + ")";
            }
                        

            // Zero affected rows, whether the row is missing or the access condition excluded it,
            // raises an error and leaves the dirty flags set.
            if (moPersistCtx.ExecuteNonQuery(loQuery) > 0)
            {
                moModifiedBy.ID = moPersistCtx.UserAuditID;
                mdtModifiedDate = tdtNow;

                // Clears the other defaults only when IsDefault is true and was assigned since the
                // last reset. Saving a report that was already default therefore leaves the other
                // rows alone.
                if ((mbIsDefault == true) && (Convert.ToInt32(meEditFlag & ReportObjEditFlags.efDefaultChanged) == (int)ReportObjEditFlags.efDefaultChanged))
                {
                    loQuery.SQL = " UPDATE " + "tblReports" + " SET " + "IsDefault" + " = " + moPersistCtx.Adaptor().DBBool(false);
                    loQuery.SQL = loQuery.SQL + "," + "ModifiedDate" + " = " + moPersistCtx.Adaptor().DBDateTime(tdtNow);
                    loQuery.SQL = loQuery.SQL + " WHERE " + "ReportID" + " <> " + miOID.ToString() + " AND " + "EntityTypeCode" + " = " + miEntityTypeCode.ToString();

                    moPersistCtx.ExecuteNonQuery(loQuery);
                }

                ((IPersistData)this).ResetDirty();
            }
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_REPORT, "CReportListItem:IPersistData_Update");
                return;
            }
            
        }

        /// <summary>
        /// Reading Report here loads it from the database for a persistent item, so this call also
        /// prepares moReport for DeserializeReport. It checks that a report exists and that the
        /// name is not empty, raising a separate error for each failure. It then returns the
        /// report's own validation result, run with the context as database.
        /// </summary>
        bool IPersistData.Validate()
        {
            if (Report == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_REPORT_NOTSET, "CReportListItem:Validate");
                return false;
            }
            if (string.IsNullOrEmpty(msReportName))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_REPORTNAME_NOTSET, "CReportListItem:Validate");
                return false;
            }

            return moReport.Validate((IDB)moPersistCtx);
        }

        #endregion

        #region "helper methods"

        /// <summary>
        /// Flattens the report for storage. It serializes poReport, sets the parameter flag from
        /// the master view's parameters (false when there is no master view), and extracts the
        /// query and layout text from the reportitems XML into the fields that Insert and Update
        /// write.
        /// </summary>
        private void DeserializeReport(CReport poReport)
        {
            string sSerialized = ((IXMLSerializer)poReport).Serialize();

            if (poReport.MasterView == null)
            {
                mbIsParameterized = false;
            }
            else
            {
                if (poReport.MasterView.Parameters.Count > 0)
                    mbIsParameterized = true;
                else
                    mbIsParameterized = false;
            }
            var loDoc = new XmlDocument();

            loDoc.LoadXml(sSerialized);

            // InnerText returns the CDATA content without its wrapper, so the stored strings match
            // what the Report getter later wraps again.
            XmlNode oNode = loDoc.SelectSingleNode("/reportitems/queryxml");
            msQueryXML = oNode.InnerText;
            oNode = loDoc.SelectSingleNode("/reportitems/layoutxml");
            msLayoutXML = oNode.InnerText;
        }

        #endregion
    }
}
