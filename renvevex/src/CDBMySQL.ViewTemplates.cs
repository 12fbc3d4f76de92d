/*
 * Builds, as static SQL text on the MySQL adaptor, the SELECT statements that load stored objects
 * of each kind by id. Each kind has an identity fragment giving six shared columns, a compact
 * query and a full query. Every query starts from the %DERIVED_TABLE_OID slot, which must be
 * replaced by a subquery exposing a column named OID; that column is inner-joined to the kind's
 * table on its key, and the result is wrapped as a derived table named vtbl plus the table name so
 * outer joins can add columns. The compact form puts NULL in each ...Name column, while the full
 * form joins users, groups, labels and tblStringData enum labels to fill them, and its inner joins
 * can drop rows. The templates at the end carry further % slots so a caller can add columns and
 * joins, and every slot must be replaced before MySQL sees the text.
 */
namespace renvevex
{
    #region Using directives.
    using System;
    using System.Data.Common;
    using System.Web;
    using System.Reflection;

    using dmsHelper;
    using idms;
    #endregion

    /// <summary>
    /// DBMySQL.cs
    /// </summary>
    internal partial class CDBMySQL
        : IDBAdaptor
    {

        #region Constant String Definitions
        
        #region Entity Attributes
        /// <summary>
        /// Select-list fragment with no SELECT keyword, so it only works inside a query that
        /// already has tblAuditTrail in scope. Trail rows have no name column, so AuditTrailID
        /// fills both EntityObjectID and EntityObjectIDName. The type code is the integer value of
        /// EntityTypeCodes.ETC_AUDITTRAIL, concatenated as text. Because a string joined to an int
        /// is not a C# constant expression, the field is static readonly and is built once at type
        /// initialization. Both version columns are fixed at 0.
        /// </summary>
        private static readonly string VIEW_AUDITTRAIL_ATTRIBUTE_IDENTITY = " tblAuditTrail.AuditTrailID AS EntityObjectID,tblAuditTrail.AuditTrailID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_AUDITTRAIL + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads audit trail rows for the ids the %DERIVED_TABLE_OID subquery yields. The inner
        /// join on AuditTrailID silently skips ids with no trail row, and it returns a row twice if
        /// the subquery lists the same id twice. Every ...Name column is a NULL placeholder, so
        /// callers get the same column names as the full form without paying for any lookup joins.
        /// </summary>
        private static readonly string VIEW_AUDITTRAIL_COMPACT = " SELECT vtblAuditTrail.AuditTrailID,vtblAuditTrail.AppType,NULL AS AppTypeName,vtblAuditTrail.AppName,vtblAuditTrail.EventGroupType,NULL AS EventGroupTypeName,vtblAuditTrail.EventCodeMask,NULL As EventCodeMaskName,vtblAuditTrail.EntityTypeCode,NULL AS EntityTypeCodeName,vtblAuditTrail.EntityObjectID,vtblAuditTrail.EventDate,vtblAuditTrail.EventResult,NULL AS EventResultName,vtblAuditTrail.UserAuditID,NULL AS UserAuditIDName,vtblAuditTrail.Comment,vtblAuditTrail.EntityObjectMajorVersion,vtblAuditTrail.EntityObjectMinorVersion " +
                                                " FROM (SELECT tblAuditTrail.AuditTrailID,tblAuditTrail.AppType,tblAuditTrail.AppName,tblAuditTrail.EventGroupType,tblAuditTrail.EventCodeMask,tblAuditTrail.EntityTypeCode,tblAuditTrail.EntityObjectID,tblAuditTrail.EventDate,tblAuditTrail.EventResult,tblAuditTrail.UserAuditID,tblAuditTrail.Comment,tblAuditTrail.EntityObjectMajorVersion,tblAuditTrail.EntityObjectMinorVersion " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditTrail INNER JOIN tblAuditTrail ON (tblAuditTrail.AuditTrailID = v_tblAuditTrail.OID))) AS vtblAuditTrail ";
        /// <summary>
        /// Full audit trail form with the same rows and column names as the compact one. Four codes
        /// are mapped to tblStringData.DataLabel through rows whose EnumTypeName names the enum and
        /// whose DataValue equals the code, and UserAuditID is mapped to tblUserAudit.UserFullName.
        /// These five are inner joins, so a trail row with an unlabelled code or a missing audit
        /// user is left out here, although the compact form still returns it. EntityTypeCode uses a
        /// left join and gives a NULL name instead. A duplicated label row for one enum and value
        /// repeats the record.
        /// </summary>
        private static readonly string VIEW_AUDITTRAIL_ALL = " SELECT vtblAuditTrail.AuditTrailID,vtblAuditTrail.AppType,ate.DataLabel AS AppTypeName,vtblAuditTrail.AppName,vtblAuditTrail.EventGroupType,ege.DataLabel AS EventGroupTypeName,vtblAuditTrail.EventCodeMask,aee.DataLabel As EventCodeMaskName,vtblAuditTrail.EntityTypeCode,etc.DataLabel AS EntityTypeCodeName,vtblAuditTrail.EntityObjectID,vtblAuditTrail.EventDate,vtblAuditTrail.EventResult,ere.DataLabel AS EventResultName,vtblAuditTrail.UserAuditID,tblUserAudit.UserFullName AS UserAuditIDName,vtblAuditTrail.Comment,vtblAuditTrail.EntityObjectMajorVersion,vtblAuditTrail.EntityObjectMinorVersion " +
                                                " FROM (((((((SELECT tblAuditTrail.AuditTrailID,tblAuditTrail.AppType,tblAuditTrail.AppName,tblAuditTrail.EventGroupType,tblAuditTrail.EventCodeMask,tblAuditTrail.EntityTypeCode,tblAuditTrail.EntityObjectID,tblAuditTrail.EventDate,tblAuditTrail.EventResult,tblAuditTrail.UserAuditID,tblAuditTrail.Comment,tblAuditTrail.EntityObjectMajorVersion,tblAuditTrail.EntityObjectMinorVersion " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditTrail INNER JOIN tblAuditTrail ON (tblAuditTrail.AuditTrailID = v_tblAuditTrail.OID))) AS vtblAuditTrail " +
                                                "  INNER JOIN tblStringData As ate ON (ate.EnumTypeName = 'AppTypeEnum' AND ate.DataValue = vtblAuditTrail.AppType)) " +
                                                " INNER JOIN tblStringData As ege ON (ege.EnumTypeName = 'EventGroupEnum' AND ege.DataValue = vtblAuditTrail.EventGroupType)) " +
                                                " INNER JOIN tblStringData As aee ON (aee.EnumTypeName = 'AuditEventEnum' AND aee.DataValue = vtblAuditTrail.EventCodeMask)) " +
                                                " INNER JOIN tblStringData as ere ON (ere.EnumTypeName = 'EventResultEnum' AND ere.DataValue = vtblAuditTrail.EventResult)) " +
                                                " INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = vtblAuditTrail.UserAuditID)) " +
                                                " LEFT JOIN tblStringData As etc ON (etc.EnumTypeName = 'EntityTypeCodeEnum' AND etc.DataValue = vtblAuditTrail.EntityTypeCode))";

        /// <summary>
        /// Identity fragment for audit event definitions; it needs tblAuditEvent in scope.
        /// SchemaName serves as the display name, the type code is the integer of
        /// EntityTypeCodes.ETC_AUDITEVENT written in as text, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_AUDITEVENT_ATTRIBUTE_IDENTITY = " tblAuditEvent.EventID AS EntityObjectID,tblAuditEvent.SchemaName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_AUDITEVENT + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact load of audit event definitions by EventID for the ids the %DERIVED_TABLE_OID
        /// subquery returns. EventGroupMaskName is the only NULL placeholder. Every other column,
        /// DisplayName and the mask columns included, comes straight from tblAuditEvent.
        /// </summary>
        private static readonly string VIEW_AUDITEVENT_COMPACT = " SELECT vtblAuditEvent.EventID,vtblAuditEvent.SchemaName,vtblAuditEvent.EventGroupMask,NULL AS EventGroupMaskName,vtblAuditEvent.EntityID,vtblAuditEvent.IsAudited,vtblAuditEvent.DBMask,vtblAuditEvent.EventCode,vtblAuditEvent.DisplayName,vtblAuditEvent.EditMask,vtblAuditEvent.CustomEvent,vtblAuditEvent.CreatedDate,vtblAuditEvent.ModifiedDate " +
                                                 " FROM (SELECT tblAuditEvent.EventID,tblAuditEvent.SchemaName,tblAuditEvent.EventGroupMask,tblAuditEvent.EntityID,tblAuditEvent.IsAudited,tblAuditEvent.DBMask,tblAuditEvent.EventCode,tblAuditEvent.DisplayName,tblAuditEvent.EditMask,tblAuditEvent.CustomEvent,tblAuditEvent.CreatedDate,tblAuditEvent.ModifiedDate " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditEvent INNER JOIN tblAuditEvent ON (tblAuditEvent.EventID = v_tblAuditEvent.OID))) AS vtblAuditEvent ";
        /// <summary>
        /// Full audit event form. EventGroupMask is matched by an inner join to a tblStringData row
        /// with EnumTypeName 'EventGroupEnum'. The match is plain equality on the stored value, so
        /// only mask values that appear exactly as a DataValue get a name, and an event whose value
        /// has no such row is dropped from this form.
        /// </summary>
        private static readonly string VIEW_AUDITEVENT_ALL = " SELECT vtblAuditEvent.EventID,vtblAuditEvent.SchemaName,vtblAuditEvent.EventGroupMask,ege.DataLabel AS EventGroupMaskName,vtblAuditEvent.EntityID,vtblAuditEvent.IsAudited,vtblAuditEvent.DBMask,vtblAuditEvent.EventCode,vtblAuditEvent.DisplayName,vtblAuditEvent.EditMask,vtblAuditEvent.CustomEvent,vtblAuditEvent.CreatedDate,vtblAuditEvent.ModifiedDate " +
                                             " FROM ((SELECT tblAuditEvent.EventID,tblAuditEvent.SchemaName,tblAuditEvent.EventGroupMask,tblAuditEvent.EntityID,tblAuditEvent.IsAudited,tblAuditEvent.DBMask,tblAuditEvent.EventCode,tblAuditEvent.DisplayName,tblAuditEvent.EditMask,tblAuditEvent.CustomEvent,tblAuditEvent.CreatedDate,tblAuditEvent.ModifiedDate " +
                                             "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditEvent INNER JOIN tblAuditEvent ON (tblAuditEvent.EventID = v_tblAuditEvent.OID))) AS vtblAuditEvent " +
                                             "  INNER JOIN tblStringData As ege ON (ege.EnumTypeName = 'EventGroupEnum' AND ege.DataValue = vtblAuditEvent.EventGroupMask))";

        /// <summary>
        /// Identity fragment for encryption entries; it needs tblEncryption in scope.
        /// EncryptionName is the display name, the type code is the integer of
        /// EntityTypeCodes.ETC_ENCRYPTION, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY = " tblEncryption.EncryptionID AS EntityObjectID,tblEncryption.EncryptionName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ENCRYPTION + " AS EntityTypeCode,NULL AS EntityTypeCodeName, 0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact load of encryption rows by EncryptionID for the ids from %DERIVED_TABLE_OID. It
        /// returns EncryptionType, KeyPhrase and IsDefault exactly as stored, with
        /// EncryptionTypeName as a NULL placeholder.
        /// </summary>
        private static readonly string VIEW_ENCRYPTION_COMPACT = " SELECT vtblEncryption.EncryptionID,vtblEncryption.EncryptionName,vtblEncryption.EncryptionType,NULL AS EncryptionTypeName,vtblEncryption.KeyPhrase,vtblEncryption.IsDefault,vtblEncryption.CreatedDate,vtblEncryption.ModifiedDate " +
                                                 " FROM (SELECT tblEncryption.EncryptionID,tblEncryption.EncryptionName,tblEncryption.EncryptionType,tblEncryption.KeyPhrase,tblEncryption.IsDefault,tblEncryption.CreatedDate,tblEncryption.ModifiedDate " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblEncryption INNER JOIN tblEncryption ON (tblEncryption.EncryptionID = v_tblEncryption.OID))) AS vtblEncryption ";
        /// <summary>
        /// Full encryption form. It adds EncryptionTypeName from tblStringData under
        /// 'EncryptionTypeEnum' through an inner join, so an entry whose EncryptionType has no
        /// label row disappears here while the compact form still returns it.
        /// </summary>
        private static readonly string VIEW_ENCRYPTION_ALL = " SELECT vtblEncryption.EncryptionID,vtblEncryption.EncryptionName,vtblEncryption.EncryptionType,ete.DataLabel AS EncryptionTypeName,vtblEncryption.KeyPhrase,vtblEncryption.IsDefault,vtblEncryption.CreatedDate,vtblEncryption.ModifiedDate " +
                                             " FROM ((SELECT tblEncryption.EncryptionID,tblEncryption.EncryptionName,tblEncryption.EncryptionType,tblEncryption.KeyPhrase,tblEncryption.IsDefault,tblEncryption.CreatedDate,tblEncryption.ModifiedDate " +
                                             "       FROM ((%DERIVED_TABLE_OID) As v_tblEncryption INNER JOIN tblEncryption ON (tblEncryption.EncryptionID = v_tblEncryption.OID))) AS vtblEncryption " +
                                             "  INNER JOIN tblStringData As ete ON (ete.EnumTypeName = 'EncryptionTypeEnum' AND ete.DataValue = vtblEncryption.EncryptionType))";
        
        /// <summary>
        /// Loads each requested document with one version row. The %DERIVED_TABLE_OID ids are
        /// inner-joined to tblDocument, then to tblDocVersions restricted to FileMajorVersion = -1,
        /// so a document with no such row is skipped and two such rows would return it twice. File
        /// fields come from that version row and document fields from tblDocument. Creator,
        /// modifier and version creator resolve through tblUserAudit.AuditID, while owner and lock
        /// holder resolve through tblUsers.UserID. DraftOf resolves through a self-join aliased
        /// Pub. The owner, group, store, directory, audit-user and DocumentStateEnum joins are
        /// inner joins, so any missing row drops the document.
        /// </summary>
        private static readonly string VIEW_DOC_ALL = " SELECT vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID ,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes, vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.`CheckedOutFileName`, vtblDocument.LockHolderUserID,  vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate,  tblStringData.DataLabel AS DocTypeCodeName,DSN.DataLabel AS DocStateName, AE.DataLabel AS ParentDataEntityTypeCodeName, tblEncryption.EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,tblSecurityLabel.Name AS SecurityLabelIDName,tblRecordSeries.Name AS RecordSeriesIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,VersionCreator.UserFullName AS VersionCreatorIDName,LockHolder.UserFullName AS LockHolderUserIDName,Pub.DocumentTitle AS DraftOfName " +
                                      " FROM ((((((((((((((((SELECT tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  tblDocument.CreatorID,tblDocument.OwnerID,  " +
                                      "           tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,  " +
                                      "           tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,  tblDocument.`CheckedOutFileName`, tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  " +
                                      "           tblDocument.ModifiedByUserID,  " +
                                      "           tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  " +
                                      "           tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  " +
                                      "           tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  " +
                                      "           tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate  " +
                                      " FROM  (((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN  tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID)) INNER JOIN tblDocVersions  " +
                                      " ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +
                                      " )  AS vtblDocument  INNER JOIN  tblUserAudit AS VersionCreator ON VersionCreator.AuditID = vtblDocument.VersionCreatorID)  " +
                                      " INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblDocument.CreatorID)  " +
                                      " INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblDocument.OwnerID)  " +
                                      " INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblDocument.ModifiedByUserID)  " +
                                      " INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblDocument.OwningGroupID)  " +
                                      " INNER JOIN tblFileStore  " +
                                      " ON vtblDocument.FileStoreID = tblFileStore.FileStoreID)  " +
                                      " INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID)  " +
                                      " INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = vtblDocument.DocState))  " +
                                      " LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblDocument.DocTypeCode)) " +
                                      " LEFT JOIN tblStringData AS AE ON (AE.EnumTypeName = 'EntityTypeCodeEnum' AND AE.DataValue = vtblDocument.ParentDataEntityTypeCode))  " +
                                      " LEFT JOIN tblEncryption ON vtblDocument.EncryptionID = tblEncryption.EncryptionID) " +
                                      " LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblDocument.SecurityLabelID)  " +
                                      " LEFT JOIN tblUsers AS LockHolder ON LockHolder.UserID = vtblDocument.LockHolderUserID) " +
                                      " LEFT JOIN tblDocument AS Pub ON Pub.DocumentID = vtblDocument.DraftOf) " +
                                      " LEFT JOIN tblRecordSeries ON tblRecordSeries.RecordSeriesID = vtblDocument.RecordSeriesID)";

        /// <summary>
        /// Compact document load over the same inner query as VIEW_DOC_ALL, with the same column
        /// names in the same order. Only tblFileStore and tblDirectory are joined. Both are inner
        /// joins, so store and directory names and paths are filled even here, and a document whose
        /// store or directory row is missing is absent from both forms. All other ...Name columns,
        /// EncryptionName included, are NULL. The version row's CreatedDate and ModifiedDate are
        /// renamed VersionCreatedDate and VersionModifiedDate so they do not clash with the
        /// document's own dates.
        /// </summary>
        private static readonly string VIEW_DOC_COMPACT =   " SELECT vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes,  vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.`CheckedOutFileName`, vtblDocument.LockHolderUserID, vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate,  NULL AS DocTypeCodeName,NULL AS DocStateName, NULL AS ParentDataEntityTypeCodeName, NULL AS EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS SecurityLabelIDName,NULL AS RecordSeriesIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS VersionCreatorIDName,NULL AS LockHolderUserIDName,NULL AS DraftOfName " +
                                      " FROM (((SELECT tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  tblDocument.CreatorID,tblDocument.OwnerID,  " +
                                      "           tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,  " +
                                      "           tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,tblDocument.`CheckedOutFileName`, tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  " +
                                      "           tblDocument.ModifiedByUserID,  " +
                                      "           tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  " +
                                      "           tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  " +
                                      "           tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  " +
                                      "           tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate  " +
                                      " FROM  (((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN  tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID)) INNER JOIN tblDocVersions  " +
                                      " ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +
                                      " )  AS vtblDocument  INNER JOIN tblFileStore  " +
                                      " ON vtblDocument.FileStoreID = tblFileStore.FileStoreID)  " +
                                      " INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID) ";

        /// <summary>
        /// Identity fragment for directories; it needs tblDirectory in scope. DirectoryName is the
        /// display name, the integer of EntityTypeCodes.ETC_DIRECTORY is concatenated in, and both
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_DIRECTORY_ATTRIBUTE_IDENTITY = " tblDirectory.DirectoryID AS EntityObjectID,tblDirectory.DirectoryName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_DIRECTORY + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads directories for the %DERIVED_TABLE_OID ids and inner-joins tblFileStore on
        /// FileStoreID, so a directory whose store row is missing is not returned. The store's
        /// DeviceType comes back renamed AdaptorType, and the store's FileStorePath sits next to
        /// the directory's own DirectoryPath, so both path parts arrive in one row.
        /// </summary>
        private static readonly string VIEW_DIRECTORY_COMPACT = " SELECT vtblDirectory.DirectoryID,vtblDirectory.DirectoryPath,vtblDirectory.IsReadOnly,vtblDirectory.DirectoryName,vtblDirectory.ParentDirectoryID,vtblDirectory.IsActiveDirectory,vtblDirectory.RootDirectoryID,vtblDirectory.FileStoreID,vtblDirectory.Depth,vtblDirectory.CreatedDate,vtblDirectory.IsUploaded,tblFileStore.DeviceType AS AdaptorType,tblFileStore.FileStorePath " +
                                                 " FROM ((SELECT tblDirectory.DirectoryID,tblDirectory.DirectoryPath,tblDirectory.IsReadOnly,tblDirectory.DirectoryName,tblDirectory.ParentDirectoryID,tblDirectory.IsActiveDirectory,tblDirectory.RootDirectoryID,tblDirectory.FileStoreID,tblDirectory.Depth,tblDirectory.CreatedDate,tblDirectory.IsUploaded " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblDirectory INNER JOIN tblDirectory ON (tblDirectory.DirectoryID = v_tblDirectory.OID))) AS vtblDirectory " +
                                                 "  INNER JOIN tblFileStore ON vtblDirectory.FileStoreID = tblFileStore.FileStoreID)";
        /// <summary>
        /// Same query text as VIEW_DIRECTORY_COMPACT apart from indentation. Directories have no
        /// looked-up names, so both forms return identical rows and columns. Keep the two in step
        /// when one is edited.
        /// </summary>
        private static readonly string VIEW_DIRECTORY_ALL = " SELECT vtblDirectory.DirectoryID,vtblDirectory.DirectoryPath,vtblDirectory.IsReadOnly,vtblDirectory.DirectoryName,vtblDirectory.ParentDirectoryID,vtblDirectory.IsActiveDirectory,vtblDirectory.RootDirectoryID,vtblDirectory.FileStoreID,vtblDirectory.Depth,vtblDirectory.CreatedDate,vtblDirectory.IsUploaded,tblFileStore.DeviceType AS AdaptorType,tblFileStore.FileStorePath " +
                                            " FROM ((SELECT tblDirectory.DirectoryID,tblDirectory.DirectoryPath,tblDirectory.IsReadOnly,tblDirectory.DirectoryName,tblDirectory.ParentDirectoryID,tblDirectory.IsActiveDirectory,tblDirectory.RootDirectoryID,tblDirectory.FileStoreID,tblDirectory.Depth,tblDirectory.CreatedDate,tblDirectory.IsUploaded " +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblDirectory INNER JOIN tblDirectory ON (tblDirectory.DirectoryID = v_tblDirectory.OID))) AS vtblDirectory " +
                                            "  INNER JOIN tblFileStore ON vtblDirectory.FileStoreID = tblFileStore.FileStoreID)";

        /// <summary>
        /// Identity fragment for file versions; it needs tblDocVersions in scope. Unlike most
        /// kinds, MajorVersion and MinorVersion come from the row's FileMajorVersion and
        /// FileMinorVersion instead of being fixed at 0. FileName serves as the display name.
        /// </summary>
        private static readonly string VIEW_FILE_ATTRIBUTE_IDENTITY = " tblDocVersions.FileID AS EntityObjectID,tblDocVersions.FileName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_FILE + " AS EntityTypeCode,NULL AS EntityTypeCodeName,tblDocVersions.FileMajorVersion AS MajorVersion,tblDocVersions.FileMinorVersion AS MinorVersion";
        /// <summary>
        /// Loads individual version rows from tblDocVersions by FileID. Unlike the document views
        /// it has no FileMajorVersion filter, so any stored version can be fetched. Store and
        /// directory are inner-joined, so a version without them is dropped. DocumentTitle is NULL,
        /// and DocState is the integer of DocumentState.ACTIVE written in as a literal, so every
        /// row reports that state whatever its parent document holds.
        /// </summary>
        private static readonly string VIEW_FILE_COMPACT = " SELECT vtblDocVersions.FileID,vtblDocVersions.DocumentID,vtblDocVersions.DocLastExtractedDate,vtblDocVersions.DirectoryID,vtblDocVersions.FileStoreID,vtblDocVersions.FileName,vtblDocVersions.FileType,vtblDocVersions.FileMajorVersion,vtblDocVersions.FileMinorVersion,vtblDocVersions.FileDisplayMask,vtblDocVersions.EncryptionID,vtblDocVersions.SizeInBytes,vtblDocVersions.FileCreatedDate,vtblDocVersions.FileModifiedDate,vtblDocVersions.FileAttributes,vtblDocVersions.DocTextExtracted,vtblDocVersions.IndexDocument,vtblDocVersions.FileSource,vtblDocVersions.VersionComment,vtblDocVersions.VersionCreatorID,vtblDocVersions.VersionCreatedDate,vtblDocVersions.VersionModifiedDate,NULL AS EncryptionName,NULL AS DocumentTitle," + (int)DocumentState.ACTIVE + " AS DocState,NULL AS DocStateName,tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS VersionCreatorIDName ,vtblDocVersions.CheckSum,vtblDocVersions.PageCount " +
                                                      " FROM (((SELECT tblDocVersions.FileID,tblDocVersions.DocumentID,tblDocVersions.DocLastExtractedDate,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocVersions.FileName,tblDocVersions.FileType,tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,tblDocVersions.FileAttributes,tblDocVersions.DocTextExtracted,tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocVersions.VersionComment,tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,tblDocVersions.CheckSum,tblDocVersions.PageCount " +
                                                      "       FROM ((%DERIVED_TABLE_OID) As v_tblDocVersions INNER JOIN tblDocVersions ON (tblDocVersions.FileID = v_tblDocVersions.OID))) AS vtblDocVersions " +
                                                      "  INNER JOIN tblFileStore ON vtblDocVersions.FileStoreID = tblFileStore.FileStoreID) " +
                                                      "  INNER JOIN tblDirectory ON vtblDocVersions.DirectoryID = tblDirectory.DirectoryID) ";
        /// <summary>
        /// Full file-version form. DocumentTitle and DocState come from the parent tblDocument,
        /// DocStateName from 'DocumentStateEnum' labels, and VersionCreatorIDName from
        /// tblUserAudit. The parent document, version creator, store, directory and state label are
        /// all inner joins, so a version missing any of them is omitted here. Encryption is the
        /// only left join, and it gives a NULL EncryptionName when EncryptionID matches nothing.
        /// </summary>
        private static readonly string VIEW_FILE_ALL = " SELECT vtblDocVersions.FileID,vtblDocVersions.DocumentID,vtblDocVersions.DocLastExtractedDate,vtblDocVersions.DirectoryID,vtblDocVersions.FileStoreID,vtblDocVersions.FileName,vtblDocVersions.FileType,vtblDocVersions.FileMajorVersion,vtblDocVersions.FileMinorVersion,vtblDocVersions.FileDisplayMask,vtblDocVersions.EncryptionID,vtblDocVersions.SizeInBytes,vtblDocVersions.FileCreatedDate,vtblDocVersions.FileModifiedDate,vtblDocVersions.FileAttributes,vtblDocVersions.DocTextExtracted,vtblDocVersions.IndexDocument,vtblDocVersions.FileSource,vtblDocVersions.VersionComment,vtblDocVersions.VersionCreatorID,vtblDocVersions.VersionCreatedDate,vtblDocVersions.VersionModifiedDate,tblEncryption.EncryptionName AS EncryptionName,tblDocument.DocumentTitle,tblDocument.DocState,DSN.DataLabel AS DocStateName,tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,VersionCreator.UserFullName AS VersionCreatorIDName ,vtblDocVersions.CheckSum,vtblDocVersions.PageCount " +
                                          " FROM (((((((SELECT tblDocVersions.FileID,tblDocVersions.DocumentID,tblDocVersions.DocLastExtractedDate,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocVersions.FileName,tblDocVersions.FileType,tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,tblDocVersions.FileAttributes,tblDocVersions.DocTextExtracted,tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocVersions.VersionComment,tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,tblDocVersions.CheckSum,tblDocVersions.PageCount " +
                                          "       FROM ((%DERIVED_TABLE_OID) As v_tblDocVersions INNER JOIN tblDocVersions ON (tblDocVersions.FileID = v_tblDocVersions.OID))) AS vtblDocVersions " +
                                          "  INNER JOIN tblDocument ON tblDocument.DocumentID = vtblDocVersions.DocumentID) " +
                                          "  INNER JOIN tblUserAudit AS VersionCreator ON VersionCreator.AuditID = vtblDocVersions.VersionCreatorID) " +
                                          "  INNER JOIN tblFileStore ON vtblDocVersions.FileStoreID = tblFileStore.FileStoreID) " +
                                          "  INNER JOIN tblDirectory ON vtblDocVersions.DirectoryID = tblDirectory.DirectoryID) " +
                                          "  INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = tblDocument.DocState))" +
                                          "  LEFT JOIN tblEncryption ON vtblDocVersions.EncryptionID = tblEncryption.EncryptionID) ";

        /// <summary>
        /// Identity fragment for comments. Comments have no name column, so CommentID fills both
        /// EntityObjectID and EntityObjectIDName. The type code is the integer of
        /// EntityTypeCodes.ETC_COMMENT and the versions are 0.
        /// </summary>
        private static readonly string VIEW_COMMENTS_ATTRIBUTE_IDENTITY = " tblComment.CommentID AS EntityObjectID,tblComment.CommentID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_COMMENT + "  AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact load of comments by CommentID. EntityTypeCode, EntityObjectID,
        /// EntityObjectIDName, MajorVersion and MinorVersion hold the object reference stored with
        /// each comment. CommentByName and EntityTypeCodeName are NULL placeholders.
        /// </summary>
        private static readonly string VIEW_COMMENTS_COMPACT = " SELECT vtblComment.CommentID,vtblComment.EntityTypeCode,vtblComment.EntityObjectIDName,vtblComment.EntityObjectID,vtblComment.CreatedDate,vtblComment.ModifiedDate,vtblComment.CommentBy,vtblComment.Comment,vtblComment.MajorVersion,vtblComment.MinorVersion,NULL AS CommentByName,NULL AS EntityTypeCodeName " +
                                               " FROM (SELECT tblComment.CommentID,tblComment.EntityTypeCode,tblComment.EntityObjectIDName,tblComment.EntityObjectID,tblComment.CreatedDate,tblComment.ModifiedDate,tblComment.CommentBy,tblComment.Comment,tblComment.MajorVersion,tblComment.MinorVersion " +
                                               "       FROM ((%DERIVED_TABLE_OID) As v_tblComment INNER JOIN tblComment ON (tblComment.CommentID = v_tblComment.OID))) AS vtblComment ";
        /// <summary>
        /// Full comment form. It inner-joins tblStringData under 'EntityTypeCodeEnum' on the
        /// comment's EntityTypeCode and inner-joins tblUserAudit on CommentBy, so a comment whose
        /// type code has no label row or whose author audit row is missing is not returned.
        /// CommentByName is the audit row's UserFullName.
        /// </summary>
        private static readonly string VIEW_COMMENTS_ALL = " SELECT vtblComment.CommentID,vtblComment.EntityTypeCode,vtblComment.EntityObjectIDName,vtblComment.EntityObjectID,vtblComment.CreatedDate,vtblComment.ModifiedDate,vtblComment.CommentBy,vtblComment.Comment,vtblComment.MajorVersion,vtblComment.MinorVersion,tblUserAudit.UserFullName AS CommentByName,tblStringData.DataLabel AS EntityTypeCodeName " +
                                           " FROM (((SELECT tblComment.CommentID,tblComment.EntityTypeCode,tblComment.EntityObjectIDName,tblComment.EntityObjectID,tblComment.CreatedDate,tblComment.ModifiedDate,tblComment.CommentBy,tblComment.Comment,tblComment.MajorVersion,tblComment.MinorVersion " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblComment INNER JOIN tblComment ON (tblComment.CommentID = v_tblComment.OID))) AS vtblComment " +
                                           "  INNER JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblComment.EntityTypeCode)) " +
                                           "  INNER JOIN tblUserAudit ON tblUserAudit.AuditID = vtblComment.CommentBy) ";

        /// <summary>
        /// Identity fragment for file stores; it needs tblFileStore in scope. FileStoreName is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_FILESTORE, and both
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_FILESTORE_ATTRIBUTE_IDENTITY = " tblFileStore.FileStoreID AS EntityObjectID,tblFileStore.FileStoreName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_FILESTORE + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads file stores by FileStoreID for the %DERIVED_TABLE_OID ids. It returns only stored
        /// columns, with PropertyBagXML, StorageLimit and the type and auto-create masks as raw
        /// values. No names are looked up, so this form has no ...Name columns at all.
        /// </summary>
        private static readonly string VIEW_FILESTORE_COMPACT = " SELECT vtblFileStore.FileStoreID,vtblFileStore.Protocol,vtblFileStore.DeviceType,vtblFileStore.DeviceLabel,vtblFileStore.FileStorePath,vtblFileStore.IsReadOnly,vtblFileStore.IsAssociated,vtblFileStore.IsActive,vtblFileStore.FileStoreName,vtblFileStore.FileStoreGUID,vtblFileStore.AutoCreateDirectoryTypeMask,vtblFileStore.PropertyBagXML,vtblFileStore.StorageLimit,vtblFileStore.FileStoreTypeMask,vtblFileStore.IsUploaded,vtblFileStore.CreatedDate,vtblFileStore.ModifiedDate " +
                                                      " FROM (SELECT tblFileStore.FileStoreID,tblFileStore.Protocol,tblFileStore.DeviceType,tblFileStore.DeviceLabel,tblFileStore.FileStorePath,tblFileStore.IsReadOnly,tblFileStore.IsAssociated,tblFileStore.IsActive,tblFileStore.FileStoreName,tblFileStore.FileStoreGUID,tblFileStore.AutoCreateDirectoryTypeMask,tblFileStore.PropertyBagXML,tblFileStore.StorageLimit,tblFileStore.FileStoreTypeMask,tblFileStore.IsUploaded,tblFileStore.CreatedDate,tblFileStore.ModifiedDate " +
                                                      "       FROM ((%DERIVED_TABLE_OID) As v_tblFileStore INNER JOIN tblFileStore ON (tblFileStore.FileStoreID = v_tblFileStore.OID))) AS vtblFileStore ";
        /// <summary>
        /// Same query text as VIEW_FILESTORE_COMPACT. File stores have nothing to resolve, so both
        /// forms return the same rows and columns.
        /// </summary>
        private static readonly string VIEW_FILESTORE_ALL = " SELECT vtblFileStore.FileStoreID,vtblFileStore.Protocol,vtblFileStore.DeviceType,vtblFileStore.DeviceLabel,vtblFileStore.FileStorePath,vtblFileStore.IsReadOnly,vtblFileStore.IsAssociated,vtblFileStore.IsActive,vtblFileStore.FileStoreName,vtblFileStore.FileStoreGUID,vtblFileStore.AutoCreateDirectoryTypeMask,vtblFileStore.PropertyBagXML,vtblFileStore.StorageLimit,vtblFileStore.FileStoreTypeMask,vtblFileStore.IsUploaded,vtblFileStore.CreatedDate,vtblFileStore.ModifiedDate " +
                                            " FROM (SELECT tblFileStore.FileStoreID,tblFileStore.Protocol,tblFileStore.DeviceType,tblFileStore.DeviceLabel,tblFileStore.FileStorePath,tblFileStore.IsReadOnly,tblFileStore.IsAssociated,tblFileStore.IsActive,tblFileStore.FileStoreName,tblFileStore.FileStoreGUID,tblFileStore.AutoCreateDirectoryTypeMask,tblFileStore.PropertyBagXML,tblFileStore.StorageLimit,tblFileStore.FileStoreTypeMask,tblFileStore.IsUploaded,tblFileStore.CreatedDate,tblFileStore.ModifiedDate " +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblFileStore INNER JOIN tblFileStore ON (tblFileStore.FileStoreID = v_tblFileStore.OID))) AS vtblFileStore ";

        /// <summary>
        /// Identity fragment for folders; it needs tblFolder in scope. FolderName is the display
        /// name, the integer of EntityTypeCodes.ETC_FOLDER is the type code, and both versions are
        /// 0.
        /// </summary>
        private static readonly string VIEW_FOLDER_ATTRIBUTE_IDENTITY = " tblFolder.FolderID AS EntityObjectID,tblFolder.FolderName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_FOLDER + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact folder load by FolderID. The seven ...Name columns, FolderParentIDName included,
        /// are NULL so the column names match VIEW_FOLDER_ALL.
        /// </summary>
        private static readonly string VIEW_FOLDER_COMPACT = " SELECT vtblFolder.FolderID,vtblFolder.FolderName,vtblFolder.FolderParentID,vtblFolder.CreatorID,vtblFolder.OwnerID,vtblFolder.OwningGroupID,vtblFolder.ModifiedByUserID,vtblFolder.FolderAttributes,vtblFolder.FolderDisplayMask,vtblFolder.SecurityLabelID,vtblFolder.ContentSecurityLabelID,vtblFolder.CreatedDate,vtblFolder.ModifiedDate,NULL AS SecurityLabelIDName,NULL AS ContentSecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS FolderParentIDName " +
                                                 " FROM (SELECT tblFolder.FolderID,tblFolder.FolderName,tblFolder.FolderParentID,tblFolder.CreatorID,tblFolder.OwnerID,tblFolder.OwningGroupID,tblFolder.ModifiedByUserID,tblFolder.FolderAttributes,tblFolder.FolderDisplayMask,tblFolder.SecurityLabelID,tblFolder.ContentSecurityLabelID,tblFolder.CreatedDate,tblFolder.ModifiedDate " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblFolder INNER JOIN tblFolder ON (tblFolder.FolderID = v_tblFolder.OID))) AS vtblFolder ";
        /// <summary>
        /// Full folder form. Owner resolves through tblUsers.UserID, while creator and modifier
        /// resolve through tblUserAudit.AuditID, so these ids belong to different tables. Those
        /// three and the owning group are inner joins, and a missing one drops the folder. The
        /// parent is a left self-join, so a folder with no parent row gets a NULL
        /// FolderParentIDName. tblSecurityLabel is left-joined twice: once unaliased for
        /// SecurityLabelID and once as ContentSecurity for ContentSecurityLabelID.
        /// </summary>
        private static readonly string VIEW_FOLDER_ALL = " SELECT vtblFolder.FolderID,vtblFolder.FolderName,vtblFolder.FolderParentID,vtblFolder.CreatorID,vtblFolder.OwnerID,vtblFolder.OwningGroupID,vtblFolder.ModifiedByUserID,vtblFolder.FolderAttributes,vtblFolder.FolderDisplayMask,vtblFolder.SecurityLabelID,vtblFolder.ContentSecurityLabelID,vtblFolder.CreatedDate,vtblFolder.ModifiedDate,tblSecurityLabel.Name AS SecurityLabelIDName,ContentSecurity.Name AS ContentSecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,ParentFolder.FolderName AS FolderParentIDName " +
                                                " FROM ((((((((SELECT tblFolder.FolderID,tblFolder.FolderName,tblFolder.FolderParentID,tblFolder.CreatorID,tblFolder.OwnerID,tblFolder.OwningGroupID,tblFolder.ModifiedByUserID,tblFolder.FolderAttributes,tblFolder.FolderDisplayMask,tblFolder.SecurityLabelID,tblFolder.ContentSecurityLabelID,tblFolder.CreatedDate,tblFolder.ModifiedDate " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblFolder INNER JOIN tblFolder ON (tblFolder.FolderID = v_tblFolder.OID))) AS vtblFolder " +
                                                "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblFolder.OwnerID) " +
                                                "  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblFolder.CreatorID) " +
                                                "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblFolder.ModifiedByUserID) " +
                                                "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblFolder.OwningGroupID) " +
                                                "  LEFT JOIN tblFolder AS ParentFolder ON ParentFolder.FolderID = vtblFolder.FolderParentID) " +
                                                "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblFolder.SecurityLabelID) " +
                                                "  LEFT JOIN tblSecurityLabel AS ContentSecurity ON ContentSecurity.SecurityLabelID = vtblFolder.ContentSecurityLabelID) ";

        /// <summary>
        /// Identity fragment for tags; it needs tblTag in scope. TagName is the display name, the
        /// code is the integer of EntityTypeCodes.ETC_TAG, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_TAG_ATTRIBUTE_IDENTITY = " tblTag.TagID AS EntityObjectID,tblTag.TagName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_TAG + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads tags by TagID. A tag carries only its name and dates, so no joins beyond the id
        /// match are needed.
        /// </summary>
        private static readonly string VIEW_TAG_COMPACT = " SELECT vtblTag.TagID,vtblTag.TagName,vtblTag.CreatedDate,vtblTag.ModifiedDate " +
                                                " FROM (SELECT tblTag.TagID,tblTag.TagName,tblTag.CreatedDate,tblTag.ModifiedDate " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblTag INNER JOIN tblTag ON (tblTag.TagID = v_tblTag.OID))) AS vtblTag ";
        /// <summary>
        /// Same query as VIEW_TAG_COMPACT. The pieces end without a trailing space, and the leading
        /// space of each following piece keeps ModifiedDate and FROM apart.
        /// </summary>
        private static readonly string VIEW_TAG_ALL = " SELECT vtblTag.TagID,vtblTag.TagName,vtblTag.CreatedDate,vtblTag.ModifiedDate" +
                                            " FROM (SELECT tblTag.TagID,tblTag.TagName,tblTag.CreatedDate,tblTag.ModifiedDate" +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblTag INNER JOIN tblTag ON (tblTag.TagID = v_tblTag.OID))) AS vtblTag ";

        /// <summary>
        /// Identity fragment for annotations. There is no name column, so AnnotationID fills both
        /// id columns. The type code is the integer of EntityTypeCodes.ETC_ANNOTATION and the
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_ANNOTATION_ATTRIBUTE_IDENTITY = " tblAnnotation.AnnotationID AS EntityObjectID,tblAnnotation.AnnotationID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ANNOTATION + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact annotation load by AnnotationID with all position, page, Z-order and ownership
        /// columns. Every ...Name column, DocVersionIDName included, is a NULL placeholder.
        /// </summary>
        private static readonly string VIEW_ANNOTATION_COMPACT = " SELECT vtblAnnotation.AnnotationID,vtblAnnotation.DocVersionID,vtblAnnotation.AnnotatedText,vtblAnnotation.Properties,vtblAnnotation.AnnotationType,vtblAnnotation.X,vtblAnnotation.Y,vtblAnnotation.StampIDMask,vtblAnnotation.PageNumber,vtblAnnotation.Zorder,vtblAnnotation.ImageFileIDMask,vtblAnnotation.CreatedDate,vtblAnnotation.ModifiedDate,vtblAnnotation.CreatorID,vtblAnnotation.OwnerID,vtblAnnotation.OwningGroupID,vtblAnnotation.ModifiedByUserID,vtblAnnotation.SecurityLabelID,NULL AS DocVersionIDName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
                                                         " FROM (SELECT tblAnnotation.AnnotationID,tblAnnotation.DocVersionID,tblAnnotation.AnnotatedText,tblAnnotation.Properties,tblAnnotation.AnnotationType,tblAnnotation.X,tblAnnotation.Y,tblAnnotation.StampIDMask,tblAnnotation.PageNumber,tblAnnotation.Zorder,tblAnnotation.ImageFileIDMask,tblAnnotation.CreatedDate,tblAnnotation.ModifiedDate,tblAnnotation.CreatorID,tblAnnotation.OwnerID,tblAnnotation.OwningGroupID,tblAnnotation.ModifiedByUserID,tblAnnotation.SecurityLabelID " +
                                                         "       FROM ((%DERIVED_TABLE_OID) As v_tblAnnotation INNER JOIN tblAnnotation ON (tblAnnotation.AnnotationID = v_tblAnnotation.OID))) AS vtblAnnotation ";
        /// <summary>
        /// Full annotation form. DocVersionID is matched to tblDocVersions.FileID, so an annotation
        /// refers to one stored file version, and DocVersionIDName is that version's FileName. The
        /// version, creator, owner, modifier and owning group are inner joins and drop the
        /// annotation when a row is missing. Only the security label is a left join, which gives a
        /// NULL name when SecurityLabelID matches nothing.
        /// </summary>
        private static readonly string VIEW_ANNOTATION_ALL = " SELECT vtblAnnotation.AnnotationID,vtblAnnotation.DocVersionID,vtblAnnotation.AnnotatedText,vtblAnnotation.Properties,vtblAnnotation.AnnotationType,vtblAnnotation.X,vtblAnnotation.Y,vtblAnnotation.StampIDMask,vtblAnnotation.PageNumber,vtblAnnotation.Zorder,vtblAnnotation.ImageFileIDMask,vtblAnnotation.CreatedDate,vtblAnnotation.ModifiedDate,vtblAnnotation.CreatorID,vtblAnnotation.OwnerID,vtblAnnotation.OwningGroupID,vtblAnnotation.ModifiedByUserID,vtblAnnotation.SecurityLabelID,tblDocVersions.FileName AS DocVersionIDName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
                                           " FROM (((((((SELECT tblAnnotation.AnnotationID,tblAnnotation.DocVersionID,tblAnnotation.AnnotatedText,tblAnnotation.Properties,tblAnnotation.AnnotationType,tblAnnotation.X,tblAnnotation.Y,tblAnnotation.StampIDMask,tblAnnotation.PageNumber,tblAnnotation.Zorder,tblAnnotation.ImageFileIDMask,tblAnnotation.CreatedDate,tblAnnotation.ModifiedDate,tblAnnotation.CreatorID,tblAnnotation.OwnerID,tblAnnotation.OwningGroupID,tblAnnotation.ModifiedByUserID,tblAnnotation.SecurityLabelID " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblAnnotation INNER JOIN tblAnnotation ON (tblAnnotation.AnnotationID = v_tblAnnotation.OID))) AS vtblAnnotation " +
                                           "  INNER JOIN tblDocVersions ON vtblAnnotation.DocVersionID = tblDocVersions.FileID) INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblAnnotation.CreatorID) " +
                                           "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblAnnotation.OwnerID) " +
                                           "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblAnnotation.ModifiedByUserID) " +
                                           "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblAnnotation.OwningGroupID) " +
                                           "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblAnnotation.SecurityLabelID) ";

        /// <summary>
        /// Identity fragment for process log entries. ProcessID and ProcessName are not qualified
        /// with tblProcessLog, so the fragment only resolves where exactly one table in scope has
        /// columns with those names. The type code is the integer of
        /// EntityTypeCodes.ETC_PROCESSLOG.
        /// </summary>
        private static readonly string VIEW_PROCESSLOG_ATTRIBUTE_IDENTITY = " ProcessID AS EntityObjectID,ProcessName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_PROCESSLOG + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact process log load. Most columns in the inner SELECT are unqualified. They resolve
        /// to tblProcessLog only while the %DERIVED_TABLE_OID subquery exposes no column with the
        /// same name; CreatedDate and ModifiedDate are qualified. ProcessDefIDName, PriorityName
        /// and StartedByUserIDName are NULL.
        /// </summary>
        private static readonly string VIEW_PROCESSLOG_COMPACT = " SELECT vtblProcessLog.ProcessID,vtblProcessLog.ProcessName,vtblProcessLog.CreatedOn,vtblProcessLog.StartedOn,vtblProcessLog.FinishedOn,vtblProcessLog.ScheduledStartTime,vtblProcessLog.ScheduledEndTime,vtblProcessLog.ScheduledTimeout,vtblProcessLog.ProcessDefID,NULL AS ProcessDefIDName,vtblProcessLog.Priority,NULL AS PriorityName,vtblProcessLog.StartedByUserID,vtblProcessLog.CreatedDate,vtblProcessLog.ModifiedDate,NULL AS StartedByUserIDName " +
                                                 " FROM (SELECT tblProcessLog.ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,Priority,StartedByUserID,tblProcessLog.CreatedDate,tblProcessLog.ModifiedDate " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblProcessLog INNER JOIN tblProcessLog ON (tblProcessLog.ProcessID = v_tblProcessLog.OID))) AS vtblProcessLog ";
        /// <summary>
        /// Full process log form. StartedByUserID resolves through tblUserAudit.AuditID and
        /// Priority through 'PriorityLevelEnum' labels, both by inner join, so an entry lacking
        /// either is left out. ProcessDefIDName stays NULL in this form as well.
        /// </summary>
        private static readonly string VIEW_PROCESSLOG_ALL = " SELECT vtblProcessLog.ProcessID,vtblProcessLog.ProcessName,vtblProcessLog.CreatedOn,vtblProcessLog.StartedOn,vtblProcessLog.FinishedOn,vtblProcessLog.ScheduledStartTime,vtblProcessLog.ScheduledEndTime,vtblProcessLog.ScheduledTimeout,vtblProcessLog.ProcessDefID,NULL AS ProcessDefIDName,vtblProcessLog.Priority,tblStringData.DataLabel AS PriorityName,vtblProcessLog.StartedByUserID,vtblProcessLog.CreatedDate,vtblProcessLog.ModifiedDate,tblUserAudit.UserFullName AS StartedByUserIDName " +
                                             " FROM (((SELECT tblProcessLog.ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,Priority,StartedByUserID,tblProcessLog.CreatedDate,tblProcessLog.ModifiedDate " +
                                             "       FROM ((%DERIVED_TABLE_OID) As v_tblProcessLog INNER JOIN tblProcessLog ON (tblProcessLog.ProcessID = v_tblProcessLog.OID))) AS vtblProcessLog " +
                                             "  INNER JOIN tblUserAudit On tblUserAudit.AuditID = vtblProcessLog.StartedByUserID) " +
                                             "  INNER JOIN tblStringData ON (tblStringData.EnumTypeName = 'PriorityLevelEnum' AND tblStringData.DataValue = vtblProcessLog.Priority)) ";

        /// <summary>
        /// Identity fragment for list entries; it needs tblListData in scope. ListLabel is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_LISTDATA, and both versions
        /// are 0.
        /// </summary>
        private static readonly string VIEW_LISTDATA_ATTRIBUTE_IDENTITY = " tblListData.ListDataID AS EntityObjectID,tblListData.ListLabel AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_LISTDATA + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact load of list entries by ListDataID. It returns the value, the label and the
        /// owning FieldListID, with FieldListIDName as a NULL placeholder.
        /// </summary>
        private static readonly string VIEW_LISTDATA_COMPACT = " SELECT vtblListData.ListDataID,vtblListData.FieldListID,vtblListData.ListValue,vtblListData.ListLabel,NULL AS FieldListIDName " +
                                                     " FROM (SELECT tblListData.ListDataID,tblListData.FieldListID,tblListData.ListValue,tblListData.ListLabel " +
                                                     "       FROM ((%DERIVED_TABLE_OID) As v_tblListData INNER JOIN tblListData ON (tblListData.ListDataID = v_tblListData.OID))) AS vtblListData ";
        /// <summary>
        /// Full list-entry form. It inner-joins tblFieldList on FieldListID and reports that row's
        /// SchemaName as FieldListIDName, so an entry whose field list row is missing is not
        /// returned.
        /// </summary>
        private static readonly string VIEW_LISTDATA_ALL = " SELECT vtblListData.ListDataID,vtblListData.FieldListID,vtblListData.ListValue,vtblListData.ListLabel,tblFieldList.SchemaName AS FieldListIDName " +
                                                " FROM ((SELECT tblListData.ListDataID,tblListData.FieldListID,tblListData.ListValue,tblListData.ListLabel " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblListData INNER JOIN tblListData ON (tblListData.ListDataID = v_tblListData.OID))) AS vtblListData " +
                                                "  INNER JOIN tblFieldList ON vtblListData.FieldListID = tblFieldList.FieldListID) ";

        /// <summary>
        /// Identity fragment for entity definitions in tblEntity. EntityName is the display name,
        /// the code is the integer of EntityTypeCodes.ETC_ENTITYMETADATA, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_ENTITYMETADATA_ATTRIBUTE_IDENTITY = " tblEntity.EntityID AS EntityObjectID,tblEntity.EntityName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ENTITYMETADATA + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact load of entity definitions from tblEntity by EntityID, with every flag, link and
        /// publish column as stored. CreatorIDName and RetentionLabelIDName are NULL.
        /// </summary>
        private static readonly string VIEW_ENTITYMETADATA_COMPACT = " SELECT vtblEntity.EntityID,vtblEntity.EntityName,vtblEntity.Description,vtblEntity.EntityType,vtblEntity.SchemaName,vtblEntity.Alias,vtblEntity.LogicalName,vtblEntity.CollectionName,vtblEntity.IsIntersect,vtblEntity.IsCustomEntity,vtblEntity.ModifiedDate,vtblEntity.CreatorID,vtblEntity.IsSecureEntity,vtblEntity.IsHidden,vtblEntity.IsChildEntity,vtblEntity.IsLookupEntity,vtblEntity.IsPKPlatformGenerated,vtblEntity.PublishState,vtblEntity.EntityTypeCode,vtblEntity.CreatedDate,vtblEntity.IsVirtual,vtblEntity.LinkedTo,vtblEntity.InheritsFrom,vtblEntity.AssociatedEntityLinkMask,vtblEntity.IsReplicated,vtblEntity.IsAudited,vtblEntity.RetentionLabelID,NULL AS CreatorIDName,NULL AS RetentionLabelIDName " +
                                                      " FROM (SELECT tblEntity.EntityID,tblEntity.EntityName,tblEntity.Description,tblEntity.EntityType,tblEntity.SchemaName,tblEntity.Alias,tblEntity.LogicalName,tblEntity.CollectionName,tblEntity.IsIntersect,tblEntity.IsCustomEntity,tblEntity.ModifiedDate,tblEntity.CreatorID,tblEntity.IsSecureEntity,tblEntity.IsHidden,tblEntity.IsChildEntity,tblEntity.IsLookupEntity,tblEntity.IsPKPlatformGenerated,tblEntity.PublishState,tblEntity.EntityTypeCode,tblEntity.CreatedDate,tblEntity.IsVirtual,tblEntity.LinkedTo,tblEntity.InheritsFrom,tblEntity.AssociatedEntityLinkMask,tblEntity.IsReplicated,tblEntity.IsAudited,tblEntity.RetentionLabelID " +
                                                      "       FROM ((%DERIVED_TABLE_OID) As v_tblEntity INNER JOIN tblEntity ON (tblEntity.EntityID = v_tblEntity.OID))) AS vtblEntity ";
        /// <summary>
        /// Full entity definition form. CreatorID is matched to tblUserAudit.AuditID by inner join,
        /// so a definition whose creator audit row is missing drops out. RetentionLabelID is
        /// left-joined to tblRetentionLabel, which gives a NULL RetentionLabelIDName when no label
        /// is set or the label is not found.
        /// </summary>
        private static readonly string VIEW_ENTITYMETADATA_ALL = " SELECT vtblEntity.EntityID,vtblEntity.EntityName,vtblEntity.Description,vtblEntity.EntityType,vtblEntity.SchemaName,vtblEntity.Alias,vtblEntity.LogicalName,vtblEntity.CollectionName,vtblEntity.IsIntersect,vtblEntity.IsCustomEntity,vtblEntity.ModifiedDate,vtblEntity.CreatorID,vtblEntity.IsSecureEntity,vtblEntity.IsHidden,vtblEntity.IsChildEntity,vtblEntity.IsLookupEntity,vtblEntity.IsPKPlatformGenerated,vtblEntity.PublishState,vtblEntity.EntityTypeCode,vtblEntity.CreatedDate,vtblEntity.IsVirtual,vtblEntity.LinkedTo,vtblEntity.InheritsFrom,vtblEntity.AssociatedEntityLinkMask,vtblEntity.IsReplicated,vtblEntity.IsAudited,vtblEntity.RetentionLabelID,tblUserAudit.UserFullName AS CreatorIDName,tblRetentionLabel.DisplayName AS RetentionLabelIDName " +
                                               " FROM (((SELECT tblEntity.EntityID,tblEntity.EntityName,tblEntity.Description,tblEntity.EntityType,tblEntity.SchemaName,tblEntity.Alias,tblEntity.LogicalName,tblEntity.CollectionName,tblEntity.IsIntersect,tblEntity.IsCustomEntity,tblEntity.ModifiedDate,tblEntity.CreatorID,tblEntity.IsSecureEntity,tblEntity.IsHidden,tblEntity.IsChildEntity,tblEntity.IsLookupEntity,tblEntity.IsPKPlatformGenerated,tblEntity.PublishState,tblEntity.EntityTypeCode,tblEntity.CreatedDate,tblEntity.IsVirtual,tblEntity.LinkedTo,tblEntity.InheritsFrom,tblEntity.AssociatedEntityLinkMask,tblEntity.IsReplicated,tblEntity.IsAudited,tblEntity.RetentionLabelID " +
                                               "       FROM ((%DERIVED_TABLE_OID) As v_tblEntity INNER JOIN tblEntity ON (tblEntity.EntityID = v_tblEntity.OID))) AS vtblEntity " +
                                               "  INNER JOIN tblUserAudit ON vtblEntity.CreatorID = tblUserAudit.AuditID) " +
                                               "  LEFT JOIN tblRetentionLabel ON vtblEntity.RetentionLabelID = tblRetentionLabel.RetentionLabelID) ";

        /// <summary>
        /// Identity fragment for attribute rows in tblFieldList. FieldName is the display name, the
        /// code is the integer of EntityTypeCodes.ETC_ATTRIBUTEEMETADATA, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_IDENTITY = " tblFieldList.FieldListID AS EntityObjectID,tblFieldList.FieldName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ATTRIBUTEEMETADATA + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";

        /// <summary>
        /// Identity fragment for field groups; it needs tblFieldGroup in scope. GroupName is the
        /// display name and the code is the integer of EntityTypeCodes.ETC_FIELDGROUP.
        /// </summary>
        private static readonly string VIEW_FIELDGROUP_ATTRIBUTE_IDENTITY = " tblFieldGroup.FieldGroupID AS EntityObjectID,tblFieldGroup.GroupName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_FIELDGROUP + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact field group load by FieldGroupID, returning name, list order and owning
        /// EntityID. EntityIDName and EntityTypeCodeName are NULL.
        /// </summary>
        private static readonly string VIEW_FIELDGROUP_COMPACT = " SELECT vtblFieldGroup.FieldGroupID,vtblFieldGroup.GroupName,vtblFieldGroup.ListOrder,vtblFieldGroup.EntityID,NULL AS EntityIDName,NULL AS EntityTypeCodeName " +
                                                 " FROM (SELECT tblFieldGroup.FieldGroupID,tblFieldGroup.GroupName,tblFieldGroup.ListOrder,tblFieldGroup.EntityID " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblFieldGroup INNER JOIN tblFieldGroup ON (tblFieldGroup.FieldGroupID = v_tblFieldGroup.OID))) AS vtblFieldGroup ";
        /// <summary>
        /// Full field group form. It inner-joins tblEntity on EntityID, so a group whose entity row
        /// is missing is not returned, and it fills both EntityIDName and EntityTypeCodeName from
        /// that entity's EntityName.
        /// </summary>
        private static readonly string VIEW_FIELDGROUP_ALL = " SELECT vtblFieldGroup.FieldGroupID,vtblFieldGroup.GroupName,vtblFieldGroup.ListOrder,vtblFieldGroup.EntityID,tblEntity.EntityName AS EntityIDName,tblEntity.EntityName AS EntityTypeCodeName " +
                                            " FROM ((SELECT tblFieldGroup.FieldGroupID,tblFieldGroup.GroupName,tblFieldGroup.ListOrder,tblFieldGroup.EntityID " +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblFieldGroup INNER JOIN tblFieldGroup ON (tblFieldGroup.FieldGroupID = v_tblFieldGroup.OID))) AS vtblFieldGroup " +
                                            "  INNER JOIN tblEntity ON tblEntity.EntityID = vtblFieldGroup.EntityID) ";

        /// <summary>
        /// Identity fragment for file templates; it needs tblFileTemplates in scope. TemplateName
        /// is the display name and the code is the integer of EntityTypeCodes.ETC_FILETEMPLATES.
        /// </summary>
        private static readonly string VIEW_FILETEMPLATE_ATTRIBUTE_IDENTITY = " tblFileTemplates.FileTemplateID AS EntityObjectID,tblFileTemplates.TemplateName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_FILETEMPLATES + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads file templates by FileTemplateID. It returns file type, MIME type, list order and
        /// ClientAttributeMask as stored, with no lookups.
        /// </summary>
        private static readonly string VIEW_FILETEMPLATE_COMPACT = " SELECT vtblFileTemplates.FileTemplateID,vtblFileTemplates.TemplateName,vtblFileTemplates.FileType,vtblFileTemplates.MimeType,vtblFileTemplates.ListOrder,vtblFileTemplates.ClientAttributeMask,vtblFileTemplates.CreatedDate,vtblFileTemplates.ModifiedDate " +
                                                     " FROM (SELECT tblFileTemplates.FileTemplateID,tblFileTemplates.TemplateName,tblFileTemplates.FileType,tblFileTemplates.MimeType,tblFileTemplates.ListOrder,tblFileTemplates.ClientAttributeMask,tblFileTemplates.CreatedDate,tblFileTemplates.ModifiedDate " +
                                                     "       FROM ((%DERIVED_TABLE_OID) As v_tblFileTemplates INNER JOIN tblFileTemplates ON (tblFileTemplates.FileTemplateID = v_tblFileTemplates.OID))) AS vtblFileTemplates ";
        /// <summary>
        /// Same query text as VIEW_FILETEMPLATE_COMPACT. Templates have no names to resolve, so
        /// both forms return identical results.
        /// </summary>
        private static readonly string VIEW_FILETEMPLATE_ALL = " SELECT vtblFileTemplates.FileTemplateID,vtblFileTemplates.TemplateName,vtblFileTemplates.FileType,vtblFileTemplates.MimeType,vtblFileTemplates.ListOrder,vtblFileTemplates.ClientAttributeMask,vtblFileTemplates.CreatedDate,vtblFileTemplates.ModifiedDate " +
                                               " FROM (SELECT tblFileTemplates.FileTemplateID,tblFileTemplates.TemplateName,tblFileTemplates.FileType,tblFileTemplates.MimeType,tblFileTemplates.ListOrder,tblFileTemplates.ClientAttributeMask,tblFileTemplates.CreatedDate,tblFileTemplates.ModifiedDate " +
                                               "       FROM ((%DERIVED_TABLE_OID) As v_tblFileTemplates INNER JOIN tblFileTemplates ON (tblFileTemplates.FileTemplateID = v_tblFileTemplates.OID))) AS vtblFileTemplates ";

        /// <summary>
        /// Identity fragment for stamps; it needs tblStamp in scope. StampLabel is the display
        /// name, the code is the integer of EntityTypeCodes.ETC_STAMP, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_STAMP_ATTRIBUTE_IDENTITY = " tblStamp.StampID AS EntityObjectID,tblStamp.StampLabel AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_STAMP + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact stamp load by StampID with system, edit, type and ownership columns. The five
        /// ...Name columns are NULL placeholders.
        /// </summary>
        private static readonly string VIEW_STAMP_COMPACT = " SELECT vtblStamp.StampID,vtblStamp.StampLabel,vtblStamp.IsSystemDefined,vtblStamp.EditMask,vtblStamp.SDID,vtblStamp.OwnerID,vtblStamp.OwningGroupID,vtblStamp.CreatorID,vtblStamp.CreatedDate,vtblStamp.ModifiedDate,vtblStamp.StampTypeMask,vtblStamp.ModifiedByUserID,vtblStamp.SecurityLabelID,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
                                              " FROM (SELECT tblStamp.StampID,tblStamp.StampLabel,tblStamp.IsSystemDefined,tblStamp.EditMask,tblStamp.SDID,tblStamp.OwnerID,tblStamp.OwningGroupID,tblStamp.CreatorID,tblStamp.CreatedDate,tblStamp.ModifiedDate,tblStamp.StampTypeMask,tblStamp.ModifiedByUserID,tblStamp.SecurityLabelID " +
                                              "       FROM ((%DERIVED_TABLE_OID) As v_tblStamp INNER JOIN tblStamp ON (tblStamp.StampID = v_tblStamp.OID))) AS vtblStamp ";
        /// <summary>
        /// Full stamp form. Creator and modifier resolve through tblUserAudit.AuditID, owner
        /// through tblUsers.UserID, and the owning group through tblGroups. All four are inner
        /// joins, so a missing row drops the stamp. Only the security label is left-joined, which
        /// gives a NULL SecurityLabelIDName when no label matches.
        /// </summary>
        private static readonly string VIEW_STAMP_ALL = " SELECT vtblStamp.StampID,vtblStamp.StampLabel,vtblStamp.IsSystemDefined,vtblStamp.EditMask,vtblStamp.SDID,vtblStamp.OwnerID,vtblStamp.OwningGroupID,vtblStamp.CreatorID,vtblStamp.CreatedDate,vtblStamp.ModifiedDate,vtblStamp.StampTypeMask,vtblStamp.ModifiedByUserID,vtblStamp.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
                                         " FROM ((((((SELECT tblStamp.StampID,tblStamp.StampLabel,tblStamp.IsSystemDefined,tblStamp.EditMask,tblStamp.SDID,tblStamp.OwnerID,tblStamp.OwningGroupID,tblStamp.CreatorID,tblStamp.CreatedDate,tblStamp.ModifiedDate,tblStamp.StampTypeMask,tblStamp.ModifiedByUserID,tblStamp.SecurityLabelID " +
                                         "       FROM ((%DERIVED_TABLE_OID) As v_tblStamp INNER JOIN tblStamp ON (tblStamp.StampID = v_tblStamp.OID))) AS vtblStamp " +
                                         "  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblStamp.CreatorID) " +
                                         "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblStamp.OwnerID) " +
                                         "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblStamp.ModifiedByUserID) " +
                                         "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblStamp.OwningGroupID) " +
                                         "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblStamp.SecurityLabelID) ";

        /// <summary>
        /// Identity fragment for saved reports; it needs tblReports in scope. ReportName is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_SAVEDREPORT, and both
        /// versions are 0.
        /// </summary>
        private static readonly string  VIEW_SAVEDREPORT_ATTRIBUTE_IDENTITY = " tblReports.ReportID AS EntityObjectID,tblReports.ReportName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_SAVEDREPORT + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact saved report load by ReportID. It includes the stored QueryXML and LayoutXML, so
        /// rows can be large. The type, label and user ...Name columns are NULL.
        /// </summary>
        private static readonly string  VIEW_SAVEDREPORT_COMPACT = " SELECT vtblReports.ReportID,vtblReports.ReportName,vtblReports.ReportType,vtblReports.IsParameterized,vtblReports.DisplayPosition,vtblReports.CreatorID,vtblReports.OwnerID,vtblReports.OwningGroupID,vtblReports.CreatedDate,vtblReports.ModifiedDate,vtblReports.ModifiedByUserID,vtblReports.IsSystemDefined,vtblReports.EntityTypeCode,vtblReports.IsDefault,vtblReports.QueryXML,vtblReports.LayoutXML,vtblReports.SecurityLabelID,NULL AS EntityTypeCodeName,NULL AS ReportTypeName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
                                                    " FROM (SELECT tblReports.ReportID,tblReports.ReportName,tblReports.ReportType,tblReports.IsParameterized,tblReports.DisplayPosition,tblReports.CreatorID,tblReports.OwnerID,tblReports.OwningGroupID,tblReports.CreatedDate,tblReports.ModifiedDate,tblReports.ModifiedByUserID,tblReports.IsSystemDefined,tblReports.EntityTypeCode,tblReports.IsDefault,tblReports.QueryXML,tblReports.LayoutXML,tblReports.SecurityLabelID " +
                                                    "       FROM ((%DERIVED_TABLE_OID) As v_tblReports INNER JOIN tblReports ON (tblReports.ReportID = v_tblReports.OID))) AS vtblReports ";
        /// <summary>
        /// Full saved report form. Owner, creator, modifier and owning group are inner joins with
        /// the usual split between tblUsers and tblUserAudit. Security label, 'EntityTypeCodeEnum'
        /// and 'ReportTypeEnum' are left joins, so a report whose codes have no label rows still
        /// loads, with NULL names for them.
        /// </summary>
        private static readonly string  VIEW_SAVEDREPORT_ALL = " SELECT vtblReports.ReportID,vtblReports.ReportName,vtblReports.ReportType,vtblReports.IsParameterized,vtblReports.DisplayPosition,vtblReports.CreatorID,vtblReports.OwnerID,vtblReports.OwningGroupID,vtblReports.CreatedDate,vtblReports.ModifiedDate,vtblReports.ModifiedByUserID,vtblReports.IsSystemDefined,vtblReports.EntityTypeCode,vtblReports.IsDefault,vtblReports.QueryXML,vtblReports.LayoutXML,vtblReports.SecurityLabelID,tblStringData.DataLabel AS EntityTypeCodeName,reporttype.DataLabel AS ReportTypeName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
                                             " FROM ((((((((SELECT tblReports.ReportID,tblReports.ReportName,tblReports.ReportType,tblReports.IsParameterized,tblReports.DisplayPosition,tblReports.CreatorID,tblReports.OwnerID,tblReports.OwningGroupID,tblReports.CreatedDate,tblReports.ModifiedDate,tblReports.ModifiedByUserID,tblReports.IsSystemDefined,tblReports.EntityTypeCode,tblReports.IsDefault,tblReports.QueryXML,tblReports.LayoutXML,tblReports.SecurityLabelID " +
                                             "       FROM ((%DERIVED_TABLE_OID) As v_tblReports INNER JOIN tblReports ON (tblReports.ReportID = v_tblReports.OID))) AS vtblReports " +
                                             "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblReports.OwnerID) " +
                                             "  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblReports.CreatorID) " +
                                             "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblReports.ModifiedByUserID) " +
                                             "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblReports.OwningGroupID) " +
                                             "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblReports.SecurityLabelID) " +
                                             "  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblReports.EntityTypeCode)) " +
                                             "  LEFT JOIN tblStringData AS reporttype ON (reporttype.EnumTypeName = 'ReportTypeEnum' AND reporttype.DataValue = vtblReports.ReportType)) ";

        /// <summary>
        /// Identity fragment for saved queries; it needs tblQueries in scope. QueryName is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_SAVEDQUERY, and both
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_SAVEDQUERY_ATTRIBUTE_IDENTITY = " tblQueries.QueryID AS EntityObjectID,tblQueries.QueryName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_SAVEDQUERY + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact saved query load by QueryID, including the stored QueryXML. Type, label and user
        /// names are NULL placeholders.
        /// </summary>
        private static readonly string VIEW_SAVEDQUERY_COMPACT = " SELECT vtblQueries.QueryID,vtblQueries.QueryName,vtblQueries.IsParameterized,vtblQueries.DisplayPosition,vtblQueries.CreatorID,vtblQueries.OwnerID,vtblQueries.OwningGroupID,vtblQueries.CreatedDate,vtblQueries.ModifiedDate,vtblQueries.ModifiedByUserID,vtblQueries.IsSystemDefined,vtblQueries.EntityTypeCode,vtblQueries.IsDefault,vtblQueries.QueryXML,vtblQueries.SecurityLabelID,NULL AS EntityTypeCodeName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
                                                 " FROM (SELECT tblQueries.QueryID,tblQueries.QueryName,tblQueries.IsParameterized,tblQueries.DisplayPosition,tblQueries.CreatorID,tblQueries.OwnerID,tblQueries.OwningGroupID,tblQueries.CreatedDate,tblQueries.ModifiedDate,tblQueries.ModifiedByUserID,tblQueries.IsSystemDefined,tblQueries.EntityTypeCode,tblQueries.IsDefault,tblQueries.QueryXML,tblQueries.SecurityLabelID " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblQueries INNER JOIN tblQueries ON (tblQueries.QueryID = v_tblQueries.OID))) AS vtblQueries ";
        /// <summary>
        /// Full saved query form. It uses the same ownership joins as saved reports: owner via
        /// tblUsers, creator and modifier via tblUserAudit, group via tblGroups, all inner. The
        /// security label and the 'EntityTypeCodeEnum' label are left joins, so those names may be
        /// NULL.
        /// </summary>
        private static readonly string VIEW_SAVEDQUERY_ALL = " SELECT vtblQueries.QueryID,vtblQueries.QueryName,vtblQueries.IsParameterized,vtblQueries.DisplayPosition,vtblQueries.CreatorID,vtblQueries.OwnerID,vtblQueries.OwningGroupID,vtblQueries.CreatedDate,vtblQueries.ModifiedDate,vtblQueries.ModifiedByUserID,vtblQueries.IsSystemDefined,vtblQueries.EntityTypeCode,vtblQueries.IsDefault,vtblQueries.QueryXML,vtblQueries.SecurityLabelID,tblStringData.DataLabel AS EntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
                                             " FROM (((((((SELECT tblQueries.QueryID,tblQueries.QueryName,tblQueries.IsParameterized,tblQueries.DisplayPosition,tblQueries.CreatorID,tblQueries.OwnerID,tblQueries.OwningGroupID,tblQueries.CreatedDate,tblQueries.ModifiedDate,tblQueries.ModifiedByUserID,tblQueries.IsSystemDefined,tblQueries.EntityTypeCode,tblQueries.IsDefault,tblQueries.QueryXML,tblQueries.SecurityLabelID " +
                                             "       FROM ((%DERIVED_TABLE_OID) As v_tblQueries INNER JOIN tblQueries ON (tblQueries.QueryID = v_tblQueries.OID))) AS vtblQueries " +
                                             "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblQueries.OwnerID) " +
                                             "  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblQueries.CreatorID) " +
                                             "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblQueries.ModifiedByUserID) " +
                                             "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblQueries.OwningGroupID) " +
                                             "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblQueries.SecurityLabelID) " +
                                             "  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblQueries.EntityTypeCode)) ";

        /// <summary>
        /// Identity fragment for users; it needs tblUsers in scope. UserFullName is the display
        /// name, the code is the integer of EntityTypeCodes.ETC_USER, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_USER_ATTRIBUTE_IDENTITY = " tblUsers.UserID AS EntityObjectID,tblUsers.UserFullName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_USER + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads users by UserID. Even this compact form left-joins tblAddress twice: the row with
        /// AddressNumber 1 fills the Ads1_ columns and the row with AddressNumber 2 fills the Ads2_
        /// columns. A user lacking either address gets NULLs there, and two address rows with the
        /// same number for one user return the user twice. PrimaryGroupIDName and
        /// AuthenticationModeName are NULL.
        /// </summary>
        private static readonly string VIEW_USER_COMPACT = " SELECT vtblUsers.UserID,vtblUsers.Title,vtblUsers.FirstName,vtblUsers.LastName,vtblUsers.PrimaryGroupID,vtblUsers.CreatedDate,vtblUsers.ModifiedDate,vtblUsers.UserName,vtblUsers.UserFullName,vtblUsers.UserPassword,vtblUsers.UserEmailID,vtblUsers.PhoneNumber,vtblUsers.Fax,vtblUsers.MobileNumber,vtblUsers.Deactivated,vtblUsers.MustChangePassword,vtblUsers.CannotChangePassword,vtblUsers.PasswordNeverExpires,vtblUsers.IsSystemDefined,vtblUsers.IsLocked,vtblUsers.PasswordLastModified,vtblUsers.LogonAttempts,vtblUsers.EncryptionType,vtblUsers.AccessTypeMask,vtblUsers.ExtendedData,vtblUsers.UserType,vtblUsers.AuthenticationMode,vtblUsers.DomainUserSID, " +
                                                   "   Ads1.AddressID AS Ads1_ID,Ads1.Line1 AS Ads1_Street1,Ads1.Line2 AS Ads1_Street2,Ads1.Line3 AS Ads1_Street3,Ads1.City AS Ads1_City,Ads1.State AS Ads1_State,Ads1.ZipCode As Ads1_ZipCode,Ads1.Country AS Ads1_Country,Ads2.AddressID AS Ads2_ID,Ads2.Line1 AS Ads2_Street1,Ads2.Line2 AS Ads2_Street2,Ads2.Line3 AS Ads2_Street3,Ads2.City AS Ads2_City,Ads2.State AS Ads2_State,Ads2.ZipCode AS Ads2_ZipeCode,Ads2.Country AS Ads2_Country,NULL AS PrimaryGroupIDName,NULL AS AuthenticationModeName " +
                                                   " FROM (((SELECT tblUsers.UserID,tblUsers.Title,tblUsers.FirstName,tblUsers.LastName,tblUsers.PrimaryGroupID,tblUsers.CreatedDate,tblUsers.ModifiedDate,tblUsers.UserName,tblUsers.UserFullName,tblUsers.UserPassword,tblUsers.UserEmailID,tblUsers.PhoneNumber,tblUsers.Fax,tblUsers.MobileNumber,tblUsers.Deactivated,tblUsers.MustChangePassword,tblUsers.CannotChangePassword,tblUsers.PasswordNeverExpires,tblUsers.IsSystemDefined,tblUsers.IsLocked,tblUsers.PasswordLastModified,tblUsers.LogonAttempts,tblUsers.EncryptionType,tblUsers.AccessTypeMask,tblUsers.ExtendedData,tblUsers.UserType,tblUsers.AuthenticationMode,tblUsers.DomainUserSID " +
                                                   "       FROM ((%DERIVED_TABLE_OID) As v_tblUsers INNER JOIN tblUsers ON (tblUsers.UserID = v_tblUsers.OID))) AS vtblUsers " +
                                                   "  LEFT JOIN tblAddress Ads1 ON (vtblUsers.UserID = Ads1.UserID AND Ads1.AddressNumber = 1))" +
                                                   "  LEFT JOIN tblAddress Ads2 ON (vtblUsers.UserID = Ads2.UserID AND Ads2.AddressNumber = 2))";
        /// <summary>
        /// Full user form. Before the address joins it adds PrimaryGroupIDName from tblGroups and
        /// AuthenticationModeName from 'UserAuthenticationModeEnum' labels. Both are inner joins,
        /// so a user whose primary group row or mode label is missing is not returned here, even
        /// though VIEW_USER_COMPACT still returns that user. The address joins behave as in the
        /// compact form.
        /// </summary>
        private static readonly string VIEW_USER_ALL = " SELECT vtblUsers.UserID,vtblUsers.Title,vtblUsers.FirstName,vtblUsers.LastName,vtblUsers.PrimaryGroupID,vtblUsers.CreatedDate,vtblUsers.ModifiedDate,vtblUsers.UserName,vtblUsers.UserFullName,vtblUsers.UserPassword,vtblUsers.UserEmailID,vtblUsers.PhoneNumber,vtblUsers.Fax,vtblUsers.MobileNumber,vtblUsers.Deactivated,vtblUsers.MustChangePassword,vtblUsers.CannotChangePassword,vtblUsers.PasswordNeverExpires,vtblUsers.IsSystemDefined,vtblUsers.IsLocked,vtblUsers.PasswordLastModified,vtblUsers.LogonAttempts,vtblUsers.EncryptionType,vtblUsers.AccessTypeMask,vtblUsers.ExtendedData,vtblUsers.UserType,vtblUsers.AuthenticationMode,vtblUsers.DomainUserSID, " +
                                       "   Ads1.AddressID AS Ads1_ID,Ads1.Line1 AS Ads1_Street1,Ads1.Line2 AS Ads1_Street2,Ads1.Line3 AS Ads1_Street3,Ads1.City AS Ads1_City,Ads1.State AS Ads1_State,Ads1.ZipCode As Ads1_ZipCode,Ads1.Country AS Ads1_Country,Ads2.AddressID AS Ads2_ID,Ads2.Line1 AS Ads2_Street1,Ads2.Line2 AS Ads2_Street2,Ads2.Line3 AS Ads2_Street3,Ads2.City AS Ads2_City,Ads2.State AS Ads2_State,Ads2.ZipCode AS Ads2_ZipeCode,Ads2.Country AS Ads2_Country,tblGroups.GroupName AS PrimaryGroupIDName,uam.DataLabel AS AuthenticationModeName " +
                                       " FROM (((((SELECT tblUsers.UserID,tblUsers.Title,tblUsers.FirstName,tblUsers.LastName,tblUsers.PrimaryGroupID,tblUsers.CreatedDate,tblUsers.ModifiedDate,tblUsers.UserName,tblUsers.UserFullName,tblUsers.UserPassword,tblUsers.UserEmailID,tblUsers.PhoneNumber,tblUsers.Fax,tblUsers.MobileNumber,tblUsers.Deactivated,tblUsers.MustChangePassword,tblUsers.CannotChangePassword,tblUsers.PasswordNeverExpires,tblUsers.IsSystemDefined,tblUsers.IsLocked,tblUsers.PasswordLastModified,tblUsers.LogonAttempts,tblUsers.EncryptionType,tblUsers.AccessTypeMask,tblUsers.ExtendedData,tblUsers.UserType,tblUsers.AuthenticationMode,tblUsers.DomainUserSID " +
                                       "       FROM ((%DERIVED_TABLE_OID) As v_tblUsers INNER JOIN tblUsers ON (tblUsers.UserID = v_tblUsers.OID))) AS vtblUsers " +
                                       "  INNER JOIN tblGroups ON vtblUsers.PrimaryGroupID = tblGroups.GroupID) " +
                                       "  INNER JOIN tblStringData AS uam ON (uam.EnumTypeName = 'UserAuthenticationModeEnum' AND uam.DataValue = vtblUsers.AuthenticationMode)) " +
                                       "  LEFT JOIN tblAddress AS Ads1 ON (vtblUsers.UserID = Ads1.UserID AND Ads1.AddressNumber = 1))" +
                                       "  LEFT JOIN tblAddress AS Ads2 ON (vtblUsers.UserID = Ads2.UserID AND Ads2.AddressNumber = 2))";

        /// <summary>
        /// Identity fragment for groups; it needs tblGroups in scope. GroupName is the display
        /// name, the code is the integer of EntityTypeCodes.ETC_GROUP, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_GROUP_ATTRIBUTE_IDENTITY = " tblGroups.GroupID AS EntityObjectID,tblGroups.GroupName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_GROUP + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact group load by GroupID with description, flags and GroupParentID.
        /// GroupParentIDName is NULL.
        /// </summary>
        private static readonly string VIEW_GROUP_COMPACT = " SELECT vtblGroups.GroupID,vtblGroups.GroupName,vtblGroups.GroupDescription,vtblGroups.Deactivated,vtblGroups.IsSystemDefined,vtblGroups.IsHidden,vtblGroups.CreatedDate,vtblGroups.ModifiedDate,vtblGroups.GroupParentID,NULL AS GroupParentIDName " +
                                              " FROM (SELECT tblGroups.GroupID,tblGroups.GroupName,tblGroups.GroupDescription,tblGroups.Deactivated,tblGroups.IsSystemDefined,tblGroups.IsHidden,tblGroups.CreatedDate,tblGroups.ModifiedDate,tblGroups.GroupParentID " +
                                              "       FROM ((%DERIVED_TABLE_OID) As v_tblGroups INNER JOIN tblGroups ON (tblGroups.GroupID = v_tblGroups.OID))) AS vtblGroups ";
        /// <summary>
        /// Full group form. The parent is a left self-join on tblGroups aliased ParentGroup, so a
        /// group with no parent, or whose parent row is gone, still loads with a NULL
        /// GroupParentIDName.
        /// </summary>
        private static readonly string VIEW_GROUP_ALL = " SELECT vtblGroups.GroupID,vtblGroups.GroupName,vtblGroups.GroupDescription,vtblGroups.Deactivated,vtblGroups.IsSystemDefined,vtblGroups.IsHidden,vtblGroups.CreatedDate,vtblGroups.ModifiedDate,vtblGroups.GroupParentID,ParentGroup.GroupName AS GroupParentIDName " +
                                          " FROM ((SELECT tblGroups.GroupID,tblGroups.GroupName,tblGroups.GroupDescription,tblGroups.Deactivated,tblGroups.IsSystemDefined,tblGroups.IsHidden,tblGroups.CreatedDate,tblGroups.ModifiedDate,tblGroups.GroupParentID " +
                                          "       FROM ((%DERIVED_TABLE_OID) As v_tblGroups INNER JOIN tblGroups ON (tblGroups.GroupID = v_tblGroups.OID))) AS vtblGroups " +
                                          "  LEFT JOIN tblGroups AS ParentGroup ON vtblGroups.GroupParentID = ParentGroup.GroupID) ";

        /// <summary>
        /// Identity fragment for special groups; it needs tblSpecialGroups in scope.
        /// SpecialGroupName is the display name and the code is the integer of
        /// EntityTypeCodes.ETC_SPECIALGROUPS.
        /// </summary>
        private static readonly string VIEW_SP_GROUP_ATTRIBUTE_IDENTITY = " tblSpecialGroups.SpecialGroupID AS EntityObjectID,tblSpecialGroups.SpecialGroupName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_SPECIALGROUPS + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads special groups by SpecialGroupID, returning name, description and dates only.
        /// </summary>
        private static readonly string VIEW_SP_GROUP_COMPACT = " SELECT vtblSpecialGroups.SpecialGroupID,vtblSpecialGroups.SpecialGroupName,vtblSpecialGroups.Description,vtblSpecialGroups.CreatedDate,vtblSpecialGroups.ModifiedDate " +
                                                 " FROM (SELECT tblSpecialGroups.SpecialGroupID,tblSpecialGroups.SpecialGroupName,tblSpecialGroups.Description,tblSpecialGroups.CreatedDate,tblSpecialGroups.ModifiedDate " +
                                                 "       FROM ((%DERIVED_TABLE_OID) As v_tblSpecialGroups INNER JOIN tblSpecialGroups ON (tblSpecialGroups.SpecialGroupID = v_tblSpecialGroups.OID))) AS vtblSpecialGroups ";
        /// <summary>
        /// Same query text as VIEW_SP_GROUP_COMPACT. Special groups have no references to resolve.
        /// </summary>
        private static readonly string VIEW_SP_GROUP_ALL = " SELECT vtblSpecialGroups.SpecialGroupID,vtblSpecialGroups.SpecialGroupName,vtblSpecialGroups.Description,vtblSpecialGroups.CreatedDate,vtblSpecialGroups.ModifiedDate " +
                                                " FROM (SELECT tblSpecialGroups.SpecialGroupID,tblSpecialGroups.SpecialGroupName,tblSpecialGroups.Description,tblSpecialGroups.CreatedDate,tblSpecialGroups.ModifiedDate " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblSpecialGroups INNER JOIN tblSpecialGroups ON (tblSpecialGroups.SpecialGroupID = v_tblSpecialGroups.OID))) AS vtblSpecialGroups ";

        /// <summary>
        /// Identity fragment for roles; it needs tblRoles in scope. RoleName is the display name,
        /// the code is the integer of EntityTypeCodes.ETC_ROLE, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_ROLE_ATTRIBUTE_IDENTITY = " tblRoles.RoleID AS EntityObjectID,tblRoles.RoleName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ROLE + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads roles by RoleID, returning name, description, the system flag and dates.
        /// </summary>
        private static readonly string VIEW_ROLE_COMPACT = " SELECT vtblRoles.RoleID,vtblRoles.RoleName,vtblRoles.RoleDescription,vtblRoles.IsSystemDefined,vtblRoles.CreatedDate,vtblRoles.ModifiedDate " +
                                           " FROM (SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.RoleDescription,tblRoles.IsSystemDefined,tblRoles.CreatedDate,tblRoles.ModifiedDate " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblRoles INNER JOIN tblRoles ON (tblRoles.RoleID = v_tblRoles.OID))) AS vtblRoles ";
        /// <summary>
        /// Same query text as VIEW_ROLE_COMPACT. Roles carry nothing to look up, so both forms
        /// match.
        /// </summary>
        private static readonly string VIEW_ROLE_ALL = " SELECT vtblRoles.RoleID,vtblRoles.RoleName,vtblRoles.RoleDescription,vtblRoles.IsSystemDefined,vtblRoles.CreatedDate,vtblRoles.ModifiedDate " +
                                       " FROM (SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.RoleDescription,tblRoles.IsSystemDefined,tblRoles.CreatedDate,tblRoles.ModifiedDate " +
                                       "       FROM ((%DERIVED_TABLE_OID) As v_tblRoles INNER JOIN tblRoles ON (tblRoles.RoleID = v_tblRoles.OID))) AS vtblRoles ";

        /// <summary>
        /// Identity fragment for enum label rows in tblStringData. EnumTypeName is the display
        /// name, so every label of one enum shares the same display name and only StringDataID
        /// tells them apart. The code is the integer of EntityTypeCodes.ETC_STRINGDATA.
        /// </summary>
        private static readonly string VIEW_STRINGDATA_ATTRIBUTE_IDENTITY = " tblStringData.StringDataID AS EntityObjectID,tblStringData.EnumTypeName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_STRINGDATA + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads label rows by StringDataID, returning EnumTypeName, DataValue and DataLabel, which
        /// are the three columns every enum lookup elsewhere in this file matches on or reads. Rows
        /// with Deleted set are still returned, because nothing here filters on that column.
        /// </summary>
        private static readonly string VIEW_STRINGDATA_COMPACT = " SELECT vtblStringData.StringDataID,vtblStringData.EnumTypeName,vtblStringData.DataValue,vtblStringData.DataLabel,vtblStringData.CreatedDate,vtblStringData.ModifiedDate,vtblStringData.Deleted " +
                                                   " FROM (SELECT tblStringData.StringDataID,tblStringData.EnumTypeName,tblStringData.DataValue,tblStringData.DataLabel,tblStringData.CreatedDate,tblStringData.ModifiedDate,tblStringData.Deleted " +
                                                   "       FROM ((%DERIVED_TABLE_OID) As v_tblStringData INNER JOIN tblStringData ON (tblStringData.StringDataID = v_tblStringData.OID))) AS vtblStringData ";
        /// <summary>
        /// Same query text as VIEW_STRINGDATA_COMPACT. Label rows have no references of their own.
        /// </summary>
        private static readonly string VIEW_STRINGDATA_ALL = " SELECT vtblStringData.StringDataID,vtblStringData.EnumTypeName,vtblStringData.DataValue,vtblStringData.DataLabel,vtblStringData.CreatedDate,vtblStringData.ModifiedDate,vtblStringData.Deleted " +
                                                " FROM (SELECT tblStringData.StringDataID,tblStringData.EnumTypeName,tblStringData.DataValue,tblStringData.DataLabel,tblStringData.CreatedDate,tblStringData.ModifiedDate,tblStringData.Deleted " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblStringData INNER JOIN tblStringData ON (tblStringData.StringDataID = v_tblStringData.OID))) AS vtblStringData ";

        /// <summary>
        /// Identity fragment for security labels; it needs tblSecurityLabel in scope. Name is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_SECURITYLABEL, and both
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_SECURITYLABEL_ATTRIBUTE_IDENTITY = " tblSecurityLabel.SecurityLabelID AS EntityObjectID,tblSecurityLabel.Name AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_SECURITYLABEL + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads security labels by SecurityLabelID, with LabelTypeMask, Deactivated and
        /// IsSystemDefined as stored. Deactivated labels are returned too.
        /// </summary>
        private static readonly string VIEW_SECURITYLABEL_COMPACT = " SELECT vtblSecurityLabel.SecurityLabelID,vtblSecurityLabel.Name,vtblSecurityLabel.Description,vtblSecurityLabel.LabelTypeMask,vtblSecurityLabel.Deactivated,vtblSecurityLabel.IsSystemDefined,vtblSecurityLabel.CreatedDate,vtblSecurityLabel.ModifiedDate " +
                                                   " FROM (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name,tblSecurityLabel.Description,tblSecurityLabel.LabelTypeMask,tblSecurityLabel.Deactivated,tblSecurityLabel.IsSystemDefined,tblSecurityLabel.CreatedDate,tblSecurityLabel.ModifiedDate " +
                                                   "       FROM ((%DERIVED_TABLE_OID) As v_tblSecurityLabel INNER JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = v_tblSecurityLabel.OID))) AS vtblSecurityLabel ";
        /// <summary>
        /// Same query text as VIEW_SECURITYLABEL_COMPACT. Security labels resolve no names.
        /// </summary>
        private static readonly string VIEW_SECURITYLABEL_ALL = " SELECT vtblSecurityLabel.SecurityLabelID,vtblSecurityLabel.Name,vtblSecurityLabel.Description,vtblSecurityLabel.LabelTypeMask,vtblSecurityLabel.Deactivated,vtblSecurityLabel.IsSystemDefined,vtblSecurityLabel.CreatedDate,vtblSecurityLabel.ModifiedDate " +
                                                " FROM (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name,tblSecurityLabel.Description,tblSecurityLabel.LabelTypeMask,tblSecurityLabel.Deactivated,tblSecurityLabel.IsSystemDefined,tblSecurityLabel.CreatedDate,tblSecurityLabel.ModifiedDate " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblSecurityLabel INNER JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = v_tblSecurityLabel.OID))) AS vtblSecurityLabel ";

        /// <summary>
        /// Identity fragment for policies; it needs tblPolicy in scope. PolicyText is the display
        /// name, the code is the integer of EntityTypeCodes.ETC_POLICY, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_POLICY_ATTRIBUTE_IDENTITY = " tblPolicy.PolicyID AS EntityObjectID,tblPolicy.PolicyText AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_POLICY + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact policy load by PolicyID. MinValue and MaxValue are quoted with MySQL backticks
        /// in both the inner and the outer list; keep that quoting when editing, or MySQL may parse
        /// them as keywords. PoliCatIDName and PolicyTypeName are NULL.
        /// </summary>
        private static readonly string VIEW_POLICY_COMPACT = " SELECT vtblPolicy.PolicyID,vtblPolicy.PolicyText,vtblPolicy.PolicyDescription,vtblPolicy.PoliCatID,NULL AS PoliCatIDName,vtblPolicy.PolicyType,NULL AS PolicyTypeName,vtblPolicy.PolicyDefaultValue,vtblPolicy.PolicyValue,vtblPolicy.`MinValue`,vtblPolicy.`MaxValue`,vtblPolicy.CreatedDate,vtblPolicy.ModifiedDate " +
                                             " FROM (SELECT tblPolicy.PolicyID,tblPolicy.PolicyText,tblPolicy.PolicyDescription,tblPolicy.PoliCatID,tblPolicy.PolicyType,tblPolicy.PolicyDefaultValue,tblPolicy.PolicyValue,tblPolicy.`MinValue`,tblPolicy.`MaxValue`,tblPolicy.CreatedDate,tblPolicy.ModifiedDate " +
                                             "       FROM ((%DERIVED_TABLE_OID) As v_tblPolicy INNER JOIN tblPolicy ON (tblPolicy.PolicyID = v_tblPolicy.OID))) AS vtblPolicy ";
        /// <summary>
        /// Full policy form. It inner-joins tblPoliCat on PoliCatID and reports its PolicyName as
        /// PoliCatIDName, and it maps PolicyType through 'FieldTypeEnum' labels, also by inner
        /// join. A policy whose category row or type label is missing is therefore absent from this
        /// form.
        /// </summary>
        private static readonly string VIEW_POLICY_ALL = " SELECT vtblPolicy.PolicyID,vtblPolicy.PolicyText,vtblPolicy.PolicyDescription,vtblPolicy.PoliCatID,tblPoliCat.PolicyName AS PoliCatIDName,vtblPolicy.PolicyType,pvt.DataLabel AS PolicyTypeName,vtblPolicy.PolicyDefaultValue,vtblPolicy.PolicyValue,vtblPolicy.`MinValue`,vtblPolicy.`MaxValue`,vtblPolicy.CreatedDate,vtblPolicy.ModifiedDate " +
                                          " FROM (((SELECT tblPolicy.PolicyID,tblPolicy.PolicyText,tblPolicy.PolicyDescription,tblPolicy.PoliCatID,tblPolicy.PolicyType,tblPolicy.PolicyDefaultValue,tblPolicy.PolicyValue,tblPolicy.`MinValue`,tblPolicy.`MaxValue`,tblPolicy.CreatedDate,tblPolicy.ModifiedDate " +
                                          "       FROM ((%DERIVED_TABLE_OID) As v_tblPolicy INNER JOIN tblPolicy ON (tblPolicy.PolicyID = v_tblPolicy.OID))) AS vtblPolicy " +
                                          "  INNER JOIN tblPoliCat ON tblPoliCat.PoliCatID = vtblPolicy.PoliCatID) " +
                                          "  INNER JOIN tblStringData AS pvt ON (pvt.EnumTypeName = 'FieldTypeEnum' AND pvt.DataValue = vtblPolicy.PolicyType))";

        /// <summary>
        /// Identity fragment for role-privilege links. There is no name column, so
        /// RolePrivilegeLinkID fills both id columns. The code is the integer of
        /// EntityTypeCodes.ETC_ROLEPRIVILEGELINK.
        /// </summary>
        private static readonly string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY = " tblRolePrivilegeLink.RolePrivilegeLinkID AS EntityObjectID,tblRolePrivilegeLink.RolePrivilegeLinkID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ROLEPRIVILEGELINK + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact role-privilege link load by RolePrivilegeLinkID, returning the PrivilegeID,
        /// RoleID and PrivilegeLevel pairing. RoleIDName and PrivilegeLevelName are NULL.
        /// </summary>
        private static readonly string VIEW_ROLEPRIVILEGELINK_COMPACT = " SELECT vtblRolePrivilegeLink.RolePrivilegeLinkID,vtblRolePrivilegeLink.PrivilegeID,vtblRolePrivilegeLink.RoleID,vtblRolePrivilegeLink.PrivilegeLevel,vtblRolePrivilegeLink.CreatedDate,vtblRolePrivilegeLink.ModifiedDate,NULL AS RoleIDName,NULL AS PrivilegeLevelName " +
                                                      " FROM (SELECT tblRolePrivilegeLink.RolePrivilegeLinkID,tblRolePrivilegeLink.PrivilegeID,tblRolePrivilegeLink.RoleID,tblRolePrivilegeLink.PrivilegeLevel,tblRolePrivilegeLink.CreatedDate,tblRolePrivilegeLink.ModifiedDate " +
                                                      "       FROM ((%DERIVED_TABLE_OID) As v_tblRolePrivilegeLink INNER JOIN tblRolePrivilegeLink ON (tblRolePrivilegeLink.RolePrivilegeLinkID = v_tblRolePrivilegeLink.OID))) AS vtblRolePrivilegeLink ";
        /// <summary>
        /// Full link form. RoleIDName comes from tblRoles. PrivilegeLevelName is reached in two
        /// steps: PrivilegeID leads to tblPrivileges, whose PrivilegeGroupID leads to
        /// tblPrivilegeGroup.Name, so the name comes from the privilege's group and not from the
        /// PrivilegeLevel value. All three joins are inner, so a link with any missing step is
        /// dropped.
        /// </summary>
        private static readonly string VIEW_ROLEPRIVILEGELINK_ALL = " SELECT vtblRolePrivilegeLink.RolePrivilegeLinkID,vtblRolePrivilegeLink.PrivilegeID,vtblRolePrivilegeLink.RoleID,vtblRolePrivilegeLink.PrivilegeLevel,vtblRolePrivilegeLink.CreatedDate,vtblRolePrivilegeLink.ModifiedDate,tblRoles.RoleName AS RoleIDName,tblPrivilegeGroup.Name AS PrivilegeLevelName " +
                                                " FROM ((((SELECT tblRolePrivilegeLink.RolePrivilegeLinkID,tblRolePrivilegeLink.PrivilegeID,tblRolePrivilegeLink.RoleID,tblRolePrivilegeLink.PrivilegeLevel,tblRolePrivilegeLink.CreatedDate,tblRolePrivilegeLink.ModifiedDate " +
                                                "       FROM ((%DERIVED_TABLE_OID) As v_tblRolePrivilegeLink INNER JOIN tblRolePrivilegeLink ON (tblRolePrivilegeLink.RolePrivilegeLinkID = v_tblRolePrivilegeLink.OID))) AS vtblRolePrivilegeLink " +
                                                "  INNER JOIN tblRoles ON tblRoles.RoleID = vtblRolePrivilegeLink.RoleID) " +
                                                "  INNER JOIN tblPrivileges ON tblPrivileges.PrivilegeID = vtblRolePrivilegeLink.PrivilegeID) " +
                                                "  INNER JOIN tblPrivilegeGroup ON tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID)";

        /// <summary>
        /// Identity fragment for client cache items. There is no name column, so CacheItemID fills
        /// both id columns. The code is the integer of EntityTypeCodes.ETC_CLIENTCACHE.
        /// </summary>
        private static readonly string VIEW_CLIENTCACHE_ATTRIBUTE_IDENTITY = " tblClientCache.CacheItemID AS EntityObjectID,tblClientCache.CacheItemID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_CLIENTCACHE + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads client cache items by CacheItemID, returning ItemType, ItemID, ItemKey and
        /// ItemValue as stored.
        /// </summary>
        private static readonly string VIEW_CLIENTCACHE_COMPACT = " SELECT vtblClientCache.CacheItemID,vtblClientCache.ItemType,vtblClientCache.ItemID,vtblClientCache.ItemKey,vtblClientCache.ItemValue,vtblClientCache.CreatedDate,vtblClientCache.ModifiedDate " +
                                                  " FROM (SELECT tblClientCache.CacheItemID,tblClientCache.ItemType,tblClientCache.ItemID,tblClientCache.ItemKey,tblClientCache.ItemValue,tblClientCache.CreatedDate,tblClientCache.ModifiedDate " +
                                                  "       FROM ((%DERIVED_TABLE_OID) As v_tblClientCache INNER JOIN tblClientCache ON (tblClientCache.CacheItemID = v_tblClientCache.OID))) AS vtblClientCache ";
        /// <summary>
        /// Same query text as VIEW_CLIENTCACHE_COMPACT. Cache items have nothing to resolve.
        /// </summary>
        private static readonly string VIEW_CLIENTCACHE_ALL = " SELECT vtblClientCache.CacheItemID,vtblClientCache.ItemType,vtblClientCache.ItemID,vtblClientCache.ItemKey,vtblClientCache.ItemValue,vtblClientCache.CreatedDate,vtblClientCache.ModifiedDate " +
                                              " FROM (SELECT tblClientCache.CacheItemID,tblClientCache.ItemType,tblClientCache.ItemID,tblClientCache.ItemKey,tblClientCache.ItemValue,tblClientCache.CreatedDate,tblClientCache.ModifiedDate " +
                                              "       FROM ((%DERIVED_TABLE_OID) As v_tblClientCache INNER JOIN tblClientCache ON (tblClientCache.CacheItemID = v_tblClientCache.OID))) AS vtblClientCache ";

        /// <summary>
        /// Identity fragment for reminders. ReminderID fills both id columns, and the code is the
        /// integer of EntityTypeCodes.ETC_REMINDER.
        /// </summary>
        private static readonly string VIEW_REMINDER_ATTRIBUTE_IDENTITY = " tblReminder.ReminderID AS EntityObjectID,tblReminder.ReminderID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_REMINDER + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact reminder load by ReminderID, with note, date, masks and acknowledgement flag.
        /// UserIDName is NULL.
        /// </summary>
        private static readonly string VIEW_REMINDER_COMPACT = " SELECT vtblReminder.ReminderID,vtblReminder.UserID,vtblReminder.Note,vtblReminder.ReminderDate,vtblReminder.TemplateIDMask,vtblReminder.DisplayMask,vtblReminder.IsAcknowledeged,vtblReminder.CreatedDate,vtblReminder.ModifiedDate,NULL as UserIDName " +
                                               " FROM (SELECT tblReminder.ReminderID,tblReminder.UserID,tblReminder.Note,tblReminder.ReminderDate,tblReminder.TemplateIDMask,tblReminder.DisplayMask,tblReminder.IsAcknowledeged,tblReminder.CreatedDate,tblReminder.ModifiedDate " +
                                               "       FROM ((%DERIVED_TABLE_OID) As v_tblReminder INNER JOIN tblReminder ON (tblReminder.ReminderID = v_tblReminder.OID))) AS vtblReminder ";
        /// <summary>
        /// Full reminder form. UserID is inner-joined to tblUsers.UserID, not to the audit table,
        /// so a reminder whose user row has been removed is not returned here.
        /// </summary>
        private static readonly string VIEW_REMINDER_ALL = " SELECT vtblReminder.ReminderID,vtblReminder.UserID,vtblReminder.Note,vtblReminder.ReminderDate,vtblReminder.TemplateIDMask,vtblReminder.DisplayMask,vtblReminder.IsAcknowledeged,vtblReminder.CreatedDate,vtblReminder.ModifiedDate,tblUsers.UserFullName as UserIDName " +
                                           " FROM ((SELECT tblReminder.ReminderID,tblReminder.UserID,tblReminder.Note,tblReminder.ReminderDate,tblReminder.TemplateIDMask,tblReminder.DisplayMask,tblReminder.IsAcknowledeged,tblReminder.CreatedDate,tblReminder.ModifiedDate " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblReminder INNER JOIN tblReminder ON (tblReminder.ReminderID = v_tblReminder.OID))) AS vtblReminder " +
                                           "  INNER JOIN tblUsers ON (vtblReminder.UserID = tblUsers.UserID)) ";

        /// <summary>
        /// Identity fragment for entity-reminder links. EntityReminderLinkID fills both id columns,
        /// and the code is the integer of EntityTypeCodes.ETC_ENTITYREMINDER.
        /// </summary>
        private static readonly string VIEW_ENTITYREMINDER_ATTRIBUTE_IDENTITY = " tblEntityReminderLink.EntityReminderLinkID AS EntityObjectID,tblEntityReminderLink.EntityReminderLinkID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ENTITYREMINDER + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact entity-reminder load. Rows are chosen by matching EntityReminderLinkID to the
        /// OID values, but the output has no EntityReminderLinkID column: the first column is
        /// ReminderID, and ReminderIDName repeats that same ReminderID. UserIDName is NULL.
        /// </summary>
        private static readonly string VIEW_ENTITYREMINDER_COMPACT = " SELECT vtblEntityReminderLink.ReminderID,vtblEntityReminderLink.UserID,vtblEntityReminderLink.ReminderIDName,vtblEntityReminderLink.Note,vtblEntityReminderLink.ReminderDate,vtblEntityReminderLink.TemplateIDMask,vtblEntityReminderLink.DisplayMask,vtblEntityReminderLink.IsAcknowledeged,vtblEntityReminderLink.CreatedDate,vtblEntityReminderLink.ModifiedDate,NULL AS UserIDName " +
                                                     " FROM (SELECT tblEntityReminderLink.ReminderID,tblEntityReminderLink.UserID,tblEntityReminderLink.ReminderID AS ReminderIDName,tblEntityReminderLink.Note,tblEntityReminderLink.ReminderDate,tblEntityReminderLink.TemplateIDMask,tblEntityReminderLink.DisplayMask,tblEntityReminderLink.IsAcknowledeged,tblEntityReminderLink.CreatedDate,tblEntityReminderLink.ModifiedDate " +
                                                     "       FROM ((%DERIVED_TABLE_OID) As v_tblEntityReminderLink INNER JOIN tblEntityReminderLink ON (tblEntityReminderLink.EntityReminderLinkID = v_tblEntityReminderLink.OID))) AS vtblEntityReminderLink ";
        /// <summary>
        /// Full entity-reminder form. It inner-joins tblUsers on UserID, so links whose user row is
        /// missing are dropped, and it fills UserIDName from UserFullName.
        /// </summary>
        private static readonly string VIEW_ENTITYREMINDER_ALL = " SELECT vtblEntityReminderLink.ReminderID,vtblEntityReminderLink.UserID,vtblEntityReminderLink.ReminderIDName,vtblEntityReminderLink.Note,vtblEntityReminderLink.ReminderDate,vtblEntityReminderLink.TemplateIDMask,vtblEntityReminderLink.DisplayMask,vtblEntityReminderLink.IsAcknowledeged,vtblEntityReminderLink.CreatedDate,vtblEntityReminderLink.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
                                                  " FROM ((SELECT tblEntityReminderLink.ReminderID,tblEntityReminderLink.UserID,tblEntityReminderLink.ReminderID AS ReminderIDName,tblEntityReminderLink.Note,tblEntityReminderLink.ReminderDate,tblEntityReminderLink.TemplateIDMask,tblEntityReminderLink.DisplayMask,tblEntityReminderLink.IsAcknowledeged,tblEntityReminderLink.CreatedDate,tblEntityReminderLink.ModifiedDate " +
                                                  "       FROM ((%DERIVED_TABLE_OID) As v_tblEntityReminderLink INNER JOIN tblEntityReminderLink ON (tblEntityReminderLink.EntityReminderLinkID = v_tblEntityReminderLink.OID))) AS vtblEntityReminderLink " +
                                                  "  INNER JOIN tblUsers ON (vtblEntityReminderLink.UserID = tblUsers.UserID)) ";

        /// <summary>
        /// Identity fragment for database list entries; it needs tblDBList in scope. DBName is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_DBLIST, and both versions
        /// are 0.
        /// </summary>
        private static readonly string VIEW_DBLIST_ATTRIBUTE_IDENTITY = " tblDBList.DBListID AS EntityObjectID,tblDBList.DBName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_DBLIST + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact database list load by DBListID, returning connection, sync and ownership columns
        /// as stored. The inner SELECT lists OnHold before DBName, but the outer SELECT names each
        /// column, so the output order follows the outer list. The five ...Name columns are NULL.
        /// </summary>
        private static readonly string VIEW_DBLIST_COMPACT = " SELECT vtblDBList.DBListID,vtblDBList.DisplayName,vtblDBList.DBName,vtblDBList.OnHold,vtblDBList.DBUserName,vtblDBList.DBPassword,vtblDBList.DBLocation,vtblDBList.DBType,vtblDBList.ConnectionType,vtblDBList.DBServerPort,vtblDBList.PromptForPassword,vtblDBList.AuthenticationMode,vtblDBList.Description,vtblDBList.DBAttributeMask,vtblDBList.IsAssociated,vtblDBList.DBVersion,vtblDBList.DBGuid,vtblDBList.CreatorID,vtblDBList.ModifiedByUserID,vtblDBList.OwnerID,vtblDBList.OwningGroupID,vtblDBList.SecurityLabelID,vtblDBList.SynchronizeWithMasterDB,vtblDBList.LastSynchronizedOn,vtblDBList.CreatedDate,vtblDBList.ModifiedDate,NULL AS CreatorIDName,NULL AS ModifiedByUserIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS SecurityLabelIDName " +
                                            " FROM (SELECT tblDBList.DBListID,tblDBList.DisplayName,tblDBList.OnHold,tblDBList.DBName,tblDBList.DBUserName,tblDBList.DBPassword,tblDBList.DBLocation,tblDBList.DBType,tblDBList.ConnectionType,tblDBList.DBServerPort,tblDBList.PromptForPassword,tblDBList.AuthenticationMode,tblDBList.Description,tblDBList.DBAttributeMask,tblDBList.IsAssociated,tblDBList.DBVersion,tblDBList.DBGuid,tblDBList.CreatorID,tblDBList.ModifiedByUserID,tblDBList.OwnerID,tblDBList.OwningGroupID,tblDBList.SecurityLabelID,tblDBList.SynchronizeWithMasterDB,tblDBList.LastSynchronizedOn,tblDBList.CreatedDate,tblDBList.ModifiedDate " +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblDBList INNER JOIN tblDBList ON (tblDBList.DBListID = v_tblDBList.OID))) AS vtblDBList ";
        /// <summary>
        /// Full database list form. CreatorID resolves through tblUserAudit as Creator and
        /// ModifiedByUserID through tblUserAudit as Editor, while OwnerID resolves through
        /// tblUsers. These and the owning group are inner joins. The security label is left-joined,
        /// so an unlabelled entry still loads.
        /// </summary>
        private static readonly string VIEW_DBLIST_ALL = " SELECT vtblDBList.DBListID,vtblDBList.DisplayName,vtblDBList.DBName,vtblDBList.OnHold,vtblDBList.DBUserName,vtblDBList.DBPassword,vtblDBList.DBLocation,vtblDBList.DBType,vtblDBList.ConnectionType,vtblDBList.DBServerPort,vtblDBList.PromptForPassword,vtblDBList.AuthenticationMode,vtblDBList.Description,vtblDBList.DBAttributeMask,vtblDBList.IsAssociated,vtblDBList.DBVersion,vtblDBList.DBGuid,vtblDBList.CreatorID,vtblDBList.ModifiedByUserID,vtblDBList.OwnerID,vtblDBList.OwningGroupID,vtblDBList.SecurityLabelID,vtblDBList.SynchronizeWithMasterDB,vtblDBList.LastSynchronizedOn,vtblDBList.CreatedDate,vtblDBList.ModifiedDate,Creator.UserFullName AS CreatorIDName,Editor.UserFullName AS ModifiedByUserIDName,Owner.UserFullName AS OwnerIDName,OwningGroup.GroupName AS OwningGroupIDName,tblSecurityLabel.Name AS SecurityLabelIDName " +
                                        " FROM ((((((SELECT tblDBList.DBListID,tblDBList.DisplayName,tblDBList.DBName,tblDBList.OnHold,tblDBList.DBUserName,tblDBList.DBPassword,tblDBList.DBLocation,tblDBList.DBType,tblDBList.ConnectionType,tblDBList.DBServerPort,tblDBList.PromptForPassword,tblDBList.AuthenticationMode,tblDBList.Description,tblDBList.DBAttributeMask,tblDBList.IsAssociated,tblDBList.DBVersion,tblDBList.DBGuid,tblDBList.CreatorID,tblDBList.ModifiedByUserID,tblDBList.OwnerID,tblDBList.OwningGroupID,tblDBList.SecurityLabelID,tblDBList.SynchronizeWithMasterDB,tblDBList.LastSynchronizedOn,tblDBList.CreatedDate,tblDBList.ModifiedDate " +
                                        "       FROM ((%DERIVED_TABLE_OID) As v_tblDBList INNER JOIN tblDBList ON (tblDBList.DBListID = v_tblDBList.OID))) AS vtblDBList " +
                                        "  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblDBList.CreatorID) " +
                                        "  INNER JOIN tblUserAudit AS Editor ON Editor.AuditID = vtblDBList.ModifiedByUserID) " +
                                        "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblDBList.OwnerID) " +
                                        "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblDBList.OwningGroupID) " +
                                        "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblDBList.SecurityLabelID) ";

        /// <summary>
        /// Identity fragment for secure entities. The row's own EntityTypeCodeName column serves as
        /// the display name, and the code is the integer of EntityTypeCodes.ETC_SECUREENTITY.
        /// </summary>
        private static readonly string VIEW_SECUREENTITY_ATTRIBUTE_IDENTITY = " tblSecureEntity.SecureEntityID AS EntityObjectID,tblSecureEntity.EntityTypeCodeName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_SECUREENTITY + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact secure entity load by SecureEntityID, including the stored EntityTypeCodeName
        /// and DBGUID. DBName is a NULL placeholder.
        /// </summary>
        private static readonly string VIEW_SECUREENTITY_COMPACT = " SELECT vtblSecureEntity.SecureEntityID,vtblSecureEntity.EntityTypeCode,vtblSecureEntity.EntityTypeCodeName,vtblSecureEntity.DBGUID,vtblSecureEntity.IsSystemDefined,vtblSecureEntity.CreatedDate,vtblSecureEntity.ModifiedDate,NULL AS DBName " +
                                           " FROM (SELECT tblSecureEntity.SecureEntityID,tblSecureEntity.EntityTypeCode,tblSecureEntity.EntityTypeCodeName,tblSecureEntity.DBGUID,tblSecureEntity.IsSystemDefined,tblSecureEntity.CreatedDate,tblSecureEntity.ModifiedDate " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblSecureEntity INNER JOIN tblSecureEntity ON (tblSecureEntity.SecureEntityID = v_tblSecureEntity.OID))) AS vtblSecureEntity ";
        /// <summary>
        /// Full secure entity form. DBGUID is left-joined to tblDBList.DBGUID, and DBName is that
        /// entry's DisplayName. An entity whose GUID matches no list entry still loads with a NULL
        /// DBName, while two list entries sharing one GUID would return the entity twice.
        /// </summary>
        private static readonly string VIEW_SECUREENTITY_ALL = " SELECT vtblSecureEntity.SecureEntityID,vtblSecureEntity.EntityTypeCode,vtblSecureEntity.EntityTypeCodeName,vtblSecureEntity.DBGUID,vtblSecureEntity.IsSystemDefined,vtblSecureEntity.CreatedDate,vtblSecureEntity.ModifiedDate,tblDBList.DisplayName AS DBName " +
                                       " FROM ((SELECT tblSecureEntity.SecureEntityID,tblSecureEntity.EntityTypeCode,tblSecureEntity.EntityTypeCodeName,tblSecureEntity.DBGUID,tblSecureEntity.IsSystemDefined,tblSecureEntity.CreatedDate,tblSecureEntity.ModifiedDate " +
                                       "       FROM ((%DERIVED_TABLE_OID) As v_tblSecureEntity INNER JOIN tblSecureEntity ON (tblSecureEntity.SecureEntityID = v_tblSecureEntity.OID))) AS vtblSecureEntity " +
                                       "  LEFT JOIN tblDBList ON vtblSecureEntity.DBGUID = tblDBList.DBGUID) ";

        /// <summary>
        /// Identity fragment for registry items; it needs tblRegistry in scope. RegistryKey serves
        /// as the display name, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_REGISTRY_ATTRIBUTE_IDENTITY = " tblRegistry.RegistryItemID AS EntityObjectID,tblRegistry.RegistryKey AS EntityObjectIDName," + (int)EntityTypeCodeEnum.tcRegistry + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact registry load by RegistryItemID, returning key, value and UserID. UserIDName is
        /// NULL.
        /// </summary>
        private static readonly string VIEW_REGISTRY_COMPACT = " SELECT vtblRegistry.RegistryItemID,vtblRegistry.RegistryKey,vtblRegistry.UserID,vtblRegistry.RegistryValue,vtblRegistry.CreatedDate,vtblRegistry.ModifiedDate,NULL AS UserIDName " +
                                           " FROM (SELECT tblRegistry.RegistryItemID,tblRegistry.RegistryKey,tblRegistry.UserID,tblRegistry.RegistryValue,tblRegistry.CreatedDate,tblRegistry.ModifiedDate " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblRegistry INNER JOIN tblRegistry ON (tblRegistry.RegistryItemID = v_tblRegistry.OID))) AS vtblRegistry ";
        /// <summary>
        /// Full registry form. UserID is left-joined to tblUsers, so an entry whose UserID matches
        /// no user, including a NULL UserID, still loads, with a NULL UserIDName.
        /// </summary>
        private static readonly string VIEW_REGISTRY_ALL = " SELECT vtblRegistry.RegistryItemID,vtblRegistry.RegistryKey,vtblRegistry.UserID,vtblRegistry.RegistryValue,vtblRegistry.CreatedDate,vtblRegistry.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
                                       " FROM ((SELECT tblRegistry.RegistryItemID,tblRegistry.RegistryKey,tblRegistry.UserID,tblRegistry.RegistryValue,tblRegistry.CreatedDate,tblRegistry.ModifiedDate " +
                                       "       FROM ((%DERIVED_TABLE_OID) As v_tblRegistry INNER JOIN tblRegistry ON (tblRegistry.RegistryItemID = v_tblRegistry.OID))) AS vtblRegistry " +
                                       "  LEFT JOIN tblUsers ON vtblRegistry.UserID = tblUsers.UserID) ";

        /// <summary>
        /// Identity fragment for entity links; it needs tblEntityLink in scope. LinkName is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_ENTITYLINK, and both
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_ENTITYLINK_ATTRIBUTE_IDENTITY = " tblEntityLink.EntityLinkID AS EntityObjectID,tblEntityLink.LinkName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_ENTITYLINK + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact entity link load by EntityLinkID. Each link has a To side and a From side, and
        /// each side carries its own type code, object id, object name, base code and major and
        /// minor versions. Both side type names are NULL.
        /// </summary>
        private static readonly string VIEW_ENTITYLINK_COMPACT = " SELECT vtblEntityLink.EntityLinkID,vtblEntityLink.LinkName,vtblEntityLink.LinkToEntityTypeCode,vtblEntityLink.LinkToEntityObjectID,vtblEntityLink.LinkToEntityObjectIDName,vtblEntityLink.LinkToBaseETC,vtblEntityLink.LinkToMajorVersion,vtblEntityLink.LinkToMinorVersion,vtblEntityLink.ListOrder,vtblEntityLink.LinkFromEntityTypeCode,vtblEntityLink.LinkFromEntityObjectID,vtblEntityLink.LinkFromEntityObjectIDName,vtblEntityLink.LinkFromBaseETC,vtblEntityLink.LinkFromMajorVersion,vtblEntityLink.LinkFromMinorVersion,vtblEntityLink.CreatedDate,vtblEntityLink.ModifiedDate,NULL AS LinkToEntityTypeCodeName,NULL AS LinkFromEntityTypeCodeName " +
                                                  " FROM (SELECT tblEntityLink.EntityLinkID,tblEntityLink.LinkName,tblEntityLink.LinkToEntityTypeCode,tblEntityLink.LinkToEntityObjectID,tblEntityLink.LinkToEntityObjectIDName,tblEntityLink.LinkToBaseETC,tblEntityLink.LinkToMajorVersion,tblEntityLink.LinkToMinorVersion,tblEntityLink.ListOrder,tblEntityLink.LinkFromEntityTypeCode,tblEntityLink.LinkFromEntityObjectID,tblEntityLink.LinkFromEntityObjectIDName,tblEntityLink.LinkFromBaseETC,tblEntityLink.LinkFromMajorVersion,tblEntityLink.LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate " +
                                                  "       FROM ((%DERIVED_TABLE_OID) As v_tblEntityLink INNER JOIN tblEntityLink ON (tblEntityLink.EntityLinkID = v_tblEntityLink.OID))) AS vtblEntityLink ";
        /// <summary>
        /// Full entity link form. It joins tblStringData twice under 'EntityTypeCodeEnum', as ltetc
        /// for the To code and lfetc for the From code. Both are inner joins, so a link is dropped
        /// if either side's code has no label row.
        /// </summary>
        private static readonly string VIEW_ENTITYLINK_ALL = " SELECT vtblEntityLink.EntityLinkID,vtblEntityLink.LinkName,vtblEntityLink.LinkToEntityTypeCode,vtblEntityLink.LinkToEntityObjectID,vtblEntityLink.LinkToEntityObjectIDName,vtblEntityLink.LinkToBaseETC,vtblEntityLink.LinkToMajorVersion,vtblEntityLink.LinkToMinorVersion,vtblEntityLink.ListOrder,vtblEntityLink.LinkFromEntityTypeCode,vtblEntityLink.LinkFromEntityObjectID,vtblEntityLink.LinkFromEntityObjectIDName,vtblEntityLink.LinkFromBaseETC,vtblEntityLink.LinkFromMajorVersion,vtblEntityLink.LinkFromMinorVersion,vtblEntityLink.CreatedDate,vtblEntityLink.ModifiedDate,ltetc.DataLabel AS LinkToEntityTypeCodeName,lfetc.DataLabel AS LinkFromEntityTypeCodeName " +
                                           " FROM (((SELECT tblEntityLink.EntityLinkID,tblEntityLink.LinkName,tblEntityLink.LinkToEntityTypeCode,tblEntityLink.LinkToEntityObjectID,tblEntityLink.LinkToEntityObjectIDName,tblEntityLink.LinkToBaseETC,tblEntityLink.LinkToMajorVersion,tblEntityLink.LinkToMinorVersion,tblEntityLink.ListOrder,tblEntityLink.LinkFromEntityTypeCode,tblEntityLink.LinkFromEntityObjectID,tblEntityLink.LinkFromEntityObjectIDName,tblEntityLink.LinkFromBaseETC,tblEntityLink.LinkFromMajorVersion,tblEntityLink.LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate " +
                                           "       FROM ((%DERIVED_TABLE_OID) As v_tblEntityLink INNER JOIN tblEntityLink ON (tblEntityLink.EntityLinkID = v_tblEntityLink.OID))) AS vtblEntityLink " +
                                           "  INNER JOIN tblStringData AS ltetc ON (ltetc.EnumTypeName = 'EntityTypeCodeEnum' AND ltetc.DataValue = vtblEntityLink.LinkToEntityTypeCode)) " +
                                           "  INNER JOIN tblStringData AS lfetc ON (lfetc.EnumTypeName = 'EntityTypeCodeEnum' AND lfetc.DataValue = vtblEntityLink.LinkFromEntityTypeCode)) ";

        /// <summary>
        /// Identity fragment for retention labels; it needs tblRetentionLabel in scope. DisplayName
        /// is the display name, the code is the integer of EntityTypeCodes.ETC_RETENTIONLABEL, and
        /// both versions are 0.
        /// </summary>
        private static readonly string VIEW_RETENTIONLABEL_ATTRIBUTE_IDENTITY = " tblRetentionLabel.RetentionLabelID AS EntityObjectID,tblRetentionLabel.DisplayName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_RETENTIONLABEL + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact retention label load. Unlike the other compact forms, its derived table already
        /// joins the schedule and callout subscription (both left joins) and job metadata (inner
        /// join), and flattens their columns under Schedule, CalloutSubscription, CS and Job
        /// prefixed aliases so no names clash. A label whose JobMetadataID matches no job row is
        /// not returned even here, and without a schedule or subscription those columns are NULL.
        /// Every enum and user ...Name column is NULL.
        /// </summary>
        private static readonly string VIEW_RETENTIONLABEL_COMPACT = " SELECT vtblRetentionLabel.RetentionLabelID,vtblRetentionLabel.DisplayName,vtblRetentionLabel.Description,vtblRetentionLabel.DBGuid, " +
                                                "  vtblRetentionLabel.IsSystemDefined,vtblRetentionLabel.SecurityLabelID,NULL AS SecurityLabelIDName,vtblRetentionLabel.CreatorID,NULL AS CreatorIDName,vtblRetentionLabel.OwnerID,NULL AS OwnerIDName,vtblRetentionLabel.CreatedDate,vtblRetentionLabel.OwningGroupID,NULL AS OwningGroupIDName,vtblRetentionLabel.ModifiedDate, vtblRetentionLabel.TriggerType,NULL AS TriggerTypeName, vtblRetentionLabel.LabelScope,NULL AS LabelScopeName, vtblRetentionLabel.LabelExpiryType,NULL AS LabelExpiryTypeName, vtblRetentionLabel.LabelActivationDate, vtblRetentionLabel.LabelExpiryDate, vtblRetentionLabel.ActivationLimit, vtblRetentionLabel.ActivationCount, vtblRetentionLabel.IsPublished, vtblRetentionLabel.PublishedDate, vtblRetentionLabel.EntityTypeCode, vtblRetentionLabel.EntityTypeCodeName, vtblRetentionLabel.MarkForDeletion, vtblRetentionLabel.JobMetadataID,  "+
                                                "  vtblRetentionLabel.CalloutSubscriptionID, vtblRetentionLabel.ScheduleID, vtblRetentionLabel.ModifiedByUserID,NULL AS ModifiedByUserIDName,vtblRetentionLabel.RetentionInterval,vtblRetentionLabel.RetentionIntervalType,NULL AS RetentionIntervalTypeName,vtblRetentionLabel.ArchiveInterval,vtblRetentionLabel.ArchiveIntervalType,NULL AS ArchiveIntervalTypeName,vtblRetentionLabel.DeleteInterval,vtblRetentionLabel.DeleteIntervalType,NULL AS DeleteIntervalTypeName, " +
                                                "  vtblRetentionLabel.ScheduleName,vtblRetentionLabel.ScheduleCreatedDate,vtblRetentionLabel.ScheduleModifiedDate,vtblRetentionLabel.ScheduleIsActive,vtblRetentionLabel.ScheduleIsSystemDefined,vtblRetentionLabel.ScheduleType,NULL AS ScheduleTypeName,vtblRetentionLabel.OccurenceInterval,vtblRetentionLabel.DaysOfOccurence,vtblRetentionLabel.ScheduleStartDate,vtblRetentionLabel.ScheduleEndDate,vtblRetentionLabel.ScheduleExpires,vtblRetentionLabel.RepetationInterval,vtblRetentionLabel.RepetationIntervalType,NULL AS RepetationIntervalTypeName,vtblRetentionLabel.RepetationStartTime,vtblRetentionLabel.RepetationEndTime,vtblRetentionLabel.RepetationDuration, " +
                                                "  vtblRetentionLabel.CalloutSubscriptionName,vtblRetentionLabel.CalloutSubscriptionCreatedDate,vtblRetentionLabel.CalloutSubscriptionModifiedDate,vtblRetentionLabel.CSIsSystemDefined,vtblRetentionLabel.ErrorMode,vtblRetentionLabel.CalloutSubscriptionIsActive,vtblRetentionLabel.EntityType,NULL AS EntityTypeName,vtblRetentionLabel.EntityObjectID,vtblRetentionLabel.CalloutEvent,NULL AS CalloutEventName,vtblRetentionLabel.FilterXML,vtblRetentionLabel.AssemblyType,NULL AS AssemblyTypeName,vtblRetentionLabel.Assembly,vtblRetentionLabel.ClassID, " +
                                                "  vtblRetentionLabel.JobTypeMask,vtblRetentionLabel.JobDisplayName,vtblRetentionLabel.JobDescription,vtblRetentionLabel.JobID,vtblRetentionLabel.DispatureID,vtblRetentionLabel.JobMetadataXML,vtblRetentionLabel.DispatureMetadataXML,vtblRetentionLabel.JobCreatedDate,vtblRetentionLabel.JobModifiedDate " +
                                                " FROM (SELECT tblRetentionLabel.RetentionLabelID,tblRetentionLabel.DisplayName,tblRetentionLabel.Description,tblRetentionLabel.DBGuid, " +
                                                "  tblRetentionLabel.IsSystemDefined,tblRetentionLabel.SecurityLabelID,tblRetentionLabel.CreatorID,tblRetentionLabel.OwnerID,tblRetentionLabel.CreatedDate,tblRetentionLabel.OwningGroupID,tblRetentionLabel.ModifiedDate, tblRetentionLabel.TriggerType,tblRetentionLabel.LabelScope,tblRetentionLabel.LabelExpiryType,tblRetentionLabel.LabelActivationDate, tblRetentionLabel.LabelExpiryDate, tblRetentionLabel.ActivationLimit, tblRetentionLabel.ActivationCount, tblRetentionLabel.IsPublished, tblRetentionLabel.PublishedDate, tblRetentionLabel.EntityTypeCode, tblRetentionLabel.EntityTypeCodeName, tblRetentionLabel.MarkForDeletion, tblRetentionLabel.JobMetadataID,  "+
                                                "  tblRetentionLabel.CalloutSubscriptionID, tblRetentionLabel.ScheduleID, tblRetentionLabel.ModifiedByUserID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType, "+
                                                "  tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration, " +
                                                "  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, " +
                                                "  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                                " FROM (((((%DERIVED_TABLE_OID) AS v_tblRetentionLabel INNER JOIN tblRetentionLabel ON (tblRetentionLabel.RetentionLabelID = v_tblRetentionLabel.OID)) LEFT JOIN tblSchedule ON tblRetentionLabel.ScheduleID = tblSchedule.ScheduleID) LEFT JOIN tblCalloutSubscription ON tblRetentionLabel.CalloutSubscriptionID = tblCalloutSubscription.CalloutSubscriptionID) INNER JOIN tblJobMetadata ON tblRetentionLabel.JobMetadataID = tblJobMetadata.JobMetadataID) " +
                                                "  ) AS vtblRetentionLabel ";
        /// <summary>
        /// Full retention label form. It wraps the same derived table as the compact form, then
        /// resolves creator and modifier through tblUserAudit, owner through tblUsers, and the
        /// group, plus trigger, scope, expiry and three 'IntervalTypeEnum' labels for retention,
        /// archive and delete, all by inner join. The security label, schedule type, repetition
        /// interval and assembly type labels are left joins, so a label with no linked schedule or
        /// subscription, whose columns are NULL, is still returned. EntityTypeName and
        /// CalloutEventName stay NULL.
        /// </summary>
        private static readonly string VIEW_RETENTIONLABEL_ALL = " SELECT vtblRetentionLabel.RetentionLabelID,vtblRetentionLabel.DisplayName,vtblRetentionLabel.Description,vtblRetentionLabel.DBGuid, " +
                                             "  vtblRetentionLabel.IsSystemDefined,vtblRetentionLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName,vtblRetentionLabel.CreatorID,Creator.UserFullName AS CreatorIDName,vtblRetentionLabel.OwnerID,Owner.UserFullName AS OwnerIDName,vtblRetentionLabel.CreatedDate,vtblRetentionLabel.OwningGroupID,OwningGroup.GroupName AS OwningGroupIDName,vtblRetentionLabel.ModifiedDate, vtblRetentionLabel.TriggerType,ttn.DataLabel AS TriggerTypeName, vtblRetentionLabel.LabelScope,lsn.DataLabel AS LabelScopeName, vtblRetentionLabel.LabelExpiryType,letn.DataLabel AS LabelExpiryTypeName, vtblRetentionLabel.LabelActivationDate, vtblRetentionLabel.LabelExpiryDate, vtblRetentionLabel.ActivationLimit, vtblRetentionLabel.ActivationCount, vtblRetentionLabel.IsPublished, vtblRetentionLabel.PublishedDate, vtblRetentionLabel.EntityTypeCode, vtblRetentionLabel.EntityTypeCodeName, vtblRetentionLabel.MarkForDeletion, vtblRetentionLabel.JobMetadataID,  "+
                                             "  vtblRetentionLabel.CalloutSubscriptionID, vtblRetentionLabel.ScheduleID, vtblRetentionLabel.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,vtblRetentionLabel.RetentionInterval,vtblRetentionLabel.RetentionIntervalType,rit.DataLabel AS RetentionIntervalTypeName,vtblRetentionLabel.ArchiveInterval,vtblRetentionLabel.ArchiveIntervalType,ait.DataLabel AS ArchiveIntervalTypeName,vtblRetentionLabel.DeleteInterval,vtblRetentionLabel.DeleteIntervalType,dit.DataLabel AS DeleteIntervalTypeName, "+
                                             "  vtblRetentionLabel.ScheduleName,vtblRetentionLabel.ScheduleCreatedDate,vtblRetentionLabel.ScheduleModifiedDate,vtblRetentionLabel.ScheduleIsActive,vtblRetentionLabel.ScheduleIsSystemDefined,vtblRetentionLabel.ScheduleType,stn.DataLabel AS ScheduleTypeName,vtblRetentionLabel.OccurenceInterval,vtblRetentionLabel.DaysOfOccurence,vtblRetentionLabel.ScheduleStartDate,vtblRetentionLabel.ScheduleEndDate,vtblRetentionLabel.ScheduleExpires,vtblRetentionLabel.RepetationInterval,vtblRetentionLabel.RepetationIntervalType,it.DataLabel AS RepetationIntervalTypeName,vtblRetentionLabel.RepetationStartTime,vtblRetentionLabel.RepetationEndTime,vtblRetentionLabel.RepetationDuration, " +
                                             "  vtblRetentionLabel.CalloutSubscriptionName,vtblRetentionLabel.CalloutSubscriptionCreatedDate,vtblRetentionLabel.CalloutSubscriptionModifiedDate,vtblRetentionLabel.CalloutSubscriptionIsActive,vtblRetentionLabel.CSIsSystemDefined,vtblRetentionLabel.ErrorMode,vtblRetentionLabel.EntityType,NULL AS EntityTypeName,vtblRetentionLabel.EntityObjectID,vtblRetentionLabel.CalloutEvent,NULL AS CalloutEventName,vtblRetentionLabel.AssemblyType,atn.DataLabel AS AssemblyTypeName,vtblRetentionLabel.Assembly,vtblRetentionLabel.ClassID,vtblRetentionLabel.FilterXML, " +
                                             "  vtblRetentionLabel.JobTypeMask,vtblRetentionLabel.JobDisplayName,vtblRetentionLabel.JobDescription,vtblRetentionLabel.JobID,vtblRetentionLabel.DispatureID,vtblRetentionLabel.JobMetadataXML,vtblRetentionLabel.DispatureMetadataXML,vtblRetentionLabel.JobCreatedDate,vtblRetentionLabel.JobModifiedDate " +
                                             " FROM (((((((((((((((SELECT tblRetentionLabel.RetentionLabelID,tblRetentionLabel.DisplayName,tblRetentionLabel.Description,tblRetentionLabel.DBGuid, " +
                                             "  tblRetentionLabel.IsSystemDefined,tblRetentionLabel.SecurityLabelID,tblRetentionLabel.CreatorID,tblRetentionLabel.OwnerID,tblRetentionLabel.CreatedDate,tblRetentionLabel.OwningGroupID,tblRetentionLabel.ModifiedDate, tblRetentionLabel.TriggerType,tblRetentionLabel.LabelScope,tblRetentionLabel.LabelExpiryType,tblRetentionLabel.LabelActivationDate, tblRetentionLabel.LabelExpiryDate, tblRetentionLabel.ActivationLimit, tblRetentionLabel.ActivationCount, tblRetentionLabel.IsPublished, tblRetentionLabel.PublishedDate, tblRetentionLabel.EntityTypeCode, tblRetentionLabel.EntityTypeCodeName, tblRetentionLabel.MarkForDeletion, tblRetentionLabel.JobMetadataID,  "+
                                             "  tblRetentionLabel.CalloutSubscriptionID,tblRetentionLabel.ScheduleID, tblRetentionLabel.ModifiedByUserID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType, "+
                                             "  tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration, " +
                                             "  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, " +
                                             "  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                             " FROM (((((%DERIVED_TABLE_OID) AS v_tblRetentionLabel INNER JOIN tblRetentionLabel ON (tblRetentionLabel.RetentionLabelID = v_tblRetentionLabel.OID)) LEFT JOIN tblSchedule ON tblRetentionLabel.ScheduleID = tblSchedule.ScheduleID) LEFT JOIN tblCalloutSubscription ON tblRetentionLabel.CalloutSubscriptionID = tblCalloutSubscription.CalloutSubscriptionID) INNER JOIN tblJobMetadata ON tblRetentionLabel.JobMetadataID = tblJobMetadata.JobMetadataID) " +
                                             "  ) AS vtblRetentionLabel  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblRetentionLabel.CreatorID) " +
                                             "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblRetentionLabel.OwnerID) " +
                                             "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblRetentionLabel.ModifiedByUserID) " +
                                             "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblRetentionLabel.OwningGroupID) " +
                                             "  INNER JOIN tblStringData AS ttn ON (ttn.EnumTypeName = 'TriggerTypeEnum' AND ttn.DataValue = vtblRetentionLabel.TriggerType)) " +
                                             "  INNER JOIN tblStringData AS lsn ON (lsn.EnumTypeName = 'LabelScopeEnum' AND lsn.DataValue = vtblRetentionLabel.LabelScope)) " +
                                             "  INNER JOIN tblStringData AS letn ON (letn.EnumTypeName = 'ExpiryTypeEnum' AND letn.DataValue = vtblRetentionLabel.LabelExpiryType)) " +
                                             "  INNER JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = vtblRetentionLabel.RetentionIntervalType)) " +
                                             "  INNER JOIN tblStringData AS ait ON (ait.EnumTypeName = 'IntervalTypeEnum' AND ait.DataValue = vtblRetentionLabel.ArchiveIntervalType)) " +
                                             "  INNER JOIN tblStringData AS dit ON (dit.EnumTypeName = 'IntervalTypeEnum' AND dit.DataValue = vtblRetentionLabel.DeleteIntervalType)) " +
                                             "  LEFT JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = vtblRetentionLabel.SecurityLabelID)) " +
                                             "  LEFT JOIN tblStringData AS stn ON (stn.EnumTypeName = 'ScheduleTypeEnum' AND stn.DataValue = vtblRetentionLabel.ScheduleType)) " +
                                             "  LEFT JOIN tblStringData AS it ON (it.EnumTypeName = 'IntervalTypeEnum' AND it.DataValue = vtblRetentionLabel.RepetationIntervalType)) " +
                                             "  LEFT JOIN tblStringData AS atn ON (atn.EnumTypeName = 'AssemblyTypeEnum' AND atn.DataValue = vtblRetentionLabel.AssemblyType)) ";

        /// <summary>
        /// Identity fragment for callout subscriptions; it needs tblCalloutSubscription in scope.
        /// Name is the display name, the code is the integer of
        /// EntityTypeCodes.ETC_CALLOUTSUBSCRIPTION, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_IDENTITY = " tblCalloutSubscription.CalloutSubscriptionID AS EntityObjectID,tblCalloutSubscription.Name AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_CALLOUTSUBSCRIPTION + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact callout subscription load. It left-joins tblJobMetadata inside the derived
        /// table, so a subscription with no job row still loads with NULL Job columns. Columns are
        /// renamed with the same CalloutSubscription, CS and Job aliases the retention label views
        /// use. EntityTypeName, CalloutEventName and AssemblyTypeName are NULL.
        /// </summary>
        private static readonly string VIEW_CALLOUTSUBSCRIPTION_COMPACT = " SELECT vtblCalloutSubscription.DBGuid,vtblCalloutSubscription.EntityTypeCode, vtblCalloutSubscription.JobMetadataID,vtblCalloutSubscription.CalloutSubscriptionID,vtblCalloutSubscription.CalloutSubscriptionName,vtblCalloutSubscription.CalloutSubscriptionCreatedDate,vtblCalloutSubscription.CalloutSubscriptionModifiedDate,vtblCalloutSubscription.CSIsSystemDefined,vtblCalloutSubscription.ErrorMode,vtblCalloutSubscription.CalloutSubscriptionIsActive,vtblCalloutSubscription.EntityType,NULL AS EntityTypeName,vtblCalloutSubscription.EntityObjectID,vtblCalloutSubscription.CalloutEvent,NULL AS CalloutEventName,vtblCalloutSubscription.FilterXML,vtblCalloutSubscription.AssemblyType,NULL AS AssemblyTypeName,vtblCalloutSubscription.Assembly,vtblCalloutSubscription.ClassID, "+
                                                       "  vtblCalloutSubscription.JobTypeMask,vtblCalloutSubscription.JobDisplayName,vtblCalloutSubscription.JobDescription,vtblCalloutSubscription.JobID,vtblCalloutSubscription.DispatureID,vtblCalloutSubscription.JobMetadataXML,vtblCalloutSubscription.DispatureMetadataXML,vtblCalloutSubscription.JobCreatedDate,vtblCalloutSubscription.JobModifiedDate " +
                                                       " FROM (SELECT tblCalloutSubscription.DBGuid,tblCalloutSubscription.EntityTypeCode, tblCalloutSubscription.JobMetadataID,tblCalloutSubscription.CalloutSubscriptionID, " +
                                                       "  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, "+
                                                       "  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                                       " FROM (((%DERIVED_TABLE_OID) AS v_tblCalloutSubscription INNER JOIN tblCalloutSubscription ON (tblCalloutSubscription.CalloutSubscriptionID = v_tblCalloutSubscription.OID)) LEFT JOIN tblJobMetadata ON tblCalloutSubscription.JobMetadataID = tblJobMetadata.JobMetadataID) " +
                                                       "  ) AS vtblCalloutSubscription ";
        /// <summary>
        /// Full callout subscription form. Only AssemblyType is resolved, through a left join on
        /// 'AssemblyTypeEnum' labels, so no subscription is dropped by this form. EntityTypeName
        /// and CalloutEventName remain NULL placeholders here too.
        /// </summary>
        private static readonly string VIEW_CALLOUTSUBSCRIPTION_ALL = " SELECT vtblCalloutSubscription.DBGuid,vtblCalloutSubscription.EntityTypeCode, vtblCalloutSubscription.JobMetadataID,  " +
                                                   "  vtblCalloutSubscription.CalloutSubscriptionID,  vtblCalloutSubscription.CalloutSubscriptionName,vtblCalloutSubscription.CalloutSubscriptionCreatedDate,vtblCalloutSubscription.CalloutSubscriptionModifiedDate,vtblCalloutSubscription.CalloutSubscriptionIsActive,vtblCalloutSubscription.CSIsSystemDefined,vtblCalloutSubscription.ErrorMode,vtblCalloutSubscription.EntityType,NULL AS EntityTypeName,vtblCalloutSubscription.EntityObjectID,vtblCalloutSubscription.CalloutEvent,NULL AS CalloutEventName,vtblCalloutSubscription.AssemblyType,atn.DataLabel AS AssemblyTypeName,vtblCalloutSubscription.Assembly,vtblCalloutSubscription.ClassID,vtblCalloutSubscription.FilterXML, "+
                                                   "  vtblCalloutSubscription.JobTypeMask,vtblCalloutSubscription.JobDisplayName,vtblCalloutSubscription.JobDescription,vtblCalloutSubscription.JobID,vtblCalloutSubscription.DispatureID,vtblCalloutSubscription.JobMetadataXML,vtblCalloutSubscription.DispatureMetadataXML,vtblCalloutSubscription.JobCreatedDate,vtblCalloutSubscription.JobModifiedDate " +
                                                   " FROM ((SELECT tblCalloutSubscription.DBGuid,tblCalloutSubscription.EntityTypeCode, tblCalloutSubscription.JobMetadataID,  " +
                                                   "  tblCalloutSubscription.CalloutSubscriptionID,  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, "+
                                                   "  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                                   " FROM (((%DERIVED_TABLE_OID) AS v_tblCalloutSubscription INNER JOIN tblCalloutSubscription ON (tblCalloutSubscription.CalloutSubscriptionID = v_tblCalloutSubscription.OID)) LEFT JOIN tblJobMetadata ON tblCalloutSubscription.JobMetadataID = tblJobMetadata.JobMetadataID)) AS vtblCalloutSubscription " +
                                                   "  LEFT JOIN tblStringData AS atn ON (atn.EnumTypeName = 'AssemblyTypeEnum' AND atn.DataValue = vtblCalloutSubscription.AssemblyType)) ";

        /// <summary>
        /// Identity fragment for schedules; it needs tblSchedule in scope. Name is the display
        /// name, the code is the integer of EntityTypeCodes.ETC_SCHEDULE, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_SCHEDULE_ATTRIBUTE_IDENTITY = " tblSchedule.ScheduleID AS EntityObjectID,tblSchedule.Name AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_SCHEDULE + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Compact schedule load by ScheduleID. tblJobMetadata is left-joined, so a schedule
        /// without a job row keeps NULL Job columns. Schedule columns take the same
        /// Schedule-prefixed aliases as in the retention label views. ScheduleTypeName and
        /// RepetationIntervalTypeName are NULL.
        /// </summary>
        private static readonly string VIEW_SCHEDULE_COMPACT = " SELECT vtblSchedule.ScheduleID,vtblSchedule.ScheduleName,vtblSchedule.ScheduleCreatedDate,vtblSchedule.ScheduleModifiedDate,vtblSchedule.ScheduleIsActive,vtblSchedule.ScheduleIsSystemDefined,vtblSchedule.ScheduleType,NULL AS ScheduleTypeName,vtblSchedule.OccurenceInterval,vtblSchedule.DaysOfOccurence,vtblSchedule.ScheduleStartDate,vtblSchedule.ScheduleEndDate,vtblSchedule.ScheduleExpires,vtblSchedule.RepetationInterval,vtblSchedule.RepetationIntervalType,NULL AS RepetationIntervalTypeName,vtblSchedule.RepetationStartTime,vtblSchedule.RepetationEndTime,vtblSchedule.RepetationDuration,vtblSchedule.JobMetadataID, "+
                                                       "  vtblSchedule.JobTypeMask,vtblSchedule.JobDisplayName,vtblSchedule.JobDescription,vtblSchedule.JobID,vtblSchedule.DispatureID,vtblSchedule.JobMetadataXML,vtblSchedule.DispatureMetadataXML,vtblSchedule.JobCreatedDate,vtblSchedule.JobModifiedDate " +
                                                       " FROM (SELECT tblSchedule.ScheduleID,tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,tblSchedule.JobMetadataID, "+
                                                       "  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                                       " FROM (((%DERIVED_TABLE_OID) AS v_tblSchedule INNER JOIN tblSchedule ON (tblSchedule.ScheduleID = v_tblSchedule.OID)) LEFT JOIN tblJobMetadata ON tblSchedule.JobMetadataID = tblJobMetadata.JobMetadataID) " +
                                                       "  ) AS vtblSchedule ";
        /// <summary>
        /// Full schedule form. ScheduleType is inner-joined to 'ScheduleTypeEnum' labels and
        /// RepetationIntervalType to 'IntervalTypeEnum' labels. Equality with NULL never matches,
        /// so a schedule with a NULL repetition interval type, or with an unlabelled value, is
        /// dropped from this form while the compact form keeps it.
        /// </summary>
        private static readonly string VIEW_SCHEDULE_ALL = " SELECT vtblSchedule.ScheduleID,vtblSchedule.ScheduleName,vtblSchedule.ScheduleCreatedDate,vtblSchedule.ScheduleModifiedDate,vtblSchedule.ScheduleIsActive,vtblSchedule.ScheduleIsSystemDefined,vtblSchedule.ScheduleType,stn.DataLabel AS ScheduleTypeName,vtblSchedule.OccurenceInterval,vtblSchedule.DaysOfOccurence,vtblSchedule.ScheduleStartDate,vtblSchedule.ScheduleEndDate,vtblSchedule.ScheduleExpires,vtblSchedule.RepetationInterval,vtblSchedule.RepetationIntervalType,rit.DataLabel AS RepetationIntervalTypeName,vtblSchedule.RepetationStartTime,vtblSchedule.RepetationEndTime,vtblSchedule.RepetationDuration,vtblSchedule.JobMetadataID, " +
                                               "  vtblSchedule.JobTypeMask,vtblSchedule.JobDisplayName,vtblSchedule.JobDescription,vtblSchedule.JobID,vtblSchedule.DispatureID,vtblSchedule.JobMetadataXML,vtblSchedule.DispatureMetadataXML,vtblSchedule.JobCreatedDate,vtblSchedule.JobModifiedDate " +
                                               " FROM (((SELECT tblSchedule.ScheduleID,tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,tblSchedule.JobMetadataID, "+
                                               "  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                               " FROM (((%DERIVED_TABLE_OID) AS v_tblSchedule INNER JOIN tblSchedule ON (tblSchedule.ScheduleID = v_tblSchedule.OID)) LEFT JOIN tblJobMetadata ON tblSchedule.JobMetadataID = tblJobMetadata.JobMetadataID)) AS vtblSchedule " +
                                               "  INNER JOIN tblStringData AS stn ON (stn.EnumTypeName = 'ScheduleTypeEnum' AND stn.DataValue = vtblSchedule.ScheduleType)) " +
                                               "  INNER JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = vtblSchedule.RepetationIntervalType)) ";

        /// <summary>
        /// Identity fragment for job metadata rows; it needs tblJobMetadata in scope. DisplayName
        /// is the display name and the code is the integer of EntityTypeCodes.ETC_JOBMETADATA.
        /// </summary>
        private static readonly string VIEW_JOBMETADATA_ATTRIBUTE_IDENTITY = " tblJobMetadata.JobMetadataID AS EntityObjectID,tblJobMetadata.DisplayName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_JOBMETADATA + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Loads job metadata by JobMetadataID. DisplayName, Description, CreatedDate and
        /// ModifiedDate are renamed with the Job prefix, matching the aliases that the schedule,
        /// callout and retention label views give the same columns.
        /// </summary>
        private static readonly string VIEW_JOBMETADATA_COMPACT = " SELECT vtblJobMetadata.JobMetadataID,vtblJobMetadata.JobTypeMask,vtblJobMetadata.JobDisplayName,vtblJobMetadata.JobDescription,vtblJobMetadata.JobID,vtblJobMetadata.DispatureID,vtblJobMetadata.JobMetadataXML,vtblJobMetadata.DispatureMetadataXML,vtblJobMetadata.JobCreatedDate,vtblJobMetadata.JobModifiedDate " +
                                                  " FROM (SELECT tblJobMetadata.JobMetadataID,tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                                  " FROM ((%DERIVED_TABLE_OID) AS v_tblJobMetadata INNER JOIN tblJobMetadata ON (tblJobMetadata.JobMetadataID = v_tblJobMetadata.OID))  " +
                                                  "  ) AS vtblJobMetadata ";
        /// <summary>
        /// Same query text as VIEW_JOBMETADATA_COMPACT. Job metadata has no names to resolve.
        /// </summary>
        private static readonly string VIEW_JOBMETADATA_ALL = " SELECT vtblJobMetadata.JobMetadataID,vtblJobMetadata.JobTypeMask,vtblJobMetadata.JobDisplayName,vtblJobMetadata.JobDescription,vtblJobMetadata.JobID,vtblJobMetadata.DispatureID,vtblJobMetadata.JobMetadataXML,vtblJobMetadata.DispatureMetadataXML,vtblJobMetadata.JobCreatedDate,vtblJobMetadata.JobModifiedDate " +
                                              " FROM (SELECT tblJobMetadata.JobMetadataID,tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
                                              " FROM ((%DERIVED_TABLE_OID) AS v_tblJobMetadata INNER JOIN tblJobMetadata ON (tblJobMetadata.JobMetadataID = v_tblJobMetadata.OID))  " +
                                              "  ) AS vtblJobMetadata ";

        /// <summary>
        /// Identity fragment for job queue entries. JobQueueID fills both id columns, and the code
        /// is the integer of EntityTypeCodes.ETC_JOBQUEUE.
        /// </summary>
        private static readonly string VIEW_JOBQUEUE_ATTRIBUTE_IDENTITY = " tblJobQueue.JobQueueID AS EntityObjectID,tblJobQueue.JobQueueID AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_JOBQUEUE + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
        /// <summary>
        /// Compact job queue load by JobQueueID. It includes JobParameterXML, FailureCount and
        /// LastErrorDetails, plus the target object's type code, id and name. JobStateName is read
        /// straight from the table in both forms, while the other ...Name columns are NULL here.
        /// </summary>
        private static readonly string VIEW_JOBQUEUE_COMPACT = " SELECT vtblJobQueue.JobQueueID,vtblJobQueue.JobType,NULL AS JobTypeName,vtblJobQueue.JobStatus,NULL AS JobStatusName,vtblJobQueue.JobState,vtblJobQueue.JobStateName,vtblJobQueue.Priority,NULL AS PriorityName,vtblJobQueue.CreatorType,vtblJobQueue.DBGuid,vtblJobQueue.ObjectEntityTypeCode,vtblJobQueue.ObjectEntityIDName,vtblJobQueue.ObjectEntityID,NULL AS CreatorTypeName,vtblJobQueue.StartDate,vtblJobQueue.EndDate,vtblJobQueue.JobParameterXML,vtblJobQueue.FailureCount,vtblJobQueue.LastErrorDetails,vtblJobQueue.ScheduleIDMask,NULL AS ScheduleIDMaskName,vtblJobQueue.JobMetadataID,NULL AS JobMetadataIDName,vtblJobQueue.CreatedDate,vtblJobQueue.ModifiedDate " +
                                              "  FROM (SELECT tblJobQueue.JobQueueID,tblJobQueue.JobType,tblJobQueue.JobStatus,tblJobQueue.JobState,tblJobQueue.JobStateName,tblJobQueue.Priority,tblJobQueue.CreatorType,tblJobQueue.DBGuid,tblJobQueue.ObjectEntityTypeCode,tblJobQueue.ObjectEntityIDName,tblJobQueue.ObjectEntityID,tblJobQueue.StartDate,tblJobQueue.EndDate,tblJobQueue.JobParameterXML,tblJobQueue.FailureCount,tblJobQueue.LastErrorDetails,tblJobQueue.ScheduleIDMask,tblJobQueue.JobMetadataID,tblJobQueue.CreatedDate,tblJobQueue.ModifiedDate " +
                                              " FROM ((%DERIVED_TABLE_OID) AS v_tblJobQueue INNER JOIN tblJobQueue ON (tblJobQueue.JobQueueID = v_tblJobQueue.OID))  " +
                                              "  ) AS vtblJobQueue ";
        /// <summary>
        /// Full job queue form. tblJobMetadata is inner-joined, so an entry whose JobMetadataID
        /// matches nothing is dropped. Type, status, priority and creator type use left joins on
        /// 'JobTypeEnum', 'JobStatusEnum', 'JobPriorityEnum' and 'CreatorTypeEnum'; the priority
        /// labels differ from the 'PriorityLevelEnum' used for process logs. ScheduleIDMask is
        /// left-joined to tblSchedule.ScheduleID to give ScheduleIDMaskName.
        /// </summary>
        private static readonly string VIEW_JOBQUEUE_ALL = " SELECT vtblJobQueue.JobQueueID,vtblJobQueue.JobType,jt.DataLabel AS JobTypeName,vtblJobQueue.JobStatus,js.DataLabel AS JobStatusName,vtblJobQueue.JobState,vtblJobQueue.JobStateName,vtblJobQueue.Priority,jp.DataLabel AS PriorityName,vtblJobQueue.CreatorType,vtblJobQueue.DBGuid,vtblJobQueue.ObjectEntityTypeCode,vtblJobQueue.ObjectEntityIDName,vtblJobQueue.ObjectEntityID,ct.DataLabel AS CreatorTypeName,vtblJobQueue.StartDate,vtblJobQueue.EndDate,vtblJobQueue.JobParameterXML,vtblJobQueue.FailureCount,vtblJobQueue.LastErrorDetails,vtblJobQueue.ScheduleIDMask,tblSchedule.Name AS ScheduleIDMaskName,vtblJobQueue.JobMetadataID,tblJobMetadata.DisplayName AS JobMetadataIDName,vtblJobQueue.CreatedDate,vtblJobQueue.ModifiedDate " +
                                            "  FROM (((((((SELECT tblJobQueue.JobQueueID,tblJobQueue.JobType,tblJobQueue.JobStatus,tblJobQueue.JobState,tblJobQueue.JobStateName,tblJobQueue.Priority,tblJobQueue.CreatorType,tblJobQueue.DBGuid,tblJobQueue.ObjectEntityTypeCode,tblJobQueue.ObjectEntityIDName,tblJobQueue.ObjectEntityID,tblJobQueue.StartDate,tblJobQueue.EndDate,tblJobQueue.JobParameterXML,tblJobQueue.FailureCount,tblJobQueue.LastErrorDetails,tblJobQueue.ScheduleIDMask,tblJobQueue.JobMetadataID,tblJobQueue.CreatedDate,tblJobQueue.ModifiedDate " +
                                            "  FROM ((%DERIVED_TABLE_OID) AS v_tblJobQueue INNER JOIN tblJobQueue ON (tblJobQueue.JobQueueID = v_tblJobQueue.OID))  " +
                                            "  ) AS vtblJobQueue  INNER JOIN tblJobMetadata ON tblJobMetadata.JobMetadataID = vtblJobQueue.JobMetadataID) " +
                                            "  LEFT JOIN tblStringData AS jt ON (jt.EnumTypeName = 'JobTypeEnum' AND jt.DataValue = vtblJobQueue.JobType)) " +
                                            "  LEFT JOIN tblStringData AS js ON (js.EnumTypeName = 'JobStatusEnum' AND js.DataValue = vtblJobQueue.JobStatus)) " +
                                            "  LEFT JOIN tblStringData AS jp ON (jp.EnumTypeName = 'JobPriorityEnum' AND jp.DataValue = vtblJobQueue.Priority)) " +
                                            "  LEFT JOIN tblStringData AS ct ON (ct.EnumTypeName = 'CreatorTypeEnum' AND ct.DataValue = vtblJobQueue.CreatorType)) " +
                                            "  LEFT JOIN tblSchedule ON tblSchedule.ScheduleID = vtblJobQueue.ScheduleIDMask) ";

        /// <summary>
        /// Identity fragment for record series; it needs tblRecordSeries in scope. Name is the
        /// display name, the code is the integer of EntityTypeCodes.ETC_RECORDSERIES, and both
        /// versions are 0.
        /// </summary>
        private static readonly string VIEW_RECORDSERIES_ATTRIBUTE_IDENTITY = " tblRecordSeries.RecordSeriesID AS EntityObjectID,tblRecordSeries.Name AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_RECORDSERIES + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
        /// <summary>
        /// Compact record series load. The retention, archive and delete intervals and their types
        /// are not columns of tblRecordSeries. They come from the series' retention label through a
        /// left join inside the derived table, so a series without a label gets NULL intervals. All
        /// ...Name columns are NULL.
        /// </summary>
        private static readonly string VIEW_RECORDSERIES_COMPACT = " SELECT vtblRecordSeries.RecordSeriesID,vtblRecordSeries.Name,vtblRecordSeries.EntityTypeCode,NULL AS EntityTypeCodeName,vtblRecordSeries.RetentionLabelID,NULL AS RetentionLabelIDName,vtblRecordSeries.Status,NULL AS StatusName,vtblRecordSeries.CreatedDate,vtblRecordSeries.ModifiedDate,vtblRecordSeries.ArchivedOn,vtblRecordSeries.CreatorID,NULL AS CreatorIDName,vtblRecordSeries.OwnerID,NULL AS OwnerIDName,vtblRecordSeries.OwningGroupID,NULL AS OwningGroupIDName,vtblRecordSeries.ModifiedByUserID,NULL AS ModifiedByUserIDName,vtblRecordSeries.IsInWorkflow,vtblRecordSeries.SecurityLabelID,NULL AS SecurityLabelIDName, "+
                                                   "  vtblRecordSeries.RetentionInterval,vtblRecordSeries.RetentionIntervalType,NULL AS RetentionIntervalTypeName,vtblRecordSeries.ArchiveInterval,vtblRecordSeries.ArchiveIntervalType,NULL AS ArchiveIntervalTypeName,vtblRecordSeries.DeleteInterval,vtblRecordSeries.DeleteIntervalType,NULL AS DeleteIntervalTypeName " +
                                                   " FROM (SELECT tblRecordSeries.RecordSeriesID,tblRecordSeries.Name,tblRecordSeries.EntityTypeCode,tblRecordSeries.RetentionLabelID,tblRecordSeries.Status,tblRecordSeries.CreatedDate,tblRecordSeries.ModifiedDate,tblRecordSeries.ArchivedOn,tblRecordSeries.CreatorID,tblRecordSeries.OwnerID,tblRecordSeries.OwningGroupID,tblRecordSeries.ModifiedByUserID,tblRecordSeries.IsInWorkflow,tblRecordSeries.SecurityLabelID, "+
                                                   "  tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType " +
                                                   " FROM (((%DERIVED_TABLE_OID) AS v_tblRecordSeries INNER JOIN tblRecordSeries ON (tblRecordSeries.RecordSeriesID = v_tblRecordSeries.OID)) LEFT JOIN tblRetentionLabel ON tblRetentionLabel.RetentionLabelID = tblRecordSeries.RetentionLabelID)  " +
                                                   "  ) AS vtblRecordSeries ";
        /// <summary>
        /// Full record series form. RetentionLabelIDName is taken inside the derived table from the
        /// same left-joined label. Creator and modifier resolve through tblUserAudit, owner through
        /// tblUsers, and the group and the 'EntityTypeCodeEnum' and 'RecordSeriesStatusEnum' labels
        /// are inner joins that drop the series when missing. The security label and the three
        /// interval type labels are left joins, so a series without a retention label still loads.
        /// </summary>
        private static readonly string VIEW_RECORDSERIES_ALL = " SELECT vtblRecordSeries.RecordSeriesID,vtblRecordSeries.Name,vtblRecordSeries.EntityTypeCode,etc.DataLabel AS EntityTypeCodeName,vtblRecordSeries.RetentionLabelID,vtblRecordSeries.RetentionLabelIDName,vtblRecordSeries.Status,rst.DataLabel AS StatusName,vtblRecordSeries.CreatedDate,vtblRecordSeries.ModifiedDate,vtblRecordSeries.ArchivedOn,vtblRecordSeries.CreatorID,Creator.UserFullName AS CreatorIDName,vtblRecordSeries.OwnerID,Owner.UserFullName AS OwnerIDName,vtblRecordSeries.OwningGroupID,OwningGroup.GroupName AS OwningGroupIDName,vtblRecordSeries.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,vtblRecordSeries.IsInWorkflow,vtblRecordSeries.SecurityLabelID,  "+
                                               "  tblSecurityLabel.Name AS SecurityLabelIDName,vtblRecordSeries.RetentionInterval,vtblRecordSeries.RetentionIntervalType,rit.DataLabel AS RetentionIntervalTypeName,vtblRecordSeries.ArchiveInterval,vtblRecordSeries.ArchiveIntervalType,ait.DataLabel AS ArchiveIntervalTypeName,vtblRecordSeries.DeleteInterval,vtblRecordSeries.DeleteIntervalType,dit.DataLabel AS DeleteIntervalTypeName " +
                                               " FROM (((((((((((SELECT tblRecordSeries.RecordSeriesID,tblRecordSeries.Name,tblRecordSeries.EntityTypeCode,tblRecordSeries.RetentionLabelID,tblRecordSeries.Status,tblRecordSeries.CreatedDate,tblRecordSeries.ModifiedDate,tblRecordSeries.ArchivedOn,tblRecordSeries.CreatorID,tblRecordSeries.OwnerID,tblRecordSeries.OwningGroupID,tblRecordSeries.ModifiedByUserID,tblRecordSeries.IsInWorkflow,tblRecordSeries.SecurityLabelID,tblRetentionLabel.DisplayName AS RetentionLabelIDName, "+
                                               "  tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType " +
                                               " FROM (((%DERIVED_TABLE_OID) AS v_tblRecordSeries INNER JOIN tblRecordSeries ON (tblRecordSeries.RecordSeriesID = v_tblRecordSeries.OID)) LEFT JOIN tblRetentionLabel ON tblRetentionLabel.RetentionLabelID = tblRecordSeries.RetentionLabelID)  " +
                                               "  ) AS vtblRecordSeries  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblRecordSeries.CreatorID) " +
                                               "  INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblRecordSeries.OwnerID) " +
                                               "  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblRecordSeries.ModifiedByUserID) " +
                                               "  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblRecordSeries.OwningGroupID) " +
                                               "  INNER JOIN tblStringData AS etc ON (etc.EnumTypeName = 'EntityTypeCodeEnum' AND etc.DataValue = vtblRecordSeries.EntityTypeCode)) " +
                                               "  INNER JOIN tblStringData AS rst ON (rst.EnumTypeName = 'RecordSeriesStatusEnum' AND rst.DataValue = vtblRecordSeries.Status)) " +
                                               "  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblRecordSeries.SecurityLabelID) " +
                                               "  LEFT JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = vtblRecordSeries.RetentionIntervalType)) " +
                                               "  LEFT JOIN tblStringData AS ait ON (ait.EnumTypeName = 'IntervalTypeEnum' AND ait.DataValue = vtblRecordSeries.ArchiveIntervalType)) " +
                                               "  LEFT JOIN tblStringData AS dit ON (dit.EnumTypeName = 'IntervalTypeEnum' AND dit.DataValue = vtblRecordSeries.DeleteIntervalType)) ";

        /// <summary>
        /// Identity fragment for user audit rows; it needs tblUserAudit in scope. The audit row's
        /// UserFullName is the display name, the code is the integer of
        /// EntityTypeCodes.ETC_USERAUDIT, and both versions are 0.
        /// </summary>
        private static readonly string VIEW_USERAUDIT_ATTRIBUTE_IDENTITY = " tblUserAudit.AuditID AS EntityObjectID,tblUserAudit.UserFullName AS EntityObjectIDName," + (int)EntityTypeCodes.ETC_USERAUDIT + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
        /// <summary>
        /// Compact user audit load by AuditID. These are the rows that creator, modifier and
        /// similar ids elsewhere in this file point at. UserIDName is NULL.
        /// </summary>
        private static readonly string VIEW_USERAUDIT_COMPACT = " SELECT vtblUserAudit.AuditID,vtblUserAudit.UserID,vtblUserAudit.UserFullName,vtblUserAudit.IsActive,vtblUserAudit.CreatedDate,vtblUserAudit.ModifiedDate,NULL AS UserIDName " +
                                            " FROM (SELECT tblUserAudit.AuditID,tblUserAudit.UserID,tblUserAudit.UserFullName,tblUserAudit.IsActive,tblUserAudit.CreatedDate,tblUserAudit.ModifiedDate " +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblUserAudit INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = v_tblUserAudit.OID))) AS vtblUserAudit ";
        /// <summary>
        /// Full user audit form. UserID is left-joined to tblUsers, so an audit row whose user has
        /// been removed still loads. UserIDName is the current tblUsers.UserFullName, while
        /// UserFullName is the audit row's own column, and the two values are not kept equal by
        /// this query.
        /// </summary>
        private static readonly string VIEW_USERAUDIT_ALL = " SELECT vtblUserAudit.AuditID,vtblUserAudit.UserID,vtblUserAudit.UserFullName,vtblUserAudit.IsActive,vtblUserAudit.CreatedDate,vtblUserAudit.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
                                            " FROM ((SELECT tblUserAudit.AuditID,tblUserAudit.UserID,tblUserAudit.UserFullName,tblUserAudit.IsActive,tblUserAudit.CreatedDate,tblUserAudit.ModifiedDate " +
                                            "       FROM ((%DERIVED_TABLE_OID) As v_tblUserAudit INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = v_tblUserAudit.OID))) AS vtblUserAudit " +
                                            "  LEFT JOIN tblUsers ON vtblUserAudit.UserID = tblUsers.UserID) ";


        #endregion Entity Attributes
        #region General Templates

        /// <summary>
        /// Generic query shape with no table names of its own. %ENTITY_ATTRIBUTES is the inner
        /// select list and %VIEW_ENTITY_ATTRIBUTES the outer one, so each outer column must be
        /// exposed by the inner list or come from a table added in %SUPPLEMENTARY_JOIN. The inner
        /// list can only use the OID subquery aliased %DERIVED_VIEW_NAME and tables joined through
        /// %DERIVED_TABLE_JOIN. The _OB slots are the only text ahead of their sources, so any
        /// parenthesis the matching join text closes must be opened there.
        /// </summary>
        private const string VIEW_CUSTOM_SQL_TEMPLATE = " SELECT %VIEW_ENTITY_ATTRIBUTES " +
                                                       " FROM %SUPPLEMENTARY_JOIN_OB(SELECT %ENTITY_ATTRIBUTES " +
                                                       " FROM  %DERIVED_TABLE_JOIN_OB((%DERIVED_TABLE_OID) AS %DERIVED_VIEW_NAME %DERIVED_TABLE_JOIN)) AS %ENTITY_VIEW_NAME " +
                                                       " %SUPPLEMENTARY_JOIN ";


        /// <summary>
        /// Same shape as VIEW_CUSTOM_SQL_TEMPLATE but without the %DERIVED_TABLE_JOIN_OB slot. The
        /// OID subquery and %DERIVED_TABLE_JOIN sit inside one fixed pair of parentheses, so the
        /// derived join text must balance on its own, for example a single JOIN t ON (...) with no
        /// extra closing parenthesis. %SUPPLEMENTARY_JOIN is the start of %SUPPLEMENTARY_JOIN_OB,
        /// so a plain text replace must substitute the longer marker first or leave a stray _OB
        /// behind; %DERIVED_TABLE_JOIN and its _OB partner in the custom template need the same
        /// care.
        /// </summary>
        private const string VIEW_DATALIST_SQL_TEMPLATE = " SELECT %VIEW_ENTITY_ATTRIBUTES " +
                                                       " FROM %SUPPLEMENTARY_JOIN_OB(SELECT %ENTITY_ATTRIBUTES " +
                                                       " FROM  ((%DERIVED_TABLE_OID) AS %DERIVED_VIEW_NAME %DERIVED_TABLE_JOIN)) AS %ENTITY_VIEW_NAME " +
                                                       " %SUPPLEMENTARY_JOIN ";

        #endregion General Templates
        #region Simple Views
        // The following strings are SQL database specific, some of these strings may also change in future with changes in the SQL queries.

        private const string VIEW_DOCTYPE_ALL_TEMPLATE      = " SELECT %VIEW_ENTITY_ATTRIBUTES vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes, vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.`CheckedOutFileName`, vtblDocument.LockHolderUserID,  vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate,  tblStringData.DataLabel AS DocTypeCodeName,DSN.DataLabel AS DocStateName, AE.DataLabel AS ParentDataEntityTypeCodeName, tblEncryption.EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,VersionCreator.UserFullName AS VersionCreatorIDName,LockHolder.UserFullName AS LockHolderUserIDName,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,Pub.DocumentTitle AS DraftOfName " +
                                                                                                 "  ,tblRecordSeries.Name AS RecordSeriesIDName" +
                                                                                                 " FROM %SUPPLEMENTARY_JOIN_OB((((((((((((((((SELECT %ENTITY_ATTRIBUTES " +
                                                                                                 " tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  " +
                                                                                                 " tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     " +
                                                                                                 " tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  " +
                                                                                                 " tblDocument.CreatorID,tblDocument.OwnerID,   " +
                                                                                                 "           tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,   " +
                                                                                                 "           tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,  tblDocument.`CheckedOutFileName`, tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  " +
                                                                                                 "           tblDocument.ModifiedByUserID,  " +
                                                                                                 "           tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  " +
                                                                                                 "           tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  " +
                                                                                                 "           tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  " +
                                                                                                 "           tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate  " +
                                                                                                 " FROM  ((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID))  " +
                                                                                                 " INNER JOIN tblDocVersions  " +
                                                                                                 " ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +
                                                                                                 " %DERIVED_TABLE_JOIN)  " +
                                                                                                 " )  AS vtblDocument  INNER JOIN  tblUserAudit AS VersionCreator ON VersionCreator.AuditID = vtblDocument.VersionCreatorID)  " +
                                                                                                 " INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblDocument.CreatorID)  " +
                                                                                                 " INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblDocument.OwnerID)  " +
                                                                                                 " INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblDocument.ModifiedByUserID)  " +
                                                                                                 " INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblDocument.OwningGroupID)  " +
                                                                                                 " INNER JOIN tblFileStore  " +
                                                                                                 " ON vtblDocument.FileStoreID = tblFileStore.FileStoreID)  " +
                                                                                                 " INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID)" +
                                                                                                 " INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = vtblDocument.DocState))" +
                                                                                                 " LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblDocument.DocTypeCode)) " +
                                                                                                 " LEFT JOIN tblStringData AS AE ON (AE.EnumTypeName = 'EntityTypeCodeEnum' AND AE.DataValue = vtblDocument.ParentDataEntityTypeCode))  " +
                                                                                                 " LEFT JOIN tblEncryption ON vtblDocument.EncryptionID = tblEncryption.EncryptionID) " +
                                                                                                 " LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblDocument.SecurityLabelID) " +
                                                                                                 " LEFT JOIN tblRecordSeries ON tblRecordSeries.RecordSeriesID = vtblDocument.RecordSeriesID)" +
                                                                                                 " LEFT JOIN tblUsers AS LockHolder ON LockHolder.UserID = vtblDocument.LockHolderUserID) " +
                                                                                                 " LEFT JOIN tblDocument AS Pub ON Pub.DocumentID = vtblDocument.DraftOf) " +
                                                                                                 " %SUPPLEMENTARY_JOIN ";

        /// <summary>
        /// Compact partner of VIEW_DOCTYPE_ALL_TEMPLATE, built on the same inner document query as
        /// VIEW_DOC_COMPACT. In both templates, %VIEW_ENTITY_ATTRIBUTES and %ENTITY_ATTRIBUTES sit
        /// directly before the first fixed column with no comma, so each must be empty or end in a
        /// comma. %DERIVED_TABLE_JOIN follows the tblDocVersions join inside one closing
        /// parenthesis, so it may use tblDocument and tblDocVersions columns but must balance by
        /// itself. CheckSum, PageCount and DraftOf come after the name columns here, so the column
        /// order differs from VIEW_DOC_COMPACT.
        /// </summary>
        private const string VIEW_DOCTYPE_COMPACT_TEMPLATE = " SELECT %VIEW_ENTITY_ATTRIBUTES vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes,  vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.`CheckedOutFileName`, vtblDocument.LockHolderUserID, vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate,  NULL AS DocTypeCodeName,NULL AS DocStateName, NULL AS ParentDataEntityTypeCodeName, NULL AS EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS SecurityLabelIDName,NULL AS RecordSeriesIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS VersionCreatorIDName,NULL AS LockHolderUserIDName,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,NULL AS DraftOfName " +
                                                                                                   " FROM %SUPPLEMENTARY_JOIN_OB(((SELECT %ENTITY_ATTRIBUTES tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  " +
                                                                                                   " tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     " +
                                                                                                   " tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  " +
                                                                                                   " tblDocument.CreatorID,tblDocument.OwnerID,   " +
                                                                                                   "           tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,   " +
                                                                                                   "           tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,tblDocument.`CheckedOutFileName`, tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  " +
                                                                                                   "           tblDocument.ModifiedByUserID,   " +
                                                                                                   "           tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  " +
                                                                                                   "           tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  " +
                                                                                                   "           tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  " +
                                                                                                   "           tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate  " +
                                                                                                   " FROM  ((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID))  " +
                                                                                                   " INNER JOIN tblDocVersions  " +
                                                                                                   " ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +
                                                                                                   " %DERIVED_TABLE_JOIN)  " +
                                                                                                   " )  AS vtblDocument  INNER JOIN tblFileStore  " +
                                                                                                   " ON vtblDocument.FileStoreID = tblFileStore.FileStoreID)  " +
                                                                                                   " INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID) " +
                                                                                                   " %SUPPLEMENTARY_JOIN ";
        #endregion Simple Views
        #endregion Constant String Definitions
    }
}
