/*
 * Manages the lifecycle of structured data items whose entity type codes lie between 1000 and
 * 1999, along with their links to other entities and to attached documents. Most public actions
 * follow one path. The type code is validated and the caller's privilege is checked, often
 * followed by a row-level SELECT narrowed by the user's access condition. The change is then made
 * by a direct SQL UPDATE or a persistence call, an audit event is written when the entity is
 * audited, and the change is cascaded to child documents through modRetentionHelper or
 * CDocumentManager. All work runs against the CDB held in DB, which must be assigned before any
 * call; Purge is consumed by the next DeleteDataListItem. Bulk methods walk the matched items and
 * flush them in SQL batches of 1000 IDs, with one multi-row audit insert per batch.
 */
using System;

namespace renvevex
{
	public class CDataManager
	{
		/// <summary>
		/// Database context used by every method for schema lookups, session identity, direct SQL
		/// and persistence; no method checks it for null, so DB must be assigned before the first
		/// call.
		/// </summary>
		private CDB moDB;

		/// <summary>
		/// One-shot flag read by DeleteDataListItem and cleared there after Delete returns, so it
		/// must be set again before each delete that should purge.
		/// </summary>
		private bool mbPurge;

		/// <summary>
		/// Backing field for CalloutManager; it stays null until the property first finds a value
		/// in the session cache.
		/// </summary>
		private CCalloutManager moCalloutMgr;

		/// <summary>
		/// Fetched lazily from the session cache under the key "CCalloutManager" the first time it
		/// is read, then kept in the field; a null result is not stored, so the lookup repeats on
		/// the next read. Reading it needs moDB and its Session to be set.
		/// </summary>
		private CCalloutManager CalloutManager
		{
			get
			{
				if (moCalloutMgr == null)
				{
					moCalloutMgr = (CCalloutManager)moddmsHelper.GetFromSessionCache(moDB.Session, "CCalloutManager");
				}
				return moCalloutMgr;
			}
		}

		public CDB DB
		{
			get
			{
				return moDB;
			}
			set
			{
				moDB = value;
			}
		}

		public bool Purge
		{
			get
			{
				return mbPurge;
			}
			set
			{
				mbPurge = value;
			}
		}

		/// <summary>
		/// Inserts the link when its persistence status is 0 and updates it otherwise. Only the
		/// insert path assigns PersistContext, so an object on the update path must already carry
		/// one. The returned ID string is converted with Convert.ToInt32, which throws
		/// FormatException if it is not numeric.
		/// </summary>
		public int SaveRelatedDocumentLink(CRelatedDocument poRelatedDocument)
		{
			dmsHelper.IPersistData iPersistData = poRelatedDocument;
			if (iPersistData.Status == 0)
			{
				iPersistData.PersistContext = moDB;
				iPersistData.Insert(true);
			}
			else
			{
				iPersistData.Update(true);
			}
			return Convert.ToInt32(iPersistData.ID);
		}

		/// <summary>
		/// Detaches a document from its parent data item by clearing the three parent columns in
		/// tblDocument, resetting ListOrder to 0 and stamping ModifiedDate with the current UTC
		/// time. Only entities whose base type code is 2 or -2 qualify; any other type returns
		/// false without touching the database.
		/// </summary>
		public bool RemoveRelatedDocumentLink(IEntity poRelatedDocument)
		{
			int entityTypeCode = moddmsHelper.GetBaseEntityTypeCode(poRelatedDocument.EntityTypeCode);
			if (entityTypeCode != 2 && entityTypeCode != -2)
			{
				return false;
			}
			bool result = false;
			dmsHelper.IPersistContext iPersistContext = moDB;
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			cPassThroughQuery.SQL = "UPDATE tblDocument SET ListOrder = 0,ParentDataEntityObjectID = NULL,ParentDataEntityObjectIDName = NULL,ParentDataEntityTypeCode = NULL,ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + " WHERE DocumentID = " + poRelatedDocument.EntityID.ToString();
			// The affected-row count is the only success signal: zero rows, for example a
			// DocumentID that no longer exists, raises error 8458 and leaves result false.
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				result = true;
			}
			else
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_REMOVE_RELATE_DOCUMENT_LINK, "CDataManager:RemoveRelatedDocumentLink ");
			}
			return result;
		}

		/// <summary>
		/// Returns a repository bound to moDB with the caller's query as its filter; no permission
		/// or type check is made in this method.
		/// </summary>
		public CDataList BulkRetriveDataListItem(dmsHelper.IQuery poQuery)
		{
			CDataList cDataList = new CDataList();
			((dmsHelper.IObjectRepository)cDataList).Init(moDB);
			((dmsHelper.IObjectRepository)cDataList).Filter = poQuery;
			return cDataList;
		}

		/// <summary>
		/// Reads an archived item by ID in the archive search mode alone, under the same
		/// pManageArchived check as the archive branch of RetriveDataListItem. An item that is not
		/// archived, or a denial (4244), gives null.
		/// </summary>
		public CDataListItem RetriveArchiveDataListItemMetadata(int plEntityTypeCode, int plDoataListItemID)
        {
			CDataListItem result = null;
			CDataList cDataList = new CDataList();
			dmsHelper.IObjectRepository iObjectRepository = cDataList;
			iObjectRepository.Init(moDB);
			if (!moddmsHelper.CheckIfEntityExists(moDB, plDoataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sArchive))
			{
				return null;
			}
			if ((int)new CAuthorizationManager().AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageArchived) == 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_ARCHIVED_DATALISTITEM, "CDataManager:RetriveArchiveDataListItemMetadata", moDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode).Name);
				return null;
			}
			iObjectRepository.Filter = moddmsHelper.QueryByID(moDB, plDoataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sArchive);
			if (cDataList.Exist(0))
			{
				result = cDataList.Item(0);
			}
			return result;
        }

		/// <summary>
		/// Looks up one item by trying three search modes in turn: published, then archive, then
		/// marked for deletion. The first mode in which the ID exists decides which filter is used.
		/// When the ID exists in none of them, null is returned without raising an error.
		/// </summary>
		public CDataListItem RetriveDataListItem(int plEntityTypeCode, int plDataListItemID)
		{
			CDataListItem result = null;
			CDataList cDataList = new CDataList();
			dmsHelper.IObjectRepository iObjectRepository = cDataList;
			iObjectRepository.Init(moDB);
			if (moddmsHelper.CheckIfEntityExists(moDB, plDataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sPublished))
			{
				iObjectRepository.Filter = moddmsHelper.QueryByID(moDB, plDataListItemID.ToString(), plEntityTypeCode);
			}
			else if (moddmsHelper.CheckIfEntityExists(moDB, plDataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sArchive))
			{
				// Archived items need the global pManageArchived privilege on top of existing; a
				// result of 0 is a denial, which raises 4244 with the entity name and returns
				// null.
				if ((int)new CAuthorizationManager().AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageArchived) == 0)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_ARCHIVED_DATALISTITEM, "CDataManager:RetriveDataListItem", moDB.Schema.Entities.GetEntityByTypeCode(plEntityTypeCode).Name);
					return result;
				}
				iObjectRepository.Filter = moddmsHelper.QueryByID(moDB, plDataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sArchive);
			}
			else
			{
				if (!moddmsHelper.CheckIfEntityExists(moDB, plDataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sMarkedForDeletion))
				{
					return null;
				}
				iObjectRepository.Filter = moddmsHelper.QueryByID(moDB, plDataListItemID.ToString(), plEntityTypeCode, SearchModeEnum.sMarkedForDeletion);
			}
			// Item(0) is read only when Exist(0) reports an entry, so a filter that matches
			// nothing yields null.
			if (cDataList.Exist(0))
			{
				result = cDataList.Item(0);
			}
			return result;
		}

		/// <summary>
		/// Builds a new item shaped by the schema of the given entity type without writing
		/// anything. The code must be from 1000 to 1999 inclusive: 1000 and 1999 pass, while 999
		/// and 2000 throw with message 13. Hand the result to SaveDataListItem to persist it.
		/// </summary>
		public CDataListItem CreateDataListItem(int plDataTypeCode)
		{
			if (plDataTypeCode < 1000 || plDataTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CDB cDB = moDB;
			CDataListItem cDataListItem = new CDataListItem();
			CLoadEntitySchema cLoadEntitySchema = new CLoadEntitySchema();
			// The entity schema is loaded into the item through CLoadEntitySchema, which gives the
			// new object its columns before any value is set.
			cLoadEntitySchema.Entity = cDB.Schema.Entities.GetEntityByTypeCode(plDataTypeCode);
			((dmsHelper.IPersistData)cDataListItem).Load(cLoadEntitySchema);
			return cDataListItem;
		}

		/// <summary>
		/// Inserts when the persistence status is 0 and updates otherwise. Both paths run the same
		/// sequence: a privilege check for secured entity types only, a before-callout, the
		/// persistence call, an audit event and an after-callout. Returns 0 when the privilege is
		/// denied or a before-callout aborts (it answers null), and otherwise the persisted ID as an int.
		/// </summary>
		public int SaveDataListItem(CDataListItem poDataListItem)
		{
			CCalloutManager calloutManager = CalloutManager;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			dmsHelper.IPersistData iPersistData = poDataListItem;
			IEntity entity = (IEntity)iPersistData;
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(entity.EntityTypeCode);
			if (iPersistData.Status == 0)
			{
				if (entityByTypeCode.IsSecured)
				{
					// pAdd is demanded only when the entity type is secured; unsecured types go
					// straight to the callout. A denial raises 4159 and returns 0 without an audit
					// entry.
					if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pAdd) == 0)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_DATALIST, "CDataManager:SaveDataListItem", entityByTypeCode.Name);
						return 0;
					}
				}
				// Callout keys join the database GUID, "::" and a numeric pair separated by "_",
				// then lowercase the result: a GUID "AB12" gives "ab12::1_0". The callout runs
				// only when it is subscribed for this entity type, and it receives the item before
				// Insert is called.
				if (calloutManager.Callouts.IsSubscribed((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 0).ToLower(), entityByTypeCode.EntityTypeCode))
				{
					if (calloutManager.Callouts.Item((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 0).ToLower()).BeforeCreate(moDB, poDataListItem) == null)
					{
						return 0;
					}
				}
				// PersistContext is assigned just before Insert; the update branch relies on it
				// being present already.
				iPersistData.PersistContext = moDB;
				iPersistData.Insert(true);
				// The add event is written only after Insert returns, so an insert that throws
				// leaves no success entry in the audit trail.
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_add", EventGroupEnum.egAdd, entityByTypeCode.EntityTypeCode, poDataListItem.OID, EventResultEnum.erSuccess, "", 0, 0);
				}
				// The after-create callout uses the same key scheme with the second number 10 and
				// runs only after the insert and the audit entry.
				if (calloutManager.Callouts.IsSubscribed((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 10).ToLower(), entityByTypeCode.EntityTypeCode))
				{
					calloutManager.Callouts.Item((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 10).ToLower()).AfterCreate(moDB, poDataListItem);
				}
			}
			else
			{
				if (entityByTypeCode.IsSecured)
				{
					// A denied pModify is first audited as erPermissionDenied under the _modify
					// event when the type is audited, then raises 4157 and returns 0. The add path
					// raises its error without an audit entry.
					if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pModify) == 0)
					{
						if (entityByTypeCode.IsAudited)
						{
							modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_modify", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.OID, EventResultEnum.erPermissionDenied, "", 0, 0);
						}
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_DATALIST, "CDataManager:SaveDataListItem", entityByTypeCode.Name);
						return 0;
					}
				}
				// The before-update callout, with the second key number 2, sees the item before
				// Update writes it; the after-update callout, with number 12, runs after the audit
				// entry.
				if (calloutManager.Callouts.IsSubscribed((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 2).ToLower(), entityByTypeCode.EntityTypeCode))
				{
					if (calloutManager.Callouts.Item((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 2).ToLower()).BeforeUpdate(moDB, poDataListItem) == null)
					{
						return 0;
					}
				}
				iPersistData.Update(true);
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_modify", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.OID, EventResultEnum.erSuccess, "", 0, 0);
				}
				if (calloutManager.Callouts.IsSubscribed((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 12).ToLower(), entityByTypeCode.EntityTypeCode))
				{
					calloutManager.Callouts.Item((moDB.DBConnector.DBGUID + "::" + 1 + "_" + 12).ToLower()).AfterUpdate(moDB, poDataListItem);
				}
			}
			return Convert.ToInt32(iPersistData.ID);
		}

		/// <summary>
		/// Deletes or soft-deletes an item passed directly or through a CEntityProxy, after two
		/// checks. Items with status 4 need the global pDeleteRecord privilege, and every item must
		/// pass object-level delete access. The outcome is read back from the object afterwards:
		/// osDeleted means a real delete, and a newly set marked-for-deletion flag means a soft
		/// delete. Both return true, and any other outcome returns false.
		/// </summary>
		public bool DeleteDataListItem(IEntity poDataListItem, string psReason)
		{
			bool result = false;
			dmsHelper.IPersistData iPersistData = null;
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			// A proxy is resolved to its full entity through moDB. Any other IEntity that is not a
			// CDataListItem throws, so only these two input kinds get past this point.
			if (poDataListItem is CEntityProxy)
			{
				iPersistData = (dmsHelper.IPersistData)((CEntityProxy)poDataListItem).GetEntity(moDB);
			}
			else
			{
				if (!(poDataListItem is CDataListItem))
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				iPersistData = (dmsHelper.IPersistData)poDataListItem;
			}
			CDataListItem cDataListItem = (CDataListItem)iPersistData;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			// Status 4 items need pDeleteRecord in addition to the object-level check below. A
			// denial is audited under _delete_record when the type is audited, raises 4257 and
			// returns false.
			if (cDataListItem.Status.Value == 4 && (int)cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pDeleteRecord) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_delete_record", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_RECORD_DATALISTITEM, "CDataManager:DeleteDocument", entityByTypeCode.Name);
				return result;
			}
			// EnforceObjectLevelAccess returns 0 when access is allowed, and non-zero values
			// select the error. For status 1, a result of 1 raises 4158 and other values raise
			// 4179. For any other status, 1 raises 4241 and other values raise 4242. Every denial
			// is audited first under _delete.
			int objectAccess = cAuthorizationManager.EnforceObjectLevelAccess(moDB, poDataListItem, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
			if (objectAccess != 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_delete", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				if (cDataListItem.Status.Value == 1)
				{
					if (objectAccess == 1)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_DATALIST, "CDataManager:DeleteDataListItem", entityByTypeCode.Name);
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_DATALIST, "CDataManager:DeleteDataListItem", entityByTypeCode.Name);
					}
				}
				else if (objectAccess == 1)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_ARCHIVED_DATALIST, "CDataManager:DeleteDataListItem", entityByTypeCode.Name);
				}
				else
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_ARCHIVED_DATALIST, "CDataManager:DeleteDataListItem", entityByTypeCode.Name);
				}
				return result;
			}
			string iD = iPersistData.ID;
			// The marked-for-deletion state is captured before Delete, so that a change from false
			// to true can be recognised afterwards as a soft delete.
			bool isMarkedForDeletion = ((CDataListItem)iPersistData).IsMarkedForDeletion;
			// With Purge set, the expiry date is overwritten with DateTime.FromOADate(0), which is
			// 30 December 1899, before Delete runs.
			if (mbPurge)
			{
				((CDataListItem)iPersistData).ExpiryDate = DateTime.FromOADate(0.0);
			}
			iPersistData.Delete();
			// Cleared after Delete returns, whatever its outcome, so one Purge setting affects
			// exactly one delete.
			mbPurge = false;
			// Audit comment example: ID "42", title "Invoice" and reason "duplicate" give
			// "duplicate|ID: 42; Title: Invoice". A null or empty reason leaves just "ID: 42;
			// Title: Invoice".
			string auditNotes = "ID: " + iD + "; Title: " + poDataListItem.EntityIDName;
			auditNotes = ((!string.IsNullOrEmpty(psReason)) ? (psReason + "|" + auditNotes) : auditNotes);
			if (iPersistData.Status == dmsHelper.ObjectStatus.osDeleted)
			{
				if (entityByTypeCode.IsAudited)
				{
					// The event name follows the item's status value read after Delete: 6 logs
					// _deletefromarchive, 4 logs _delete_record and any other value logs _delete.
					if (cDataListItem.Status.Value == 6)
					{
						modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_deletefromarchive", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
					}
					else if (cDataListItem.Status.Value == 4)
					{
						modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_delete_record", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
					}
					else
					{
						modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_delete", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
					}
				}
				result = true;
			}
			else if (!isMarkedForDeletion && ((CDataListItem)iPersistData).IsMarkedForDeletion)
			{
				modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markedfordeletion", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Accepts only entity type 16, either as a proxy, which is resolved through moDB, or as a
		/// CEntityLink. The unlink permission is checked against the link's source entity rather
		/// than the link itself. A denial raises 4207 with the source entity's name and returns
		/// false; otherwise the removal and its result come from CEntityLinkManager.
		/// </summary>
		public bool RemoveDataListItemLink(IEntity poEntityLink)
		{
			CEntityLink cEntityLink = null;
			CEntity cEntity = null;
			if (poEntityLink.EntityTypeCode != 16)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poEntityLink is CEntityProxy)
			{
				cEntityLink = (CEntityLink)((CEntityProxy)poEntityLink).GetEntity(moDB);
			}
			else if (poEntityLink is CEntityLink)
			{
				cEntityLink = (CEntityLink)poEntityLink;
			}
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if (cAuthorizationManager.EnforceObjectLevelAccess(moDB, cEntityLink.LinkFrom, PrivilegeGroupEnum.pUnlink, PermissionEnum.pUnlink) != 0)
			{
				cEntity = moDB.Schema.Entities.GetEntityByTypeCode(cEntityLink.LinkFrom.EntityTypeCode);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNLINK_DATAITEM, "CDataManager:RemoveDataListItemLink ", cEntity.Name);
				return false;
			}
			CEntityLinkManager cEntityLinkManager = new CEntityLinkManager();
			cEntityLinkManager.DB = moDB;
			return cEntityLinkManager.RemoveEntityLink(cEntityLink);
		}

		/// <summary>
		/// The link permission is checked on the LinkFrom side. A denial raises 4167 and returns 0;
		/// otherwise the return value of CEntityLinkManager.SaveEntityLink is passed back.
		/// </summary>
		public int SaveDataListItemLink(CEntityLink poEntityLink)
		{
			CEntity cEntity = null;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if (cAuthorizationManager.EnforceObjectLevelAccess(moDB, poEntityLink.LinkFrom, PrivilegeGroupEnum.pLink, PermissionEnum.pLink) != 0)
			{
				cEntity = moDB.Schema.Entities.GetEntityByTypeCode(poEntityLink.LinkFrom.EntityTypeCode);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_LINK_DATAITEM, "CDataManager:SaveDataListItemLink ", cEntity.Name);
				return 0;
			}
			CEntityLinkManager cEntityLinkManager = new CEntityLinkManager();
			cEntityLinkManager.DB = moDB;
			return cEntityLinkManager.SaveEntityLink(poEntityLink);
		}

		/// <summary>
		/// LinkedTo and LinkedFrom each delegate to a fresh CEntityLinkManager keyed by the item's
		/// type code and ID, with no permission check in this class.
		/// </summary>
		public CEntityLinkList LinkedTo(IEntity poDataListItem)
		{
			CEntityLinkManager cEntityLinkManager = new CEntityLinkManager();
			cEntityLinkManager.DB = moDB;
			return cEntityLinkManager.LinkedTo(poDataListItem.EntityTypeCode, poDataListItem.EntityID);
		}

		public CEntityLinkList LinkedFrom(IEntity poDataListItem)
		{
			CEntityLinkManager cEntityLinkManager = new CEntityLinkManager();
			cEntityLinkManager.DB = moDB;
			return cEntityLinkManager.LinkedFrom(poDataListItem.EntityTypeCode, poDataListItem.EntityID);
		}

		/// <summary>
		/// Sets IsVital on an item and its documents in three guarded steps: a type-level
		/// pMarkAsVital check, a row-level visibility probe, then a conditional UPDATE that also
		/// clears RecordSeriesID. When the UPDATE changes nothing, the item is loaded to report
		/// why. An item that is already vital therefore returns true with nothing changed.
		/// </summary>
		public bool MarkDataListItemAsVital(IEntity poDataListItem, string psReason)
		{
			CDataListItem cDataListItem = null;
			string accessCondition = string.Empty;
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			// AllowAccessEx returns 0 for a denial. A denial is audited as erPermissionDenied when
			// the type is audited, raises 4249 and returns false.
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pMarkAsVital) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markasvital", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MARKASVITAL_DATAITEM, "CDataManager:MarkDataListItemAsVital", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			// Row-level probe: SELECT 1 for this primary key, narrowed by the condition the
			// adaptor builds from the user's ID, primary group, OU groups, user groups and the
			// entity's privilege access level. An empty condition leaves the bare key lookup.
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID;
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(76).AccessLevel, 1048576, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			// A scalar of "0", the value passed as the second argument, means the row is missing
			// or not visible to this user. That case is handled as a permission denial, with the
			// same audit entry and error 4249.
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markasvital", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MARKASVITAL_DATAITEM, "CDataManager:MarkDataListItemAsVital", entityByTypeCode.Name);
				return false;
			}
			// The guards OnHold = false and IsVital = false mean a held or already vital row is
			// not touched, and the affected-row count tells the code whether anything changed.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET RecordSeriesID = NULL,IsVital = " + iPersistContext.Adaptor().DBBool(true) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false) + " AND IsVital = " + iPersistContext.Adaptor().DBBool(false);
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				// Documents are cascaded only after the item row changed. Load with
				// CLoadMarkAsVitalArgs is then called on a caller-supplied CDataListItem; a proxy
				// gets no such call.
				modRetentionHelper.DataListItemDocumentsMarkAsVital(iPersistContext, poDataListItem);
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markasvital", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, psReason, 0, 0);
				}
				if (poDataListItem is CDataListItem)
				{
					dmsHelper.IPersistData iPersistData = (dmsHelper.IPersistData)poDataListItem;
					CLoadMarkAsVitalArgs poArgs = new CLoadMarkAsVitalArgs();
					iPersistData.Load(poArgs);
				}
			}
			else
			{
				// No row changed, so the item is resolved from the proxy or cast directly; any
				// other IEntity type makes the cast throw InvalidCastException. A null item raises
				// 8202, and an item that is not vital but is on hold raises 8580. Every other
				// state falls through to true.
				cDataListItem = ((!(poDataListItem is CEntityProxy)) ? ((CDataListItem)poDataListItem) : ((CDataListItem)((CEntityProxy)poDataListItem).GetEntity(moDB)));
				if (cDataListItem == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CDataManager:MarkDataListItemAsVital ");
					return false;
				}
				if (!cDataListItem.IsVital && cDataListItem.OnHold)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MARKASVITAL_DATAITEM_ONHOLD, "CDataManager:MarkDataListItemAsVital ", entityByTypeCode.Name);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Counterpart of MarkDataListItemAsVital using pUnMarkAsVital, error 4250 and the
		/// _unmarkasvital event. It follows the same type-level check, row-level probe, conditional
		/// UPDATE and diagnostic branch, but leaves RecordSeriesID unchanged.
		/// </summary>
		public bool UnmarkDataListItemAsVital(IEntity poDataListItem, string psReason)
		{
			CDataListItem cDataListItem = null;
			string accessCondition = string.Empty;
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pUnMarkAsVital) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_unmarkasvital", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNMARKASVITAL_DATAITEM, "CDataManager:UnmarkDataListItemAsVital", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID;
			// Same row-level probe as the mark path, but built from this entity's privilege access
			// level for the unmark group.
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(77).AccessLevel, 2097152, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_unmarkasvital", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNMARKASVITAL_DATAITEM, "CDataManager:UnmarkDataListItemAsVital", entityByTypeCode.Name);
				return false;
			}
			// Guarded by IsVital = true and OnHold = false, so an item that is not vital, or is
			// held, changes no rows and reaches the diagnostic branch.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET IsVital = " + iPersistContext.Adaptor().DBBool(false) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false) + " AND IsVital = " + iPersistContext.Adaptor().DBBool(true);
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				// Only after the item row changed are the documents unmarked, the success event
				// logged with psReason, and a caller-supplied CDataListItem loaded with
				// CLoadUnmarkAsVitalArgs.
				modRetentionHelper.DataListItemDocumentsUnmarkAsVital(iPersistContext, poDataListItem);
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_unmarkasvital", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, psReason, 0, 0);
				}
				if (poDataListItem is CDataListItem)
				{
					dmsHelper.IPersistData iPersistData = (dmsHelper.IPersistData)poDataListItem;
					CLoadUnmarkAsVitalArgs poArgs = new CLoadUnmarkAsVitalArgs();
					iPersistData.Load(poArgs);
				}
			}
			else
			{
				// With no row changed, a null item raises 8202 and an item that is vital and on
				// hold raises 8581. Every other case returns true, for example an item that
				// was already not vital and not held.
				cDataListItem = ((!(poDataListItem is CEntityProxy)) ? ((CDataListItem)poDataListItem) : ((CDataListItem)((CEntityProxy)poDataListItem).GetEntity(moDB)));
				if (cDataListItem == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CDataManager:UnmarkDataListItemAsVital ");
					return false;
				}
				if (cDataListItem.IsVital && cDataListItem.OnHold)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_UNMARKASVITAL_DATAITEM_ONHOLD, "CDataManager:UnmarkDataListItemAsVital ", entityByTypeCode.Name);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Moves an item from StackStatus 1 to 4, using the same three-step guard with
		/// pMarkAsRecord, error 4251 and the _markasrecord event. Items at any other stack status,
		/// or on hold, are left as they are.
		/// </summary>
		public bool MarkDataListItemAsRecord(IEntity poDataListItem, string psReason)
		{
			CDataListItem cDataListItem = null;
			string accessCondition = string.Empty;
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pMarkAsRecord) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markasrecord", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MARKASRECORD_DATAITEM, "CDataManager:MarkDataListItemAsRecord", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID;
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(78).AccessLevel, 4194304, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markasrecord", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MARKASRECORD_DATAITEM, "CDataManager:MarkDataListItemAsRecord", entityByTypeCode.Name);
				return false;
			}
			// Only rows at StackStatus 1 and not on hold are updated. An item already at 4 matches
			// no rows and lands in the diagnostic branch.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET StackStatus = " + 4 + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND StackStatus = " + 1 + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false);
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				modRetentionHelper.DataListItemDocumentsMarkAsRecord(iPersistContext, poDataListItem);
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_markasrecord", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, psReason, 0, 0);
				}
				// A caller-supplied CDataListItem is loaded with State 4 and a null label, the
				// same value just written to the row.
				if (poDataListItem is CDataListItem)
				{
					dmsHelper.IPersistData iPersistData = (dmsHelper.IPersistData)poDataListItem;
					CLoadMarkAsRecordArgs cLoadMarkAsRecordArgs = new CLoadMarkAsRecordArgs();
					cLoadMarkAsRecordArgs.State = 4;
					cLoadMarkAsRecordArgs.StateLabel = null;
					iPersistData.Load(cLoadMarkAsRecordArgs);
				}
			}
			else
			{
				// Diagnostic branch: a null item raises 8202, and an item that is not vital but is
				// on hold raises 8582. Any other state returns true without a change.
				cDataListItem = ((!(poDataListItem is CEntityProxy)) ? ((CDataListItem)poDataListItem) : ((CDataListItem)((CEntityProxy)poDataListItem).GetEntity(moDB)));
				if (cDataListItem == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CDataManager:MarkDataListItemAsRecord ");
					return false;
				}
				if (!cDataListItem.IsVital && cDataListItem.OnHold)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_MARKASRECORD_DATAITEM_ONHOLD, "CDataManager:MarkDataListItemAsRecord ", entityByTypeCode.Name);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets StackStatus to 6 for an item that is not held, not vital and not marked for
		/// deletion, using pMarkAsArchived and the _archive event. After the row changes, its
		/// documents are marked as archived and a caller-supplied CDataListItem is loaded with the
		/// csArchived state.
		/// </summary>
		public bool ArchiveDataListItem(IEntity poDataListItem, string psReason)
		{
			CDataListItem cDataListItem = null;
			string accessCondition = string.Empty;
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pMarkAsArchived) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_archive", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ARCHIVE_DATAITEM, "CDataManager:MarkDataListItemAsRecord", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID;
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(75).AccessLevel, 524288, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_archive", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ARCHIVE_DATAITEM, "CDataManager:MarkDataListItemAsRecord", entityByTypeCode.Name);
				return false;
			}
			// Any one of OnHold, IsVital or MarkForDeletion being true blocks the update. Unlike
			// the record methods, there is no StackStatus precondition, so an item at status 1 or
			// 4 can be archived.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET StackStatus = " + 6 + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false) + " AND IsVital = " + iPersistContext.Adaptor().DBBool(false) + " AND MarkForDeletion = " + iPersistContext.Adaptor().DBBool(false);
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				modRetentionHelper.DataListItemDocumentsMarkAsArchive(iPersistContext, poDataListItem);
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_archive", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, psReason, 0, 0);
				}
				if (poDataListItem is CDataListItem)
				{
					dmsHelper.IPersistData iPersistData = (dmsHelper.IPersistData)poDataListItem;
					CLoadDocStateArgs cLoadDocStateArgs = new CLoadDocStateArgs();
					cLoadDocStateArgs.State = DocumentStateEnum.csArchived;
					cLoadDocStateArgs.DocStateLabel = null;
					iPersistData.Load(cLoadDocStateArgs);
				}
			}
			else
			{
				// When nothing changed and the item's status value is not 6, the blocking reason
				// is reported: vital raises 8584, on hold raises 8585 and marked for deletion
				// raises 8648. A status of 6 falls through to true.
				cDataListItem = ((!(poDataListItem is CEntityProxy)) ? ((CDataListItem)poDataListItem) : ((CDataListItem)((CEntityProxy)poDataListItem).GetEntity(moDB)));
				if (cDataListItem == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CDataManagerManager:ArchiveDataListItem ");
					return false;
				}
				if (cDataListItem.Status.Value != 6)
				{
					if (cDataListItem.IsVital)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ARCHIVE_ISVITAL_DATAITEM, "CDataManagerManager:ArchiveDataListItem ", entityByTypeCode.Name);
						return false;
					}
					if (cDataListItem.OnHold)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ARCHIVE_DATAITEM_ONHOLD, "CDataManagerManager:ArchiveDataListItem ", entityByTypeCode.Name);
						return false;
					}
					if (cDataListItem.IsMarkedForDeletion)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_ARCHIVE_DATAITEM_MARKEDFORDELETION, "CDataManagerManager:ArchiveDataListItem ", entityByTypeCode.Name);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns an item from StackStatus 4 to 1, using pUnmarkAsRecord, error 4252 and the
		/// _unmarkasrecord event. An item that belongs to a record series also loses the series and
		/// becomes vital, and its documents follow the same change.
		/// </summary>
		public bool UnMarkDataListItemAsRecord(IEntity poDataListItem, string psReason)
		{
			dmsHelper.IPersistData iPersistData = null;
			CDataListItem cDataListItem = null;
			bool hasRecordSeries = false;
			string accessCondition = string.Empty;
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pUnmarkAsRecord) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_unmarkasrecord", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNMARKASRECORD_DATAITEM, "CDataManager:UnmarkDataListItemAsRecord", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID;
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(79).AccessLevel, 8388608, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_unmarkasrecord", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_UNMARKASRECORD_DATAITEM, "CDataManager:UnmarkDataListItemAsRecord", entityByTypeCode.Name);
				return false;
			}
			// Second probe: a result of "1" means the row has a RecordSeriesID. The flag records
			// this so that the document cascade and the in-memory reload match the UPDATE that was
			// chosen.
			cPassThroughQuery.SQL = " SELECT 1 FROM " + entityByTypeCode.SchemaName + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND RecordSeriesID IS NOT NULL ";
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "1")
			{
				hasRecordSeries = true;
				// Series branch: a single statement clears RecordSeriesID, sets StackStatus 1 and
				// sets IsVital true, guarded by StackStatus 4 and not on hold.
				cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET RecordSeriesID = NULL,StackStatus = " + 1 + ",IsVital = " + iPersistContext.Adaptor().DBBool(true) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + "  WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND StackStatus = " + 4 + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false);
			}
			else
			{
				hasRecordSeries = false;
				// Plain branch: only StackStatus goes back to 1, under the same StackStatus 4 and
				// not-on-hold guard.
				cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET StackStatus = " + 1 + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + "  WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND StackStatus = " + 4 + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false);
			}
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				// Documents are first unmarked as records and then, in the series case only,
				// marked vital, so they end in the same state as the item row.
				modRetentionHelper.DataListItemDocumentsUnmarkAsRecord(iPersistContext, poDataListItem);
				if (hasRecordSeries)
				{
					modRetentionHelper.DataListItemDocumentsMarkAsVital(iPersistContext, poDataListItem);
				}
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_unmarkasrecord", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, psReason, 0, 0);
				}
				if (poDataListItem is CDataListItem)
				{
					iPersistData = (dmsHelper.IPersistData)poDataListItem;
					// A caller-supplied CDataListItem is loaded with State 1 and, in the series
					// case, also with CLoadMarkAsVitalArgs.
					CLoadRestoreItemArgs cLoadRestoreItemArgs = new CLoadRestoreItemArgs();
					cLoadRestoreItemArgs.State = 1;
					cLoadRestoreItemArgs.StateLabel = null;
					iPersistData.Load(cLoadRestoreItemArgs);
					if (hasRecordSeries)
					{
						CLoadMarkAsVitalArgs poArgs = new CLoadMarkAsVitalArgs();
						iPersistData.Load(poArgs);
					}
				}
			}
			else
			{
				// If nothing changed, a null item raises 8202 and an item at status 1 that is on
				// hold raises 8583. Any other case returns true, for example an item already at
				// status 1 and not held.
				cDataListItem = ((!(poDataListItem is CEntityProxy)) ? ((CDataListItem)poDataListItem) : ((CDataListItem)((CEntityProxy)poDataListItem).GetEntity(moDB)));
				if (cDataListItem == null)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_DOES_NOT_EXIST, "CDataManager:UnMarkDataListItemAsRecord ");
					return false;
				}
				if (cDataListItem.Status.Value == 1 && cDataListItem.OnHold)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_UNMARKASRECORD_DATAITEM_ONHOLD, "CDataManager:UnMarkDataListItemAsRecord ", entityByTypeCode.Name);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets OnHold and clears RecordSeriesID for an item that is not yet held, then puts its
		/// documents on hold. The schema entity comes from GetBaseEntityTypeCode's result, so the
		/// table, the privileges and the audit event name are those of that entity. The vital and
		/// record methods use the item's own code instead.
		/// </summary>
		public bool DataListItemPutOnHold(IEntity poDataListItem, string psReason)
		{
			string accessCondition = string.Empty;
			int baseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(baseEntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pPutOnHold) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_putonhold", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_HOLDON_DATAITEM, "CDataManager:DataListItemPutOnHold", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + "  WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + "  = " + poDataListItem.EntityID;
			// The row-level probe uses the base entity's schema, key column and access level for
			// the put-on-hold privilege group.
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(73).AccessLevel, 131072, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_putonhold", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_HOLDON_DATAITEM, "CDataManager:DataListItemPutOnHold", entityByTypeCode.Name);
				return false;
			}
			// Guarded by OnHold = false, so a repeated call changes no rows. The method still
			// returns true in that case, with no cascade, no audit entry and no error.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + "  SET RecordSeriesID = NULL,OnHold = " + iPersistContext.Adaptor().DBBool(true) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString() + " AND OnHold = " + iPersistContext.Adaptor().DBBool(false);
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				modRetentionHelper.DataListItemDocumentsPutOnHold(iPersistContext, poDataListItem);
				if (entityByTypeCode.IsAudited)
				{
					// The success audit passes an empty comment, so psReason is not recorded when
					// an item is put on hold.
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_putonhold", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, "", 0, 0);
				}
				if (poDataListItem is CDataListItem)
				{
					dmsHelper.IPersistData iPersistData = (dmsHelper.IPersistData)poDataListItem;
					CLoadPutOnHoldArgs poArgs = new CLoadPutOnHoldArgs();
					iPersistData.Load(poArgs);
				}
			}
			return true;
		}

		/// <summary>
		/// Clears OnHold on a held item and releases the hold on its documents, using pResetOnHold
		/// and error 4248. Like putting on hold, it resolves the entity through
		/// GetBaseEntityTypeCode. It returns true even when the item was not held and nothing
		/// changed.
		/// </summary>
		public bool ReleaseDataListItemOnHold(IEntity poDataListItem, string psReason)
		{
			string accessCondition = string.Empty;
			int baseEntityTypeCode = moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(baseEntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pResetOnHold) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_resetonhold", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RELEASE_HOLDON_DATAITEM, "CDataManager:ReleaseDataListItemOnHold", entityByTypeCode.Name);
				return false;
			}
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = "SELECT 1 FROM " + entityByTypeCode.SchemaName + "  WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + "  = " + poDataListItem.EntityID;
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(74).AccessLevel, 262144, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
			if (accessCondition.Length > 0)
			{
				cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
			}
			if (iPersistContext.ExecuteScalar(cPassThroughQuery, "0") == "0")
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_resetonhold", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_RELEASE_HOLDON_DATAITEM, "CDataManager:ReleaseDataListItemOnHold", entityByTypeCode.Name);
				return false;
			}
			// Guarded by OnHold = true, so releasing an item that is not held is a no-op that
			// still returns true.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + "  SET OnHold = " + iPersistContext.Adaptor().DBBool(false) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(modDateTime.UTCNow()) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + "  = " + poDataListItem.EntityID.ToString() + " AND OnHold = " + iPersistContext.Adaptor().DBBool(true);
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				modRetentionHelper.ReleaseDataListItemDocumentsPutOnHold(iPersistContext, poDataListItem);
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_resetonhold", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, psReason, 0, 0);
				}
				if (poDataListItem is CDataListItem)
				{
					dmsHelper.IPersistData iPersistData = (dmsHelper.IPersistData)poDataListItem;
					CLoadReleaseOnHoldArgs poArgs = new CLoadReleaseOnHoldArgs();
					iPersistData.Load(poArgs);
				}
			}
			return true;
		}

		/// <summary>
		/// Writes an item's expiry date and pushes the same date to child documents that have none
		/// of their own. The gates run in this order: the SetExpiryDate feature (12322), the type
		/// range, the global pManageExpiryDate privilege (4292) and the item not being on hold
		/// (8619). Passing DateTime.FromOADate(0) is recorded in the audit as removing the expiry
		/// date.
		/// </summary>
		public bool SetExpiryDate(IEntity poDataListItem, DateTime pdtExpiryDate)
		{
			dmsHelper.IPersistData iPersistData = null;
			if (!moDB.IsFeatureEnabled(FeatureTypeEnum.SetExpiryDate))
			{
				modErrorHandling.RaiseError(12322, "CDataManager:SetExpiryDate ");
				return false;
			}
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageExpiryDate) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_setexpirydate", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_EXPIRY_DATE, "CDataManager:SetExpiryDate");
				return false;
			}
			// Accepts a CEntityProxy, resolved through moDB, or a CDataListItem; any other IEntity
			// throws.
			if (poDataListItem is CEntityProxy)
			{
				iPersistData = (dmsHelper.IPersistData)((CEntityProxy)poDataListItem).GetEntity(moDB);
			}
			else
			{
				if (!(poDataListItem is CDataListItem))
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				iPersistData = (dmsHelper.IPersistData)poDataListItem;
			}
			CDataListItem cDataListItem = (CDataListItem)iPersistData;
			// The hold state is read from the loaded object, not guarded in the UPDATE's WHERE
			// clause; the UPDATE below is keyed by primary key only.
			if (cDataListItem.OnHold)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_CANNOT_SETEXPIRYDATE_DATALISTITEM_ONHOLD, "CDataManager:SetExpiryDate ", entityByTypeCode.Name);
				return false;
			}
			DateTime dateTime = modDateTime.UTCNow();
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET ExpiryDate = " + iPersistContext.Adaptor().DBDate(pdtExpiryDate) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(dateTime) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + "  WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString();
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				// Audit comment example: entity "Contract", OID 42 and a name field "Title"
				// holding "Lease" give "Stack Type: Contract; ID: 42; Title: Lease". The cast
				// requires the primary name column to hold a CStringValue.
				string auditNotes = $"Stack Type: {entityByTypeCode.Name}; ID: {cDataListItem.OID}; {entityByTypeCode.Attributes.PrimaryNameKey.FieldName}: {((CStringValue)cDataListItem.Columns[entityByTypeCode.Attributes.PrimaryNameKey.SchemaName]).Value}";
				if (entityByTypeCode.IsAudited)
				{
					if (pdtExpiryDate == DateTime.FromOADate(0.0))
					{
						modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_setexpirydate", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, "Action: Removed Expiry Date; " + auditNotes, 0, 0);
					}
					else
					{
						modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_setexpirydate", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, "Action: Set Expiry Date; " + auditNotes, 0, 0);
					}
				}
				// The cascade runs only when the item reports associated documents. Two queries
				// select children by parent type code and parent OID, one naming "tblDocument" and
				// one "[tblDocument]". Only documents whose ExpiryDateSet is false receive the
				// item's date, so a document with its own date keeps it.
				if (cDataListItem.HasAssociatedDocuments)
				{
					CDocumentManager cDocumentManager = new CDocumentManager();
					cDocumentManager.DB = (CDB)iPersistContext;
					CQuery cQuery = new CQuery();
					cQuery.ColumnSet = ColumnSetEnum.csCompact;
					cQuery.EntityName = "tblDocument";
					cQuery.Criteria = new ConditionExpression();
					cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, ((IEntity)cDataListItem).EntityTypeCode.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
					cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, cDataListItem.OID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
					foreach (CDocument item in cDocumentManager.BulkRetriveDocument(cQuery))
					{
						if (!item.ExpiryDateSet)
						{
							cDocumentManager.SetExpiryDate(item, pdtExpiryDate);
						}
					}
					cQuery = new CQuery();
					cQuery.ColumnSet = ColumnSetEnum.csCompact;
					cQuery.EntityName = "[tblDocument]";
					cQuery.Criteria = new ConditionExpression();
					cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, ((IEntity)cDataListItem).EntityTypeCode.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
					cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, cDataListItem.OID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
					foreach (CDocument item2 in cDocumentManager.BulkRetriveDocument(cQuery))
					{
						if (!item2.ExpiryDateSet)
						{
							cDocumentManager.SetExpiryDate(item2, pdtExpiryDate);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Restores an item by resetting ExpiryDate to the zero date and MarkForDeletion to false,
		/// then restores its marked-for-deletion child documents that the user may delete. It needs
		/// the global pDelete privilege (4257) and object-level delete access. Non-zero access
		/// results map to the same error codes as in DeleteDataListItem.
		/// </summary>
		public bool UndeleteDataListItem(IEntity poDataListItem)
		{
			dmsHelper.IPersistData iPersistData = null;
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pDelete) == 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_undelete", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_RECORD_DATALISTITEM, "CDataManager:UndeleteDataListItem");
				return false;
			}
			if (poDataListItem is CEntityProxy)
			{
				iPersistData = (dmsHelper.IPersistData)((CEntityProxy)poDataListItem).GetEntity(moDB);
			}
			else
			{
				if (!(poDataListItem is CDataListItem))
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				iPersistData = (dmsHelper.IPersistData)poDataListItem;
			}
			CDataListItem cDataListItem = (CDataListItem)iPersistData;
			// Object-level access is checked on the caller's object; a non-zero result is audited
			// as a denied _undelete before the error is raised.
			int objectAccess = cAuthorizationManager.EnforceObjectLevelAccess(moDB, poDataListItem, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
			if (objectAccess != 0)
			{
				if (entityByTypeCode.IsAudited)
				{
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_undelete", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				}
				if (cDataListItem.Status.Value == 1)
				{
					if (objectAccess == 1)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_DATALIST, "CDataManager:UndeleteDataListItem", entityByTypeCode.Name);
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_DATALIST, "CDataManager:UndeleteDataListItem", entityByTypeCode.Name);
					}
				}
				else if (objectAccess == 1)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_ARCHIVED_DATALIST, "CDataManager:UndeleteDataListItem", entityByTypeCode.Name);
				}
				else
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_DELETE_ARCHIVED_DATALIST, "CDataManager:UndeleteDataListItem", entityByTypeCode.Name);
				}
				return false;
			}
			DateTime dateTime = modDateTime.UTCNow();
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			// ExpiryDate is written as DateTime.FromOADate(0) through DBDate rather than as NULL,
			// together with the UTC modified stamp and the user's audit ID.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET ExpiryDate = " + iPersistContext.Adaptor().DBDate(DateTime.FromOADate(0.0)) + ",MarkForDeletion = " + iPersistContext.Adaptor().DBBool(false) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(dateTime) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + "  WHERE " + entityByTypeCode.Attributes.PrimaryKey.SchemaName + " = " + poDataListItem.EntityID.ToString();
			if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
			{
				CDocumentManager cDocumentManager;
				CQuery cQuery;
				if (entityByTypeCode.IsAudited)
				{
					string auditNotes = $"Stack Type: {entityByTypeCode.Name}; ID: {cDataListItem.OID}; {entityByTypeCode.Attributes.PrimaryNameKey.FieldName}: {((CStringValue)cDataListItem.Columns[entityByTypeCode.Attributes.PrimaryNameKey.SchemaName]).Value}";
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_undelete", EventGroupEnum.egDelete, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
				}
				cDocumentManager = new CDocumentManager();
				cDocumentManager.DB = (CDB)iPersistContext;
				cQuery = new CQuery();
				// Child documents are searched in sMarkedForDeletion mode. Each one is undeleted
				// only if the user passes object-level delete access on that document; a document
				// that fails is skipped without an error.
				cQuery.SearchMode = SearchModeEnum.sMarkedForDeletion;
				cQuery.ColumnSet = ColumnSetEnum.csCompact;
				cQuery.EntityName = "tblDocument";
				cQuery.Criteria = new ConditionExpression();
				cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, poDataListItem.EntityTypeCode.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
				cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, poDataListItem.EntityID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
				foreach (CDocument item in cDocumentManager.BulkRetriveDocument(cQuery))
				{
					objectAccess = cAuthorizationManager.EnforceObjectLevelAccess((IDB)iPersistContext, item, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
					if (objectAccess == 0)
					{
						cDocumentManager.UndeleteDocument(item);
					}
				}
				// The second pass, against "[tblDocument]", adds one more rule: vital documents
				// are not undeleted.
				cQuery = new CQuery();
				cQuery.SearchMode = SearchModeEnum.sMarkedForDeletion;
				cQuery.ColumnSet = ColumnSetEnum.csCompact;
				cQuery.EntityName = "[tblDocument]";
				cQuery.Criteria = new ConditionExpression();
				cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, poDataListItem.EntityTypeCode.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
				cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, poDataListItem.EntityID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
				foreach (CDocument item2 in cDocumentManager.BulkRetriveDocument(cQuery))
				{
					objectAccess = cAuthorizationManager.EnforceObjectLevelAccess((IDB)iPersistContext, item2, PrivilegeGroupEnum.pDelete, PermissionEnum.pDelete);
					if (objectAccess == 0 && !item2.IsVital)
					{
						cDocumentManager.UndeleteDocument(item2);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Sets the expiry date for every item matched by the caller's query, excluding held and
		/// vital items, in SQL batches of 1000 IDs. Each batch that changes at least one row gets
		/// one multi-row audit insert, when auditing applies. The batch's documents of type codes 2
		/// and -2 then receive the same date through CDocumentManager.
		/// </summary>
		public bool BulkSetExpiryDate(dmsHelper.IQuery poQuery, DateTime pdtExpiryDate)
		{
			bool result = false;
			dmsHelper.IPersistContext iPersistContext = moDB;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageExpiryDate) == 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_EXPIRY_DATE, "CDataManager:BulkSetExpiryDate");
				return false;
			}
			// An AND group of OnHold = false and IsVital = false is appended to the caller's
			// criteria. The passed CQuery keeps this group after the call, and reusing the same
			// object adds another copy each time.
			ConditionExpression conditionExpression = new ConditionExpression();
			conditionExpression.LogicalOperator = LogicalOperatorEnum.dloAnd;
			Condition condition = null;
			condition = new Condition();
			condition.AttributeName = "OnHold";
			condition.Operator = ConditionOperatorEnum.dcoEqualto;
			condition.Value = false;
			conditionExpression.Conditions.Add(condition);
			condition = new Condition();
			condition.AttributeName = "IsVital";
			condition.Operator = ConditionOperatorEnum.dcoEqualto;
			condition.Value = false;
			conditionExpression.Conditions.Add(condition);
			((CQuery)poQuery).Criteria.ConditionExpressions.Add(conditionExpression);
			CDataList cDataList = new CDataList();
			((dmsHelper.IObjectRepository)cDataList).Init(moDB);
			((dmsHelper.IObjectRepository)cDataList).Filter = poQuery;
			// Count is read once and used to reserve audit IDs. A count of zero or less returns
			// true before any SQL runs.
			int count = cDataList.Count;
			if (count <= 0)
			{
				return true;
			}
			IEntityIterator entityIterator = cDataList;
			entityIterator.Reset();
			// The target table comes from the query's EntityName, looked up by schema name; the
			// type code is not range-checked in this method.
			CEntity entityBySchemaName = moDB.Schema.Entities.GetEntityBySchemaName(((CQuery)poQuery).EntityName);
			int entityTypeCode = entityBySchemaName.EntityTypeCode;
			string idList = string.Empty;
			int batchCount = 0;
			int nextAuditID = 0;
			string auditInsertSql = string.Empty;
			string auditValues = string.Empty;
			// Auditing needs both the entity's IsAudited flag and a non-zero mask for the
			// _setexpirydate event. That mask is written into each audit row's EventCodeMask
			// column.
			int eventCodeMask = moDB.IsEventAudited(entityBySchemaName.LogicalName + "_setexpirydate");
			bool isAudited = entityBySchemaName.IsAudited && eventCodeMask != 0;
			if (isAudited)
			{
				CAutoValueGenerator cAutoValueGenerator = new CAutoValueGenerator();
				// BulkGetNextID returns a starting ID for count rows, and the loop increments it
				// once per row: a start of 500 with three items gives 500, 501 and 502.
				nextAuditID = Convert.ToInt32(cAutoValueGenerator.BulkGetNextID(iPersistContext, 12, count));
				auditInsertSql = " INSERT INTO tblAuditTrail (AuditTrailID,AppType,AppName,EventGroupType,EventCodeMask,EntityTypeCode,EntityObjectID,EventDate,EventResult,UserAuditID,Comment,DBMask,EntityObjectMajorVersion,EntityObjectMinorVersion) ";
				auditValues = "";
			}
			// A zero date, DateTime.FromOADate(0), becomes SQL NULL in the full-batch UPDATE; any
			// other date is formatted with DBDate.
			string expiryValue = (DateTime.Compare(pdtExpiryDate, DateTime.FromOADate(0.0)) == 0) ? " NULL " : iPersistContext.Adaptor().DBDate(pdtExpiryDate);
			string userAuditID = iPersistContext.UserAuditID.ToString();
			string falseValue = iPersistContext.Adaptor().DBBool(false);
			string schemaName = moDB.Schema.Entities.GetEntityByTypeCode(entityTypeCode).Attributes.PrimaryKey.SchemaName;
			do
			{
				CDataListItem cDataListItem = (CDataListItem)entityIterator.CurrentItem();
				// IDs accumulate with a leading comma, as in ",5,9,12", and Substring(1) strips
				// the comma to give "5,9,12" for the IN list.
				idList += $",{cDataListItem.OID}";
				if (isAudited)
				{
					if (!string.IsNullOrEmpty(auditValues))
					{
						auditValues += ",";
					}
					// Each audit row uses the literal event group 3, result 1, a NULL comment and
					// the current local time. Rows are separated by commas and each ends with a
					// newline.
					auditValues += $" ({nextAuditID++},{(int)moDB.Session.AppType},{iPersistContext.Adaptor().DBStringW(moDB.Session.AppName, false, 255)},3,{eventCodeMask},{entityTypeCode},{cDataListItem.OID},{iPersistContext.Adaptor().DBDateTime(DateTime.Now)},1,{iPersistContext.UserAuditID},NULL,0,0,0){Environment.NewLine}";
				}
				batchCount++;
				// Flush point at exactly 1000 IDs: with 2500 matches, the loop flushes after the
				// 1000th and 2000th items, and the remaining 500 are sent after the loop.
				if (batchCount == 1000)
				{
					CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
					cPassThroughQuery.SQL = " UPDATE " + entityBySchemaName.SchemaName + " SET ExpiryDate = " + expiryValue + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(DateTime.Now) + ",ModifiedByUserID = " + userAuditID + " WHERE OnHold = " + falseValue + " AND " + schemaName + " IN ( " + idList.Substring(1) + ")";
					// The audit insert and the document cascade run only when the UPDATE changed
					// rows. The audit values were built for every ID in the batch.
					if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0)
					{
						if (isAudited)
						{
							cPassThroughQuery.SQL = auditInsertSql + Environment.NewLine + " VALUES " + auditValues;
							iPersistContext.ExecuteNonQuery(cPassThroughQuery);
						}
						CDocumentManager cDocumentManager = new CDocumentManager();
						cDocumentManager.DB = moDB;
						// Documents of type codes 2 and -2 whose parent is one of the batch's IDs
						// get the same date through CDocumentManager.BulkSetExpiryDate.
						CQuery bulkRelatedDocuments = GetBulkRelatedDocuments(entityTypeCode, idList.Substring(1), 2);
						cDocumentManager.BulkSetExpiryDate(bulkRelatedDocuments, pdtExpiryDate);
						bulkRelatedDocuments = GetBulkRelatedDocuments(entityTypeCode, idList.Substring(1), -2);
						cDocumentManager.BulkSetExpiryDate(bulkRelatedDocuments, pdtExpiryDate);
					}
					// The batch buffers are reset whether or not the UPDATE changed rows, so no ID
					// is ever sent twice.
					idList = string.Empty;
					batchCount = 0;
					auditValues = string.Empty;
				}
				// The do-while reads CurrentItem before testing IsDone; it relies on the count
				// check above, since an empty list never reaches the loop.
				entityIterator.GetNext();
			}
			while (!entityIterator.IsDone());
			// Remainder batch: runs when the last group held fewer than 1000 IDs, followed by the
			// same audit insert and document cascade.
			if (!string.IsNullOrEmpty(idList))
			{
				CPassThroughQuery cPassThroughQuery2 = new CPassThroughQuery();
				cPassThroughQuery2.SQL = " UPDATE " + moDB.Schema.Entities.GetEntityByTypeCode(entityTypeCode).SchemaName + " SET ExpiryDate = " + iPersistContext.Adaptor().DBDate(pdtExpiryDate) + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(DateTime.Now) + ",ModifiedByUserID = " + iPersistContext.UserAuditID + " WHERE OnHold = " + iPersistContext.Adaptor().DBBool(false) + " AND " + moDB.Schema.Entities.GetEntityByTypeCode(entityTypeCode).Attributes.PrimaryKey.SchemaName + " IN ( " + idList.Substring(1) + ")";
				if (iPersistContext.ExecuteNonQuery(cPassThroughQuery2) > 0)
				{
					if (isAudited)
					{
						cPassThroughQuery2.SQL = auditInsertSql + Environment.NewLine + " VALUES " + auditValues;
						iPersistContext.ExecuteNonQuery(cPassThroughQuery2);
					}
					CDocumentManager cDocumentManager2 = new CDocumentManager();
					cDocumentManager2.DB = moDB;
					CQuery bulkRelatedDocuments2 = GetBulkRelatedDocuments(entityTypeCode, idList.Substring(1), 2);
					cDocumentManager2.BulkSetExpiryDate(bulkRelatedDocuments2, pdtExpiryDate);
					bulkRelatedDocuments2 = GetBulkRelatedDocuments(entityTypeCode, idList.Substring(1), -2);
					cDocumentManager2.BulkSetExpiryDate(bulkRelatedDocuments2, pdtExpiryDate);
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Writes the entity's "Archive Date" field for one item. It requires the field to exist
		/// (8468), the global pManageArchived privilege (4244), pModify when the type is secured
		/// (4157, audited as a denied _modify) and the item not being on hold (8615). A zero date
		/// clears the field to NULL.
		/// </summary>
		public bool SetArchiveDate(IEntity poDataListItem, DateTime pdtArchiveDate)
		{
			dmsHelper.IPersistData iPersistData = null;
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			// The field is found by its display name "Archive Date", and its SchemaName is the
			// column that the UPDATE sets.
			IField field = modDBSchemaHelper.GetField(poDataListItem.EntityTypeCode, "Archive Date", moDB);
			if (field == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELD_DOES_NOT_EXIST, "CDataManager:SetArchiveDate", "Archive Date", moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode).Name);
				return false;
			}
			if (poDataListItem is CEntityProxy)
			{
				iPersistData = (dmsHelper.IPersistData)((CEntityProxy)poDataListItem).GetEntity(moDB);
			}
			else
			{
				if (!(poDataListItem is CDataListItem))
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				iPersistData = (dmsHelper.IPersistData)poDataListItem;
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			CDataListItem cDataListItem = (CDataListItem)iPersistData;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			int num = (int)cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageArchived);
			if (num == 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_ARCHIVED_DATALISTITEM, "CDataManager:BulkSetArchiveDate", entityByTypeCode.Name);
				return false;
			}
			if (entityByTypeCode.IsSecured)
			{
				num = (int)cAuthorizationManager.AllowAccessEx(moDB.Session.WhoAmI, entityByTypeCode, PrivilegeGroupEnum.pModify);
				if (num == 0)
				{
					if (entityByTypeCode.IsAudited)
					{
						modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_modify", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
					}
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_DATALIST, "CDataManager:SaveDataListItem", entityByTypeCode.Name);
					return false;
				}
			}
			if (cDataListItem.OnHold)
			{
				modErrorHandling.RaiseError(8615, "CDocumentManager:SetArchiveDate");
				return false;
			}
			modDateTime.UTCNow();
			CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
			dmsHelper.IPersistContext iPersistContext = moDB;
			string archiveDateSql = (DateTime.Compare(pdtArchiveDate, DateTime.FromOADate(0.0)) == 0) ? " NULL " : iPersistContext.Adaptor().DBDateTime(pdtArchiveDate);
			// Only the archive column is set; ModifiedDate and ModifiedByUserID are left
			// unchanged, unlike in SetExpiryDate.
			cPassThroughQuery.SQL = " UPDATE " + entityByTypeCode.SchemaName + " SET " + field.SchemaName + " = " + archiveDateSql + " WHERE " + iPersistContext.Adaptor().Box(entityByTypeCode.Attributes.PrimaryKey.SchemaName) + " = " + poDataListItem.EntityID.ToString();
			string accessCondition = string.Empty;
			// For secured types the UPDATE is narrowed by the user's access condition, and zero
			// affected rows then raises 4180 and returns false. For unsecured types, zero rows
			// still returns true without an audit entry.
			if (entityByTypeCode.IsSecured)
			{
				accessCondition = iPersistContext.Adaptor().AccessCheckCondition(moDB.Session.WhoAmI.UserID, moDB.Session.WhoAmI.PrimaryGroup.ID, moDB.Session.WhoAmI.OUGroups.GetString(), moDB.Session.WhoAmI.UserGroups.GetString(), (int)entityByTypeCode.UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, 4, entityByTypeCode.SchemaName, entityByTypeCode.Attributes.PrimaryKey.SchemaName, entityByTypeCode.EntityTypeCode);
				if (accessCondition.Length > 0)
				{
					cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
				}
			}
			int num2 = iPersistContext.ExecuteNonQuery(cPassThroughQuery);
			if (num2 <= 0 && entityByTypeCode.IsSecured)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PERMISSION_DENIED_MODIFY_DATALIST, "CDataListItem:SetArchiveDate", entityByTypeCode.Name);
				return false;
			}
			// Both setting and removing the date are audited under the _modify event, with the
			// action at the front of the comment, as in "Action: Set Archive Date; Stack Type:
			// Contract; ID: 42; Title: Lease".
			if (num2 > 0 && entityByTypeCode.IsAudited)
			{
				string auditNotes = $"Stack Type: {entityByTypeCode.Name}; ID: {cDataListItem.OID}; {entityByTypeCode.Attributes.PrimaryNameKey.FieldName}: {((CStringValue)cDataListItem.Columns[entityByTypeCode.Attributes.PrimaryNameKey.SchemaName]).Value}";
				if (pdtArchiveDate == DateTime.FromOADate(0.0))
				{
					auditNotes = "Action: Remove Archive Date; " + auditNotes;
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_modify", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
				}
				else
				{
					auditNotes = "Action: Set Archive Date; " + auditNotes;
					modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_modify", EventGroupEnum.egModify, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
				}
			}
			return true;
		}

		/// <summary>
		/// Batch version of SetArchiveDate for every item matched by the query, excluding held and
		/// vital items. The entity comes from the query's EntityName; it must have a type code from
		/// 1000 to 1999 and an "Archive Date" field, and the caller needs pManageArchived. Each
		/// batch of up to 1000 IDs is sent as one UPDATE narrowed by the user's access condition,
		/// followed by a multi-row audit insert when rows changed. Child documents are not updated
		/// here.
		/// </summary>
		public bool BulkSetArchiveDate(CQuery poQuery, DateTime pdtArchiveDate)
		{
			bool result = false;
			dmsHelper.IPersistContext iPersistContext = moDB;
			CDBSchemaManager cDBSchemaManager = new CDBSchemaManager();
			cDBSchemaManager.DB = (IDB)iPersistContext;
			// The entity is resolved through a fresh CDBSchemaManager bound to the same database,
			// before any privilege check.
			CEntity entityBySchemaName = cDBSchemaManager.Entities.GetEntityBySchemaName(poQuery.EntityName);
			int entityTypeCode = entityBySchemaName.EntityTypeCode;
			if (entityTypeCode < 1000 || entityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			if ((int)cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageArchived) == 0)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MANAGE_ARCHIVED_DATALISTITEM, "CDataManager:BulkSetArchiveDate", entityBySchemaName.Name);
				return false;
			}
			IField field = modDBSchemaHelper.GetField(entityTypeCode, "Archive Date", moDB);
			if (field == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELD_DOES_NOT_EXIST, "CDataManager:SetArchiveDate", "Archive Date", entityBySchemaName.Name);
				return false;
			}
			// The same OnHold and IsVital AND group as in BulkSetExpiryDate is appended, so the
			// caller's CQuery is changed by the call.
			ConditionExpression conditionExpression = new ConditionExpression();
			conditionExpression.LogicalOperator = LogicalOperatorEnum.dloAnd;
			Condition condition = null;
			condition = new Condition();
			condition.AttributeName = "OnHold";
			condition.Operator = ConditionOperatorEnum.dcoEqualto;
			condition.Value = false;
			conditionExpression.Conditions.Add(condition);
			condition = new Condition();
			condition.AttributeName = "IsVital";
			condition.Operator = ConditionOperatorEnum.dcoEqualto;
			condition.Value = false;
			conditionExpression.Conditions.Add(condition);
			poQuery.Criteria.ConditionExpressions.Add(conditionExpression);
			CDataList cDataList = new CDataList();
			((dmsHelper.IObjectRepository)cDataList).Init(moDB);
			((dmsHelper.IObjectRepository)cDataList).Filter = poQuery;
			int count = cDataList.Count;
			if (count <= 0)
			{
				return true;
			}
			IEntityIterator entityIterator = cDataList;
			entityIterator.Reset();
			string idList = string.Empty;
			int batchCount = 0;
			int nextAuditID = 0;
			string auditInsertSql = string.Empty;
			string auditValues = string.Empty;
			// Auditing needs the entity's IsAudited flag and a non-zero mask for the _modify
			// event; the mask goes into each row's EventCodeMask column.
			int eventCodeMask = moDB.IsEventAudited(entityBySchemaName.LogicalName + "_modify");
			bool isAudited = entityBySchemaName.IsAudited && eventCodeMask != 0;
			if (isAudited)
			{
				CAutoValueGenerator cAutoValueGenerator = new CAutoValueGenerator();
				nextAuditID = Convert.ToInt32(cAutoValueGenerator.BulkGetNextID(iPersistContext, 12, count));
				auditInsertSql = " INSERT INTO tblAuditTrail (AuditTrailID,AppType,AppName,EventGroupType,EventCodeMask,EntityTypeCode,EntityObjectID,EventDate,EventResult,UserAuditID,Comment,DBMask,EntityObjectMajorVersion,EntityObjectMinorVersion) ";
				auditValues = "";
			}
			// A zero date writes NULL, and the audit comment reads " Remove Archive Date " or "
			// Set Archive Date " to match.
			string archiveValue = (DateTime.Compare(pdtArchiveDate, DateTime.FromOADate(0.0)) == 0) ? " NULL " : iPersistContext.Adaptor().DBDate(pdtArchiveDate);
			string auditComment = (DateTime.Compare(pdtArchiveDate, DateTime.FromOADate(0.0)) == 0) ? " Remove Archive Date " : " Set Archive Date ";
			string userAuditID = iPersistContext.UserAuditID.ToString();
			iPersistContext.Adaptor().DBBool(false);
			string schemaName = moDB.Schema.Entities.GetEntityByTypeCode(entityTypeCode).Attributes.PrimaryKey.SchemaName;
			CUserAccount whoAmI = moDB.Session.WhoAmI;
			string accessCondition = string.Empty;
			// The access condition is built once from the session user and reused for every batch.
			// An empty string adds no filter.
			accessCondition = iPersistContext.Adaptor().AccessCheckCondition(whoAmI.UserID, whoAmI.PrimaryGroup.ID, whoAmI.OUGroups.GetString(), whoAmI.UserGroups.GetString(), (int)moDB.Schema.Entities.GetEntityByTypeCode(entityTypeCode).UserPrivileges.GetPrivilegeByGroup(38).AccessLevel, 4, entityBySchemaName.SchemaName, entityBySchemaName.Attributes.PrimaryKey.SchemaName, entityTypeCode);
			if (isAudited)
			{
				CAutoValueGenerator cAutoValueGenerator2 = new CAutoValueGenerator();
				nextAuditID = Convert.ToInt32(cAutoValueGenerator2.BulkGetNextID(iPersistContext, 12, count));
				auditInsertSql = " INSERT INTO tblAuditTrail (AuditTrailID,AppType,AppName,EventGroupType,EventCodeMask,EntityTypeCode,EntityObjectID,EventDate,EventResult,UserAuditID,Comment,DBMask,EntityObjectMajorVersion,EntityObjectMinorVersion) ";
				auditValues = "";
			}
			do
			{
				CDataListItem cDataListItem = (CDataListItem)entityIterator.CurrentItem();
				idList += $",{cDataListItem.OID}";
				if (isAudited)
				{
					if (!string.IsNullOrEmpty(auditValues))
					{
						auditValues += ",";
					}
					// Each audit row carries the action comment; apart from that, the row layout
					// matches the expiry bulk path.
					auditValues += $" ({nextAuditID++},{(int)moDB.Session.AppType},{iPersistContext.Adaptor().DBStringW(moDB.Session.AppName, false, 255)},3,{eventCodeMask},{entityTypeCode},{cDataListItem.OID},{iPersistContext.Adaptor().DBDateTime(DateTime.Now)},1,{iPersistContext.UserAuditID},{iPersistContext.Adaptor().DBStringW(auditComment, false, 255)},0,0,0){Environment.NewLine}";
				}
				batchCount++;
				// Flushes every 1000 IDs. The audit insert here depends on the UPDATE changing
				// rows, and no document cascade follows.
				if (batchCount == 1000)
				{
					CPassThroughQuery cPassThroughQuery = new CPassThroughQuery();
					cPassThroughQuery.SQL = " UPDATE " + entityBySchemaName.SchemaName + " SET " + field.SchemaName + " = " + archiveValue + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(DateTime.Now) + ",ModifiedByUserID = " + userAuditID + " WHERE " + schemaName + " IN ( " + idList.Substring(1) + ")";
					if (accessCondition.Length > 0)
					{
						cPassThroughQuery.SQL = cPassThroughQuery.SQL + " AND (" + accessCondition + ")";
					}
					if (iPersistContext.ExecuteNonQuery(cPassThroughQuery) > 0 && isAudited)
					{
						cPassThroughQuery.SQL = auditInsertSql + Environment.NewLine + " VALUES " + auditValues;
						iPersistContext.ExecuteNonQuery(cPassThroughQuery);
					}
					idList = string.Empty;
					batchCount = 0;
					auditValues = string.Empty;
				}
				entityIterator.GetNext();
			}
			while (!entityIterator.IsDone());
			// The remainder batch sends any IDs left after the last full batch, with the same
			// access condition and conditional audit insert.
			if (!string.IsNullOrEmpty(idList))
			{
				CPassThroughQuery cPassThroughQuery2 = new CPassThroughQuery();
				cPassThroughQuery2.SQL = " UPDATE " + entityBySchemaName.SchemaName + " SET " + field.SchemaName + " = " + archiveValue + ",ModifiedDate = " + iPersistContext.Adaptor().DBDateTime(DateTime.Now) + ",ModifiedByUserID = " + userAuditID + " WHERE " + schemaName + " IN ( " + idList.Substring(1) + ")";
				if (accessCondition.Length > 0)
				{
					cPassThroughQuery2.SQL = cPassThroughQuery2.SQL + " AND (" + accessCondition + ")";
				}
				if (iPersistContext.ExecuteNonQuery(cPassThroughQuery2) > 0)
				{
					if (isAudited)
					{
						cPassThroughQuery2.SQL = auditInsertSql + Environment.NewLine + " VALUES " + auditValues;
						iPersistContext.ExecuteNonQuery(cPassThroughQuery2);
					}
				}
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Logs an _expired event for one item and expires its child documents, gated by the
		/// SetExpiryDate feature (12322) and the type range. The item's own row is not written by
		/// this method. Only the audit entry and the documents change.
		/// </summary>
		public bool ExpireDataListItem(IEntity poDataListItem, string psReason)
		{
			dmsHelper.IPersistData iPersistData = null;
			if (!moDB.IsFeatureEnabled(FeatureTypeEnum.SetExpiryDate))
			{
				modErrorHandling.RaiseError(12322, "CDataManager:ExpireDataListItem");
				return false;
			}
			moddmsHelper.GetBaseEntityTypeCode(poDataListItem.EntityTypeCode);
			if (poDataListItem.EntityTypeCode < 1000 || poDataListItem.EntityTypeCode >= 2000)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			CEntity entityByTypeCode = moDB.Schema.Entities.GetEntityByTypeCode(poDataListItem.EntityTypeCode);
			// Accepts a CEntityProxy, resolved through moDB, or a CDataListItem; any other IEntity
			// throws.
			if (poDataListItem is CEntityProxy)
			{
				iPersistData = (dmsHelper.IPersistData)((CEntityProxy)poDataListItem).GetEntity(moDB);
			}
			else
			{
				if (!(poDataListItem is CDataListItem))
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				iPersistData = (dmsHelper.IPersistData)poDataListItem;
			}
			CDataListItem cDataListItem = (CDataListItem)iPersistData;
			if (entityByTypeCode.IsAudited)
			{
				// The audit comment uses the same "Stack Type; ID; name field" format as
				// SetExpiryDate, and the cast requires the name column to hold a CStringValue.
				string auditNotes = $"Stack Type: {entityByTypeCode.Name}; ID: {cDataListItem.OID}; {entityByTypeCode.Attributes.PrimaryNameKey.FieldName}: {((CStringValue)cDataListItem.Columns[entityByTypeCode.Attributes.PrimaryNameKey.SchemaName]).Value}";
				modAuditTrail.AuditEvent(moDB, entityByTypeCode.LogicalName + "_expired", EventGroupEnum.egOthers, entityByTypeCode.EntityTypeCode, poDataListItem.EntityID, EventResultEnum.erSuccess, auditNotes, 0, 0);
			}
			dmsHelper.IPersistContext iPersistContext = moDB;
			CDocumentManager cDocumentManager = new CDocumentManager();
			cDocumentManager.DB = (CDB)iPersistContext;
			CQuery cQuery = new CQuery();
			cQuery.ColumnSet = ColumnSetEnum.csCompact;
			cQuery.EntityName = "tblDocument";
			cQuery.Criteria = new ConditionExpression();
			cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityTypeCode", ConditionOperatorEnum.dcoEqualto, poDataListItem.EntityTypeCode.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
			cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDataEntityObjectID", ConditionOperatorEnum.dcoEqualto, poDataListItem.EntityID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
			// Only documents in "tblDocument" whose ExpiryDateSet is false are expired, each with
			// an empty reason. Documents that carry their own expiry date are left for their own
			// schedule.
			foreach (CDocument item in cDocumentManager.BulkRetriveDocument(cQuery))
			{
				if (!item.ExpiryDateSet)
				{
					cDocumentManager.ExpireDocument(item, string.Empty);
				}
			}
			return true;
		}

		/// <summary>
		/// Builds a query on the table of the document entity type piDocEntityTypeCode, with
		/// MaxRows set to -1. It matches documents whose parent type equals piParentEntityTypeCode
		/// and whose parent object ID is in the comma-separated list. For example, parent type 1005
		/// with "5,9,12" selects the children of those three items.
		/// </summary>
		private CQuery GetBulkRelatedDocuments(int piParentEntityTypeCode, string psStackIdCSV, int piDocEntityTypeCode)
		{
			Condition condition = null;
			CQuery cQuery = new CQuery();
			cQuery.EntityName = moDB.Schema.Entities.GetEntityByTypeCode(piDocEntityTypeCode).SchemaName;
			cQuery.MaxRows = -1;
			ConditionExpression conditionExpression = new ConditionExpression();
			conditionExpression.LogicalOperator = LogicalOperatorEnum.dloAnd;
			condition = new Condition();
			condition.AttributeName = "ParentDataEntityTypeCode";
			condition.Operator = ConditionOperatorEnum.dcoEqualto;
			condition.Value = piParentEntityTypeCode;
			conditionExpression.Conditions.Add(condition);
			condition = new Condition();
			condition.AttributeName = "ParentDataEntityObjectID";
			condition.Operator = ConditionOperatorEnum.dcoIn;
			condition.Value = psStackIdCSV;
			conditionExpression.Conditions.Add(condition);
			cQuery.Criteria = conditionExpression;
			return cQuery;
		}
	}
}
