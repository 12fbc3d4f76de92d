/*
 * Retention labels (master DB, CRetentionManager) with a schedule-based disposal policy, and record
 * series (data DB, CRecordSeriesManager) on MariaDB.
 */
using System;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class RetentionTests
    {
        private static CJobQueue JobsOf(CSchedular poScheduler, int plJobMetadataID)
        {
            CQuery loQuery = new CQuery();
            loQuery.EntityName = "tblJobQueue";
            loQuery.MaxRows = -1;
            loQuery.Criteria = new ConditionExpression();
            loQuery.Criteria.Conditions.Add(new Condition() { AttributeName = "JobMetadataID", Operator = ConditionOperatorEnum.dcoEqualto, Value = plJobMetadataID.ToString(), ValueType = ConditionFieldValueTypeEnum.dcfvtConstant, AttributeType = DBFieldTypeEnum.ftInteger });
            return poScheduler.BulkRetriveJobs(loQuery);
        }

        [Fact]
        public void LabelPublishedQueuesItsNextRun_SeriesBoundAndMarkedAsRecord()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CEntity loEntity = null;
                CRetentionManager loRetentionMgr = new CRetentionManager();
                loRetentionMgr.MasterDB = loSession.Session.MasterDB;
                CSchedular loScheduler = new CSchedular();
                loScheduler.MasterDB = loSession.Session.MasterDB;
                CRecordSeriesManager loSeriesMgr = new CRecordSeriesManager();
                loSeriesMgr.DB = loSession.DB;
                CRetentionLabel loLabel = new CRetentionLabel();
                CRLScheduleBasedDisposal loPolicy = new CRLScheduleBasedDisposal();
                CRecordSeries loSeries = new CRecordSeries();
                try
                {
                    loEntity = DataItemTests.EntityWithTitle(loSession, "Kept");
                    CDataManager loDataMgr = new CDataManager();
                    loDataMgr.DB = loSession.DB;
                    CDataListItem loItem = DataItemTests.NewItem(loDataMgr, loEntity, "kept 1");

                    loLabel.Name = DmsSession.UniqueName("label");
                    loLabel.Description = "DmsRecordsTests";
                    loPolicy.DBGUID = loSession.DB.GUID;
                    loPolicy.EntityTypeCode = loEntity.EntityTypeCode;
                    loPolicy.EntityType = Renrato.Dms.CalloutBase.CalloutEntityTypeEnum.DataList;
                    loPolicy.Schedule.Name = DmsSession.UniqueName("disposal");
                    loPolicy.Schedule.SetScheduleType(ScheduleTypeEnum.stDaily);
                    loPolicy.Schedule.OccurenceInterval = 1;
                    loPolicy.Schedule.ScheduleStartDate = new DateTime(2031, 1, 1);
                    loPolicy.Schedule.RepetationStartTime = DateTime.FromOADate(0).AddHours(2);
                    loLabel.DisposalPolicy = loPolicy;
                    loLabel.LabelValidity = new CLabelValidityNeverExpires();
                    loLabel.RetentionInterval = 1;
                    loLabel.SetRetentionIntervalType(IntervalTypeEnum.ritYears);
                    int llLabel = loRetentionMgr.SaveRetentionLabel(loLabel);
                    Assert.True(llLabel > 0);
                    Assert.False(loRetentionMgr.RetriveRetentionLabel(llLabel).IsPublished);

                    Assert.True(loRetentionMgr.PublishRetentionLabel(loLabel));
                    Assert.True(loRetentionMgr.RetriveRetentionLabel(llLabel).IsPublished);
                    CJobQueue loJobs = JobsOf(loScheduler, loPolicy.JobMetadata.OID);
                    Assert.Equal(1, loJobs.Count);
                    Assert.Equal(new DateTime(2031, 1, 1, 2, 0, 0), loJobs.Item(0).StartDate);
                    Assert.Equal(loPolicy.Schedule.OID, loJobs.Item(0).Schedule.EntityID);
                    // A published label cannot be changed.
                    loLabel.Description = "changed";
                    Assert.Equal(0, loRetentionMgr.SaveRetentionLabel(loLabel));
                    Assert.True(loRetentionMgr.UnPublishRetentionLabel(loLabel));
                    Assert.False(loRetentionMgr.RetriveRetentionLabel(llLabel).IsPublished);

                    loSeries.Name = DmsSession.UniqueName("series");
                    loSeries.SetEntityTypeCode(loEntity.EntityTypeCode);
                    Assert.True(loSeriesMgr.SaveRecordSeries(loSeries) > 0);
                    Assert.Equal((int)RecordSeriesStatusEnum.rsActive, loSeries.Status.Value);
                    Assert.True(loSeriesMgr.BindToRecordSeries(loSeries, loItem));
                    Assert.Equal(loSeries.OID, loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, loItem.OID).RecordSeries.EntityID);
                    Assert.True(loSeriesMgr.MarkAsRecord(loSeries));
                    Assert.Equal((int)CDataListItem.DataListStatusEnum.dsRecord, loDataMgr.RetriveDataListItem(loEntity.EntityTypeCode, loItem.OID).Status.Value);
                    Assert.Equal((int)RecordSeriesStatusEnum.rsMarkedAsRecord, loSeriesMgr.RetriveRecordSeries(loSeries.OID).Status.Value);
                }
                finally
                {
                    if (loSeries.OID != 0)
                        loSeriesMgr.DeleteRecordSeries(loSeries, "DmsRecordsTests");
                    if (loLabel.OID != 0)
                    {
                        foreach (CJob loJob in JobsOf(loScheduler, loPolicy.JobMetadata.OID))
                            loScheduler.DeleteJob(loJob, "DmsRecordsTests");
                        loRetentionMgr.DeleteRetentionLabel(loLabel, "DmsRecordsTests");
                    }
                    loSession.DropEntity(loEntity);
                }
            }
        }

        [Fact]
        public void SystemDefinedSchedule_LoadsAsSystemDefined_AndIsNotDeleted()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CSchedular loScheduler = new CSchedular();
                loScheduler.MasterDB = loSession.Session.MasterDB;
                CSchedule loSchedule = new CSchedule();
                loSchedule.Name = DmsSession.UniqueName("system");
                loSchedule.SetScheduleType(ScheduleTypeEnum.stDaily);
                loSchedule.OccurenceInterval = 1;
                loSchedule.ScheduleStartDate = new DateTime(2031, 1, 1);
                loSchedule.IsSystemDefined = true;
                CSchedule loLoaded = loScheduler.RetriveSchedule(loScheduler.SaveSchedule(loSchedule));
                try
                {
                    Assert.True(loLoaded.IsSystemDefined);
                    Assert.False(loScheduler.DeleteSchedule(loLoaded, "DmsRecordsTests"));
                }
                finally
                {
                    loLoaded.IsSystemDefined = false;
                    loScheduler.DeleteSchedule(loLoaded, "DmsRecordsTests");
                }
            }
        }

        private static CRLScheduleBasedDisposal DailyDisposal(DmsSession poSession)
        {
            CRLScheduleBasedDisposal loPolicy = new CRLScheduleBasedDisposal();
            loPolicy.DBGUID = poSession.DB.GUID;
            loPolicy.EntityTypeCode = 2;
            loPolicy.Schedule.Name = DmsSession.UniqueName("disposal");
            loPolicy.Schedule.SetScheduleType(ScheduleTypeEnum.stDaily);
            loPolicy.Schedule.OccurenceInterval = 1;
            loPolicy.Schedule.ScheduleStartDate = new DateTime(2031, 1, 1);
            return loPolicy;
        }

        [Fact]
        public void LabelGivenANewPolicyAfterItsInsert_IsSavedAgain()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CRetentionManager loRetentionMgr = new CRetentionManager();
                loRetentionMgr.MasterDB = loSession.Session.MasterDB;
                CRetentionLabel loLabel = new CRetentionLabel();
                try
                {
                    loLabel.Name = DmsSession.UniqueName("label");
                    loLabel.DisposalPolicy = DailyDisposal(loSession);
                    loLabel.LabelValidity = new CLabelValidityNeverExpires();
                    loLabel.RetentionInterval = 1;
                    loLabel.SetRetentionIntervalType(IntervalTypeEnum.ritYears);
                    int llLabel = loRetentionMgr.SaveRetentionLabel(loLabel);
                    Assert.True(llLabel > 0);
                    CRLScheduleBasedDisposal loNewPolicy = DailyDisposal(loSession);
                    loLabel.DisposalPolicy = loNewPolicy;
                    Assert.Equal(llLabel, loRetentionMgr.SaveRetentionLabel(loLabel));
                    CSchedular loScheduler = new CSchedular();
                    loScheduler.MasterDB = loSession.Session.MasterDB;
                    Assert.Equal(loNewPolicy.Schedule.Name, loScheduler.RetriveSchedule(loNewPolicy.Schedule.OID).Name);
                }
                finally
                {
                    if (loLabel.OID != 0)
                        loRetentionMgr.DeleteRetentionLabel(loLabel, "DmsRecordsTests");
                }
            }
        }

        [Fact]
        public void DateBasedLabelSavedWithItsExpiryDate()
        {
            using (DmsSession loSession = new DmsSession())
            {
                CRetentionManager loRetentionMgr = new CRetentionManager();
                loRetentionMgr.MasterDB = loSession.Session.MasterDB;
                CRetentionLabel loLabel = new CRetentionLabel();
                CRLScheduleBasedDisposal loPolicy = new CRLScheduleBasedDisposal();
                try
                {
                    loLabel.Name = DmsSession.UniqueName("label");
                    loPolicy.DBGUID = loSession.DB.GUID;
                    loPolicy.EntityTypeCode = 2;
                    loPolicy.Schedule.Name = DmsSession.UniqueName("disposal");
                    loPolicy.Schedule.SetScheduleType(ScheduleTypeEnum.stDaily);
                    loPolicy.Schedule.OccurenceInterval = 1;
                    loPolicy.Schedule.ScheduleStartDate = new DateTime(2031, 1, 1);
                    loLabel.DisposalPolicy = loPolicy;
                    CLabelValidityDateBased loValidity = new CLabelValidityDateBased();
                    loValidity.ActivationDate = DateTime.Today;
                    loValidity.ExpiryDate = DateTime.Today.AddYears(1);
                    loLabel.LabelValidity = loValidity;
                    loLabel.RetentionInterval = 1;
                    loLabel.SetRetentionIntervalType(IntervalTypeEnum.ritYears);
                    int llLabel = loRetentionMgr.SaveRetentionLabel(loLabel);
                    Assert.True(llLabel > 0);
                    Assert.Equal(DateTime.Today.AddYears(1), loRetentionMgr.RetriveRetentionLabel(llLabel).LabelValidity.ExpiryDate);
                }
                finally
                {
                    if (loLabel.OID != 0)
                        loRetentionMgr.DeleteRetentionLabel(loLabel, "DmsRecordsTests");
                }
            }
        }
    }
}
