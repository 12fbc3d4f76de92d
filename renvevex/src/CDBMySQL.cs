/*
 * Holds the MySQL adaptor. It supplies fixed COUNT, key and FROM fragments for each entity view,
 * answers dialect questions about features and attributes, formats booleans, dates, numbers and
 * strings as SQL literals, and routes prepared queries to the attribute, document-type or general
 * SQL builder. AccessCheckCondition is the entry point for row security. It maps an access level
 * to a WHERE fragment, built from per-user deny rows and shares in tblExtLabelAce and from
 * security-label ACEs. The returned strings are pasted into larger statements, so every
 * caller-supplied list, alias and key name must already be valid SQL text.
 */
using System;
using System.Text;
using dmsHelper;

namespace renvevex
{
    partial class CDBMySQL : dmsHelper.IDBAdaptor
    {

        /// <summary>
        /// Each view is described by a triple: a COUNT column aliased ListCount for totals, the key
        /// column aliased OID for identity lists, and the FROM clause. Every fragment carries
        /// surrounding spaces so the pieces can be concatenated without extra separators.
        /// </summary>
        const string VIEW_AUDITTRAIL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_AUDITTRAIL_ATTRIBUTE_OID = " tblAuditTrail.AuditTrailID AS OID ";
        const string VIEW_AUDITTRAIL_FROM = " tblAuditTrail ";
        const string VIEW_AUDITEVENT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_AUDITEVENT_ATTRIBUTE_OID = " tblAuditEvent.EventID AS OID ";
        const string VIEW_AUDITEVENT_FROM = " tblAuditEvent ";
        const string VIEW_ENCRYPTION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ENCRYPTION_ATTRIBUTE_OID = " tblEncryption.EncryptionID AS OID ";
        const string VIEW_ENCRYPTION_FROM = " tblEncryption ";
        /// <summary>
        /// Counts non-null DocumentID values across the joined rows of VIEW_DOC_FROM. Because the
        /// join is an inner join on DocumentID, this is every joined row.
        /// </summary>
        const string VIEW_DOC_ATTRIBUTE_COUNT = " COUNT(tblDocument.DocumentID)  AS ListCount ";
        const string VIEW_DOC_ATTRIBUTE_OID = " tblDocument.DocumentID  AS OID ";
        /// <summary>
        /// Identity projection for documents supplies the title as the display name plus the
        /// version pair. EntityTypeCodeName is always NULL here, so any name for the type code must
        /// come from the caller.
        /// </summary>
        const string VIEW_DOC_ATTRIBUTE_IDENTITY = " tblDocument.DocumentID AS EntityObjectID,tblDocument.DocumentTitle AS EntityObjectIDName,tblDocument.DocTypeCode AS EntityTypeCode,NULL AS EntityTypeCodeName,tblDocument.MajorVersion AS MajorVersion,tblDocument.MinorVersion AS MinorVersion";
        /// <summary>
        /// Published documents are the positive DocumentIDs. The join keeps only version rows with
        /// FileMajorVersion = -1, so a document without such a row drops out of this view.
        /// </summary>
        const string VIEW_DOC_FROM = " tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID > 0 AND tblDocVersions.FileMajorVersion = -1) ";
        /// <summary>
        /// Mirrors VIEW_DOC_FROM but selects negative DocumentIDs, so the sign of the ID is what
        /// separates drafts from published documents. DocumentID 0 matches neither view.
        /// </summary>
        const string VIEW_DOC_DRAFT_FROM = " tblDocument INNER JOIN tblDocVersions ON (tblDocument.DocumentID = tblDocVersions.DocumentID AND tblDocument.DocumentID < 0 AND tblDocVersions.FileMajorVersion = -1) ";
        const string VIEW_DIRECTORY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_DIRECTORY_ATTRIBUTE_OID = " tblDirectory.DirectoryID AS OID ";
        const string VIEW_DIRECTORY_FROM = " tblDirectory ";
        const string VIEW_FILE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_FILE_ATTRIBUTE_OID = " tblDocVersions.FileID AS OID ";
        const string VIEW_FILE_FROM = " tblDocVersions ";
        const string VIEW_COMMENTS_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_COMMENTS_ATTRIBUTE_OID = " tblComment.CommentID AS OID ";
        const string VIEW_COMMENTS_FROM = " tblComment ";
        const string VIEW_FILESTORE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_FILESTORE_ATTRIBUTE_OID = " tblFileStore.FileStoreID AS OID ";
        const string VIEW_FILESTORE_FROM = " tblFileStore ";
        const string VIEW_FOLDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_FOLDER_ATTRIBUTE_OID = " tblFolder.FolderID AS OID ";
        const string VIEW_FOLDER_FROM = " tblFolder ";
        const string VIEW_TAG_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_TAG_ATTRIBUTE_OID = " tblTag.TagID AS OID ";
        const string VIEW_TAG_FROM = " tblTag ";
        const string VIEW_ANNOTATION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ANNOTATION_ATTRIBUTE_OID = " tblAnnotation.AnnotationID AS OID ";
        const string VIEW_ANNOTATION_FROM = " tblAnnotation ";
        const string VIEW_PROCESSLOG_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_PROCESSLOG_ATTRIBUTE_OID = " tblProcessLog.ProcessID AS OID ";
        const string VIEW_PROCESSLOG_FROM = " tblProcessLog ";
        const string VIEW_LISTDATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_LISTDATA_ATTRIBUTE_OID = " tblListData.ListDataID AS OID ";
        const string VIEW_LISTDATA_FROM = " tblListData ";
        const string VIEW_ENTITYMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ENTITYMETADATA_ATTRIBUTE_OID = " tblEntity.EntityID AS OID ";
        const string VIEW_ENTITYMETADATA_FROM = " tblEntity ";
        const string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ATTRIBUTEMETADATA_ATTRIBUTE_OID = " tblFieldList.FieldListID AS OID ";
        const string VIEW_ATTRIBUTEMETADATA_FROM = " tblFieldList ";
        const string VIEW_FIELDGROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_FIELDGROUP_ATTRIBUTE_OID = " tblFieldGroup.FieldGroupID AS OID ";
        const string VIEW_FIELDGROUP_FROM = " tblFieldGroup ";
        const string VIEW_FILETEMPLATE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_FILETEMPLATE_ATTRIBUTE_OID = " tblFileTemplates.FileTemplateID AS OID ";
        const string VIEW_FILETEMPLATE_FROM = " tblFileTemplates ";
        const string VIEW_STAMP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_STAMP_ATTRIBUTE_OID = " tblStamp.StampID AS OID ";
        const string VIEW_STAMP_FROM = " tblStamp ";
        const string VIEW_SAVEDREPORT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_SAVEDREPORT_ATTRIBUTE_OID = " tblReports.ReportID AS OID ";
        const string VIEW_SAVEDREPORT_FROM = " tblReports ";
        const string VIEW_SAVEDQUERY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_SAVEDQUERY_ATTRIBUTE_OID = " tblQueries.QueryID AS OID ";
        const string VIEW_SAVEDQUERY_FROM = " tblQueries ";
        const string VIEW_USER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_USER_ATTRIBUTE_OID = " tblUsers.UserID AS OID ";
        const string VIEW_USER_FROM = " tblUsers ";
        const string VIEW_GROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_GROUP_ATTRIBUTE_OID = " tblGroups.GroupID AS OID ";
        const string VIEW_GROUP_FROM = " tblGroups ";
        const string VIEW_SP_GROUP_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_SP_GROUP_ATTRIBUTE_OID = " tblSpecialGroups.SpecialGroupID AS OID ";
        const string VIEW_SP_GROUP_FROM = " tblSpecialGroups ";
        const string VIEW_ROLE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ROLE_ATTRIBUTE_OID = " tblRoles.RoleID AS OID ";
        const string VIEW_ROLE_FROM = " tblRoles ";
        const string VIEW_STRINGDATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_STRINGDATA_ATTRIBUTE_OID = " tblStringData.StringDataID AS OID ";
        const string VIEW_STRINGDATA_FROM = " tblStringData ";
        const string VIEW_SECURITYLABEL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_SECURITYLABEL_ATTRIBUTE_OID = " tblSecurityLabel.SecurityLabelID AS OID ";
        const string VIEW_SECURITYLABEL_FROM = " tblSecurityLabel ";
        const string VIEW_POLICY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_POLICY_ATTRIBUTE_OID = " tblPolicy.PolicyID AS OID ";
        const string VIEW_POLICY_FROM = " tblPolicy ";
        const string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ROLEPRIVILEGELINK_ATTRIBUTE_OID = " tblRolePrivilegeLink.RolePrivilegeLinkID AS OID ";
        const string VIEW_ROLEPRIVILEGELINK_FROM = " tblRolePrivilegeLink ";
        const string VIEW_CLIENTCACHE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_CLIENTCACHE_ATTRIBUTE_OID = " tblClientCache.CacheItemID AS OID ";
        const string VIEW_CLIENTCACHE_FROM = " tblClientCache ";
        const string VIEW_REMINDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_REMINDER_ATTRIBUTE_OID = " tblReminder.ReminderID AS OID ";
        const string VIEW_REMINDER_FROM = " tblReminder ";
        const string VIEW_ENTITYREMINDER_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ENTITYREMINDER_ATTRIBUTE_OID = " tblEntityReminderLink.EntityReminderLinkID AS OID ";
        const string VIEW_ENTITYREMINDER_FROM = " tblEntityReminderLink ";
        const string VIEW_DBLIST_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_DBLIST_ATTRIBUTE_OID = " tblDBList.DBListID AS OID ";
        const string VIEW_DBLIST_FROM = " tblDBList ";
        const string VIEW_SECUREENTITY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_SECUREENTITY_ATTRIBUTE_OID = " tblSecureEntity.SecureEntityID AS OID ";
        const string VIEW_SECUREENTITY_FROM = " tblSecureEntity ";
        const string VIEW_REGISTRY_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_REGISTRY_ATTRIBUTE_OID = " tblRegistry.RegistryItemID AS OID ";
        const string VIEW_REGISTRY_FROM = " tblRegistry ";
        const string VIEW_ENTITYLINK_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_ENTITYLINK_ATTRIBUTE_OID = " tblEntityLink.EntityLinkID AS OID ";
        const string VIEW_ENTITYLINK_FROM = " tblEntityLink ";
        const string VIEW_RETENTIONLABEL_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_RETENTIONLABEL_ATTRIBUTE_OID = " tblRetentionLabel.RetentionLabelID AS OID ";
        const string VIEW_RETENTIONLABEL_FROM = " tblRetentionLabel ";

        const string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_CALLOUTSUBSCRIPTION_ATTRIBUTE_OID = " tblCalloutSubscription.CalloutSubscriptionID AS OID ";
        const string VIEW_CALLOUTSUBSCRIPTION_FROM = " tblCalloutSubscription ";

        const string VIEW_SCHEDULE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_SCHEDULE_ATTRIBUTE_OID = " tblSchedule.ScheduleID AS OID ";
        const string VIEW_SCHEDULE_FROM = " tblSchedule ";

        const string VIEW_JOBMETADATA_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_JOBMETADATA_ATTRIBUTE_OID = " tblJobMetadata.JobMetadataID AS OID ";
        const string VIEW_JOBMETADATA_FROM = " tblJobMetadata ";

        const string VIEW_JOBQUEUE_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_JOBQUEUE_ATTRIBUTE_OID = " tblJobQueue.JobQueueID AS OID ";
        const string VIEW_JOBQUEUE_FROM = " tblJobQueue ";

        const string VIEW_RECORDSERIES_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_RECORDSERIES_ATTRIBUTE_OID = " tblRecordSeries.RecordSeriesID AS OID ";
        const string VIEW_RECORDSERIES_FROM = " tblRecordSeries ";

        const string VIEW_USERAUDIT_ATTRIBUTE_COUNT = " COUNT(*) AS ListCount ";
        const string VIEW_USERAUDIT_ATTRIBUTE_OID = " tblUserAudit.AuditID AS OID ";
        const string VIEW_USERAUDIT_FROM = " tblUserAudit ";

        /// <summary>
        /// Key/value list created per adaptor instance in the constructor, so it is never null once
        /// an instance exists and is not shared between instances.
        /// </summary>
        private CKeyValueList moPHCache;
        public CDBMySQL()
        {
            moPHCache = new CKeyValueList();

        }
        /// <summary>
        /// Maps an access level to a WHERE fragment by exact match: 70 yields the always-true 1=1,
        /// 0 the always-false 1=2, and 60, 55, 54, 50, 40, 30, 20 and 10 each call their own
        /// builder. Any other level, for example 45, falls through every branch and returns an
        /// empty string, so callers must not expect the nearest lower level. psUserGroups and
        /// psOUGroups are pasted verbatim into IN (...), so they must be non-empty comma-separated
        /// ID lists.
        /// </summary>
        public string AccessCheckCondition(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plAccessLevel, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            // Stays empty unless one of the listed levels matches.
            string strACConditionString = string.Empty;

            // Level 70 applies no row filter at all.
            if ((plAccessLevel == 70))
            {
                strACConditionString = "1=1";
            }
            else
            {
                if ((plAccessLevel == 60))
                {
                    strACConditionString = GetACRestrictedOrg(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);

                }
                else
                {
                    if ((plAccessLevel == 55))
                    {
                        strACConditionString = GetACOrganizationUnit(plUserID, plPrimaryGroupID, psOUGroups, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);

                    }
                    else
                    {
                        if ((plAccessLevel == 54))
                        {
                            strACConditionString = GetACRestrictedOrganizationUnit(plUserID, plPrimaryGroupID, psOUGroups, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);

                        }
                        else
                        {
                            if ((plAccessLevel == 50))
                            {
                                strACConditionString = GetACOwningGroup(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);

                            }
                            else
                            {
                                if ((plAccessLevel == 40))
                                {
                                    strACConditionString = GetACRestrictedOG(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);

                                }
                                else
                                {
                                    if ((plAccessLevel == 30))
                                    {
                                        strACConditionString = GetACOwner(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);


                                    }
                                    else
                                    {
                                        if ((plAccessLevel == 20))
                                        {
                                            strACConditionString = GetACRestrictedOwner(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);


                                        }
                                        else
                                        {
                                            if ((plAccessLevel == 10))
                                            {
                                                strACConditionString = GetACShare(plUserID, plPrimaryGroupID, psUserGroups, plPermissionBitValue, psEntityName, psPrimaryKey, plEntityTypeCode);


                                            }
                                            else
                                            {
                                                if ((plAccessLevel == 0))
                                                {
                                                    // Level 0 hides every row while still producing a
                                                    // syntactically valid condition.
                                                    strACConditionString = "1=2";


                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return strACConditionString;
        }
        /// <summary>
        /// dbNumericLeadingZero is explicitly false, dbCaseSensitiveCompare is true, and every
        /// other attribute falls back to false.
        /// </summary>
        public bool DBAttributes(dmsHelper.DBAttributeEnum peAttribute)
        {
            bool result = false;

            if (peAttribute == dmsHelper.DBAttributeEnum.dbNumericLeadingZero)
            {
                result = false;
            }
            else
            {
                if (peAttribute == dmsHelper.DBAttributeEnum.dbCaseSensitiveCompare)
                {
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Creates a fresh CMySQLSPManager per call and returns its result unchanged, so no
        /// stored-procedure manager state survives between calls made through this adaptor.
        /// </summary>
        public int ExecuteStoredProcedure(dmsHelper.IPersistContext poPersistCtx, int plStoredProcedureID, object poSender, dmsHelper.IArguments poArguments)
        {
            CMySQLSPManager objSPManager = new CMySQLSPManager();
            return (objSPManager.ExecuteStoredProcedure(poPersistCtx, plStoredProcedureID, poSender, poArguments));
        }
        /// <summary>
        /// Returns 0 for every sender and argument without inspecting them.
        /// </summary>
        public int HandleError(object Sender, dmsHelper.IArguments IArgument)
        {
            return 0;
        }
        /// <summary>
        /// Only these four features report true; any other DBFeatureEnum value returns false.
        /// </summary>
        public bool IsSupported(dmsHelper.DBFeatureEnum peFeature)
        {
            return
                peFeature == dmsHelper.DBFeatureEnum.dbFullTextSearch ||
                peFeature == dmsHelper.DBFeatureEnum.dbPercentageText ||
                peFeature == dmsHelper.DBFeatureEnum.dbStoredProcedure ||
                peFeature == dmsHelper.DBFeatureEnum.dbCursorIterator;
        }
        /// <summary>
        /// Quotes an identifier with MySQL backticks and leaves its content untouched, so a table
        /// or column name that is a reserved word can still be used.
        /// </summary>
        public string Box(string psParameter)
        {
            return "`" + psParameter + "`";
        }
        /// <summary>
        /// Booleans become the numeric literals 1 and 0, which MySQL accepts for boolean and
        /// TINYINT columns.
        /// </summary>
        public string DBBool(bool pbBoolean)
        {
            return pbBoolean ? "1" : "0";
        }
        /// <summary>
        /// The backslashes make the single quotes and colons literal, so ':' is used even when the
        /// culture has another time separator. The result is a quoted literal with a space on each
        /// side, a four-digit year and a 24-hour clock, ready to splice into SQL.
        /// </summary>
        public string DBDateTime(DateTime pdDateTime)
        {
            return pdDateTime.ToString(" \\'yyyy-MM-dd HH\\:mm\\:ss\\' ");
        }
        /// <summary>
        /// Same literal shape as DBDateTime but with the date part only, again padded with a space
        /// on each side.
        /// </summary>
        public string DBDate(DateTime pdDateTime)
        {
            return pdDateTime.ToString(" \\'yyyy-MM-dd\\' ");
        }
        /// <summary>
        /// Keeps only the time of day and attaches it to a fixed base date written into the format
        /// string. There is no padding space here, and two spaces separate date and time.
        /// </summary>
        public string DBTime(DateTime pdDateTime)
        {
            return pdDateTime.ToString("\\'1899-12-30  HH\\:mm\\:ss\\'");
        }
        /// <summary>
        /// Turns a number typed in the current culture into MySQL numeric text. Thousand separators
        /// are removed, the decimal separator becomes '.', and only digits, '+', '-' and an
        /// uppercase 'E' are kept. Example with '.' as thousand and ',' as decimal separator: '
        /// 1.234,5E+3 ' becomes 1234.5E+3. Rejected input goes through RaiseError, and an empty
        /// string is returned if control comes back. psNumberstr must not be null, since Trim is
        /// called on it first.
        /// </summary>
        public string DBNumber(string psNumberstr)
        {
            StringBuilder poStrBuilder = new StringBuilder();
            string poChar = string.Empty;
            bool hasDecimalSeparator = false;
            bool hasSignal = false;
            // Cultura en curso
            string decimalSeparator = modGeneral.GetDecimalSeparator();
            string thousandSeparator = modGeneral.GetThousandSeparator();
            // Algoritmo de correccion del numero.
            string formattedNumber = psNumberstr.Trim();
            // Trim the string and removed all thousand separator
            formattedNumber = formattedNumber.Replace(thousandSeparator, "");

            // If the formatted number has null size the raise an error and exit
            if (string.IsNullOrEmpty(formattedNumber))
            {
                // Input that is blank, or that consisted only of thousand separators, is rejected
                // here before the character scan.
                modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber", Array.Empty<string>());
                return string.Empty;
            }
            // En la cadena de entrada puede aparecer: ',' ( signo decimal) seguido o no de parte decimal. Hay que cambiarlo por '.'
            // '+' o '-' que pueden aparecer en cualquier posicion hasta que aparezca la E
            // 0, 1, 2, 3, 4, 5, 6, 7, 8 o 9 cualquier digito
            // 'E' aparece solamente una vez en la cadena con su signo el cual puede ser '+' o '-'

            for (int i = 0, loopTo = formattedNumber.Length; i < loopTo; i++)
            {
                poChar = formattedNumber.Substring(i, 1);
                if ((poChar ?? "") == (decimalSeparator ?? ""))
                {
                    // A second decimal separator, as in 1,2,3 with ',' as separator, rejects the
                    // input.
                    if (hasDecimalSeparator)
                    {
                        modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber", Array.Empty<string>());
                        return string.Empty;
                    }
                    else
                    {
                        poStrBuilder.Append(".");
                        hasDecimalSeparator = true;
                    }
                }
                else if ("+-0123456789E".IndexOf(poChar) >= 0)
                {
                    if (poChar == "+" || poChar == "-")
                    {
                        // A sign is accepted only at position 0 or straight after an 'E'. At i ==
                        // 0 the left operand is false, so && skips the Substring(i - 1) call that
                        // would otherwise index -1. For i > 0 the left side is always true and
                        // only the preceding 'E' decides, so -1E-5 passes while 1-5 fails.
                        if ((!(i == 0) | hasSignal) && formattedNumber.Substring(i - 1, 1) != "E")
                        {
                            modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber", Array.Empty<string>());
                            return string.Empty;
                        }
                        hasSignal = true;
                    }
                    poStrBuilder.Append(poChar);
                }
                else
                {
                    // Any other character rejects the whole input, including lowercase 'e', a
                    // space inside the number or a currency symbol.
                    modErrorHandling.RaiseError(modErrorNumbers.PARSE_NUMBER_ERROR, "DBNumber", Array.Empty<string>());
                    return string.Empty;
                }
            }

            return poStrBuilder.ToString();
        }
        /// <summary>
        /// Builds a single-quoted MySQL string literal. NUL characters are dropped, single quotes
        /// are doubled, and backslashes are doubled because MySQL treats backslash as an escape
        /// inside string literals by default. Escaping happens before the length cut, so plLength
        /// limits the escaped text. Example with plLength 3: ab'c escapes to ab''c, is cut to ab',
        /// loses the lone trailing quote to become ab, and returns 'ab'. Null or empty input gives
        /// ''.
        /// </summary>
        public string DBStringW(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
        {
            if (string.IsNullOrEmpty(psParameterValue))
                return "''";
            string result = psParameterValue.Replace('\0'.ToString(), "");
            result = result.Replace("'", "''");
            result = result.Replace("\\", "\\\\");
            // pbIsLargeText bypasses the limit entirely, so large text keeps its full escaped
            // length.
            if (!pbIsLargeText && result.Length > plLength)
                result = result.Substring(0, plLength);
            // A cut through a doubled quote or backslash pair leaves an odd trailing run, which
            // would break the literal, so that last character is dropped; an intact pair such as
            // x'' stays as is.
            result = TrimSplitEscape(result);

            return "'" + result + "'";
        }
        /// <summary>
        /// Performs exactly the same escaping, truncation and quoting steps as DBStringW, in the
        /// same order, so for any input both return identical literals.
        /// </summary>
        public string DBString(string psParameterValue, bool pbIsLargeText = false, int plLength = 255)
        {
            if (string.IsNullOrEmpty(psParameterValue))
                return "''";

            string result = psParameterValue.Replace('\0'.ToString(), "");
            result = result.Replace("'", "''");
            result = result.Replace("\\", "\\\\");
            if (!pbIsLargeText && result.Length > plLength)
                result = result.Substring(0, plLength);
            result = TrimSplitEscape(result);

            return "'" + result + "'";
        }
        private static string TrimSplitEscape(string psValue)
        {
            if (psValue.Length == 0)
                return psValue;
            char lastChar = psValue[psValue.Length - 1];
            if (lastChar != '\'' && lastChar != '\\')
                return psValue;
            int run = 0;
            while (run < psValue.Length && psValue[psValue.Length - 1 - run] == lastChar)
                run++;
            return (run % 2 == 1) ? psValue.Substring(0, psValue.Length - 1) : psValue;
        }
        /// <summary>
        /// Returns the fixed value -1 on every call without consulting the server.
        /// </summary>
        public int MaxBLOBSize()
        {
            return -1;
        }
        /// <summary>
        /// Routes a query to one of three SQL builders after preparing it. The casts require the
        /// concrete CQuery and IDB types, so other implementations of the interfaces fail with
        /// InvalidCastException. The entity is looked up by the query's EntityName in the schema of
        /// the same context.
        /// </summary>
        public string PrepareSQL(dmsHelper.IPersistContext poDB, dmsHelper.IQuery poQuery)
        {
            string result = string.Empty;
            CQuery poCQuery = (CQuery)poQuery;
            IDB loIDB = (IDB)poDB;
            CEntity loEntity = loIDB.Schema.Entities.GetEntityBySchemaName(poCQuery.EntityName);
            // Prepare runs before the branch, so whichever builder is chosen receives a query
            // already prepared against loIDB.
            poCQuery.Prepare(loIDB);

            // The type-code check comes first, so an entity with EntityTypeCode 28 uses
            // PrepareAttributeSQL whatever its EntityType. Otherwise the four document and
            // doc-type kinds, draft or not, go to PrepareDocTypeSQL.
            if (loEntity.EntityTypeCode == 28)
            {
                result = PrepareAttributeSQL(poDB, (CQuery)poQuery);
            }
            else if ((loEntity.EntityType == EntityTypeEnum.etDocTypeEntity || loEntity.EntityType == EntityTypeEnum.etDocumentEntity || loEntity.EntityType == EntityTypeEnum.etDocumentDraftEntity
                || loEntity.EntityType == EntityTypeEnum.etDocTypeDraftEntity))
            {
                result = PrepareDocTypeSQL(poDB, (CQuery)poQuery);
            }
            else
            {
                result = PrepareSQLEx(poDB, (CQuery)poQuery);
            }
            return result;
        }
        /// <summary>
        /// Builds the level 60 condition. A record is excluded outright when tblExtLabelAce holds a
        /// row for this user (PrincipalType 2) with AceAccessTypeMask 1 carrying every requested
        /// bit. Otherwise it is visible through its security label, through a label ACE granting
        /// all bits, or through a share row granting all bits. Bit tests use (mask &amp; v) = v, so
        /// with v = 6 a mask of 7 passes and a mask of 4 fails.
        /// </summary>
        private string GetACRestrictedOrg(int plUserID, int plPrimaryGroupID, string psUserGroups, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            string sql = string.Empty;

            // Converted by GetBaseEntityTypeCode before use because both tblExtLabelAce subqueries
            // compare it with BaseEntityTypeCode.
            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            // This NOT EXISTS is ANDed with everything that follows, so a matching deny row hides
            // the record even when a label or share would grant it.
            sql = " NOT EXISTS (SELECT 1 " +
                "             FROM  tblExtLabelAce AS R2Me " +
                "             WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " AND R2Me.PrincipalID = " + plUserID + "  AND R2Me.PrincipalType = 2 AND R2Me.AceAccessTypeMask = 1 AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")";

            // The label branch passes when the record has no SecurityLabelID, or when no
            // applicable ACE of its label has none of the requested bits. An ACE applies in five
            // cases: type 4 ID 1 when the record's OwnerID is the user; type 4 ID 3 for anyone;
            // type 4 ID 2 when OwningGroupID is the primary group; type 2 with the user's ID; or
            // type 1 with an ID in psUserGroups. Example with v = 6: an applicable ACE with mask 1
            // gives (1 & 6) = 0 and blocks this branch.
            sql = sql + " AND (" +
                    "       (" + psEntityName + ".SecurityLabelID IS NULL " +
                    "       OR   NOT EXISTS (SELECT 1 " +
                    "                     FROM tblSecurityLabelAce " +
                    "                     WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = 0 AND " +
                    " ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                    "                       OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)" +
                    " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ")" +
                    " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                    "                      OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))) " +
                    "                   ) " +
                    "      )";
            // Also admits the record when an applicable ACE of its label holds every requested
            // bit. Because the branches are ORed, this can grant access even when another
            // applicable ACE blocked the previous branch.
            sql = sql + "  OR  EXISTS (SELECT 1 " +
                "              FROM tblSecurityLabelAce " +
                "              WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " AND " +
                " ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                "                 OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)" +
                " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ")" +
                " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                "                OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))) " +
                "             )";

            // Share rows use AceAccessTypeMask 0 and match the user directly or any group in
            // psUserGroups. The final parenthesis closes the group opened after the deny check, so
            // the whole result reads: deny check AND (label OR label grant OR share).
            return sql + " OR   EXISTS  (SELECT 1 " +
                "               FROM  tblExtLabelAce AS Share2Me " +
                "               WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  AND Share2Me.AceAccessTypeMask = 0 AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " AND " +
                "  ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = 2) " +
                "                  OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1)) " +
                "               )     )";

        }
        /// <summary>
        /// Builds the level 55 condition. Any record whose OwningGroupID is in psOUGroups is
        /// visible with no further checks, the user's deny rows included. Other records must have
        /// no deny row for the user carrying all requested bits, and then need either an applicable
        /// label ACE holding every requested bit or a share granting every bit. Unlike level 60,
        /// unlabelled records get no pass: SecurityLabelID = NULL never matches, so outside the OU
        /// they rely on shares alone.
        /// </summary>
        private string GetACOrganizationUnit(int plUserID, int plPrimaryGroupID, string psOUGroups, string psUserGroups, int plPermissionBitValue, string psEntityName, string psPrimaryKey, int plEntityTypeCode)
        {
            string sql = string.Empty;

            plEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(plEntityTypeCode);

            // The result has a top-level OR, so when it is ANDed with other conditions it has to
            // be enclosed in parentheses to keep its meaning.
            sql = psEntityName + ".OwningGroupID IN (" + psOUGroups + ") ";
            sql = sql + " OR (" +
                     "       NOT EXISTS (SELECT 1 " +
                        "                  FROM  tblExtLabelAce AS R2Me " +
                        "                  WHERE R2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND R2Me.BaseEntityTypeCode = " + plEntityTypeCode + " AND R2Me.PrincipalID = " + plUserID + "  AND R2Me.PrincipalType = 2 AND R2Me.AceAccessTypeMask = 1 AND (R2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + ")";

            // The label test here only grants. An ACE must apply to the user by the same five
            // principal rules as level 60 and hold every requested bit; ACEs lacking the bits
            // block nothing.
            sql = sql + "      AND (" +
                  "            EXISTS (SELECT 1 " +
                         "                   FROM tblSecurityLabelAce " +
                         "                   WHERE tblSecurityLabelAce.SecurityLabelID = " + psEntityName + ".SecurityLabelID AND (tblSecurityLabelAce.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " AND " +
                        " ((tblSecurityLabelAce.PrincipalID = 1 AND tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwnerID = " + plUserID + ") " +
                         "                      OR (tblSecurityLabelAce.PrincipalID = 3 AND tblSecurityLabelAce.PrincipalType = 4)" +
                     " OR  (tblSecurityLabelAce.PrincipalID = 2 AND  tblSecurityLabelAce.PrincipalType = 4 AND " + psEntityName + ".OwningGroupID = " + plPrimaryGroupID + ")" +
                     " OR (tblSecurityLabelAce.PrincipalType = 2 AND tblSecurityLabelAce.PrincipalID = " + plUserID + ") " +
                    "                     OR (tblSecurityLabelAce.PrincipalType = 1 AND tblSecurityLabelAce.PrincipalID IN (" + psUserGroups + "))) " +
                "                   )";

            // The last three parentheses close, in order, the share EXISTS, the group opened after
            // the deny check, and the group opened after the OU test.
            return sql + "      OR   EXISTS  (SELECT 1 " +
                 "                    FROM  tblExtLabelAce AS Share2Me " +
                 "                    WHERE Share2Me.EntityObjectID = " + psEntityName + "." + psPrimaryKey + " AND Share2Me.BaseEntityTypeCode = " + plEntityTypeCode + "  AND Share2Me.AceAccessTypeMask = 0 AND (Share2Me.PermissionBitMask & " + plPermissionBitValue + ") = " + plPermissionBitValue + " AND " +
                 "  ((Share2Me.PrincipalID = " + plUserID + " AND Share2Me.PrincipalType = 2) " +
                     "                       OR (Share2Me.PrincipalID IN (" + psUserGroups + ")  AND Share2Me.PrincipalType = 1)) " +
                    "                   )          )     )";
        }
    }
}
