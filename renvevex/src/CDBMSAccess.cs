/*
 * Supplies the Microsoft Access dialect for a document store's query layer. It holds fixed
 * SELECT-list and FROM fragments, each view giving a COUNT(*) alias ListCount and a key column
 * alias OID. It turns .NET values into Access literals: booleans as -1/0, dates wrapped in #,
 * numbers in locale-free form and quoted strings. It builds row-level access WHERE fragments that
 * combine ownership, owning group, security-label ACEs and per-entity share or restriction ACEs.
 * It routes each query to one of three SQL builders and passes stored procedure calls to a
 * separate manager.
 */
using dmsHelper;
using renvevex;
using Newtonsoft.Json;
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using FluentFTP;
using System.Text;


namespace renvevex
{
  internal partial class CDBMSAccess : dmsHelper.IDBAdaptor
  {
    /// <summary>
    /// Selects a constant 1 as ItemExists, so a query can test whether any row matches without
    /// reading its columns.
    /// </summary>
    private const string VIEW_ATTRIBUTE_EXISTS = " 1 AS ItemExists ";

    /// <summary>
    /// Each view below has three constants: a COUNT(*) column aliased ListCount, its key column
    /// aliased OID, and its FROM source, so callers can read both columns by the same name for
    /// every view.
    /// </summary>
    private const string VIEW_AUDITTRAIL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_AUDITTRAIL_ATTRIBUTE_OID = " tblAuditTrail.AuditTrailID AS OID ";

    private const string VIEW_AUDITTRAIL_FROM = " tblAuditTrail ";

    private const string VIEW_AUDITEVENT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_AUDITEVENT_ATTRIBUTE_OID = " tblAuditEvent.EventID AS OID ";

    private const string VIEW_AUDITEVENT_FROM = " tblAuditEvent ";

    private const string VIEW_ENCRYPTION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ENCRYPTION_ATTRIBUTE_OID = " tblEncryption.EncryptionID AS OID ";

    private const string VIEW_ENCRYPTION_FROM = " tblEncryption ";

    private const string VIEW_DOC_ATTRIBUTE_COUNT = " COUNT(*)  AS ListCount ";

    private const string VIEW_DOC_ATTRIBUTE_OID = " tblDocument.DocumentID  AS OID ";

    /// <summary>
    /// Document identity columns, with an empty EntityTypeCodeName literal so the result has the
    /// same shape as views that fill that column.
    /// </summary>
    private const string VIEW_DOC_ATTRIBUTE_IDENTITY = " tblDocument.DocumentID AS EntityObjectID,tblDocument.DocumentTitle AS EntityObjectIDName,tblDocument.DocTypeCode AS EntityTypeCode,'' AS EntityTypeCodeName,tblDocument.MajorVersion AS MajorVersion,tblDocument.MinorVersion AS MinorVersion";

    /// <summary>
    /// Joins each document to the version row whose FileMajorVersion is -1, and keeps only positive
    /// DocumentIDs.
    /// </summary>
    private const string VIEW_DOC_FROM = " tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) ";

    /// <summary>
    /// Same join as VIEW_DOC_FROM, but it keeps only negative DocumentIDs, so the draft view and
    /// the document view never share rows.
    /// </summary>
    private const string VIEW_DOC_DRAFT_FROM = " tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID < 0 AND tblDocVersions.FileMajorVersion = -1) ";

    private const string VIEW_DIRECTORY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_DIRECTORY_ATTRIBUTE_OID = " tblDirectory.DirectoryID AS OID ";

    private const string VIEW_DIRECTORY_FROM = " tblDirectory ";

    private const string VIEW_FILE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_FILE_ATTRIBUTE_OID = " tblDocVersions.FileID AS OID ";

    private const string VIEW_FILE_FROM = " tblDocVersions ";

    private const string VIEW_COMMENTS_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_COMMENTS_ATTRIBUTE_OID = " tblComment.CommentID AS OID ";

    private const string VIEW_COMMENTS_FROM = " tblComment ";

    private const string VIEW_FILESTORE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_FILESTORE_ATTRIBUTE_OID = " tblFileStore.FileStoreID AS OID ";

    private const string VIEW_FILESTORE_FROM = " tblFileStore ";

    private const string VIEW_FOLDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_FOLDER_ATTRIBUTE_OID = " tblFolder.FolderID AS OID ";

    private const string VIEW_FOLDER_FROM = " tblFolder ";

    private const string VIEW_TAG_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_TAG_ATTRIBUTE_OID = " tblTag.TagID AS OID ";

    private const string VIEW_TAG_FROM = " tblTag ";

    private const string VIEW_ANNOTATION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ANNOTATION_ATTRIBUTE_OID = " tblAnnotation.AnnotationID AS OID ";

    private const string VIEW_ANNOTATION_FROM = " tblAnnotation ";

    private const string VIEW_PROCESSLOG_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_PROCESSLOG_ATTRIBUTE_OID = " tblProcessLog.ProcessID AS OID ";

    private const string VIEW_PROCESSLOG_FROM = " tblProcessLog ";

    private const string VIEW_LISTDATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_LISTDATA_ATTRIBUTE_OID = " tblListData.ListDataID AS OID ";

    private const string VIEW_LISTDATA_FROM = " tblListData ";

    private const string VIEW_ENTITYMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ENTITYMETADATA_ATTRIBUTE_OID = " tblEntity.EntityID AS OID ";

    private const string VIEW_ENTITYMETADATA_FROM = " tblEntity ";

    private const string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_OID = " tblFieldList.FieldListID AS OID ";

    private const string VIEW_ATTRIBUTEMETADATA_FROM = " tblFieldList ";

    private const string VIEW_FIELDGROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_FIELDGROUP_ATTRIBUTE_OID = " tblFieldGroup.FieldGroupID AS OID ";

    private const string VIEW_FIELDGROUP_FROM = " tblFieldGroup ";

    private const string VIEW_FILETEMPLATE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_FILETEMPLATE_ATTRIBUTE_OID = " tblFileTemplates.FileTemplateID AS OID ";

    private const string VIEW_FILETEMPLATE_FROM = " tblFileTemplates ";

    private const string VIEW_STAMP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_STAMP_ATTRIBUTE_OID = " tblStamp.StampID AS OID ";

    private const string VIEW_STAMP_FROM = " tblStamp ";

    private const string VIEW_SAVEDREPORT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_SAVEDREPORT_ATTRIBUTE_OID = " tblReports.ReportID AS OID ";

    private const string VIEW_SAVEDREPORT_FROM = " tblReports ";

    private const string VIEW_SAVEDQUERY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_SAVEDQUERY_ATTRIBUTE_OID = " tblQueries.QueryID AS OID ";

    private const string VIEW_SAVEDQUERY_FROM = " tblQueries ";

    private const string VIEW_USER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_USER_ATTRIBUTE_OID = " tblUsers.UserID AS OID ";

    private const string VIEW_USER_FROM = " tblUsers ";

    private const string VIEW_GROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_GROUP_ATTRIBUTE_OID = " tblGroups.GroupID AS OID ";

    private const string VIEW_GROUP_FROM = " tblGroups ";

    private const string VIEW_SP_GROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_SP_GROUP_ATTRIBUTE_OID = " tblSpecialGroups.SpecialGroupID AS OID ";

    private const string VIEW_SP_GROUP_FROM = " tblSpecialGroups ";

    private const string VIEW_ROLE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ROLE_ATTRIBUTE_OID = " tblRoles.RoleID AS OID ";

    private const string VIEW_ROLE_FROM = " tblRoles ";

    private const string VIEW_STRINGDATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_STRINGDATA_ATTRIBUTE_OID = " tblStringData.StringDataID AS OID ";

    private const string VIEW_STRINGDATA_FROM = " tblStringData ";

    private const string VIEW_SECURITYLABEL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_SECURITYLABEL_ATTRIBUTE_OID = " tblSecurityLabel.SecurityLabelID AS OID ";

    private const string VIEW_SECURITYLABEL_FROM = " tblSecurityLabel ";

    private const string VIEW_POLICY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_POLICY_ATTRIBUTE_OID = " tblPolicy.PolicyID AS OID ";

    private const string VIEW_POLICY_FROM = " tblPolicy ";

    private const string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_OID = " tblRolePrivilegeLink.RolePrivilegeLinkID AS OID ";

    private const string VIEW_ROLEPRIVILEGELINK_FROM = " tblRolePrivilegeLink ";

    private const string VIEW_CLIENTCACHE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_CLIENTCACHE_ATTRIBUTE_OID = " tblClientCache.CacheItemID AS OID ";

    private const string VIEW_CLIENTCACHE_FROM = " tblClientCache ";

    private const string VIEW_REMINDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_REMINDER_ATTRIBUTE_OID = " tblReminder.ReminderID AS OID ";

    private const string VIEW_REMINDER_FROM = " tblReminder ";

    private const string VIEW_ENTITYREMINDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ENTITYREMINDER_ATTRIBUTE_OID = " tblEntityReminderLink.EntityReminderLinkID AS OID ";

    private const string VIEW_ENTITYREMINDER_FROM = " tblEntityReminderLink ";

    private const string VIEW_DBLIST_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_DBLIST_ATTRIBUTE_OID = " tblDBList.DBListID AS OID ";

    private const string VIEW_DBLIST_FROM = " tblDBList ";

    private const string VIEW_SECUREENTITY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_SECUREENTITY_ATTRIBUTE_OID = " tblSecureEntity.SecureEntityID AS OID ";

    private const string VIEW_SECUREENTITY_FROM = " tblSecureEntity ";

    private const string VIEW_REGISTRY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_REGISTRY_ATTRIBUTE_OID = " tblRegistry.RegistryItemID AS OID ";

    private const string VIEW_REGISTRY_FROM = " tblRegistry ";

    private const string VIEW_ENTITYLINK_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_ENTITYLINK_ATTRIBUTE_OID = " tblEntityLink.EntityLinkID AS OID ";

    private const string VIEW_ENTITYLINK_FROM = " tblEntityLink ";

    private const string VIEW_RETENTIONLABEL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_RETENTIONLABEL_ATTRIBUTE_OID = " tblRetentionLabel.RetentionLabelID AS OID ";

    private const string VIEW_RETENTIONLABEL_FROM = " tblRetentionLabel ";

    private const string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_OID = " tblCalloutSubscription.CalloutSubscriptionID AS OID ";

    private const string VIEW_CALLOUTSUBSCRIPTION_FROM = " tblCalloutSubscription ";

    private const string VIEW_SCHEDULE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_SCHEDULE_ATTRIBUTE_OID = " tblSchedule.ScheduleID AS OID ";

    private const string VIEW_SCHEDULE_FROM = " tblSchedule ";

    private const string VIEW_JOBMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_JOBMETADATA_ATTRIBUTE_OID = " tblJobMetadata.JobMetadataID AS OID ";

    private const string VIEW_JOBMETADATA_FROM = " tblJobMetadata ";

    private const string VIEW_JOBQUEUE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_JOBQUEUE_ATTRIBUTE_OID = " tblJobQueue.JobQueueID AS OID ";

    private const string VIEW_JOBQUEUE_FROM = " tblJobQueue ";

    private const string VIEW_RECORDSERIES_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_RECORDSERIES_ATTRIBUTE_OID = " tblRecordSeries.RecordSeriesID AS OID ";

    private const string VIEW_RECORDSERIES_FROM = " tblRecordSeries ";

    private const string VIEW_USERAUDIT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";

    private const string VIEW_USERAUDIT_ATTRIBUTE_OID = " tblUserAudit.AuditID AS OID ";

    private const string VIEW_USERAUDIT_FROM = " tblUserAudit ";

    /// <summary>
    /// Cache created once per adaptor instance.
    /// </summary>
    private CKeyValueList moPHCache = new CKeyValueList();

    /// <summary>
    /// Returns a SQL boolean fragment for a WHERE clause, picked by plAccessLevel. psUserGroups and
    /// psOUGroups are inserted verbatim inside IN (...), so they must be comma-separated numeric
    /// IDs. psEntityName and psPrimaryKey must name the outer query's table and key column, because
    /// the subqueries correlate on them.
    /// </summary>
    public string AccessCheckCondition(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plAccessLevel, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
    {
      // A level outside the listed values (for example 45) matches no branch and returns this
      // empty string, not a condition.
      string lsCondition = string.Empty;
      // 70 yields a condition that is always true and 0 one that is always false. Every level in
      // between delegates to a builder, and only 55 and 54 receive psOUGroups.
      if (plAccessLevel == 70)
        lsCondition = "1=1";
      else if (plAccessLevel == 60)
        lsCondition = this.GetACRestrictedOrg(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 55)
        lsCondition = this.GetACOrganizationUnit(plUserID, plPrimaryGroupID, psOUGroups, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 54)
        lsCondition = this.GetACRestrictedOrganizationUnit(plUserID, plPrimaryGroupID, psOUGroups, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 50)
        lsCondition = this.GetACOwningGroup(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 40)
        lsCondition = this.GetACRestrictedOG(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 30)
        lsCondition = this.GetACOwner(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 20)
        lsCondition = this.GetACRestrictedOwner(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 10)
        lsCondition = this.GetACShare(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
      else if (plAccessLevel == 0)
        lsCondition = "1=2";
      return lsCondition;
    }

    /// <summary>
    /// Reports true only for dbUpdatable. dbAddable and every other attribute return false.
    /// </summary>
    public bool DBAttributes(DBAttributeEnum peAttribute)
    {
      bool lbAttribute = false;
      if (peAttribute == DBAttributeEnum.dbUpdatable)
        lbAttribute = true;
      else if (peAttribute == DBAttributeEnum.dbAddable)
        lbAttribute = false;
      return lbAttribute;
    }

    /// <summary>
    /// Creates a new CMSAccessSPManager for each call, so no state carries over between procedure
    /// calls, and returns its result unchanged.
    /// </summary>
    public int ExecuteStoredProcedure(
      IPersistContext poPersistCtx,
      int plStoredProcedureID,
      object poSender,
      IArguments poArguments)
    {
      return new CMSAccessSPManager().ExecuteStoredProcedure(poPersistCtx, plStoredProcedureID, poSender, poArguments);
    }

    /// <summary>
    /// Ignores its arguments and always returns 0.
    /// </summary>
    public int HandleError(object Sender, IArguments IArgument) => 0;

    /// <summary>
    /// Returns false only for table generators, temp tables, upserts and full-text search. Every
    /// other feature, including any added to the enum later, reports as supported.
    /// </summary>
    public bool IsSupported(DBFeatureEnum peFeature)
    {
      if (peFeature != DBFeatureEnum.dbTableGenerator && peFeature != DBFeatureEnum.dbTempTable && peFeature != DBFeatureEnum.dbUpsertOperation && peFeature != DBFeatureEnum.dbFullTextSearch)
        return true;
      return false;
    }

    /// <summary>
    /// Wraps an identifier in square brackets so names with spaces or reserved words can be used in
    /// Access SQL. The text inside is not altered.
    /// </summary>
    public string Box(string psParameter) => "[" + psParameter + "]";

    /// <summary>
    /// Access stores True as -1, so true maps to "-1" and false to "0".
    /// </summary>
    public string DBBool(bool pbBoolean) => !pbBoolean ? "0" : "-1";

    /// <summary>
    /// Produces a #MM/dd/yyyy HH:mm:ss# literal with a space on each side. The backslashes escape /
    /// and :, so they come out as written whatever the current culture's separators are.
    /// </summary>
    public string DBDateTime(DateTime pdDateTime) => pdDateTime.ToString(" \\#MM\\/dd\\/yyyy HH\\:mm\\:ss\\# ");

    /// <summary>
    /// Same form as DBDateTime but without the time part.
    /// </summary>
    public string DBDate(DateTime pdDateTime) => pdDateTime.ToString(" \\#MM\\/dd\\/yyyy\\# ");

    /// <summary>
    /// Uses only the time of day and puts it on 12/30/1899, day zero of Access dates. A stored
    /// time-only value then compares equal to this literal.
    /// </summary>
    public string DBTime(DateTime pdDateTime) => "#12/30/1899 " + pdDateTime.ToString("HH\\:mm\\:ss") + "#";

    /// <summary>
    /// Turns a number typed in the current locale into the form SQL expects: thousand separators
    /// removed, the decimal separator changed to ".", and only digits, signs and an upper-case E
    /// allowed. On any fault it raises error 8193 and returns an empty string. For example, with
    /// "," for thousands and "." for decimals, "-1,234.5E-3" becomes "-1234.5E-3".
    /// </summary>
    public string DBNumber(string psNumberstr)
    {
      StringBuilder stringBuilder = new StringBuilder();
      string lsChar = string.Empty;
      int liHasDecimalSeparator = 0;
      int liHasSign = 0;
      // Both separators come from modGeneral. Each character below is compared to the decimal
      // separator one at a time, so only its first character can match.
      string decimalSeparator = modGeneral.GetDecimalSeparator();
      string thousandSeparator = modGeneral.GetThousandSeparator();
      // Trims spaces, then strips every thousand separator before validating, so "1,234" and
      // "1234" give the same result.
      string lsNumber = psNumberstr.Trim().Replace(thousandSeparator, "");
      // Input that is blank or made only of separators is rejected here, before the loop.
      if (string.IsNullOrEmpty(lsNumber))
      {
        modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
        return string.Empty;
      }
      // liHasDecimalSeparator records that a decimal separator has been seen and liHasSign that a
      // sign has been seen.
      int length = lsNumber.Length;
      for (int index = 0; index < length; ++index)
      {
        lsChar = lsNumber.Substring(index, 1);
        // A decimal separator in any locale is written out as "." and is allowed only once.
        // "1.2.3" fails at the second one.
        if (lsChar == decimalSeparator)
        {
          if (liHasDecimalSeparator != 0)
          {
            modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
            return string.Empty;
          }
          stringBuilder.Append(".");
          liHasDecimalSeparator = 1;
        }
        else if ("+-0123456789E".IndexOf(lsChar) >= 0)
        {
          // A sign is allowed only as the first character or right after E. "5-3" fails, while
          // "-5E+3" passes because the + follows E. At index 0 the short-circuit skips the lookup
          // of the previous character, which would otherwise be out of range.
          if (lsChar == "+" || lsChar == "-")
          {
            if ((0 != index || liHasSign != 0) && lsNumber.Substring(index - 1, 1) != "E")
            {
              modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
              return string.Empty;
            }
            liHasSign = 1;
          }
          stringBuilder.Append(lsChar);
        }
        else
        {
          // Any other character fails the whole number, including a lower-case "e", a space inside
          // the number and a currency symbol.
          modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
          return string.Empty;
        }
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Makes a single-quoted Access string literal. Empty or null input gives '' and pbIsLargeText
    /// skips the length limit. NUL characters are removed and each ' is doubled before truncating,
    /// so the limit counts the doubled quotes: "it's" becomes it''s, which is 5 characters.
    /// </summary>
    public string DBString(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
    {
      if (string.IsNullOrEmpty(psParameterValue))
        return "''";
      // char.MinValue is the NUL character. Every occurrence is removed from the text.
      string lsValue = psParameterValue.Replace(char.MinValue.ToString(), "").Replace("'", "''");
      // Truncation can split a doubled quote. With plLength 3, "ab'" becomes ab'' and then ab'.
      if (!pbIsLargeText && lsValue.Length > plLength)
        lsValue = lsValue.Substring(0, plLength);
      // A trailing odd run of quotes left by that cut loses its last quote, so ab' becomes ab and
      // the returned literal 'ab' is still well formed. A trailing '' is kept.
      if (CDBMSSQL.EndsWithOddQuoteRun(lsValue))
        lsValue = lsValue.Substring(0, lsValue.Length - 1);
      return "'" + lsValue + "'";
    }

    /// <summary>
    /// Same steps and result as DBString. This dialect makes no separate wide-string literal.
    /// </summary>
    public string DBStringW(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
    {
      if (string.IsNullOrEmpty(psParameterValue))
        return "''";
      string lsValue = psParameterValue.Replace(char.MinValue.ToString(), "").Replace("'", "''");
      if (!pbIsLargeText && lsValue.Length > plLength)
        lsValue = lsValue.Substring(0, plLength);
      if (CDBMSSQL.EndsWithOddQuoteRun(lsValue))
        lsValue = lsValue.Substring(0, lsValue.Length - 1);
      return "'" + lsValue + "'";
    }

    /// <summary>
    /// Fixed limit of 314572800 returned for every call. It is not read from the database.
    /// </summary>
    public int MaxBLOBSize() => 314572800;

    /// <summary>
    /// Casts the context to IDB and the query to CQuery, finds the schema entity named by the
    /// query, and calls Prepare before building any SQL. The builder is then chosen from the
    /// entity.
    /// </summary>
    public string PrepareSQL(IPersistContext poDB, IQuery poQuery)
    {
      string lsSQL = string.Empty;
      CQuery poQuery1 = (CQuery) poQuery;
      IDB idb = (IDB) poDB;
      CEntity entityBySchemaName = idb.Schema.Entities.GetEntityBySchemaName(poQuery1.EntityName);
      poQuery1.Prepare(idb);
      // Entity type code 28 always uses the attribute builder, whatever its EntityType.
      if (entityBySchemaName.EntityTypeCode == 28)
      {
        lsSQL = this.PrepareAttributeSQL(poDB, (CQuery) poQuery);
      }
      else
      {
        EntityTypeEnum entityType = entityBySchemaName.EntityType;
        // All four document and doc-type kinds, drafts included, share PrepareDocTypeSQL. Every
        // other entity uses the generic PrepareSQLEx.
        if (entityType == EntityTypeEnum.etDocTypeEntity || entityType == EntityTypeEnum.etDocumentEntity || entityType == EntityTypeEnum.etDocumentDraftEntity || entityType == EntityTypeEnum.etDocTypeDraftEntity)
          lsSQL = this.PrepareDocTypeSQL(poDB, (CQuery) poQuery);
        else
          lsSQL = this.PrepareSQLEx(poDB, (CQuery) poQuery);
      }
      return lsSQL;
    }

    /// <summary>
    /// Builds the condition for access level 60. A row passes only if no restriction ACE denies the
    /// user. If that holds, it also needs one of three grants: no label or no matching label ACE
    /// without the bit, a matching label ACE with the bit, or a share ACE with the bit.
    /// </summary>
    private string GetACRestrictedOrg(
      int plUserID,
      int plPrimaryGroupID,
      string psUserGroups,
      int plPermissionBitValue,
      string psEntityName,
      string psPrimaryKey,
      int plEntityTypeCode = 0)
    {
      string str1 = string.Empty;
      // The ACE tables are keyed by base entity type, so the given type code is mapped through
      // GetBaseEntityTypeCode before being compared.
      int baseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);
      // Access "\" is integer division, so (mask\bit) mod 2 = 1 tests one permission bit when
      // plPermissionBitValue is a power of two. For mask 6: 6\4 = 1 so bit 4 is set, and 6\1 = 6,
      // mod 2 = 0, so bit 1 is clear. Rows with AceAccessTypeMask 1 naming the user (PrincipalType
      // 2) act as restrictions.
      string str2 = " NOT EXISTS (SELECT 1              FROM  tblExtLabelAce AS R2Me              WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND R2Me.BaseEntityTypeCode = " + baseEntityTypeCode.ToString() + " AND R2Me.PrincipalID = " + plUserID.ToString() + "  AND R2Me.PrincipalType = 2 AND R2Me.AceAccessTypeMask = " + 1.ToString() + " AND (R2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1)";
      // A label ACE matches when it has PrincipalType 4 and PrincipalID 1 while the row's OwnerID
      // is the user, PrincipalID 2 while OwningGroupID is the primary group, or PrincipalID 3 for
      // any row. It also matches when it names the user (type 2) or one of the user's groups (type
      // 1). The first branch passes when the row has no label or no matching ACE lacks the bit.
      string str3 = str2 + " AND (       (" + psEntityName + ".SecurityLabelID IS NULL        OR   NOT EXISTS (SELECT 1                     FROM tblSecurityLabelAce                     WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 0 AND  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")                        OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ") OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")                       OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))                    )       )" + "  OR  EXISTS (SELECT 1               FROM tblSecurityLabelAce               WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 AND  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")                  OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ") OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")                 OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))              )";
      // A share is a tblExtLabelAce row with AceAccessTypeMask 0 that names the user or one of
      // their groups with the bit set. The closing parenthesis ends the group opened after the
      // restriction test, so the restriction is ANDed with all three grants.
      return str3 + " OR   EXISTS  (SELECT 1                FROM  tblExtLabelAce AS Share2Me                WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND Share2Me.BaseEntityTypeCode = " + baseEntityTypeCode.ToString() + "  AND Share2Me.AceAccessTypeMask = " + 0.ToString() + " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1 AND  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))                )     )";
    }

    /// <summary>
    /// Builds the condition for access level 55. Rows owned by any group in psOUGroups pass with no
    /// further test. Any other row must not be restricted for the user, and must also be granted
    /// the bit by a matching label ACE or a share.
    /// </summary>
    private string GetACOrganizationUnit(
      int plUserID,
      int plPrimaryGroupID,
      string psOUGroups,
      string psUserGroups,
      int plPermissionBitValue,
      string psEntityName,
      string psPrimaryKey,
      int plEntityTypeCode)
    {
      string str1 = string.Empty;
      int baseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);
      // This ownership test comes first and is joined by OR, so restriction ACEs and labels are
      // never checked for rows owned by the unit's groups.
      string str2 = psEntityName + ".OwningGroupID IN (" + psOUGroups + ") ";
      // Unlike level 60, a row with no label, or with no matching ACE, is not granted here.
      // Outside the unit, access needs an explicit label or share grant with the bit set, as well
      // as no restriction naming the user.
      return str2 + " OR (       NOT EXISTS (SELECT 1                   FROM  tblExtLabelAce AS R2Me                   WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND R2Me.BaseEntityTypeCode = " + baseEntityTypeCode.ToString() + " AND R2Me.PrincipalID = " + plUserID.ToString() + "  AND R2Me.PrincipalType = 2 AND R2Me.AceAccessTypeMask = " + 1.ToString() + " AND (R2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1)" + "      AND (            EXISTS (SELECT 1                    FROM tblSecurityLabelAce                    WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID AND (tblSecurityLabelAce.PermissionBitMask\\" + plPermissionBitValue.ToString() + ") mod 2 = 1 AND  ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")                       OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4) OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString() + ") OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")                      OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))                    )" + "      OR   EXISTS  (SELECT 1                     FROM  tblExtLabelAce AS Share2Me                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND Share2Me.BaseEntityTypeCode = " + baseEntityTypeCode.ToString() + "  AND Share2Me.AceAccessTypeMask = " + 0.ToString() + " AND (Share2Me.PermissionBitMask\\" + plPermissionBitValue.ToString() + " mod 2) = 1 AND  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = 2)                        OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1))                    )          )     )";
    }
  }
}
