/*
 * The enumerations of the DMS contracts. The code spells many members several ways; the spellings
 * of one meaning share one value.
 * (Lead: DBFieldTypeEnum, ConditionOperatorEnum, ConditionFieldValueTypeEnum, FieldValueTypeEnum and
 * AccessTypeEnum belong to namespace renvevex — 011/007 name them renvevex.X; renD moves them there.)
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
        Rollback = 1, Abort = Rollback, RollBack = Rollback, RollbackTransaction = Rollback, rollbackTransaction = Rollback, dbTransAbort = Rollback, dbtrAbort = Rollback, dbTransactionTypeRollBack = Rollback, dmltAbort = Rollback, dmsRollback = Rollback, dteRollback = Rollback, etRollback = Rollback, peRollback = Rollback, peRollbackTransaction = Rollback, teAbort = Rollback, teAbortTrans = Rollback, teRollback = Rollback, teRollbackAndStop = Rollback, teRollbackTrans = Rollback, teTransAbort = Rollback, teTransRollback = Rollback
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
        btBinary = 1, blobPicture = btBinary, eBlobImage = btBinary, btObject = btBinary, eBlob = btBinary,
        btText = 2, btMemo = btText, blobMemo = btText,
        btBase64 = 3, blobBase64 = btBase64,
        enDisk = 4, eSystemDirectory = enDisk
    }

    /// <summary>Result of an access check: tsbFalse refuses.</summary>
    public enum ThreeStateBool
    {
        tsbFalse = 0
    }

    /// <summary>Comparison operator of a query condition (numbered as mrg's DbConditionOperatorEnum).</summary>
    public enum ConditionOperatorEnum
    {
        dcoEqualto = 1, EqualsTo = dcoEqualto,
        dconotequalto = 2,
        dcoLessThan = 3,
        dcoGreaterThan = 4,
        dcoLessThanEqualTo = 5,
        dcoGreaterThanEqualTo = 6,
        dcoBeginsWith = 7,
        dcoEndsWith = 8,
        dcoContains = 9,
        dcoDoesNotBeginWith = 10,
        dcoDoesNotEndWith = 11,
        dcoDoesNotContain = 12,
        dcoContainsSimilar = 13,
        dcoNull = 14,
        dcoNotNull = 15,
        dcoYesterday = 16,
        dcoToday = 17,
        dcoTomorrow = 18,
        dcoNextSevenDays = 19,
        dcoLastSevenDays = 20,
        dcoNextWeek = 21,
        dcoLastWeek = 22,
        dcoThisWeek = 23,
        dcoThisMonth = 24,
        dcoLastMonth = 25,
        dcoNextMonth = 26,
        dcoThisYear = 27,
        dcoLastYear = 28,
        dcoNextYear = 29,
        dcoOn = 30,
        dcoOnOrBefore = 31,
        dcoOnOrAfter = 32,
        dcoLastXHours = 33,
        dcoNextXHours = 34,
        dcoLastXDays = 35,
        dcoNextXDays = 36,
        dcoLastXWeeks = 37,
        dcoNextXWeeks = 38,
        dcoLastXMonths = 39,
        dcoNextXMonths = 40,
        dcoLastXYears = 41,
        dcoNextXYears = 42,
        dcoBefore = 43,
        dcoAfter = 44,
        dcoIn = 45,
        dcoOnOrAfterXHours = 46,
        dcoOnOrAfterXDays = 47,
        dcoOnOrAfterXWeeks = 48,
        dcoOnOrAfterXMonths = 49,
        dcoOnOrAfterXYears = 50,
        dcoOnOrBeforeXHours = 51,
        dcoOnOrBeforeXDays = 52,
        dcoOnOrBeforeXWeeks = 53,
        dcoOnOrBeforeXMonths = 54,
        dcoOnOrBeforeXYears = 55
    }

    /// <summary>What the value of a query condition is: a constant, a user-defined value, or an attribute.</summary>
    public enum ConditionFieldValueTypeEnum
    {
        dcfvtConstant = 0, cfvtPhysicalValue = dcfvtConstant, dcfvtValue = dcfvtConstant,
        dcfvtUserDefined = 1,
        dcfvtAttribute = 2
    }

    /// <summary>Type of a field value.</summary>
    public enum FieldValueTypeEnum
    {
        vtNotset = 0,
        vtString = 1, TextValue = vtString,
        vtInteger = 2, IntegerValue = vtInteger,
        vtDouble = 3, DoubleValue = vtDouble,
        vtCurrency = 4, CurrencyValue = vtCurrency,
        vtDate = 5, DateValue = vtDate,
        vtTime = 6, TimeValue = vtTime,
        vtDateTime = 7, DateTimeValue = vtDateTime,
        vtBool = 8, YesNoValue = vtBool,
        vtLookup = 9, LookupValue = vtLookup,
        vtPicklist = 10, PickListValue = vtPicklist
    }

    /// <summary>Data type of a field (tblAttributeMetadata.FieldDataType).</summary>
    public enum DBFieldTypeEnum
    {
        ftUnknown = 0,
        ftSmallText = 1, ftString = ftSmallText, ftText = ftSmallText, ftNormalText = ftSmallText, dftText = ftSmallText,
        ftLargeText = 2, ftMemoText = ftLargeText, dftLongText = ftLargeText,
        ftExtraLargeText = 3,
        ftInteger = 4, dftInteger = ftInteger, dftNumeric = ftInteger,
        ftDouble = 5,
        ftCurrency = 6,
        ftDate = 7, dftDate = ftDate,
        ftTime = 8, dftTime = ftTime,
        ftDateTime = 9, dftDateTime = ftDateTime,
        ftYesNo = 10, dftBool = ftYesNo,
        ftLookup = 11, Lookup = ftLookup, dftLookup = ftLookup,
        ftPicklist = 12, dftPickList = ftPicklist,
        ftEnumerator = 13,
        ftBitMask = 14,
        ftIdentity = 15, dftUniqueIdentifier = ftIdentity,
        ftCreator = 16,
        ftOwner = 17,
        ftEditor = 18,
        ftFileBlob = 19, dftBinary = ftFileBlob,
        ftMemoBlob = 20,
        ftObjectLink = 21
    }

    /// <summary>Kind of access a principal is given.</summary>
    public enum AccessTypeEnum
    {
        atDefault = 0,
        atViewOnly = 1,
        Update = 2,
        Delete = 3,
        atFullAccess = 4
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

    /// <summary>Kind of an entity (tblEntity.EntityType).</summary>
    public enum EntityTypeEnum
    {
        NonVersioned = 1,
        Policy = 2,
        User = 3,
        Versioned = 4,
        dEntity = 5,
        dRelationship = 6,
        dVersion = 7,
        dmAttribute = 8,
        enDataListItem = 9,
        enDataListItemLast = 10,
        enRecordSeries = 11,
        enRetentionLabel = 12,
        enRetentionLabelDispositionPolicy = 13,
        entAudit = 14,
        entDocument = 15,
        entFolder = 16,
        etAccessGroup = 17,
        etActual = 18,
        etAnnotation = 19,
        etAttributeDescriptor = 20,
        etCalloutSubscription = 21,
        etCustomEntity = 22,
        etCustomField = 23,
        etDataDraftEntity = 24,
        etDataEntity = 25,
        etDocType = 26,
        etDocTypeDraftEntity = 27,
        etDocTypeEntity = 28,
        etDocument = 29,
        etDocumentDraftEntity = 30,
        etDocumentEntity = 31,
        etDraftEntity = 32,
        etEncryption = 33,
        etEntityMap = 34,
        etEntityTagLink = 35,
        etFSFolder = 36,
        etField = 37,
        etFileStore = 38,
        etFolderDocLink = 39,
        etGroupUser = 40,
        etJobMetaData = 41,
        etObject = 42,
        etPrivilege = 43,
        etProcessEntity = 44,
        etRetentionLabel = 45,
        etRole = 46,
        etSchedule = 47,
        etScheduledJobQueue = 48,
        etSecurityLabel = 49,
        etStackTypeEntity = 50,
        etStamp = 51,
        etStandard = 52,
        etStringData = 53,
        etStructured = 54,
        etTable = 55,
        etUdefEntity = 56,
        etUser = 57,
        etUserGroupLink = 58
    }

    /// <summary>Entity type code of a system entity, as stored in the tables and seed rows.</summary>
    public enum EntityTypeCodeEnum
    {
        ENT_ADDRESS = 1000,
        dmsAnnotation = 1001, eAnnotation = dmsAnnotation, etAnnotation = dmsAnnotation, etcAnnotation = dmsAnnotation, idmsAnnotation = dmsAnnotation, tcAnnotation = dmsAnnotation,
        deAnnotationEntityTypeCode = 1002,
        idmsAnnotationTag = 1003,
        deArbitraryCode = 1004,
        etcArchiveSeries = 1005,
        Attachment = 1006,
        dmsAttribute = 1007,
        eAttributeMetaData = 1008, idmsAttributeMetadata = eAttributeMetaData, tcAttributeMetaData = eAttributeMetaData,
        etAudit = 1009,
        dmsAuditEvent = 1010, eAuditEvent = dmsAuditEvent, etAuditEvent = dmsAuditEvent, idmsAuditEvent = dmsAuditEvent, tcAuditEvent = dmsAuditEvent,
        dmsAuditRecord = 1011, etAuditRecord = dmsAuditRecord,
        eAuditTrail = 1012, etcAuditTrail = eAuditTrail, idmsAuditTrail = eAuditTrail, tcAuditTrail = eAuditTrail,
        etcAuditUser = 1013,
        deBaseEntityTypeCodeCount = 1014,
        etCacheItem = 1015,
        idmsCacheUser = 1016,
        eCallOutSubscription = 1017, etCalloutSubscription = eCallOutSubscription, idmsCalloutSubscription = eCallOutSubscription, tcCalloutSubscription = eCallOutSubscription,
        deCategoryBaseEntityTypeCode = 1018,
        gecClass = 1019,
        dmsClientCache = 1020, eClientCache = dmsClientCache, tcClientCache = dmsClientCache,
        dmsComment = 1021, etComment = dmsComment, etcComment = dmsComment, idmsComment = dmsComment,
        eComments = 1022, tcComments = eComments,
        deCommentsEntityTypeCode = 1023,
        ettCustomDataList = 1024,
        ettCustomDocument = 1025,
        dmsDatabase = 1026,
        etcDataEntity = 1027,
        deDataEntityLinkTypeCode = 1028,
        dmsDataList = 1029,
        enDataListItem = 1030,
        enDataListItemLast = 1031,
        etDBConnector = 1032,
        etDBEntity = 1033,
        eDBList = 1034, idmsDBList = eDBList, tcDbList = eDBList,
        eDirectory = 1035, etDirectory = eDirectory, idmsDirectory = eDirectory, tcDirectory = eDirectory,
        etcDocBaseTag = 1036,
        etcDocFolder = 1037,
        etDocImage = 1038,
        idmsDocInfo = 1039,
        etcDocTag = 1040,
        dmsDocType = 1041, etDocType = dmsDocType, etcDocType = dmsDocType,
        etDocTypeDraft = 1042,
        Document = 1043, dcEntTypeDocument = Document, deDocument = Document, dmsDocument = Document, eDocument = Document, ecDocument = Document, enDocument = Document, etDocument = Document, etcDocument = Document, ettDocument = Document, idmsDocument = Document, tcDocument = Document,
        deDocumentBaseEntityTypeCode = 1044,
        eDocumentDraft = 1045, etcDocumentDraft = eDocumentDraft, idmsDocumentDraft = eDocumentDraft, tcDocument_Draft = eDocumentDraft,
        deDocumentsCategoryEntityTypeCode = 1046,
        deDocumentVersionEntityTypeCode = 1047,
        dmsDocVersion = 1048, etcDocVersion = dmsDocVersion,
        etcDocVersionAnnotation = 1049,
        DraftDocument = 1050, etcDraftDocument = DraftDocument,
        ectEdmsDocument = 1051,
        ectEdmsVirtualDocument = 1052,
        Element = 1053,
        dmsEncryption = 1054, eEncryption = dmsEncryption, etcEncryption = dmsEncryption, tcEncryption = dmsEncryption,
        etEncryptionDefinition = 1055,
        idmsEncryptionVault = 1056,
        dmsEntity = 1057,
        etEntityAccessAce = 1058,
        ettEntityAcl = 1059,
        deEntityBaseEntityTypeCode = 1060,
        dmsEntityLink = 1061, eEntityLink = dmsEntityLink, etEntityLink = dmsEntityLink, etcEntityLink = dmsEntityLink, idmsEntityLink = dmsEntityLink, tcEntityLink = dmsEntityLink,
        deEntityMapID = 1062,
        eEntityMetaData = 1063, idmsEntityMetadata = eEntityMetaData, tcEntityMetaData = eEntityMetaData,
        ENT_ENTITYPRIVILEGELINK = 1064,
        eEntityReminder = 1065, idmsEntityReminder = eEntityReminder, tcEntityReminder = eEntityReminder,
        deEntityTagLink = 1066, etcEntityTagLink = deEntityTagLink,
        etEnum = 1067,
        esGroupList = 1068,
        esRoleList = 1069,
        esUserList = 1070,
        etcExtAce = 1071,
        etField = 1072, etcField = etField,
        eFieldGroup = 1073, etFieldGroup = eFieldGroup, idmsFieldGroup = eFieldGroup, tcFieldGroup = eFieldGroup,
        deFieldID = 1074,
        eFile = 1075, idmsFile = eFile, tcFile = eFile,
        FileStore = 1076, dmsFileStore = FileStore, eFileStore = FileStore, etFileStore = FileStore, etcFileStore = FileStore, idmsFilestore = FileStore, tcFilestore = FileStore,
        deFilestoreEntityTypeCode = 1077,
        dmsFileTemplate = 1078, eFileTemplate = dmsFileTemplate, idmsFileTemplate = dmsFileTemplate, tFileTemplate = dmsFileTemplate, tcFileTemplate = dmsFileTemplate,
        eFolder = 1079, etcFolder = eFolder, ettFolder = eFolder, idmsFolder = eFolder, tcFolder = eFolder,
        deFolderBaseEntityTypeCode = 1080,
        deFolderDocLink = 1081,
        GenericDocument = 1082,
        ENT_GROUP = 1083, dmsGroup = ENT_GROUP, eGroup = ENT_GROUP, etGroup = ENT_GROUP, etcGroup = ENT_GROUP, idmsGroup = ENT_GROUP, tcGroup = ENT_GROUP,
        etGroups = 1084,
        idmSubscriberToGroup = 1085,
        ecImage = 1086,
        etInvalidDocument = 1087,
        dmsJob = 1088, etJob = dmsJob,
        etJobItem = 1089,
        dmsJobMetadata = 1090, eJobMetaData = dmsJobMetadata, etJobMetadata = dmsJobMetadata, idmsJobMetadata = dmsJobMetadata, tcJobMetaData = dmsJobMetadata,
        eJobQueue = 1091, etJobQueue = eJobQueue, idmsJobQueue = eJobQueue, tcJobQueue = eJobQueue,
        etJobSchedule = 1092,
        eListData = 1093, idmsListData = eListData, tcListData = eListData,
        etListOptions = 1094,
        etcMinDocTypeEntityTypeCode = 1095,
        etcMinEntityTypeCode = 1096,
        etNone = 1097,
        deNoneBaseEntityTypeCode = 1098,
        etcNotSet = 1099,
        ePasswordSpecificGroups = 1100,
        ENT_POLICY = 1101, ePolicy = ENT_POLICY, etPolicy = ENT_POLICY, gecPolicy = ENT_POLICY, idmsPolicy = ENT_POLICY, tcPolicy = ENT_POLICY,
        dmsPrivilege = 1102,
        dePrivilegeID = 1103,
        etcPrivileges = 1104,
        etcProcess = 1105,
        eProcessLog = 1106, etcProcessLog = eProcessLog, idmsProcessLog = eProcessLog, tcProcessLog = eProcessLog,
        dmsQuery = 1107, etQuery = dmsQuery,
        dmsRecordSeries = 1108, eRecordSeries = dmsRecordSeries, etRecordSeries = dmsRecordSeries, etcRecordSeries = dmsRecordSeries, idmsRecordSeries = dmsRecordSeries, tcRecordSeries = dmsRecordSeries,
        deRecordSeriesEntityTypeCode = 1109,
        eRegistry = 1110, idmsRegistry = eRegistry, tcRegistry = eRegistry,
        dmsReminder = 1111, eReminder = dmsReminder, idmsReminder = dmsReminder, tcReminder = dmsReminder,
        dmsReminderEntityLink = 1112,
        dmsReport = 1113, etReport = dmsReport,
        dmsRetentionLabel = 1114, etRetentionLabel = dmsRetentionLabel, idmsRetentionLabel = dmsRetentionLabel, tcRetentionLabel = dmsRetentionLabel,
        eRetentionLabels = 1115,
        ENT_ROLE = 1116, dmsRole = ENT_ROLE, etRole = ENT_ROLE, idmsRole = ENT_ROLE, tcRole = ENT_ROLE,
        ENT_ROLEPRIVILEGE = 1117, ettRolePrivilege = ENT_ROLEPRIVILEGE,
        eRolePrivilegeLink = 1118, idmsRolePrivilegeLink = eRolePrivilegeLink, tcRolePrivilegeLink = eRolePrivilegeLink,
        eRoles = 1119,
        eSavedQuery = 1120, idmsSavedQuery = eSavedQuery, tcSavedQuery = eSavedQuery,
        eSavedReport = 1121, idmsSavedReport = eSavedReport, tcSavedReport = eSavedReport,
        dmsSchedule = 1122, eSchedule = dmsSchedule, etSchedule = dmsSchedule, idmsSchedule = dmsSchedule, tcSchedule = dmsSchedule,
        ENT_SECUREENTITY = 1123, dmsSecureEntity = ENT_SECUREENTITY, eSecureEntity = ENT_SECUREENTITY, etSecureEntity = ENT_SECUREENTITY, idmsSecureEntity = ENT_SECUREENTITY, tcSecureEntity = ENT_SECUREENTITY,
        idmsSecureEntityProperty = 1124,
        dmsSecurityAcl = 1125,
        ENT_SECURITYLABEL = 1126, dmsSecurityLabel = ENT_SECURITYLABEL, etSecurityLabel = ENT_SECURITYLABEL, etcSecurityLabel = ENT_SECURITYLABEL, ettSecurityLabel = ENT_SECURITYLABEL, idmsSecurityLabel = ENT_SECURITYLABEL, tcSecurityLabel = ENT_SECURITYLABEL,
        ENT_SECURITYLABELACE = 1127, dmsSecurityLabelACE = ENT_SECURITYLABELACE, ettSecurityLabelAce = ENT_SECURITYLABELACE,
        deSecurityLabelEntityTypeCode = 1128,
        eSecurityLabels = 1129,
        ettSecurityRole = 1130,
        dtcSimpleDocLink = 1131,
        ENT_SPECIAL_GROUP = 1132, dmsSpecialGroup = ENT_SPECIAL_GROUP, etSpecialGroup = ENT_SPECIAL_GROUP,
        tcSpGroup = 1133,
        dmsStamp = 1134, eStamp = dmsStamp, etStamp = dmsStamp, idmsStamp = dmsStamp, tcStamp = dmsStamp,
        etcStorageLocation = 1135,
        deStringData = 1136, eStringData = deStringData, idmsStringData = deStringData, tcStringData = deStringData,
        etcSystemAudit = 1137,
        gecTable = 1138,
        dmsTag = 1139, eTag = dmsTag, etTag = dmsTag, etcTag = dmsTag, tTag = dmsTag, tcTag = dmsTag,
        tTagEntityLink = 1140,
        etcTransactionAudit = 1141,
        ENT_USER = 1142, dmsUser = ENT_USER, eUser = ENT_USER, etUser = ENT_USER, etcUser = ENT_USER, ettUser = ENT_USER, idmsUser = ENT_USER, tcUser = ENT_USER,
        eUserAudit = 1143, idmsUserAudit = eUserAudit, tcUserAudit = eUserAudit,
        ENT_USERAUDITIDENTITY = 1144,
        deUserBaseEntityTypeCode = 1145,
        ENT_USERGROUPLINK = 1146,
        ENT_USERROLELINK = 1147,
        etUsers = 1148,
        etcVirtualAttribute = 1149,
        dmsVirtualFolder = 1150, etVirtualFolder = dmsVirtualFolder, etcVirtualFolder = dmsVirtualFolder,
        etWkfInstanceLogItem = 1151,
        etcWorkflow = 1152,
        dmsWorkflowHistory = 1153,
        etWorkflowInstance = 1154,
        etcWorkflowProcess = 1155,
        deWorkflowProcessType = 1156,
        dcEntTypeWorkspace = 1157
    }
}
