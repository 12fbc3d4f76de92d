/*
 * Exposes document-management operations that callers drive through CDmsEntity attribute bags and
 * CLookup references, turning each call into work on the library's managers for documents, data
 * list items, record series, annotations, comments, security, scheduling, retention and workflow
 * logs. LoginEx stores a session context whose master DB serves users, security labels, jobs,
 * retention labels and DB connectors. OpenDB mounts a content database separately for each calling
 * thread, and the document, data, record-series, annotation, comment, file-store, audit and
 * workflow-log managers read it through moDB. Reads build a template entity of typed attribute
 * shells and let a fill strategy copy the library object into it; writes go the other way through
 * the private FillObjTo* methods. The expected order is Start or Login, then OpenDB on each
 * working thread, then service calls, then CloseDB and Logout or Stop.
 */
using System;
using System.Linq;
using System.Text;
using wkflib;
using renvevex;
using dmsHelper;

namespace LibDmsSvr20
{
    /// <summary>
    /// Implements IService so a service manager can start it (which logs in) and stop it (which
    /// closes the caller's DB and logs out). Every other public method assumes a session exists,
    /// and most also need OpenDB to have run on the calling thread. Type checks raise
    /// ERR_TYPE_MISSMATCH_2 through modErrorHandling and then return the method's default value
    /// (false, 0 or null) should that call return.
    /// </summary>
    public class CDmsService : IService
    {

        #region Private Memeber Variables

        /// <summary>
        /// Session from the authentication manager; a plain field, so every thread shares it. It
        /// supplies MasterDB for the user, security, scheduler, retention and connector calls and
        /// the identity that impersonation compares against. It is null until LoginEx runs and
        /// again after Logout, so a login must come before any method that reads it.
        /// </summary>
        private CSessionContext moSessionCtx = null;
        // each thread (activity) opens its own DB, so activities running at the same time keep their own open DB
        private readonly System.Threading.ThreadLocal<CDB> moThreadDB = new System.Threading.ThreadLocal<CDB>();
        /// <summary>
        /// Reads and writes touch only the calling thread's slot: after OpenDB on one thread, moDB
        /// read on another thread stays null until that thread opens its own DB, and CloseDB
        /// unmounts only the caller's DB.
        /// </summary>
        private CDB moDB { get { return moThreadDB.Value; } set { moThreadDB.Value = value; } }
        /// <summary>
        /// Set from Impersonate's result and cleared by RevertToSelf; shared by all threads. While
        /// it is true, a further Impersonate returns false without switching user, which makes
        /// AddComment and audit-record saves for another user return 0.
        /// </summary>
        private bool mbImpersonated = false;
        /// <summary>
        /// Returned as ServiceName and also used by Start as the configuration section that holds
        /// the service user name.
        /// </summary>
        private const string RENRATO_DMS_SERVICE = "DmsService";
        private const string MULTISELECT_DELIMITER = ";";

        //for the wflib interface
        private IServiceManager moServiceManager = null;
        /// <summary>
        /// State reported through the State property: ssStopped from construction and after Stop,
        /// ssRunning after Start.
        /// </summary>
        private EnumServiceState meState;
        /// <summary>
        /// Access mode taken by Login and LoginEx; LoginEx casts it to AccessModeEnum by numeric
        /// value, so amNone, amFullAccess and amViewOnly pass on as 0, 1 and 2, and reordering
        /// these members changes which library mode each one maps to.
        /// </summary>
        public enum EnumUserAccessMode
        {
            amNone,
            amFullAccess,
            amViewOnly
        }

        #endregion Private Memeber Variables

        #region Constrcutor

        /// <summary>
        /// Starts stopped, with no session and no impersonation. The moDB assignment clears only
        /// the constructing thread's slot; every other thread's slot starts as null anyway.
        /// </summary>
        public CDmsService()
        {
            this.meState = EnumServiceState.ssStopped;
            this.mbImpersonated = false;
            this.moSessionCtx = null;
            this.moDB = null;
        }

        #endregion Constrcutor

        #region Public Methods

        #region Workflow

        /// <summary>
        /// Copies a WorkflowInstance attribute bag into a new CWkfInstanceLogItem and registers it
        /// with the workflow log manager on this thread's DB, returning that manager's result. A
        /// bag whose TypeName is anything else raises the mismatch error and yields false.
        /// </summary>
        public bool RegisterWorkflow(CDmsEntity poDocEntity)
        {
            CSecurityObjectProxy oSoProxy = null;
            CWorkflowLogManager oWkfLogManager = null;
            CWkfInstanceLogItem oWkfInstItem = null;
            bool funcRetVal = false;
            string[] sError = null;

            // The log manager is bound to moDB before the type check runs, so it works on whatever
            // DB the calling thread opened.
            oWkfLogManager = new CWorkflowLogManager();
            oWkfLogManager.DB = this.moDB;

            if (poDocEntity.TypeName != "WorkflowInstance")
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "WorkflowInstance";
                sError[1] = poDocEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: RegisterWorkflow Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            oWkfInstItem = new CWkfInstanceLogItem();
            // Attributes holding a null value are skipped, so the log item keeps its own defaults
            // for them, and names outside the switch are ignored. The case labels must match the
            // names CreateProcessEntityTemplate gives its attributes, including the spelling
            // "Workflow Defifnition Id".
            foreach (IAttribute oAttrib in poDocEntity.Attributes)
            {
                if ((oAttrib.IsNullValue != true))
                {
                    switch (oAttrib.Name)
                    {
                        case "Id":
                            // Convert.ToInt32 throws on a non-numeric value, which aborts the
                            // registration before anything is sent to the manager.
                            oWkfInstItem.ID = Convert.ToInt32(oAttrib.Value);
                            break;
                        case "Workflow Defifnition Id":
                            oWkfInstItem.WorkflowDefID = Convert.ToInt32(oAttrib.Value);
                            break;
                        case "Process Name":
                            oWkfInstItem.Name = (String)oAttrib.Value;
                            break;
                        case "CreatedOn":
                            // Convert.ToDateTime parses a string value with the current culture's
                            // date format; DateTime values pass through unchanged.
                            oWkfInstItem.CreatedOn = Convert.ToDateTime(oAttrib.Value);
                            break;
                        case "StartedOn":
                            oWkfInstItem.StartedOn = Convert.ToDateTime(oAttrib.Value);
                            break;
                        case "FinishedOn":
                            oWkfInstItem.FinishedOn = Convert.ToDateTime(oAttrib.Value);
                            break;
                        case "Scheduled Start Time":
                            oWkfInstItem.ScheduledStartTime = Convert.ToDateTime(oAttrib.Value);
                            break;
                        case "Scheduled End Time":
                            oWkfInstItem.ScheduledEndTime = Convert.ToDateTime(oAttrib.Value);
                            break;
                        case "Scheduled Timeout":
                            oWkfInstItem.ScheduledTimeout = Convert.ToDateTime(oAttrib.Value);
                            break;
                        case "Priority":
                            // Priority is a value holder on the log item; only its Value is
                            // written here.
                            oWkfInstItem.Priority.Value = Convert.ToInt32(oAttrib.Value);
                            break;
                        case "Creator Id":
                            // The creator becomes StartedByUser as a security-object proxy that
                            // carries only the user ID and the AuditUser principal type.
                            oSoProxy = new CSecurityObjectProxy();
                            // the workflow log takes its starter as an audit user
                            oSoProxy.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
                            oSoProxy.ID = Convert.ToInt32(oAttrib.Value);
                            oWkfInstItem.StartedByUser = oSoProxy;
                            break;
                    }
                }
            }

            // An entity with no Id attribute, or a null one, leaves the log item's ID at its
            // default before it is registered.
            return oWkfLogManager.RegisterWorkflow(oWkfInstItem);
        }

        /// <summary>
        /// Removes a workflow instance from the workflow log on this thread's DB. The lookup must
        /// be typed "WorkflowInstance"; anything else raises the mismatch error and returns false.
        /// </summary>
        public bool UnregisterWorkflow(CLookup poLookup)
        {
            CEntityProxy oLinkedEntity = null;
            bool funcRetVal = false;
            string[] sError = null;

            if (poLookup.EntityType != "WorkflowInstance")
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "WorkflowInstance";
                sError[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: UnregisterWorkflow Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            var oWfManager = new CWorkflowLogManager();
            oWfManager.DB = this.moDB;

            // The instance is passed as a proxy holding the lookup's ID with the fixed type code
            // 23, the same code LinkEntityToWorkflow uses for the workflow side; the lookup's own
            // EntityTypeCode is not read.
            oLinkedEntity = new CEntityProxy();
            oLinkedEntity.EntityID = poLookup.EntityID;
            oLinkedEntity.EntityTypeCode = 23;

            return oWfManager.UnregisterWorkflow((IEntity)oLinkedEntity);
        }

        #endregion Workflow

        #region Load/Unload DB

        /// <summary>
        /// Returns the value of the first IntervalTypeEnum element whose label contains
        /// psIntervalType, ignoring case under the current culture, or 0 when none matches. For
        /// example, with labels "Days" and "Months" the argument "mon" returns the value of Months.
        /// An empty argument matches the first element, because IndexOf with an empty string
        /// returns 0, and null throws ArgumentNullException. The enum is read from the session's
        /// master DB, so a login is needed but not OpenDB.
        /// </summary>
        public int GetIntervalTypeID(string psIntervalType)
        {
            int iRetVal = 0;

            var enumVar = moSessionCtx.MasterDB.Schema.BulkRetriveEnumElements("IntervalTypeEnum");

            foreach (CElement oEn in enumVar)
            {
                if ((oEn.Label.IndexOf(psIntervalType, System.StringComparison.CurrentCultureIgnoreCase) >= 0))
                {
                    iRetVal = oEn.Value;
                    break;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Archives the entity named by the lookup through the manager for its EntityType: record
        /// series through CRecordSeriesManager, data entities through CDataManager and documents
        /// through CDocumentManager, the last two with the reason. Any other EntityType matches no
        /// case and returns false.
        /// </summary>
        public bool MarkAsArchive(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "RecordSeries":
                    var _rsManager = new CRecordSeriesManager();
                    _rsManager.DB = this.moDB;
                    // In this branch the type code comes from modAppConstants rather than from the
                    // lookup, and the reason is not passed on to the record-series manager.
                    oDmsEntity.EntityTypeCode = (int)modAppConstants.EntityTypeCodeEnum.etRecordSeries;
                    funcRetVal = _rsManager.MarkAsArchive((IEntity)oDmsEntity);
                    break;
                case "DataEntity":
                    var _dataManager = new CDataManager();
                    _dataManager.DB = this.moDB;
                    // Data entities and documents keep the lookup's own EntityTypeCode, so typed
                    // codes reach the manager unchanged.
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataManager.ArchiveDataListItem((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.ArchiveDocument((IEntity)oDmsEntity, psReason);
                    break;
            }

            return funcRetVal;
        }

        /// <summary>
        /// Same dispatch as MarkAsArchive, calling each manager's mark-as-record operation; the
        /// reason is passed for data entities and documents, and an EntityType outside the three
        /// cases returns false here too.
        /// </summary>
        public bool MarkAsRecord(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "RecordSeries":
                    var _rsManager = new CRecordSeriesManager();
                    _rsManager.DB = this.moDB;
                    // As in MarkAsArchive, the record-series branch sets the type code from
                    // modAppConstants and drops psReason.
                    oDmsEntity.EntityTypeCode = (int)modAppConstants.EntityTypeCodeEnum.etRecordSeries;
                    funcRetVal = _rsManager.MarkAsRecord((IEntity)oDmsEntity);
                    break;
                case "DataEntity":
                    var _dataListManager = new CDataManager();
                    _dataListManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataListManager.MarkDataListItemAsRecord((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.MarkDocumentAsRecord((IEntity)oDmsEntity, psReason);
                    break;
            }

            return funcRetVal;
        }

        /// <summary>
        /// Marks a data entity or document as vital with the reason and returns the manager's
        /// result. Unlike MarkAsArchive and MarkAsRecord, every other EntityType, record series
        /// included, takes the default branch and returns true without any action.
        /// </summary>
        public bool MarkAsVital(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "DataEntity":
                    var _dataManager = new CDataManager();
                    _dataManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataManager.MarkDataListItemAsVital((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.MarkDocumentAsVital((IEntity)oDmsEntity, psReason);
                    break;
                default:
                    funcRetVal = true;
                    break;
            }
            return funcRetVal;
        }

        /// <summary>
        /// Places a data entity or document on hold with the reason and returns the manager's
        /// result; any other EntityType, record series included, returns true with no action.
        /// </summary>
        public bool PutOnHold(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "DataEntity":
                    var _dataManager = new CDataManager();
                    _dataManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataManager.DataListItemPutOnHold((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.DocumentPutOnHold((IEntity)oDmsEntity, psReason);
                    break;
                default:
                    funcRetVal = true;
                    break;
            }

            return funcRetVal;
        }

        /// <summary>
        /// Reverses PutOnHold by releasing the hold through the data or document manager with the
        /// reason; other EntityTypes return true untouched, matching PutOnHold's handling of them.
        /// </summary>
        public bool ResetPutOnHold(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "DataEntity":
                    var _dataManager = new CDataManager();
                    _dataManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataManager.ReleaseDataListItemOnHold((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.ReleaseDocumentOnHold((IEntity)oDmsEntity, psReason);
                    break;
                default:
                    funcRetVal = true;
                    break;
            }

            return funcRetVal;
        }

        /// <summary>
        /// Undoes MarkAsVital for data entities and documents; any other EntityType returns true,
        /// as in MarkAsVital.
        /// </summary>
        public bool UnmarkAsVital(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "DataEntity":
                    var _dataManager = new CDataManager();
                    _dataManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataManager.UnmarkDataListItemAsVital((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.UnmarkDocumentAsVital((IEntity)oDmsEntity, psReason);
                    break;
                default:
                    funcRetVal = true;
                    break;
            }
            return funcRetVal;
        }

        /// <summary>
        /// Undoes MarkAsRecord for data entities and documents only. Record series, which
        /// MarkAsRecord handles, take the default branch here and return true without being
        /// changed.
        /// </summary>
        public bool UnmarkAsRecord(CLookup poEntity, string psReason)
        {
            CEntityProxy oDmsEntity = null;
            bool funcRetVal = false;

            oDmsEntity = new CEntityProxy();
            oDmsEntity.EntityID = poEntity.EntityID;
            switch (poEntity.EntityType)
            {
                case "DataEntity":
                    var _dataManager = new CDataManager();
                    _dataManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _dataManager.UnMarkDataListItemAsRecord((IEntity)oDmsEntity, psReason);
                    break;
                case "Document":
                    var _documentManager = new CDocumentManager();
                    _documentManager.DB = this.moDB;
                    oDmsEntity.EntityTypeCode = poEntity.EntityTypeCode;
                    funcRetVal = _documentManager.UnmarkDocumentAsRecord((IEntity)oDmsEntity, psReason);
                    break;
                default:
                    funcRetVal = true;
                    break;
            }
            return funcRetVal;
        }

        /// <summary>
        /// Writes the current version of each document selected by the lookup into psFolderPath and
        /// returns a list that maps each document's OID, as text, to the path that was written. A
        /// record series selects its documents, a data entity selects documents whose parent ID and
        /// parent type code both match, and a document selects itself; any other EntityType returns
        /// an empty list without querying.
        /// </summary>
        public CKeyValueList ExportDocumentToFolder(CLookup poEntity, string psFolderPath)
        {
            Condition oCon = null;
            CQuery oQry = null;
            CKeyValueList funcRetVal = null;
            System.Text.StringBuilder sbFilename = new System.Text.StringBuilder();
            string filePath = string.Empty;
            int iCindex = 0;
            string sCopiedFilePath = string.Empty;

            funcRetVal = new CKeyValueList();
            // The folder goes through StripPathSeperatorFromRight and then gets exactly one
            // directory separator appended, so joining it with a file name later yields folder,
            // separator and name.
            string sFolderPath = basFileManagement.StripPathSeperatorFromRight(psFolderPath, System.IO.Path.DirectorySeparatorChar.ToString()) + System.IO.Path.DirectorySeparatorChar;
            oQry = new CQuery();
            oQry.ColumnSet = ColumnSetEnum.csAllColumns;
            oQry.EntityName = "tblDocument";
            oQry.Criteria = new ConditionExpression();
            // The conditions added below are combined with AND.
            oQry.Criteria.LogicalOperator = LogicalOperatorEnum.AndOperator;

            switch (poEntity.EntityType)
            {
                case "RecordSeries":
                    oCon = new Condition();
                    oCon.AttributeName = "RecordSeriesID";
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityID;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    break;
                // Both parent conditions are added, so a document only matches when its parent ID
                // and its parent type code both equal the lookup's; data entities of other types
                // that share the same ID do not match.
                case "DataEntity":
                    oCon = new Condition();
                    oCon.AttributeName = "ParentDataEntityObjectID";
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityID;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    oCon = new Condition();
                    oCon.AttributeName = "ParentDataEntityTypeCode";
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityTypeCode;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    break;
                case "Document":
                    oCon = new Condition();
                    oCon.AttributeName = "DocumentID";
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityID;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    break;
                // Unsupported types return the still-empty list before any query runs.
                default:
                    oQry = null;
                    return funcRetVal;
            }

            //Convert the query to draft document query if it is a draft document
            if ((poEntity.EntityTypeCode < 0))
            {
                // The conversion runs only after every condition has been added, so the rewritten
                // query carries all of them; it uses the calling thread's DB.
                oQry = new CConvertor().ToDraftQuery((IDB)this.moDB, oQry);
            }
            var _documentManager = new CDocumentManager();
            _documentManager.DB = this.moDB;
            CDocumentList oDocs = _documentManager.BulkRetriveDocument((IQuery)oQry);

            // A null retrieval result is treated as no documents, which leaves the list empty.
            if ((oDocs != null))
            {
                foreach (IDocument oDoc in oDocs)
                {
                    // The current version's image is copied first; that copy is what gets written
                    // to disk and later disposed.
                    var copiedImage = oDoc.CurrentVersion.Copy(false, "", "");
                    // filePath holds only the extension with a leading dot: FileType "pdf" gives
                    // ".pdf", and an empty or null FileType gives no extension.
                    filePath = (string.IsNullOrEmpty(oDoc.CurrentVersion.File.FileType) ? "" : "." + oDoc.CurrentVersion.File.FileType);
                    // The title, with invalid path characters escaped, becomes the base name; when
                    // the title is null, empty or only whitespace, the stored file name without
                    // its extension is used instead.
                    if (string.IsNullOrEmpty(oDoc.DocumentTitle) || oDoc.DocumentTitle.Trim().Length == 0)
                    {
                        sbFilename = new System.Text.StringBuilder(basFileManagement.ExtractFileNameWithoutExt(oDoc.CurrentVersion.File.FileName));
                    }
                    else
                    {
                        sbFilename = new System.Text.StringBuilder(modFileManagement.EscapeInvalidPathCharacters(oDoc.DocumentTitle));
                    }

                    // Clashes are resolved by appending a counter until no file of that name
                    // exists. Each suffix is appended to the name built so far: with Report.pdf
                    // and Report (1).pdf already present, the loop tries Report.pdf, then Report
                    // (1).pdf, and writes Report (1) (2).pdf.
                    iCindex = 0;
                    while (System.IO.File.Exists(sFolderPath + sbFilename.ToString() + filePath))
                    {
                        iCindex = iCindex + 1;
                        sbFilename.Append(" (" + iCindex.ToString() + ")");
                    }

                    try
                    {
                        // The path stored in the result is the one ToDisk returns. When ToDisk or
                        // Add throws, the document is left out of the result and the loop
                        // continues with the next one.
                        sCopiedFilePath = copiedImage.ToDisk(sFolderPath + sbFilename.ToString() + filePath);
                        funcRetVal.Add(AddKeyValue(oDoc.OID.ToString(), sCopiedFilePath));
                    }
                    catch
                    {
                        //handle file write errors by averting to next doc
                    }
                    // Disposal sits outside the try, so the copied image is released after both
                    // successful and failed writes.
                    copiedImage.Dispose();
                }
            }

            return funcRetVal;
        }

        /// <summary>
        /// Queries the rows behind the lookup and writes the serialized result to one file in
        /// psFolderPath, returning true once the file is written. The file is named after the
        /// queried table and the lookup's entity ID. An EntityType other than RecordSeries,
        /// DataEntity or Document returns true without writing anything.
        /// </summary>
        public bool ExportDataToFolder(CLookup poEntity, CKeyValueList poDocIDToPathMap, string psFolderPath, string psFormat)
        {
            Condition oCon = null;
            CQuery oQry = null;
            bool funcRetVal = false;
            int iBaseEntityTypeCode = 0;
            CEntity oEntity = null;

            // The folder path is normalised as in ExportDocumentToFolder so it ends with exactly
            // one separator.
            string sFolderPath = basFileManagement.StripPathSeperatorFromRight(psFolderPath, System.IO.Path.DirectorySeparatorChar.ToString()) + System.IO.Path.DirectorySeparatorChar;

            //Get the root object
            if ((poEntity.EntityType == "RecordSeries"))
            {
                // For a record series the type code is read from the stored record series'
                // EntityTypeCode; other lookups supply their code directly.
                var _recordManager = new CRecordSeriesManager();
                _recordManager.DB = this.moDB;
                iBaseEntityTypeCode = _recordManager.RetriveRecordSeries(poEntity.EntityID).EntityTypeCode.Value;
            }
            else
                iBaseEntityTypeCode = poEntity.EntityTypeCode;

            // Codes of 2000 or more collapse to 2 and codes of -2000 or less to -2. For example, a
            // code of 2005 queries the table of entity 2, while oEntity still describes entity
            // 2005.
            int iBaseTypeCode = this.GetBaseEntityTypeCode(iBaseEntityTypeCode);
            oEntity = this.moDB.Schema.Entities.GetEntityByTypeCode(iBaseEntityTypeCode);
            oQry = new CQuery();

            oQry.ColumnSet = ColumnSetEnum.csAllColumns;
            // The table queried is the schema name of the base entity, not of the specific type.
            oQry.EntityName = (this.moDB.Schema.Entities.GetEntityByTypeCode(iBaseTypeCode)).SchemaName;
            oQry.Criteria = new ConditionExpression();
            oQry.Criteria.LogicalOperator = LogicalOperatorEnum.AndOperator;

            switch (poEntity.EntityType)
            {
                case "RecordSeries":
                    oCon = new Condition();
                    oCon.AttributeName = "RecordSeriesID";
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityID;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    break;
                case "DataEntity":
                    oCon = new Condition();
                    // For data entities the match is on the primary-key column of the specific
                    // entity (oEntity), not of the base entity.
                    oCon.AttributeName = (oEntity.Attributes.PrimaryKey.SchemaName);
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityID;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    break;
                case "Document":
                    oCon = new Condition();
                    oCon.AttributeName = "DocumentID";
                    oCon.Operator = ConditionOperatorEnum.EqualsTo;
                    oCon.Value = poEntity.EntityID;
                    oQry.Criteria.Conditions.Add(oCon);
                    oCon = null;
                    break;
                // Unknown types report success without writing a file.
                default:
                    oQry = null;
                    funcRetVal = true;
                    return funcRetVal;
            }

            // The result is always written as IXMLSerializer output; psFormat only sets the
            // lower-cased extension. For table tblDocument, ID 42 and format "XML" the file is
            // tblDocument_42.xml, and File.WriteAllText replaces any existing file of that name.
            var oResult = new CQueryManager().ExecuteQueryEx((IDB)this.moDB, oQry);
            System.IO.File.WriteAllText(sFolderPath + oQry.EntityName + "_" + poEntity.EntityID + "." + psFormat.ToLower(), ((IXMLSerializer)oResult).Serialize());
            oQry = null;
            funcRetVal = true;

            return funcRetVal;
        }

        /// <summary>
        /// Publishes a document or draft by loading it through an entity proxy and passing it to
        /// PublishDraft with the revision flag. Returns false when the lookup is not typed Document
        /// or Draft, or when the entity does not load.
        /// </summary>
        public bool Publish(CLookup poEntity, bool pbPublishAsRevision)
        {
            CDocumentManager oManager = null;
            bool funcRetVal = false;
            CEntityProxy oEntityProxy = null;
            IDocument oDoc = null;
            string[] sError = null;

            // Only lookups typed "Document" or "Draft" pass; any other EntityType raises the
            // mismatch error.
            if ((poEntity.EntityType != "Document") & (poEntity.EntityType != "Draft"))
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Document";
                sError[1] = poEntity.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: Publish Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            oManager = new CDocumentManager();
            oManager.DB = this.moDB;

            oEntityProxy = new CEntityProxy();
            oEntityProxy.EntityID = poEntity.EntityID;
            // The type code comes from the sign of the ID, not from EntityType: an ID such as -17
            // loads with code -2, while 17 or 0 loads with 2. SignDocument, AnnotateDocument and
            // LinkEntityToWorkflow use the same rule.
            oEntityProxy.EntityTypeCode = (poEntity.EntityID < 0 ? -2 : 2);

            // When GetEntity gives back null, PublishDraft is skipped and false is returned.
            oDoc = (IDocument)oEntityProxy.GetEntity((IDB)this.moDB);
            if ((oDoc != null))
            {
                funcRetVal = oManager.PublishDraft(oDoc, pbPublishAsRevision);
            }
            return funcRetVal;
        }

        /// <summary>
        /// Behaves like the two-argument overload with pbPublishAsRevision false. The body is a
        /// full copy rather than a delegating call, so a change to one overload has to be repeated
        /// in the other.
        /// </summary>
        public bool Publish(CLookup poEntity)
        {
            CDocumentManager oManager = null;
            bool funcRetVal = false;
            CEntityProxy oEntityProxy = null;
            IDocument oDoc = null;
            string[] sError = null;

            if ((poEntity.EntityType != "Document") & (poEntity.EntityType != "Draft"))
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Document";
                sError[1] = poEntity.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: Publish Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            oManager = new CDocumentManager();
            oManager.DB = this.moDB;

            oEntityProxy = new CEntityProxy();
            oEntityProxy.EntityID = poEntity.EntityID;
            // Same sign-of-ID rule as the other overload: a negative ID gives -2, any other ID
            // gives 2.
            oEntityProxy.EntityTypeCode = (poEntity.EntityID < 0 ? -2 : 2);

            oDoc = (IDocument)oEntityProxy.GetEntity((IDB)this.moDB);
            if ((oDoc != null))
            {
                funcRetVal = oManager.PublishDraft(oDoc, false);
            }
            return funcRetVal;
        }

        #endregion Load/Unload DB

        #region Multiple Document Operations

        /// <summary>
        /// Adds a stamp annotation to the current version of a document or draft and returns
        /// SaveAnnotation's int result, or 0 when either type check fails. The stamp is resolved
        /// inside FillObjToAnnotationEntity from the bag's User Id or Stamp Name attribute.
        /// </summary>
        public int SignDocument(CLookup poEntity, CDmsEntity poAnnoEntity)
        {
            CAnnotation oSignatureEntity = null;
            int funcRetVal = 0;
            string[] sError = null;
            CAnnotationManager oManager = null;

            if ((poEntity.EntityType != "Document") & (poEntity.EntityType != "Draft"))
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Document";
                sError[1] = poEntity.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: SignDocument Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            // The second bag must be typed "Annotation", as built by NewDmsEntity("Annotation").
            if ((poAnnoEntity.TypeName != "Annotation"))
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Annotation";
                sError[1] = poAnnoEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: SignDocument Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            oManager = new CAnnotationManager();
            oManager.DB = this.moDB;

            // The document is loaded by ID with the sign-of-ID type code rule, whatever
            // EntityTypeCode the lookup carries.
            CEntityProxy entityProxy = new CEntityProxy()
            {
                EntityID = poEntity.EntityID,
                EntityTypeCode = (poEntity.EntityID < 0 ? -2 : 2)
            };
            IDocument oDoc = (IDocument)entityProxy.GetEntity((IDB)this.moDB);

            // This changes the caller's bag: Document Version Id is overwritten with the OID of
            // the document's current version, so the annotation binds to the latest version
            // whatever the caller supplied. The attribute must already exist in the bag, and the
            // document must load, since CurrentVersion is read without a check.
            poAnnoEntity.Attributes["Document Version Id"].Value = oDoc.CurrentVersion.OID;
            oDoc = null;

            oSignatureEntity = new CAnnotation();
            // atStamp is only the starting type. For a template-built bag, the fill replaces it
            // from the Type attribute and then sets atStamp again once a stamp resolves.
            oSignatureEntity.AnnotationType = AnnotationTypeEnum.atStamp;
            // The annotation is passed by ref because the fill sets it to null when it resolves no
            // stamp.
            this.FillObjToAnnotationEntity(poAnnoEntity, ref oSignatureEntity);
            funcRetVal = oManager.SaveAnnotation(oSignatureEntity);
            return funcRetVal;
        }

        /// <summary>
        /// Follows the same flow as SignDocument, except that the version OID is stored as a
        /// double, and a null annotation after filling (no stamp resolved) returns 0 instead of
        /// being saved.
        /// </summary>
        public int AnnotateDocument(CLookup poEntity, CDmsEntity poAnnoEntity)
        {
            CAnnotationManager oManager = null;
            CAnnotation oAnnotationEntity = null;
            int funcRetVal = 0;
            string[] sError = null;

            if ((poEntity.EntityType != "Document") & (poEntity.EntityType != "Draft"))
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Document";
                sError[1] = poEntity.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: AnnotateDocument Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            if ((poAnnoEntity.TypeName != "Annotation"))
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Annotation";
                sError[1] = poAnnoEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: AnnotateDocument Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            oManager = new CAnnotationManager();
            oManager.DB = this.moDB;

            CEntityProxy entityProxy = new CEntityProxy()
            {
                EntityID = poEntity.EntityID,
                EntityTypeCode = (poEntity.EntityID < 0 ? -2 : 2)
            };
            IDocument oDoc = (IDocument)entityProxy.GetEntity((IDB)this.moDB);

            // The OID goes into the numeric attribute as a double; the fill converts it back with
            // Convert.ToInt32, so an integral OID comes back unchanged.
            poAnnoEntity.Attributes["Document Version Id"].Value = Convert.ToDouble(oDoc.CurrentVersion.OID);
            oDoc = null;

            oAnnotationEntity = new CAnnotation();
            oAnnotationEntity.AnnotationType = AnnotationTypeEnum.atStamp;
            this.FillObjToAnnotationEntity(poAnnoEntity, ref oAnnotationEntity);
            // The fill nulls the annotation when neither User Id nor Stamp Name resolved to a
            // usable stamp.
            if (oAnnotationEntity is null)
            {
                funcRetVal = 0;
            }
            else
            {
                funcRetVal = oManager.SaveAnnotation(oAnnotationEntity);
            }
            return funcRetVal;
        }

        /// <summary>
        /// Links a record series, document, draft or data entity to a workflow instance and returns
        /// true when the workflow log manager's result is nonzero. The workflow lookup must be
        /// typed WorkflowInstance and the operand must be one of those four types; a failed check
        /// raises the mismatch error and returns false.
        /// </summary>
        public bool LinkEntityToWorkflow(CLookup poEntity, CLookup poWorkflow)
        {
            CEntityProxy oWorkFlow = null;
            CEntityProxy oOperand = null;
            bool funcRetVal = false;
            string[] sError = null;

            if (poWorkflow.EntityType != "WorkflowInstance")
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "WorkflowInstance";
                sError[1] = poWorkflow.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: LinkEntityToWorkflow Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            // The operand check accepts exactly four EntityType values; all four comparisons are
            // evaluated because & does not short-circuit, which gives the same truth value here.
            if (poEntity.EntityType != "RecordSeries" & poEntity.EntityType != "Document" & poEntity.EntityType != "Draft" & poEntity.EntityType != "DataEntity")
            {
                sError = new string[] {
                    String.Empty,
                    String.Empty};
                sError[0] = "Document";
                sError[1] = poEntity.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: LinkEntityToWorkflow Function", new string[] {
                    new object[] { sError }.ToString()});
                return funcRetVal;
            }

            var oWfManager = new CWorkflowLogManager();
            oWfManager.DB = this.moDB;

            oOperand = new CEntityProxy();
            oOperand.EntityID = poEntity.EntityID;
            // Documents and drafts take their type code from the sign of the ID (negative gives
            // -2, otherwise 2); data entities and record series keep the lookup's EntityTypeCode.
            if ((poEntity.EntityType != "DataEntity") & (poEntity.EntityType != "RecordSeries"))
            {
                oOperand.EntityTypeCode = poEntity.EntityID < 0 ? -2 : 2;
            }
            else
            {
                oOperand.EntityTypeCode = poEntity.EntityTypeCode;
            }
            // GetEntity is called on the operand proxy against this thread's DB before linking;
            // the value it returns is discarded, and the proxy itself is what gets linked.
            oOperand.GetEntity((IDB)this.moDB);

            oWorkFlow = new CEntityProxy();
            oWorkFlow.EntityID = poWorkflow.EntityID;
            // The workflow side uses the fixed type code 23, as UnregisterWorkflow does.
            oWorkFlow.EntityTypeCode = 23;

            // The manager returns an int; any nonzero value counts as success.
            funcRetVal = oWfManager.LinkEntityToWorkflow((IEntity)oWorkFlow, (IEntity)oOperand) != 0;

            return funcRetVal;
        }

        #endregion Multiple Document Operations

        #region Login/Logout/Locale Services

        /// <summary>
        /// Switches the shared session to another user by copying user name and password into the
        /// library's credential type and calling ImpersonateUser. Only one level is kept: while
        /// already impersonated it returns false and the current identity stays in place. The flag
        /// takes the call's result, so a failed attempt leaves mbImpersonated false.
        /// </summary>
        public bool Impersonate(CCredentials poUserCredentials)
        {
            renvevex.CCredentials pObjCredentials;
            var _mgr = new CAuthenticationManager();
            bool funcRetVal = false;

            if (this.mbImpersonated == true)
            {
                //already impersonated
                return funcRetVal;
            }

            // Only UserName and Password are copied; ServiceLogin is not carried over here, unlike
            // in LoginEx.
            pObjCredentials = new renvevex.CCredentials();
            pObjCredentials.UserName = poUserCredentials.UserName;
            pObjCredentials.Password = poUserCredentials.Password;
            funcRetVal = _mgr.ImpersonateUser(this.moSessionCtx, (ICredentials)pObjCredentials);
            this.mbImpersonated = funcRetVal;
            return funcRetVal;
        }

        /// <summary>
        /// Returns true at once when no impersonation is active, so callers can call it after every
        /// save. Otherwise it returns RevertToself's result and clears the flag even when that
        /// result is false.
        /// </summary>
        public bool RevertToSelf()
        {
            var _mgr = new CAuthenticationManager();
            bool funcRetVal = false;

            funcRetVal = true;
            if (this.mbImpersonated != true)
            {
                return funcRetVal;
            }

            funcRetVal = _mgr.RevertToself(this.moSessionCtx);
            this.mbImpersonated = false;

            return funcRetVal;
        }

        /// <summary>
        /// Logs in through a new authentication manager and stores the session it returns, ending
        /// any existing session first. Locale and config folder are applied to the manager's
        /// settings only when non-empty, so empty strings keep the manager's defaults, and null
        /// strings throw on Length. Returns true whenever Login returns without throwing.
        /// </summary>
        public bool LoginEx(CCredentials poUserCredentials, CDmsService.EnumUserAccessMode peAccessMode, string psConfigFolder, string psLocale)
        {
            CAuthenticationManager authManager = null;
            renvevex.CCredentials obj_Credentials = null;

            authManager = new CAuthenticationManager();

            if (psLocale.Length > 0)
            {
                authManager.AppSettings.SetLocale(psLocale);
            }

            // App type is set after the locale and before login.
            authManager.AppSettings.AppType = AppTypeEnum.atLibDMS;

            if (psConfigFolder.Length > 0)
            {
                authManager.AppSettings.ConfigFolder = psConfigFolder;
            }

            // ServiceLogin comes from the caller's credentials; Start sets it to true for the
            // service account.
            obj_Credentials = new renvevex.CCredentials();
            obj_Credentials.UserName = poUserCredentials.UserName;
            obj_Credentials.Password = poUserCredentials.Password;
            obj_Credentials.ServiceLogin = poUserCredentials.ServiceLogin;



            // A second login replaces the earlier session, which is logged out first; DBs already
            // mounted under it are not closed here.
            if ((this.moSessionCtx != null))
            {
                this.Logout();
                this.moSessionCtx = null;
            }

            // The access mode is converted by numeric value to the library's AccessModeEnum.
            this.moSessionCtx = authManager.Login((ICredentials)obj_Credentials, (AccessModeEnum)peAccessMode);

            obj_Credentials = null;
            authManager = null;

            return true;
        }

        /// <summary>
        /// Calls LoginEx with the fixed locale "en-US", so the locale is set on every login made
        /// this way.
        /// </summary>
        public bool Login(CCredentials poUserCredentials, CDmsService.EnumUserAccessMode peAccessMode, string psConfigFolder)
        {
            return this.LoginEx(poUserCredentials, peAccessMode, psConfigFolder, "en-US");
        }

        /// <summary>
        /// Ends the session through a new authentication manager pointed at the session's config
        /// folder, then clears the context. With no session it does nothing, and it returns true in
        /// both cases.
        /// </summary>
        public bool Logout()
        {
            if ((this.moSessionCtx != null))
            {
                var _mgr = new CAuthenticationManager();
                // The config folder is copied from the session before Logout so the manager uses
                // the same settings the login used.
                _mgr.AppSettings.ConfigFolder = this.moSessionCtx.ConfigFolder;
                _mgr.Logout(this.moSessionCtx);
                this.moSessionCtx = null;
            }
            return true;
        }

        #endregion Login/Logout/Locale Services

        #region Load / UnLoad DB services

        /// <summary>
        /// Mounts the content database whose connector ID is piDBid as the calling thread's moDB,
        /// first unmounting any DB this thread already had open; other threads' DBs are not
        /// affected. A session must exist, because the connector list comes from the session's
        /// master DB.
        /// </summary>
        public bool OpenDB(int piDBid, CCredentials poUserDBCredentials)
        {
            if ((this.moDB != null))
            {
                this.CloseDB();
                this.moDB = null;
            }

            var oDbManager = new CDBManager();
            // The DB manager reads connectors from the session's master DB.
            oDbManager.MasterDB = this.moSessionCtx.MasterDB;
            CDBConnectors connectorList = oDbManager.DBConnectors;
            // Connectors are looked up by the ID converted to text, so piDBid 7 looks up "7".
            var dbConnector = connectorList.Item(piDBid.ToString());

            // Only the credential parts the caller set override the connector: with both set, user
            // and password are replaced; with only a user, the stored password stays; with only a
            // password, the stored user stays; with neither, the connector's stored login is used.
            // The values are written onto the connector object taken from the list.
            if (poUserDBCredentials.IsUserNameSet & poUserDBCredentials.IsPasswordSet)
            {
                dbConnector.UserName = poUserDBCredentials.UserName;
                dbConnector.Password = poUserDBCredentials.Password;
            }
            else if (poUserDBCredentials.IsUserNameSet & !poUserDBCredentials.IsPasswordSet)
            {
                dbConnector.UserName = poUserDBCredentials.UserName;
            }
            else if (!poUserDBCredentials.IsUserNameSet & poUserDBCredentials.IsPasswordSet)
            {
                dbConnector.Password = poUserDBCredentials.Password;
            }

            //Mount the DB
            this.moDB = new CDB();
            // The new CDB is stored in this thread's slot before Mount runs, so if Mount throws,
            // this thread still holds that CDB, and the next OpenDB or CloseDB will call Unmount
            // on it.
            this.moDB.Mount(dbConnector, this.moSessionCtx);

            return true;
        }

        /// <summary>
        /// Unmounts and clears only the calling thread's DB; with nothing open it does nothing and
        /// still returns true.
        /// </summary>
        public bool CloseDB()
        {
            if ((this.moDB != null))
            {
                this.moDB.Unmount();
                this.moDB = null;
            }

            return true;
        }

        #endregion Load / UnLoad DB services

        /// <summary>
        /// Looks the user up in the master DB by ID and returns its EmailID, or an empty string
        /// when no user has that ID.
        /// </summary>
        public string RetriveUserEmailID(int plUserId)
        {
            string funcRetVal = string.Empty;
            var oUser = new CUserManager();
            oUser.MasterDB = this.moSessionCtx.MasterDB;
            var user = oUser.RetriveUser(plUserId);

            if ((user != null))
            {
                funcRetVal = user.EmailID;
            }

            return funcRetVal;
        }

        #region DMSEntity services

        /// <summary>
        /// Returns an empty attribute-bag template for a named type, which callers fill in and pass
        /// back to methods such as AddDmsEntity, SignDocument, AddComment or Share. Names are
        /// matched case-sensitively, and an unknown name returns null. Data entities and documents
        /// are not listed, because their templates depend on the schema; NewDataEntity and
        /// NewDocEntity build those.
        /// </summary>
        public CDmsEntity NewDmsEntity(string psDmsEntityType)
        {
            CDmsEntity funcRetVal = null;

            switch (psDmsEntityType)
            {
                case "WorkflowInstance":
                    funcRetVal = this.CreateProcessEntityTemplate();
                    break;
                case "Database":
                    funcRetVal = this.CreateDBEntityTemplate();
                    break;
                case "User":
                    funcRetVal = this.CreateUserEntityTemplate();
                    break;
                case "Storage":
                    funcRetVal = this.CreateStoreEntityTemplate();
                    break;
                case "EntityMetadata":
                    funcRetVal = this.CreateEntityMetadataTemplate();
                    break;
                case "AttributeMetadata":
                    funcRetVal = this.CreateAttributeEntityTemplate();
                    break;
                case "Query":
                    funcRetVal = this.CreateQueryEntityTemplate();
                    break;
                case "Stamp":
                    funcRetVal = this.CreateStampEntityTemplate();
                    break;
                case "Annotation":
                    funcRetVal = this.CreateAnnotationEntityTemplate();
                    break;
                case "SecurityLabel":
                    funcRetVal = this.CreateSecurityLabelEntityTemplate();
                    break;
                case "Comment":
                    funcRetVal = this.CreateCommentEntityTemplate();
                    break;
                case "Ace":
                    funcRetVal = this.CreateAceEntityTemplate();
                    break;
                case "AuditRecord":
                    funcRetVal = this.CreateAuditRecordEntityTemplate();
                    break;
                case "RecordSeries":
                    funcRetVal = this.CreateRecordSeriesTemplate();
                    break;
                case "RetentionLabel":
                    funcRetVal = this.CreateRetentionLabelTemplate();
                    break;
                case "Job":
                    funcRetVal = this.CreateJobTemplate();
                    break;
                case "JobMetadata":
                    funcRetVal = this.CreateJobMetadataTemplate();
                    break;
                default:
                    funcRetVal = null;
                    break;
            }

            return funcRetVal;
        }

        /// <summary>
        /// Creates a new data list item of the given type and returns a template filled from it by
        /// CFillDataEntityStrategy, so the values CreateDataListItem starts the item with reach the
        /// caller. Returns null when the manager cannot create an item of that type. The template
        /// holds only the type's custom, non-virtual fields.
        /// </summary>
        public CDmsEntity NewDataEntity(int plEntityTypeCode)
        {
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            var _dataManager = new CDataManager();
            _dataManager.DB = this.moDB;

            // The item exists only in memory here; nothing is saved until AddDataEntity is called
            // with the filled bag.
            var oDataEntity = _dataManager.CreateDataListItem(plEntityTypeCode);
            if ((oDataEntity is null))
            {
                return funcRetVal;
            }
            // The type code is passed as text, and CreateDataEntityTemplate parses it back with
            // Convert.ToInt32.
            oDmsObj = this.CreateDataEntityTemplate(this.moDB, plEntityTypeCode.ToString());
            IFillStrategy filler = new CFillDataEntityStrategy();
            filler.FillObject(oDataEntity, oDmsObj);
            funcRetVal = oDmsObj;
            return funcRetVal;
        }

        /// <summary>
        /// Document counterpart of NewDataEntity: the template has the thirteen fixed document
        /// attributes plus the type's custom fields, filled from a new typed document; null when
        /// the type cannot be created.
        /// </summary>
        public CDmsEntity NewDocEntity(int plEntityTypeCode)
        {
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            var _documentManager = new CDocumentManager();
            _documentManager.DB = this.moDB;

            var oDocEntity = _documentManager.CreateTypedDocument(plEntityTypeCode);
            if ((oDocEntity is null))
            {
                return funcRetVal;
            }
            oDmsObj = this.CreateDocEntityTemplate(this.moDB, plEntityTypeCode.ToString());
            IFillStrategy filler = new CFillDocEntityStrategy();
            filler.FillObject(oDocEntity, oDmsObj);
            funcRetVal = oDmsObj;
            return funcRetVal;
        }

        /// <summary>
        /// Saves a new job metadata, job or audit record built from an attribute bag and returns
        /// the saving manager's int result. Job metadata and jobs go to the scheduler on the master
        /// DB, audit records to the audit manager on this thread's DB. Any other TypeName raises
        /// the mismatch error and returns 0.
        /// </summary>
        public int AddDmsEntity(CDmsEntity poEntity)
        {
            CJobMetadata oJobMetadataEntity = null;
            CJob oJobEntity = null;
            CAuditRecord oAuditRecEntity = null;
            int funcRetVal = 0;
            CLookupAttribute oLookup;
            funcRetVal = 0;
            string sDispatureID = string.Empty;
            int iEventCode = 0;
            CCredentials objCredentials = null;

            switch (poEntity.TypeName)
            {
                case "JobMetadata":

                    oJobMetadataEntity = new CJobMetadata();
                    // The dispature must exist before FillObjToJobMetadataEntity runs, because
                    // that fill writes Job Id and the Dispature Xml properties onto it. Matching
                    // ignores case through ToUpper, so "rs_dispature" selects
                    // CDispatureRecordSeries, any unrecognised ID falls back to CDispatureGeneral,
                    // and a null Dispature Id throws on ToUpper.
                    sDispatureID = (string)poEntity.Attributes["Dispature Id"].Value;
                    if (sDispatureID.ToUpper() == "RS_DISPATURE")
                    {
                        oJobMetadataEntity.Dispature = new CDispatureRecordSeries();
                    }
                    else if (sDispatureID.ToUpper() == "WORKFLOW_DISPATURE")
                    {
                        oJobMetadataEntity.Dispature = new CDispatureWorkflow();
                    }
                    else
                    {
                        oJobMetadataEntity.Dispature = new CDispatureGeneral();
                    }

                    this.FillObjToJobMetadataEntity(poEntity, oJobMetadataEntity);

                    // A new scheduler bound to the session's master DB saves the metadata, so this
                    // case needs a login but not OpenDB.
                    CSchedular sc = new CSchedular();
                    sc.MasterDB = moSessionCtx.MasterDB;
                    funcRetVal = sc.SaveJobMetadata(oJobMetadataEntity);

                    break;
                case "Job":

                    oJobEntity = new CJob();
                    // Jobs need no dispature; FillObjToJobEntity sets the numeric fields and binds
                    // schedule, metadata and creator from the lookups.
                    this.FillObjToJobEntity(poEntity, oJobEntity);
                    CSchedular sch = new CSchedular();
                    sch.MasterDB = moSessionCtx.MasterDB;
                    funcRetVal = sch.SaveJob(oJobEntity);

                    break;
                case "AuditRecord":

                    // An Event Code of 0 returns 0 before any impersonation or save, so no record
                    // is written; Convert.ToInt32 turns a null value into 0 as well.
                    iEventCode = Convert.ToInt32(poEntity.Attributes["Event Code"].Value);
                    if (iEventCode == 0)
                        return funcRetVal;
                    // The Audit User attribute must be a CLookupAttribute. When it names a user
                    // other than the current session user, the record is saved as that user: the
                    // name is looked up by ID and Impersonate is tried. If impersonation fails,
                    // including when one is already active, the method returns 0 without saving.
                    oLookup = (CLookupAttribute)poEntity.Attributes["Audit User"];
                    if ((oLookup.IsNullValue == false))
                    {
                        // The comparison uses the session's current identity, so during an
                        // existing impersonation WhoAmI is the impersonated user.
                        if (oLookup.EntityID != moSessionCtx.WhoAmI.UserID)
                        {
                            objCredentials = new CCredentials();
                            objCredentials.UserName = GetUserName(oLookup.EntityID);
                            objCredentials.Password = "ENCRYPTED_ADMIN_PASSWORD_PLACEHOLDER";
                            if (!Impersonate(objCredentials))
                            {
                                oLookup = null;
                                objCredentials = null;
                                funcRetVal = 0;
                                return funcRetVal;
                            }
                            objCredentials = null;
                        }
                    }

                    oLookup = null;
                    //If we can't impersonate then we cannot audit the event !!

                    oAuditRecEntity = new CAuditRecord();
                    // Event code, app type, app name and the local time are set first; the fill
                    // then adds event group, audited entity, result and comment. The bag's Audit
                    // Date is not copied, so the record carries the time of this call.
                    oAuditRecEntity.SetEventCode(iEventCode);
                    oAuditRecEntity.SetAppType(this.moSessionCtx.AppType);
                    oAuditRecEntity.SetAppName(this.moSessionCtx.AppName);
                    oAuditRecEntity.SetEventDate(DateTime.Now);
                    this.FillObjToAuditRecordEntity(poEntity, oAuditRecEntity);

                    // The audit manager writes to the calling thread's DB, not the master DB.
                    var _auditManager = new CAuditManager();
                    _auditManager.DB = moDB;
                    funcRetVal = _auditManager.SaveAuditRecord(oAuditRecEntity);
                    oAuditRecEntity = null;
                    // Reverting after the save returns at once when no impersonation was started.
                    // If SaveAuditRecord throws, this line is not reached and mbImpersonated stays
                    // true until RevertToSelf is called.
                    this.RevertToSelf();
                    break;
                default:
                    {
                        string[] sError = new string[] {
                        String.Empty,
                        String.Empty};
                        sError[0] = "DmsEntity";
                        sError[1] = poEntity.TypeName;
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: AddDmsEntity Function", new string[] {
                        new object[] { sError }.ToString()});
                        return funcRetVal;
                    }
            }
                // Reached only from the three handled cases; the default branch returns on its
                // own.
                return funcRetVal;
        }

        /// <summary>
        /// Creates a data list item of the bag's TypeCode, copies every attribute into its columns
        /// through FillObjToDataEntity and returns SaveDataListItem's result. A bag not typed
        /// "DataEntity" raises the mismatch error and returns 0.
        /// </summary>
        public int AddDataEntity(CDmsEntity poEntity)
        {
            int funcRetVal = 0;
            funcRetVal = 0;
            var _manager = new CDataManager();
            _manager.DB = this.moDB;

            if ((poEntity.TypeName != "DataEntity"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "DataEntity";
                sErr[1] = poEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: AddDataEntity Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            // Columns are matched by schema name, so the bag should come from a DataEntity
            // template of the same type code; every attribute's KeyName must name an existing
            // column of the new item.
            var oDataEntity = _manager.CreateDataListItem(poEntity.TypeCode);
            this.FillObjToDataEntity(poEntity, oDataEntity);
            funcRetVal = _manager.SaveDataListItem(oDataEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Loads the record series named by poEntity.Id, overwrites Name, EntityTypeCode and
        /// Retention Label from non-null attributes, and saves it. Returns true once
        /// SaveRecordSeries returns, whatever that call reports; a mistyped bag raises the mismatch
        /// error and returns false.
        /// </summary>
        public bool UpdateRecordSeriesEntity(CDmsEntity poEntity)
        {
            bool funcRetVal = false;
            CRecordSeries oRecordSeriesEntity;

            if ((poEntity.TypeName != "RecordSeries"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "RecordSeries";
                sErr[1] = poEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: UpdateRecordSeriesEntity Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            var _manager = new CRecordSeriesManager();
            _manager.DB = this.moDB;
            oRecordSeriesEntity = _manager.RetriveRecordSeries(poEntity.Id);

            // When no record series has that ID, the fill raises ERR_ENTITY_DOSENOT_EXIST.
            this.FillObjToReccordSeries(poEntity, oRecordSeriesEntity);
            _manager.SaveRecordSeries(oRecordSeriesEntity);

            return true;
        }

        /// <summary>
        /// Loads the data list item by the bag's TypeCode and Id, applies every attribute (null
        /// ones mark their column null) and saves. True is returned after the save without looking
        /// at its result.
        /// </summary>
        public bool UpdateDataEntity(CDmsEntity poEntity)
        {
            bool funcRetVal = false;
            CDataListItem oDataEntity;

            if ((poEntity.TypeName != "DataEntity"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "DataEntity";
                sErr[1] = poEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: UpdateDataEntity Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            var dataManager = new CDataManager();
            dataManager.DB = this.moDB;
            // The item is read from this thread's DB, so the DB holding it must be the one opened
            // on this thread.
            oDataEntity = dataManager.RetriveDataListItem(poEntity.TypeCode, poEntity.Id);

            this.FillObjToDataEntity(poEntity, oDataEntity);

            dataManager.SaveDataListItem(oDataEntity);

            return true;
        }

        /// <summary>
        /// Deletes a data list item with a reason and returns the data manager's result. When
        /// pbDeleteChildItems is false, each document whose parent ID and parent type match the
        /// item is first passed to RemoveRelatedDocumentLink; when it is true, that step is skipped
        /// and the delete runs directly.
        /// </summary>
        public bool DeleteDataEntity(CLookup poLookup, bool pbDeleteChildItems, string psReason)
        {
            CQuery oQry = null;
            Condition oCon = null;
            CDataManager oManager = null;
            CEntityProxy oProxy = null;
            CDocumentList oDocList = null;

            bool funcRetVal = false;

            if ((poLookup.EntityType != "DataEntity"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "DataEntity";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: DeleteDataEntity Function", new string[] { new object[] { sErr }.ToString() });
                return false;
            }
            oManager = new CDataManager();
            oManager.DB = this.moDB;
            oProxy = new CEntityProxy();
            // The proxy carries the lookup's own type code, which is used both to find child
            // documents and for the delete.
            oProxy.EntityTypeCode = poLookup.EntityTypeCode;
            oProxy.EntityID = poLookup.EntityID;

            if (!pbDeleteChildItems)
            {
                // This query sets no ColumnSet or logical operator; the two conditions are only
                // the parent ID and parent type code.
                oQry = new CQuery();
                oQry.EntityName = "tblDocument";
                oQry.Criteria = new ConditionExpression();
                oCon = new Condition();
                oCon.AttributeName = "ParentDataEntityObjectID";
                oCon.Operator = ConditionOperatorEnum.EqualsTo;
                oCon.Value = oProxy.EntityID;
                oQry.Criteria.Conditions.Add(oCon);
                oCon = null;
                oCon = new Condition();
                oCon.AttributeName = "ParentDataEntityTypeCode";
                oCon.Operator = ConditionOperatorEnum.EqualsTo;
                oCon.Value = oProxy.EntityTypeCode;
                oQry.Criteria.Conditions.Add(oCon);
                oCon = null;
                // The result is cast to CDocumentList, so ExecuteQueryEx must return that type for
                // tblDocument queries; a null result skips the unlinking.
                oDocList = (CDocumentList)new CQueryManager().ExecuteQueryEx((IDB)this.moDB, oQry);
                if ((oDocList != null))
                {
                    foreach (IDocument oDoc in oDocList)
                    {
                        oManager.RemoveRelatedDocumentLink((IEntity)oDoc);
                    }
                    oDocList = null;
                }
                oQry = null;
            }
            // The delete runs whichever way the child flag was set.
            funcRetVal = oManager.DeleteDataListItem((IEntity)oProxy, psReason);
            return funcRetVal;
        }

        /// <summary>
        /// Reads a user from the master DB and returns it as a User template filled by
        /// CFillUserAttributeStrategy. Returns null when the lookup is not typed User or when no
        /// user has that ID.
        /// </summary>
        public CDmsEntity GetUserByID(CLookup poLookup)
        {
            CUser oUser = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "User"))
            {
                var sErr = new string[]
                    { "", "" };
                sErr[0] = "User";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetUserByID Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            var userMgr = new CUserManager();
            userMgr.MasterDB = this.moSessionCtx.MasterDB;
            // RetriveUser uses the master DB, so this works without OpenDB.
            oUser = userMgr.RetriveUser(poLookup.EntityID);
            if ((oUser is null))
            {
                return funcRetVal;
            }
            // A fresh template is built for each call, and the strategy copies the user's fields
            // into its attribute shells.
            oDmsObj = this.CreateUserEntityTemplate();
            IFillStrategy filler = new CFillUserAttributeStrategy();
            filler.FillObject(oUser, oDmsObj);
            funcRetVal = oDmsObj;
            return funcRetVal;
        }

        /// <summary>
        /// Loads a data list item by the lookup's type code and ID from this thread's DB and
        /// returns a DataEntity template of that type filled from it, or null when nothing is found
        /// or the lookup is mistyped.
        /// </summary>
        public CDmsEntity GetDataEntityByID(CLookup poLookup)
        {
            CDataListItem oDataListItem = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "DataEntity"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "DataEntity";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetDataEntityByID Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            var dataManager = new CDataManager();
            dataManager.DB = this.moDB;

            oDataListItem = dataManager.RetriveDataListItem(poLookup.EntityTypeCode, poLookup.EntityID);
            if ((oDataListItem is null))
            {
                return funcRetVal;
            }

            // The template is built from the lookup's type code, so its custom fields match the
            // columns of the loaded item.
            oDmsObj = this.CreateDataEntityTemplate(this.moDB, poLookup.EntityTypeCode.ToString());
            IFillStrategy filler = new CFillDataEntityStrategy();
            filler.FillObject(oDataListItem, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Parses the query XML into a CQuery, retrieves the matching users from the master DB and
        /// returns a CDmsEntityCollection set up with an iterator over the results, the user fill
        /// strategy and a User template. A blank query string makes ParseFilterExpression return
        /// null, which is passed to BulkRetriveUsers as is.
        /// </summary>
        public CDmsEntityCollection GetMultipleUsers(CDmsQuery poQuery)
        {
            var oManager = new CUserManager();
            oManager.MasterDB = this.moSessionCtx.MasterDB;
            CVbEnumIterator itr = null;
            CDmsEntityCollection funcRetVal = null;

            // The query is rebuilt from XML on each call; its EntityName and criteria come
            // entirely from the caller.
            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            var dmsEntity = this.CreateUserEntityTemplate();
            
            itr = new CVbEnumIterator();
            // The bulk result is handed to a CVbEnumIterator, which is what the collection walks.
            itr.Init(oManager.BulkRetriveUsers((IQuery)oQry));
            oQry = null;
            var strategy = new CFillUserAttributeStrategy();
            funcRetVal = new CDmsEntityCollection();
            // The collection receives the iterator, the strategy and the template together.
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Works like GetMultipleUsers for data list items on this thread's DB, but the template's
        /// type is found by looking up the query's EntityName in the schema, so the query XML must
        /// be present and must name a data entity table.
        /// </summary>
        public CDmsEntityCollection GetMultipleDataEntities(CDmsQuery poQuery)
        {
            var oManager = new CDataManager();
            oManager.DB = this.moDB;
            CVbEnumIterator itr = null;

            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            // GetEntityBySchemaName maps the query's table name to a schema entity, and that
            // entity's type code selects the template's custom fields.
            var dmsEntity = this.CreateDataEntityTemplate(this.moDB, (this.moDB.Schema.Entities.GetEntityBySchemaName(oQry.EntityName)).EntityTypeCode.ToString());
            itr = new CVbEnumIterator();
            itr.Init(oManager.BulkRetriveDataListItem((IQuery)oQry));
            oQry = null;
            var strategy = new CFillDataEntityStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Lists every file store from tblFileStore on this thread's DB with a query that has no
        /// criteria, wrapped as Storage entities.
        /// </summary>
        public CDmsEntityCollection GetMultipleDocStore()
        {
            var oManager = new CFileStoreManager();
            oManager.DB = this.moDB;
            CQuery oQry = null;

            var dmsEntity = this.CreateStoreEntityTemplate();
            oQry = new CQuery();
            oQry.EntityName = "tblFileStore";
            var itr = new CVbEnumIterator();
            itr.Init(oManager.BulkRetriveFileStore((IQuery)oQry));
            oQry = null;
            var strategy = new CFillStoreEntityStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Returns one file store from this thread's DB as a Storage template, or null when the
        /// lookup is not typed Storage or no store has that ID.
        /// </summary>
        public CDmsEntity GetDocStoreByID(CLookup poLookup)
        {
            CFileStore oFileStoreEntity = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "Storage"))
            {
                string[] sErr = new string[] {
                    string.Empty,
                    string.Empty
                };
                sErr[0] = "Storage";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetDocStoreByID Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            var _manager = new CFileStoreManager();
            _manager.DB = this.moDB;
            oFileStoreEntity = _manager.RetriveFileStore(poLookup.EntityID);
            if ((oFileStoreEntity is null))
            {
                return funcRetVal;
            }
            oDmsObj = this.CreateStoreEntityTemplate();
            IFillStrategy filler = new CFillStoreEntityStrategy();
            filler.FillObject(oFileStoreEntity, oDmsObj);
            funcRetVal = oDmsObj;
            return funcRetVal;
        }

        /// <summary>
        /// Describes each field of the schema entity with the given type code as an
        /// AttributeMetadata entity. The entity's Attributes collection is iterated unfiltered, so
        /// system, virtual and custom fields all appear, unlike in the data and document templates.
        /// </summary>
        public CDmsEntityCollection GetAttributesForEntity(int plEntityTypeCode)
        {
            // The schema comes from this thread's DB, so the type code must exist in that DB's
            // schema.
            var entity = this.moDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode);

            var itr = new CVbEnumIterator();
            itr.Init(entity.Attributes);
            var dmsEntity = this.CreateAttributeEntityTemplate();
            var strategy = new CFillAttrEntityStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Asks the DB whether an event is audited, using a key made of a prefix, "_" and psEvent,
        /// and returns that int result. Codes 2 and -2 use the prefix "document", the record-series
        /// code uses "recordseries", and any other code uses the schema entity's LogicalName; a
        /// code with no schema entity returns 0. Base code 2 with psEvent "delete" checks
        /// "document_delete", while a typed code such as 2005 misses the document test and falls to
        /// the schema branch.
        /// </summary>
        public int GetAuditEventCode(int plBaseEntityTypeCode, string psEvent)
        {
            int funcRetVal = 0;
            CEntity oEntity = null;

            if ((plBaseEntityTypeCode == 2) | (plBaseEntityTypeCode == -2))
            {
                funcRetVal = this.moDB.IsEventAudited("document_" + psEvent);
            }
            else if ((plBaseEntityTypeCode == (int)modAppConstants.EntityTypeCodeEnum.etRecordSeries))
            {
                funcRetVal = this.moDB.IsEventAudited("recordseries_" + psEvent);
            }
            else
            {
                // The else branch looks the code up in this thread's schema and returns 0 without
                // asking the DB when nothing is found.
                oEntity = this.moDB.Schema.Entities.GetEntityByTypeCode(plBaseEntityTypeCode);
                if ((oEntity is null))
                {
                    return funcRetVal;
                }

                funcRetVal = this.moDB.IsEventAudited(oEntity.LogicalName + "_" + psEvent);
                oEntity = null;
            }

            return funcRetVal;
        }

        /// <summary>
        /// Loads a record series from this thread's DB and returns it as a RecordSeries template
        /// filled by CFillRecordSeriesStrategy, or null when it is missing or the lookup is
        /// mistyped.
        /// </summary>
        public CDmsEntity GetRecordSeriesById(CLookup poLookup)
        {
            CRecordSeries oRecordSeriesEntity = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "RecordSeries"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "RecordSeries";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetRecordSeriesById Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            var _recordManager = new CRecordSeriesManager();
            _recordManager.DB = moDB;

            oRecordSeriesEntity = _recordManager.RetriveRecordSeries(poLookup.EntityID);
            if ((oRecordSeriesEntity is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateRecordSeriesTemplate();
            IFillStrategy filler = new CFillRecordSeriesStrategy();
            filler.FillObject(oRecordSeriesEntity, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Loads a retention label from the session's master DB and returns it as a RetentionLabel
        /// template, or null when it is missing or the lookup is mistyped; no OpenDB is needed.
        /// </summary>
        public CDmsEntity GetRetentionLabelById(CLookup poLookup)
        {
            CRetentionLabel oRetentionLabel = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "RetentionLabel"))
            {
                string[] sErr = new string[] {
                    string.Empty,
                    string.Empty
                };
                sErr[0] = "RetentionLabel";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetRetentionLabelById Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }

            // Retention labels come from the master DB, unlike record series, which come from this
            // thread's DB.
            CRetentionManager rm = new CRetentionManager();
            rm.MasterDB = moSessionCtx.MasterDB;

            oRetentionLabel = rm.RetriveRetentionLabel(poLookup.EntityID);
            if ((oRetentionLabel is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateRetentionLabelTemplate();
            IFillStrategy filler = new CFillRetentionLabelStrategy();
            filler.FillObject(oRetentionLabel, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Loads a job through a scheduler on the master DB and returns it as a Job template, or
        /// null when it is missing or the lookup is mistyped.
        /// </summary>
        public CDmsEntity GetJobByID(CLookup poLookup)
        {
            CJob oJob = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "Job"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Job";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetJobById Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }

            CSchedular schd = new CSchedular();
            schd.MasterDB = moSessionCtx.MasterDB;

            oJob = schd.RetriveJob(poLookup.EntityID);
            if ((oJob is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateJobTemplate();
            IFillStrategy filler = new CFillJobStrategy();
            filler.FillObject(oJob, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Loads job metadata through a scheduler on the master DB and returns it as a JobMetadata
        /// template, or null when it is missing or the lookup is mistyped.
        /// </summary>
        public CDmsEntity GetJobMetadataById(CLookup poLookup)
        {
            CJobMetadata oJobMetadata = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "JobMetadata"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "JobMetadata";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetJobMetadataById Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }

            CSchedular schd = new CSchedular();
            schd.MasterDB = moSessionCtx.MasterDB;

            oJobMetadata = schd.RetriveJobMetadata(poLookup.EntityID);
            if ((oJobMetadata is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateJobMetadataTemplate();
            IFillStrategy filler = new CFillJobMetadataStrategy();
            filler.FillObject(oJobMetadata, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Loads one schema field by ID from this thread's DB and returns it as an
        /// AttributeMetadata template, or null when no field has that ID.
        /// </summary>
        public CDmsEntity GetAttributeById(CLookup poLookup)
        {
            IField oIField = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "AttributeMetadata"))
            {
                string[] sErr = new string[] {
                    string.Empty,
                    string.Empty
                };
                sErr[0] = "AttributeMetadata";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetAttributeById Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }

            // The lookup's EntityID is used as the field ID.
            oIField = this.moDB.Schema.RetriveAttribute(poLookup.EntityID);
            if ((oIField is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateAttributeEntityTemplate();
            IFillStrategy filler = new CFillAttrEntityStrategy();
            filler.FillObject(oIField, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Returns one schema entity from this thread's DB as an EntityMetadata template, or null
        /// when none is found or the lookup is mistyped.
        /// </summary>
        public CDmsEntity GetDBEntityById(CLookup poLookup)
        {
            CEntity oEntity = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "EntityMetadata"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "EntityMetadata";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetDBEntityById Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }

            // Schema entities are indexed by the ID converted to text.
            oEntity = this.moDB.Schema.Entities.Item(poLookup.EntityID.ToString());
            if ((oEntity is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateEntityMetadataTemplate();
            IFillStrategy filler = new CFillEntityMetadataStrategy();
            filler.FillObject(oEntity, oDmsObj);
            funcRetVal = oDmsObj;
            return funcRetVal;
        }

        /// <summary>
        /// Wraps every entity of this thread's schema as EntityMetadata entities, unfiltered.
        /// </summary>
        public CDmsEntityCollection GetMultipleDBEntities()
        {
            var itr = new CVbEnumIterator();
            itr.Init(this.moDB.Schema.Entities);
            var dmsEntity = this.CreateEntityMetadataTemplate();
            var strategy = new CFillEntityMetadataStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Lists the DB connectors held in the master DB as Database entities; they are the IDs
        /// OpenDB accepts, and the list is available before any DB is opened.
        /// </summary>
        public CDmsEntityCollection GetMultipleDmsDb()
        {
            var oManager = new CDBManager();
            oManager.MasterDB = this.moSessionCtx.MasterDB;

            var dmsEntity = this.CreateDBEntityTemplate();
            var itr = new CVbEnumIterator();
            itr.Init(oManager.DBConnectors);
            var strategy = new CFillDBEntityStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Returns one connector from the master DB as a Database template, indexed by the ID as
        /// text, or null when it is missing or the lookup is mistyped.
        /// </summary>
        public CDmsEntity GetDmsDbByID(CLookup poLookup)
        {
            CDBConnector oConnector = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "Database"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Database";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetDmsDbByID Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            CDBManager oManager = new CDBManager();
            oManager.MasterDB = moSessionCtx.MasterDB;

            CDBConnectors connectorList = oManager.DBConnectors;
            oConnector = connectorList.Item(poLookup.EntityID.ToString());
            if ((oConnector is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateDBEntityTemplate();
            IFillStrategy filler = new CFillDBEntityStrategy();
            filler.FillObject(oConnector, oDmsObj);
            funcRetVal = oDmsObj;
            return funcRetVal;
        }

        /// <summary>
        /// Lists every security label from the master DB's tblSecurityLabel with a query that has
        /// no criteria, wrapped as SecurityLabel entities.
        /// </summary>
        public CDmsEntityCollection GetMultipleSecurityLabels()
        {
            CSecurityManager oManager = null;
            CQuery oQry = null;
            CVbEnumIterator itr = null;

            CDmsEntity dmsEntity = null;
            CDmsEntityCollection funcRetVal = null;
            oManager = new CSecurityManager();
            oManager.MasterDB = this.moSessionCtx.MasterDB;
            dmsEntity = this.CreateSecurityLabelEntityTemplate();
            oQry = new CQuery();
            oQry.EntityName = "tblSecurityLabel";
            itr = new CVbEnumIterator();
            itr.Init(oManager.BulkRetriveSecurityLabels((IQuery)oQry));
            oQry = null;
            var strategy = new CFillSLabelEntityStrategy();
            funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);
            return funcRetVal;
        }

        /// <summary>
        /// Fetches at most one security label whose Name equals psLabelName from the master DB and
        /// returns it as a SecurityLabel template. When none matches, it raises
        /// ERR_ENTITY_DOSENOT_EXIST.
        /// </summary>
        public CDmsEntity GetSecurityLabelByName(string psLabelName)
        {
            CQuery oQry = null;
            Condition oCon = null;
            CSecurityLabels oLabelList = null;
            CSecurityLabel oLabel = null;

            var oManager = new CSecurityManager();
            oManager.MasterDB = this.moSessionCtx.MasterDB;
            oQry = new CQuery();
            oQry.EntityName = "tblSecurityLabel";
            oQry.ColumnSet = ColumnSetEnum.csAllColumns;
            // MaxRows 1 keeps only one label even when several share the name.
            oQry.MaxRows = 1;
            oQry.Criteria = new ConditionExpression();
            oQry.Criteria.LogicalOperator = LogicalOperatorEnum.AndOperator;
            oCon = new Condition();
            oCon.AttributeName = "Name";
            // The name is compared as text against the stored physical value.
            oCon.AttributeType = DBFieldTypeEnum.dftText;
            oCon.Operator = ConditionOperatorEnum.EqualsTo;
            oCon.ValueType = ConditionFieldValueTypeEnum.cfvtPhysicalValue;
            oCon.Value = psLabelName;
            oQry.Criteria.Conditions.Add(oCon);
            oCon = null;
            oLabelList = oManager.BulkRetriveSecurityLabels(oQry);
            oQry = null;

            // Only the first item is taken; an empty list leaves oLabel null.
            if ((oLabelList.Count > 0))
            {
                oLabel = (CSecurityLabel)(oLabelList.Item(0));
            }

            oLabelList = null;

            if ((oLabel is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: GetSecurityLabelByName Sub", new string[] { });
            }

            var dmsEntity = this.CreateSecurityLabelEntityTemplate();
            IFillStrategy strategy = new CFillSLabelEntityStrategy();
            strategy.FillObject(oLabel, dmsEntity);

            return dmsEntity;
        }

        /// <summary>
        /// Loads a security label by ID from the master DB and returns it as a SecurityLabel
        /// template after the type check.
        /// </summary>
        public CDmsEntity GetSecurityLabelByID(CLookup poLookup)
        {
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "SecurityLabel"))
            {
                var sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "SecurityLabel";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetSecurityLabelByID Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }

            var oManager = new CSecurityManager();
            oManager.MasterDB = this.moSessionCtx.MasterDB;
            var oLabel = oManager.RetriveSecurityLabel(poLookup.EntityID);
            oDmsObj = this.CreateSecurityLabelEntityTemplate();
            IFillStrategy filler = new CFillSLabelEntityStrategy();
            filler.FillObject(oLabel, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Saves a comment bound to the lookup's entity and returns CCommentManager.Save's result.
        /// When the CommentedBy user is not the session user, the save runs impersonated as that
        /// user, and a failed impersonation returns 0 without saving.
        /// </summary>
        public int AddComment(CLookup poEntity, CDmsEntity poComment)
        {
            CEntityProxy oEntityProxy = null;
            CComment oCommentEntity = null;
            int funcRetVal = 0;
            funcRetVal = 0;
            if ((poComment.TypeName != "Comment"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Comment";
                sErr[1] = poComment.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: AddComment Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            //Impersonate the comment creator
            var oLookup = (CLookupAttribute)poComment.Attributes["CommentedBy"];
            CCredentials objCredentials = null;
            // CommentedBy must be in the bag as a lookup; its EntityID is compared with the
            // session's current user ID.
            if (oLookup.EntityID != moSessionCtx.WhoAmI.UserID)
            {
                objCredentials = new CCredentials();
                objCredentials.UserName = GetUserName(oLookup.EntityID);
                objCredentials.Password = "ENCRYPTED_ADMIN_PASSWORD_PLACEHOLDER";
                if (!this.Impersonate(objCredentials))
                {
                    oLookup = null;
                    objCredentials = null;
                    funcRetVal = 0;
                    return funcRetVal;
                }

                objCredentials = null;
            }

            // The comment manager writes to this thread's DB, so the impersonation above covers a
            // write on that DB.
            var manager = new CCommentManager();
            manager.DB = this.moDB;
            oEntityProxy = new CEntityProxy();
            oEntityProxy.EntityID = poEntity.EntityID;
            oEntityProxy.EntityTypeCode = poEntity.EntityTypeCode;
            oCommentEntity = new CComment();
            // The comment is bound to a proxy of the target built from the lookup's ID and type
            // code, without loading the target.
            oCommentEntity.BindToEntity(oEntityProxy);
            // Only the Comment attribute's text is taken from the bag.
            oCommentEntity.Comment = Convert.ToString(poComment.Attributes["Comment"].Value);

            funcRetVal = manager.Save(oCommentEntity);
            // Reverting is a no-op when no impersonation took place.
            this.RevertToSelf();
            return funcRetVal;
        }

        /// <summary>
        /// Grants a user or group access to an entity and returns CSecurityManager.Share's result,
        /// reusing the principal's existing share entry when one exists. The permission mask is
        /// rebuilt from scratch: Read, plus a broad set of rights when Allow Modify is true and
        /// Delete when Allow Delete is true.
        /// </summary>
        public int Share(CLookup poEntity, CLookup poSecurityPrinciple, CDmsEntity poACE)
        {
            CSecurityObjectProxy oSoProxy = null;
            CEntityAccessAce oAceEntity = null;
            CSecurityManager oManager = null;
            CEntityProxy oEntityProxy = null;
            int funcRetVal = 0;
            funcRetVal = 0;
            CEntityAccessAces oList;
            string[] sErr;

            if ((poACE.TypeName != "Ace"))
            {
                sErr = new string[] {String.Empty, String.Empty };
                sErr[0] = "Ace";
                sErr[1] = poACE.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: Share Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            oManager = new CSecurityManager();
            // The manager is bound to the master DB, while the share entries are read and written
            // with this thread's DB passed explicitly.
            oManager.MasterDB = this.moSessionCtx.MasterDB;
            oEntityProxy = new CEntityProxy();
            oEntityProxy.EntityID = poEntity.EntityID;
            oEntityProxy.EntityTypeCode = poEntity.EntityTypeCode;

            // Existing entries for the target are fetched so that a principal who already has
            // access gets its entry updated rather than a second one added.
            oList = oManager.BulkRetriveShareAce((IDB)this.moDB, (IEntity)oEntityProxy);

            bool isFound;
            int i;
            modAppConstants.EntityTypeCodeEnum securityPrincipalTypeCode;
            if ((oList != null))
            {
                isFound = false;
                // An entry matches only when both the principal ID and the principal kind agree: a
                // lookup with the users type code needs sptUser, and one with the groups type code
                // needs sptGroup, so a user and a group that share ID 5 stay apart. Every
                // non-matching pass resets oAceEntity to null, so after the loop it holds either
                // the match or null.
                for (i = 0; i <= oList.Count - 1; i++)
                {
                    oAceEntity = (CEntityAccessAce)(oList.Item(i));
                    if (oAceEntity.PrincipalAccess.SecurityPrincipal.ID == poSecurityPrinciple.EntityID)
                    {
                        securityPrincipalTypeCode = (modAppConstants.EntityTypeCodeEnum)poSecurityPrinciple.EntityTypeCode;
                        if (securityPrincipalTypeCode == modAppConstants.EntityTypeCodeEnum.etUsers)
                        {
                            if (oAceEntity.PrincipalAccess.SecurityPrincipal.PrincipalType == SecurityPrincipalTypeEnum.sptUser)
                            {
                                isFound = true;
                            }
                        }
                        else if (securityPrincipalTypeCode == modAppConstants.EntityTypeCodeEnum.etGroups)
                        {
                            if (oAceEntity.PrincipalAccess.SecurityPrincipal.PrincipalType == SecurityPrincipalTypeEnum.sptGroup)
                            {
                                isFound = true;
                            }
                        }
                    }
                    if (isFound)
                        break;
                    oAceEntity = null;
                }
                oList = null;
            }

            // No matching entry: a new access-allowed entry is bound to the target. Its principal
            // kind comes from the lookup's type code; codes other than users and groups do not set
            // PrincipalType here.
            if ((oAceEntity is null))
            {
                oAceEntity = new CEntityAccessAce();
                oAceEntity.AceTypeMask = AceTypeEnum.AccessAllowed;
                oAceEntity.BindToTarget((IEntity)oEntityProxy);
                oSoProxy = new CSecurityObjectProxy();
                oSoProxy.ID = poSecurityPrinciple.EntityID;
                securityPrincipalTypeCode = (modAppConstants.EntityTypeCodeEnum)poSecurityPrinciple.EntityTypeCode;
                if (securityPrincipalTypeCode == modAppConstants.EntityTypeCodeEnum.etUsers)
                {
                    oSoProxy.PrincipalType = SecurityPrincipalTypeEnum.sptUser;
                }
                else if (securityPrincipalTypeCode == modAppConstants.EntityTypeCodeEnum.etGroups)
                {
                    oSoProxy.PrincipalType = SecurityPrincipalTypeEnum.sptGroup;
                }
                ISecurityPrincipal securityPrincipal = oSoProxy;
                oAceEntity.PrincipalAccess.SecurityPrincipal = securityPrincipal;
                oSoProxy = (CSecurityObjectProxy)securityPrincipal;
            }
            // This is an assignment, not an OR, so whatever rights an existing entry had are
            // replaced. Allow Modify false with Allow Delete true gives Read | Delete; Allow
            // Modify true already includes Delete, so Allow Delete adds nothing more.
            oAceEntity.PrincipalAccess.PermissionBitMask = PermissionEnum.Read;
            // Convert.ToBoolean turns a null value into false, so an unset flag grants nothing
            // extra; both attributes must still exist in the bag, as an Ace template provides.
            if (Convert.ToBoolean(poACE.Attributes["Allow Modify"].Value))
            {
                //Full permissions
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.ChangeDACL;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.Create;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.CreatePhysical;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.CreateRecord;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.Delete;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.Modify;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.ChangeEntityState;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.ChangeRetention;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.ChangeOwner;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.MarkAsDestroyed;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.MarkAsTransferred;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.ChangeFrozenState;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.MarkAsOnHold;
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.ChangeSecurityLabel;
            }

            if (Convert.ToBoolean(poACE.Attributes["Allow Delete"].Value))
            {
                oAceEntity.PrincipalAccess.PermissionBitMask |= PermissionEnum.Delete;
            }

            return oManager.Share((IDB)this.moDB, oAceEntity);
        }

        /// <summary>
        /// Sets a security label on an entity and returns the label's ID when SetSecurityLabel
        /// succeeds, or 0 otherwise. Only the label lookup is type-checked; the target is used as
        /// given, with its own type code.
        /// </summary>
        public int ApplySecurityLabel(CLookup poEntity, CLookup poSecurityLabelEntity)
        {
            CEntityProxy oSecurableEntity = null;
            CEntityProxy oLabelEntity = null;
            CSecurityManager oManager = null;
            int funcRetVal = 0;

            funcRetVal = 0;

            if ((poSecurityLabelEntity.EntityType != "SecurityLabel"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "SecurityLabel";
                sErr[1] = poSecurityLabelEntity.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: ApplySecurityLabel Function", new string[] {
                    new object[] { sErr }.ToString()});
                return funcRetVal;
            }
            // The manager uses the master DB, and this thread's DB is passed to the call.
            oManager = new CSecurityManager();
            oManager.MasterDB = this.moSessionCtx.MasterDB;

            oSecurableEntity = new CEntityProxy();
            oSecurableEntity.EntityID = poEntity.EntityID;
            oSecurableEntity.EntityTypeCode = poEntity.EntityTypeCode;

            oLabelEntity = new CEntityProxy();
            oLabelEntity.EntityID = poSecurityLabelEntity.EntityID;
            oLabelEntity.EntityTypeCode = poSecurityLabelEntity.EntityTypeCode;
            if (oManager.SetSecurityLabel((IDB)this.moDB, (IEntity)oSecurableEntity, (IEntity)oLabelEntity))
            {
                funcRetVal = oLabelEntity.EntityID;
            }
            return funcRetVal;
        }

        //Annotation/ Stamp services      
        public CDmsEntityCollection GetMultipleStamps()
        {
            // Lists every stamp from tblStamp on this thread's DB with a query that has no
            // criteria, wrapped as Stamp entities.
            CAnnotationManager oManager = null;
            CQuery oQry = null;
            CVbEnumIterator itr = null;

            var dmsEntity = this.CreateStampEntityTemplate();
            oManager = new CAnnotationManager();
            oManager.DB = this.moDB;

            oQry = new CQuery();
            oQry.EntityName = "tblStamp";

            itr = new CVbEnumIterator();
            itr.Init(oManager.BulkRetriveStamps((IQuery)oQry));

            oQry = null;

            var strategy = new CFillStampEntityStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Takes the first stamp whose StampLabel equals psStampName, via GetStampByNameEx, and
        /// fills a Stamp template from it.
        /// </summary>
        public CDmsEntity GetStampByName(string psStampName)
        {
            var Stamp = this.GetStampByNameEx(psStampName);

            var dmsEntity = this.CreateStampEntityTemplate();
            IFillStrategy strategy = new CFillStampEntityStrategy();
            strategy.FillObject(Stamp, dmsEntity);

            return dmsEntity;
        }

        /// <summary>
        /// Loads a stamp by ID from this thread's DB and returns it as a Stamp template, or null
        /// when it is missing or the lookup is mistyped.
        /// </summary>
        public CDmsEntity GetStampByID(CLookup poLookup)
        {
            CStamp oStamp = null;
            CDmsEntity oDmsObj = null;
            CDmsEntity funcRetVal = null;

            if (poLookup.EntityType != "Stamp")
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Stamp";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetStampByID Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            var manager = new CAnnotationManager();
            manager.DB = this.moDB;

            oStamp = manager.RetriveStamp(poLookup.EntityID);
            if ((oStamp is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateStampEntityTemplate();
            IFillStrategy filler = new CFillStampEntityStrategy();
            filler.FillObject(oStamp, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Writes a copy of a document's current version to psDestPath and returns true when ToDisk
        /// reports a non-empty path. A lookup not typed Document or Draft raises the mismatch error
        /// and returns false.
        /// </summary>
        public bool CopyDocument(CLookup poLookup, string psDestPath)
        {
            bool funcRetVal = false;
            string sCopiedFilePath;

            if (poLookup.EntityType != "Document" &
                poLookup.EntityType != "Draft")
            {
                string[] arrErr = new string[] { String.Empty, String.Empty };
                arrErr[0] = "Document";
                arrErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: CopyDocument Function", new string[] { new object[] { arrErr }.ToString() });
                return funcRetVal;
            }

            // The document is fetched with RetriveDocument by ID alone, whatever the lookup's type
            // code.
            IDocument oDoc = new CDocumentManager()
            {
                DB = moDB
            }.RetriveDocument(poLookup.EntityID);
            var copiedImage = oDoc.CurrentVersion.Copy(false, "", "");
            // The copy is disposed right after it has been written out.
            sCopiedFilePath = copiedImage.ToDisk(psDestPath);
            copiedImage.Dispose();
            funcRetVal = sCopiedFilePath.Length != 0;

            return funcRetVal;
        }

        #region Job/Schedule

        /// <summary>
        /// Runs the parsed query against job metadata through a scheduler on the master DB and
        /// wraps the results as JobMetadata entities.
        /// </summary>
        public CDmsEntityCollection GetMultipleJobMetadataEntities(CDmsQuery poQuery)
        {
            CSchedular oSchd = null;
            CVbEnumIterator itr = null;

            oSchd = new CSchedular();
            oSchd.MasterDB = this.moSessionCtx.MasterDB;

            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            var dmsEntity = this.CreateJobMetadataTemplate();
            itr = new CVbEnumIterator();
            itr.Init(oSchd.BulkRetriveJobMetadata((IQuery)oQry));
            var strategy = new CFillJobMetadataStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Runs the parsed query against jobs through a scheduler on the master DB and wraps the
        /// results as Job entities.
        /// </summary>
        public CDmsEntityCollection GetMultipleJobEntities(CDmsQuery poQuery)
        {
            CSchedular oSchd = null;
            CVbEnumIterator itr = null;

            oSchd = new CSchedular();
            oSchd.MasterDB = this.moSessionCtx.MasterDB;

            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            var dmsEntity = this.CreateJobTemplate();
            itr = new CVbEnumIterator();
            itr.Init(oSchd.BulkRetriveJobs((IQuery)oQry));
            var strategy = new CFillJobStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        #endregion Job/Schedule

        #region Retention

        /// <summary>
        /// Runs the parsed query against retention labels in the master DB and wraps the results as
        /// RetentionLabel entities.
        /// </summary>
        public CDmsEntityCollection GetMultipleRetentionLabelEntities(CDmsQuery poQuery)
        {
            CRetentionManager oRtnManager = null;
            CVbEnumIterator itr = null;

            oRtnManager = new CRetentionManager();
            oRtnManager.MasterDB = this.moSessionCtx.MasterDB;

            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            var dmsEntity = this.CreateRetentionLabelTemplate();
            itr = new CVbEnumIterator();
            itr.Init(oRtnManager.BulkRetriveRetentionLabels((IQuery)oQry));
            var strategy = new CFillRetentionLabelStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        #endregion Retention

        #region Record Series

        /// <summary>
        /// Runs the parsed query against record series on this thread's DB, so OpenDB is needed
        /// here, unlike for jobs and retention labels.
        /// </summary>
        public CDmsEntityCollection GetMultipleRecordSeriesEntities(CDmsQuery poQuery)
        {
            CRecordSeriesManager oManager = null;
            CVbEnumIterator itr = null;

            oManager = new CRecordSeriesManager();
            oManager.DB = this.moDB;

            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            var dmsEntity = this.CreateRecordSeriesTemplate();
            itr = new CVbEnumIterator();
            itr.Init(oManager.BulkRetriveRecordSeries((IQuery)oQry));
            var strategy = new CFillRecordSeriesStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        #endregion Record Series

        #region Document

        /// <summary>
        /// Retrieves documents matching the query XML from this thread's DB and wraps them as
        /// Document entities. The template comes from the schema entity named by the query, so its
        /// custom fields follow that document type; a blank query string leaves no EntityName to
        /// look up.
        /// </summary>
        public CDmsEntityCollection GetMultipleDocEntities(CDmsQuery poQuery)
        {
            CDocumentManager oManager = null;
            CVbEnumIterator itr = null;

            oManager = new CDocumentManager();
            oManager.DB = this.moDB;
            var oQry = this.ParseFilterExpression(poQuery.QueryString);

            var dmsEntity = this.CreateDocEntityTemplate(this.moDB, (this.moDB.Schema.Entities.GetEntityBySchemaName(oQry.EntityName)).EntityTypeCode.ToString());
            itr = new CVbEnumIterator();
            itr.Init(oManager.BulkRetriveDocument((IQuery)oQry));
            var strategy = new CFillDocEntityStrategy();
            CDmsEntityCollection funcRetVal = new CDmsEntityCollection();
            funcRetVal.Init(itr, (IFillStrategy)strategy, dmsEntity);

            return funcRetVal;
        }

        /// <summary>
        /// Loads a document or draft and returns a Document template for the lookup's type code
        /// filled from it, or null when nothing is found.
        /// </summary>
        public CDmsEntity GetDocEntityByID(CLookup poLookup)
        {
            CDocumentManager oManager = null;
            CDmsEntity oDmsObj = null;
            IDocument oDoc = null;
            CDmsEntity funcRetVal = null;

            if ((poLookup.EntityType != "Document") & (poLookup.EntityType != "Draft"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Document";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: GetDocEntityByID Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            oManager = new CDocumentManager();
            oManager.DB = this.moDB;
            // Codes 2 and -2 load through RetriveDocument; any other code goes through
            // RetriveTypedDocument, so the typed custom fields are present for the fill.
            if ((poLookup.EntityTypeCode == 2) | (poLookup.EntityTypeCode == -2))
            {
                oDoc = oManager.RetriveDocument(poLookup.EntityID);
            }
            else
            {
                oDoc = oManager.RetriveTypedDocument(poLookup.EntityTypeCode, poLookup.EntityID);
            }

            if ((oDoc is null))
            {
                return funcRetVal;
            }

            oDmsObj = this.CreateDocEntityTemplate(this.moDB, poLookup.EntityTypeCode.ToString());
            IFillStrategy filler = new CFillDocEntityStrategy();
            filler.FillObject(oDoc, oDmsObj);
            funcRetVal = oDmsObj;

            return funcRetVal;
        }

        /// <summary>
        /// Loads the document with the same 2/-2 rule as GetDocEntityByID, applies the title, the
        /// parent binding and, for typed documents, the custom fields through FillObjToDocEntity,
        /// then saves. Returns true once SaveDocument returns, without looking at its result.
        /// </summary>
        public bool UpdateDocEntity(CDmsEntity poEntity)
        {
            CDocumentManager oManager = null;
            bool funcRetVal = false;
            IDocument oDoc = null;

            if ((poEntity.TypeName != "Document") &
                (poEntity.TypeName != "Draft"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Document";
                sErr[1] = poEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: UpdateDocEntity Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            oManager = new CDocumentManager();
            oManager.DB = this.moDB;
            if ((poEntity.TypeCode == 2) | (poEntity.TypeCode == -2))
            {
                oDoc = oManager.RetriveDocument(poEntity.Id);
            }
            else
            {
                oDoc = oManager.RetriveTypedDocument(poEntity.TypeCode, poEntity.Id);
            }

            this.FillObjToDocEntity(poEntity, oDoc);
            oManager.SaveDocument(oDoc);

            return true;
        }

        /// <summary>
        /// Creates a document from a file on disk and returns SaveDocument's result. DocumentTitle,
        /// parent type and ID, FileName, FileStoreID and DocTypeCode are collected from the bag
        /// first. The file is then read from FileName and registered, in the given store when
        /// FileStoreID is set, and bound to a plain CDocument when DocTypeCode is 0 or to a typed
        /// document otherwise.
        /// </summary>
        public int AddDocEntity(CDmsEntity poDocEntity)
        {
            CEntityProxy oEntityObj = null;
            CDocumentManager oManager = null;
            int funcRetVal = 0;
            CFile oFileObj = null;
            IDocument oDoc = null;
            string[] sErr = null;

            funcRetVal = 0;

            oManager = new CDocumentManager();
            oManager.DB = this.moDB;

            if ((poDocEntity.TypeName != "Document") &
                (poDocEntity.TypeName != "Draft"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Document";
                sErr[1] = poDocEntity.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: AddDocEntity Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            int iBaseEntityObjectID = 0;
            int iBaseEntityTypeCode = 0;
            string sFilename = "";
            string sDocumentTitle = "";
            int iDocTypeCode = 0;

            // Null attributes are skipped: a missing DocTypeCode stays 0 and gives a plain
            // document, and a missing FileStoreID leaves oEntityObj null, so the file is
            // registered without a store.
            foreach (IAttribute olAttrib in poDocEntity.Attributes)
            {
                if ((olAttrib.IsNullValue != true))
                {
                    switch (olAttrib.Name)
                    {
                        case "DocumentTitle":
                            sDocumentTitle = (string)olAttrib.Value;
                            break;
                        case "ParentDataEntityTypeCode":
                            {
                                iBaseEntityTypeCode = Convert.ToInt32(olAttrib.Value);
                                break;
                            }
                        case "ParentDataEntityObjectID":
                            {
                                iBaseEntityObjectID = Convert.ToInt32(olAttrib.Value);
                                break;
                            }
                        case "FileName":
                            {
                                sFilename = Convert.ToString(olAttrib.Value);
                                break;
                            }
                        case "FileStoreID":
                            {
                                oEntityObj = new CEntityProxy();
                                oEntityObj.EntityID = Convert.ToInt32(olAttrib.Value);
                                oEntityObj.EntityTypeCode = (int)modAppConstants.EntityTypeCodeEnum.FileStore;
                                break;
                            }
                        case "DocTypeCode":
                            {
                                iDocTypeCode = Convert.ToInt32(olAttrib.Value);
                                break;
                            }
                    }
                }
            }

            CImage oImg = new CImage();
            // The image is read from the path in FileName and stays open until after SaveDocument;
            // it is disposed last.
            oImg.FromDisk(sFilename, "");

            //Create the file object and bind it to the docobj

            if (oEntityObj is null)
            {
                // Registering binds the file to this thread's DB through the document manager; the
                // returned CFile is what the document is bound to.
                oFileObj = oManager.RegisterFile(oImg);
            }
            else
            {
                oFileObj = oManager.RegisterFile(oImg, oEntityObj);
            }
            // Parent binding needs both the parent ID and the parent type code to be nonzero, so
            // ID 15 with type 0 leaves the document unbound.
            if (iDocTypeCode == 0)
            {
                oDoc = new CDocument();
                oDoc.BindToFile(oFileObj);
                oDoc.DocumentTitle = sDocumentTitle;
                if (iBaseEntityObjectID != 0 & iBaseEntityTypeCode != 0)
                {
                    oEntityObj = new CEntityProxy();
                    oEntityObj.EntityID = iBaseEntityObjectID;
                    oEntityObj.EntityTypeCode = iBaseEntityTypeCode;
                    oDoc.BindToDataEntity(oEntityObj);
                }
            }
            else
            {
                // A typed document gets its custom fields from the bag only inside the
                // parent-binding branch, so a typed document with no parent keeps the values
                // CreateTypedDocument gave it. That fill reads the title and parent again and
                // binds the parent a second time.
                oDoc = oManager.CreateTypedDocument(iDocTypeCode);
                oDoc.BindToFile(oFileObj);
                oDoc.DocumentTitle = sDocumentTitle;
                if (iBaseEntityObjectID != 0 & iBaseEntityTypeCode != 0)
                {
                    oEntityObj = new CEntityProxy();
                    oEntityObj.EntityID = iBaseEntityObjectID;
                    oEntityObj.EntityTypeCode = iBaseEntityTypeCode;
                    oDoc.BindToDataEntity(oEntityObj);
                    //Fill the attributes
                    FillObjToDocEntity(poDocEntity, oDoc);
                }
            }

            funcRetVal = oManager.SaveDocument(oDoc);
            oImg.Dispose();
            return funcRetVal;
        }

        /// <summary>
        /// Deletes a record series, retention label, job or job metadata using the lookup's ID and
        /// type code, and returns false for any other EntityType. Record series use this thread's
        /// DB; the other three use the session's master DB.
        /// </summary>
        public bool DeleteDmsEntity(CLookup poLookup, bool pbDeleteChildItems, string psReason)
        {
            CRecordSeriesManager oManager = null;
            CEntityProxy oEntityObj = null;
            bool funcRetVal = false;

            oEntityObj = new CEntityProxy();
            oEntityObj.EntityID = poLookup.EntityID;
            oEntityObj.EntityTypeCode = poLookup.EntityTypeCode;

            switch (poLookup.EntityType)
            {
                case "RecordSeries":
                    oManager = new CRecordSeriesManager();
                    oManager.DB = this.moDB;
                    // With pbDeleteChildItems true the record series is only passed to
                    // MarkForDeletion, without the reason; with false it goes to
                    // DeleteRecordSeries with the reason.
                    if (pbDeleteChildItems)
                    {
                        funcRetVal = oManager.MarkForDeletion((IEntity)oEntityObj);
                    }
                    else
                    {
                        funcRetVal = oManager.DeleteRecordSeries((IEntity)oEntityObj, psReason);
                    }
                    oManager = null;
                    break;
                case "RetentionLabel":
                    var _rm = new CRetentionManager();
                    _rm.MasterDB = moSessionCtx.MasterDB;
                    funcRetVal = _rm.DeleteRetentionLabel((IEntity)oEntityObj, psReason);
                    break;
                case "Job":
                    var _schd = new CSchedular();
                    _schd.MasterDB = moSessionCtx.MasterDB;
                    funcRetVal = _schd.DeleteJob((IEntity)oEntityObj, psReason);
                    break;
                case "JobMetadata":
                    var _schd_ = new CSchedular();
                    _schd_.MasterDB = moSessionCtx.MasterDB;
                    funcRetVal = _schd_.DeleteJobMetadata((IEntity)oEntityObj, psReason);
                    break;
            }
            return funcRetVal;
        }

        /// <summary>
        /// Deletes a document or draft with a reason through the document manager, using the
        /// lookup's ID and type code; a mistyped lookup raises the mismatch error and returns
        /// false.
        /// </summary>
        public bool DeleteDocEntity(CLookup poLookup, string psReason)
        {
            CEntityProxy oEntityObj = null;
            bool funcRetVal = false;

            if ((poLookup.EntityType != "Document") &
                (poLookup.EntityType != "Draft"))
            {
                string[] sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Document";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: DeleteDocEntity Function", new string[] { new object[] { sErr }.ToString() });
                return false;
            }

            var oManager = new CDocumentManager();
            oManager.DB = this.moDB;

            oEntityObj = new CEntityProxy();
            oEntityObj.EntityID = poLookup.EntityID;
            oEntityObj.EntityTypeCode = poLookup.EntityTypeCode;

            funcRetVal = oManager.DeleteDocument((IEntity)oEntityObj, psReason);

            return funcRetVal;
        }

        /// <summary>
        /// Checks a document out by ID and type code and returns the manager's result. There is no
        /// EntityType check, so the lookup's type code alone decides what the manager receives.
        /// </summary>
        public bool CheckOutDocEntity(CLookup poLookup)
        {
            CEntityProxy oEntityObj = null;
            var oManager = new CDocumentManager();
            oManager.DB = this.moDB;
            bool funcRetVal = false;

            oEntityObj = new CEntityProxy();
            oEntityObj.EntityID = poLookup.EntityID;
            oEntityObj.EntityTypeCode = poLookup.EntityTypeCode;

            funcRetVal = oManager.CheckOutDocument((IEntity)oEntityObj);

            return funcRetVal;
        }

        /// <summary>
        /// Cancels a checkout with an empty comment string; like CheckOutDocEntity, it does no
        /// EntityType check.
        /// </summary>
        public bool CancelCheckOut(CLookup poLookup)
        {
            CEntityProxy oEntityObj = null;
            var oManager = new CDocumentManager();
            oManager.DB = this.moDB;
            bool funcRetVal = false;

            oEntityObj = new CEntityProxy();
            oEntityObj.EntityID = poLookup.EntityID;
            oEntityObj.EntityTypeCode = poLookup.EntityTypeCode;

            funcRetVal = oManager.CancelCheckout((IEntity)oEntityObj, string.Empty);

            return funcRetVal;
        }

        /// <summary>
        /// Checks in the file at poDoclocation as the document's current version and returns the
        /// manager's result. The file is registered first, and its image is disposed before the
        /// check-in, so only the registered CFile is passed on.
        /// </summary>
        public bool CheckInDocEntity(CLookup poLookup, string poDoclocation)
        {
            CDocImage oDocImage = null;
            CEntityProxy oDoc = null;
            bool funcRetVal = false;
            string[] sErr;

            if ((poLookup.EntityType != "Document") &
                (poLookup.EntityType != "Draft"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Document";
                sErr[1] = poLookup.EntityType;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: CheckInDocEntity Function", new string[] { new object[] { sErr }.ToString() });
                return funcRetVal;
            }

            var oManager = new CDocumentManager();
            oManager.DB = this.moDB;

            CImage oImg = new CImage();
            oImg.FromDisk(poDoclocation, "");
            CFile oFile = oManager.RegisterFile(oImg);
            oImg.Dispose();

            // The new image is bound to a proxy of the document built from the lookup, without
            // loading the document.
            oDocImage = new CDocImage();
            oDoc = new CEntityProxy();
            oDoc.EntityID = poLookup.EntityID;
            oDoc.EntityTypeCode = poLookup.EntityTypeCode;
            oDocImage.BindToDocument(oDoc);
            oDocImage.File = oFile;
            funcRetVal = oManager.CheckInDocument(oDocImage, CheckInAsEnum.chinAsCurrent);
            return funcRetVal;
        }


        #endregion Document

        #endregion DMSEntity services

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Template for a query: a name and a numeric type. Unlike most templates, it sets no
        /// TypeCode.
        /// </summary>
        private CDmsEntity CreateQueryEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Query";
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Query Name", "Query Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Query Type", "Query Type");
            return poDmsObj;
        }

        /// <summary>
        /// Template filled by CFillEntityMetadataStrategy for schema entities; it sets no TypeCode
        /// either.
        /// </summary>
        private CDmsEntity CreateEntityMetadataTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "EntityMetadata";
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Display Name", "Display Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Entity Type", "Entity Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "EntityTypeCode", "EntityTypeCode");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Schema Name", "Schema Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "IsSecure", "IsSecure");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "IsCustomEntity", "IsCustomEntity");

            return poDmsObj;
        }

        /// <summary>
        /// AttributeMetadata template with the fixed TypeCode 28, filled by CFillAttrEntityStrategy
        /// with each field's type, names and flags.
        /// </summary>
        private CDmsEntity CreateAttributeEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "AttributeMetadata";
            poDmsObj.TypeCode = 28;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Data Type", "Data Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Schema Name", "Schema Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Display Name", "Display Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "IsCustomField", "IsCustomField");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "IsEditable", "IsEditable");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "IsVirtual", "IsVirtual");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "IsValidForQuery", "IsValidForQuery");

            return poDmsObj;
        }

        /// <summary>
        /// User template; Primary Group is a lookup whose type code is the groups code, so a filled
        /// value points at a group.
        /// </summary>
        private CDmsEntity CreateUserEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "User";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etUsers;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "ID", "ID");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Primary Group", "Primary Group", ((int)modAppConstants.EntityTypeCodeEnum.etGroups).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Name", "Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Full Name", "Full Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "EmailID", "EmailID");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Title", "Title");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "First Name", "First Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Last Name", "Last Name");
            return poDmsObj;
        }

        /// <summary>
        /// Storage template describing a file store, with its protocol and storage limit as
        /// numbers.
        /// </summary>
        private CDmsEntity CreateStoreEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Storage";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.FileStore;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "FileStore Name", "FileStore Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Device Label", "Device Label");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Device Type", "Device Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Protocol", "Protocol");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "Default Folder", "Default Folder");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Location", "Location");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Storage Limit", "Storage Limit");
            return poDmsObj;
        }

        /// <summary>
        /// WorkflowInstance template. Its attribute names are the keys RegisterWorkflow switches
        /// on, so renaming one here means changing the matching case there too.
        /// </summary>
        private CDmsEntity CreateProcessEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "WorkflowInstance";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etWorkflowInstance;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Id", "Id");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Workflow Defifnition Id", "Workflow Defifnition Id");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Process Name", "Process Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "CreatedOn", "CreatedOn");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "StartedOn", "StartedOn");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "FinishedOn", "FinishedOn");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Scheduled Start Time", "Scheduled Start Time");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Scheduled End Time", "Scheduled End Time");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Scheduled Timeout", "Scheduled Timeout");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Priority", "Priority");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Creator Id", "Creator Id");

            return poDmsObj;
        }

        /// <summary>
        /// Annotation template. Its order matters to FillObjToAnnotationEntity: Type comes before
        /// the stamp fields, and Stamp Name comes before User Id, which decides which stamp source
        /// is tried first.
        /// </summary>
        private CDmsEntity CreateAnnotationEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Annotation";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etAnnotation;
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Type", "Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Text", "Text");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Top", "Top");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Left", "Left");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Right", "Right");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Bottom", "Bottom");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Color", "Color");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Border Width", "Border Width");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Unit", "Unit");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Zorder", "Zorder");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Page No", "Page No");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Document Version Id", "Document Version Id");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Stamp Name", "Stamp Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "User Id", "User Id");
            return poDmsObj;
        }

        /// <summary>
        /// Stamp template with the label text and a numeric stamp type.
        /// </summary>
        private CDmsEntity CreateStampEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Stamp";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etStamp;
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Stamp Label", "Stamp Label");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Stamp Type", "Stamp Type");
            return poDmsObj;
        }

        /// <summary>
        /// Comment template; AddComment reads Comment and CommentedBy, and CommentedBy is a lookup
        /// typed to users.
        /// </summary>
        private CDmsEntity CreateCommentEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Comment";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etComment;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, "Comment", "Comment");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "CommentedBy", "CommentedBy", ((int)modAppConstants.EntityTypeCodeEnum.etUsers).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Entity", "0");
            return poDmsObj;
        }

        /// <summary>
        /// AuditRecord template. AddDmsEntity reads Event Code and Audit User, and
        /// FillObjToAuditRecordEntity reads Event Group, Audit Entity, Event Result and Comment;
        /// App Type, App Name and the date are set from the session and the clock instead.
        /// </summary>
        private CDmsEntity CreateAuditRecordEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "AuditRecord";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etAuditRecord;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "App Type", "App Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "App Name", "App Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Event Group", "Event Group");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Event Code", "Event Code");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Audit Entity", "Audit Entity");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Audit User", "Audit User");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Audit Date", "Audit Date");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Event Result", "Event Result");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, "Comment", "Comment");
            return poDmsObj;
        }

        /// <summary>
        /// JobMetadata template. Dispature Id selects the dispature class in AddDmsEntity, and
        /// Dispature Xml holds name=value pairs separated by semicolons.
        /// </summary>
        private CDmsEntity CreateJobMetadataTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "JobMetadata";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etJobMetadata;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Display Name", "Display Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Job Type Mask", "Job Type Mask");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Job Id", "Job Id");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Dispature Id", "Dispature Id");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, "JobMetadata Xml", "JobMetadata Xml");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, "Dispature Xml", "Dispature Xml");
            return poDmsObj;
        }

        /// <summary>
        /// Job template; Schedule and JobMetadata are lookups carrying their type codes, and
        /// FillObjToJobEntity reads every attribute except Error Details and Failure Count.
        /// </summary>
        private CDmsEntity CreateJobTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Job";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etJob;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Job Type", "Job Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Status", "Status");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atEnumerator, "State", "State");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Priority", "Priority");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "CreatorType", "CreatorType");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "DBGuid", "DBGuid");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "CreatorObject", "CreatorObject");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Schedule", "Schedule",((int)modAppConstants.EntityTypeCodeEnum.etSchedule).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "JobMetadata", "JobMetadata",((int)modAppConstants.EntityTypeCodeEnum.etJobMetadata).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Start Date", "Start Date");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "End Date", "End Date");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, "Parameter Xml", "Parameter Xml");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, "Error Details", "Error Details");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Failure Count", "Failure Count");
            

            return poDmsObj;
        }

        /// <summary>
        /// RetentionLabel template filled by CFillRetentionLabelStrategy; its intervals are paired
        /// with enumerator attributes that hold the interval types.
        /// </summary>
        private CDmsEntity CreateRetentionLabelTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "RetentionLabel";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etRetentionLabel;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Display Name", "Display Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "DBGuid", "DBGuid");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Entity Type", "Entity Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "EntityTypeCode", "EntityTypeCode");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Trigger Type", "Trigger Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Label Scope", "Label Scope");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Label Expiry Type", "Label Expiry Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "JobMetadata", "JobMetadata",((int)modAppConstants.EntityTypeCodeEnum.etJobMetadata).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "CalloutSubscription", "CalloutSubscription",((int)modAppConstants.EntityTypeCodeEnum.etCalloutSubscription).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Schedule", "Schedule",((int)modAppConstants.EntityTypeCodeEnum.etSchedule).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Retention Interval", "Retention Interval");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atEnumerator, "Retention Interval Type", "Retention Interval Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Archive Interval", "Archive Interval");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atEnumerator, "Archive Interval Type", "Archive Interval Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Delete Interval", "Delete Interval");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atEnumerator, "Delete Interval Type", "Delete Interval Type");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "Is Published", "Delete Interval Type");

            return poDmsObj;
        }

        /// <summary>
        /// RecordSeries template. UpdateRecordSeriesEntity writes back only Name, EntityTypeCode
        /// and Retention Label; Status and the two dates are not written back.
        /// </summary>
        private CDmsEntity CreateRecordSeriesTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "RecordSeries";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etRecordSeries;
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Name", "Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atEnumerator, "EntityTypeCode", "EntityTypeCode");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, "Retention Label", "Retention Label",((int)modAppConstants.EntityTypeCodeEnum.etRetentionLabel).ToString());
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atEnumerator, "Status", "Status");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Archived On", "Archived On");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Created On", "Created On");
            return poDmsObj;
        }

        /// <summary>
        /// Ace template; Share reads both booleans, so both attributes must stay in any bag passed
        /// to it.
        /// </summary>
        private CDmsEntity CreateAceEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Ace";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etEntityAccessAce;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "Allow Delete", "Allow Delete");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "Allow Modify", "Allow Modify");
            return poDmsObj;
        }

        /// <summary>
        /// SecurityLabel template with the name and the system-defined flag.
        /// </summary>
        private CDmsEntity CreateSecurityLabelEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "SecurityLabel";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etSecurityLabel;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, "System Defined", "System Defined");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Name", "Name");

            return poDmsObj;
        }

        /// <summary>
        /// Database template describing a DB connector: name, description and numeric type.
        /// </summary>
        private CDmsEntity CreateDBEntityTemplate()
        {
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Database";
            poDmsObj.TypeCode = (int)modAppConstants.EntityTypeCodeEnum.etDBConnector;

            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Database Name", "Database Name");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Description", "Description");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Database Type", "Database Type");

            return poDmsObj;
        }

        /// <summary>
        /// Builds a Document template: thirteen fixed attributes that FillObjToDocEntity reads or
        /// skips by name, then one attribute for each custom, non-virtual field of the schema
        /// entity with the given type code. The code arrives as text and is parsed with
        /// Convert.ToInt32, so a non-numeric string throws.
        /// </summary>
        private CDmsEntity CreateDocEntityTemplate(CDB poDB, string psDocTypeCode)
        {
            CFieldLookup oLookup = null;
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "Document";
            poDmsObj.TypeCode = System.Convert.ToInt32(psDocTypeCode);
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "OID", "OID");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "ParentDataEntityTypeCode", "ParentDataEntityTypeCode");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "DocumentTitle", "DocumentTitle");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "ParentDataEntityObjectID", "ParentDataEntityObjectID");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "FileName", "FileName");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "FileStoreID", "FileStoreID");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "DocState", "DocState");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, "Version", "Version");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Major Version", "Major Version");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "Minor Version", "Minor Version");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, "DocTypeCode", "DocTypeCode");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Created Date", "Created Date");
            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, "Modified Date", "Modified Date");

            // Each custom field's display name becomes the attribute Name, and its schema name the
            // KeyName used later to find the column. Date, time and datetime fields become
            // atDateTime; integer, numeric and unique-identifier fields become atNumeric; lookups
            // also record the referenced type code; fields of any other type are left out of the
            // template.
            foreach (IField attrib in poDB.Schema.Entities.GetEntityByTypeCode(Convert.ToInt32(psDocTypeCode)).Attributes)
            {
                if ((attrib.IsCustomField == true) && (attrib.IsVirtual == false))
                {
                    switch (attrib.FieldType)
                    {
                        case DBFieldTypeEnum.dftText:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftLongText:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftDate:
                        case DBFieldTypeEnum.dftTime:
                        case DBFieldTypeEnum.dftDateTime:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftBool:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftInteger:
                        case DBFieldTypeEnum.dftNumeric:
                        case DBFieldTypeEnum.dftUniqueIdentifier:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftLookup:
                            // The field is cast to CFieldLookup to read the referenced entity
                            // type, which becomes the lookup attribute's EntityTypeCode.
                            oLookup = (CFieldLookup)(attrib);
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, attrib.FieldName, attrib.SchemaName, oLookup.ReferencedEntityTypeCode.ToString());
                            oLookup = null;
                            break;
                        case DBFieldTypeEnum.dftPickList:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atPicklist, attrib.FieldName, attrib.SchemaName);
                            break;
                    }
                }
            }

            return poDmsObj;
        }

        /// <summary>
        /// Uses the same custom-field mapping as CreateDocEntityTemplate but adds no fixed
        /// attributes, so every attribute in the template corresponds to a column that
        /// FillObjToDataEntity looks up.
        /// </summary>
        private CDmsEntity CreateDataEntityTemplate(CDB poDB, string psDataEntityType)
        {
            CFieldLookup oLookup = null;
            CDmsEntity poDmsObj = new CDmsEntity();
            poDmsObj.TypeName = "DataEntity";
            poDmsObj.TypeCode = System.Convert.ToInt32(psDataEntityType);

            foreach (IField attrib in poDB.Schema.Entities.GetEntityByTypeCode(Convert.ToInt32(psDataEntityType)).Attributes)
            {
                if ((attrib.IsCustomField == true) && (attrib.IsVirtual == false))
                {
                    switch (attrib.FieldType)
                    {
                        case DBFieldTypeEnum.dftText:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atSmallText, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftLongText:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLargeText, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftDate:
                        case DBFieldTypeEnum.dftTime:
                        case DBFieldTypeEnum.dftDateTime:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atDateTime, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftBool:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atBoolean, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftInteger:
                        case DBFieldTypeEnum.dftNumeric:
                        case DBFieldTypeEnum.dftUniqueIdentifier:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atNumeric, attrib.FieldName, attrib.SchemaName);
                            break;
                        case DBFieldTypeEnum.dftLookup:
                            oLookup = (CFieldLookup)(attrib);
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atLookup, attrib.FieldName, attrib.SchemaName, oLookup.ReferencedEntityTypeCode.ToString());
                            oLookup = null;
                            break;
                        case DBFieldTypeEnum.dftPickList:
                            this.AppendAttribute(poDmsObj, modAppConstants.AttributeTypeEnum.atPicklist, attrib.FieldName, attrib.SchemaName);
                            break;
                    }
                }
            }

            return poDmsObj;
        }

        /// <summary>
        /// Copies an attribute bag into a document in two passes. The first sets the title and
        /// binds the parent data entity when both parent values are nonzero. The second, for typed
        /// documents only, writes each remaining attribute into the column keyed by its KeyName,
        /// converting by the column's value type, and marks the column null when the attribute is
        /// null. A wrong TypeName or a null document raises an error and returns.
        /// </summary>
        private void FillObjToDocEntity(CDmsEntity poDmsObj, IDocument poDocEntity)
        {
            CEntityProxy oEntityObj = null;
            IFieldValue olFieldValue = null;
            string[] sErr = null;
            CDocType oDocTypeDoc = null;
            CStringValue oStrValue = null;
            CIntegerValue oIntValue = null;
            CDoubleValue oDoubleValue = null;
            CCurrencyValue oCurrencyValue = null;
            CDateValue oDateValue = null;
            CDateTimeValue oDateTimeValue = null;
            CTimeValue oTimeValue = null;
            CYesNoValue oBoolValue = null;
            CLookupValue oLookupValue = null;
            CPickListValue oPkValue = null;
            CLookupAttribute oLookup = null;
            int iEntityID = 0;
            int iEntityTypeCode = 0;
            if ((poDmsObj.TypeName != "Document") &
                (poDmsObj.TypeName != "Draft"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Document";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToDocEntity Sub", new string[] { new object[] { sErr }.ToString() });
                return;
            }

            if ((poDocEntity is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToDocEntity Sub", new string[] { });
                return;
            }
            foreach (IAttribute attr in poDmsObj.Attributes)
            {
                switch (attr.Name)
                {
                    case "DocumentTitle":
                        // Unlike the parent fields, the title is assigned without checking
                        // IsNullValue.
                        poDocEntity.DocumentTitle = (string)attr.Value;
                        break;
                    case "ParentDataEntityObjectID":
                        if (!attr.IsNullValue)
                        {
                            iEntityID = Convert.ToInt32(attr.Value);
                        }
                        break;
                    case "ParentDataEntityTypeCode":
                        if (!attr.IsNullValue)
                        {
                            iEntityTypeCode = Convert.ToInt32(attr.Value);
                        }
                        break;
                }
            }
            // The parent values are bound only as a pair; a bag that sets just one of them changes
            // nothing.
            if (iEntityID != 0 && iEntityTypeCode != 0)
            {
                oEntityObj = new CEntityProxy();
                oEntityObj.EntityID = iEntityID;
                oEntityObj.EntityTypeCode = iEntityTypeCode;
                poDocEntity.BindToDataEntity(oEntityObj);
                oEntityObj = null;
            }
            // Plain documents stop here, so their custom values are never read from the bag.
            if (poDocEntity is CDocType)
            {
                foreach (IAttribute olAttrib in poDmsObj.Attributes)
                {
                    oDocTypeDoc = (CDocType)(poDocEntity);
                    // The thirteen names skipped here are exactly the fixed attributes of
                    // CreateDocEntityTemplate. An attribute added there must also be added here,
                    // or its KeyName will be looked up as a custom column.
                    if (olAttrib.Name != "OID" &
                        olAttrib.Name != "DocumentTitle" &
                        olAttrib.Name != "ParentDataEntityTypeCode" &
                        olAttrib.Name != "ParentDataEntityObjectID" &
                        olAttrib.Name != "FileName" &
                        olAttrib.Name != "FileStoreID" &
                        olAttrib.Name != "DocState" &
                        olAttrib.Name != "Version" &
                        olAttrib.Name != "DocTypeCode" &
                        olAttrib.Name != "Major Version" &
                        olAttrib.Name != "Minor Version" &
                        olAttrib.Name != "Created Date" &
                        olAttrib.Name != "Modified Date")
                    {
                        // Columns are indexed by the attribute's KeyName, which the template set
                        // to the field's schema name.
                        olFieldValue = oDocTypeDoc.Columns[olAttrib.KeyName];
                        // Each typed branch follows the same rule: a null attribute sets
                        // IsNullValue on the column, and anything else is converted with the
                        // matching Convert call, so the text "12" in an integer column becomes 12.
                        switch (olFieldValue.FieldValueType)
                        {
                            case FieldValueTypeEnum.TextValue:
                                oStrValue = (CStringValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oStrValue.IsNullValue = true;
                                }
                                else
                                {
                                    oStrValue.Value = (string)olAttrib.Value;
                                }
                                oStrValue = null;
                                break;
                            case FieldValueTypeEnum.YesNoValue:
                                oBoolValue = (CYesNoValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oBoolValue.IsNullValue = true;
                                }
                                else
                                {
                                    oBoolValue.Value = Convert.ToBoolean(olAttrib.Value);
                                }
                                oBoolValue = null;
                                break;
                            case FieldValueTypeEnum.DateValue:
                                oDateValue = (CDateValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oDateValue.IsNullValue = true;
                                }
                                else
                                {
                                    oDateValue.Value = Convert.ToDateTime(olAttrib.Value);
                                }
                                oDateValue = null;
                                break;
                            case FieldValueTypeEnum.DateTimeValue:
                                oDateTimeValue = (CDateTimeValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oDateTimeValue.IsNullValue = true;
                                }
                                else
                                {
                                    oDateTimeValue.Value = Convert.ToDateTime(olAttrib.Value);
                                }
                                oDateValue = null;
                                oDateTimeValue = null;
                                break;
                            case FieldValueTypeEnum.TimeValue:
                                oTimeValue = (CTimeValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oTimeValue.IsNullValue = true;
                                }
                                else
                                {
                                    // Time columns take a full DateTime from Convert.ToDateTime.
                                    oTimeValue.Value = Convert.ToDateTime(olAttrib.Value);
                                }
                                oTimeValue = null;
                                break;
                            case FieldValueTypeEnum.CurrencyValue:
                                oCurrencyValue = (CCurrencyValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oCurrencyValue.IsNullValue = true;
                                }
                                else
                                {
                                    oCurrencyValue.Value = Convert.ToDouble(olAttrib.Value);
                                }
                                oCurrencyValue = null;
                                break;
                            case FieldValueTypeEnum.DoubleValue:
                                oDoubleValue = (CDoubleValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oDoubleValue.IsNullValue = true;
                                }
                                else
                                {
                                    oDoubleValue.Value = Convert.ToDouble(olAttrib.Value);
                                }
                                oDoubleValue = null;
                                break;
                            case FieldValueTypeEnum.IntegerValue:
                                oIntValue = (CIntegerValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oIntValue.IsNullValue = true;
                                }
                                else
                                {
                                    oIntValue.Value = Convert.ToInt32(olAttrib.Value);
                                }
                                oIntValue = null;
                                break;
                            case FieldValueTypeEnum.LookupValue:
                                oLookupValue = (CLookupValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oLookupValue.IsNullValue = true;
                                }
                                else
                                {
                                    // Lookup columns receive a new proxy built from the
                                    // attribute's entity ID and type code, so the attribute must
                                    // be a CLookupAttribute.
                                    oLookup = (CLookupAttribute)(olAttrib);
                                    oEntityObj = new CEntityProxy();
                                    oEntityObj.EntityID = oLookup.EntityID;
                                    oEntityObj.EntityTypeCode = oLookup.EntityTypeCode;
                                    oLookupValue.Value = oEntityObj;
                                    oEntityObj = null;
                                    oLookup = null;
                                }
                                oLookupValue = null;
                                break;
                            case FieldValueTypeEnum.PickListValue:
                                oPkValue = (CPickListValue)(olFieldValue);
                                if ((olAttrib.IsNullValue == true))
                                {
                                    oPkValue.IsNullValue = true;
                                }
                                else
                                {
                                    // Picklist columns take the value as a string by direct cast,
                                    // so it must already be a string.
                                    oPkValue.Value = (string)olAttrib.Value;
                                }
                                oPkValue = null;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies event group, audited entity (type code, ID and major and minor version), event
        /// result and comment from non-null attributes into an audit record, matching on KeyName;
        /// other attributes are left to AddDmsEntity.
        /// </summary>
        private void FillObjToAuditRecordEntity(CDmsEntity poDmsObj, CAuditRecord poAuditRec)
        {
            IAttribute oAttrib = null;
            CLookupAttribute oLookup = null;
            string[] sErr = null;

            if ((poDmsObj.TypeName != "AuditRecord"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "AuditRecord";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToAuditRecordEntity Sub", new string[] {
                    new object[] { sErr }.ToString()});
                return;
            }
            if ((poAuditRec is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToAuditRecordEntity Sub", new string[] { });
                return;
            }

            foreach (IAttribute olAttrib in poDmsObj.Attributes)
            {
                oAttrib = olAttrib;
                if ((oAttrib.IsNullValue != true))
                {
                    switch (oAttrib.KeyName)
                    {
                        case "Event Group":
                            // Event group and result are cast from integers to the library enums,
                            // so any integer is accepted, even one with no matching member.
                            poAuditRec.SetEventGroup((EventGroupEnum)Convert.ToInt32(oAttrib.Value));
                            break;
                        case "Audit Entity":
                            // Audit Entity must be a CLookupAttribute, since its versions are read
                            // along with the ID and type code.
                            oLookup = (CLookupAttribute)(olAttrib);
                            poAuditRec.SetEntityTypeCode(oLookup.EntityTypeCode);
                            poAuditRec.SetEntityObjectID(oLookup.EntityID);
                            poAuditRec.SetEntityMajorVersion(oLookup.EntityMajorVersion);
                            poAuditRec.SetEntityMinorVersion(oLookup.EntityMinorVersion);
                            oLookup = null;
                            break;
                        case "Event Result":
                            poAuditRec.SetEventResult((EventResultEnum)Convert.ToInt32(oAttrib.Value));
                            break;
                        case "Comment":
                            poAuditRec.SetComment(Convert.ToString(oAttrib.Value));
                            break;

                    }
                }
                oAttrib = null;
            }
        }

        /// <summary>
        /// Copies Name, EntityTypeCode and Retention Label from non-null attributes into a record
        /// series, matching on KeyName; all other attributes are ignored.
        /// </summary>
        private void FillObjToReccordSeries(CDmsEntity poDmsObj, CRecordSeries poRecordSeries)
        {
            CEntityProxy oEntityObj = null;
            IAttribute oAttrib = null;
            CLookupAttribute oLookup = null;
            string[] sErr = null;

            if ((poDmsObj.TypeName != "RecordSeries"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "RecordSeries";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToRecordSeries Sub", new string[] {
                    new object[] { sErr }.ToString()});
                return;
            }
            if ((poRecordSeries is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToRecordSeries Sub", new string[] { });
                return;
            }

            foreach (IAttribute olAttrib in poDmsObj.Attributes)
            {
                oAttrib = olAttrib;
                if ((oAttrib.IsNullValue != true))
                {
                    switch (oAttrib.KeyName)
                    {
                        case "Name":
                            {
                                poRecordSeries.Name = (string)oAttrib.Value;
                                break;
                            }
                        case "EntityTypeCode":
                            {
                                poRecordSeries.SetEntityTypeCode(Convert.ToInt32(oAttrib.Value));
                                break;
                            }
                        case "Retention Label":
                            {
                                // The retention label is bound through a proxy that keeps the
                                // lookup's own type code.
                                oLookup = (CLookupAttribute)(olAttrib);
                                oEntityObj = new CEntityProxy();
                                oEntityObj.EntityID = oLookup.EntityID;
                                oEntityObj.EntityTypeCode = oLookup.EntityTypeCode;
                                poRecordSeries.BindToRetentionLabel(oEntityObj);
                                oLookup = null;
                                break;
                            }
                    }
                }
                oAttrib = null;
            }
        }

        /// <summary>
        /// Copies non-null job attributes into a job by KeyName: numbers into the job's value
        /// holders, State as value and label, lookups as proxies, dates by direct cast and
        /// parameters by XML deserialization.
        /// </summary>
        private void FillObjToJobEntity(CDmsEntity poDmsObj, CJob poJobEntity)
        {
            CEntityProxy oEntityObj = null;
            IAttribute oAttrib = null;
            CLookupAttribute oLookup = null;
            CEnumeratorAttribute oEnum = null;
            IXMLSerializer oParams = null;
            string[] sErr = null;

            if ((poDmsObj.TypeName != "Job"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "Job";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToJobEntity Sub", new string[] {
                    new object[] { sErr }.ToString()});
                return;
            }
            if ((poJobEntity is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToJobEntity Sub", new string[] { });
                return;
            }

            foreach (IAttribute olAttrib in poDmsObj.Attributes)
            {
                oAttrib = olAttrib;
                if ((oAttrib.IsNullValue != true))
                {
                    switch (oAttrib.KeyName)
                    {
                        case "Job Type":
                            {
                                poJobEntity.JobType.Value = Convert.ToInt32(oAttrib.Value);
                                break;
                            }
                        case "Status":
                            {
                                poJobEntity.JobStatus.Value = Convert.ToInt32(oAttrib.Value);
                                break;
                            }
                        case "State":
                            // State must be a CEnumeratorAttribute; both its numeric value and its
                            // label are copied.
                            oEnum = (CEnumeratorAttribute)(olAttrib);
                            poJobEntity.JobState.Value = oEnum.Value;
                            poJobEntity.JobState.Label = oEnum.Label;
                            oEnum = null;
                            break;
                        case "Priority":
                            {
                                poJobEntity.SetPriority((JobPriorityEnum)Convert.ToInt32(oAttrib.Value));
                                break;
                            }
                        case "CreatorType":
                            {
                                poJobEntity.CreatorType.Value = Convert.ToInt32(oAttrib.Value);
                                break;
                            }
                        case "DBGuid":
                            {
                                poJobEntity.DBGUID = Convert.ToString(oAttrib.Value);
                                break;
                            }
                        case "CreatorObject":
                            {
                                // The creator keeps the lookup's own type code and name, while
                                // Schedule and JobMetadata below use fixed type codes and ignore
                                // the lookup's.
                                oLookup = (CLookupAttribute)(olAttrib);
                                oEntityObj = new CEntityProxy();
                                oEntityObj.EntityID = oLookup.EntityID;
                                oEntityObj.EntityIDName = oLookup.Name;
                                oEntityObj.EntityTypeCode = oLookup.EntityTypeCode;
                                poJobEntity.BindToCreatorObject(oEntityObj);
                                oLookup = null;
                                break;
                            }
                        case "Schedule":
                            {
                                oLookup = (CLookupAttribute)(olAttrib);
                                oEntityObj = new CEntityProxy();
                                oEntityObj.EntityID = oLookup.EntityID;
                                oEntityObj.EntityTypeCode = (int)modAppConstants.EntityTypeCodeEnum.etSchedule;
                                poJobEntity.BindToSchedule(oEntityObj);
                                oLookup = null;
                                break;
                            }
                        case "JobMetadata":
                            {
                                oLookup = (CLookupAttribute)(olAttrib);
                                oEntityObj = new CEntityProxy();
                                oEntityObj.EntityID = oLookup.EntityID;
                                oEntityObj.EntityTypeCode = (int)modAppConstants.EntityTypeCodeEnum.etJobMetadata;
                                poJobEntity.BindToJobMetadata(oEntityObj);
                                oLookup = null;
                                break;
                            }
                        case "Start Date":
                            {
                                // This is an unboxing cast, so the value must already be a
                                // DateTime; a date string, which Convert.ToDateTime would accept,
                                // throws InvalidCastException here.
                                poJobEntity.StartDate = (DateTime)oAttrib.Value;
                                break;
                            }
                        case "End Date":
                            {
                                poJobEntity.EndDate = (DateTime)oAttrib.Value;
                                break;
                            }
                        case "Parameter Xml":
                            {
                                oParams = poJobEntity.Parameters;
                                // Empty parameter text leaves the job's parameters as they are
                                // instead of deserializing nothing.
                                if (!String.IsNullOrEmpty(Convert.ToString(oAttrib.Value)))
                                {
                                    oParams.Deserialize(Convert.ToString(oAttrib.Value));
                                }
                                oParams = null;
                                break;
                            }
                    }
                }
                oAttrib = null;
            }
        }

        /// <summary>
        /// Copies job metadata attributes into a CJobMetadata by KeyName. Its Dispature must
        /// already be set, because Job Id and the dispature properties are written onto it.
        /// </summary>
        private void FillObjToJobMetadataEntity(CDmsEntity poDmsObj, CJobMetadata poJobMetadataEntity)
        {
            IAttribute oAttrib = null;
            string[] sErr = null;
            string[] disProps = null;
            string[] propValue = null;
            int i = 0;
            int iCount = 0;

            if ((poDmsObj.TypeName != "JobMetadata"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "JobMetadata";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToJobMetadataEntity Sub", new string[] {
                    new object[] { sErr }.ToString()});
                return;
            }

            if ((poJobMetadataEntity is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToJobMetadataEntity Sub", new string[] { });
                return;
            }

            foreach (IAttribute olAttrib in poDmsObj.Attributes)
            {
                oAttrib = olAttrib;
                if ((oAttrib.IsNullValue != true))
                {
                    switch (oAttrib.KeyName)
                    {
                        case "Display Name":
                            {
                                poJobMetadataEntity.Name = Convert.ToString(oAttrib.Value);
                                break;
                            }
                        case "Job Type Mask":
                            {
                                // The mask is cast straight from its integer, so combined bits
                                // pass through as they are.
                                poJobMetadataEntity.JobTypeMask = (JobTypeMaskEnum)Convert.ToInt32(oAttrib.Value);
                                break;
                            }
                        case "Job Id":
                            {
                                poJobMetadataEntity.Dispature.JobID = Convert.ToString(oAttrib.Value);
                                break;
                            }
                        case "JobMetadata Xml":
                            {
                                poJobMetadataEntity.JobXML = Convert.ToString(oAttrib.Value);
                                break;
                            }
                        case "Dispature Xml":
                            {
                                //Params are as PropertyName=PropertyValue;
                                //Spliting it in a way to retrive property name and value seperetly
                                disProps = Convert.ToString(oAttrib.Value).Split(';');
                                // GetUpperBound(0) is the last index, so the loop runs over every
                                // segment. For "Path=a;Mode=b" the properties Path and Mode get
                                // "a" and "b", and names the dispature does not define are
                                // ignored. Only the text between the first and second '=' is kept,
                                // so "Q=x=y" sets Q to "x". A segment with no '=' whose name does
                                // exist has no propValue[1] and throws IndexOutOfRangeException.
                                iCount = disProps.GetUpperBound(0);
                                i = 0;
                                while (i <= iCount)
                                {
                                    propValue = disProps[i].Split('=');
                                    if (poJobMetadataEntity.Dispature.Properties.Exist(propValue[0]))
                                        poJobMetadataEntity.Dispature.Properties.Item(propValue[0]).Value = propValue[1];
                                    i++;
                                }
                                break;
                            }
                    }
                }
                oAttrib = null;
            }
        }

        /// <summary>
        /// Copies annotation attributes into a CAnnotation by KeyName and resolves its stamp.
        /// Geometry and style go into the Properties set as text, with Top and Left also set as
        /// numbers, and Document Version Id binds the annotation to that document image. The first
        /// stamp attribute that resolves sets Flag; if none does, the ref argument is set to null
        /// so the caller can tell that no stamp was applied.
        /// </summary>
        private void FillObjToAnnotationEntity(CDmsEntity poDmsObj, ref CAnnotation poAnnoEntity)
        {
            CEntityProxy oDocVer = null;
            CStamp oStamp = null;
            IAttribute oAttrib = null;
            string[] sErr = null;
            bool Flag = false;

            if ((poDmsObj.TypeName != "Annotation"))
            {
                sErr = new string[] { string.Empty, string.Empty };
                sErr[0] = "Annotation";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToAnnotationEntity Sub", new string[] {
                    new object[] { sErr }.ToString()});
                return;
            }

            if ((poAnnoEntity is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToAnnotationEntity Sub", new string[] { });
                return;
            }

            foreach (IAttribute olAttrib in poDmsObj.Attributes)
            {
                oAttrib = olAttrib;
                if ((oAttrib.IsNullValue != true))
                {
                    // The chain compares KeyName values exactly, so they must match the template's
                    // key names.
                    string olAttribName = oAttrib.KeyName;

                    if (olAttribName == "Type")
                    {
                        poAnnoEntity.AnnotationType = (AnnotationTypeEnum)Convert.ToInt32(oAttrib.Value);
                    }
                    else if (olAttribName == "Text")
                    {
                        poAnnoEntity.Text = Convert.ToString(oAttrib.Value);
                    }
                    else if (olAttribName == "Top")
                    {
                        // Top and Left are stored both as numeric properties and as text entries;
                        // Right, Bottom, Color, Border Width and Unit go only into the text
                        // Properties set.
                        poAnnoEntity.Top = Convert.ToDouble(oAttrib.Value);
                        poAnnoEntity.Properties.SetValue("Top", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Left")
                    {
                        poAnnoEntity.Left = Convert.ToDouble(oAttrib.Value);
                        poAnnoEntity.Properties.SetValue("Left", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Right")
                    {
                        poAnnoEntity.Properties.SetValue("Right", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Bottom")
                    {
                        poAnnoEntity.Properties.SetValue("Bottom", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Color")
                    {
                        poAnnoEntity.Properties.SetValue("Color", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Border Width")
                    {
                        // The key written is "BorderWidth", without the space that the attribute
                        // name has.
                        poAnnoEntity.Properties.SetValue("BorderWidth", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Unit")
                    {
                        poAnnoEntity.Properties.SetValue("Unit", Convert.ToString(oAttrib.Value), 0);
                    }
                    else if (olAttribName == "Zorder")
                    {
                        poAnnoEntity.Zorder = Convert.ToInt32(oAttrib.Value);
                    }
                    else if (olAttribName == "Page No")
                    {
                        poAnnoEntity.PageNumber = Convert.ToInt32(oAttrib.Value);
                    }
                    else if (olAttribName == "Document Version Id")
                    {
                        // The annotation is bound to a document image proxy whose ID is the
                        // version OID, converted back from the double stored by AnnotateDocument.
                        oDocVer = new CEntityProxy();
                        oDocVer.EntityTypeCode = (int)modAppConstants.EntityTypeCodeEnum.etDocImage;
                        oDocVer.EntityID = Convert.ToInt32(oAttrib.Value);
                        poAnnoEntity.BindToDocImage(oDocVer);
                        oDocVer = null;
                    }
                    else if (olAttribName == "User Id")
                    {
                        // User Id looks up the owner's stamp and is accepted only when its type is
                        // stmSignature; a user without one leaves Flag false.
                        if (!Flag)
                        {
                            oStamp = GetSignatureStampByUserID(Convert.ToString(oAttrib.Value));
                            if (!(oStamp is null))
                            {
                                if (oStamp.StampType == StampTypeEnum.stmSignature)
                                {
                                    poAnnoEntity.Stamp = oStamp;
                                    poAnnoEntity.AnnotationType = AnnotationTypeEnum.atStamp;
                                    // The annotation text is replaced by the stamp's OID.
                                    poAnnoEntity.Text = oStamp.OID.ToString();
                                    poAnnoEntity.Properties.SetValue("StampType", "Signature", 0);
                                    Flag = true;
                                }
                            }

                            oStamp = null;
                        }
                    }
                    else if (olAttribName == "Stamp Name")
                    {
                        // Stamp Name accepts only non-signature stamps, so a signature stamp
                        // cannot be applied by name, and a name with no stamp raises
                        // ERR_ENTITY_DOSENOT_EXIST. In template order Stamp Name comes before User
                        // Id, so when the name resolves, User Id is not consulted; when it finds a
                        // signature stamp, User Id is still tried.
                        if (!Flag)
                        {
                            oStamp = GetStampByNameEx(Convert.ToString(oAttrib.Value));
                            if ((oStamp is null))
                            {
                                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToAnnotationEntity Sub", new string[] { });
                            }
                            else if (oStamp.StampType != StampTypeEnum.stmSignature)
                            {
                                poAnnoEntity.Stamp = oStamp;
                                poAnnoEntity.AnnotationType = AnnotationTypeEnum.atStamp;
                                poAnnoEntity.Text = oStamp.OID.ToString();

                                // Stamp types other than General, Approved and Rejected set no
                                // StampType property.
                                switch (oStamp.StampType)
                                {
                                    case StampTypeEnum.stmGeneral:
                                        poAnnoEntity.Properties.SetValue("StampType", "General", 0);
                                        break;
                                    case StampTypeEnum.stmApproved:
                                        poAnnoEntity.Properties.SetValue("StampType", "Approved", 0);
                                        break;
                                    case StampTypeEnum.stmRejected:
                                        poAnnoEntity.Properties.SetValue("StampType", "Rejected", 0);
                                        break;
                                }

                                Flag = true;
                            }

                            oStamp = null;
                        }
                    }
                }
                oAttrib = null;
            }
            // This null is what AnnotateDocument checks to decide whether anything is saved.
            if (!Flag)
            {
                poAnnoEntity = null;
            }
        }

        /// <summary>
        /// Writes every attribute of a DataEntity bag into the item's column with the same KeyName,
        /// using the same typed conversion and null handling as the custom-field pass of
        /// FillObjToDocEntity. There is no skip list, so every KeyName must exist as a column of
        /// the item.
        /// </summary>
        private void FillObjToDataEntity(CDmsEntity poDmsObj, CDataListItem poDataEntity)
        {
            CEntityProxy oEntityObj = null;
            IFieldValue olFieldValue = null;
            string[] sErr = null;
            CStringValue oStrValue = null;
            CIntegerValue oIntValue = null;
            CDoubleValue oDoubleValue = null;
            CCurrencyValue oCurrencyValue = null;
            CDateValue oDateValue = null;
            CDateTimeValue oDateTimeValue = null;
            CTimeValue oTimeValue = null;
            CYesNoValue oBoolValue = null;
            CLookupValue oLookupValue = null;
            CPickListValue oPkValue = null;
            CLookupAttribute oLookup = null;

            if ((poDmsObj.TypeName != "DataEntity"))
            {
                sErr = new string[] { String.Empty, String.Empty };
                sErr[0] = "DataEntity";
                sErr[1] = poDmsObj.TypeName;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_TYPE_MISSMATCH_2, "CDmsService: FillObjToDataEntity Sub", new string[] { new object[] { sErr }.ToString() });
                return;
            }
            if ((poDataEntity is null))
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOSENOT_EXIST, "CDmsService: FillObjToDataEntity Sub", new string[] { });
                return;
            }
            foreach (IAttribute olAttrib in poDmsObj.Attributes)
            {
                // The column is looked up before the null check, so even a null attribute needs an
                // existing column.
                olFieldValue = poDataEntity.Columns[olAttrib.KeyName];
                switch (olFieldValue.FieldValueType)
                {
                    case FieldValueTypeEnum.TextValue:
                        oStrValue = (CStringValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oStrValue.IsNullValue = true;
                        }
                        else
                        {
                            // Text goes through Convert.ToString here, where the document fill
                            // uses a direct cast, so non-string values are accepted.
                            oStrValue.Value = Convert.ToString((olAttrib.Value));
                        }
                        oStrValue = null;
                        break;
                    case FieldValueTypeEnum.YesNoValue:
                        oBoolValue = (CYesNoValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oBoolValue.IsNullValue = true;
                        }
                        else
                        {
                            oBoolValue.Value = Convert.ToBoolean(olAttrib.Value);
                        }
                        oBoolValue = null;
                        break;
                    case FieldValueTypeEnum.DateValue:
                        oDateValue = (CDateValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oDateValue.IsNullValue = true;
                        }
                        else
                        {
                            oDateValue.Value = Convert.ToDateTime(olAttrib.Value);
                        }
                        oDateValue = null;
                        break;
                    case FieldValueTypeEnum.DateTimeValue:
                        oDateTimeValue = (CDateTimeValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oDateTimeValue.IsNullValue = true;
                        }
                        else
                        {
                            oDateTimeValue.Value = Convert.ToDateTime(olAttrib.Value);
                        }
                        oDateValue = null;
                        oDateTimeValue = null;
                        break;
                    case FieldValueTypeEnum.TimeValue:
                        oTimeValue = (CTimeValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oTimeValue.IsNullValue = true;
                        }
                        else
                        {
                            oTimeValue.Value = Convert.ToDateTime(olAttrib.Value);
                        }
                        oTimeValue = null;
                        break;
                    case FieldValueTypeEnum.CurrencyValue:
                        oCurrencyValue = (CCurrencyValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oCurrencyValue.IsNullValue = true;
                        }
                        else
                        {
                            oCurrencyValue.Value = Convert.ToDouble(olAttrib.Value);
                        }
                        oCurrencyValue = null;
                        break;
                    case FieldValueTypeEnum.DoubleValue:
                        oDoubleValue = (CDoubleValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oDoubleValue.IsNullValue = true;
                        }
                        else
                        {
                            oDoubleValue.Value = Convert.ToDouble(olAttrib.Value);
                        }
                        oDoubleValue = null;
                        break;
                    case FieldValueTypeEnum.IntegerValue:
                        oIntValue = (CIntegerValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oIntValue.IsNullValue = true;
                        }
                        else
                        {
                            oIntValue.Value = Convert.ToInt32(olAttrib.Value);
                        }
                        oIntValue = null;
                        break;
                    case FieldValueTypeEnum.LookupValue:
                        oLookupValue = (CLookupValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oLookupValue.IsNullValue = true;
                        }
                        else
                        {
                            // Lookup values become proxies built from the attribute's entity ID
                            // and type code.
                            oLookup = (CLookupAttribute)(olAttrib);
                            oEntityObj = new CEntityProxy();
                            oEntityObj.EntityID = oLookup.EntityID;
                            oEntityObj.EntityTypeCode = oLookup.EntityTypeCode;
                            oLookupValue.Value = oEntityObj;
                            oEntityObj = null;
                            oLookup = null;
                        }
                        oLookupValue = null;
                        break;
                    case FieldValueTypeEnum.PickListValue:
                        oPkValue = (CPickListValue)(olFieldValue);
                        if ((olAttrib.IsNullValue == true))
                        {
                            oPkValue.IsNullValue = true;
                        }
                        else
                        {
                            oPkValue.Value = Convert.ToString(olAttrib.Value);
                        }
                        oPkValue = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds one typed attribute shell with a display Name and a KeyName. psEntityTypeCode is
        /// parsed only for lookups, and its default "0" gives a lookup type code 0. peAttribType
        /// must be one of the eight kinds handled; any other leaves oAttrib null, and setting Name
        /// then throws NullReferenceException.
        /// </summary>
        private void AppendAttribute(CDmsEntity poDmsObj, modAppConstants.AttributeTypeEnum peAttribType, string psAttributeName, string psAttributeKeyName, string psEntityTypeCode = "0")
        {
            IAttribute oAttrib = null;

            switch (peAttribType)
            {
                case modAppConstants.AttributeTypeEnum.atSmallText:
                    oAttrib = new CSmallTextAttribute();
                    break;
                case modAppConstants.AttributeTypeEnum.atLargeText:
                    oAttrib = new CLargeTextAttribute();
                    break;
                case modAppConstants.AttributeTypeEnum.atNumeric:
                    oAttrib = new CNumericAttribute();
                    break;
                case modAppConstants.AttributeTypeEnum.atDateTime:
                    oAttrib = new CDateTimeAttribute();
                    break;
                case modAppConstants.AttributeTypeEnum.atBoolean:
                    oAttrib = new CBooleanAttribute();
                    break;
                case modAppConstants.AttributeTypeEnum.atLookup:
                    oAttrib = new CLookupAttribute();
                    ((CLookupAttribute)oAttrib).EntityTypeCode = System.Convert.ToInt32(psEntityTypeCode);
                    break;
                case modAppConstants.AttributeTypeEnum.atPicklist:
                    oAttrib = new CPicklistAttribute();
                    break;
                case modAppConstants.AttributeTypeEnum.atEnumerator:
                    oAttrib = new CEnumeratorAttribute();
                    break;
            }
            // Name is the display label, and KeyName is what the fill methods and column lookups
            // match on.
            oAttrib.Name = psAttributeName;
            oAttrib.KeyName = psAttributeKeyName;
            poDmsObj.Attributes.Add(oAttrib);
        }

        /// <summary>
        /// Turns query XML into a CQuery by deserializing it into a new instance; null, empty or
        /// whitespace-only text returns null without parsing.
        /// </summary>
        private CQuery ParseFilterExpression(string psQueryXML)
        {
            CQuery funcRetVal = null;
            funcRetVal = null;

            if (string.IsNullOrEmpty(psQueryXML) || (psQueryXML.Trim().Length == 0))
            {
                return funcRetVal;
            }

            CQuery filterExpression = new CQuery();
            ((IXMLSerializer)filterExpression).Deserialize(psQueryXML);
            funcRetVal = filterExpression;

            return funcRetVal;
        }

        /// <summary>
        /// Queries tblStamp on this thread's DB for stamps whose OwnerID equals the numeric user ID
        /// and whose StampTypeMask equals 1, both as physical values combined with AND, and returns
        /// the first hit or null. The ID arrives as text and is parsed with Convert.ToInt32, so a
        /// non-numeric value throws FormatException.
        /// </summary>
        private CStamp GetSignatureStampByUserID(string psUserID)
        {

            var oSiganuteQry = new CQuery();
            oSiganuteQry.EntityName = "tblStamp";
            oSiganuteQry.Criteria = new ConditionExpression();
            oSiganuteQry.Criteria.LogicalOperator = LogicalOperatorEnum.AndOperator;
            var stampCondition = new Condition();
            stampCondition.AttributeName = "OwnerID";
            stampCondition.AttributeType = DBFieldTypeEnum.dftInteger;
            stampCondition.Operator = ConditionOperatorEnum.EqualsTo;
            stampCondition.ValueType = ConditionFieldValueTypeEnum.cfvtPhysicalValue;
            stampCondition.Value = Convert.ToInt32(psUserID);
            oSiganuteQry.Criteria.Conditions.Add(stampCondition);
            stampCondition = null;
            stampCondition = new Condition();
            stampCondition.AttributeName = "StampTypeMask";
            stampCondition.AttributeType = DBFieldTypeEnum.dftBinary;
            stampCondition.Operator = ConditionOperatorEnum.EqualsTo;
            stampCondition.ValueType = ConditionFieldValueTypeEnum.cfvtPhysicalValue;
            // The mask is compared for equality with 1, so a stamp with other bits set in its mask
            // does not match.
            stampCondition.Value = 1;
            oSiganuteQry.Criteria.Conditions.Add(stampCondition);
            stampCondition = null;

            
            var oMgr = new CAnnotationManager();
            oMgr.DB = this.moDB;
            var stampList = oMgr.BulkRetriveStamps(oSiganuteQry);
            oSiganuteQry = null;
            CStamp functionReturnValue = null;
            if ((stampList.Count > 0))
            {
                functionReturnValue = (CStamp)(stampList.Item(0));
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Returns the first stamp on this thread's DB whose StampLabel equals psStampName, or null
        /// when none does. Only one condition is added, so no logical operator is set.
        /// </summary>
        private CStamp GetStampByNameEx(string psStampName)
        {
            CQuery oStampQry = null;
            Condition oStampCond = null;
            CStamp funcRetVal = null;
            var oMgr = new CAnnotationManager();
            oMgr.DB = this.moDB;
            oStampQry = new CQuery();

            oStampQry.EntityName = "tblStamp";
            oStampQry.Criteria = new ConditionExpression();

            oStampCond = new Condition();
            oStampCond.AttributeName = "StampLabel";
            oStampCond.AttributeType = DBFieldTypeEnum.dftText;
            oStampCond.Operator = ConditionOperatorEnum.EqualsTo;
            oStampCond.ValueType = ConditionFieldValueTypeEnum.cfvtPhysicalValue;
            oStampCond.Value = psStampName;
            oStampQry.Criteria.Conditions.Add(oStampCond);
            oStampCond = null;

            var stampList = oMgr.BulkRetriveStamps(oStampQry);
            oStampQry = null;
            if ((stampList.Count > 0))
            {
                funcRetVal = (CStamp)(stampList.Item(0));
            }
            return funcRetVal;
        }

        /// <summary>
        /// Returns the name for a user ID from the master DB. It reads Name straight from
        /// RetriveUser's result, so the ID must belong to an existing user.
        /// </summary>
        private string GetUserName(int plUserId)
        {

            var oUser = new CUserManager();
            oUser.MasterDB = this.moSessionCtx.MasterDB;
            return oUser.RetriveUser(plUserId).Name;
        }

        /// <summary>
        /// Wraps a key and value into the pair type that ExportDocumentToFolder adds to its result
        /// list.
        /// </summary>
        private CKeyValuePair AddKeyValue(string psKey, string psValue)
        {
            return new CKeyValuePair()
            {
                Key = psKey,
                Value = psValue
            };
        }

        /// <summary>
        /// Collapses type codes of 2000 or more to 2 and of -2000 or less to -2, and passes
        /// everything in between through. For example, 2005 gives 2, -2100 gives -2 and 150 stays
        /// 150. ExportDataToFolder uses it to choose the table it queries.
        /// </summary>
        public int GetBaseEntityTypeCode(int plEntityTypeCode)
        {
            int funcRetVal = 0;
            if ((plEntityTypeCode >= 2000))
            {
                funcRetVal = 2;
            }
            else if ((plEntityTypeCode <= -2000))
            {
                funcRetVal = -2;
            }
            else
            {
                funcRetVal = plEntityTypeCode;
            }
            return funcRetVal;
        }
        #endregion Private Methods

        #region IService Implementation

        /// <summary>
        /// Fixed service name, the same constant Start uses as the configuration section.
        /// </summary>
        public string ServiceName
        {
            get
            {
                return RENRATO_DMS_SERVICE;
            }
        }
        /// <summary>
        /// Reports meState as Start and Stop last set it.
        /// </summary>
        public EnumServiceState State
        {
            get
            {
                return meState;
            }
        }

        /// <summary>
        /// Logs in as the service user named in the DmsService configuration section, with
        /// ServiceLogin set and access mode amNone, using the root folder and language from the
        /// ENVIORNMENT section. Settings returned empty leave LoginEx's defaults in place. No DB is
        /// opened, so each thread still needs OpenDB before DB-backed calls. The state becomes
        /// ssRunning, and true is returned once LoginEx returns.
        /// </summary>
        public bool Start(IServiceManager pServiceManager)
        {
            string sRootFolder = string.Empty;
            string sLocale = string.Empty;

            this.moServiceManager = pServiceManager;
            CCredentials objCredentials = new CCredentials();
            // The configuration service is fetched by name from the service manager and cast to
            // IConfigurationHandler.
            IConfigurationHandler oConfigService = (IConfigurationHandler)pServiceManager.GetService("ConfigurationService");
            objCredentials.UserName = oConfigService.GetSettings(RENRATO_DMS_SERVICE, "username", "");
            objCredentials.Password = "ENCRYPTED_ADMIN_PASSWORD_PLACEHOLDER";
            // ServiceLogin marks the credentials as a service account login for the authentication
            // manager.
            objCredentials.ServiceLogin = true;
            sRootFolder = oConfigService.GetSettings("ENVIORNMENT", "ROOT_FOLDER", "");
            sLocale = oConfigService.GetSettings("ENVIORNMENT", "LANGUAGE", "");
            this.LoginEx(objCredentials, EnumUserAccessMode.amNone, sRootFolder, sLocale);
            meState = EnumServiceState.ssRunning;
            return true;
        }

        public bool Stop()
        {
            // CloseDB runs on the thread that calls Stop, so it unmounts only that thread's DB;
            // DBs opened on other threads are not closed here. Logout then ends the shared
            // session, and the state returns to ssStopped.
            this.CloseDB();
            this.Logout();
            meState = EnumServiceState.ssStopped;
            moServiceManager = null;
            return true;
        }

        #endregion IService Implementation
    }
}
