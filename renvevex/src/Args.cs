/*
 * Defines the argument objects that implement IArguments. Callers fill one and pass it to a Load,
 * Deserialize or stored-procedure call, and the receiver picks its code path from the concrete
 * type, as COption.Load does with CLoadFromDataset. Most classes are simple get/set wrappers over
 * private fields, so their values stay at the field defaults until assigned, with strings starting
 * empty. Three classes behave differently: CLoadDefaultUserAccount is read-only and holds fixed
 * values, the DocBase setter of CLoadDocBase depends on SetDocBase, and CLoadFromIEntity derives
 * EntityTypeCode from its entity.
 */
using dmsHelper;
using System;
using System.Collections.Generic;
using System.Data;

namespace renvevex
{
    /// <summary>
    /// Carries one AccessTypeEnum value, which is default(AccessTypeEnum) until it is assigned.
    /// </summary>
    internal class CLoadAccessTypeArg : IArguments
    {

        private AccessTypeEnum meAccessType;
        public AccessTypeEnum AccessType
        {
            get
            {
                return meAccessType;
            }
            set
            {
                meAccessType = value;
            }
        }
    }
    /// <summary>
    /// Has no members, so a receiver can use only its type to choose what to do.
    /// </summary>
    internal class CLoadADODBErrorArg : IArguments
    {

    }
    /// <summary>
    /// Carries a single untyped value that the receiver must cast. It is null until set.
    /// </summary>
    internal class CLoadAttributeArgs : IArguments
    {

        /// <summary>
        /// Typed as object, so any value, including a boxed value type, is stored without
        /// conversion.
        /// </summary>
        private object mvValue;
        public object Value
        {
            get
            {
                return mvValue;
            }
            set
            {
                mvValue = value;
            }
        }
    }
    /// <summary>
    /// Bundles the attribute metadata, the edit monitor and the change log that are handed over
    /// together. None is checked, so each stays null unless the caller assigns it.
    /// </summary>
    internal class CLoadAttributeInitArgs : IArguments
    {

        private IField mobjAttribute;
        private CEditMonitor mobjEditMonitor;

        private CAttributeChangeList moChangeLog;

        public IField AttributeMetadata
        {
            get
            {
                return mobjAttribute;
            }
            set
            {
                mobjAttribute = value;
            }
        }
        public CEditMonitor EditMonitor
        {
            get
            {
                return mobjEditMonitor;
            }
            set
            {
                mobjEditMonitor = value;
            }
        }
        public CAttributeChangeList ChangeLog
        {
            get
            {
                return moChangeLog;
            }
            set
            {
                moChangeLog = value;
            }
        }
    }
    /// <summary>
    /// Carries a DataRow of metadata columns with the cache flag, object space ID and parent entity
    /// ID. Its shape matches CLoadFromDataset, plus ParentEntity, which stays 0 until set.
    /// </summary>
    internal class CLoadAttributeMetaData : IArguments
    {

        private int mlParentEntity;
        private bool mbCache;
        /// <summary>
        /// The receiver reads columns by name from this row, so the row must come from a result set
        /// that has the columns the receiver expects.
        /// </summary>
        private DataRow mcolFields;
        /// <summary>
        /// Starts as an empty string rather than null, so reading it without assigning it first
        /// gives "".
        /// </summary>
        private string msObjectSpaceID = string.Empty;
        public bool Cache
        {
            get
            {
                return mbCache;
            }
            set
            {
                mbCache = value;
            }
        }
        public string ObjectSpaceID
        {
            get
            {
                return msObjectSpaceID;
            }
            set
            {
                msObjectSpaceID = value;
            }
        }
        public DataRow Fields
        {
            get
            {
                return mcolFields;
            }
            set
            {
                mcolFields = value;
            }

        }
        public int ParentEntity
        {
            get
            {
                return mlParentEntity;
            }
            set
            {
                mlParentEntity = value;
            }
        }
    }

    /// <summary>
    /// Carries the CFile object passed under the name MovedFile. It stays null until set.
    /// </summary>
    internal class CLoadChangedFileStoreArg : IArguments
    {

        private CFile moMovedFile;
        public CFile MovedFile
        {
            get
            {
                return moMovedFile;
            }
            set
            {
                moMovedFile = value;
            }
        }
    }
    /// <summary>
    /// Carries a new password as plain text. It starts as an empty string, not null.
    /// </summary>
    internal class CLoadPasswordChangeArg : IArguments
    {

        private string msNewPassword = string.Empty;

        public string NewPassword
        {
            get
            {
                return msNewPassword;
            }
            set
            {
                msNewPassword = value;
            }
        }
    }
    /// <summary>
    /// Carries the CEntity whose schema is to be loaded. It stays null until set.
    /// </summary>
    internal class CLoadEntitySchema : IArguments
    {

        private CEntity mobjEntity;
        public CEntity Entity
        {
            get
            {
                return mobjEntity;
            }
            set
            {
                mobjEntity = value;
            }
        }
    }
    /// <summary>
    /// Carries a DataRow together with the persist context, the privilege and attribute caches, a
    /// cache flag and an object space ID. None is checked or copied, so the receiver works on the
    /// caller's own cache instances.
    /// </summary>
    internal class CLoadDBEntitySchema : IArguments
    {

        private IPersistContext moPersistCtx;
        private DataRow mcolFields;
        private bool mbCache;
        private CPrivilegeCache moPrivilegeCache;
        private CAttributeCache moAttributeCache;
        private string msObjectSpaceID = string.Empty;
        public DataRow Fields
        {
            get
            {
                return mcolFields;
            }
            set
            {
                mcolFields = value;
            }
        }
        public bool Cache
        {
            get
            {
                return mbCache;
            }
            set
            {
                mbCache = value;
            }
        }
        public string ObjectSpaceID
        {
            get
            {
                return msObjectSpaceID;
            }
            set
            {
                msObjectSpaceID = value;
            }
        }
        public CPrivilegeCache PrivilegeCache
        {
            get
            {
                return moPrivilegeCache;
            }
            set
            {
                moPrivilegeCache = value;
            }
        }
        public IPersistContext PersistContext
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
        public CAttributeCache AttributeCache
        {
            get
            {
                return moAttributeCache;
            }
            set
            {
                moAttributeCache = value;
            }
        }
    }

    /// <summary>
    /// Describes a fixed account. Every property is get-only and is filled only by the field
    /// initializers and the constructor, so every instance reports the same values, and callers
    /// cannot change them.
    /// </summary>
    internal class CLoadDefaultUserAccount : IArguments
    {

        private int mlUserID;

        private string msUserName = string.Empty;

        private string msUserFullName = string.Empty;

        private string msEmailAddress = string.Empty;

        private string msPassword = string.Empty;

        private bool mbLocked;

        private bool mbIsSystemDefined;

        private bool mbCannotChangePassword;

        private int mlMaxPasswordAge;

        /// <summary>
        /// FromOADate(0) gives the OLE Automation zero date instead of DateTime.MinValue.
        /// </summary>
        private DateTime mtPasswordLastModified = System.DateTime.FromOADate(0);

        /// <summary>
        /// Stays 0, and the other counters and flags without an initializer stay 0 or false.
        /// </summary>
        private int miFailedLogonAttempts;

        private int miPrimaryGroupID;

        private string msPrimaryGroupName = string.Empty;

        private bool mbMustChangePassword;

        private bool mbPasswordExpires;

        private bool mbIsInSuperAdminRole;

        private AccessTypeEnum meAccessType;
        public int UserID
        {
            get
            {
                return mlUserID;
            }
        }
        public string UserName
        {
            get
            {
                return msUserName;
            }
        }
        public string UserFullName
        {
            get
            {
                return msUserFullName;
            }
        }
        public string EmailAddress
        {
            get
            {
                return msEmailAddress;
            }
        }
        public string Password
        {
            get
            {
                return msPassword;
            }
        }
        public bool Locked
        {
            get
            {
                return mbLocked;
            }
        }
        public bool IsSystemDefined
        {
            get
            {
                return mbIsSystemDefined;
            }
        }
        public int MaxPasswordAge
        {
            get
            {
                return mlMaxPasswordAge;
            }
        }
        public DateTime PasswordLastModified
        {
            get
            {
                return mtPasswordLastModified;
            }
        }

        public int FailedLogonAttempts
        {
            get
            {
                return miFailedLogonAttempts;
            }
        }
        public int PrimaryGroupID
        {
            get
            {
                return miPrimaryGroupID;
            }
        }
        public string PrimaryGroupName
        {
            get
            {
                return msPrimaryGroupName;
            }
        }
        public bool MustChangePassword
        {
            get
            {
                return mbMustChangePassword;
            }
        }
        public bool CannotChangePassword
        {
            get
            {
                return mbCannotChangePassword;
            }
        }
        public bool PasswordExpires
        {
            get
            {
                return mbPasswordExpires;
            }
        }
        public bool IsInSuperAdminRole
        {
            get
            {
                return mbIsInSuperAdminRole;
            }
        }
        public AccessTypeEnum AccessType
        {
            get
            {
                return meAccessType;
            }
        }
        /// <summary>
        /// Sets user ID 1, primary group ID 1, system-defined, super-admin role and full access.
        /// User name, full name, email, password and group name stay empty.
        /// </summary>
        public CLoadDefaultUserAccount()
        {
            mlUserID = 1;
            mbIsSystemDefined = true;
            miPrimaryGroupID = 1;
            mbIsInSuperAdminRole = true;
            meAccessType = AccessTypeEnum.atFullAccess;
        }
    }
    /// <summary>
    /// Carries a DML type code as an integer, an access-check string, a parameter collection and a
    /// ConditionExpression. DMLType is 0 and the references are null until set.
    /// </summary>
    internal class CLoadDMLArg : IArguments
    {

        private int mlDMLType;

        private string msAccessCheck = string.Empty;

        private CParameters mcolParameters;

        private ConditionExpression moCriteria;
        public int DMLType
        {
            get
            {
                return mlDMLType;
            }
            set
            {
                mlDMLType = value;
            }
        }
        public string AccessCheck
        {
            get
            {
                return msAccessCheck;
            }
            set
            {
                msAccessCheck = value;
            }
        }
        public CParameters Parameters
        {
            get
            {
                return mcolParameters;
            }
            set
            {
                mcolParameters = value;
            }
        }
        public ConditionExpression Criteria
        {
            get
            {
                return moCriteria;
            }
            set
            {
                moCriteria = value;
            }
        }
    }
    /// <summary>
    /// Carries a CDocObject that can be set only after SetDocBase is true.
    /// </summary>
    internal class CLoadDocBase : IArguments
    {

        private CDocObject mobjDocBase;
        private bool mbSetDocBase;
        public CDocObject DocBase
        {
            get
            {
                return mobjDocBase;
            }
            set
            {
                // An assignment made while SetDocBase is false is dropped silently. For example,
                // assigning DocBase first and then setting SetDocBase to true leaves DocBase null,
                // so SetDocBase must be set first.
                if (mbSetDocBase)
                    mobjDocBase = value;
            }
        }
        public bool SetDocBase
        {
            get
            {
                return mbSetDocBase;
            }
            set
            {
                mbSetDocBase = value;
            }
        }
    }
    /// <summary>
    /// Carries the CEntity holding document-type metadata. It stays null until set.
    /// </summary>
    internal class CLoadDocTypeMetadata : IArguments
    {

        private CEntity moDocTypeMetadata;
        public CEntity DocTypeMetadata
        {
            get
            {
                return moDocTypeMetadata;
            }
            set
            {
                moDocTypeMetadata = value;
            }
        }
    }

    /// <summary>
    /// Carries the source and target entity IDs and type codes for a copy. All four stay 0 until
    /// set, and nothing checks that they form a valid pair.
    /// </summary>
    internal class CLoadInhertitObjectInfo : IArguments
    {

        private int miCopyToEntityID;

        private int miCopyFromEntityID;

        private int miCopyToEntityTypecode;

        private int miCopyFromEntityTypecode;
        public int CopyToEntityID
        {
            get
            {
                return miCopyToEntityID;
            }
            set
            {
                miCopyToEntityID = value;
            }
        }
        public int CopyFromEntityID
        {
            get
            {
                return miCopyFromEntityID;
            }
            set
            {
                miCopyFromEntityID = value;
            }
        }
        public int CopyToEntityTypecode
        {
            get
            {
                return miCopyToEntityTypecode;
            }
            set
            {
                miCopyToEntityTypecode = value;
            }
        }
        public int CopyFromEntityTypecode
        {
            get
            {
                return miCopyFromEntityTypecode;
            }
            set
            {
                miCopyFromEntityTypecode = value;
            }
        }
    }
    /// <summary>
    /// Carries an entity's ID and type code, the names of its normal, draft and archive type codes,
    /// its schema and collection names, flags for published, secure and audited, and an integer
    /// link mask.
    /// </summary>
    internal class CLoadEntityInfo : IArguments
    {

        private int mlEntityID;

        private int mlEntityTypeCode;

        private string msEntityTypeCodeName = string.Empty;
        private string msDraftEntityTypeCodeName = string.Empty;
        private string msArchiveEntityTypeCodeName = string.Empty;
        private string msSchemaName = string.Empty;
        private string msCollectionName = string.Empty;
        private bool mbFieldAlreadyPublished;
        private bool mbIsSecure;
        private bool mbIsAudited;

        /// <summary>
        /// Kept as a plain integer. This class neither reads nor checks its bits.
        /// </summary>
        private int miAssociatedEntityLinkMask;
        public int EntityID
        {
            get
            {
                return mlEntityID;
            }
            set
            {
                mlEntityID = value;
            }
        }
        public int EntityTypeCode
        {
            get
            {
                return mlEntityTypeCode;
            }
            set
            {
                mlEntityTypeCode = value;
            }
        }
        public string DraftEntityTypeCodeName
        {
            get
            {
                return msDraftEntityTypeCodeName;
            }
            set
            {
                msDraftEntityTypeCodeName = value;
            }
        }
        public string ArchiveEntityTypeCodeName
        {
            get
            {
                return msArchiveEntityTypeCodeName;
            }
            set
            {
                msArchiveEntityTypeCodeName = value;
            }
        }
        public string EntityTypeCodeName
        {
            get
            {
                return msEntityTypeCodeName;
            }
            set
            {
                msEntityTypeCodeName = value;
            }
        }
        public string SchemaName
        {
            get
            {
                return msSchemaName;
            }
            set
            {
                msSchemaName = value;
            }
        }
        public bool FieldAlreadyPublished
        {
            get
            {
                return mbFieldAlreadyPublished;
            }
            set
            {
                mbFieldAlreadyPublished = value;
            }
        }

        public string CollectionName
        {
            get
            {
                return msCollectionName;
            }
            set
            {
                msCollectionName = value;
            }
        }
        public bool IsSecure
        {
            get
            {
                return mbIsSecure;
            }
            set
            {
                mbIsSecure = value;
            }
        }
        public bool IsAudited
        {
            get
            {
                return mbIsAudited;
            }
            set
            {
                mbIsAudited = value;
            }
        }

        public int AssociatedEntityLinkMask
        {
            get
            {
                return miAssociatedEntityLinkMask;
            }
            set
            {
                miAssociatedEntityLinkMask = value;
            }
        }
        /// <summary>
        /// Sets FieldAlreadyPublished to false, which is already the default for a bool field, so
        /// every property starts at false, 0 or an empty string.
        /// </summary>
        public CLoadEntityInfo()
        {
            mbFieldAlreadyPublished = false;
        }
    }
    /// <summary>
    /// Carries an untyped data array, an index, an OrderedDictionary of column names, a cache flag
    /// and an object space ID. Nothing here checks that Index fits DataArray or that ColumnNames
    /// matches it.
    /// </summary>
    internal class CLoadFromArray : IArguments
    {

        private int miIndex;

        private object mvDataArray;

        /// <summary>
        /// An OrderedDictionary keeps its insertion order and also allows lookup by key, so entries
        /// can be reached by position or by name.
        /// </summary>
        private System.Collections.Specialized.OrderedDictionary mcolColumnNames;

        private bool mbCache;

        private string msObjectSpaceID = string.Empty;
        public int Index
        {
            get
            {
                return miIndex;
            }
            set
            {
                miIndex = value;
            }
        }
        public object DataArray
        {
            get
            {
                return mvDataArray;
            }
            set
            {
                mvDataArray = value;
            }
        }
        public System.Collections.Specialized.OrderedDictionary ColumnNames
        {
            get
            {
                return mcolColumnNames;
            }
            set
            {
                mcolColumnNames = value;
            }
        }
        public bool Cache
        {
            get
            {
                return mbCache;
            }
            set
            {
                mbCache = value;
            }
        }
        public string ObjectSpaceID
        {
            get
            {
                return msObjectSpaceID;
            }
            set
            {
                msObjectSpaceID = value;
            }
        }
    }
    /// <summary>
    /// The argument COption.Load accepts. Fields supplies the row columns, Cache is copied into the
    /// option's cache flag, and ObjectSpaceID is copied as well. COption.Load does not read
    /// PersistContext.
    /// </summary>
    internal class CLoadFromDataset : IArguments
    {

        private IPersistContext moPersistCtx;
        /// <summary>
        /// The row must hold every column the receiver reads by name. COption.Load, for example,
        /// needs ListDataID, FieldListID, FieldListIDName, ListLabel and ListValue, and it calls
        /// ToString on FieldListIDName and ListLabel itself.
        /// </summary>
        private DataRow mcolFields;
        private bool mbCache;
        private string msObjectSpaceID = string.Empty;
        public DataRow Fields
        {
            get
            {
                return mcolFields;
            }
            set
            {
                mcolFields = value;
            }
        }
        public bool Cache
        {
            get
            {
                return mbCache;
            }
            set
            {
                mbCache = value;
            }
        }
        public string ObjectSpaceID
        {
            get
            {
                return msObjectSpaceID;
            }
            set
            {
                msObjectSpaceID = value;
            }
        }
        public IPersistContext PersistContext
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
    }
    /// <summary>
    /// Carries a CDocument reference under the name DocumentPointer. It stays null until set.
    /// </summary>
    internal class CLoadFromDocPointer : IArguments
    {

        private CDocument moDocumentPointer;
        public CDocument DocumentPointer
        {
            get
            {
                return moDocumentPointer;
            }
            set
            {
                moDocumentPointer = value;
            }
        }
    }
    /// <summary>
    /// Carries a document ID, its major and minor version, its DocumentStateEnum state and a
    /// lock-holder ID. All stay at their zero defaults until assigned.
    /// </summary>
    internal class CLoadFromDocumentObj : IArguments
    {

        private int miMajorVersion;

        private int miMinorVersion;

        private int miDocumentID;

        private DocumentStateEnum moDocState;

        private int miLockHolderId;
        public int MajorVersion
        {
            get
            {
                return miMajorVersion;
            }
            set
            {
                miMajorVersion = value;
            }
        }
        public int MinorVersion
        {
            get
            {
                return miMinorVersion;
            }
            set
            {
                miMinorVersion = value;
            }
        }
        public int DocumentID
        {
            get
            {
                return miDocumentID;
            }
            set
            {
                miDocumentID = value;
            }
        }
        public DocumentStateEnum DocState
        {
            get
            {
                return moDocState;
            }
            set
            {
                moDocState = value;
            }
        }
        public int LockHolderId
        {
            get
            {
                return miLockHolderId;
            }
            set
            {
                miLockHolderId = value;
            }
        }
    }
    /// <summary>
    /// Carries any IEntity. ListOptionOf in COption fills one of these to build a proxy from a
    /// bound field object.
    /// </summary>
    internal class CLoadFromIEntity : IArguments
    {

        private IEntity mobjEntity;
        public IEntity Entity
        {
            get
            {
                return mobjEntity;
            }
            set
            {
                mobjEntity = value;
            }
        }
        /// <summary>
        /// Reads the type code from Entity on every access instead of storing it, so it follows any
        /// later change to Entity and throws NullReferenceException while Entity is null.
        /// </summary>
        public int EntityTypeCode
        {
            get
            {
                return mobjEntity.EntityTypeCode;
            }
        }
    }
    
    /// <summary>
    /// Carries an ISecurityPrincipal. It stays null until set.
    /// </summary>
    internal class CLoadFromSecurityPrincipalObj : IArguments
    {

        private ISecurityPrincipal mobjPrincipal;
        public ISecurityPrincipal SecurityPrincipal
        {
            get
            {
                return mobjPrincipal;
            }
            set
            {
                mobjPrincipal = value;
            }
        }
    }

}
