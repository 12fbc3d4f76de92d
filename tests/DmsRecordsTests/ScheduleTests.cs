/*
 * Schedules, job metadata and jobs in the master DB through CSchedular on MariaDB.
 */
using System;
using System.Collections.Generic;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class ScheduleTests
    {
        private static List<DateTime> Dates(CCalanderEvents poEvents)
        {
            List<DateTime> loDates = new List<DateTime>();
            foreach (CCalanderEvent loEvent in poEvents)
                loDates.Add(loEvent.EventDate);
            return loDates;
        }

        private static CSchedule Daily(int plEveryDays, DateTime ptStart, int plHour)
        {
            CSchedule loSchedule = new CSchedule();
            loSchedule.Name = DmsSession.UniqueName("schedule");
            loSchedule.SetScheduleType(ScheduleTypeEnum.stDaily);
            loSchedule.OccurenceInterval = plEveryDays;
            loSchedule.ScheduleStartDate = ptStart;
            // The time of day of a run is an OLE time value, a date on day 0.
            loSchedule.RepetationStartTime = DateTime.FromOADate(0).AddHours(plHour);
            return loSchedule;
        }

        [Fact]
        public void ScheduleAndJob_CreatedListedNextOccurrence_StateChanged()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CSchedular loScheduler = new CSchedular();
                loScheduler.MasterDB = loSession.Session.MasterDB;
                CJobMetadata loMetadata = new CJobMetadata();
                loMetadata.Name = DmsSession.UniqueName("job");
                loMetadata.Description = "DmsRecordsTests";
                loMetadata.JobTypeMask = JobTypeMaskEnum.jtmItemFilter;
                CDispatureGeneral loDispature = new CDispatureGeneral();
                loDispature.DispatureID = "recR";
                loDispature.JobID = "recR.job";
                loMetadata.Dispature = loDispature;
                CSchedule loSchedule = Daily(2, new DateTime(2031, 3, 1), 8);
                CJob loJob = new CJob();
                try
                {
                    int llMetadata = loScheduler.SaveJobMetadata(loMetadata);
                    Assert.True(llMetadata > 0);
                    int llSchedule = loScheduler.SaveSchedule(loSchedule);
                    Assert.True(llSchedule > 0);
                    CSchedule loRead = loScheduler.RetriveSchedule(llSchedule);
                    Assert.Equal(loSchedule.Name, loRead.Name);
                    Assert.Equal((int)ScheduleTypeEnum.stDaily, loRead.ScheduleType.Value);

                    // Every second day at 08:00 from 1 March: asked from 2 March 09:00, the next run is 3 March 08:00.
                    Assert.Equal(new[] { new DateTime(2031, 3, 3, 8, 0, 0) }, Dates(loScheduler.NextOccurence(loRead, new DateTime(2031, 3, 2, 9, 0, 0))));
                    Assert.Equal(new[] { new DateTime(2031, 3, 1, 8, 0, 0) }, Dates(loScheduler.NextOccurence(loRead, new DateTime(2031, 2, 1))));
                    Assert.Equal(new[] { new DateTime(2031, 3, 1, 8, 0, 0), new DateTime(2031, 3, 3, 8, 0, 0), new DateTime(2031, 3, 5, 8, 0, 0), new DateTime(2031, 3, 7, 8, 0, 0) },
                        Dates(loScheduler.Occurences(loRead, new DateTime(2031, 3, 1), new DateTime(2031, 3, 8))));
                    Assert.Equal(new[] { new DateTime(2031, 3, 5, 8, 0, 0) }, Dates(loScheduler.Occurences(loRead, new DateTime(2031, 3, 3, 8, 0, 1), new DateTime(2031, 3, 6))));

                    loJob.BindToJobMetadata(loMetadata);
                    loJob.BindToSchedule(loRead);
                    loJob.SetJobType(JobTypeEnum.jtScheduleBased);
                    loJob.SetPriority(JobPriorityEnum.jpNormal);
                    loJob.SetCreatorType(JobCreatorTypeEnum.ctUser);
                    loJob.StartDate = new DateTime(2031, 3, 1, 8, 0, 0);
                    loJob.DBGUID = loSession.DB.GUID;
                    int llJob = loScheduler.SaveJob(loJob);
                    Assert.True(llJob > 0);

                    CQuery loQuery = new CQuery();
                    loQuery.EntityName = "tblJobQueue";
                    loQuery.MaxRows = -1;
                    loQuery.Criteria = new ConditionExpression();
                    loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "JobMetadataID", Operator = ConditionOperatorEnum.dcoEqualto, Value = llMetadata.ToString(), ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftInteger });
                    CJobQueue loJobs = loScheduler.BulkRetriveJobs(loQuery);
                    Assert.Equal(1, loJobs.Count);
                    Assert.Equal(llJob, loJobs.Item(0).OID);

                    Assert.True(loScheduler.SetJobStatus(loJob, JobStatusEnum.jsInQueue));
                    Assert.True(loScheduler.SetJobPriority(loJob, JobPriorityEnum.jpHigh));
                    Assert.True(loScheduler.SetJobState(loJob, 3, "step three"));
                    CJob loReadJob = loScheduler.RetriveJob(llJob);
                    Assert.Equal((int)JobStatusEnum.jsInQueue, loReadJob.JobStatus.Value);
                    Assert.Equal((int)JobPriorityEnum.jpHigh, loReadJob.Priority.Value);
                    Assert.Equal(3, loReadJob.JobState.Value);
                    Assert.Equal(llSchedule, loReadJob.Schedule.EntityID);
                    Assert.Equal(llMetadata, loReadJob.JobMetadata.EntityID);
                }
                finally
                {
                    if (loJob.OID != 0)
                        Assert.True(loScheduler.DeleteJob(loJob, "DmsRecordsTests"));
                    if (loSchedule.OID != 0)
                        Assert.True(loScheduler.DeleteSchedule(loSchedule, "DmsRecordsTests"));
                    if (loMetadata.OID != 0)
                        Assert.True(loScheduler.DeleteJobMetadata(loMetadata, "DmsRecordsTests"));
                }
            }
        }

        [Fact]
        public void ExpiringSchedule_ListsEveryRunUpToItsEndDate()
        {
            CSchedular loScheduler = new CSchedular();
            CSchedule loSchedule = Daily(1, new DateTime(2031, 3, 1), 8);
            loSchedule.ScheduleExpires = true;
            loSchedule.ScheduleEndDate = new DateTime(2031, 3, 4);
            // Asked after the run of 2 March, the next run is the one of 3 March.
            Assert.Equal(new[] { new DateTime(2031, 3, 3, 8, 0, 0) }, Dates(loScheduler.NextOccurence(loSchedule, new DateTime(2031, 3, 2, 9, 0, 0))));
            Assert.Equal(new[] { new DateTime(2031, 3, 1, 8, 0, 0), new DateTime(2031, 3, 2, 8, 0, 0), new DateTime(2031, 3, 3, 8, 0, 0) },
                Dates(loScheduler.Occurences(loSchedule, new DateTime(2031, 3, 1), new DateTime(2031, 3, 10))));
        }

        [Fact]
        public void SavedScheduleSetInactive_IsStoredInactive()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CSchedular loScheduler = new CSchedular();
                loScheduler.MasterDB = loSession.Session.MasterDB;
                CSchedule loSchedule = Daily(1, new DateTime(2031, 3, 1), 8);
                try
                {
                    int llSchedule = loScheduler.SaveSchedule(loSchedule);
                    Assert.True(loScheduler.RetriveSchedule(llSchedule).IsActive);
                    loSchedule.IsActive = false;
                    Assert.Equal(llSchedule, loScheduler.SaveSchedule(loSchedule));
                    Assert.False(loScheduler.RetriveSchedule(llSchedule).IsActive);
                }
                finally
                {
                    if (loSchedule.OID != 0)
                        Assert.True(loScheduler.DeleteSchedule(loSchedule, "DmsRecordsTests"));
                }
            }
        }

        [Fact]
        public void InactiveScheduleHasNoRuns_AndAJobIsRefusedAsSchedule()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CSchedular loScheduler = new CSchedular();
                loScheduler.MasterDB = loSession.Session.MasterDB;
                CSchedule loSchedule = Daily(1, new DateTime(2031, 3, 1), 8);
                loSchedule.IsActive = false;
                Assert.Empty(Dates(loScheduler.NextOccurence(loSchedule, new DateTime(2031, 3, 2))));
                Assert.Throws<Exception>(() => loScheduler.NextOccurence(new CJob(), new DateTime(2031, 3, 2)));
            }
        }
    }
}
