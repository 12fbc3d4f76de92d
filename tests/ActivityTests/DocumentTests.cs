using System.IO;
using Xunit;

namespace ActivityTests
{
    public class DocumentTests
    {
        // From the server's start: Delete removes the process's document from the DMS's lists.
        [Fact]
        public void A_listed_document_is_deleted()
        {
            int lDoc = Dms.NewDocument("actS delete");

            ServerJob.Run("acts_wkf_delete", "Activities.Delete", Dms.DocumentObject(lDoc), "REASON", "not needed");

            Assert.Equal("", Dms.Sql("SELECT DocumentID FROM tblDocument WHERE DocumentID = " + lDoc + " AND MarkForDeletion = 0"));
        }

        // From the server's start: a document on legal hold is refused by the DMS, and DELETED says so.
        [Fact]
        public void A_document_on_hold_is_not_deleted_and_DELETED_is_false()
        {
            int lDoc = Dms.NewDocument("actS delete held");
            Dms.Sql("UPDATE tblDocument SET OnHold = 1 WHERE DocumentID = " + lDoc);

            using (ServerJob oJob = new ServerJob("acts_wkf_delete", "Activities.Delete", Dms.DocumentObject(lDoc), "REASON", "not needed"))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("0", oJob.Output("DELETED"));
            }
            Assert.Equal(lDoc.ToString(), Dms.Sql("SELECT DocumentID FROM tblDocument WHERE DocumentID = " + lDoc + " AND MarkForDeletion = 0"));
        }

        // From the server's start: ExportToFolder exports every listed document (not only the last one) into
        // the folder, and with EXPORT_DATA each document's data beside it as XML.
        [Fact]
        public void Every_listed_document_is_exported_with_its_data()
        {
            int lDoc1 = Dms.NewDocument("actS export one"), lDoc2 = Dms.NewDocument("actS export two");
            string sFolder = Path.Combine(Path.GetTempPath(), "actS-export-" + lDoc1);

            ServerJob.Run("acts_wkf_export", "Activities.ExportToFolder", Dms.DocumentObject(lDoc1, lDoc2),
                "EXPORT_DOCUMENT", true, "EXPORT_DATA", true, "FOLDER", sFolder);

            Assert.Equal("text of actS export one", File.ReadAllText(Path.Combine(sFolder, "actS export one.txt")));
            Assert.Equal("text of actS export two", File.ReadAllText(Path.Combine(sFolder, "actS export two.txt")));
            string[] asFiles = Directory.GetFiles(sFolder, "*_" + lDoc2 + ".xml", SearchOption.AllDirectories);
            Assert.Single(asFiles);
            Assert.Contains("actS export two", File.ReadAllText(asFiles[0]));
        }
    }
}
