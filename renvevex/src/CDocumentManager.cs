/*
 * Works on the documents of one database: finds them (by ID, typed, or as the list a query
 * returns), creates and saves them, registers files in a file store, checks them out and in with
 * versions, and changes their state (archive, record, vital, hold, expiry, delete and undelete,
 * publish a draft). Every action is checked as CDataManager checks a data item: the privilege of
 * the document's type, then the row-level access condition on tblDocument, and denials are audited.
 * Check-out, check-in and publishing run through the adaptor's stored procedures; the retention
 * changes run through modRetentionHelper, which also hands the change to a loaded document; delete
 * is the document's own (recycle bin behind the licence check). Success is audited under the
 * document entity's logical name.
 */
using System;

using dmsHelper;
using Renrato.Dms.CalloutBase;

// The document and encryption tests load these objects from rows with the SDK's internal load
// arguments (tests/RenvevexDocTests).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RenvevexDocTests")]

namespace renvevex
{
    public class CDocumentManager
    {
        private CDB moDB;

        /// <summary>
        /// One-shot flag read by DeleteDocument and cleared there, as in CDataManager.
        /// </summary>
        private bool mbPurge;

        private CCalloutManager moCalloutMgr;

        public CDB DB
        {
            get { return moDB; }
            set { moDB = value; }
        }

        public bool Purge
        {
            get { return mbPurge; }
            set { mbPurge = value; }
        }

        private CCalloutManager CalloutManager
        {
            get
            {
                if (moCalloutMgr == null)
                {
                    moCalloutMgr = (CCalloutManager)moddmsHelper.GetFromSessionCache(moDB.Session, "CCalloutManager");
                }
                return moCalloutMgr;
            }
        }

        #region Retrieve

        public CDocumentList BulkRetriveDocument(IQuery poQuery)
        {
            CDocumentList loList = new CDocumentList();
            ((IObjectRepository)loList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
            ((IObjectRepository)loList).Filter = poQuery;
            return loList;
        }

        public CDocImageList BulkRetriveDocVersions(IQuery poQuery)
        {
            CDocImageList loList = new CDocImageList();
            ((IObjectRepository)loList).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
            ((IObjectRepository)loList).Filter = poQuery;
            return loList;
        }

        /// <summary>
        /// An unknown ID yields null rather than an error.
        /// </summary>
        public CDocImage RetriveDocVersion(int plFileID)
        {
            CQuery loQuery = moddmsHelper.QueryByIDEx(moDB, plFileID.ToString(), "tblDocVersions", "FileID");
            loQuery.MaxRows = -1;
            CDocImageList loList = BulkRetriveDocVersions(loQuery);
            return loList.Count > 0 ? loList.Item(0) : null;
        }

        /// <summary>
        /// The document as a generic document (a negative ID names a draft); an unknown ID yields
        /// null.
        /// </summary>
        public CDocument RetriveDocument(int plDocumentID)
        {
            return RetriveByType(plDocumentID < 0 ? (int)EntityTypeCodeEnum.DraftDocument : (int)EntityTypeCodeEnum.GenericDocument, plDocumentID);
        }

        /// <summary>
        /// The document with the columns of its document type (a negative code names the type's
        /// drafts); a type the schema does not hold gives the generic document. An unknown ID
        /// yields null.
        /// </summary>
        public CDocument RetriveTypedDocument(int plDocTypeCode, int plDocumentID)
        {
            if (IsGenericType(plDocTypeCode) || moDB.Schema.Entities.GetEntityByTypeCode(plDocTypeCode) == null)
            {
                return RetriveDocument(plDocumentID);
            }
            return RetriveByType(plDocTypeCode, plDocumentID);
        }

        /// <summary>
        /// Reads the document through the schema entity of the type code (its view); CDocumentList
        /// then builds the generic, draft or typed document that entity stands for.
        /// </summary>
        private CDocument RetriveByType(int plDocTypeCode, int plDocumentID)
        {
            CQuery loQuery;
            if (moDB.Schema.Entities.GetEntityByTypeCode(plDocTypeCode) == null)
            {
                loQuery = moddmsHelper.QueryByIDEx(moDB, plDocumentID.ToString(), "tblDocument", "DocumentID");
            }
            else
            {
                loQuery = moddmsHelper.QueryByID(moDB, plDocumentID.ToString(), plDocTypeCode);
            }
            loQuery.MaxRows = -1;
            CDocumentList loList = BulkRetriveDocument(loQuery);
            return loList.Count > 0 ? (CDocument)loList.Item(0) : null;
        }

        private static bool IsGenericType(int plDocTypeCode)
        {
            return plDocTypeCode == (int)EntityTypeCodeEnum.GenericDocument
                || plDocTypeCode == (int)EntityTypeCodeEnum.DraftDocument;
        }

        /// <summary>
        /// The loaded document an entity names: the document itself, or the document its ID names.
        /// A document that does not exist raises 8202 and gives null.
        /// </summary>
        private CDocument ResolveDocument(IEntity poDocument, string psSource)
        {
            CDocument loDocument = poDocument as CDocument;
            if (loDocument == null)
            {
                loDocument = RetriveDocument(poDocument.EntityID);
            }
            if (loDocument == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, psSource);
            }
            return loDocument;
        }

        #endregion

        #region Access checks

        /// <summary>
        /// The schema entity of the document's type; a type the schema does not hold falls back to
        /// the draft entity (for a draft), else the generic document entity.
        /// </summary>
        private CEntity DocEntity(int plDocTypeCode)
        {
            CEntity loEntity = moDB.Schema.Entities.GetEntityByTypeCode(plDocTypeCode);
            if (loEntity == null && plDocTypeCode < 0)
            {
                loEntity = moDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.DraftDocument);
            }
            if (loEntity == null)
            {
                loEntity = moDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.GenericDocument);
            }
            return loEntity;
        }

        private void AuditDocEvent(CEntity poEntity, string psAction, EventGroupEnum peGroup, IEntity poDocument, EventResultEnum peResult, string psComment)
        {
            if (poEntity.IsAudited)
            {
                modAuditTrail.AuditEvent(moDB, DocEventCode(psAction), peGroup, poDocument.EntityTypeCode, poDocument.EntityID, peResult, psComment ?? string.Empty, poDocument.MajorVersion, poDocument.MinorVersion);
            }
        }

        /// <summary>
        /// Event codes of documents are named after the document entity, e.g. "document_archive",
        /// whatever the document's own type is.
        /// </summary>
        private string DocEventCode(string psAction)
        {
            CEntity loBase = moDB.Schema.Entities.GetEntityByTypeCode((int)EntityTypeCodeEnum.GenericDocument);
            return (loBase == null ? "document" : loBase.LogicalName) + "_" + psAction;
        }

        /// <summary>
        /// The privilege of the document's type, then the row-level access of this user on the
        /// document row. A denial is audited, raises plError with the type's name and gives false.
        /// </summary>
        private bool AllowDocAction(IEntity poDocument, PrivilegeGroupEnum pePrivilege, PermissionEnum pePermission, string psAction, EventGroupEnum peGroup, int plError, string psSource)
        {
            CEntity loEntity = DocEntity(poDocument.EntityTypeCode);
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();
            CUserAccount loAccount = moDB.Session.WhoAmI;
            if ((int)loAuthMgr.AllowAccessEx(loAccount, loEntity, pePrivilege) == 0)
            {
                AuditDocEvent(loEntity, psAction, peGroup, poDocument, EventResultEnum.erPermissionDenied, string.Empty);
                modErrorHandling.RaiseError(plError, psSource, loEntity.Name);
                return false;
            }

            IPersistContext loCtx = moDB;
            CPassThroughQuery loQuery = new CPassThroughQuery();
            loQuery.SQL = "SELECT 1 FROM tblDocument WHERE DocumentID = ?";
            loQuery.Parameters.Add(poDocument.EntityID);
            string lsCondition = loCtx.Adaptor().AccessCheckCondition(loAccount.UserID, loAccount.PrimaryGroup.ID, loAccount.OUGroups.GetString(), loAccount.UserGroups.GetString(), (int)loEntity.UserPrivileges.GetPrivilegeByGroup((int)pePrivilege).AccessLevel, (int)pePermission, "tblDocument", "DocumentID", poDocument.EntityTypeCode);
            if (lsCondition.Length > 0)
            {
                loQuery.SQL = loQuery.SQL + " AND (" + lsCondition + ")";
            }
            if (loCtx.ExecuteScalar(loQuery, "0") == "0")
            {
                AuditDocEvent(loEntity, psAction, peGroup, poDocument, EventResultEnum.erPermissionDenied, string.Empty);
                modErrorHandling.RaiseError(plError, psSource, loEntity.Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The callout key of a document event, built as CCallout.CalloutID builds it.
        /// </summary>
        private string CalloutKey(CalloutEventTypeEnum peEvent)
        {
            return (moDB.DBConnector.DBGUID + "::" + ((int)CalloutEntityTypeEnum.DocumentFile).ToString() + "_" + ((int)peEvent).ToString()).ToLower();
        }

        #endregion

        #region Create and save

        /// <summary>
        /// A new, unsaved document of the type: generic, draft, or with the type's columns.
        /// </summary>
        public CDocument CreateTypedDocument(int plDocTypeCode)
        {
            CDocument loDocument;
            if (IsGenericType(plDocTypeCode))
            {
                loDocument = new CDocument();
                loDocument.IsDraft = plDocTypeCode == (int)EntityTypeCodeEnum.DraftDocument;
            }
            else
            {
                // A typed draft (negative code) takes the columns of its published type's table.
                CDocType loTyped = new CDocType();
                loTyped.LoadSchema(moDB.Schema.Entities.GetEntityByTypeCode(Math.Abs(plDocTypeCode)));
                loTyped.IsDraft = plDocTypeCode < 0;
                loDocument = loTyped;
            }
            ((IPersistData)loDocument).PersistContext = moDB;
            return loDocument;
        }

        /// <summary>
        /// Inserts a new document (with its current version) or writes the changes of a saved one,
        /// as SaveDataListItem does: the type's add or modify privilege, the before-callout, the
        /// persistence call, the audit event and the after-callout. Returns the document's ID, or 0
        /// when the privilege is denied or a before-callout aborts.
        /// </summary>
        public int SaveDocument(IDocument poDocument)
        {
            CCalloutManager loCalloutMgr = CalloutManager;
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();
            IPersistData loData = (IPersistData)poDocument;
            IEntity loEntityObj = (IEntity)poDocument;
            CEntity loEntity = DocEntity(loEntityObj.EntityTypeCode);
            string lsKey;

            if (loData.Status == ObjectStatus.osNew)
            {
                if ((int)loAuthMgr.AllowAccessEx(moDB.Session.WhoAmI, loEntity, PrivilegeGroupEnum.pAdd) == 0)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_DOCUMENT, "CDocumentManager:SaveDocument", loEntity.Name);
                    return 0;
                }
                lsKey = CalloutKey(CalloutEventTypeEnum.BeforeCreate);
                if (loCalloutMgr.Callouts.IsSubscribed(lsKey, loEntity.EntityTypeCode))
                {
                    if (loCalloutMgr.Callouts.Item(lsKey).BeforeCreate(moDB, loEntityObj) == null)
                    {
                        return 0;
                    }
                }
                loData.PersistContext = moDB;
                loData.Insert(true);
                AuditDocEvent(loEntity, "add", EventGroupEnum.egAdd, loEntityObj, EventResultEnum.erSuccess, string.Empty);
                lsKey = CalloutKey(CalloutEventTypeEnum.AfterCreate);
                if (loCalloutMgr.Callouts.IsSubscribed(lsKey, loEntity.EntityTypeCode))
                {
                    loCalloutMgr.Callouts.Item(lsKey).AfterCreate(moDB, loEntityObj);
                }
            }
            else
            {
                if ((int)loAuthMgr.AllowAccessEx(moDB.Session.WhoAmI, loEntity, PrivilegeGroupEnum.pEditMetadata) == 0)
                {
                    AuditDocEvent(loEntity, "modify", EventGroupEnum.egModify, loEntityObj, EventResultEnum.erPermissionDenied, string.Empty);
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_EDITMETADATA_DOCUMENT, "CDocumentManager:SaveDocument", loEntity.Name);
                    return 0;
                }
                lsKey = CalloutKey(CalloutEventTypeEnum.BeforeUpdate);
                if (loCalloutMgr.Callouts.IsSubscribed(lsKey, loEntity.EntityTypeCode))
                {
                    if (loCalloutMgr.Callouts.Item(lsKey).BeforeUpdate(moDB, loEntityObj) == null)
                    {
                        return 0;
                    }
                }
                loData.Update(true);
                AuditDocEvent(loEntity, "modify", EventGroupEnum.egModify, loEntityObj, EventResultEnum.erSuccess, string.Empty);
                lsKey = CalloutKey(CalloutEventTypeEnum.AfterUpdate);
                if (loCalloutMgr.Callouts.IsSubscribed(lsKey, loEntity.EntityTypeCode))
                {
                    loCalloutMgr.Callouts.Item(lsKey).AfterUpdate(moDB, loEntityObj);
                }
            }
            return Convert.ToInt32(loData.ID);
        }

        /// <summary>
        /// Stores the content in the given file store, or else in the database's default file store
        /// (CFileStoreManager.DefaultFileStore), and returns the registered file.
        /// </summary>
        public CFile RegisterFile(CImage poImage, IEntity poFileStore = null)
        {
            CFileStore loStore;
            if (poFileStore is CFileStore)
            {
                loStore = (CFileStore)poFileStore;
            }
            else if (poFileStore != null)
            {
                loStore = (CFileStore)((CEntityProxy)poFileStore).GetEntity(moDB);
            }
            else
            {
                // The file store manager raises ERR_DEFAULT_FILESTORE_NOTSET when there is none.
                loStore = moDB.FileStorageManager.DefaultFileStore;
            }
            if (loStore == null)
            {
                return null;
            }
            loStore.Mount();
            return loStore.PutFile(poImage);
        }

        #endregion

        #region Check-out and check-in

        /// <summary>
        /// Checks a checked-in document out to the current user through spCheckoutDocument. A
        /// document on hold, archived, locked, marked for deletion or already checked out is refused.
        /// </summary>
        public bool CheckOutDocument(IEntity poDocument)
        {
            const string SOURCE = "CDocumentManager:CheckOutDocument";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null)
            {
                return false;
            }
            if (!AllowDocAction(loDocument, PrivilegeGroupEnum.pModify, PermissionEnum.pModify, "checkout", EventGroupEnum.egModify, modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_DOCUMENT, SOURCE))
            {
                return false;
            }
            if (loDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKOUT_DOCUMENT_ONHOLD, SOURCE);
                return false;
            }
            if (loDocument.IsMarkedForDeletion)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKOUT_DOCUMENT_MARKEDFORDELETION, SOURCE);
                return false;
            }
            switch ((DocumentStateEnum)loDocument.DocumentState.Value)
            {
                case DocumentStateEnum.csCheckedIn:
                    break;
                case DocumentStateEnum.csArchived:
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKOUT_ARCHIVE_DOCUMENT, SOURCE);
                    return false;
                case DocumentStateEnum.csLocked:
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKOUT_LOCKED_DOCUMENT, SOURCE);
                    return false;
                default:
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_ALREADY_CHECKEDOUT, SOURCE);
                    return false;
            }

            CCheckoutDocumentArgs loArgs = new CCheckoutDocumentArgs();
            loArgs.DocumentID = loDocument.OID;
            loArgs.PrincipalID = ((IPersistContext)moDB).UserID;
            loArgs.LockedOn = modDateTime.UTCNow();
            loArgs.DocStateLabel = DocumentStateEnum.csCheckedOut.ToString();
            bool lbDone = ((IPersistContext)moDB).Adaptor().ExecuteStoredProcedure(moDB, (int)StoredProceduresEnum.spCheckoutDocument, this, loArgs) != 0;
            if (lbDone)
            {
                ((IPersistData)loDocument).Load(loArgs);
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "checkout", EventGroupEnum.egModify, loDocument, EventResultEnum.erSuccess, string.Empty);
            }
            return lbDone;
        }

        /// <summary>
        /// Gives up the current user's check-out; the document returns to checked in unchanged.
        /// </summary>
        public bool CancelCheckout(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:CancelCheckout";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !IsCheckedOutByMe(loDocument, SOURCE))
            {
                return false;
            }

            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " UPDATE tblDocument SET DocState = ?, CheckedOutFileName = NULL, LockHolderUserID = NULL, LockedOn = NULL WHERE DocumentID = ? AND LockHolderUserID = ?";
            loCmd.Parameters.Add((int)DocumentStateEnum.csCheckedIn);
            loCmd.Parameters.Add(loDocument.OID);
            loCmd.Parameters.Add(((IPersistContext)moDB).UserID);
            if (((IPersistContext)moDB).ExecuteNonQuery(loCmd) == 0)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CANCEL_CHECKOUT_FOR_DOCUMENT, SOURCE);
                return false;
            }

            CCancelCheckoutArgs loArgs = new CCancelCheckoutArgs();
            loArgs.DocStateLabel = DocumentStateEnum.csCheckedIn.ToString();
            ((IPersistData)loDocument).Load(loArgs);
            AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "cancelcheckout", EventGroupEnum.egModify, loDocument, EventResultEnum.erSuccess, psReason);
            return true;
        }

        /// <summary>
        /// Makes the image the current version of its checked-out document. As a new version the
        /// previous current version is kept as a history version numbered with the version it was
        /// current at, and the major version rises; as current the previous current version is
        /// replaced.
        /// </summary>
        public bool CheckInDocument(CDocImage poImage, CheckInAsEnum peCheckInAs)
        {
            const string SOURCE = "CDocumentManager:CheckInDocument";
            CDocument loDocument = ResolveDocument(poImage.Document, SOURCE);
            if (loDocument == null)
            {
                return false;
            }
            if (loDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKIN_DOCUMENT_ONHOLD, SOURCE);
                return false;
            }
            if (loDocument.IsMarkedForDeletion)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKIN_DOCUMENT_MARKEDFORDELETION, SOURCE);
                return false;
            }
            if (loDocument.DocumentState.Value != (int)DocumentStateEnum.csCheckedOut)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKIN_ALREADY_CHECKIN_DOCUMENT, SOURCE);
                return false;
            }
            if (loDocument.LockHolder == null || loDocument.LockHolder.ID != ((IPersistContext)moDB).UserID)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CHECKIN_DOCUMENT_CHECKOUT_BY_ANOTHER_USER_ERR, SOURCE);
                return false;
            }

            bool lbNewVersion = peCheckInAs == CheckInAsEnum.chinAsNewVersion;
            IPersistContext loCtx = moDB;
            loCtx.BeginTrans();
            poImage.PersistContext = moDB;
            poImage.BindToDocument(loDocument);
            poImage.Insert(true);

            if (!lbNewVersion)
            {
                CPassThroughQuery loCmd = new CPassThroughQuery();
                loCmd.SQL = " DELETE FROM tblDocVersions WHERE DocumentID = ? AND FileMajorVersion = -1 AND FileID <> ?";
                loCmd.Parameters.Add(loDocument.OID);
                loCmd.Parameters.Add(poImage.OID);
                loCtx.ExecuteNonQuery(loCmd);
            }

            CCheckinDocumentArgs loArgs = new CCheckinDocumentArgs();
            loArgs.DocumentID = loDocument.OID;
            loArgs.CurrentVersionID = poImage.OID;
            loArgs.CreateNewVersion = lbNewVersion;
            loArgs.IncrementMinorVersion = false;
            loArgs.LastCheckedInDate = modDateTime.UTCNow();
            loArgs.DocStateLabel = DocumentStateEnum.csCheckedIn.ToString();
            bool lbDone = loCtx.Adaptor().ExecuteStoredProcedure(moDB, (int)StoredProceduresEnum.spUpdateDocVersionInfo, this, loArgs) != 0;
            loCtx.EndTrans(lbDone ? TransactionEnum.traCommit : TransactionEnum.Rollback);
            if (lbDone)
            {
                CUnlockDocumentArgs loUnlock = new CUnlockDocumentArgs();
                loUnlock.DocStateLabel = loArgs.DocStateLabel;
                ((IPersistData)loDocument).Load(loUnlock);
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "checkin", EventGroupEnum.egModify, loDocument, EventResultEnum.erSuccess, string.Empty);
            }
            return lbDone;
        }

        private bool IsCheckedOutByMe(CDocument poDocument, string psSource)
        {
            if (poDocument.DocumentState.Value != (int)DocumentStateEnum.csCheckedOut)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CANCEL_CHECKOUT_FOR_DOCUMENT, psSource);
                return false;
            }
            if (poDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CANCEL_CHECKOUT_DOCUMENT_ONHOLD, psSource);
                return false;
            }
            if (poDocument.IsMarkedForDeletion)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_CANCEL_CHECKOUT_DOCUMENT_MARKEDFORDELETION, psSource);
                return false;
            }
            if (poDocument.LockHolder == null || poDocument.LockHolder.ID != ((IPersistContext)moDB).UserID)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_LOCKED_BY_OTHER_USER, psSource);
                return false;
            }
            return true;
        }

        #endregion

        #region Retention state changes

        /// <summary>
        /// The inherited mask a direct action leaves: the bit that says the parent item set this
        /// state is cleared, because the user now sets or clears it on the document itself.
        /// </summary>
        private static int OwnMask(CDocument poDocument, int plByParentBit)
        {
            return poDocument.InheritedMask & ~plByParentBit;
        }

        public bool MarkDocumentAsVital(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:MarkDocumentAsVital";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pMarkAsVital, PermissionEnum.pMarkAsVital, "markasvital", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_MARKASVITAL_DOCUMENT, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.MarkDocumentAsVital(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.ISVITAL_BYPARENT)))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "markasvital", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
                return true;
            }
            // Nothing changed: an already vital document is fine, a held one is refused.
            if (!loDocument.IsVital && loDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MARKASVITAL_DOCUMENT_ONHOLD, SOURCE);
                return false;
            }
            return true;
        }

        public bool UnmarkDocumentAsVital(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:UnmarkDocumentAsVital";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pUnMarkAsVital, PermissionEnum.pUnMarkAsVital, "unmarkasvital", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_UNMARK_DOCUMENT_AS_VITAL, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.UnmarkDocumentAsVital(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.ISVITAL_BYPARENT)))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "unmarkasvital", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
                return true;
            }
            if (loDocument.IsVital && loDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_UNMARKASVITAL_DOCUMENT_ONHOLD, SOURCE);
                return false;
            }
            return true;
        }

        public bool MarkDocumentAsRecord(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:MarkDocumentAsRecord";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pMarkAsRecord, PermissionEnum.pMarkAsRecord, "markasrecord", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_MARKASRECORD_DOCUMENT, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.MarkDocumentAsRecord(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.RECORD_BYPARENT), DocumentStateEnum.csRecord.ToString()))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "markasrecord", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
                return true;
            }
            if (loDocument.DocumentState.Value != (int)DocumentStateEnum.csRecord)
            {
                if (loDocument.OnHold)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MARKASRECORD_DOCUMENT_ONHOLD, SOURCE);
                }
                else if (loDocument.DocumentState.Value == (int)DocumentStateEnum.csUnderReview)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MARKASRECORD_UNDERREVIEW_DOCUMENT, SOURCE);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MARKASRECORD_CHECKOUT_DOCUMENT, SOURCE);
                }
                return false;
            }
            return true;
        }

        public bool UnmarkDocumentAsRecord(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:UnmarkDocumentAsRecord";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pUnmarkAsRecord, PermissionEnum.pUnmarkAsRecord, "unmarkasrecord", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_UNMARK_DOCUMENT_AS_RECORD, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.UnmarkDocumentAsRecord(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.RECORD_BYPARENT), DocumentStateEnum.csCurrent.ToString()))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "unmarkasrecord", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
                return true;
            }
            if (loDocument.DocumentState.Value == (int)DocumentStateEnum.csRecord && loDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_UNMARKASRECORD_DOCUMENT_ONHOLD, SOURCE);
                return false;
            }
            return true;
        }

        public bool ArchiveDocument(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:ArchiveDocument";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pMarkAsArchived, PermissionEnum.pMarkAsArchive, "archive", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_ARCHIVE_DOCUMENT, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.MarkDocumentAsArchive(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.ARCHIVE_BYPARENT), DocumentStateEnum.csArchived.ToString()))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "archive", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
                return true;
            }
            // Nothing changed: the blocking reason is reported unless it already is archived.
            if (loDocument.DocumentState.Value != (int)DocumentStateEnum.csArchived)
            {
                if (loDocument.IsVital)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ARCHIVE_ISVITAL_DOCUMENT, SOURCE);
                }
                else if (loDocument.OnHold)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ARCHIVE_DOCUMENT_ONHOLD, SOURCE);
                }
                else
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ARCHIVE_CHECKOUT_DOCUMENT, SOURCE);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// An expired document is archived as the retention rules archive it; the event is logged
        /// as an expiry.
        /// </summary>
        public bool ExpireDocument(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:ExpireDocument";
            if (!moDB.IsFeatureEnabled(FeatureTypeEnum.SetExpiryDate))
            {
                modErrorHandling.RaiseError(modErrorNumbers.INFO_SET_EXPIRY_DATE_FEATURE_DISABLED, SOURCE);
                return false;
            }
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null)
            {
                return false;
            }
            if (modRetentionHelper.MarkDocumentAsArchive(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.ARCHIVE_BYPARENT), DocumentStateEnum.csArchived.ToString()))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "expired", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
                return true;
            }
            return false;
        }

        public bool DocumentPutOnHold(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:DocumentPutOnHold";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pPutOnHold, PermissionEnum.pPutOnHold, "putonhold", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_HOLDON_DOCUMENT, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.DocumentPutOnHold(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.ONHOLD_BYPARENT)))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "putonhold", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
            }
            // A document already on hold stays on hold.
            return true;
        }

        public bool ReleaseDocumentOnHold(IEntity poDocument, string psReason)
        {
            const string SOURCE = "CDocumentManager:ReleaseDocumentOnHold";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null || !AllowDocAction(loDocument, PrivilegeGroupEnum.pResetOnHold, PermissionEnum.pResetPutOnHold, "resetonhold", EventGroupEnum.egOthers, modErrorNumbers.ERR_ACCESS_DENIED_RELEASE_HOLDON_DOCUMENT, SOURCE))
            {
                return false;
            }
            if (modRetentionHelper.ReleaseDocumentPutOnHold(moDB, loDocument, OwnMask(loDocument, modRetentionHelper.ONHOLD_BYPARENT)))
            {
                AuditDocEvent(DocEntity(((IEntity)loDocument).EntityTypeCode), "resetonhold", EventGroupEnum.egOthers, loDocument, EventResultEnum.erSuccess, psReason);
            }
            return true;
        }

        #endregion

        #region Delete, undelete and expiry date

        /// <summary>
        /// Moves the document to the recycle bin, or removes it, as the document's own delete
        /// decides (the recycle bin only with the licensed and enabled feature). A record needs the
        /// pDeleteRecord privilege and every document object-level delete access. Returns true for
        /// a removal or a new recycle-bin mark, else false.
        /// </summary>
        public bool DeleteDocument(IEntity poDocument, string psReason = "")
        {
            const string SOURCE = "CDocumentManager:DeleteDocument";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null)
            {
                return false;
            }
            IEntity loEntityObj = loDocument;
            CEntity loEntity = DocEntity(loEntityObj.EntityTypeCode);
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();

            if (loDocument.DocumentState.Value == (int)DocumentStateEnum.csRecord && (int)loAuthMgr.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pDeleteRecord) == 0)
            {
                AuditDocEvent(loEntity, "delete_record", EventGroupEnum.egDelete, loEntityObj, EventResultEnum.erPermissionDenied, string.Empty);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_RECORD_DOCUMENT, SOURCE, loEntity.Name);
                return false;
            }
            int liAccess = loAuthMgr.EnforceObjectLevelAccess(moDB, loEntityObj, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
            if (liAccess != 0)
            {
                AuditDocEvent(loEntity, "delete", EventGroupEnum.egDelete, loEntityObj, EventResultEnum.erPermissionDenied, string.Empty);
                modErrorHandling.RaiseError(liAccess == 1 ? modErrorNumbers.ERR_ACCESS_DENIED_DELETE_DOCUEMNT : modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_DOCUMENT, SOURCE, loEntity.Name);
                return false;
            }

            IPersistData loData = loDocument;
            loData.PersistContext = moDB;
            string lsID = loData.ID;
            bool lbWasMarked = loDocument.IsMarkedForDeletion;
            if (mbPurge)
            {
                loDocument.ExpiryDate = DateTime.FromOADate(0.0);
            }
            loData.Delete();
            mbPurge = false;

            string lsComment = "ID: " + lsID + "; Title: " + loDocument.DocumentTitle;
            lsComment = string.IsNullOrEmpty(psReason) ? lsComment : psReason + "|" + lsComment;
            if (loData.Status == ObjectStatus.osDeleted)
            {
                AuditDocEvent(loEntity, "delete", EventGroupEnum.egDelete, loEntityObj, EventResultEnum.erSuccess, lsComment);
                return true;
            }
            if (!lbWasMarked && loDocument.IsMarkedForDeletion)
            {
                AuditDocEvent(loEntity, "markedfordeletion", EventGroupEnum.egDelete, loEntityObj, EventResultEnum.erSuccess, lsComment);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes a document and its drafts out of the recycle bin, clearing the date it entered it.
        /// </summary>
        public bool UndeleteDocument(IEntity poDocument)
        {
            const string SOURCE = "CDocumentManager:UndeleteDocument";
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null)
            {
                return false;
            }
            IEntity loEntityObj = loDocument;
            CEntity loEntity = DocEntity(loEntityObj.EntityTypeCode);
            CAuthorizationManager loAuthMgr = new CAuthorizationManager();
            int liAccess = loAuthMgr.EnforceObjectLevelAccess(moDB, loEntityObj, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
            if (liAccess != 0)
            {
                AuditDocEvent(loEntity, "undelete", EventGroupEnum.egDelete, loEntityObj, EventResultEnum.erPermissionDenied, string.Empty);
                modErrorHandling.RaiseError(liAccess == 1 ? modErrorNumbers.ERR_ACCESS_DENIED_DELETE_DOCUEMNT : modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_DOCUMENT, SOURCE, loEntity.Name);
                return false;
            }

            IPersistContext loCtx = moDB;
            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " UPDATE tblDocument SET MarkForDeletion = ?, ExpiryDate = NULL, ModifiedDate = ?, ModifiedByUserID = ? WHERE (DocumentID = ? OR DraftOf = ?) AND MarkForDeletion = ?";
            loCmd.Parameters.Add(false);
            loCmd.Parameters.Add(modDateTime.UTCNow());
            loCmd.Parameters.Add(loCtx.UserAuditID);
            loCmd.Parameters.Add(loDocument.OID);
            loCmd.Parameters.Add(loDocument.OID);
            loCmd.Parameters.Add(true);
            if (loCtx.ExecuteNonQuery(loCmd) == 0)
            {
                return false;
            }
            CLoadRestoreItemArgs loArgs = new CLoadRestoreItemArgs();
            loArgs.State = loDocument.DocumentState.Value;
            loArgs.StateLabel = loDocument.DocumentState.Label;
            ((IPersistData)loDocument).Load(loArgs);
            AuditDocEvent(loEntity, "undelete", EventGroupEnum.egDelete, loEntityObj, EventResultEnum.erSuccess, string.Empty);
            return true;
        }

        /// <summary>
        /// Sets (or with DateTime.FromOADate(0) removes) the expiry date of a document that is not
        /// on hold, locked, vital or under review. Needs the feature and pManageExpiryDate.
        /// </summary>
        public bool SetExpiryDate(IEntity poDocument, DateTime pdtExpiryDate)
        {
            const string SOURCE = "CDocumentManager:SetExpiryDate";
            if (!moDB.IsFeatureEnabled(FeatureTypeEnum.SetExpiryDate))
            {
                modErrorHandling.RaiseError(modErrorNumbers.INFO_SET_EXPIRY_DATE_FEATURE_DISABLED, SOURCE);
                return false;
            }
            CDocument loDocument = ResolveDocument(poDocument, SOURCE);
            if (loDocument == null)
            {
                return false;
            }
            CEntity loEntity = DocEntity(((IEntity)loDocument).EntityTypeCode);
            if ((int)new CAuthorizationManager().AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageExpiryDate) == 0)
            {
                AuditDocEvent(loEntity, "setexpirydate", EventGroupEnum.egModify, loDocument, EventResultEnum.erPermissionDenied, string.Empty);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_EXPIRY_DATE, SOURCE);
                return false;
            }
            if (loDocument.OnHold)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_ONHOLD, SOURCE);
                return false;
            }
            if (loDocument.DocumentState.Value == (int)DocumentStateEnum.csLocked)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_LOCKED, SOURCE);
                return false;
            }
            if (loDocument.IsVital)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_VITAL, SOURCE);
                return false;
            }
            if (loDocument.DocumentState.Value == (int)DocumentStateEnum.csUnderReview)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SETEXPIRYDATE_DOCUMENT_UNDERREVIEW, SOURCE);
                return false;
            }

            bool lbRemove = pdtExpiryDate == DateTime.FromOADate(0.0);
            IPersistContext loCtx = moDB;
            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " UPDATE tblDocument SET ExpiryDate = ?, ModifiedDate = ?, ModifiedByUserID = ? WHERE DocumentID = ?";
            loCmd.Parameters.Add(lbRemove ? null : (object)pdtExpiryDate.Date);
            loCmd.Parameters.Add(modDateTime.UTCNow());
            loCmd.Parameters.Add(loCtx.UserAuditID);
            loCmd.Parameters.Add(loDocument.OID);
            if (loCtx.ExecuteNonQuery(loCmd) == 0)
            {
                return false;
            }
            loDocument.ExpiryDate = lbRemove ? DateTime.FromOADate(0.0) : pdtExpiryDate.Date;
            AuditDocEvent(loEntity, "setexpirydate", EventGroupEnum.egModify, loDocument, EventResultEnum.erSuccess, (lbRemove ? "Action: Removed Expiry Date; " : "Action: Set Expiry Date; ") + "ID: " + loDocument.OID.ToString() + "; Title: " + loDocument.DocumentTitle);
            return true;
        }

        /// <summary>
        /// Sets the expiry date of every document the query returns; true when all were set.
        /// </summary>
        public bool BulkSetExpiryDate(IQuery poQuery, DateTime pdtExpiryDate)
        {
            bool lbAll = true;
            foreach (IDocument loDocument in BulkRetriveDocument(poQuery))
            {
                lbAll &= SetExpiryDate((IEntity)loDocument, pdtExpiryDate);
            }
            return lbAll;
        }

        #endregion

        #region Drafts

        /// <summary>
        /// Publishes a draft over its document (or as a new document), through spPublishDraft, which
        /// refuses anything but a draft. As a revision the document's current version is kept as a
        /// history version.
        /// </summary>
        public bool PublishDraft(IDocument poDraft, bool pbPublishAsRevision)
        {
            const string SOURCE = "CDocumentManager:PublishDraft";
            if (!AllowDocAction((IEntity)poDraft, PrivilegeGroupEnum.pModify, PermissionEnum.pModify, "publish", EventGroupEnum.egModify, modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_DOCUMENT, SOURCE))
            {
                return false;
            }

            CLoadObjectInfo loArgs = new CLoadObjectInfo();
            loArgs.EntityID = poDraft.OID;
            loArgs.EntityTypeCode = ((IEntity)poDraft).EntityTypeCode;
            loArgs.RetailCurrentVersion = pbPublishAsRevision;
            if (pbPublishAsRevision || poDraft.DraftOf == null)
            {
                loArgs.MajorVersion = poDraft.MajorVersion + 1;
                loArgs.MinorVersion = 0;
            }
            else
            {
                CDocument loPublished = RetriveDocument(poDraft.DraftOf.EntityID);
                loArgs.MajorVersion = loPublished == null ? poDraft.MajorVersion : loPublished.MajorVersion;
                loArgs.MinorVersion = loPublished == null ? poDraft.MinorVersion : loPublished.MinorVersion;
            }
            bool lbDone = ((IPersistContext)moDB).Adaptor().ExecuteStoredProcedure(moDB, (int)StoredProceduresEnum.spPublishDraft, this, loArgs) != 0;
            if (lbDone)
            {
                CLoadDocStateArgs loState = new CLoadDocStateArgs();
                loState.State = DocumentStateEnum.csCheckedIn;
                loState.DocStateLabel = DocumentStateEnum.csCheckedIn.ToString();
                ((IPersistData)poDraft).Load(loState);
                AuditDocEvent(DocEntity(((IEntity)poDraft).EntityTypeCode), "publish", EventGroupEnum.egModify, (IEntity)poDraft, EventResultEnum.erSuccess, string.Empty);
            }
            return lbDone;
        }

        #endregion
    }
}
