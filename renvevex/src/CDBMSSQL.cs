/*
 * Turns a caller's access level, principal ids and permission bits into SQL Server WHERE
 * fragments, and formats literal values so they can be spliced into query text.
 * AccessCheckCondition is the entry point for access checks. It returns a constant predicate at
 * the two extreme levels and otherwise passes the same arguments to one GetAC builder, which nests
 * EXISTS subqueries over tblExtLabelAce and tblSecurityLabelAce against the row alias it is given.
 * The DB* methods each return a complete literal, quotes included. PrepareSQL casts the query,
 * prepares it, then picks one of three SQL builders by entity.
 */
using System;
using dmsHelper;
using static renvevex.CQuery;

namespace renvevex
{
	internal partial class CDBMSSQL : IDBAdaptor
	{
		#region Constant
		//Audit Trail Contants
		const string VIEW_AUDITTRAIL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		/// <summary>
		/// Each OID constant aliases its table's key column as OID, and each COUNT constant names
		/// the count ListCount, so list code reads the same column names whatever table it queried;
		/// the padding spaces let the pieces be concatenated without separators.
		/// </summary>
		const string VIEW_AUDITTRAIL_ATTRIBUTE_OID = " tblAuditTrail.AuditTrailID AS OID ";
		const string VIEW_AUDITTRAIL_FROM = " tblAuditTrail ";

		//AuditEvent Contants
		const string VIEW_AUDITEVENT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_AUDITEVENT_ATTRIBUTE_OID = " tblAuditEvent.EventID AS OID ";
		const string VIEW_AUDITEVENT_FROM = " tblAuditEvent ";

		//Encryption Contants
		const string VIEW_ENCRYPTION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ENCRYPTION_ATTRIBUTE_OID = " tblEncryption.EncryptionID AS OID ";
		const string VIEW_ENCRYPTION_FROM = " tblEncryption ";

		// Document Constants
		const string VIEW_DOC_ATTRIBUTE_COUNT = " COUNT(*)  AS ListCount ";
		const string VIEW_DOC_ATTRIBUTE_OID = " tblDocument.DocumentID  AS OID ";
		/// <summary>
		/// EntityTypeCodeName is always NULL here, and unlike the other constants this one has no
		/// trailing space, so whatever follows it must supply its own separator.
		/// </summary>
		const string VIEW_DOC_ATTRIBUTE_IDENTITY = " tblDocument.DocumentID AS EntityObjectID,tblDocument.DocumentTitle AS EntityObjectIDName,tblDocument.DocTypeCode AS EntityTypeCode,NULL AS EntityTypeCodeName,tblDocument.MajorVersion AS MajorVersion,tblDocument.MinorVersion AS MinorVersion";
		/// <summary>
		/// Filters on positive DocumentIDs and FileMajorVersion = -1 sit in the ON clause; for an
		/// INNER JOIN that has the same effect as WHERE and keeps them attached to the FROM text.
		/// </summary>
		const string VIEW_DOC_FROM = " tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) ";
		/// <summary>
		/// Same join as VIEW_DOC_FROM but for negative DocumentIDs, so the two FROM clauses cover
		/// disjoint rows and a DocumentID of 0 matches neither.
		/// </summary>
		const string VIEW_DOC_DRAFT_FROM = " tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID < 0 AND tblDocVersions.FileMajorVersion = -1) ";

		//Directory Contants
		const string VIEW_DIRECTORY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_DIRECTORY_ATTRIBUTE_OID = " tblDirectory.DirectoryID AS OID ";
		const string VIEW_DIRECTORY_FROM = " tblDirectory ";

		//File Contants
		const string VIEW_FILE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_FILE_ATTRIBUTE_OID = " tblDocVersions.FileID AS OID ";
		const string VIEW_FILE_FROM = " tblDocVersions ";

		// Comments Contants
		const string VIEW_COMMENTS_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_COMMENTS_ATTRIBUTE_OID = " tblComment.CommentID AS OID ";
		const string VIEW_COMMENTS_FROM = " tblComment ";

		// FileStore Contants
		const string VIEW_FILESTORE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_FILESTORE_ATTRIBUTE_OID = " tblFileStore.FileStoreID AS OID ";
		const string VIEW_FILESTORE_FROM = " tblFileStore ";

		// Folder Contants
		const string VIEW_FOLDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_FOLDER_ATTRIBUTE_OID = " tblFolder.FolderID AS OID ";
		const string VIEW_FOLDER_FROM = " tblFolder ";

		// Tag Contants
		const string VIEW_TAG_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_TAG_ATTRIBUTE_OID = " tblTag.TagID AS OID ";
		const string VIEW_TAG_FROM = " tblTag ";

		// Annotation Contants
		const string VIEW_ANNOTATION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ANNOTATION_ATTRIBUTE_OID = " tblAnnotation.AnnotationID AS OID ";
		const string VIEW_ANNOTATION_FROM = " tblAnnotation ";

		// ProcessLog Contants
		const string VIEW_PROCESSLOG_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_PROCESSLOG_ATTRIBUTE_OID = " tblProcessLog.ProcessID AS OID ";
		const string VIEW_PROCESSLOG_FROM = " tblProcessLog ";

		// ListData Contants
		const string VIEW_LISTDATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_LISTDATA_ATTRIBUTE_OID = " tblListData.ListDataID AS OID ";
		const string VIEW_LISTDATA_FROM = " tblListData ";

		// Entity Meta Data Contants
		const string VIEW_ENTITYMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ENTITYMETADATA_ATTRIBUTE_OID = " tblEntity.EntityID AS OID ";
		const string VIEW_ENTITYMETADATA_FROM = " tblEntity ";

		// Attribute Metadata Constants
		const string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_OID = " tblFieldList.FieldListID AS OID ";
		const string VIEW_ATTRIBUTEMETADATA_FROM = " tblFieldList ";

		// Attribute Group Constants
		const string VIEW_FIELDGROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_FIELDGROUP_ATTRIBUTE_OID = " tblFieldGroup.FieldGroupID AS OID ";
		const string VIEW_FIELDGROUP_FROM = " tblFieldGroup ";

		// File Template Constants
		const string VIEW_FILETEMPLATE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_FILETEMPLATE_ATTRIBUTE_OID = " tblFileTemplates.FileTemplateID AS OID ";
		const string VIEW_FILETEMPLATE_FROM = " tblFileTemplates ";

		// Stamp Constants
		const string VIEW_STAMP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_STAMP_ATTRIBUTE_OID = " tblStamp.StampID AS OID ";
		const string VIEW_STAMP_FROM = " tblStamp ";

		// saved Report Constants
		const string VIEW_SAVEDREPORT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_SAVEDREPORT_ATTRIBUTE_OID = " tblReports.ReportID AS OID ";
		const string VIEW_SAVEDREPORT_FROM = " tblReports ";

		// saved query Constants
		const string VIEW_SAVEDQUERY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_SAVEDQUERY_ATTRIBUTE_OID = " tblQueries.QueryID AS OID ";
		const string VIEW_SAVEDQUERY_FROM = " tblQueries ";

		// User Constants
		const string VIEW_USER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_USER_ATTRIBUTE_OID = " tblUsers.UserID AS OID ";
		const string VIEW_USER_FROM = " tblUsers ";

		// Group Constants
		const string VIEW_GROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_GROUP_ATTRIBUTE_OID = " tblGroups.GroupID AS OID ";
		const string VIEW_GROUP_FROM = " tblGroups ";

		// Special(Reserved) group Constants
		const string VIEW_SP_GROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_SP_GROUP_ATTRIBUTE_OID = " tblSpecialGroups.SpecialGroupID AS OID ";
		const string VIEW_SP_GROUP_FROM = " tblSpecialGroups ";

		// Role Constants
		const string VIEW_ROLE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ROLE_ATTRIBUTE_OID = " tblRoles.RoleID AS OID ";
		const string VIEW_ROLE_FROM = " tblRoles ";

		// String Data Constants
		const string VIEW_STRINGDATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_STRINGDATA_ATTRIBUTE_OID = " tblStringData.StringDataID AS OID ";
		const string VIEW_STRINGDATA_FROM = " tblStringData ";

		// Security Label Constants
		const string VIEW_SECURITYLABEL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_SECURITYLABEL_ATTRIBUTE_OID = " tblSecurityLabel.SecurityLabelID AS OID ";
		const string VIEW_SECURITYLABEL_FROM = " tblSecurityLabel ";

		// Policy Constants
		const string VIEW_POLICY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_POLICY_ATTRIBUTE_OID = " tblPolicy.PolicyID AS OID ";
		const string VIEW_POLICY_FROM = " tblPolicy ";

		// RolePrivilegeLink Constants
		const string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_OID = " tblRolePrivilegeLink.RolePrivilegeLinkID AS OID ";
		const string VIEW_ROLEPRIVILEGELINK_FROM = " tblRolePrivilegeLink ";

		// ClientCache Contants
		const string VIEW_CLIENTCACHE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_CLIENTCACHE_ATTRIBUTE_OID = " tblClientCache.CacheItemID AS OID ";
		const string VIEW_CLIENTCACHE_FROM = " tblClientCache ";

		// Reminder Contants
		const string VIEW_REMINDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_REMINDER_ATTRIBUTE_OID = " tblReminder.ReminderID AS OID ";
		const string VIEW_REMINDER_FROM = " tblReminder ";

		// Entity Reminder Contants
		const string VIEW_ENTITYREMINDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ENTITYREMINDER_ATTRIBUTE_OID = " tblEntityReminderLink.EntityReminderLinkID AS OID ";
		const string VIEW_ENTITYREMINDER_FROM = " tblEntityReminderLink ";

		// Database List Contants
		const string VIEW_DBLIST_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_DBLIST_ATTRIBUTE_OID = " tblDBList.DBListID AS OID ";
		const string VIEW_DBLIST_FROM = " tblDBList ";

		// Secure Entity Contants
		const string VIEW_SECUREENTITY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_SECUREENTITY_ATTRIBUTE_OID = " tblSecureEntity.SecureEntityID AS OID ";
		const string VIEW_SECUREENTITY_FROM = " tblSecureEntity ";

		// Registry Contants
		const string VIEW_REGISTRY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_REGISTRY_ATTRIBUTE_OID = " tblRegistry.RegistryItemID AS OID ";
		const string VIEW_REGISTRY_FROM = " tblRegistry ";

		// Entity Link Contants
		const string VIEW_ENTITYLINK_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_ENTITYLINK_ATTRIBUTE_OID = " tblEntityLink.EntityLinkID AS OID ";
		const string VIEW_ENTITYLINK_FROM = " tblEntityLink ";

		// Retention Label
		const string VIEW_RETENTIONLABEL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_RETENTIONLABEL_ATTRIBUTE_OID = " tblRetentionLabel.RetentionLabelID AS OID ";
		const string VIEW_RETENTIONLABEL_FROM = " tblRetentionLabel ";

		// CalloutSubscription
		const string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_OID = " tblCalloutSubscription.CalloutSubscriptionID AS OID ";
		const string VIEW_CALLOUTSUBSCRIPTION_FROM = " tblCalloutSubscription ";

		// Schedule
		const string VIEW_SCHEDULE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_SCHEDULE_ATTRIBUTE_OID = " tblSchedule.ScheduleID AS OID ";
		const string VIEW_SCHEDULE_FROM = " tblSchedule ";

		// JobMetadata
		const string VIEW_JOBMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_JOBMETADATA_ATTRIBUTE_OID = " tblJobMetadata.JobMetadataID AS OID ";
		const string VIEW_JOBMETADATA_FROM = " tblJobMetadata ";

		//JobQueue
		const string VIEW_JOBQUEUE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_JOBQUEUE_ATTRIBUTE_OID = " tblJobQueue.JobQueueID AS OID ";
		const string VIEW_JOBQUEUE_FROM = " tblJobQueue ";

		// RecordSeries Constants
		const string VIEW_RECORDSERIES_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_RECORDSERIES_ATTRIBUTE_OID = " tblRecordSeries.RecordSeriesID AS OID ";
		const string VIEW_RECORDSERIES_FROM = " tblRecordSeries ";

		// User Audit Constants
		const string VIEW_USERAUDIT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
		const string VIEW_USERAUDIT_ATTRIBUTE_OID = " tblUserAudit.AuditID AS OID ";
		const string VIEW_USERAUDIT_FROM = " tblUserAudit ";
		#endregion
		/// <summary>
		/// Created in the constructor, so each adaptor instance has its own list rather than
		/// sharing one.
		/// </summary>
		private CKeyValueList moPHCache;
		public CDBMSSQL()
		{
			this.moPHCache = new CKeyValueList();
		}

		/// <summary>
		/// Level 70 yields the always-true 1=1, level 0 the always-false 1=2, and each listed level
		/// in between delegates to one GetAC builder. Any other value returns an empty string,
		/// which a caller splicing the result must handle. psOUGroups is passed only to the two
		/// organization unit levels; for example, level 55 with psOUGroups "3,7" gives a predicate
		/// starting OwningGroupID IN (3,7).
		/// </summary>
		public string AccessCheckCondition(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plAccessLevel, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			string modelReturn = String.Empty;
			if (plAccessLevel == 70)
			{
				modelReturn = "1=1";
			}
			else if (plAccessLevel == 60)
			{
				modelReturn = GetACRestrictedOrg(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 55)
			{
				modelReturn = GetACOrganizationUnit(plUserID, plPrimaryGroupID, psOUGroups, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 54)
			{
				modelReturn = GetACRestrictedOrganizationUnit(plUserID, plPrimaryGroupID, psOUGroups, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 50)
			{
				modelReturn = GetACOwningGroup(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 40)
			{
				modelReturn = GetACRestrictedOG(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 30)
			{
				modelReturn = GetACOwner(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 20)
			{
				modelReturn = GetACRestrictedOwner(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 10)
			{
				modelReturn = GetACShare(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);
			}
			else if (plAccessLevel == 0)
			{
				modelReturn = "1=2";
			}
			return modelReturn;
		}

		/// <summary>
		/// CASE_INSENSITIVE answers false and TABLE_LOCK_WRITE answers true; every other attribute
		/// answers false through the initial value.
		/// </summary>
		public bool DBAttributes(DBAttributeEnum peAttribute)
		{
			bool modelReturn = false;
			if (peAttribute == DBAttributeEnum.CASE_INSENSITIVE)
			{
				modelReturn = false;
			}
			else if (peAttribute == DBAttributeEnum.TABLE_LOCK_WRITE)
			{
				modelReturn = true;
			}
			return modelReturn;
		}

		/// <summary>
		/// A new CMSSqlSPManager is built on every call and its result is returned unchanged; no
		/// manager instance is kept between calls.
		/// </summary>
		public int ExecuteStoredProcedure(IPersistContext poPersistCtx, int plStoredProcedureID, object poSender, IArguments poArguments)
		{
			CMSSqlSPManager oSpMgr = new CMSSqlSPManager();
			return oSpMgr.ExecuteStoredProcedure(poPersistCtx, plStoredProcedureID, poSender, poArguments);
		}

		/// <summary>
		/// Always returns 0 and ignores both arguments.
		/// </summary>
		public int HandleError(object Sender, IArguments IArgument)
		{
			return 0;
		}

		/// <summary>
		/// Only DocumentApproval, DraftArea, Audit and OC report true.
		/// </summary>
		public bool IsSupported(DBFeatureEnum peFeature)
		{
			return (peFeature == DBFeatureEnum.DocumentApproval || peFeature == DBFeatureEnum.DraftArea || peFeature == DBFeatureEnum.Audit || peFeature == DBFeatureEnum.OC);
		}

		/// <summary>
		/// Square brackets are SQL Server's identifier delimiters, so Order becomes [Order] and can
		/// be used despite being a reserved word; the text inside is not altered.
		/// </summary>
		public string Box(string psParameter)
		{
			return "[" + psParameter + "]";
		}

		/// <summary>
		/// Booleans are emitted as the unquoted digits 1 and 0, which SQL Server compares against
		/// bit columns.
		/// </summary>
		public string DBBool(bool pbBoolean)
		{
			if (pbBoolean)
			{
				return "1";
			}
			else
			{
				return "0";
			}
		}

		/// <summary>
		/// The backslashes make the quotes and colons literal, so the culture's time separator
		/// cannot replace the colons. HH gives a 24-hour clock, and the result has a space on each
		/// side of the quoted value.
		/// </summary>
		public string DBDateTime(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\\'yyyyMMdd HH\\:mm\\:ss\\\' ");
		}

		public string DBDate(DateTime pdDateTime)
		{
			return pdDateTime.ToString(" \\\'yyyyMMdd\\\' ");
		}

		/// <summary>
		/// Same steps as DBString, but the result carries the N prefix that marks a Unicode literal
		/// in SQL Server; null or empty input gives N''.
		/// </summary>
		public string DBStringW(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
		{
			string modelReturn = String.Empty;
			if (String.IsNullOrEmpty(psParameterValue))
			{
				return "N''";
			}
			string psResult = psParameterValue;
			psResult = psResult.Replace('\0'.ToString(), "");
			// Quotes are doubled before truncation, so the length limit counts escaped text:
			// O'Neil becomes O''Neil, seven characters.
			psResult = psResult.Replace("'", "''");
			if (!pbIsLargeText && (psResult.Length > plLength))
			{
				psResult = psResult.Substring(0, plLength);
			}
			// ECM-162, if the last char is the separate "'", remove it from the result string.
			if (EndsWithOddQuoteRun(psResult))
			{
				// Truncation can split an escaped pair and leave one quote that would close the
				// literal early; an odd run of final quotes loses its last quote. With plLength
				// 4, abc'd escapes to abc''d, is cut to abc', and ends as abc, giving N'abc'.
				psResult = psResult.Substring(0, psResult.Length - 1);
			}
			modelReturn = "N'" + psResult + "'";
			return modelReturn;
		}

		internal static bool EndsWithOddQuoteRun(string psText)
		{
			int lCount = 0;
			while (lCount < psText.Length && psText[psText.Length - 1 - lCount] == '\'')
			{
				lCount++;
			}
			return (lCount % 2) == 1;
		}

		/// <summary>
		/// The time of day is joined to the fixed date text 18991230 inside the quotes; unlike
		/// DBDateTime, no spaces surround the result.
		/// </summary>
		public string DBTime(DateTime pdDateTime)
		{
			return pdDateTime.ToString("\\\'18991230 HH\\:mm\\:ss\\\'");
		}

		/// <summary>
		/// Thousand separators are dropped, the culture's decimal separator becomes '.', and
		/// digits, uppercase E and signs pass through one character at a time. With ',' as the
		/// decimal separator and '.' for thousands, -1.234,5 becomes -1234.5. On rejected input the
		/// method calls RaiseError with 8193 and, if that returns, yields an empty string.
		/// </summary>
		public string DBNumber(string psNumberstr)
		{
			var sData = new System.Text.StringBuilder();
			string sNext = string.Empty;
			bool bPoint = false;
			bool bSymbol = false;
			string sRepPoint = modGeneral.GetDecimalSeparator();
			string sThousandSep = modGeneral.GetThousandSeparator();
			string sTempvalue = psNumberstr.Trim();
			// Separators are removed before validation, so they are accepted anywhere; with ','
			// for thousands, 1,2,3 gives 123.
			sTempvalue = sTempvalue.Replace(sThousandSep, "");
			if (String.IsNullOrEmpty(sTempvalue))
			{
				modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
				return string.Empty;
			}

			int lIndex = sTempvalue.Length;
			int i = 0;
			while (i < lIndex)
			{
				// Loop thru Each character passed.
				sNext = sTempvalue.Substring(i, 1);
				// Only the first decimal separator is accepted; a second one is rejected.
				if (sNext == sRepPoint) // Logically only one decimal point should be allowed.
				{
					if (bPoint)
					{
						modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
						return string.Empty;
					}
					else
					{
						sData.Append(@".");
						bPoint = true;
					}
				}
				else if (@"+-0123456789E".IndexOf(sNext) >= 0) // Allowed: 1234567890E values.
				{
					// Allowed: 1234567890+- values with exception like 34+23 or 34-54.
					if (sNext == "+" || sNext == "-")
					{
						// A sign is accepted at position 0 or directly after E. At i = 0 the left
						// side is false, so && never evaluates Substring(i - 1). For 1E-5 the '-'
						// follows E and passes; for 5-3 it follows '5' and is rejected.
						if (((i != 0) | bSymbol) && sTempvalue.Substring(i - 1, 1) != "E")
						{
							modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
							return string.Empty;
						}
						else
						{
							// Once a sign has been seen, any later sign must follow E.
							bSymbol = true;
						}

					}
					sData.Append(sNext);
				}
				else // Invalide character was passed!
				{
					// A lowercase e, an inner space or any other symbol ends here.
					modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber");
					return string.Empty;
				}
				i++;
			}
			return sData.ToString();
		}

		/// <summary>
		/// Null or empty input gives ''. NUL characters are removed, quotes are doubled, and the
		/// text is cut to plLength unless pbIsLargeText is set. A lone trailing quote left by the
		/// cut is dropped, so it's becomes 'it''s'.
		/// </summary>
		public string DBString(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
		{
			string modelReturn = String.Empty;
			if (String.IsNullOrEmpty(psParameterValue))
			{
				return "''";
			}
			string psResult = psParameterValue;
			psResult = psResult.Replace('\0'.ToString(), "");
			psResult = psResult.Replace("'", "''");
			if (!pbIsLargeText && (psResult.Length > plLength))
			{
				psResult = psResult.Substring(0, plLength);
			}
			// ECM-162, if the last char is the separate "'", remove it from the result string.
			if (EndsWithOddQuoteRun(psResult))
			{
				// With plLength 3, ab'c escapes to ab''c, is cut to ab', and becomes ab, giving
				// 'ab'.
				psResult = psResult.Substring(0, psResult.Length - 1);
			}
			modelReturn = "'" + psResult + "'";
			return modelReturn;
		}

		/// <summary>
		/// Always returns -1.
		/// </summary>
		public int MaxBLOBSize()
		{
			return -1;
		}

		/// <summary>
		/// Both casts require a CQuery and an IDB; any other implementation throws
		/// InvalidCastException.
		/// </summary>
		public string PrepareSQL(IPersistContext poDB, IQuery poQuery)
		{
			string modelReturn = String.Empty;

			var oQuery = (CQuery)poQuery;
			IDB oDB = (IDB)poDB;

			CEntity oEntity = oDB.Schema.Entities.GetEntityBySchemaName(oQuery.EntityName);

			// Prepare runs on every path, so each builder receives a query already prepared
			// against this database.
			oQuery.Prepare(oDB);

			// The type code is tested first, so an entity with code 28 uses the attribute builder
			// whatever its EntityType.
			if (oEntity.EntityTypeCode == 28)
			{
				modelReturn = PrepareAttributeSQL(poDB, (CQuery)poQuery);
			}
			else if (oEntity.EntityType == EntityTypeEnum.etDocTypeEntity
				|| oEntity.EntityType == EntityTypeEnum.etDocumentEntity
				|| oEntity.EntityType == EntityTypeEnum.etDocumentDraftEntity
				|| oEntity.EntityType == EntityTypeEnum.etDocTypeDraftEntity)
			{
				modelReturn = PrepareDocTypeSQL(poDB, (CQuery)poQuery);
			}
			else
			{
				modelReturn = PrepareSQLEx(poDB, (CQuery)poQuery);
			}
			return modelReturn;
		}

		/// <summary>
		/// The row qualifies when no user deny covers all requested bits, and in addition one of
		/// these holds: the row has no label; its label has no entry that applies to the caller and
		/// shares none of the bits; its label grants all the bits to the caller; or an allow share
		/// grants them.
		/// </summary>
		private string GetACRestrictedOrg(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			string modelReturn = string.Empty;

			// tblExtLabelAce rows are matched on the code from moddmsHelper.GetBaseEntityTypeCode,
			// so the argument is replaced before any text is built.
			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			// Only a deny entry naming this user counts, and its mask must hold every requested
			// bit. With plPermissionBitValue 6, a deny mask of 4 gives 4 & 6 = 4, not 6, so the
			// row stays; a mask of 7 gives 6 and removes it.
			modelReturn = " NOT EXISTS (SELECT 1"
				+ "              FROM  tblExtLabelAce AS R2Me"
				+ "              WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() + " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = " + ((int)PrincipalTypeEnum.ptUser).ToString()
				+ " AND R2Me.AceAccessTypeMask = " + ((int)AceAccessTypeMaskEnum.amDeny).ToString()
				+ " AND (R2Me.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = " + plPermissionBitValue.ToString() + ")";

			// An entry applies to the caller through any of these: the owner attribute when
			// OwnerID is the user; the world attribute; the owning-group attribute when
			// OwningGroupID equals plPrimaryGroupID; the user directly; or any id in psUserGroups.
			// An applying entry with mask 1 against 6 gives 0 and blocks this branch.
			modelReturn += " AND ("
				+ "       (" + psEntityName + ".SecurityLabelID IS NULL"
				+ "        OR   NOT EXISTS (SELECT 1"
				+ "                     FROM tblSecurityLabelAce"
				+ "                     WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = 0"
				+ " AND  ((tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaOwner).ToString() + " AND tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + " AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "                        OR (tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaWorld).ToString() + " AND tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + ")"
				+ " OR  (tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaOwningGroup).ToString() + " AND "
				+ " tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString()
				+ ") OR (tblSecurityLabelAce.PrincipalType = "
				+ ((int)PrincipalTypeEnum.ptUser).ToString() + " AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                       OR (tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptGroup).ToString() + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "                    )"
				+ "       )";

			// An applying label entry must hold all requested bits, for example 7 & 6 = 6. A row
			// with a NULL SecurityLabelID matches no entry here.
			modelReturn += "  OR  EXISTS (SELECT 1"
				+ "               FROM tblSecurityLabelAce"
				+ "               WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
				+ " AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = " + plPermissionBitValue.ToString()
				+ " AND  ((tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaOwner).ToString() + " AND tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + " AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
				+ "                  OR (tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaWorld).ToString() + " AND tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + ")"
				+ " OR  (tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaOwningGroup).ToString() + " AND "
				+ " tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString()
				+ ") OR (tblSecurityLabelAce.PrincipalType = "
				+ ((int)PrincipalTypeEnum.ptUser).ToString() + " AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
				+ "                 OR (tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptGroup).ToString() + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
				+ "              )";


			// psUserGroups is spliced into IN (...) as text, so it must be a non-empty
			// comma-separated list of integer ids. An empty string yields IN (), which does not
			// parse. psEntityName and psPrimaryKey are also inserted verbatim.
			modelReturn += " OR   EXISTS  (SELECT 1"
				+ "                FROM  tblExtLabelAce AS Share2Me"
				+ "                WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString()
				+ "  AND Share2Me.AceAccessTypeMask = " + ((int)AceAccessTypeMaskEnum.amAllow).ToString()
				+ " AND (Share2Me.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = " + plPermissionBitValue.ToString()
				+ " AND  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = " + ((int)PrincipalTypeEnum.ptUser).ToString() + ")"
				+ "                   OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)PrincipalTypeEnum.ptGroup).ToString() + "))"
				+ "                )"
				+ "     )";

			return modelReturn;
		}

		/// <summary>
		/// A row whose OwningGroupID is in psOUGroups qualifies without deny or permission checks.
		/// Otherwise it needs no covering user deny plus a grant through the label or an allow
		/// share. Unlike the restricted organization level, having no label grants nothing by
		/// itself.
		/// </summary>
		private string GetACOrganizationUnit(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
		{
			string modelReturn = string.Empty;

			plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

			//(OwningGroup in OwningUnits) OR (No Deny Label) AND (Grant Label OR Org Entry)
			modelReturn = "" + psEntityName + ".OwningGroupID IN (" + psOUGroups + ") ";

			modelReturn += " OR (       NOT EXISTS (SELECT 1"
				+ "                   FROM  tblExtLabelAce AS R2Me"
				+ "                   WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
				+ " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString() + " AND R2Me.PrincipalID = " + plUserID.ToString()
				+ "  AND R2Me.PrincipalType = " + ((int)PrincipalTypeEnum.ptUser).ToString()
				+ " AND R2Me.AceAccessTypeMask = " + ((int)AceAccessTypeMaskEnum.amDeny).ToString()
				+ " AND (R2Me.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = " + plPermissionBitValue.ToString() + ")";

			modelReturn += "      AND (            EXISTS (SELECT 1"
			+ "                    FROM tblSecurityLabelAce"
			+ "                    WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID"
			+ " AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = " + plPermissionBitValue.ToString()
			+ " AND  ((tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaOwner).ToString() + " AND tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + " AND " + psEntityName + ".OwnerID = " + plUserID.ToString() + ")"
			+ "                       OR (tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaWorld).ToString() + " AND tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + ")"
			+ " OR  (tblSecurityLabelAce.PrincipalID = " + ((int)PrincipalIDAttributeEnum.ptaOwningGroup).ToString() + " AND "
			+ " tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptAttribute).ToString() + " AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID.ToString()
			+ ") OR (tblSecurityLabelAce.PrincipalType = "
			+ ((int)PrincipalTypeEnum.ptUser).ToString() + " AND tblSecurityLabelAce.PrincipalID = " + plUserID.ToString() + ")"
			+ "                      OR (tblSecurityLabelAce.PrincipalType = " + ((int)PrincipalTypeEnum.ptGroup).ToString() + " AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + ")))"
			+ "                    )";

			// The closing text ends the EXISTS, the group opened by AND ( and the OR ( after the
			// OU test; edits must keep that count balanced.
			modelReturn += "      OR   EXISTS  (SELECT 1"
			+ "                     FROM  tblExtLabelAce AS Share2Me"
			+ "                     WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey
			+ " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode.ToString()
			+ "  AND Share2Me.AceAccessTypeMask = " + ((int)AceAccessTypeMaskEnum.amAllow).ToString()
			+ " AND (Share2Me.PermissionBitMask & " + plPermissionBitValue.ToString() + ") = " + plPermissionBitValue.ToString()
			+ " AND  ((Share2Me.PrincipalID = " + plUserID.ToString() + " AND Share2Me.PrincipalType = " + ((int)PrincipalTypeEnum.ptUser).ToString() + ")"
			+ "                        OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = " + ((int)PrincipalTypeEnum.ptGroup).ToString() + "))"
			+ "                    )"
			+ "          )"
			+ "     )";

			return modelReturn;
		}


	}

}
