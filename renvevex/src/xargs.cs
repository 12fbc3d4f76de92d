/*
 * Argument objects passed through dmsHelper.IArguments to load, deserialize and change calls. Each
 * class carries only the values one operation needs, and the classes with no fields carry nothing
 * but their type. Almost every member is a plain field-backed property whose default is 0, false,
 * an empty string or DateTime.FromOADate(0.0). The exceptions are CLoadNewFile and
 * CLoadTicketArgs, whose constructors stamp current times, and CLoadSessionArgs, whose UserAccount
 * getter builds and caches a default account on first read.
 */
using System;
using System.Data;
using System.IO;
using dmsHelper;


namespace renvevex
{
#pragma warning disable CA1060
    /// <summary>
    /// Pairs a DataRow of field values with the persistence context to use and an edit mask held as
    /// a bare int; nothing here validates or interprets the mask, and all three are null or 0 until
    /// set.
    /// </summary>
    internal class CLoadFromReplica : dmsHelper.IArguments
    {
        private dmsHelper.IPersistContext moPersistCtx;
        private DataRow mcolFields;
        private int mlEditMask;

        public DataRow Fields
        {
            set => mcolFields = value; get => mcolFields; 
        }
        public dmsHelper.IPersistContext PersistContext
        {
            set => moPersistCtx = value; get => moPersistCtx; 
        }
        public int EditMask
        {
            set => mlEditMask = value; get => mlEditMask; 
        }
    }
    /// <summary>
    /// Names a full-text catalog by database, catalog, table and column; every part starts as an
    /// empty string, never null, so readers get empty text when a part was not assigned.
    /// </summary>
    internal class CLoadFTSCatalogInfo : dmsHelper.IArguments
    {
        private string msDBName = string.Empty;
        private string msCatalogName = string.Empty;
        private string msTableName = string.Empty;
        private string msColumnName = string.Empty;

        public string DBName 
        { 
            get => msDBName;
            set => msDBName = value;
        }

        public string CatalogName 
        {
            get => msCatalogName;
            set => msCatalogName = value;
        }

        public string TableName 
        { 
            get => msTableName;
            set => msTableName = value; 
        }

        public string ColumnName 
        { 
            get => msColumnName; 
            set => msColumnName = value; 
        }
    }
    internal class CLoadIDArg : dmsHelper.IArguments
    {
        private string msID = string.Empty;

        public string ID
        {
            get => msID;
            set => msID = value;
        }
    }
    internal class CLoadImpersonateArgs : dmsHelper.IArguments
    {
        /// <summary>
        /// Stays null until set; unlike CLoadSessionArgs.UserAccount, nothing here builds a default
        /// account.
        /// </summary>
        private CUserAccount moImpersonateUser;

        public CUserAccount ImpersonateUser
        {
            set => moImpersonateUser = value; get => moImpersonateUser; 
        }
    }
    /// <summary>
    /// Has no fields, so the argument's type alone is all it passes; the same holds for the other
    /// empty argument classes below.
    /// </summary>
    internal class CLoadInvalidSessionArg : dmsHelper.IArguments
    {
    }
    internal class CLoadLockDocArgs : dmsHelper.IArguments
    {
        private int miDocId;
        private int miPrincipalID;
        /// <summary>
        /// DateTime.FromOADate(0.0) is the OLE Automation zero point, which differs from
        /// DateTime.MinValue, so code testing for an unset lock time must compare against this
        /// value.
        /// </summary>
        private DateTime mtLockedOn = DateTime.FromOADate(0.0);
        private string msDocStateLabel = string.Empty;

        public CLoadLockDocArgs()
        {
            // Assigns the value the field already holds by default, so a new argument names
            // document 0 until DocumentID is set.
            miDocId = 0;
        }
        public string DocStateLabel
        {
            set => msDocStateLabel = value;
            get => msDocStateLabel;
        }
        public DateTime LockedOn
        {
            set => mtLockedOn = value;
            get => mtLockedOn;
        }
        public int DocumentID
        {
            set => miDocId = value; get => miDocId; 
        }

        public int PrincipalID
        {
            set => miPrincipalID = value;
            get => miPrincipalID;
        }
    }
    internal class CLoadMapDocFieldArg : dmsHelper.IArguments
    {
    }
    internal class CLoadMarkAsRecordArgs : dmsHelper.IArguments
    {
        /// <summary>
        /// State is a plain int here, while CLoadDocStateArgs carries a DocumentStateEnum; the
        /// label travels beside it as free text with no check that the two match.
        /// </summary>
        private int meState;
        private string msStateLabel = string.Empty;

        public int State 
        {
            get => meState;
            set => meState = value; 
        }

        public string StateLabel
        {
            get => msStateLabel;
            set => msStateLabel = value;
        }
    }
    internal class CLoadMarkAsVitalArgs : dmsHelper.IArguments
    {
    }
    internal class CLoadNewFile : dmsHelper.IArguments
    {
        private CDirectory mobjDirectory;
        private CEncryption mobjEncryptionCertificate;
        private string msFileName = string.Empty;
        private string msSourceFile = string.Empty;
        private bool mbIsFileUploaded;

        private CFileStore mobjFileStore;
        /// <summary>
        /// FileSize is an int, so the size it can hold ends at int.MaxValue bytes.
        /// </summary>
        private int mlFilesize;

        private DateTime mtFileCreatedDate = DateTime.FromOADate(0.0);
        private DateTime mtFileModifiedDate = DateTime.FromOADate(0.0);

        private string msCheckSum = string.Empty;

        public CLoadNewFile()
        {
            // Replaces the OA-zero initializers with modDateTime.UTCNow(), so a new argument is
            // dated at construction unless the setters overwrite the stamps. The two separate
            // calls mean the created and modified stamps need not be identical.
            mtFileCreatedDate = modDateTime.UTCNow();
            mtFileModifiedDate = modDateTime.UTCNow();
        }

        public CDirectory Directory
        {
            set => mobjDirectory = value; get => mobjDirectory; 
        }
        public CEncryption EncryptionCertificate
        {
            set => mobjEncryptionCertificate = value; get => mobjEncryptionCertificate; 
        }
        public string FileName
        {
            set => msFileName = value; get => msFileName; 
        }
        public string SourceFile
        {
            set => msSourceFile = value; get => msSourceFile; 
        }
        public bool IsFileUploaded 
        {
            get => mbIsFileUploaded;
            set => mbIsFileUploaded = value; 
        }
        public CFileStore FileStore
        {
            get => mobjFileStore;
            set => mobjFileStore = value;
        }
        public int FileSize 
        {
            get => mlFilesize;
            set => mlFilesize = value;
        }
        public DateTime FileCreatedDate
        {
            get => mtFileCreatedDate;
            set => mtFileCreatedDate = value; 
        }
        public DateTime FileModifiedDate 
        { 
            get=>mtFileModifiedDate;
            set => mtFileModifiedDate = value; 
        }
        public string CheckSum 
        { 
            get=>msCheckSum;
            set => msCheckSum = value; 
        }
    }
    /// <summary>
    /// Load info on the object required
    /// </summary>
    internal class CLoadObjectInfo : dmsHelper.IArguments
    {
        /// <summary>
        /// Identifies an entity by type code and ID, each with a parallel name string, plus a major
        /// and minor version pair; the numbers default to 0 and the names to empty strings.
        /// </summary>
        private int miEntityTypeCode;
        private string msEntityTypeCodeName = string.Empty;
        private int miEntityID;
        private string msEntityIDName = string.Empty;
        private int miMajorVersion;
        private int miMinorVersion;
        /// <summary>
        /// A bare flag; nothing in this class links it to MajorVersion or MinorVersion.
        /// </summary>
        private bool mbRetailCurrentVersion;

        public bool RetailCurrentVersion
        {
            get => mbRetailCurrentVersion;
            set => mbRetailCurrentVersion = value;
        }
        public int EntityTypeCode
        {
            get => miEntityTypeCode;
            set => miEntityTypeCode = value;
        }
        public string EntityTypeCodeName
        {
            get => msEntityTypeCodeName;
            set => msEntityTypeCodeName = value;
        }
        
        public int EntityID
        {
            get => miEntityID;
            set => miEntityID = value;
        }
        public string EntityIDName
        {
            get => msEntityIDName;
            set => msEntityIDName = value;
        }
        public int MajorVersion 
        { 
            get => miMajorVersion;
            set => miMajorVersion = value; 
        }
        public int MinorVersion 
        { 
            get => miMinorVersion;
            set => miMinorVersion = value; 
        }
    }
    internal class CLoadPublishArgs : dmsHelper.IArguments
    {
        private bool mbIsPublished;
        public bool IsPublished 
        { 
            get => mbIsPublished;
            set => mbIsPublished = value; 
        }
    }
    internal class CLoadPutOnHoldArgs : dmsHelper.IArguments
    {
    }
    internal class CLoadReactivateArgs : dmsHelper.IArguments
    {
    }
    internal class CLoadReleaseOnHoldArgs : dmsHelper.IArguments
    {
    }
    internal class CLoadRestoreItemArgs : dmsHelper.IArguments
    {
        /// <summary>
        /// Same shape as CLoadMarkAsRecordArgs: an int state with a free-text label beside it.
        /// </summary>
        private int miState;
        private string msStateLabel = string.Empty;

        public int State
        {
            set => miState = value;
            get => miState;
        }    

        public string StateLabel
        {
            get => msStateLabel;
            set => msStateLabel = value;
        }
    }
    #pragma warning disable CA1060
    internal class CLoadPrincipalByAttribute : dmsHelper.IArguments
    {
        /// <summary>
        /// ID, Name and PrincipalType are always present, defaulting to 0, an empty string and the
        /// enum's default value. Nothing here marks which of them the lookup should use.
        /// </summary>
        private int miID;
        private string msName = string.Empty;
        private SecurityPrincipalTypeEnum mePrincipalType;

        public int ID
        {
            set => miID = value;
            get => miID;
        }

        public string Name
        {
            set => msName = value;
            get => msName;
        }

        public SecurityPrincipalTypeEnum PrincipalType
        {
            set => mePrincipalType = value;
            get => mePrincipalType;
        }
    }
    internal class CLoadSessionArgs : dmsHelper.IArguments
    {
        private CAppSettings moAppSettings;
        private CTicket moTicket;
        private CUserAccount moUserAccount;

        public CAppSettings AppSettings
        {
            set => moAppSettings = value; get => moAppSettings; 
        }
        public CTicket Ticket
        {
            set => moTicket = value; get => moTicket; 
        }
        public CUserAccount UserAccount
        {
            set => moUserAccount = value;
            // Lazily builds a default account on the first read while none is set. A new
            // CUserAccount deserializes itself from a CLoadDefaultUserAccount argument and is
            // cached in moUserAccount, so later reads return the same object. Assigning null
            // clears the cache, and the next read builds a fresh default.
            get
            {
                CLoadDefaultUserAccount loLoadArg = null;
                if (moUserAccount == null)
                {
                    loLoadArg = new CLoadDefaultUserAccount();
                    moUserAccount = new CUserAccount();
                    ((dmsHelper.ISerializable)moUserAccount).Deserialize(loLoadArg);
                    loLoadArg = null;
                }

                return moUserAccount;
            }
        }
    }
    internal class CLoadSessionStateArgs : dmsHelper.IArguments
    {
        /// <summary>
        /// Starts at SessionstateEnum.Invalid, so an argument nobody fills reports an invalid
        /// session state.
        /// </summary>
        private SessionstateEnum mlSessionState = SessionstateEnum.Invalid;

        public SessionstateEnum SessionState
        {
            set => mlSessionState = value; get => mlSessionState; 
        }
    }
    internal class CLoadTicketArgs : dmsHelper.IArguments
    {
        private string msTicketID = string.Empty;
        private string msServiceTicket = string.Empty;
        private int miTicketValidity;
        private DateTime mtTicketIssuedOn = DateTime.FromOADate(0.0);
        private DateTime mtTicketRenewedOn = DateTime.FromOADate(0.0);
        private AccessTypeEnum meAccessType;
        private int miPollingInterval;

        public CLoadTicketArgs()
        {
            // A new ticket gets full access, validity 0, a polling interval of 5 and an issue time
            // from System.DateTime.Now, which is local time. TicketRenewedOn keeps the OA zero
            // date until set. The TicketID assignment repeats the field initializer.
            msTicketID = string.Empty;
            miTicketValidity = 0;
            meAccessType = AccessTypeEnum.atFullAccess;
            mtTicketIssuedOn = System.DateTime.Now;
            miPollingInterval = 5;
        }

        public string TicketID
        {
            set => msTicketID = value;
            get => msTicketID;
        }

        public int TicketValidity
        {
            set => miTicketValidity = value;
            get => miTicketValidity;
        }

        public DateTime TicketIssuedOn
        {
            set => mtTicketIssuedOn = value;
            get => mtTicketIssuedOn;
        }

        public DateTime TicketRenewedOn
        {
            set => mtTicketRenewedOn = value; get => mtTicketRenewedOn;
        }

        public AccessTypeEnum AccessType
        {
            set => meAccessType = value;
            get => meAccessType;
        }

        public string ServiceTicket
        {
            set => msServiceTicket = value;
            get => msServiceTicket;
        }

        public int PollingInterval
        {
            set => miPollingInterval = value;
            get => miPollingInterval;
        }
    }
    internal class CLoadUnmarkAsVitalArgs : dmsHelper.IArguments
    {
    }
    internal class CLoadUpdateDisposalPolicyObj : dmsHelper.IArguments
    {
        private int miTriggerID;
        /// <summary>
        /// TriggerType is a plain int while the policy type is a DisposalTypeEnum; nothing here
        /// ties one to the other.
        /// </summary>
        private int miTriggerType;
        private DisposalTypeEnum meDisposalPolicyType;
        private int miJobMetadataID;

        public int TriggerID 
        { 
            get => miTriggerID;
            set => miTriggerID = value; 
        }
        public int TriggerType 
        { 
            get => miTriggerType;
            set => miTriggerType = value; 
        }
        public int JobMetadataID 
        { 
            get => miJobMetadataID;
            set => miJobMetadataID = value; 
        }

        public DisposalTypeEnum DisposalPolicyType 
        { 
            get => meDisposalPolicyType;
            set => meDisposalPolicyType = value; 
        }
    }
    internal class CLoadUserAccountStatusArg : dmsHelper.IArguments
    {
        private bool mbLock;

        public bool Locked
        {
            get => mbLock;
            set => mbLock = value;
        }
    }
    internal class CLoadUserAddressArg : dmsHelper.IArguments
    {
        private int mlUserID;
        private int mlAddressNumber;

        public int UserID
        {
            get => mlUserID;
            set => mlUserID = value;
        }
        public int AddressNumber
        {
            set => mlAddressNumber = value; get => mlAddressNumber; 
        }
    }
    internal class CLoadUserLogonAttemptsArg : dmsHelper.IArguments
    {
        private int mlLogonAttempt;

        public int LogonAttempt
        {
            get => mlLogonAttempt;
            set => mlLogonAttempt = value;
        }
    }
    internal class CLoadVersionLimitChange : dmsHelper.IArguments
    {
        private int mlVersionLimit;

        public int VersionLimit
        {
            get => mlVersionLimit;
            set => mlVersionLimit = value;
        }
    }
    /// <summary>
    /// CLookupValue.Deserialize accepts this argument to bind a lookup value to a view column
    /// instead of to attribute metadata, reading the column's Position, Alias and ColumnID.
    /// </summary>
    internal class CLoadViewColumnArgs : dmsHelper.IArguments
    {
        private CColumn moColumn;

        public CColumn Column
        {
            get => moColumn;
            set => moColumn = value;
        }
    }
    internal class CLoadViewColumns : dmsHelper.IArguments
    {
        private CViewColumns mcolViewColumns;

        public CViewColumns ViewColumns
        {
            set => mcolViewColumns = value; get => mcolViewColumns; 
        }
    }
}
#pragma warning restore CA1060
