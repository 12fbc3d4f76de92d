/*
 * Finds the default file store, moves files between stores, and saves or deletes stores behind a
 * permission check that writes audit entries. The DB setter must run first, because it binds the
 * connection and also the cache that every other member reads. DefaultFileStore caches its lookup
 * under one key. SaveFileStore and DeleteFileStore remove that key after each success, so the next
 * read queries the database again. The retrieval methods each build a new repository on moDB and
 * set its filter; they then return it, or its first row.
 */
using System;
using dmsHelper;
using renvevex;

namespace renvevex
{
	public class CFileStoreManager
	{
		private CDB moDB;

		/// <summary>
		/// Cache taken from the DB setter and shared by the default-store lookup, save and delete;
		/// it is null until DB is set.
		/// </summary>
		private CGenericCache moCache;

		public CDB DB
		{
			get
			{
				return moDB;
			}
			set
			{
				moDB = value;
				// The cache is fetched again for each new connection, so the default-store lookup
				// always reads the current connection's cache.
				moCache = moddmsHelper.GetDBCache(moDB);
			}
		}

		public CFileStore DefaultFileStore
		{
			get
			{
				CFileStore result = null;
				int num = 0;
				CFileStore cFileStore = null;
				// Only a cache miss queries the database; later reads return the same cached
				// instance until a save or delete removes the key.
				if (!moCache.Exist("FSMGR_DEFAULT_FS"))
				{
					// A registry key that converts to 0 means no store is configured, and the
					// query then falls back to active stores.
					num = Convert.ToInt32(new CDBRegistry
					{
						DB = moDB
					}.GetDBRegistryKey(DBRegKeysEnum.dbrkDefaultUserFileStore));
					CQuery cQuery = new CQuery();
					cQuery.EntityName = "tblFileStore";
					cQuery.Criteria = new ConditionExpression();
					if (num != 0)
					{
						cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("FileStoreID", ConditionOperatorEnum.dcoEqualto, num.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
					}
					else
					{
						// When several stores are active, the first row returned is taken as the
						// default.
						cQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsActive", ConditionOperatorEnum.dcoEqualto, true.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftYesNo));
					}
					CFileStores cFileStores = new CFileStores();
					((IObjectRepository)cFileStores).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
					((IObjectRepository)cFileStores).Filter = cQuery;
					if (cFileStores.Count > 0)
					{
						cFileStore = cFileStores.Item(0);
					}
					else
					{
						// Nothing is cached on this path, so each later read runs the query again;
						// the return that follows yields null.
						modErrorHandling.RaiseError(modErrorNumbers.ERR_DEFAULT_FILESTORE_NOTSET, "CFileStoreManager:DefaultFileStore");
						return result;
					}
					moCache.Add(cFileStore, "FSMGR_DEFAULT_FS");
				}
				return (CFileStore)moCache.Item("FSMGR_DEFAULT_FS");
			}
		}

		public CDirectories Directories
		{
			get
			{
				CDirectories cDirectories = new CDirectories();
				((IObjectRepository)cDirectories).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
				CQuery query = moddmsHelper.UnconditionalQuery(moDB, 4);
				((IObjectRepository)cDirectories).Filter = query;
				return cDirectories;
			}
		}

		public CFiles BulkRetriveFiles(IQuery poQuery)
		{
			CFiles cFiles = new CFiles();
			((IObjectRepository)cFiles).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
			((IObjectRepository)cFiles).Filter = poQuery;
			return cFiles;
		}

		public CFileStores BulkRetriveFileStore(IQuery poQuery)
		{
			CFileStores cFileStores = new CFileStores();
			((IObjectRepository)cFileStores).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
			((IObjectRepository)cFileStores).Filter = poQuery;
			return cFileStores;
		}

		public CDirectories BulkRetriveDirectories(IQuery poQuery)
		{
			CDirectories cDirectories = new CDirectories();
			((IObjectRepository)cDirectories).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
			((IObjectRepository)cDirectories).Filter = poQuery;
			return cDirectories;
		}

		public CFileStore RetriveFileStore(int plFileStoreID)
		{
			CFileStore result = null;
			CFileStores cFileStores = new CFileStores();
			((IObjectRepository)cFileStores).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
			CFileStores obj = cFileStores;
			CQuery cQuery = moddmsHelper.QueryByIDEx(moDB, plFileStoreID.ToString(), "tblFileStore", "FileStoreID");
			cQuery.MaxRows = -1;
			((IObjectRepository)obj).Filter = cQuery;
			// An unknown ID yields null rather than an error; RetriveDirectory behaves the same
			// way.
			if (cFileStores.Count > 0)
			{
				result = cFileStores.Item(0);
			}
			return result;
		}

		public CDirectory RetriveDirectory(int plStorageLocationID)
		{
			CDirectory result = null;
			CDirectories cDirectories = new CDirectories();
			((IObjectRepository)cDirectories).Init((IPersistContext)moDB, default(DependencyTypeEnum), 0, true, "");
			CDirectories obj = cDirectories;
			CQuery cQuery = moddmsHelper.QueryByIDEx(moDB, plStorageLocationID.ToString(), "tblDirectory", "DirectoryID");
			cQuery.MaxRows = -1;
			((IObjectRepository)obj).Filter = cQuery;
			if (cDirectories.Count > 0)
			{
				result = cDirectories.Item(0);
			}
			return result;
		}

		public CFile MoveFile(CFile poFile, IEntity poFilestore)
		{
			CFileStore cFileStore = null;
			// The source store comes from the file's own store reference. The target may be a
			// proxy or the store itself, but it must carry entity type code 22.
			CFileStore cFileStore2 = (CFileStore)poFile.FileStore.GetEntity(moDB);
			if (poFilestore.EntityTypeCode != 22)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poFilestore is CEntityProxy)
			{
				cFileStore = (CFileStore)((CEntityProxy)poFilestore).GetEntity(moDB);
			}
			else
			{
				cFileStore = (CFileStore)poFilestore;
			}
			cFileStore2.Mount();
			try
			{
				CImage cImage = cFileStore2.GetFile(poFile);
				// The image's decryption certificate is set again as its encryption certificate, so
				// the copy written to the target is encrypted with the same certificate.
				if (cImage.DecryptionCertificate != null)
				{
					cImage.SetEncryptionCertificate(moDB, cImage.DecryptionCertificate);
				}
				cFileStore.Mount();
				try
				{
					// The file is written to the target before it is deleted from the source, so if
					// PutFile throws, the source copy is left in place; the returned CFile is the one from
					// the target.
					CFile result = cFileStore.PutFile(cImage, "");
					cFileStore2.DeleteFile(poFile);
					return result;
				}
				finally
				{
					cFileStore.Unmount();
				}
			}
			finally
			{
				cFileStore2.Unmount();
			}
		}

		public bool DeleteFileStore(IEntity poFilestore, string psReason)
		{
			bool result = false;
			IPersistData persistData = null;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			// The permission check runs before the type check, so a denied caller is audited with
			// the entity's ID even when the entity is not a file store.
			if (cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageFileStore) == BooleanEnum.dbFalse)
			{
				modAuditTrail.AuditEvent(moDB, 5028.ToString(), EventGroupEnum.egDelete, 22, poFilestore.EntityID, EventResultEnum.erPermissionDenied);
				modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_DELETE_FILESTORE, "CFileStoreManager:DeleteFileStore");
				return result;
			}
			if (poFilestore.EntityTypeCode != 22)
			{
				throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if (poFilestore is CEntityProxy)
			{
				persistData = (IPersistData)((CEntityProxy)poFilestore).GetEntity(moDB);
			}
			else
			{
				persistData = (IPersistData)poFilestore;
			}
			// The ID is read before Delete so the success audit entry can record it.
			string iD = persistData.ID;
			persistData.Delete();
			modAuditTrail.AuditEvent(moDB, 5028.ToString(), EventGroupEnum.egDelete, 22, Convert.ToInt32(iD), EventResultEnum.erSuccess, psReason);
			result = true;
			// The cached default is dropped because the deleted store may have been the default.
			moCache.Remove("FSMGR_DEFAULT_FS");
			return result;
		}

		public int SaveFileStore(CFileStore poFilestore)
		{
			int result = 0;
			CAuthorizationManager cAuthorizationManager = new CAuthorizationManager();
			IPersistData persistData = poFilestore;
			// A denied create raises 4104 with no audit entry, while a denied update is audited
			// and then raises 4105; both return 0.
			if (cAuthorizationManager.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pManageFileStore) == BooleanEnum.dbFalse)
			{
				if (persistData.Status == ObjectStatus.osCreated)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_ADD_FILESTORE, "CFileStoreManager:SaveFileStore");
				}
				else
				{
					modAuditTrail.AuditEvent(moDB, 5027.ToString(), EventGroupEnum.egModify, 22, poFilestore.OID, EventResultEnum.erPermissionDenied);
					modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_MODIFY_FILESTORE, "CFileStoreManager:SaveFileStore");
				}
				return result;
			}
			if (persistData.Status == ObjectStatus.osCreated)
			{
				// A new store is given moDB as its persist context before Insert; an existing
				// store keeps the context it was loaded with.
				persistData.PersistContext = (IPersistContext)moDB;
				persistData.Insert(true);
				modAuditTrail.AuditEvent(moDB, 5026.ToString(), EventGroupEnum.egAdd, 22, poFilestore.OID, EventResultEnum.erSuccess);
			}
			else
			{
				persistData.Update(true);
				modAuditTrail.AuditEvent(moDB, 5027.ToString(), EventGroupEnum.egModify, 22, poFilestore.OID, EventResultEnum.erSuccess);
			}
			// The persisted ID, converted to an int, is returned after either an insert or an
			// update; the cache is then cleared so a changed default is picked up.
			result = Convert.ToInt32(persistData.ID);
			moCache.Remove("FSMGR_DEFAULT_FS");
			return result;
		}
	}
}
