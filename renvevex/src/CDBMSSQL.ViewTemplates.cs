/*
 * Builds, once when the class is first initialized, the SQL Server SELECT text used to list each
 * kind of record, and keeps each query as a static readonly string on a partial class that
 * implements IDBAdaptor. Most record types get three strings: a six-column identity fragment
 * (EntityObjectID, EntityObjectIDName, EntityTypeCode, EntityTypeCodeName, MajorVersion,
 * MinorVersion), a compact query and a full query. Both queries begin from the text
 * %DERIVED_TABLE_OID, which must be replaced by a subquery that returns an OID column before the
 * text is valid SQL; the base table is then inner-joined to it, so only the listed IDs come back.
 * Compact queries put NULL in every lookup column, under the alias the full query uses for it.
 * Full queries fill those columns by joining tblStringData on EnumTypeName and DataValue, and by
 * joining the user, group and label tables. The last templates carry further %-prefixed slots for
 * attributes and extra joins, and these must also be filled before execution.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Common;
using System.Reflection;
using System.Reflection.Emit;

using dmsHelper;
using System.IO;
using System.Security.Cryptography;
using Amazon.Runtime;

namespace renvevex
{
	/// <summary>
	/// This class will act as a wrapper for database specific function calls for MSSQL.
	/// </summary>
	
	partial class CDBMSSQL : IDBAdaptor
	{
		#region View Templates

		//hard coded template for viewing all auditing criteria
		private static readonly string	VIEW_AUDITTRAIL_ATTRIBUTE_IDENTITY = " tblAuditTrail.AuditTrailID AS EntityObjectID,tblAuditTrail.AuditTrailID AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_AUDITTRAIL).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Each identity fragment above gets its type code by casting an enum member to int and
		/// concatenating it, so the number is fixed as a literal when the class loads; a member
		/// whose value is 12 produces the text "12 AS EntityTypeCode". This compact audit query
		/// returns the tblAuditTrail rows whose AuditTrailID matches an OID in the substituted
		/// subquery. The inner join filters the rows and also repeats them, so an OID that appears
		/// twice in the subquery returns that audit row twice. The six trailing NULLs use the same
		/// aliases, in the same order, as the six label columns of the full query, so both queries
		/// return 19 columns under the same names.
		/// </summary>
		private static readonly string	VIEW_AUDITTRAIL_COMPACT = " SELECT tblAuditTrail.AuditTrailID,tblAuditTrail.AppType,tblAuditTrail.AppName,tblAuditTrail.EventGroupType,tblAuditTrail.EventCodeMask,tblAuditTrail.EntityTypeCode,tblAuditTrail.EntityObjectID,tblAuditTrail.EventDate,tblAuditTrail.EventResult,tblAuditTrail.UserAuditID,tblAuditTrail.Comment,tblAuditTrail.EntityObjectMajorVersion,tblAuditTrail.EntityObjectMinorVersion,NULL AS AppTypeName,NULL AS EventGroupTypeName,NULL As EventCodeMaskName,NULL AS EntityTypeCodeName,NULL AS EventResultName,NULL AS UserAuditIDName " +
			"       FROM ((%DERIVED_TABLE_OID) As v_tblAuditTrail INNER JOIN tblAuditTrail ON (tblAuditTrail.AuditTrailID = v_tblAuditTrail.OID)) ";
		/// <summary>
		/// The full audit query turns each code column into a label by joining tblStringData on the
		/// enum name and the stored value. Five of the six lookups are INNER joins. An audit row is
		/// therefore dropped when its AppType, EventGroupType, EventCodeMask or EventResult has no
		/// label row, or when its UserAuditID has no tblUserAudit row. Only EntityTypeCode uses a
		/// LEFT join, so a missing entity-type label just leaves EntityTypeCodeName NULL. There are
		/// eight opening parentheses: one closes after the subquery and seven close the seven
		/// joins. Adding a join needs one more leading parenthesis and a closing one after that
		/// join's ON clause.
		/// </summary>
		private static readonly string	VIEW_AUDITTRAIL_ALL = " SELECT tblAuditTrail.AuditTrailID,tblAuditTrail.AppType,tblAuditTrail.AppName,tblAuditTrail.EventGroupType,tblAuditTrail.EventCodeMask,tblAuditTrail.EntityTypeCode,tblAuditTrail.EntityObjectID,tblAuditTrail.EventDate,tblAuditTrail.EventResult,tblAuditTrail.UserAuditID,tblAuditTrail.Comment,tblAuditTrail.EntityObjectMajorVersion,tblAuditTrail.EntityObjectMinorVersion,ate.DataLabel AS AppTypeName,ege.DataLabel AS EventGroupTypeName,aee.DataLabel As EventCodeMaskName,etc.DataLabel AS EntityTypeCodeName,ere.DataLabel AS EventResultName,tblUserAudit.UserFullName AS UserAuditIDName " +
			"  FROM ((((((((%DERIVED_TABLE_OID) As v_tblAuditTrail INNER JOIN tblAuditTrail ON (tblAuditTrail.AuditTrailID = v_tblAuditTrail.OID)) " +
			" INNER JOIN tblStringData As ate ON (ate.EnumTypeName = 'AppTypeEnum' AND ate.DataValue = tblAuditTrail.AppType)) " +
			" INNER JOIN tblStringData As ege ON (ege.EnumTypeName = 'EventGroupEnum' AND ege.DataValue = tblAuditTrail.EventGroupType)) " +
			" INNER JOIN tblStringData As aee ON (aee.EnumTypeName = 'AuditEventEnum' AND aee.DataValue = tblAuditTrail.EventCodeMask)) " +
			" INNER JOIN tblStringData as ere ON (ere.EnumTypeName = 'EventResultEnum' AND ere.DataValue = tblAuditTrail.EventResult)) " +
			" INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = tblAuditTrail.UserAuditID)) " +
			" LEFT JOIN tblStringData As etc ON (etc.EnumTypeName = 'EntityTypeCodeEnum' AND etc.DataValue = tblAuditTrail.EntityTypeCode))";

		//hard coded template for viewing audit event criteria
		private static readonly string	VIEW_AUDITEVENT_ATTRIBUTE_IDENTITY = " tblAuditEvent.EventID AS EntityObjectID,tblAuditEvent.SchemaName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_AUDITEVENT).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact audit-event query returns the twelve stored tblAuditEvent columns and adds
		/// EventGroupMaskName as NULL, so its rows have the same column names as the full query
		/// below.
		/// </summary>
		private static readonly string	VIEW_AUDITEVENT_COMPACT = "  SELECT tblAuditEvent.EventID,tblAuditEvent.SchemaName,tblAuditEvent.EventGroupMask,tblAuditEvent.EntityID,tblAuditEvent.IsAudited,tblAuditEvent.DBMask,tblAuditEvent.EventCode,tblAuditEvent.DisplayName,tblAuditEvent.EditMask,tblAuditEvent.CustomEvent,tblAuditEvent.CreatedDate,tblAuditEvent.ModifiedDate,NULL AS EventGroupMaskName " +
			"   FROM ((%DERIVED_TABLE_OID) As v_tblAuditEvent INNER JOIN tblAuditEvent ON (tblAuditEvent.EventID = v_tblAuditEvent.OID)) ";
		/// <summary>
		/// The full audit-event query adds only the EventGroupMask label. Its INNER join needs a
		/// 'EventGroupEnum' row whose DataValue equals the whole EventGroupMask value. An event
		/// whose mask value has no such exact row is therefore left out here, although the compact
		/// query still lists it.
		/// </summary>
		private static readonly string VIEW_AUDITEVENT_ALL = " SELECT tblAuditEvent.EventID,tblAuditEvent.SchemaName,tblAuditEvent.EventGroupMask,tblAuditEvent.EntityID,tblAuditEvent.IsAudited,tblAuditEvent.DBMask,tblAuditEvent.EventCode,tblAuditEvent.DisplayName,tblAuditEvent.EditMask,tblAuditEvent.CustomEvent,tblAuditEvent.CreatedDate,tblAuditEvent.ModifiedDate,ege.DataLabel AS EventGroupMaskName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblAuditEvent INNER JOIN tblAuditEvent ON (tblAuditEvent.EventID = v_tblAuditEvent.OID)) " +
			" INNER JOIN tblStringData As ege ON (ege.EnumTypeName = 'EventGroupEnum' AND ege.DataValue = tblAuditEvent.EventGroupMask)) ";

		// hard coded template for viewing encryption criteria
		private static readonly string	VIEW_ENCRYPTION_ATTRIBUTE_IDENTITY = " tblEncryption.EncryptionID AS EntityObjectID,tblEncryption.EncryptionName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_ENCRYPTION).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName, 0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact encryption query returns the stored tblEncryption columns, KeyPhrase among
		/// them, and adds EncryptionTypeName as NULL. Its only join is the inner join to the
		/// derived OID list.
		/// </summary>
		private static readonly string	VIEW_ENCRYPTION_COMPACT = "  SELECT tblEncryption.EncryptionID,tblEncryption.EncryptionName,tblEncryption.EncryptionType,tblEncryption.KeyPhrase,tblEncryption.IsDefault,tblEncryption.CreatedDate,tblEncryption.ModifiedDate,NULL AS EncryptionTypeName" +
			"   FROM ((%DERIVED_TABLE_OID) As v_tblEncryption INNER JOIN tblEncryption ON (tblEncryption.EncryptionID = v_tblEncryption.OID)) ";
		/// <summary>
		/// The full encryption query reads the type label through an INNER join on
		/// 'EncryptionTypeEnum'. An encryption row whose EncryptionType has no matching DataValue
		/// is omitted, where the compact query would still return it.
		/// </summary>
		private static readonly string VIEW_ENCRYPTION_ALL = "  SELECT tblEncryption.EncryptionID,tblEncryption.EncryptionName,tblEncryption.EncryptionType,tblEncryption.KeyPhrase,tblEncryption.IsDefault,tblEncryption.CreatedDate,tblEncryption.ModifiedDate,ete.DataLabel AS EncryptionTypeName" +
			"   FROM (((%DERIVED_TABLE_OID) As v_tblEncryption INNER JOIN tblEncryption ON (tblEncryption.EncryptionID = v_tblEncryption.OID)) " +
			"   INNER JOIN tblStringData As ete ON (ete.EnumTypeName = 'EncryptionTypeEnum' AND ete.DataValue = tblEncryption.EncryptionType))";

		// hard coded template for viewing document details
		private static readonly string VIEW_DOC_ALL = " SELECT tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,  tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,   tblStringData.DataLabel AS DocTypeCodeName,DSN.DataLabel AS DocStateName, AE.DataLabel AS ParentDataEntityTypeCodeName, tblEncryption.EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,tblSecurityLabel.Name AS SecurityLabelIDName,tblRecordSeries.Name AS RecordSeriesIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,VersionCreator.UserFullName AS VersionCreatorIDName,LockHolder.UserFullName AS LockHolderUserIDName,Pub.DocumentTitle AS DraftOfName" +
				"  FROM  ((((((((((((((((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN  tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID)) INNER JOIN tblDocVersions  ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))" +
				"  INNER JOIN  tblUserAudit AS VersionCreator ON VersionCreator.AuditID = tblDocVersions.VersionCreatorID)" +
				"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblDocument.CreatorID)" +
				"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblDocument.OwnerID)" +
				"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblDocument.ModifiedByUserID)" +
				"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblDocument.OwningGroupID)" +
				"  INNER JOIN tblFileStore  ON tblDocVersions.FileStoreID = tblFileStore.FileStoreID)" +
				"  INNER JOIN tblDirectory ON tblDocVersions.DirectoryID = tblDirectory.DirectoryID)" +
				"  INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = tblDocument.DocState))" +
				"  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = tblDocument.DocTypeCode)) LEFT JOIN tblStringData AS AE ON (AE.EnumTypeName = 'EntityTypeCodeEnum' AND AE.DataValue = tblDocument.ParentDataEntityTypeCode))" +
				"  LEFT JOIN tblEncryption ON tblDocVersions.EncryptionID = tblEncryption.EncryptionID) LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblDocument.SecurityLabelID)" +
				"  LEFT JOIN tblUsers AS LockHolder ON LockHolder.UserID = tblDocument.LockHolderUserID) LEFT JOIN tblDocument AS Pub ON Pub.DocumentID = tblDocument.DraftOf) LEFT JOIN tblRecordSeries ON tblRecordSeries.RecordSeriesID = tblDocument.RecordSeriesID)";

		/// <summary>
		/// Both document queries join each listed document only to its tblDocVersions row with
		/// FileMajorVersion equal to -1. A document with no such row is not returned, and a
		/// document with two such rows comes back twice. The compact query also INNER joins
		/// tblFileStore and tblDirectory, so store and directory names and paths are filled here
		/// while every other name column is NULL. VIEW_DOC_ALL above adds INNER joins to three
		/// tblUserAudit aliases, tblUsers, tblGroups and 'DocumentStateEnum'. It can therefore drop
		/// documents that this query lists. It LEFT joins encryption, labels, lock holder, record
		/// series and the DraftOf document, whose DocumentTitle becomes DraftOfName.
		/// </summary>
		private static readonly string	VIEW_DOC_COMPACT = " SELECT tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,  NULL AS DocTypeCodeName,NULL AS DocStateName, NULL AS ParentDataEntityTypeCodeName, NULL AS EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS SecurityLabelIDName,NULL AS RecordSeriesIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS VersionCreatorIDName,NULL AS LockHolderUserIDName,NULL AS DraftOfName" +
				"  FROM  (((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN  tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID)) INNER JOIN tblDocVersions  ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))" +
				"  INNER JOIN tblFileStore  ON tblDocVersions.FileStoreID = tblFileStore.FileStoreID)" +
				"  INNER JOIN tblDirectory ON tblDocVersions.DirectoryID = tblDirectory.DirectoryID) ";


		// hard coded template for viewing directory details
		private static readonly string	VIEW_DIRECTORY_ATTRIBUTE_IDENTITY = " tblDirectory.DirectoryID AS EntityObjectID,tblDirectory.DirectoryName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_DIRECTORY).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact directory query returns each listed directory with two columns from its
		/// store: DeviceType, renamed AdaptorType, and FileStorePath. The INNER join to
		/// tblFileStore drops any directory whose FileStoreID matches no store row.
		/// </summary>
		private static readonly string	VIEW_DIRECTORY_COMPACT = " SELECT tblDirectory.DirectoryID,tblDirectory.DirectoryPath,tblDirectory.IsReadOnly,tblDirectory.DirectoryName,tblDirectory.ParentDirectoryID,tblDirectory.IsActiveDirectory,tblDirectory.RootDirectoryID,tblDirectory.FileStoreID,tblDirectory.Depth,tblDirectory.CreatedDate,tblDirectory.IsUploaded,tblFileStore.DeviceType AS AdaptorType,tblFileStore.FileStorePath " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblDirectory INNER JOIN tblDirectory ON (tblDirectory.DirectoryID = v_tblDirectory.OID)) " +
			"  INNER JOIN tblFileStore ON tblDirectory.FileStoreID = tblFileStore.FileStoreID)";
		/// <summary>
		/// The full directory query is the same text as the compact one and looks up no labels, so
		/// both return identical rows for the same OID list.
		/// </summary>
		private static readonly string	VIEW_DIRECTORY_ALL = " SELECT tblDirectory.DirectoryID,tblDirectory.DirectoryPath,tblDirectory.IsReadOnly,tblDirectory.DirectoryName,tblDirectory.ParentDirectoryID,tblDirectory.IsActiveDirectory,tblDirectory.RootDirectoryID,tblDirectory.FileStoreID,tblDirectory.Depth,tblDirectory.CreatedDate,tblDirectory.IsUploaded,tblFileStore.DeviceType AS AdaptorType,tblFileStore.FileStorePath " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblDirectory INNER JOIN tblDirectory ON (tblDirectory.DirectoryID = v_tblDirectory.OID)) " +
			"  INNER JOIN tblFileStore ON tblDirectory.FileStoreID = tblFileStore.FileStoreID)";

		// hard coded template for viewing file details
		private static readonly string VIEW_FILE_ATTRIBUTE_IDENTITY = " tblDocVersions.FileID AS EntityObjectID,tblDocVersions.FileName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_FILE).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,tblDocVersions.FileMajorVersion AS MajorVersion,tblDocVersions.FileMinorVersion AS MinorVersion";
		/// <summary>
		/// The compact file query lists tblDocVersions rows by FileID and applies no
		/// FileMajorVersion filter, so any version row in the OID list can appear, not just the one
		/// the document queries pick. DocState is not read from tblDocument here. It is the integer
		/// of DOCUMENT_STATES.DocState_InDocStore, fixed when the class loads, so every compact row
		/// carries that one value. DocumentTitle, EncryptionName, DocStateName and
		/// VersionCreatorIDName are NULL. Store and directory come from INNER joins and are filled.
		/// </summary>
		private static readonly string	VIEW_FILE_COMPACT = " SELECT tblDocVersions.FileID,tblDocVersions.DocumentID,tblDocVersions.DocLastExtractedDate,"+
			" tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocVersions.FileName,tblDocVersions.FileType,tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.FileDisplayMask"+
			",tblDocVersions.EncryptionID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,tblDocVersions.FileAttributes,tblDocVersions.DocTextExtracted"+
            ",tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocVersions.VersionComment,tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate," +
			"  NULL AS EncryptionName,NULL AS DocumentTitle," + ((int) ICEnumerations.DOCUMENT_STATES.DocState_InDocStore).ToString() + " AS DocState,NULL AS DocStateName,tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS VersionCreatorIDName,tblDocVersions.CheckSum,tblDocVersions.PageCount " +
			"  FROM ((((%DERIVED_TABLE_OID) As v_tblDocVersions " +
			"  INNER JOIN tblDocVersions ON (tblDocVersions.FileID = v_tblDocVersions.OID)) " +
			"  INNER JOIN tblFileStore ON tblDocVersions.FileStoreID = tblFileStore.FileStoreID) " +
			"  INNER JOIN tblDirectory ON tblDocVersions.DirectoryID = tblDirectory.DirectoryID) ";
		/// <summary>
		/// The full file query joins the parent tblDocument to get the title and the real DocState,
		/// then the 'DocumentStateEnum' label, the version creator from tblUserAudit, the store and
		/// the directory, all with INNER joins. Only tblEncryption is LEFT joined. A file whose
		/// EncryptionID matches nothing is still listed with a NULL EncryptionName, but a file
		/// whose document or creator audit row is missing is dropped. The columns end in the same
		/// order as the compact query's.
		/// </summary>
		private static readonly string	VIEW_FILE_ALL = " SELECT tblDocVersions.FileID,tblDocVersions.DocumentID,tblDocVersions.DocLastExtractedDate,"+
			" tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocVersions.FileName,tblDocVersions.FileType,tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.FileDisplayMask"+
			",tblDocVersions.EncryptionID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,tblDocVersions.FileAttributes,tblDocVersions.DocTextExtracted" +
            ",tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocVersions.VersionComment,tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate," +
			"  tblEncryption.EncryptionName AS EncryptionName,tblDocument.DocumentTitle,tblDocument.DocState,DSN.DataLabel AS DocStateName,tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,VersionCreator.UserFullName AS VersionCreatorIDName,tblDocVersions.CheckSum,tblDocVersions.PageCount"+
			"  FROM ((((((((%DERIVED_TABLE_OID) As v_tblDocVersions " +
			"  INNER JOIN tblDocVersions ON (tblDocVersions.FileID = v_tblDocVersions.OID)) " +
			"  INNER JOIN  tblDocument ON tblDocument.DocumentID = tblDocVersions.DocumentID)" +
			"  INNER JOIN  tblUserAudit AS VersionCreator ON VersionCreator.AuditID = tblDocVersions.VersionCreatorID)" +
			"  INNER JOIN tblFileStore ON tblDocVersions.FileStoreID = tblFileStore.FileStoreID)" +
			"  INNER JOIN tblDirectory ON tblDocVersions.DirectoryID = tblDirectory.DirectoryID)" +
			"  INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = tblDocument.DocState))" +
			"  LEFT JOIN tblEncryption ON tblDocVersions.EncryptionID = tblEncryption.EncryptionID) ";

		// hard coded template for viewing Comments criteria
		private static readonly string VIEW_COMMENTS_ATTRIBUTE_IDENTITY = " tblComment.CommentID AS EntityObjectID,tblComment.CommentID AS EntityObjectIDName," + ((int)CommentObject.OTC_SYS_COMMENT).ToString() + "  AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact comment query returns the stored tblComment columns with CommentByName and
		/// EntityTypeCodeName as NULL. Its identity fragment above takes its type code from
		/// CommentObject.OTC_SYS_COMMENT rather than from ICEnumerations.
		/// </summary>
		private static readonly string VIEW_COMMENTS_COMPACT = " SELECT tblComment.CommentID,tblComment.EntityTypeCode,tblComment.EntityObjectIDName,tblComment.EntityObjectID,tblComment.CreatedDate,tblComment.ModifiedDate,tblComment.CommentBy,tblComment.Comment,tblComment.MajorVersion,tblComment.MinorVersion,NULL AS CommentByName,NULL AS EntityTypeCodeName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblComment INNER JOIN tblComment ON (tblComment.CommentID = v_tblComment.OID)) ";
		/// <summary>
		/// The full comment query resolves CommentBy against tblUserAudit.AuditID, so the name
		/// comes from the audit row's UserFullName and not from tblUsers. Both joins are INNER. A
		/// comment is left out when its EntityTypeCode has no 'EntityTypeCodeEnum' row or its
		/// CommentBy has no audit row.
		/// </summary>
		private static readonly string VIEW_COMMENTS_ALL = " SELECT tblComment.CommentID,tblComment.EntityTypeCode,tblComment.EntityObjectIDName,tblComment.EntityObjectID,tblComment.CreatedDate,tblComment.ModifiedDate,tblComment.CommentBy,tblComment.Comment,tblComment.MajorVersion,tblComment.MinorVersion,tblUserAudit.UserFullName AS CommentByName,tblStringData.DataLabel AS EntityTypeCodeName " +
			"  FROM ((((%DERIVED_TABLE_OID) As v_tblComment " +
			"  INNER JOIN tblComment ON (tblComment.CommentID = v_tblComment.OID)) " +
			"  INNER JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = tblComment.EntityTypeCode)) " +
			"  INNER JOIN tblUserAudit ON tblUserAudit.AuditID = tblComment.CommentBy) ";

		// hard coded template for viewing File Store criteria
		private static readonly string VIEW_FILESTORE_ATTRIBUTE_IDENTITY = " tblFileStore.FileStoreID AS EntityObjectID,tblFileStore.FileStoreName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_FILESTORE).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact file-store query returns the stored tblFileStore columns, PropertyBagXML and
		/// StorageLimit among them, with no lookup columns.
		/// </summary>
		private static readonly string VIEW_FILESTORE_COMPACT = " SELECT tblFileStore.FileStoreID,tblFileStore.Protocol,tblFileStore.DeviceType,tblFileStore.DeviceLabel,tblFileStore.FileStorePath,tblFileStore.IsReadOnly,tblFileStore.IsAssociated,tblFileStore.IsActive,tblFileStore.FileStoreName,tblFileStore.FileStoreGUID,tblFileStore.AutoCreateDirectoryTypeMask,tblFileStore.PropertyBagXML,tblFileStore.StorageLimit,tblFileStore.FileStoreTypeMask,tblFileStore.IsUploaded,tblFileStore.CreatedDate,tblFileStore.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblFileStore INNER JOIN tblFileStore ON (tblFileStore.FileStoreID = v_tblFileStore.OID)) ";
		/// <summary>
		/// The full file-store query is the same text as the compact one, so either returns the
		/// same columns and rows for a given OID list.
		/// </summary>
		private static readonly string VIEW_FILESTORE_ALL = " SELECT tblFileStore.FileStoreID,tblFileStore.Protocol,tblFileStore.DeviceType,tblFileStore.DeviceLabel,tblFileStore.FileStorePath,tblFileStore.IsReadOnly,tblFileStore.IsAssociated,tblFileStore.IsActive,tblFileStore.FileStoreName,tblFileStore.FileStoreGUID,tblFileStore.AutoCreateDirectoryTypeMask,tblFileStore.PropertyBagXML,tblFileStore.StorageLimit,tblFileStore.FileStoreTypeMask,tblFileStore.IsUploaded,tblFileStore.CreatedDate,tblFileStore.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblFileStore INNER JOIN tblFileStore ON (tblFileStore.FileStoreID = v_tblFileStore.OID)) ";

		// hard coded template for viewing folder details
		private static readonly string VIEW_FOLDER_ATTRIBUTE_IDENTITY = " tblFolder.FolderID AS EntityObjectID,tblFolder.FolderName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_FOLDER).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact folder query returns the stored folder columns, including both
		/// SecurityLabelID and ContentSecurityLabelID, and sets the seven name columns to NULL
		/// under the full query's aliases.
		/// </summary>
		private static readonly string VIEW_FOLDER_COMPACT = " SELECT tblFolder.FolderID,tblFolder.FolderName,tblFolder.FolderParentID,tblFolder.CreatorID,tblFolder.OwnerID,tblFolder.OwningGroupID,tblFolder.ModifiedByUserID,tblFolder.FolderAttributes,tblFolder.FolderDisplayMask,tblFolder.SecurityLabelID,tblFolder.ContentSecurityLabelID,tblFolder.CreatedDate,tblFolder.ModifiedDate,  NULL AS SecurityLabelIDName,NULL AS ContentSecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS FolderParentIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblFolder INNER JOIN tblFolder ON (tblFolder.FolderID = v_tblFolder.OID)) ";
		/// <summary>
		/// The full folder query reads the owner from tblUsers by UserID, but the creator and the
		/// last modifier from tblUserAudit by AuditID. Those three joins and the owning group are
		/// INNER, so a folder missing any of them is dropped. The parent folder comes from a LEFT
		/// self join under the alias ParentFolder, so a folder whose FolderParentID matches no
		/// folder keeps its row with a NULL FolderParentIDName. tblSecurityLabel appears under two
		/// names so it can be joined twice.
		/// </summary>
		private static readonly string	VIEW_FOLDER_ALL = " SELECT tblFolder.FolderID,tblFolder.FolderName,tblFolder.FolderParentID,tblFolder.CreatorID,tblFolder.OwnerID,tblFolder.OwningGroupID,tblFolder.ModifiedByUserID,tblFolder.FolderAttributes,tblFolder.FolderDisplayMask,tblFolder.SecurityLabelID,tblFolder.ContentSecurityLabelID,tblFolder.CreatedDate,tblFolder.ModifiedDate,  tblSecurityLabel.Name AS SecurityLabelIDName,ContentSecurity.Name AS ContentSecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,ParentFolder.FolderName AS FolderParentIDName " +
				"  FROM (((((((((%DERIVED_TABLE_OID) As v_tblFolder " +
				"  INNER JOIN tblFolder ON (tblFolder.FolderID = v_tblFolder.OID)) " +
				"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblFolder.OwnerID)" +
				"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblFolder.CreatorID)" +
				"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblFolder.ModifiedByUserID)" +
				"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblFolder.OwningGroupID)" +
				"  LEFT JOIN tblFolder AS ParentFolder ON ParentFolder.FolderID = tblFolder.FolderParentID)" +
				"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblFolder.SecurityLabelID)" +
				"  LEFT JOIN tblSecurityLabel AS ContentSecurity ON ContentSecurity.SecurityLabelID = tblFolder.SecurityLabelID) ";

		// hard coded template for viewing Tag criteria
		private static readonly string VIEW_TAG_ATTRIBUTE_IDENTITY = " tblTag.TagID AS EntityObjectID,tblTag.TagName AS EntityObjectIDName," + ((int)TagObject.OTC_SYS_CUST_TAG).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact tag query returns four tblTag columns. The identity fragment above takes its
		/// type code from TagObject.OTC_SYS_CUST_TAG.
		/// </summary>
		private static readonly string VIEW_TAG_COMPACT = " SELECT tblTag.TagID,tblTag.TagName,tblTag.CreatedDate,tblTag.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblTag INNER JOIN tblTag ON (tblTag.TagID = v_tblTag.OID)) ";
		/// <summary>
		/// The full tag query is the same as the compact one, since tags have no lookup columns.
		/// </summary>
		private static readonly string VIEW_TAG_ALL = " SELECT tblTag.TagID,tblTag.TagName,tblTag.CreatedDate,tblTag.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblTag INNER JOIN tblTag ON (tblTag.TagID = v_tblTag.OID)) ";

		// hard coded template for viewing Annotation criteria
		private static readonly string VIEW_ANNOTATION_ATTRIBUTE_IDENTITY = " tblAnnotation.AnnotationID AS EntityObjectID,tblAnnotation.AnnotationID AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_ANNOTATION).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact annotation query returns position and content columns (X, Y, PageNumber,
		/// Zorder, the two mask columns) as stored, with all six name columns NULL.
		/// </summary>
		private static readonly string VIEW_ANNOTATION_COMPACT = " SELECT tblAnnotation.AnnotationID,tblAnnotation.DocVersionID,tblAnnotation.AnnotatedText,tblAnnotation.Properties,tblAnnotation.AnnotationType,tblAnnotation.X,tblAnnotation.Y,tblAnnotation.StampIDMask,tblAnnotation.PageNumber,tblAnnotation.Zorder,tblAnnotation.ImageFileIDMask,tblAnnotation.CreatedDate,tblAnnotation.ModifiedDate,tblAnnotation.CreatorID,tblAnnotation.OwnerID,tblAnnotation.OwningGroupID,tblAnnotation.ModifiedByUserID,tblAnnotation.SecurityLabelID,  NULL AS DocVersionIDName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblAnnotation INNER JOIN tblAnnotation ON (tblAnnotation.AnnotationID = v_tblAnnotation.OID)) ";
		/// <summary>
		/// The full annotation query builds DocVersionIDName from the FileName of the
		/// tblDocVersions row whose FileID equals DocVersionID. It uses an INNER join, so an
		/// annotation whose version row is gone is not listed. Creator, owner, modifier and owning
		/// group are also INNER joins, and only the security label is LEFT joined. The eight
		/// opening parentheses cover the subquery plus seven joins.
		/// </summary>
		private static readonly string VIEW_ANNOTATION_ALL = " SELECT tblAnnotation.AnnotationID,tblAnnotation.DocVersionID,tblAnnotation.AnnotatedText,tblAnnotation.Properties,tblAnnotation.AnnotationType,tblAnnotation.X,tblAnnotation.Y,tblAnnotation.StampIDMask,tblAnnotation.PageNumber,tblAnnotation.Zorder,tblAnnotation.ImageFileIDMask,tblAnnotation.CreatedDate,tblAnnotation.ModifiedDate,tblAnnotation.CreatorID,tblAnnotation.OwnerID,tblAnnotation.OwningGroupID,tblAnnotation.ModifiedByUserID,tblAnnotation.SecurityLabelID,  tblDocVersions.FileName AS DocVersionIDName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
			"  FROM ((((((((%DERIVED_TABLE_OID) As v_tblAnnotation " +
			"  INNER JOIN tblAnnotation ON (tblAnnotation.AnnotationID = v_tblAnnotation.OID)) " +
			"  INNER JOIN tblDocVersions ON tblAnnotation.DocVersionID = tblDocVersions.FileID) INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblAnnotation.CreatorID)" +
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblAnnotation.OwnerID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblAnnotation.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblAnnotation.OwningGroupID)" +
			"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblAnnotation.SecurityLabelID) ";

		// hard coded template for viewing process log details
		private static readonly string VIEW_PROCESSLOG_ATTRIBUTE_IDENTITY = " ProcessID AS EntityObjectID,ProcessName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_PROCESSLOG).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// Apart from the derived view, tblProcessLog is the only table in the compact process-log
		/// query. That is why ProcessName, StartedOn and the other bare column names resolve
		/// without a table prefix. A substituted subquery that also exposed one of those names
		/// would make them ambiguous. CreatedDate and ModifiedDate carry the prefix, and
		/// ProcessDefIDName and PriorityName are NULL.
		/// </summary>
		private static readonly string VIEW_PROCESSLOG_COMPACT = " SELECT tblProcessLog.ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,NULL AS ProcessDefIDName,Priority,NULL AS PriorityName,StartedByUserID,tblProcessLog.CreatedDate,tblProcessLog.ModifiedDate,NULL AS StartedByUserIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblProcessLog INNER JOIN tblProcessLog ON (tblProcessLog.ProcessID = v_tblProcessLog.OID)) ";
		/// <summary>
		/// The full process-log query adds the starter's name from tblUserAudit and the priority
		/// label from 'PriorityLevelEnum', both as INNER joins, so a log row missing either one
		/// drops out. ProcessDefIDName stays NULL even here. The bare column names still resolve
		/// only while neither tblUserAudit nor tblStringData has columns with those names. Both
		/// tables have CreatedDate and ModifiedDate, which is why those two are prefixed.
		/// </summary>
		private static readonly string VIEW_PROCESSLOG_ALL = " SELECT tblProcessLog.ProcessID,ProcessName,CreatedOn,StartedOn,FinishedOn,ScheduledStartTime,ScheduledEndTime,ScheduledTimeout,ProcessDefID,NULL AS ProcessDefIDName,Priority,tblStringData.DataLabel AS PriorityName,StartedByUserID,tblProcessLog.CreatedDate,tblProcessLog.ModifiedDate,tblUserAudit.UserFullName AS StartedByUserIDName " +
			"  FROM ((((%DERIVED_TABLE_OID) AS v_tblProcessLog " +
			"  INNER JOIN tblProcessLog ON (tblProcessLog.ProcessID = v_tblProcessLog.OID)) " +
			"  INNER JOIN tblUserAudit On tblUserAudit.AuditID = tblProcessLog.StartedByUserID) " +
			"  INNER JOIN tblStringData ON (tblStringData.EnumTypeName = 'PriorityLevelEnum' AND tblStringData.DataValue = tblProcessLog.Priority)) ";

		// hard coded template for viewing list data details
		private static readonly string VIEW_LISTDATA_ATTRIBUTE_IDENTITY = "tblListData.ListDataID AS EntityObjectID,tblListData.ListLabel AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_LISTDATA).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact list-data query returns value and label pairs with FieldListIDName set to
		/// NULL.
		/// </summary>
		private static readonly string VIEW_LISTDATA_COMPACT = " SELECT tblListData.ListDataID,tblListData.FieldListID,tblListData.ListValue,tblListData.ListLabel,NULL AS FieldListIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblListData INNER JOIN tblListData ON (tblListData.ListDataID = v_tblListData.OID)) ";
		/// <summary>
		/// The full list-data query fills FieldListIDName from the SchemaName of the owning
		/// tblFieldList row. The join is INNER, so a list entry whose FieldListID has no field list
		/// is not returned.
		/// </summary>
		private static readonly string VIEW_LISTDATA_ALL = " SELECT tblListData.ListDataID,tblListData.FieldListID,tblListData.ListValue,tblListData.ListLabel,tblFieldList.SchemaName AS FieldListIDName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblListData INNER JOIN tblListData ON (tblListData.ListDataID = v_tblListData.OID)) " +
			"  INNER JOIN tblFieldList ON tblListData.FieldListID = tblFieldList.FieldListID) ";

		// hard coded template for viewing entity meta data details
		private static readonly string VIEW_ENTITYMETADATA_ATTRIBUTE_IDENTITY = "tblEntity.EntityID AS EntityObjectID,tblEntity.EntityName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_ENTITYMETADATA).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact entity-metadata query returns the stored tblEntity flags and links, with
		/// Description written as a bracketed identifier, and sets CreatorIDName and
		/// RetentionLabelIDName to NULL.
		/// </summary>
		private static readonly string VIEW_ENTITYMETADATA_COMPACT = " SELECT tblEntity.EntityID,tblEntity.EntityName,tblEntity.[Description],tblEntity.EntityType,tblEntity.SchemaName,tblEntity.Alias,tblEntity.LogicalName,tblEntity.CollectionName,tblEntity.IsIntersect,tblEntity.IsCustomEntity,tblEntity.ModifiedDate,tblEntity.CreatorID,tblEntity.IsSecureEntity,tblEntity.IsHidden,tblEntity.IsChildEntity,tblEntity.IsLookupEntity,tblEntity.IsPKPlatformGenerated,tblEntity.PublishState,tblEntity.EntityTypeCode,tblEntity.CreatedDate,tblEntity.IsVirtual,tblEntity.LinkedTo,tblEntity.InheritsFrom,tblEntity.AssociatedEntityLinkMask,tblEntity.IsReplicated,tblEntity.IsAudited,tblEntity.RetentionLabelID,NULL AS CreatorIDName,NULL AS RetentionLabelIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblEntity INNER JOIN tblEntity ON (tblEntity.EntityID = v_tblEntity.OID)) ";
		/// <summary>
		/// The full entity-metadata query reads the creator's name through an INNER join on
		/// tblUserAudit.AuditID, so an entity without that audit row is dropped. The retention
		/// label is LEFT joined, so entities with no label, or with a label ID that matches
		/// nothing, stay in the result with a NULL RetentionLabelIDName.
		/// </summary>
		private static readonly string VIEW_ENTITYMETADATA_ALL = " SELECT tblEntity.EntityID,tblEntity.EntityName,tblEntity.[Description],tblEntity.EntityType,tblEntity.SchemaName,tblEntity.Alias,tblEntity.LogicalName,tblEntity.CollectionName,tblEntity.IsIntersect,tblEntity.IsCustomEntity,tblEntity.ModifiedDate,tblEntity.CreatorID,tblEntity.IsSecureEntity,tblEntity.IsHidden,tblEntity.IsChildEntity,tblEntity.IsLookupEntity,tblEntity.IsPKPlatformGenerated,tblEntity.PublishState,tblEntity.EntityTypeCode,tblEntity.CreatedDate,tblEntity.IsVirtual,tblEntity.LinkedTo,tblEntity.InheritsFrom,tblEntity.AssociatedEntityLinkMask,tblEntity.IsReplicated,tblEntity.IsAudited,tblEntity.RetentionLabelID,tblUserAudit.UserFullName AS CreatorIDName,tblRetentionLabel.DisplayName AS RetentionLabelIDName" +
			"  FROM ((((%DERIVED_TABLE_OID) As v_tblEntity " +
			"  INNER JOIN tblEntity ON (tblEntity.EntityID = v_tblEntity.OID)) " +
			"  INNER JOIN tblUserAudit ON tblEntity.CreatorID = tblUserAudit.AuditID) " +
			"  LEFT JOIN tblRetentionLabel ON tblEntity.RetentionLabelID = tblRetentionLabel.RetentionLabelID) ";

		// hard coded template for viewing attribute meta data details
		private static readonly string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_IDENTITY = "tblFieldList.FieldListID AS EntityObjectID,tblFieldList.FieldName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_ATTRIBUTEMETADATA).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";

		// hard coded template for viewing field group details
		private static readonly string VIEW_FIELDGROUP_ATTRIBUTE_IDENTITY = "tblFieldGroup.FieldGroupID AS EntityObjectID,tblFieldGroup.GroupName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_FIELDGROUP).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact field-group query returns the four stored tblFieldGroup columns plus
		/// EntityIDName and EntityTypeCodeName as NULL.
		/// </summary>
		private static readonly string VIEW_FIELDGROUP_COMPACT = " SELECT tblFieldGroup.FieldGroupID,tblFieldGroup.GroupName,tblFieldGroup.ListOrder,tblFieldGroup.EntityID,NULL AS EntityIDName,NULL AS EntityTypeCodeName " +
			"        FROM ((%DERIVED_TABLE_OID) As v_tblFieldGroup INNER JOIN tblFieldGroup ON (tblFieldGroup.FieldGroupID = v_tblFieldGroup.OID)) ";
		/// <summary>
		/// The full field-group query fills both EntityIDName and EntityTypeCodeName with the same
		/// tblEntity.EntityName. The join is INNER, so a field group whose EntityID has no entity
		/// row drops out.
		/// </summary>
		private static readonly string VIEW_FIELDGROUP_ALL = " SELECT tblFieldGroup.FieldGroupID,tblFieldGroup.GroupName,tblFieldGroup.ListOrder,tblFieldGroup.EntityID,tblEntity.EntityName AS EntityIDName,tblEntity.EntityName AS EntityTypeCodeName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblFieldGroup INNER JOIN tblFieldGroup ON (tblFieldGroup.FieldGroupID = v_tblFieldGroup.OID)) " +
			"  INNER JOIN tblEntity ON tblEntity.EntityID = tblFieldGroup.EntityID) ";

		// hard coded template for viewing File templates criteria
		private static readonly string VIEW_FILETEMPLATE_ATTRIBUTE_IDENTITY = " tblFileTemplates.FileTemplateID AS EntityObjectID,tblFileTemplates.TemplateName AS EntityObjectIDName," + ((int) TagObject.OTC_SYS_RES_FILETEMPLATE).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact file-template query returns the stored template columns. Its identity
		/// fragment above takes its type code from TagObject.OTC_SYS_RES_FILETEMPLATE.
		/// </summary>
		private static readonly string VIEW_FILETEMPLATE_COMPACT = " SELECT tblFileTemplates.FileTemplateID,tblFileTemplates.TemplateName,tblFileTemplates.FileType,tblFileTemplates.MimeType,tblFileTemplates.ListOrder,tblFileTemplates.ClientAttributeMask,tblFileTemplates.CreatedDate,tblFileTemplates.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblFileTemplates INNER JOIN tblFileTemplates ON (tblFileTemplates.FileTemplateID = v_tblFileTemplates.OID)) ";
		/// <summary>
		/// The full file-template query is the same text as the compact one.
		/// </summary>
		private static readonly string VIEW_FILETEMPLATE_ALL = " SELECT tblFileTemplates.FileTemplateID,tblFileTemplates.TemplateName,tblFileTemplates.FileType,tblFileTemplates.MimeType,tblFileTemplates.ListOrder,tblFileTemplates.ClientAttributeMask,tblFileTemplates.CreatedDate,tblFileTemplates.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblFileTemplates INNER JOIN tblFileTemplates ON (tblFileTemplates.FileTemplateID = v_tblFileTemplates.OID)) ";

		// hard coded template for viewing Stamps criteria
		private static readonly string VIEW_STAMP_ATTRIBUTE_IDENTITY = " tblStamp.StampID AS EntityObjectID,tblStamp.StampLabel AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_STAMP).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact stamp query returns the stored stamp columns, SDID and the masks among them,
		/// with the five name columns NULL.
		/// </summary>
		private static readonly string VIEW_STAMP_COMPACT = " SELECT tblStamp.StampID,tblStamp.StampLabel,tblStamp.IsSystemDefined,tblStamp.EditMask,tblStamp.SDID,tblStamp.OwnerID,tblStamp.OwningGroupID,tblStamp.CreatorID,tblStamp.CreatedDate,tblStamp.ModifiedDate,tblStamp.StampTypeMask,tblStamp.ModifiedByUserID,tblStamp.SecurityLabelID,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblStamp INNER JOIN tblStamp ON (tblStamp.StampID = v_tblStamp.OID)) ";
		/// <summary>
		/// The full stamp query INNER joins the creator and modifier from tblUserAudit, the owner
		/// from tblUsers and the owning group, so a stamp missing any of them is not listed. Only
		/// the security label is LEFT joined and may come back NULL.
		/// </summary>
		private static readonly string VIEW_STAMP_ALL = " SELECT tblStamp.StampID,tblStamp.StampLabel,tblStamp.IsSystemDefined,tblStamp.EditMask,tblStamp.SDID,tblStamp.OwnerID,tblStamp.OwningGroupID,tblStamp.CreatorID,tblStamp.CreatedDate,tblStamp.ModifiedDate,tblStamp.StampTypeMask,tblStamp.ModifiedByUserID,tblStamp.SecurityLabelID,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
			"  FROM (((((((%DERIVED_TABLE_OID) As v_tblStamp " +
			"  INNER JOIN tblStamp ON (tblStamp.StampID = v_tblStamp.OID)) " +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblStamp.CreatorID)" +
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblStamp.OwnerID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblStamp.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblStamp.OwningGroupID)" +
			"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblStamp.SecurityLabelID) ";

		// hard coded template for saved reports
		private static readonly string VIEW_SAVEDREPORT_ATTRIBUTE_IDENTITY = " tblReports.ReportID AS EntityObjectID,tblReports.ReportName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_REPORTS).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact saved-report query includes QueryXML and LayoutXML in every row, so the row
		/// width depends on how large those columns are. The lone " " piece concatenated before
		/// FROM only adds whitespace. The identity fragment above puts '' rather than NULL in
		/// EntityTypeCodeName.
		/// </summary>
		private static readonly string VIEW_SAVEDREPORT_COMPACT = " SELECT tblReports.ReportID,tblReports.ReportName,tblReports.ReportType,tblReports.IsParameterized,tblReports.DisplayPosition,tblReports.CreatorID,tblReports.OwnerID,tblReports.OwningGroupID,tblReports.CreatedDate,tblReports.ModifiedDate,tblReports.ModifiedByUserID,tblReports.IsSystemDefined,tblReports.EntityTypeCode,tblReports.IsDefault,tblReports.QueryXML,tblReports.LayoutXML,tblReports.SecurityLabelID,NULL AS EntityTypeCodeName,NULL AS ReportTypeName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			" "+
			"       FROM ((%DERIVED_TABLE_OID) As v_tblReports INNER JOIN tblReports ON (tblReports.ReportID = v_tblReports.OID)) ";
		/// <summary>
		/// The full saved-report query joins tblStringData twice: once without an alias for the
		/// 'EntityTypeCodeEnum' label, and once as reporttype for 'ReportTypeEnum'. Both are LEFT
		/// joins, so an unknown code leaves its name NULL and keeps the row. Owner, creator,
		/// modifier and owning group are INNER joins and do drop rows. The nine opening parentheses
		/// close the subquery and eight joins.
		/// </summary>
		private static readonly string VIEW_SAVEDREPORT_ALL = " SELECT tblReports.ReportID,tblReports.ReportName,tblReports.ReportType,tblReports.IsParameterized,tblReports.DisplayPosition,tblReports.CreatorID,tblReports.OwnerID,tblReports.OwningGroupID,tblReports.CreatedDate,tblReports.ModifiedDate,tblReports.ModifiedByUserID,tblReports.IsSystemDefined,tblReports.EntityTypeCode,tblReports.IsDefault,tblReports.QueryXML,tblReports.LayoutXML,tblReports.SecurityLabelID,tblStringData.DataLabel AS EntityTypeCodeName,reporttype.DataLabel AS ReportTypeName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
			" "+
			"  FROM (((((((((%DERIVED_TABLE_OID) AS v_tblReports " +
			" "+
			"  INNER JOIN tblReports ON (tblReports.ReportID = v_tblReports.OID)) "+
			" "+
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblReports.OwnerID)" +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblReports.CreatorID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblReports.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblReports.OwningGroupID)" +
			"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblReports.SecurityLabelID) " +
			"  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = tblReports.EntityTypeCode)) " +
			"  LEFT JOIN tblStringData AS reporttype ON (reporttype.EnumTypeName = 'ReportTypeEnum' AND reporttype.DataValue = tblReports.ReportType)) ";

		// hard coded template for saved query
		private static readonly string VIEW_SAVEDQUERY_ATTRIBUTE_IDENTITY = "tblQueries.QueryID AS EntityObjectID,tblQueries.QueryName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_QUERIES).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact saved-query query has the same layout as saved reports without ReportType
		/// and LayoutXML, and it carries QueryXML in every row. Its six name columns are NULL.
		/// </summary>
		private static readonly string VIEW_SAVEDQUERY_COMPACT = " SELECT tblQueries.QueryID,tblQueries.QueryName,tblQueries.IsParameterized,tblQueries.DisplayPosition,tblQueries.CreatorID,tblQueries.OwnerID,tblQueries.OwningGroupID,tblQueries.CreatedDate,tblQueries.ModifiedDate,tblQueries.ModifiedByUserID,tblQueries.IsSystemDefined,tblQueries.EntityTypeCode,tblQueries.IsDefault,tblQueries.QueryXML,tblQueries.SecurityLabelID,NULL AS EntityTypeCodeName,NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblQueries INNER JOIN tblQueries ON (tblQueries.QueryID = v_tblQueries.OID)) ";
		/// <summary>
		/// The full saved-query query uses the report pattern with one tblStringData join. The user
		/// and group joins are INNER and the security label and entity-type label are LEFT. There
		/// are eight opening parentheses: one for the subquery and seven for the seven joins.
		/// </summary>
		private static readonly string VIEW_SAVEDQUERY_ALL = " SELECT tblQueries.QueryID,tblQueries.QueryName,tblQueries.IsParameterized,tblQueries.DisplayPosition,tblQueries.CreatorID,tblQueries.OwnerID,tblQueries.OwningGroupID,tblQueries.CreatedDate,tblQueries.ModifiedDate,tblQueries.ModifiedByUserID,tblQueries.IsSystemDefined,tblQueries.EntityTypeCode,tblQueries.IsDefault,tblQueries.QueryXML,tblQueries.SecurityLabelID,tblStringData.DataLabel AS EntityTypeCodeName,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName " +
			"  FROM ((((((((%DERIVED_TABLE_OID) AS v_tblQueries " +
			"  INNER JOIN tblQueries ON (tblQueries.QueryID = v_tblQueries.OID)) " +
			" "+
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblQueries.OwnerID)" +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblQueries.CreatorID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblQueries.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblQueries.OwningGroupID)" +
			"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblQueries.SecurityLabelID) " +
			"  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = tblQueries.EntityTypeCode)) ";

		// hard coded template for viewing user details
		private static readonly string VIEW_USER_ATTRIBUTE_IDENTITY = " tblUsers.UserID AS EntityObjectID,tblUsers.UserFullName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_USERS).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact user query flattens up to two addresses into one row by LEFT joining
		/// tblAddress twice, once with AddressNumber 1 (Ads1_ columns) and once with 2 (Ads2_
		/// columns). A user with only address 1 gets all-NULL Ads2_ columns, and an address
		/// numbered 3 never appears. Two addresses for one user with the same AddressNumber would
		/// return that user twice. PrimaryGroupIDName and AuthenticationModeName are NULL.
		/// </summary>
		private static readonly string VIEW_USER_COMPACT = " SELECT tblUsers.UserID,tblUsers.Title,tblUsers.FirstName,tblUsers.LastName,tblUsers.PrimaryGroupID,tblUsers.CreatedDate,tblUsers.ModifiedDate,tblUsers.UserName,tblUsers.UserFullName,tblUsers.UserPassword,tblUsers.UserEmailID,tblUsers.PhoneNumber,tblUsers.Fax,tblUsers.MobileNumber,tblUsers.Deactivated,tblUsers.MustChangePassword,tblUsers.CannotChangePassword,tblUsers.PasswordNeverExpires,tblUsers.IsSystemDefined,tblUsers.IsLocked,tblUsers.PasswordLastModified,tblUsers.LogonAttempts,tblUsers.EncryptionType,tblUsers.AccessTypeMask,tblUsers.ExtendedData,tblUsers.UserType,tblUsers.AuthenticationMode,tblUsers.DomainUserSID," +
			"  Ads1.AddressID AS Ads1_ID,Ads1.Line1 AS Ads1_Street1,Ads1.Line2 AS Ads1_Street2,Ads1.Line3 AS Ads1_Street3,Ads1.City AS Ads1_City,Ads1.State AS Ads1_State,Ads1.ZipCode As Ads1_ZipCode,Ads1.Country AS Ads1_Country,Ads2.AddressID AS Ads2_ID,Ads2.Line1 AS Ads2_Street1,Ads2.Line2 AS Ads2_Street2,Ads2.Line3 AS Ads2_Street3,Ads2.City AS Ads2_City,Ads2.State AS Ads2_State,Ads2.ZipCode AS Ads2_ZipeCode,Ads2.Country AS Ads2_Country,NULL AS PrimaryGroupIDName,NULL AS AuthenticationModeName " +
			"  FROM ((((%DERIVED_TABLE_OID) As v_tblUsers " +
			"  INNER JOIN tblUsers ON (tblUsers.UserID = v_tblUsers.OID)) " +
			"  LEFT JOIN tblAddress AS Ads1 ON (tblUsers.UserID = Ads1.UserID AND Ads1.AddressNumber = 1)) " +
			"  LEFT JOIN tblAddress AS Ads2 ON (tblUsers.UserID = Ads2.UserID AND Ads2.AddressNumber = 2))";
		/// <summary>
		/// The full user query runs its INNER joins to the primary group and the
		/// 'UserAuthenticationModeEnum' label before the address LEFT joins. A user whose
		/// PrimaryGroupID has no group, or whose AuthenticationMode has no label, is therefore
		/// missing here even though the compact query lists them. The address columns behave as in
		/// the compact query.
		/// </summary>
		private static readonly string VIEW_USER_ALL = " SELECT tblUsers.UserID,tblUsers.Title,tblUsers.FirstName,tblUsers.LastName,tblUsers.PrimaryGroupID,tblUsers.CreatedDate,tblUsers.ModifiedDate,tblUsers.UserName,tblUsers.UserFullName,tblUsers.UserPassword,tblUsers.UserEmailID,tblUsers.PhoneNumber,tblUsers.Fax,tblUsers.MobileNumber,tblUsers.Deactivated,tblUsers.MustChangePassword,tblUsers.CannotChangePassword,tblUsers.PasswordNeverExpires,tblUsers.IsSystemDefined,tblUsers.IsLocked,tblUsers.PasswordLastModified,tblUsers.LogonAttempts,tblUsers.EncryptionType,tblUsers.AccessTypeMask,tblUsers.ExtendedData,tblUsers.UserType,tblUsers.AuthenticationMode,tblUsers.DomainUserSID," +
			"  Ads1.AddressID AS Ads1_ID,Ads1.Line1 AS Ads1_Street1,Ads1.Line2 AS Ads1_Street2,Ads1.Line3 AS Ads1_Street3,Ads1.City AS Ads1_City,Ads1.State AS Ads1_State,Ads1.ZipCode As Ads1_ZipCode,Ads1.Country AS Ads1_Country,Ads2.AddressID AS Ads2_ID,Ads2.Line1 AS Ads2_Street1,Ads2.Line2 AS Ads2_Street2,Ads2.Line3 AS Ads2_Street3,Ads2.City AS Ads2_City,Ads2.State AS Ads2_State,Ads2.ZipCode AS Ads2_ZipeCode,Ads2.Country AS Ads2_Country,tblGroups.GroupName AS PrimaryGroupIDName,uam.DataLabel AS AuthenticationModeName" +
			"  FROM ((((((%DERIVED_TABLE_OID) As v_tblUsers " +
			"  INNER JOIN tblUsers ON (tblUsers.UserID = v_tblUsers.OID)) " +
			"  INNER JOIN tblGroups ON tblUsers.PrimaryGroupID = tblGroups.GroupID) " +
			"  INNER JOIN tblStringData AS uam ON (uam.EnumTypeName = 'UserAuthenticationModeEnum' AND uam.DataValue = tblUsers.AuthenticationMode)) LEFT JOIN tblAddress AS Ads1 ON (tblUsers.UserID = Ads1.UserID AND Ads1.AddressNumber = 1)) " +
			"  LEFT JOIN tblAddress AS Ads2 ON (tblUsers.UserID = Ads2.UserID AND Ads2.AddressNumber = 2))";

		// hard coded template for viewing group details
		private static readonly string VIEW_GROUP_ATTRIBUTE_IDENTITY = " tblGroups.GroupID AS EntityObjectID,tblGroups.GroupName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_GROUPS).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact group query returns the stored group columns, including GroupParentID, with
		/// GroupParentIDName as NULL.
		/// </summary>
		private static readonly string VIEW_GROUP_COMPACT = " SELECT tblGroups.GroupID,tblGroups.GroupName,tblGroups.GroupDescription,tblGroups.Deactivated,tblGroups.IsSystemDefined,tblGroups.IsHidden,tblGroups.CreatedDate,tblGroups.ModifiedDate,tblGroups.GroupParentID,NULL AS GroupParentIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblGroups INNER JOIN tblGroups ON (tblGroups.GroupID = v_tblGroups.OID)) ";
		/// <summary>
		/// The full group query LEFT joins tblGroups to itself as ParentGroup. A top-level group,
		/// or one whose GroupParentID matches no group, keeps its row with a NULL
		/// GroupParentIDName.
		/// </summary>
		private static readonly string VIEW_GROUP_ALL = " SELECT tblGroups.GroupID,tblGroups.GroupName,tblGroups.GroupDescription,tblGroups.Deactivated,tblGroups.IsSystemDefined,tblGroups.IsHidden,tblGroups.CreatedDate,tblGroups.ModifiedDate,tblGroups.GroupParentID,ParentGroup.GroupName AS GroupParentIDName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblGroups INNER JOIN tblGroups ON (tblGroups.GroupID = v_tblGroups.OID)) " +
			"  LEFT JOIN tblGroups AS ParentGroup ON tblGroups.GroupParentID = ParentGroup.GroupID) ";

		// hard coded template for viewing special groups
		private static readonly string VIEW_SP_GROUP_ATTRIBUTE_IDENTITY = " tblSpecialGroups.SpecialGroupID AS EntityObjectID,tblSpecialGroups.SpecialGroupName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_SPECIALGROUP).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact special-group query returns five tblSpecialGroups columns, with Description
		/// bracketed, and has no lookup columns.
		/// </summary>
		private static readonly string VIEW_SP_GROUP_COMPACT = " SELECT tblSpecialGroups.SpecialGroupID,tblSpecialGroups.SpecialGroupName,tblSpecialGroups.[Description],tblSpecialGroups.CreatedDate,tblSpecialGroups.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblSpecialGroups INNER JOIN tblSpecialGroups ON (tblSpecialGroups.SpecialGroupID = v_tblSpecialGroups.OID)) ";
		/// <summary>
		/// The full special-group query is the same text as the compact one.
		/// </summary>
		private static readonly string VIEW_SP_GROUP_ALL = " SELECT tblSpecialGroups.SpecialGroupID,tblSpecialGroups.SpecialGroupName,tblSpecialGroups.[Description],tblSpecialGroups.CreatedDate,tblSpecialGroups.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblSpecialGroups INNER JOIN tblSpecialGroups ON (tblSpecialGroups.SpecialGroupID = v_tblSpecialGroups.OID)) ";

		// hard coded template for viewing role details
		private static readonly string VIEW_ROLE_ATTRIBUTE_IDENTITY = " tblRoles.RoleID AS EntityObjectID,tblRoles.RoleName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_ROLES).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact role query returns the stored role columns. Roles have no lookup columns.
		/// </summary>
		private static readonly string VIEW_ROLE_COMPACT = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.RoleDescription,tblRoles.IsSystemDefined,tblRoles.CreatedDate,tblRoles.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblRoles INNER JOIN tblRoles ON (tblRoles.RoleID = v_tblRoles.OID)) ";
		/// <summary>
		/// The full role query is the same text as the compact one.
		/// </summary>
		private static readonly string VIEW_ROLE_ALL = " SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.RoleDescription,tblRoles.IsSystemDefined,tblRoles.CreatedDate,tblRoles.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblRoles INNER JOIN tblRoles ON (tblRoles.RoleID = v_tblRoles.OID)) ";

		// hard coded template for viewing String Data criteria
		private static readonly string VIEW_STRINGDATA_ATTRIBUTE_IDENTITY = " tblStringData.StringDataID AS EntityObjectID,tblStringData.EnumTypeName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_SYSTEMCODES).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact string-data query lists rows of tblStringData itself. This is the table the
		/// full queries join on EnumTypeName and DataValue to turn codes into DataLabel text. The
		/// Deleted column is returned but not used to filter rows here.
		/// </summary>
		private static readonly string VIEW_STRINGDATA_COMPACT = " SELECT tblStringData.StringDataID,tblStringData.EnumTypeName,tblStringData.DataValue,tblStringData.DataLabel,tblStringData.CreatedDate,tblStringData.ModifiedDate,tblStringData.Deleted " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblStringData INNER JOIN tblStringData ON (tblStringData.StringDataID = v_tblStringData.OID)) ";
		/// <summary>
		/// The full string-data query is the same text as the compact one. No label join elsewhere
		/// in the class tests Deleted, so a label row stays visible to those joins whatever its
		/// Deleted value.
		/// </summary>
		private static readonly string VIEW_STRINGDATA_ALL = " SELECT tblStringData.StringDataID,tblStringData.EnumTypeName,tblStringData.DataValue,tblStringData.DataLabel,tblStringData.CreatedDate,tblStringData.ModifiedDate,tblStringData.Deleted " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblStringData INNER JOIN tblStringData ON (tblStringData.StringDataID = v_tblStringData.OID)) ";

		// hard coded template for viewing security label details
		private static readonly string VIEW_SECURITYLABEL_ATTRIBUTE_IDENTITY = " tblSecurityLabel.SecurityLabelID AS EntityObjectID,tblSecurityLabel.Name AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_SECURITYLABEL).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact security-label query returns the stored label columns, with Description
		/// bracketed, and has no lookups.
		/// </summary>
		private static readonly string VIEW_SECURITYLABEL_COMPACT = " SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name,tblSecurityLabel.[Description],tblSecurityLabel.LabelTypeMask,tblSecurityLabel.Deactivated,tblSecurityLabel.IsSystemDefined,tblSecurityLabel.CreatedDate,tblSecurityLabel.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblSecurityLabel INNER JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = v_tblSecurityLabel.OID)) ";
		/// <summary>
		/// The full security-label query is the same text as the compact one.
		/// </summary>
		private static readonly string VIEW_SECURITYLABEL_ALL = " SELECT tblSecurityLabel.SecurityLabelID,tblSecurityLabel.Name,tblSecurityLabel.[Description],tblSecurityLabel.LabelTypeMask,tblSecurityLabel.Deactivated,tblSecurityLabel.IsSystemDefined,tblSecurityLabel.CreatedDate,tblSecurityLabel.ModifiedDate " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblSecurityLabel INNER JOIN tblSecurityLabel ON (tblSecurityLabel.SecurityLabelID = v_tblSecurityLabel.OID)) ";

		// hard coded template for viewing policy details
		private static readonly string VIEW_POLICY_ATTRIBUTE_IDENTITY = " tblPolicy.PolicyID AS EntityObjectID,tblPolicy.PolicyText AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_POLICY).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact policy query brackets MinValue and MaxValue and sets PoliCatIDName and
		/// PolicyTypeName to NULL at the positions the full query fills.
		/// </summary>
		private static readonly string VIEW_POLICY_COMPACT = " SELECT tblPolicy.PolicyID,tblPolicy.PolicyText,tblPolicy.PolicyDescription,tblPolicy.PoliCatID,NULL AS PoliCatIDName,tblPolicy.PolicyType,NULL AS PolicyTypeName,tblPolicy.PolicyDefaultValue,tblPolicy.PolicyValue,tblPolicy.[MinValue],tblPolicy.[MaxValue],tblPolicy.CreatedDate,tblPolicy.ModifiedDate" +
			"        FROM ((%DERIVED_TABLE_OID) AS v_tblPolicy INNER JOIN tblPolicy ON (tblPolicy.PolicyID = v_tblPolicy.OID)) ";
		/// <summary>
		/// The full policy query takes PoliCatIDName from tblPoliCat.PolicyName and PolicyTypeName
		/// from the 'FieldTypeEnum' label. Both joins are INNER, so a policy whose category or type
		/// has no match is left out.
		/// </summary>
		private static readonly string VIEW_POLICY_ALL = " SELECT tblPolicy.PolicyID,tblPolicy.PolicyText,tblPolicy.PolicyDescription,tblPolicy.PoliCatID,tblPoliCat.PolicyName AS PoliCatIDName,tblPolicy.PolicyType,pvt.DataLabel AS PolicyTypeName,tblPolicy.PolicyDefaultValue,tblPolicy.PolicyValue,tblPolicy.[MinValue],tblPolicy.[MaxValue],tblPolicy.CreatedDate,tblPolicy.ModifiedDate" +
			"        FROM ((((%DERIVED_TABLE_OID) As v_tblPolicy " +
			"  INNER JOIN tblPolicy ON (tblPolicy.PolicyID = v_tblPolicy.OID)) " +
			"  INNER JOIN tblPoliCat ON tblPoliCat.PoliCatID = tblPolicy.PoliCatID) INNER JOIN tblStringData AS pvt ON (pvt.EnumTypeName = 'FieldTypeEnum' AND pvt.DataValue = tblPolicy.PolicyType))";

		// hard coded template for viewing role privilege link details
		private static readonly string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_IDENTITY = " tblRolePrivilegeLink.RolePrivilegeLinkID AS EntityObjectID,tblRolePrivilegeLink.RolePrivilegeLinkID AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_ROLEPRIVILEGELINK).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact role-privilege link query returns the stored link columns with RoleIDName
		/// and PrivilegeLevelName as NULL.
		/// </summary>
		private static readonly string VIEW_ROLEPRIVILEGELINK_COMPACT = " SELECT tblRolePrivilegeLink.RolePrivilegeLinkID,tblRolePrivilegeLink.PrivilegeID,tblRolePrivilegeLink.RoleID,tblRolePrivilegeLink.PrivilegeLevel,tblRolePrivilegeLink.CreatedDate,tblRolePrivilegeLink.ModifiedDate,NULL AS RoleIDName,NULL AS PrivilegeLevelName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblRolePrivilegeLink INNER JOIN tblRolePrivilegeLink ON (tblRolePrivilegeLink.RolePrivilegeLinkID = v_tblRolePrivilegeLink.OID)) ";
		/// <summary>
		/// In the full role-privilege link query, PrivilegeLevelName is not derived from the
		/// PrivilegeLevel column. It is the Name of the tblPrivilegeGroup reached in two steps:
		/// link to tblPrivileges by PrivilegeID, then to the group by PrivilegeGroupID. All three
		/// joins are INNER, so a link is dropped when its role, its privilege or that privilege's
		/// group is missing.
		/// </summary>
		private static readonly string VIEW_ROLEPRIVILEGELINK_ALL = " SELECT tblRolePrivilegeLink.RolePrivilegeLinkID,tblRolePrivilegeLink.PrivilegeID,tblRolePrivilegeLink.RoleID,tblRolePrivilegeLink.PrivilegeLevel,tblRolePrivilegeLink.CreatedDate,tblRolePrivilegeLink.ModifiedDate,tblRoles.RoleName AS RoleIDName,tblPrivilegeGroup.Name AS PrivilegeLevelName" +
			"  FROM (((((%DERIVED_TABLE_OID) As v_tblRolePrivilegeLink " +
			"  INNER JOIN tblRolePrivilegeLink ON (tblRolePrivilegeLink.RolePrivilegeLinkID = v_tblRolePrivilegeLink.OID)) " +
			"  INNER JOIN tblRoles ON tblRoles.RoleID = tblRolePrivilegeLink.RoleID) INNER JOIN tblPrivileges ON tblPrivileges.PrivilegeID = tblRolePrivilegeLink.PrivilegeID) INNER JOIN tblPrivilegeGroup ON tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID)";

		// hard coded template for viewing client cache criteria
		private static readonly string VIEW_CLIENTCACHE_ATTRIBUTE_IDENTITY = " tblClientCache.CacheItemID AS EntityObjectID,tblClientCache.CacheItemID AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_CLIENTCACHE).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact client-cache query returns the stored key and value columns for each cache
		/// item, with no lookups.
		/// </summary>
		private static readonly string VIEW_CLIENTCACHE_COMPACT = " SELECT tblClientCache.CacheItemID,tblClientCache.ItemType,tblClientCache.ItemID,tblClientCache.ItemKey,tblClientCache.ItemValue,tblClientCache.CreatedDate,tblClientCache.ModifiedDate" +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblClientCache INNER JOIN tblClientCache ON (tblClientCache.CacheItemID = v_tblClientCache.OID)) ";
		/// <summary>
		/// The full client-cache query is the same text as the compact one.
		/// </summary>
		private static readonly string VIEW_CLIENTCACHE_ALL = " SELECT tblClientCache.CacheItemID,tblClientCache.ItemType,tblClientCache.ItemID,tblClientCache.ItemKey,tblClientCache.ItemValue,tblClientCache.CreatedDate,tblClientCache.ModifiedDate" +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblClientCache INNER JOIN tblClientCache ON (tblClientCache.CacheItemID = v_tblClientCache.OID)) ";

		// hard coded template for viewing Reminders and Notifications criteria
		private static readonly string VIEW_REMINDER_ATTRIBUTE_IDENTITY = " tblReminder.ReminderID AS EntityObjectID,tblReminder.ReminderID AS EntityObjectIDName," + ((int)(ICEnumerations.ENTITY_TYPE_CODES.ETC_REMINDER)).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact reminder query returns the stored reminder columns, with the column
		/// IsAcknowledeged spelled as it stands, and sets UserIDName to NULL.
		/// </summary>
		private static readonly string VIEW_REMINDER_COMPACT = " SELECT tblReminder.ReminderID,tblReminder.UserID,tblReminder.Note,tblReminder.ReminderDate,tblReminder.TemplateIDMask,tblReminder.DisplayMask,tblReminder.IsAcknowledeged,tblReminder.CreatedDate,tblReminder.ModifiedDate,NULL as UserIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblReminder INNER JOIN tblReminder ON (tblReminder.ReminderID = v_tblReminder.OID)) ";
		/// <summary>
		/// The full reminder query fills UserIDName through an INNER join on tblUsers, so a
		/// reminder whose UserID has no user row is not returned.
		/// </summary>
		private static readonly string VIEW_REMINDER_ALL = " SELECT tblReminder.ReminderID,tblReminder.UserID,tblReminder.Note,tblReminder.ReminderDate,tblReminder.TemplateIDMask,tblReminder.DisplayMask,tblReminder.IsAcknowledeged,tblReminder.CreatedDate,tblReminder.ModifiedDate,tblUsers.UserFullName as UserIDName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblReminder " +
			"  INNER JOIN tblReminder ON (tblReminder.ReminderID = v_tblReminder.OID)) " +
			"  INNER JOIN tblUsers ON (tblReminder.UserID = tblUsers.UserID)) ";

		//hard coded template for viewing entityreminderlink
		private static readonly string	VIEW_ENTITYREMINDER_ATTRIBUTE_IDENTITY = " tblEntityReminderLink.EntityReminderLinkID AS EntityObjectID,tblEntityReminderLink.EntityReminderLinkID AS EntityObjectIDName," + ((int)(ICEnumerations.ENTITY_TYPE_CODES.ETC_ENTITYREMINDER)).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact entity-reminder link query filters on EntityReminderLinkID but does not
		/// return that column. It returns ReminderID twice, once as itself and once as
		/// ReminderIDName, and sets UserIDName to NULL.
		/// </summary>
		private static readonly string	VIEW_ENTITYREMINDER_COMPACT = " SELECT tblEntityReminderLink.ReminderID,tblEntityReminderLink.UserID,tblEntityReminderLink.ReminderID AS ReminderIDName,tblEntityReminderLink.Note,tblEntityReminderLink.ReminderDate,tblEntityReminderLink.TemplateIDMask,tblEntityReminderLink.DisplayMask,tblEntityReminderLink.IsAcknowledeged,tblEntityReminderLink.CreatedDate,tblEntityReminderLink.ModifiedDate,NULL AS UserIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblEntityReminderLink INNER JOIN tblEntityReminderLink ON (tblEntityReminderLink.EntityReminderLinkID = v_tblEntityReminderLink.OID)) ";
		/// <summary>
		/// The full entity-reminder link query fills UserIDName from tblUsers with an INNER join,
		/// so a link whose UserID matches no user is omitted.
		/// </summary>
		private static readonly string	VIEW_ENTITYREMINDER_ALL = " SELECT tblEntityReminderLink.ReminderID,tblEntityReminderLink.UserID,tblEntityReminderLink.ReminderID AS ReminderIDName,tblEntityReminderLink.Note,tblEntityReminderLink.ReminderDate,tblEntityReminderLink.TemplateIDMask,tblEntityReminderLink.DisplayMask,tblEntityReminderLink.IsAcknowledeged,tblEntityReminderLink.CreatedDate,tblEntityReminderLink.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblEntityReminderLink INNER JOIN tblEntityReminderLink ON (tblEntityReminderLink.EntityReminderLinkID = v_tblEntityReminderLink.OID)) " +
			"  INNER JOIN tblUsers ON (tblEntityReminderLink.UserID = tblUsers.UserID)) ";

		// hard coded template for viewing db list criteria
		private static readonly string VIEW_DBLIST_ATTRIBUTE_IDENTITY = " tblDBList.DBListID AS EntityObjectID,tblDBList.DBName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_DBLIST).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact DB-list query returns the stored connection settings for each listed
		/// database (user name, password column, location, type, port, authentication mode)
		/// together with ownership and sync columns. The five name columns are NULL.
		/// </summary>
		private static readonly string VIEW_DBLIST_COMPACT = " SELECT tblDBList.DBListID,tblDBList.DisplayName,tblDBList.DBName,tblDBList.OnHold,tblDBList.DBUserName,tblDBList.DBPassword,tblDBList.DBLocation,tblDBList.DBType,tblDBList.ConnectionType,tblDBList.DBServerPort,tblDBList.PromptForPassword,tblDBList.AuthenticationMode,tblDBList.[Description],tblDBList.DBAttributeMask,tblDBList.IsAssociated,tblDBList.DBVersion,tblDBList.DBGuid,tblDBList.CreatorID,tblDBList.ModifiedByUserID,tblDBList.OwnerID,tblDBList.OwningGroupID,tblDBList.SecurityLabelID,tblDBList.SynchronizeWithMasterDB,tblDBList.LastSynchronizedOn,tblDBList.CreatedDate,tblDBList.ModifiedDate,NULL AS CreatorIDName,NULL AS ModifiedByUserIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS SecurityLabelIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblDBList INNER JOIN tblDBList ON (tblDBList.DBListID = v_tblDBList.OID)) ";
		/// <summary>
		/// The full DB-list query reads the creator and the modifier (alias Editor) from
		/// tblUserAudit, the owner from tblUsers and the group from tblGroups, all as INNER joins.
		/// Only the security label is a LEFT join.
		/// </summary>
		private static readonly string VIEW_DBLIST_ALL = " SELECT tblDBList.DBListID,tblDBList.DisplayName,tblDBList.DBName,tblDBList.OnHold,tblDBList.DBUserName,tblDBList.DBPassword,tblDBList.DBLocation,tblDBList.DBType,tblDBList.ConnectionType,tblDBList.DBServerPort,tblDBList.PromptForPassword,tblDBList.AuthenticationMode,tblDBList.[Description],tblDBList.DBAttributeMask,tblDBList.IsAssociated,tblDBList.DBVersion,tblDBList.DBGuid,tblDBList.CreatorID,tblDBList.ModifiedByUserID,tblDBList.OwnerID,tblDBList.OwningGroupID,tblDBList.SecurityLabelID,tblDBList.SynchronizeWithMasterDB,tblDBList.LastSynchronizedOn,tblDBList.CreatedDate,tblDBList.ModifiedDate,Creator.UserFullName AS CreatorIDName,Editor.UserFullName AS ModifiedByUserIDName,Owner.UserFullName AS OwnerIDName,OwningGroup.GroupName AS OwningGroupIDName,tblSecurityLabel.Name AS SecurityLabelIDName " +
			"  FROM (((((((%DERIVED_TABLE_OID) As v_tblDBList " +
			"  INNER JOIN tblDBList ON (tblDBList.DBListID = v_tblDBList.OID)) " +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblDBList.CreatorID)" +
			"  INNER JOIN tblUserAudit AS Editor ON Editor.AuditID = tblDBList.ModifiedByUserID)" +
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblDBList.OwnerID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblDBList.OwningGroupID)" +
			"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblDBList.SecurityLabelID) ";

		/// <summary>
		/// This is a column-list fragment with no SELECT or FROM of its own. Its six aliases are
		/// the same as those of every other identity fragment here, and its type code is the
		/// integer value of ETC_SECURE_ENTITY.
		/// </summary>
		private static readonly string VIEW_SECUREENTITY_ATTRIBUTE_IDENTITY = " tblSecureEntity.SecureEntityID AS EntityObjectID,tblSecureEntity.EntityTypeCodeName AS EntityObjectIDName," + ((int)ICEnumerations.ENTITY_TYPE_CODES.ETC_SECURE_ENTITY).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact secure-entity query returns the stored columns, including the stored
		/// EntityTypeCodeName, and sets DBName to NULL.
		/// </summary>
		private static readonly string VIEW_SECUREENTITY_COMPACT = " SELECT tblSecureEntity.SecureEntityID,tblSecureEntity.EntityTypeCode,tblSecureEntity.EntityTypeCodeName,tblSecureEntity.DBGUID,tblSecureEntity.IsSystemDefined,tblSecureEntity.CreatedDate,tblSecureEntity.ModifiedDate,NULL AS DBName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblSecureEntity INNER JOIN tblSecureEntity ON (tblSecureEntity.SecureEntityID = v_tblSecureEntity.OID)) ";
		/// <summary>
		/// The full secure-entity query takes DBName from the DisplayName of the tblDBList row with
		/// the same DBGUID. It is a LEFT join, so a secure entity with no matching database keeps
		/// its row with a NULL DBName.
		/// </summary>
		private static readonly string VIEW_SECUREENTITY_ALL = " SELECT tblSecureEntity.SecureEntityID,tblSecureEntity.EntityTypeCode,tblSecureEntity.EntityTypeCodeName,tblSecureEntity.DBGUID,tblSecureEntity.IsSystemDefined,tblSecureEntity.CreatedDate,tblSecureEntity.ModifiedDate,tblDBList.DisplayName AS DBName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblSecureEntity " +
			"  INNER JOIN tblSecureEntity ON (tblSecureEntity.SecureEntityID = v_tblSecureEntity.OID)) " +
			"  LEFT JOIN tblDBList ON tblSecureEntity.DBGUID = tblDBList.DBGUID) ";

		// Hard coded JOIN CLAUSE Template to view Registry Items
		private static readonly string VIEW_REGISTRY_ATTRIBUTE_IDENTITY = " tblRegistry.RegistryItemID AS EntityObjectID,tblRegistry.RegistryKey AS EntityObjectIDName," + ((int)(EntityTypeCodeEnum.idmsRegistry)).ToString() + " AS EntityTypeCode,NULL AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";

		/// <summary>
		/// The compact registry query returns each registry key and value with its UserID, and sets
		/// UserIDName to NULL.
		/// </summary>
		private static readonly string VIEW_REGISTRY_COMPACT = " SELECT tblRegistry.RegistryItemID,tblRegistry.RegistryKey,tblRegistry.UserID,tblRegistry.RegistryValue,tblRegistry.CreatedDate,tblRegistry.ModifiedDate,NULL AS UserIDName " +
			"  FROM ((%DERIVED_TABLE_OID) As v_tblRegistry INNER JOIN tblRegistry ON (tblRegistry.RegistryItemID = v_tblRegistry.OID)) ";

		/// <summary>
		/// The full registry query LEFT joins tblUsers. A registry item whose UserID matches no
		/// user, NULL included, is still listed with a NULL UserIDName.
		/// </summary>
		private static readonly string	VIEW_REGISTRY_ALL = " SELECT tblRegistry.RegistryItemID,tblRegistry.RegistryKey,tblRegistry.UserID,tblRegistry.RegistryValue,tblRegistry.CreatedDate,tblRegistry.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblRegistry " +
			"  INNER JOIN tblRegistry ON (tblRegistry.RegistryItemID = v_tblRegistry.OID)) " +
			"  LEFT JOIN tblUsers ON tblRegistry.UserID = tblUsers.UserID) ";

		// Hard coded JOIN CLAUSE Template to view Entity Link Items
		private static readonly string VIEW_ENTITYLINK_ATTRIBUTE_IDENTITY = " tblEntityLink.EntityLinkID AS EntityObjectID,tblEntityLink.LinkName AS EntityObjectIDName," + ((int)(ICEnumerations.ENTITY_TYPE_CODES.ETC_ENTITYLINK)).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact entity-link query returns both ends of each link, LinkTo and LinkFrom, each
		/// with type code, object ID, object name, base type code and major and minor versions.
		/// Both type-code names are NULL. The trailing "" adds nothing.
		/// </summary>
		private static readonly string	VIEW_ENTITYLINK_COMPACT = " SELECT tblEntityLink.EntityLinkID,tblEntityLink.LinkName,tblEntityLink.LinkToEntityTypeCode,tblEntityLink.LinkToEntityObjectID,tblEntityLink.LinkToEntityObjectIDName,tblEntityLink.LinkToBaseETC,tblEntityLink.LinkToMajorVersion,tblEntityLink.LinkToMinorVersion,tblEntityLink.ListOrder,tblEntityLink.LinkFromEntityTypeCode,tblEntityLink.LinkFromEntityObjectID,tblEntityLink.LinkFromEntityObjectIDName,tblEntityLink.LinkFromBaseETC,tblEntityLink.LinkFromMajorVersion,tblEntityLink.LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate,NULL AS LinkToEntityTypeCodeName,NULL AS LinkFromEntityTypeCodeName" +
			"        FROM ((%DERIVED_TABLE_OID) As v_tblEntityLink INNER JOIN tblEntityLink ON (tblEntityLink.EntityLinkID = v_tblEntityLink.OID)) " +
			"";
		/// <summary>
		/// The full entity-link query joins tblStringData twice, as ltetc and lfetc, to label the
		/// two ends' type codes. Both joins are INNER, so a link is dropped when either end's type
		/// code has no 'EntityTypeCodeEnum' row.
		/// </summary>
		private static readonly string VIEW_ENTITYLINK_ALL = " SELECT tblEntityLink.EntityLinkID,tblEntityLink.LinkName,tblEntityLink.LinkToEntityTypeCode,tblEntityLink.LinkToEntityObjectID,tblEntityLink.LinkToEntityObjectIDName,tblEntityLink.LinkToBaseETC,tblEntityLink.LinkToMajorVersion,tblEntityLink.LinkToMinorVersion,tblEntityLink.ListOrder,tblEntityLink.LinkFromEntityTypeCode,tblEntityLink.LinkFromEntityObjectID,tblEntityLink.LinkFromEntityObjectIDName,tblEntityLink.LinkFromBaseETC,tblEntityLink.LinkFromMajorVersion,tblEntityLink.LinkFromMinorVersion,tblEntityLink.CreatedDate,tblEntityLink.ModifiedDate,ltetc.DataLabel AS LinkToEntityTypeCodeName,lfetc.DataLabel AS LinkFromEntityTypeCodeName" +
			"  FROM ((((%DERIVED_TABLE_OID) As v_tblEntityLink " +
			"  INNER JOIN tblEntityLink ON (tblEntityLink.EntityLinkID = v_tblEntityLink.OID)) " +
			"  INNER JOIN tblStringData AS ltetc ON (ltetc.EnumTypeName = 'EntityTypeCodeEnum' AND ltetc.DataValue = tblEntityLink.LinkToEntityTypeCode)) " +
			"  INNER JOIN tblStringData AS lfetc ON (lfetc.EnumTypeName = 'EntityTypeCodeEnum' AND lfetc.DataValue = tblEntityLink.LinkFromEntityTypeCode)) " +
			"";

		// View templates for Retention labels
		private static readonly string VIEW_RETENTIONLABEL_ATTRIBUTE_IDENTITY = " tblRetentionLabel.RetentionLabelID AS EntityObjectID,tblRetentionLabel.DisplayName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_RETENTIONLABEL).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact retention-label query is laid out differently from most others. Its sixteen
		/// NULL name columns come first, followed by the label columns, then the schedule,
		/// callout-subscription and job-metadata columns under their prefixed aliases. Schedule and
		/// subscription are LEFT joins and come back NULL when absent. tblJobMetadata is INNER
		/// joined, so a label whose JobMetadataID matches no row is missing even from this compact
		/// list. CalloutSubscriptionID and ScheduleID sit at different positions here than in the
		/// full query, so the two queries match by column name only.
		/// </summary>
		private static readonly string VIEW_RETENTIONLABEL_COMPACT = " SELECT NULL AS SecurityLabelIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS TriggerTypeName, NULL AS LabelScopeName, NULL AS LabelExpiryTypeName,NULL AS ModifiedByUserIDName,NULL AS RetentionIntervalTypeName,NULL AS ArchiveIntervalTypeName,NULL AS DeleteIntervalTypeName,  NULL AS ScheduleTypeName,NULL AS RepetationIntervalTypeName,NULL AS EntityTypeName,NULL AS CalloutEventName,NULL AS AssemblyTypeName,tblRetentionLabel.RetentionLabelID,tblRetentionLabel.DisplayName,tblRetentionLabel.Description,tblRetentionLabel.DBGuid,  tblRetentionLabel.IsSystemDefined,tblRetentionLabel.SecurityLabelID,tblRetentionLabel.CreatorID,tblRetentionLabel.OwnerID,tblRetentionLabel.CreatedDate,tblRetentionLabel.OwningGroupID,tblRetentionLabel.ModifiedDate, tblRetentionLabel.TriggerType,tblRetentionLabel.LabelScope,tblRetentionLabel.LabelExpiryType,tblRetentionLabel.LabelActivationDate, tblRetentionLabel.LabelExpiryDate, tblRetentionLabel.ActivationLimit, tblRetentionLabel.ActivationCount, tblRetentionLabel.IsPublished, tblRetentionLabel.PublishedDate, tblRetentionLabel.EntityTypeCode, tblRetentionLabel.EntityTypeCodeName, tblRetentionLabel.MarkForDeletion, tblRetentionLabel.JobMetadataID,  tblRetentionLabel.CalloutSubscriptionID, tblRetentionLabel.ScheduleID, tblRetentionLabel.ModifiedByUserID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType,  tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML,  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM (((((%DERIVED_TABLE_OID) AS v_tblRetentionLabel INNER JOIN tblRetentionLabel ON (tblRetentionLabel.RetentionLabelID = v_tblRetentionLabel.OID))" +
			" LEFT JOIN tblSchedule ON tblRetentionLabel.ScheduleID = tblSchedule.ScheduleID) LEFT JOIN tblCalloutSubscription ON tblRetentionLabel.CalloutSubscriptionID = tblCalloutSubscription.CalloutSubscriptionID) INNER JOIN tblJobMetadata ON tblRetentionLabel.JobMetadataID = tblJobMetadata.JobMetadataID) ";
		/// <summary>
		/// The full retention-label query labels TriggerType, LabelScope, LabelExpiryType and the
		/// three label interval types through INNER joins, using IntervalTypeEnum three times under
		/// rit, ait and dit. The stn, it and atn lookups key on columns of the LEFT-joined
		/// tblSchedule and tblCalloutSubscription. They are LEFT joins because an INNER join would
		/// drop every label that has no schedule or subscription. EntityTypeName and
		/// CalloutEventName stay NULL even here. The nineteen opening parentheses close the
		/// subquery and eighteen joins.
		/// </summary>
		private static readonly string VIEW_RETENTIONLABEL_ALL = " SELECT tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,OwningGroup.GroupName AS OwningGroupIDName,ttn.DataLabel AS TriggerTypeName, lsn.DataLabel AS LabelScopeName, letn.DataLabel AS LabelExpiryTypeName, ModifiedBy.UserFullName AS ModifiedByUserIDName,rit.DataLabel AS RetentionIntervalTypeName,ait.DataLabel AS ArchiveIntervalTypeName,dit.DataLabel AS DeleteIntervalTypeName,  stn.DataLabel AS ScheduleTypeName,it.DataLabel AS RepetationIntervalTypeName,NULL AS EntityTypeName,NULL AS CalloutEventName,atn.DataLabel AS AssemblyTypeName" +
			"  ,tblRetentionLabel.RetentionLabelID,tblRetentionLabel.DisplayName,tblRetentionLabel.Description,tblRetentionLabel.DBGuid,  tblRetentionLabel.IsSystemDefined,tblRetentionLabel.SecurityLabelID,tblRetentionLabel.CreatorID,tblRetentionLabel.OwnerID,tblRetentionLabel.CreatedDate,tblRetentionLabel.OwningGroupID,tblRetentionLabel.ModifiedDate, tblRetentionLabel.TriggerType,tblRetentionLabel.LabelScope,tblRetentionLabel.LabelExpiryType,tblRetentionLabel.LabelActivationDate, tblRetentionLabel.LabelExpiryDate, tblRetentionLabel.ActivationLimit, tblRetentionLabel.ActivationCount, tblRetentionLabel.IsPublished, tblRetentionLabel.PublishedDate, tblRetentionLabel.EntityTypeCode, tblRetentionLabel.EntityTypeCodeName, tblRetentionLabel.MarkForDeletion, tblRetentionLabel.JobMetadataID,tblRetentionLabel.ModifiedByUserID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType,  tblRetentionLabel.CalloutSubscriptionID,tblRetentionLabel.ScheduleID, tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML,  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM (((((((((((((((((((%DERIVED_TABLE_OID) AS v_tblRetentionLabel INNER JOIN tblRetentionLabel ON (tblRetentionLabel.RetentionLabelID = v_tblRetentionLabel.OID)) LEFT JOIN tblSchedule ON tblRetentionLabel.ScheduleID = tblSchedule.ScheduleID) LEFT JOIN tblCalloutSubscription ON tblRetentionLabel.CalloutSubscriptionID = tblCalloutSubscription.CalloutSubscriptionID) INNER JOIN tblJobMetadata ON tblRetentionLabel.JobMetadataID = tblJobMetadata.JobMetadataID)  " +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblRetentionLabel.CreatorID)" +
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblRetentionLabel.OwnerID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblRetentionLabel.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblRetentionLabel.OwningGroupID)" +
			"  INNER JOIN tblStringData AS ttn ON (ttn.EnumTypeName = 'TriggerTypeEnum' AND ttn.DataValue = tblRetentionLabel.TriggerType))" +
			"  INNER JOIN tblStringData AS lsn ON (lsn.EnumTypeName = 'LabelScopeEnum' AND lsn.DataValue = tblRetentionLabel.LabelScope))" +
			"  INNER JOIN tblStringData AS letn ON (letn.EnumTypeName = 'ExpiryTypeEnum' AND letn.DataValue = tblRetentionLabel.LabelExpiryType))" +
			"  INNER JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = tblRetentionLabel.RetentionIntervalType))" +
			"  INNER JOIN tblStringData AS ait ON (ait.EnumTypeName = 'IntervalTypeEnum' AND ait.DataValue = tblRetentionLabel.ArchiveIntervalType))" +
			"  INNER JOIN tblStringData AS dit ON (dit.EnumTypeName = 'IntervalTypeEnum' AND dit.DataValue = tblRetentionLabel.DeleteIntervalType)) " +
			"  LEFT JOIN tblSecurityLabel  ON (tblSecurityLabel.SecurityLabelID = tblRetentionLabel.SecurityLabelID))" +
			"  LEFT JOIN tblStringData AS stn ON (stn.EnumTypeName = 'ScheduleTypeEnum' AND stn.DataValue = tblSchedule.ScheduleType))" +
			"  LEFT JOIN tblStringData AS it ON (it.EnumTypeName = 'IntervalTypeEnum' AND it.DataValue = tblSchedule.RepetationIntervalType))" +
			"  LEFT JOIN tblStringData AS atn ON (atn.EnumTypeName = 'AssemblyTypeEnum' AND atn.DataValue = tblCalloutSubscription.AssemblyType)) ";

		// View templates for Callout subscription
		private static readonly string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_IDENTITY = " tblCalloutSubscription.CalloutSubscriptionID AS EntityObjectID,tblCalloutSubscription.Name AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_CALLOUTSUBSCRIPTION).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact callout-subscription query renames the subscription columns
		/// (CalloutSubscriptionName, CSIsSystemDefined and so on) to the same aliases the
		/// retention-label queries use. Unlike those queries it LEFT joins tblJobMetadata, so a
		/// subscription with no job metadata is still listed with NULL job columns.
		/// </summary>
		private static readonly string VIEW_CALLOUTSUBSCRIPTION_COMPACT = " SELECT NULL AS EntityTypeName,NULL AS CalloutEventName,NULL AS AssemblyTypeName,tblCalloutSubscription.DBGuid,tblCalloutSubscription.EntityTypeCode, tblCalloutSubscription.JobMetadataID,tblCalloutSubscription.CalloutSubscriptionID,  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML,  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM (((%DERIVED_TABLE_OID) AS v_tblCalloutSubscription INNER JOIN tblCalloutSubscription ON (tblCalloutSubscription.CalloutSubscriptionID = v_tblCalloutSubscription.OID)) LEFT JOIN tblJobMetadata ON tblCalloutSubscription.JobMetadataID = tblJobMetadata.JobMetadataID) ";
		/// <summary>
		/// The full callout-subscription query only adds AssemblyTypeName, through a LEFT join on
		/// 'AssemblyTypeEnum', so it returns exactly the rows the compact query does.
		/// EntityTypeName and CalloutEventName are NULL in both.
		/// </summary>
		private static readonly string VIEW_CALLOUTSUBSCRIPTION_ALL = " SELECT NULL AS EntityTypeName,NULL AS CalloutEventName,atn.DataLabel AS AssemblyTypeName, tblCalloutSubscription.DBGuid,tblCalloutSubscription.EntityTypeCode, tblCalloutSubscription.JobMetadataID,tblCalloutSubscription.CalloutSubscriptionID,  tblCalloutSubscription.Name AS CalloutSubscriptionName,tblCalloutSubscription.IsActive AS CalloutSubscriptionIsActive,tblCalloutSubscription.IsSystemDefined AS CSIsSystemDefined,tblCalloutSubscription.ErrorMode,tblCalloutSubscription.CreatedDate AS CalloutSubscriptionCreatedDate,tblCalloutSubscription.ModifiedDate AS CalloutSubscriptionModifiedDate,tblCalloutSubscription.EntityType,tblCalloutSubscription.EntityObjectID,tblCalloutSubscription.CalloutEvent,tblCalloutSubscription.AssemblyType,tblCalloutSubscription.Assembly,tblCalloutSubscription.ClassID,tblCalloutSubscription.FilterXML,  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM ((((%DERIVED_TABLE_OID) AS v_tblCalloutSubscription INNER JOIN tblCalloutSubscription ON (tblCalloutSubscription.CalloutSubscriptionID = v_tblCalloutSubscription.OID)) LEFT JOIN tblJobMetadata ON tblCalloutSubscription.JobMetadataID = tblJobMetadata.JobMetadataID)  LEFT JOIN tblStringData AS atn ON (atn.EnumTypeName = 'AssemblyTypeEnum' AND atn.DataValue = tblCalloutSubscription.AssemblyType)) ";

		// View templates for Schedule
		private static readonly string	VIEW_SCHEDULE_ATTRIBUTE_IDENTITY = " tblSchedule.ScheduleID AS EntityObjectID,tblSchedule.Name AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_SCHEDULER).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact schedule query uses the same Schedule-prefixed aliases as the
		/// retention-label queries, plus JobMetadataID. It LEFT joins tblJobMetadata, so schedules
		/// without job metadata still appear with NULL job columns.
		/// </summary>
		private static readonly string VIEW_SCHEDULE_COMPACT = " SELECT NULL AS ScheduleTypeName,NULL AS RepetationIntervalTypeName,  tblSchedule.ScheduleID,tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,tblSchedule.JobMetadataID,  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM (((%DERIVED_TABLE_OID) AS v_tblSchedule INNER JOIN tblSchedule ON (tblSchedule.ScheduleID = v_tblSchedule.OID)) LEFT JOIN tblJobMetadata ON tblSchedule.JobMetadataID = tblJobMetadata.JobMetadataID) ";
		/// <summary>
		/// The full schedule query follows the job-metadata LEFT join with INNER joins to the
		/// 'ScheduleTypeEnum' and 'IntervalTypeEnum' labels. A schedule whose ScheduleType or
		/// RepetationIntervalType has no label is therefore dropped here. The retention-label query
		/// reaches the same two lookups through LEFT joins.
		/// </summary>
		private static readonly string VIEW_SCHEDULE_ALL = " SELECT stn.DataLabel AS ScheduleTypeName,rit.DataLabel AS RepetationIntervalTypeName,  tblSchedule.ScheduleID,tblSchedule.Name AS ScheduleName,tblSchedule.CreatedDate AS ScheduleCreatedDate,tblSchedule.ModifiedDate AS ScheduleModifiedDate,tblSchedule.IsSystemDefined AS ScheduleIsSystemDefined,tblSchedule.IsActive AS ScheduleIsActive,tblSchedule.ScheduleType,tblSchedule.OccurenceInterval,tblSchedule.DaysOfOccurence,tblSchedule.ScheduleStartDate,tblSchedule.ScheduleEndDate,tblSchedule.ScheduleExpires,tblSchedule.RepetationInterval,tblSchedule.RepetationIntervalType,tblSchedule.RepetationStartTime,tblSchedule.RepetationEndTime,tblSchedule.RepetationDuration,tblSchedule.JobMetadataID,  tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML, tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM (((((%DERIVED_TABLE_OID) AS v_tblSchedule INNER JOIN tblSchedule ON (tblSchedule.ScheduleID = v_tblSchedule.OID)) LEFT JOIN tblJobMetadata ON tblSchedule.JobMetadataID = tblJobMetadata.JobMetadataID)  INNER JOIN tblStringData AS stn ON (stn.EnumTypeName = 'ScheduleTypeEnum' AND stn.DataValue = tblSchedule.ScheduleType))  INNER JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = tblSchedule.RepetationIntervalType)) ";

		// View templates for JobMetadata
		private static readonly string VIEW_JOBMETADATA_ATTRIBUTE_IDENTITY = " tblJobMetadata.JobMetadataID AS EntityObjectID,tblJobMetadata.DisplayName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.EPC_JOB_METADATA).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion";
		/// <summary>
		/// The compact job-metadata query renames DisplayName and Description to JobDisplayName and
		/// JobDescription, the same aliases the schedule, callout and retention-label queries give
		/// these job columns. The trailing "" adds nothing.
		/// </summary>
		private static readonly string VIEW_JOBMETADATA_COMPACT = " SELECT tblJobMetadata.JobMetadataID,tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM ((%DERIVED_TABLE_OID) AS v_tblJobMetadata INNER JOIN tblJobMetadata ON (tblJobMetadata.JobMetadataID = v_tblJobMetadata.OID)) " +
			"";
		/// <summary>
		/// The full job-metadata query has the same columns as the compact one and no lookups, so
		/// both are meant to return the same rows.
		/// </summary>
		private static readonly string VIEW_JOBMETADATA_ALL = " SELECT tblJobMetadata.JobMetadataID,tblJobMetadata.JobTypeMask,tblJobMetadata.DisplayName AS JobDisplayName,tblJobMetadata.Description AS JobDescription,tblJobMetadata.JobID,tblJobMetadata.DispatureID,tblJobMetadata.JobMetadataXML,tblJobMetadata.DispatureMetadataXML,tblJobMetadata.CreatedDate AS JobCreatedDate,tblJobMetadata.ModifiedDate AS JobModifiedDate" +
			"  FROM ((%DERIVED_TABLE_OID) AS v_tblJobMetadata INNER JOIN tblJobMetadata ON (tblJobMetadata.JobMetadataID = v_tblJobMetadata.OID)) " +
			"";

		// View templates for Job Queue
		private static readonly string VIEW_JOBQUEUE_ATTRIBUTE_IDENTITY = " tblJobQueue.JobQueueID AS EntityObjectID,tblJobQueue.JobQueueID AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_SUPERTASK).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
		/// <summary>
		/// The compact job-queue query puts its six NULL name columns first. JobStateName is a
		/// stored tblJobQueue column, not a lookup, so it is filled even in this compact list.
		/// </summary>
		private static readonly string VIEW_JOBQUEUE_COMPACT = " SELECT NULL AS JobTypeName,NULL AS JobStatusName,NULL AS PriorityName,NULL AS CreatorTypeName,NULL AS ScheduleIDMaskName,NULL AS JobMetadataIDName,  tblJobQueue.JobQueueID,tblJobQueue.JobType,tblJobQueue.JobStatus,tblJobQueue.JobState,tblJobQueue.JobStateName,tblJobQueue.Priority,tblJobQueue.CreatorType,tblJobQueue.DBGuid,tblJobQueue.ObjectEntityTypeCode,tblJobQueue.ObjectEntityIDName,tblJobQueue.ObjectEntityID,tblJobQueue.StartDate,tblJobQueue.EndDate,tblJobQueue.JobParameterXML,tblJobQueue.FailureCount,tblJobQueue.LastErrorDetails,tblJobQueue.ScheduleIDMask,tblJobQueue.JobMetadataID,tblJobQueue.CreatedDate,tblJobQueue.ModifiedDate" +
			"  FROM ((%DERIVED_TABLE_OID) AS v_tblJobQueue INNER JOIN tblJobQueue ON (tblJobQueue.JobQueueID = v_tblJobQueue.OID)) " +
			"";
		/// <summary>
		/// The full job-queue query INNER joins tblJobMetadata, so a queue entry whose
		/// JobMetadataID has no row is dropped. The type, status, priority and creator-type labels
		/// are LEFT joins and may be NULL. ScheduleIDMaskName comes from a LEFT join matching
		/// ScheduleID to the whole ScheduleIDMask value, so a mask with no exact schedule match
		/// gives NULL. The eight opening parentheses close the subquery and seven joins.
		/// </summary>
		private static readonly string VIEW_JOBQUEUE_ALL = " SELECT jt.DataLabel AS JobTypeName,js.DataLabel AS JobStatusName,jp.DataLabel AS PriorityName,ct.DataLabel AS CreatorTypeName,tblSchedule.Name AS ScheduleIDMaskName,tblJobMetadata.DisplayName AS JobMetadataIDName,  tblJobQueue.JobQueueID,tblJobQueue.JobType,tblJobQueue.JobStatus,tblJobQueue.JobState,tblJobQueue.JobStateName,tblJobQueue.Priority,tblJobQueue.CreatorType,tblJobQueue.DBGuid,tblJobQueue.ObjectEntityTypeCode,tblJobQueue.ObjectEntityIDName,tblJobQueue.ObjectEntityID,tblJobQueue.StartDate,tblJobQueue.EndDate,tblJobQueue.JobParameterXML,tblJobQueue.FailureCount,tblJobQueue.LastErrorDetails,tblJobQueue.ScheduleIDMask,tblJobQueue.JobMetadataID,tblJobQueue.CreatedDate,tblJobQueue.ModifiedDate" +
			"  FROM ((((((((%DERIVED_TABLE_OID) AS v_tblJobQueue INNER JOIN tblJobQueue ON (tblJobQueue.JobQueueID = v_tblJobQueue.OID)) " +
			"  INNER JOIN tblJobMetadata ON tblJobMetadata.JobMetadataID = tblJobQueue.JobMetadataID) " +
			"  LEFT JOIN tblStringData AS jt ON (jt.EnumTypeName = 'JobTypeEnum' AND jt.DataValue = tblJobQueue.JobType))" +
			"  LEFT JOIN tblStringData AS js ON (js.EnumTypeName = 'JobStatusEnum' AND js.DataValue = tblJobQueue.JobStatus))" +
			"  LEFT JOIN tblStringData AS jp ON (jp.EnumTypeName = 'JobPriorityEnum' AND jp.DataValue = tblJobQueue.Priority))" +
			"  LEFT JOIN tblStringData AS ct ON (ct.EnumTypeName = 'CreatorTypeEnum' AND ct.DataValue = tblJobQueue.CreatorType))" +
			"  LEFT JOIN tblSchedule ON tblSchedule.ScheduleID = tblJobQueue.ScheduleIDMask) " +
			"";

		// View templates for RecordSeries
		private static readonly string VIEW_RECORDSERIES_ATTRIBUTE_IDENTITY = " tblRecordSeries.RecordSeriesID AS EntityObjectID,tblRecordSeries.Name AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_RECORDSERIES).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
		/// <summary>
		/// The compact record-series query LEFT joins tblRetentionLabel even in this compact form,
		/// so the six interval columns hold real values while every name column,
		/// RetentionLabelIDName included, is NULL. A series with no label keeps its row with NULL
		/// intervals. RetentionLabelIDName sits at a different position here than in the full
		/// query, so the two queries match by column name only.
		/// </summary>
		private static readonly string VIEW_RECORDSERIES_COMPACT = " SELECT NULL AS EntityTypeCodeName,NULL AS RetentionLabelIDName,NULL AS StatusName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS OwningGroupIDName,NULL AS ModifiedByUserIDName,NULL AS SecurityLabelIDName,NULL AS RetentionIntervalTypeName,NULL AS ArchiveIntervalTypeName,NULL AS DeleteIntervalTypeName,  tblRecordSeries.RecordSeriesID,tblRecordSeries.Name,tblRecordSeries.EntityTypeCode,tblRecordSeries.RetentionLabelID,tblRecordSeries.Status,tblRecordSeries.CreatedDate,tblRecordSeries.ModifiedDate,tblRecordSeries.ArchivedOn,tblRecordSeries.CreatorID,tblRecordSeries.OwnerID,tblRecordSeries.OwningGroupID,tblRecordSeries.ModifiedByUserID,tblRecordSeries.IsInWorkflow,tblRecordSeries.SecurityLabelID,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType" +
			"  FROM (((%DERIVED_TABLE_OID) AS v_tblRecordSeries INNER JOIN tblRecordSeries ON (tblRecordSeries.RecordSeriesID = v_tblRecordSeries.OID)) LEFT JOIN tblRetentionLabel ON tblRetentionLabel.RetentionLabelID = tblRecordSeries.RetentionLabelID) " +
			"";
		/// <summary>
		/// The full record-series query INNER joins the users, the owning group, the
		/// 'EntityTypeCodeEnum' label and the 'RecordSeriesStatusEnum' label, so a series missing
		/// any of them drops out. The three interval labels key on columns of the LEFT-joined
		/// tblRetentionLabel, so they are LEFT joins too and a series without a label is still
		/// listed. The thirteen opening parentheses close the subquery and twelve joins.
		/// </summary>
		private static readonly string VIEW_RECORDSERIES_ALL = " SELECT etc.DataLabel AS EntityTypeCodeName,rst.DataLabel AS StatusName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,OwningGroup.GroupName AS OwningGroupIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,  tblSecurityLabel.Name AS SecurityLabelIDName,rit.DataLabel AS RetentionIntervalTypeName,ait.DataLabel AS ArchiveIntervalTypeName,dit.DataLabel AS DeleteIntervalTypeName  ,tblRecordSeries.RecordSeriesID,tblRecordSeries.Name,tblRecordSeries.EntityTypeCode,tblRecordSeries.RetentionLabelID,tblRecordSeries.Status,tblRecordSeries.CreatedDate,tblRecordSeries.ModifiedDate,tblRecordSeries.ArchivedOn,tblRecordSeries.CreatorID,tblRecordSeries.OwnerID,tblRecordSeries.OwningGroupID,tblRecordSeries.ModifiedByUserID,tblRecordSeries.IsInWorkflow,tblRecordSeries.SecurityLabelID,tblRetentionLabel.DisplayName AS RetentionLabelIDName,tblRetentionLabel.RetentionInterval,tblRetentionLabel.RetentionIntervalType,tblRetentionLabel.ArchiveInterval,tblRetentionLabel.ArchiveIntervalType,tblRetentionLabel.DeleteInterval,tblRetentionLabel.DeleteIntervalType" +
			"  FROM (((((((((((((%DERIVED_TABLE_OID) AS v_tblRecordSeries INNER JOIN tblRecordSeries ON (tblRecordSeries.RecordSeriesID = v_tblRecordSeries.OID)) LEFT JOIN tblRetentionLabel ON tblRetentionLabel.RetentionLabelID = tblRecordSeries.RetentionLabelID)  " +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblRecordSeries.CreatorID)" +
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblRecordSeries.OwnerID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblRecordSeries.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblRecordSeries.OwningGroupID)" +
			"  INNER JOIN tblStringData AS etc ON (etc.EnumTypeName = 'EntityTypeCodeEnum' AND etc.DataValue = tblRecordSeries.EntityTypeCode))" +
			"  INNER JOIN tblStringData AS rst ON (rst.EnumTypeName = 'RecordSeriesStatusEnum' AND rst.DataValue = tblRecordSeries.Status))" +
			"  LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblRecordSeries.SecurityLabelID) " +
			"  LEFT JOIN tblStringData AS rit ON (rit.EnumTypeName = 'IntervalTypeEnum' AND rit.DataValue = tblRetentionLabel.RetentionIntervalType))" +
			"  LEFT JOIN tblStringData AS ait ON (ait.EnumTypeName = 'IntervalTypeEnum' AND ait.DataValue = tblRetentionLabel.ArchiveIntervalType))" +
			"  LEFT JOIN tblStringData AS dit ON (dit.EnumTypeName = 'IntervalTypeEnum' AND dit.DataValue = tblRetentionLabel.DeleteIntervalType)) ";

		// View templates for UserAudit
		private static readonly string	VIEW_USERAUDIT_ATTRIBUTE_IDENTITY = " tblUserAudit.AuditID AS EntityObjectID,tblUserAudit.UserFullName AS EntityObjectIDName," + ((int) ICEnumerations.ENTITY_TYPE_CODES.ETC_USERAUDIT).ToString() + " AS EntityTypeCode,'' AS EntityTypeCodeName,0 AS MajorVersion,0 AS MinorVersion ";
		/// <summary>
		/// The compact user-audit query reads tblUserAudit directly and has no %DERIVED_TABLE_OID
		/// slot, so no OID list narrows it and every audit row is returned. UserIDName is NULL.
		/// </summary>
		private static readonly string	VIEW_USERAUDIT_COMPACT = " SELECT tblUserAudit.AuditID,tblUserAudit.UserID,tblUserAudit.UserFullName,tblUserAudit.IsActive,tblUserAudit.CreatedDate,tblUserAudit.ModifiedDate,NULL AS UserIDName " +
			"        FROM tblUserAudit ";
		/// <summary>
		/// The full user-audit query LEFT joins tblUsers, so an audit row whose UserID matches no
		/// user is kept with a NULL UserIDName, and its own UserFullName column is still returned.
		/// </summary>
		private static readonly string	VIEW_USERAUDIT_ALL = " SELECT tblUserAudit.AuditID,tblUserAudit.UserID,tblUserAudit.UserFullName,tblUserAudit.IsActive,tblUserAudit.CreatedDate,tblUserAudit.ModifiedDate,tblUsers.UserFullName AS UserIDName " +
			"  FROM (((%DERIVED_TABLE_OID) As v_tblUserAudit " +
			"  INNER JOIN tblUserAudit ON (tblUserAudit.AuditID = v_tblUserAudit.OID)) " +
			"  LEFT JOIN tblUsers ON tblUserAudit.UserID = tblUsers.UserID) ";

		//Template for Custom View
		private static readonly string VIEW_CUSTOM_SQL_TEMPLATE = " SELECT %ENTITY_ATTRIBUTES " +
			" FROM " +
			" %SUPPLEMENTARY_JOIN_OB" +
			" %DERIVED_TABLE_JOIN_OB" +
			"((%DERIVED_TABLE_OID)" +
			" AS %DERIVED_VIEW_NAME" +
			" %DERIVED_TABLE_JOIN)" +
			"  %SUPPLEMENTARY_JOIN ";

		/// <summary>
		/// This has the same shape as the custom template above, without %DERIVED_TABLE_JOIN_OB.
		/// %ENTITY_ATTRIBUTES here supplies the whole select list. The parenthesis before
		/// (%DERIVED_TABLE_OID) closes right after %DERIVED_TABLE_JOIN, so that slot must be a join
		/// clause that the following parenthesis closes. Any parentheses needed by joins placed at
		/// %SUPPLEMENTARY_JOIN must come from %SUPPLEMENTARY_JOIN_OB, which sits in front of the
		/// group. For example, "(" there and "LEFT JOIN t ON ...)" at the end balance.
		/// </summary>
		private static readonly string	VIEW_DATALIST_SQL_TEMPLATE = " SELECT %ENTITY_ATTRIBUTES " +
			" FROM " +
			" %SUPPLEMENTARY_JOIN_OB" +
			"((%DERIVED_TABLE_OID)" +
			" AS %DERIVED_VIEW_NAME" +
			" %DERIVED_TABLE_JOIN)" +
			"  %SUPPLEMENTARY_JOIN ";

		// View templates for Documents by type
		private static readonly string	VIEW_DOCTYPE_ALL_TEMPLATE = " SELECT %ENTITY_ATTRIBUTES " +
			"  tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,  tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,   tblStringData.DataLabel AS DocTypeCodeName,DSN.DataLabel AS DocStateName, AE.DataLabel AS ParentDataEntityTypeCodeName, tblEncryption.EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,tblSecurityLabel.Name AS SecurityLabelIDName,Creator.UserFullName AS CreatorIDName,Owner.UserFullName AS OwnerIDName,ModifiedBy.UserFullName AS ModifiedByUserIDName,OwningGroup.GroupName AS OwningGroupIDName,VersionCreator.UserFullName AS VersionCreatorIDName,LockHolder.UserFullName AS LockHolderUserIDName,Pub.DocumentTitle AS DraftOfName " +
			"  ,tblRecordSeries.Name AS RecordSeriesIDName" +
			" FROM " +
			" %SUPPLEMENTARY_JOIN_OB" +
			"(((((((((((((((((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID))  INNER JOIN tblDocVersions  ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))" +
			"  %DERIVED_TABLE_JOIN)" +
			"  INNER JOIN  tblUserAudit AS VersionCreator ON VersionCreator.AuditID = tblDocVersions.VersionCreatorID)" +
			"  INNER JOIN tblUserAudit AS Creator ON Creator.AuditID = tblDocument.CreatorID)" +
			"  INNER JOIN tblUsers AS Owner ON Owner.UserID = tblDocument.OwnerID)" +
			"  INNER JOIN tblUserAudit AS ModifiedBy ON ModifiedBy.AuditID = tblDocument.ModifiedByUserID)" +
			"  INNER JOIN tblGroups AS OwningGroup ON OwningGroup.GroupID = tblDocument.OwningGroupID)" +
			"  INNER JOIN tblFileStore  ON tblDocVersions.FileStoreID = tblFileStore.FileStoreID)" +
			"  INNER JOIN tblDirectory ON tblDocVersions.DirectoryID = tblDirectory.DirectoryID)" +
			"  INNER JOIN tblStringData As DSN ON (DSN.EnumTypeName = 'DocumentStateEnum' AND DSN.DataValue = tblDocument.DocState))" +
			"  LEFT JOIN tblStringData ON (tblStringData.EnumTypeName = 'EntityTypeCodeEnum' AND tblStringData.DataValue = tblDocument.DocTypeCode)) LEFT JOIN tblStringData AS AE ON (AE.EnumTypeName = 'EntityTypeCodeEnum' AND AE.DataValue = tblDocument.ParentDataEntityTypeCode))" +
			"  LEFT JOIN tblEncryption ON tblDocVersions.EncryptionID = tblEncryption.EncryptionID) LEFT JOIN tblSecurityLabel ON tblSecurityLabel.SecurityLabelID = tblDocument.SecurityLabelID) LEFT JOIN tblRecordSeries ON tblRecordSeries.RecordSeriesID = tblDocument.RecordSeriesID)" +
			"  LEFT JOIN tblUsers AS LockHolder ON LockHolder.UserID = tblDocument.LockHolderUserID) LEFT JOIN tblDocument AS Pub ON Pub.DocumentID = tblDocument.DraftOf) " +
			" %SUPPLEMENTARY_JOIN ";

		/// <summary>
		/// In both document-type templates, %ENTITY_ATTRIBUTES is followed directly by
		/// tblDocument.DocumentID with no comma. A non-empty replacement must end with its own
		/// comma: "x.F1, " gives "SELECT x.F1, tblDocument.DocumentID". Here six opening
		/// parentheses follow %SUPPLEMENTARY_JOIN_OB. One closes the OID subquery and five close
		/// the document join, the version join, the %DERIVED_TABLE_JOIN slot, the store and the
		/// directory. The slot must therefore be one join that the parenthesis after it closes.
		/// Only the version row with FileMajorVersion equal to -1 is joined, as in the document
		/// queries.
		/// </summary>
		private static readonly string	VIEW_DOCTYPE_COMPACT_TEMPLATE = " SELECT %ENTITY_ATTRIBUTES tblDocument.DocumentID,tblDocument.DocTypeCode,tblDocument.ParentDataEntityTypeCode,tblDocument.ParentDataEntityObjectID,  tblDocument.ParentDataEntityObjectIDName,tblDocument.DocumentTitle,tblDocVersions.FileID AS FileID,tblDocVersions.FileName,tblDocument.ExpiryDate AS ExpiryDate,     tblDocVersions.FileType,tblDocument.ListOrder,tblDocVersions.DirectoryID,tblDocVersions.FileStoreID,tblDocument.SecurityLabelID,tblDocument.RecordSeriesID,tblDocument.IsVital,  tblDocument.CreatorID,tblDocument.OwnerID,            tblDocument.OwningGroupID,tblDocVersions.SizeInBytes,tblDocVersions.FileCreatedDate,tblDocVersions.FileModifiedDate,            tblDocVersions.FileAttributes,tblDocVersions.FileDisplayMask,tblDocVersions.EncryptionID,tblDocument.DocState,tblDocument.[CheckedOutFileName], tblDocument.LockHolderUserID,tblDocument.MajorVersion,tblDocument.MinorVersion,tblDocument.CreatedDate,tblDocument.ModifiedDate,  tblDocument.ModifiedByUserID,            tblDocument.VersionsLimit,tblDocVersions.DocTextExtracted,tblDocVersions.DocLastExtractedDate,tblDocument.LockedOn,tblDocument.IsInWorkflow,  tblDocVersions.IndexDocument,tblDocVersions.FileSource,tblDocument.OnHold,tblDocument.MarkForDeletion,  tblDocVersions.FileMajorVersion,tblDocVersions.FileMinorVersion,tblDocVersions.VersionComment,tblDocVersions.CheckSum,tblDocVersions.PageCount,tblDocument.DraftOf,  tblDocVersions.VersionCreatorID,tblDocVersions.CreatedDate AS VersionCreatedDate,tblDocVersions.ModifiedDate AS VersionModifiedDate,  NULL AS DocTypeCodeName,NULL AS DocStateName, NULL AS ParentDataEntityTypeCodeName, NULL AS EncryptionName,  tblFileStore.FileStoreName, tblFileStore.FileStorePath,tblDirectory.DirectoryName,tblDirectory.DirectoryPath,NULL AS SecurityLabelIDName,NULL AS RecordSeriesIDName,NULL AS CreatorIDName,NULL AS OwnerIDName,NULL AS ModifiedByUserIDName,NULL AS OwningGroupIDName,NULL AS VersionCreatorIDName,NULL AS LockHolderUserIDName,NULL AS DraftOfName" +
			" FROM " +
			" %SUPPLEMENTARY_JOIN_OB" +
			"((((((%DERIVED_TABLE_OID) AS v_tblDocument INNER JOIN tblDocument ON (tblDocument.DocumentID = v_tblDocument.OID))  INNER JOIN tblDocVersions  ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocVersions.FileMajorVersion = -1))" +
			"  %DERIVED_TABLE_JOIN)" +
			"  INNER JOIN tblFileStore  ON tblDocVersions.FileStoreID = tblFileStore.FileStoreID)" +
			"  INNER JOIN tblDirectory ON tblDocVersions.DirectoryID = tblDirectory.DirectoryID) " +
			" %SUPPLEMENTARY_JOIN ";
		#endregion
	}
}
