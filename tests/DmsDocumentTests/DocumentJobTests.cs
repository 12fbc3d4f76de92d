// From the SDK's own start (as examples/SdkExample does): login as admin through
// CAuthenticationManager with the repository's config folder (multi-user.gdx names the master DB that
// install.sh loads), mount data DB 1, then the document, folder, tag, comment, annotation, link and
// indexing managers on a Windows-folder file store in the temp folder; FTP and S3 stores on the
// vsftpd and moto servers install.sh starts (DMS_FTP_PORT 2121, DMS_S3_PORT 5000 on 127.0.0.1).
using System;
using System.IO;
using System.Text;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsDocumentTests
{
    public class DmsSession : IDisposable
    {
        public CAuthenticationManager AuthMgr = new CAuthenticationManager();
        public CSessionContext Session;
        public CDB DB;
        public int StoreID;

        public DmsSession()
        {
            string lsDir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(lsDir, "DMS.slnx")))
                lsDir = Path.GetDirectoryName(lsDir.TrimEnd(Path.DirectorySeparatorChar));
            // The repository's settings, with text extraction on this machine switched on (job 8).
            string lsConfig = Path.Combine(Path.GetTempPath(), "docP-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsConfig);
            foreach (string lsFile in Directory.GetFiles(Path.Combine(lsDir, "config")))
                File.Copy(lsFile, Path.Combine(lsConfig, Path.GetFileName(lsFile)));
            File.WriteAllText(Path.Combine(lsConfig, "config.ini"),
                File.ReadAllText(Path.Combine(lsConfig, "config.ini")).Replace("ExtractTextOnMachine=0", "ExtractTextOnMachine=1"));

            AuthMgr.AppSettings.ConfigFolder = lsConfig;
            Session = AuthMgr.Login(new CCredentials { UserName = "admin", Password = "admin" }, AccessModeEnum.amFullAccess);
            DB = Mount();

            string lsStore = Path.Combine(Path.GetTempPath(), "docP-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsStore);
            IStorageLocation loLocation = new CWinFSStorage();
            loLocation.Path = lsStore;
            CFileStore loStore = new CFileStore();
            loStore.StorageLocation = loLocation;
            loStore.FileStoreName = "docP " + Path.GetFileName(lsStore);
            StoreID = new CFileStoreManager { DB = DB }.SaveFileStore(loStore);
        }

        public CDB Mount()
        {
            CDBManager loDBMgr = new CDBManager();
            loDBMgr.MasterDB = Session.MasterDB;
            CDB loDB = new CDB();
            loDB.Mount(loDBMgr.Retrive(1), Session);
            return loDB;
        }

        public CEntityProxy Store(int plStoreID = 0)
        {
            return new CEntityProxy { EntityID = plStoreID == 0 ? StoreID : plStoreID, EntityTypeCode = (int)EntityTypeCodeEnum.FileStore };
        }

        public CDocumentManager Docs()
        {
            return new CDocumentManager { DB = DB };
        }

        public static CImage Image(string psText)
        {
            string lsPath = Path.Combine(Path.GetTempPath(), "docP-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt");
            File.WriteAllText(lsPath, psText);
            CImage loImage = new CImage();
            loImage.FromDisk(lsPath, "");
            return loImage;
        }

        public static string Text(CImage poImage)
        {
            return Encoding.UTF8.GetString(poImage.ToArray());
        }

        public CDocument AddDocument(string psTitle, string psText, int plStoreID = 0)
        {
            CDocumentManager loDocMgr = Docs();
            CDocument loDoc = new CDocument();
            loDoc.BindToFile(loDocMgr.RegisterFile(Image(psText), Store(plStoreID)));
            loDoc.DocumentTitle = psTitle;
            return loDocMgr.RetriveDocument(loDocMgr.SaveDocument(loDoc));
        }

        public void Dispose()
        {
            DB.Unmount();
            AuthMgr.Logout(Session);
        }
    }

    [CollectionDefinition("dms")]
    public class DmsCollection : ICollectionFixture<DmsSession> { }

    [Collection("dms")]
    public class DocumentJobTests
    {
        readonly DmsSession moDms;

        public DocumentJobTests(DmsSession poDms)
        {
            moDms = poDms;
        }

        [Fact]
        public void AddDocumentWithFile_RetrieveFileAndProperties()
        {
            CDocument loDoc = moDms.AddDocument("job 1", "first version text");
            Assert.NotNull(loDoc);
            Assert.Equal("job 1", loDoc.DocumentTitle);
            Assert.Equal((int)DocumentStateEnum.csCheckedIn, loDoc.DocumentState.Value);
            Assert.Equal(1, loDoc.MajorVersion);
            Assert.Equal(moDms.StoreID, loDoc.CurrentVersion.File.FileStore.EntityID);
            Assert.Equal("first version text", DmsSession.Text(loDoc.CurrentVersion.Copy(false, "", "")));
        }

        [Fact]
        public void DirectoryIdentityQuery_ReadsItsTypeCode()
        {
            moDms.AddDocument("job 1 directory", "in a directory");
            CQuery loQuery = new CQuery { EntityName = "tblDirectory", ColumnSet = ColumnSetEnum.csIdentity, MaxRows = -1 };
            System.Collections.IEnumerator loRows = new CQueryManager { DB = moDms.DB }.ExecuteQuery(loQuery);
            loRows.Reset();
            Assert.True(loRows.MoveNext());
            Assert.Equal((int)EntityTypeCodeEnum.eDirectory, ((IEntity)loRows.Current).EntityTypeCode);
        }

        [Fact]
        public void RegistryIdentityQuery_ReadsItsTypeCode()
        {
            CQuery loQuery = new CQuery { EntityName = "tblRegistry", ColumnSet = ColumnSetEnum.csIdentity, MaxRows = -1 };
            System.Collections.IEnumerator loRows = new CQueryManager { DB = moDms.DB }.ExecuteQuery(loQuery);
            loRows.Reset();
            Assert.True(loRows.MoveNext());
            Assert.Equal((int)EntityTypeCodeEnum.eRegistry, ((IEntity)loRows.Current).EntityTypeCode);
        }

        [Fact]
        public void IdentityList_ItemOfAnIDNoRowHasIsNull()
        {
            CQuery loQuery = new CQuery { EntityName = "tblRegistry", ColumnSet = ColumnSetEnum.csIdentity, MaxRows = -1 };
            CEntityItemList loList = (CEntityItemList)new CQueryManager { DB = moDms.DB }.ExecuteQuery(loQuery);
            Assert.True(loList.Count > 0);
            Assert.Null(loList.Item("-1"));
        }

        [Fact]
        public void CheckOutCheckInVersions_UndoCheckOut()
        {
            CDocumentManager loDocMgr = moDms.Docs();
            CDocument loDoc = moDms.AddDocument("job 2", "first version text");
            Assert.True(loDocMgr.CheckOutDocument(loDoc));
            Assert.Equal((int)DocumentStateEnum.csCheckedOut, loDocMgr.RetriveDocument(loDoc.OID).DocumentState.Value);
            // A checked-out document is not checked out again.
            Assert.False(loDocMgr.CheckOutDocument(loDocMgr.RetriveDocument(loDoc.OID)));

            CDocImage loNew = new CDocImage();
            loNew.BindToDocument(new CEntityProxy { EntityID = loDoc.OID, EntityTypeCode = (int)EntityTypeCodeEnum.Document });
            loNew.File = loDocMgr.RegisterFile(DmsSession.Image("second version text"), moDms.Store());
            loNew.VersionComment = "second";
            Assert.True(loDocMgr.CheckInDocument(loNew, CheckInAsEnum.chinAsNewVersion));

            CDocument loBack = loDocMgr.RetriveDocument(loDoc.OID);
            Assert.Equal((int)DocumentStateEnum.csCheckedIn, loBack.DocumentState.Value);
            Assert.Equal(2, loBack.MajorVersion);
            Assert.Equal("second version text", DmsSession.Text(loBack.CurrentVersion.Copy(false, "", "")));
            CDocImage loOld = null;
            foreach (CDocImage loVersion in loBack.Versions)
                if (!loVersion.IsCurrentVersion) loOld = loVersion;
            Assert.NotNull(loOld);
            Assert.Equal(1, loOld.MajorVersion);
            Assert.Equal("first version text", DmsSession.Text(loOld.Copy(false, "", "")));

            Assert.True(loDocMgr.CheckOutDocument(loBack));
            Assert.True(loDocMgr.CancelCheckout(loDocMgr.RetriveDocument(loDoc.OID), "undo"));
            Assert.Equal((int)DocumentStateEnum.csCheckedIn, loDocMgr.RetriveDocument(loDoc.OID).DocumentState.Value);
        }

        [Fact]
        public void PublishDraft_ChangeState()
        {
            CDocumentManager loDocMgr = moDms.Docs();
            CDocument loDraft = loDocMgr.CreateTypedDocument((int)EntityTypeCodeEnum.DraftDocument);
            loDraft.BindToFile(loDocMgr.RegisterFile(DmsSession.Image("draft text"), moDms.Store()));
            loDraft.DocumentTitle = "job 3 draft";
            int liDraft = loDocMgr.SaveDocument(loDraft);
            Assert.True(liDraft < 0);
            Assert.Null(loDocMgr.RetriveDocument(-liDraft));
            Assert.True(loDocMgr.PublishDraft(loDraft, false));
            CDocument loPublished = loDocMgr.RetriveDocument(-liDraft);
            Assert.NotNull(loPublished);
            Assert.False(loPublished.IsDraft);
            Assert.Equal((int)DocumentStateEnum.csCheckedIn, loPublished.DocumentState.Value);

            Assert.True(loDocMgr.DocumentPutOnHold(loPublished, "hold"));
            Assert.True(loDocMgr.RetriveDocument(-liDraft).OnHold);
            // A document on hold is not checked out.
            Assert.False(loDocMgr.CheckOutDocument(loDocMgr.RetriveDocument(-liDraft)));
            Assert.True(loDocMgr.ReleaseDocumentOnHold(loDocMgr.RetriveDocument(-liDraft), "release"));
            Assert.False(loDocMgr.RetriveDocument(-liDraft).OnHold);
        }

        [Fact]
        public void DocumentTypeWithTwoFields_TypedDocumentAndDraft()
        {
            // A document type with two fields, created through the schema manager as the SDK would.
            CEntity loType = new CEntity();
            loType.Name = "docS type " + Guid.NewGuid().ToString("N").Substring(0, 8);
            loType.EntityType = EntityTypeEnum.etDocTypeEntity;
            Assert.True(moDms.DB.Schema.SaveEntity(loType) > 0);
            try
            {
                Assert.True(loType.EntityTypeCode >= (int)EntityTypeCodeEnum.etcMinDocTypeEntityTypeCode);
                CFieldSmallText loInvoice = new CFieldSmallText { FieldName = "Invoice", MaxLength = 50 };
                CFieldInteger loAmount = new CFieldInteger { FieldName = "Amount" };
                Assert.True(loType.SaveAttribute(loInvoice) > 0);
                Assert.True(loType.SaveAttribute(loAmount) > 0);

                // A document of that type, its two values, then a state change (checked out and back).
                CDocumentManager loDocMgr = moDms.Docs();
                CDocType loDoc = (CDocType)loDocMgr.CreateTypedDocument(loType.EntityTypeCode);
                loDoc.BindToFile(loDocMgr.RegisterFile(DmsSession.Image("typed text"), moDms.Store()));
                loDoc.DocumentTitle = "job 3 typed";
                ((CStringValue)loDoc.Columns["gxInvoice"]).Value = "INV-7";
                ((CIntegerValue)loDoc.Columns["gxAmount"]).Value = 42;
                int liDoc = loDocMgr.SaveDocument(loDoc);
                Assert.True(liDoc > 0);
                CDocType loBack = (CDocType)loDocMgr.RetriveTypedDocument(loType.EntityTypeCode, liDoc);
                Assert.Equal(loType.EntityTypeCode, loBack.DocumentTypeCode.Value);
                Assert.Equal("INV-7", ((CStringValue)loBack.Columns["gxInvoice"]).Value);
                Assert.Equal(42, ((CIntegerValue)loBack.Columns["gxAmount"]).Value);
                Assert.Equal(loType.EntityTypeCode, loDocMgr.RetriveDocument(liDoc).DocumentTypeCode.Value);
                Assert.True(loDocMgr.CheckOutDocument(loBack));
                Assert.Equal((int)DocumentStateEnum.csCheckedOut, loDocMgr.RetriveDocument(liDoc).DocumentState.Value);
                Assert.True(loDocMgr.CancelCheckout(loDocMgr.RetriveDocument(liDoc), "undo"));
                Assert.Equal((int)DocumentStateEnum.csCheckedIn, loDocMgr.RetriveDocument(liDoc).DocumentState.Value);

                // A draft of the type (negative type code), read back by its negative ID (generic and through its type), then published.
                CDocType loDraft = (CDocType)loDocMgr.CreateTypedDocument(-loType.EntityTypeCode);
                loDraft.BindToFile(loDocMgr.RegisterFile(DmsSession.Image("typed draft"), moDms.Store()));
                loDraft.DocumentTitle = "job 3 typed draft";
                ((CStringValue)loDraft.Columns["gxInvoice"]).Value = "INV-8";
                int liDraft = loDocMgr.SaveDocument(loDraft);
                Assert.True(liDraft < 0);
                CDocument loDraftBack = loDocMgr.RetriveDocument(liDraft);
                Assert.NotNull(loDraftBack);
                Assert.True(loDraftBack.IsDraft);
                CDocType loDraftTyped = (CDocType)loDocMgr.RetriveTypedDocument(-loType.EntityTypeCode, liDraft);
                Assert.True(loDraftTyped.IsDraft);
                Assert.Equal("INV-8", ((CStringValue)loDraftTyped.Columns["gxInvoice"]).Value);
                Assert.True(loDocMgr.PublishDraft(loDraftBack, false));
                CDocType loPublished = (CDocType)loDocMgr.RetriveTypedDocument(loType.EntityTypeCode, -liDraft);
                Assert.False(loPublished.IsDraft);
                Assert.Equal((int)DocumentStateEnum.csCheckedIn, loPublished.DocumentState.Value);
                Assert.Equal("INV-8", ((CStringValue)loPublished.Columns["gxInvoice"]).Value);
            }
            finally
            {
                Assert.True(moDms.DB.Schema.DeleteEntity(moDms.DB.Schema.RetriveEntity(loType.OID), "DmsDocumentTests"));
            }
        }

        [Fact]
        public void DocumentTypeCompactQuery_NamesItsEncryptionColumn()
        {
            CEntity loType = new CEntity();
            loType.Name = "docS enc " + Guid.NewGuid().ToString("N").Substring(0, 8);
            loType.EntityType = EntityTypeEnum.etDocTypeEntity;
            Assert.True(moDms.DB.Schema.SaveEntity(loType) > 0);
            try
            {
                CQuery loQuery = new CQuery { EntityName = loType.SchemaName, ColumnSet = ColumnSetEnum.csCompact, MaxRows = -1 };
                Assert.True(((IPersistContext)moDms.DB).Execute(loQuery).Columns.Contains("EncryptionName"));
            }
            finally
            {
                Assert.True(moDms.DB.Schema.DeleteEntity(moDms.DB.Schema.RetriveEntity(loType.OID), "DmsDocumentTests"));
            }
        }

        [Fact]
        public void DocumentType_TagLinksJoinOnTheirKeyFields()
        {
            // A new document type's tag relationships join the tag link table on its object and
            // tag fields, not on whichever field the lookup returned first.
            CEntity loType = new CEntity();
            loType.Name = "docS tags " + Guid.NewGuid().ToString("N").Substring(0, 8);
            loType.EntityType = EntityTypeEnum.etDocTypeEntity;
            Assert.True(moDms.DB.Schema.SaveEntity(loType) > 0);
            try
            {
                IPersistContext loCtx = (IPersistContext)moDms.DB;
                string lsField = "SELECT FieldListID FROM tblFieldList INNER JOIN tblEntity ON tblFieldList.EntityID = tblEntity.EntityID WHERE tblEntity.IsVirtual = 0 AND tblEntity.EntityTypeCode = " + (int)EntityTypeCodeEnum.etcDocTag + " AND tblFieldList.SchemaName = ";
                string lsRelationship = "SELECT ReferencingAttributeID FROM tblRelationship WHERE RelationshipName = ";
                Assert.Equal(loCtx.ExecuteScalar(new CPassThroughQuery { SQL = lsField + "'EntityObjectID'" }, "0"), loCtx.ExecuteScalar(new CPassThroughQuery { SQL = lsRelationship + "'" + loType.Name + "_document_tags'" }, "-1"));
                Assert.Equal(loCtx.ExecuteScalar(new CPassThroughQuery { SQL = lsField + "'TagID'" }, "0"), loCtx.ExecuteScalar(new CPassThroughQuery { SQL = lsRelationship + "'tag_document_" + loType.Name + "'" }, "-1"));
            }
            finally
            {
                Assert.True(moDms.DB.Schema.DeleteEntity(moDms.DB.Schema.RetriveEntity(loType.OID), "DmsDocumentTests"));
            }
        }

        [Fact]
        public void Delete_WithoutRecycleBin_MissingAndVital()
        {
            CDocumentManager loDocMgr = moDms.Docs();
            CDocument loDoc = moDms.AddDocument("job 4", "to delete");
            // A vital document is not deleted.
            Assert.True(loDocMgr.MarkDocumentAsVital(loDoc, "vital"));
            Assert.False(loDocMgr.DeleteDocument(loDocMgr.RetriveDocument(loDoc.OID), "delete"));
            Assert.NotNull(loDocMgr.RetriveDocument(loDoc.OID));
            Assert.True(loDocMgr.UnmarkDocumentAsVital(loDocMgr.RetriveDocument(loDoc.OID), "vital"));

            Assert.True(loDocMgr.DeleteDocument(loDocMgr.RetriveDocument(loDoc.OID), "delete"));
            Assert.Null(loDocMgr.RetriveDocument(loDoc.OID));
            // A document that does not exist.
            Assert.Null(loDocMgr.RetriveDocument(987654321));
            Assert.False(loDocMgr.DeleteDocument(new CEntityProxy { EntityID = 987654321, EntityTypeCode = (int)EntityTypeCodeEnum.Document }, "x"));
        }

        [Fact]
        public void DeleteTypedDocument_TagLinksAndCommentsGoWithIt()
        {
            CEntity loType = new CEntity();
            loType.Name = "docS del " + Guid.NewGuid().ToString("N").Substring(0, 8);
            loType.EntityType = EntityTypeEnum.etDocTypeEntity;
            Assert.True(moDms.DB.Schema.SaveEntity(loType) > 0);
            try
            {
                CDocumentManager loDocMgr = moDms.Docs();
                CDocType loDoc = (CDocType)loDocMgr.CreateTypedDocument(loType.EntityTypeCode);
                loDoc.BindToFile(loDocMgr.RegisterFile(DmsSession.Image("typed, tagged"), moDms.Store()));
                loDoc.DocumentTitle = "job 4 typed";
                int liDoc = loDocMgr.SaveDocument(loDoc);
                CDocument loBack = loDocMgr.RetriveDocument(liDoc);
                Assert.NotNull(new CTagManager { DB = moDms.DB }.AddEntityTagLink("job4" + Guid.NewGuid().ToString("N").Substring(0, 6), loBack));
                CComment loComment = new CComment();
                loComment.BindToEntity(loBack);
                loComment.Comment = "to go";
                Assert.True(new CCommentManager { DB = moDms.DB }.Save(loComment) > 0);

                // Without the recycle bin the second delete removes the marked document and its rows.
                Assert.True(loDocMgr.DeleteDocument(loBack, "delete"));
                Assert.True(loDocMgr.DeleteDocument(loBack, "delete"));
                Assert.Equal("0", ((IPersistContext)moDms.DB).ExecuteScalar(new CPassThroughQuery { SQL = "SELECT COUNT(*) FROM tblDocument WHERE DocumentID = " + liDoc }, "0"));
                Assert.Equal("0", ((IPersistContext)moDms.DB).ExecuteScalar(new CPassThroughQuery { SQL = "SELECT COUNT(*) FROM tblEntityTagLink WHERE EntityObjectID = " + liDoc }, "0"));
                Assert.Equal("0", ((IPersistContext)moDms.DB).ExecuteScalar(new CPassThroughQuery { SQL = "SELECT COUNT(*) FROM tblComment WHERE EntityObjectID = " + liDoc }, "0"));
            }
            finally
            {
                Assert.True(moDms.DB.Schema.DeleteEntity(moDms.DB.Schema.RetriveEntity(loType.OID), "DmsDocumentTests"));
            }
        }

        [Fact]
        public void VirtualFolders_LinkUnlinkList()
        {
            CVirtualFolderManager loVFMgr = new CVirtualFolderManager { DB = moDms.DB };
            CVirtualFolder loFolder = new CVirtualFolder { Name = "job 5 " + Guid.NewGuid().ToString("N").Substring(0, 6) };
            int liFolder = loVFMgr.Save(loFolder);
            Assert.True(liFolder > 0);
            CVirtualFolder loSub = new CVirtualFolder { Name = "sub" };
            loSub.ParentFolder(loVFMgr.Retrive(liFolder));
            Assert.True(loVFMgr.Save(loSub) > 0);
            Assert.Equal(1, loVFMgr.Retrive(liFolder).SubFolders.Count);

            CDocument loDoc = moDms.AddDocument("job 5", "in a folder");
            Assert.True(loVFMgr.AddFolderDocumentLink(loDoc, loVFMgr.Retrive(liFolder)) > 0);
            Assert.True(loVFMgr.RemoveFolderDocumentLink(loDoc, loVFMgr.Retrive(liFolder)));
        }

        [Fact]
        public void FolderListsItsDocuments_UnlinkedOneAfterTheOther()
        {
            CVirtualFolderManager loVFMgr = new CVirtualFolderManager { DB = moDms.DB };
            int liFolder = loVFMgr.Save(new CVirtualFolder { Name = "job 5 list " + Guid.NewGuid().ToString("N").Substring(0, 6) });
            CDocument loFirst = moDms.AddDocument("job 5 first", "first in the folder");
            CDocument loSecond = moDms.AddDocument("job 5 second", "second in the folder");
            Assert.True(loVFMgr.AddFolderDocumentLink(loFirst, loVFMgr.Retrive(liFolder)) > 0);
            Assert.True(loVFMgr.AddFolderDocumentLink(loSecond, loVFMgr.Retrive(liFolder)) > 0);
            Assert.Equal(2, loVFMgr.Retrive(liFolder).GetLinkeddocuments((int)EntityTypeCodeEnum.Document).Count);

            Assert.True(loVFMgr.RemoveFolderDocumentLink(loFirst, loVFMgr.Retrive(liFolder)));
            CDocumentList loLeft = loVFMgr.Retrive(liFolder).GetLinkeddocuments((int)EntityTypeCodeEnum.Document);
            Assert.Equal(1, loLeft.Count);
            Assert.Equal(loSecond.OID, loLeft.Item(0).OID);
            Assert.True(loVFMgr.RemoveFolderDocumentLink(loSecond, loVFMgr.Retrive(liFolder)));
            Assert.Equal(0, loVFMgr.Retrive(liFolder).GetLinkeddocuments((int)EntityTypeCodeEnum.Document).Count);
        }

        [Fact]
        public void FtpAndS3Stores_ThroughTheFileStoreManager()
        {
            CDocumentManager loDocMgr = moDms.Docs();
            CFileStoreManager loFSMgr = new CFileStoreManager { DB = moDms.DB };

            CFTPStorage loFtp = new CFTPStorage();
            loFtp.ServerName = "127.0.0.1";
            loFtp.RootDirectory = "fs" + Guid.NewGuid().ToString("N").Substring(0, 8);
            loFtp.Port = Convert.ToInt32(Environment.GetEnvironmentVariable("DMS_FTP_PORT") ?? "2121");
            loFtp.UserName = "dmsftp";
            loFtp.Password = "dmsftp";
            IFileStoreAdaptor loAdaptor = new CFTPAdaptor();
            loAdaptor.Mount(((dmsHelper.ISerializable)loFtp).Serialize());
            loAdaptor.CreateFolder("");
            loAdaptor.Unmount();
            int liFtp = loFSMgr.SaveFileStore(new CFileStore { StorageLocation = loFtp, FileStoreName = "docP ftp " + loFtp.RootDirectory });
            Assert.True(liFtp > 0);
            CDocument loFtpDoc = moDms.AddDocument("job 6 ftp", "ftp content", liFtp);
            Assert.Equal("ftp content", DmsSession.Text(loFtpDoc.CurrentVersion.Copy(false, "", "")));

            string lsBucket = "docp" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string lsServiceUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("DMS_S3_PORT") ?? "5000");
            using (Amazon.S3.AmazonS3Client loS3 = new Amazon.S3.AmazonS3Client("test", "test",
                new Amazon.S3.AmazonS3Config { ServiceURL = lsServiceUrl, ForcePathStyle = true }))
                loS3.PutBucket(lsBucket);
            CS3FSStorage loS3Location = new CS3FSStorage();
            loS3Location.Path = "s3://" + lsBucket + "/store";
            loS3Location.AWSRegion = "us-east-1";
            loS3Location.UserName = "test";
            loS3Location.Password = "test";
            ((IStorageLocation)loS3Location).Properties.SetValue("serviceurl", lsServiceUrl);
            loAdaptor = new CAWSS3Adaptor();
            loAdaptor.Mount(((dmsHelper.ISerializable)loS3Location).Serialize());
            loAdaptor.CreateFolder("");
            loAdaptor.Unmount();
            int liS3 = loFSMgr.SaveFileStore(new CFileStore { StorageLocation = loS3Location, FileStoreName = "docP s3 " + lsBucket });
            Assert.True(liS3 > 0);
            CDocument loS3Doc = moDms.AddDocument("job 6 s3", "s3 content", liS3);
            Assert.Equal("s3 content", DmsSession.Text(loS3Doc.CurrentVersion.Copy(false, "", "")));

            // Moved from the S3 store into the FTP store.
            CFile loMoved = loFSMgr.MoveFile(loS3Doc.CurrentVersion.File, moDms.Store(liFtp));
            Assert.NotNull(loMoved);
            Assert.Equal(liFtp, loMoved.FileStore.EntityID);
        }

        [Fact]
        public void CommentsTagsAnnotationsStampsLinks()
        {
            CDocumentManager loDocMgr = moDms.Docs();
            CDocument loDoc = moDms.AddDocument("job 7", "annotated");
            CDocument loOther = moDms.AddDocument("job 7 related", "related");

            CCommentManager loComments = new CCommentManager { DB = moDms.DB };
            CComment loComment = new CComment();
            loComment.BindToEntity(loDoc);
            loComment.Comment = "a comment";
            int liComment = loComments.Save(loComment);
            Assert.Equal("a comment", loComments.Retrive(liComment).Comment);
            Assert.Equal("Document", loComments.Retrive(liComment).Entity.EntityTypeCodeName);
            Assert.Equal(1, loDocMgr.RetriveDocument(loDoc.OID).Comments.Count);

            CTagManager loTags = new CTagManager { DB = moDms.DB };
            string lsTag = "job7" + Guid.NewGuid().ToString("N").Substring(0, 6);
            CTag loTag = loTags.AddEntityTagLink(lsTag, loDoc);
            Assert.NotNull(loTag);
            CTags loDocTags = loDocMgr.RetriveDocument(loDoc.OID).Tags;
            Assert.Equal(1, loDocTags.Count);
            Assert.Equal(lsTag, loDocTags.Item(0).TagName);
            // A tag merged with itself keeps its links.
            Assert.True(loTags.MergeTags(lsTag, lsTag));
            Assert.Equal(1, loDocMgr.RetriveDocument(loDoc.OID).Tags.Count);
            Assert.True(loTags.RemoveEntityTagLink(lsTag, loDoc));
            Assert.Equal(0, loDocMgr.RetriveDocument(loDoc.OID).Tags.Count);

            CAnnotationManager loAnnotations = new CAnnotationManager { DB = moDms.DB };
            CStamp loStamp = new CStamp { StampLabel = "OK" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            CImage loStampImage = new CImage();
            loStampImage.FromText("stamp", "stamp.txt", "");
            loStamp.Image = loStampImage;
            Assert.True(loAnnotations.SaveStamp(loStamp) > 0);
            CAnnotation loNote = new CAnnotation { AnnotationType = AnnotationTypeEnum.atNotes, Text = "note", PageNumber = 1 };
            loNote.BindToDocImage(loDocMgr.RetriveDocument(loDoc.OID).CurrentVersion);
            int liNote = loAnnotations.SaveAnnotation(loNote);
            Assert.True(liNote > 0);
            Assert.Equal("note", loAnnotations.RetriveAnnotation(liNote).Text);
            // A document on hold takes no annotation.
            Assert.True(loDocMgr.DocumentPutOnHold(loDocMgr.RetriveDocument(loDoc.OID), "hold"));
            CAnnotation loHeld = new CAnnotation { AnnotationType = AnnotationTypeEnum.atNotes, Text = "held", PageNumber = 1 };
            loHeld.BindToDocImage(loDocMgr.RetriveDocument(loDoc.OID).CurrentVersion);
            Assert.Equal(0, loAnnotations.SaveAnnotation(loHeld));
            Assert.True(loDocMgr.ReleaseDocumentOnHold(loDocMgr.RetriveDocument(loDoc.OID), "release"));

            CDataManager loLinks = new CDataManager { DB = moDms.DB };
            CEntityLink loLink = new CEntityLink { Name = "related" };
            loLink.SetLinkFromEntity(loDoc);
            loLink.SetLinkToEntity(loOther);
            Assert.True(loLinks.SaveDataListItemLink(loLink) > 0);
            Assert.Equal(1, loDocMgr.RetriveDocument(loDoc.OID).LinkedTo.Count);
            Assert.Equal(1, loLinks.LinkedFrom(loDocMgr.RetriveDocument(loOther.OID)).Count);
        }

        [Fact]
        public void StampImageReadBackWhole()
        {
            // The image blob comes back from the data DB byte for byte ("stamp" is 10 bytes of UTF-16).
            CAnnotationManager loAnnotations = new CAnnotationManager { DB = moDms.DB };
            CStamp loStamp = new CStamp { StampLabel = "W" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            CImage loStampImage = new CImage();
            loStampImage.FromText("stamp", "stamp.txt", "");
            loStamp.Image = loStampImage;
            int liStamp = loAnnotations.SaveStamp(loStamp);
            Assert.True(liStamp > 0);
            Assert.Equal("stamp", loAnnotations.RetriveStamp(liStamp).Image.ToText());
            // A loaded stamp, changed and saved again, reads back with the change; deleted, it is gone.
            CStamp loSaved = loAnnotations.RetriveStamp(liStamp);
            loSaved.StampLabel = loSaved.StampLabel + "x";
            loSaved.EditMask = 3;
            Assert.Equal(liStamp, loAnnotations.SaveStamp(loSaved));
            Assert.Equal(loSaved.StampLabel, loAnnotations.RetriveStamp(liStamp).StampLabel);
            Assert.Equal(3, loAnnotations.RetriveStamp(liStamp).EditMask);
            Assert.True(loAnnotations.DeleteStamp(loSaved, "gone"));
            Assert.Null(loAnnotations.RetriveStamp(liStamp));
        }

        [Fact]
        public void ReadPacketSizeFromConfigIni()
        {
            string lsFolder = Path.Combine(Path.GetTempPath(), "docP-ini-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsFolder);
            File.WriteAllText(Path.Combine(lsFolder, "config.ini"), "[FullTextSearch]\nReadPacketSize=4096\n");
            Assert.Equal("4096", new CRegistry().GetValueForKey(RegKeysEnum.drkReadPacketSize, lsFolder));
        }

        [Fact]
        public void TagAndRelatedDocumentOnADataItem()
        {
            // A data entity of its own (admin's role 1 gets its privileges), seen by a new mount.
            CEntity loEntity = new CEntity();
            loEntity.Name = "docP items " + Guid.NewGuid().ToString("N").Substring(0, 8);
            loEntity.EntityType = EntityTypeEnum.etDataEntity;
            loEntity.IsSecured = true;
            loEntity.SetAssociatedEntityLinkBit = AssociatedEntityLinkMaskEnum.lmAssociatedDocument;
            moDms.DB.Schema.SaveEntity(loEntity);
            CSecurityManager loSecMgr = new CSecurityManager();
            loSecMgr.MasterDB = moDms.Session.MasterDB;
            foreach (CPrivilege loPrivilege in loSecMgr.SecureEntityPrivileges(moDms.DB.GUID, loEntity.EntityTypeCode))
            {
                CRolePrivilege loGrant = new CRolePrivilege();
                loGrant.RoleID = 1;
                loGrant.PrivilegeID = loPrivilege.OID;
                loGrant.PrivilegeLevel = PrivilegeLevelEnum.plOrganization;
                loSecMgr.SaveRolePrivilege(loGrant);
            }
            CDB loDB = moDms.Mount();
            try
            {
                CDataManager loData = new CDataManager { DB = loDB };
                int liItem = loData.SaveDataListItem(loData.CreateDataListItem(loEntity.EntityTypeCode));
                CDataListItem loItem = loData.RetriveDataListItem(loEntity.EntityTypeCode, liItem);
                Assert.NotNull(loItem);

                CTagManager loTags = new CTagManager { DB = loDB };
                string lsTag = "item" + Guid.NewGuid().ToString("N").Substring(0, 6);
                Assert.NotNull(loTags.AddEntityTagLink(lsTag, loItem));
                Assert.Equal(1, loTags.RetriveByName(lsTag).LinkedEntities.Count);
                Assert.True(loTags.RemoveEntityTagLink(lsTag, loItem), "untag item");

                CDocument loDoc = moDms.AddDocument("job 7 item document", "about the item");
                CRelatedDocument loRelated = new CRelatedDocument();
                loRelated.SetDataListItem(loItem);
                loRelated.SetRelatedDocument(loDoc);
                Assert.True(loData.SaveRelatedDocumentLink(loRelated) > 0, "related link");
                Assert.Equal(liItem, moDms.Docs().RetriveDocument(loDoc.OID).DataEntity.EntityID);
                Assert.True(loData.RemoveRelatedDocumentLink(loDoc), "unlink related");
                Assert.Null(moDms.Docs().RetriveDocument(loDoc.OID).DataEntity);
            }
            finally
            {
                loDB.Unmount();
                moDms.DB.Schema.DeleteEntity(loEntity, "DmsDocumentTests");
                CSecureEntity loSecure = loSecMgr.RetriveSecureEntityByTypecode(moDms.DB.GUID, loEntity.EntityTypeCode);
                if (loSecure != null)
                    loSecMgr.DeleteSecureEntity(loSecure, "DmsDocumentTests");
            }
        }

        [Fact]
        public void TagsOfADraft()
        {
            CDocumentManager loDocMgr = moDms.Docs();
            CDocument loDraft = loDocMgr.CreateTypedDocument((int)EntityTypeCodeEnum.DraftDocument);
            loDraft.BindToFile(loDocMgr.RegisterFile(DmsSession.Image("draft to tag"), moDms.Store()));
            loDraft.DocumentTitle = "job 7 draft";
            int liDraft = loDocMgr.SaveDocument(loDraft);
            CTagManager loTags = new CTagManager { DB = moDms.DB };
            string lsTag = "draft" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.NotNull(loTags.AddEntityTagLink(lsTag, loDocMgr.RetriveDocument(liDraft)));
            CTags loDraftTags = loDocMgr.RetriveDocument(liDraft).Tags;
            Assert.Equal(1, loDraftTags.Count);
            Assert.Equal(lsTag, loDraftTags.Item(0).TagName);
        }

        [Fact]
        public void TextExtractionOfPlainText()
        {
            CDBRegistry loRegistry = moDms.DB.Registry;
            loRegistry.SetDBRegistryKey(DBRegKeysEnum.dbrkFulltextSearchFlag, "1");
            CDB loDB = moDms.Mount();
            try
            {
                Assert.True(loDB.IsFeatureEnabled(FeatureTypeEnum.IndexDocument));
                Assert.True(loDB.FileIndexer.AutoExtractTextOnMachine);
                CImage loText = loDB.FileIndexer.ExtractText(DmsSession.Image("indexable plain text words"));
                Assert.NotNull(loText);
                Assert.Equal("indexable plain text words", loText.ToText());
            }
            finally
            {
                loRegistry.SetDBRegistryKey(DBRegKeysEnum.dbrkFulltextSearchFlag, "0");
                loDB.Unmount();
            }
        }
    }
}
