/*
 * Moves a data database forward one schema version at a time, ending at 3811. Each
 * UpgradeDataDBToN method first recurses into the previous step when the stored version is older.
 * It then applies its own changes only if the version string it gets back is exactly N-1. A step
 * opens a transaction, alters tables, audit events, string data or privilege settings, writes
 * version N through UpdateDataDBVersion and commits, so every version bump is committed on its own
 * before the caller's step begins. When the database's GUID differs from its master GUID, steps
 * also copy objects from the session's master database and raise the recorded master version. Any
 * other version is written back unchanged and passed up the chain, so no later step touches it.
 */
using dmsHelper;
using System;
using System.Data;

namespace renvevex
{
	#pragma warning disable 1591

    public partial class CDBUpgradeManager
    {
        /// <summary>
        /// Worked path: a database at 3808 calls UpgradeDataDBTo3810, which calls
        /// UpgradeDataDBTo3809; that step sees 3808, applies its changes and returns "3809";
        /// UpgradeDataDBTo3810 then gets "3809" and applies, and this method gets "3810" and
        /// applies, returning "3811".
        /// </summary>
        private string UpgradeDataDBTo3811(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string sNewDataDBVersion = string.Empty;
            string sDataDBVersion = string.Empty;

            // The progress value restarts at zero for this step while the maximum grows by 100, so
            // nested steps keep adding to one shared maximum.
            miProgressValue = 0;
            miMaxProgress += 100;
            ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

            // DBVersion is a string; Convert.ToInt32 throws FormatException on non-numeric text
            // before any transaction opens.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3810)
            {
                sDataDBVersion = UpgradeDataDBTo3810(poDB, poSessionCtx);
            }
            else
            {
                // The already-current version is used as is, so a database at 3810 skips the
                // recursion and goes straight to this step's changes.
                sDataDBVersion = poDB.DBVersion;
            }

            // The check is on the value returned by the recursion, not on poDB.DBVersion, so the
            // result of the lower steps decides whether this step runs.
            if (Convert.ToInt32(sDataDBVersion) == SDK_DATA_DB_VERSION_3810)
            {   // Version: 3810
                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3811));

                // The same database object is used through its IPersistContext interface for the
                // transaction calls.
                IPersistContext poDBCtx = poDB;

                poDBCtx.BeginTrans();

                // Master-version work runs only when this database's GUID differs from the master
                // GUID it records.
                if (poDB.DBGUID != poDB.MasterDBGuid)
                {
                    modGeneral.Log(LogHelper.LogType.ltInfo, null, null, string.Format("UpgradeMasterDB|UPDATE UpdateMasterDBVersion {0}", SDK_MASTER_DB_VERSION_4008));
                    // The master version is written inside the open transaction, so it is
                    // committed together with the data version below.
                    UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4008.ToString());
                }

                miProgressValue += 50;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE DB Version: 3811");
                // The version is written before the commit; both land in the same commit at the
                // next step.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3811.ToString());

                // Committing ends this step's transaction; a caller's later step opens its own.
                poDBCtx.EndTrans(TransactionEnum.teCommit);

                // Two increments of 50 make up the 100 added to miMaxProgress at the top of this
                // method.
                miProgressValue += 50;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                sNewDataDBVersion = SDK_DATA_DB_VERSION_3811.ToString();

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3811));
            }
            else
            {
                // Reached when the returned version is anything but 3810, for example a database
                // already at 3811: the version is rewritten as it is and returned, and the
                // caller's equality check then fails as well.
                UpdateDataDBVersion(poSessionCtx, poDB, sDataDBVersion);
                sNewDataDBVersion = sDataDBVersion;

                // The whole 100 for this step is added at once so the progress bar still reaches
                // the step's share of the maximum.
                miProgressValue += 100;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);
            }

            return sNewDataDBVersion;
        }

        /// <summary>
        /// Follows the same pattern as UpgradeDataDBTo3811 but carries the largest change set:
        /// audit-trail version fields, a wider ProcessName column, new document and custom-entity
        /// audit events, renamed events and new string-data values.
        /// </summary>
        private string UpgradeDataDBTo3810(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string sNewDataDBVersion = string.Empty;
            string sDataDBVersion = string.Empty;
            DataTable poResult = null;
            // Filled only if custom entities are found; it names the subset of audit events
            // registered for each of them.
            modDBSchemaHelper.AuditEventFlag eAuditEventFlags = modDBSchemaHelper.AuditEventFlag.aeNotset;
            int iEntityID = 0;

            miProgressValue = 0;
            miMaxProgress += 100;
            ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

            // When a further nested step is needed, another 100 is added to the shared maximum and
            // the value is reset for it.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3809)
            {
                miProgressValue = 0;
                miMaxProgress += 100;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                sDataDBVersion = UpgradeDataDBTo3809(poDB, poSessionCtx);

                // The nested step reports no progress of its own, so its whole share is added here
                // after it returns.
                miProgressValue += 100;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);
            }
            else
            {
                sDataDBVersion = poDB.DBVersion;
            }

            // Runs only when the nested call or the stored version yields exactly 3809.
            if (Convert.ToInt32(sDataDBVersion) == SDK_DATA_DB_VERSION_3809)
            {   // Version: 3809
                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3810));

                IPersistContext poDBCtx = poDB;
                CPassThroughQuery poQuery = new CPassThroughQuery();

                poDBCtx.BeginTrans();
                // The two audit-trail fields are added and zeroed only when the GUIDs differ; the
                // document update further down runs in both cases.
                if (poDB.DBGUID != poDB.MasterDBGuid)
                {
                    modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|APPEND FIELD : append 'EntityObjectMajorVersion' and 'EntityObjectMinorVersion' field to 'tblAuditTrail' Add the metadata as well");
                    CLoadEntityInfo poEntityInfo = new CLoadEntityInfo();
                    // The entity description handed to the field helpers names tblAuditTrail as
                    // the target table and the audit entity type.
                    poEntityInfo.EntityID = (int)DocumentSchemaFieldEnum.dsAuditTrailProjectID;
                    poEntityInfo.EntityTypeCode = (int)EntityTypeEnum.entAudit;
                    poEntityInfo.SchemaName = "tblAuditTrail";
                    poEntityInfo.FieldAlreadyPublished = false;

                    // Both columns are integers of size 4, flagged searchable and editable, and
                    // are appended to the schema through the helper rather than by raw SQL.
                    modDBSchemaHelper.AppendNumericField(poDBCtx, poEntityInfo, (int)DocumentSchemaFieldEnum.dsAuditTrailEntityObjectMajorVersion, "EntityObjectMajorVersion", "Major Version", "Major Version", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4);
                    modDBSchemaHelper.AppendNumericField(poDBCtx, poEntityInfo, (int)DocumentSchemaFieldEnum.dsAuditTrailEntityObjectMinorVersion, "EntityObjectMinorVersion", "Minor Version", "Minor Version", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4);

                    modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE : set the EntityObjectMajorVersion and EntityObjectMinorVersion to 0.");
                    // This has no WHERE clause, so every existing audit row gets 0 for both fields
                    // before the document update below.
                    poQuery.SQL = "UPDATE tblAuditTrail SET EntityObjectMajorVersion = 0," +
                                                           "EntityObjectMinorVersion = 0";
                    poDBCtx.ExecuteNonQuery(poQuery);
                }

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE : set the EntityObjectMajorVersion 1 WHERE EntityTypeCode = 2.");
                // Order matters: this runs after the zeroing, so document rows end with major 1
                // and minor 0 while all other rows keep 0 and 0.
                poQuery.SQL = "UPDATE tblAuditTrail SET EntityObjectMajorVersion = 1 WHERE EntityTypeCode = " + (int)EntityTypeEnum.entDocument;
                poDBCtx.ExecuteNonQuery(poQuery);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|ALTER FIELD: alter the length of field 'ProcessName' in 'tblProcessLog' from 50 to 255");
                // The argument describes the target column: text, size 255, no attributes.
                CFieldInfoArg poFieldInfoArg = new CFieldInfoArg();
                poFieldInfoArg.TableName = "tblProcessLog";
                poFieldInfoArg.FieldName = "ProcessName";
                poFieldInfoArg.FieldSize = 255;
                poFieldInfoArg.FieldType = DBMainFieldTypeEnum.dftText;
                poFieldInfoArg.Attributes = 0;
                // The column change goes through the adaptor's stored-procedure call with the
                // change-field action code and this manager as caller, not through a pass-through
                // query.
                poDBCtx.Adaptor().ExecuteStoredProcedure(poDBCtx, (int)AlterTableActionCodeEnum.atcChangeField, this, poFieldInfoArg);

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|INSERT : Add auditevent (document) (also update the string table)");
                poQuery.SQL = "SELECT EntityID FROM tblEntity WHERE EntityTypeCode = " + (int)EntityTypeEnum.entDocument;
                // The scalar result is converted with Convert.ToInt32 and becomes the owning
                // entity ID for every system audit event saved below.
                iEntityID = Convert.ToInt32(poDBCtx.ExecuteScalar(poQuery, "0"));

                // Fifteen events are registered against the document entity: nine in the workflow
                // group and six in the modify group.
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_approval_request", "Document Approval Request", iEntityID, AuditEventEnum.document_approval_request, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_rejected", "Document Rejected", iEntityID, AuditEventEnum.document_rejected, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_approved", "Document Approved", iEntityID, AuditEventEnum.document_approved, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_approval_response", "Document Approval Response", iEntityID, AuditEventEnum.document_approval_response, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_review_request", "Document Review Request", iEntityID, AuditEventEnum.document_review_request, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_review_acknowledge", "Document Reviewed", iEntityID, AuditEventEnum.document_review_acknowledge, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_review_response", "Document Review Response", iEntityID, AuditEventEnum.document_review_response, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_signature_request", "Document Signing Request", iEntityID, AuditEventEnum.document_signature_request, EventGroupEnum.egWorkflow);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_apply_stamp", "Apply Stamp", iEntityID, AuditEventEnum.document_apply_stamp, EventGroupEnum.egModify);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_apply_signature", "Apply Signature", iEntityID, AuditEventEnum.document_apply_signature, EventGroupEnum.egModify);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_publish", "Publish Document", iEntityID, AuditEventEnum.document_publish, EventGroupEnum.egModify);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_tag", "Tag Document", iEntityID, AuditEventEnum.document_tag, EventGroupEnum.egModify);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_untag", "Untag Document", iEntityID, AuditEventEnum.document_untag, EventGroupEnum.egModify);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_removefromfolder", "Remove Document From A Folder", iEntityID, AuditEventEnum.document_removefromfolder, EventGroupEnum.egModify);
                modDBSchemaHelper.SaveSystemAuditEvent(poDBCtx, "document_route", "Route Document", iEntityID, AuditEventEnum.document_route, EventGroupEnum.egWorkflow);

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|APPEND TO STRINGDATA TABLE: 'AuditEventEnum'");
                // The codes and the names are two comma-separated lists written in the same order
                // with fifteen entries each; an entry added to one list needs its partner at the
                // same position in the other, and no name may contain a comma.
                modUpgradeHelper.AppendStringData(poDBCtx, "AuditEventEnum",
                                                            ((int)AuditEventEnum.document_approval_request).ToString() + "," +
                                                            ((int)AuditEventEnum.document_rejected).ToString() + "," +
                                                            ((int)AuditEventEnum.document_approved).ToString() + "," +
                                                            ((int)AuditEventEnum.document_approval_response).ToString() + "," +
                                                            ((int)AuditEventEnum.document_review_request).ToString() + "," +
                                                            ((int)AuditEventEnum.document_review_acknowledge).ToString() + "," +
                                                            ((int)AuditEventEnum.document_review_response).ToString() + "," +
                                                            ((int)AuditEventEnum.document_signature_request).ToString() + "," +
                                                            ((int)AuditEventEnum.document_apply_stamp).ToString() + "," +
                                                            ((int)AuditEventEnum.document_apply_signature).ToString() + "," +
                                                            ((int)AuditEventEnum.document_publish).ToString() + "," +
                                                            ((int)AuditEventEnum.document_tag).ToString() + "," +
                                                            ((int)AuditEventEnum.document_untag).ToString() + "," +
                                                            ((int)AuditEventEnum.document_removefromfolder).ToString() + "," +
                                                            ((int)AuditEventEnum.document_route).ToString(),
                                                           "Document Approval Request," +
                                                           "User Rejected Document," +
                                                           "User Approved Document," +
                                                           "Document Approval Response," +
                                                           "Document Review Request," +
                                                           "User Reviewed Acknowlegement," +
                                                           "Document Review Response," +
                                                           "Document Signing Request," +
                                                           "Apply Stamp," +
                                                           "Apply Signature," +
                                                           "Publish Document," +
                                                           "Tag Document," +
                                                           "Untag Document," +
                                                           "Remove Document From A Folder," +
                                                           "Route Document", modDateTime.UTCNow());

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|INSERT : Add auditevent (existing stack object) (also update the string table)");
                // Only user-defined entities flagged as custom are selected; DBBool renders the
                // true literal in the adaptor's dialect.
                poQuery.SQL = "SELECT EntityID,LogicalName,EntityName FROM tblEntity WHERE EntityType = " + (int)EntityClassInfoEnum.eciUserDef + " AND IsCustomEntity = " + poDBCtx.Adaptor().DBBool(true);
                poResult = poDBCtx.Execute(poQuery);

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                // A null result or an empty table both skip the loop and leave the custom entities
                // unchanged.
                if (poResult != null)
                {
                    // The mask covers seven events: approval request, rejected, approved, approval
                    // response, review request, review acknowledge and review response.
                    eAuditEventFlags = modDBSchemaHelper.AuditEventFlag.aeApprovalRequest | modDBSchemaHelper.AuditEventFlag.aeUserRejected | modDBSchemaHelper.AuditEventFlag.aeUserApproved | modDBSchemaHelper.AuditEventFlag.aeApprovalResponse | modDBSchemaHelper.AuditEventFlag.aeReviewRequest | modDBSchemaHelper.AuditEventFlag.aeReviewAcknowledge | modDBSchemaHelper.AuditEventFlag.aeReviewResponse;
                    if (poResult.Rows.Count > 0)
                    {
                        foreach (DataRow poRow in poResult.Rows)
                        {
                            iEntityID = Convert.ToInt32(poRow["EntityID"]);

                            // The events are registered per entity, using that row's logical and
                            // display names.
                            modDBSchemaHelper.RegisterAuditEventsEx(poDBCtx, iEntityID, Convert.ToString(poRow["LogicalName"]), Convert.ToString(poRow["EntityName"]), eAuditEventFlags);

                            modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE : Change the EventGroupMask for SchemaName '%_route' for existing stack to egWorkflow");
                            // The route event of each custom entity is moved into the workflow
                            // group; for a LogicalName of "invoice" the match is SchemaName
                            // "invoice_route".
                            poQuery.SQL = "UPDATE tblAuditEvent SET EventGroupMask = " + (int)EventGroupEnum.egWorkflow  +
                                         " WHERE SchemaName = " + poDBCtx.Adaptor().DBStringW(Convert.ToString(poRow["LogicalName"]) + "_route", false, 255);
                            poDBCtx.ExecuteNonQuery(poQuery);
                        }
                    }
                }

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE : Change Schema Name from 'document_setfolder' to 'document_addtofolder' and Display Name from 'Change\\Set Folder For Document' to 'Add Document To A Folder' (EVENTCODE: 5065)");
                // The event row is found by event code, and both its schema name and its display
                // name are replaced.
                poQuery.SQL = "UPDATE tblAuditEvent SET SchemaName = " + poDBCtx.Adaptor().DBStringW("document_addtofolder", false, 255) +
                                                     ",DisplayName = " + poDBCtx.Adaptor().DBStringW("Add Document To A Folder", false, 255) +
                             " WHERE EventCode = " + (int)AuditEventEnum.document_addtofolder;
                poDBCtx.ExecuteNonQuery(poQuery);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE : Change Display Name from 'Register DB Connector' to 'Modify DB Connector'  (EVENTCODE: 1007)");
                // Only the display name of the event with this code changes.
                poQuery.SQL = "UPDATE tblAuditEvent SET DisplayName = " + poDBCtx.Adaptor().DBStringW("Modify DB Connector", false, 255) +
                             " WHERE EventCode = " + (int)AuditEventEnum.repository_modifydbconnector;
                poDBCtx.ExecuteNonQuery(poQuery);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE : Change Display Name from 'Modifiy annotation (Document)' to 'Modify Annotation (Document)'  (EVENTCODE: 5060)");
                // Only the display name of the event with this code changes.
                poQuery.SQL = "UPDATE tblAuditEvent SET DisplayName = " + poDBCtx.Adaptor().DBStringW("Modify Annotation (Document)", false, 255) +
                             " WHERE EventCode = " + (int)AuditEventEnum.document_modifyannotation;
                poDBCtx.ExecuteNonQuery(poQuery);

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|INSERT : Insert in 'tblStringData' table new 'PrivilegeLevelEnum' value 'Organization Unit' if not present (BUG in 3809 upgrade for Northwind, Contoso)");
                // The existence check looks only for the organization unit value; its restricted
                // partner is assumed to travel with it.
                poQuery.SQL = "SELECT 1 FROM tblStringData WHERE EnumTypeName = " + poDBCtx.Adaptor().DBStringW("PrivilegeLevelEnum", false, 255) +
                             " AND DataValue = " + (int)PrivilegeLevelEnum.plOrganizationUnitDMS;
                // A count of zero means the value is absent, so both privilege level rows are
                // appended together.
                if (Convert.ToInt32(poDBCtx.ExecuteScalar(poQuery, "0")) == 0)
                {
                    modUpgradeHelper.AppendStringData(poDBCtx, "PrivilegeLevelEnum",
                                                             ((int)PrivilegeLevelEnum.plOrganizationUnitDMS).ToString(),
                                                             "Organization Unit", modDateTime.UTCNow());
                    modUpgradeHelper.AppendStringData(poDBCtx, "PrivilegeLevelEnum",
                                                             ((int)PrivilegeLevelEnum.plOrganizationUnitRestrictedDMS).ToString(),
                                                             "Restricted Organization Unit", modDateTime.UTCNow());
                }

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|INSERT : Insert in 'tblStringData' table new 'EventResultEnum' value 'Rejected - 4' and 'Approved - 5'");
                // These codes are literal strings rather than enum casts, so "5" is stored as
                // Rejected and "4" as Approved.
                modUpgradeHelper.AppendStringData(poDBCtx, "EventResultEnum",
                                                         "5",
                                                         "Rejected", modDateTime.UTCNow());
                modUpgradeHelper.AppendStringData(poDBCtx, "EventResultEnum",
                                                         "4",
                                                         "Approved", modDateTime.UTCNow());

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|INSERT : Insert in 'tblStringData' table new 'EventGroupEnum' value 'Workflow - 6'");
                // The workflow group value is added so the group used by the events above has a
                // string-table entry.
                modUpgradeHelper.AppendStringData(poDBCtx, "EventGroupEnum",
                                                         ((int)EventGroupEnum.egWorkflow).ToString(),
                                                         "Workflow", modDateTime.UTCNow());

                miProgressValue += 10;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, "UpgradeMasterDB|UPDATE DB Version: 3810");
                // The version is written before the commit, so the schema changes and the new
                // version are committed together.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3810.ToString());

                poDBCtx.EndTrans(TransactionEnum.teCommit);

                // Eight steps of 10 plus this 20 make up the step's 100.
                miProgressValue += 20;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

                sNewDataDBVersion = SDK_DATA_DB_VERSION_3810.ToString();

                modGeneral.Log(LogHelper.LogType.ltInfo, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3810));
            }
            else
            {
                // Reached for any version other than 3809; the version is rewritten unchanged and
                // passed up, so UpgradeDataDBTo3811 also skips its step.
                UpdateDataDBVersion(poSessionCtx, poDB, sDataDBVersion);
                sNewDataDBVersion = sDataDBVersion;

                miProgressValue += 100;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);
            }

            return sNewDataDBVersion;
        }

        /// <summary>
        /// Unlike the later steps, this method reports no progress and writes no log entries; its
        /// work is two privilege-level string values, a mask widening and, when the GUIDs differ, a
        /// sync of twelve privilege groups from the master.
        /// </summary>
        private string UpgradeDataDBTo3809(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string sNewDataDBVersion = string.Empty;
            string sDataDBVersion = string.Empty;

            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3808)
            {
                sDataDBVersion = UpgradeDataDBTo3808(poDB, poSessionCtx);
            }
            else
            {
                sDataDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(sDataDBVersion) == SDK_DATA_DB_VERSION_3808)
            {   // Version: 3808, Build: 001
                IPersistContext poDBCtx = poDB;
                CPassThroughQuery poQuery = new CPassThroughQuery();

                // All steps below, including the master sync calls, run after the transaction on
                // this database has been opened.
                poDBCtx.BeginTrans();

                // These are the same two values that UpgradeDataDBTo3810 appends again if the
                // first one is missing.
                modUpgradeHelper.AppendStringData(poDBCtx, "PrivilegeLevelEnum", ((int)PrivilegeLevelEnum.plOrganizationUnitDMS).ToString(), "Organization Unit", modDateTime.UTCNow());
                modUpgradeHelper.AppendStringData(poDBCtx, "PrivilegeLevelEnum", ((int)PrivilegeLevelEnum.plOrganizationUnitRestrictedDMS).ToString(), "Restricted Organization Unit", modDateTime.UTCNow());
                // 127 has the low seven bits set and 511 the low nine, so exactly the groups whose
                // mask equals 127 gain bits 128 and 256; masks with any other value are left
                // alone.
                poQuery.SQL = "UPDATE tblPrivilegeGroup SET AllowedPrivilegeLevelMask = 511 WHERE AllowedPrivilegeLevelMask = 127";
                poDBCtx.ExecuteNonQuery(poQuery);

                if (poDB.DBGUID != poDB.MasterDBGuid)
                {   // Apply patch 4007
                    CDataDBCompact poDBCompact = new CDataDBCompact();

                    // Each call passes the master's connector as the source and this database's
                    // connector as the target, one privilege group at a time.
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pManageOwnedWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pManageAllWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pCreateWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pModifyOwnedWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pModifyAllWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pDeleteOwnedWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pDeleteAllWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pRoute);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pChangeEncryptionSettings);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pChangePolicySettings);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pMonitorAllWorkflows);
                    poDBCompact.SyncCorePrivilegeGroupUpgradeDB(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, PrivilegeGroupEnum.pMonitorOwnedWorkflows);

                    // The master version is raised only on this branch, after all twelve groups
                    // have been synced.
                    UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4007.ToString());
                }

                // The data version moves to 3809 whether or not the master branch ran.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3809.ToString());

                poDBCtx.EndTrans(TransactionEnum.teCommit);

                sNewDataDBVersion = SDK_DATA_DB_VERSION_3809.ToString();
            }
            else
            {
                // Any version other than 3808 is rewritten as it is and returned unchanged.
                UpdateDataDBVersion(poSessionCtx, poDB, sDataDBVersion);
                sNewDataDBVersion = sDataDBVersion;
            }

            return sNewDataDBVersion;
        }

        /// <summary>
        /// Adds the review document state, runs the helper's 3808 data changes and, when the GUIDs
        /// differ, syncs secure-entity metadata from the master, all inside one transaction.
        /// </summary>
        private string UpgradeDataDBTo3808(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string sNewDataDBVersion = string.Empty;
            string sDataDBVersion = string.Empty;

            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3807)
            {
                sDataDBVersion = UpgradeDataDBTo3807(poDB, poSessionCtx);
            }
            else
            {
                sDataDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(sDataDBVersion) == SDK_DATA_DB_VERSION_3807)
            {   // Version: 3807
                IPersistContext poDBCtx = poDB;
                CPassThroughQuery poQuery = new CPassThroughQuery();

                poDBCtx.BeginTrans();

                // The review state is stored under DocumentStateEnum with the display text
                // "UnderReview".
                modUpgradeHelper.AppendStringData(poDBCtx, "DocumentStateEnum", ((int)DocumentStateEnum.dsReview).ToString(), "UnderReview", modDateTime.UTCNow());
                
                // The helper is called while the transaction opened above is still open.
                modUpgradeHelper.UpgradeDataDB_3808(poDBCtx);

                if (poDB.DBGUID != poDB.MasterDBGuid)
                {
                    CDataDBCompact poDBCompact = new CDataDBCompact();
                    // This query runs against the master database, not against poDB, so the
                    // secure-entity ID comes from the master's tables.
                    IPersistContext poMasterDBCtx = poSessionCtx.MasterDB;

                    // The query selects the folder-type secure entity whose DBGUID is null.
                    poQuery.SQL = "SELECT SecureEntityID FROM tblSecureEntity WHERE EntityTypeCode = " +
                                    ((int)ClassificationTypeEnum.ctFolderDMS).ToString() +
                                    " AND DBGUID IS NULL";

                    // The scalar from the master is converted to int and passed as the third
                    // argument alongside the master and data connectors.
                    poDBCompact.SyncCoreSEMetadataUpgradeDB(
                        poSessionCtx.MasterDB.DBConnector,
                        poDB.DBConnector,
                        Convert.ToInt32(poMasterDBCtx.ExecuteScalar(poQuery, "0"))
                        );

                    // The master version becomes 4006 only after the metadata sync returns.
                    UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4006.ToString());
                }


                // The data version is written whether or not the master branch ran.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3808.ToString());

                poDBCtx.EndTrans(TransactionEnum.teCommit);

                sNewDataDBVersion = SDK_DATA_DB_VERSION_3808.ToString();
            }
            else
            {
                // Any version other than 3807 is passed through unchanged.
                UpdateDataDBVersion(poSessionCtx, poDB, sDataDBVersion);
                sNewDataDBVersion = sDataDBVersion;
            }

            return sNewDataDBVersion;
        }

        /// <summary>
        /// Adds checksum and page-count columns to document versions, marks folders as secure
        /// entities and renames two policy field-list entries; the master-side step depends on the
        /// helper's result.
        /// </summary>
        private string UpgradeDataDBTo3807(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string sNewDataDBVersion = string.Empty;
            string sDataDBVersion = string.Empty;

            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3806)
            {
                sDataDBVersion = UpgradeDataDBTo3806(poDB, poSessionCtx);
            }
            else
            {
                sDataDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(sDataDBVersion) == SDK_DATA_DB_VERSION_3806)
            {   // Version: 3806, Build: 001
                IPersistContext poDBCtx = poDB;
                CPassThroughQuery poQuery = new CPassThroughQuery();

                poDBCtx.BeginTrans();

                // The entity description names tblDocVersions for the two fields appended next.
                CLoadEntityInfo poEntityInfo = new CLoadEntityInfo();
                poEntityInfo.EntityID = (int)DocumentSchemaFieldEnum.dsDocVersionsDocumentID;
                poEntityInfo.EntityTypeCode = 6;
                poEntityInfo.SchemaName = "tblDocVersions";
                poEntityInfo.FieldAlreadyPublished = false;

                // CheckSum is small text of size 32, recommended and searchable; PageCount is an
                // integer of size 4, searchable and editable.
                modDBSchemaHelper.AppendStringField(poDBCtx, poEntityInfo, (int)DocumentSchemaFieldEnum.dsDocVersionsCheckSum, "CheckSum", "CheckSum", "CheckSum", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, 32);
                modDBSchemaHelper.AppendNumericField(poDBCtx, poEntityInfo, (int)DocumentSchemaFieldEnum.dsDocVersionsPageCount, "PageCount", "PageCount", "PageCount", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4);

                // There is no WHERE clause, so every existing version row gets -1.
                poQuery.SQL = "UPDATE tblDocVersions SET PageCount = -1";

                poDBCtx.ExecuteNonQuery(poQuery);

                // Every entity with the folder type code is flagged as a secure entity.
                poQuery.SQL = "UPDATE tblEntity SET IsSecureEntity = " + poDBCtx.Adaptor().DBBool(true) + " WHERE EntityTypeCode = " + (int)EntityTypeEnum.entFolder;
                poDBCtx.ExecuteNonQuery(poQuery);

                // Schema name, field name and description all take the same new text; only rows
                // whose schema name is the old value are touched.
                poQuery.SQL = "UPDATE tblFieldList SET SchemaName = " + poDBCtx.Adaptor().DBStringW("PolicyType", false, 255) + ",FieldName = " + poDBCtx.Adaptor().DBStringW("PolicyType", false, 255) + ",Description = " + poDBCtx.Adaptor().DBStringW("PolicyType", false, 255) +
                             " WHERE SchemaName = " + poDBCtx.Adaptor().DBStringW("PolicyValueDataType", false, 255);
                poDBCtx.ExecuteNonQuery(poQuery);

                // Same rename for the companion name field; each update matches only its own old
                // schema name.
                poQuery.SQL = "UPDATE tblFieldList SET SchemaName = " + poDBCtx.Adaptor().DBStringW("PolicyTypeName", false, 255) + ",FieldName = " + poDBCtx.Adaptor().DBStringW("PolicyTypeName", false, 255) + ",Description = " + poDBCtx.Adaptor().DBStringW("PolicyTypeName", false, 255) +
                             " WHERE SchemaName = " + poDBCtx.Adaptor().DBStringW("PolicyValueDataTypeName", false, 255);
                poDBCtx.ExecuteNonQuery(poQuery);

                // Because of the short-circuit, the helper runs only when the GUIDs differ, and
                // the master version is raised only if the helper returns true.
                if (poDB.DBGUID != poDB.MasterDBGuid && modUpgradeHelper.UpgradeMasterDB_4005(poDBCtx))
                {
                    UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4005.ToString());
                }

                // The data version still moves to 3807 when the helper returns false.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3807.ToString());

                poDBCtx.EndTrans(TransactionEnum.teCommit);

                sNewDataDBVersion = SDK_DATA_DB_VERSION_3807.ToString();
            }
            else
            {
                // Any version other than 3806 is passed through unchanged.
                UpdateDataDBVersion(poSessionCtx, poDB, sDataDBVersion);
                sNewDataDBVersion = sDataDBVersion;
            }

            return sNewDataDBVersion;
        }

        /// <summary>
        /// Corrects the virtual folder relationship attributes and, when the GUIDs differ, resyncs
        /// the user-role link table from the master before writing 3806.
        /// </summary>
        private string UpgradeDataDBTo3806(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string sNewDataDBVersion = string.Empty;
            string sDataDBVersion = string.Empty;

            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3805)
            {
                sDataDBVersion = UpgradeDataDBTo3805(poDB, poSessionCtx);
            }
            else
            {
                sDataDBVersion = poDB.DBVersion;
            }

            if (Convert.ToInt32(sDataDBVersion) == SDK_DATA_DB_VERSION_3805)
            {   // Version: 3805, Build: 001
                IPersistContext poDBCtx = poDB;

                poDBCtx.BeginTrans();

                CPassThroughQuery poQuery = new CPassThroughQuery();

                // Try to fix broken virtual folder relationships
                poQuery.SQL = "UPDATE tblRelationship SET ReferencingAttributeID = " + (int)DocumentSchemaFieldEnum.dsFolderMemberVirtualFolderID + ",ReferencedAttributeID = " + (int)DocumentSchemaFieldEnum.dsVirtualFolderMemberVirtualFolderID + " WHERE RelationshipName = " + poDBCtx.Adaptor().DBString("virtualfolder_parent_virtualfolder", false, 255);
                // Rows that already carry the right attribute IDs are simply rewritten with the
                // same values.
                poDBCtx.ExecuteNonQuery(poQuery);

                if (poDB.DBGUID != poDB.MasterDBGuid)
                {   // Master DB Upgrade query

                    CDataDBCompact poDBCompact = new CDataDBCompact();

                    // The table named by the string is resynced from the master connector into
                    // this database's connector.
                    poDBCompact.ResyncUpgradeDBEntity(poSessionCtx.MasterDB.DBConnector, poDB.DBConnector, "tblUserRoleLink");

                    // The master version becomes 4004 only after the resync returns.
                    UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4004.ToString());
                }

                // The data version is written whether or not the master branch ran, then committed
                // with the relationship fix.
                UpdateDataDBVersion(poSessionCtx, poDB, SDK_DATA_DB_VERSION_3806.ToString());

                poDBCtx.EndTrans(TransactionEnum.teCommit);

                sNewDataDBVersion = SDK_DATA_DB_VERSION_3806.ToString();
            }
            else
            {
                // Any version other than 3805 is rewritten unchanged and returned, which stops
                // every later step in the chain.
                UpdateDataDBVersion(poSessionCtx, poDB, sDataDBVersion);
                sNewDataDBVersion = sDataDBVersion;
            }

            return sNewDataDBVersion;
        }
    }

	#pragma warning restore 1591
}
