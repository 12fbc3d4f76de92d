/*
 * Holds the SQL SELECT text this data adaptor uses to read each kind of stored entity, kept as
 * static readonly strings on the partial class CDBMSAccess. Most entity kinds get three strings:
 * an ATTRIBUTE_IDENTITY fragment giving six uniform identity columns, a COMPACT view with only the
 * entity's own columns, and an ALL view that also joins users, groups, security labels and
 * tblStringData to fill the human-readable *Name columns. Every COMPACT and ALL view starts from
 * the %DERIVED_TABLE_OID token, which must be replaced by a row source exposing an OID column
 * before the text runs; an inner join on the entity's key keeps only rows whose ID appears there.
 * The strings are built once when the type initializes, and the only computed parts are
 * entity-type numbers taken from the EntityType enum. The closing templates add further tokens so
 * that document-type and custom views can be assembled around the same derived-table core.
 */
using Renrato.Sdk.Base;
using dmsHelper;

namespace renvevex
{
    internal partial class CDBMSAccess : IDBAdaptor
    {

		/// <summary>
		/// Column-list fragment with no SELECT keyword, giving EntityObjectID, EntityObjectIDName,
		/// EntityTypeCode, EntityTypeCodeName, MajorVersion and MinorVersion, the same six names
		/// and order used by every identity fragment in this class. The type code is the
		/// ETC_AUDITTRAIL enum value cast to int and written into the text as a literal when the
		/// static field initializes. Audit rows have no name column, so the ID is repeated as the
		/// display name. The fragment names tblAuditTrail directly, so it only resolves in a query
		/// where that table, not just the vtbl alias, is in scope.
		/// </summary>
		private static readonly string VIEW_AUDITTRAIL_ATTRIBUTE_IDENTITY = " tblAuditTrail.AuditTrailID AS EntityObjectID,tblAuditTrail.AuditTrailID AS EntityObjectIDName," + ((int)EntityType.ETC_AUDITTRAIL).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Reads audit rows without lookups. The inner query joins the %DERIVED_TABLE_OID row
		/// source to tblAuditTrail on AuditTrailID = OID, so only listed IDs come back; an OID
		/// listed twice returns that row twice. The outer SELECT fills AppTypeName,
		/// EventGroupTypeName, EventCodeMaskName, EntityTypeCodeName, EventResultName and
		/// UserAuditIDName with NULL. This keeps the column names of the ALL form, and no row is
		/// lost to an unmatched lookup.
		/// </summary>
		private static readonly string VIEW_AUDITTRAIL_COMPACT = " SELECT vtblAuditTrail.AuditTrailID,vtblAuditTrail.AppType,NULL AS AppTypeName,vtblAuditTrail.AppName,vtblAuditTrail.EventGroupType,NULL AS EventGroupTypeName,vtblAuditTrail.EventCodeMask,NULL As EventCodeMaskName,vtblAuditTrail.EntityTypeCode,NULL AS EntityTypeCodeName,vtblAuditTrail.EntityObjectID,vtblAuditTrail.EventDate,vtblAuditTrail.EventResult,NULL AS EventResultName,vtblAuditTrail.UserAuditID,NULL AS UserAuditIDName,vtblAuditTrail.Comment,vtblAuditTrail.EntityObjectMajorVersion,vtblAuditTrail.EntityObjectMinorVersion " + " FROM (SELECT tblAuditTrail.AuditTrailID,tblAuditTrail.AppType,tblAuditTrail.AppName,tblAuditTrail.EventGroupType,tblAuditTrail.EventCodeMask,tblAuditTrail.EntityTypeCode,tblAuditTrail.EntityObjectID,tblAuditTrail.EventDate,tblAuditTrail.EventResult,tblAuditTrail.UserAuditID,tblAuditTrail.Comment,tblAuditTrail.EntityObjectMajorVersion,tblAuditTrail.EntityObjectMinorVersion " + "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditTrail INNER JOIN tblAuditTrail ON (tblAuditTrail.AuditTrailID = v_tblAuditTrail.OID))) AS vtblAuditTrail ";
		/// <summary>
		/// Labelled audit view. The run of seven opening parentheses after FROM is one for the
		/// derived subquery plus one for each of the six joins, and each join ends with its own
		/// closing parenthesis, so adding a join means adding one parenthesis there. Five joins are
		/// INNER: a trail row whose AppType, EventGroupType, EventCodeMask or EventResult has no
		/// tblStringData label under its enum name, or whose UserAuditID has no tblUserAudit row,
		/// drops out of this view. EntityTypeCode uses LEFT JOIN, so an unlabelled code keeps the
		/// row with a NULL name. Each label is matched by plain equality of DataValue.
		/// </summary>
		private static readonly string VIEW_AUDITTRAIL_ALL = " SELECT vtblAuditTrail.AuditTrailID,vtblAuditTrail.AppType,ate.DataLabel AS AppTypeName,vtblAuditTrail.AppName,vtblAuditTrail.EventGroupType,ege.DataLabel AS EventGroupTypeName,vtblAuditTrail.EventCodeMask,aee.DataLabel As EventCodeMaskName,vtblAuditTrail.EntityTypeCode,etc.DataLabel AS EntityTypeCodeName,vtblAuditTrail.EntityObjectID,vtblAuditTrail.EventDate,vtblAuditTrail.EventResult,ere.DataLabel AS EventResultName,vtblAuditTrail.UserAuditID,tblUserAudit.UserFullName AS UserAuditIDName,vtblAuditTrail.Comment,vtblAuditTrail.EntityObjectMajorVersion,vtblAuditTrail.EntityObjectMinorVersion " + " FROM (((((((SELECT tblAuditTrail.AuditTrailID,tblAuditTrail.AppType,tblAuditTrail.AppName,tblAuditTrail.EventGroupType,tblAuditTrail.EventCodeMask,tblAuditTrail.EntityTypeCode,tblAuditTrail.EntityObjectID,tblAuditTrail.EventDate,tblAuditTrail.EventResult,tblAuditTrail.UserAuditID,tblAuditTrail.Comment,tblAuditTrail.EntityObjectMajorVersion,tblAuditTrail.EntityObjectMinorVersion " + "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditTrail INNER JOIN tblAuditTrail ON (tblAuditTrail.AuditTrailID = v_tblAuditTrail.OID))) AS vtblAuditTrail " + " INNER JOIN tblStringData As ate ON (ate.EnumTypeName = 'AppTypeEnum' AND ate.DataValue = vtblAuditTrail.AppType)) " + "INNER JOIN tblStringData As ege ON (ege.EnumTypeName = 'EventGroupEnum' AND ege.DataValue = vtblAuditTrail.EventGroupType)) " + "INNER JOIN tblStringData As aee ON (aee.EnumTypeName = 'AuditEventEnum' AND aee.DataValue = vtblAuditTrail.EventCodeMask)) " + "INNER JOIN tblStringData as ere ON (ere.EnumTypeName = 'EventResultEnum' AND ere.DataValue = vtblAuditTrail.EventResult)) " + "INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = vtblAuditTrail.UserAuditID)) " + "LEFT JOIN tblStringData As etc ON (etc.EnumTypeName = 'EntityTypeCodeEnum' AND etc.DataValue = vtblAuditTrail.EntityTypeCode))";

		/// <summary>
		/// Identity columns for audit event definitions. SchemaName serves as the display name, the
		/// type code is the ETC_AUDITEVENT enum value fixed at initialization, and the version
		/// columns are always 0 because these rows are not versioned.
		/// </summary>
		private static readonly string VIEW_AUDITEVENT_ATTRIBUTE_IDENTITY = " tblAuditEvent.EventID AS EntityObjectID,tblAuditEvent.SchemaName AS EntityObjectIDName," + ((int)EntityType.ETC_AUDITEVENT).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns audit event definitions for the IDs in the derived table, with
		/// EventGroupMaskName set to NULL and no other joins. Flags such as IsAudited, DBMask and
		/// EditMask are passed through as stored. The row count equals the number of OID matches,
		/// including repeats.
		/// </summary>
		private static readonly string VIEW_AUDITEVENT_COMPACT = " SELECT vtblAuditEvent.EventID,vtblAuditEvent.SchemaName,vtblAuditEvent.EventGroupMask,NULL AS EventGroupMaskName,vtblAuditEvent.EntityID,vtblAuditEvent.IsAudited,vtblAuditEvent.DBMask,vtblAuditEvent.EventCode,vtblAuditEvent.DisplayName,vtblAuditEvent.EditMask,vtblAuditEvent.CustomEvent,vtblAuditEvent.CreatedDate,vtblAuditEvent.ModifiedDate " + " FROM (SELECT tblAuditEvent.EventID,tblAuditEvent.SchemaName,tblAuditEvent.EventGroupMask,tblAuditEvent.EntityID,tblAuditEvent.IsAudited,tblAuditEvent.DBMask,tblAuditEvent.EventCode,tblAuditEvent.DisplayName,tblAuditEvent.EditMask,tblAuditEvent.CustomEvent,tblAuditEvent.CreatedDate,tblAuditEvent.ModifiedDate " + "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditEvent INNER JOIN tblAuditEvent ON (tblAuditEvent.EventID = v_tblAuditEvent.OID))) AS vtblAuditEvent ";
		/// <summary>
		/// Adds the EventGroupEnum label for EventGroupMask through an INNER join, so an event
		/// whose EventGroupMask value has no label row under that enum name is excluded from this
		/// view but still appears in the compact one. The mask is compared as one whole value, so a
		/// combined value is labelled only if tblStringData holds a row for that exact number.
		/// </summary>
		private static readonly string VIEW_AUDITEVENT_ALL = " SELECT vtblAuditEvent.EventID,vtblAuditEvent.SchemaName,vtblAuditEvent.EventGroupMask,ege.DataLabel AS EventGroupMaskName,vtblAuditEvent.EntityID,vtblAuditEvent.IsAudited,vtblAuditEvent.DBMask,vtblAuditEvent.EventCode,vtblAuditEvent.DisplayName,vtblAuditEvent.EditMask,vtblAuditEvent.CustomEvent,vtblAuditEvent.CreatedDate,vtblAuditEvent.ModifiedDate " + " FROM ((SELECT tblAuditEvent.EventID,tblAuditEvent.SchemaName,tblAuditEvent.EventGroupMask,tblAuditEvent.EntityID,tblAuditEvent.IsAudited,tblAuditEvent.DBMask,tblAuditEvent.EventCode,tblAuditEvent.DisplayName,tblAuditEvent.EditMask,tblAuditEvent.CustomEvent,tblAuditEvent.CreatedDate,tblAuditEvent.ModifiedDate " + "       FROM ((%DERIVED_TABLE_OID) As v_tblAuditEvent INNER JOIN tblAuditEvent ON (tblAuditEvent.EventID = v_tblAuditEvent.OID))) AS vtblAuditEvent " + " INNER JOIN tblStringData As ege ON (ege.EnumTypeName = 'EventGroupEnum' AND ege.DataValue = vtblAuditEvent.EventGroupMask))";

		/// <summary>
		/// Identity columns for encryption settings, using EncryptionName as the display name and
		/// the ETC_ENCRYPTION code as a literal; versions are fixed at 0.
		/// </summary>
		private static readonly string VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY = " tblEncryption.EncryptionID AS EntityObjectID,tblEncryption.EncryptionName AS EntityObjectIDName," + ((int)EntityType.ETC_ENCRYPTION).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName, 0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns encryption rows for the listed IDs with EncryptionTypeName set to NULL.
		/// KeyPhrase and IsDefault come straight from tblEncryption, so any change to the stored
		/// form of KeyPhrase shows up in this result unchanged.
		/// </summary>
		private static readonly string VIEW_ENCRYPTION_COMPACT = " SELECT vtblEncryption.EncryptionID,vtblEncryption.EncryptionName,vtblEncryption.EncryptionType,NULL AS EncryptionTypeName,vtblEncryption.KeyPhrase,vtblEncryption.IsDefault,vtblEncryption.CreatedDate,vtblEncryption.ModifiedDate " + " FROM (SELECT tblEncryption.EncryptionID,tblEncryption.EncryptionName,tblEncryption.EncryptionType,tblEncryption.KeyPhrase,tblEncryption.IsDefault,tblEncryption.CreatedDate,tblEncryption.ModifiedDate " + "       FROM ((%DERIVED_TABLE_OID) As v_tblEncryption INNER JOIN tblEncryption ON (tblEncryption.EncryptionID = v_tblEncryption.OID))) AS vtblEncryption ";
		/// <summary>
		/// Fills EncryptionTypeName from the EncryptionTypeEnum label through an INNER join; an
		/// encryption row whose EncryptionType has no label is absent here, so the compact and
		/// labelled forms can return different row counts for the same ID list.
		/// </summary>
		private static readonly string VIEW_ENCRYPTION_ALL = " SELECT vtblEncryption.EncryptionID,vtblEncryption.EncryptionName,vtblEncryption.EncryptionType,ete.DataLabel AS EncryptionTypeName,vtblEncryption.KeyPhrase,vtblEncryption.IsDefault,vtblEncryption.CreatedDate,vtblEncryption.ModifiedDate " + " FROM ((SELECT tblEncryption.EncryptionID,tblEncryption.EncryptionName,tblEncryption.EncryptionType,tblEncryption.KeyPhrase,tblEncryption.IsDefault,tblEncryption.CreatedDate,tblEncryption.ModifiedDate " + "       FROM ((%DERIVED_TABLE_OID) As v_tblEncryption INNER JOIN tblEncryption ON (tblEncryption.EncryptionID = v_tblEncryption.OID))) AS vtblEncryption " + " INNER JOIN tblStringData As ete ON (ete.EnumTypeName = 'EncryptionTypeEnum' AND ete.DataValue = vtblEncryption.EncryptionType))";

        /// <summary>
        /// Labelled document view. The inner query takes each listed document and its single
        /// tblDocVersions row with FileMajorVersion = -1, so file columns (FileName, FileStoreID,
        /// DirectoryID, size, EncryptionID, CheckSum) come from that version and document columns
        /// from tblDocument. A document with no such version row vanishes, and one with two appears
        /// twice. The 16 opening parentheses are the subquery plus 15 joins. Version creator,
        /// creator, modifier (tblUserAudit), owner (tblUsers), owning group, file store, directory
        /// and DocumentStateEnum are INNER and drop the document when unmatched. Type labels,
        /// encryption, security label, lock holder, DraftOf title and record series are LEFT.
        /// </summary>
        private static readonly string VIEW_DOC_ALL =
@" SELECT vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes, vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.[CheckedOutFileName], vtblDocument.LockHolderUserID,  vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,Pub.DocumentTitle AS DraftOfName, " +
@"  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate, " +
@" tblStringData.DataLabel AS DocTypeCodeName,DSN.DataLabel AS DocStateName, AE.DataLabel AS ParentDataEntityTypeCodeName, tblEncryption.EncryptionName, " +
@" tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,tblSecurityLabel.Name AS SecurityLabelIDName,tblRecordSeries.Name AS RecordSeriesIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,VersionCreator.UserFullName AS VersionCreatorIDName,LockHolder.UserFullName AS LockHolderUserIDName " +
@" FROM ((((((((((((((((SELECT tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID, " +
@" tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital, " +
@" tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState, " +
@" tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate, " +
@" tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow, " +
@" tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion, " +
@" tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment, " +
@" tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf " +
			@" FROM  (((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN " +	@" tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID)) INNER JOIN tblDocVersions " +	@" ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +				@")  AS vtblDocument " +				@" INNER JOIN " +	@" tblUserAudit AS VersionCreator ON VersionCreator.AuditID = vtblDocument.VersionCreatorID) " +	@" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblDocument.CreatorID) " +		@" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblDocument.OwnerID) " +			@" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblDocument.ModifiedByUserID) " +	@" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblDocument.OwningGroupID) " +	@" INNER JOIN tblFileStore " +		@" ON vtblDocument.FileStoreID = tblFileStore.FileStoreID) " +		@" INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID) " +	@" INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = vtblDocument.DocState))" +	@"  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblDocument.DocTypeCode)) LEFT JOIN tblStringData AS AE ON (AE.EnumTypeName = 'EntityTypeCodeEnum' AND AE.DataValue = vtblDocument.ParentDataEntityTypeCode)) " + 	@" LEFT JOIN tblEncryption ON vtblDocument.EncryptionID = tblEncryption.EncryptionID) LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblDocument.SecurityLabelID)  LEFT JOIN tblUsers AS LockHolder ON LockHolder.UserID = vtblDocument.LockHolderUserID) LEFT JOIN tblDocument AS Pub ON Pub.DocumentID = vtblDocument.DraftOf) LEFT JOIN tblRecordSeries ON tblRecordSeries.RecordSeriesID = vtblDocument.RecordSeriesID)";

		/// <summary>
		/// Uses the same document-plus-current-version subquery as the labelled view, but joins
		/// only tblFileStore and tblDirectory, both INNER. The FileStoreName, FileStorePath,
		/// DirectoryName and DirectoryPath columns are therefore filled in even in this compact
		/// form, while every other *Name column, DraftOfName included, is NULL. A document whose
		/// version row names a file store or directory with no matching row is still excluded here.
		/// The three opening parentheses after FROM are the subquery plus these two joins.
		/// </summary>
		private static readonly string VIEW_DOC_COMPACT =
@" SELECT vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes,  vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.[CheckedOutFileName], vtblDocument.LockHolderUserID, vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,NULL AS DraftOfName, " +
@" vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate, " +
@" NULL AS DocTypeCodeName,NULL AS DocStateName, NULL AS ParentDataEntityTypeCodeName, NULL AS EncryptionName, " +
@" tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS SecurityLabelIDName,NULL AS RecordSeriesIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS VersionCreatorIDName,NULL AS LockHolderUserIDName " +
@" FROM (((SELECT tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID, " +
@" tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital, " +
@" tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate, " +
@" tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow, " +
@" tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion, " +
@" tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment, " +
@" tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf " +
			@" FROM  (((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN " +	@" tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID)) INNER JOIN tblDocVersions " +	@" ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +				@")  AS vtblDocument " +						@" INNER JOIN tblFileStore " +		@" ON vtblDocument.FileStoreID = tblFileStore.FileStoreID) " +		@" INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID) ";

		/// <summary>
		/// Identity fragment for directories, taking the display name from DirectoryName and fixing
		/// both version columns at 0.
		/// </summary>
		private static readonly string VIEW_DIRECTORY_ATTRIBUTE_IDENTITY = " tblDirectory.DirectoryID AS EntityObjectID,tblDirectory.DirectoryName AS EntityObjectIDName," + ((int)EntityType.ETC_DIRECTORY).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns directories for the listed IDs plus two columns from their file store:
		/// DeviceType, exposed as AdaptorType, and FileStorePath. The INNER join means a directory
		/// whose FileStoreID has no tblFileStore row is not returned even by this compact form.
		/// </summary>
		private static readonly string VIEW_DIRECTORY_COMPACT = " SELECT vtblDirectory.DirectoryID,vtblDirectory.DirectoryPath,vtblDirectory.IsReadOnly,vtblDirectory.DirectoryName,vtblDirectory.ParentDirectoryID,vtblDirectory.IsActiveDirectory,vtblDirectory.RootDirectoryID,vtblDirectory.FileStoreID,vtblDirectory.Depth,vtblDirectory.CreatedDate,vtblDirectory.IsUploaded,tblFileStore.DeviceType AS AdaptorType,tblFileStore.FileStorePath " + " FROM ((SELECT tblDirectory.DirectoryID,tblDirectory.DirectoryPath,tblDirectory.IsReadOnly,tblDirectory.DirectoryName,tblDirectory.ParentDirectoryID,tblDirectory.IsActiveDirectory,tblDirectory.RootDirectoryID,tblDirectory.FileStoreID,tblDirectory.Depth,tblDirectory.CreatedDate,tblDirectory.IsUploaded " + "       FROM ((%DERIVED_TABLE_OID) As v_tblDirectory INNER JOIN tblDirectory ON (tblDirectory.DirectoryID = v_tblDirectory.OID))) AS vtblDirectory " + " INNER JOIN tblFileStore ON vtblDirectory.FileStoreID = tblFileStore.FileStoreID)";
        /// <summary>
        /// Produces the same columns, joins and rows as the compact directory view, only split over
        /// several literals. Directories have no extra labels, so a change to one of the two
        /// strings is not carried to the other and has to be repeated by hand.
        /// </summary>
        private static readonly string VIEW_DIRECTORY_ALL =
" SELECT vtblDirectory.DirectoryID,vtblDirectory.DirectoryPath,vtblDirectory.IsReadOnly,vtblDirectory.DirectoryName,"
+ @"vtblDirectory.ParentDirectoryID,vtblDirectory.IsActiveDirectory,vtblDirectory.RootDirectoryID,vtblDirectory.FileStoreID,"
+ @"vtblDirectory.Depth,vtblDirectory.CreatedDate,vtblDirectory.IsUploaded,tblFileStore.DeviceType AS AdaptorType,"
+ @"tblFileStore.FileStorePath "
+ @" FROM ((SELECT tblDirectory.DirectoryID,tblDirectory.DirectoryPath,tblDirectory.IsReadOnly,tblDirectory.DirectoryName,"
			+ @"tblDirectory.ParentDirectoryID,tblDirectory.IsActiveDirectory,tblDirectory.RootDirectoryID,tblDirectory.FileStoreID,"
			+ @"tblDirectory.Depth,tblDirectory.CreatedDate,tblDirectory.IsUploaded "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblDirectory INNER JOIN tblDirectory "
+ @"ON (tblDirectory.DirectoryID = v_tblDirectory.OID))) AS vtblDirectory "
+ @" INNER JOIN tblFileStore ON vtblDirectory.FileStoreID = tblFileStore.FileStoreID)";

		/// <summary>
		/// Identity fragment for file versions, keyed on tblDocVersions.FileID with FileName as the
		/// display name. It is the only fragment here whose MajorVersion and MinorVersion come from
		/// data (FileMajorVersion and FileMinorVersion), so one document yields a distinct identity
		/// per version row.
		/// </summary>
		private static readonly string VIEW_FILE_ATTRIBUTE_IDENTITY = " tblDocVersions.FileID AS EntityObjectID,tblDocVersions.FileName AS EntityObjectIDName," + ((int)EntityType.ETC_FILE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,tblDocVersions.FileMajorVersion AS MajorVersion,tblDocVersions.FileMinorVersion AS MinorVersion";
		/// <summary>
		/// Reads version rows directly by FileID, so each listed ID is one version rather than one
		/// document. DocState is not read from the owning document. It is the DOCSTATE_COMPLETED
		/// enum value written in as a literal, so every row of this form reports that state
		/// whatever the document's real state. DocumentTitle, EncryptionName, DocStateName and
		/// VersionCreatorIDName are NULL. File store and directory are INNER joins, so a version
		/// pointing at a store or directory with no row is dropped.
		/// </summary>
		private static readonly string VIEW_FILE_COMPACT = " SELECT vtblDocVersions.FileID,vtblDocVersions.DocumentID,vtblDocVersions.DocLastExtractedDate,vtblDocVersions.DirectoryID,vtblDocVersions.FileStoreID,vtblDocVersions.FileName,vtblDocVersions.FileType,vtblDocVersions.FileMajorVersion,vtblDocVersions.FileMinorVersion,vtblDocVersions.FileDisplayMask,vtblDocVersions.EncryptionID,vtblDocVersions.SizeInBytes,vtblDocVersions.FileCreatedDate,vtblDocVersions.FileModifiedDate,vtblDocVersions.FileAttributes,vtblDocVersions.DocTextExtracted,vtblDocVersions.IndexDocument,vtblDocVersions.FileSource,vtblDocVersions.VersionComment,vtblDocVersions.VersionCreatorID,vtblDocVersions.VersionCreatedDate,vtblDocVersions.VersionModifiedDate,NULL AS EncryptionName,NULL AS DocumentTitle," + (int)ICEnumerations.DOCUMENT_STATES.DocState_InDocStore + " AS DocState,NULL AS DocStateName,tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS VersionCreatorIDName ,vtblDocVersions.CheckSum,vtblDocVersions.PageCount" +
			"  FROM (((SELECT tblDocVersions.FileID,tblDocVersions.DocumentID,tblDocVersions.DocLastExtractedDate,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocVersions.FileName,tblDocVersions.FileType,tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,tblDocVersions.FileAttributes,tblDocVersions.DocTextExtracted,tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocVersions.VersionComment,tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,tblDocVersions.CheckSum,tblDocVersions.PageCount " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblDocVersions INNER JOIN tblDocVersions ON (tblDocVersions.FileID = v_tblDocVersions.OID))) AS vtblDocVersions " +
			" INNER JOIN tblFileStore ON vtblDocVersions.FileStoreID = tblFileStore.FileStoreID) " +
			" INNER JOIN tblDirectory ON vtblDocVersions.DirectoryID = tblDirectory.DirectoryID) ";

        /// <summary>
        /// Labelled version view. tblDocument is joined INNER on DocumentID, so DocumentTitle and
        /// DocState come from the owning document, and every version of one document shows the same
        /// state. A version with no document row is dropped, as is one whose creator audit row,
        /// file store, directory or DocumentStateEnum label is absent. Encryption alone is a LEFT
        /// join, giving NULL EncryptionName for unencrypted or unmatched IDs. Seven opening
        /// parentheses: the subquery plus six joins.
        /// </summary>
        private static readonly string VIEW_FILE_ALL =
@" SELECT vtblDocVersions.FileID,vtblDocVersions.DocumentID,vtblDocVersions.DocLastExtractedDate,vtblDocVersions.DirectoryID,"
+ @"vtblDocVersions.FileStoreID,vtblDocVersions.FileName,vtblDocVersions.FileType,vtblDocVersions.FileMajorVersion,vtblDocVersions.FileMinorVersion,"
+ @"vtblDocVersions.FileDisplayMask,vtblDocVersions.EncryptionID,vtblDocVersions.SizeInBytes,vtblDocVersions.FileCreatedDate,vtblDocVersions.FileModifiedDate,"
+ @"vtblDocVersions.FileAttributes,vtblDocVersions.DocTextExtracted,vtblDocVersions.IndexDocument,vtblDocVersions.FileSource,"
+ @"vtblDocVersions.VersionComment,vtblDocVersions.VersionCreatorID,vtblDocVersions.VersionCreatedDate,vtblDocVersions.VersionModifiedDate,tblEncryption.EncryptionName AS EncryptionName,"
+ @"tblDocument.DocumentTitle,tblDocument.DocState,DSN.DataLabel AS DocStateName,tblFileStore.FileStoreName, tblFileStore.FileStorePath,"
+ @"tblDirectory.DirectoryName,tblDirectory.DirectoryPath,VersionCreator.UserFullName AS VersionCreatorIDName ,vtblDocVersions.CheckSum,vtblDocVersions.PageCount"
+ @"  FROM (((((((SELECT tblDocVersions.FileID,tblDocVersions.DocumentID,tblDocVersions.DocLastExtractedDate,tblDocVersions.DirectoryID,"
+ @"tblDocVersions.FileStoreID,tblDocVersions.FileName,tblDocVersions.FileType,tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,"
+ @"tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,"
+ @"tblDocVersions.FileAttributes,tblDocVersions.DocTextExtracted,tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocVersions.VersionComment,"
			+ @"tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,tblDocVersions.CheckSum,tblDocVersions.PageCount "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblDocVersions INNER JOIN tblDocVersions "
+ @"ON (tblDocVersions.FileID = v_tblDocVersions.OID))) AS vtblDocVersions "
+ @" INNER JOIN "
			+ @" tblDocument ON tblDocument.DocumentID = vtblDocVersions.DocumentID) "
+ @" INNER JOIN "
			+ @" tblUserAudit AS VersionCreator ON VersionCreator.AuditID = vtblDocVersions.VersionCreatorID) "
				+ @" INNER JOIN tblFileStore "
								+ @"ON vtblDocVersions.FileStoreID = tblFileStore.FileStoreID) "
				+ @" INNER JOIN tblDirectory ON vtblDocVersions.DirectoryID = tblDirectory.DirectoryID) "
					+ @" INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = tblDocument.DocState)) "
						+ @" LEFT JOIN tblEncryption ON vtblDocVersions.EncryptionID = tblEncryption.EncryptionID) ";

		/// <summary>
		/// Identity fragment for comments. Comments carry no title, so CommentID fills both
		/// EntityObjectID and EntityObjectIDName; versions are fixed at 0.
		/// </summary>
		private static readonly string VIEW_COMMENTS_ATTRIBUTE_IDENTITY = " tblComment.CommentID AS EntityObjectID,tblComment.CommentID AS EntityObjectIDName," + ((int)EntityType.ETC_COMMENTS).ToString() + "  AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns comments for the listed IDs, including the EntityTypeCode, EntityObjectID,
		/// EntityObjectIDName and version numbers stored on each comment for the object it is
		/// attached to. CommentByName and EntityTypeCodeName are NULL.
		/// </summary>
		private static readonly string VIEW_COMMENTS_COMPACT = " SELECT vtblComment.CommentID,vtblComment.EntityTypeCode,vtblComment.EntityObjectIDName,vtblComment.EntityObjectID,vtblComment.CreatedDate,vtblComment.ModifiedDate,vtblComment.CommentBy,vtblComment.Comment,vtblComment.MajorVersion,vtblComment.MinorVersion,NULL AS CommentByName,NULL AS EntityTypeCodeName " +
			" FROM (SELECT tblComment.CommentID,tblComment.EntityTypeCode,tblComment.EntityObjectIDName,tblComment.EntityObjectID,tblComment.CreatedDate,tblComment.ModifiedDate,tblComment.CommentBy,tblComment.Comment,tblComment.MajorVersion,tblComment.MinorVersion " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblComment INNER JOIN tblComment ON (tblComment.CommentID = v_tblComment.OID))) AS vtblComment ";
        /// <summary>
        /// Labelled comment view with two INNER joins: one to tblStringData under
        /// EntityTypeCodeEnum for the attached object's type, and one to tblUserAudit through
        /// CommentBy for the author's full name. A comment whose type code has no label, or whose
        /// CommentBy matches no audit row, is excluded here but returned by the compact view.
        /// </summary>
        private static readonly string VIEW_COMMENTS_ALL =
@" SELECT vtblComment.CommentID,vtblComment.EntityTypeCode,vtblComment.EntityObjectIDName,vtblComment.EntityObjectID,vtblComment.CreatedDate,"
+ @"vtblComment.ModifiedDate,vtblComment.CommentBy,vtblComment.Comment,vtblComment.MajorVersion,vtblComment.MinorVersion,tblUserAudit.UserFullName AS CommentByName,"
+ @"tblStringData.DataLabel AS EntityTypeCodeName "
+ @" FROM (((SELECT tblComment.CommentID,tblComment.EntityTypeCode,tblComment.EntityObjectIDName,tblComment.EntityObjectID,tblComment.CreatedDate,"
			+ @"tblComment.ModifiedDate,tblComment.CommentBy,tblComment.Comment,tblComment.MajorVersion,tblComment.MinorVersion "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblComment INNER JOIN tblComment ON (tblComment.CommentID = v_tblComment.OID))) AS vtblComment "
+ @" INNER JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblComment.EntityTypeCode)) "
+ @" INNER JOIN tblUserAudit ON tblUserAudit.AuditID = vtblComment.CommentBy) ";

		/// <summary>
		/// Identity fragment for file stores, with FileStoreName as the display name and both
		/// versions fixed at 0.
		/// </summary>
		private static readonly string VIEW_FILESTORE_ATTRIBUTE_IDENTITY = " tblFileStore.FileStoreID AS EntityObjectID,tblFileStore.FileStoreName AS EntityObjectIDName," + ((int)EntityType.ETC_FILESTORE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns every stored column of the listed file stores, including PropertyBagXML and
		/// StorageLimit, with no joins and no *Name columns, so the row count equals the OID match
		/// count.
		/// </summary>
		private static readonly string VIEW_FILESTORE_COMPACT = " SELECT vtblFileStore.FileStoreID,vtblFileStore.Protocol,vtblFileStore.DeviceType,vtblFileStore.DeviceLabel,vtblFileStore.FileStorePath,vtblFileStore.IsReadOnly,vtblFileStore.IsAssociated,vtblFileStore.IsActive,vtblFileStore.FileStoreName,vtblFileStore.FileStoreGUID,vtblFileStore.AutoCreateDirectoryTypeMask,vtblFileStore.StorageLimit,vtblFileStore.FileStoreTypeMask,vtblFileStore.PropertyBagXML,vtblFileStore.IsUploaded,vtblFileStore.CreatedDate,vtblFileStore.ModifiedDate " +
			" FROM (SELECT tblFileStore.FileStoreID,tblFileStore.Protocol,tblFileStore.DeviceType,tblFileStore.DeviceLabel,tblFileStore.FileStorePath,tblFileStore.IsReadOnly,tblFileStore.IsAssociated,tblFileStore.IsActive,tblFileStore.FileStoreName,tblFileStore.FileStoreGUID,tblFileStore.AutoCreateDirectoryTypeMask,tblFileStore.StorageLimit,tblFileStore.FileStoreTypeMask,tblFileStore.PropertyBagXML,tblFileStore.IsUploaded,tblFileStore.CreatedDate,tblFileStore.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFileStore INNER JOIN tblFileStore ON (tblFileStore.FileStoreID = v_tblFileStore.OID))) AS vtblFileStore ";
		/// <summary>
		/// Same text as the compact file store view. File stores have nothing to label, so both
		/// forms return identical columns and rows, and an edit to one must be copied to the other.
		/// </summary>
		private static readonly string VIEW_FILESTORE_ALL = " SELECT vtblFileStore.FileStoreID,vtblFileStore.Protocol,vtblFileStore.DeviceType,vtblFileStore.DeviceLabel,vtblFileStore.FileStorePath,vtblFileStore.IsReadOnly,vtblFileStore.IsAssociated,vtblFileStore.IsActive,vtblFileStore.FileStoreName,vtblFileStore.FileStoreGUID,vtblFileStore.AutoCreateDirectoryTypeMask,vtblFileStore.StorageLimit,vtblFileStore.FileStoreTypeMask,vtblFileStore.PropertyBagXML,vtblFileStore.IsUploaded,vtblFileStore.CreatedDate,vtblFileStore.ModifiedDate " +
			" FROM (SELECT tblFileStore.FileStoreID,tblFileStore.Protocol,tblFileStore.DeviceType,tblFileStore.DeviceLabel,tblFileStore.FileStorePath,tblFileStore.IsReadOnly,tblFileStore.IsAssociated,tblFileStore.IsActive,tblFileStore.FileStoreName,tblFileStore.FileStoreGUID,tblFileStore.AutoCreateDirectoryTypeMask,tblFileStore.StorageLimit,tblFileStore.FileStoreTypeMask,tblFileStore.PropertyBagXML,tblFileStore.IsUploaded,tblFileStore.CreatedDate,tblFileStore.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFileStore INNER JOIN tblFileStore ON (tblFileStore.FileStoreID = v_tblFileStore.OID))) AS vtblFileStore ";

		/// <summary>
		/// Identity fragment for folders, using FolderName as the display name and 0 for both
		/// versions.
		/// </summary>
		private static readonly string VIEW_FOLDER_ATTRIBUTE_IDENTITY = " tblFolder.FolderID AS EntityObjectID,tblFolder.FolderName AS EntityObjectIDName," + ((int)EntityType.ETC_FOLDER).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns folders for the listed IDs without lookups. Seven *Name columns, including
		/// FolderParentIDName and ContentSecurityLabelIDName, are NULL, so no folder is filtered
		/// out by an unmatched user, group or label.
		/// </summary>
		private static readonly string VIEW_FOLDER_COMPACT = " SELECT vtblFolder.FolderID,vtblFolder.FolderName,vtblFolder.FolderParentID,vtblFolder.CreatorID,vtblFolder.OwnerID,vtblFolder.OwningGroupID,vtblFolder.ModifiedByUserID,vtblFolder.FolderAttributes,vtblFolder.FolderDisplayMask,vtblFolder.SecurityLabelID,vtblFolder.ContentSecurityLabelID,vtblFolder.CreatedDate,vtblFolder.ModifiedDate,NULL AS SecurityLabelIDName,NULL AS ContentSecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS FolderParentIDName " +
			" FROM (SELECT tblFolder.FolderID,tblFolder.FolderName,tblFolder.FolderParentID,tblFolder.CreatorID,tblFolder.OwnerID,tblFolder.OwningGroupID,tblFolder.ModifiedByUserID,tblFolder.FolderAttributes,tblFolder.FolderDisplayMask,tblFolder.SecurityLabelID,tblFolder.ContentSecurityLabelID,tblFolder.CreatedDate,tblFolder.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFolder INNER JOIN tblFolder ON (tblFolder.FolderID = v_tblFolder.OID))) AS vtblFolder ";

        /// <summary>
        /// Labelled folder view. Owner joins tblUsers on UserID, while Creator and ModifiedBy join
        /// tblUserAudit on AuditID, so OwnerID and CreatorID are keys into different tables. These
        /// and OwningGroup are INNER and drop unmatched folders. ParentFolder is a LEFT self-join,
        /// so a folder whose FolderParentID matches no folder, such as a top-level one, keeps a
        /// NULL FolderParentIDName. tblSecurityLabel is joined twice under two aliases, one for
        /// SecurityLabelID and one for ContentSecurityLabelID. Eight parentheses: the subquery plus
        /// seven joins.
        /// </summary>
        private static readonly string VIEW_FOLDER_ALL =
@" SELECT vtblFolder.FolderID,vtblFolder.FolderName,vtblFolder.FolderParentID,vtblFolder.CreatorID,vtblFolder.OwnerID,vtblFolder.OwningGroupID,"
+ @"vtblFolder.ModifiedByUserID,vtblFolder.FolderAttributes,vtblFolder.FolderDisplayMask,vtblFolder.SecurityLabelID,vtblFolder.ContentSecurityLabelID,"
+ @"vtblFolder.CreatedDate,vtblFolder.ModifiedDate,tblSecurityLabel.Name AS SecurityLabelIDName,ContentSecurity.Name AS ContentSecurityLabelIDName,"
+ @"Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,"
+ @"ParentFolder.FolderName AS FolderParentIDName "
+ @" FROM ((((((((SELECT tblFolder.FolderID,tblFolder.FolderName,tblFolder.FolderParentID,tblFolder.CreatorID,tblFolder.OwnerID,tblFolder.OwningGroupID,"
			+ @"tblFolder.ModifiedByUserID,tblFolder.FolderAttributes,tblFolder.FolderDisplayMask,tblFolder.SecurityLabelID,tblFolder.ContentSecurityLabelID,"
			+ @"tblFolder.CreatedDate,tblFolder.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblFolder INNER JOIN tblFolder ON (tblFolder.FolderID = v_tblFolder.OID))) AS vtblFolder "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblFolder.OwnerID) "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblFolder.CreatorID) "
+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblFolder.ModifiedByUserID) "
+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblFolder.OwningGroupID) "
+ @" LEFT JOIN tblFolder AS ParentFolder ON ParentFolder.FolderID = vtblFolder.FolderParentID) "
+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblFolder.SecurityLabelID) "
+ @" LEFT JOIN tblSecurityLabel AS ContentSecurity ON ContentSecurity.SecurityLabelID = vtblFolder.ContentSecurityLabelID) ";

		/// <summary>
		/// Identity fragment for tags, with TagName as the display name and versions fixed at 0.
		/// </summary>
		private static readonly string VIEW_TAG_ATTRIBUTE_IDENTITY = " tblTag.TagID AS EntityObjectID,tblTag.TagName AS EntityObjectIDName," + ((int)EntityType.ETC_TAG).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns only the ID, name and dates of the listed tags; there is nothing to look up.
		/// </summary>
		private static readonly string VIEW_TAG_COMPACT = " SELECT vtblTag.TagID,vtblTag.TagName,vtblTag.CreatedDate,vtblTag.ModifiedDate " +
			" FROM (SELECT tblTag.TagID,tblTag.TagName,tblTag.CreatedDate,tblTag.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblTag INNER JOIN tblTag ON (tblTag.TagID = v_tblTag.OID))) AS vtblTag ";
		/// <summary>
		/// Same query as the compact tag view, so both forms return the same rows.
		/// </summary>
		private static readonly string VIEW_TAG_ALL = " SELECT vtblTag.TagID,vtblTag.TagName,vtblTag.CreatedDate,vtblTag.ModifiedDate " +
			" FROM (SELECT tblTag.TagID,tblTag.TagName,tblTag.CreatedDate,tblTag.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblTag INNER JOIN tblTag ON (tblTag.TagID = v_tblTag.OID))) AS vtblTag ";

		/// <summary>
		/// Identity fragment for annotations. AnnotationID is repeated as the display name because
		/// annotations have no name column.
		/// </summary>
		private static readonly string VIEW_ANNOTATION_ATTRIBUTE_IDENTITY = " tblAnnotation.AnnotationID AS EntityObjectID,tblAnnotation.AnnotationID AS EntityObjectIDName," + ((int)EntityType.ETC_ANNOTATION).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns annotations for the listed IDs with their position and rendering fields (X, Y,
		/// PageNumber, Zorder, StampIDMask, ImageFileIDMask) as stored. The six *Name columns are
		/// NULL.
		/// </summary>
		private static readonly string VIEW_ANNOTATION_COMPACT = " SELECT vtblAnnotation.AnnotationID,vtblAnnotation.DocVersionID,vtblAnnotation.AnnotatedText,vtblAnnotation.Properties,vtblAnnotation.AnnotationType,vtblAnnotation.X,vtblAnnotation.Y,vtblAnnotation.StampIDMask,vtblAnnotation.PageNumber,vtblAnnotation.Zorder,vtblAnnotation.ImageFileIDMask,vtblAnnotation.CreatedDate,vtblAnnotation.ModifiedDate,vtblAnnotation.CreatorID,vtblAnnotation.OwnerID,vtblAnnotation.OwningGroupID,vtblAnnotation.ModifiedByUserID,vtblAnnotation.SecurityLabelID,NULL AS DocVersionIDName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			" FROM (SELECT tblAnnotation.AnnotationID,tblAnnotation.DocVersionID,tblAnnotation.AnnotatedText,tblAnnotation.Properties,tblAnnotation.AnnotationType,tblAnnotation.X,tblAnnotation.Y,tblAnnotation.StampIDMask,tblAnnotation.PageNumber,tblAnnotation.Zorder,tblAnnotation.ImageFileIDMask,tblAnnotation.CreatedDate,tblAnnotation.ModifiedDate,tblAnnotation.CreatorID,tblAnnotation.OwnerID,tblAnnotation.OwningGroupID,tblAnnotation.ModifiedByUserID,tblAnnotation.SecurityLabelID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblAnnotation INNER JOIN tblAnnotation ON (tblAnnotation.AnnotationID = v_tblAnnotation.OID))) AS vtblAnnotation ";

        /// <summary>
        /// Labelled annotation view. DocVersionID is matched to tblDocVersions.FileID, so
        /// DocVersionIDName is the FileName of the annotated version, and that join is INNER, as
        /// are Creator and ModifiedBy (tblUserAudit), Owner (tblUsers) and OwningGroup. An
        /// annotation on a version row that no longer exists is therefore absent here. Only the
        /// security label is LEFT. Seven parentheses: the subquery plus six joins.
        /// </summary>
        private static readonly string VIEW_ANNOTATION_ALL =
@" SELECT vtblAnnotation.AnnotationID,vtblAnnotation.DocVersionID,vtblAnnotation.AnnotatedText,vtblAnnotation.Properties,"
+ @"vtblAnnotation.AnnotationType,vtblAnnotation.X,vtblAnnotation.Y,vtblAnnotation.StampIDMask,vtblAnnotation.PageNumber,"
+ @"vtblAnnotation.Zorder,vtblAnnotation.ImageFileIDMask,vtblAnnotation.CreatedDate,vtblAnnotation.ModifiedDate,vtblAnnotation.CreatorID,"
+ @"vtblAnnotation.OwnerID,vtblAnnotation.OwningGroupID,vtblAnnotation.ModifiedByUserID,vtblAnnotation.SecurityLabelID,"
+ @"tblDocVersions.FileName AS DocVersionIDName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,"
+ @"Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName "
+ @" FROM (((((((SELECT tblAnnotation.AnnotationID,tblAnnotation.DocVersionID,tblAnnotation.AnnotatedText,tblAnnotation.Properties,"
			+ @"tblAnnotation.AnnotationType,tblAnnotation.X,tblAnnotation.Y,tblAnnotation.StampIDMask,tblAnnotation.PageNumber,tblAnnotation.Zorder,"
			+ @"tblAnnotation.ImageFileIDMask,tblAnnotation.CreatedDate,tblAnnotation.ModifiedDate,tblAnnotation.CreatorID,"
			+ @"tblAnnotation.OwnerID,tblAnnotation.OwningGroupID,tblAnnotation.ModifiedByUserID,tblAnnotation.SecurityLabelID "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblAnnotation INNER JOIN tblAnnotation "
+ @"ON (tblAnnotation.AnnotationID = v_tblAnnotation.OID))) AS vtblAnnotation "
+ @" INNER JOIN tblDocVersions ON vtblAnnotation.DocVersionID = tblDocVersions.FileID)"
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblAnnotation.CreatorID) "
				+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblAnnotation.OwnerID) "
								+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblAnnotation.ModifiedByUserID) "
				+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblAnnotation.OwningGroupID) "
				+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblAnnotation.SecurityLabelID) ";

		/// <summary>
		/// Identity fragment for process log rows. Unlike the others it uses unqualified ProcessID
		/// and ProcessName, so it only resolves where exactly one table in scope has columns with
		/// those names.
		/// </summary>
		private static readonly string VIEW_PROCESSLOG_ATTRIBUTE_IDENTITY = " ProcessID AS EntityObjectID,ProcessName AS EntityObjectIDName," + ((int)EntityType.ETC_PROCESSLOG).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns process log rows for the listed IDs. The inner SELECT names most columns without
		/// a table prefix, which resolves because the derived table contributes only OID; a derived
		/// row source that also exposed a column such as Priority or ProcessName would make the
		/// query ambiguous. ProcessDefIDName, PriorityName and StartedByUserIDName are NULL.
		/// </summary>
		private static readonly string VIEW_PROCESSLOG_COMPACT = " SELECT vtblProcessLog.ProcessID,vtblProcessLog.ProcessName,vtblProcessLog.CreatedOn,vtblProcessLog.StartedOn,vtblProcessLog.FinishedOn,vtblProcessLog.ScheduledStartTime,vtblProcessLog.ScheduledEndTime,vtblProcessLog.ScheduledTimeout,vtblProcessLog.ProcessDefID,NULL AS ProcessDefIDName,vtblProcessLog.Priority,NULL AS PriorityName,vtblProcessLog.StartedByUserID,NULL AS StartedByUserIDName,vtblProcessLog.CreatedDate,vtblProcessLog.ModifiedDate " +
			" FROM (SELECT tblProcessLog.ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,Priority,StartedByUserID,tblProcessLog.CreatedDate,tblProcessLog.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblProcessLog INNER JOIN tblProcessLog ON (tblProcessLog.ProcessID = v_tblProcessLog.OID))) AS vtblProcessLog ";
		/// <summary>
		/// Labelled process log view with INNER joins to tblUserAudit through StartedByUserID and
		/// to the PriorityLevelEnum label, so an unmatched starter or priority drops the row.
		/// ProcessDefIDName stays NULL even here. StartedByUserIDName is the last column in this
		/// form but sits after StartedByUserID in the compact form, so the two differ in column
		/// position, not in names.
		/// </summary>
		private static readonly string VIEW_PROCESSLOG_ALL = " SELECT vtblProcessLog.ProcessID,vtblProcessLog.ProcessName,vtblProcessLog.CreatedOn,vtblProcessLog.StartedOn,vtblProcessLog.FinishedOn,vtblProcessLog.ScheduledStartTime,vtblProcessLog.ScheduledEndTime,vtblProcessLog.ScheduledTimeout,vtblProcessLog.ProcessDefID,NULL AS ProcessDefIDName,vtblProcessLog.Priority,tblStringData.DataLabel AS PriorityName, vtblProcessLog.StartedByUserID,vtblProcessLog.CreatedDate,vtblProcessLog.ModifiedDate,tblUserAudit.UserFullName AS StartedByUserIDName " +
			" FROM (((SELECT tblProcessLog.ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,Priority,StartedByUserID,tblProcessLog.CreatedDate,tblProcessLog.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblProcessLog INNER JOIN tblProcessLog ON (tblProcessLog.ProcessID = v_tblProcessLog.OID))) AS vtblProcessLog " +
									" INNER JOIN tblUserAudit On tblUserAudit.AuditID = vtblProcessLog.StartedByUserID) " +
									" INNER JOIN tblStringData ON (tblStringData.EnumTypeName = 'PriorityLevelEnum' AND tblStringData.DataValue = vtblProcessLog.Priority)) ";

		/// <summary>
		/// Identity fragment for list entries, using ListLabel as the display name and 0 for
		/// versions.
		/// </summary>
		private static readonly string VIEW_LISTDATA_ATTRIBUTE_IDENTITY = " tblListData.ListDataID AS EntityObjectID,tblListData.ListLabel AS EntityObjectIDName," + ((int)EntityType.ETC_LISTDATA).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns list entries (ListValue, ListLabel, FieldListID) for the listed IDs, with
		/// FieldListIDName set to NULL.
		/// </summary>
		private static readonly string VIEW_LISTDATA_COMPACT = " SELECT vtblListData.ListDataID,vtblListData.FieldListID,vtblListData.ListValue,vtblListData.ListLabel,NULL AS FieldListIDName " +
			" FROM (SELECT tblListData.ListDataID,tblListData.FieldListID,tblListData.ListValue,tblListData.ListLabel " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblListData INNER JOIN tblListData ON (tblListData.ListDataID = v_tblListData.OID))) AS vtblListData ";
		/// <summary>
		/// Fills FieldListIDName with the SchemaName of the owning tblFieldList row through an
		/// INNER join, so an entry whose FieldListID has no field list row is left out.
		/// </summary>
		private static readonly string VIEW_LISTDATA_ALL = " SELECT vtblListData.ListDataID,vtblListData.FieldListID,vtblListData.ListValue,vtblListData.ListLabel,tblFieldList.SchemaName AS FieldListIDName " +
			" FROM ((SELECT tblListData.ListDataID,tblListData.FieldListID,tblListData.ListValue,tblListData.ListLabel " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblListData INNER JOIN tblListData ON (tblListData.ListDataID = v_tblListData.OID))) AS vtblListData " +
			" INNER JOIN tblFieldList ON vtblListData.FieldListID = tblFieldList.FieldListID) ";

		/// <summary>
		/// Identity fragment for entity metadata, with EntityName as the display name and 0
		/// versions.
		/// </summary>
		private static readonly string VIEW_ENTITYMETADATA_ATTRIBUTE_IDENTITY = " tblEntity.EntityID AS EntityObjectID,tblEntity.EntityName AS EntityObjectIDName," + ((int)EntityType.ETC_ENTITYMETADATA).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns entity definition rows for the listed IDs with all their flags (IsCustomEntity,
		/// IsSecureEntity, IsHidden, PublishState, InheritsFrom and others) as stored.
		/// CreatorIDName and RetentionLabelIDName are NULL. [Description] is bracketed in both
		/// SELECT lists, so any new column that needs quoting must be written the same way in both.
		/// </summary>
		private static readonly string VIEW_ENTITYMETADATA_COMPACT = " SELECT vtblEntity.EntityID,vtblEntity.EntityName,vtblEntity.[Description],vtblEntity.EntityType,vtblEntity.SchemaName,vtblEntity.Alias,vtblEntity.LogicalName,vtblEntity.CollectionName,vtblEntity.IsIntersect,vtblEntity.IsCustomEntity,vtblEntity.ModifiedDate,vtblEntity.CreatorID,vtblEntity.IsSecureEntity,vtblEntity.IsHidden,vtblEntity.IsChildEntity,vtblEntity.IsLookupEntity,vtblEntity.IsPKPlatformGenerated,vtblEntity.PublishState,vtblEntity.EntityTypeCode,vtblEntity.CreatedDate,vtblEntity.IsVirtual,vtblEntity.LinkedTo,vtblEntity.InheritsFrom,vtblEntity.AssociatedEntityLinkMask,vtblEntity.IsReplicated,vtblEntity.IsAudited,vtblEntity.RetentionLabelID,NULL AS CreatorIDName,NULL AS RetentionLabelIDName " +
			" FROM (SELECT tblEntity.EntityID,tblEntity.EntityName,tblEntity.[Description],tblEntity.EntityType,tblEntity.SchemaName,tblEntity.Alias,tblEntity.LogicalName,tblEntity.CollectionName,tblEntity.IsIntersect,tblEntity.IsCustomEntity,tblEntity.ModifiedDate,tblEntity.CreatorID,tblEntity.IsSecureEntity,tblEntity.IsHidden,tblEntity.IsChildEntity,tblEntity.IsLookupEntity,tblEntity.IsPKPlatformGenerated,tblEntity.PublishState,tblEntity.EntityTypeCode,tblEntity.CreatedDate,tblEntity.IsVirtual,tblEntity.LinkedTo,tblEntity.InheritsFrom,tblEntity.AssociatedEntityLinkMask,tblEntity.IsReplicated,tblEntity.IsAudited,tblEntity.RetentionLabelID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblEntity INNER JOIN tblEntity ON (tblEntity.EntityID = v_tblEntity.OID))) AS vtblEntity ";
		/// <summary>
		/// Labelled entity metadata view. The creator is an INNER join to tblUserAudit, so an
		/// entity whose CreatorID matches no audit row is dropped. The retention label is a LEFT
		/// join, so an entity with a NULL or unmatched RetentionLabelID keeps its row with a NULL
		/// RetentionLabelIDName, which otherwise holds the label's DisplayName.
		/// </summary>
		private static readonly string VIEW_ENTITYMETADATA_ALL =
@" SELECT vtblEntity.EntityID,vtblEntity.EntityName,vtblEntity.[Description],vtblEntity.EntityType,vtblEntity.SchemaName,"
+ @"vtblEntity.Alias,vtblEntity.LogicalName,vtblEntity.CollectionName,vtblEntity.IsIntersect,vtblEntity.IsCustomEntity,"
+ @"vtblEntity.ModifiedDate,vtblEntity.CreatorID,vtblEntity.IsSecureEntity,vtblEntity.IsHidden,vtblEntity.IsChildEntity,"
+ @"vtblEntity.IsLookupEntity,vtblEntity.IsPKPlatformGenerated,vtblEntity.PublishState,vtblEntity.EntityTypeCode,"
+ @"vtblEntity.CreatedDate,vtblEntity.IsVirtual,vtblEntity.LinkedTo,vtblEntity.InheritsFrom,vtblEntity.AssociatedEntityLinkMask,"
+ @"vtblEntity.IsReplicated,vtblEntity.IsAudited,vtblEntity.RetentionLabelID,tblUserAudit.UserFullName AS CreatorIDName,"
+ @"tblRetentionLabel.DisplayName AS RetentionLabelIDName "
+ @" FROM (((SELECT tblEntity.EntityID,tblEntity.EntityName,tblEntity.[Description],tblEntity.EntityType,tblEntity.SchemaName,"
			+ @"tblEntity.Alias,tblEntity.LogicalName,tblEntity.CollectionName,tblEntity.IsIntersect,tblEntity.IsCustomEntity,"
			+ @"tblEntity.ModifiedDate,tblEntity.CreatorID,tblEntity.IsSecureEntity,tblEntity.IsHidden,tblEntity.IsChildEntity,"
			+ @"tblEntity.IsLookupEntity,tblEntity.IsPKPlatformGenerated,tblEntity.PublishState,tblEntity.EntityTypeCode,"
			+ @"tblEntity.CreatedDate,tblEntity.IsVirtual,tblEntity.LinkedTo,tblEntity.InheritsFrom,tblEntity.AssociatedEntityLinkMask,"
			+ @"tblEntity.IsReplicated,tblEntity.IsAudited,tblEntity.RetentionLabelID "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblEntity INNER JOIN tblEntity "
+ @"ON (tblEntity.EntityID = v_tblEntity.OID))) AS vtblEntity "
+ @" INNER JOIN tblUserAudit ON vtblEntity.CreatorID = tblUserAudit.AuditID) "
+ @" LEFT JOIN tblRetentionLabel ON vtblEntity.RetentionLabelID = tblRetentionLabel.RetentionLabelID) ";

		/// <summary>
		/// Identity fragment for attribute metadata, drawn from tblFieldList with FieldName as the
		/// display name and both versions fixed at 0.
		/// </summary>
		private static readonly string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_IDENTITY = " tblFieldList.FieldListID AS EntityObjectID,tblFieldList.FieldName AS EntityObjectIDName," + ((int)EntityType.ETC_ATTRIBUTEMETADATA).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";

		/// <summary>
		/// Identity fragment for field groups, using GroupName as the display name.
		/// </summary>
		private static readonly string VIEW_FIELDGROUP_ATTRIBUTE_IDENTITY = " tblFieldGroup.FieldGroupID AS EntityObjectID,tblFieldGroup.GroupName AS EntityObjectIDName," + ((int)EntityType.ETC_FIELDGROUP).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns field groups (name, ListOrder, owning EntityID) for the listed IDs, with
		/// EntityIDName and EntityTypeCodeName set to NULL.
		/// </summary>
		private static readonly string VIEW_FIELDGROUP_COMPACT = " SELECT vtblFieldGroup.FieldGroupID,vtblFieldGroup.GroupName,vtblFieldGroup.ListOrder,vtblFieldGroup.EntityID,NULL AS EntityIDName,NULL AS EntityTypeCodeName " +
			" FROM (SELECT tblFieldGroup.FieldGroupID,tblFieldGroup.GroupName,tblFieldGroup.ListOrder,tblFieldGroup.EntityID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFieldGroup INNER JOIN tblFieldGroup ON (tblFieldGroup.FieldGroupID = v_tblFieldGroup.OID))) AS vtblFieldGroup ";
		/// <summary>
		/// Labelled field group view. An INNER join to tblEntity on EntityID supplies EntityIDName
		/// from the owning entity's EntityName, so a group whose EntityID matches no entity row is
		/// excluded.
		/// </summary>
		private static readonly string VIEW_FIELDGROUP_ALL = " SELECT vtblFieldGroup.FieldGroupID,vtblFieldGroup.GroupName,vtblFieldGroup.ListOrder,vtblFieldGroup.EntityID,tblEntity.EntityName AS EntityIDName,tblEntity.EntityName AS EntityTypeCodeName " +
			" FROM ((SELECT tblFieldGroup.FieldGroupID,tblFieldGroup.GroupName,tblFieldGroup.ListOrder,tblFieldGroup.EntityID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFieldGroup INNER JOIN tblFieldGroup ON (tblFieldGroup.FieldGroupID = v_tblFieldGroup.OID))) AS vtblFieldGroup " +
			" INNER JOIN tblEntity ON tblEntity.EntityID = vtblFieldGroup.EntityID) ";

		/// <summary>
		/// Identity fragment for file templates, with TemplateName as the display name.
		/// </summary>
		private static readonly string VIEW_FILETEMPLATE_ATTRIBUTE_IDENTITY = " tblFileTemplates.FileTemplateID AS EntityObjectID,tblFileTemplates.TemplateName AS EntityObjectIDName," + ((int)EntityType.ETC_FILETEMPLATE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns file template rows (FileType, MimeType, ListOrder, ClientAttributeMask and
		/// dates) for the listed IDs, with no joins.
		/// </summary>
		private static readonly string VIEW_FILETEMPLATE_COMPACT = " SELECT vtblFileTemplates.FileTemplateID,vtblFileTemplates.TemplateName,vtblFileTemplates.FileType,vtblFileTemplates.MimeType,vtblFileTemplates.ListOrder,vtblFileTemplates.ClientAttributeMask,vtblFileTemplates.CreatedDate,vtblFileTemplates.ModifiedDate " +
			" FROM (SELECT tblFileTemplates.FileTemplateID,tblFileTemplates.TemplateName,tblFileTemplates.FileType,tblFileTemplates.MimeType,tblFileTemplates.ListOrder,tblFileTemplates.ClientAttributeMask,tblFileTemplates.CreatedDate,tblFileTemplates.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFileTemplates INNER JOIN tblFileTemplates ON (tblFileTemplates.FileTemplateID = v_tblFileTemplates.OID))) AS vtblFileTemplates ";
		/// <summary>
		/// Same text as the compact file template view; templates have no lookups, so both forms
		/// are interchangeable, and edits must be kept in step by hand.
		/// </summary>
		private static readonly string VIEW_FILETEMPLATE_ALL = " SELECT vtblFileTemplates.FileTemplateID,vtblFileTemplates.TemplateName,vtblFileTemplates.FileType,vtblFileTemplates.MimeType,vtblFileTemplates.ListOrder,vtblFileTemplates.ClientAttributeMask,vtblFileTemplates.CreatedDate,vtblFileTemplates.ModifiedDate " +
			" FROM (SELECT tblFileTemplates.FileTemplateID,tblFileTemplates.TemplateName,tblFileTemplates.FileType,tblFileTemplates.MimeType,tblFileTemplates.ListOrder,tblFileTemplates.ClientAttributeMask,tblFileTemplates.CreatedDate,tblFileTemplates.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblFileTemplates INNER JOIN tblFileTemplates ON (tblFileTemplates.FileTemplateID = v_tblFileTemplates.OID))) AS vtblFileTemplates ";

		/// <summary>
		/// Identity fragment for stamps, with StampLabel as the display name and 0 versions.
		/// </summary>
		private static readonly string VIEW_STAMP_ATTRIBUTE_IDENTITY = " tblStamp.StampID AS EntityObjectID,tblStamp.StampLabel AS EntityObjectIDName," + ((int)EntityType.ETC_STAMP).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns stamps for the listed IDs including SDID, EditMask and StampTypeMask as stored,
		/// with the five user, group and label *Name columns set to NULL.
		/// </summary>
		private static readonly string VIEW_STAMP_COMPACT = " SELECT vtblStamp.StampID,vtblStamp.StampLabel,vtblStamp.IsSystemDefined,vtblStamp.EditMask,vtblStamp.SDID,vtblStamp.OwnerID,vtblStamp.OwningGroupID,vtblStamp.CreatorID,vtblStamp.CreatedDate,vtblStamp.ModifiedDate,vtblStamp.StampTypeMask,vtblStamp.ModifiedByUserID,vtblStamp.SecurityLabelID,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			" FROM (SELECT tblStamp.StampID,tblStamp.StampLabel,tblStamp.IsSystemDefined,tblStamp.EditMask,tblStamp.SDID,tblStamp.OwnerID,tblStamp.OwningGroupID,tblStamp.CreatorID,tblStamp.CreatedDate,tblStamp.ModifiedDate,tblStamp.StampTypeMask,tblStamp.ModifiedByUserID,tblStamp.SecurityLabelID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblStamp INNER JOIN tblStamp ON (tblStamp.StampID = v_tblStamp.OID))) AS vtblStamp ";

        /// <summary>
        /// Labelled stamp view. Creator and ModifiedBy come from tblUserAudit, Owner from tblUsers
        /// and OwningGroup from tblGroups, all INNER, so any unmatched reference removes the stamp.
        /// The security label is LEFT and yields NULL when SecurityLabelID is NULL or unmatched.
        /// Six parentheses: the subquery plus five joins.
        /// </summary>
        private static readonly string VIEW_STAMP_ALL =
" SELECT vtblStamp.StampID,vtblStamp.StampLabel,vtblStamp.IsSystemDefined,vtblStamp.EditMask,vtblStamp.SDID,vtblStamp.OwnerID,"
+ @"vtblStamp.OwningGroupID,vtblStamp.CreatorID,vtblStamp.CreatedDate,vtblStamp.ModifiedDate,vtblStamp.StampTypeMask,"
+ @"vtblStamp.ModifiedByUserID,vtblStamp.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,"
+ @"Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName "
+ @" FROM ((((((SELECT tblStamp.StampID,tblStamp.StampLabel,tblStamp.IsSystemDefined,tblStamp.EditMask,tblStamp.SDID,tblStamp.OwnerID,"
			+ @"tblStamp.OwningGroupID,tblStamp.CreatorID,tblStamp.CreatedDate,tblStamp.ModifiedDate,tblStamp.StampTypeMask,"
			+ @"tblStamp.ModifiedByUserID,tblStamp.SecurityLabelID "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblStamp INNER JOIN tblStamp "
+ @"ON (tblStamp.StampID = v_tblStamp.OID))) AS vtblStamp "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblStamp.CreatorID) "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblStamp.OwnerID) "
+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblStamp.ModifiedByUserID) "
	+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblStamp.OwningGroupID) "
	+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblStamp.SecurityLabelID) ";

		/// <summary>
		/// Identity fragment for saved reports, using ReportName as the display name.
		/// </summary>
		private static readonly string VIEW_SAVEDREPORT_ATTRIBUTE_IDENTITY = " tblReports.ReportID AS EntityObjectID,tblReports.ReportName AS EntityObjectIDName," + ((int)EntityType.ETC_SAVEDREPORT).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns saved reports for the listed IDs, carrying QueryXML and LayoutXML unchanged. The
		/// type, report type, label, user and group *Name columns are NULL.
		/// </summary>
		private static readonly string VIEW_SAVEDREPORT_COMPACT = " SELECT vtblReports.ReportID,vtblReports.ReportName,vtblReports.ReportType,vtblReports.IsParameterized,vtblReports.DisplayPosition,vtblReports.CreatorID,vtblReports.OwnerID,vtblReports.OwningGroupID,vtblReports.CreatedDate,vtblReports.ModifiedDate,vtblReports.ModifiedByUserID,vtblReports.IsSystemDefined,vtblReports.EntityTypeCode,vtblReports.IsDefault,vtblReports.QueryXML,vtblReports.LayoutXML,vtblReports.SecurityLabelID,NULL AS EntityTypeCodeName,NULL AS ReportTypeName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			" FROM (SELECT tblReports.ReportID,tblReports.ReportName,tblReports.ReportType,tblReports.IsParameterized,tblReports.DisplayPosition,tblReports.CreatorID,tblReports.OwnerID,tblReports.OwningGroupID,tblReports.CreatedDate,tblReports.ModifiedDate,tblReports.ModifiedByUserID,tblReports.IsSystemDefined,tblReports.EntityTypeCode,tblReports.IsDefault,tblReports.QueryXML,tblReports.LayoutXML,tblReports.SecurityLabelID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblReports INNER JOIN tblReports ON (tblReports.ReportID = v_tblReports.OID))) AS vtblReports ";

        /// <summary>
        /// Labelled report view. Owner, Creator, ModifiedBy and OwningGroup are INNER joins.
        /// Security label, EntityTypeCodeEnum and ReportTypeEnum are LEFT, so a report with an
        /// unlabelled entity type or report type stays in the result with a NULL name.
        /// tblStringData appears twice, once unaliased and once as reporttype, because two
        /// different enum lookups are needed. Eight parentheses: the subquery plus seven joins.
        /// </summary>
        private static readonly string VIEW_SAVEDREPORT_ALL =
" SELECT vtblReports.ReportID,vtblReports.ReportName,vtblReports.ReportType,vtblReports.IsParameterized,vtblReports.DisplayPosition,"
+ @"vtblReports.CreatorID,vtblReports.OwnerID,vtblReports.OwningGroupID,vtblReports.CreatedDate,vtblReports.ModifiedDate,"
+ @"vtblReports.ModifiedByUserID,vtblReports.IsSystemDefined,vtblReports.EntityTypeCode,vtblReports.IsDefault,vtblReports.QueryXML,"
+ @"vtblReports.LayoutXML,vtblReports.SecurityLabelID,tblStringData.DataLabel AS EntityTypeCodeName,reporttype.DataLabel AS ReportTypeName,"
+ @"tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,"
+ @"ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName "
+ @" FROM ((((((((SELECT tblReports.ReportID,tblReports.ReportName,tblReports.ReportType,tblReports.IsParameterized,"
			+ @"tblReports.DisplayPosition,tblReports.CreatorID,tblReports.OwnerID,tblReports.OwningGroupID,tblReports.CreatedDate,"
			+ @"tblReports.ModifiedDate,tblReports.ModifiedByUserID,tblReports.IsSystemDefined,tblReports.EntityTypeCode,"
			+ @"tblReports.IsDefault,tblReports.QueryXML,tblReports.LayoutXML,tblReports.SecurityLabelID "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblReports INNER JOIN tblReports "
+ @"ON (tblReports.ReportID = v_tblReports.OID))) AS vtblReports "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblReports.OwnerID) "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblReports.CreatorID) "
+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblReports.ModifiedByUserID) "
+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblReports.OwningGroupID) "
+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblReports.SecurityLabelID) "
+ @" LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblReports.EntityTypeCode)) "
+ @" LEFT JOIN tblStringData AS reporttype ON (reporttype.EnumTypeName = 'ReportTypeEnum' AND reporttype.DataValue = vtblReports.ReportType)) ";

		/// <summary>
		/// Identity fragment for saved queries, with QueryName as the display name.
		/// </summary>
		private static readonly string VIEW_SAVEDQUERY_ATTRIBUTE_IDENTITY = " tblQueries.QueryID AS EntityObjectID,tblQueries.QueryName AS EntityObjectIDName," + ((int)EntityType.ETC_SAVEDQUERY).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns saved queries for the listed IDs, including QueryXML, IsDefault and
		/// DisplayPosition. All *Name columns are NULL.
		/// </summary>
		private static readonly string VIEW_SAVEDQUERY_COMPACT = " SELECT vtblQueries.QueryID,vtblQueries.QueryName,vtblQueries.IsParameterized,vtblQueries.DisplayPosition,vtblQueries.CreatorID,vtblQueries.OwnerID,vtblQueries.OwningGroupID,vtblQueries.CreatedDate,vtblQueries.ModifiedDate,vtblQueries.ModifiedByUserID,vtblQueries.IsSystemDefined,vtblQueries.EntityTypeCode,vtblQueries.IsDefault,vtblQueries.QueryXML,vtblQueries.SecurityLabelID,NULL AS EntityTypeCodeName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			" FROM (SELECT tblQueries.QueryID,tblQueries.QueryName,tblQueries.IsParameterized,tblQueries.DisplayPosition,tblQueries.CreatorID,tblQueries.OwnerID,tblQueries.OwningGroupID,tblQueries.CreatedDate,tblQueries.ModifiedDate,tblQueries.ModifiedByUserID,tblQueries.IsSystemDefined,tblQueries.EntityTypeCode,tblQueries.IsDefault,tblQueries.QueryXML,tblQueries.SecurityLabelID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblQueries INNER JOIN tblQueries ON (tblQueries.QueryID = v_tblQueries.OID))) AS vtblQueries ";

        /// <summary>
        /// Labelled saved query view: the same four INNER user and group joins as reports, then
        /// LEFT joins for the security label and the EntityTypeCodeEnum label. Seven parentheses
        /// cover the subquery and six joins, and a query with an unmatched owner, creator, modifier
        /// or group is not returned.
        /// </summary>
        private static readonly string VIEW_SAVEDQUERY_ALL =
" SELECT vtblQueries.QueryID,vtblQueries.QueryName,vtblQueries.IsParameterized,vtblQueries.DisplayPosition,vtblQueries.CreatorID,"
+ @"vtblQueries.OwnerID,vtblQueries.OwningGroupID,vtblQueries.CreatedDate,vtblQueries.ModifiedDate,vtblQueries.ModifiedByUserID,"
+ @"vtblQueries.IsSystemDefined,vtblQueries.EntityTypeCode,vtblQueries.IsDefault,vtblQueries.QueryXML,vtblQueries.SecurityLabelID,"
+ @"tblStringData.DataLabel AS EntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,"
+ @"Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName "
+ @" FROM (((((((SELECT tblQueries.QueryID,tblQueries.QueryName,tblQueries.IsParameterized,tblQueries.DisplayPosition,tblQueries.CreatorID,"
			+ @"tblQueries.OwnerID,tblQueries.OwningGroupID,tblQueries.CreatedDate,tblQueries.ModifiedDate,tblQueries.ModifiedByUserID,"
			+ @"tblQueries.IsSystemDefined,tblQueries.EntityTypeCode,tblQueries.IsDefault,tblQueries.QueryXML,tblQueries.SecurityLabelID "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblQueries INNER JOIN tblQueries "
+ @"ON (tblQueries.QueryID = v_tblQueries.OID))) AS vtblQueries "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblQueries.OwnerID) "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblQueries.CreatorID) "
+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblQueries.ModifiedByUserID) "
+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblQueries.OwningGroupID) "
+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblQueries.SecurityLabelID) "
+ @" LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblQueries.EntityTypeCode)) ";

		/// <summary>
		/// Identity fragment for users, with UserFullName as the display name and versions fixed at
		/// 0.
		/// </summary>
		private static readonly string VIEW_USER_ATTRIBUTE_IDENTITY = " tblUsers.UserID AS EntityObjectID,tblUsers.UserFullName AS EntityObjectIDName," + ((int)EntityType.ETC_USER).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Compact user view that, unlike most compact forms, still joins tblAddress twice. Alias
		/// Ads1 takes AddressNumber = 1 and Ads2 takes AddressNumber = 2, flattening up to two
		/// addresses into Ads1_* and Ads2_* columns. Both joins are LEFT, so a user with no address
		/// gets NULLs, and any AddressNumber other than 1 or 2 is never read. Two address rows with
		/// the same number for one user would return that user more than once. PrimaryGroupIDName
		/// and AuthenticationModeName are NULL.
		/// </summary>
		private static readonly string VIEW_USER_COMPACT = " SELECT vtblUsers.UserID,vtblUsers.Title,vtblUsers.FirstName,vtblUsers.LastName,vtblUsers.PrimaryGroupID,vtblUsers.CreatedDate,vtblUsers.ModifiedDate,vtblUsers.UserName,vtblUsers.UserFullName,vtblUsers.UserPassword,vtblUsers.UserEmailID,vtblUsers.PhoneNumber,vtblUsers.Fax,vtblUsers.MobileNumber,vtblUsers.Deactivated,vtblUsers.MustChangePassword,vtblUsers.CannotChangePassword,vtblUsers.PasswordNeverExpires,vtblUsers.IsSystemDefined,vtblUsers.IsLocked,vtblUsers.PasswordLastModified,vtblUsers.LogonAttempts,vtblUsers.EncryptionType,vtblUsers.AccessTypeMask,vtblUsers.ExtendedData,vtblUsers.UserType,vtblUsers.AuthenticationMode,vtblUsers.DomainUserSID, "
			+ @"   Ads1.AddressID AS Ads1_ID,Ads1.Line1 AS Ads1_Street1,Ads1.Line2 AS Ads1_Street2,Ads1.Line3 AS Ads1_Street3,Ads1.City AS Ads1_City,Ads1.State AS Ads1_State,Ads1.ZipCode As Ads1_ZipCode,Ads1.Country AS Ads1_Country,Ads2.AddressID AS Ads2_ID,Ads2.Line1 AS Ads2_Street1,Ads2.Line2 AS Ads2_Street2,Ads2.Line3 AS Ads2_Street3,Ads2.City AS Ads2_City,Ads2.State AS Ads2_State,Ads2.ZipCode AS Ads2_ZipeCode,Ads2.Country AS Ads2_Country,NULL AS PrimaryGroupIDName,NULL AS AuthenticationModeName " +
			" FROM (((SELECT tblUsers.UserID,tblUsers.Title,tblUsers.FirstName,tblUsers.LastName,tblUsers.PrimaryGroupID,tblUsers.CreatedDate,tblUsers.ModifiedDate,tblUsers.UserName,tblUsers.UserFullName,tblUsers.UserPassword,tblUsers.UserEmailID,tblUsers.PhoneNumber,tblUsers.Fax,tblUsers.MobileNumber,tblUsers.Deactivated,tblUsers.MustChangePassword,tblUsers.CannotChangePassword,tblUsers.PasswordNeverExpires,tblUsers.IsSystemDefined,tblUsers.IsLocked,tblUsers.PasswordLastModified,tblUsers.LogonAttempts,tblUsers.EncryptionType,tblUsers.AccessTypeMask,tblUsers.ExtendedData,tblUsers.UserType,tblUsers.AuthenticationMode,tblUsers.DomainUserSID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblUsers INNER JOIN tblUsers ON (tblUsers.UserID = v_tblUsers.OID))) AS vtblUsers " +
			" LEFT JOIN tblAddress AS Ads1 ON (vtblUsers.UserID = Ads1.UserID AND Ads1.AddressNumber = 1)) " +
			" LEFT JOIN tblAddress AS Ads2 ON (vtblUsers.UserID = Ads2.UserID AND Ads2.AddressNumber = 2))";
        
        /// <summary>
        /// Labelled user view. The primary group and the UserAuthenticationModeEnum label are INNER
        /// joins, so a user whose PrimaryGroupID has no group row, or whose AuthenticationMode has
        /// no label, drops out here even though the compact form returns it. The address joins are
        /// the same LEFT joins as in compact. Five parentheses: the subquery plus four joins.
        /// </summary>
        private static readonly string VIEW_USER_ALL =
		" SELECT vtblUsers.UserID,vtblUsers.Title,vtblUsers.FirstName,vtblUsers.LastName,vtblUsers.PrimaryGroupID,vtblUsers.CreatedDate,vtblUsers.ModifiedDate,"
+ @"vtblUsers.UserName,vtblUsers.UserFullName,vtblUsers.UserPassword,vtblUsers.UserEmailID,vtblUsers.PhoneNumber,vtblUsers.Fax,"
+ @"vtblUsers.MobileNumber,vtblUsers.Deactivated,vtblUsers.MustChangePassword,vtblUsers.CannotChangePassword,vtblUsers.PasswordNeverExpires,"
+ @"vtblUsers.IsSystemDefined,vtblUsers.IsLocked,vtblUsers.PasswordLastModified,vtblUsers.LogonAttempts,vtblUsers.EncryptionType,"
+ @"vtblUsers.AccessTypeMask,vtblUsers.ExtendedData,vtblUsers.UserType,vtblUsers.AuthenticationMode,vtblUsers.DomainUserSID,"
		+ @"    Ads1.AddressID AS Ads1_ID,Ads1.Line1 AS Ads1_Street1,Ads1.Line2 AS Ads1_Street2,Ads1.Line3 AS Ads1_Street3,Ads1.City AS Ads1_City,Ads1.State AS Ads1_State,Ads1.ZipCode As Ads1_ZipCode,Ads1.Country AS Ads1_Country,Ads2.AddressID AS Ads2_ID,Ads2.Line1 AS Ads2_Street1,Ads2.Line2 AS Ads2_Street2,Ads2.Line3 AS Ads2_Street3,Ads2.City AS Ads2_City,Ads2.State AS Ads2_State,Ads2.ZipCode AS Ads2_ZipeCode,Ads2.Country AS Ads2_Country,"
+ @"tblGroups.GroupName AS PrimaryGroupIDName,uam.DataLabel AS AuthenticationModeName " +
" FROM (((((SELECT tblUsers.UserID,tblUsers.Title,tblUsers.FirstName,tblUsers.LastName,tblUsers.PrimaryGroupID,tblUsers.CreatedDate,"
			+ @"tblUsers.ModifiedDate,tblUsers.UserName,tblUsers.UserFullName,tblUsers.UserPassword,tblUsers.UserEmailID,tblUsers.PhoneNumber,"
			+ @"tblUsers.Fax,tblUsers.MobileNumber,tblUsers.Deactivated,tblUsers.MustChangePassword,tblUsers.CannotChangePassword,"
			+ @"tblUsers.PasswordNeverExpires,tblUsers.IsSystemDefined,tblUsers.IsLocked,tblUsers.PasswordLastModified,tblUsers.LogonAttempts,"
			+ @"tblUsers.EncryptionType,tblUsers.AccessTypeMask,tblUsers.ExtendedData,tblUsers.UserType,tblUsers.AuthenticationMode,"
			+ @"tblUsers.DomainUserSID "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblUsers INNER JOIN tblUsers "
+ @"ON (tblUsers.UserID = v_tblUsers.OID))) AS vtblUsers "
+ @" INNER JOIN tblGroups ON vtblUsers.PrimaryGroupID = tblGroups.GroupID) "
+ @" INNER JOIN tblStringData AS uam ON (uam.EnumTypeName = 'UserAuthenticationModeEnum' AND uam.DataValue = vtblUsers.AuthenticationMode)) "
				+ @"LEFT JOIN tblAddress AS Ads1 ON (vtblUsers.UserID = Ads1.UserID AND Ads1.AddressNumber = 1)) "
								+ @" LEFT JOIN tblAddress AS Ads2 ON (vtblUsers.UserID = Ads2.UserID AND Ads2.AddressNumber = 2))";

		/// <summary>
		/// Identity fragment for groups, using GroupName as the display name.
		/// </summary>
		private static readonly string VIEW_GROUP_ATTRIBUTE_IDENTITY = " tblGroups.GroupID AS EntityObjectID,tblGroups.GroupName AS EntityObjectIDName," + ((int)EntityType.ETC_GROUP).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns groups for the listed IDs with GroupParentID as stored and GroupParentIDName set
		/// to NULL.
		/// </summary>
		private static readonly string VIEW_GROUP_COMPACT = " SELECT vtblGroups.GroupID,vtblGroups.GroupName,vtblGroups.GroupDescription,vtblGroups.Deactivated,vtblGroups.IsSystemDefined,vtblGroups.IsHidden,vtblGroups.CreatedDate,vtblGroups.ModifiedDate,vtblGroups.GroupParentID,NULL AS GroupParentIDName " +
			" FROM (SELECT tblGroups.GroupID,tblGroups.GroupName,tblGroups.GroupDescription,tblGroups.Deactivated,tblGroups.IsSystemDefined,tblGroups.IsHidden,tblGroups.CreatedDate,tblGroups.ModifiedDate,tblGroups.GroupParentID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblGroups INNER JOIN tblGroups ON (tblGroups.GroupID = v_tblGroups.OID))) AS vtblGroups ";
		/// <summary>
		/// Labelled group view. A LEFT self-join on tblGroups aliased ParentGroup gives the
		/// parent's name, so a top-level group, or one whose GroupParentID matches nothing, stays
		/// in the result with a NULL GroupParentIDName.
		/// </summary>
		private static readonly string VIEW_GROUP_ALL = " SELECT vtblGroups.GroupID,vtblGroups.GroupName,vtblGroups.GroupDescription,vtblGroups.Deactivated,vtblGroups.IsSystemDefined,vtblGroups.IsHidden,vtblGroups.CreatedDate,vtblGroups.ModifiedDate,vtblGroups.GroupParentID,ParentGroup.GroupName AS GroupParentIDName " +
			" FROM ((SELECT tblGroups.GroupID,tblGroups.GroupName,tblGroups.GroupDescription,tblGroups.Deactivated,tblGroups.IsSystemDefined,tblGroups.IsHidden,tblGroups.CreatedDate,tblGroups.ModifiedDate,tblGroups.GroupParentID " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblGroups INNER JOIN tblGroups ON (tblGroups.GroupID = v_tblGroups.OID))) AS vtblGroups " +
			" LEFT JOIN tblGroups AS ParentGroup ON vtblGroups.GroupParentID = ParentGroup.GroupID) ";

		/// <summary>
		/// Identity fragment for special groups, using SpecialGroupName as the display name.
		/// </summary>
		private static readonly string VIEW_SP_GROUP_ATTRIBUTE_IDENTITY = " tblSpecialGroups.SpecialGroupID AS EntityObjectID,tblSpecialGroups.SpecialGroupName AS EntityObjectIDName," + ((int)EntityType.ETC_SP_GROUP).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns special groups for the listed IDs with a bracketed [Description]; there are no
		/// lookups.
		/// </summary>
		private static readonly string VIEW_SP_GROUP_COMPACT = " SELECT vtblSpecialGroups.SpecialGroupID,vtblSpecialGroups.SpecialGroupName,vtblSpecialGroups.[Description],vtblSpecialGroups.CreatedDate,vtblSpecialGroups.ModifiedDate " +
			" FROM (SELECT tblSpecialGroups.SpecialGroupID,tblSpecialGroups.SpecialGroupName,tblSpecialGroups.[Description],tblSpecialGroups.CreatedDate,tblSpecialGroups.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblSpecialGroups INNER JOIN tblSpecialGroups ON (tblSpecialGroups.SpecialGroupID = v_tblSpecialGroups.OID))) AS vtblSpecialGroups ";
		/// <summary>
		/// Same query as the compact special group view, so both forms return identical results.
		/// </summary>
		private static readonly string VIEW_SP_GROUP_ALL = " SELECT vtblSpecialGroups.SpecialGroupID,vtblSpecialGroups.SpecialGroupName,vtblSpecialGroups.[Description],vtblSpecialGroups.CreatedDate,vtblSpecialGroups.ModifiedDate " +
			" FROM (SELECT tblSpecialGroups.SpecialGroupID,tblSpecialGroups.SpecialGroupName,tblSpecialGroups.[Description],tblSpecialGroups.CreatedDate,tblSpecialGroups.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblSpecialGroups INNER JOIN tblSpecialGroups ON (tblSpecialGroups.SpecialGroupID = v_tblSpecialGroups.OID))) AS vtblSpecialGroups ";

		/// <summary>
		/// Identity fragment for roles, using RoleName as the display name.
		/// </summary>
		private static readonly string VIEW_ROLE_ATTRIBUTE_IDENTITY = " tblRoles.RoleID AS EntityObjectID,tblRoles.RoleName AS EntityObjectIDName," + ((int)EntityType.ETC_ROLE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns roles (name, description, IsSystemDefined, dates) for the listed IDs without
		/// joins.
		/// </summary>
		private static readonly string VIEW_ROLE_COMPACT = " SELECT vtblRoles.RoleID,vtblRoles.RoleName,vtblRoles.RoleDescription,vtblRoles.IsSystemDefined,vtblRoles.CreatedDate,vtblRoles.ModifiedDate " +
			" FROM (SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.RoleDescription,tblRoles.IsSystemDefined,tblRoles.CreatedDate,tblRoles.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblRoles INNER JOIN tblRoles ON (tblRoles.RoleID = v_tblRoles.OID))) AS vtblRoles ";
		/// <summary>
		/// Same text as the compact role view; roles carry no labels, so the two forms match.
		/// </summary>
		private static readonly string VIEW_ROLE_ALL = " SELECT vtblRoles.RoleID,vtblRoles.RoleName,vtblRoles.RoleDescription,vtblRoles.IsSystemDefined,vtblRoles.CreatedDate,vtblRoles.ModifiedDate " +
			" FROM (SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.RoleDescription,tblRoles.IsSystemDefined,tblRoles.CreatedDate,tblRoles.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblRoles INNER JOIN tblRoles ON (tblRoles.RoleID = v_tblRoles.OID))) AS vtblRoles ";

		/// <summary>
		/// Identity fragment for tblStringData rows. The display name is EnumTypeName, so every
		/// label under one enum name shares the same EntityObjectIDName; only StringDataID tells
		/// them apart.
		/// </summary>
		private static readonly string VIEW_STRINGDATA_ATTRIBUTE_IDENTITY = " tblStringData.StringDataID AS EntityObjectID,tblStringData.EnumTypeName AS EntityObjectIDName," + ((int)EntityType.ETC_STRINGDATA).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns label rows for the listed IDs, including the Deleted flag, with no filter on it,
		/// so rows flagged as deleted are returned like any other. The labelled views in this class
		/// likewise match tblStringData on EnumTypeName and DataValue alone, without checking
		/// Deleted.
		/// </summary>
		private static readonly string VIEW_STRINGDATA_COMPACT = " SELECT vtblStringData.StringDataID,vtblStringData.EnumTypeName,vtblStringData.DataValue,vtblStringData.DataLabel,vtblStringData.CreatedDate,vtblStringData.ModifiedDate,vtblStringData.Deleted " +
			" FROM (SELECT tblStringData.StringDataID,tblStringData.EnumTypeName,tblStringData.DataValue,tblStringData.DataLabel,tblStringData.CreatedDate,tblStringData.ModifiedDate,tblStringData.Deleted " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblStringData INNER JOIN tblStringData ON (tblStringData.StringDataID = v_tblStringData.OID))) AS vtblStringData ";
		/// <summary>
		/// Same text as the compact string data view; the label table has nothing further to look
		/// up.
		/// </summary>
		private static readonly string VIEW_STRINGDATA_ALL = " SELECT vtblStringData.StringDataID,vtblStringData.EnumTypeName,vtblStringData.DataValue,vtblStringData.DataLabel,vtblStringData.CreatedDate,vtblStringData.ModifiedDate,vtblStringData.Deleted " +
			" FROM (SELECT tblStringData.StringDataID,tblStringData.EnumTypeName,tblStringData.DataValue,tblStringData.DataLabel,tblStringData.CreatedDate,tblStringData.ModifiedDate,tblStringData.Deleted " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblStringData INNER JOIN tblStringData ON (tblStringData.StringDataID = v_tblStringData.OID))) AS vtblStringData ";

		/// <summary>
		/// Identity fragment for security labels, with Name as the display name.
		/// </summary>
		private static readonly string VIEW_SECURITYLABEL_ATTRIBUTE_IDENTITY = " tblSecurityLabel.SecurityLabelID AS EntityObjectID,tblSecurityLabel.Name AS EntityObjectIDName," + ((int)EntityType.ETC_SECURITYLABEL).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns security labels for the listed IDs with LabelTypeMask, Deactivated and
		/// IsSystemDefined as stored; there are no joins.
		/// </summary>
		private static readonly string VIEW_SECURITYLABEL_COMPACT = " SELECT vtblSecurityLabel.SecurityLabelID,vtblSecurityLabel.Name,vtblSecurityLabel.[Description],vtblSecurityLabel.LabelTypeMask,vtblSecurityLabel.Deactivated,vtblSecurityLabel.IsSystemDefined,vtblSecurityLabel.CreatedDate,vtblSecurityLabel.ModifiedDate " +
			" FROM (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name,tblSecurityLabel.[Description],tblSecurityLabel.LabelTypeMask,tblSecurityLabel.Deactivated,tblSecurityLabel.IsSystemDefined,tblSecurityLabel.CreatedDate,tblSecurityLabel.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblSecurityLabel INNER JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = v_tblSecurityLabel.OID))) AS vtblSecurityLabel ";
		/// <summary>
		/// Same query as the compact security label view, so both forms return identical rows.
		/// </summary>
		private static readonly string VIEW_SECURITYLABEL_ALL = " SELECT vtblSecurityLabel.SecurityLabelID,vtblSecurityLabel.Name,vtblSecurityLabel.[Description],vtblSecurityLabel.LabelTypeMask,vtblSecurityLabel.Deactivated,vtblSecurityLabel.IsSystemDefined,vtblSecurityLabel.CreatedDate,vtblSecurityLabel.ModifiedDate " +
			" FROM (SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name,tblSecurityLabel.[Description],tblSecurityLabel.LabelTypeMask,tblSecurityLabel.Deactivated,tblSecurityLabel.IsSystemDefined,tblSecurityLabel.CreatedDate,tblSecurityLabel.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblSecurityLabel INNER JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = v_tblSecurityLabel.OID))) AS vtblSecurityLabel ";

		/// <summary>
		/// Identity fragment for policies, using PolicyText as the display name.
		/// </summary>
		private static readonly string VIEW_POLICY_ATTRIBUTE_IDENTITY = " tblPolicy.PolicyID AS EntityObjectID,tblPolicy.PolicyText AS EntityObjectIDName," + ((int)EntityType.ETC_POLICIES).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns policies for the listed IDs with default, current, [MinValue] and [MaxValue]
		/// values as stored, and PoliCatIDName and PolicyTypeName set to NULL. MinValue and
		/// MaxValue are bracketed in both the inner and outer lists.
		/// </summary>
		private static readonly string VIEW_POLICY_COMPACT = " SELECT vtblPolicy.PolicyID,vtblPolicy.PolicyText,vtblPolicy.PolicyDescription,vtblPolicy.PoliCatID,NULL AS PoliCatIDName,vtblPolicy.PolicyType,NULL AS PolicyTypeName,vtblPolicy.PolicyDefaultValue,vtblPolicy.PolicyValue,vtblPolicy.[MinValue],vtblPolicy.[MaxValue],vtblPolicy.CreatedDate,vtblPolicy.ModifiedDate " +
			" FROM (SELECT tblPolicy.PolicyID,tblPolicy.PolicyText,tblPolicy.PolicyDescription,tblPolicy.PoliCatID,tblPolicy.PolicyType,tblPolicy.PolicyDefaultValue,tblPolicy.PolicyValue,tblPolicy.[MinValue],tblPolicy.[MaxValue],tblPolicy.CreatedDate,tblPolicy.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblPolicy INNER JOIN tblPolicy ON (tblPolicy.PolicyID = v_tblPolicy.OID))) AS vtblPolicy ";
        /// <summary>
        /// Labelled policy view. PoliCatIDName is the PolicyName of the tblPoliCat row, and
        /// PolicyTypeName is the label found under FieldTypeEnum. Both joins are INNER, so a policy
        /// whose category or type value has no match is left out. Three parentheses: the subquery
        /// plus two joins.
        /// </summary>
        private static readonly string VIEW_POLICY_ALL =
" SELECT vtblPolicy.PolicyID,vtblPolicy.PolicyText,vtblPolicy.PolicyDescription,vtblPolicy.PoliCatID,tblPoliCat.PolicyName AS PoliCatIDName,"
+ @"vtblPolicy.PolicyType,pvt.DataLabel AS PolicyTypeName,vtblPolicy.PolicyDefaultValue,vtblPolicy.PolicyValue,vtblPolicy.[MinValue],"
+ @"vtblPolicy.[MaxValue],vtblPolicy.CreatedDate,vtblPolicy.ModifiedDate "
+ @" FROM (((SELECT tblPolicy.PolicyID,tblPolicy.PolicyText,tblPolicy.PolicyDescription,tblPolicy.PoliCatID,tblPolicy.PolicyType,"
			+ @"tblPolicy.PolicyDefaultValue,tblPolicy.PolicyValue,tblPolicy.[MinValue],tblPolicy.[MaxValue],tblPolicy.CreatedDate,tblPolicy.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblPolicy INNER JOIN tblPolicy "
+ @"ON (tblPolicy.PolicyID = v_tblPolicy.OID))) AS vtblPolicy "
+ @" INNER JOIN tblPoliCat ON tblPoliCat.PoliCatID = vtblPolicy.PoliCatID)"
+ @" INNER JOIN tblStringData AS pvt ON (pvt.EnumTypeName = 'FieldTypeEnum' AND pvt.DataValue = vtblPolicy.PolicyType))";

		/// <summary>
		/// Identity fragment for role-privilege links, with RolePrivilegeLinkID repeated as the
		/// display name.
		/// </summary>
		private static readonly string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY = " tblRolePrivilegeLink.RolePrivilegeLinkID AS EntityObjectID,tblRolePrivilegeLink.RolePrivilegeLinkID AS EntityObjectIDName," + ((int)EntityType.ETC_ROLEPRIVILEGELINK).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns role-privilege links for the listed IDs with RoleIDName and PrivilegeLevelName
		/// set to NULL.
		/// </summary>
		private static readonly string VIEW_ROLEPRIVILEGELINK_COMPACT = " SELECT vtblRolePrivilegeLink.RolePrivilegeLinkID,vtblRolePrivilegeLink.PrivilegeID,vtblRolePrivilegeLink.RoleID,vtblRolePrivilegeLink.PrivilegeLevel,vtblRolePrivilegeLink.CreatedDate,vtblRolePrivilegeLink.ModifiedDate,NULL AS RoleIDName,NULL AS PrivilegeLevelName " +
			" FROM (SELECT tblRolePrivilegeLink.RolePrivilegeLinkID,tblRolePrivilegeLink.PrivilegeID,tblRolePrivilegeLink.RoleID,tblRolePrivilegeLink.PrivilegeLevel,tblRolePrivilegeLink.CreatedDate,tblRolePrivilegeLink.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblRolePrivilegeLink INNER JOIN tblRolePrivilegeLink ON (tblRolePrivilegeLink.RolePrivilegeLinkID = v_tblRolePrivilegeLink.OID))) AS vtblRolePrivilegeLink ";
        /// <summary>
        /// Labelled link view that walks from the link to tblRoles for RoleIDName, and from
        /// tblPrivileges through PrivilegeGroupID to tblPrivilegeGroup. PrivilegeLevelName is
        /// therefore the Name of the privilege's group, not a lookup of the stored PrivilegeLevel
        /// value. tblPrivileges supplies no output column and is joined only to reach the group.
        /// All three joins are INNER. Four parentheses: the subquery plus three joins.
        /// </summary>
        private static readonly string VIEW_ROLEPRIVILEGELINK_ALL =
" SELECT vtblRolePrivilegeLink.RolePrivilegeLinkID,vtblRolePrivilegeLink.PrivilegeID,vtblRolePrivilegeLink.RoleID,"
+ @"vtblRolePrivilegeLink.PrivilegeLevel,vtblRolePrivilegeLink.CreatedDate,vtblRolePrivilegeLink.ModifiedDate,"
+ @"tblRoles.RoleName AS RoleIDName,tblPrivilegeGroup.Name AS PrivilegeLevelName "
+ @" FROM ((((SELECT tblRolePrivilegeLink.RolePrivilegeLinkID,tblRolePrivilegeLink.PrivilegeID,tblRolePrivilegeLink.RoleID,"
			+ @"tblRolePrivilegeLink.PrivilegeLevel,tblRolePrivilegeLink.CreatedDate,tblRolePrivilegeLink.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblRolePrivilegeLink INNER JOIN tblRolePrivilegeLink "
+ @"ON (tblRolePrivilegeLink.RolePrivilegeLinkID = v_tblRolePrivilegeLink.OID))) AS vtblRolePrivilegeLink "
+ @" INNER JOIN tblRoles ON tblRoles.RoleID = vtblRolePrivilegeLink.RoleID)"
+ @" INNER JOIN tblPrivileges ON tblPrivileges.PrivilegeID = vtblRolePrivilegeLink.PrivilegeID)"
+ @" INNER JOIN tblPrivilegeGroup ON tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID)";

		/// <summary>
		/// Identity fragment for client cache items, with CacheItemID repeated as the display name.
		/// </summary>
		private static readonly string VIEW_CLIENTCACHE_ATTRIBUTE_IDENTITY = " tblClientCache.CacheItemID AS EntityObjectID,tblClientCache.CacheItemID AS EntityObjectIDName," + ((int)EntityType.ETC_CLIENTCACHE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns cache entries (ItemType, ItemID, ItemKey, ItemValue, dates) for the listed IDs
		/// without any joins.
		/// </summary>
		private static readonly string VIEW_CLIENTCACHE_COMPACT = " SELECT vtblClientCache.CacheItemID,vtblClientCache.ItemType,vtblClientCache.ItemID,vtblClientCache.ItemKey,vtblClientCache.ItemValue,vtblClientCache.CreatedDate,vtblClientCache.ModifiedDate " +
			" FROM (SELECT tblClientCache.CacheItemID,tblClientCache.ItemType,tblClientCache.ItemID,tblClientCache.ItemKey,tblClientCache.ItemValue,tblClientCache.CreatedDate,tblClientCache.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblClientCache INNER JOIN tblClientCache ON (tblClientCache.CacheItemID = v_tblClientCache.OID))) AS vtblClientCache ";
		/// <summary>
		/// Same text as the compact client cache view, so both forms return the same columns and
		/// rows.
		/// </summary>
		private static readonly string VIEW_CLIENTCACHE_ALL = " SELECT vtblClientCache.CacheItemID,vtblClientCache.ItemType,vtblClientCache.ItemID,vtblClientCache.ItemKey,vtblClientCache.ItemValue,vtblClientCache.CreatedDate,vtblClientCache.ModifiedDate " +
			" FROM (SELECT tblClientCache.CacheItemID,tblClientCache.ItemType,tblClientCache.ItemID,tblClientCache.ItemKey,tblClientCache.ItemValue,tblClientCache.CreatedDate,tblClientCache.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblClientCache INNER JOIN tblClientCache ON (tblClientCache.CacheItemID = v_tblClientCache.OID))) AS vtblClientCache ";

		/// <summary>
		/// Identity fragment for reminders, with ReminderID repeated as the display name.
		/// </summary>
		private static readonly string VIEW_REMINDER_ATTRIBUTE_IDENTITY = " tblReminder.ReminderID AS EntityObjectID,tblReminder.ReminderID AS EntityObjectIDName," + ((int)EntityType.ETC_REMINDER).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns reminders for the listed IDs, including ReminderDate, TemplateIDMask,
		/// DisplayMask and IsAcknowledeged as stored, with UserIDName set to NULL.
		/// </summary>
		private static readonly string VIEW_REMINDER_COMPACT = " SELECT vtblReminder.ReminderID,vtblReminder.UserID,vtblReminder.Note,vtblReminder.ReminderDate,vtblReminder.TemplateIDMask,vtblReminder.DisplayMask,vtblReminder.IsAcknowledeged,vtblReminder.CreatedDate,vtblReminder.ModifiedDate,NULL as UserIDName " +
			" FROM (SELECT tblReminder.ReminderID,tblReminder.UserID,tblReminder.Note,tblReminder.ReminderDate,tblReminder.TemplateIDMask,tblReminder.DisplayMask,tblReminder.IsAcknowledeged,tblReminder.CreatedDate,tblReminder.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblReminder INNER JOIN tblReminder ON (tblReminder.ReminderID = v_tblReminder.OID))) AS vtblReminder ";
        /// <summary>
        /// Labelled reminder view. UserID is joined INNER to tblUsers, a live user row and not an
        /// audit row, so a reminder whose user row no longer exists is excluded here but not from
        /// the compact form.
        /// </summary>
        private static readonly string VIEW_REMINDER_ALL =
" SELECT vtblReminder.ReminderID,vtblReminder.UserID,vtblReminder.Note,vtblReminder.ReminderDate,vtblReminder.TemplateIDMask,"
+ @"vtblReminder.DisplayMask,vtblReminder.IsAcknowledeged,vtblReminder.CreatedDate,vtblReminder.ModifiedDate,"
+ @"tblUsers.UserFullName as UserIDName "
+ @" FROM ((SELECT tblReminder.ReminderID,tblReminder.UserID,tblReminder.Note,tblReminder.ReminderDate,tblReminder.TemplateIDMask,"
			+ @"tblReminder.DisplayMask,tblReminder.IsAcknowledeged,tblReminder.CreatedDate,tblReminder.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblReminder INNER JOIN tblReminder "
+ @"ON (tblReminder.ReminderID = v_tblReminder.OID))) AS vtblReminder "
+ @" INNER JOIN tblUsers ON (vtblReminder.UserID = tblUsers.UserID)) ";

        /// <summary>
        /// Identity fragment for entity reminder links, keyed on EntityReminderLinkID, which is
        /// repeated as the display name.
        /// </summary>
        private static readonly string VIEW_ENTITYREMINDER_ATTRIBUTE_IDENTITY = " tblEntityReminderLink.EntityReminderLinkID AS EntityObjectID,tblEntityReminderLink.EntityReminderLinkID AS EntityObjectIDName," + ((int)EntityType.ETC_ENTITYREMINDER).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";

        /// <summary>
        /// Matches the derived table's OIDs against EntityReminderLinkID but outputs ReminderID,
        /// and repeats it under the alias ReminderIDName, together with the reminder fields stored
        /// on the link row. UserIDName is NULL in this form.
        /// </summary>
        private static readonly string VIEW_ENTITYREMINDER_COMPACT =
" SELECT vtblEntityReminderLink.ReminderID,vtblEntityReminderLink.UserID,vtblEntityReminderLink.ReminderIDName,vtblEntityReminderLink.Note,"
+ @"vtblEntityReminderLink.ReminderDate,vtblEntityReminderLink.TemplateIDMask,vtblEntityReminderLink.DisplayMask,vtblEntityReminderLink.IsAcknowledeged,"
+ @"vtblEntityReminderLink.CreatedDate,vtblEntityReminderLink.ModifiedDate,NULL AS UserIDName "
+ @" FROM (SELECT tblEntityReminderLink.ReminderID,tblEntityReminderLink.UserID,tblEntityReminderLink.ReminderID AS ReminderIDName,"
			+ @"tblEntityReminderLink.Note,tblEntityReminderLink.ReminderDate,tblEntityReminderLink.TemplateIDMask,tblEntityReminderLink.DisplayMask,"
			+ @"tblEntityReminderLink.IsAcknowledeged,tblEntityReminderLink.CreatedDate,tblEntityReminderLink.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblEntityReminderLink INNER JOIN tblEntityReminderLink "
+ @"ON (tblEntityReminderLink.EntityReminderLinkID = v_tblEntityReminderLink.OID))) AS vtblEntityReminderLink ";

        /// <summary>
        /// Same link query as the compact form, with an INNER join to tblUsers on UserID for
        /// UserIDName, so a link whose user is absent from tblUsers is dropped.
        /// </summary>
        private static readonly string VIEW_ENTITYREMINDER_ALL =
" SELECT vtblEntityReminderLink.ReminderID,vtblEntityReminderLink.UserID,vtblEntityReminderLink.ReminderIDName,"
+ @"vtblEntityReminderLink.Note,vtblEntityReminderLink.ReminderDate,vtblEntityReminderLink.TemplateIDMask,vtblEntityReminderLink.DisplayMask,"
+ @"vtblEntityReminderLink.IsAcknowledeged,vtblEntityReminderLink.CreatedDate,vtblEntityReminderLink.ModifiedDate,tblUsers.UserFullName AS UserIDName "
+ @" FROM ((SELECT tblEntityReminderLink.ReminderID,tblEntityReminderLink.UserID,tblEntityReminderLink.ReminderID AS ReminderIDName,"
			+ @"tblEntityReminderLink.Note,tblEntityReminderLink.ReminderDate,tblEntityReminderLink.TemplateIDMask,tblEntityReminderLink.DisplayMask,"
			+ @"tblEntityReminderLink.IsAcknowledeged,tblEntityReminderLink.CreatedDate,tblEntityReminderLink.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblEntityReminderLink INNER JOIN tblEntityReminderLink "
+ @"ON (tblEntityReminderLink.EntityReminderLinkID = v_tblEntityReminderLink.OID))) AS vtblEntityReminderLink "
+ @" INNER JOIN tblUsers ON (vtblEntityReminderLink.UserID = tblUsers.UserID)) ";

		/// <summary>
		/// Identity fragment for database list entries, with DBName as the display name.
		/// </summary>
		private static readonly string VIEW_DBLIST_ATTRIBUTE_IDENTITY = " tblDBList.DBListID AS EntityObjectID,tblDBList.DBName AS EntityObjectIDName," + ((int)EntityType.ETC_CONFIG_DB).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns database list entries for the listed IDs, carrying connection settings such as
		/// DBLocation, DBServerPort, DBUserName and DBPassword exactly as stored. The inner SELECT
		/// lists OnHold before DBName, but the outer SELECT names each column, so the result order
		/// follows the outer list. The five *Name columns are NULL.
		/// </summary>
		private static readonly string VIEW_DBLIST_COMPACT = " SELECT vtblDBList.DBListID,vtblDBList.DisplayName,vtblDBList.DBName,vtblDBList.OnHold,vtblDBList.DBUserName,vtblDBList.DBPassword,vtblDBList.DBLocation,vtblDBList.DBType,vtblDBList.ConnectionType,vtblDBList.DBServerPort,vtblDBList.PromptForPassword,vtblDBList.AuthenticationMode,vtblDBList.[Description],vtblDBList.DBAttributeMask,vtblDBList.IsAssociated,vtblDBList.DBVersion,vtblDBList.DBGuid,vtblDBList.CreatorID,vtblDBList.ModifiedByUserID,vtblDBList.OwnerID,vtblDBList.OwningGroupID,vtblDBList.SecurityLabelID,vtblDBList.SynchronizeWithMasterDB,vtblDBList.LastSynchronizedOn,vtblDBList.CreatedDate,vtblDBList.ModifiedDate,NULL AS CreatorIDName,NULL AS ModifiedByUserIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS SecurityLabelIDName " +
			" FROM (SELECT tblDBList.DBListID,tblDBList.DisplayName,tblDBList.OnHold, tblDBList.DBName,tblDBList.DBUserName,tblDBList.DBPassword,tblDBList.DBLocation,tblDBList.DBType,tblDBList.ConnectionType,tblDBList.DBServerPort,tblDBList.PromptForPassword,tblDBList.AuthenticationMode,tblDBList.[Description],tblDBList.DBAttributeMask,tblDBList.IsAssociated,tblDBList.DBVersion,tblDBList.DBGuid,tblDBList.CreatorID,tblDBList.ModifiedByUserID,tblDBList.OwnerID,tblDBList.OwningGroupID,tblDBList.SecurityLabelID,tblDBList.SynchronizeWithMasterDB,tblDBList.LastSynchronizedOn,tblDBList.CreatedDate,tblDBList.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblDBList INNER JOIN tblDBList ON (tblDBList.DBListID = v_tblDBList.OID))) AS vtblDBList ";
        /// <summary>
        /// Labelled database list view. Creator and Editor are both tblUserAudit aliases, for
        /// CreatorID and ModifiedByUserID; Owner is tblUsers and OwningGroup is tblGroups, all
        /// INNER, so an unmatched reference drops the entry. The security label is LEFT. Six
        /// parentheses: the subquery plus five joins.
        /// </summary>
        private static readonly string VIEW_DBLIST_ALL =
" SELECT vtblDBList.DBListID,vtblDBList.DisplayName,vtblDBList.DBName,vtblDBList.OnHold,vtblDBList.DBUserName,vtblDBList.DBPassword,"
+ @"vtblDBList.DBLocation,vtblDBList.DBType,vtblDBList.ConnectionType,vtblDBList.DBServerPort,vtblDBList.PromptForPassword,"
+ @"vtblDBList.AuthenticationMode,vtblDBList.[Description],vtblDBList.DBAttributeMask,vtblDBList.IsAssociated,vtblDBList.DBVersion,"
+ @"vtblDBList.DBGuid,vtblDBList.CreatorID,vtblDBList.ModifiedByUserID,vtblDBList.OwnerID,vtblDBList.OwningGroupID,"
+ @"vtblDBList.SecurityLabelID,vtblDBList.SynchronizeWithMasterDB,vtblDBList.LastSynchronizedOn,vtblDBList.CreatedDate,"
+ @"vtblDBList.ModifiedDate,Creator.UserFullName AS CreatorIDName,Editor.UserFullName AS ModifiedByUserIDName,"
+ @"Owner.UserFullName AS OwnerIDName,OwningGroup.GroupName AS OwningGroupIDName,tblSecurityLabel.Name AS SecurityLabelIDName "
+ @" FROM ((((((SELECT tblDBList.DBListID,tblDBList.DisplayName,tblDBList.OnHold,tblDBList.DBName,tblDBList.DBUserName,tblDBList.DBPassword,"
			+ @"tblDBList.DBLocation,tblDBList.DBType,tblDBList.ConnectionType,tblDBList.DBServerPort,tblDBList.PromptForPassword,"
			+ @"tblDBList.AuthenticationMode,tblDBList.[Description],tblDBList.DBAttributeMask,tblDBList.IsAssociated,tblDBList.DBVersion,"
			+ @"tblDBList.DBGuid,tblDBList.CreatorID,tblDBList.ModifiedByUserID,tblDBList.OwnerID,tblDBList.OwningGroupID,"
			+ @"tblDBList.SecurityLabelID,tblDBList.SynchronizeWithMasterDB,tblDBList.LastSynchronizedOn,tblDBList.CreatedDate,tblDBList.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblDBList INNER JOIN tblDBList "
+ @"ON (tblDBList.DBListID = v_tblDBList.OID))) AS vtblDBList "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblDBList.CreatorID) "
+ @" INNER JOIN tblUserAudit AS Editor ON Editor.AuditID = vtblDBList.ModifiedByUserID) "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblDBList.OwnerID) "
+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblDBList.OwningGroupID) "
+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblDBList.SecurityLabelID) ";

        /// <summary>
        /// Identity fragment for secure entity rows. The display name is the EntityTypeCodeName
        /// stored on the row itself, not a label looked up from tblStringData.
        /// </summary>
        private static readonly string VIEW_SECUREENTITY_ATTRIBUTE_IDENTITY = " tblSecureEntity.SecureEntityID AS EntityObjectID,tblSecureEntity.EntityTypeCodeName AS EntityObjectIDName," + ((int)EntityType.ETC_SECUREENTITIES).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns secure entity rows for the listed IDs with DBName set to NULL.
		/// </summary>
		private static readonly string VIEW_SECUREENTITY_COMPACT = " SELECT vtblSecureEntity.SecureEntityID,vtblSecureEntity.EntityTypeCode,vtblSecureEntity.EntityTypeCodeName,vtblSecureEntity.DBGUID,vtblSecureEntity.IsSystemDefined,vtblSecureEntity.CreatedDate,vtblSecureEntity.ModifiedDate,NULL AS DBName " +
			" FROM (SELECT tblSecureEntity.SecureEntityID,tblSecureEntity.EntityTypeCode,tblSecureEntity.EntityTypeCodeName,tblSecureEntity.DBGUID,tblSecureEntity.IsSystemDefined,tblSecureEntity.CreatedDate,tblSecureEntity.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblSecureEntity INNER JOIN tblSecureEntity ON (tblSecureEntity.SecureEntityID = v_tblSecureEntity.OID))) AS vtblSecureEntity ";
        /// <summary>
        /// Labelled secure entity view. DBGUID is LEFT joined to tblDBList, so DBName is that
        /// database's DisplayName, or NULL when no list entry has the GUID. If two list entries
        /// share one GUID, the secure entity row is returned once for each.
        /// </summary>
        private static readonly string VIEW_SECUREENTITY_ALL =
" SELECT vtblSecureEntity.SecureEntityID,vtblSecureEntity.EntityTypeCode,vtblSecureEntity.EntityTypeCodeName,vtblSecureEntity.DBGUID,"
+ @"vtblSecureEntity.IsSystemDefined,vtblSecureEntity.CreatedDate,vtblSecureEntity.ModifiedDate,tblDBList.DisplayName AS DBName "
+ @" FROM ((SELECT tblSecureEntity.SecureEntityID,tblSecureEntity.EntityTypeCode,tblSecureEntity.EntityTypeCodeName,tblSecureEntity.DBGUID,"
			+ @"tblSecureEntity.IsSystemDefined,tblSecureEntity.CreatedDate,tblSecureEntity.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblSecureEntity INNER JOIN tblSecureEntity "
+ @"ON (tblSecureEntity.SecureEntityID = v_tblSecureEntity.OID))) AS vtblSecureEntity "
+ @" LEFT JOIN tblDBList ON vtblSecureEntity.DBGUID = tblDBList.DBGUID) ";

		/// <summary>
		/// Identity fragment for registry items, with RegistryKey as the display name and versions
		/// fixed at 0.
		/// </summary>
		private static readonly string VIEW_REGISTRY_ATTRIBUTE_IDENTITY = " tblRegistry.RegistryItemID AS EntityObjectID,tblRegistry.RegistryKey AS EntityObjectIDName," + ((int)EntityTypeCodeEnum.eRegistry).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns registry items (key, value, owning UserID, dates) for the listed IDs with
		/// UserIDName set to NULL.
		/// </summary>
		private static readonly string VIEW_REGISTRY_COMPACT = " SELECT vtblRegistry.RegistryItemID,vtblRegistry.RegistryKey,vtblRegistry.UserID,vtblRegistry.RegistryValue,vtblRegistry.CreatedDate,vtblRegistry.ModifiedDate,NULL AS UserIDName " +
			" FROM (SELECT tblRegistry.RegistryItemID,tblRegistry.RegistryKey,tblRegistry.UserID,tblRegistry.RegistryValue,tblRegistry.CreatedDate,tblRegistry.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblRegistry INNER JOIN tblRegistry ON (tblRegistry.RegistryItemID = v_tblRegistry.OID))) AS vtblRegistry ";
		/// <summary>
		/// Labelled registry view. The user join is LEFT, so an item with a NULL or unmatched
		/// UserID is still returned, with a NULL UserIDName.
		/// </summary>
		private static readonly string VIEW_REGISTRY_ALL = " SELECT vtblRegistry.RegistryItemID,vtblRegistry.RegistryKey,vtblRegistry.UserID,vtblRegistry.RegistryValue,vtblRegistry.CreatedDate,vtblRegistry.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
			" FROM ((SELECT tblRegistry.RegistryItemID,tblRegistry.RegistryKey,tblRegistry.UserID,tblRegistry.RegistryValue,tblRegistry.CreatedDate,tblRegistry.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblRegistry INNER JOIN tblRegistry ON (tblRegistry.RegistryItemID = v_tblRegistry.OID))) AS vtblRegistry " +
			" LEFT JOIN tblUsers ON vtblRegistry.UserID = tblUsers.UserID) ";

		/// <summary>
		/// Identity fragment for entity links, using LinkName as the display name.
		/// </summary>
		private static readonly string VIEW_ENTITYLINK_ATTRIBUTE_IDENTITY = " tblEntityLink.EntityLinkID AS EntityObjectID,tblEntityLink.LinkName AS EntityObjectIDName," + ((int)EntityType.ETC_ENTITYLINK).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns links for the listed IDs. Each link stores both ends itself: type code, object
		/// ID, object name, base type and major and minor versions for the To side and the From
		/// side. The two type code names are NULL.
		/// </summary>
		private static readonly string VIEW_ENTITYLINK_COMPACT = " SELECT vtblEntityLink.EntityLinkID,vtblEntityLink.LinkName,vtblEntityLink.LinkToEntityTypeCode,vtblEntityLink.LinkToEntityObjectID,vtblEntityLink.LinkToEntityObjectIDName,vtblEntityLink.LinkToBaseETC,vtblEntityLink.LinkToMajorVersion,vtblEntityLink.LinkToMinorVersion,vtblEntityLink.ListOrder,vtblEntityLink.LinkFromEntityTypeCode,vtblEntityLink.LinkFromEntityObjectID,vtblEntityLink.LinkFromEntityObjectIDName,vtblEntityLink.LinkFromBaseETC,vtblEntityLink.LinkFromMajorVersion,vtblEntityLink.LinkFromMinorVersion,vtblEntityLink.CreatedDate,vtblEntityLink.ModifiedDate,NULL AS LinkToEntityTypeCodeName,NULL AS LinkFromEntityTypeCodeName " +
			" FROM (SELECT tblEntityLink.EntityLinkID,tblEntityLink.LinkName,tblEntityLink.LinkToEntityTypeCode,tblEntityLink.LinkToEntityObjectID,tblEntityLink.LinkToEntityObjectIDName,tblEntityLink.LinkToBaseETC,tblEntityLink.LinkToMajorVersion,tblEntityLink.LinkToMinorVersion,tblEntityLink.ListOrder,tblEntityLink.LinkFromEntityTypeCode,tblEntityLink.LinkFromEntityObjectID,tblEntityLink.LinkFromEntityObjectIDName,tblEntityLink.LinkFromBaseETC,tblEntityLink.LinkFromMajorVersion,tblEntityLink.LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblEntityLink INNER JOIN tblEntityLink ON (tblEntityLink.EntityLinkID = v_tblEntityLink.OID))) AS vtblEntityLink ";
        /// <summary>
        /// Labelled link view. tblStringData is joined twice, as ltetc for the To type code and
        /// lfetc for the From type code, both under EntityTypeCodeEnum and both INNER. A link is
        /// dropped if either end's type code has no label. Three parentheses: the subquery plus two
        /// joins.
        /// </summary>
        private static readonly string VIEW_ENTITYLINK_ALL =
" SELECT vtblEntityLink.EntityLinkID,vtblEntityLink.LinkName,vtblEntityLink.LinkToEntityTypeCode,vtblEntityLink.LinkToEntityObjectID,"
+ @"vtblEntityLink.LinkToEntityObjectIDName,vtblEntityLink.LinkToBaseETC,vtblEntityLink.LinkToMajorVersion,vtblEntityLink.LinkToMinorVersion,"
+ @"vtblEntityLink.ListOrder,vtblEntityLink.LinkFromEntityTypeCode,vtblEntityLink.LinkFromEntityObjectID,"
+ @"vtblEntityLink.LinkFromEntityObjectIDName,vtblEntityLink.LinkFromBaseETC,vtblEntityLink.LinkFromMajorVersion,"
+ @"vtblEntityLink.LinkFromMinorVersion,vtblEntityLink.CreatedDate,vtblEntityLink.ModifiedDate,ltetc.DataLabel AS LinkToEntityTypeCodeName,"
+ @"lfetc.DataLabel AS LinkFromEntityTypeCodeName "
+ @" FROM (((SELECT tblEntityLink.EntityLinkID,tblEntityLink.LinkName,tblEntityLink.LinkToEntityTypeCode,tblEntityLink.LinkToEntityObjectID,"
			+ @"tblEntityLink.LinkToEntityObjectIDName,tblEntityLink.LinkToBaseETC,tblEntityLink.LinkToMajorVersion,tblEntityLink.LinkToMinorVersion,"
			+ @"tblEntityLink.ListOrder,tblEntityLink.LinkFromEntityTypeCode,tblEntityLink.LinkFromEntityObjectID,"
			+ @"tblEntityLink.LinkFromEntityObjectIDName,tblEntityLink.LinkFromBaseETC,tblEntityLink.LinkFromMajorVersion,"
			+ @"tblEntityLink.LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblEntityLink INNER JOIN tblEntityLink "
+ @"ON (tblEntityLink.EntityLinkID = v_tblEntityLink.OID))) AS vtblEntityLink "
	+ @" INNER JOIN tblStringData AS ltetc ON (ltetc.EnumTypeName = 'EntityTypeCodeEnum' AND ltetc.DataValue = vtblEntityLink.LinkToEntityTypeCode)) "
	+ @" INNER JOIN tblStringData AS lfetc ON (lfetc.EnumTypeName = 'EntityTypeCodeEnum' AND lfetc.DataValue = vtblEntityLink.LinkFromEntityTypeCode)) ";

		/// <summary>
		/// Below views are for CalloutSubscription, RetentionLabel, Schedule and JobMetadata
		/// </summary>

		private static readonly string VIEW_RETENTIONLABEL_ATTRIBUTE_IDENTITY = " tblRetentionLabel.RetentionLabelID AS EntityObjectID,tblRetentionLabel.DisplayName AS EntityObjectIDName," + ((int)EntityType.ETC_RETENTIONLABEL).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Compact retention label view that joins more than most compact forms. Inside the derived
		/// table, tblSchedule and tblCalloutSubscription are LEFT joined and tblJobMetadata is
		/// INNER joined, so a label without a matching JobMetadataID is not returned, while one
		/// without a schedule or subscription gets NULL in those columns. Colliding column names
		/// are renamed with prefixes: ScheduleName and ScheduleCreatedDate, CalloutSubscriptionName
		/// and CSIsSystemDefined, JobDisplayName and JobCreatedDate. Five parentheses open that
		/// FROM: one for the OID source and one per joined table.
		/// </summary>
		private static readonly string VIEW_RETENTIONLABEL_COMPACT = " SELECT vtblRetentionLabel.RetentionLabelID,vtblRetentionLabel.DisplayName,vtblRetentionLabel.Description,vtblRetentionLabel.DBGuid," + 
            "  vtblRetentionLabel.IsSystemDefined,vtblRetentionLabel.SecurityLabelID,NULL AS SecurityLabelIDName,vtblRetentionLabel.CreatorID,NULL AS CreatorIDName,vtblRetentionLabel.OwnerID,NULL AS OwnerIDName,vtblRetentionLabel.CreatedDate,vtblRetentionLabel.OwningGroupID,NULL AS OwningGroupIDName,vtblRetentionLabel.ModifiedDate, vtblRetentionLabel.TriggerType,NULL AS TriggerTypeName, vtblRetentionLabel.LabelScope,NULL AS LabelScopeName, vtblRetentionLabel.LabelExpiryType,NULL AS LabelExpiryTypeName, vtblRetentionLabel.LabelActivationDate, vtblRetentionLabel.LabelExpiryDate, vtblRetentionLabel.ActivationLimit, vtblRetentionLabel.ActivationCount, vtblRetentionLabel.IsPublished, vtblRetentionLabel.PublishedDate, vtblRetentionLabel.EntityTypeCode, vtblRetentionLabel.EntityTypeCodeName, vtblRetentionLabel.MarkForDeletion, vtblRetentionLabel.JobMetadataID, " +
            " vtblRetentionLabel.CalloutSubscriptionID, vtblRetentionLabel.ScheduleID, vtblRetentionLabel.ModifiedByUserID,NULL AS ModifiedByUserIDName,vtblRetentionLabel.RetentionInterval,vtblRetentionLabel.RetentionIntervalType,NULL AS RetentionIntervalTypeName,vtblRetentionLabel.ArchiveInterval,vtblRetentionLabel.ArchiveIntervalType,NULL AS ArchiveIntervalTypeName,vtblRetentionLabel.DeleteInterval,vtblRetentionLabel.DeleteIntervalType,NULL AS DeleteIntervalTypeName, " +
            " vtblRetentionLabel.ScheduleName,vtblRetentionLabel.ScheduleCreatedDate,vtblRetentionLabel.ScheduleModifiedDate,vtblRetentionLabel.ScheduleIsActive,vtblRetentionLabel.ScheduleIsSystemDefined,vtblRetentionLabel.ScheduleType,NULL AS ScheduleTypeName,vtblRetentionLabel.OccurenceInterval,vtblRetentionLabel.DaysOfOccurence,vtblRetentionLabel.ScheduleStartDate,vtblRetentionLabel.ScheduleEndDate,vtblRetentionLabel.ScheduleExpires,vtblRetentionLabel.RepetationInterval,vtblRetentionLabel.RepetationIntervalType,NULL AS RepetationIntervalTypeName,vtblRetentionLabel.RepetationStartTime,vtblRetentionLabel.RepetationEndTime,vtblRetentionLabel.RepetationDuration, " +
            " vtblRetentionLabel.CalloutSubscriptionName,vtblRetentionLabel.CalloutSubscriptionCreatedDate,vtblRetentionLabel.CalloutSubscriptionModifiedDate,vtblRetentionLabel.CSIsSystemDefined,vtblRetentionLabel.ErrorMode,vtblRetentionLabel.CalloutSubscriptionIsActive,vtblRetentionLabel.EntityType,NULL AS EntityTypeName,vtblRetentionLabel.EntityObjectID,vtblRetentionLabel.CalloutEvent,NULL AS CalloutEventName,vtblRetentionLabel.FilterXML,vtblRetentionLabel.AssemblyType,NULL AS AssemblyTypeName,vtblRetentionLabel.Assembly,vtblRetentionLabel.ClassID, " +
            " vtblRetentionLabel.JobTypeMask,vtblRetentionLabel.JobDisplayName,vtblRetentionLabel.JobDescription,vtblRetentionLabel.JobID,vtblRetentionLabel.DispatureID,vtblRetentionLabel.JobMetadataXML,vtblRetentionLabel.DispatureMetadataXML,vtblRetentionLabel.JobCreatedDate,vtblRetentionLabel.JobModifiedDate " +
			" FROM (SELECT tblRetentionLabel.RetentionLabelID,tblRetentionLabel.DisplayName,tblRetentionLabel.Description,tblRetentionLabel.DBGuid," +
            "  tblRetentionLabel.IsSystemDefined,tblRetentionLabel.SecurityLabelID,tblRetentionLabel.CreatorID,tblRetentionLabel.OwnerID,tblRetentionLabel.CreatedDate,tblRetentionLabel.OwningGroupID,tblRetentionLabel.ModifiedDate, tblRetentionLabel.TriggerType,tblRetentionLabel.LabelScope,tblRetentionLabel.LabelExpiryType,tblRetentionLabel.LabelActivationDate, tblRetentionLabel.LabelExpiryDate, tblRetentionLabel.ActivationLimit, tblRetentionLabel.ActivationCount, tblRetentionLabel.IsPublished, tblRetentionLabel.PublishedDate, tblRetentionLabel.EntityTypeCode, tblRetentionLabel.EntityTypeCodeName, tblRetentionLabel.MarkForDeletion, tblRetentionLabel.JobMetadataID, " +
            " tblRetentionLabel.CalloutSubscriptionID, tblRetentionLabel.ScheduleID, tblRetentionLabel.ModifiedByUserID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType, " +
            " tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration, " +
            " tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, " +
            " tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
			" FROM (((((%DERIVED_TABLE_OID) AS v_tblRetentionLabel INNER JOIN tblRetentionLabel ON (tblRetentionLabel.RetentionLabelID = v_tblRetentionLabel.OID)) LEFT JOIN tblSchedule ON tblRetentionLabel.ScheduleID = tblSchedule.ScheduleID) LEFT JOIN tblCalloutSubscription ON tblRetentionLabel.CalloutSubscriptionID = tblCalloutSubscription.CalloutSubscriptionID) INNER JOIN tblJobMetadata ON tblRetentionLabel.JobMetadataID = tblJobMetadata.JobMetadataID) " +
			" ) AS vtblRetentionLabel ";

        /// <summary>
        /// Labelled retention label view, built on the same derived table. Creator, Owner,
        /// ModifiedBy and OwningGroup are INNER, as are the TriggerTypeEnum, LabelScopeEnum and
        /// ExpiryTypeEnum labels and three IntervalTypeEnum aliases (rit, ait, dit) for retention,
        /// archive and delete. Schedule type, repetition interval and assembly type use LEFT joins
        /// because those columns are NULL when no schedule or subscription matched, and NULL never
        /// equals DataValue. EntityTypeName and CalloutEventName stay NULL. Fifteen parentheses:
        /// the subquery plus fourteen joins.
        /// </summary>
        private static readonly string VIEW_RETENTIONLABEL_ALL =
" SELECT vtblRetentionLabel.RetentionLabelID,vtblRetentionLabel.DisplayName,vtblRetentionLabel.Description,vtblRetentionLabel.DBGuid,"
+ @"  vtblRetentionLabel.IsSystemDefined,vtblRetentionLabel.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName,"
+ @"vtblRetentionLabel.CreatorID,Creator.UserFullName AS CreatorIDName,vtblRetentionLabel.OwnerID,Owner.UserFullName AS "
+ @"OwnerIDName,vtblRetentionLabel.CreatedDate,vtblRetentionLabel.OwningGroupID,OwningGroup.GroupName AS OwningGroupIDName,"
+ @"vtblRetentionLabel.ModifiedDate, vtblRetentionLabel.TriggerType,ttn.DataLabel AS TriggerTypeName,"
+ @" vtblRetentionLabel.LabelScope,lsn.DataLabel AS LabelScopeName, vtblRetentionLabel.LabelExpiryType,letn.DataLabel AS LabelExpiryTypeName,"
+ @" vtblRetentionLabel.LabelActivationDate, vtblRetentionLabel.LabelExpiryDate, vtblRetentionLabel.ActivationLimit, "
+ @"vtblRetentionLabel.ActivationCount, vtblRetentionLabel.IsPublished, vtblRetentionLabel.PublishedDate, vtblRetentionLabel.EntityTypeCode,"
+ @" vtblRetentionLabel.EntityTypeCodeName, vtblRetentionLabel.MarkForDeletion, vtblRetentionLabel.JobMetadataID, " +
			@" vtblRetentionLabel.CalloutSubscriptionID, vtblRetentionLabel.ScheduleID, vtblRetentionLabel.ModifiedByUserID,ModifiedBy.UserFullName AS ModifiedByUserIDName,"
+ @"vtblRetentionLabel.RetentionInterval,vtblRetentionLabel.RetentionIntervalType,rit.DataLabel AS RetentionIntervalTypeName,"
+ @"vtblRetentionLabel.ArchiveInterval,vtblRetentionLabel.ArchiveIntervalType,ait.DataLabel AS ArchiveIntervalTypeName,"
+ @"vtblRetentionLabel.DeleteInterval,vtblRetentionLabel.DeleteIntervalType,dit.DataLabel AS DeleteIntervalTypeName, " +
			@" vtblRetentionLabel.ScheduleName,vtblRetentionLabel.ScheduleCreatedDate,vtblRetentionLabel.ScheduleModifiedDate,"
+ @"vtblRetentionLabel.ScheduleIsActive,vtblRetentionLabel.ScheduleIsSystemDefined,vtblRetentionLabel.ScheduleType,stn.DataLabel AS ScheduleTypeName,"
+ @"vtblRetentionLabel.OccurenceInterval,vtblRetentionLabel.DaysOfOccurence,vtblRetentionLabel.ScheduleStartDate,"
+ @"vtblRetentionLabel.ScheduleEndDate,vtblRetentionLabel.ScheduleExpires,vtblRetentionLabel.RepetationInterval,"
+ @"vtblRetentionLabel.RepetationIntervalType,it.DataLabel AS RepetationIntervalTypeName,vtblRetentionLabel.RepetationStartTime,"
+ @"vtblRetentionLabel.RepetationEndTime,vtblRetentionLabel.RepetationDuration, " +
			@" vtblRetentionLabel.CalloutSubscriptionName,vtblRetentionLabel.CalloutSubscriptionCreatedDate,vtblRetentionLabel.CalloutSubscriptionModifiedDate,"
+ @"vtblRetentionLabel.CalloutSubscriptionIsActive,vtblRetentionLabel.CSIsSystemDefined,vtblRetentionLabel.ErrorMode,vtblRetentionLabel.EntityType,"
+ @"NULL AS EntityTypeName,vtblRetentionLabel.EntityObjectID,vtblRetentionLabel.CalloutEvent,"
+ @"NULL AS CalloutEventName,vtblRetentionLabel.AssemblyType,atn.DataLabel AS AssemblyTypeName,vtblRetentionLabel.Assembly,"
+ @"vtblRetentionLabel.ClassID,vtblRetentionLabel.FilterXML, " +
			@" vtblRetentionLabel.JobTypeMask,vtblRetentionLabel.JobDisplayName,vtblRetentionLabel.JobDescription,vtblRetentionLabel.JobID,vtblRetentionLabel.DispatureID,"
+ @"vtblRetentionLabel.JobMetadataXML,vtblRetentionLabel.DispatureMetadataXML,vtblRetentionLabel.JobCreatedDate,vtblRetentionLabel.JobModifiedDate "
+ @" FROM (((((((((((((((SELECT tblRetentionLabel.RetentionLabelID,tblRetentionLabel.DisplayName,tblRetentionLabel.Description,"
			+ @"tblRetentionLabel.DBGuid,"
+ @"  tblRetentionLabel.IsSystemDefined,tblRetentionLabel.SecurityLabelID,tblRetentionLabel.CreatorID,tblRetentionLabel.OwnerID,"
			+ @"tblRetentionLabel.CreatedDate,tblRetentionLabel.OwningGroupID,tblRetentionLabel.ModifiedDate, tblRetentionLabel.TriggerType,"
			+ @"tblRetentionLabel.LabelScope,tblRetentionLabel.LabelExpiryType,tblRetentionLabel.LabelActivationDate, "
			+ @"tblRetentionLabel.LabelExpiryDate, tblRetentionLabel.ActivationLimit, tblRetentionLabel.ActivationCount, "
			+ @"tblRetentionLabel.IsPublished, tblRetentionLabel.PublishedDate, tblRetentionLabel.EntityTypeCode, "
			+ @"tblRetentionLabel.EntityTypeCodeName, tblRetentionLabel.MarkForDeletion, tblRetentionLabel.JobMetadataID," +
			@"tblRetentionLabel.ModifiedByUserID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,"
			+ @"tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,"
			+ @"tblRetentionLabel.DeleteIntervalType,  "
			+ @"tblRetentionLabel.CalloutSubscriptionID,tblRetentionLabel.ScheduleID, tblSchedule.Name AS ScheduleName,"
			+ @"tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,"
			+ @"tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,"
			+ @"tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,"
			+ @"tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,"
			+ @"tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration, " +
			@" tblCalloutSubscription.Name AS CalloutSubscriptionName,"
			+ @"tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,"
			+ @"tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,"
			+ @"tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,"
			+ @"tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,"
			+ @"tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, " +
			@" tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,"
			+ @"tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,"
			+ @" tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
" FROM (((((%DERIVED_TABLE_OID) AS v_tblRetentionLabel INNER JOIN tblRetentionLabel ON (tblRetentionLabel.RetentionLabelID = v_tblRetentionLabel.OID)) LEFT JOIN tblSchedule ON tblRetentionLabel.ScheduleID = tblSchedule.ScheduleID) LEFT JOIN tblCalloutSubscription ON tblRetentionLabel.CalloutSubscriptionID = tblCalloutSubscription.CalloutSubscriptionID) INNER JOIN tblJobMetadata ON tblRetentionLabel.JobMetadataID = tblJobMetadata.JobMetadataID) "
+ @") AS vtblRetentionLabel "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblRetentionLabel.CreatorID) "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblRetentionLabel.OwnerID) "
+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblRetentionLabel.ModifiedByUserID) "
+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblRetentionLabel.OwningGroupID) "
+ @" INNER JOIN tblStringData AS ttn ON (ttn.EnumTypeName = 'TriggerTypeEnum' AND ttn.DataValue = vtblRetentionLabel.TriggerType)) "
+ @" INNER JOIN tblStringData AS lsn ON (lsn.EnumTypeName = 'LabelScopeEnum' AND lsn.DataValue = vtblRetentionLabel.LabelScope)) "
+ @" INNER JOIN tblStringData AS letn ON (letn.EnumTypeName = 'ExpiryTypeEnum' AND letn.DataValue = vtblRetentionLabel.LabelExpiryType)) "
+ @" INNER JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = vtblRetentionLabel.RetentionIntervalType)) "
+ @" INNER JOIN tblStringData AS ait ON (ait.EnumTypeName = 'IntervalTypeEnum' AND ait.DataValue = vtblRetentionLabel.ArchiveIntervalType)) "
+ @" INNER JOIN tblStringData AS dit ON (dit.EnumTypeName = 'IntervalTypeEnum' AND dit.DataValue = vtblRetentionLabel.DeleteIntervalType))"
				+ @" LEFT JOIN tblSecurityLabel  ON (tblSecurityLabel.SecurityLabelID = vtblRetentionLabel.SecurityLabelID)) "
				+ @" LEFT JOIN tblStringData AS stn ON (stn.EnumTypeName = 'ScheduleTypeEnum' AND stn.DataValue = vtblRetentionLabel.ScheduleType)) "
				+ @" LEFT JOIN tblStringData AS it ON (it.EnumTypeName = 'IntervalTypeEnum' AND it.DataValue = vtblRetentionLabel.RepetationIntervalType)) "
				+ @" LEFT JOIN tblStringData AS atn ON (atn.EnumTypeName = 'AssemblyTypeEnum' AND atn.DataValue = vtblRetentionLabel.AssemblyType)) ";

        /// <summary>
        /// Identity fragment for callout subscriptions, with Name as the display name.
        /// </summary>
        private static readonly string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_IDENTITY = " tblCalloutSubscription.CalloutSubscriptionID AS EntityObjectID,tblCalloutSubscription.Name AS EntityObjectIDName," + ((int)EntityType.ETC_CALLOUTSUBSCRIPTION).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
        /// <summary>
        /// Returns subscriptions for the listed IDs, with the job metadata columns under the same
        /// Job* aliases used by the retention label views. tblJobMetadata is LEFT joined here,
        /// unlike its INNER join in the retention label views, so a subscription with no job row is
        /// kept with NULL job columns. EntityTypeName, CalloutEventName and AssemblyTypeName are
        /// NULL.
        /// </summary>
        private static readonly string VIEW_CALLOUTSUBSCRIPTION_COMPACT = " SELECT vtblCalloutSubscription.DBGuid,vtblCalloutSubscription.EntityTypeCode, vtblCalloutSubscription.JobMetadataID,vtblCalloutSubscription.CalloutSubscriptionID,vtblCalloutSubscription.CalloutSubscriptionName,vtblCalloutSubscription.CalloutSubscriptionCreatedDate,vtblCalloutSubscription.CalloutSubscriptionModifiedDate,vtblCalloutSubscription.CSIsSystemDefined,vtblCalloutSubscription.ErrorMode,vtblCalloutSubscription.CalloutSubscriptionIsActive,vtblCalloutSubscription.EntityType,NULL AS EntityTypeName,vtblCalloutSubscription.EntityObjectID,vtblCalloutSubscription.CalloutEvent,NULL AS CalloutEventName,vtblCalloutSubscription.FilterXML,vtblCalloutSubscription.AssemblyType,NULL AS AssemblyTypeName,vtblCalloutSubscription.Assembly,vtblCalloutSubscription.ClassID, " +
			" vtblCalloutSubscription.JobTypeMask,vtblCalloutSubscription.JobDisplayName,vtblCalloutSubscription.JobDescription,vtblCalloutSubscription.JobID,vtblCalloutSubscription.DispatureID,vtblCalloutSubscription.JobMetadataXML,vtblCalloutSubscription.DispatureMetadataXML,vtblCalloutSubscription.JobCreatedDate,vtblCalloutSubscription.JobModifiedDate " +
			" FROM (SELECT tblCalloutSubscription.DBGuid,tblCalloutSubscription.EntityTypeCode, tblCalloutSubscription.JobMetadataID,tblCalloutSubscription.CalloutSubscriptionID, " +
			" tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML, " +
			" tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
			" FROM (((%DERIVED_TABLE_OID) AS v_tblCalloutSubscription INNER JOIN tblCalloutSubscription ON (tblCalloutSubscription.CalloutSubscriptionID = v_tblCalloutSubscription.OID)) LEFT JOIN tblJobMetadata ON tblCalloutSubscription.JobMetadataID = tblJobMetadata.JobMetadataID) " +
			" ) AS vtblCalloutSubscription ";

        /// <summary>
        /// Labelled subscription view. Only AssemblyTypeName is filled, through a LEFT join to the
        /// AssemblyTypeEnum label, so no subscription is lost to an unlabelled assembly type.
        /// EntityTypeName and CalloutEventName remain NULL in this form too. Two parentheses: the
        /// subquery plus that one join.
        /// </summary>
        private static readonly string VIEW_CALLOUTSUBSCRIPTION_ALL =
" SELECT vtblCalloutSubscription.DBGuid,vtblCalloutSubscription.EntityTypeCode, vtblCalloutSubscription.JobMetadataID,"
+ @"  vtblCalloutSubscription.CalloutSubscriptionID,"
+ @"  vtblCalloutSubscription.CalloutSubscriptionName,vtblCalloutSubscription.CalloutSubscriptionCreatedDate,"
+ @"vtblCalloutSubscription.CalloutSubscriptionModifiedDate,vtblCalloutSubscription.CalloutSubscriptionIsActive,"
+ @"vtblCalloutSubscription.CSIsSystemDefined,vtblCalloutSubscription.ErrorMode,vtblCalloutSubscription.EntityType,"
+ @"NULL AS EntityTypeName,vtblCalloutSubscription.EntityObjectID,vtblCalloutSubscription.CalloutEvent,"
+ @"NULL AS CalloutEventName,vtblCalloutSubscription.AssemblyType,atn.DataLabel AS AssemblyTypeName,vtblCalloutSubscription.Assembly,"
+ @"vtblCalloutSubscription.ClassID,vtblCalloutSubscription.FilterXML, " +
" vtblCalloutSubscription.JobTypeMask,vtblCalloutSubscription.JobDisplayName,vtblCalloutSubscription.JobDescription,"
+ @"vtblCalloutSubscription.JobID,vtblCalloutSubscription.DispatureID,vtblCalloutSubscription.JobMetadataXML,"
+ @"vtblCalloutSubscription.DispatureMetadataXML,vtblCalloutSubscription.JobCreatedDate,vtblCalloutSubscription.JobModifiedDate " +
" FROM ((SELECT tblCalloutSubscription.DBGuid,tblCalloutSubscription.EntityTypeCode, tblCalloutSubscription.JobMetadataID, "
			+ @" tblCalloutSubscription.CalloutSubscriptionID, "
			+ @" tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,"
			+ @"tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,"
			+ @"tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,"
			+ @"tblCalloutSubscription.EntityObjectID,"
			+ @"tblCalloutSubscription.CalloutEvent,"
			+ @"tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,"
			+ @"tblCalloutSubscription.FilterXML, " +
			@" tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,"
			+ @"tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,"
			+ @"tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
" FROM (((%DERIVED_TABLE_OID) AS v_tblCalloutSubscription INNER JOIN tblCalloutSubscription ON (tblCalloutSubscription.CalloutSubscriptionID = v_tblCalloutSubscription.OID)) LEFT JOIN tblJobMetadata ON tblCalloutSubscription.JobMetadataID = tblJobMetadata.JobMetadataID)) "
+ @"AS vtblCalloutSubscription "
+ @" LEFT JOIN tblStringData AS atn ON (atn.EnumTypeName = 'AssemblyTypeEnum' AND atn.DataValue = vtblCalloutSubscription.AssemblyType)) ";

		/// <summary>
		/// Identity fragment for schedules, with Name as the display name and 0 versions.
		/// </summary>
		private static readonly string VIEW_SCHEDULE_ATTRIBUTE_IDENTITY = " tblSchedule.ScheduleID AS EntityObjectID,tblSchedule.Name AS EntityObjectIDName," + ((int)EntityType.ETC_SCHEDULE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns schedules for the listed IDs with Name and the dates renamed ScheduleName,
		/// ScheduleCreatedDate and ScheduleModifiedDate, the same aliases the retention label views
		/// use. Job metadata is LEFT joined, so a schedule with no job row keeps NULL Job* columns.
		/// ScheduleTypeName and RepetationIntervalTypeName are NULL.
		/// </summary>
		private static readonly string VIEW_SCHEDULE_COMPACT = " SELECT vtblSchedule.ScheduleID,vtblSchedule.ScheduleName,vtblSchedule.ScheduleCreatedDate,vtblSchedule.ScheduleModifiedDate,vtblSchedule.ScheduleIsActive,vtblSchedule.ScheduleIsSystemDefined,vtblSchedule.ScheduleType,NULL AS ScheduleTypeName,vtblSchedule.OccurenceInterval,vtblSchedule.DaysOfOccurence,vtblSchedule.ScheduleStartDate,vtblSchedule.ScheduleEndDate,vtblSchedule.ScheduleExpires,vtblSchedule.RepetationInterval,vtblSchedule.RepetationIntervalType,NULL AS RepetationIntervalTypeName,vtblSchedule.RepetationStartTime,vtblSchedule.RepetationEndTime,vtblSchedule.RepetationDuration,vtblSchedule.JobMetadataID, " +
			" vtblSchedule.JobTypeMask,vtblSchedule.JobDisplayName,vtblSchedule.JobDescription,vtblSchedule.JobID,vtblSchedule.DispatureID,vtblSchedule.JobMetadataXML,vtblSchedule.DispatureMetadataXML,vtblSchedule.JobCreatedDate,vtblSchedule.JobModifiedDate " +
			" FROM (SELECT tblSchedule.ScheduleID,tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,tblSchedule.JobMetadataID, " +
			" tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
			" FROM (((%DERIVED_TABLE_OID) AS v_tblSchedule INNER JOIN tblSchedule ON (tblSchedule.ScheduleID = v_tblSchedule.OID)) LEFT JOIN tblJobMetadata ON tblSchedule.JobMetadataID = tblJobMetadata.JobMetadataID) " +
			" ) AS vtblSchedule ";

        /// <summary>
        /// Labelled schedule view with INNER joins to the ScheduleTypeEnum label and to the
        /// IntervalTypeEnum label for RepetationIntervalType. A schedule whose
        /// RepetationIntervalType is NULL or unlabelled is therefore absent here, though the
        /// retention label view keeps the same schedule data through a LEFT join. Three
        /// parentheses: the subquery plus two joins.
        /// </summary>
        private static readonly string VIEW_SCHEDULE_ALL =
" SELECT vtblSchedule.ScheduleID,vtblSchedule.ScheduleName,vtblSchedule.ScheduleCreatedDate,vtblSchedule.ScheduleModifiedDate,"
+ @"vtblSchedule.ScheduleIsActive,vtblSchedule.ScheduleIsSystemDefined,vtblSchedule.ScheduleType,stn.DataLabel AS ScheduleTypeName,"
+ @"vtblSchedule.OccurenceInterval,vtblSchedule.DaysOfOccurence,vtblSchedule.ScheduleStartDate,vtblSchedule.ScheduleEndDate,"
+ @"vtblSchedule.ScheduleExpires,vtblSchedule.RepetationInterval,vtblSchedule.RepetationIntervalType,"
+ @"rit.DataLabel AS RepetationIntervalTypeName,vtblSchedule.RepetationStartTime,vtblSchedule.RepetationEndTime,"
+ @"vtblSchedule.RepetationDuration,vtblSchedule.JobMetadataID, " +
" vtblSchedule.JobTypeMask,vtblSchedule.JobDisplayName,vtblSchedule.JobDescription,vtblSchedule.JobID,"
+ @"vtblSchedule.DispatureID,vtblSchedule.JobMetadataXML,"
+ @"vtblSchedule.DispatureMetadataXML,vtblSchedule.JobCreatedDate,vtblSchedule.JobModifiedDate " +
" FROM (((SELECT tblSchedule.ScheduleID,tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,"
			+ @"tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,"
			+ @"tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,"
			+ @"tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,"
			+ @"tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,"
			+ @"tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,tblSchedule.JobMetadataID, " +
			@" tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,"
			+ @"tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,"
			+ @" tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
" FROM (((%DERIVED_TABLE_OID) AS v_tblSchedule INNER JOIN tblSchedule ON (tblSchedule.ScheduleID = v_tblSchedule.OID)) "
+ @"LEFT JOIN tblJobMetadata ON tblSchedule.JobMetadataID = tblJobMetadata.JobMetadataID)) AS vtblSchedule "
+ @" INNER JOIN tblStringData AS stn ON (stn.EnumTypeName = 'ScheduleTypeEnum' AND stn.DataValue = vtblSchedule.ScheduleType)) "
+ @" INNER JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = vtblSchedule.RepetationIntervalType)) ";

        /// <summary>
        /// Identity fragment for job metadata, with DisplayName as the display name.
        /// </summary>
        private static readonly string VIEW_JOBMETADATA_ATTRIBUTE_IDENTITY = " tblJobMetadata.JobMetadataID AS EntityObjectID,tblJobMetadata.DisplayName AS EntityObjectIDName," + ((int)EntityType.ETC_JOBMETADATA).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Returns job metadata rows for the listed IDs, renaming DisplayName, Description,
		/// CreatedDate and ModifiedDate to JobDisplayName, JobDescription, JobCreatedDate and
		/// JobModifiedDate. These match the Job* columns embedded in the schedule, subscription and
		/// retention label views. The two XML columns are passed through as stored.
		/// </summary>
		private static readonly string VIEW_JOBMETADATA_COMPACT = " SELECT vtblJobMetadata.JobMetadataID,vtblJobMetadata.JobTypeMask,vtblJobMetadata.JobDisplayName,vtblJobMetadata.JobDescription,vtblJobMetadata.JobID,vtblJobMetadata.DispatureID,vtblJobMetadata.JobMetadataXML,vtblJobMetadata.DispatureMetadataXML,vtblJobMetadata.JobCreatedDate,vtblJobMetadata.JobModifiedDate " +
			" FROM (SELECT tblJobMetadata.JobMetadataID,tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate " +
			" FROM ((%DERIVED_TABLE_OID) AS v_tblJobMetadata INNER JOIN tblJobMetadata ON (tblJobMetadata.JobMetadataID = v_tblJobMetadata.OID))  " +
			" ) AS vtblJobMetadata ";

        /// <summary>
        /// Same query as the compact job metadata view, split over several literals; job metadata
        /// has no labels to add, so both forms return identical results.
        /// </summary>
        private static readonly string VIEW_JOBMETADATA_ALL =
" SELECT vtblJobMetadata.JobMetadataID,vtblJobMetadata.JobTypeMask,vtblJobMetadata.JobDisplayName,vtblJobMetadata.JobDescription,"
+ @"vtblJobMetadata.JobID,vtblJobMetadata.DispatureID,vtblJobMetadata.JobMetadataXML,vtblJobMetadata.DispatureMetadataXML,"
+ @"vtblJobMetadata.JobCreatedDate,vtblJobMetadata.JobModifiedDate "
+ @" FROM (SELECT tblJobMetadata.JobMetadataID,tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,"
			+ @"tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,"
			+ @"tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,"
			+ @"tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate "
+ @" FROM ((%DERIVED_TABLE_OID) AS v_tblJobMetadata INNER JOIN tblJobMetadata ON (tblJobMetadata.JobMetadataID = v_tblJobMetadata.OID))  "
+ " ) AS vtblJobMetadata ";

		/// <summary>
		/// Identity fragment for queued jobs, with JobQueueID repeated as the display name and
		/// versions fixed at 0.
		/// </summary>
		private static readonly string VIEW_JOBQUEUE_ATTRIBUTE_IDENTITY = " tblJobQueue.JobQueueID AS EntityObjectID,tblJobQueue.JobQueueID AS EntityObjectIDName," + ((int)EntityType.ETC_JOBQUEUE).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
		/// <summary>
		/// Returns queued jobs for the listed IDs. JobStateName is a stored column passed through,
		/// while JobTypeName, JobStatusName, PriorityName, CreatorTypeName, ScheduleIDMaskName and
		/// JobMetadataIDName are NULL. FailureCount, LastErrorDetails and JobParameterXML come
		/// through unchanged.
		/// </summary>
		private static readonly string VIEW_JOBQUEUE_COMPACT = " SELECT vtblJobQueue.JobQueueID,vtblJobQueue.JobType,NULL AS JobTypeName,vtblJobQueue.JobStatus,NULL AS JobStatusName,vtblJobQueue.JobState,vtblJobQueue.JobStateName,vtblJobQueue.Priority,NULL AS PriorityName,vtblJobQueue.CreatorType,vtblJobQueue.DBGuid,vtblJobQueue.ObjectEntityTypeCode,vtblJobQueue.ObjectEntityIDName,vtblJobQueue.ObjectEntityID,NULL AS CreatorTypeName,vtblJobQueue.StartDate,vtblJobQueue.EndDate,vtblJobQueue.JobParameterXML,vtblJobQueue.FailureCount,vtblJobQueue.LastErrorDetails,vtblJobQueue.ScheduleIDMask,NULL AS ScheduleIDMaskName,vtblJobQueue.JobMetadataID,NULL AS JobMetadataIDName,vtblJobQueue.CreatedDate,vtblJobQueue.ModifiedDate " +
			" FROM (SELECT tblJobQueue.JobQueueID,tblJobQueue.JobType,tblJobQueue.JobStatus,tblJobQueue.JobState,tblJobQueue.JobStateName,tblJobQueue.Priority,tblJobQueue.CreatorType,tblJobQueue.DBGuid,tblJobQueue.ObjectEntityTypeCode,tblJobQueue.ObjectEntityIDName,tblJobQueue.ObjectEntityID,tblJobQueue.StartDate,tblJobQueue.EndDate,tblJobQueue.JobParameterXML,tblJobQueue.FailureCount,tblJobQueue.LastErrorDetails,tblJobQueue.ScheduleIDMask,tblJobQueue.JobMetadataID,tblJobQueue.CreatedDate,tblJobQueue.ModifiedDate " +
			" FROM ((%DERIVED_TABLE_OID) AS v_tblJobQueue INNER JOIN tblJobQueue ON (tblJobQueue.JobQueueID = v_tblJobQueue.OID))  " +
			" ) AS vtblJobQueue ";

        /// <summary>
        /// Labelled job queue view. tblJobMetadata is INNER joined, so a queued job whose
        /// JobMetadataID matches no row is dropped. The JobTypeEnum, JobStatusEnum, JobPriorityEnum
        /// and CreatorTypeEnum labels are LEFT joins. ScheduleIDMaskName comes from a LEFT join
        /// that compares the whole ScheduleIDMask value with ScheduleID, so it is filled only when
        /// the mask equals one schedule's ID. Seven parentheses: the subquery plus six joins.
        /// </summary>
        private static readonly string VIEW_JOBQUEUE_ALL =
" SELECT vtblJobQueue.JobQueueID,vtblJobQueue.JobType,jt.DataLabel AS JobTypeName,vtblJobQueue.JobStatus,js.DataLabel AS JobStatusName,"
+ @"vtblJobQueue.JobState,vtblJobQueue.JobStateName,vtblJobQueue.Priority,jp.DataLabel AS PriorityName,"
+ @"vtblJobQueue.CreatorType,vtblJobQueue.DBGuid,vtblJobQueue.ObjectEntityTypeCode,vtblJobQueue.ObjectEntityIDName,"
+ @"vtblJobQueue.ObjectEntityID,ct.DataLabel AS CreatorTypeName,vtblJobQueue.StartDate,vtblJobQueue.EndDate,"
+ @"vtblJobQueue.JobParameterXML,vtblJobQueue.FailureCount,vtblJobQueue.LastErrorDetails,"
+ @"vtblJobQueue.ScheduleIDMask,tblSchedule.Name AS ScheduleIDMaskName,vtblJobQueue.JobMetadataID,"
+ @"tblJobMetadata.DisplayName AS JobMetadataIDName,vtblJobQueue.CreatedDate,vtblJobQueue.ModifiedDate "
+ @" FROM (((((((SELECT tblJobQueue.JobQueueID,tblJobQueue.JobType,tblJobQueue.JobStatus,"
			+ @"tblJobQueue.JobState,tblJobQueue.JobStateName,tblJobQueue.Priority,tblJobQueue.CreatorType,"
			+ @"tblJobQueue.DBGuid,tblJobQueue.ObjectEntityTypeCode,tblJobQueue.ObjectEntityIDName,tblJobQueue.ObjectEntityID,"
			+ @"tblJobQueue.StartDate,tblJobQueue.EndDate,tblJobQueue.JobParameterXML,tblJobQueue.FailureCount,tblJobQueue.LastErrorDetails,"
			+ @"tblJobQueue.ScheduleIDMask,tblJobQueue.JobMetadataID,tblJobQueue.CreatedDate,tblJobQueue.ModifiedDate "
+ @" FROM ((%DERIVED_TABLE_OID) AS v_tblJobQueue INNER JOIN tblJobQueue ON (tblJobQueue.JobQueueID = v_tblJobQueue.OID))  "
+@" ) AS vtblJobQueue "
+ @" INNER JOIN tblJobMetadata ON tblJobMetadata.JobMetadataID = vtblJobQueue.JobMetadataID) "
+ @" LEFT JOIN tblStringData AS jt ON (jt.EnumTypeName = 'JobTypeEnum' AND jt.DataValue = vtblJobQueue.JobType)) "
+ @" LEFT JOIN tblStringData AS js ON (js.EnumTypeName = 'JobStatusEnum' AND js.DataValue = vtblJobQueue.JobStatus)) "
+ @" LEFT JOIN tblStringData AS jp ON (jp.EnumTypeName = 'JobPriorityEnum' AND jp.DataValue = vtblJobQueue.Priority)) "
+ @" LEFT JOIN tblStringData AS ct ON (ct.EnumTypeName = 'CreatorTypeEnum' AND ct.DataValue = vtblJobQueue.CreatorType)) "
+ @" LEFT JOIN tblSchedule ON tblSchedule.ScheduleID = vtblJobQueue.ScheduleIDMask) ";

		/// <summary>
		/// Identity fragment for record series, with Name as the display name and versions fixed at
		/// 0.
		/// </summary>
		private static readonly string VIEW_RECORDSERIES_ATTRIBUTE_IDENTITY = " tblRecordSeries.RecordSeriesID AS EntityObjectID,tblRecordSeries.Name AS EntityObjectIDName," + ((int)EntityType.ETC_RECORDSERIES).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
        /// <summary>
        /// Returns record series for the listed IDs. The retention, archive and delete intervals
        /// and their types are read from the linked tblRetentionLabel through a LEFT join inside
        /// the derived table, not from the series row, so a series without a label gets NULL
        /// intervals. All *Name columns, RetentionLabelIDName included, are NULL.
        /// </summary>
        private static readonly string VIEW_RECORDSERIES_COMPACT = " SELECT vtblRecordSeries.RecordSeriesID,vtblRecordSeries.Name,vtblRecordSeries.EntityTypeCode,NULL AS EntityTypeCodeName,vtblRecordSeries.RetentionLabelID,NULL AS RetentionLabelIDName,vtblRecordSeries.Status,NULL AS StatusName,vtblRecordSeries.CreatedDate,vtblRecordSeries.ModifiedDate,vtblRecordSeries.ArchivedOn,vtblRecordSeries.CreatorID,NULL AS CreatorIDName,vtblRecordSeries.OwnerID,NULL AS OwnerIDName,vtblRecordSeries.OwningGroupID,NULL AS OwningGroupIDName,vtblRecordSeries.ModifiedByUserID,NULL AS ModifiedByUserIDName,vtblRecordSeries.IsInWorkflow,vtblRecordSeries.SecurityLabelID,NULL AS SecurityLabelIDName,vtblRecordSeries.RetentionInterval,vtblRecordSeries.RetentionIntervalType,NULL AS RetentionIntervalTypeName,vtblRecordSeries.ArchiveInterval,vtblRecordSeries.ArchiveIntervalType,NULL AS ArchiveIntervalTypeName,vtblRecordSeries.DeleteInterval,vtblRecordSeries.DeleteIntervalType,NULL AS DeleteIntervalTypeName " +
           " FROM (SELECT tblRecordSeries.RecordSeriesID,tblRecordSeries.Name,tblRecordSeries.EntityTypeCode,tblRecordSeries.RetentionLabelID,tblRecordSeries.Status,tblRecordSeries.CreatedDate,tblRecordSeries.ModifiedDate,tblRecordSeries.ArchivedOn,tblRecordSeries.CreatorID,tblRecordSeries.OwnerID,tblRecordSeries.OwningGroupID,tblRecordSeries.ModifiedByUserID,tblRecordSeries.IsInWorkflow,tblRecordSeries.SecurityLabelID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType " +
           " FROM (((%DERIVED_TABLE_OID) AS v_tblRecordSeries INNER JOIN tblRecordSeries ON (tblRecordSeries.RecordSeriesID = v_tblRecordSeries.OID)) LEFT JOIN tblRetentionLabel ON tblRetentionLabel.RetentionLabelID = tblRecordSeries.RetentionLabelID)  " +
           " ) AS vtblRecordSeries ";

		/// <summary>
		/// Labelled record series view. The inner query adds the label's DisplayName as
		/// RetentionLabelIDName. Creator, Owner, ModifiedBy, OwningGroup and the EntityTypeCodeEnum
		/// and RecordSeriesStatusEnum labels are INNER and drop unmatched series. The security
		/// label and the three IntervalTypeEnum lookups are LEFT, which keeps series whose
		/// intervals are NULL because no retention label matched. Eleven parentheses: the subquery
		/// plus ten joins.
		/// </summary>
		private static readonly string VIEW_RECORDSERIES_ALL =
" SELECT vtblRecordSeries.RecordSeriesID,vtblRecordSeries.Name,vtblRecordSeries.EntityTypeCode,"
+ @"etc.DataLabel AS EntityTypeCodeName,vtblRecordSeries.RetentionLabelID,vtblRecordSeries.RetentionLabelIDName,vtblRecordSeries.Status,"
+ @"rst.DataLabel AS StatusName,vtblRecordSeries.CreatedDate,vtblRecordSeries.ModifiedDate,vtblRecordSeries.ArchivedOn,"
+ @"vtblRecordSeries.CreatorID,Creator.UserFullName AS CreatorIDName,vtblRecordSeries.OwnerID,Owner.UserFullName AS OwnerIDName,"
+ @"vtblRecordSeries.OwningGroupID,OwningGroup.GroupName AS OwningGroupIDName,vtblRecordSeries.ModifiedByUserID,"
+ @"ModifiedBy.UserFullName AS ModifiedByUserIDName,vtblRecordSeries.IsInWorkflow,vtblRecordSeries.SecurityLabelID,"
+ @"  tblSecurityLabel.Name AS SecurityLabelIDName,"
+ @"vtblRecordSeries.RetentionInterval,vtblRecordSeries.RetentionIntervalType,rit.DataLabel AS RetentionIntervalTypeName,"
+ @"vtblRecordSeries.ArchiveInterval,vtblRecordSeries.ArchiveIntervalType,ait.DataLabel AS ArchiveIntervalTypeName,"
+ @"vtblRecordSeries.DeleteInterval,vtblRecordSeries.DeleteIntervalType,dit.DataLabel AS DeleteIntervalTypeName "
+ @" FROM (((((((((((SELECT tblRecordSeries.RecordSeriesID,tblRecordSeries.Name,tblRecordSeries.EntityTypeCode,"
			+ @"tblRecordSeries.RetentionLabelID,tblRecordSeries.Status,tblRecordSeries.CreatedDate,tblRecordSeries.ModifiedDate,"
			+ @"tblRecordSeries.ArchivedOn,tblRecordSeries.CreatorID,tblRecordSeries.OwnerID,tblRecordSeries.OwningGroupID,"
			+ @"tblRecordSeries.ModifiedByUserID,tblRecordSeries.IsInWorkflow,tblRecordSeries.SecurityLabelID,tblRetentionLabel.DisplayName AS RetentionLabelIDName,"
			+ @"tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,"
			+ @"tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType "
+ @" FROM (((%DERIVED_TABLE_OID) AS v_tblRecordSeries INNER JOIN tblRecordSeries ON (tblRecordSeries.RecordSeriesID = v_tblRecordSeries.OID)) "
+ @"LEFT JOIN tblRetentionLabel ON tblRetentionLabel.RetentionLabelID = tblRecordSeries.RetentionLabelID)  "
+ " ) AS vtblRecordSeries "
+ @" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblRecordSeries.CreatorID) "
+ @" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblRecordSeries.OwnerID) "
+ @" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblRecordSeries.ModifiedByUserID) "
+ @" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblRecordSeries.OwningGroupID) "
+ @" INNER JOIN tblStringData AS etc ON (etc.EnumTypeName = 'EntityTypeCodeEnum' AND etc.DataValue = vtblRecordSeries.EntityTypeCode)) "
+ @" INNER JOIN tblStringData AS rst ON (rst.EnumTypeName = 'RecordSeriesStatusEnum' AND rst.DataValue = vtblRecordSeries.Status)) "
+ @" LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblRecordSeries.SecurityLabelID) "
+ @" LEFT JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = vtblRecordSeries.RetentionIntervalType)) "
+ @" LEFT JOIN tblStringData AS ait ON (ait.EnumTypeName = 'IntervalTypeEnum' AND ait.DataValue = vtblRecordSeries.ArchiveIntervalType)) "
				+ @" LEFT JOIN tblStringData AS dit ON (dit.EnumTypeName = 'IntervalTypeEnum' AND dit.DataValue = vtblRecordSeries.DeleteIntervalType)) ";

		/// <summary>
		/// Identity fragment for user audit rows, whose display name is the UserFullName stored on
		/// the audit row itself.
		/// </summary>
		private static readonly string VIEW_USERAUDIT_ATTRIBUTE_IDENTITY = " tblUserAudit.AuditID AS EntityObjectID,tblUserAudit.UserFullName AS EntityObjectIDName," + ((int)EntityType.ETC_USERAUDIT).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
		/// <summary>
		/// Returns user audit rows (AuditID, UserID, stored UserFullName, IsActive, dates) for the
		/// listed IDs with UserIDName set to NULL.
		/// </summary>
		private static readonly string VIEW_USERAUDIT_COMPACT = " SELECT vtblUserAudit.AuditID,vtblUserAudit.UserID,vtblUserAudit.UserFullName,vtblUserAudit.IsActive,vtblUserAudit.CreatedDate,vtblUserAudit.ModifiedDate,NULL AS UserIDName " +
			" FROM (SELECT tblUserAudit.AuditID,tblUserAudit.UserID,tblUserAudit.UserFullName,tblUserAudit.IsActive,tblUserAudit.CreatedDate,tblUserAudit.ModifiedDate " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblUserAudit INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = v_tblUserAudit.OID))) AS vtblUserAudit ";
        /// <summary>
        /// Labelled user audit view. tblUsers is LEFT joined on UserID, so an audit row whose user
        /// no longer exists is still returned: it keeps its own stored UserFullName and gets a NULL
        /// UserIDName. When both exist, the two names can differ if the user's name changed after
        /// the audit row was written.
        /// </summary>
        private static readonly string VIEW_USERAUDIT_ALL =
" SELECT vtblUserAudit.AuditID,vtblUserAudit.UserID,vtblUserAudit.UserFullName,vtblUserAudit.IsActive,vtblUserAudit.CreatedDate,"
+ @"vtblUserAudit.ModifiedDate,tblUsers.UserFullName AS UserIDName "
+ @" FROM ((SELECT tblUserAudit.AuditID,tblUserAudit.UserID,tblUserAudit.UserFullName,tblUserAudit.IsActive,tblUserAudit.CreatedDate,"
			+ @"tblUserAudit.ModifiedDate "
+ @"       FROM ((%DERIVED_TABLE_OID) As v_tblUserAudit INNER JOIN tblUserAudit "
+ @"ON (tblUserAudit.AuditID = v_tblUserAudit.OID))) AS vtblUserAudit "
+ @" LEFT JOIN tblUsers ON vtblUserAudit.UserID = tblUsers.UserID) ";

        /// <summary>
        /// Generic template for views assembled at run time. %VIEW_ENTITY_ATTRIBUTES is the outer
        /// column list, %ENTITY_ATTRIBUTES the inner one, %DERIVED_VIEW_NAME and %ENTITY_VIEW_NAME
        /// the two aliases, and %DERIVED_TABLE_JOIN and %SUPPLEMENTARY_JOIN hold joins, each paired
        /// with an _OB token placed where opening parentheses for those joins would go.
        /// %DERIVED_TABLE_JOIN is a prefix of %DERIVED_TABLE_JOIN_OB, and %SUPPLEMENTARY_JOIN of
        /// %SUPPLEMENTARY_JOIN_OB, so a plain text replace must substitute the longer token first
        /// or it corrupts it.
        /// </summary>
        private static readonly string VIEW_CUSTOM_SQL_TEMPLATE = " SELECT %VIEW_ENTITY_ATTRIBUTES " + " FROM %SUPPLEMENTARY_JOIN_OB(SELECT %ENTITY_ATTRIBUTES " + " FROM " + " %DERIVED_TABLE_JOIN_OB((%DERIVED_TABLE_OID) AS %DERIVED_VIEW_NAME %DERIVED_TABLE_JOIN)) AS %ENTITY_VIEW_NAME " + " %SUPPLEMENTARY_JOIN ";
        /// <summary>
        /// Variant of the custom template without %DERIVED_TABLE_JOIN_OB. The fixed "((" gives one
        /// parenthesis to the OID source and one that wraps the whole derived-side FROM, so
        /// %DERIVED_TABLE_JOIN must be text that needs no further opening parenthesis, such as
        /// unparenthesized joins or nothing. The %SUPPLEMENTARY_JOIN_OB and %SUPPLEMENTARY_JOIN
        /// pair still works as in the custom template, and the same longer-token-first replacement
        /// rule applies.
        /// </summary>
        private static readonly string VIEW_DATALIST_SQL_TEMPLATE = " SELECT %VIEW_ENTITY_ATTRIBUTES " + " FROM %SUPPLEMENTARY_JOIN_OB(SELECT %ENTITY_ATTRIBUTES " + " FROM " + " ((%DERIVED_TABLE_OID) AS %DERIVED_VIEW_NAME %DERIVED_TABLE_JOIN)) AS %ENTITY_VIEW_NAME " + " %SUPPLEMENTARY_JOIN ";

		// for document type formatted views
		private static readonly string VIEW_DOCTYPE_ALL_TEMPLATE =
" SELECT %VIEW_ENTITY_ATTRIBUTES "
+ @"vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes, vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.[CheckedOutFileName], vtblDocument.LockHolderUserID,  vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate,  tblStringData.DataLabel AS DocTypeCodeName,DSN.DataLabel AS DocStateName, AE.DataLabel AS ParentDataEntityTypeCodeName, tblEncryption.EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,VersionCreator.UserFullName AS VersionCreatorIDName,LockHolder.UserFullName AS LockHolderUserIDName,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,Pub.DocumentTitle AS DraftOfName "
		  +" ,tblRecordSeries.Name AS RecordSeriesIDName"
 			+ @" FROM %SUPPLEMENTARY_JOIN_OB((((((((((((((((SELECT %ENTITY_ATTRIBUTES  tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID, " +
@" tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital, " +
@" tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState, " +
@" tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate, " +
@" tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow, " +
@" tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion, " +
@" tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf, " +
@" tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate " +
			@" FROM  ((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN" +	@" tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID))  INNER JOIN tblDocVersions " +	@" ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +

			@"%DERIVED_TABLE_JOIN)  )  AS vtblDocument " +

			@" INNER JOIN " +	@" tblUserAudit AS VersionCreator ON VersionCreator.AuditID = vtblDocument.VersionCreatorID) " +
			@" INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = vtblDocument.CreatorID) " +
			@" INNER JOIN tblUsers AS Owner ON Owner.UserID = vtblDocument.OwnerID) " +		@" INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = vtblDocument.ModifiedByUserID) " +		@" INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = vtblDocument.OwningGroupID) " +
			@" INNER JOIN tblFileStore " +		@" ON vtblDocument.FileStoreID = tblFileStore.FileStoreID) " +		@" INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID)" +
			@" INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = vtblDocument.DocState))" +
			@"  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = vtblDocument.DocTypeCode)) " +				@"LEFT JOIN tblStringData AS AE ON (AE.EnumTypeName = 'EntityTypeCodeEnum' AND AE.DataValue = vtblDocument.ParentDataEntityTypeCode)) " +
			@" LEFT JOIN tblEncryption ON vtblDocument.EncryptionID = tblEncryption.EncryptionID) LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = vtblDocument.SecurityLabelID) LEFT JOIN tblRecordSeries ON tblRecordSeries.RecordSeriesID = vtblDocument.RecordSeriesID) " + @"LEFT JOIN tblUsers AS LockHolder ON LockHolder.UserID = vtblDocument.LockHolderUserID) LEFT JOIN tblDocument AS Pub ON Pub.DocumentID = vtblDocument.DraftOf) " +
			" %SUPPLEMENTARY_JOIN ";

		// defining view with limited number of textual fields to be plugged in in query in place of % DERIVED_TABLE %
        private static readonly string VIEW_DOCTYPE_COMPACT_TEMPLATE =
" SELECT %VIEW_ENTITY_ATTRIBUTES "
+ @"vtblDocument.DocumentID, vtblDocument.DocTypeCode, vtblDocument.ParentDataEntityTypeCode, vtblDocument.ParentDataEntityObjectID, vtblDocument.ParentDataEntityObjectIDName, vtblDocument.DocumentTitle, vtblDocument.FileID, vtblDocument.FileName, vtblDocument.ExpiryDate, vtblDocument.FileType, vtblDocument.ListOrder, vtblDocument.DirectoryID, vtblDocument.FileStoreID, vtblDocument.SecurityLabelID,vtblDocument.RecordSeriesID,vtblDocument.IsVital, vtblDocument.CreatorID, vtblDocument.OwnerID, vtblDocument.OwningGroupID, vtblDocument.SizeInBytes, vtblDocument.FileCreatedDate, vtblDocument.FileModifiedDate, vtblDocument.FileAttributes,  vtblDocument.FileDisplayMask, vtblDocument.EncryptionID, vtblDocument.DocState, vtblDocument.[CheckedOutFileName], vtblDocument.LockHolderUserID, vtblDocument.MajorVersion, vtblDocument.MinorVersion, vtblDocument.CreatedDate, vtblDocument.ModifiedDate, vtblDocument.ModifiedByUserID, vtblDocument.VersionsLimit, vtblDocument.DocTextExtracted, vtblDocument.DocLastExtractedDate, vtblDocument.LockedOn, vtblDocument.IsInWorkflow,  vtblDocument.IndexDocument, vtblDocument.FileSource, vtblDocument.OnHold, vtblDocument.MarkForDeletion, vtblDocument.FileMajorVersion, vtblDocument.FileMinorVersion, vtblDocument.VersionComment, vtblDocument.VersionCreatorID,vtblDocument.VersionCreatedDate,vtblDocument.VersionModifiedDate,  NULL AS DocTypeCodeName,NULL AS DocStateName, NULL AS ParentDataEntityTypeCodeName, NULL AS EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS SecurityLabelIDName,NULL AS RecordSeriesIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS VersionCreatorIDName,NULL AS LockHolderUserIDName,vtblDocument.CheckSum,vtblDocument.PageCount,vtblDocument.DraftOf,NULL AS DraftOfName "
			+ @" FROM %SUPPLEMENTARY_JOIN_OB(((SELECT %ENTITY_ATTRIBUTES tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID, " +
@" tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital, " +
@" tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate, " +
@" tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow, " +
@" tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion, " +
@" tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf, " +
@" tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate " +
			@" FROM  ((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN" +	@" tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID))  INNER JOIN tblDocVersions " +	@" ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))  " +

			@"%DERIVED_TABLE_JOIN)  )  AS vtblDocument " +

			@" INNER JOIN tblFileStore " +		@" ON vtblDocument.FileStoreID = tblFileStore.FileStoreID) " +		@" INNER JOIN tblDirectory ON vtblDocument.DirectoryID = tblDirectory.DirectoryID) " +
			" %SUPPLEMENTARY_JOIN ";


    }
}
