using System;
using Xunit;

namespace ActivityTests
{
    public class JobTests
    {
        // From the server's start: EndWorkflow queues its DMS job (a workflow job with its metadata naming the
        // process and task) and hands back its ID.
        [Fact]
        public void EndWorkflow_queues_the_job_of_its_task()
        {
            using (ServerJob oJob = new ServerJob("acts_wkf_end", "Activities.EndWorkflow", Dms.DocumentObject(Dms.NewDocument("actS end"))))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.True(Convert.ToInt32(oJob.Output("JOBID")) > 0);
                string sTask = Dms.Sql("SELECT ActivityInstanceID FROM tblActivityInstance", oJob.DB);
                string sXml = Dms.Sql("SELECT DispatureMetadataXML FROM tblJobMetadata WHERE DisplayName = 'W" + oJob.ProcessID + "-T" + sTask + "'", "renrato_dms_master");
                Assert.Contains("<property name=\"workflow.id\" propertytype=\"2\" isnullvalue=\"False\" lookuptype=\"\" attribute=\"0\"><![CDATA[" + oJob.ProcessID + "]]>", sXml);
                Assert.Contains("<property name=\"workflow.taskid\" propertytype=\"2\" isnullvalue=\"False\" lookuptype=\"\" attribute=\"0\"><![CDATA[" + sTask + "]]>", sXml);
            }
        }

        // From the server's start: Wait counts its day from the task's start (STARTING_FROM empty), so the
        // process stays at the Wait with its job queued.
        [Fact]
        public void Wait_run_by_the_server_waits_a_day_from_the_task_start()
        {
            using (ServerJob oJob = new ServerJob("finv_wkf_wait", "Activities.Wait", Dms.DocumentObject(Dms.NewDocument("finV wait")),
                "INTERVAL", 1, "INTERVAL_TYPE", "4"))
            {
                Assert.NotEqual(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("1", Dms.Sql("SELECT COUNT(*) FROM tblWorkitems WHERE DATE(ScheduledStartTime) = CURDATE()", oJob.DB));
                Assert.Equal("1", Dms.Sql("SELECT COUNT(*) FROM tblJobMetadata WHERE DisplayName LIKE 'W" + oJob.ProcessID + "-T%'", "renrato_dms_master"));
            }
        }

        // From the server's start: Wait counts from a stored STARTING_FROM date; a day after a past date is over.
        [Fact]
        public void Wait_from_a_past_starting_date_is_over()
        {
            using (ServerJob oJob = new ServerJob("acts_wkf_wait_from", "Activities.Wait", Dms.DocumentObject(Dms.NewDocument("actS wait from")),
                "STARTING_FROM", new DateTime(2020, 3, 5), "INTERVAL", 1, "INTERVAL_TYPE", "4"))
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
        }
    }
}
