/*
 * The enumerations of the DMS contracts. The code spells many members several ways; the spellings
 * of one meaning share one value.
 * (DBFieldTypeEnum, ConditionOperatorEnum, ConditionFieldValueTypeEnum and FieldValueTypeEnum are not
 * here: they belong to namespace renvevex, where LibDmsSvr20 and SDKReport name them.)
 */
namespace dmsHelper
{
    /// <summary>State of a persisted object. Each object family spells the states its own way; the spellings share one value per meaning so that a manager's test agrees with what the object sets: not yet stored (0, also the default), stored (1), deleted (2), on hold (3), read only (4); stDirty is the dirty flag (-1) that IsDirty returns.</summary>
    public enum ObjectStatus
    {
        New = 0, NotCreated = New, NotExists = New, OSTAT_NEW = New, OS_NEW = New, OS_New = New, AddnewStatus = New, cnStatusNew = New, dcObjectNew = New, dmlosNew = New, msNew = New, osNew = New, osCreated = New, osNone = New, stNone = New, statusNew = New, osToBeInserted = New, osTemporary = New, osNotInitialized = New, osUninitialized = New, osUnInitialized = New, osNotSet = New, Undefined = New, Unset = New, osUnknown = New, stUnknown = New, eUnknown = New, osEmpty = New, esNotLoaded = New, ObjectCreated = New, osPending = New, stNewData = New, stInvalid = New, dmsNotActive = New, sNoModifications = New,
        Exists = 1, Loaded = Exists, OSTAT_LOADED = Exists, OS_COMMITTED = Exists, OS_Normal = Exists, ObjectLoaded = Exists, Persistent = Exists, Saved = Exists, Fetched = Exists, Active = Exists, Valid = Exists, osPersistent = Exists, osPersisted = Exists, osLoaded = Exists, osSaved = Exists, osExisted = Exists, osExisting = Exists, osReplica = Exists, osClean = Exists, osOld = Exists, stOld = Exists, stNew = Exists, stClean = Exists, dmlosClean = Exists, esLoaded = Exists, sModified = Exists, statusNoChange = Exists, osOnFile = Exists, osReal = Exists, osPublished = Exists, osActive = Exists, osValid = Exists, osInitialized = Exists, eActive = Exists, dmsActive = Exists, stValid = Exists, msModify = Exists, dcObjectModified = Exists, osModified = Exists, osDirty = Exists,
        Deleted = 2, DeletedStatus = Deleted, OS_DELETED = Deleted, OS_Deleted = Deleted, ObjectDeleted = Deleted, cnStatusDeleted = Deleted, dcObjectDeleted = Deleted, dmlosDeleted = Deleted, dmsDeleted = Deleted, eDeleted = Deleted, esDeleted = Deleted, msDelete = Deleted, osDeleted = Deleted, osDestroyed = Deleted, osToBeDeleted = Deleted, sDeleted = Deleted, stObjectDeleted = Deleted, statusDelete = Deleted, stObsolete = Deleted, OSTAT_NOT_EXIST = Deleted, osInvalid = Deleted, TransientDirty = Deleted,
        OnHold = 3, dsINACTIVE = OnHold,
        osReadOnly = 4,
        stDirty = -1
    }

    /// <summary>How a transaction level ends: commit (also the default) or roll back.</summary>
    public enum TransactionEnum
    {
        Commit = 0, CommitTransaction = Commit, commitTransaction = Commit, dbtrCommit = Commit, dbTransactionTypeCommit = Commit, dmltComplete = Commit, dmsCommit = Commit, eCommit = Commit, eCommitTransaction = Commit, enCommit = Commit, etSTCommit = Commit, peCommitTransaction = Commit, stCommit = Commit, tcTransCommit = Commit, teCommit = Commit, teCommitAndContinue = Commit, teCommitTrans = Commit, teTransCommit = Commit, traCommit = Commit, ttApply = Commit, dbEnd = Commit, dteDBOnly = Commit,
        Rollback = 1, Abort = Rollback, RollBack = Rollback, RollbackTransaction = Rollback, rollbackTransaction = Rollback, dbTransAbort = Rollback, dbtrAbort = Rollback, dbTransactionTypeRollBack = Rollback, dmltAbort = Rollback, dmsRollback = Rollback, dteRollback = Rollback, etRollback = Rollback, peRollback = Rollback, peRollbackTransaction = Rollback, teAbort = Rollback, teAbortTrans = Rollback, teRollback = Rollback, teRollbackAndStop = Rollback, teRollbackTrans = Rollback, teTransAbort = Rollback, teTransRollback = Rollback, tcTransRollback = Rollback, eRollback = Rollback
    }

    /// <summary>How an object repository relates to the reference it is initialised with.</summary>
    public enum DependencyTypeEnum
    {
        dtNone = 0, DE_N = dtNone, DependencyTypeNone = dtNone, None = dtNone, dcDependencyTypeNone = dtNone, dptNone = dtNone, dptoNone = dtNone, dtIndependent = dtNone, dteNone = dtNone, otNoDependency = dtNone,
        dtChild = 1, dtList = dtChild, dptItemsInRelation = dtChild, DependentsOfType = dtChild, RetriveDependents = dtChild, dtOneToMany = dtChild,
        dtParent = 2,
        dtRetrieveOne = 3,
        dtStrong = 4,
        dtValEx = 5,
        dmDataSourceBased = 6,
        detConnection = 7,
        dmtDefaultList = 8
    }

    /// <summary>Kind of large value read or written by SaveBlob/RetriveBlob.</summary>
    public enum BlobTypeEnum
    {
        btNone = 0,
        btBinary = 1, blobPicture = btBinary, eBlobImage = btBinary, btObject = btBinary, eBlob = btBinary, enDisk = btBinary,
        btText = 2, btMemo = btText, blobMemo = btText,
        btBase64 = 3, blobBase64 = btBase64,
        eSystemDirectory = 4
    }

    /// <summary>Access of an account (atFullAccess 1 and atViewOnly 2, as tblUsers.AccessTypeMask holds them), and the
    /// permission bits that access checks test in an ACE's PermissionBitMask (Update 2, Delete 8).</summary>
    public enum AccessTypeEnum
    {
        atDefault = 0,
        atFullAccess = 1,
        atViewOnly = 2,
        Update = 2,
        Delete = 8
    }

    /// <summary>Feature a database adaptor may support.</summary>
    public enum DBFeatureEnum
    {
        dbCanPoolConnection = 1, dbFeatConnectionPooling = dbCanPoolConnection, dftPooledConnection = dbCanPoolConnection,
        dbCursorIterator = 2,
        dbFeatRecordEchoesUseSharedLockEver = 3,
        dbFullTextIndexing = 4,
        dbFullTextSearch = 5,
        dbPercentageText = 6,
        dbStoredProcedure = 7,
        dbTableGenerator = 8,
        dbTempTable = 9,
        dbUpsertOperation = 10,
        dftSupportonConnectStatement = 11,
        Audit = 12,
        DocumentApproval = 13,
        DraftArea = 14,
        OC = 15
    }

    /// <summary>Attribute of a database kind an adaptor reports.</summary>
    public enum DBAttributeEnum
    {
        dbCaseSensitiveCompare = 1,
        CASE_INSENSITIVE = 2,
        dbAtrFileDB = 3,
        attrReadOnly = 4,
        dbAddable = 5,
        dbUpdatable = 6,
        dbNumericLeadingZero = 7,
        dbUseRelativePath = 8,
        dmsDBAttrFileLocked = 9,
        TABLE_LOCK_WRITE = 10
    }

    /// <summary>Key of a value in a data database's registry.</summary>
    public enum DBRegKeysEnum
    {
        dbrkArchivalTransferStatus = 1,
        dbrkArchiveDBID = 2,
        dbrkArchiveDocumentSecurityLabelID = 3,
        dbrkArchiveNonDocumentSecurityLabelID = 4,
        dbrkArchiveParentDBID = 5,
        dbrkDBAttributeMask = 6,
        dbrkDBAuditEventsEnabled = 7,
        dbrkDBAutoDeleteOnExpiry = 8,
        dbrkDBAutoDocEncryptionFlag = 9,
        dbrkDBCreateNewVerOnCheckIn = 10,
        dbrkDBDocCheckInOutFlag = 11,
        dbrkDBDocVersionLimit = 12,
        dbrkDBDocVersioningEnabled = 13,
        dbrkDBDocumentEncryptionFlag = 14,
        dbrkDBExpiryDateEnabled = 15,
        dbrkDBGuid = 16,
        dbrkDBOwnerID = 17,
        dbrkDBOwningGroupID = 18,
        dbrkDBRecycleBinEnabled = 19,
        dbrkDBRemoveFromRecycleBinAfterDays = 20,
        dbrkDBSecured = 21,
        dbrkDefaultUserFileStore = 22,
        dbrkExtratctDocTextOnCheckIn = 23,
        dbrkFulltextSearchFlag = 24,
        dbrkLastSynchronizedOn = 25,
        dbrkMasterDBGuid = 26,
        dbrkMasterDBVersion = 27,
        dbrkRegisteredAndSecured = 28,
        dbrkRootDataFolder = 29,
        dbrkRootFileStoreFolder = 30,
        dbrkSynchronizeWithMasterDB = 31,
        dbrkVersion = 32,
        dbrkWritePacketCount = 33
    }

    /// <summary>Kind of an entity (tblEntity.EntityType: 0 data entity, 1 document, 2 document type, 3-5 their drafts,
    /// 6 process); members the code uses as an entity type code carry that code (EntityTypeCodeEnum).</summary>
    public enum EntityTypeEnum
    {
        etDataEntity = 0, etActual = etDataEntity, etStandard = etDataEntity, etCustomEntity = etDataEntity, etStackTypeEntity = etDataEntity, etTable = etDataEntity, etStructured = etDataEntity, etUdefEntity = etDataEntity, NonVersioned = etDataEntity,
        etDocumentEntity = 1, Versioned = etDocumentEntity,
        etDocTypeEntity = 2, etDocType = etDocTypeEntity,
        etDataDraftEntity = 3, etDraftEntity = etDataDraftEntity,
        etDocumentDraftEntity = 4,
        etDocTypeDraftEntity = 5,
        etProcessEntity = 6,
        User = (int)EntityTypeCodeEnum.dmsUser, etUser = User,
        Policy = (int)EntityTypeCodeEnum.ENT_POLICY,
        dEntity = (int)EntityTypeCodeEnum.dmsEntity,
        dVersion = (int)EntityTypeCodeEnum.dmsDocVersion,
        dmAttribute = (int)EntityTypeCodeEnum.dmsAttribute,
        enDataListItem = (int)EntityTypeCodeEnum.dmsDataList,
        enDataListItemLast = (int)EntityTypeCodeEnum.dmsDocType,
        enRecordSeries = (int)EntityTypeCodeEnum.dmsRecordSeries,
        enRetentionLabel = (int)EntityTypeCodeEnum.dmsRetentionLabel, etRetentionLabel = enRetentionLabel,
        entAudit = (int)EntityTypeCodeEnum.eAuditTrail,
        entDocument = (int)EntityTypeCodeEnum.dmsDocument, etDocument = entDocument,
        entFolder = (int)EntityTypeCodeEnum.eFolder,
        etFSFolder = (int)EntityTypeCodeEnum.eDirectory,
        etAccessGroup = (int)EntityTypeCodeEnum.ENT_GROUP, etGroupUser = etAccessGroup,
        etAnnotation = (int)EntityTypeCodeEnum.dmsAnnotation,
        etAttributeDescriptor = (int)EntityTypeCodeEnum.eAttributeMetaData,
        etCalloutSubscription = (int)EntityTypeCodeEnum.eCallOutSubscription,
        etEncryption = (int)EntityTypeCodeEnum.dmsEncryption,
        etEntityMap = (int)EntityTypeCodeEnum.deEntityMapID,
        etEntityTagLink = (int)EntityTypeCodeEnum.deEntityTagLink,
        etField = (int)EntityTypeCodeEnum.etField,
        etFileStore = (int)EntityTypeCodeEnum.dmsFileStore,
        etFolderDocLink = (int)EntityTypeCodeEnum.deFolderDocLink,
        etJobMetaData = (int)EntityTypeCodeEnum.dmsJobMetadata,
        etObject = (int)EntityTypeCodeEnum.etcDocumentDraft,
        etPrivilege = (int)EntityTypeCodeEnum.dmsPrivilege,
        etRole = (int)EntityTypeCodeEnum.dmsRole,
        etSchedule = (int)EntityTypeCodeEnum.dmsSchedule,
        etScheduledJobQueue = (int)EntityTypeCodeEnum.eJobQueue,
        etSecurityLabel = (int)EntityTypeCodeEnum.dmsSecurityLabel,
        etStamp = (int)EntityTypeCodeEnum.dmsStamp,
        etStringData = (int)EntityTypeCodeEnum.eStringData,
        etUserGroupLink = (int)EntityTypeCodeEnum.ENT_USERGROUPLINK,
        dRelationship = 300,
        enRetentionLabelDispositionPolicy = (int)EntityTypeCodeEnum.dmsSchedule,
        etCustomField = 302
    }

    /// <summary>Entity type code of a system entity, as stored in the tables and seed rows. The values the code shows (literals beside the entity's table, class or audit call) are used; custom data lists take 1000-1999, document types 2000 and up, drafts the negative code; codes the code nowhere shows take 100 and up.</summary>
    public enum EntityTypeCodeEnum
    {
        eDocumentDraft = -2, etcDocumentDraft = eDocumentDraft, idmsDocumentDraft = eDocumentDraft, tcDocument_Draft = eDocumentDraft, DraftDocument = eDocumentDraft, etcDraftDocument = eDocumentDraft,
        etNone = 0, deNoneBaseEntityTypeCode = etNone, etcNotSet = etNone,
        Document = 2, dcEntTypeDocument = Document, deDocument = Document, dmsDocument = Document, eDocument = Document, ecDocument = Document, enDocument = Document, etDocument = Document, etcDocument = Document, ettDocument = Document, idmsDocument = Document, tcDocument = Document, deDocumentBaseEntityTypeCode = Document, GenericDocument = Document,
        eFolder = 3, etcFolder = eFolder, ettFolder = eFolder, idmsFolder = eFolder, tcFolder = eFolder, deFolderBaseEntityTypeCode = eFolder, dmsVirtualFolder = eFolder, etVirtualFolder = eFolder, etcVirtualFolder = eFolder,
        eDirectory = 4, etDirectory = eDirectory, idmsDirectory = eDirectory, tcDirectory = eDirectory,
        dmsEncryption = 5, eEncryption = dmsEncryption, etcEncryption = dmsEncryption, tcEncryption = dmsEncryption,
        deDocumentVersionEntityTypeCode = 6, dmsDocVersion = deDocumentVersionEntityTypeCode, etcDocVersion = deDocumentVersionEntityTypeCode,
        dmsQuery = 11, etQuery = dmsQuery, eSavedQuery = dmsQuery, idmsSavedQuery = dmsQuery, tcSavedQuery = dmsQuery,
        eAuditTrail = 12, etcAuditTrail = eAuditTrail, idmsAuditTrail = eAuditTrail, tcAuditTrail = eAuditTrail,
        dmsEntityLink = 16, eEntityLink = dmsEntityLink, etEntityLink = dmsEntityLink, etcEntityLink = dmsEntityLink, idmsEntityLink = dmsEntityLink, tcEntityLink = dmsEntityLink,
        ENT_USER = 18, dmsUser = ENT_USER, eUser = ENT_USER, etUser = ENT_USER, etUsers = ENT_USER, etcUser = ENT_USER, ettUser = ENT_USER, idmsUser = ENT_USER, tcUser = ENT_USER, deUserBaseEntityTypeCode = ENT_USER,
        FileStore = 22, dmsFileStore = FileStore, eFileStore = FileStore, etFileStore = FileStore, etcFileStore = FileStore, idmsFilestore = FileStore, tcFilestore = FileStore, deFilestoreEntityTypeCode = FileStore,
        eProcessLog = 23, idmsProcessLog = eProcessLog, tcProcessLog = eProcessLog,
        dmsEntity = 27, deEntityBaseEntityTypeCode = dmsEntity, eEntityMetaData = dmsEntity, etDBEntity = dmsEntity, idmsEntityMetadata = dmsEntity, tcEntityMetaData = dmsEntity,
        eAttributeMetaData = 28, idmsAttributeMetadata = eAttributeMetaData, tcAttributeMetaData = eAttributeMetaData,
        ENT_SECURITYLABEL = 30, dmsSecurityLabel = ENT_SECURITYLABEL, etSecurityLabel = ENT_SECURITYLABEL, etcSecurityLabel = ENT_SECURITYLABEL, ettSecurityLabel = ENT_SECURITYLABEL, idmsSecurityLabel = ENT_SECURITYLABEL, tcSecurityLabel = ENT_SECURITYLABEL, deSecurityLabelEntityTypeCode = ENT_SECURITYLABEL, eSecurityLabels = ENT_SECURITYLABEL,
        dmsDatabase = 35, eDBList = dmsDatabase, idmsDBList = dmsDatabase, tcDbList = dmsDatabase,
        etCacheItem = 48, dmsClientCache = etCacheItem, eClientCache = etCacheItem, tcClientCache = etCacheItem,
        dmsReport = 55, etReport = dmsReport, eSavedReport = dmsReport, idmsSavedReport = dmsReport, tcSavedReport = dmsReport,
        dmsRetentionLabel = 57, etRetentionLabel = dmsRetentionLabel, idmsRetentionLabel = dmsRetentionLabel, tcRetentionLabel = dmsRetentionLabel, eRetentionLabels = dmsRetentionLabel,
        dmsJobMetadata = 58, eJobMetaData = dmsJobMetadata, etJobMetadata = dmsJobMetadata, idmsJobMetadata = dmsJobMetadata, tcJobMetaData = dmsJobMetadata,
        eCallOutSubscription = 59, etCalloutSubscription = eCallOutSubscription, idmsCalloutSubscription = eCallOutSubscription, tcCalloutSubscription = eCallOutSubscription,
        dmsSchedule = 60, eSchedule = dmsSchedule, etJobSchedule = dmsSchedule, etSchedule = dmsSchedule, idmsSchedule = dmsSchedule, tcSchedule = dmsSchedule,
        dmsRecordSeries = 62, eRecordSeries = dmsRecordSeries, etRecordSeries = dmsRecordSeries, etcRecordSeries = dmsRecordSeries, idmsRecordSeries = dmsRecordSeries, tcRecordSeries = dmsRecordSeries, deRecordSeriesEntityTypeCode = dmsRecordSeries,
        deBaseEntityTypeCodeCount = 1000, dmsDataList = deBaseEntityTypeCodeCount, enDataListItem = deBaseEntityTypeCodeCount, etcMinEntityTypeCode = deBaseEntityTypeCodeCount,
        deArbitraryCode = 2000, enDataListItemLast = deArbitraryCode, dmsDocType = deArbitraryCode, etDocType = deArbitraryCode, etcDocType = deArbitraryCode, etcMinDocTypeEntityTypeCode = deArbitraryCode,
        ENT_ADDRESS = 100,
        deAnnotationEntityTypeCode = 101, dmsAnnotation = deAnnotationEntityTypeCode, eAnnotation = deAnnotationEntityTypeCode, etAnnotation = deAnnotationEntityTypeCode, etcAnnotation = deAnnotationEntityTypeCode, idmsAnnotation = deAnnotationEntityTypeCode, tcAnnotation = deAnnotationEntityTypeCode,
        idmsAnnotationTag = 102,
        etcArchiveSeries = 103,
        Attachment = 104,
        dmsAttribute = 105,
        eListData = 106, idmsListData = eListData, tcListData = eListData,
        etAudit = 107,
        dmsAuditEvent = 108, eAuditEvent = dmsAuditEvent, etAuditEvent = dmsAuditEvent, idmsAuditEvent = dmsAuditEvent, tcAuditEvent = dmsAuditEvent,
        dmsAuditRecord = 109, etAuditRecord = dmsAuditRecord,
        etcAuditUser = 110,
        idmsCacheUser = 111,
        deCategoryBaseEntityTypeCode = 112, deDocumentsCategoryEntityTypeCode = deCategoryBaseEntityTypeCode,
        gecClass = 113,
        deCommentsEntityTypeCode = 114, dmsComment = deCommentsEntityTypeCode, eComments = deCommentsEntityTypeCode, etComment = deCommentsEntityTypeCode, etcComment = deCommentsEntityTypeCode, idmsComment = deCommentsEntityTypeCode, tcComments = deCommentsEntityTypeCode,
        ettCustomDataList = 115,
        ettCustomDocument = 116,
        etcDataEntity = 117,
        deDataEntityLinkTypeCode = 118,
        etDBConnector = 119,
        etcDocBaseTag = dmsTag,
        etcDocFolder = deFolderDocLink,
        etDocImage = 122,
        idmsDocInfo = 123,
        etcDocTag = deEntityTagLink,
        etDocTypeDraft = 125,
        etcDocVersionAnnotation = 126,
        ectEdmsDocument = 127,
        ectEdmsVirtualDocument = 128,
        Element = 13,
        etEncryptionDefinition = 130,
        idmsEncryptionVault = 131,
        etEntityAccessAce = 132,
        ettEntityAcl = 45,
        deEntityMapID = 134,
        ENT_ENTITYPRIVILEGELINK = 135,
        eEntityReminder = 136, idmsEntityReminder = eEntityReminder, tcEntityReminder = eEntityReminder,
        deEntityTagLink = 137, etcEntityTagLink = deEntityTagLink, tTagEntityLink = deEntityTagLink,
        etEnum = 138,
        esGroupList = 139,
        esRoleList = 140,
        esUserList = 141,
        etcExtAce = 142,
        etField = 143, etcField = etField,
        eFieldGroup = 144, etFieldGroup = eFieldGroup, idmsFieldGroup = eFieldGroup, tcFieldGroup = eFieldGroup,
        deFieldID = 145,
        eFile = deDocumentVersionEntityTypeCode, idmsFile = eFile, tcFile = eFile,
        dmsFileTemplate = 147, eFileTemplate = dmsFileTemplate, idmsFileTemplate = dmsFileTemplate, tFileTemplate = dmsFileTemplate, tcFileTemplate = dmsFileTemplate,
        deFolderDocLink = 148,
        ENT_GROUP = 31, dmsGroup = ENT_GROUP, eGroup = ENT_GROUP, etGroup = ENT_GROUP, etGroups = ENT_GROUP, etcGroup = ENT_GROUP, idmsGroup = ENT_GROUP, tcGroup = ENT_GROUP,
        idmSubscriberToGroup = 150,
        ecImage = 151,
        etInvalidDocument = 152,
        dmsJob = eJobQueue, etJob = dmsJob,
        etJobItem = 154,
        eJobQueue = 61, etJobQueue = eJobQueue, idmsJobQueue = eJobQueue, tcJobQueue = eJobQueue,
        etListOptions = 156,
        ePasswordSpecificGroups = 157,
        ENT_POLICY = 158, ePolicy = ENT_POLICY, etPolicy = ENT_POLICY, gecPolicy = ENT_POLICY, idmsPolicy = ENT_POLICY, tcPolicy = ENT_POLICY,
        dmsPrivilege = 159,
        dePrivilegeID = 160,
        etcPrivileges = 161,
        etcProcess = 162,
        eRegistry = 163, idmsRegistry = eRegistry, tcRegistry = eRegistry,
        dmsReminder = 164, eReminder = dmsReminder, idmsReminder = dmsReminder, tcReminder = dmsReminder,
        dmsReminderEntityLink = 165,
        ENT_ROLE = 166, dmsRole = ENT_ROLE, eRoles = ENT_ROLE, etRole = ENT_ROLE, ettSecurityRole = ENT_ROLE, idmsRole = ENT_ROLE, tcRole = ENT_ROLE,
        ENT_ROLEPRIVILEGE = 41, eRolePrivilegeLink = ENT_ROLEPRIVILEGE, ettRolePrivilege = ENT_ROLEPRIVILEGE, idmsRolePrivilegeLink = ENT_ROLEPRIVILEGE, tcRolePrivilegeLink = ENT_ROLEPRIVILEGE,
        ENT_SECUREENTITY = 168, dmsSecureEntity = ENT_SECUREENTITY, eSecureEntity = ENT_SECUREENTITY, etSecureEntity = ENT_SECUREENTITY, idmsSecureEntity = ENT_SECUREENTITY, tcSecureEntity = ENT_SECUREENTITY,
        idmsSecureEntityProperty = 169,
        dmsSecurityAcl = 170,
        ENT_SECURITYLABELACE = 171, dmsSecurityLabelACE = ENT_SECURITYLABELACE, ettSecurityLabelAce = ENT_SECURITYLABELACE,
        dtcSimpleDocLink = Document,
        ENT_SPECIAL_GROUP = 173, dmsSpecialGroup = ENT_SPECIAL_GROUP, etSpecialGroup = ENT_SPECIAL_GROUP, tcSpGroup = ENT_SPECIAL_GROUP,
        dmsStamp = 174, eStamp = dmsStamp, etStamp = dmsStamp, idmsStamp = dmsStamp, tcStamp = dmsStamp,
        etcStorageLocation = 175,
        deStringData = 176, eStringData = deStringData, idmsStringData = deStringData, tcStringData = deStringData,
        etcSystemAudit = 177,
        gecTable = 178,
        dmsTag = 179, eTag = dmsTag, etTag = dmsTag, etcTag = dmsTag, tTag = dmsTag, tcTag = dmsTag,
        etcTransactionAudit = eAuditTrail,
        eUserAudit = 181, idmsUserAudit = eUserAudit, tcUserAudit = eUserAudit,
        ENT_USERAUDITIDENTITY = 182,
        ENT_USERGROUPLINK = 32,
        ENT_USERROLELINK = 184,
        etcVirtualAttribute = 185,
        etWkfInstanceLogItem = 186,
        etcWorkflow = 187,
        dmsWorkflowHistory = eProcessLog,
        etWorkflowInstance = 189,
        etcWorkflowProcess = eProcessLog,
        deWorkflowProcessType = 191, etcProcessLog = deWorkflowProcessType,
        dcEntTypeWorkspace = 192
    }
}
