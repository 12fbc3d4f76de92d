using System.IO;
using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class DocumentTests
    {
        // Job 3: Delete removes the listed document from the DMS's lists.
        [Fact]
        public void A_listed_document_is_deleted()
        {
            int lDoc = Dms.NewDocument("actS delete");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc));
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "delete step", "REASON", "not needed" }, "DELETED", "DELETEDON");

            ((IActivityRuntime)new Delete()).Execute(oRuntime, oTask);

            Assert.Equal(true, Dms.Output(oTask, "DELETED"));
            Assert.Equal("", Dms.Sql("SELECT DocumentID FROM tblDocument WHERE DocumentID = " + lDoc + " AND MarkForDeletion = 0"));
        }

        // Job 3: ExportToFolder exports every listed document (not only the last one) into the folder.
        [Fact]
        public void Every_listed_document_is_exported()
        {
            int lDoc1 = Dms.NewDocument("actS export one"), lDoc2 = Dms.NewDocument("actS export two");
            string sFolder = Path.Combine(Path.GetTempPath(), "actS-export-" + lDoc1);
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc1, lDoc2));
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "export step", "EXPORT_DOCUMENT", true, "EXPORT_DATA", false, "FOLDER", sFolder });

            Assert.Equal(EnumTaskStatus.TASK_FINISHED, ((IActivityRuntime)new ExportToFolder()).Execute(oRuntime, oTask));

            Assert.Equal("text of actS export one", File.ReadAllText(Path.Combine(sFolder, "actS export one.txt")));
            Assert.Equal("text of actS export two", File.ReadAllText(Path.Combine(sFolder, "actS export two.txt")));
        }

        // Job 3: with EXPORT_DATA the document's data is exported beside it as XML.
        [Fact]
        public void The_data_of_a_listed_document_is_exported()
        {
            int lDoc = Dms.NewDocument("finV export data");
            string sFolder = Path.Combine(Path.GetTempPath(), "finV-export-" + lDoc);
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "export step", "EXPORT_DOCUMENT", true, "EXPORT_DATA", true, "FOLDER", sFolder });

            Assert.Equal(EnumTaskStatus.TASK_FINISHED, ((IActivityRuntime)new ExportToFolder()).Execute(Dms.NewRuntime(Dms.DocumentObject(lDoc)), oTask));

            string[] asFiles = Directory.GetFiles(sFolder, "*_" + lDoc + ".xml", SearchOption.AllDirectories);
            Assert.Single(asFiles);
            Assert.Contains("finV export data", File.ReadAllText(asFiles[0]));
        }
    }
}
