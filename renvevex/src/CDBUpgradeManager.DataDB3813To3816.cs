/*
 * Moves the data database forward one schema version at a time through the 3813, 3814, 3815 and
 * 3816 steps. When the stored version is older than the step below it, each method first calls
 * that lower step, so a call for 3816 on a 3812 database runs 3813, 3814, 3815 and then 3816. Each
 * step opens its own transaction and applies its changes: new audit events, an ExpiryDate field
 * for custom entities, or wider text columns checked through a separate catalog connection. It
 * then writes its version number, commits and returns that version to the caller above. Because
 * every step commits before returning, a failure partway up the chain rolls back only the failing
 * step and keeps the lower ones. All steps share miProgressValue and miMaxProgress, and each one
 * adds 100 to both over its run.
 */
using dmsHelper;
using Renrato.Dms.CalloutBase;
using Renrato.Sdk.Base;
using mrg;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using static renvevex.modDBSchemaHelper;
using IPersistContext = dmsHelper.IPersistContext;
using TransactionEnum = dmsHelper.TransactionEnum;

namespace renvevex
{
    public partial class CDBUpgradeManager
    {
        // Upgrade Data DB to 3816
        private string UpgradeDataDBTo3816(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            // Returned to the caller: this step's version after a successful run, or the version
            // found when the step does not apply.
            string strNewVersion = string.Empty;
            // Holds the version reached by the lower steps, or the stored one when they were not
            // needed; only an exact match with 3815 lets this step run.
            string strVersion = string.Empty;
            DataTable recordSet = null; 
            modDBSchemaHelper.AuditEventFlag iAuditEvent;

            // Progress restarts at 0 and the maximum grows by 100; the increments below (30, 10,
            // 10, 10, 40) add up to exactly 100. Nested calls also restart at 0 and return at 100,
            // so with a starting maximum of 0 a full run from 3813 to 3816 ends at 400 of 400.
            miProgressValue = 00;
            miMaxProgress = miMaxProgress + 100;
            ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

            // Convert.ToInt32 throws on a version that is not a number, and a null string converts
            // to 0. This check runs before any transaction starts, so a failure here changes
            // nothing.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3815)
            {
                strVersion = UpgradeDataDBTo3815(poDB, poSessionCtx);
            }
            else
            {
                // Already at or above 3815, so no lower step runs and the stored version is tested
                // as it is.
                strVersion = poDB.DBVersion;
            }
            // Runs only on an exact 3815. A database already at 3816 goes to the else branch,
            // which writes its version back unchanged, so a repeated call leaves the schema alone.
            if (Convert.ToInt32(strVersion) == SDK_DATA_DB_VERSION_3815)
            {
                modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3816));
                // The same database object serves as the persistence context for the transaction,
                // the queries and the catalog-free DDL of this step.
                IPersistContext iPersistCtx = poDB;
                try
                {
                    // Every change from here to the commit sits inside one transaction; any
                    // exception before the commit ends in the rollback below.
                    iPersistCtx.BeginTrans();

                    // Security
                    // None.

                    // Databse Schemas
                    CPassThroughQuery query = new CPassThroughQuery();

                    // New Audit Events
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|add new audit events|document_undelete");
                    // Registers the system-level undelete event in the delete group; custom
                    // entities get their own registration later, through RegisterAuditEventsEx.
                    modDBSchemaHelper.SaveSystemAuditEvent(iPersistCtx, "document_undelete", "Undelete Document", 1, AuditEventEnum.document_undelete, EventGroupEnum.egDelete, true);
                    // Adds an AuditEventEnum string-data entry that pairs the id 5153 with the
                    // same "Undelete Document" label, stamped with the current UTC time.
                    modUpgradeHelper.AppendStringData(iPersistCtx, "AuditEventEnum", 5153.ToString(), "Undelete Document", modDateTime.UTCNow());
                    miProgressValue = miProgressValue + 30;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Retrieve custom entities
                    query.SQL = "SELECT EntityID,EntityName,SchemaName,LogicalName,CollectionName,EntityTypeCode" +
                                " FROM tblEntity WHERE EntityType = " + 0.ToString() +
                                " AND IsCustomEntity = " + iPersistCtx.Adaptor().DBBool(true);

                    // Execute returns a DataTable of entities with EntityType 0 and IsCustomEntity
                    // true; the true value is built through the adaptor's DBBool and is not
                    // written as a literal.
                    recordSet = iPersistCtx.Execute(query);
                    // The query's 10 is counted before the loop, so the bar moves even when the
                    // loop does nothing.
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);
                    // Add new 'Undelete' audit events for custom entities
                    if (recordSet != null && recordSet.Rows.Count > 0)
                    {
                        // Rows are handled in result order. A DBNull in EntityID or EntityTypeCode
                        // makes Convert.ToInt32 throw and rolls back the whole step, while
                        // Convert.ToString turns DBNull text into an empty string.
                        foreach (DataRow row in recordSet.Rows)
                        {
                            string strEntityName = Convert.ToString(row["EntityName"]);
                            modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|add new audit events for: " + strEntityName + "|document_undelete");
                            // Only the undelete flag is set here, where the 3815 step combines two
                            // flags.
                            iAuditEvent = AuditEventFlag.aeUndelete;
                            // The row's own LogicalName and EntityName are passed through, so each
                            // custom entity gets the event under its own names.
                            modDBSchemaHelper.RegisterAuditEventsEx(iPersistCtx, Convert.ToInt32(row["EntityID"]), Convert.ToString(row["LogicalName"]), Convert.ToString(row["EntityName"]), iAuditEvent);

                            // Attributes for custom field
                            modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|INSERT: New fields in " + strEntityName + "|ExpiryDate ");
                            // A new info object is built for each entity so no values carry over
                            // from the previous row; SchemaName and EntityTypeCode come straight
                            // from the query columns.
                            CLoadEntityInfo loadEntityInfo = new CLoadEntityInfo();
                            loadEntityInfo.EntityID = Convert.ToInt32(row["EntityID"]);
                            loadEntityInfo.EntityTypeCode = Convert.ToInt32(row["EntityTypeCode"]);
                            loadEntityInfo.SchemaName = Convert.ToString(row["SchemaName"]);
                            // The ExpiryDate field appended next is typed ftDate, with the
                            // searchable and editable flags joined by bitwise OR into one value.
                            loadEntityInfo.FieldAlreadyPublished = false;

                            // Expiry Date
                            AppendDateField(iPersistCtx, loadEntityInfo, 0, "ExpiryDate", "Expiry date", "Expiry date", DBFieldTypeEnum.ftDate,
                                                    4, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable |
                                                    modDBSchemaHelper.AttributeMetadataFlag.amIsEditable);
                        }
                    }

                    // Counted whether or not any custom entities were found.
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Update field for Expiry Date that was un-supported
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|UPDATE: Change the data type of the Expiry Date of Document table field in tblFieldList table from ftDateTime to ftDate");
                    // Touches only the ExpiryDate row of entity 1 in tblFieldList and sets
                    // FieldDataType to 7. The column name is passed through DBStringW and not
                    // written inline. If no row matches, the update affects nothing and the step
                    // still goes on.
                    query.SQL = "UPDATE tblFieldList SET FieldDataType = " + 7.ToString() + " WHERE EntityID = 1 AND SchemaName = " + iPersistCtx.Adaptor().DBStringW("ExpiryDate", false);
                    iPersistCtx.ExecuteNonQuery(query);

                    miProgressValue = miProgressValue + 10;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Update version
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|UPDATE DB Version: " + Convert.ToString(SDK_DATA_DB_VERSION_3816));
                    // Runs between BeginTrans and the commit, so it is rolled back together with
                    // the schema changes if anything after it throws.
                    UpdateDataDBVersion(poSessionCtx, poDB, Convert.ToString(SDK_DATA_DB_VERSION_3816));

                    // Only after the commit does progress take its last 40 and the method report
                    // 3816 as the new version.
                    iPersistCtx.EndTrans(TransactionEnum.teCommit);
                    miProgressValue = miProgressValue + 40;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    strNewVersion = Convert.ToString(SDK_DATA_DB_VERSION_3816);
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3816));
                }
                catch (Exception err)
                {
                    // The exception goes to PreserveStackTrace before the rollback and the
                    // rethrow. The rollback undoes only this step, because the lower steps have
                    // already committed.
                    SDKException.PreserveStackTrace(err);
                    iPersistCtx.EndTrans(TransactionEnum.teRollback);
                    throw err;
                }
            }
            else
            {
                // The version here is not exactly 3815, so either the lower chain stopped short or
                // the database is already past 3815. That version is written back as found and
                // returned, and progress jumps by the whole 100.
                UpdateDataDBVersion(poSessionCtx, poDB, strVersion);
                strNewVersion = strVersion;
                miProgressValue = miProgressValue + 100;
                ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);
            }

            return strNewVersion;
        }

        // Upgrade Data DB to 3815
        private string UpgradeDataDBTo3815(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            // Set to 3815 after a successful commit, or left as the version found when this step
            // is skipped.
            string strNewVersion = string.Empty;
            string strVersion = string.Empty;
            DataTable recordSet = null; 
            // Gets the two flags combined for each custom entity in the loop below.
            modDBSchemaHelper.AuditEventFlag iAuditEvent;

            // This step's increments (30, 10, 60) add up to exactly the 100 added to the maximum.
            miProgressValue = 00;
            miMaxProgress = miMaxProgress + 100;
            ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

            // Below 3814 the chain goes down one level first, and that lower step commits before
            // this one begins.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3814)
            {
                strVersion = UpgradeDataDBTo3814(poDB, poSessionCtx);
            }
            else
            {
                strVersion = poDB.DBVersion;
            }
            // Only an exact 3814 runs the step; anything else, including 3815 or higher, goes to
            // the version-only branch.
            if (Convert.ToInt32(strVersion) == SDK_DATA_DB_VERSION_3814)
            {
                modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3815));
                IPersistContext iPersistCtx = poDB;
                try
                {
                    // Both audit events and every entity registration below succeed together or
                    // are rolled back together.
                    iPersistCtx.BeginTrans();

                    // Security
                    // None.

                    // Databse Schemas
                    CPassThroughQuery query = new CPassThroughQuery();

                    // New Audit Events
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|add new audit events");
                    // Two system events are saved in this order, one in the modify group and one
                    // in the delete group.
                    modDBSchemaHelper.SaveSystemAuditEvent(iPersistCtx, "document_setexpirydate", "Set Document Expiry Date", 1, AuditEventEnum.document_setexpirydate, EventGroupEnum.egModify, true);
                    modDBSchemaHelper.SaveSystemAuditEvent(iPersistCtx, "document_markedfordeletion", "Document Marked For Deletion", 1, AuditEventEnum.document_markedfordeletion, EventGroupEnum.egDelete, true);
                    // The ids and labels go as two comma-separated lists in the same order as the
                    // two events above: 5151 with the expiry-date label and 5152 with the deletion
                    // label.
                    modUpgradeHelper.AppendStringData(iPersistCtx, "AuditEventEnum", 5151.ToString() + "," + 5152.ToString(), "Set Document Expiry Date,Document Marked For Deletion", modDateTime.UTCNow());
                    miProgressValue = miProgressValue + 30;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Retrieve custom entities
                    query.SQL = "SELECT EntityID,EntityName,SchemaName,LogicalName,CollectionName,EntityTypeCode" +
                                " FROM tblEntity WHERE EntityType = " + 0.ToString() +
                                " AND IsCustomEntity = " + iPersistCtx.Adaptor().DBBool(true);

                    // This is the same custom-entity query as in the 3816 step; an empty or null
                    // result skips the loop.
                    recordSet = iPersistCtx.Execute(query);
                    miProgressValue = miProgressValue + 10;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);
                    // Add new audit events for custom entities
                    if (recordSet != null && recordSet.Rows.Count > 0)
                    {
                        // Each custom entity gets both new events registered under its own
                        // EntityID, LogicalName and EntityName; unlike 3816, no fields are added
                        // here.
                        foreach (DataRow row in recordSet.Rows)
                        {
                            string strEntityName = Convert.ToString(row["EntityName"]);
                            modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|add new audit events for: " + strEntityName);
                            // Both flags are joined by bitwise OR so that a single
                            // RegisterAuditEventsEx call covers both events.
                            iAuditEvent = AuditEventFlag.aeSetExpiryDate | AuditEventFlag.aeMarkedForDeletion;
                            modDBSchemaHelper.RegisterAuditEventsEx(iPersistCtx, Convert.ToInt32(row["EntityID"]), Convert.ToString(row["LogicalName"]), Convert.ToString(row["EntityName"]), iAuditEvent);

                            // No new system fields in 3815 to update

                            // No new custom fields in 3815 to update
                        }
                    }

                    // Update version
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|UPDATE DB Version: " + Convert.ToString(SDK_DATA_DB_VERSION_3815));
                    // The version is written before the commit, so a failure in it rolls back the
                    // audit events too.
                    UpdateDataDBVersion(poSessionCtx, poDB, Convert.ToString(SDK_DATA_DB_VERSION_3815));

                    iPersistCtx.EndTrans(TransactionEnum.teCommit);
                    // The remaining 60 is added only after the commit succeeds.
                    miProgressValue = miProgressValue + 60;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    strNewVersion = Convert.ToString(SDK_DATA_DB_VERSION_3815);
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3815));
                }
                catch (Exception err)
                {
                    // On any failure this step rolls back and rethrows, and the callers above it
                    // never reach their own transactions.
                    SDKException.PreserveStackTrace(err);
                    iPersistCtx.EndTrans(TransactionEnum.teRollback);
                    throw err;
                }
            }
            else
            {
                // No schema work happens here: the found version is written back and passed up as
                // the result.
                UpdateDataDBVersion(poSessionCtx, poDB, strVersion);
                strNewVersion = strVersion;
                miProgressValue = miProgressValue + 100;
                ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);
            }

            return strNewVersion;
        }

        // Upgrade Data DB to 3814
        private string UpgradeDataDBTo3814(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string strNewVersion = string.Empty;
            string strVersion = string.Empty;

            // Progress adds 30 after the column check and 70 after the commit, which together make
            // up the 100 added to the maximum.
            miProgressValue = 00;
            miMaxProgress = miMaxProgress + 100;
            ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

            // Older databases go through the 3813 step first, which commits on its own.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3813)
            {
                strVersion = UpgradeDataDBTo3813(poDB, poSessionCtx);
            }
            else
            {
                strVersion = poDB.DBVersion;
            }
            // The FolderName widening runs only when the version is exactly 3813.
            if (Convert.ToInt32(strVersion) == SDK_DATA_DB_VERSION_3813)
            {
                modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3814));
                IPersistContext iPersistCtx = poDB;
                try
                {
                    // The ALTER or MODIFY statement below is issued through this context, between
                    // BeginTrans and the commit.
                    iPersistCtx.BeginTrans();

                    // Security
                    // None.

                    // Databse Schemas
                    CPassThroughQuery query = new CPassThroughQuery();

                    // Retrieve required connection information for expanding character fields in tblFolder
                    string connectionString = string.Empty;
                    // The catalog needs its own connection string, built as semicolon-separated
                    // key=value pairs from the DBConnector settings, and the database type is
                    // converted by GetDbType.
                    connectionString = "dbtype=" + GetDbType(poDB.DBConnector.DBType);
                    connectionString = connectionString + ";dblocation=" + poDB.DBConnector.DBLocation;
                    connectionString = connectionString + ";dbname=" + poDB.DBConnector.DBName;
                    connectionString = connectionString + ";username=" + poDB.DBConnector.UserName;
                    connectionString = connectionString + ";password=" + poDB.DBConnector.Password;
                    connectionString = connectionString + ";port=" + poDB.DBConnector.Port;
                    // The network protocol is written as the enum's integer value, not its name.
                    connectionString = connectionString + ";protocol=" + ((int)poDB.DBConnector.NetworkProtocol).ToString();
                    connectionString = connectionString + ";auth_mode=" + GetAuthenticationMode(poDB.DBConnector.AuthenticationMode);
                    // The language is always en-US, whatever the connector settings are.
                    connectionString = connectionString + ";langId=en-US";

                    // Expand FolderName field in tblFolder
                    DbCatalog catalog = new mrg.DbCatalog();
                    // The catalog reads column metadata through this separate connection string,
                    // not through iPersistCtx.
                    catalog.Init(connectionString);
                    // Widening happens only while FolderName is shorter than 255 characters, so a
                    // column that is already wide enough is left as it is and a repeated run
                    // issues no DDL.
                    if (catalog.Tables().Item("tblFolder").Columns.Item("FolderName").MaxCharLength < 255)
                    {
                        // MySQL gets its statement from ModifyColumnSql; every other database type
                        // uses AlterColumnSql.
                        if (poDB.DBConnector.DBType == DBTypeEnum.dbMySQL)
                        {
                            // The column specification string is passed to the SQL builder as it
                            // stands.
                            query.SQL = catalog.Session.DbSqlBuilder().ModifyColumnSql("tblFolder", "," + "FolderName" + ",0,0,1,0,0,0,0,0,1");
                        }
                        else
                        {
                            query.SQL = catalog.Session.DbSqlBuilder().AlterColumnSql("tblFolder", "," + "FolderName" + ",0,0,1,0,0,0,0,0,1");
                        }
                        // The generated statement runs through the persistence context, not
                        // through the catalog session that built it.
                        iPersistCtx.ExecuteNonQuery(query);
                        modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|Expanded FolderName column in tblFolder");
                    }
                    // The 30 is counted whether or not the column needed widening.
                    miProgressValue = miProgressValue + 30;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Update version
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|UPDATE DB Version: " + Convert.ToString(SDK_DATA_DB_VERSION_3814));
                    // This step's version is written only after the column check, so the column
                    // change and the version write are rolled back together.
                    UpdateDataDBVersion(poSessionCtx, poDB, Convert.ToString(SDK_DATA_DB_VERSION_3814));

                    // The 70 after the commit brings this step's progress to the full 100.
                    iPersistCtx.EndTrans(TransactionEnum.teCommit);
                    miProgressValue = miProgressValue + 70;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    strNewVersion = Convert.ToString(SDK_DATA_DB_VERSION_3814);
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3814));
                }
                catch (Exception err)
                {
                    // This rollback leaves the committed 3813 state from the lower step in place.
                    SDKException.PreserveStackTrace(err);
                    iPersistCtx.EndTrans(TransactionEnum.teRollback);
                    throw err;
                }
            }
            else
            {
                // This covers databases already past 3813 or left at another version by the lower
                // chain; nothing changes except the version write.
                UpdateDataDBVersion(poSessionCtx, poDB, strVersion);
                strNewVersion = strVersion;
                miProgressValue = miProgressValue + 100;
                ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);
            }

            return strNewVersion;
        }

        // Upgrade Data DB to 3813
        private string UpgradeDataDBTo3813(CUnregisteredDB poDB, CSessionContext poSessionCtx)
        {
            string strNewVersion = string.Empty;
            string strVersion = string.Empty;

            // Progress for this step comes in as 30, 30 and 40, one part for each column and the
            // last after the commit.
            miProgressValue = 00;
            miMaxProgress = miMaxProgress + 100;
            ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

            // SDK_DATA_DB_VERSION_3812 is the lowest level checked in this chain; older versions
            // are handed to UpgradeDataDBTo3812.
            if (Convert.ToInt32(poDB.DBVersion) < SDK_DATA_DB_VERSION_3812)
            {
                strVersion = UpgradeDataDBTo3812(poDB, poSessionCtx);
            }
            else
            {
                strVersion = poDB.DBVersion;
            }
            // Both column checks below run only when the version is exactly 3812.
            if (Convert.ToInt32(strVersion) == SDK_DATA_DB_VERSION_3812)
            {
                modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - START", SDK_DATA_DB_VERSION_3813));
                IPersistContext iPersistCtx = poDB;
                try
                {
                    iPersistCtx.BeginTrans();

                    // Security
                    // None.

                    // Databse Schemas
                    CPassThroughQuery query = new CPassThroughQuery();

                    // Retrieve required connection information for expanding character fields in tblStringData
                    string connectionString = string.Empty;
                    // These are the same connection settings used by the 3814 step, here read for
                    // tblStringData.
                    connectionString = "dbtype=" + GetDbType(poDB.DBConnector.DBType);
                    connectionString = connectionString + ";dblocation=" + poDB.DBConnector.DBLocation;
                    connectionString = connectionString + ";dbname=" + poDB.DBConnector.DBName;
                    connectionString = connectionString + ";username=" + poDB.DBConnector.UserName;
                    connectionString = connectionString + ";password=" + poDB.DBConnector.Password;
                    connectionString = connectionString + ";port=" + poDB.DBConnector.Port;
                    connectionString = connectionString + ";protocol=" + ((int)poDB.DBConnector.NetworkProtocol).ToString();
                    connectionString = connectionString + ";auth_mode=" + GetAuthenticationMode(poDB.DBConnector.AuthenticationMode);
                    connectionString = connectionString + ";langId=en-US";

                    // Expand EnumTypeName field
                    DbCatalog catalog = new mrg.DbCatalog();
                    catalog.Init(connectionString);
                    // The table metadata is fetched once and used for both column checks that
                    // follow.
                    DbTable tblStringDataTable = catalog.Tables().Item("tblStringData");
                    // EnumTypeName is widened only while it is shorter than 255 characters, which
                    // makes a repeated run a no-op for this column.
                    if (tblStringDataTable.Columns.Item("EnumTypeName").MaxCharLength < 255)
                    {
                        // The SQL builder method depends on the database type, so MySQL and the
                        // other types each get a statement their own DDL accepts.
                        if (poDB.DBConnector.DBType == DBTypeEnum.dbMySQL)
                        {
                            query.SQL = catalog.Session.DbSqlBuilder().ModifyColumnSql("tblStringData", "," + "EnumTypeName" + ",0,0,1,0,0,0,0,0,1");
                        }
                        else
                        {
                            query.SQL = catalog.Session.DbSqlBuilder().AlterColumnSql("tblStringData", "," + "EnumTypeName" + ",0,0,1,0,0,0,0,0,1");
                        }
                        iPersistCtx.ExecuteNonQuery(query);
                        modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|Expanded EnumTypeName column in tblStringData");
                    }
                    // The 30 for EnumTypeName is counted even when no widening was needed.
                    miProgressValue = miProgressValue + 30;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Expand DataLabel field
                    if (tblStringDataTable.Columns.Item("DataLabel").MaxCharLength < 255)
                    {
                        // DataLabel follows the same rule: it is widened only while under 255
                        // characters, and MySQL again takes the ModifyColumnSql path.
                        if (poDB.DBConnector.DBType == DBTypeEnum.dbMySQL)
                        {
                            query.SQL = catalog.Session.DbSqlBuilder().ModifyColumnSql("tblStringData", "," + "DataLabel" + ",0,0,1,0,0,0,0,0,1");
                        }
                        else
                        {
                            query.SQL = catalog.Session.DbSqlBuilder().AlterColumnSql("tblStringData", "," + "DataLabel" + ",0,0,1,0,0,0,0,0,1");
                        }
                        // The query object is reused, and its SQL is overwritten before this
                        // second statement runs.
                        iPersistCtx.ExecuteNonQuery(query);
                        modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|Expanded DataLabel column in tblStringData");
                    }
                    miProgressValue = miProgressValue + 30;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    // Update version
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, "UpgradeMasterDB|UPDATE DB Version: " + Convert.ToString(SDK_DATA_DB_VERSION_3813));
                    // The version write comes after both columns are handled, so partial widening
                    // is never recorded as 3813.
                    UpdateDataDBVersion(poSessionCtx, poDB, Convert.ToString(SDK_DATA_DB_VERSION_3813));

                    iPersistCtx.EndTrans(TransactionEnum.teCommit);
                    // The final 40 after the commit completes this step's 100.
                    miProgressValue = miProgressValue + 40;
                    ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);

                    strNewVersion = Convert.ToString(SDK_DATA_DB_VERSION_3813);
                    modGeneral.Log(LogHelper.LogType.ltInformation, null, null, string.Format("UpgradeMasterDB|Upgrading Data DB to {0} - END", SDK_DATA_DB_VERSION_3813));
                }
                catch (Exception err)
                {
                    // The rollback covers both column changes and the version write together.
                    SDKException.PreserveStackTrace(err);
                    iPersistCtx.EndTrans(TransactionEnum.teRollback);
                    throw err;
                }
            }
            else
            {
                // The found version is passed up unchanged, and progress jumps by the whole 100 so
                // the bar stays in line with the maximum.
                UpdateDataDBVersion(poSessionCtx, poDB, strVersion);
                strNewVersion = strVersion;
                miProgressValue = miProgressValue + 100;
                ShowProgress(this.UpgradeProgress, this, this.miProgressValue, this.miMaxProgress);
            }

            return strNewVersion;
        }
    }
}
