/*
 * Represents one document file store: it holds the store's settings and attribute bits, tracks
 * which settings were edited, and writes them to tblFileStore and tblDirectory through the shared
 * persistence context. Files move through an IFileStoreAdaptor chosen by the storage location's
 * protocol; Mount must set that adaptor before PutFile, GetFile, DeleteFile, RenameFile,
 * FileExists or a new subfolder can run. PutFile picks a directory, rolling to a new subfolder
 * when the active one is full or old, and finds a free file name. Load, Insert and Update keep a
 * committed and a pending storage location, and their order decides what is compared, validated
 * and remounted.
 */
using System;
using dmsHelper;
using System.IO;
using System.Data;
using System.Collections.Generic;


namespace renvevex
{
    /// <summary>
    /// Also implements IEntity, so the store reports itself as a file store entity, version 1.0,
    /// keyed by its OID and named by FileStoreName.
    /// </summary>
    public class CFileStore: IPersistData, IEntity
    {
        #region -- Private Variables --
        /// <summary>
        /// Bits that record what was edited since the last ResetDirty. IsDirty looks only at
        /// efIsDirty; the other bits choose which checks Validate runs and which extra steps Update
        /// runs.
        /// </summary>
        [Flags]
        enum FileStoreObjEditFlags {
            efNoChange = 0x0,
            efIsDirty = 0x1,
            efNameChanged = 0x2,
            efAutoCreateDirectoryTypeMaskChange = 0x4,
            efRootDirChanged = 0x8,
            efSetAsDefault = 0x10,
            efStorageLocation = 0x20
        }

        /// <summary>
        /// Validate clears this back to vfNotSet through ResetDirty; vfFileStoreExist is not set
        /// anywhere in this class.
        /// </summary>
        [Flags]
        enum FileStoreObjValidateFlags {
            vfNotSet = 0x0,
            vfFileStoreExist = 0x1
        }

        #region Binary values

        /// <summary>
        /// Adaptor calls return ints, and results are compared with these values instead of bools.
        /// </summary>
        const int BOOL_TRUE = 1;
        const int BOOL_FALSE = 0;
        /// <summary>
        /// A PutFile status of -1 still counts as success, but the file is then not marked as
        /// uploaded. The ActiveDirectory query also uses this value as its IsActiveDirectory
        /// constant.
        /// </summary>
        const int TOBEUPLOADED = -1;
        #endregion

        // references
        IPersistContext moPersistCtx;

        //members
        bool mbCacheInfo;
        /// <summary>
        /// stNone means the store was never loaded or inserted. Load, Insert and Update set stOld,
        /// and Delete sets stNew. Mount, ActiveDirectory and RootDirectory refuse or skip work
        /// while the status is stNone.
        /// </summary>
        ObjectStatus meObjectStatus = ObjectStatus.stNone;
        /// <summary>
        /// Accumulates FileStoreObjEditFlags bits from the property setters; only ResetDirty clears
        /// it.
        /// </summary>
        FileStoreObjEditFlags meEditFlag = FileStoreObjEditFlags.efNoChange;
        FileStoreObjValidateFlags meValidateFlag = FileStoreObjValidateFlags.vfNotSet;
        /// <summary>
        /// Database key of the store. It stays 0 until Load reads FileStoreID or Insert commits a
        /// new row.
        /// </summary>
        private int mlOID;
        /// <summary>
        /// Cached directories that are loaded lazily. InitializeVariables sets all three back to
        /// null, so the next access queries tblDirectory again.
        /// </summary>
        CDirectory moActiveDirectory;
        CDirectory moRootDirectory;
        /// <summary>
        /// Auto-create threshold. SetActiveDirectory reads it as a file count when the auto-create
        /// mask is stNotSet and as minutes of directory age otherwise; 0 disables auto-creation in
        /// the ActiveDirectory getter.
        /// </summary>
        int mlStorageLimit;
        CDirectories moDirectories;
        FileStoreTypeEnum meFileStoreType;
        /// <summary>
        /// Copied from the load argument; not read anywhere else in this class.
        /// </summary>
        string msObjectSpaceID = string.Empty;
        /// <summary>
        /// Mirrors the adaptor's IsReady after Mount or Unmount; IsReadonly asks the adaptor only
        /// while this is true.
        /// </summary>
        bool mbIsReady;
        /// <summary>
        /// Whether the store path is kept relative to the root file store or config folder; Insert
        /// and Update clear it when the location cannot be associated.
        /// </summary>
        bool mbIsAssociated;

        // properties
        string msFileStoreName = string.Empty;
        AutoCreateDirectoryTypeMaskEnum meAutoCreateStorageTypeMask = AutoCreateDirectoryTypeMaskEnum.stNotSet;
        string msFileStoreGUID = string.Empty;
        /// <summary>
        /// Creation time from the tblFileStore row; the OLE automation date 0 stands in until Load
        /// runs.
        /// </summary>
        DateTime mtCreatedDate = DateTime.FromOADate(0d);
        /// <summary>
        /// Snapshot of the last saved path, device type and label. IsDirty compares the pending
        /// location against them to notice edits made directly on the location object.
        /// </summary>
        string msPath = string.Empty;
        string msDeviceType = string.Empty;
        string msDeviceLabel = string.Empty;
        /// <summary>
        /// Committed location used for file I/O and adaptor choice. moNewStorageLocation holds the
        /// pending one; after Load and Update both refer to the same object.
        /// </summary>
        private IStorageLocation moStorageLocation;
        /// <summary>
        /// Protocol number from the loaded row; Load uses it to decide whether the current storage
        /// location object can be reused.
        /// </summary>
        private int mlProtocol ;
        private IStorageLocation moNewStorageLocation;
        /// <summary>
        /// Adaptor that Mount creates and Unmount drops. Insert and Validate use their own
        /// short-lived adaptors, so they do not touch this field.
        /// </summary>
        private IFileStoreAdaptor moFSAdaptor;

        /// <summary>
        /// Attribute bits persisted in separate columns: faReadOnly as IsReadOnly,
        /// faDefaultFileStore as IsActive and faHasBeenUploaded as IsUploaded.
        /// faAutoCreateSubFolders is not written; Load sets it again whenever StorageLimit is above
        /// 0.
        /// </summary>
        [Flags]
        enum FileStoreAttributesEnum {
            faNone = 0x0,
            faReadOnly = 0x1,
            faDefaultFileStore = 0x2,
            faAutoCreateSubFolders = 0x4,
            faUseUNCPath = 0x10,
            faHasBeenUploaded = 0x20
        }

        FileStoreAttributesEnum meFileStoreAttributes = FileStoreAttributesEnum.faNone;
        #endregion

        #region -- private methods --
        /// <summary>
        /// Brings the runtime state back to a blank store. It unmounts before dropping the adaptor,
        /// clears the cached directories and wipes the attribute bits. Callers that need the
        /// attributes afterwards must save them first, as Update does.
        /// </summary>
        void InitializeVariables()
        {
            //If filestore is mounted, then unmount it
            if (moFSAdaptor != null)
            {
                if (mbIsReady)
                {
                    this.Unmount();
                }
                moFSAdaptor = null;
            }
            mbIsReady = false;
            moActiveDirectory = null;
            moRootDirectory = null;
            moDirectories = null;
            meFileStoreAttributes = FileStoreAttributesEnum.faNone;
        }
        #endregion

        #region --Public Properties--
        public int OID 
        {
            get { return mlOID; }
        }
        /// <summary>
        /// Setting a location stages it as pending and marks the root directory as changed, so the
        /// next Validate mounts and checks it and the next Update saves it and remounts. For a
        /// store that was never persisted, the value also becomes the committed location at once,
        /// because Insert reads moStorageLocation. A null value is ignored.
        /// </summary>
        public IStorageLocation StorageLocation
        {
            set
            {
                if (value == null)
                    return;
                if (meObjectStatus == ObjectStatus.stNone)
                    moStorageLocation = value;
                moNewStorageLocation = value;

                this.meEditFlag |= FileStoreObjEditFlags.efIsDirty | FileStoreObjEditFlags.efStorageLocation | FileStoreObjEditFlags.efRootDirChanged;
            }
            // Returns the pending location, which may differ from the one used for I/O until
            // Update commits it.
            get { return moNewStorageLocation; }
        }
        public string FileStoreName 
        {
            set
            {
                // Trims surrounding spaces, so a name of only spaces becomes empty and fails the
                // name check in Validate; a null value throws here.
                msFileStoreName = value.Trim();
                this.meEditFlag |= FileStoreObjEditFlags.efIsDirty | FileStoreObjEditFlags.efNameChanged;
            }
            get { return msFileStoreName; }
        }
        public AutoCreateDirectoryTypeMaskEnum AutoCreateDirectoryTypeMask 
        {
            set
            {
                meAutoCreateStorageTypeMask = value;
                this.meEditFlag |= FileStoreObjEditFlags.efIsDirty | FileStoreObjEditFlags.efAutoCreateDirectoryTypeMaskChange;
            }
            get { return meAutoCreateStorageTypeMask; }
        }
        /// <summary>
        /// The same number means files per folder or minutes of folder age, depending on
        /// AutoCreateDirectoryTypeMask; see SetActiveDirectory.
        /// </summary>
        public int AutoCreateDirectoryThreshold 
        {
            set
            {
                mlStorageLimit = value;
                this.meEditFlag |= (FileStoreObjEditFlags.efIsDirty | FileStoreObjEditFlags.efAutoCreateDirectoryTypeMaskChange); 
            }
            get { return mlStorageLimit; }
        }
        public string GUID { get { return msFileStoreGUID; } }
        /// <summary>
        /// Lazily finds the directory new files go into, and only for a persisted store. It first
        /// asks tblDirectory for this store's row flagged active. If none is found and a threshold
        /// is set, it creates a new subfolder, which needs a mounted adaptor. As a last resort it
        /// uses the root directory.
        /// </summary>
        public CDirectory ActiveDirectory 
        {
            get
            {
                if (moActiveDirectory == null)
                    if (meObjectStatus != ObjectStatus.stNone)
                    {
                        CFileStoreManager FSMgr = new CFileStoreManager();
                        FSMgr.DB = (CDB)moPersistCtx;
                        CQuery Qry = new CQuery();
                        Qry.MaxRows = -1;
                        Qry.EntityName = "tblDirectory";
                        Qry.Criteria = new ConditionExpression();

                        Qry.Criteria.Conditions.Add(moddmsHelper.AddCondition("FileStoreID", ConditionOperatorEnum.dcoEqualto, mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                        Qry.Criteria.Conditions.Add(moddmsHelper.AddCondition("IsActiveDirectory", ConditionOperatorEnum.dcoEqualto, TOBEUPLOADED.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftYesNo));

                        CDirectories Directories = FSMgr.BulkRetriveDirectories(Qry);
                        // When several rows match, the first one returned is used.
                        if (Directories.Count > 0)
                            moActiveDirectory = Directories.Item(0);

                        //Bug Fix 13038 : If no Active Directory found, create a new one
                        if (moActiveDirectory == null && this.mlStorageLimit != 0)
                            AutoCreateDirectory();

                        //Bug Fix 12960 : If still no active directory possible, use the root
                        if (moActiveDirectory == null)
                            moActiveDirectory = RootDirectory;
                    } 
                return moActiveDirectory;
            } 
        }
        /// <summary>
        /// Loads and caches every directory of the store, including the root, in one query. The
        /// cache is not refreshed when AutoCreateDirectory adds a folder, only after
        /// InitializeVariables.
        /// </summary>
        public CDirectories Directories 
        {
            get
            {
                if (moDirectories == null)
                {
                    //load the entire directory for the filestore
                    CFileStoreManager FSMgr = new CFileStoreManager();
                    FSMgr.DB = (CDB)moPersistCtx;
                    CQuery Qry = new CQuery();
                    Qry.MaxRows = -1;
                    Qry.EntityName = "tblDirectory";
                    Qry.Criteria = new ConditionExpression();
                    Qry.Criteria.Conditions.Add(moddmsHelper.AddCondition("FileStoreID", ConditionOperatorEnum.dcoEqualto, mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                    moDirectories = FSMgr.BulkRetriveDirectories(Qry);
                }
                return moDirectories;
            } 
        }

        /// <summary>
        /// The root directory is the store's directory row with a null ParentDirectoryID, which is
        /// how Insert writes it. Nothing is cached while the store is unsaved, so each access
        /// queries again until a row is found.
        /// </summary>
        public CDirectory RootDirectory 
        {
            get
            {
                if (moRootDirectory == null)
                    if (meObjectStatus != ObjectStatus.stNone)
                    {
                        int nullParentID = 0;
                        //get a directory from the folder provided
                        CFileStoreManager FSMgr = new CFileStoreManager();
                        FSMgr.DB = (CDB)moPersistCtx;
                        CQuery Qry = new CQuery();
                        Qry.MaxRows = -1;
                        Qry.EntityName = "tblDirectory";
                        Qry.Criteria = new ConditionExpression();
                        Qry.Criteria.Conditions.Add(moddmsHelper.AddCondition("FileStoreID", ConditionOperatorEnum.dcoEqualto, mlOID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));
                        Qry.Criteria.Conditions.Add(moddmsHelper.AddCondition("ParentDirectoryID", ConditionOperatorEnum.dcoNull, nullParentID.ToString(), ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftInteger));

                        CDirectories Directories = FSMgr.BulkRetriveDirectories(Qry);
                        if (Directories.Count > 0)
                            moRootDirectory = Directories.Item(0);
                    }
                return moRootDirectory;
            } 
        }

        public bool AutoCreateSubDirectories
        {
            get
            {
                // Reads the attribute bit, which Load sets from StorageLimit being above 0.
                return ((meFileStoreAttributes & FileStoreAttributesEnum.faAutoCreateSubFolders) != 0);
            }
            set
            {
                if (value)
                    meFileStoreAttributes |= FileStoreAttributesEnum.faAutoCreateSubFolders;
                else
                {
                    // XOR toggles the bit, so it is applied only when the bit is set; otherwise it
                    // would switch auto-creation on. Turning the feature off also sets the
                    // threshold to 0, which stops ActiveDirectory from creating folders.
                    if ((meFileStoreAttributes & FileStoreAttributesEnum.faAutoCreateSubFolders) != 0)
                        meFileStoreAttributes = meFileStoreAttributes ^ FileStoreAttributesEnum.faAutoCreateSubFolders;
                    this.AutoCreateDirectoryThreshold = 0;
                }
                meEditFlag |= FileStoreObjEditFlags.efIsDirty;
            }
        }

        /// <summary>
        /// The store counts as read-only when its own flag is set, or, while mounted, when the
        /// adaptor reports read-only. An unmounted store reports only its flag.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                bool isreadonly = false;
                isreadonly = (meFileStoreAttributes & FileStoreAttributesEnum.faReadOnly) != 0;
                //If not readonly, check the adaptor if the adaptor implements readability
                if (!isreadonly)
                    if (mbIsReady)
                        isreadonly = moFSAdaptor.IsReadonly;
                return isreadonly;
            }
            set
            {
                if (value)
                    meFileStoreAttributes |= FileStoreAttributesEnum.faReadOnly;
                else
                {
                    if ((meFileStoreAttributes & FileStoreAttributesEnum.faReadOnly) == FileStoreAttributesEnum.faReadOnly)
                        meFileStoreAttributes = meFileStoreAttributes ^ FileStoreAttributesEnum.faReadOnly;
                }
                meEditFlag |= FileStoreObjEditFlags.efIsDirty;
            }
        }
        /// <summary>
        /// Maps to the IsActive column. Only one store is meant to be the default, so Insert and
        /// Update clear IsActive on the other rows when this is set.
        /// </summary>
        public bool IsDefaultFileStore
        {
            get
            {
                return ((meFileStoreAttributes & FileStoreAttributesEnum.faDefaultFileStore) != 0);
            }
            set
            {
                // Returning early on an unchanged value keeps efSetAsDefault from being set, so
                // Update does not touch the other stores' IsActive.
                if (IsDefaultFileStore == value) return;

                if (value)
                    meFileStoreAttributes |= FileStoreAttributesEnum.faDefaultFileStore;
                else
                {
                    if ((meFileStoreAttributes & FileStoreAttributesEnum.faDefaultFileStore) != 0)
                        meFileStoreAttributes ^= FileStoreAttributesEnum.faDefaultFileStore;
                }
                meEditFlag |= FileStoreObjEditFlags.efIsDirty | FileStoreObjEditFlags.efSetAsDefault;
            }
        }
        /// <summary>
        /// Writes the field directly. Insert and Update still clear it when the pending location
        /// does not support association.
        /// </summary>
        public bool IsAssociated
        {
            get
            {
                return mbIsAssociated;
            }
            set
            {
                mbIsAssociated = value;
                meEditFlag |= FileStoreObjEditFlags.efIsDirty;
            }
        }
        public bool IsUploaded
        {
            get
            {
                return ((meFileStoreAttributes & FileStoreAttributesEnum.faHasBeenUploaded) != 0);
            }
            set
            {
                // Setting the current value is a no-op and leaves the dirty flag alone.
                if (this.IsUploaded == value) return;

                if (value)
                    meFileStoreAttributes |= FileStoreAttributesEnum.faHasBeenUploaded;
                else
                {
                    if ((meFileStoreAttributes & FileStoreAttributesEnum.faHasBeenUploaded) != 0)
                        meFileStoreAttributes ^= FileStoreAttributesEnum.faHasBeenUploaded;
                }
                meEditFlag |= FileStoreObjEditFlags.efIsDirty;
            }
        }
        public bool IsReady 
        {
            get { return mbIsReady; }
        }
        #endregion

        #region IEntity Members
        int IEntity.EntityID
        {
            get { return mlOID; }
        }
        string IEntity.EntityIDName
        {
            get { return msFileStoreName; }
        }
        int IEntity.EntityTypeCode
        {
            get { return (int)daEntityNames.etFileStore; }
        }
        string IEntity.EntityTypeName
        {
            get { return string.Empty; }
        }

        int IEntity.MajorVersion
        {
            get { return 1; }
        }

        int IEntity.MinorVersion
        {
            get { return 0; }
        }
        #endregion
        #region -- private functions --
        /// <summary>
        /// Each call returns a new adaptor from the factory for the location's protocol; Mount
        /// stores one, while Insert and Validate mount theirs only for a short time.
        /// </summary>
        IFileStoreAdaptor GetFSAdaptor(IStorageLocation poStorage)
        {
            CAdaptorFactory Factory = new CAdaptorFactory();
            return Factory.GetFSAdaptor(poStorage.Protocol);
        }
        /// <summary>
        /// Creates a new subfolder under the store root, records it as the only active directory
        /// and makes it current. It returns false only when the directory row insert affects no
        /// rows. It needs the adaptor set by Mount and an existing root directory.
        /// </summary>
        bool AutoCreateDirectory()
        {
            string foldername = string.Empty;
            CDirectories Directories = null;
            CPassThroughQuery PTQ = new CPassThroughQuery();

            int lExists = 1;
            // The folder name comes from the seconds between now and the root directory's
            // creation, in hex; 4096 seconds gives "Folder1000". While that folder exists the name
            // is recomputed, so it changes only once the clock moves on to a new second.
            while (lExists == 1)
            {
                //append a time based suffix
                foldername = "Folder" + System.Math.Abs((int)(modDateTime.UTCNow() - this.RootDirectory.CreatedDate).TotalSeconds).ToString("X");
                lExists = this.moFSAdaptor.FolderExists(moStorageLocation.PathSeperator + foldername);
            }

            // The status is kept for the IsUploaded column: -1 writes true, any other value writes
            // false.
            int lStatus = this.moFSAdaptor.CreateFolder(moStorageLocation.PathSeperator + foldername);
            //block all other directories from being the active directory
            PTQ.SQL = " UPDATE tblDirectory SET IsActiveDirectory = " + moPersistCtx.Adaptor().DBBool(false) + " WHERE FileStoreID = " + mlOID;
            moPersistCtx.ExecuteNonQuery(PTQ);

            //create entry in directory
            CAutoValueGenerator UIDGen = new CAutoValueGenerator();
            string sDirID = UIDGen.GetNextID(moPersistCtx, (int)daEntityNames.etDirectory);
            // The new row is a child of the root: ParentDirectoryID and RootDirectoryID are the
            // root's OID, Depth is one more than the root's, its path is the separator plus the
            // folder name, and it takes on the store's read-only state.
            PTQ.SQL = " INSERT INTO tblDirectory (" +
                                " DirectoryID," +
                                "DirectoryPath,  " +
                                "DirectoryName," +
                                "IsReadOnly, " +
                            "ParentDirectoryID, " +
                                " IsActiveDirectory,  " +
                                "RootDirectoryID," +
                                "FileStoreID," +
                                "Depth," +
                                "CreatedDate," +
                "ModifiedDate," +
                "IsUploaded," +
                                "DirectoryTypeMask" +
                                ") VALUES ( " +
                                sDirID + "," +
                                moPersistCtx.Adaptor().DBStringW(moStorageLocation.PathSeperator + foldername, false, 255) + "," +
                                moPersistCtx.Adaptor().DBStringW(foldername, false, 255) + "," +
                                moPersistCtx.Adaptor().DBBool(this.IsReadonly) + "," +
                                this.RootDirectory.OID.ToString() + ", " +
                                moPersistCtx.Adaptor().DBBool(true) + "," +
                                RootDirectory.OID.ToString() + "," +
                                mlOID.ToString() + "," +
                                (RootDirectory.Depth + 1).ToString() + "," +
                                moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow()) + "," +
                                moPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
            if (lStatus == -1)
                PTQ.SQL += "," + moPersistCtx.Adaptor().DBBool(true);
            else
                PTQ.SQL += "," + moPersistCtx.Adaptor().DBBool(false);
            PTQ.SQL += ",0)";

            // Reloads the inserted row by its new ID so the CDirectory returned comes from the
            // database.
            if (moPersistCtx.ExecuteNonQuery(PTQ) > 0)
            {
                CFileStoreManager FSMgr = new CFileStoreManager();
                FSMgr.DB = (CDB)moPersistCtx;
                CQuery Qry = new CQuery();
                Qry.MaxRows = -1;
                Qry.EntityName = "tblDirectory";
                Qry.Criteria = new ConditionExpression();
                Qry.Criteria.Conditions.Add(moddmsHelper.AddCondition("DirectoryID", ConditionOperatorEnum.dcoEqualto, sDirID, ConditionFieldValueTypeEnum.dcfvtConstant, DBFieldTypeEnum.ftIdentity));
                Directories = FSMgr.BulkRetriveDirectories(Qry);
            }
            else
            {
                // When no row was inserted, the physical folder is removed again so that no folder
                // exists without a directory row.
                moFSAdaptor.DeleteFolder(moStorageLocation.PathSeperator + foldername);
                return false;
            }
            moActiveDirectory = Directories.Item(0);
            return true;
        }

        /// <summary>
        /// Before a file is placed, rolls over to a new subfolder if the active one has reached its
        /// limit. With the mask stNotSet the limit counts files: limit 500 and 500 files already
        /// present trigger a new folder. Otherwise the limit is minutes of age: limit 60 and a
        /// directory created 61 minutes ago also trigger a new folder.
        /// </summary>
        void SetActiveDirectory()
        {
            CDirectory ActiveDirectory = this.ActiveDirectory;
            if (this.AutoCreateSubDirectories)
            {
                if (this.meAutoCreateStorageTypeMask == AutoCreateDirectoryTypeMaskEnum.stNotSet)
                {
                    if (ActiveDirectory.GetFileCount() >= this.mlStorageLimit)
                        AutoCreateDirectory();
                }
                else
                {
                    //better for temp directory auto creation
                    DateTime currTime = modDateTime.UTCNow();
                    if (System.Math.Abs((currTime - ActiveDirectory.CreatedDate).TotalMinutes) >= mlStorageLimit)
                        this.AutoCreateDirectory();
                }
            }
        }

        /// <summary>
        /// Does nothing without a pending location. If that location cannot be associated,
        /// association is turned off. Otherwise, for an associated store, it shortens the path by
        /// replacing the root file store folder with ".\" and the config folder with "..\",
        /// comparing in lower case.
        /// </summary>
        void SetRelativePath()
        {
            if (moNewStorageLocation == null) return;

            //bale out if the file store does not allow association, change it to self-contained
            if (this.moNewStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCanBeAssociated))
            {
                if (mbIsAssociated)
                {
                    //strip a trailing "\" from the file store path
                    string sPath = basFileManagement.StripPathSeperatorFromRight(this.moNewStorageLocation.Path, this.moNewStorageLocation.PathSeperator);
                    string sRootPath = ((CDB)moPersistCtx).RootFileStoreFolder;
                    string sConfigPath = ((CDB)moPersistCtx).Session.ConfigFolder;

                    sPath = sPath.ToLower().Replace(sRootPath.ToLower(), @".\");
                    sPath = sPath.ToLower().Replace(sConfigPath.ToLower(), @"..\");
                    CLoadIDArg Arg = new CLoadIDArg();
                    Arg.ID = sPath;
                    ((ISerializable)this.moNewStorageLocation).Deserialize(Arg);
                }
            }
            else
                mbIsAssociated = false;
        }
        #endregion

        #region -- public functions --

        /// <summary>
        /// Mounting needs a persisted store; for a store with status stNone it raises an error. The
        /// adaptor is created on first use and mounted with the serialized committed location only
        /// if it is not ready yet, and IsReady then mirrors the adaptor.
        /// </summary>
        public bool Mount()
        {
            if (meObjectStatus == ObjectStatus.stNone)
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ENTITY_NOT_REGISTERED, "CFileStore:Mount");

            if (moFSAdaptor == null)
                moFSAdaptor = GetFSAdaptor(moStorageLocation);

            if (!moFSAdaptor.IsReady)
            {
                ISerializable Arg = (ISerializable)moStorageLocation;
                moFSAdaptor.Mount(Arg.Serialize());
                mbIsReady = moFSAdaptor.IsReady;
            }
            return moFSAdaptor.IsReady;
        }

        /// <summary>
        /// Drops the adaptor after unmounting, so the next Mount creates a new one from the current
        /// committed location.
        /// </summary>
        public bool Unmount()
        {
            if (mbIsReady)
            {
                moFSAdaptor.Unmount();
                mbIsReady = moFSAdaptor.IsReady;
                moFSAdaptor = null;
            }
            return false;
        }

        /// <summary>
        /// Creates the folder under the parent through the adaptor and records it in tblDirectory
        /// as AutoCreateDirectory does, but not as the active directory. Returns the new directory
        /// loaded from the database, or null on a read-only store.
        /// </summary>
        public CDirectory CreateDirectory(CDirectory poParentDirectory, string psDirectoryName)
        {
            CDirectory NewDir = null;
            if (this.IsReadonly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.STORAGE_FOLDER_READONLY_ERR, "CFileStore:CreateDirectory");
                return NewDir;
            }

            string sPath = poParentDirectory.RelativePath + moStorageLocation.PathSeperator + psDirectoryName;
            int lStatus = this.moFSAdaptor.CreateFolder(sPath);

            CAutoValueGenerator UIDGen = new CAutoValueGenerator();
            string sDirID = UIDGen.GetNextID(moPersistCtx, (int)daEntityNames.etDirectory);
            DateTime crdt = modDateTime.UTCNow();
            CPassThroughQuery PTQ = new CPassThroughQuery();
            PTQ.SQL = " INSERT INTO tblDirectory (DirectoryID,DirectoryPath,DirectoryName,IsReadOnly,ParentDirectoryID,IsActiveDirectory,RootDirectoryID," +
                "FileStoreID,Depth,CreatedDate,ModifiedDate,IsUploaded,DirectoryTypeMask) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,0)";
            PTQ.Parameters.Add(Convert.ToInt32(sDirID));
            PTQ.Parameters.Add(sPath);
            PTQ.Parameters.Add(psDirectoryName);
            PTQ.Parameters.Add(this.IsReadonly);
            PTQ.Parameters.Add(poParentDirectory.OID);
            PTQ.Parameters.Add(false);
            PTQ.Parameters.Add(this.RootDirectory.OID);
            PTQ.Parameters.Add(mlOID);
            PTQ.Parameters.Add(poParentDirectory.Depth + 1);
            PTQ.Parameters.Add(crdt);
            PTQ.Parameters.Add(crdt);
            PTQ.Parameters.Add(lStatus == TOBEUPLOADED);

            if (moPersistCtx.ExecuteNonQuery(PTQ) > 0)
            {
                moDirectories = null;
                NewDir = this.Directories.Item(sDirID);
            }
            return NewDir;
        }
        /// <summary>
        /// Raises an error and returns false on a read-only store; otherwise it passes both folder
        /// paths to the adaptor unchanged, as RenameFile does for files.
        /// </summary>
        public bool RenameDirectory(string psOldName, string psNewName)
        {
            if (this.IsReadonly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.STORAGE_FOLDER_READONLY_ERR, "CFileStore:RenameDirectory");
                return false;
            }

            moFSAdaptor.RenameFolder(psOldName, psNewName);
            return true;
        }
        /// <summary>
        /// Raises an error and returns false on a read-only store; otherwise it passes both names
        /// to the adaptor unchanged.
        /// </summary>
        public bool RenameFile(string psOldName, string psNewName)
        {
            if (this.IsReadonly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.STORAGE_FOLDER_READONLY_ERR, "CFileStore:RenameFile");
                return false;
            }

            //Call the adaptor to rename the file
            moFSAdaptor.RenameFile(psOldName,  psNewName);
            return true;
        }
        /// <summary>
        /// The adaptor path is the file's relative folder, the separator and the file name, for
        /// example "\Folder1A" + "\" + "scan.tif" gives "\Folder1A\scan.tif".
        /// </summary>
        public bool DeleteFile(CFile poFile)
        {

            if (this.IsReadonly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.STORAGE_FOLDER_READONLY_ERR, "CFileStore:DeleteFile");
                return false;
            }
            moFSAdaptor.DeleteFile(poFile.RelativeFilePath + moStorageLocation.PathSeperator + poFile.FileName);
            return true;
        }

        public bool DeleteDirectory(CDirectory poDirectory)
        {
            if (this.IsReadonly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.STORAGE_FOLDER_READONLY_ERR, "CFileStore:DeleteDirectory");
                return false;
            }

            moFSAdaptor.DeleteFolder(poDirectory.RelativePath);
            return false;
        }

        /// <summary>
        /// Any nonzero adaptor result counts as existing, while PutFile's name loop treats only 1
        /// as taken.
        /// </summary>
        public bool FileExists(CFile poFile)
        {
            bool exists = moFSAdaptor.FileExists(poFile.RelativeFilePath + moStorageLocation.PathSeperator + poFile.FileName) != 0;

            return exists;
        }

        /// <summary>
        /// Stores a file and returns a CFile describing it, or null when the store is read-only or
        /// the adaptor reports failure. The target folder is the directory whose RelativePath
        /// equals psDstDirectory, or the active directory, which may first roll over to a new
        /// subfolder.
        /// </summary>
        public CFile PutFile(CImage poUnmanagedFile, string psDstDirectory = "")
        {
            CFile file = null;
            CDirectory dir = null;
            int id = 0;
            string ext = string.Empty;
            string origName = string.Empty;
            int putStatus = 0;

            // bail if fstore readonly
            if (this.IsReadonly)
            {
                modErrorHandling.RaiseError(modErrorNumbers.STORAGE_FOLDER_READONLY_ERR, "CFileStore:PutFile");
                return file;
            }

            //find the dir
            if (psDstDirectory.Length > 0)
            {
                id = 0;
                // A linear search by relative path; the match is then fetched again from the
                // collection by its OID key. An unmatched path leaves id at 0 and dir null, so
                // the active directory is used.
                foreach (CDirectory dir1 in this.Directories)
                {
                    dir = dir1;
                    if (dir.RelativePath == psDstDirectory)
                    {
                        id = dir.OID;
                        break;
                    }
                }

                if (id != 0)
                    dir = this.Directories.Item(id.ToString());
                else
                    dir = null;
            }

            // Without a destination, or with none found before, the active directory is used;
            // SetActiveDirectory runs first so a full or aged folder is replaced.
            if (dir == null)
            {
                this.SetActiveDirectory();
                dir = this.ActiveDirectory;
            }

            //Prepare a unique filename
            if (poUnmanagedFile.SourceFilePath.Length > 0)
                origName = basFileManagement.ExtractFileNameWithoutExt(poUnmanagedFile.SourceFilePath);
            else
                origName = System.Math.Abs((int)(modDateTime.UTCNow() - dir.CreatedDate).TotalSeconds).ToString("X");

            if (poUnmanagedFile.SourceFileType.Length > 0)
                ext = "." + poUnmanagedFile.SourceFileType;

            //this is the rollback template for the file name
            string rollPath = dir.RelativePath + moStorageLocation.PathSeperator + origName + "%0" + ext;
            int freeFileNameIndex = 0;
            string poDocLinkPath = rollPath.Replace("%0", "");
            while (moFSAdaptor.FileExists(poDocLinkPath) == 1)
            {
                if (freeFileNameIndex == 0)
                {
                    rollPath = rollPath.Replace("%0", ((int)System.Math.Abs((modDateTime.UTCNow() - dir.CreatedDate).TotalSeconds)).ToString("X") + "%0");
                    poDocLinkPath = rollPath.Replace("%0", "");
                }
                else
                {
                    poDocLinkPath = rollPath.Replace("%0", @"(" + freeFileNameIndex.ToString() + ")");
                }
                freeFileNameIndex++;
            }

            //perform the actual save
            if (poUnmanagedFile.FileSource == FileSourceEnum.fsDisk && poUnmanagedFile.EncryptionCertificate == null && poUnmanagedFile.DecryptionCertificate == null)
                putStatus = moFSAdaptor.PutFile(poUnmanagedFile.SourceFilePath, poDocLinkPath);
            else
                putStatus = moFSAdaptor.PutFileEx(poUnmanagedFile, poDocLinkPath);

            // Success is 1, or -1 for a file stored but not yet uploaded; any other status returns
            // null.
            if (putStatus == BOOL_TRUE || putStatus == TOBEUPLOADED)
            {
                CLoadNewFile Arg = new CLoadNewFile();
                Arg.EncryptionCertificate = poUnmanagedFile.EncryptionCertificate;
                Arg.Directory = dir;
                Arg.FileStore = this;
                Arg.FileName = basFileManagement.ExtractFileName(poDocLinkPath, moStorageLocation.PathSeperator);
                Arg.SourceFile = poUnmanagedFile.SourceFilePath;
                Arg.FileSize = poUnmanagedFile.ImageSize;
                // The original times are applied to the stored file and also recorded in the
                // CFile.
                if (poUnmanagedFile.PreserveTimeStamp)
                {
                    moFSAdaptor.SetFileCreatedDate(poDocLinkPath, poUnmanagedFile.CreatedDate);
                    moFSAdaptor.SetFileModifiedDate(poDocLinkPath, poUnmanagedFile.ModifiedDate);
                    Arg.FileCreatedDate = poUnmanagedFile.CreatedDate;
                    Arg.FileModifiedDate = poUnmanagedFile.ModifiedDate;
                }
                if (putStatus == BOOL_TRUE)
                    Arg.IsFileUploaded = true;

                file = new CFile();
                ((ISerializable)file).Deserialize(Arg);
            }
            return file;
        }

        /// <summary>
        /// Returns the file's content as a CImage, chosen by what the location supports: direct
        /// file access, then streaming, then copying into the Windows temp folder. If streaming or
        /// the copy fails, the image comes back without content, carrying only the decryption
        /// certificate when one applies.
        /// </summary>
        public CImage GetFile(CFile poFile)
        {
            Stream stream = null;
            string FilePath = string.Empty;
            string src = string.Empty;
            string dst = string.Empty;
            string dstGenName = string.Empty;
            int freeFileNameIndex = 0;
            CImage afile = new CImage();


            if (poFile.EncryptionDetails != null)
                afile.SetDecryptionCertificate((CDB)moPersistCtx, poFile.EncryptionDetails);

            //1. File Store Allows Direct Access
            if (moStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stDirectFileAccess))
            {
                // For a store that is not associated the saved absolute path is used. For an
                // associated store the store path is put in front of the relative path.
                if (!this.IsAssociated)
                    //absolute path
                    FilePath = poFile.AbsoluteFilePath + moStorageLocation.PathSeperator + poFile.FileName;
                else
                    //Associated filestore, use the filestore path since rel path is in context of it
                    //append the file store path before specifying the filename
                    FilePath = this.moStorageLocation.Path + poFile.RelativeFilePath + moStorageLocation.PathSeperator + poFile.FileName;

                afile.FromDisk(FilePath, poFile.MimeType);
                return afile;
            }
            else if (moStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stFileStreaming))
            {
                if (moFSAdaptor.GetFileStream(poFile.RelativeFilePath + moStorageLocation.PathSeperator + poFile.FileName, ref stream) == BOOL_TRUE)
                {
                    afile.FromStream(stream, poFile.FileType , poFile.MimeType);
                    return afile;
                }
            }
            else
            {
                //2. File store requires storage & retrieval
                src = poFile.FileType;
                dst = basFileManagement.GetWindowsTempFolder("");
                // The temp name comes from the seconds since 1 January of the current year, in
                // hex, plus the file type: 255 seconds and type pdf give "FF.pdf", then
                // "FF(1).pdf", "FF(2).pdf" while names are taken.
                dst += (Math.Abs((int)(modDateTime.UTCNow() - new DateTime(modDateTime.UTCNow().Year, 1, 1)).TotalSeconds)).ToString("X") + "%0." + src;

                freeFileNameIndex = 0;
                while (true)
                {
                    if (freeFileNameIndex == 0)
                        dstGenName = dst.Replace("%0", "");
                    else
                        dstGenName = dst.Replace("%0", "(" + freeFileNameIndex + ")");
                    freeFileNameIndex++;

                    if (!basFileManagement.CheckIfFileExists(dstGenName, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue)) break;
                }

                if (moFSAdaptor.GetFile(poFile.RelativeFilePath + moStorageLocation.PathSeperator + poFile.FileName, dstGenName) == BOOL_TRUE)
                {
                    afile.FromDisk(dstGenName, poFile.MimeType);
                    // The copy belongs to the returned image and is marked to be deleted
                    // automatically.
                    afile.AutoDelete = true;
                    return afile;
                }

            }
            return afile;
        }
        #endregion

        #region IPersistData Members

        string IPersistData.ID
        {
            get { return mlOID.ToString(); }
        }

        /// <summary>
        /// Before answering, compares the pending location with the saved snapshot. This catches
        /// edits made on the location object itself, which is shared after Load and never goes
        /// through the StorageLocation setter. A changed path also marks the root directory as
        /// changed, which makes Validate and Update remount it; a changed device type or label only
        /// marks the store dirty.
        /// </summary>
        int IPersistData.IsDirty
        {
            get 
            {
                if (moNewStorageLocation != null)
                {
                    if (string.Compare(msPath, moNewStorageLocation.Path) != 0)
                        this.meEditFlag |= FileStoreObjEditFlags.efIsDirty | FileStoreObjEditFlags.efRootDirChanged;
                    else if (string.Compare(msDeviceType, moNewStorageLocation.DeviceType) != 0 ||
                            string.Compare(msDeviceLabel, moNewStorageLocation.DeviceLabel) != 0)
                        this.meEditFlag |= FileStoreObjEditFlags.efIsDirty;
                }
                return ((meEditFlag & FileStoreObjEditFlags.efIsDirty) == FileStoreObjEditFlags.efIsDirty ? (int)ObjectStatus.stDirty : (int)ObjectStatus.stNone); 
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
            get { return meObjectStatus;}
        }

        /// <summary>
        /// Refuses to delete a store that still has document versions pointing at it. Otherwise it
        /// deletes the store's directory rows and then the store row inside one transaction. The
        /// object then has status stNew while keeping its OID and settings.
        /// </summary>
        void IPersistData.Delete()
        {
            CPassThroughQuery PTQ = new CPassThroughQuery();
            //Protection against deleting a filestore with Docs allocted onto it
            PTQ.SQL = " SELECT 1 FROM tblFileStore WHERE FileStoreID = " + this.mlOID +
                " AND EXISTS (SELECT 1 FROM tblDocVersions WHERE FileStoreID = " + mlOID + ")";

            moPersistCtx.BeginTrans();
            if (Convert.ToInt32(moPersistCtx.ExecuteScalar(PTQ, "0")) == 1)
            {
                moPersistCtx.EndTrans(TransactionEnum.teRollbackTrans);
                modErrorHandling.RaiseError(modErrorNumbers.ERR_FILESTORE_LINKED_TO_A_FILE, "CFileStore:Delete");
                return;
            }

            //First delete existing directory entries
            PTQ.SQL = " DELETE FROM tblDirectory WHERE FileStoreID = " + mlOID;
            moPersistCtx.ExecuteNonQuery (PTQ);

            //Then delete the file store entry
            PTQ.SQL = " DELETE FROM tblFileStore WHERE FileStoreID = " + this.mlOID;
            moPersistCtx.ExecuteNonQuery(PTQ);

            moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
            meObjectStatus = ObjectStatus.stNew;
        }

        /// <summary>
        /// Creates the store: it validates, creates the managed folder on the device, then writes
        /// the store row, its root directory row and, for a default store, clears the other stores'
        /// default flag, all in one transaction. On success the new ID becomes the OID and the
        /// dirty flags are cleared.
        /// </summary>
        void IPersistData.Insert(bool pbValidate)
        {
            moPersistCtx.BeginTrans();

            SetRelativePath();
            if (pbValidate)
                if (!((IPersistData)this).Validate())
                {
                    moPersistCtx.EndTrans(TransactionEnum.teRollbackTrans);
                    return;
                }

            // Association is kept only when the committed location supports it, and a location
            // without subdirectory support gets a threshold of 0, so no subfolders are ever
            // created.
            mbIsAssociated = mbIsAssociated && moStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCanBeAssociated);

            if (!moStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCreateSubDirectories))
                mlStorageLimit = 0;

            // A separate adaptor is mounted just to create the managed folder for the store GUID
            // and the database GUID, then unmounted; the store itself stays unmounted.
            IFileStoreAdaptor hdl = GetFSAdaptor(moStorageLocation);
            ISerializable Arg = (ISerializable)moStorageLocation;
            string sSerialization = Arg.Serialize();
            hdl.Mount(sSerialization);

            //assign a guid
            msFileStoreGUID = modGeneral.GetGUID();

            int status = hdl.CreateManagedFolder(msFileStoreGUID, ((CDB)moPersistCtx).GUID);

            // A status other than -1 marks the store as uploaded. The root directory row below
            // gets IsUploaded true only when the status is -1.
            if (status != -1)
                this.meFileStoreAttributes |= FileStoreAttributesEnum.faHasBeenUploaded;
            
            hdl.Unmount();

            CPassThroughQuery PTQ = new CPassThroughQuery();
            //Insert entry in the file stores table
            CAutoValueGenerator UIDGen = new CAutoValueGenerator();
            string sFSID = UIDGen.GetNextID(moPersistCtx, (int)daEntityNames.etFileStore);
            DateTime crdt = modDateTime.UTCNow();

            PTQ.SQL = " INSERT INTO tblFileStore (FileStoreID,Protocol,DeviceType,DeviceLabel,FileStorePath,IsReadOnly,IsAssociated,IsActive,FileStoreName," +
                                            "FileStoreGUID,AutoCreateDirectoryTypeMask,StorageLimit,FileStoreTypeMask,PropertyBagXML, IsUploaded, CreatedDate, ModifiedDate" +
                                            ") VALUES (";
            PTQ.SQL += sFSID + ",";
            PTQ.SQL += ((int)moStorageLocation.Protocol).ToString() + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW(moStorageLocation.DeviceType, false, 255) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW(moStorageLocation.DeviceLabel, false, 255) + ",";
            // FileStorePath stores the location's relative path, while the snapshot msPath holds
            // its full Path.
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW(moStorageLocation.RelativePath, false, 255) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBBool(this.IsReadonly) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBBool(mbIsAssociated) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBBool(this.IsDefaultFileStore) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW(msFileStoreName, false, 255) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW(msFileStoreGUID, false, 255) + ",";
            PTQ.SQL += ((int)meAutoCreateStorageTypeMask).ToString() + ",";
            PTQ.SQL += mlStorageLimit + ",";
            PTQ.SQL += ((int)meFileStoreType).ToString() + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW(sSerialization, true, 255) + ",";

            if ((this.meFileStoreAttributes & FileStoreAttributesEnum.faHasBeenUploaded) == FileStoreAttributesEnum.faHasBeenUploaded)
                PTQ.SQL += moPersistCtx.Adaptor().DBBool(true) + ",";
            else
                PTQ.SQL += moPersistCtx.Adaptor().DBBool(false) + ",";

            PTQ.SQL += moPersistCtx.Adaptor().DBDateTime(crdt) + "," +
                moPersistCtx.Adaptor().DBDateTime(crdt);
            PTQ.SQL += ")";

            moPersistCtx.ExecuteNonQuery(PTQ);

            //Create a root directory for the filestore
            string rootdirid = UIDGen.GetNextID(moPersistCtx, (int)daEntityNames.etDirectory);
            // Root row: empty path, the separator as its name, NULL parent and root IDs, depth 0
            // and not active, so RootDirectory finds it by its null parent.
            PTQ.SQL = " INSERT INTO tblDirectory (DirectoryID,DirectoryPath,DirectoryName,ParentDirectoryID,RootDirectoryID,FileStoreID," +
                                                "Depth,IsActiveDirectory,CreatedDate,ModifiedDate,IsReadOnly,IsUploaded,DirectoryTypeMask) VALUES (";
            PTQ.SQL += rootdirid + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW ("", false, 255) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBStringW (this.moStorageLocation.PathSeperator, false, 255) + ",";
            PTQ.SQL += "NULL,NULL," + sFSID + ",0,";
            PTQ.SQL += moPersistCtx.Adaptor().DBBool(false) + "," +
                moPersistCtx.Adaptor().DBDateTime (crdt) + "," +
                moPersistCtx.Adaptor().DBDateTime(crdt) + ",";
            PTQ.SQL += moPersistCtx.Adaptor().DBBool (this.IsReadonly) + ",";
            if (status == -1)
                PTQ.SQL += moPersistCtx.Adaptor().DBBool (true) + ",";
            else
                PTQ.SQL += moPersistCtx.Adaptor().DBBool (false) + ",";
            PTQ.SQL += "0";
            PTQ.SQL += ")";
            moPersistCtx.ExecuteNonQuery(PTQ);
            // Only one store is meant to be the default: when this one is, IsActive is cleared on
            // every other active store.
            if (this.IsDefaultFileStore)
            {
                PTQ.SQL = "UPDATE tblFileStore SET IsActive = " + moPersistCtx.Adaptor().DBBool(false) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(crdt) + " WHERE IsActive = " +
                    moPersistCtx.Adaptor().DBBool(true) + " AND FileStoreID <> " + sFSID;
                moPersistCtx.ExecuteNonQuery(PTQ);
            }
            moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
            // The OID is taken from the generated ID only after the commit, so a failure earlier
            // leaves it at 0.
            mlOID = Convert.ToInt32 (sFSID);
            meObjectStatus = ObjectStatus.stOld;
            ((IPersistData)this).ResetDirty();
        }

        /// <summary>
        /// Rebuilds the store from a tblFileStore row. InitializeVariables runs first, so a mounted
        /// adaptor is unmounted and the cached directories are dropped. Setting flags through
        /// properties marks the object dirty, which the ResetDirty call after the location is read
        /// clears again.
        /// </summary>
        void IPersistData.Load(IArguments poArgument)
        {
            InitializeVariables();
            CLoadFromDataset Arg = (CLoadFromDataset)poArgument;
            DataRow Row = Arg.Fields;
            mlOID = Convert.ToInt32(Row["FileStoreID"]);
            msFileStoreName = Convert.ToString(Row["FileStoreName"] != null ? Row["FileStoreName"] : "");
            mlStorageLimit = Convert.ToInt32(Row["StorageLimit"]);
            meAutoCreateStorageTypeMask = (AutoCreateDirectoryTypeMaskEnum)Convert.ToInt32(Row["AutoCreateDirectoryTypeMask"]);
            mtCreatedDate = Convert.ToDateTime(Row["CreatedDate"]);
            // Auto-creation of subfolders is derived from the saved threshold and not from a
            // column.
            if (this.mlStorageLimit > 0)
                this.AutoCreateSubDirectories = true;

            msFileStoreGUID = Convert.ToString(Row["FileStoreGUID"]);
            meFileStoreType = (FileStoreTypeEnum)Convert.ToInt32(Row["FileStoreTypeMask"]);
            this.IsReadonly = Convert.ToBoolean(Row["IsReadonly"]);
            mbIsAssociated = Convert.ToBoolean(Row["IsAssociated"]);
            // The IsActive column holds the default store bit.
            this.IsDefaultFileStore = Convert.ToBoolean(Row["IsActive"]);
            this.IsUploaded = Convert.ToBoolean(Row["IsUploaded"]);
            mlProtocol = Convert.ToInt32(Row["Protocol"]);
            msDeviceType = Convert.ToString(Row["DeviceType"] != null ? Row["DeviceType"] : "");
            msDeviceLabel = Convert.ToString(Row["DeviceLabel"] != null ? Row["DeviceLabel"] : "");


            CAdaptorFactory oFactory = new CAdaptorFactory();
            // The existing location object is reused when its protocol matches the row; otherwise
            // a new one is created from the factory for the saved protocol. Either way it is then
            // filled from the same load argument.
            if (this.moStorageLocation == null)
                moStorageLocation = oFactory.GetStorage((FileSystemEnum)mlProtocol);
            else if ((int)this.moStorageLocation.Protocol != mlProtocol)
            {
                //Delete the old storage location and create a new - ref Bug 10025
                this.moStorageLocation = null;
                moStorageLocation = oFactory.GetStorage((FileSystemEnum)mlProtocol);
            }

            ISerializable Arg1 = (ISerializable)moStorageLocation;
            Arg1.Deserialize(poArgument);
            // Pending and committed locations become the same object, so later edits to it are
            // found only by IsDirty comparing against msPath.
            moNewStorageLocation = moStorageLocation;
            msPath = moStorageLocation.Path;
            ((IPersistData)this).ResetDirty();

            mbCacheInfo = Arg.Cache;
            msObjectSpaceID = Arg.ObjectSpaceID;
            meObjectStatus = ObjectStatus.stOld;
        }

        /// <summary>
        /// Clears all edit and validation flags and copies the committed location's path, device
        /// type and label into the snapshots that IsDirty compares against.
        /// </summary>
        void IPersistData.ResetDirty()
        {
            meEditFlag = FileStoreObjEditFlags.efNoChange;
            meValidateFlag = FileStoreObjValidateFlags.vfNotSet;
            if (moStorageLocation != null)
            {
                this.msDeviceLabel = moStorageLocation.DeviceLabel;
                this.msDeviceType = moStorageLocation.DeviceType;
                this.msPath = moStorageLocation.Path;
            }
        }

        /// <summary>
        /// Saves edits in one transaction and does nothing when IsDirty reports no change. The
        /// order matters: the separator rewrite reads the old committed location, which is only
        /// replaced afterwards, and a root change reinitializes and remounts so the adaptor serves
        /// the new location.
        /// </summary>
        void IPersistData.Update(bool pbValidate)
        {
            int saveflags = 0;

            if (((IPersistData)this).IsDirty == (int)ObjectStatus.stNone)
                return;

            moPersistCtx.BeginTrans();
            SetRelativePath();
            if (pbValidate)
                if (!((IPersistData)this).Validate())
                {
                    moPersistCtx.EndTrans(TransactionEnum.teRollbackTrans);
                    return;
                }

            // As in Insert, but checked against the pending location: association is dropped and
            // the threshold becomes 0 when it is not supported.
            mbIsAssociated = mbIsAssociated && moNewStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCanBeAssociated);

            if (!moNewStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCreateSubDirectories))
                mlStorageLimit = 0;

            ISerializable Arg = (ISerializable)moNewStorageLocation;
            string sSerialization = Arg.Serialize();

            CPassThroughQuery PTQ = new CPassThroughQuery();

            DateTime crdt = modDateTime.UTCNow();
            PTQ.SQL = " UPDATE tblFileStore SET ";
            PTQ.SQL += " ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(crdt);
            PTQ.SQL += ",Protocol = " + ((int)moNewStorageLocation.Protocol).ToString();
            PTQ.SQL += ",DeviceType = " + moPersistCtx.Adaptor().DBStringW(moNewStorageLocation.DeviceType, false, 255);
            PTQ.SQL += ",DeviceLabel = " + moPersistCtx.Adaptor().DBStringW(moNewStorageLocation.DeviceLabel, false, 255);
            PTQ.SQL += ",FileStorePath = " + moPersistCtx.Adaptor().DBStringW(moNewStorageLocation.RelativePath, false, 255);
            PTQ.SQL += ",IsReadonly = " + moPersistCtx.Adaptor().DBBool(this.IsReadonly);
            PTQ.SQL += ",IsAssociated = " + moPersistCtx.Adaptor().DBBool(mbIsAssociated);
            PTQ.SQL += ",FileStoreName = " + moPersistCtx.Adaptor().DBStringW(msFileStoreName, false, 255);
            PTQ.SQL += ",AutoCreateDirectoryTypeMask = " + ((int)meAutoCreateStorageTypeMask).ToString();
            PTQ.SQL += ",StorageLimit = " + mlStorageLimit;
            PTQ.SQL += ",PropertyBagXML = " + moPersistCtx.Adaptor().DBStringW(sSerialization, true, 255);
            // IsActive is written only when the default flag was really changed, so other updates
            // leave it as it is.
            if ((this.meEditFlag & FileStoreObjEditFlags.efSetAsDefault) == FileStoreObjEditFlags.efSetAsDefault)
                PTQ.SQL += ",IsActive = " + moPersistCtx.Adaptor().DBBool(this.IsDefaultFileStore);
            PTQ.SQL += " WHERE FileStoreID = " + mlOID;
            moPersistCtx.ExecuteNonQuery(PTQ);

            // When the location changed to one with a different path separator, a stored procedure
            // replaces the old separator with the new one in this store's directory rows. It must
            // run while moStorageLocation still holds the old location.
            if ((meEditFlag & FileStoreObjEditFlags.efStorageLocation) == FileStoreObjEditFlags.efStorageLocation)
                //directory path seperator is different for the new filestore
                if (this.moNewStorageLocation.PathSeperator != this.moStorageLocation.PathSeperator)
                {
                    // Update the entire directory table in one swoop
                    CUpdatePathSeperatorArg Arg1 = new CUpdatePathSeperatorArg();
                    Arg1.Find = this.moStorageLocation.PathSeperator;
                    Arg1.ReplaceWith = this.moNewStorageLocation.PathSeperator;
                    Arg1.FileStoreID = this.mlOID;
                    moPersistCtx.Adaptor().ExecuteStoredProcedure(moPersistCtx, (int)spEnum.spUpdatePathSeperatorInDir, this, Arg1);
                }

            // A changed location removes the cached default store under "FSMGR_DEFAULT_FS", so it
            // is read again from the database.
            if ((meEditFlag & FileStoreObjEditFlags.efStorageLocation) == FileStoreObjEditFlags.efStorageLocation)
                moddmsHelper.GetDBCache((IDB)moPersistCtx).Remove("FSMGR_DEFAULT_FS");

            if ((meEditFlag & FileStoreObjEditFlags.efRootDirChanged) == FileStoreObjEditFlags.efRootDirChanged)
            {
                // InitializeVariables wipes the attribute bits and unmounts, so the bits and the
                // mounted state are saved here and restored after the new location becomes
                // current.
                bool remount = this.mbIsReady;
                saveflags = (int)this.meFileStoreAttributes;

                InitializeVariables();

                this.meFileStoreAttributes = (FileStoreAttributesEnum)saveflags;
                this.moStorageLocation = this.moNewStorageLocation;
                if (remount)
                    Mount();
            }
            // The snapshots take on the saved values, so IsDirty no longer sees a difference and
            // the next edit starts from here.
            msPath = moNewStorageLocation.Path;
            msDeviceType = moNewStorageLocation.DeviceType;
            msDeviceLabel = moNewStorageLocation.DeviceLabel;
            this.moStorageLocation = this.moNewStorageLocation;

            // Runs whenever the default flag was changed and clears IsActive on every other store,
            // then drops the cached default store.
            if ((meEditFlag & FileStoreObjEditFlags.efSetAsDefault) == FileStoreObjEditFlags.efSetAsDefault)
            {
                PTQ.SQL = " UPDATE tblFileStore SET IsActive = " + moPersistCtx.Adaptor().DBBool(false) + ",ModifiedDate = " + moPersistCtx.Adaptor().DBDateTime(crdt) + 
                    " WHERE FileStoreID <> " + mlOID;
                moPersistCtx.ExecuteNonQuery(PTQ);
                moddmsHelper.GetDBCache((IDB)moPersistCtx).Remove("FSMGR_DEFAULT_FS");
            }

            moPersistCtx.EndTrans(TransactionEnum.teCommitTrans);
            ((IPersistData)this).ResetDirty();
            this.meObjectStatus = ObjectStatus.stOld;
        }

        /// <summary>
        /// Returns false with an error raised when the pending location is missing, a changed name
        /// is empty, a changed root has an empty path or its folder fails the checks, or an
        /// associated path lacks ".\". Calling IsDirty first brings the edit flags up to date with
        /// direct edits to the location.
        /// </summary>
        bool IPersistData.Validate()
        {
            ObjectStatus status = (ObjectStatus)((IPersistData)this).IsDirty;

            if (moNewStorageLocation == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.FILESTORE_STORAGELOCATION_NOTSET, "CFileStore:IPersistData_Validate");
                return false;
            }
            if ((((meEditFlag & FileStoreObjEditFlags.efNameChanged) == FileStoreObjEditFlags.efNameChanged)) && 
                String.IsNullOrEmpty(msFileStoreName))
            {
                modErrorHandling.RaiseError(modErrorNumbers.FILESTORE_NAME_NOT_SET, "CFileStore:IPersistData_Validate");
                return false;
            }
            // For a saved store whose location changed, an error is raised when the old and new
            // locations differ in support for creating directories or subdirectories.
            if ((((meEditFlag & FileStoreObjEditFlags.efStorageLocation) == FileStoreObjEditFlags.efStorageLocation)) && this.meObjectStatus == ObjectStatus.stOld)
                //moNewStorageLocation is now the storagelocation obtained from the file store, so check file store for the old one
                if ((moStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.sfCreateDirectories) != moNewStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.sfCreateDirectories)) ||
                    (moStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCreateSubDirectories) != moNewStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCreateSubDirectories)))
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_INCOMPATIBLE_STORAELOCATION, "CFileStore:IPersistData_Validate", moStorageLocation.Path, moNewStorageLocation.Path);
            // A changed root is checked on the device through a temporary adaptor that is
            // unmounted again.
            if ((((meEditFlag & FileStoreObjEditFlags.efRootDirChanged) == FileStoreObjEditFlags.efRootDirChanged)))
            {
                if (String.IsNullOrEmpty(moNewStorageLocation.Path))
                {
                    modErrorHandling.RaiseError(modErrorNumbers.FILESTORE_PATH_NOT_SET, "CFileStore:IPersistData_Validate");
                    return false;
                }
                //try to mount based on the new location
                moNewStorageLocation.StorageLocationExists();
                IFileStoreAdaptor hdl = GetFSAdaptor(moNewStorageLocation);
                ISerializable Arg = (ISerializable)moNewStorageLocation;
                hdl.Mount(Arg.Serialize());

                //1. see if the folder exists
                if (hdl.FolderExists("") == 1)
                {
                    // A new store needs an empty folder, so it does not take over existing
                    // content.
                    if (this.meObjectStatus == ObjectStatus.stNone)
                    {
                        //2a. If it corresponds to a new object check whether the folder is empty
                        if (hdl.IsFolderEmpty("") == 0)
                        {
                            hdl.Unmount();
                            modErrorHandling.RaiseError(modErrorNumbers.FILESTORE_NOT_EMPTY, "CFileStore:IPersistData_Validate", moNewStorageLocation.Path);
                            return false;
                        }
                    }
                    else
                    {
                        //2b. If it corresponds to existing object, check whether the ID folder exists
                        if (hdl.FolderExists(moNewStorageLocation.PathSeperator + "ID") == 0)
                        {
                            hdl.Unmount();
                            modErrorHandling.RaiseError(modErrorNumbers.ERR_FILESTORE_ID_FOLDER_DOES_NOT_EXIST, "CFileStore:IPersistData_Validate", moNewStorageLocation.Path + moNewStorageLocation.PathSeperator + "ID");
                            return false;
                        }
                        else
                            // check whether the assoc file exists GUID.assoc
                            if (hdl.FileExists(moNewStorageLocation.PathSeperator + "ID" + moNewStorageLocation.PathSeperator + this.msFileStoreGUID + ".assoc") == 0)
                            {
                                hdl.Unmount();
                                modErrorHandling.RaiseError(modErrorNumbers.ERR_FILE_DOES_NOT_EXIST, "CFileStore:IPersistData_Validate", msFileStoreGUID + ".assoc");
                                return false;
                            }
                            else
                                //check whether the gxdblink file exists gxdblink
                                if (hdl.FileExists(moNewStorageLocation.PathSeperator + "ID" + moNewStorageLocation.PathSeperator + ((CDB)moPersistCtx).DBConnector.DBGUID + ".gxdblink") == 0)
                                {
                                    hdl.Unmount();
                                    modErrorHandling.RaiseError(modErrorNumbers.ERR_FILE_DOES_NOT_EXIST, "CFileStore:IPersistData_Validate method", ((CDB)moPersistCtx).DBConnector.DBGUID + ".gxdblink");
                                    return false;
                                }
                    }
                }
                else
                {
                    //Directory path does not exist
                    hdl.Unmount();
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CFileStore:IPersistData_Validate", moNewStorageLocation.Path);
                    return false;
                }
                hdl.Unmount();
            }

            //When creating a filestore, sometimes we cant find the physical path as intuitive - so we associate it with the specific filestore
            if (this.moNewStorageLocation.IsFeatureSupported(FileStoreFeatureEnum.stCanBeAssociated))
            {
                // An associated store needs a relative path containing ".\"; IndexOf returns -1
                // when it is missing, so IndexOf + 1 equals 0.
                if (mbIsAssociated)
                    if (this.moNewStorageLocation.RelativePath.IndexOf(@".\") + 1 == 0)
                    {
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_ASSOCIATED_FILESTORE_ERROR, "CFileStore:IPersistData_Validate");
                        return false;
                    }
            }
            return true;
        }
        #endregion
    }
}
