/*
 * Defines the contracts the rest of the document management code is written against, as interfaces
 * and enumerations with no executable logic. Documents, entities and fields are read through
 * IDocument, IEntity and IField. Databases are reached through IDBConnector and IDB, and file
 * stores through IFileStoreAdaptor. The contracts reference each other: IDisposalPolicy holds an
 * ITrigger whose TriggerType is a TriggerBaseTypeEnum, ISecurityPrincipal reports a
 * SecurityPrincipalTypeEnum, and IField reports a PublishStateEnum. Because only contracts live
 * here, any call order or shared state comes from the implementing classes, not from these
 * declarations.
 */
using System;
using System.IO;
using dmsHelper;
namespace renvevex
{
    public enum FileStoreTypeEnum
    {
        sftNormal = 0,
        sftSystem = 1
    }
    /// <summary>
    /// These match the two FTP transfer types. ASCII mode lets line endings be translated in
    /// transit, while image mode moves bytes unchanged, so binary document content needs
    /// FTP_IMAGE_MODE to arrive byte for byte.
    /// </summary>
    public enum FtpTransferModes
    {
        FTP_ASCII_MODE = 0,
        FTP_IMAGE_MODE = 1
    }
    /// <summary>
    /// AuthenticateUser receives only the credentials, so the account and policy services an
    /// adaptor works with can reach it only through Init, which therefore has to run first.
    /// RequiresUserCredentials lets a caller decide whether to gather credentials from the user
    /// before calling AuthenticateUser.
    /// </summary>
    public interface IAuthenticationAdaptor
    {
        CUserAccount AuthenticateUser(ICredentials poCredentials);
        void Init(CAccountManagementService poAccountMgrSrv, CPolicyManagementService poPolicyMgrSrv);
        bool RequiresUserCredentials
        {
            get;
        }
        string AuthenticationType
        {
            get;
        }
    }
    public interface ICalloutEventFilter
    {
        string MetadataXML
        {
            get;
        }
    }
    public interface IChangeTracker
    {
        CAttributeChangeList GetChangeLog
        {
            get;
        }
    }
    /// <summary>
    /// Being internal, this interface is visible only inside its own assembly. It works from the
    /// concrete CDBConnector rather than the public IDBConnector interface.
    /// </summary>
    internal interface IConnectionStringAdaptor
    {
        string GetConnectionString(CDBConnector poConnector);
    }
    /// <summary>
    /// The only thing this contract exposes is whether the login is a service login. An adaptor
    /// that needs a user name or secret must therefore work with a concrete credential type behind
    /// it.
    /// </summary>
    public interface ICredentials
    {
        bool IsServiceLogin
        {
            get;
        }
    }
    /// <summary>
    /// Gives a read-only view of one open database: its schema manager, session context and
    /// identifiers. Nothing here can change the database itself.
    /// </summary>
    public interface IDB
    {
        CDBSchemaManager Schema
        {
            get;
        }
        CSessionContext Session
        {
            get;
        }
        string GUID
        {
            get;
        }
        int DBID
        {
            get;
        }
        string DBName
        {
            get;
        }
        string DisplayName
        {
            get;
        }
        bool IsFeatureEnabled(FeatureTypeEnum peFeature);
        /// <summary>
        /// Returns an int rather than a bool, so callers have to know how the implementation
        /// encodes the audit setting for an event code.
        /// </summary>
        int IsEventAudited(string psEventCode);
    }
    /// <summary>
    /// The descriptive members, DBType and Owner can be set. ConnectionString, GUID, DBID, DBName,
    /// DBVersion, Creator and OwningGroup are read-only, so their values come from the
    /// implementation. TestConnection reports success only as a bool, with no reason attached.
    /// </summary>
    public interface IDBConnector
    {
        bool InteractiveLogin
        {
            get;
            set;
        }
        string DBDescription
        {
            get;
            set;
        }
        string DisplayName
        {
            get;
            set;
        }
        DBTypeEnum DBType
        {
            get;
            set;
        }
        string ConnectionString
        {
            get;
        }
        CPropertyBag Properties
        {
            get;
        }
        CSecurityObjectProxy Creator
        {
            get;
        }
        CSecurityObjectProxy Owner
        {
            get;
            set;
        }
        string GUID
        {
            get;
        }
        CSecurityObjectProxy OwningGroup
        {
            get;
        }
        string DBVersion
        {
            get;
        }
        int DBID
        {
            get;
        }
        string DBName
        {
            get;
        }
        bool TestConnection();
    }
    /// <summary>
    /// JobID is the only settable member. The ID, XML and property bag are supplied by the
    /// implementation.
    /// </summary>
    public interface IDispature
    {
        string DispatureID
        {
            get;
        }
        string DispatureXML
        {
            get;
        }
        string JobID
        {
            get;
            set;
        }
        CPropertyBag Properties
        {
            get;
        }
    }
    /// <summary>
    /// Ties a disposal action to the ITrigger that fires it and to the CJobMetadata of the job it
    /// runs, scoped to one database by DBGUID. The target entity type is exposed twice, once as the
    /// callout enum EntityType and once as the numeric EntityTypeCode.
    /// </summary>
    public interface IDisposalPolicy
    {
        DisposalTypeEnum DisposalType
        {
            get;
        }
        int OID
        {
            get;
        }
        ITrigger Trigger
        {
            get;
        }
        CJobMetadata JobMetadata
        {
            get;
        }
        string DBGUID
        {
            get;
        }
        Renrato.Dms.CalloutBase.CalloutEntityTypeEnum EntityType
        {
            get;
        }
        int EntityTypeCode
        {
            get;
        }
    }
    /// <summary>
    /// Most members are read-only. Through this interface only DocumentTitle, VersionLimit,
    /// Position, ExpiryDate and IsDraft can be set, and a file or data entity is attached through
    /// the two Bind methods.
    /// </summary>
    public interface IDocument
    {
        int OID
        {
            get;
        }
        CDocImage CurrentVersion
        {
            get;
        }
        string DocumentTitle
        {
            get;
            set;
        }
        CEnumValue DocumentState
        {
            get;
        }
        CEnumValue DocumentTypeCode
        {
            get;
        }
        CComments Comments
        {
            get;
        }
        CTags Tags
        {
            get;
        }
        CSecurityObjectProxy LockHolder
        {
            get;
        }
        DateTime CreatedDate
        {
            get;
        }
        DateTime ModifiedDate
        {
            get;
        }
        CSecurityObjectProxy ModifiedBy
        {
            get;
        }
        CSecurityObjectProxy Creator
        {
            get;
        }
        CSecurityObjectProxy Owner
        {
            get;
        }
        CSecurityObjectProxy OwningGroup
        {
            get;
        }
        CEntityProxy SecurityLabel
        {
            get;
        }
        DateTime LastLockedOn
        {
            get;
        }
        int MajorVersion
        {
            get;
        }
        int MinorVersion
        {
            get;
        }
        CEntityProxy DataEntity
        {
            get;
        }
        CDocImageList Versions
        {
            get;
        }
        bool OnHold
        {
            get;
        }
        int VersionLimit
        {
            get;
            set;
        }
        int Position
        {
            get;
            set;
        }
        /// <summary>
        /// DateTime cannot be null, so ExpiryDateSet is the only way to tell a real expiry from an
        /// unset one. Check it before relying on ExpiryDate.
        /// </summary>
        DateTime ExpiryDate
        {
            get;
            set;
        }
        bool ExpiryDateSet
        {
            get;
        }
        /// <summary>
        /// Links are kept per direction. LinkedFrom and LinkedTo are separate lists, so walking
        /// every link of a document means reading both.
        /// </summary>
        CEntityLinkList LinkedFrom
        {
            get;
        }
        CEntityLinkList LinkedTo
        {
            get;
        }
        bool IsInWorkflow
        {
            get;
        }
        bool DocTypeChanged
        {
            get;
        }
        CEntityProxy DraftOf
        {
            get;
        }
        bool IsDraft
        {
            get;
            set;
        }
        bool IsVital
        {
            get;
        }
        CEntityProxy RecordSeries
        {
            get;
        }
        int InheritedMask
        {
            get;
        }
        /// <summary>
        /// BindToDataEntity accepts any IEntity, so an entity of any entity type can be passed. The
        /// document itself does not extend IEntity, even though both expose MajorVersion and
        /// MinorVersion.
        /// </summary>
        void BindToFile(CFile poFile);
        void BindToDataEntity(IEntity poDataEntity);
        bool IsMarkedForDeletion
        {
            get;
        }
    }
    /// <summary>
    /// Identifies one entity both by type (a numeric code and a name) and by instance (a numeric ID
    /// and a name), together with its version pair. IEntityIterator yields items of this shape.
    /// </summary>
    public interface IEntity
    {
        int EntityTypeCode
        {
            get;
        }
        string EntityTypeName
        {
            get;
        }
        int EntityID
        {
            get;
        }
        string EntityIDName
        {
            get;
        }
        int MajorVersion
        {
            get;
        }
        int MinorVersion
        {
            get;
        }
    }
    /// <summary>
    /// Works as a cursor: Reset positions it, IsDone reports whether it has passed the last item,
    /// CurrentItem reads the current one and GetNext advances. GetNext returns nothing, so the end
    /// of the data can only be seen through IsDone.
    /// </summary>
    public interface IEntityIterator
    {
        void Reset();
        void GetNext();
        bool IsDone();
        IEntity CurrentItem();
        int Count
        {
            get;
        }
        void Skip(int plSkipCount);
    }
    /// <summary>
    /// Access is described by DisplayMask and the CanViewData, CanEnterData and CanModifyData
    /// flags. Schema traits such as key, uniqueness, indexing, virtual and full-text search are
    /// described by the Is flags. Field-group membership is the only thing this interface can
    /// change.
    /// </summary>
    public interface IField
    {
        int DisplayMask
        {
            get;
        }
        bool CanModifyData
        {
            get;
        }
        bool CanEnterData
        {
            get;
        }
        bool CanViewData
        {
            get;
        }
        int AttributeOf
        {
            get;
        }
        bool IsPrimaryNameKey
        {
            get;
        }
        PublishStateEnum PublishState
        {
            get;
        }
        bool IsSearchable
        {
            get;
        }
        bool IsEditable
        {
            get;
        }
        bool IsRecommended
        {
            get;
        }
        int FieldPosition
        {
            get;
        }
        bool IsPrimaryKey
        {
            get;
        }
        bool IsVirtual
        {
            get;
        }
        bool IsRequired
        {
            get;
        }
        bool IsUnique
        {
            get;
        }
        bool IsCustomField
        {
            get;
        }
        bool IsInherited
        {
            get;
        }
        bool IsFulltextSearchEnabled
        {
            get;
        }
        string SchemaName
        {
            get;
        }
        string FieldName
        {
            get;
        }
        string Description
        {
            get;
        }
        DBFieldTypeEnum FieldType
        {
            get;
        }
        int FieldID
        {
            get;
        }
        bool IsIndexed
        {
            get;
        }
        int EntityID
        {
            get;
        }
        string EntityName
        {
            get;
        }
        CFieldGroups FieldGroups
        {
            get;
        }
        CEntityProxy SecurityLabel
        {
            get;
        }
        /// <summary>
        /// Groups are identified by name string. Adding returns the CFieldGroup object, while
        /// removing returns only a bool.
        /// </summary>
        CFieldGroup AddToFieldGroup(string psGroupName);
        bool RemoveFromFieldGroup(string psGroupName);
    }
    /// <summary>
    /// IsNullValue and IsValueSet are separate flags, so a value that holds null and a value that
    /// was never assigned can be reported differently.
    /// </summary>
    public interface IFieldValue
    {
        int FieldID
        {
            get;
        }
        string SchemaName
        {
            get;
        }
        string FieldName
        {
            get;
        }
        DBFieldTypeEnum FieldType
        {
            get;
        }
        FieldValueTypeEnum FieldValueType
        {
            get;
        }
        bool IsNullValue
        {
            get;
        }
        bool IsValueSet
        {
            get;
        }
        string ToString
        {
            get;
        }
    }
    /// <summary>
    /// Every operation returns an int rather than a bool or a result object, so the meaning of each
    /// code, including for FileExists and FolderExists, is set by the adaptor. Unmount takes no
    /// arguments, so whatever Mount builds from the storage XML is kept by the adaptor until
    /// Unmount.
    /// </summary>
    public interface IFileStoreAdaptor
    {
        void Mount(string psStorageXML);
        void Unmount();
        bool IsReady
        {
            get;
        }
        bool IsReadonly
        {
            get;
        }
        /// <summary>
        /// The three Put methods take the source as a local path, an open stream or a CImage, and
        /// all write to the store path psDestFile. The store path is always the last argument.
        /// </summary>
        int PutFile(string psUnmanagedFile, string psDestFile);
        int PutFileStream(System.IO.Stream poStream, string psDestFile);
        int PutFileEx(CImage poUnmanagedFile, string psDestFile);
        int GetFile(string psFile, string psDestFile);
        /// <summary>
        /// The adaptor opens the stream and hands it back through poStream; the caller owns it and
        /// is responsible for positioning and closing it.
        /// </summary>
        int GetFileStream(string psFile, ref System.IO.Stream poStream);
        int MoveFile(string poSrcFile, string psDestFile);
        int MoveFolder(string psSrcFolder, string psDestFolder);
        /// <summary>
        /// Takes a file-store GUID and a database GUID instead of a path, so the adaptor derives
        /// the managed folder location itself.
        /// </summary>
        int CreateManagedFolder(string FileStoreGUID, string DBGUID);
        int CreateFolder(string psFolderPath);
        int DeleteFile(string psFile);
        int DeleteFolder(string psFolderPath);
        int FileExists(string psFilePath);
        int FolderExists(string psFolderPath);
        int RenameFile(string psFilePath, string psNewName);
        int RenameFolder(string psFolderPath, string psNewName);
        int IsFolderEmpty(string psFolderPath);
        int SetFileCreatedDate(string psPath, DateTime ptDate);
        int SetFileModifiedDate(string psPath, DateTime ptDate);
    }
    /// <summary>
    /// Validity is an expiry type plus an activation date, an expiry date and an ActivationLimit
    /// count.
    /// </summary>
    public interface ILabelValidity
    {
        ExpiryTypeEnum LabelExpiryType
        {
            get;
        }
        DateTime ActivationDate
        {
            get;
        }
        DateTime ExpiryDate
        {
            get;
        }
        int ActivationLimit
        {
            get;
        }
    }
    public interface IObjectContext
    {
        void Reset();
    }
    /// <summary>
    /// Status is both readable and writable, so any holder of this interface can change the
    /// object's status.
    /// </summary>
    public interface IObjectStatus
    {
        dmsHelper.ObjectStatus Status
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Describes a relationship from a primary entity and attribute to a related entity and
    /// attribute, optionally through an intersect entity. The three Has…Condition flags say which
    /// of the primary-to-intersect (PI), related-to-intersect (RI) and primary-to-related
    /// conditions apply. Each PI or RI condition is given as an entity schema name, an attribute
    /// schema name, a ConditionOperatorEnum and a value string.
    /// </summary>
    public interface IRelationalView
    {
        bool IsIntersected
        {
            get;
        }
        bool HasPrimaryToIntersectCondition
        {
            get;
        }
        bool HasRelatedToIntersectCondition
        {
            get;
        }
        bool HasPrimaryToRelatedCondition
        {
            get;
        }
        string PrimaryEntitySchemaName
        {
            get;
        }
        string PrimaryAttributeSchemaName
        {
            get;
        }
        string RelatedEntitySchemaName
        {
            get;
        }
        string RelatedAttributeSchemaName
        {
            get;
        }
        string IntersectEntitySchemName
        {
            get;
        }
        string PIAttributeSchemaName
        {
            get;
        }
        string RIAttributeSchemaName
        {
            get;
        }
        string PICEntitySchemaName
        {
            get;
        }
        string PICAttributeSchemaName
        {
            get;
        }
        ConditionOperatorEnum PIConditionOp
        {
            get;
        }
        string PIConditionValue
        {
            get;
        }
        string RICEntitySchemaName
        {
            get;
        }
        string RICAttributeSchemaName
        {
            get;
        }
        ConditionOperatorEnum RIConditionOp
        {
            get;
        }
        string RIConditionValue
        {
            get;
        }
        int OID
        {
            get;
        }
        RelationshipTypeEnum RelationshipType
        {
            get;
        }
        int RelationshipMask
        {
            get;
        }
        int PrimaryEntityID
        {
            get;
        }
        string PrimaryEntityName
        {
            get;
        }
        int PrimaryAttributeID
        {
            get;
        }
        string PrimaryAttributeName
        {
            get;
        }
        int RelatedEntityID
        {
            get;
        }
        string RelatedEntityName
        {
            get;
        }
        int RelatedAttributeID
        {
            get;
        }
        string RelatedAttributeName
        {
            get;
        }
    }
    public interface ISecurityPrincipal
    {
        string Name
        {
            get;
        }
        int ID
        {
            get;
        }
        SecurityPrincipalTypeEnum PrincipalType
        {
            get;
        }
    }
    /// <summary>
    /// Path, DeviceType and DeviceLabel can be set, while RelativePath, Protocol and PathSeperator
    /// are read-only. Callers should build paths with PathSeperator rather than assume one
    /// separator character.
    /// </summary>
    public interface IStorageLocation
    {
        string DeviceType
        {
            get;
            set;
        }
        string DeviceLabel
        {
            get;
            set;
        }
        string RelativePath
        {
            get;
        }
        string Path
        {
            get;
            set;
        }
        FileSystemEnum Protocol
        {
            get;
        }
        CPropertyBag Properties
        {
            get;
        }
        string PathSeperator
        {
            get;
        }
        bool IsFeatureSupported(FileStoreFeatureEnum peFeature);
        bool StorageLocationExists();
    }
    public interface ISubscriberCtx
    {
        CCalloutSubscriber Subscriber
        {
            get;
            set;
        }
    }
    /// <summary>
    /// SubType is a plain int whose meaning depends on TriggerType.
    /// </summary>
    public interface ITrigger
    {
        int OID
        {
            get;
        }
        string Name
        {
            get;
        }
        TriggerBaseTypeEnum TriggerType
        {
            get;
        }
        int SubType
        {
            get;
        }
    }
    public interface IXMLSerializer
    {
        void Deserialize(string psXML);
        string Serialize();
    }
    /// <summary>
    /// WriteBinary takes an explicit byte count, so a caller can write just the filled prefix of a
    /// larger buffer. For example, a count of 512 from a 4096-byte array writes 512 bytes.
    /// </summary>
    public interface IdmsFileStream
    {
        void Mount();
        void Unmount();
        int WriteText(string psText);
        int WriteBinary(Byte[] psBytes, int piByteCount);
    }
    /// <summary>
    /// ritNotset is 0 and is therefore the default value of an uninitialised field of this type.
    /// </summary>
    public enum IntervalTypeEnum
    {
        ritNotset = 0,
        ritYears = 1,
        ritMonths = 2,
        ritWeeks = 3,
        ritDays = 4,
        ritHours = 5,
        ritMinutes = 6,
        ritSeconds = 7
    }
    public enum JobCreatorTypeEnum
    {
        /// <summary>
        /// Represents unknown value; use in case you cannot find out who created this job.
        /// </summary>
        ctUnknown = 0,
        /// <summary>
        /// Represents user who manually initiated specific work.
        /// </summary>
        ctUser = 1,
        ctService = 2,
        ctWorkflow = 3
    }
    public enum JobPriorityEnum
    {
        jpLow = 0,
        jpNormal = 1,
        jpHigh = 2
    }
    public enum JobStatusEnum
    {
        jsPending = 0,
        jsInQueue = 1,
        jsInProcess = 2,
        jsWait = 3,
        jsResume = 4,
        jsCompleted = 5,
        jsTerminate = 6,
        jsFailed = 7,
        jsError = 8,
        jsNextCalanderEvent = 9
    }
    public enum JobTypeEnum
    {
        jtNotSet = 0,
        jtScheduleBased = 1,
        jtCalloutBased = 2
    }
    /// <summary>
    /// Not marked Flags. The combination jtmCallout | jtmItemFilter gives 3, which has no name
    /// here.
    /// </summary>
    public enum JobTypeMaskEnum
    {
        jtmNotset = 0,
        jtmCallout = 1,
        jtmItemFilter = 2
    }
    public enum JoinTypeEnum
    {
        jtIncludeMappedRows = 0,
        jtExcludeMappedRows = 1,
        jtIncludeUnmappedRows = 2
    }
    /// <summary>
    /// These are ordinal codes, not bit counts: kl256 is 3, not 256. The value 0 has no name, so
    /// default(KeyLengthEnum) matches none of the members.
    /// </summary>
    public enum KeyLengthEnum
    {
        kl128 = 1,
        kl192 = 2,
        kl256 = 3
    }
    public enum LabelScopeEnum
    {
        lsUnspecified = 0,
        lsGlobal = 1,
        lsDB = 2,
        lsEntityType = 3,
        lsEntity = 4
    }
    public enum LabelTypeEnum
    {
        ltDocument = 0,
        ltNonDocument = 1
    }
    /// <summary>
    /// No member has the value 4, so casting 4 to this type yields an unnamed value.
    /// </summary>
    public enum LicenseTypeEnum
    {
        ltNone = 0,
        ltFullaccess = 1,
        ltViewOnly = 2,
        ltNormalAsViewOnly = 3,
        ltAddonFullaccess = 5,
        ltAddOnViewOnly = 6
    }
    public enum LogicalOperatorEnum
    {
        dloNotSet = 0,
        dloAnd = 1,
        dloOr = 2,
        dloNot = 3,
        AndOperator = dloAnd
    }
    /// <summary>
    /// Values start at 3, so 1 and 2 have no name here.
    /// </summary>
    public enum LookupTypeMaskEnum
    {
        lmNotSet = 0,
        lmDocTypeEntity = 3,
        lmDataListEntity = 4,
        lmCustomEntity = 5,
        lmSystemEntity = 6,
        lmEntityType = 7,
        lmStepDefinition = 8,
        lmStepDefinitionType = 9
    }
    public enum NetworkProtocolEnum
    {
        npDefault = 0,
        npTCPIP = 1,
        npNamedPipe = 2,
        npSPXIPX = 3,
        npWinRPC = 4
    }
    public enum OwnerTypeMaskEnum
    {
        lmNotSet = 0,
        lmOwningUser = 1,
        lmOwningGroup = 2
    }
    /// <summary>
    /// Each permission is a distinct power of two, so permissions can be combined with |. For
    /// example, pView | pModify is 2 | 4 = 6, and testing (mask &amp; pModify) != 0 finds pModify
    /// in it. The largest value, pUnmarkAsRecord, is 8388608 (2 to the 23rd), which fits in the
    /// underlying int.
    /// </summary>
    [Flags()] public enum PermissionEnum
    {
        pNone = 0,
        pAdd = 1,
        pView = 2,
        pModify = 4,
        pDelete = 8,
        pLink = 16,
        pSetLabel = 32,
        pAssign = 64,
        pShare = 128,
        pRestrict = 256,
        pDistribute = 512,
        pEditMetadata = 1024,
        pTag = 2048,
        pAnnotate = 4096,
        pSetfolder = 8192,
        pSetType = 16384,
        pUnlink = 32768,
        pRoute = 65536,
        pPutOnHold = 131072,
        pResetPutOnHold = 262144,
        pMarkAsArchive = 524288,
        pMarkAsVital = 1048576,
        pUnMarkAsVital = 2097152,
        pMarkAsRecord = 4194304,
        pUnmarkAsRecord = 8388608,
        Read = pView,
        Create = pAdd,
        CreatePhysical = pAdd,
        Modify = pModify,
        Delete = pDelete,
        MarkAsDestroyed = pDelete,
        ChangeSecurityLabel = pSetLabel,
        ChangeOwner = pAssign,
        ChangeDACL = pShare,
        MarkAsTransferred = pDistribute,
        ChangeEntityState = pEditMetadata,
        ChangeFrozenState = pPutOnHold,
        MarkAsOnHold = pPutOnHold,
        ChangeRetention = pMarkAsArchive,
        CreateRecord = pMarkAsRecord
    }
    public enum PolicyCategoryEnum
    {
        pcNotset = 0,
        pcPassword = 1,
        pcSecurity = 2
    }
    /// <summary>
    /// No member is 0, 4 or 5, so default(PolicyEnum) is not a named policy.
    /// </summary>
    public enum PolicyEnum
    {
        pMaxPasswordAge = 1,
        pMinPasswordLength = 2,
        pMaxLogonAttempts = 3,
        pAllowNormalLICAsViewOnly = 6,
        pAuthenticationMode = 7,
        pInactivityTimeout = 8,
        pAllowAutoLogin = 9,
        pPasswordRequiresNumber = 10,
        pPasswordRequiresUpperCase = 11,
        pPasswordRequiresSymbol = 12,
        pPasswordRequiresAlphabet = 13,
        pMaxPasswordLength = 14
    }
    /// <summary>
    /// Numeric order here does not follow urgency: pNormal is 0 and pLow is 1, so comparing values
    /// with &lt; or &gt; puts Low above Normal. JobPriorityEnum orders the same three names
    /// differently.
    /// </summary>
    public enum PriorityLevelEnum
    {
        pNormal = 0,
        pLow = 1,
        pHigh = 2
    }
    /// <summary>
    /// These are ordinal IDs, not bit flags. From pAdd to pUnlink they reuse PermissionEnum names
    /// with different numbers, for example pAdd is 36 here but 1 there, so values cannot be cast
    /// from one enum to the other. The values 31 and 32 have no name.
    /// </summary>
    public enum PrivilegeGroupEnum
    {
        pNotset = 0,
        pPrint = 1,
        pEmail = 2,
        pFax = 3,
        pExportData = 4,
        pChangeDBSettings = 5,
        pSaveDBAsTemplate = 6,
        pBackupDB = 7,
        pCompactDB = 8,
        pManageFileStore = 9,
        pRestoreDB = 10,
        pViewDocVersions = 11,
        pDeleteDocVersions = 12,
        pViewAuditTrail = 13,
        pPurgeAuditTrail = 14,
        pCreateDB = 15,
        pOpenDB = 16,
        pManageDBSchema = 17,
        pManageDB = 18,
        pDisconnectUser = 19,
        pManageSecurityPrincipal = 20,
        pAddTag = 21,
        pModifyTag = 22,
        pMergeTag = 23,
        pDeleteTag = 24,
        pDeleteComments = 25,
        pAddSecurityLabel = 26,
        pModifySecurityLabel = 27,
        pDeleteSecurityLabel = 28,
        pOverrideCheckout = 29,
        pOverrideLock = 30,
        pBulkUpdate = 33,
        pBulkDelete = 34,
        pImportData = 35,
        pAdd = 36,
        pView = 37,
        pModify = 38,
        pDelete = 39,
        pLink = 40,
        pSetLabel = 41,
        pAssign = 42,
        pShare = 43,
        pRestrict = 44,
        pDistribute = 45,
        pEditMetadata = 46,
        pTag = 47,
        pAnnotate = 48,
        pSetfolder = 49,
        pSetType = 50,
        pSelectiveEncrypt = 51,
        pManageAuditEvents = 52,
        pUnlink = 53,
        pManageOwnedWorkflows = 54,
        pManageAllWorkflows = 55,
        pCreateWorkflows = 56,
        pModifyOwnedWorkflows = 57,
        pModifyAllWorkflows = 58,
        pDeleteOwnedWorkflows = 59,
        pDeleteAllWorkflows = 60,
        pRoute = 61,
        pChangeEncryptionSettings = 62,
        pChangePolicySettings = 63,
        pMonitorAllWorkflows = 64,
        pMonitorOwnedWorkflows = 65,
        pAddRetentionLabel = 66,
        pModifyRetentionLabel = 67,
        pDeleteRetentionLabel = 68,
        pPublishRetentionLabel = 69,
        pUnpublishRetentionLabel = 70,
        pManageArchived = 71,
        pManageScheduler = 72,
        pPutOnHold = 73,
        pResetOnHold = 74,
        pMarkAsArchived = 75,
        pMarkAsVital = 76,
        pUnMarkAsVital = 77,
        pMarkAsRecord = 78,
        pUnmarkAsRecord = 79,
        pDeleteRecord = 80,
        pReplaceDocumentVersion = 81,
        pDistributeDocumentWithoutAnnotation = 82,
        pDistributeDocumentWithoutWatermark = 83,
        pDistributeDocumentWithoutRedact = 84,
        pAddSubFolderToNonOwnedFolders = 85,
        pReassignWorkflowTasks = 86,
        pAllowDocumentActionsDuringWorkflow = 87,
        pRestrictManualDocumentPublishing = 88,
        pManageExpiryDate = 89,
        pCombineEditMetadataAndModifyPermissions = 90,
        // The MySQL adaptor's InsertEntityPrivileges names these 18 groups; they are the groups the SQL Server
        // adaptor grants each new secure entity (36-44, 53, 61, 73-79), in the same order after the first four.
        pgViewFiles = pView,
        pgAddNewFiles = pAdd,
        pgModifyFiles = pModify,
        pgDeleteFiles = pDelete,
        pgViewRecords = pLink,
        pgAddNewRecords = pSetLabel,
        pgModifyRecords = pAssign,
        pgDeleteRecords = pShare,
        pgViewDocType = pView,
        pgModifyDocType = pModify,
        pgDeletesDocType = pDelete,
        pgModifyDocPropDocType = pEditMetadata,
        pgExportDoctype = pExportData,
        pgViewHistoryDocType = pViewAuditTrail,
        pgViewDraftDocType = pView,
        pgModifyDraftDocType = pModify,
        pgDeleteDraftDocType = pDelete,
        pgCreateDraftDocType = pAdd,
        pgViewDocVirtFolderDocType = pView,
        pgViewVirtFolderDocType = pView,
        pgViewPropertiesDocVirtFolderDocType = pView,
        pgViewDraftVirtFolderDocType = pView,
        pgModifyVirtFolderDocType = pModify,
        pgCreateNewDocVirtFolderDocType = pAdd,
        pgDownloadFileDocVirtfolderDocType = pView,
        pgAnnotatePermission = pPutOnHold,
        pgViewAnnotationPermission = pMarkAsVital,
        pgModifyAnnotationPermission = pUnMarkAsVital,
        pgDeleteAnnotationPermission = pResetOnHold,
        pgVoidAnnotationPermission = pMarkAsArchived,
        pgLockPermission = pUnlink,
        pgTransferLockPermission = pRoute,
        pgSavePermission = pMarkAsRecord,
        pgEnterDataPermission = pRestrict,
        pgViewSensitiveInfoPermission = pUnmarkAsRecord,
        pMarkForDeletion = pDelete,
        pEditDeleteAddRevise = pModify,
        pAclRestrict = pRestrict,
        pAclAlter = pAssign,
        pgAddDocType = pAdd,
        pUpdateOwnerGroup = pAssign,
        pModifyAndDelete = pModify
    }
    /// <summary>
    /// Values rise from plNone at 0 to plOrganization at 70 with gaps. Each restricted level sits
    /// just below its unrestricted counterpart, for example plRestrictedOwner is 20 and plOwner is
    /// 30.
    /// </summary>
    public enum PrivilegeLevelEnum
    {
        plNone = 0,
        plShared = 10,
        plRestrictedOwner = 20,
        plOwner = 30,
        plRestrictedOwningGroup = 40,
        plOwningGroup = 50,
        plRestrictedOrganizationUnit = 54,
        plOrganizationUnit = 55,
        plRestrictedOrganization = 60,
        plOrganization = 70,
        plOrganizationUnitDMS = plOrganizationUnit,
        plOrganizationUnitRestrictedDMS = plRestrictedOrganizationUnit
    }
    public enum PublishStateEnum
    {
        UnPublished = 0,
        Published = 1
    }
    /// <summary>
    /// The same numbers mean different jobs here and in WkfJobIDEnum: 1 is jiMarkAsRecord here but
    /// jiStartWorkflow there.
    /// </summary>
    public enum RSJobIDEnum
    {
        jiNotSet = 0,
        jiMarkAsRecord = 1,
        jiInvokeSystemWorkflow = 2,
        jiInvokeCustomWorkflow = 3
    }
    public enum RecordSeriesStatusEnum
    {
        rsAwaitingAction = 0,
        rsMarkedAsRecord = 1,
        rsMarkedAsArchived = 2,
        rsMarkedAsDeleted = 3,
        rsActive = rsAwaitingAction
    }
    /// <summary>
    /// Values run without gaps from 0 to 9.
    /// </summary>
    public enum RegKeysEnum
    {
        drkMultiuserConfigFilePath = 0,
        drkWodCryptDLLKey = 1,
        drkDBTemplateFolderPath = 2,
        drkReadPacketSize = 3,
        drkAutoExtractTextOnMachine = 4,
        drkExtractTextSizeLimitOnMachine = 5,
        drkIndexFileType = 6,
        drkIndexerErrorMode = 7,
        drkRootDataFolder = 8,
        drkCommandTimeout = 9,
        drkXWTempFolder = 10,
        drkSolutionFolder = 11
    }
    public enum RelationshipTypeEnum
    {
        rtNotset = 0,
        rtSystem = 1,
        rtParentChild = 2,
        rtLinked = 3,
        rtRestrictedLinked = 4
    }
    public enum ReportTypeEnum
    {
        rtSimple = 0,
        rtMasterDetail = 1,
        rtCompound = 2
    }
    public enum ScheduleTypeEnum
    {
        stNotSet = 0,
        stOneTime = 1,
        stDaily = 2,
        stWeekly = 3,
        MonthlyByDay = 4,
        MonthlyByDOW = 5,
        stYearly = 6
    }
    public enum SearchModeEnum
    {
        sNone = 0,
        sPublished = 1,
        sArchive = 2,
        sMarkedForDeletion = 3,
        eFullPrivilege = 4
    }
    public enum SecurityPrincipalTypeEnum
    {
        NotSet = 0,
        Group = 1,
        User = 2,
        Role = 3,
        SpecialGroup = 4,
        AuditUser = 5,
        sptGroup = Group,
        sptUser = User
    }
    /// <summary>
    /// default(SessionstateEnum) is RevertToself (0), not Invalid (-1), so an uninitialised value
    /// reads as a valid state.
    /// </summary>
    public enum SessionstateEnum
    {
        Invalid = -1,
        RevertToself = 0,
        Impersonate = 1
    }
    /// <summary>
    /// default(SortOrderEnum) is dsAscending (0), not dsNotset (-1), so a field that was never
    /// assigned behaves as ascending.
    /// </summary>
    public enum SortOrderEnum
    {
        dsNotset = -1,
        dsAscending = 0,
        dsDescending = 1,
        soAscending = dsAscending,
        asAscending = dsAscending,
        OrderASC = dsAscending
    }
    public enum StampTypeEnum
    {
        stGeneral = 0,
        stSignature = 1,
        stApproved = 2,
        stRejected = 3,
        Signature = stSignature,
        RHStampType = stGeneral,
        stmGeneral = stGeneral,
        stmSignature = stSignature,
        stmApproved = stApproved,
        stmRejected = stRejected
    }
    /// <summary>
    /// Numbering starts at 2, so 0 and 1 have no name and default(StoredProceduresEnum) matches no
    /// procedure.
    /// </summary>
    public enum StoredProceduresEnum
    {
        spCheckoutDocument = 2,
        spUpdateDocVersionInfo = 3,
        spGetNewEntityTypeCode = 4,
        spCreateTable = 5,
        spGetNewEntityID = 6,
        spMapDocFields = 7,
        spMapVirtualDocTypeEntities = 8,
        spPublishDocTypeSystemRelationship = 9,
        spPublishDataEntitySystemRelationship = 10,
        spDropTable = 11,
        spDropField = 12,
        spDropIndex = 13,
        spCreateIndex = 14,
        spCreateField = 15,
        spTableExist = 16,
        spFindAndReplaceValue = 17,
        spDeleteInactiveUsers = 18,
        spInsertEntityPrivileges = 19,
        spEnableFullTextSearch = 20,
        spDisableFullTextSearch = 21,
        spFieldListView = 22,
        spUpdatePrimaryNameData = 23,
        spFindAndReplacePathseperator = 24,
        spAlterField = 25,
        spMapVirtualDraftEntities = 26,
        spUnPublishDocument = 27,
        spPublishDraft = 28,
        spCreateDraftOfDocument = 29,
        spInheritObjectLinks = 30,
        spInserttblPrivileges = spInsertEntityPrivileges
    }
    public enum TimeUnitEnum
    {
        tuMillisecond = 0,
        tuSecond = 1,
        tuMinutes = 2
    }
    /// <summary>
    /// Callout and schedule are numbered the opposite way round from JobTypeEnum: here
    /// tCalloutBased is 1 and tScheduleBased is 2, while there jtScheduleBased is 1 and
    /// jtCalloutBased is 2. A numeric cast between the two enums therefore swaps the meaning.
    /// </summary>
    public enum TriggerBaseTypeEnum
    {
        tNotset = 0,
        tCalloutBased = 1,
        tScheduleBased = 2,
        tTemporalBased = tScheduleBased
    }
    public enum UserAuthenticationModeEnum
    {
        uaApplication = 0,
        uaActiveDirectory = 1,
        uaMixed = 2
    }
    public enum UserTypeEnum
    {
        utUser = 0,
        utService = 1,
        utBasic = utUser
    }
    /// <summary>
    /// The values follow the COM variant type numbering. Array, 0x2000, is a flag bit combined with
    /// an element code, so an array of strings would be 0x2000 | 8 = 8200.
    /// </summary>
    public enum VariantType
    {
        Array = 0x2000,
        Boolean = 11,
        Byte = 17,
        Char = 18,
        Currency = 6,
        DataObject = 13,
        Date = 7,
        Decimal = 14,
        Double = 5,
        Empty = 0,
        Error = 10,
        Integer = 3,
        Long = 20,
        Null = 1,
        Object = 9,
        Short = 2,
        Single = 4,
        String = 8,
        UserDefinedType = 36,
        Variant = 12
    }
    public enum VirtualFolderAttributeEnum
    {
        vaNotset = 0,
        vaOverrideSecurityOfNewLinkedEntity = 1,
        vaNewChildFoldersInheritSecurity = 2,
        vaSubfolder = 4,
        vaDocument = 8
    }
    /// <summary>
    /// The numbering matches System.DayOfWeek, where Sunday is 0 and Saturday is 6, so a numeric
    /// cast between the two keeps the day.
    /// </summary>
    public enum WeekDayEnum
    {
        wdSunday = 0,
        wdMonday = 1,
        wdTuesday = 2,
        wdWednesday = 3,
        wdThusday = 4,
        wdFriday = 5,
        wdSaturday = 6
    }
    /// <summary>
    /// Every value is a multiple of 256, so these values leave the low byte free and can share an
    /// int with a WeekDayEnum value without overlap. wmAll, 7936, is the sum 256+512+1024+2048+4096
    /// of all the single weeks, so wmAll &amp; wmThird is nonzero.
    /// </summary>
    public enum WeekOfMonthEnum
    {
        wmNotset = 0,
        wmFirst = 256,
        wmSecond = 512,
        wmThird = 1024,
        wmForth = 2048,
        wmLast = 4096,
        wmAll = 7936
    }
    public enum WkfJobIDEnum
    {
        jiNotSet = 0,
        jiStartWorkflow = 1,
        jiEndWorkflow = 2,
        jiResumeWorkflow = 3,
        jiResumeTask = 4
    }
}
