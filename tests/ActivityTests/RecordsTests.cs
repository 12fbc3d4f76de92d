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
    
        // Job 1 from the server's start: a process whose parameter 0 names the document runs MarkAsRecord
        // through the activity adaptor with the server's DMS service, logged in by its own Start (the service account), and ends.
        [Fact]
        public void The_server_runs_MarkAsRecord_on_the_document_of_the_process()
        {
            const string DEFINITION =
                "INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (90, 'Record', 2, 0, 1, 0);" +
                "INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType, LookupTypeCode) VALUES " +
                "(90, 90, 'DmsObject', 'DmsObject', 1, NULL, 1, 1, 0, 0, 0, 'dms.object');" +
                "INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES (90, 901, 2, 'Start', 'S901'), (90, 902, 3, 'End', 'S902');" +
                "INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES (91, 90, 'Record', 1, 0, 'A91', 0, 'Activities.MarkAsRecord');" +
                "INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES " +
                "(91, 91, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (92, 91, 'NAME', 'Name', 'Record', 1, 2, 0, 0, 0), (93, 91, 'REASON', 'Reason', 'final', 1, 2, 0, 0, 0);" +
                "INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES " +
                "(91, 91, 'ISRECORD', 'Is record', NULL, 3, 2, 0, 0, 3, 0), (91, 92, 'MARKEDASRECORDON', 'Marked on', NULL, 9, 2, 0, 0, 3, 0);" +
                "INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES " +
                "(90, 91, 'T91', 2, 901, 1, 91, NULL), (90, 92, 'T92', 1, 91, 2, 902, NULL);";

            wkfeng.CWkfEngine oEngine = BridgeTests.StartServer(BridgeTests.NewServer("acts_wkf_record", DEFINITION,
                "[Services]\nService1=DmsService\n\n[DmsService]\nProgID=LibDmsSvr20.CDmsService\nusername=dmsservice\n"), false);
            try
            {
                int lDoc = Dms.NewDocument("actS server record");
                int lProcess = oEngine.StartProcess(90, "record", "1", "admin", "dms.user",
                    new System.Collections.Generic.Dictionary<string, object> { { "DmsObject", Dms.DocumentObject(lDoc) } });
                Assert.True(lProcess > 0, oEngine.LastError);
                Assert.Equal(134217729, (int)oEngine.GetProcessByID(lProcess).ProcessState);
                Assert.Equal("5 vital=0", State(lDoc));
            }
            finally
            {
                oEngine.Stop();
            }
        }
    }
}
