/*
 * Tables of constants the SDK names several ways: enumerations, the entity-type and
 * stored-procedure tables of the adaptors (values routed as EntityTypeCodeEnum and
 * StoredProceduresEnum), and the error tables, numbered in the free 20480 block with their
 * texts in idms.Strings.
 */
using System;
using dmsHelper;

namespace renvevex
{
    public enum StackStatusEnum
    {
        spCurrent = DocumentStateEnum.csCurrent,
        spCurrentFinal = CDataListItem.DataListStatusEnum.dsRecord,
        spOffLine = DocumentStateEnum.csOffLine
    }

    /// <summary>Column names of the creator, modifier and owner section every entity table has.</summary>
    internal static class EntitySectionSchemaNames
    {
        internal const string CreatorIDSchemaName = "CreatorID";
        internal const string CreatorIDNameSchemaName = "CreatorIDName";
        internal const string ModifiedByUserIDSchemaName = "ModifiedByUserID";
        internal const string ModifiedByUserIDNameSchemaName = "ModifiedByUserIDName";
        internal const string OwnerIDSchemaName = "OwnerID";
        internal const string OwnerIDNameSchemaName = "OwnerIDName";
        internal const string OwningGroupIDSchemaName = "OwningGroupID";
        internal const string OwningGroupIDNameSchemaName = "OwningGroupIDName";
    }

    /// <summary>Principal kinds, numbered as SecurityPrincipalTypeEnum.</summary>
    public enum PrincipalTypeEnum
    {
        ptGroup = SecurityPrincipalTypeEnum.Group,
        ptUser = SecurityPrincipalTypeEnum.User, tUser = ptUser,
        ptAttribute = 6,
        ptSecurityRecordOwner = 7
    }

    public enum ACEPrincipalTypeEnum
    {
        aceGroup = SecurityPrincipalTypeEnum.Group, deGroup = aceGroup,
        aceUser = SecurityPrincipalTypeEnum.User, deUser = aceUser,
        aceEveryOne = SecurityPrincipalTypeEnum.SpecialGroup, deEveryone = aceEveryOne,
        aceEveryOneGroupID = PrincipalIdEnum.piEveryone
    }

    public enum ACEPrincipalsEnum
    {
        deEveryone = ACEPrincipalTypeEnum.deEveryone
    }

    public enum AceAccessTypeMaskEnum
    {
        amAllow = 0, atSpecific = amAllow,
        amDeny = 1, atInherit = amDeny,
        deACEATMask_View = 16,
        deACEATMask_Add = 32,
        deACEATMask_Modify = 64,
        deACEATMask_Sharing = 128
    }

    /// <summary>The system roles (tblRoles.RoleID); role 1 is the super-admin role.</summary>
    public enum SystemRole
    {
        srAdministrators = 1,
        srPowerUsers = 2,
        srNormalUser = 3,
        srLimitedAccessUsers = 4,
        srRecordsManagementCurator = 5,
        srRecordsManagementUsers = 6
    }

    /// <summary>IDs of the system-defined principals.</summary>
    public enum PrincipalIdEnum
    {
        piGroupAdmin = 1,
        piEveryone = 2,
        piAnonymousUser = 3
    }

    internal static class SecondsLimit
    {
        internal const int SecondsInDay = 86400;
    }

    internal static class YearLimit
    {
        internal const int FirstDay = 1;
        internal const int FirstMonth = 1;
    }

    internal static class MonthLimit
    {
        internal const int FirstDay = 1;
    }

    public enum MaximumStringLengths
    {
        mlMAX_SMALLTEXT_SIZE = 255
    }

    /// <summary>IPersistData.IsDirty values: -1 when changed, else 0.</summary>
    public enum IsDirty
    {
        idNo = 0,
        idYes = -1
    }

    public enum IsDirtyEnum
    {
        No = 0,
        Yes = -1
    }

    public enum dmsFalseTrueEnum
    {
        dmsFalse = 0
    }

    public enum IntStateBoolEnum
    {
        istTrue = 1
    }

    public enum RecordCountEnum
    {
        rcZero = 0
    }

    /// <summary>Property types of a property bag, as FieldValueTypeEnum.</summary>
    public enum DataType
    {
        ID = FieldValueTypeEnum.vtInteger,
        Integer = FieldValueTypeEnum.vtInteger
    }

    [System.Flags]
    public enum DocPropAttributes
    {
        Encrypted = 1
    }

    internal static class PropertyBagValueTypesEnum
    {
        internal const int clsPBString = 0;
        internal const int clsPBEncryptedString = (int)DocPropAttributes.Encrypted;
    }

    /// <summary>
    /// The answers the callers of CAuthorizationManager.AllowAccess/AllowAccessEx compare its
    /// PrivilegeLevelEnum result with: each names "not allowed", which is plNone.
    /// </summary>
    internal static class AccessRightsEnum { internal const PrivilegeLevelEnum earDenyAccess = PrivilegeLevelEnum.plNone; }
    internal static class AuthorizationResult { internal const PrivilegeLevelEnum arFalse = PrivilegeLevelEnum.plNone; }
    internal static class BooleanEnum { internal const PrivilegeLevelEnum dbFalse = PrivilegeLevelEnum.plNone; }
    internal static class ObjectOperationAccessEnum { internal const PrivilegeLevelEnum refused = PrivilegeLevelEnum.plNone; }
    internal static class PrivilegeAccessEnum { internal const PrivilegeLevelEnum paDenied = PrivilegeLevelEnum.plNone; }
    internal static class PrivilegeEnum { internal const PrivilegeLevelEnum NoPermission = PrivilegeLevelEnum.plNone; }
    internal static class PrivilegeValueEnum { internal const PrivilegeLevelEnum pvDenied = PrivilegeLevelEnum.plNone; }
    internal static class SecurityResultEnum { internal const PrivilegeLevelEnum srDeny = PrivilegeLevelEnum.plNone; }
    internal static class modCommonAuthorization
    {
        internal static class ActionResult { internal const PrivilegeLevelEnum arFailed = PrivilegeLevelEnum.plNone; }
    }

    /// <summary>Stored procedure numbers, routed by the adaptors as StoredProceduresEnum.</summary>
    public enum DMSSPEnum
    {
        RMSPDeleteInactiveUser = StoredProceduresEnum.spDeleteInactiveUsers
    }

    internal static class DBStoredProcedureEnum
    {
        internal const int spGetEntityTypeCode = (int)StoredProceduresEnum.spGetNewEntityTypeCode;
        internal const int spCreateTable = (int)StoredProceduresEnum.spCreateTable;
        internal const int spGetEntityID = (int)StoredProceduresEnum.spGetNewEntityID;
        internal const int spTableInfo = (int)StoredProceduresEnum.spTableExist;
    }

    public enum StoredProcedureEnum
    {
        RemoveField = StoredProceduresEnum.spDropField,
        AddField = StoredProceduresEnum.spCreateField,
        UpdatePickListAttribute = StoredProceduresEnum.spFindAndReplaceValue
    }

    internal static class StoredProcedureType
    {
        internal const int spCreateFieldListView = (int)StoredProceduresEnum.spFieldListView;
    }

    public enum spEnum
    {
        spUpdatePathSeperatorInDir = StoredProceduresEnum.spFindAndReplacePathseperator
    }

    internal static class modSPInitEnterpriseSearch
    {
        internal const int spGetEntityAttributes = (int)StoredProceduresEnum.spFieldListView;
    }

    internal partial class CDBMSAccess
    {
        internal enum CallType
        {
            ctGetFieldListView = StoredProceduresEnum.spFieldListView
        }
    }

    internal static class modglobals
    {
        internal enum FieldAttributeEnum
        {
            dfaIndexed = 1,
            dfaUnique = 2
        }

        internal enum StoredProcedures
        {
            spdDropColumn = StoredProceduresEnum.spDropField,
            spdDropIndex = StoredProceduresEnum.spDropIndex,
            spdCreateIndex = StoredProceduresEnum.spCreateIndex,
            spdAddColumn = StoredProceduresEnum.spCreateField,
            spdAddFTSTableMetaData = StoredProceduresEnum.spEnableFullTextSearch,
            spdRemoveFTSTableMetaData = StoredProceduresEnum.spDisableFullTextSearch,
            spdUpdatePrimaryNameField = StoredProceduresEnum.spUpdatePrimaryNameData,
            spdAlterColumn = StoredProceduresEnum.spAlterField
        }
    }

    internal static class CHelper
    {
        internal enum DBSupplementalStoredProcedures
        {
            apReplaceOptionInInstance = StoredProceduresEnum.spFindAndReplaceValue
        }
    }

    internal static class DMSConstants
    {
        internal enum SecTypes
        {
            seGroup = SecurityPrincipalTypeEnum.Group,
            sePrincipal = SecurityPrincipalTypeEnum.User
        }

        internal enum AceAccess
        {
            Allow = AceAccessTypeMaskEnum.amAllow,
            Deny = AceAccessTypeMaskEnum.amDeny
        }
    }

    internal static class modMain
    {
        internal enum ModificationType
        {
            dmlmtCreated = 1,
            dmlmtUpdated = 2,
            dmlmtDeleted = 3
        }
    }

    internal static class modEnumerations
    {
        internal enum DMSEntityType
        {
            detReminder = EntityTypeCodeEnum.dmsReminder
        }
    }

    internal static class modAppConstants
    {
        internal const string APP_NAME = "renvevex";
    }

    public class IDMException : Exception
    {
        public enum ErrorIDEnum
        {
            idmError_ObjectNotFound = 20579,
            idmError_InvalidSecurityPrincipal = 20580,
            idmError_UserAlreadyHasRole = 20581
        }
    }

    public enum AccessPermissionBitMaskEnum
    {
        apAdd = 1,
        apModify = 2,
        apView = 4
    }

    public enum AccessPrivilegeEnum
    {
        DeleteIt = 0,
        ModifyIt = 1
    }

    public enum AccessRequestTypeEnum
    {
        arTokenDelete = PermissionEnum.pDelete,
        arTokenWrite = PermissionEnum.pModify
    }

    public enum ActionCodeEnum
    {
        idmDelete = 0
    }

    internal static class agcCO
    {
        internal const int mERRPickListOptionDeleteOrUnsaved = 20480;
    }

    public enum AlterTableActionCodeEnum
    {
        atcChangeField = StoredProceduresEnum.spAlterField
    }

    public enum AssociatedEntityLinksMaskEnum
    {
        deAELT_Comments = 1
    }

    public enum AuditActionsEnum
    {
        aaAddAnnotation = 0,
        aaApplyStamp = 1,
        aaDeleteAnnotation = 2,
        aaModifyAnnotation = 3,
        aaStampCreated = 4,
        aaStampDelete = 5,
        aaStampDetailRDel = 6,
        aaStampModified = 7
    }

    public enum AuditEventEx
    {
        auditAddTag = 0,
        auditDeleteTag = 1,
        auditMergeTag = 2,
        auditModifyTag = 3,
        auditTagEntity = 4,
        auditUntagEntity = 5
    }

    public enum BaseEntityTypeEnum
    {
        btCompanion = 0,
        btCustom = 1,
        btUser = EntityTypeCodeEnum.ENT_USER
    }

    public enum BaseObjectStateEnum
    {
        bsCheckOut = 0,
        bsPublished = 1
    }

    public enum CDIMAGECTL
    {
        MII_IDOCUMENT_MARKASARCHIVE = 0,
        MII_IDOCUMENT_MARKASRECORD = 1,
        MII_IDOCUMENT_MARKASVITAL = 2,
        MII_IDOCUMENT_PUTONHOLD = 3,
        MII_IDOCUMENT_RELEASEONHOLD = 4,
        MII_IDOCUMENT_UNMARKASRECORD = 5,
        MII_IDOCUMENT_UNMARKASVITAL = 6,
        MODULE_IMAGE_DOCU = 7
    }

    public enum CEntityTypes
    {
        etPickListField = EntityTypeCodeEnum.eAttributeMetaData,
        etPickListOption = EntityTypeCodeEnum.eListData
    }

    internal static class CIntegerValues
    {
        internal enum eiIntegerValues
        {
            eiInteger_MinusOne = -1
        }
    }

    public enum ClassificationTypeEnum
    {
        ctFolderDMS = 0
    }

    public enum CommentObject
    {
        OTC_SYS_COMMENT = 0
    }

    public enum ConditionFieldEnum
    {
        dcfAttribute = 0
    }

    public enum CTaskErrors
    {
        teEntityReminderLinkDBGUIDNotSpecified = 20481,
        teEntityReminderLinkEntityNotSpecified = 20482,
        teEntityReminderLinkReminderNotSpecified = 20483,
        teReportDetailViewCriteriaIsInvalid = 20484,
        teReportMasterViewNotDefined = 20485,
        teReportRelationNotDefined = 20486
    }

    public enum daEntityNames
    {
        etDirectory = (int)EntityTypeCodeEnum.eDirectory,
        etFileStore = (int)EntityTypeCodeEnum.FileStore
    }

    public enum DataEntityEnum
    {
        dtcEncryptionType = EntityTypeCodeEnum.dmsEncryption,
        dtcFileStoreLink = EntityTypeCodeEnum.FileStore,
        dtcFolder = EntityTypeCodeEnum.eFolder,
        dtcRecordSeries = EntityTypeCodeEnum.dmsRecordSeries,
        dtcSecurityLabel = EntityTypeCodeEnum.ENT_SECURITYLABEL,
        dtcStorageLocation = EntityTypeCodeEnum.eDirectory
    }

    public enum DBAttributeTypeEnum
    {
        atEntity = EntityTypeCodeEnum.dmsEntity,
        atField = EntityTypeCodeEnum.eAttributeMetaData
    }

    public enum DBAuditEventEnum
    {
        aeAddAttribute = 0,
        aeArchivalConfigurationModified = 1,
        aeDeleteAttribute = 2,
        aeModifyAttribute = 3
    }

    public enum DBEntityTypeCodeEnum
    {
        etDocument = EntityTypeCodeEnum.dmsDocument,
        etEntity = EntityTypeCodeEnum.dmsEntity,
        etFieldList = EntityTypeCodeEnum.eAttributeMetaData,
        etGroup = EntityTypeCodeEnum.ENT_GROUP,
        etRetentionLabel = EntityTypeCodeEnum.dmsRetentionLabel,
        etSecurityLabel = EntityTypeCodeEnum.ENT_SECURITYLABEL,
        etSeries = EntityTypeCodeEnum.dmsRecordSeries,
        etUser = EntityTypeCodeEnum.eUserAudit
    }

    public enum DBErrorEnum
    {
        deDeleteSystemObject = 20487,
        deDuplicatedObject = 20488,
        deMissingRequiredProps = 20489
    }

    public enum DBFieldAttributesEnum
    {
        dfaIndexed = 1,
        dfaNotNull = 4,
        dfaPrimaryKey = 2
    }

    public enum DBFieldTypeMask
    {
        ftmTimeConvertToUTC = 1
    }

    public enum DBFieldTypeMaskEnum
    {
        fmCreated = DateTimeTypeMaskEnum.dmCreatedDate,
        fmGroup = OwnerTypeMaskEnum.lmOwningGroup,
        fmLookup = 4,
        fmModified = DateTimeTypeMaskEnum.dmModifiedDate,
        fmOwner = OwnerTypeMaskEnum.lmOwningUser,
        fmPassive = 32
    }

    public enum DBMaskValue
    {
        Both = 0,
        Dalrono = 1,
        PriviZo = 2
    }

    public enum DBParmCrudRuleEnum
    {
        mpRead = 0
    }

    internal static class DBSchemaModViewEnum
    {
        internal const int vtAttributes = (int)StoredProceduresEnum.spFieldListView;
        internal const int vtCreateSchema = (int)StoredProceduresEnum.spCreateTable;
        internal const int vtDataRelationshipCreate = (int)StoredProceduresEnum.spPublishDataEntitySystemRelationship;
        internal const int vtDocTypeDraftEntityInsert = (int)StoredProceduresEnum.spMapVirtualDraftEntities;
        internal const int vtDocTypeRelationshipInsert = (int)StoredProceduresEnum.spMapVirtualDocTypeEntities;
        internal const int vtDocTypeRelationshipUpdate = (int)StoredProceduresEnum.spPublishDocTypeSystemRelationship;
        internal const int vtDropEntity = (int)StoredProceduresEnum.spDropTable;
        internal const int vtGetEntityID = (int)StoredProceduresEnum.spGetNewEntityID;
        internal const int vtGetEntityTypeCode = (int)StoredProceduresEnum.spGetNewEntityTypeCode;
        internal const int vtTableInfo = (int)StoredProceduresEnum.spTableExist;
        internal const int vtUpdatePicklist = (int)StoredProceduresEnum.spFindAndReplaceValue;
    }

    public enum DBSearchDateTypeEnum
    {
        dstExpiryDate = DateTimeTypeMaskEnum.dmExpiryDate
    }

    public enum DBSPTypeEnums
    {
        ALTERFIELD = StoredProceduresEnum.spAlterField,
        APPENDFIELDWITHTYPE = StoredProceduresEnum.spCreateField
    }

    public enum DefaultPrivilegeEnum
    {
        Works_Execution = PrivilegeGroupEnum.pAllowDocumentActionsDuringWorkflow
    }

    public enum DMSEM
    {
        general_117 = 20490,
        general_118 = 20491,
        general_119 = 20492,
        general_120 = 20493,
        tag_0 = 20494,
        tag_1 = 20495,
        tag_11 = 20496,
        tag_14 = 20497,
        tag_17 = 20498,
        tag_2 = 20499,
        tag_24 = 20500
    }

    public enum DMSEntityType
    {
        detReminder = EntityTypeCodeEnum.dmsReminder,
        etJobQueue = EntityTypeCodeEnum.eJobQueue,
        etJobQueueMetadata = EntityTypeCodeEnum.dmsJobMetadata,
        etJobSchedule = EntityTypeCodeEnum.dmsSchedule
    }

    public enum DMSEntityTypeCodes
    {
        ENTITYTYPE_ENTITY = EntityTypeCodeEnum.dmsEntity,
        ENTITYTYPE_FIELDGROUP = EntityTypeCodeEnum.eFieldGroup,
        ENTITYTYPE_FIELDGROUPLINK = 2,
        ENTITYTYPE_FIELDLIST = EntityTypeCodeEnum.eAttributeMetaData,
        enAttributeSchemaDef = 4,
        enReminder = EntityTypeCodeEnum.dmsReminder,
        enReminderLink = 50
    }

    public enum DMSErrCodeEnum
    {
        dmsErrCode_AccessTypeCannotBeEmpty = 20501,
        dmsErrCode_CannotAssignDeactivatedGroup = 20502,
        dmsErrCode_ObjectNameInUse = 20503,
        dmsErrCode_PrimaryGroupCannotBeEmpty = 20504,
        dmsErrCode_ReadOnlyObject = 20505,
        dmsErrCode_UserNameCannotBeEmpty = 20506
    }

    public enum DMSEventCodes
    {
        EVENT_CODE_FIELDGROUP_ADD = 0,
        EVENT_CODE_FIELDGROUP_DELETE = 1,
        EVENT_CODE_FIELDGROUP_MODIFY = 2
    }

    public enum DMSFieldDataTypeEnum
    {
        dftEnumerationValuePair = 0
    }

    public enum DMSSDKErrors
    {
        DMS_SDK_ERR_APPNAME_FOR_INACTIVITY_TIMEOUT_CONFIG_NOT_FOUND = 20507,
        DMS_SDK_ERR_APP_SPECIFIC_INACTIVITY_TIMEOUT_IS_LESS_THAN_5_MINUTES = 20508,
        DMS_SDK_ERR_FATAL_EXCEPTION = 20509,
        DMS_SDK_ERR_INACTIVITY_TIMEOUT_CONFIG_FILE_HAS_NO_CONTENTS = 20510,
        DMS_SDK_ERR_MORE_THAN_35_APPS_CONFIGURED_FOR_INACTIVITY_TIMEOUT = 20511,
        DMS_SDK_ERR_NO_KEY_FOUND_IN_REGISTRY = 20512
    }

    public enum DocumentSchemaFieldEnum
    {
        dsAuditTrailEntityObjectMajorVersion = 0,
        dsAuditTrailEntityObjectMinorVersion = 1,
        dsAuditTrailProjectID = 2,
        dsDocVersionsCheckSum = 3,
        dsDocVersionsDocumentID = 4,
        dsDocVersionsPageCount = 5,
        dsFolderMemberVirtualFolderID = 6,
        dsVirtualFolderMemberVirtualFolderID = 7
    }

    public enum DocumentState
    {
        ACTIVE = 0
    }

    public enum eAssociatedEntityLinkType
    {
        aelPCRelationship = 0,
        aelSTRelationship = 1
    }

    public enum eFieldAttribute
    {
        dmsIndexed = 0,
        dmsNOTNULL = 1,
        dmsPrimaryKey = 2
    }

    public enum EntityClassInfoEnum
    {
        eciUserDef = 0
    }

    public enum EntityFieldAttributeEnum
    {
        efaIndexField = 1,
        efaKeyField = 2,
        efaNotNull = 4
    }

    public enum EntityLinkMaskTypeEnum
    {
        elmtComment = 0,
        elmtTransactionTrigger = 1
    }

    public enum EnumReplicationOperation
    {
        erpooInit = 0,
        erpooInsert = 1
    }

    internal static class ErrorCodes
    {
        internal const int cnNoAccessAddDelta = 20513;
        internal const int cnNoAccessModify = 20514;
        internal const int cnPermissionDenied = 20515;
        internal const int idmsERR_ATTRIBUTE_INVALID = 20516;
        internal const int idmsERR_COMPARISON_VALUE_NOT_SET = 20517;
        internal const int idmsERR_OPERATOR_INVALID_FOR_ATTRIBUTE = 20518;
    }

    public enum ErrorCodesEnum
    {
        cnDocumentAlreadyCheckedOut = 20519,
        cnDocumentAlreadyRecord = 20520,
        cnDocumentUnderReview = 20521,
        cnDocumentVital = 20522,
        cnInvalidInputs = 20523,
        cnMarkedForDeletionRecordSeries = 20524,
        cnMismatchRecordSeriesEntityCode = 20525,
        cnNotActiveRecordSeries = 20526,
        cnOnHold = 20527
    }

    internal static class ERRORENUM
    {
        internal const int E_PWD_NOTSET = 20528;
        internal const int E_UNAME_NOTSET = 20529;
    }

    public enum ErrorMsgs
    {
        ErrGroupModificationDenied = 20530,
        ErrGroupPermissionDenied = 20531,
        ErrPasswordUpdateFailed = 20532,
        ErrSetPasswordPermissionDenied = 20533,
        ErreAddUserGrpLnkPermissionDenied = 20534,
        ErreAddUserRoleLnkPermissionDenied = 20535,
        ErreChangePasswordPermissionDenied = 20536,
        ErreChangeUserStatusPermissionDenied = 20537,
        ErreGrpCreatePermissionDenied = 20538,
        ErrePermissionDenied = 20539,
        ErrePolicyCheckAlphabetInPasswordLength = 20540,
        ErrePolicyCheckMaxPasswordLength = 20541,
        ErrePolicyCheckMinPasswordLength = 20542,
        ErrePolicyCheckNumberInPasswordLength = 20543,
        ErrePolicyCheckSymbolInPasswordLength = 20544,
        ErrePolicyCheckUpperCaseInPasswordLength = 20545,
        ErreRemoveUserGrpLnkPermissionDenied = 20546,
        ErreRemoveUserRoleLnkPermissionDenied = 20547,
        ErreRoleCreatePermissionDenied = 20548,
        ErreRoleDeletePermissionDenied = 20549,
        ErreRoleModifyPermissionDenied = 20550,
        ErreUserAddPermissionDenied = 20551,
        ErreUserModifyPermissionDenied = 20552,
        Event2003 = 2003,
        Event2004 = 2004,
        Event2005 = 2005,
        Event2006 = 2006,
        Event2007 = 2007,
        Event2008 = 2008,
        Event2009 = 2009,
        Event2014 = 2014,
        Event2015 = 2015,
        Event2016 = 2016,
        Event2017 = 2017
    }

    public enum EventAuditScopeEnum
    {
        edbaInstanceOnly = 1
    }

    public enum EventCodeEnum
    {
        ecPublishRetentionLabel = 0,
        ecRetentionLabelCreation = 1,
        ecRetentionLabelMgtOperation = 2,
        ecRetentionLabelModification = 3,
        ecUnpublishRetentionLabel = 4
    }

    public enum EventEnum
    {
        eRecordSeriesCreated = 0,
        eRecordSeriesDeleted = 1,
        eRecordSeriesModified = 2
    }

    public enum FieldScopeEnum
    {
        fsNone = 0,
        fseGlobal = 0
    }

    public enum FieldScopeTypeEnum
    {
        deScopeBottomUp = 0
    }

    public enum GroupIDEnum
    {
        groupUsers = 0
    }

    public enum idmsErrorEnum
    {
        idmsPermissionDeniedAddError = 20564,
        idmsPermissionDeniedDeleteError = 20565,
        idmsPermissionDeniedEditError = 20566
    }

    internal static class IDMSErrorsEnum
    {
        internal const int idmsCompanionEntityNotAllwed = 20567;
    }

    public enum idmsEventCodeEnum
    {
        idmsAdd = 0,
        idmsDelete = 1,
        idmsEdit = 2
    }

    public enum InheritedScopeEnum
    {
        isInheritable = 0
    }

    public enum ItaObjectTypeEnum
    {
        ecFileTemplate = EntityTypeCodeEnum.tFileTemplate
    }

    /// <summary>Licence editions as CRegInfo.EditionType gives them: 0 is what it keeps without a key (trial);
    /// 2 is the edition that CRegInfo.ExtendedInfo grants the edition-wide features to.</summary>
    public enum LicenseEditionEnum
    {
        Ultimate = 2
    }

    public enum ModuleSEError
    {
        CAN_NOT_DELETE_IS_SYSTEM_DEFINED_GROUP = 20568,
        CIRCULAR_GROUPS_FORBIDDEN = 20569,
        GROUPNAME_EXIST = 20570,
        GROUP_CAN_NOT_DELETE_WITH_REF = 20571,
        GROUP_NAME_NOT_SPECIFIED = 20572
    }

    internal static class MosesEntityCodeEnum
    {
        // The entity type codes the schema gives document versions (tblDocVersions), annotations
        // and security labels.
        internal const int ec06_DocumentImage = (int)EntityTypeCodeEnum.tcFile;
        internal const int ec19_Annotation = (int)EntityTypeCodeEnum.dmsAnnotation;
        internal const int ec30_Label = (int)EntityTypeCodeEnum.dmsSecurityLabel;
    }

    public enum MsgCode
    {
        errInvalidMaxDefDate = 20573,
        errInvalidMaxDefValue = 20574,
        errInvalidMaxMinValue = 20575,
        errInvalidMinDefDate = 20576,
        errInvalidMinDefValue = 20577
    }

    public enum NamedVolumeEnum
    {
        ecFileTemplate = EntityTypeCodeEnum.tFileTemplate
    }

    public enum NamingScheme
    {
        nsGroupUserLink = 0,
        nsGroups = 1,
        nsUsers = 2
    }

    public enum ObjectActionEnum
    {
        eaObjectCreated = 0,
        eaObjectDeleted = 1,
        eaObjectModified = 2
    }

    public enum ObjectTypeEnum
    {
        otGroup = 0,
        otOther = 1,
        otRole = 2,
        otUser = 3
    }

    internal static class OrderTypeEnum
    {
        internal const SortOrderEnum otAsc = SortOrderEnum.dsAscending;
    }

    public enum PermissionLevelEnum
    {
        plView = 0
    }

    public enum PolicySpecifierObjectEnum
    {
        etcDocVirtFolder = 0,
        etcNone = 1,
        etcShareAndDocVirtFolder = 2
    }

    public enum PrincipalIDAttributeEnum
    {
        ptaOwner = 0,
        ptaOwningGroup = 1,
        ptaWorld = 2
    }

    public enum PrivilegeEntityTypeEnum
    {
        petReports = 0
    }

    public enum PrivilegeLevelBitMaskEnum
    {
        NONE = 0,
        ORGANIZATION = 1,
        RESTRICTED_ORGANIZATION = 2,
        OWNINGGROUP = 4,
        RESTRICTED_OWNINGGROUP = 8,
        OWNER = 16,
        RESTRICTED_OWNER = 32,
        SHARED = 64,
        ORGANIZATIONUNIT = 128,
        RESTRICTED_ORGANIZATIONUNIT = 256
    }

    public enum RecordStatusEnum
    {
        rsActive = 0
    }

    public enum RelationshipMaskEnum
    {
        cmChildCanDelete = 1,
        rmBothWays = 2,
        rmParentWhereReferencing = 4
    }

    public enum RelationshipSubType1
    {
        rst1Owner = 0,
        rst1SecurityLabel = 1
    }

    public enum ReplicationLogActionEnum
    {
        TLA_UPDATE = 0
    }

    internal static class RootEntityTypeEnum
    {
        internal const EntityTypeEnum rtBiznetEntity = EntityTypeEnum.etCustomEntity;
    }

    public enum SchemaEntities
    {
        GROUPMAP = 0,
        GROUPS = 1
    }

    public enum SchemaEntityTypeEnum
    {
        etSecurityLabel = EntityTypeCodeEnum.dmsSecurityLabel,
        etStamp = EntityTypeCodeEnum.dmsStamp,
        setDocumentType = 2
    }

    public enum SchemaManagementEntityTypeEnum
    {
        setAnnotation = 0,
        setContentSecurityLabel = 1,
        setDocument = 2,
        setField = 3,
        setFlexListField = 4,
        setQuery = 5,
        setSecurityLabel = 6,
        setStampObject = 7,
        setVirtualFolder = 8
    }

    public enum SchemaManagementFieldListEnum
    {
        SecurityLabelID = 0
    }

    public enum SecGrpTypeEnum
    {
        secGrpTypeUser = 0
    }

    public enum SecureEntityEnum
    {
        seCompFolder = 0,
        seDBList = EntityTypeCodeEnum.dmsDatabase,
        seGroups = 2,
        seRecordSeries = EntityTypeCodeEnum.dmsRecordSeries,
        seSecurityLabels = 4,
        seSubFolder = 5,
        seUsers = 6,
        seVirtualFolders = EntityTypeCodeEnum.dmsVirtualFolder
    }

    public enum SecurityACETypeEnum
    {
        secShare = 0,
        secSystem = 1
    }

    public enum SecurityEntityAceAccessTypeEnum
    {
        aatACEPermissionBits = 0,
        aatAccessLabel = 1
    }

    public enum SecurityEntityBaseEntityTypeCodeEnum
    {
        etcFieldList = 0
    }

    public enum SecurityEntityPrincipalTypeEnum
    {
        stGroup = 0,
        stUser = 1
    }

    public enum SecurityIDsEnum
    {
        siRootAuditUser = 0,
        siRootGroup = 1
    }

    public enum SecurityLabelType
    {
        sltDocument = 0,
        sltEntity = 1
    }

    public enum SecurityObjectEnum
    {
        SecObjRole = 0
    }

    public enum SecurityPrivilegeGroupTypeEnum
    {
        pgStampDelete = PrivilegeGroupEnum.pDelete,
        pgStampWrite = PrivilegeGroupEnum.pModify
    }

    internal static class SessionStateEnum
    {
        internal const SessionstateEnum emSessionCheckOut = SessionstateEnum.Invalid;
    }

    public enum StandardErrorsEnum
    {
        seChangePolicyPermissionDeny = 20578
    }

    public enum StandardPrivilegeEnum
    {
        spListFieldList = 0
    }

    public enum StringTableEnum
    {
        etStringData = EntityTypeCodeEnum.deStringData
    }

    public enum SystemAttributeTypeCodeEnum
    {
        atGroup = 0,
        atGroupMap = 1,
        atGroupUserLink = 2,
        atPrivilege = 3,
        atPrivilegeGroup = 4,
        atRetentionLabel = 5,
        atRole = 6,
        atRolePrivilegeLink = 7,
        atSecurityLabel = 8,
        atSecurityLabelAce = 9,
        atUserAudit = 10,
        atUserGroup = 11,
        atUserRoleLink = 12
    }

    public enum SystemDataEntityID
    {
        DBList = 0,
        Entity = 1
    }

    public enum SystemEntitySubTypeEnum
    {
        setApplicationDevelopmentEntityType = 0,
        setDBAssignedEntityType = 1,
        setEmail = 2,
        setPerson = 3,
        setQuery = 4,
        setReport = EntityTypeCodeEnum.dmsReport
    }

    public enum SystemEntityTypeEnum
    {
        stetAnnotation = 0,
        stetFieldList = 1,
        stetFlexList = 2,
        stetQuery = 3,
        stetStamp = 4,
        stetUser = 5
    }

    public enum TagObject
    {
        OTC_SYS_CUST_TAG = 0,
        OTC_SYS_RES_FILETEMPLATE = 1
    }

    public enum TargetEnum
    {
        tItems = 0
    }
    /// <summary>Entity type codes as the MySQL adaptor names them (values of EntityTypeCodeEnum).</summary>
    internal enum EntityTypeCodes
    {
        ETC_ANNOTATION = EntityTypeCodeEnum.dmsAnnotation,
        ETC_ATTRIBUTEEMETADATA = EntityTypeCodeEnum.eAttributeMetaData,
        ETC_AUDITEVENT = EntityTypeCodeEnum.dmsAuditEvent,
        ETC_AUDITTRAIL = EntityTypeCodeEnum.eAuditTrail,
        ETC_CALLOUTSUBSCRIPTION = EntityTypeCodeEnum.eCallOutSubscription,
        ETC_CLIENTCACHE = EntityTypeCodeEnum.dmsClientCache,
        ETC_COMMENT = EntityTypeCodeEnum.dmsComment,
        ETC_DBLIST = EntityTypeCodeEnum.eDBList,
        ETC_DIRECTORY = EntityTypeCodeEnum.eDirectory,
        ETC_ENCRYPTION = EntityTypeCodeEnum.dmsEncryption,
        ETC_ENTITYLINK = EntityTypeCodeEnum.dmsEntityLink,
        ETC_ENTITYMETADATA = EntityTypeCodeEnum.eEntityMetaData,
        ETC_ENTITYREMINDER = EntityTypeCodeEnum.eEntityReminder,
        ETC_FIELDGROUP = EntityTypeCodeEnum.eFieldGroup,
        ETC_FILE = EntityTypeCodeEnum.eFile,
        ETC_FILESTORE = EntityTypeCodeEnum.FileStore,
        ETC_FILETEMPLATES = EntityTypeCodeEnum.dmsFileTemplate,
        ETC_FOLDER = EntityTypeCodeEnum.eFolder,
        ETC_GROUP = EntityTypeCodeEnum.ENT_GROUP,
        ETC_JOBMETADATA = EntityTypeCodeEnum.dmsJobMetadata,
        ETC_JOBQUEUE = EntityTypeCodeEnum.eJobQueue,
        ETC_LISTDATA = EntityTypeCodeEnum.eListData,
        ETC_POLICY = EntityTypeCodeEnum.ENT_POLICY,
        ETC_PROCESSLOG = EntityTypeCodeEnum.eProcessLog,
        ETC_RECORDSERIES = EntityTypeCodeEnum.dmsRecordSeries,
        ETC_REMINDER = EntityTypeCodeEnum.dmsReminder,
        ETC_RETENTIONLABEL = EntityTypeCodeEnum.dmsRetentionLabel,
        ETC_ROLE = EntityTypeCodeEnum.dmsRole,
        ETC_ROLEPRIVILEGELINK = EntityTypeCodeEnum.eRolePrivilegeLink,
        ETC_SAVEDQUERY = EntityTypeCodeEnum.eSavedQuery,
        ETC_SAVEDREPORT = EntityTypeCodeEnum.eSavedReport,
        ETC_SCHEDULE = EntityTypeCodeEnum.dmsSchedule,
        ETC_SECUREENTITY = EntityTypeCodeEnum.dmsSecureEntity,
        ETC_SECURITYLABEL = EntityTypeCodeEnum.dmsSecurityLabel,
        ETC_SPECIALGROUPS = EntityTypeCodeEnum.dmsSpecialGroup,
        ETC_STAMP = EntityTypeCodeEnum.dmsStamp,
        ETC_STRINGDATA = EntityTypeCodeEnum.eStringData,
        ETC_TAG = EntityTypeCodeEnum.dmsTag,
        ETC_USER = EntityTypeCodeEnum.dmsUser,
        ETC_USERAUDIT = EntityTypeCodeEnum.eUserAudit
    }

    /// <summary>Entity type codes as the Access adaptor names them (values of EntityTypeCodeEnum).</summary>
    internal enum EntityType
    {
        ETC_ANNOTATION = EntityTypeCodeEnum.dmsAnnotation,
        ETC_ATTRIBUTEMETADATA = EntityTypeCodeEnum.eAttributeMetaData,
        ETC_AUDITEVENT = EntityTypeCodeEnum.dmsAuditEvent,
        ETC_AUDITTRAIL = EntityTypeCodeEnum.eAuditTrail,
        ETC_CALLOUTSUBSCRIPTION = EntityTypeCodeEnum.eCallOutSubscription,
        ETC_CLIENTCACHE = EntityTypeCodeEnum.dmsClientCache,
        ETC_COMMENTS = EntityTypeCodeEnum.dmsComment,
        ETC_CONFIG_DB = EntityTypeCodeEnum.eDBList,
        ETC_DIRECTORY = EntityTypeCodeEnum.eDirectory,
        ETC_ENCRYPTION = EntityTypeCodeEnum.dmsEncryption,
        ETC_ENTITYLINK = EntityTypeCodeEnum.dmsEntityLink,
        ETC_ENTITYMETADATA = EntityTypeCodeEnum.eEntityMetaData,
        ETC_ENTITYREMINDER = EntityTypeCodeEnum.eEntityReminder,
        ETC_FIELDGROUP = EntityTypeCodeEnum.eFieldGroup,
        ETC_FILE = EntityTypeCodeEnum.eFile,
        ETC_FILESTORE = EntityTypeCodeEnum.FileStore,
        ETC_FILETEMPLATE = EntityTypeCodeEnum.dmsFileTemplate,
        ETC_FOLDER = EntityTypeCodeEnum.eFolder,
        ETC_GROUP = EntityTypeCodeEnum.ENT_GROUP,
        ETC_JOBMETADATA = EntityTypeCodeEnum.dmsJobMetadata,
        ETC_JOBQUEUE = EntityTypeCodeEnum.eJobQueue,
        ETC_LISTDATA = EntityTypeCodeEnum.eListData,
        ETC_POLICIES = EntityTypeCodeEnum.ENT_POLICY,
        ETC_PROCESSLOG = EntityTypeCodeEnum.eProcessLog,
        ETC_RECORDSERIES = EntityTypeCodeEnum.dmsRecordSeries,
        ETC_REMINDER = EntityTypeCodeEnum.dmsReminder,
        ETC_RETENTIONLABEL = EntityTypeCodeEnum.dmsRetentionLabel,
        ETC_ROLE = EntityTypeCodeEnum.dmsRole,
        ETC_ROLEPRIVILEGELINK = EntityTypeCodeEnum.eRolePrivilegeLink,
        ETC_SAVEDQUERY = EntityTypeCodeEnum.eSavedQuery,
        ETC_SAVEDREPORT = EntityTypeCodeEnum.eSavedReport,
        ETC_SCHEDULE = EntityTypeCodeEnum.dmsSchedule,
        ETC_SECUREENTITIES = EntityTypeCodeEnum.dmsSecureEntity,
        ETC_SECURITYLABEL = EntityTypeCodeEnum.dmsSecurityLabel,
        ETC_SP_GROUP = EntityTypeCodeEnum.dmsSpecialGroup,
        ETC_STAMP = EntityTypeCodeEnum.dmsStamp,
        ETC_STRINGDATA = EntityTypeCodeEnum.eStringData,
        ETC_TAG = EntityTypeCodeEnum.dmsTag,
        ETC_USER = EntityTypeCodeEnum.dmsUser,
        ETC_USERAUDIT = EntityTypeCodeEnum.eUserAudit
    }

    /// <summary>Entity type codes and document states as the SQL Server adaptor names them.</summary>
    internal static class ICEnumerations
    {
        internal enum ENTITY_TYPE_CODES
        {
            EPC_JOB_METADATA = EntityTypeCodeEnum.dmsJobMetadata,
            ETC_ANNOTATION = EntityTypeCodeEnum.dmsAnnotation,
            ETC_ATTRIBUTEMETADATA = EntityTypeCodeEnum.eAttributeMetaData,
            ETC_AUDITEVENT = EntityTypeCodeEnum.dmsAuditEvent,
            ETC_AUDITTRAIL = EntityTypeCodeEnum.eAuditTrail,
            ETC_CALLOUTSUBSCRIPTION = EntityTypeCodeEnum.eCallOutSubscription,
            ETC_CLIENTCACHE = EntityTypeCodeEnum.dmsClientCache,
            ETC_DBLIST = EntityTypeCodeEnum.eDBList,
            ETC_DIRECTORY = EntityTypeCodeEnum.eDirectory,
            ETC_ENCRYPTION = EntityTypeCodeEnum.dmsEncryption,
            ETC_ENTITYLINK = EntityTypeCodeEnum.dmsEntityLink,
            ETC_ENTITYMETADATA = EntityTypeCodeEnum.eEntityMetaData,
            ETC_ENTITYREMINDER = EntityTypeCodeEnum.eEntityReminder,
            ETC_FIELDGROUP = EntityTypeCodeEnum.eFieldGroup,
            ETC_FILE = EntityTypeCodeEnum.eFile,
            ETC_FILESTORE = EntityTypeCodeEnum.FileStore,
            ETC_FOLDER = EntityTypeCodeEnum.eFolder,
            ETC_GROUPS = EntityTypeCodeEnum.ENT_GROUP,
            ETC_LISTDATA = EntityTypeCodeEnum.eListData,
            ETC_POLICY = EntityTypeCodeEnum.ENT_POLICY,
            ETC_PROCESSLOG = EntityTypeCodeEnum.eProcessLog,
            ETC_QUERIES = EntityTypeCodeEnum.eSavedQuery,
            ETC_RECORDSERIES = EntityTypeCodeEnum.dmsRecordSeries,
            ETC_REMINDER = EntityTypeCodeEnum.dmsReminder,
            ETC_REPORTS = EntityTypeCodeEnum.eSavedReport,
            ETC_RETENTIONLABEL = EntityTypeCodeEnum.dmsRetentionLabel,
            ETC_ROLEPRIVILEGELINK = EntityTypeCodeEnum.eRolePrivilegeLink,
            ETC_ROLES = EntityTypeCodeEnum.dmsRole,
            ETC_SCHEDULER = EntityTypeCodeEnum.dmsSchedule,
            ETC_SECURE_ENTITY = EntityTypeCodeEnum.dmsSecureEntity,
            ETC_SECURITYLABEL = EntityTypeCodeEnum.dmsSecurityLabel,
            ETC_SPECIALGROUP = EntityTypeCodeEnum.dmsSpecialGroup,
            ETC_STAMP = EntityTypeCodeEnum.dmsStamp,
            ETC_SUPERTASK = EntityTypeCodeEnum.dmsJob,
            ETC_SYSTEMCODES = EntityTypeCodeEnum.eStringData,
            ETC_USERAUDIT = EntityTypeCodeEnum.eUserAudit,
            ETC_USERS = EntityTypeCodeEnum.dmsUser
        }

        internal enum DOCUMENT_STATES
        {
            DocState_InDocStore = DocumentStateEnum.csCheckedIn
        }
    }
}

namespace Dms.SDK
{
    /// <summary>Access bits of the privilege groups added by the 4009 master upgrade: the PermissionEnum
    /// bits after Unlink's and Route's, which the 4001 and 4007 steps give their groups.</summary>
    public enum PrivilegeGroupSubType
    {
        pgs4096_009_OnHold = renvevex.PermissionEnum.pPutOnHold,
        pgs4096_010_ResetOnHold = renvevex.PermissionEnum.pResetPutOnHold,
        pgs4096_011_MarkAsArchived = renvevex.PermissionEnum.pMarkAsArchive,
        pgs4096_012_MarkAsVital = renvevex.PermissionEnum.pMarkAsVital,
        pgs4096_013_UnmarkAsVital = renvevex.PermissionEnum.pUnMarkAsVital,
        pgs4096_014_MarkAsRecord = renvevex.PermissionEnum.pMarkAsRecord,
        pgs4096_015_UnmarkAsRecord = renvevex.PermissionEnum.pUnmarkAsRecord
    }
}
