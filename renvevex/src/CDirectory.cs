/*
 * Represents one folder row of tblDirectory and persists it through the shared persist context
 * using pass-through SQL. Load fills the fields from a data row and builds proxies for the parent,
 * root and file store. Insert, Update and Delete write back, gated by the status and edit flags
 * that the property setters maintain. Subfolders and files are fetched on demand by handing a
 * query on this folder's ID to a file store manager, while GetFileCount runs a COUNT query
 * instead. The persist context must be set through IPersistData before any database call.
 */
using System;
using System.Data;
using dmsHelper;

namespace renvevex
{
	public class CDirectory : IEntity, IPersistData
	{
		private IPersistContext moPersistCtx;
		private bool mbCacheInfo;
		/// <summary>
		/// Stays osNew until Insert or Load sets osPersisted; Delete sets osDeleted. DirectoryType
		/// can be changed only while the folder is new.
		/// </summary>
		private ObjectStatus meObjectStatus;
		/// <summary>
		/// The efIsDirty bit gates Update; ResetDirty clears all bits after each write or load.
		/// </summary>
		private StorageObjEditFlags meEditFlag;
		private StorageObjValidateFlags meValidateFlag;
		private int miOID;
		/// <summary>
		/// Filled on the first read of SubDirectories and kept from then on.
		/// </summary>
		private CDirectories moSubDirectories;
		private int mlDepth;
		private string msObjectSpaceID = string.Empty;
		private string msDirectoryName = string.Empty;
		private string msRelativePath = string.Empty;
		private DateTime mdtCreatedDate = DateTime.FromOADate(0);
		/// <summary>
		/// One bit set for the read-only, active, root and uploaded states. Load maps table columns
		/// onto these bits, and Insert and Update write them back.
		/// </summary>
		private StorageAttributesEnum meDirectoryAttributes;
		private DirectoryTypeEnum meDirectoryType;
		/// <summary>
		/// Taken from FileStorePath on load; used as the prefix of AbsolutePath.
		/// </summary>
		private string msRootFolderPath = string.Empty;
		private string msAdaptorType = string.Empty;
		private CEntityProxy moParentDirectory;
		private CEntityProxy moRootDirectory;
		private CEntityProxy moFileStore;

		public DirectoryTypeEnum DirectoryType
		{
			get
			{
				return meDirectoryType;
			}
			set
			{
				if (meObjectStatus == ObjectStatus.osNew)
				{
					meDirectoryType = value;
					meEditFlag |= StorageObjEditFlags.efIsDirty;
				}
			}
		}

		public int Depth
		{
			get
			{
				return mlDepth;
			}
		}

		public int OID
		{
			get
			{
				return miOID;
			}
		}

		public string DirectoryName
		{
			get
			{
				return msDirectoryName;
			}
			set
			{
				bool hasInvalidCharacter = true;
				// A name containing any of / " . * : < > | raises an error and leaves the current
				// name unchanged. A null name throws from Regex.IsMatch.
				if (!System.Text.RegularExpressions.Regex.IsMatch(value, ".*[\\/\".*:.<>|].*"))
					hasInvalidCharacter = false;
				if (hasInvalidCharacter)
				{
					modErrorHandling.RaiseError(modErrorNumbers.DIRECTORY_ERR_INVALID_CHARACTER_IN_NAME, "CDirectory:DirectoryName ");
					return;
				}
				// Stored trimmed. Marks the folder dirty and renamed, and sets the storage-exists
				// validation flag.
				msDirectoryName = value.Trim();
				meEditFlag = meEditFlag | StorageObjEditFlags.efIsDirty | StorageObjEditFlags.efNameChanged;
				meValidateFlag |= StorageObjValidateFlags.vfStorageExist;
			}
		}

		public string RelativePath
		{
			get
			{
				return msRelativePath;
			}
		}

		public string AbsolutePath
		{
			get
			{
				// Plain concatenation with no separator added: root "D:\Store" and relative "\A"
				// give "D:\Store\A". Both parts stay empty until Load.
				return msRootFolderPath + msRelativePath;
			}
		}

		public string VirtualPath
		{
			get
			{
				// Uses the file store proxy's EntityIDName; only Load sets that proxy.
				return FileStore.EntityIDName + msRelativePath;
			}
		}

		public DateTime CreatedDate
		{
			get
			{
				return mdtCreatedDate;
			}
		}

		public CEntityProxy ParentDirectory
		{
			get
			{
				return moParentDirectory;
			}
		}

		public CEntityProxy RootDirectory
		{
			get
			{
				return moRootDirectory;
			}
		}

		public CEntityProxy FileStore
		{
			get
			{
				return moFileStore;
			}
		}

		public bool IsReadonly
		{
			get
			{
				return (meDirectoryAttributes & StorageAttributesEnum.saReadOnly) != StorageAttributesEnum.saNone;
			}
		}

		public bool IsUploaded
		{
			get
			{
				return (meDirectoryAttributes & StorageAttributesEnum.saHasBeenUploaded) != StorageAttributesEnum.saNone;
			}
			set
			{
				// Acts only when the value differs, so assigning the current value leaves the
				// dirty flag untouched. Because the guard ensures the bit is set, the XOR clears
				// it.
				if (IsUploaded != value)
				{
					if (value)
						meDirectoryAttributes |= StorageAttributesEnum.saHasBeenUploaded;
					else if ((meDirectoryAttributes & StorageAttributesEnum.saHasBeenUploaded) != StorageAttributesEnum.saNone)
						meDirectoryAttributes ^= StorageAttributesEnum.saHasBeenUploaded;
					meEditFlag |= StorageObjEditFlags.efIsDirty;
				}
			}
		}

		public bool IsActiveDirectory
		{
			get
			{
				return (meDirectoryAttributes & StorageAttributesEnum.saActiveDirectory) != StorageAttributesEnum.saNone;
			}
			set
			{
				// Same pattern as IsUploaded. Load also calls this setter, which is why Load
				// resets the dirty flags at its end.
				if (IsActiveDirectory != value)
				{
					if (value)
						meDirectoryAttributes |= StorageAttributesEnum.saActiveDirectory;
					else if ((meDirectoryAttributes & StorageAttributesEnum.saActiveDirectory) != StorageAttributesEnum.saNone)
						meDirectoryAttributes ^= StorageAttributesEnum.saActiveDirectory;
					meEditFlag |= StorageObjEditFlags.efIsDirty;
				}
			}
		}

		public CDirectories SubDirectories
		{
			get
			{
				// Queried once, with this folder's OID as ParentDirectoryID, then cached; later
				// database changes are not seen by this instance.
				if (moSubDirectories == null)
				{
					CFileStoreManager fileStoreManager = new CFileStoreManager();

					fileStoreManager.DB = (CDB)moPersistCtx;

					CQuery loQuery = new CQuery();
					loQuery.EntityName = "tblDirectory";
					loQuery.ColumnSet = ColumnSetEnum.csAll;
					loQuery.MaxRows = -1;
					loQuery.Criteria = new ConditionExpression();
					loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDirectoryID",
						ConditionOperatorEnum.dcoEqualto, miOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant,
						DBFieldTypeEnum.ftInteger));

					moSubDirectories = fileStoreManager.BulkRetriveDirectories(loQuery);
				};
				return moSubDirectories;
			}
		}

		public CFiles Files
		{
			get
			{
				// Not cached: each read builds a fresh query on tblDocVersions filtered by
				// DirectoryID.
				CFileStoreManager fileStoreManager = new CFileStoreManager();

				fileStoreManager.DB = (CDB)moPersistCtx;

				CQuery loQuery = new CQuery();
				loQuery.EntityName = "tblDocVersions";
				loQuery.ColumnSet = ColumnSetEnum.csAll;
				loQuery.MaxRows = -1;
				loQuery.Criteria = new ConditionExpression();
				loQuery.Criteria.Conditions.Add(moddmsHelper.AddCondition("DirectoryID",
					ConditionOperatorEnum.dcoEqualto, miOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant,
					DBFieldTypeEnum.ftInteger));

				return fileStoreManager.BulkRetriveFiles(loQuery);
			}
		}

		public bool IsRootFolder
		{
			get
			{
				return (meDirectoryAttributes & StorageAttributesEnum.saRootFolder) != 0;
			}
		}

		[Flags]
		private enum StorageAttributesEnum
		{
			saNone = 0,
			saReadOnly = 1,
			saActiveDirectory = 2,
			saRootFolder = 8,
			saHasBeenUploaded = 16
		}

		[Flags]
		private enum StorageObjEditFlags
		{
			efNoChange = 0,
			efIsDirty = 1,
			efNameChanged = 2,
			efStorageLimitMaskChange = 4
		}

		[Flags]
		private enum StorageObjValidateFlags
		{
			vfNotSet = 0,
			vfStorageExist = 1
		}

		public CDirectory()
		{
			InitializeVariables();
		}

		private void InitializeVariables()
		{
			mdtCreatedDate = DateTime.FromOADate(0);
			mlDepth = 0;
			miOID = 0;
			msDirectoryName = string.Empty;
			msRelativePath = string.Empty;
			meDirectoryAttributes = StorageAttributesEnum.saNone;
			meObjectStatus = ObjectStatus.osNew;
			msRootFolderPath = string.Empty;
			msAdaptorType = "HARD DISK";
			meEditFlag = StorageObjEditFlags.efNoChange;
			meValidateFlag = StorageObjValidateFlags.vfNotSet;
			meDirectoryType = DirectoryTypeEnum.dtNormal;
			moSubDirectories = null;
			moParentDirectory = null;
			moRootDirectory = null;
			moFileStore = null;
		}

		public int GetFileCount()
		{
			// Returns -1 when no persist context is set; otherwise it returns ExecuteScalar's
			// result, passing "0" as the default.
			if (moPersistCtx == null)
				return -1;
			CPassThroughQuery passThroughQuery = new CPassThroughQuery
			{
				SQL = (" SELECT COUNT(*) FROM tblDocVersions WHERE DirectoryID = " + miOID.ToString())
			};
			string sDefault = "0";
			return Convert.ToInt32(moPersistCtx.ExecuteScalar((IQuery)passThroughQuery, sDefault));
		}

		int IEntity.EntityID
		{
			get
			{
				return miOID;
			}
		}

		string IEntity.EntityIDName
		{
			get
			{
				return msDirectoryName;
			}
		}

		int IEntity.EntityTypeCode
		{
			get
			{
				// Load gives its proxies this same code.
				return 4;
			}
		}

		string IEntity.EntityTypeName
		{
			get
			{
				return string.Empty;
			}
		}

		int IEntity.MajorVersion
		{
			get
			{
				return 0;
			}
		}

		int IEntity.MinorVersion
		{
			get
			{
				return 0;
			}
		}

		string IPersistData.ID
		{
			get
			{
				return miOID.ToString();
			}
		}

		int IPersistData.IsDirty
		{
			get
			{
				// Returns -1 when dirty and 0 otherwise.
				return (meEditFlag & StorageObjEditFlags.efIsDirty) == StorageObjEditFlags.efIsDirty ? -1 : 0;
			}
		}

		IPersistContext IPersistData.PersistContext
		{
			get
			{
				return moPersistCtx;
			}
			set
			{
				moPersistCtx = value;
			}
		}

		ObjectStatus IPersistData.Status
		{
			get
			{
				return meObjectStatus;
			}
		}

		void IPersistData.Delete()
		{
			CPassThroughQuery passThroughQuery = new CPassThroughQuery();
			moPersistCtx.BeginTrans();
			// This query returns 1 only if the folder row exists and at least one tblDocVersions
			// row points at it; such a folder is refused with an error.
			passThroughQuery.SQL = " SELECT 1 FROM tblDirectory WHERE DirectoryID = " + miOID.ToString() +
			                       " AND EXISTS (SELECT 1 FROM tblDocVersions WHERE DirectoryID = " + miOID.ToString() +
			                       ")";

			if (Convert.ToInt32(moPersistCtx.ExecuteScalar(passThroughQuery, "0")) > 0)
			{
				moPersistCtx.EndTrans(TransactionEnum.stCommit);
				modErrorHandling.RaiseError(modErrorNumbers.DIRECTORY_ERR_DELETING_DIRECTORY_CONTAINING_DOCUMENTS, "CDirectory:IPersistData_Delete ");
				return;
			};

			// Next, any subfolder refuses the delete; this read loads SubDirectories and caches
			// it.
			if (SubDirectories.Count > 0)
			{
				moPersistCtx.EndTrans(TransactionEnum.stCommit);
				modErrorHandling.RaiseError(modErrorNumbers.STORAGE_DELETE_ERR_CONTAINS_SUBFOLDERS, "CDirectory:IPersistData_Delete ");
				return;
			};

			// Reached only for a folder with no files and no subfolders; the commit and the
			// osDeleted status follow.
			passThroughQuery.SQL = " DELETE FROM tblDirectory WHERE DirectoryID = " + miOID;
			try
			{
				moPersistCtx.ExecuteNonQuery(passThroughQuery);
			}
			finally
			{
				moPersistCtx.EndTrans(TransactionEnum.stCommit);
			}
			meObjectStatus = ObjectStatus.osDeleted;
		}

		void IPersistData.Insert(bool pbValidate)
		{
			// Validate runs whatever pbValidate says; an empty name raises an error and aborts the
			// insert.
			if (!((IPersistData) this).Validate())
				return;
			DateTime dateTime = modDateTime.UTCNow();
			CPassThroughQuery passThroughQuery = new CPassThroughQuery();
			CAutoValueGenerator autoValueGenerator = new CAutoValueGenerator();
			// The generated ID is written as DirectoryID, and becomes the OID only after the
			// insert has run.
			string nextId = autoValueGenerator.GetNextID(moPersistCtx, 4);
			passThroughQuery.SQL =
				" INSERT INTO tblDirectory (DirectoryID,DirectoryPath,ParentDirectoryID,RootDirectoryID,Depth,  DirectoryName,IsReadOnly,  IsActiveDirectory,  FileStoreID,CreatedDate,IsUploaded,DirectoryTypeMask) VALUES (";
			passThroughQuery.SQL = passThroughQuery.SQL + nextId;
			// A root folder is stored with an empty path, NULL parent and root IDs, and depth 0.
			if (IsRootFolder)
				passThroughQuery.SQL = passThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW("", false, 255) +
				                       ",NULL,NULL,0";
			else
			{
				// A non-root folder loads its parent through the proxy to take its OID and depth;
				// depth is the parent's plus one, so a parent at depth 2 gives 3. This branch
				// needs the ParentDirectory and RootDirectory proxies to be set.
				CDirectory parentDirectory = (CDirectory) ParentDirectory.GetEntity((IDB)moPersistCtx);
				passThroughQuery.SQL = passThroughQuery.SQL + "," + moPersistCtx.Adaptor().DBStringW(msRelativePath, false, 255) + "," + 
				                       parentDirectory.OID + ", " + RootDirectory.EntityID + ", " + (parentDirectory.Depth + 1);
				parentDirectory = null;
			}
			// The IsActiveDirectory column is always written as 0 here; DirectoryTypeMask takes
			// the enum's integer value.
			passThroughQuery.SQL = passThroughQuery.SQL + "," +
			                       moPersistCtx.Adaptor().DBStringW(msDirectoryName, false, 255) + "," +
			                       moPersistCtx.Adaptor().DBBool(IsReadonly) + ",0," +
			                       FileStore.EntityID + "," +
			                       moPersistCtx.Adaptor().DBDateTime(dateTime) + "," +
			                       moPersistCtx.Adaptor().DBBool(IsUploaded) + "," +
			                       (int) meDirectoryType + ")";

			moPersistCtx.ExecuteNonQuery(passThroughQuery);
			
			// In-memory state changes only after the row is written, so an insert that throws
			// leaves the object new.
			mdtCreatedDate = dateTime;
			miOID = Convert.ToInt32(nextId);
			meObjectStatus = ObjectStatus.osPersisted;
			((IPersistData)this).ResetDirty();
		}

		void IPersistData.Load(IArguments poArgument)
		{
			// Clears everything first, so attribute bits start at saNone and any proxy not set
			// below stays null.
			InitializeVariables();
			CLoadFromDataset loLoadArgument = (CLoadFromDataset) poArgument;
			DataRow loRow = loLoadArgument.Fields;

			miOID = Convert.ToInt32(loRow["DirectoryID"]);
			msRelativePath = loRow["DirectoryPath"] != null ? loRow["DirectoryPath"].ToString() : "";
			msDirectoryName = Convert.ToString(loRow["DirectoryName"]);

			msRootFolderPath = loRow["FileStorePath"] != null ? loRow["FileStorePath"].ToString() : "";
			msAdaptorType = Convert.ToString(loRow["AdaptorType"]);

			if (Convert.ToBoolean(loRow["IsReadonly"]))
				meDirectoryAttributes |= StorageAttributesEnum.saReadOnly;
			else
			if ((meDirectoryAttributes & StorageAttributesEnum.saReadOnly) != StorageAttributesEnum.saNone)
				meDirectoryAttributes ^= StorageAttributesEnum.saReadOnly;

			
			// Goes through the setter, which marks the folder dirty; the ResetDirty call further
			// down clears that.
			IsActiveDirectory = Convert.ToBoolean(loRow["IsActiveDirectory"]);

			// A null or 0 ParentDirectoryID marks a root folder. The same test decides below
			// whether a parent proxy is created.
			if ((loRow["ParentDirectoryID"] == DBNull.Value) || (Convert.ToDouble(loRow["ParentDirectoryID"]) == 0))
				meDirectoryAttributes |= StorageAttributesEnum.saRootFolder;
			else
			if ((meDirectoryAttributes & StorageAttributesEnum.saRootFolder) != StorageAttributesEnum.saNone)
				meDirectoryAttributes ^= StorageAttributesEnum.saRootFolder;

			if ((loRow["ParentDirectoryID"] != DBNull.Value) && (Convert.ToDouble(loRow["ParentDirectoryID"]) != 0))
			{
				moParentDirectory = new CEntityProxy();
				moParentDirectory.EntityID = Convert.ToInt32(loRow["ParentDirectoryID"]);
				moParentDirectory.EntityTypeCode = 4;
			}
			else moParentDirectory = null;

			// Unlike the parent, a RootDirectoryID of 0 still produces a proxy; only a null ID
			// leaves it unset.
			if ((loRow["RootDirectoryID"] != DBNull.Value))
			{
				moRootDirectory = new CEntityProxy();
				moRootDirectory.EntityID = Convert.ToInt32(loRow["RootDirectoryID"]);
				moRootDirectory.EntityTypeCode = 4;
			}
			else
				moRootDirectory = null;

			moFileStore = new CEntityProxy();
			moFileStore.EntityID = Convert.ToInt32(loRow["FileStoreID"]);
			moFileStore.EntityTypeCode = 4;

			// A missing CreatedDate falls back to the current UTC time.
			if (loRow["CreatedDate"] == DBNull.Value)
				mdtCreatedDate = modDateTime.UTCNow();
			else
				mdtCreatedDate = Convert.ToDateTime(loRow["CreatedDate"]);

			mlDepth = Convert.ToInt32(loRow["Depth"]);
			((IPersistData)this).ResetDirty();
			mbCacheInfo = loLoadArgument.Cache;
			msObjectSpaceID = loLoadArgument.ObjectSpaceID;
			meObjectStatus = ObjectStatus.osPersisted;
		}

		void IPersistData.ResetDirty()
		{
			meEditFlag = StorageObjEditFlags.efNoChange;
			meValidateFlag = StorageObjValidateFlags.vfNotSet;
		}

		void IPersistData.Update(bool pbValidate)
		{
			// A folder that is not dirty issues no SQL at all.
			if ((meEditFlag & StorageObjEditFlags.efIsDirty) != StorageObjEditFlags.efIsDirty)
				return;
			if (pbValidate && !((IPersistData) this).Validate())
				return;
			CPassThroughQuery passThroughQuery = new CPassThroughQuery();
			// When this folder is active, the flag is first cleared on every row of tblDirectory.
			// The write below then sets it on this row only, so this folder is the only active
			// one.
			if (IsActiveDirectory)
			{
				passThroughQuery.SQL = " UPDATE tblDirectory SET IsActiveDirectory = " +
				                       moPersistCtx.Adaptor().DBBool(false);
				moPersistCtx.ExecuteNonQuery((IQuery) passThroughQuery);
			}
			// Only name, read-only, active and uploaded are written; path, parent, depth and type
			// are left as stored.
			passThroughQuery.SQL = " UPDATE tblDirectory SET  DirectoryName = " +
			                       moPersistCtx.Adaptor().DBStringW(msDirectoryName, false, 255) + ", ";
			passThroughQuery.SQL = passThroughQuery.SQL + " IsReadOnly = " + moPersistCtx.Adaptor().DBBool(IsReadonly) +
			                       ",";
			passThroughQuery.SQL = passThroughQuery.SQL + " IsActiveDirectory = " +
			                       moPersistCtx.Adaptor().DBBool(IsActiveDirectory) + ",";
			passThroughQuery.SQL = passThroughQuery.SQL + " IsUploaded = " + moPersistCtx.Adaptor().DBBool(IsUploaded);
			passThroughQuery.SQL = passThroughQuery.SQL + " WHERE DirectoryID = " + miOID.ToString();

			moPersistCtx.ExecuteNonQuery((IQuery)passThroughQuery);
			((IPersistData)this).ResetDirty();
		}

		bool IPersistData.Validate()
		{
			CPassThroughQuery passThroughQuery = new CPassThroughQuery();
			// The only rule checked is that the name is not empty.
			if (string.IsNullOrEmpty(msDirectoryName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.DIRECTORY_NAME_NOTSET, "CDirectory:IPersistData_Validate ");
				return false;
			}
			return true;
		}
	}
}
