/*
 * One version of a document: a tblDocVersions row with its stored file. The current version of a
 * document is the row whose FileMajorVersion is -1; older versions carry the document's major and
 * minor version they were current at (the adaptors' check-in procedure renumbers them). A new image
 * is bound to its document and file and inserted when the document is; it reads the document's ID
 * at that moment, so the document must already have its new ID.
 */
using System;
using System.Data;

using dmsHelper;

namespace renvevex
{
    public class CDocImage : IPersistData, IEntity
    {
        /// <summary>FileMajorVersion and FileMinorVersion of the current version row.</summary>
        private const int kCurrentVersion = -1;

        private IPersistContext moPersistCtx;
        private ObjectStatus meObjectStatus;
        private bool mbIsDirty;

        private int mlOID;
        private IEntity moDocument;
        private CFile moFile;
        private int mlMajorVersion = kCurrentVersion;
        private int mlMinorVersion = kCurrentVersion;
        private string msVersionComment = string.Empty;
        private CSecurityObjectProxy moVersionCreator;
        private DateTime mtCreatedDate;
        private DateTime mtModifiedDate;

        public CDocImage()
        {
            meObjectStatus = ObjectStatus.osNew;
        }

        public int OID
        {
            get { return mlOID; }
        }

        /// <summary>The document this version belongs to.</summary>
        public IEntity Document
        {
            get { return moDocument; }
        }

        public CFile File
        {
            get { return moFile; }
            set
            {
                moFile = value;
                mbIsDirty = true;
            }
        }

        public int MajorVersion
        {
            get { return mlMajorVersion; }
        }

        public int MinorVersion
        {
            get { return mlMinorVersion; }
        }

        public bool IsCurrentVersion
        {
            get { return mlMajorVersion == kCurrentVersion; }
        }

        public string VersionComment
        {
            get { return msVersionComment; }
            set
            {
                msVersionComment = value;
                mbIsDirty = true;
            }
        }

        public CSecurityObjectProxy VersionCreator
        {
            get { return moVersionCreator; }
        }

        public DateTime CreatedDate
        {
            get { return mtCreatedDate; }
        }

        public DateTime ModifiedDate
        {
            get { return mtModifiedDate; }
        }

        public void BindToDocument(IEntity poDocument)
        {
            moDocument = poDocument;
            mbIsDirty = true;
        }

        /// <summary>
        /// The stored content of this version, read from its file store, as a free-standing image
        /// that the caller writes out (ToDisk, ToArray...) and disposes. An encrypted file comes
        /// back decrypted, unless pbKeepEncryption asks for the stored (encrypted) form, as
        /// CFileStoreManager.MoveFile keeps it. A file name or mime type given names the copy;
        /// empty strings keep the stored file's own.
        /// </summary>
        public CImage Copy(bool pbKeepEncryption, string psFileName, string psMimeType)
        {
            CDB loDB = (CDB)moPersistCtx;
            CFileStore loStore = (CFileStore)moFile.FileStore.GetEntity(loDB);
            loStore.Mount();
            CImage loImage = loStore.GetFile(moFile);

            if (!string.IsNullOrEmpty(psFileName) || !string.IsNullOrEmpty(psMimeType))
            {
                CImage loNamed = new CImage();
                loNamed.FromArrayEx(loImage.ToArray(), string.IsNullOrEmpty(psFileName) ? moFile.FileName : psFileName, string.IsNullOrEmpty(psMimeType) ? moFile.MimeType : psMimeType, moFile.CreatedDate, moFile.ModifiedDate, DateTime.Now);
                loImage.Dispose();
                loImage = loNamed;
                if (pbKeepEncryption && moFile.EncryptionDetails != null)
                {
                    loImage.SetEncryptionCertificate(loDB, moFile.EncryptionDetails);
                }
            }
            else if (pbKeepEncryption && loImage.DecryptionCertificate != null)
            {
                loImage.SetEncryptionCertificate(loDB, loImage.DecryptionCertificate);
            }
            return loImage;
        }

        #region "IEntity"

        int IEntity.EntityID { get { return mlOID; } }
        string IEntity.EntityIDName { get { return moFile == null ? string.Empty : moFile.FileName; } }
        int IEntity.EntityTypeCode { get { return (int)EntityTypeCodeEnum.dmsDocVersion; } }
        string IEntity.EntityTypeName { get { return string.Empty; } }
        int IEntity.MajorVersion { get { return mlMajorVersion; } }
        int IEntity.MinorVersion { get { return mlMinorVersion; } }

        #endregion

        #region "IPersistData"

        public string ID
        {
            get { return mlOID.ToString(); }
        }

        public int IsDirty
        {
            get { return mbIsDirty ? -1 : 0; }
        }

        public IPersistContext PersistContext
        {
            get { return moPersistCtx; }
            set { moPersistCtx = value; }
        }

        public ObjectStatus Status
        {
            get { return meObjectStatus; }
        }

        public void ResetDirty()
        {
            mbIsDirty = false;
        }

        /// <summary>
        /// Fills the version from a version or document row. The state-change arguments a document
        /// passes on (check-out, lock, unlock, cancel) change nothing a version keeps.
        /// </summary>
        public void Load(IArguments poArgument)
        {
            if (!(poArgument is CLoadFromDataset))
            {
                return;
            }

            DataRow loRow = ((CLoadFromDataset)poArgument).Fields;
            mlOID = Convert.ToInt32(loRow["FileID"]);
            if (loRow.Table.Columns.Contains("FileMajorVersion"))
            {
                mlMajorVersion = Convert.ToInt32(loRow["FileMajorVersion"]);
                mlMinorVersion = Convert.ToInt32(loRow["FileMinorVersion"]);
            }
            if (loRow.Table.Columns.Contains("VersionComment"))
            {
                msVersionComment = loRow["VersionComment"]?.ToString() ?? "";
            }
            if (loRow.Table.Columns.Contains("VersionCreatorID") && loRow["VersionCreatorID"] != DBNull.Value)
            {
                moVersionCreator = new CSecurityObjectProxy();
                moVersionCreator.ID = Convert.ToInt32(loRow["VersionCreatorID"]);
                moVersionCreator.Name = loRow.Table.Columns.Contains("VersionCreatorIDName") ? (loRow["VersionCreatorIDName"]?.ToString() ?? "") : string.Empty;
                moVersionCreator.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            }
            if (loRow.Table.Columns.Contains("VersionCreatedDate") && loRow["VersionCreatedDate"] != DBNull.Value)
            {
                mtCreatedDate = Convert.ToDateTime(loRow["VersionCreatedDate"]);
                mtModifiedDate = Convert.ToDateTime(loRow["VersionModifiedDate"]);
            }
            if (loRow.Table.Columns.Contains("DocumentID"))
            {
                CEntityProxy loDocument = new CEntityProxy();
                loDocument.EntityID = Convert.ToInt32(loRow["DocumentID"]);
                loDocument.EntityTypeCode = (int)EntityTypeCodeEnum.etcDocument;
                moDocument = loDocument;
            }

            moFile = new CFile();
            ((ISerializable)moFile).Deserialize(poArgument);

            meObjectStatus = ObjectStatus.osLoaded;
            mbIsDirty = false;
        }

        /// <summary>
        /// Writes this version as the current version row of its document.
        /// </summary>
        public void Insert(bool pbValidate)
        {
            if (pbValidate && !Validate())
            {
                return;
            }

            CAutoValueGenerator loFactory = new CAutoValueGenerator();
            string lsKey = loFactory.GetNextID(moPersistCtx, (int)EntityTypeCodeEnum.dmsDocVersion);
            DateTime ldNow = modDateTime.UTCNow();

            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " INSERT INTO tblDocVersions (FileID,DocumentID,DirectoryID,FileStoreID,FileName,FileType,FileMajorVersion,FileMinorVersion,FileDisplayMask,EncryptionID,SizeInBytes,FileCreatedDate,FileModifiedDate,FileAttributes,DocTextExtracted,IndexDocument,FileSource,VersionComment,VersionCreatorID,CreatedDate,ModifiedDate,CheckSum,PageCount)"
                + " VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
            loCmd.Parameters.Add(Convert.ToInt32(lsKey));
            loCmd.Parameters.Add(moDocument.EntityID);
            loCmd.Parameters.Add(moFile.Directory.EntityID);
            loCmd.Parameters.Add(moFile.FileStore.EntityID);
            loCmd.Parameters.Add(moFile.FileName);
            loCmd.Parameters.Add(moFile.FileType);
            loCmd.Parameters.Add(kCurrentVersion);
            loCmd.Parameters.Add(kCurrentVersion);
            loCmd.Parameters.Add(0);
            loCmd.Parameters.Add(moFile.EncryptionDetails == null ? null : (object)moFile.EncryptionDetails.EntityID);
            loCmd.Parameters.Add(moFile.FileSize);
            loCmd.Parameters.Add(moFile.CreatedDate);
            loCmd.Parameters.Add(moFile.ModifiedDate);
            loCmd.Parameters.Add(moFile.FileAttribute);
            loCmd.Parameters.Add(false);
            loCmd.Parameters.Add(false);
            loCmd.Parameters.Add((int)FileSourceEnum.fsDisk);
            loCmd.Parameters.Add(msVersionComment);
            loCmd.Parameters.Add(moPersistCtx.UserAuditID);
            loCmd.Parameters.Add(ldNow);
            loCmd.Parameters.Add(ldNow);
            loCmd.Parameters.Add(moFile.CheckSum);
            loCmd.Parameters.Add(moFile.PageCount);
            moPersistCtx.ExecuteNonQuery(loCmd);

            mlOID = Convert.ToInt32(lsKey);
            mlMajorVersion = kCurrentVersion;
            mlMinorVersion = kCurrentVersion;
            mtCreatedDate = ldNow;
            mtModifiedDate = ldNow;
            meObjectStatus = ObjectStatus.osLoaded;
            mbIsDirty = false;
        }

        /// <summary>
        /// Writes the version comment (the stored file of a version does not change).
        /// </summary>
        public void Update(bool pbValidate)
        {
            if (!mbIsDirty)
            {
                return;
            }
            if (pbValidate && !Validate())
            {
                return;
            }

            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " UPDATE tblDocVersions SET VersionComment = ?, ModifiedDate = ? WHERE FileID = ?";
            loCmd.Parameters.Add(msVersionComment);
            loCmd.Parameters.Add(modDateTime.UTCNow());
            loCmd.Parameters.Add(mlOID);
            moPersistCtx.ExecuteNonQuery(loCmd);
            mbIsDirty = false;
        }

        public void Delete()
        {
            CPassThroughQuery loCmd = new CPassThroughQuery();
            loCmd.SQL = " DELETE FROM tblDocVersions WHERE FileID = ?";
            loCmd.Parameters.Add(mlOID);
            moPersistCtx.ExecuteNonQuery(loCmd);
            meObjectStatus = ObjectStatus.osDeleted;
        }

        /// <summary>
        /// A version needs its document and a registered file.
        /// </summary>
        public bool Validate()
        {
            if (moFile == null || moDocument == null)
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_DOCUMENT_NOT_ATTACTED_TO_A_DOCIAMGE, "CDocImage:IPersistData_Validate");
                return false;
            }
            return true;
        }

        #endregion
    }
}
