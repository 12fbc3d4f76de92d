/*
 * Acts as the service layer over saved searches. It checks the session user's add, modify or
 * delete privilege against the type 11 entity metadata, hands the CQueryListItem to its
 * IPersistData methods, and records success or permission-denied events in the audit trail. It
 * also loads saved searches through CQueryList repositories, and runs any CQuery by choosing a
 * repository that fits the requested columns and the base type of the searched entity, then
 * setting the query as its filter. DB must be set before any other member, because it supplies the
 * session, the schema and the metadata.
 */
using dmsHelper;
using System;
using System.Collections;

namespace renvevex
{
	public class CQueryManager
	{
		private CDB moDB;

		/// <summary>
		/// Cached when DB is assigned; it stays null until then, and it keeps its old value if DB
		/// is set to null.
		/// </summary>
		private CEntity moEntityMetadata;

		public CDB DB
		{
			get
			{
				return moDB;
			}
			set
			{
				moDB = value;
				if (moDB != null)
				{
					moEntityMetadata = moDB.Schema.Entities.GetEntityByTypeCode(11);
				}
			}
		}

		public int SaveQuery(CQueryListItem poQueryList)
		{
			CAuthorizationManager loAuthManager = new CAuthorizationManager();
			IPersistData loPersist = poQueryList;
			// OS_New goes to Insert; any other status goes to Update.
			if (loPersist.Status == ObjectStatus.OS_New)
			{
				if (loAuthManager.AllowAccessEx(moDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pAdd) == AuthorizationResult.arFalse)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_QUERY, "CQueryManager:SaveQuery", Array.Empty<string>());
					return 0;
				}
				// The context is assigned only on the insert path; an item to be updated must
				// already carry the context it was loaded with.
				loPersist.PersistContext = (IPersistContext)moDB;
				loPersist.Insert(true);
				// By this point Insert has copied the generated ID into OID, so the audit event
				// refers to the new row.
				modAuditTrail.AuditEvent(moDB, 5032.ToString(), EventGroupEnum.egAdd, 11, poQueryList.OID, EventResultEnum.erSuccess, "", 0, 0);
			}
			else
			{
				if (loAuthManager.AllowAccessEx(moDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pModify) == AuthorizationResult.arFalse)
				{
					// A denied modify is audited before the error is raised; a denied add only
					// raises error 4152.
					modAuditTrail.AuditEvent(moDB, 5033.ToString(), EventGroupEnum.egModify, 11, poQueryList.OID, EventResultEnum.erPermissionDenied, "", 0, 0);
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_QUERY, "CQueryManager:SaveQuery", Array.Empty<string>());
					return 0;
				}
				loPersist.Update(true);
				modAuditTrail.AuditEvent(moDB, 5033.ToString(), EventGroupEnum.egModify, 11, poQueryList.OID, EventResultEnum.erSuccess, "", 0, 0);
			}
			// Returns 0 after a denial; otherwise it parses the item's ID, which stays at its
			// earlier value if Insert wrote no row.
			return Convert.ToInt32(loPersist.ID);
		}

		public bool DeleteQuery(IEntity poQueryList, string psReason)
		{
			bool result = false;
			IPersistData loPersist = null;
			CAuthorizationManager loAuthManager = new CAuthorizationManager();
			// The privilege check runs before the type check, so a denied caller is audited even
			// when the entity is not a saved search.
			if (loAuthManager.AllowAccessEx(moDB.Session.WhoAmI, moEntityMetadata, PrivilegeGroupEnum.pDelete) == AuthorizationResult.arFalse)
			{
				modAuditTrail.AuditEvent(moDB, 5034.ToString(), EventGroupEnum.egDelete, 11, poQueryList.EntityID, EventResultEnum.erPermissionDenied, "", 0, 0);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_QUERY, "CQueryManager:DeleteQuery", Array.Empty<string>());
				return result;
			}
			if (poQueryList.EntityTypeCode != 11)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			// A proxy is resolved to the stored entity through GetEntity; any other IEntity must
			// itself be a CQueryListItem.
			if (poQueryList is CEntityProxy)
			{
				loPersist = (IPersistData)((CEntityProxy)poQueryList).GetEntity(moDB);
			}
			else
			{
				if (!(poQueryList is CQueryListItem))
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
				loPersist = (IPersistData)poQueryList;
			}
			// The ID is read before Delete so the audit event can name the row, and success is
			// judged by the status Delete leaves behind; the reason appears only in the success
			// event.
			string iD = loPersist.ID;
			loPersist.Delete();
			if (loPersist.Status == ObjectStatus.OS_Deleted)
			{
				modAuditTrail.AuditEvent(moDB, 5034.ToString(), EventGroupEnum.egDelete, 11, Convert.ToInt32(iD), EventResultEnum.erSuccess, psReason, 0, 0);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns a CQueryList that has been initialized with the caller's filter.
		/// </summary>
		public CQueryList BulkRetriveQueries(IQuery poQuery)
		{
			CQueryList loList = new CQueryList();
			((IObjectRepository)loList).Init((IPersistContext)moDB, DependencyTypeEnum.dtRetrieveOne, 0, true, "");
			((IObjectRepository)loList).Filter = poQuery;
			return loList;
		}

		/// <summary>
		/// Filters by QueryID and returns the first item, or null when no row matches.
		/// </summary>
		public CQueryListItem RetriveQuery(int plQueryID)
		{
			CQueryListItem result = null;
			CQueryList loList = new CQueryList();
			((IObjectRepository)loList).Init((IPersistContext)moDB, DependencyTypeEnum.dtRetrieveOne, 0, true, "");
			((IObjectRepository)loList).Filter = (IQuery)moddmsHelper.QueryByIDEx((IDB)moDB, plQueryID.ToString(), "tblQueries", "QueryID");
			if (loList.Count > 0)
			{
				result = loList.Item(0);
			}
			return result;
		}

		public IEnumerator ExecuteQueryEx(IDB poDB, CQuery poQuery)
		{
			// The caller enumerates the returned repository, whose class CreateNewRepository
			// picks.
			IObjectRepository loRepository = (IObjectRepository)CreateNewRepository(poDB, poQuery.EntityName, poQuery.ColumnSet);
			loRepository.Init((IPersistContext)poDB, DependencyTypeEnum.dtRetrieveOne, 0, true, "");
			loRepository.Filter = (IQuery)poQuery;
			return (IEnumerator)loRepository;
		}

		public IEnumerator ExecuteQuery(CQuery poQuery)
		{
			return ExecuteQueryEx(moDB, poQuery);
		}

		public string ExecuteScalarQueryEx(IDB poDB, CQuery poQuery)
		{
			string result = string.Empty;
			IPersistContext loContext = (IPersistContext)poDB;
			// Only count queries are run, with "0" as the default result; any other column set
			// returns "-1" without touching the database.
			if (poQuery.ColumnSet == ColumnSetEnum.csCount)
			{
				result = loContext.ExecuteScalar((IQuery)poQuery, "0");
			}
			else
			{
				result = "-1";
			}
			return result;
		}

		public string ExecuteScalarQuery(CQuery poQuery)
		{
			return ExecuteScalarQueryEx(moDB, poQuery);
		}

		/// <summary>
		/// Identity and custom column sets choose CEntityItemList or CDataView whatever the entity
		/// is. Otherwise the entity is found by schema name, reduced to its base type code and
		/// mapped to its list class, with any unmatched code falling back to CDataList.
		/// </summary>
		private IEnumerable CreateNewRepository(IDB poDB, string psSchemaName, ColumnSetEnum peColumnset)
		{
			if (peColumnset == ColumnSetEnum.csIdentity)
			{
				return new CEntityItemList();
			}
			if (peColumnset == ColumnSetEnum.csCustom)
			{
				return new CDataView();
			}
			IEnumerable loRepository = null;
			EntityTypeCodeEnum leTypeCode = (EntityTypeCodeEnum)moddmsHelper.GetBaseEntityTypeCode(poDB.Schema.Entities.GetEntityBySchemaName(psSchemaName).EntityTypeCode);
			// A base code of -2 is handled the same way as a document.
			if ((int)leTypeCode == -2 || leTypeCode == EntityTypeCodeEnum.etDocument)
			{
				loRepository = new CDocumentList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etVirtualFolder)
			{
				loRepository = new CVirtualFolders();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etDirectory)
			{
				loRepository = new CDirectories();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etEncryptionDefinition)
			{
				loRepository = new CEncryptionList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etDocImage)
			{
				loRepository = new CDocImageList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etListOptions)
			{
				loRepository = new CListOptions();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etFieldGroup)
			{
				loRepository = new CFieldGroups();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etReport)
			{
				loRepository = new CReportList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etQuery)
			{
				loRepository = new CQueryList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etAudit)
			{
				loRepository = new CAuditTrail();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etEnum)
			{
				loRepository = new CEnum();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etEntityLink)
			{
				loRepository = new CEntityLinkList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etComment)
			{
				loRepository = new CComments();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etUser)
			{
				loRepository = new CUsers();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etAnnotation)
			{
				loRepository = new CAnnotations();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etTag)
			{
				loRepository = new CTags();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etFileStore)
			{
				loRepository = new CFileStores();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etWkfInstanceLogItem)
			{
				loRepository = new CWkfInstanceLogItemList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etStamp)
			{
				loRepository = new CStamps();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etDBEntity)
			{
				loRepository = new CDBEntityList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etField)
			{
				loRepository = new CFieldList();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etSecurityLabel)
			{
				loRepository = new CSecurityLabels();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etGroup)
			{
				loRepository = new CGroups();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etRole)
			{
				loRepository = new CRoles();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etDBConnector)
			{
				loRepository = new CDBConnectors();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etSpecialGroup)
			{
				loRepository = new CSpecialGroups();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etSecureEntity)
			{
				loRepository = new CSecureEntities();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etPolicy)
			{
				loRepository = new CPolicies();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etRetentionLabel)
			{
				loRepository = new CRetentionLabels();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etJobItem)
			{
				loRepository = new CJobMetadataItems();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etJobQueue)
			{
				loRepository = new CJobQueue();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etJobSchedule)
			{
				loRepository = new CSchedules();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etEntityAccessAce)
			{
				loRepository = new CEntityAccessAces();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etCacheItem)
			{
				loRepository = new CCacheItems();
			}
			else if (leTypeCode == EntityTypeCodeEnum.etAuditEvent)
			{
				loRepository = new CAuditEventList();
			}
			else
			{
				loRepository = new CDataList();
			}
			return loRepository;
		}
	}
}
