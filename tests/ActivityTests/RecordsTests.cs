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

        // Job 1: the records marks of a listed document, each seen in the DMS; MarkAsVital writes its own date.
        [Fact]
        public void Documents_are_marked_and_unmarked_as_vital_record_and_archived()
        {
            int lDoc = Dms.NewDocument("actS records");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc));

            TaskContext oTask = Task("ISVITAL", "MARKEDASVITALON");
            Assert.Equal(EnumTaskStatus.TASK_FINISHED, ((IActivityRuntime)new MarkAsVital()).Execute(oRuntime, oTask));
            Assert.Equal(true, ((Values)oTask.ParameterValues)["ISVITAL"].Value);
            Assert.IsType<DateTime>(((Values)oTask.ParameterValues)["MARKEDASVITALON"].Value);
            Assert.Equal("1 vital=1", State(lDoc));

            oTask = Task("UNMARKASVITAL", "UNMARKASVITALDON");
            ((IActivityRuntime)new UnmarkAsVital()).Execute(oRuntime, oTask);
            Assert.Equal("1 vital=0", State(lDoc));

            oTask = Task("ISRECORD", "MARKEDASRECORDON");
            ((IActivityRuntime)new MarkAsRecord()).Execute(oRuntime, oTask);
            Assert.Equal("5 vital=0", State(lDoc));

            oTask = Task("UNMARKASRECORD", "UNMARKASRECORDON");
            ((IActivityRuntime)new UnmarkAsRecord()).Execute(oRuntime, oTask);
            Assert.Equal("1 vital=0", State(lDoc));

            oTask = Task("ARCHIVED", "ARCHIVEDON");
            ((IActivityRuntime)new MarkAsArchive()).Execute(oRuntime, oTask);
            Assert.Equal(true, ((Values)oTask.ParameterValues)["ARCHIVED"].Value);
            Assert.Equal("4 vital=0", State(lDoc));
        }

        private static string Hold(int plDocumentID)
        {
            return Dms.Sql("SELECT OnHold FROM tblDocument WHERE DocumentID = " + plDocumentID);
        }

        // Job 2: a legal hold put on the listed documents and reset again.
        [Fact]
        public void Documents_are_put_on_hold_and_released()
        {
            int lDoc1 = Dms.NewDocument("actS hold one"), lDoc2 = Dms.NewDocument("actS hold two");
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(lDoc1, lDoc2));

            TaskContext oTask = Task("PUTOBHOLD", "PUTONHOLDON");
            ((IActivityRuntime)new PutOnHold()).Execute(oRuntime, oTask);
            Assert.Equal(true, Dms.Output(oTask, "PUTOBHOLD"));
            Assert.Equal("1", Hold(lDoc1));
            Assert.Equal("1", Hold(lDoc2));

            oTask = Task("RESETPUTOBHOLD", "RESETPUTOBHOLDON");
            ((IActivityRuntime)new ResetOnHold()).Execute(oRuntime, oTask);
            Assert.Equal(true, Dms.Output(oTask, "RESETPUTOBHOLD"));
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
