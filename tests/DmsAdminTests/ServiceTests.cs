using System;
using System.IO;
using System.Linq;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>
    /// File templates, reminders, client cache items, the workflow log of a document, and a
    /// custom entity defined on the ID of a deleted one.
    /// </summary>
    public class ServiceTests
    {
        [Fact]
        public void A_file_template_keeps_its_content_in_the_master_db()
        {
            CSessionContext loSession = Admin.Login();
            CTemplateManager loTemplateMgr = new CTemplateManager();
            string lsTag = Admin.Tag();
            CFileTemplate loTemplate = new CFileTemplate();
            loTemplate.TemplateName = "t" + lsTag;
            loTemplate.FileType = "txt";
            loTemplate.ListOrder = 1;
            CImage loImage = new CImage();
            // 200 characters: the blob is read back in chunks of 100 bytes
            string lsText = new string('x', 199) + "!";
            loImage.FromText(lsText, "template.txt", "text/plain");
            loTemplate.Image = loImage;
            int llID = loTemplateMgr.SaveFileTemplate(loSession.MasterDB, loTemplate);
            Assert.NotEqual(0, llID);

            CFileTemplate loRead = loTemplateMgr.RetriveFileTemplate(loSession.MasterDB, llID);
            Assert.Equal("t" + lsTag, loRead.TemplateName);
            Assert.Equal("txt", loRead.FileType);
            Assert.Equal(lsText, loRead.Image.ToText());

            Assert.True(loTemplateMgr.DeleteFileTemplate(loSession.MasterDB, loRead));
            Assert.Null(loTemplateMgr.RetriveFileTemplate(loSession.MasterDB, llID));
        }

        [Fact]
        public void A_reminder_is_saved_acknowledged_and_deleted()
        {
            CSessionContext loSession = Admin.Login();
            CCalendarManager loCalendar = new CCalendarManager();
            loCalendar.MasterDB = loSession.MasterDB;
            CReminder loReminder = new CReminder();
            loReminder.ReminderFor = Admin.UserManager(loSession).RetriveUser(1);
            loReminder.Note = "call back " + Admin.Tag();
            loReminder.ReminderDate = DateTime.Today.AddDays(1);
            int llID = loCalendar.SaveReminder(loReminder);
            Assert.NotEqual(0, llID);

            CReminder loRead = loCalendar.RetriveReminder(llID);
            Assert.Equal(loReminder.Note, loRead.Note);
            Assert.False(loRead.IsAcknowledeged);
            Assert.True(loCalendar.AcknowledgeReminder(loRead));
            Assert.True(loCalendar.RetriveReminder(llID).IsAcknowledeged);

            Assert.True(loCalendar.DeleteReminder(loCalendar.RetriveReminder(llID)));
            Assert.Null(loCalendar.RetriveReminder(llID));
        }

        [Fact]
        public void A_reminder_is_linked_to_a_document_and_unlinked()
        {
            CSessionContext loSession = Admin.Login();
            CDB loDB = Docs.MountDataDB(loSession);
            int llDocumentID = Docs.NewDocument(loDB, "r" + Admin.Tag());
            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = loDB;
            CCalendarManager loCalendar = new CCalendarManager();
            loCalendar.MasterDB = loSession.MasterDB;
            CReminder loReminder = new CReminder();
            loReminder.ReminderFor = Admin.UserManager(loSession).RetriveUser(1);
            loReminder.Note = "review " + Admin.Tag();
            loReminder.ReminderDate = DateTime.Today.AddDays(2);
            Assert.NotEqual(0, loCalendar.SaveReminder(loReminder));

            CReminderEntityLink loLink = new CReminderEntityLink();
            loLink.ReminderID = loReminder;
            loLink.DBGUID = loDB.GUID;
            loLink.Entity = loDocMgr.RetriveDocument(llDocumentID);
            Assert.True(loCalendar.SaveReminderEntityLink(loLink));
            Assert.NotEqual(0, loLink.OID);
            Assert.True(loCalendar.RemoveReminderEntityLink(loLink));
            Assert.True(loCalendar.DeleteReminder(loCalendar.RetriveReminder(loReminder.OID)));
        }

        [Fact]
        public void A_client_cache_item_is_saved_read_and_deleted()
        {
            CSessionContext loSession = Admin.Login();
            CClientCacheManager loCacheMgr = new CClientCacheManager();
            loCacheMgr.DB = loSession.MasterDB;
            string lsTag = Admin.Tag();
            CCacheItem loItem = new CCacheItem();
            loItem.ItemID = "layout-" + lsTag;
            loItem.ItemKey = "grid-" + lsTag;
            loItem.ItemType = "settings";
            loItem.ItemValue = "<columns>3</columns>";
            int llID = loCacheMgr.Save(loItem);
            Assert.NotEqual(0, llID);

            CCacheItem loRead = loCacheMgr.Retrive(llID);
            Assert.Equal("grid-" + lsTag, loRead.ItemKey);
            Assert.Equal("settings", loRead.ItemType);
            Assert.Equal("<columns>3</columns>", loRead.ItemValue);

            Assert.True(loCacheMgr.Delete(loRead));
            Assert.Null(loCacheMgr.Retrive(llID));
        }

        [Fact]
        public void A_document_is_linked_to_a_registered_workflow_and_the_log_read_back()
        {
            CSessionContext loSession = Admin.Login();
            CDB loDB = Docs.MountDataDB(loSession);
            int llDocumentID = Docs.NewDocument(loDB, "w" + Admin.Tag());

            CWorkflowLogManager loLogMgr = new CWorkflowLogManager();
            loLogMgr.DB = loDB;
            CWkfInstanceLogItem loInstance = new CWkfInstanceLogItem();
            loInstance.ID = new Random().Next(100000, int.MaxValue);
            loInstance.Name = "approval " + Admin.Tag();
            loInstance.WorkflowDefID = 1;
            CSecurityObjectProxy loStarter = new CSecurityObjectProxy();
            loStarter.ID = ((IPersistContext)loDB).UserAuditID;
            loStarter.PrincipalType = SecurityPrincipalTypeEnum.AuditUser;
            loInstance.StartedByUser = loStarter;
            Assert.True(loLogMgr.RegisterWorkflow(loInstance));

            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = loDB;
            Assert.NotEqual(0, loLogMgr.LinkEntityToWorkflow(loInstance, loDocMgr.RetriveDocument(llDocumentID)));
            Assert.True(loDocMgr.RetriveDocument(llDocumentID).IsInWorkflow);

            CWkfInstanceLogItem loRead = loLogMgr.RetriveWorkflowInstanceLog(loInstance.ID);
            Assert.Equal(loInstance.Name, loRead.Name);
            Assert.Equal("Administrator", loRead.StartedByUser.Name);
            Assert.True(loLogMgr.UnregisterWorkflow(loRead));
            Assert.Null(loLogMgr.RetriveWorkflowInstanceLog(loInstance.ID));
        }

        [Fact]
        public void A_failed_workflow_link_leaves_no_transaction_open()
        {
            CDB loDB = Docs.MountDataDB(Admin.Login());
            CWorkflowLogManager loLogMgr = new CWorkflowLogManager();
            loLogMgr.DB = loDB;
            System.Reflection.FieldInfo loDepth = typeof(CDB).GetField("miTransaction", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object loBefore = loDepth.GetValue(loDB);
            // A data item of a type the data DB does not hold: its table is not found.
            CEntityProxy loItem = new CEntityProxy { EntityID = 1, EntityTypeCode = 1999, EntityIDName = "gone" };
            CEntityProxy loInstance = new CEntityProxy { EntityID = new Random().Next(100000, int.MaxValue), EntityTypeCode = 23 };
            Assert.ThrowsAny<Exception>(() => loLogMgr.LinkEntityToWorkflow(loInstance, loItem));
            Assert.Equal(loBefore, loDepth.GetValue(loDB));
            ((IPersistContext)loDB).ExecuteNonQuery(new CPassThroughQuery { SQL = "DELETE FROM tblEntityProcessLink WHERE ProcessID = " + loInstance.EntityID });
        }

        /// <summary>A custom data entity named after its one text field, defined through the schema manager.</summary>
        private static CEntity NewEntity(CDB poDB, string psField)
        {
            CEntity loEntity = new CEntity();
            loEntity.Name = psField + " " + Admin.Tag();
            loEntity.EntityType = EntityTypeEnum.etDataEntity;
            Assert.NotEqual(0, poDB.Schema.SaveEntity(loEntity));
            CFieldSmallText loField = new CFieldSmallText();
            loField.FieldName = psField;
            loField.MaxLength = 50;
            Assert.NotEqual(0, loEntity.SaveAttribute(loField));
            return loEntity;
        }

        [Fact]
        public void A_new_entity_on_a_deleted_entitys_ID_has_only_its_own_fields()
        {
            CSessionContext loSession = Admin.Login();
            CDB loDB = Docs.MountDataDB(loSession);
            CDataManager loDataMgr = new CDataManager();
            loDataMgr.DB = loDB;
            CEntity loOld = NewEntity(loDB, "Colour");
            Assert.NotNull(loDataMgr.CreateDataListItem(loOld.EntityTypeCode).Columns["gxColour"]);
            Assert.True(loDB.Schema.DeleteEntity(loOld, "DmsAdminTests"));

            CEntity loNew = NewEntity(loDB, "Weight");
            try
            {
                Assert.Equal(loOld.OID, loNew.OID);
                CDataListItem loItem = loDataMgr.CreateDataListItem(loNew.EntityTypeCode);
                Assert.Null(loItem.Columns["gxColour"]);
                ((CStringValue)loItem.Columns["gxWeight"]).Value = "12 kg";
            }
            finally
            {
                loDB.Schema.DeleteEntity(loNew, "DmsAdminTests");
            }
        }
    }

    /// <summary>Documents of the data DB for the jobs that act on one: a throw-away folder store holds their content.</summary>
    internal static class Docs
    {
        private static CFileStore moStore;

        /// <summary>
        /// Mounts data DB 1. The mount copies new security rows of the master DB into the data DB
        /// (CDataDBCompact), which a mount in a parallel test run can be doing at the same moment
        /// (duplicate key): then it is mounted once more.
        /// </summary>
        internal static CDB MountDataDB(CSessionContext poSession)
        {
            CDBManager loDBMgr = new CDBManager();
            loDBMgr.MasterDB = poSession.MasterDB;
            CDB loDB = new CDB();
            try
            {
                loDB.Mount(loDBMgr.Retrive(1), poSession);
            }
            catch (System.Data.Odbc.OdbcException)
            {
                loDB = new CDB();
                loDB.Mount(loDBMgr.Retrive(1), poSession);
            }
            return loDB;
        }

        internal static int NewDocument(CDB poDB, string psTitle)
        {
            CDocumentManager loDocMgr = new CDocumentManager();
            loDocMgr.DB = poDB;
            if (moStore == null)
            {
                CFileStoreManager loStoreMgr = new CFileStoreManager();
                loStoreMgr.DB = poDB;
                CFileStore loStore = new CFileStore();
                loStore.FileStoreName = "DmsAdminTests " + Admin.Tag();
                CWinFSStorage loLocation = new CWinFSStorage();
                loLocation.Path = Path.Combine(Path.GetTempPath(), "DmsAdminTests-" + Admin.Tag());
                Directory.CreateDirectory(loLocation.Path);
                loStore.StorageLocation = loLocation;
                Assert.NotEqual(0, loStoreMgr.SaveFileStore(loStore));
                moStore = loStore;
            }
            CDocument loDoc = loDocMgr.CreateTypedDocument((int)EntityTypeCodeEnum.dmsDocument);
            loDoc.DocumentTitle = psTitle;
            CImage loImage = new CImage();
            loImage.FromText("content of " + psTitle, psTitle + ".txt", "text/plain");
            loDoc.BindToFile(loDocMgr.RegisterFile(loImage, moStore));
            int llID = loDocMgr.SaveDocument(loDoc);
            Assert.NotEqual(0, llID);
            return llID;
        }
    }
}
