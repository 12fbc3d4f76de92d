using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using dmsHelper;
using renvevex;
using Xunit;

namespace RenvevexDocTests
{
    /// <summary>
    /// Documents and encryption definitions loaded from the rows the data DB's views return, driven
    /// through the SDK's own document object (CDocObject) and image (CImage) code; no database.
    /// </summary>
    public class DocumentTests
    {
        private static DataRow DocumentRow(int plDocumentID, object poDocTypeCode, DocumentStateEnum peState, bool pbOnHold)
        {
            DataTable loTable = new DataTable();
            string[] lsColumns = {
                "DocumentID", "DocumentTitle", "ListOrder", "DocTypeCode", "DocTypeCodeName", "DraftOf", "DraftOfName",
                "ParentDataEntityTypeCode", "ParentDataEntityObjectID", "ParentDataEntityObjectIDName", "ParentDataEntityTypeCodeName",
                "CreatedDate", "ModifiedDate", "ModifiedByUserID", "ModifiedByUserIDName", "CreatorId", "CreatorIDName",
                "OwnerID", "OwnerIDName", "OwningGroupID", "OwningGroupIDName", "DocState", "DocStateName",
                "LockHolderUserID", "LockHolderUserIDName", "LockedOn", "MajorVersion", "MinorVersion", "VersionsLimit",
                "IsInWorkflow", "ExpiryDate", "MarkForDeletion", "OnHold", "IsVital", "SecurityLabelID", "SecurityLabelIDName",
                "RecordSeriesID", "RecordSeriesIDName",
                "FileID", "FileName", "FileType", "FileMajorVersion", "FileMinorVersion", "EncryptionID", "EncryptionName",
                "FileStoreID", "FileStoreName", "FileStorePath", "DirectoryID", "DirectoryName", "DirectoryPath",
                "CheckSum", "PageCount", "FileCreatedDate", "FileModifiedDate", "SizeInBytes", "FileAttributes" };
            foreach (string lsColumn in lsColumns)
            {
                loTable.Columns.Add(lsColumn, typeof(object));
            }
            DataRow loRow = loTable.NewRow();
            foreach (string lsColumn in lsColumns)
            {
                loRow[lsColumn] = DBNull.Value;
            }
            DateTime ldNow = new DateTime(2026, 3, 4, 10, 0, 0);
            loRow["DocumentID"] = plDocumentID;
            loRow["DocumentTitle"] = "Budget";
            loRow["DocTypeCode"] = poDocTypeCode ?? DBNull.Value;
            loRow["DocTypeCodeName"] = "Invoice";
            loRow["CreatedDate"] = ldNow;
            loRow["ModifiedDate"] = ldNow;
            loRow["CreatorId"] = 1;
            loRow["OwnerID"] = 1;
            loRow["OwningGroupID"] = 1;
            loRow["DocState"] = (int)peState;
            loRow["MajorVersion"] = 1;
            loRow["MinorVersion"] = 0;
            loRow["VersionsLimit"] = -1;
            loRow["IsInWorkflow"] = false;
            loRow["MarkForDeletion"] = false;
            loRow["OnHold"] = pbOnHold;
            loRow["IsVital"] = false;
            loRow["FileID"] = 77;
            loRow["FileName"] = "Budget.xlsx";
            loRow["FileType"] = "xlsx";
            loRow["FileMajorVersion"] = -1;
            loRow["FileMinorVersion"] = -1;
            loRow["FileStoreID"] = 1;
            loRow["FileStoreName"] = "Main";
            loRow["FileStorePath"] = "/srv/dms";
            loRow["DirectoryID"] = 1;
            loRow["DirectoryName"] = "root";
            loRow["DirectoryPath"] = "";
            loRow["CheckSum"] = "";
            loRow["PageCount"] = 1;
            loRow["FileCreatedDate"] = ldNow;
            loRow["FileModifiedDate"] = ldNow;
            loRow["SizeInBytes"] = 2048;
            loRow["FileAttributes"] = 0;
            loTable.Rows.Add(loRow);
            return loRow;
        }

        private static CDocument LoadDocument(DataRow poRow)
        {
            CDocument loDocument = new CDocument();
            ((IPersistData)loDocument).Load(new CLoadFromDataset { Fields = poRow });
            return loDocument;
        }

        [Fact]
        public void LoadedDocumentCarriesItsRowAndCurrentVersion()
        {
            CDocument loDocument = LoadDocument(DocumentRow(42, null, DocumentStateEnum.csCheckedIn, false));

            Assert.Equal(42, loDocument.OID);
            Assert.False(loDocument.IsDraft);
            Assert.Equal((int)EntityTypeCodeEnum.GenericDocument, ((IEntity)loDocument).EntityTypeCode);
            Assert.Equal(ObjectStatus.osSaved, ((IPersistData)loDocument).Status);
            Assert.Equal(77, loDocument.CurrentVersion.OID);
            Assert.True(loDocument.CurrentVersion.IsCurrentVersion);
            Assert.Equal("Budget.xlsx", loDocument.CurrentVersion.File.FileName);
        }

        [Fact]
        public void DraftRowLoadsAsDraftOfItsTypeWithNegatedCode()
        {
            CDocument loDocument = LoadDocument(DocumentRow(-57, 1050, DocumentStateEnum.csDraft, false));

            Assert.True(loDocument.IsDraft);
            Assert.Equal(-1050, ((IEntity)loDocument).EntityTypeCode);
            Assert.Equal(1050, loDocument.DocumentTypeCode.Value);
        }

        [Fact]
        public void UnpublishingTurnsTheDocumentIntoItsDraft()
        {
            CDocument loDocument = LoadDocument(DocumentRow(42, null, DocumentStateEnum.csCheckedIn, false));

            ((IPersistData)loDocument).Load(new CLoadDocStateArgs { State = DocumentStateEnum.csUnderReview, Unpublish = true });

            Assert.Equal(-42, loDocument.OID);
            Assert.True(loDocument.IsDraft);
            Assert.Equal((int)EntityTypeCodeEnum.DraftDocument, ((IEntity)loDocument).EntityTypeCode);
            Assert.Equal((int)DocumentStateEnum.csDraft, loDocument.DocumentState.Value);
        }

        [Fact]
        public void ReleasingHoldLeavesALockedDocumentReadOnly()
        {
            CDocument loLocked = LoadDocument(DocumentRow(42, null, DocumentStateEnum.csLocked, true));
            CDocument loCheckedIn = LoadDocument(DocumentRow(43, null, DocumentStateEnum.csCheckedIn, true));

            ((IPersistData)loLocked).Load(new CLoadReleaseOnHoldArgs());
            ((IPersistData)loCheckedIn).Load(new CLoadReleaseOnHoldArgs());

            Assert.False(loLocked.OnHold);
            Assert.Equal(ObjectStatus.osReadOnly, ((IPersistData)loLocked).Status);
            Assert.Equal(ObjectStatus.osSaved, ((IPersistData)loCheckedIn).Status);
        }

        private static CEncryption LoadEncryption(int plID, string psKeyPhrase)
        {
            DataTable loTable = new DataTable();
            foreach (string lsColumn in new[] { "EncryptionID", "EncryptionName", "EncryptionType", "KeyPhrase", "IsDefault" })
            {
                loTable.Columns.Add(lsColumn, typeof(object));
            }
            // the key phrase is stored in the form the SDK writes it to tblEncryption
            DataRow loRow = loTable.Rows.Add(plID, "Vault " + plID, 1, modEncryptDecryptDocument.EncryptDocumentPassword(psKeyPhrase), false);
            CEncryption loEncryption = new CEncryption();
            ((IPersistData)loEncryption).Load(new CLoadFromDataset { Fields = loRow });
            return loEncryption;
        }

        [Fact]
        public void EncryptedContentComesBackOnlyWithTheSameDefinition()
        {
            byte[] lbPlain = Encoding.UTF8.GetBytes("Quarterly figures: 1,234,567 | confidential");
            CEncryption loVault = LoadEncryption(4, "blue-harbour-17");
            Assert.Equal("blue-harbour-17", loVault.EncryptionKeyPhrase);

            CImage loSource = new CImage();
            loSource.FromArray(lbPlain, "figures.txt", "text/plain");
            loSource.SetEncryptionCertificate(null, loVault);
            byte[] lbStored = loSource.ToArray();
            Assert.NotEqual(lbPlain, lbStored);

            CImage loBack = new CImage();
            loBack.FromArray(lbStored, "figures.txt", "text/plain");
            loBack.SetDecryptionCertificate(null, loVault);
            Assert.Equal(lbPlain, loBack.ToArray());

            CImage loWrong = new CImage();
            loWrong.FromArray(lbStored, "figures.txt", "text/plain");
            loWrong.SetDecryptionCertificate(null, LoadEncryption(5, "another-phrase"));
            byte[] lbWrong = null;
            try
            {
                lbWrong = loWrong.ToArray();
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual(lbPlain, lbWrong);
        }

        [Fact]
        public void SameDefinitionOnBothSidesPassesContentThrough()
        {
            byte[] lbPlain = Encoding.UTF8.GetBytes("unchanged");
            CEncryption loVault = LoadEncryption(4, "blue-harbour-17");
            CImage loImage = new CImage();
            loImage.FromArray(lbPlain, "a.txt", "text/plain");
            loImage.SetEncryptionCertificate(null, loVault);
            loImage.SetDecryptionCertificate(null, loVault);
            Assert.Equal(lbPlain, loImage.ToArray());
        }

        [Fact]
        public void StreamContentIsEncryptedWhole()
        {
            byte[] lbPlain = Encoding.UTF8.GetBytes("Quarterly figures from a stream");
            CEncryption loVault = LoadEncryption(4, "blue-harbour-17");
            CImage loSource = new CImage();
            loSource.FromStream(new System.IO.MemoryStream(lbPlain), "figures.txt", "text/plain");
            loSource.SetEncryptionCertificate(null, loVault);
            byte[] lbStored = loSource.ToArray();

            CImage loBack = new CImage();
            loBack.FromArray(lbStored, "figures.txt", "text/plain");
            loBack.SetDecryptionCertificate(null, loVault);
            Assert.Equal(lbPlain, loBack.ToArray());
        }
    }
}
