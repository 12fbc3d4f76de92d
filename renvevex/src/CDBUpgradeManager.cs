/*
 * Raises a master database from schema version 4008 to 4009 inside one transaction, first calling
 * the 4008 step when the stored version is older. It adds an OnHold yes/no column to tblDBList and
 * builds tblJobMetadata, tblCalloutSubscription, tblSchedule, tblRetentionLabel and tblJobQueue
 * through modDBSchemaHelper. Lookup fields and relationships link these tables using entity and
 * key-field IDs captured as each earlier table is made, so the table blocks must run in this
 * order. It then removes privilege groups 31 and 32, adds new privilege groups and gives each role
 * a level per group. Finally it writes version 4009 and returns it as a string.
 */
using System;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Net.Security;
using Microsoft.Win32;
using System.Text.RegularExpressions;

// DMS Modules
using dmsHelper;


namespace renvevex
{
	public partial class CDBUpgradeManager
	{
		/// <summary>
		/// Returns the version string the master database has reached. After a full run that is the
		/// 4009 constant. Otherwise it is the version found on the database or returned by the 4008
		/// step, which is written back through UpdateMasterDBVersion. Every schema block checks
		/// TableExist or FieldExist first, so a run over a partly upgraded database skips the
		/// tables and columns that already exist instead of creating them again.
		/// </summary>
		private string UpgradeMasterDBTo4009(CUnregisteredDB poDB)
		{
			CLoadEntityInfo moEntity;
			// Both branches of the version test assign this before the return, so the empty
			// starting value is never what the method returns.
			string msResult = string.Empty;
			// Reused for each one-off SELECT: the links to delete, the privileges to delete and
			// the secure entities that receive per-entity privileges.
			DataTable moDataTable;
			// Holds the role list. It is loaded once for the first privilege block, read again
			// inside both per-entity loops, and replaced by a fresh query before the last three
			// privilege blocks, so it must not be reused for anything else in between.
			DataTable moDataTable1;
			string msMasterDBVersion;
			int mlTemplateType;
			string msSecureEntityID;
			int mlSecureEntityID;
			int mlEntityID;
			// Entity and key-field IDs of the new tables. Each is assigned only inside the block
			// that creates its table. When that table already exists the value stays 0, and later
			// AddRelationship calls still pass it as the relationship target. A table must
			// therefore be created before any block that links to it.
			int mlJobMetadataSchemaID = 0;
			int mlCallOutSubSchemaID = 0;
			int mlScheduleSchemaID = 0;
			int mlRetentionLabelSchemaID = 0;
			int mlJobMetadataEntityID = 0;
			int mlCallOutSubEntityID = 0;
			int mlScheduleEntityID = 0;
			int mlRetentionLabelEntityID = 0;
			// Not initialised, because it is only read inside the job queue block that assigns it,
			// which satisfies C# definite assignment.
			int mlJobQueueEntityID;
			// msPrivilegeGroup carries comma-separated group IDs returned by AppendPrivilegeGroup.
			// msPrivilegeCollectionID carries what AppendPrivileges returns for them, and later a
			// single PrivilegeID. msPrivilegeGroupCollectionID usually carries one role's
			// comma-separated levels, but in the record series block it carries group IDs.
			string msPrivilegeGroup;
			string msPrivilegeGroupCollectionID;
			string msPrivilegeCollectionID;

			// Progress restarts at 0 while the maximum grows by 100. The 4009 path adds exactly
			// 100 itself, as sixteen steps of 5 and two of 10. The skip path adds only 10.
			miProgressValue = 0;
			miMaxProgress += 100;
			// The bar is redrawn before any work, so the enlarged maximum shows before the
			// possibly long call to the 4008 step.
			ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

			// pre running
			// using advanced upgrade
			if (Convert.ToInt32(poDB.MasterDBVersion) < SDK_MASTER_DB_VERSION_4008)
			{
				// Older databases are first raised by the 4008 step, and the version string that
				// step returns drives the test below, not poDB.MasterDBVersion. Example: a stored
				// 4007 goes through UpgradeMasterDBTo4008, and the 4009 work runs only if that
				// call returns 4008.
				msMasterDBVersion = UpgradeMasterDBTo4008(poDB);
			}
			else
			{
				// At 4008 or above, the stored version is taken as it is. A database already at
				// 4009 or later therefore lands in the else branch at the end and gets no schema
				// changes.
				msMasterDBVersion = poDB.MasterDBVersion;
			}
			// Only an exact 4008 runs the 4009 steps. Any other value, such as a later version or
			// a 4008 step that returned something lower, goes straight to the else branch.
			// Convert.ToInt32 throws FormatException if the version string is not numeric.
			if (Convert.ToInt32(msMasterDBVersion) == SDK_MASTER_DB_VERSION_4008)
			{
				// The START and END log lines frame everything done inside the transaction, so a
				// log with a START and no END marks a run that stopped part way.
				modGeneral.Log(LogHelper.LogType.LogRegular, string.Format("UpgradeMasterDB|Upgrading Master DB to {0} - START", SDK_MASTER_DB_VERSION_4009));
				((IPersistContext)poDB).BeginTrans();
				// One pass-through query object serves every raw SQL statement below. Its SQL
				// property is overwritten before each Execute, ExecuteNonQuery or ExecuteScalar
				// call. All of these run inside the transaction begun just above, which is closed
				// only after the new version is written.
				CPassThroughQuery loQuery = new CPassThroughQuery();
                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|ADD: New field 'OnHold' To tblDBList table");
                // The column and its two audit events are added only when tblDBList lacks OnHold.
                // A rerun skips them, and the audit events are not registered twice.
                if (!modDBSchemaHelper.FieldExist("tblDBList", "OnHold", (IPersistContext)poDB))
                {
                    // CLoadEntityInfo tells the schema helper which entity, type code and physical
                    // table the appended field belongs to. Here that is the existing database list
                    // table.
                    moEntity = new CLoadEntityInfo();
                    moEntity.EntityID = (int)SystemDataEntityID.DBList;
                    moEntity.EntityTypeCode = (int)SecureEntityEnum.seDBList;
                    moEntity.SchemaName = "tblDBList";
                    moEntity.FieldAlreadyPublished = false;
                    // OnHold becomes a searchable yes/no field with default FALSE and choice
                    // labels 'Yes;No'. Rows already in tblDBList still receive an explicit false
                    // from the UPDATE further down.
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "OnHold", "On Hold", "On Hold", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
                    //Mantis#0004386 Issue 8, Adding the audit entries
                    modDBSchemaHelper.SaveSystemAuditEvent(poDB, "db_putonhold", "Database Put On Hold", 0, AuditEventEnum.db_putonhold, EventGroupEnum.egOthers);
                    // The second audit event covers clearing the hold. It is told apart from the
                    // first by AuditEventEnum.db_resetonhold and its own display text.
                    modDBSchemaHelper.SaveSystemAuditEvent(poDB, "db_resetonhold", "Reset Database Put On Hold", 0, AuditEventEnum.db_resetonhold, EventGroupEnum.egOthers);
                }
                // Each step adds its share to the progress value and redraws, so the bar moves
                // even when a block is skipped because its table already exists.
                miProgressValue = miProgressValue + 5;
                ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);
                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|CREATE: tblJobMetadata");
				// Every new table follows one sequence. CreateNewTable is called with the key
				// column name, then SaveCoreSysEntityMetadata registers the entity and returns its
				// ID. The key field is added with FieldAlreadyPublished true, the other fields
				// with it false, and RegisterEntityKeyGen runs last. TableExist skips the whole
				// sequence when the table is already there.
				if(!modDBSchemaHelper.TableExist("tblJobMetadata",(IPersistContext)poDB)){
					modDBSchemaHelper.CreateNewTable((IPersistContext)poDB, "tblJobMetadata", "JobMetadataID");
					// The returned ID is kept in mlJobMetadataEntityID. The callout subscription,
					// schedule, retention label and job queue blocks all point their JobMetadataID
					// relationships at it, which is why this table is built first.
					mlJobMetadataEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poDB, "JobMetadata", "Metadata about scheduled jobs", EntityTypeEnum.etDataEntity, "tblJobMetadata", "tblJobMetadata", "jobmetadata", "jobmetadata", "0", false, false, false, false, 1, 0, (int)EntityTypeEnum.etJobMetaData, false, "NULL", "");
					moEntity = new CLoadEntityInfo();
					moEntity.EntityID = mlJobMetadataEntityID;
					moEntity.EntityTypeCode = (int)EntityTypeEnum.etJobMetaData;
					moEntity.SchemaName = "tblJobMetadata";
					// The key is the column already named to CreateNewTable, so only this field is
					// registered with FieldAlreadyPublished true. The flag goes back to false
					// before the remaining fields are appended.
					moEntity.FieldAlreadyPublished = true;
					// The returned field ID becomes mlJobMetadataSchemaID. Each relationship that
					// targets JobMetadata passes it, together with the entity ID, as the target.
					mlJobMetadataSchemaID = modDBSchemaHelper.AppendAutoGenIntegerField(poDB, moEntity, 0, "JobMetadataID", "JobMetadataID", "JobMetadataID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues|modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate|modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey|modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, "", 1, 0, 0);
					moEntity.FieldAlreadyPublished = false;
					// Text fields take their maximum length in the argument after the flags: 255
					// for small text, 32 for DBGuid and -1 for the large text XML fields.
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DisplayName", "Display Name", "DisplayName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "Description", "Description", "Description", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "JobTypeMask", "JobTypeMask", "JobTypeMask", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobID", "JobID", "JobID", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DispatureID", "DispatureID", "DispatureID", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
                    // Large text fields such as the two XML columns carry only the recommended and
                    // editable flags. They are never marked searchable or indexed in this method.
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobMetadataXML", "JobMetadataXML", "JobMetadataXML", DBFieldTypeEnum.ftLargeText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, -1, null, null, null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DispatureMetadataXML", "DispatureMetadataXML", "DispatureMetadataXML", DBFieldTypeEnum.ftLargeText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, -1, null, null, null);
                    modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "CreatedDate", "CreatedDate", "CreatedDate", DBFieldTypeEnum.ftDateTime, 1, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
                    modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ModifiedDate", "Modified date", "Modified date", DBFieldTypeEnum.ftDateTime, 2, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
					// Key generation is registered for the entity type only after all its fields
					// exist. Each table block ends the same way.
					modDBSchemaHelper.RegisterEntityKeyGen((IPersistContext)poDB, (int)EntityTypeEnum.etJobMetaData);
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|CREATE: tblCalloutSubscription");
				// This block must follow the JobMetadata block, because its JobMetadataID
				// relationship reads the IDs captured there.
				if(!modDBSchemaHelper.TableExist("tblCalloutSubscription",(IPersistContext)poDB)){
					modDBSchemaHelper.CreateNewTable((IPersistContext)poDB, "tblCalloutSubscription", "CalloutSubscriptionID");
					// mlCallOutSubEntityID is both the source of this table's own relationship and
					// the target of the retention label table's CalloutSubscriptionID
					// relationship.
					mlCallOutSubEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poDB, "CalloutSubscription", "CalloutSubscription", EntityTypeEnum.etDataEntity, "tblCalloutSubscription", "tblCalloutSubscription", "calloutsubscription", "CalloutSubscriptions", "0", false, false, false, false, 1, 0, (int)EntityTypeEnum.etCalloutSubscription, false, "NULL", "");
					moEntity = new CLoadEntityInfo();
					moEntity.EntityID = mlCallOutSubEntityID;
					moEntity.EntityTypeCode = (int)EntityTypeEnum.etCalloutSubscription;
					moEntity.SchemaName = "tblCalloutSubscription";
					moEntity.FieldAlreadyPublished = true;
					// The key field ID becomes mlCallOutSubSchemaID. Its only later use is as the
					// target field in the retention label relationship.
					mlCallOutSubSchemaID = modDBSchemaHelper.AppendAutoGenIntegerField(poDB, moEntity, 0, "CalloutSubscriptionID", "CalloutSubscriptionID", "CalloutSubscriptionID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, 1, 0, 0);
					moEntity.FieldAlreadyPublished = false;
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "Name", "Name", "Name", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "CreatedDate", "CreatedDate", "CreatedDate", DBFieldTypeEnum.ftDateTime, 1, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ModifiedDate", "Modified date", "Modified date", DBFieldTypeEnum.ftDateTime, 2, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "IsActive", "IsActive", "IsActive", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
                    // DBGuid is a searchable, editable text field capped at 32 characters. The
                    // same definition is repeated in the retention label and job queue tables.
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DBGuid", "DBGuid", "DBGuid", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 32, "0", "32", null);
					// mlEntityID is reused to hold the ID of the newest enumerator or lookup
					// field. Each enumerator is followed at once by a virtual Name field whose
					// last argument is that ID, so each pair must stay adjacent. Another
					// enumerator or lookup placed between them would bind the Name field to the
					// wrong source.
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "EntityType", "Entity Type", "EntityType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "EntityTypeEnum", null, 0);
					// Virtual fields carry only amIsVirtual and take the source field ID as their
					// last argument. They are the display companions of the enumerator or lookup
					// just added.
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "EntityTypeName", "ReportTypeName", "ReportTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "EntityTypeCode", "EntityTypeCode", "EntityTypeCode", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "EntityTypeCodeName", "EntityTypeCodeName", "EntityTypeCodeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, "0", 255.ToString(), null);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "IsSystemDefined", "IsSystemDefined", "IsSystemDefined", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
                    mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "CalloutEvent", "Callout Event", "CalloutEvent", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "CalloutEventEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "CalloutEventName", "CalloutEventName", "CalloutEventName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "AssemblyType", "Assembly Type", "AssemblyType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "AssemblyTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "AssemblyTypeName", "AssemblyTypeName", "AssemblyTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "FilterXML", "FilterXML", "FilterXML", DBFieldTypeEnum.ftLargeText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, -1, null, null, null);
                    // The lookup's returned ID is used twice: by the virtual JobMetadataIDName
                    // field and as the source field of the relationship that follows.
                    mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "JobMetadataID", "JobMetadataID", "JobMetadataID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etJobMetaData, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobMetadataIDName", "JobMetadataIDName", "JobMetadataIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					// Arguments run from the owning side to the target: this table's entity ID,
					// the lookup field just created, then the JobMetadata entity and key-field IDs
					// from the first table block. If tblJobMetadata existed before this run, those
					// two target values are 0.
					modDBSchemaHelper.AddRelationship(poDB, "jobmetadata_calloutsubscriptions", "JobMetadata (CalloutSubscriptions)", mlCallOutSubEntityID, mlEntityID, mlJobMetadataEntityID, mlJobMetadataSchemaID, RelationshipTypeEnum.rtSystem);
                    mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "ErrorMode", "Error Mode", "ErrorMode", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "ErrorModeEnum", null, 0);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ErrorModeName", "ErrorModeName", "ErrorModeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "EntityObjectID", "EntityObjectID", "EntityObjectID", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "Assembly", "Assembly", "Assembly", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, "0", 255.ToString(), null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ClassID", "ClassID", "ClassID", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, 255, "0", 255.ToString(), null);
                    // Only after key generation is registered is the callout subscription table
                    // complete. The progress step below then runs whether or not this block
                    // executed.
                    modDBSchemaHelper.RegisterEntityKeyGen((IPersistContext)poDB, (int)EntityTypeEnum.etCalloutSubscription);					
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|CREATE: tblSchedule");
				// Schedules must exist before the retention label and job queue blocks, since both
				// relate to them through mlScheduleEntityID and mlScheduleSchemaID.
				if(!modDBSchemaHelper.TableExist("tblSchedule",(IPersistContext)poDB)){
					modDBSchemaHelper.CreateNewTable((IPersistContext)poDB, "tblSchedule", "ScheduleID");
					mlScheduleEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poDB, "Schedule", "Schedule", EntityTypeEnum.etDataEntity, "tblSchedule", "tblSchedule", "schedule", "Schedules", "0", false, false, false, false, 1, 0, (int)EntityTypeEnum.etSchedule, false, "NULL", "");
					moEntity = new CLoadEntityInfo();
					moEntity.EntityID = mlScheduleEntityID;
					moEntity.EntityTypeCode = (int)EntityTypeEnum.etSchedule;
					moEntity.SchemaName = "tblSchedule";
					moEntity.FieldAlreadyPublished = true;
					// The key field ID is kept in mlScheduleSchemaID for the two relationships
					// that later target schedules.
					mlScheduleSchemaID = modDBSchemaHelper.AppendAutoGenIntegerField(poDB, moEntity, 0, "ScheduleID", "ScheduleID", "ScheduleID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, 1, 0, 0);
					moEntity.FieldAlreadyPublished = false;
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "Name", "Name", "Name", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "CreatedDate", "CreatedDate", "CreatedDate", DBFieldTypeEnum.ftDateTime, 1, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ModifiedDate", "Modified date", "Modified date", DBFieldTypeEnum.ftDateTime, 2, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "IsActive", "IsActive", "IsActive", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "IsSystemDefined", "IsSystemDefined", "IsSystemDefined", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "ScheduleType", "Schedule Type", "ScheduleType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "ScheduleTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ScheduleTypeName", "ScheduleTypeName", "ScheduleTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    // OccurenceInterval and DaysOfOccurence are plain editable integers with a
                    // 4-byte size and no enumerator companion.
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "OccurenceInterval", "OccurenceInterval", "OccurenceInterval", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "DaysOfOccurence", "DaysOfOccurence", "DaysOfOccurence", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ScheduleStartDate", "ScheduleStartDate", "ScheduleStartDate", DBFieldTypeEnum.ftDate, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ScheduleEndDate", "ScheduleEndDate", "ScheduleEndDate", DBFieldTypeEnum.ftDate, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "ScheduleExpires", "ScheduleExpires", "ScheduleExpires", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
					// IntervalTypeEnum here is the same enumerator the retention, archive and
					// delete intervals of the retention label table use.
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "RepetationIntervalType", "Repetation Interval Type", "RepetationIntervalType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "IntervalTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "RepetationIntervalTypeName", "RepetationIntervalTypeName", "RepetationIntervalTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "RepetationInterval", "RepetationInterval", "RepetationInterval", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "RepetationStartTime", "RepetationStartTime", "RepetationStartTime", DBFieldTypeEnum.ftTime, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "RepetationEndTime", "RepetationEndTime", "RepetationEndTime", DBFieldTypeEnum.ftTime, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
					// Only this integer's display text states its unit, seconds. The other
					// intervals take their unit from an accompanying interval type enumerator.
					modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "RepetationDuration", "Repetation Duration In Seconds", "RepetationDuration", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "JobMetadataID", "JobMetadataID", "JobMetadataID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etJobMetaData, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobMetadataIDName", "JobMetadataIDName", "JobMetadataIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);					
					// Links the schedule's JobMetadataID lookup to the JobMetadata entity and its
					// key field, with the same 0 targets when that table predates this run.
					modDBSchemaHelper.AddRelationship(poDB, "jobmetadata_schedules", "JobMetadata (Schedules)", mlScheduleEntityID, mlEntityID, mlJobMetadataEntityID, mlJobMetadataSchemaID, RelationshipTypeEnum.rtSystem);
					modDBSchemaHelper.RegisterEntityKeyGen((IPersistContext)poDB, (int)EntityTypeEnum.etSchedule);			
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|CREATE: tblRetentionLabel");
				// Retention labels come after the three tables they look up, so the callout
				// subscription, schedule and job metadata IDs are already set when this block runs
				// in the same pass.
				if(!modDBSchemaHelper.TableExist("tblRetentionLabel",(IPersistContext)poDB)){
					modDBSchemaHelper.CreateNewTable((IPersistContext)poDB, "tblRetentionLabel", "RetentionLabelID");
					// This registration differs from the other new tables only in the second
					// boolean argument, which is true here.
					mlRetentionLabelEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poDB, "RetentionLabel", "Retention Label", EntityTypeEnum.etDataEntity, "tblRetentionLabel", "tblRetentionLabel", "retentionlabel", "RetentionLabels", "0", false, true, false, false, 1, 0, (int)EntityTypeEnum.etRetentionLabel, false, "NULL", "");
					moEntity = new CLoadEntityInfo();
					moEntity.EntityID = mlRetentionLabelEntityID;
					moEntity.EntityTypeCode = (int)EntityTypeEnum.etRetentionLabel;
					moEntity.SchemaName = "tblRetentionLabel";
					moEntity.FieldAlreadyPublished = true;
					// The key field ID becomes mlRetentionLabelSchemaID. The tblEntity
					// relationship added after the job queue block uses it as its target field.
					mlRetentionLabelSchemaID = modDBSchemaHelper.AppendAutoGenIntegerField(poDB, moEntity, 0, "RetentionLabelID", "RetentionLabelID", "RetentionLabelID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, 1, 0, 0);
					moEntity.FieldAlreadyPublished = false;
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DisplayName", "DisplayName", "DisplayName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "Description", "Description", "Description", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, null, null, null);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DBGuid", "DBGuid", "DBGuid", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 32, "0", "32", null);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "EntityType", "Entity Type", "EntityType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "EntityTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "EntityTypeName", "ReportTypeName", "ReportTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "EntityTypeCode", "EntityTypeCode", "EntityTypeCode", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "EntityTypeCodeName", "EntityTypeCodeName", "EntityTypeCodeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, "0", 255.ToString(), null);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "IsSystemDefined", "IsSystemDefined", "IsSystemDefined", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "CreatedDate", "CreatedDate", "CreatedDate", DBFieldTypeEnum.ftDateTime, 1, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ModifiedDate", "Modified date", "Modified date", DBFieldTypeEnum.ftDateTime, 2, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
					// The creator, owner, owning group and last-modifier lookups each get a
					// virtual name field and a relationship with subtype rst1Owner. Apart from the
					// security label link, these are the only relationships in the method that
					// pass a subtype.
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "CreatorID", "Creator", "Creator", DBFieldTypeEnum.ftCreator, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etUser, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "CreatorIDName", "CreatorIDName", "CreatorIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, null, null, null, 0, mlEntityID);
					// The target entity is a SecureEntityEnum cast and the target key schema is
					// the literal 411. The modified-by relationship below uses the same two
					// values.
					modDBSchemaHelper.AddRelationship(poDB, "user_creator_retentionlabels", "Creator (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, (int)SecureEntityEnum.seUsers, 411, RelationshipTypeEnum.rtSystem, (int)RelationshipSubType1.rst1Owner);
					// OwnerID and OwningGroupID are both ftOwner lookups, told apart by the
					// numeric argument after the type, 1 and 2. The creator and modified-by
					// lookups pass 0 there.
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "OwnerID", "Owner", "Owner", DBFieldTypeEnum.ftOwner, 1, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, 18, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "OwnerIDName", "OwnerIDName", "OwnerIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, null, null, null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "user_owner_retentionlabels", "Owner (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, 31, 411, RelationshipTypeEnum.rtSystem, (int)RelationshipSubType1.rst1Owner);
					// The owning group lookup targets the group user type, and its relationship
					// targets the groups secure entity with key schema literal 601.
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "OwningGroupID", "Owning Group", "Owning Group", DBFieldTypeEnum.ftOwner, 2, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etGroupUser, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "OwningGroupIDName", "OwningGroupIDName", "OwningGroupIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, null, null, null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "group_owner_retentionlabels", "Owning Group (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, (int)SecureEntityEnum.seGroups, 601, RelationshipTypeEnum.rtSystem, (int)RelationshipSubType1.rst1Owner);
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "ModifiedByUserID", "Last modified by", "Last modified by", DBFieldTypeEnum.ftEditor, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etUser, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ModifiedByUserIDName", "ModifiedByUserIDName", "ModifiedByUserIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, null, null, null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "user_modifiedby_retentionlabels", "Last Modified By User (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, (int)SecureEntityEnum.seUsers, 411, RelationshipTypeEnum.rtSystem, (int)RelationshipSubType1.rst1Owner);
                    mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "TriggerType", "Trigger Type", "TriggerType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "TriggerTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "TriggerTypeName", "TriggerTypeName", "TriggerTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "LabelScope", "LabelScope", "LabelScope", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "LabelScopeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "LabelScopeName", "LabelScopeName", "LabelScopeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);

					// Label expiry uses ExpiryTypeEnum, while the retention, archive and delete
					// intervals further down use IntervalTypeEnum.
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "LabelExpiryType", "LabelExpiryType", "LabelExpiryType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "ExpiryTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "LabelExpiryTypeName", "LabelExpiryTypeName", "LabelExpiryTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "LabelActivationDate", "LabelActivationDate", "LabelActivationDate", DBFieldTypeEnum.ftDate, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "LabelExpiryDate", "LabelExpiryDate", "LabelExpiryDate", DBFieldTypeEnum.ftDate, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
                    // ActivationLimit and ActivationCount are required integers. They carry no
                    // default in this call, so values must come from whatever inserts the rows.
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "ActivationLimit", "ActivationLimit", "ActivationLimit", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "ActivationCount", "ActivationCount", "ActivationCount", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "IsPublished", "IsPublished", "IsPublished", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "PublishedDate", "PublishedDate", "PublishedDate", DBFieldTypeEnum.ftDateTime, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
                    modDBSchemaHelper.AppendYesNoField(poDB, moEntity, 0, "MarkForDeletion", "MarkForDeletion", "MarkForDeletion", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
                    // Retention, archive and delete each pair an integer interval with an
                    // IntervalTypeEnum enumerator and its virtual name field. Keep the three in
                    // that order, so that mlEntityID feeds the right name field.
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "RetentionInterval", "RetentionInterval", "RetentionInterval", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "RetentionIntervalType", "RetentionIntervalType", "RetentionIntervalType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "IntervalTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "RetentionIntervalTypeName", "RetentionIntervalTypeName", "RetentionIntervalTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "ArchiveInterval", "ArchiveInterval", "ArchiveInterval", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "ArchiveIntervalType", "ArchiveIntervalType", "ArchiveIntervalType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "IntervalTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ArchiveIntervalTypeName", "ArchiveIntervalTypeName", "ArchiveIntervalTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "DeleteInterval", "DeleteInterval", "DeleteInterval", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "DeleteIntervalType", "DeleteIntervalType", "DeleteIntervalType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "IntervalTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DeleteIntervalTypeName", "DeleteIntervalTypeName", "DeleteIntervalTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "SecurityLabelID", "Security Label", "Security Label", DBFieldTypeEnum.ftLookup, 6, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etSecurityLabel, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "SecurityLableIDName", "SecurityLableIDName", "SecurityLableIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, null, null, null, 0, mlEntityID);
					// rtRestrictedLinked with subtype rst1SecurityLabel sets this link apart from
					// the rtSystem relationships used everywhere else. The target is the security
					// labels secure entity with key schema literal 715.
					modDBSchemaHelper.AddRelationship(poDB, "securitylabel_retentionlabels", "Security Label (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, (int)SecureEntityEnum.seSecurityLabels, 715, RelationshipTypeEnum.rtRestrictedLinked, (int)RelationshipSubType1.rst1SecurityLabel);
                    // Here, and in the job queue, JobMetadataID is required. The callout
                    // subscription and schedule tables define the same lookup without amRequired.
                    mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "JobMetadataID", "JobMetadataID", "JobMetadataID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etJobMetaData, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobMetadataIDName", "JobMetadataIDName", "JobMetadataIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "jobmetadata_retentionlabels", "JobMetadata (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, mlJobMetadataEntityID, mlJobMetadataSchemaID, RelationshipTypeEnum.rtSystem);
                    // Targets the callout subscription entity through mlCallOutSubEntityID and
                    // mlCallOutSubSchemaID, which are 0 if that table predates this run.
                    mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "CalloutSubscriptionID", "CalloutSubscriptionID", "CalloutSubscriptionID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etCalloutSubscription, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "CalloutSubscriptionIDName", "CalloutSubscriptionIDName", "CalloutSubscriptionIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "callousubscription_retentionlabels", "CallouSubscription (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, mlCallOutSubEntityID, mlCallOutSubSchemaID, RelationshipTypeEnum.rtSystem);
                    mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "ScheduleID", "ScheduleID", "ScheduleID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etSchedule, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ScheduleIDName", "ScheduleIDName", "ScheduleIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "schedule_retentionlabels", "Schedule (RetentionLabels)", mlRetentionLabelEntityID, mlEntityID, mlScheduleEntityID, mlScheduleSchemaID, RelationshipTypeEnum.rtSystem);
					// Key generation is registered and then five audit events follow: add, modify
					// and delete each in their own event group, publish and unpublish under
					// egOthers. They sit inside the TableExist block, so they are registered only
					// in the run that creates the table.
					modDBSchemaHelper.RegisterEntityKeyGen((IPersistContext)poDB, (int)EntityTypeEnum.etRetentionLabel);
					//Mantis#0004386 Issue 8, Adding the audit entries
					modDBSchemaHelper.SaveSystemAuditEvent(poDB, "retentionlabel_add", "Add Retention Label", 0, AuditEventEnum.retentionlabel_add, EventGroupEnum.egAdd);
					modDBSchemaHelper.SaveSystemAuditEvent(poDB, "retentionlabel_modify", "Modify Retention Label", 0, AuditEventEnum.retentionlabel_modify, EventGroupEnum.egModify);
					modDBSchemaHelper.SaveSystemAuditEvent(poDB, "retentionlabel_delete", "Delete Retention Label", 0, AuditEventEnum.retentionlabel_delete, EventGroupEnum.egDelete);
					modDBSchemaHelper.SaveSystemAuditEvent(poDB, "retentionlabel_publish", "Publish Retention Label", 0, AuditEventEnum.retentionlabel_publish, EventGroupEnum.egOthers);
					modDBSchemaHelper.SaveSystemAuditEvent(poDB, "retentionlabel_unpublish", "Unpublish Retention Label", 0, AuditEventEnum.retentionlabel_unpublish, EventGroupEnum.egOthers);
				}
				// Retention labels and the job queue each count 10, double the other steps,
				// keeping the 4009 total at 100.
				miProgressValue = miProgressValue + 10;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|CREATE: tblJobQueue");
				// The job queue is created last. It looks up schedules and job metadata, and no
				// other table in this method looks it up.
				if(!modDBSchemaHelper.TableExist("tblJobQueue",(IPersistContext)poDB)){
					modDBSchemaHelper.CreateNewTable((IPersistContext)poDB, "tblJobQueue", "JobQueueID");
					// The entity ID stays local to this block because no other table relates to
					// the job queue.
					mlJobQueueEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poDB, "JobQueue", "JobQueue", EntityTypeEnum.etDataEntity, "tblJobQueue", "tblJobQueue", "jobqueue", "JobQueue", "0", false, false, false, false, 1, 0, (int)EntityTypeEnum.etScheduledJobQueue, false, "NULL", "");
					moEntity = new CLoadEntityInfo();
					moEntity.EntityID = mlJobQueueEntityID;
					moEntity.EntityTypeCode = (int)EntityTypeEnum.etScheduledJobQueue;
					moEntity.SchemaName = "tblJobQueue";
					moEntity.FieldAlreadyPublished = true;
					// The key also carries amIsPrimaryNameField, since this table defines no name
					// or display text field. The returned field ID is discarded because nothing
					// uses it as a relationship target.
					modDBSchemaHelper.AppendAutoGenIntegerField(poDB, moEntity, 0, "JobQueueID", "JobQueueID", "JobQueueID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, 1, 0, 0);
					moEntity.FieldAlreadyPublished = false;
					// JobType, JobStatus, Priority and CreatorType are each an enumerator followed
					// immediately by its virtual name field.
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "JobType", "JobType", "JobType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "JobTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobTypeName", "JobTypeName", "JobTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "JobStatus", "JobStatus", "JobStatus", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "JobStatusEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobStatusName", "JobStatusName", "JobStatusName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobParameterXML", "JobParameterXML", "JobParameterXML", DBFieldTypeEnum.ftLargeText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, -1, null, null, null);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "Priority", "Priority", "Priority", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "JobPriorityEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "PriorityName", "PriorityName", "PriorityName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					mlEntityID = modDBSchemaHelper.AppendEnumeratorField(poDB, moEntity, 0, "CreatorType", "CreatorType", "CreatorType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "CreatorTypeEnum", null, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "CreatorTypeName", "CreatorTypeName", "CreatorTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "DBGuid", "DBGuid", "DBGuid", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 32, "0", "32", null);
                    // The object reference is kept as plain fields: a required type code, an
                    // editable name and a required ID. With no lookup or relationship, the name is
                    // an ordinary field rather than a virtual one.
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "ObjectEntityTypeCode", "ObjectEntityTypeCode", "ObjectEntityTypeCode", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ObjectEntityIDName", "ObjectEntityIDName", "ObjectEntityIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, "0", 255.ToString(), null);
                    modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "ObjectEntityID", "ObjectEntityID", "ObjectEntityID", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
                    modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "LastErrorDetails", "LastErrorDetails", "LastErrorDetails", DBFieldTypeEnum.ftLargeText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, -1, null, null, null);
                    modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "CreatedDate", "CreatedDate", "CreatedDate", DBFieldTypeEnum.ftDateTime, 1, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
                    modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "ModifiedDate", "Modified date", "Modified date", DBFieldTypeEnum.ftDateTime, 2, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
                    modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "StartDate", "StartDate", "StartDate", DBFieldTypeEnum.ftDateTime, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
					modDBSchemaHelper.AppendDateField(poDB, moEntity, 0, "EndDate", "EndDate", "EndDate", DBFieldTypeEnum.ftDateTime, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, null, null, "",0);
					// JobState is a required integer with an editable JobStateName text field, not
					// an enumerator pair. The name is therefore stored, not derived.
					modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "JobState", "JobState", "JobState", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobStateName", "JobStateName", "JobStateName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 255, "0", 255.ToString(), null);
					modDBSchemaHelper.AppendNumericField(poDB, moEntity, 0, "FailureCount", "FailureCount", "FailureCount", DBFieldTypeEnum.ftInteger, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, 4, null, null, null, null);
					// ScheduleIDMask is a lookup to schedules. Its relationship below uses this
					// field as the source and the schedule IDs captured earlier as the target.
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "ScheduleIDMask", "ScheduleIDMask", "ScheduleIDMask", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etSchedule, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "ScheduleIDMaskName", "ScheduleIDMaskName", "ScheduleIDMaskName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "schedule_jobqueue", "Schedule (Jobqueue)", mlJobQueueEntityID, mlEntityID, mlScheduleEntityID, mlScheduleSchemaID, RelationshipTypeEnum.rtSystem);
					// JobMetadataID is the last lookup. Its relationship uses mlJobQueueEntityID
					// as the source entity, like the schedule relationship above.
					mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "JobMetadataID", "JobMetadataID", "JobMetadataID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etJobMetaData, null, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "JobMetadataIDName", "JobMetadataIDName", "JobMetadataIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					modDBSchemaHelper.AddRelationship(poDB, "jobmetadata_jobqueue", "JobMetadata (Jobqueue)", mlJobQueueEntityID, mlEntityID, mlJobMetadataEntityID, mlJobMetadataSchemaID, RelationshipTypeEnum.rtSystem);
					modDBSchemaHelper.RegisterEntityKeyGen((IPersistContext)poDB, (int)EntityTypeEnum.etScheduledJobQueue);
				}
				miProgressValue = miProgressValue + 10;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				//EntityID 27=tblEntity
				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|ADD: New field 'RetentionLabelID' To tblEntity table");
				// Gives the existing tblEntity a RetentionLabelID lookup, guarded by FieldExist
				// for reruns. It follows the retention label block because the relationship target
				// comes from mlRetentionLabelEntityID and mlRetentionLabelSchemaID, both 0 if
				// tblRetentionLabel predates this run.
				if (!modDBSchemaHelper.FieldExist("tblEntity", "RetentionLabelID", (IPersistContext)poDB))
                {
					moEntity = new CLoadEntityInfo();
					moEntity.EntityID = (int)SystemDataEntityID.Entity;
					moEntity.EntityTypeCode = (int)SystemDataEntityID.Entity;
					moEntity.SchemaName = "tblEntity";
					moEntity.FieldAlreadyPublished = false;
                    // The lookup targets the retention label type. The next two lines add its
                    // virtual name field and the relationship from tblEntity to retention labels.
                    mlEntityID = modDBSchemaHelper.AppendLookupField(poDB, moEntity, 0, "RetentionLabelID", "RetentionLabelID", "RetentionLabelID", DBFieldTypeEnum.ftLookup, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, (int)EntityTypeEnum.etRetentionLabel, string.Empty, 0, 0);
					modDBSchemaHelper.AppendStringField(poDB, moEntity, 0, "RetentionLabelIDName", "RetentionLabelIDName", "RetentionLabelIDName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, mlEntityID);
					// The source side is the system entity ID for tblEntity, and the source field
					// is the lookup just appended.
					modDBSchemaHelper.AddRelationship(poDB, "retentionlabel_entities", "RetentionLabel (Entities)", (int)SystemDataEntityID.Entity, mlEntityID, mlRetentionLabelEntityID, mlRetentionLabelSchemaID, RelationshipTypeEnum.rtSystem);
				}
				// From here on the steps are plain SQL and privilege changes, with no TableExist
				// or FieldExist guard.
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|INSERT: New String Data items");
				// The string data items for this version are written through modUpgradeHelper
				// inside the same transaction as the schema changes.
				modUpgradeHelper.UpdateStringDataTo4009((IPersistContext)poDB);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|UPDATE: set OnHold 'tblDBList' to false");
                // Sets OnHold to false on every tblDBList row. The adaptor's DBBool supplies the
                // boolean literal for the connected database. The statement runs whether or not
                // the column was added in this run, so a rerun also resets any hold flags already
                // set.
                loQuery.SQL = "UPDATE tblDBList SET OnHold = " + ((IPersistContext)poDB).Adaptor().DBBool(false);
                ((IPersistContext)poDB).ExecuteNonQuery(loQuery);

				// The display name of secure entity type code 3 becomes Folder. DBStringW builds
				// the string literal through the adaptor, with a length limit of 255.
				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|UPDATE: change 'tblSecureEntity' 3:VirtualFolder to 3:Folder");
				// tblSecureEntity 3:VirtualFolder to 3:Folder 
				loQuery.SQL = "UPDATE tblSecureEntity SET EntityTypeCodeName = " + ((IPersistContext)poDB).Adaptor().DBStringW("Folder", false, 255) + " WHERE EntityTypeCode = " + 3.ToString();
				((IPersistContext)poDB).ExecuteNonQuery(loQuery);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|UPDATE: change 'tblSecureEntity' 35:DBList to 35:Database");
                // Renames the database list secure entity type, selected through
                // SecureEntityEnum.seDBList rather than a literal code.
                loQuery.SQL = "UPDATE tblSecureEntity SET EntityTypeCodeName = " + ((IPersistContext)poDB).Adaptor().DBStringW("Database", false, 255) + " WHERE EntityTypeCode = " + (int)SecureEntityEnum.seDBList;
                ((IPersistContext)poDB).ExecuteNonQuery(loQuery);
                miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);


				//Delete the Hold on privileges 
				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|get all the RolePrivilegeLink to privileges linked to PrivilegeGroup '31:HoldOnDocument' , '32:ReleaseHoldOnDoc'");
				// The hold privileges are removed child first: role links here, then the
				// privileges, then the groups, so no row is left pointing at a deleted parent.
				// Links are found by joining through tblPrivileges to groups 31 and 32.
				loQuery.SQL ="SELECT tblRolePrivilegeLink.RolePrivilegeLinkID"
							+" FROM (tblRolePrivilegeLink INNER JOIN tblPrivileges "
							+"ON (tblRolePrivilegeLink.PrivilegeID =  tblPrivileges.PrivilegeID)) INNER JOIN tblPrivilegeGroup "
							+"ON (tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID)"
							+" WHERE tblPrivilegeGroup.PrivilegeGroupID = 31"
							+" OR tblPrivilegeGroup.PrivilegeGroupID = 32";

				// A null result or an empty table means there is nothing to delete, and the step
				// moves on without error.
				moDataTable = ((IPersistContext)poDB).Execute(loQuery);
				if (moDataTable != null)
				{
					if (moDataTable.Rows.Count > 0)
					{
						foreach (DataRow loDataRow in moDataTable.Rows)
						{
							// Each link is deleted by its own ID in a separate statement, one
							// round trip per row returned by the query above.
							loQuery.SQL ="DELETE FROM tblRolePrivilegeLink "
										+"WHERE RolePrivilegeLinkID = "+Convert.ToString(loDataRow["RolePrivilegeLinkID"]);
							((IPersistContext)poDB).ExecuteNonQuery(loQuery);
						}
					}
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|get all the privileges linked to PrivilegeGroup '31:HoldOnDocument' , '32:ReleaseHoldOnDoc'");
				// This query joins only privileges to groups because the role links for groups 31
				// and 32 are already gone.
				loQuery.SQL ="SELECT tblPrivileges.PrivilegeID"
							+" FROM tblPrivileges INNER JOIN tblPrivilegeGroup "
							+"ON (tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID)"
							+" WHERE tblPrivilegeGroup.PrivilegeGroupID = 31"
							+" OR tblPrivilegeGroup.PrivilegeGroupID = 32";
				moDataTable = ((IPersistContext)poDB).Execute(loQuery);
				if (moDataTable != null)
				{
					if (moDataTable.Rows.Count > 0)
					{
						foreach (DataRow loDataRow in moDataTable.Rows)
						{
							loQuery.SQL = "DELETE FROM tblPrivileges "
										+"WHERE PrivilegeID = " + Convert.ToString(loDataRow["PrivilegeID"]);
							((IPersistContext)poDB).ExecuteNonQuery(loQuery);
						}
					}
				}

				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|DELETE: '31:HoldOnDocument' , '32:ReleaseHoldOnDoc' in tblPrivilegeGroup table");
				// The groups go last. DELETE on IDs that are absent affects no rows, so no
				// existence check is needed.
				loQuery.SQL = "DELETE FROM tblPrivilegeGroup "
							+"WHERE PrivilegeGroupID = 31 or PrivilegeGroupID = 32";
				((IPersistContext)poDB).ExecuteNonQuery(loQuery);
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				// ============================ new privileges ============================
				// Mantis#0004386 Issue 3&4 adding privileges groups 
				// PRIVILEGE GROUP (32)
                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND NEW (CORE) PRIVILEGE TO PRIVILEGE GROUP TABLE: 'AddRetentionLabel','ModifyRetentionLabel','DeleteRetentionLabel','PublishRetentionLabel','UnPublishRetentionLabel','ManageArchive','ManageScheduler'");
                // AppendPrivilegeGroup returns each new group ID as a string, and the seven calls
                // are joined with commas in a fixed order. Every level list for these groups
                // follows that order. Example: ManageArchived is the sixth ID, so the sixth level
                // in each role's list applies to it.
                msPrivilegeGroup = modUpgradeHelper.AppendPrivilegeGroup(poDB, "AddRetentionLabel", "Add Retention Label", "1", "1", modDateTime.UTCNow());
				msPrivilegeGroup = msPrivilegeGroup		+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "ModifyRetentionLabel", "Modify Retention Label", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "DeleteRetentionLabel", "Delete Retention Label", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "PublishRetentionLabel", "Publish Retention Label", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "UnPublishRetentionLabel", "Unpublish Retention Label", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "ManageArchived", "Manage Archived", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "ManageScheduler", "Manage Scheduler", "1", "1", modDateTime.UTCNow());

                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND TO PRIVILEGE TABLE: 'ManageOwnedWorkflows','ManageAllWorkflows','CreateWorkflows','ModifyOwnedWorkflows','ModifyAllWorkflows','DeleteOwnedWorkflows','DeleteAllWorkflows','ChangeEncryptionSettings','ChangePolicySettings','ManageAllWorkflows','ManageOwnedWorkflows'");
				// Passing "NULL" as the secure entity creates privileges for the seven groups
				// without tying them to any entity. The returned collection is given to
				// AppendRolePrivileges for every role below.
				msPrivilegeCollectionID = modUpgradeHelper.AppendPrivileges(poDB, msPrivilegeGroup, "NULL", modDateTime.UTCNow());

                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND TO ROLE PRIVILEGE TABLE: To Each Role set the 'ManageOwnedWorkflows','ManageAllWorkflows','CreateWorkflows','ModifyOwnedWorkflows','ModifyAllWorkflows','DeleteOwnedWorkflows','DeleteAllWorkflows','ChangeEncryptionSettings','ChangePolicySettings','ManageAllWorkflows','ManageOwnedWorkflows'");
				// The role list read here is kept in moDataTable1 and reused by the two per-entity
				// loops that follow, not only by this loop.
				loQuery.SQL =" SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
				moDataTable1 = ((IPersistContext)poDB).Execute(loQuery);
				if (moDataTable1 != null && moDataTable1.Rows.Count > 0)
				{
					foreach (DataRow loDataRow in moDataTable1.Rows)
					{
						// System-defined roles get their levels chosen by RoleID, compared with
						// SystemRole values. All other roles get the same list as the default
						// case. Each list has seven entries, one per group, in the order the
						// groups were joined.
						if (Convert.ToBoolean(loDataRow["IsSystemDefined"]) == true)
						{
							// calculate the Privilage Level
							mlTemplateType = Convert.ToInt32(loDataRow["RoleID"]);
							switch(mlTemplateType)
							{
								case (int)SystemRole.srAdministrators:
								case (int)SystemRole.srNormalUser:
								case (int)SystemRole.srPowerUsers:
									// Administrators, normal users and power users get 70 for all
									// seven groups.
									msPrivilegeGroupCollectionID = 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString();
									break;
								case (int)SystemRole.srLimitedAccessUsers:
								case (int)SystemRole.srRecordsManagementUsers:
								case (int)SystemRole.srRecordsManagementCurator:
									// Limited access users, records management users and the
									// records management curator get 0 for all seven groups.
									msPrivilegeGroupCollectionID = 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString();
									break;
								default:
									// Any other system role gets 70 only in the sixth position,
									// ManageArchived, and 0 for the rest.
									msPrivilegeGroupCollectionID = 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 0.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 0.ToString();
									break;
							}
						}
						else
						{
							// Roles that are not system-defined get the same list as the default
							// case: 70 for ManageArchived only.
							msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
															+ 0.ToString()+ "," 
															+ 0.ToString()+ "," 
															+ 0.ToString()+ "," 
															+ 0.ToString()+ "," 
															+ 70.ToString()+ "," 
															+ 0.ToString();
						}
						// Links the privilege collection to this role with its level list, once
						// per role row. The levels keep the same order as the group IDs joined
						// above.
						modUpgradeHelper.AppendRolePrivileges(poDB, msPrivilegeCollectionID, Convert.ToString(loDataRow["RoleID"]), msPrivilegeGroupCollectionID, modDateTime.UTCNow());
					}
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				//append the new privileges added onHold,resetonhold
                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND NEW (CORE) PRIVILEGE TO PRIVILEGE GROUP TABLE: ,'OnHold','ResetOnHold'");
				// OnHold and ResetOnHold are created with "511" and a PrivilegeGroupSubType value,
				// where the core groups above pass "1" and "1". msPrivilegeGroup now holds just
				// these two IDs.
				msPrivilegeGroup = modUpgradeHelper.AppendPrivilegeGroup(poDB, "OnHold", "On Hold", "511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_009_OnHold).ToString(), modDateTime.UTCNow());
				msPrivilegeGroup = msPrivilegeGroup + "," + modUpgradeHelper.AppendPrivilegeGroup(poDB, "ResetOnHold", "Reset On Hold", "511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_010_ResetOnHold).ToString(), modDateTime.UTCNow());

				// Apply the new priviliges to every secure entity that entity type code is 2 (virtual folder) and 35 (DBlist)
				loQuery.SQL =" SELECT SecureEntityID FROM tblSecureEntity " 
							+" WHERE EntityTypeCode = " + (int) SecureEntityEnum.seVirtualFolders 
							+" OR EntityTypeCode = " + (int) SecureEntityEnum.seDBList 
							+" OR (EntityTypeCode >= " + (int) SecureEntityEnum.seCompFolder 
							+" AND EntityTypeCode < " + (int) SecureEntityEnum.seSubFolder
							+")";
				// The query selects virtual folders, the database list type and a half-open range
				// of type codes, from seCompFolder up to but not including seSubFolder.
				moDataTable = ((IPersistContext)poDB).Execute(loQuery);
				if (moDataTable != null)
				{
					// Reset before the loop, although each pass assigns it from the current row
					// before use.
					mlSecureEntityID = 0;
					if (moDataTable.Rows.Count > 0)
					{
						foreach (DataRow loDataRow in moDataTable.Rows)
						{
							// Unlike the global groups, hold privileges are created once per
							// secure entity. Each selected SecureEntityID gets its own
							// AppendPrivileges call and collection, which is then granted to every
							// role. Example: 4 entities and 6 roles give 4 collections and 24 role
							// links.
							mlSecureEntityID = Convert.ToInt32(loDataRow["SecureEntityID"]);
                            modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND TO PRIVILEGE TABLE: 'OnHold' , 'ResetOnHold'");
                            msPrivilegeCollectionID = modUpgradeHelper.AppendPrivileges(poDB, msPrivilegeGroup, mlSecureEntityID.ToString(), modDateTime.UTCNow());
							// Uses the role list loaded for the first privilege block. The list is
							// not re-read inside this loop.
							if (moDataTable1 != null && moDataTable1.Rows.Count > 0)
							{
								foreach (DataRow loDataRow1 in moDataTable1.Rows)
								{
									if (Convert.ToBoolean(loDataRow1["IsSystemDefined"]) == true)
									{
										switch(Convert.ToInt32(loDataRow1["RoleID"]))
										{
											// Each list has two entries, OnHold then ResetOnHold.
											// Administrators get 70 for both.
											case (int)SystemRole.srAdministrators:
												msPrivilegeGroupCollectionID = 70.ToString() + "," + 70.ToString();
												break;
											case (int)SystemRole.srLimitedAccessUsers:
											case (int)SystemRole.srPowerUsers:
											case (int)SystemRole.srRecordsManagementUsers:
												msPrivilegeGroupCollectionID = 0.ToString() + "," + 0.ToString();
												break;
											// Normal users get 60 for both hold groups. Limited
											// access, power and records management users, in the
											// case above, get 0.
											case (int)SystemRole.srNormalUser:
												msPrivilegeGroupCollectionID = 60.ToString() + "," + 60.ToString();
												break;
											// Other system roles, the records management curator
											// among them, fall to the default and get 30 for both.
											// Roles that are not system-defined get 30 as well.
											default:
												msPrivilegeGroupCollectionID = 30.ToString() + "," + 30.ToString();
												break;
										}
									}
									else
									{
										msPrivilegeGroupCollectionID = 30.ToString() + "," + 30.ToString();
									}
									// Grants this entity's new hold privileges to the current
									// role. It runs once for each pair of entity and role.
									modUpgradeHelper.AppendRolePrivileges(poDB, msPrivilegeCollectionID, Convert.ToString(loDataRow1["RoleID"]), msPrivilegeGroupCollectionID, modDateTime.UTCNow());
								}
							}
						}
					}
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				//Append the new privileges added markarchived,markasivital,unmarkasvital,markasrecord,unmarkasrecord
				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND NEW (CORE) PRIVILEGE TO PRIVILEGE GROUP TABLE: 'MarkAsArchived','MarkAsVital','UnmarkAsVital','MarkAsRecord','UnmarkAsRecord'");
				// Five groups for archiving, vital and record marks use "511" with their own
				// subtypes, in the order MarkAsArchived, MarkAsVital, UnmarkAsVital, MarkAsRecord,
				// UnmarkAsRecord.
				msPrivilegeGroup = modUpgradeHelper.AppendPrivilegeGroup(poDB, "MarkAsArchived", "Mark As Archived", "511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_011_MarkAsArchived).ToString(), modDateTime.UTCNow());
				msPrivilegeGroup = msPrivilegeGroup		+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "MarkAsVital","Mark As Vital","511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_012_MarkAsVital).ToString(),modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "UnmarkAsVital","Unmark As Vital","511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_013_UnmarkAsVital).ToString(),modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "MarkAsRecord","Mark As Record","511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_014_MarkAsRecord).ToString(),modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "UnmarkAsRecord","Unmark As Record","511", ((int)Dms.SDK.PrivilegeGroupSubType.pgs4096_015_UnmarkAsRecord).ToString(),modDateTime.UTCNow());
				// Same selection as for the hold privileges but without the database list type, so
				// these five privileges are created only for folder-type entities.
				loQuery.SQL =" SELECT SecureEntityID FROM tblSecureEntity " 
							+" WHERE EntityTypeCode = " + (int) SecureEntityEnum.seVirtualFolders 
							+" OR (EntityTypeCode >= " + (int) SecureEntityEnum.seCompFolder 
							+" AND EntityTypeCode < " + (int) SecureEntityEnum.seSubFolder
							+")";
				moDataTable = ((IPersistContext)poDB).Execute(loQuery);
				if (moDataTable != null)
				{
					mlSecureEntityID = 0;
					if (moDataTable.Rows.Count > 0)
					{
						foreach (DataRow loDataRow in moDataTable.Rows)
						{
							// One privilege collection is again created per selected entity and
							// then granted to every role, exactly as in the hold loop.
							mlSecureEntityID = Convert.ToInt32(loDataRow["SecureEntityID"]);
                            modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND TO PRIVILEGE TABLE: 'MarkAsArchived','MarkAsVital','UnmarkAsVital','MarkAsRecord','UnmarkAsRecord'");
                            msPrivilegeCollectionID = modUpgradeHelper.AppendPrivileges(poDB, msPrivilegeGroup, mlSecureEntityID.ToString(), modDateTime.UTCNow());
							if (moDataTable1 != null && moDataTable1.Rows.Count > 0)
							{
								foreach (DataRow loDataRow1 in moDataTable1.Rows)
								{
									// The level lists have five entries, matching the five groups
									// in order. The role mapping matches the hold privileges.
									if (Convert.ToBoolean(loDataRow1["IsSystemDefined"]) == true)
									{
										switch(Convert.ToInt32(loDataRow1["RoleID"]))
										{
											// Administrators get 70 for all five mark groups.
											case (int)SystemRole.srAdministrators:
												msPrivilegeGroupCollectionID = 70.ToString() + "," 
																				+ 70.ToString() + "," 
																				+ 70.ToString() + "," 
																				+ 70.ToString() + "," 
																				+ 70.ToString();
												break;
											case (int)SystemRole.srLimitedAccessUsers:
											case (int)SystemRole.srPowerUsers:
											case (int)SystemRole.srRecordsManagementUsers:
												msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
																				+ 0.ToString() + "," 
																				+ 0.ToString() + "," 
																				+ 0.ToString() + "," 
																				+ 0.ToString();
												break;
											// Normal users get 60 for all five.
											case (int)SystemRole.srNormalUser:
												msPrivilegeGroupCollectionID = 60.ToString() + "," 
																				+ 60.ToString() + "," 
																				+ 60.ToString() + "," 
																				+ 60.ToString() + "," 
																				+ 60.ToString();
												break;
											// Other system roles, and below the roles that are not
											// system-defined, get 30 for all five.
											default:
												msPrivilegeGroupCollectionID = 30.ToString()+ "," 
																				+ 30.ToString()+ "," 
																				+ 30.ToString()+ "," 
																				+ 30.ToString()+ "," 
																				+ 30.ToString();
												break;
										}
									}
									else
									{
										msPrivilegeGroupCollectionID = 30.ToString() + "," 
																		+ 30.ToString() + "," 
																		+ 30.ToString() + "," 
																		+ 30.ToString() + "," 
																		+ 30.ToString();
									}
									// The role list is still the one read for the first privilege
									// block. It is refreshed only after this loop.
									modUpgradeHelper.AppendRolePrivileges(poDB, msPrivilegeCollectionID, Convert.ToString(loDataRow1["RoleID"]), msPrivilegeGroupCollectionID, modDateTime.UTCNow());
								}
							}
						}
					}
				}
			    miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				//Append the new privileges added deleterecord,replaceversion 
				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND NEW (CORE) PRIVILEGE TO PRIVILEGE GROUP TABLE: 'DeleteRecord','ReplaceDocumentVersion','DistributeDocumentWithoutAnnotation','DistributeDocumentWithoutWatermark','DistributeDocumentWithoutRedact'");
				// These five groups are core groups, created with "1" and "1" like the first set.
				// Their privileges are made once with no secure entity.
				msPrivilegeGroup = modUpgradeHelper.AppendPrivilegeGroup(poDB, "DeleteRecord", "Delete Record", "1", "1", modDateTime.UTCNow());
				msPrivilegeGroup = msPrivilegeGroup		+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "ReplaceDocumentVersion", "Replace Document Version", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "DistributeDocumentWithoutAnnotation", "Distribute Document Without Annotation", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "DistributeDocumentWithoutWatermark", "Distribute Document Without Watermark", "1", "1", modDateTime.UTCNow())
														+ "," 
														+ modUpgradeHelper.AppendPrivilegeGroup(poDB, "DistributeDocumentWithoutRedact", "Distribute Document Without Redact", "1", "1", modDateTime.UTCNow());

                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND TO PRIVILEGE TABLE: 'DeleteRecord','ReplaceDocumentVersion','DistributeDocumentWithoutAnnotation','DistributeDocumentWithoutWatermark','DistributeDocumentWithoutRedact'");
				// The "NULL" secure entity again gives a single collection that every role
				// receives.
				msPrivilegeCollectionID = modUpgradeHelper.AppendPrivileges(poDB, msPrivilegeGroup, "NULL", modDateTime.UTCNow());

                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|APPEND TO ROLE PRIVILEGE TABLE: To Each Role set the 'DeleteRecord','ReplaceDocumentVersion','DistributeDocumentWithoutAnnotation','DistributeDocumentWithoutWatermark','DistributeDocumentWithoutRedact'");
				// Re-reads the roles into moDataTable1. The record series block and the group 33
				// update below use this fresh list.
				loQuery.SQL =" SELECT tblRoles.RoleID,tblRoles.RoleName,tblRoles.IsSystemDefined FROM tblRoles ";
				moDataTable1 = ((IPersistContext)poDB).Execute(loQuery);
				if (moDataTable1 != null && moDataTable1.Rows.Count > 0)
				{
					foreach (DataRow loDataRow in moDataTable1.Rows)
					{
						if (Convert.ToBoolean(loDataRow["IsSystemDefined"]) == true)
						{
							mlTemplateType = Convert.ToInt32(loDataRow["RoleID"]);
							switch(mlTemplateType)
							{
								// Administrators and the records management curator get 70 for all
								// five: DeleteRecord, ReplaceDocumentVersion and the three
								// distribute-without groups.
								case (int)SystemRole.srAdministrators:
								case (int)SystemRole.srRecordsManagementCurator:
									msPrivilegeGroupCollectionID = 70.ToString() + "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString();
									break;
								// Records management users, limited access users and power users
								// get 70 only for ReplaceDocumentVersion, the second position.
								case (int)SystemRole.srRecordsManagementUsers:
								case (int)SystemRole.srLimitedAccessUsers:
								case (int)SystemRole.srPowerUsers:
									msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
																	+ 70.ToString() + "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString();
									break;
								// Other system roles get 0 for DeleteRecord and 70 for the
								// remaining four.
								default:
									msPrivilegeGroupCollectionID = 0.ToString()+ "," 
																	+ 70.ToString() + "," 
																	+ 70.ToString() + "," 
																	+ 70.ToString() + "," 
																	+ 70.ToString();
									break;
							}
						}
						else
						{
							// Roles that are not system-defined get 0 for all five groups, unlike
							// the earlier blocks, where such roles follow the default list.
							msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
															+ 0.ToString() + "," 
															+ 0.ToString() + "," 
															+ 0.ToString() + "," 
															+ 0.ToString();
						}
						modUpgradeHelper.AppendRolePrivileges(poDB, msPrivilegeCollectionID, Convert.ToString(loDataRow["RoleID"]), msPrivilegeGroupCollectionID, modDateTime.UTCNow());
					}
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				//Append the new secure entity 'RecordSeries' that entity type code is 'seRecordSeries'  to table tblSecureEntity
                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|INSERT: New secure entity 'RecordSeries'  to tblSecureEntityTable");
				// Creates the RecordSeries secure entity and keeps its returned ID as a string, so
				// that privileges can be tied to it next.
				msSecureEntityID = modUpgradeHelper.AppendSecureEntity(poDB, ((int)SecureEntityEnum.seRecordSeries).ToString(), "Record Series", "", true, modDateTime.UTCNow());
				// Here msPrivilegeGroupCollectionID holds twelve literal privilege group IDs
				// rather than levels. The level lists below each have twelve entries in this same
				// order.
				msPrivilegeGroupCollectionID = 36.ToString()+ "," 
												+ 37.ToString()+ "," 
												+ 38.ToString()+ "," 
												+ 39.ToString()+ "," 
												+ 40.ToString()+ "," 
												+ 41.ToString()+ "," 
												+ 42.ToString()+ "," 
												+ 43.ToString()+ "," 
												+ 44.ToString()+ "," 
												+ 45.ToString()+ "," 
												+ 53.ToString()+ "," 
												+ 61.ToString();
				// Creates privileges for those twelve groups on the new RecordSeries entity and
				// returns the collection granted to each role.
				msPrivilegeCollectionID = modUpgradeHelper.AppendPrivileges(poDB, msPrivilegeGroupCollectionID, msSecureEntityID, modDateTime.UTCNow());
				// Reads the role list refreshed just before the previous block.
				if (moDataTable1 != null && moDataTable1.Rows.Count > 0)
				{
					foreach (DataRow loDataRow in moDataTable1.Rows)
					{
						if (Convert.ToBoolean(loDataRow["IsSystemDefined"]) == true)
						{
							switch(Convert.ToInt32(loDataRow["RoleID"]))
							{
								// Administrators get 70 for all twelve groups.
								case (int)SystemRole.srAdministrators:
									msPrivilegeGroupCollectionID = 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString()+ "," 
																	+ 70.ToString();
									break;
								// Records management users get 60 only in the second position and
								// 0 elsewhere.
								case (int)SystemRole.srRecordsManagementUsers:
									msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString();
									break;
								// Limited access users get 30 only in the second position.
								case (int)SystemRole.srLimitedAccessUsers:
									msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
																	+ 30.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString();
									break;
								// Power users get 0 for all twelve.
								case (int)SystemRole.srPowerUsers:
									msPrivilegeGroupCollectionID = 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString()	+ "," 
																	+ 0.ToString();
									break;
								// Normal users get 70 in the first position and 60 in the other
								// eleven.
								case (int)SystemRole.srNormalUser:
									msPrivilegeGroupCollectionID = 70.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString()	+ "," 
																	+ 60.ToString();
									break;
								// Other system roles, and below the roles that are not
								// system-defined, get 70 first and 30 for the remaining eleven.
								default:
									msPrivilegeGroupCollectionID = 70.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString()+ "," 
																	+ 30.ToString();
									break;
							}
						}
						else
						{
							msPrivilegeGroupCollectionID = 70.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString()+ "," 
															+ 30.ToString();
						}
						// One AppendRolePrivileges call per role ties the RecordSeries collection
						// to that role's twelve levels.
						modUpgradeHelper.AppendRolePrivileges(poDB, msPrivilegeCollectionID, Convert.ToString(loDataRow["RoleID"]), msPrivilegeGroupCollectionID, modDateTime.UTCNow());
					}
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				// Mantis#0004386 Issue 6 Changing the privilege level of privilege group 33 to 70 for the records management curator system role
				loQuery.SQL = "SELECT tblPrivileges.PrivilegeID FROM tblPrivileges INNER JOIN tblPrivilegeGroup "
							+ "ON (tblPrivilegeGroup.PrivilegeGroupID = tblPrivileges.PrivilegeGroupID)"
							+ " WHERE tblPrivilegeGroup.PrivilegeGroupID = " + 33.ToString();
				// ExecuteScalar returns the first PrivilegeID in group 33 as a string, or the
				// default "0" when there is none, in which case the update loop is skipped.
				// msPrivilegeCollectionID now holds a single ID, not a collection.
				msPrivilegeCollectionID = ((IPersistContext)poDB).ExecuteScalar(loQuery, "0");
				if (msPrivilegeCollectionID != "0" && moDataTable1 != null && moDataTable1.Rows.Count > 0)
				{
					foreach (DataRow loDataRow in moDataTable1.Rows)
					{
						// The level is cleared for every role, so only a role that matches a case
						// below gets an update.
						msPrivilegeGroupCollectionID = "";
						if (Convert.ToBoolean(loDataRow["IsSystemDefined"]) == true)
						{
							switch(Convert.ToInt32(loDataRow["RoleID"]))
							{
								// Only the records management curator sets a level, 70. Every
								// other role keeps the empty string.
								case (int)SystemRole.srRecordsManagementCurator:
									msPrivilegeGroupCollectionID = 70.ToString();
									break;
							}
						}
						// The Length test is what limits the update to the curator. Example: with
						// six roles the loop runs six times and issues one UPDATE.
						if (msPrivilegeGroupCollectionID.Length > 0)
						{
							modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|UPDATE tblRolePrivilegeLink SET PrivilegeLevel = " + msPrivilegeGroupCollectionID);
							// The WHERE clause names the curator role directly rather than the
							// row's RoleID, which is the same value in the only case that reaches
							// here.
							loQuery.SQL =  "UPDATE tblRolePrivilegeLink SET PrivilegeLevel = " + msPrivilegeGroupCollectionID 
											+ " WHERE PrivilegeID = " + msPrivilegeCollectionID 
											+ " AND RoleID = " + ((int)SystemRole.srRecordsManagementCurator).ToString();
							((IPersistContext)poDB).ExecuteNonQuery(loQuery);
						}
					}
				}
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				//Change Virtual Folder  to Folder in tblFieldList table BEGIN
				modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|UPDATE tblFieldList SET FieldDataType");
				// For the tblFieldList row with EntityID 45 and SchemaName "SchemaName", this sets
				// the data type to an enumeration value pair, MaxValue and FieldSize to 255, and
				// Template to NULL. Only the MaxValue column name is passed through the adaptor's
				// Box.
				loQuery.SQL =	"UPDATE tblFieldList SET FieldDataType = " + ((int)DMSFieldDataTypeEnum.dftEnumerationValuePair).ToString()
							+	"," + ((IPersistContext)poDB).Adaptor().Box("MaxValue") + " = 255" 
							+	",FieldSize = 255" 
							+	",Template = NULL WHERE EntityID = 45" 
							+	" AND SchemaName = "+((IPersistContext)poDB).Adaptor().DBStringW("SchemaName",false,255);
				((IPersistContext)poDB).ExecuteNonQuery(loQuery);
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);
				//Change Virtual Folder  to Folder in tblFieldList table END

                modGeneral.Log(LogHelper.LogType.LogRegular, "UpgradeMasterDB|UPDATE DB Version: 4009");
				// The new version is written before EndTrans, so it is committed together with the
				// schema and privilege changes above.
				UpdateMasterDBVersion(poDB, SDK_MASTER_DB_VERSION_4009.ToString());
				((IPersistContext)poDB).EndTrans();
				miProgressValue = miProgressValue + 5;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);

				// The 4009 constant is returned as a string, the same form the 4008 step returns
				// and that the version test parses.
				msResult = SDK_MASTER_DB_VERSION_4009.ToString();
				modGeneral.Log(LogHelper.LogType.LogRegular, string.Format("UpgradeMasterDB|Upgrading Master DB to {0} - END", SDK_MASTER_DB_VERSION_4009));
			}
			else
			{
				// When the version is not exactly 4008, the version already found is written back
				// unchanged and none of the 4009 work runs.
				UpdateMasterDBVersion(poDB, msMasterDBVersion);
				// The skip path moves progress by only 10 of the 100 added at the start.
				miProgressValue = miProgressValue + 10;
				ShowProgress(this.UpgradeProgress, this, miProgressValue, miMaxProgress);
				msResult = msMasterDBVersion;
			}
			// Returns the version reached, taken from one of the two branches above.
			return msResult;
		}
	}
}
