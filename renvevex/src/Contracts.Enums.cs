/*
 * The enumerations of the contracts that sort before FileStoreTypeEnum (Contracts.cs holds the rest).
 * The code spells several members more than one way; the spellings of one meaning share one value.
 */
namespace renvevex
{
    /// <summary>The access a login asks for (numbered as the DMS service's EnumUserAccessMode).</summary>
    public enum AccessModeEnum
    {
        amNone = 0,
        amFullAccess = 1,
        amViewOnly = 2
    }

    public enum AceTypeEnum
    {
        atNotset = -1,
        atACL = 0, AccessAllowed = atACL, atShare = atACL,
        atRestrict = 1,
        atAssign = 2,
        atSetSecurityLabel = 5
    }

    public enum AnnotationTypeEnum
    {
        atUndefined = 0,
        atStamp = 1,
        atText = 2,
        atNotes = 3,
        atHighlight = 4,
        atLine = 5,
        atRectangle = 6,
        atEllipse = 7,
        atRedact = 8,
        atBookmark = 9,
        atWaterMark = 10
    }

    /// <summary>The application a session was opened from (tblLogonSession.AppType).</summary>
    public enum AppTypeEnum
    {
        atLibDMS = 0,
        atDmsAddOn = 1,
        DRS = 2
    }

    public enum AssemblyTypeEnum
    {
        atNetAssembly = 0,
        atComAssembly = 1
    }

    public enum AssociatedEntityLinkMaskEnum
    {
        lmNone = 0,
        lmAssociatedDocument = 1,
        DataEntityDocLink = 2
    }

    /// <summary>Audit event codes (tblAuditEvent).</summary>
    public enum AuditEventEnum
    {
        aeNone = 0,
        aeChangePasswordPolicySettingsSuccess = 1,
        aeChangePolicySettingsFailed = 2,
        aeChangeSecurityPolicySettingsSuccess = 3,
        db_changesettings = 4,
        db_putonhold = 5,
        db_resetonhold = 6,
        document_addtofolder = 7,
        document_addtorecordseries = 8,
        document_apply_signature = 9,
        document_apply_stamp = 10,
        document_approval_request = 11,
        document_approval_response = 12,
        document_approved = 13,
        document_archive = 14,
        document_delete_record = 15,
        document_deletefromarchive = 16,
        document_deletefromrecordseries = 17,
        document_expired = 18,
        document_markasrecord = 19,
        document_markasvital = 20,
        document_markedfordeletion = 5152,
        document_modifyannotation = 22,
        document_publish = 23,
        document_putonhold = 24,
        document_rejected = 25,
        document_removefromfolder = 26,
        document_resetonhold = 27,
        document_review_acknowledge = 28,
        document_review_request = 29,
        document_review_response = 30,
        document_route = 31,
        document_setarchivedate = 32,
        document_setexpirydate = 5151,
        document_signature_request = 34,
        document_tag = 35,
        document_undelete = 5153,
        document_unmarkasrecord = 37,
        document_unmarkasvital = 38,
        document_untag = 39,
        query_assign = 40,
        query_restrict = 41,
        query_setsecuritylabel = 42,
        query_share = 43,
        recordseries_add = 44,
        recordseries_approval_request = 45,
        recordseries_approval_response = 46,
        recordseries_approved = 47,
        recordseries_delete = 48,
        recordseries_modify = 49,
        recordseries_rejected = 50,
        recordseries_review_acknowledge = 51,
        recordseries_review_request = 52,
        recordseries_review_response = 53,
        recordseries_route = 54,
        report_assign = 55,
        report_restrict = 56,
        report_setsecuritylabel = 57,
        report_share = 58,
        repository_modifydbconnector = 59,
        retentionlabel_add = 60,
        retentionlabel_delete = 61,
        retentionlabel_modify = 62,
        retentionlabel_publish = 63,
        retentionlabel_unpublish = 64
    }

    public enum AutoCreateDirectoryTypeMaskEnum
    {
        stNotSet = 0
    }

    public enum AutoGenerateEnum
    {
        AutoGenerateNone = 0,
        AutoGenerateRandom = 1
    }

    public enum CheckInAsEnum
    {
        chinAsCurrent = 0,
        chinAsNewVersion = 1
    }

    public enum CoreEntityTypeCodeEnum
    {
    }

    public enum CreateFieldAttributeEnum
    {
        aNone = 0,
        aPrimaryKey = 2
    }

    /// <summary>Which columns a query returns.</summary>
    public enum ColumnSetEnum
    {
        csDefault = 0,
        csAll = csDefault, csAllColumns = csAll,
        csAllAttribute = csAll,
        csCompact = 3,
        csIdentity = 4,
        csCount = 5,
        csCustom = 6,
        csUnique = 7,
        csView = 8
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

    public enum DBAttributeMaskEnum
    {
        amNone = 0
    }

    public enum DBAuthenticationModeEnum
    {
        auNone = 0,
        auStandard = 1,
        auOS = 2
    }

    /// <summary>Data type of a field (tblAttributeMetadata.FieldDataType).</summary>
    public enum DBFieldTypeEnum
    {
        ftUnknown = 0,
        ftSmallText = 1, ftString = ftSmallText, dftText = ftSmallText, idmsField_String = ftSmallText,
        ftLargeText = 2, dftLongText = ftLargeText,
        ftExtraLargeText = 3,
        ftInteger = 4, dftInteger = ftInteger, idmsField_Numeric = ftInteger,
        ftDouble = 5, idmsField_Double = ftDouble,
        ftCurrency = 6,
        ftDate = 7, dftDate = ftDate,
        ftTime = 8, dftTime = ftTime,
        ftDateTime = 9, dftDateTime = ftDateTime, idmsField_DateTime = ftDateTime,
        ftYesNo = 10, dftBool = ftYesNo,
        ftLookup = 11, Lookup = ftLookup, dftLookup = ftLookup,
        ftPicklist = 12, dftPickList = ftPicklist,
        ftEnumerator = 13,
        ftBitMask = 14, dftBinary = ftBitMask,
        ftIdentity = 15, dftUniqueIdentifier = ftIdentity, idmsField_FileOID = ftIdentity,
        ftCreator = 16,
        ftOwner = 17,
        ftEditor = 18,
        ftFileBlob = 19,
        ftMemoBlob = 20,
        ftObjectLink = 21,
        idmsField_FileExt = 22,
        /// <summary>Text types the parameter and condition encoders list beside ftSmallText and ftLargeText.</summary>
        ftNormalText = 23,
        ftMemoText = 24,
        ftText = 25,
        /// <summary>Listed beside dftInteger in the DMS service's attribute switches.</summary>
        dftNumeric = 26,
        /// <summary>Listed beside idmsField_Numeric in the report parameter switch.</summary>
        idmsField_Scalar = 27
    }

    /// <summary>Physical column types of the data base adaptors.</summary>
    public enum DBMainFieldTypeEnum
    {
        dftText = 1,
        dftMemo = 2,
        dftInteger = 3,
        dftAutoNumber = 4,
        dftDouble = 5,
        dftCurrency = 6,
        dftDate = 7,
        dftTime = 8,
        dftDateTime = 9,
        dftYesNo = 10
    }

    public enum DBStateEnum
    {
        dbStateClosed = 0,
        dbStateOpen = 1
    }

    /// <summary>Database kind; dbtype in location files and tblDBConnector.DBType, -1 when not set.</summary>
    public enum DBTypeEnum
    {
        dbUnknown = -1,
        dbAccess = 0, dbMSAccess = dbAccess, MsAccess = dbAccess,
        dbMSSQL = 1, MsSQLServer = dbMSSQL,
        dbMySQL = 2, MySQL = dbMySQL
    }

    /// <summary>Flags naming the date columns a value belongs to, and whether to convert it to UTC.</summary>
    public enum DateTimeTypeMaskEnum
    {
        dmNone = 0,
        dmCreatedDate = 1,
        dmModifiedDate = 2,
        dmExpiryDate = 4,
        ConvertToUTC = 8
    }

    public enum DirectoryTypeEnum
    {
        dtNormal = 0
    }

    public enum DisposalTypeEnum
    {
        dtNotSet = 0,
        dtPredifenedDisposal = 1,
        dtScheduleBasedDisposal = 2,
        dtCalloutBasedDisposal = 3, Callout = dtCalloutBasedDisposal
    }

    public enum DistinctEnum
    {
        AllowDuplicate = 0,
        DistinctRows = 1,
        DistinctOIDs = 2
    }

    /// <summary>tblDocument.DocState (and StackStatus of data entities); 0 when the row is missing.</summary>
    public enum DocumentStateEnum
    {
        csUnknown = 0, csNone = csUnknown,
        csCheckedIn = 1, csCurrent = csCheckedIn, deUnlocked = csCheckedIn, dsPublished = csCheckedIn,
        csCheckedOut = 2, dsCheckedOut = csCheckedOut,
        csLocked = 3, deReadOnly = csLocked,
        csArchived = 4,
        csRecord = 5,
        csUnderReview = 6, dsReview = csUnderReview,
        csDraft = 7,
        csFinal = 8,
        csOffLine = 9
    }

    public enum EnumExtractText
    {
        eptNotset = 0,
        eptNoExtract = 1,
        eptExtractPartialText = 2,
        eptExtractFullText = 3
    }

    /// <summary>Audit event group (tblAuditTrail.EventGroupMask).</summary>
    public enum EventGroupEnum
    {
        egAdd = 1,
        egModify = 2,
        egDelete = 4,
        egWorkflow = 8,
        egOthers = 16
    }

    public enum EventResultEnum
    {
        erSuccess = 0,
        erFailure = 1,
        erPermissionDenied = 2
    }

    public enum ExpiryTypeEnum
    {
        leNotset = 0,
        leNeverExpires = 1,
        leDateBased = 2,
        leActivationBased = 3
    }

    public enum ExportFormatEnum
    {
        efXML = 0
    }

    /// <summary>Database features, one bit each, as CDB's feature tests read them (versioning 8
    /// under new-version-on-check-in, encryption 2 and check-in/out 1 under the encryption
    /// features, indexing 0x40 under text extraction on check-in, auditing 0x100, secured DB 4).</summary>
    public enum FeatureTypeEnum
    {
        CheckinCheckout = 1,
        EncryptDecrypt = 2,
        SecureDB = 4,
        Versioning = 8,
        CreateNewVersionOnCheckIn = 16,
        IndexDocumentTextOnCheckIn = 32,
        IndexDocument = 64,
        AutoEncryptOnCheckIn = 128,
        AuditEvents = 256,
        SelectiveEncryptDocument = 512,
        SetExpiryDate = 1024,
        RecycleBin = 2048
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

    /// <summary>Flags of a stored file (tblFile.FileAttributes).</summary>
    public enum FileAttributeEnum
    {
        faNotset = 0,
        faEncrypted = 1,
        faToBeUploaded = 2
    }

    /// <summary>Where the content of a file comes from.</summary>
    public enum FileSourceEnum
    {
        fsUnknown = 0,
        fsDisk = 1,
        fsStream = 2,
        fsArray = 3,
        fsText = 4,
        fsBase64 = 5
    }

    /// <summary>What a file store can do, one bit each.</summary>
    public enum FileStoreFeatureEnum
    {
        sfCreateDirectories = 1,
        stCreateSubDirectories = 2,
        stCanBeAssociated = 4,
        stDirectFileAccess = 8,
        stFileStreaming = 16
    }

    /// <summary>Kind of storage of a file store (tblFileStore.Protocol).</summary>
    public enum FileSystemEnum
    {
        fsWindows = 0,
        fsFTP = 1,
        fsAWSS3 = 2,
        fsDB = 3
    }
}
