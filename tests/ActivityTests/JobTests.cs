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
    }
}
