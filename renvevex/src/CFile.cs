/*
 * Represents one stored file, filled either from a database row or from a new upload description
 * through ISerializable.Deserialize, which picks the loader by argument type. Both loaders record
 * the file store, the directory and any encryption as entity references. They also keep the
 * encrypted flag in the attributes consistent with whether an encryption ID above zero is present.
 * The store's path and the directory's relative path are kept separately and joined on demand into
 * an absolute path; the store's name joined with the relative path gives a virtual path. Serialize
 * produces an empty string.
 */
using System;
using System.Data.OleDb;
using System.Data;

using dmsHelper;

namespace renvevex
{
    public class CFile : ISerializable
    {
        /// <summary>
        /// Page count meaning "not yet counted"; the constructor and LoadNewFile set it.
        /// </summary>
        const int UNKOWN = -1;

        private IEntity mobjEncryptionDetails = null;
        private IEntity mobjDirectory = null;
        private IEntity mobjFileStore = null;
        private int mlFilesize = 0;
        private FileAttributeEnum meFileAttributes = FileAttributeEnum.faNotset;
        private int mlPageCount = 0;

        private int mlOID = 0;
        private string msBaseFolderPath = string.Empty;
        private string msRelativeFilePath = string.Empty;
        private string msAbsoluteFilePath = string.Empty;
        private string msFileName = string.Empty;
        /// <summary>
        /// Dates hold the OLE Automation zero date until a loader fills them; the check-in date is
        /// set only for new uploads.
        /// </summary>
        private DateTime mdtCreatedDate = DateTime.FromOADate(0);
        private DateTime mdtModifiedDate = DateTime.FromOADate(0);
        private DateTime mdtCheckinDate = DateTime.FromOADate(0);
        private string msFileType = string.Empty;
        private string msMimeType = string.Empty;
        private string msCRCCheckSum = string.Empty;


        /// <summary>
        /// Values are powers of two so that several import states can be combined in one value.
        /// </summary>
        [Flags]
        enum FileImportFlag
        {
            fiNotSet = 0,
            fiIsEncrypted = 1,
            fiFileCopied = 2,
            fiFileMoved = 4,
            fiIsIndexed = 8
        }

        public CFile()
        {
            meFileAttributes = FileAttributeEnum.faNotset;
            mlOID = 0;
            // A page count of -1 marks the count as unknown.
            mlPageCount = UNKOWN;
        }

        public string MimeType
        {
            get
            {
                return msMimeType;
            }
        }

        public int OID
        {
            get
            {
                return mlOID;
            }
        }

        /// <summary>
        /// Store name directly followed by the relative path, with no separator added; this
        /// requires a store reference to have been loaded first.
        /// </summary>
        public string VirtualFilePath
        {
            get
            {
                return mobjFileStore.EntityIDName + msRelativeFilePath;
            }
        }

        public string RelativeFilePath
        {
            get { return msRelativeFilePath; }
        }
        /// <summary>
        /// Built on the first read and then cached; each loader clears the cache so it follows the
        /// newly loaded paths. Example: "C:\store" and "\docs\" give
        /// "C:\store\docs\", so each part must carry its own separators.
        /// </summary>
        public string AbsoluteFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(msAbsoluteFilePath))
                    msAbsoluteFilePath = msBaseFolderPath + msRelativeFilePath;
                return msAbsoluteFilePath;
            }
        }

        public string FileName
        {
            get
            {
                return msFileName;
            }
        }

        /// <summary>
        /// Returns the stored reference when it is already a CEntityProxy; otherwise it builds a
        /// new proxy from the entity on every read, so callers may get different instances.
        /// </summary>
        public CEntityProxy FileStore
        {
            get
            {
                ISerializable loObjectProxy = null;
                if (mobjFileStore is CEntityProxy)
                {
                    loObjectProxy = (ISerializable)mobjFileStore;
                }
                else
                {
                    loObjectProxy = new CEntityProxy();
                    CLoadFromIEntity loArgument = new CLoadFromIEntity();
                    loArgument.Entity = mobjFileStore;
                    loObjectProxy.Deserialize(loArgument);
                }
                return (CEntityProxy)loObjectProxy;
            }
        }

        public CEntityProxy Directory
        {
            get
            {
                ISerializable loObjectProxy = null;
                if (mobjDirectory is CEntityProxy)
                {
                    loObjectProxy = (ISerializable)mobjDirectory;
                }
                else
                {
                    loObjectProxy = new CEntityProxy();
                    CLoadFromIEntity loArgument = new CLoadFromIEntity();
                    loArgument.Entity = mobjDirectory;
                    loObjectProxy.Deserialize(loArgument);
                }
                return (CEntityProxy)loObjectProxy;
            }
        }

        /// <summary>
        /// Returns null whenever the encrypted attribute is clear, even if an encryption entity is
        /// held; otherwise it works the same way as FileStore.
        /// </summary>
        public CEntityProxy EncryptionDetails
        {
            get
            {
                if ((meFileAttributes & FileAttributeEnum.faEncrypted) == 0)
                {
                    return null;
                }

                ISerializable loObjectProxy = null;
                if (mobjEncryptionDetails is CEntityProxy)
                {
                    loObjectProxy = (ISerializable)mobjEncryptionDetails;
                }
                else
                {
                    loObjectProxy = new CEntityProxy();
                    CLoadFromIEntity loArgument = new CLoadFromIEntity();
                    loArgument.Entity = mobjEncryptionDetails;
                    loObjectProxy.Deserialize(loArgument);
                }
                return (CEntityProxy)loObjectProxy;
            }
        }

        public int PageCount
        {
            get
            {
                return mlPageCount;
            }
            set
            {
                mlPageCount = value;
            }
        }

        /// <summary>
        /// Exposes the attribute flags as a plain integer; setting it bypasses the encryption
        /// consistency that the loaders maintain.
        /// </summary>
        public int FileAttribute
        {
            get
            {
                return (int)meFileAttributes;
            }
            set
            {
                meFileAttributes = (FileAttributeEnum)value;
            }
        }

        public DateTime ModifiedDate
        {
            get { return mdtModifiedDate; }
        }

        public DateTime CreatedDate
        {
            get { return mdtCreatedDate; }
        }

        public int FileSize
        {
            get { return mlFilesize; }
        }

        public string FileType
        {
            get { return msFileType; }
        }

        public string CheckSum
        {
            get { return msCRCCheckSum; }
        }

        /// <summary>
        /// Expects the row to carry FileID, FileName, EncryptionID and EncryptionName, the
        /// FileStore and Directory ID, name and path columns, CheckSum, PageCount, both file dates,
        /// SizeInBytes, FileAttributes and FileType. Existing proxies are reused and overwritten,
        /// so reloading the same CFile from another row replaces every value.
        /// </summary>
        private void LoadFromDataset(CLoadFromDataset poArgument)
        {
            DataRow drFile = poArgument.Fields;
            CEntityProxy loEntityProxy = null;

            mlOID = Convert.ToInt32(drFile["FileID"]);
            msFileName = Convert.ToString(drFile["FileName"]);

            // A database null means no encryption; the flag is cleared further down.
            if (drFile["EncryptionID"] == DBNull.Value)
            {
                mobjEncryptionDetails = null;
            }
            else
            {
                if (mobjEncryptionDetails == null)
                {
                    loEntityProxy = new CEntityProxy();
                }
                else
                {
                    loEntityProxy = (CEntityProxy)mobjEncryptionDetails;
                }
                loEntityProxy.EntityID = Convert.ToInt32(drFile["EncryptionID"]);
                loEntityProxy.EntityIDName = drFile["EncryptionName"].ToString();
                loEntityProxy.EntityTypeCode = (int)EntityTypeEnum.etEncryption;
                loEntityProxy.EntityTypeCodeName = null;
                mobjEncryptionDetails = loEntityProxy;
                loEntityProxy = null;
            }
            loEntityProxy = null;
            if (mobjFileStore == null)
            {
                loEntityProxy = new CEntityProxy();
            }
            else
            {
                loEntityProxy = (CEntityProxy)mobjFileStore;
            }
            loEntityProxy.EntityID = Convert.ToInt32(drFile["FileStoreID"]);
            loEntityProxy.EntityIDName = drFile["FileStoreName"].ToString();
            loEntityProxy.EntityTypeCode = (int)EntityTypeEnum.etFileStore;
            loEntityProxy.EntityTypeCodeName = null;
            // The store path becomes the base folder of AbsoluteFilePath, and the directory path
            // becomes its relative part.
            msBaseFolderPath = drFile["FileStorePath"].ToString();
            msAbsoluteFilePath = string.Empty;
            mobjFileStore = loEntityProxy;

            if (mobjDirectory == null)
            {
                loEntityProxy = new CEntityProxy();
            }
            else
            {
                loEntityProxy = (CEntityProxy)mobjDirectory;
            }
            loEntityProxy.EntityID = Convert.ToInt32(drFile["DirectoryID"]);
            loEntityProxy.EntityIDName = drFile["DirectoryName"].ToString();
            loEntityProxy.EntityTypeCode = (int)EntityTypeEnum.etFSFolder;
            loEntityProxy.EntityTypeCodeName = null;
            msRelativeFilePath = drFile["DirectoryPath"].ToString();
            mobjDirectory = loEntityProxy;

            msCRCCheckSum = drFile["CheckSum"].ToString();
            mlPageCount = Convert.ToInt32(drFile["PageCount"]);
            mdtCreatedDate = Convert.ToDateTime(drFile["FileCreatedDate"]);
            mdtModifiedDate = Convert.ToDateTime(drFile["FileModifiedDate"]);
            mlFilesize = Convert.ToInt32(drFile["SizeInBytes"]);
            meFileAttributes = (FileAttributeEnum)Convert.ToInt32(drFile["FileAttributes"]);

            // The encryption columns override the row's attribute flags. Example: attributes with
            // the encrypted bit but a null EncryptionID, or an ID of 0, end up with the bit
            // cleared; an ID of 7 sets the bit whatever the row said.
            if (mobjEncryptionDetails == null)
            {
                if ((meFileAttributes & FileAttributeEnum.faEncrypted) == FileAttributeEnum.faEncrypted)
                {
                    // XOR is applied only after checking that the bit is set, so here it always
                    // clears.
                    meFileAttributes ^= FileAttributeEnum.faEncrypted;
                }
            }
            else
            {
                if (mobjEncryptionDetails.EntityID <= 0)
                {
                    if ((meFileAttributes & FileAttributeEnum.faEncrypted) == FileAttributeEnum.faEncrypted)
                    {
                        meFileAttributes ^= FileAttributeEnum.faEncrypted;
                    }
                }
                else
                {
                    meFileAttributes |= FileAttributeEnum.faEncrypted;
                }
            }

            msFileType = Convert.ToString(drFile["FileType"]);
        }

        /// <summary>
        /// Builds a record that has not yet been saved: OID 0, attributes reset, check-in time
        /// taken from the current UTC time and page count unknown.
        /// </summary>
        private void LoadNewFile(CLoadNewFile loNewFile)
        {
            meFileAttributes = FileAttributeEnum.faNotset;
            mlOID = 0;

            msFileName = loNewFile.FileName;

            if (loNewFile.EncryptionCertificate == null)
            {
                mobjEncryptionDetails = null;
            }
            else
            {
                mobjEncryptionDetails = loNewFile.EncryptionCertificate;
            }

			// The base folder is the store's storage location path, and the relative part is the
			// directory's RelativePath.
			msBaseFolderPath = loNewFile.FileStore.StorageLocation.Path;
			msAbsoluteFilePath = string.Empty;
			mobjFileStore = loNewFile.FileStore;
            msRelativeFilePath = loNewFile.Directory.RelativePath;
            mobjDirectory = loNewFile.Directory;

            mdtCreatedDate = loNewFile.FileCreatedDate;
            mdtModifiedDate = loNewFile.FileModifiedDate;
			mdtCheckinDate = modDateTime.UTCNow();
            mlFilesize = loNewFile.FileSize;

            // A file whose content has not been uploaded yet is flagged to be uploaded.
            if (!loNewFile.IsFileUploaded)
            {
                meFileAttributes |= FileAttributeEnum.faToBeUploaded;
            }

            {
                // Applies the same encryption rule as LoadFromDataset: a certificate with an ID
                // above zero sets the encrypted flag, and otherwise the flag stays clear.
                if (mobjEncryptionDetails == null)
                {
                    if ((meFileAttributes & FileAttributeEnum.faEncrypted) == FileAttributeEnum.faEncrypted)
                    {
                        meFileAttributes ^= FileAttributeEnum.faEncrypted;
                    }
                }
                else
                {
                    if (mobjEncryptionDetails.EntityID <= 0)
                    {
                        if ((meFileAttributes & FileAttributeEnum.faEncrypted) == FileAttributeEnum.faEncrypted)
                        {
                            meFileAttributes ^= FileAttributeEnum.faEncrypted;
                        }
                    }
                    else
                    {
                        meFileAttributes |= FileAttributeEnum.faEncrypted;
                    }
                }
            }

            // The file type is derived by the helper from the file name's extension rather than
            // supplied by the caller.
            msFileType = basFileManagement.ExtractFileExtensionEx(loNewFile.FileName);
            msCRCCheckSum = loNewFile.CheckSum;
            mlPageCount = UNKOWN;
        }

        

        /// <summary>
        /// Argument types other than the two loader types are ignored, leaving the object
        /// unchanged.
        /// </summary>
        void ISerializable.Deserialize(IArguments poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                LoadFromDataset((CLoadFromDataset)poArgument);
            }
            else if (poArgument is CLoadNewFile)
            {
                LoadNewFile((CLoadNewFile)poArgument);
            }
        }

        string ISerializable.Serialize()
        {
            return string.Empty;
        }


    }
}
