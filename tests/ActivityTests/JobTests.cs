using System;
using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class JobTests
    {
        // Job 9: EndWorkflow queues its DMS job (a workflow job with its metadata naming the process and task)
        // and hands back its ID; a second run with that ID queues none.
        [Fact]
        public void EndWorkflow_queues_the_job_of_its_task_once()
        {
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(1));
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "end" }, "JOBID");
            oTask.ProcessID = 700000 + new Random().Next(99999);
            oTask.TaskID = 7;

            ((IActivityRuntime)new EndWorkflow()).Execute(oRuntime, oTask);

            int lJob = Convert.ToInt32(Dms.Output(oTask, "JOBID"));
            Assert.True(lJob > 0);
            string sMeta = "W" + oTask.ProcessID + "-T7";
            string sXml = Dms.Sql("SELECT DispatureMetadataXML FROM tblJobMetadata WHERE DisplayName = '" + sMeta + "'", "renrato_dms_master");
            Assert.Contains("<property name=\"workflow.id\" propertytype=\"2\" isnullvalue=\"False\" lookuptype=\"\" attribute=\"0\"><![CDATA[" + oTask.ProcessID + "]]>", sXml);
            Assert.Contains("<property name=\"workflow.taskid\" propertytype=\"2\" isnullvalue=\"False\" lookuptype=\"\" attribute=\"0\"><![CDATA[7]]>", sXml);

            ((IActivityRuntime)new EndWorkflow()).Execute(oRuntime, oTask);
            Assert.Equal("1", Dms.Sql("SELECT COUNT(*) FROM tblJobMetadata WHERE DisplayName = '" + sMeta + "'", "renrato_dms_master"));
        }
    
        // Job 9: Wait queues the DMS job that ends its wait (a day after the task's start) and keeps waiting.
        [Fact]
        public void Wait_queues_the_job_that_ends_it_and_keeps_waiting()
        {
            Runtime oRuntime = Dms.NewRuntime(Dms.DocumentObject(1));
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "pause", "INTERVAL", 1, "INTERVAL_TYPE", "4", "OFFSET", 0, "STARTING_FROM", null }, "JOBID");
            oTask.ProcessID = 700000 + new Random().Next(99999);
            oTask.TaskID = 8;
            oTask.ScheduledStartTime = DateTime.Now.ToOADate();

            Assert.Equal(EnumTaskStatus.tskActive, ((IActivityRuntime)new Wait()).Execute(oRuntime, oTask));

            Assert.True(Convert.ToInt32(Dms.Output(oTask, "JOBID")) > 0);
            Assert.Equal("1", Dms.Sql("SELECT COUNT(*) FROM tblJobMetadata WHERE DisplayName = 'W" + oTask.ProcessID + "-T8'", "renrato_dms_master"));
        }

        // Job 9: run by the server, Wait counts its day from the task's start (STARTING_FROM empty), so the
        // process stays at the Wait with its job queued.
        [Fact]
        public void Wait_run_by_the_server_waits_a_day_from_the_task_start()
        {
            const string DEFINITION =
                "INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (90, 'Pause', 2, 0, 1, 0);" +
                "INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType, LookupTypeCode) VALUES " +
                "(90, 90, 'DmsObject', 'DmsObject', 1, NULL, 1, 1, 0, 0, 0, 'dms.object');" +
                "INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES (90, 901, 2, 'Start', 'S901'), (90, 902, 3, 'End', 'S902');" +
                "INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES (91, 90, 'Pause', 1, 0, 'A91', 0, 'Activities.Wait');" +
                "INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES " +
                "(91, 91, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (92, 91, 'NAME', 'Name', 'pause', 1, 2, 0, 0, 0), (93, 91, 'INTERVAL', 'Interval', '1', 10, 2, 0, 0, 0)," +
                "(94, 91, 'INTERVAL_TYPE', 'Interval type', '4', 1, 2, 0, 0, 0), (95, 91, 'OFFSET', 'Offset', '0', 10, 2, 0, 0, 0), (96, 91, 'STARTING_FROM', 'Starting from', '', 9, 2, 0, 0, 0);" +
                "INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES " +
                "(91, 91, 'JOBID', 'Job', NULL, 10, 2, 0, 0, 3, 0);" +
                "INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES " +
                "(90, 91, 'T91', 2, 901, 1, 91, NULL), (90, 92, 'T92', 1, 91, 2, 902, NULL);";
            wkfeng.CWkfEngine oEngine = BridgeTests.StartServer(BridgeTests.NewServer("finv_wkf_wait", DEFINITION));
            try
            {
                int lProcess = oEngine.StartProcess(90, "pause", "1", "admin", "dms.user",
                    new System.Collections.Generic.Dictionary<string, object> { { "DmsObject", Dms.DocumentObject(Dms.NewDocument("finV wait")) } });
                Assert.True(lProcess > 0, oEngine.LastError);

                Assert.NotEqual(134217729, (int)oEngine.GetProcessByID(lProcess).ProcessState);
                Assert.Equal("1", Dms.Sql("SELECT COUNT(*) FROM tblWorkitems WHERE DATE(ScheduledStartTime) = CURDATE() AND FKProcInstanceID = " + lProcess, "finv_wkf_wait"));
                Assert.Equal("1", Dms.Sql("SELECT COUNT(*) FROM tblJobMetadata WHERE DisplayName LIKE 'W" + lProcess + "-T%'", "renrato_dms_master"));
            }
            finally
            {
                oEngine.Stop();
            }
        }
    }
}
