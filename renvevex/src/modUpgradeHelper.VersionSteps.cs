/*
 * Version steps of the database upgrade that CDBUpgradeManager calls by name. Each brings one object
 * of an older data or master database to what the current code reads: columns of the ACE and user
 * tables, the metadata (tblEntity, tblFieldList, tblRelationship rows) of the user audit and report
 * tables, the security label relationships of document types and data lists, the master version
 * registry item, and the tblStringData labels that the list views join. Every step looks before it
 * adds, so a step that finds its object in place changes nothing. Entities and attributes are found
 * by their schema names; values of new SQL are bound as parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;

using dmsHelper;

namespace renvevex
{
	internal static partial class modUpgradeHelper
	{
		/// <summary>ID generator of tblRegistry, as CRegistry uses it.</summary>
		private const int AUTOID_REGISTRY = 10;
		/// <summary>Entity type code of saved reports (CReportManager, CReportList, tblSecureEntity "Saved Report").</summary>
		private const int ETC_REPORT = 55;
		/// <summary>Master version that precedes the 4001 step.</summary>
		private const string MASTER_DB_VERSION_4000 = "4000";
		/// <summary>Mask the upgrade steps give the lookup relationships they add (and, from 3803, every security label relationship).</summary>
		private const int RELATIONSHIP_MASK = 4;

		#region 3803

		/// <summary>
		/// Brings tblExtLabelAce to the columns the access filters read: AceAccessTypeMask (permission
		/// bits or access label; the existing rows are permission bit entries), BaseEntityTypeCode
		/// (filled from each row's own type code) and EntityObjectIDName.
		/// </summary>
		internal static void UpgradeACETable_3803(IPersistContext poPersistCtx)
		{
			CPassThroughQuery loQuery;
			if (AddAttribute(poPersistCtx, "tblExtLabelAce", "AceAccessTypeMask", DBFieldTypeEnum.ftInteger, 4))
			{
				loQuery = new CPassThroughQuery();
				loQuery.SQL = " UPDATE tblExtLabelAce SET AceAccessTypeMask = ?";
				loQuery.Parameters.Add((int)SecurityEntityAceAccessTypeEnum.aatACEPermissionBits);
				poPersistCtx.ExecuteNonQuery(loQuery);
			}

			if (AddAttribute(poPersistCtx, "tblExtLabelAce", "BaseEntityTypeCode", DBFieldTypeEnum.ftInteger, 4))
			{
				loQuery = new CPassThroughQuery();
				loQuery.SQL = " SELECT DISTINCT EntityTypeCode FROM tblExtLabelAce WHERE EntityTypeCode IS NOT NULL";
				DataTable loTable = poPersistCtx.Execute(loQuery);
				if (loTable != null)
				{
					foreach (DataRow loRow in loTable.Rows)
					{
						int liTypeCode = Convert.ToInt32(loRow["EntityTypeCode"]);
						loQuery = new CPassThroughQuery();
						loQuery.SQL = " UPDATE tblExtLabelAce SET BaseEntityTypeCode = ? WHERE EntityTypeCode = ?";
						loQuery.Parameters.Add(moddmsHelper.GetBaseEntityTypeCode(liTypeCode));
						loQuery.Parameters.Add(liTypeCode);
						poPersistCtx.ExecuteNonQuery(loQuery);
					}
				}
			}

			AddAttribute(poPersistCtx, "tblExtLabelAce", "EntityObjectIDName", DBFieldTypeEnum.ftSmallText, 255);
		}

		/// <summary>
		/// Describes tblUserAudit (the audit identities that creator and editor fields point at) in
		/// tblEntity and tblFieldList with the columns CUserAuditIdentity writes.
		/// </summary>
		internal static void AddUserAuditTableMetaData_3803(IPersistContext poPersistCtx)
		{
			CLoadEntityInfo loEntity = GetEntityInfo(poPersistCtx, "tblUserAudit");
			if (loEntity == null)
			{
				int liTypeCode = (int)EntityTypeCodeEnum.eUserAudit;
				int liEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poPersistCtx, "UserAudit", "User Audit", EntityTypeEnum.etDataEntity, "tblUserAudit", "tblUserAudit", "useraudit", "UserAudits", "0", false, false, false, true, 0, 0, liTypeCode);
				loEntity = NewEntityInfo(liEntityID, liTypeCode, "tblUserAudit");
			}

			if (NeedsAttribute(poPersistCtx, loEntity, "AuditID"))
				modDBSchemaHelper.AppendAutoGenIntegerField(poPersistCtx, loEntity, 0, "AuditID", "AuditID", "AuditID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, "", 1, 0, 0);
			AppendLookupWithName(poPersistCtx, loEntity, "UserID", "User", DBFieldTypeEnum.ftLookup, 0, TypeCodeOf(poPersistCtx, "tblUsers", (int)EntityTypeCodeEnum.etcUser));
			if (NeedsAttribute(poPersistCtx, loEntity, "UserFullName"))
				modDBSchemaHelper.AppendStringField(poPersistCtx, loEntity, 0, "UserFullName", "User Full Name", "UserFullName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField, 50);
			if (NeedsAttribute(poPersistCtx, loEntity, "IsActive"))
				modDBSchemaHelper.AppendYesNoField(poPersistCtx, loEntity, 0, "IsActive", "IsActive", "IsActive", DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
			AppendTimestamps(poPersistCtx, loEntity);
		}

		/// <summary>
		/// Registers the saved report entity (type code 55, table tblReports) that CReportManager
		/// looks up by type code, with the columns CReportList writes, the ReportTypeEnum labels and
		/// the key generator CReportList takes report IDs from. The table is created when missing.
		/// </summary>
		internal static void AddNewReportEntity_3803(IPersistContext poPersistCtx)
		{
			if (!modDBSchemaHelper.TableExist("tblReports", poPersistCtx))
				modDBSchemaHelper.CreateNewTable(poPersistCtx, "tblReports", "ReportID");

			CLoadEntityInfo loEntity = GetEntityInfo(poPersistCtx, "tblReports");
			if (loEntity == null)
			{
				int liEntityID = modDBSchemaHelper.SaveCoreSysEntityMetadata(poPersistCtx, "Report", "Saved Report", EntityTypeEnum.etDataEntity, "tblReports", "tblReports", "report", "Reports", "0", false, true, true, false, 0, 0, ETC_REPORT);
				loEntity = NewEntityInfo(liEntityID, ETC_REPORT, "tblReports");
			}

			modDBSchemaHelper.AttributeMetadataFlag leEditable = modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable;
			if (NeedsAttribute(poPersistCtx, loEntity, "ReportID"))
				modDBSchemaHelper.AppendAutoGenIntegerField(poPersistCtx, loEntity, 0, "ReportID", "ReportID", "ReportID", DBFieldTypeEnum.ftIdentity, 0, modDBSchemaHelper.AttributeMetadataFlag.amRequired | modDBSchemaHelper.AttributeMetadataFlag.amUniqueValues | modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryKey | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, "", 1, 0, 0);
			if (NeedsAttribute(poPersistCtx, loEntity, "ReportName"))
				modDBSchemaHelper.AppendStringField(poPersistCtx, loEntity, 0, "ReportName", "Report Name", "ReportName", DBFieldTypeEnum.ftSmallText, 0, leEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsPrimaryNameField, 255);
			if (NeedsAttribute(poPersistCtx, loEntity, "ReportType"))
			{
				int liFieldID = modDBSchemaHelper.AppendEnumeratorField(poPersistCtx, loEntity, 0, "ReportType", "Report Type", "ReportType", DBFieldTypeEnum.ftEnumerator, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "ReportTypeEnum", null, 0);
				loEntity.FieldAlreadyPublished = true;
				modDBSchemaHelper.AppendStringField(poPersistCtx, loEntity, 0, "ReportTypeName", "ReportTypeName", "ReportTypeName", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, "0", 255.ToString(), null, 0, liFieldID);
			}
			if (NeedsAttribute(poPersistCtx, loEntity, "EntityTypeCode"))
				modDBSchemaHelper.AppendNumericField(poPersistCtx, loEntity, 0, "EntityTypeCode", "EntityTypeCode", "EntityTypeCode", DBFieldTypeEnum.ftInteger, 0, leEditable, 4, null, null, null, null);
			if (NeedsAttribute(poPersistCtx, loEntity, "DisplayPosition"))
				modDBSchemaHelper.AppendNumericField(poPersistCtx, loEntity, 0, "DisplayPosition", "Display Position", "DisplayPosition", DBFieldTypeEnum.ftInteger, 0, leEditable, 4, null, null, null, null);
			foreach (string lsXML in new string[] { "QueryXML", "LayoutXML" })
			{
				if (NeedsAttribute(poPersistCtx, loEntity, lsXML))
					modDBSchemaHelper.AppendStringField(poPersistCtx, loEntity, 0, lsXML, lsXML, lsXML, DBFieldTypeEnum.ftLargeText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable, -1, null, null, null);
			}
			foreach (string lsFlag in new string[] { "IsParameterized", "IsDefault", "IsSystemDefined" })
			{
				if (NeedsAttribute(poPersistCtx, loEntity, lsFlag))
					modDBSchemaHelper.AppendYesNoField(poPersistCtx, loEntity, 0, lsFlag, lsFlag, lsFlag, DBFieldTypeEnum.ftYesNo, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
			}
			AppendLookupWithName(poPersistCtx, loEntity, "SecurityLabelID", "Security Label", DBFieldTypeEnum.ftLookup, 0, TypeCodeOf(poPersistCtx, "tblSecurityLabel", (int)DataEntityEnum.dtcSecurityLabel));
			AppendLookupWithName(poPersistCtx, loEntity, "CreatorID", "Creator", DBFieldTypeEnum.ftCreator, 0, TypeCodeOf(poPersistCtx, "tblUserAudit", (int)EntityTypeCodeEnum.eUserAudit));
			AppendLookupWithName(poPersistCtx, loEntity, "OwnerID", "Owner", DBFieldTypeEnum.ftOwner, 1, TypeCodeOf(poPersistCtx, "tblUsers", (int)EntityTypeCodeEnum.etcUser));
			AppendLookupWithName(poPersistCtx, loEntity, "OwningGroupID", "Owning Group", DBFieldTypeEnum.ftOwner, 2, TypeCodeOf(poPersistCtx, "tblGroups", (int)EntityTypeCodeEnum.etcGroup));
			AppendLookupWithName(poPersistCtx, loEntity, "ModifiedByUserID", "Last modified by", DBFieldTypeEnum.ftEditor, 0, TypeCodeOf(poPersistCtx, "tblUserAudit", (int)EntityTypeCodeEnum.eUserAudit));
			AppendTimestamps(poPersistCtx, loEntity);

			AppendMissingStringData(poPersistCtx, typeof(ReportTypeEnum));

			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT COUNT(*) FROM tblKeyGen WHERE EntityTypeCode = ?";
			loQuery.Parameters.Add(ETC_REPORT);
			if (Convert.ToInt32(poPersistCtx.ExecuteScalar(loQuery, "0")) == 0)
				modDBSchemaHelper.RegisterEntityKeyGen(poPersistCtx, ETC_REPORT);
		}

		/// <summary>
		/// Adds the relationships of the lookups the 3803 metadata describes: the security label,
		/// creator, owner, owning group and editor of saved reports, and the user of an audit identity.
		/// Names follow the other steps (securitylabel_reports, user_creator_reports, ...).
		/// </summary>
		internal static void AddNewEntityRelationship_3803(IPersistContext poPersistCtx)
		{
			AddLookupRelationship(poPersistCtx, "securitylabel_reports", "Security Label (Reports)", "tblReports", "SecurityLabelID", "tblSecurityLabel", "SecurityLabelID", RelationshipTypeEnum.rtRestrictedLinked);
			AddLookupRelationship(poPersistCtx, "user_creator_reports", "Creator (Reports)", "tblReports", "CreatorID", "tblUserAudit", "AuditID", RelationshipTypeEnum.rtSystem);
			AddLookupRelationship(poPersistCtx, "user_owner_reports", "Owner (Reports)", "tblReports", "OwnerID", "tblUsers", "UserID", RelationshipTypeEnum.rtSystem);
			AddLookupRelationship(poPersistCtx, "group_owner_reports", "Owning Group (Reports)", "tblReports", "OwningGroupID", "tblGroups", "GroupID", RelationshipTypeEnum.rtSystem);
			AddLookupRelationship(poPersistCtx, "user_modifiedby_reports", "Last Modified By User (Reports)", "tblReports", "ModifiedByUserID", "tblUserAudit", "AuditID", RelationshipTypeEnum.rtSystem);
			AddLookupRelationship(poPersistCtx, "user_useraudits", "User (UserAudits)", "tblUserAudit", "UserID", "tblUsers", "UserID", RelationshipTypeEnum.rtSystem);
		}

		/// <summary>
		/// Gives every document type that has none its security label relationship, as the 3801
		/// step gave the document types of that time: from the document's SecurityLabelID attribute
		/// to the key of the security labels.
		/// </summary>
		internal static void AddMissingRelationshipToDocType_3803(IPersistContext poPersistCtx)
		{
			CLoadEntityInfo loDocument = GetEntityInfo(poPersistCtx, "tblDocument");
			CLoadEntityInfo loLabel = GetEntityInfo(poPersistCtx, "tblSecurityLabel");
			if (loDocument == null || loLabel == null)
				return;
			int liAttributeID = GetAttributeID(poPersistCtx, loDocument.EntityID, "SecurityLabelID");
			int liLabelKeyID = GetAttributeID(poPersistCtx, loLabel.EntityID, "SecurityLabelID");
			if (liAttributeID == 0 || liLabelKeyID == 0)
				return;

			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT EntityID,CollectionName FROM tblEntity WHERE EntityType = ?";
			loQuery.Parameters.Add((int)SchemaEntityTypeEnum.setDocumentType);
			DataTable loTable = poPersistCtx.Execute(loQuery);
			if (loTable == null)
				return;
			foreach (DataRow loRow in loTable.Rows)
			{
				string lsCollection = Convert.ToString(loRow["CollectionName"]);
				if (!RelationshipExists(poPersistCtx, "securitylabel_" + lsCollection.ToLower()))
					modDBSchemaHelper.AddRelationship(poPersistCtx, "securitylabel_" + lsCollection.ToLower(), "Security Label (" + lsCollection + ")", Convert.ToInt32(loRow["EntityID"]), liAttributeID, loLabel.EntityID, liLabelKeyID, RelationshipTypeEnum.rtRestrictedLinked, RELATIONSHIP_MASK);
			}
		}

		/// <summary>
		/// Gives every secure custom data list that has a SecurityLabelID attribute and no security
		/// label relationship that relationship, as list creation gives a secure list.
		/// </summary>
		internal static void AddMissingRelationshipToDataList_3803(IPersistContext poPersistCtx)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT SchemaName,CollectionName FROM tblEntity WHERE EntityType = ? AND IsCustomEntity = ? AND IsSecureEntity = ? AND IsVirtual = ?";
			loQuery.Parameters.Add((int)EntityTypeEnum.etDataEntity);
			loQuery.Parameters.Add(true);
			loQuery.Parameters.Add(true);
			loQuery.Parameters.Add(false);
			DataTable loTable = poPersistCtx.Execute(loQuery);
			if (loTable == null)
				return;
			foreach (DataRow loRow in loTable.Rows)
			{
				string lsCollection = Convert.ToString(loRow["CollectionName"]);
				AddLookupRelationship(poPersistCtx, "securitylabel_" + lsCollection.ToLower(), "Security Label (" + lsCollection + ")", Convert.ToString(loRow["SchemaName"]), "SecurityLabelID", "tblSecurityLabel", "SecurityLabelID", RelationshipTypeEnum.rtRestrictedLinked);
			}
		}

		#endregion

		#region Master DB

		/// <summary>
		/// Adds the MasterDBVersion registry item that UpdateMasterDBVersion rewrites (a data
		/// database keeps the version of its master data under it), holding the version before this
		/// step. A database that has the item keeps it.
		/// </summary>
		internal static void AddNewMasterDBattributes_4001(IPersistContext poPersistCtx)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT COUNT(*) FROM tblRegistry WHERE RegistryKey = ?";
			loQuery.Parameters.Add("MasterDBVersion");
			if (Convert.ToInt32(poPersistCtx.ExecuteScalar(loQuery, "0")) != 0)
				return;

			DateTime ldtNow = modDateTime.UTCNow();
			loQuery = new CPassThroughQuery();
			loQuery.SQL = " INSERT INTO tblRegistry (RegistryItemID,RegistryKey,RegistryValue,UserID,CreatedDate,ModifiedDate) VALUES (?,?,?,?,?,?)";
			loQuery.Parameters.Add(Convert.ToInt32(new CAutoValueGenerator().GetNextID(poPersistCtx, AUTOID_REGISTRY)));
			loQuery.Parameters.Add("MasterDBVersion");
			loQuery.Parameters.Add(MASTER_DB_VERSION_4000);
			loQuery.Parameters.Add(null);
			loQuery.Parameters.Add(ldtNow);
			loQuery.Parameters.Add(ldtNow);
			poPersistCtx.ExecuteNonQuery(loQuery);
		}

		/// <summary>
		/// Brings tblUsers (kept in the master and copied into every data database) to the columns
		/// the account code reads: UserType, AuthenticationMode and IsLocked (existing users become
		/// unlocked application users), DomainUserSID, MobileNumber, ExtendedData and AccessTypeMask.
		/// Returns false when the database holds no tblUsers.
		/// </summary>
		internal static bool UpgradeMasterDB_4005(IPersistContext poPersistCtx)
		{
			if (!modDBSchemaHelper.TableExist("tblUsers", poPersistCtx))
				return false;

			if (AddAttribute(poPersistCtx, "tblUsers", "UserType", DBFieldTypeEnum.ftInteger, 4))
				SetColumn(poPersistCtx, "UserType", (int)UserTypeEnum.utUser);
			if (AddAttribute(poPersistCtx, "tblUsers", "AuthenticationMode", DBFieldTypeEnum.ftInteger, 4))
				SetColumn(poPersistCtx, "AuthenticationMode", (int)UserAuthenticationModeEnum.uaApplication);
			if (AddAttribute(poPersistCtx, "tblUsers", "IsLocked", DBFieldTypeEnum.ftYesNo, 0))
				SetColumn(poPersistCtx, "IsLocked", false);
			AddAttribute(poPersistCtx, "tblUsers", "DomainUserSID", DBFieldTypeEnum.ftSmallText, 255);
			AddAttribute(poPersistCtx, "tblUsers", "MobileNumber", DBFieldTypeEnum.ftSmallText, 255);
			AddAttribute(poPersistCtx, "tblUsers", "ExtendedData", DBFieldTypeEnum.ftLargeText, -1);
			AddAttribute(poPersistCtx, "tblUsers", "AccessTypeMask", DBFieldTypeEnum.ftInteger, 4);
			return true;
		}

		/// <summary>
		/// Adds the tblStringData labels the 4009 tables' enumerators read (intervals, schedules,
		/// label scopes, job types, states and priorities) and, like CAuditEvent does for every event
		/// it saves, an AuditEventEnum label for each registered audit event that has none (the
		/// audit views join events to these labels).
		/// </summary>
		internal static void UpdateStringDataTo4009(IPersistContext poPersistCtx)
		{
			foreach (Type loEnum in new Type[] { typeof(IntervalTypeEnum), typeof(ScheduleTypeEnum), typeof(LabelScopeEnum), typeof(JobTypeEnum), typeof(JobStatusEnum), typeof(JobPriorityEnum) })
				AppendMissingStringData(poPersistCtx, loEnum);

			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT EventCode,DisplayName FROM tblAuditEvent WHERE NOT EXISTS (SELECT 1 FROM tblStringData WHERE tblStringData.EnumTypeName = ? AND tblStringData.DataValue = tblAuditEvent.EventCode)";
			loQuery.Parameters.Add(modDBSchemaHelper.msAUDIT_EVENT_ENUM);
			DataTable loTable = poPersistCtx.Execute(loQuery);
			if (loTable == null)
				return;
			HashSet<int> loDone = new HashSet<int>();
			foreach (DataRow loRow in loTable.Rows)
			{
				if (loRow["EventCode"] != DBNull.Value && loDone.Add(Convert.ToInt32(loRow["EventCode"])))
					InsertStringData(poPersistCtx, modDBSchemaHelper.msAUDIT_EVENT_ENUM, Convert.ToInt32(loRow["EventCode"]), Convert.ToString(loRow["DisplayName"]));
			}
		}

		#endregion

		/// <summary>
		/// Adds the DocumentStateEnum labels a 3808 document can carry and that the database lacks;
		/// the document views join every document to the label of its state.
		/// </summary>
		internal static void UpgradeDataDB_3808(IPersistContext poPersistCtx)
		{
			AppendMissingStringData(poPersistCtx, typeof(DocumentStateEnum));
		}

		#region Lookups and additions shared by the steps

		private static CLoadEntityInfo NewEntityInfo(int plEntityID, int plEntityTypeCode, string psSchemaName)
		{
			CLoadEntityInfo loEntity = new CLoadEntityInfo();
			loEntity.EntityID = plEntityID;
			loEntity.EntityTypeCode = plEntityTypeCode;
			loEntity.SchemaName = psSchemaName;
			return loEntity;
		}

		/// <summary>The tblEntity row of a table (not its virtual draft), or null.</summary>
		private static CLoadEntityInfo GetEntityInfo(IPersistContext poPersistCtx, string psSchemaName)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT EntityID,EntityTypeCode FROM tblEntity WHERE SchemaName = ? AND IsVirtual = ?";
			loQuery.Parameters.Add(psSchemaName);
			loQuery.Parameters.Add(false);
			DataTable loTable = poPersistCtx.Execute(loQuery);
			if (loTable == null || loTable.Rows.Count == 0)
				return null;
			return NewEntityInfo(Convert.ToInt32(loTable.Rows[0]["EntityID"]), Convert.ToInt32(loTable.Rows[0]["EntityTypeCode"]), psSchemaName);
		}

		private static int TypeCodeOf(IPersistContext poPersistCtx, string psSchemaName, int plDefault)
		{
			CLoadEntityInfo loEntity = GetEntityInfo(poPersistCtx, psSchemaName);
			return loEntity == null ? plDefault : loEntity.EntityTypeCode;
		}

		/// <summary>The tblFieldList ID of an entity's attribute, or 0.</summary>
		private static int GetAttributeID(IPersistContext poPersistCtx, int plEntityID, string psSchemaName)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT FieldListID FROM tblFieldList WHERE EntityID = ? AND SchemaName = ?";
			loQuery.Parameters.Add(plEntityID);
			loQuery.Parameters.Add(psSchemaName);
			return Convert.ToInt32(poPersistCtx.ExecuteScalar(loQuery, "0"));
		}

		private static bool RelationshipExists(IPersistContext poPersistCtx, string psRelationshipName)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " SELECT COUNT(*) FROM tblRelationship WHERE RelationshipName = ?";
			loQuery.Parameters.Add(psRelationshipName);
			return Convert.ToInt32(poPersistCtx.ExecuteScalar(loQuery, "0")) != 0;
		}

		/// <summary>
		/// True when the entity has no attribute of that name yet; the attribute to be appended is
		/// then marked published when its column is already there, so only a missing column is created.
		/// </summary>
		private static bool NeedsAttribute(IPersistContext poPersistCtx, CLoadEntityInfo poEntity, string psSchemaName)
		{
			if (GetAttributeID(poPersistCtx, poEntity.EntityID, psSchemaName) != 0)
				return false;
			poEntity.FieldAlreadyPublished = modDBSchemaHelper.FieldExist(poEntity.SchemaName, psSchemaName, poPersistCtx);
			return true;
		}

		/// <summary>Appends a lookup attribute and its virtual name attribute (psSchemaName + "Name").</summary>
		private static void AppendLookupWithName(IPersistContext poPersistCtx, CLoadEntityInfo poEntity, string psSchemaName, string psDescription, DBFieldTypeEnum peFieldType, int plFieldTypeMask, int plReferencedEntityTypeCode)
		{
			if (!NeedsAttribute(poPersistCtx, poEntity, psSchemaName))
				return;
			int liFieldID = modDBSchemaHelper.AppendLookupField(poPersistCtx, poEntity, 0, psSchemaName, psDescription, psDescription, peFieldType, plFieldTypeMask, modDBSchemaHelper.AttributeMetadataFlag.amIsRecommended | modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, plReferencedEntityTypeCode, null, 0, 0);
			poEntity.FieldAlreadyPublished = true;
			modDBSchemaHelper.AppendStringField(poPersistCtx, poEntity, 0, psSchemaName + "Name", psSchemaName + "Name", psSchemaName + "Name", DBFieldTypeEnum.ftSmallText, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsVirtual, 255, null, null, null, 0, liFieldID);
		}

		private static void AppendTimestamps(IPersistContext poPersistCtx, CLoadEntityInfo poEntity)
		{
			if (NeedsAttribute(poPersistCtx, poEntity, "CreatedDate"))
				modDBSchemaHelper.AppendDateField(poPersistCtx, poEntity, 0, "CreatedDate", "CreatedDate", "CreatedDate", DBFieldTypeEnum.ftDateTime, 1, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
			if (NeedsAttribute(poPersistCtx, poEntity, "ModifiedDate"))
				modDBSchemaHelper.AppendDateField(poPersistCtx, poEntity, 0, "ModifiedDate", "Modified date", "Modified date", DBFieldTypeEnum.ftDateTime, 2, modDBSchemaHelper.AttributeMetadataFlag.amAutoGenerate | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable | modDBSchemaHelper.AttributeMetadataFlag.amIsIndexed, null, null, "-1", 0);
		}

		/// <summary>
		/// Adds a column the current code reads when the table lacks it: with its tblFieldList row
		/// when the table is described in tblEntity, else the column alone. An attribute row missing
		/// for an existing column is added too. Returns true when the column was created.
		/// </summary>
		private static bool AddAttribute(IPersistContext poPersistCtx, string psTableName, string psColumnName, DBFieldTypeEnum peFieldType, int plFieldSize)
		{
			bool lbColumnExists = modDBSchemaHelper.FieldExist(psTableName, psColumnName, poPersistCtx);
			CLoadEntityInfo loEntity = GetEntityInfo(poPersistCtx, psTableName);
			if (loEntity != null && NeedsAttribute(poPersistCtx, loEntity, psColumnName))
			{
				modDBSchemaHelper.AttributeMetadataFlag leFlags = modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable | modDBSchemaHelper.AttributeMetadataFlag.amIsEditable;
				if (peFieldType == DBFieldTypeEnum.ftYesNo)
					modDBSchemaHelper.AppendYesNoField(poPersistCtx, loEntity, 0, psColumnName, psColumnName, psColumnName, peFieldType, 0, modDBSchemaHelper.AttributeMetadataFlag.amIsSearchable, "FALSE", "Yes;No", 0);
				else if (peFieldType == DBFieldTypeEnum.ftSmallText || peFieldType == DBFieldTypeEnum.ftLargeText)
					modDBSchemaHelper.AppendStringField(poPersistCtx, loEntity, 0, psColumnName, psColumnName, psColumnName, peFieldType, 0, leFlags, plFieldSize, null, null, null);
				else
					modDBSchemaHelper.AppendNumericField(poPersistCtx, loEntity, 0, psColumnName, psColumnName, psColumnName, peFieldType, 0, leFlags, plFieldSize, null, null, null, null);
			}
			else if (!lbColumnExists)
			{
				CFieldInfoArg loArgs = new CFieldInfoArg();
				loArgs.TableName = psTableName;
				loArgs.FieldName = psColumnName;
				loArgs.FieldSize = plFieldSize < 0 ? 0 : plFieldSize;
				loArgs.FieldType = peFieldType == DBFieldTypeEnum.ftYesNo ? DBMainFieldTypeEnum.dftYesNo : peFieldType == DBFieldTypeEnum.ftSmallText ? DBMainFieldTypeEnum.dftText : peFieldType == DBFieldTypeEnum.ftLargeText ? DBMainFieldTypeEnum.dftMemo : DBMainFieldTypeEnum.dftInteger;
				loArgs.Attributes = 0;
				poPersistCtx.Adaptor().ExecuteStoredProcedure(poPersistCtx, (int)modglobals.StoredProcedures.spdAddColumn, null, loArgs);
			}
			return !lbColumnExists;
		}

		/// <summary>Fills a tblUsers column the upgrade has just added, for the users already there.</summary>
		private static void SetColumn(IPersistContext poPersistCtx, string psColumnName, object poValue)
		{
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " UPDATE tblUsers SET " + psColumnName + " = ? WHERE " + psColumnName + " IS NULL";
			loQuery.Parameters.Add(poValue);
			poPersistCtx.ExecuteNonQuery(loQuery);
		}

		/// <summary>
		/// Adds the relationship of a lookup attribute to the key of the table it points at, unless a
		/// relationship of that name exists or one of the three is not described.
		/// </summary>
		private static void AddLookupRelationship(IPersistContext poPersistCtx, string psName, string psDisplayName, string psTable, string psAttribute, string psTargetTable, string psTargetKey, RelationshipTypeEnum peType)
		{
			if (RelationshipExists(poPersistCtx, psName))
				return;
			CLoadEntityInfo loEntity = GetEntityInfo(poPersistCtx, psTable);
			CLoadEntityInfo loTarget = GetEntityInfo(poPersistCtx, psTargetTable);
			if (loEntity == null || loTarget == null)
				return;
			int liAttributeID = GetAttributeID(poPersistCtx, loEntity.EntityID, psAttribute);
			int liTargetKeyID = GetAttributeID(poPersistCtx, loTarget.EntityID, psTargetKey);
			if (liAttributeID != 0 && liTargetKeyID != 0)
				modDBSchemaHelper.AddRelationship(poPersistCtx, psName, psDisplayName, loEntity.EntityID, liAttributeID, loTarget.EntityID, liTargetKeyID, peType, RELATIONSHIP_MASK);
		}

		/// <summary>
		/// Appends one tblStringData row per value of the enumeration that the database lacks,
		/// labelled with the member name without its lower-case prefix ("stOneTime" gives "OneTime").
		/// </summary>
		private static void AppendMissingStringData(IPersistContext poPersistCtx, Type poEnum)
		{
			HashSet<int> loDone = new HashSet<int>();
			foreach (string lsName in Enum.GetNames(poEnum))
			{
				int liValue = Convert.ToInt32(Enum.Parse(poEnum, lsName));
				if (!loDone.Add(liValue))
					continue;
				CPassThroughQuery loQuery = new CPassThroughQuery();
				loQuery.SQL = " SELECT COUNT(*) FROM tblStringData WHERE EnumTypeName = ? AND DataValue = ?";
				loQuery.Parameters.Add(poEnum.Name);
				loQuery.Parameters.Add(liValue);
				if (Convert.ToInt32(poPersistCtx.ExecuteScalar(loQuery, "0")) != 0)
					continue;
				int liStart = 0;
				while (liStart < lsName.Length - 1 && char.IsLower(lsName[liStart]))
					liStart++;
				InsertStringData(poPersistCtx, poEnum.Name, liValue, char.IsUpper(lsName[liStart]) ? lsName.Substring(liStart) : lsName);
			}
		}

		/// <summary>One tblStringData row, as AppendStringData writes it (the label may hold commas).</summary>
		private static void InsertStringData(IPersistContext poPersistCtx, string psEnumTypeName, int plValue, string psLabel)
		{
			DateTime ldtNow = modDateTime.UTCNow();
			CPassThroughQuery loQuery = new CPassThroughQuery();
			loQuery.SQL = " INSERT INTO tblStringData (StringDataID,EnumTypeName,DataValue,DataLabel,CreatedDate,ModifiedDate,Deleted) VALUES (?,?,?,?,?,?,?)";
			loQuery.Parameters.Add(Convert.ToInt32(new CAutoValueGenerator().GetNextID(poPersistCtx, AUTOID_STRINGDATA)));
			loQuery.Parameters.Add(psEnumTypeName);
			loQuery.Parameters.Add(plValue);
			loQuery.Parameters.Add(psLabel);
			loQuery.Parameters.Add(ldtNow);
			loQuery.Parameters.Add(ldtNow);
			loQuery.Parameters.Add(false);
			poPersistCtx.ExecuteNonQuery(loQuery);
		}

		#endregion
	}
}
