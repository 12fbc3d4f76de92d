using System;
using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class RecordsTests
    {
        private static TaskContext Task(params string[] pasOutputs)
        {
            return Dms.NewTask(new object[] { "NAME", "records step", "REASON", "by the workflow" }, pasOutputs);
        }

        private static string State(int plDocumentID)
        {
            return Dms.Sql("SELECT CONCAT(DocState, ' vital=', IsVital) FROM tblDocument WHERE DocumentID = " + plDocumentID);
        }

        // From the server's start: the records marks of the process's document, each seen in the DMS.
        [Fact]
        public void Documents_are_marked_and_unmarked_as_vital_record_and_archived()
        {
            int lDoc = Dms.NewDocument("actS records");
            string sObject = Dms.DocumentObject(lDoc);

            ServerJob.Run("acts_wkf_records", "Activities.MarkAsVital", sObject, "REASON", "by the workflow");
            Assert.Equal("1 vital=1", State(lDoc));
            ServerJob.Run("acts_wkf_records", "Activities.UnmarkAsVital", sObject, "REASON", "by the workflow");
            Assert.Equal("1 vital=0", State(lDoc));
            ServerJob.Run("acts_wkf_records", "Activities.MarkAsRecord", sObject, "REASON", "final");
            Assert.Equal("5 vital=0", State(lDoc));
            ServerJob.Run("acts_wkf_records", "Activities.UnmarkAsRecord", sObject, "REASON", "by the workflow");
            Assert.Equal("1 vital=0", State(lDoc));
            ServerJob.Run("acts_wkf_records", "Activities.MarkAsArchive", sObject, "REASON", "by the workflow");
            Assert.Equal("4 vital=0", State(lDoc));
        }

        private static string Hold(int plDocumentID)
        {
            return Dms.Sql("SELECT OnHold FROM tblDocument WHERE DocumentID = " + plDocumentID);
        }

        // From the server's start: a legal hold put on the process's documents and reset again.
        [Fact]
        public void Documents_are_put_on_hold_and_released()
        {
            int lDoc1 = Dms.NewDocument("actS hold one"), lDoc2 = Dms.NewDocument("actS hold two");
            string sObject = Dms.DocumentObject(lDoc1, lDoc2);

            ServerJob.Run("acts_wkf_hold", "Activities.PutOnHold", sObject, "REASON", "dispute");
            Assert.Equal("1", Hold(lDoc1));
            Assert.Equal("1", Hold(lDoc2));
            ServerJob.Run("acts_wkf_hold", "Activities.ResetOnHold", sObject, "REASON", "settled");
            Assert.Equal("0", Hold(lDoc1));
            Assert.Equal("0", Hold(lDoc2));
        }

        // A vital document can't be archived: the DMS refuses and the document stays current.
        [Fact]
        public void A_vital_document_is_not_archived()
        {
            int lDoc = Dms.NewDocument("actS vital");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc));
            ((IActivityRuntime)new MarkAsVital()).Execute(oRuntime, Task("ISVITAL", "MARKEDASVITALON"));

            TaskContext oTask = Task("ARCHIVED", "ARCHIVEDON");
            Assert.Equal(EnumTaskStatus.TASK_FINISHED, ((IActivityRuntime)new MarkAsArchive()).Execute(oRuntime, oTask));
            Assert.Equal("1 vital=1", State(lDoc));
        }
    }
}
