/*
 * Keeps a workflow task active until a computed due time has passed, and queues a DMS job for that
 * time. Execute picks a base date, which is the STARTING_FROM property or else the scheduled start
 * capped at now. It adds INTERVAL units of INTERVAL_TYPE and then OFFSET hours, and completes at
 * once if now has reached that time. Otherwise it looks up the job stored in the JOBID task
 * parameter and, if found, uses that job's start date as the due time. If no job is found, it
 * creates a JobMetadata and Job pair due at the computed time and records the job id in JOBID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using wkflib;
using LibDmsSvr20;
using System.Threading;
using System.Globalization;
using LogHelper;

namespace Activities
{
    /// <summary>
    /// Exposed to COM under the ProgId below. Initialize is empty, and EvaluateCompositeTask
    /// returns completed regardless of its input.
    /// </summary>
    [ComVisible(true)]
    [Guid("7E2E8731-2FCE-49db-B5EF-2E00C334FD2C")]
    [ProgId("Activities.Wait")]
    public class Wait : IActivityRuntime
    {
        /// <summary>
        /// Interval unit codes. INTERVAL_TYPE is either one of these numbers written as digits, or
        /// a name that the DMS service turns into a number.
        /// </summary>
        enum IntervalTypeEnum
        {
            ritNotset = 0,
            ritYears = 1,
            ritMonths = 2,
            ritWeeks = 3,
            ritDays = 4,
            ritHours = 5,
            ritMinutes = 6,
            ritSeconds = 7,
        }

        /// <summary>
        /// Entity names and attribute keys used when looking up or building the job and its
        /// metadata.
        /// </summary>
        private const string JOB_ENTITY = "Job";
        private const string JOBMETADATA_ENTITY = "JobMetadata";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        private const string ATTR_JOB_TYPE = "Job Type";
        private const string ATTR_JOB_STATUS = "Status";
        private const string ATTR_JOB_STATE = "State";
        private const string ATTR_JOB_PRIORITY = "Priority";
        private const string ATTR_JOB_CREATORTYPE = "CreatorType";
        private const string ATTR_JOB_DBGUID = "DBGuid";
        private const string ATTR_JOB_CREATOR = "CreatorObject";
        private const string ATTR_JOB_SCHEDULE = "Schedule";
        private const string ATTR_JOB_METADATA = "JobMetadata";
        private const string ATTR_JOB_STARTDATE = "Start Date";
        private const string ATTR_JOB_ENDDATE = "End Date";
        private const string ATTR_JOB_PARAMETERXML = "Parameter Xml";
        private const string ATTR_JOB_ERRORDETAILS = "Error Details";
        private const string ATTR_JOB_FAILURECOUNT = "Failure Count";

        private const string ATTR_JOBMETADATA_DISPLAYNAME = "Display Name";
        private const string ATTR_JOBMETADATA_JOBTYPEMASK = "Job Type Mask";
        private const string ATTR_JOBMETADATA_JOBID = "Job Id";
        private const string ATTR_JOBMETADATA_DISPATUREID = "Dispature Id";
        private const string ATTR_JOBMETADATA_XML = "JobMetadata Xml";
        private const string ATTR_JOBMETADATA_DISPATUREXML = "Dispature Xml";

        /// <summary>
        /// Created on first use by Log.
        /// </summary>
        private LogWrapper _logWrapper;
        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
        }

        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            return EnumCompositeTaskStatus.ctsCompleted;
        }

        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.ltMethodStartEnd, null, null, "BEGIN");
            CDmsService pService = null;
            bool jobExists = false;
            int iNewJobID = 0;
            CLookup jobLookup = null;
            CDmsEntity oDmsEntity = null;
            IProcessInstanceContext oProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);

            int dmsObjectID;
            // OLE Automation date 0 serves as the unset value; STARTING_FROM is compared against
            // it below.
            DateTime dNextStart = DateTime.FromOADate(0);
            bool bResult = false;
            DateTime dBaseDate = DateTime.FromOADate(0);
            int iInterval = 0;
            string sIntervalType = string.Empty;
            IntervalTypeEnum iParameterValue = IntervalTypeEnum.ritNotset;
            int iOffsetHours = 0;

            IService vService = vRuntime.GetService("DmsService");
            if (vService != null)
            {
                jobExists = false;
                iNewJobID = 0;
                // STARTING_FROM counts as unset when it is null or equals OLE date 0. The base is
                // then the task's scheduled start, an OLE date number, clamped to now if it lies
                // in the future.
                if ((vTaskContext.Properties.Item("STARTING_FROM").IsNull) || (Convert.ToDateTime(vTaskContext.Properties.Item("STARTING_FROM").Value) == DateTime.FromOADate(0)))
                {
                    dBaseDate = DateTime.FromOADate(vTaskContext.ScheduledStartTime) > DateTime.Now ? DateTime.Now : DateTime.FromOADate(vTaskContext.ScheduledStartTime);
                }
                else
                {
                    // The value is unboxed directly, so here it must be stored as a DateTime, not
                    // merely convertible to one.
                    dBaseDate = (DateTime)vTaskContext.Properties.Item("STARTING_FROM").Value;
                }
                Log(LogType.ltInfo, null, null, "Base date: {0}", dBaseDate.ToString("yyyy-MM-dd HH:mm:ss"));
                // INTERVAL must convert to an int, and INTERVAL_TYPE must be non-null for the
                // ToString call that follows.
                iInterval = Convert.ToInt32(vTaskContext.Properties.Item("INTERVAL").Value);
                Log(LogType.ltInfo, null, null, "Interval: {0}", iInterval);
                sIntervalType = vTaskContext.Properties.Item("INTERVAL_TYPE").Value.ToString();
                Log(LogType.ltInfo, null, null, "IntervalType: {0}", sIntervalType);
                Log(LogType.ltTransactionStartEnd, null, null, String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}|StartDate={5}|Interval={6}|IntervalType={7}"
                                                , oProcessInstanceContext.ProcessName
                                                , oProcessInstanceContext.ProcessID
                                                , "Wait"
                                                , vTaskContext.Properties.Item("NAME").Value
                                                , vTaskContext.ResourceName
                                                , dBaseDate.ToString("yyyy-MM-dd HH:mm:ss")
                                                , iInterval
                                                , sIntervalType
												));

                // NumberStyles.None accepts digits only, with no sign, spaces or separators. So
                // "4" is taken as a number, while "Days" or "-4" goes to the service lookup.
                var parseStyle = NumberStyles.None;
                var nfi = CultureInfo.CurrentCulture.NumberFormat;
                double v;
                if (!double.TryParse(sIntervalType, parseStyle, nfi, out v))
                {
                    pService = (CDmsService)vService;
                    // The service returns an id for the name. The enum cast does not check range,
                    // so an id with no matching member falls to the default branch of the switch.
                    iParameterValue = (IntervalTypeEnum)pService.GetIntervalTypeID(sIntervalType);
                    pService = null;
                }
                else
                {
                    // A digit string too large for an int parses as a double above but makes
                    // Convert.ToInt32 throw OverflowException here.
                    iParameterValue = (IntervalTypeEnum)Convert.ToInt32(sIntervalType);
                }

                // Used when the type is unset or unrecognised: the due time then starts from now
                // instead of the base date, and only the offset is added.
                dNextStart = DateTime.Now;
                switch (iParameterValue)
                {
                    // Each branch adds the interval to the base date. For example, a base of 10:00
                    // with interval 3 and type 5 (hours) gives 13:00.
                    case IntervalTypeEnum.ritDays:
                        sIntervalType = "d";
                        dNextStart = dBaseDate.AddDays(iInterval);
                        break;
                    case IntervalTypeEnum.ritHours:
                        sIntervalType = "h";
                        dNextStart = dBaseDate.AddHours(iInterval);
                        break;
                    case IntervalTypeEnum.ritMinutes:
                        sIntervalType = "n";
                        dNextStart = dBaseDate.AddMinutes(iInterval);
                        break;
                    case IntervalTypeEnum.ritMonths:
                        sIntervalType = "m";
                        // AddMonths keeps the day of the month where it can. The 31st plus one
                        // month lands on the last day of a shorter month.
                        dNextStart = dBaseDate.AddMonths(iInterval);
                        break;
                    case IntervalTypeEnum.ritSeconds:
                        sIntervalType = "s";
                        dNextStart = dBaseDate.AddSeconds(iInterval);
                        break;
                    case IntervalTypeEnum.ritWeeks:
                        sIntervalType = "ww";
                        // Adds seven days per week through the current thread culture's calendar.
                        dNextStart = Thread.CurrentThread.CurrentCulture.Calendar.AddWeeks(dBaseDate, iInterval);
                        break;
                    case IntervalTypeEnum.ritYears:
                        sIntervalType = "yyyy";
                        dNextStart = dBaseDate.AddYears(iInterval);
                        break;
                    default:
                        sIntervalType = "";
						break;
				}

                // The offset is in hours and may be negative. A due time of 13:00 with offset -2
                // becomes 11:00.
                iOffsetHours = Convert.ToInt32(vTaskContext.Properties.Item("OFFSET").Value);
				Log(LogType.ltInfo, null, null, "OffsetInHours: {0}", iOffsetHours);
                dNextStart = dNextStart.AddHours(iOffsetHours);
				Log(LogType.ltInfo, null, null, "Ends on: {0}", dNextStart.ToString("yyyy-MM-dd HH:mm:ss"));
				Log(LogType.ltInfo, null, null, "Current Date Time: {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                // Compared against local time now. If the task is already due, no job is looked up
                // or created.
                bResult = DateTime.Now >= dNextStart;

                if (!bResult)
                {
                    Log(LogType.ltInfo, null, null, "Task not completed");
                    // A set, non-zero JOBID means an earlier run already queued a job.
                    if ((!vTaskContext.ParameterValues.Item("JOBID").IsNull) && Convert.ToDouble(vTaskContext.ParameterValues.Item("JOBID").Value) != 0)
                    {
                        Log(LogType.ltInfo, null, null, "Look for job ID: {0}", vTaskContext.ParameterValues.Item("JOBID").Value);
                        jobLookup = new CLookup();
                        jobLookup.EntityID = Convert.ToInt32(vTaskContext.ParameterValues.Item("JOBID").Value);
                        jobLookup.EntityTypeCode = 61;
                        jobLookup.EntityType = JOB_ENTITY;
                        pService = (CDmsService)vService;
                        oDmsEntity = pService.GetJobByID(jobLookup);
                        if (oDmsEntity != null)
                        {
                            Log(LogType.ltInfo, null, null, "Job with job ID: {0} exists", jobLookup.EntityID);
                            // The existing job's start date replaces the freshly computed due
                            // time, so changed task properties do not move a job that is already
                            // queued.
                            dNextStart = Convert.ToDateTime(oDmsEntity.Attributes[ATTR_JOB_STARTDATE].Value);
                            bResult = DateTime.Now >= dNextStart;
                            jobExists = true;
                        }
                        pService = null;
                    }
                    // Also reached when JOBID names a job that GetJobByID no longer returns; JOBID
                    // is then overwritten.
                    if (!jobExists)
                    {
                        pService = (CDmsService)vService;
                        oDmsEntity = pService.NewDmsEntity(JOBMETADATA_ENTITY);
                        // Process 12, task 3 gives W12-T3 here and
                        // workflow.id=12;workflow.taskid=3 in the dispature xml.
                        oDmsEntity.Attributes[ATTR_JOBMETADATA_DISPLAYNAME].Value = "W" + vTaskContext.ProcessID.ToString() + "-T" + vTaskContext.TaskID.ToString();
                        oDmsEntity.Attributes[ATTR_JOBMETADATA_JOBTYPEMASK].Value = 0;
                        oDmsEntity.Attributes[ATTR_JOBMETADATA_JOBID].Value = "4";
                        oDmsEntity.Attributes[ATTR_JOBMETADATA_DISPATUREID].Value = "WORKFLOW_DISPATURE";
                        oDmsEntity.Attributes[ATTR_JOBMETADATA_DISPATUREXML].Value = "workflow.id=" + vTaskContext.ProcessID.ToString() + ";workflow.taskid=" + vTaskContext.TaskID.ToString();
                        // The metadata is added first because its returned id is what the Job's
                        // metadata lookup points at.
                        dmsObjectID = pService.AddDmsEntity(oDmsEntity);
                        Log(LogType.ltInfo, null, null, "Added job metadata: {0}", dmsObjectID);

                        oDmsEntity = pService.NewDmsEntity(JOB_ENTITY);
                        oDmsEntity = pService.NewDmsEntity(JOB_ENTITY);
                        oDmsEntity.Attributes[ATTR_JOB_TYPE].Value = 1;
                        oDmsEntity.Attributes[ATTR_JOB_STATUS].Value = 0;
                        oDmsEntity.Attributes[ATTR_JOB_STATE].Value = 0;
                        oDmsEntity.Attributes[ATTR_JOB_PRIORITY].Value = 1; // normal
                        oDmsEntity.Attributes[ATTR_JOB_CREATORTYPE].Value = 3; // workflow
                        oDmsEntity.Attributes[ATTR_JOB_DBGUID].Value = "";
                        CLookupAttribute oCreator = (CLookupAttribute)oDmsEntity.Attributes[ATTR_JOB_CREATOR];
                        // Unlike the job built in EndWorkflow, this creator lookup is set to the
                        // process id rather than the task id.
                        oCreator.EntityID = vTaskContext.ProcessID;
                        oCreator.EntityTypeCode = -11;
                        oDmsEntity.Attributes[ATTR_JOB_SCHEDULE].IsNullValue = true;
                        CLookupAttribute oMetadata = (CLookupAttribute)oDmsEntity.Attributes[ATTR_JOB_METADATA];
                        oMetadata.EntityID = dmsObjectID;
                        oMetadata.Name = "";
                        oMetadata.EntityTypeCode = 58; //dmCAJobMetadata
                        // The job starts at the due time, and its end date is ten days after that.
                        oDmsEntity.Attributes[ATTR_JOB_STARTDATE].Value = dNextStart;
                        oDmsEntity.Attributes[ATTR_JOB_ENDDATE].Value = (DateTime)dNextStart.AddDays(10); //dmlCATableJobMaxDuration
                        oDmsEntity.Attributes[ATTR_JOB_PARAMETERXML].Value = "";
                        oDmsEntity.Attributes[ATTR_JOB_ERRORDETAILS].Value = "";
                        oDmsEntity.Attributes[ATTR_JOB_FAILURECOUNT].Value = 0;
                        iNewJobID = pService.AddDmsEntity(oDmsEntity);
                        // Stored so that a later run finds this job through the branch above
                        // instead of adding another one.
                        vTaskContext.ParameterValues.Item("JOBID").Value = iNewJobID;
                        Log(LogType.ltInfo, null, null, "Added end workflow job to queue");
                        pService = null;
                    }
                }
            }
            Log(LogType.ltInfo, null, null, "Result: {0}", (bResult ? EnumTaskStatus.tskCompleted : EnumTaskStatus.tskActive));
            Log(LogType.ltMethodStartEnd, null, null, "END");
            // Active is returned while the due time still lies ahead; completed is returned once
            // now has reached it.
            if (bResult)
            {
                return EnumTaskStatus.tskCompleted;
            }
            else
            {
                return EnumTaskStatus.tskActive;
            }
        }
        /// <summary>
        /// Builds the wrapper lazily, then forwards. The overload without args is used only when
        /// null is passed explicitly.
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }

            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
