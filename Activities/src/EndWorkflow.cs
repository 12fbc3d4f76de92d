/*
 * Queues a DMS job for the current workflow task unless the task already refers to an existing
 * one. Execute checks the JOBID task parameter; if it is set, non-zero and GetJobByID returns a
 * job, nothing is created. Otherwise it adds a JobMetadata entity whose dispatch string names the
 * process and task. It then adds a Job entity that points at that metadata's new id and stores the
 * job id back in JOBID. On every path the task returns completed after writing one transaction log
 * line.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using wkflib;
using LibDmsSvr20;
using LogHelper;

namespace Activities
{
    /// <summary>
    /// Exposed to COM under the ProgId below. Initialize is empty, and EvaluateCompositeTask
    /// returns failed regardless of its input.
    /// </summary>
    [ComVisible(true)]
    [Guid("F7FB6F17-7399-45cc-9D75-1634314BC468")]
    [ProgId("Activities.EndWorkflow")]
    public class EndWorkflow : IActivityRuntime
    {
        private const string JOB_ENTITY = "Job";
        private const string JOBMETADATA_ENTITY = "JobMetadata";
        private const string RECORDSERIES_ENTITY = "RecordSeries";
        private const string DATA_ENTITY = "DataEntity";
        private const string DOC_ENTITY = "Document";

        /// <summary>
        /// Keys into the Job entity's Attributes collection, each set when a new job is built.
        /// </summary>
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

        /// <summary>
        /// Keys into the JobMetadata entity's Attributes collection.
        /// </summary>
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
            return EnumCompositeTaskStatus.ctsFailed;
        }

        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            Log(LogType.ltMethodStartEnd, null, null, "BEGIN");
            // Fetched before the service check and used in the transaction log without a null
            // check.
            IProcessInstanceContext oProcessInstanceContext = vRuntime.GetProcessInstanceContext(vTaskContext.ProcessID);
            CDmsService pService = null;
            bool jobExists = false;
            int iNewJobID = 0;
            CLookup jobLookup = null;
            CDmsEntity oDmsEntity = null;
            int dmsObjectID;
            // Without a DmsService no job is looked up or created, yet the transaction log is
            // still written and the task completes.
            IService vService = vRuntime.GetService("DmsService");
            if (vService != null)
            {
                jobExists = false;
                iNewJobID = 0;
                if ((!vTaskContext.ParameterValues.Item("JOBID").IsNull) && Convert.ToDouble(vTaskContext.ParameterValues.Item("JOBID").Value) != 0)
                {
                    jobLookup = new CLookup();
                    jobLookup.EntityID = Convert.ToInt32(vTaskContext.ParameterValues.Item("JOBID").Value);
                    jobLookup.EntityTypeCode = 61;
                    jobLookup.EntityType = JOB_ENTITY;
                    pService = (CDmsService)vService;
                    oDmsEntity = pService.GetJobByID(jobLookup);
                    // A null result means the stored id no longer resolves to a job, so a new job
                    // is created below and JOBID is overwritten.
                    if (oDmsEntity != null)
                    {
                        jobExists = true;
                    }
                }
                if (!jobExists)
                {
                    pService = (CDmsService)vService;
                    oDmsEntity = pService.NewDmsEntity(JOBMETADATA_ENTITY);
                    // The display name joins the process and task ids: process 12, task 3 gives
                    // W12-T3. The dispature xml for the same ids is
                    // workflow.id=12;workflow.taskid=3.
                    oDmsEntity.Attributes[ATTR_JOBMETADATA_DISPLAYNAME].Value = "W" + vTaskContext.ProcessID.ToString() + "-T" + vTaskContext.TaskID.ToString();
                    oDmsEntity.Attributes[ATTR_JOBMETADATA_JOBTYPEMASK].Value = 0;
                    oDmsEntity.Attributes[ATTR_JOBMETADATA_JOBID].Value = "2";
                    oDmsEntity.Attributes[ATTR_JOBMETADATA_DISPATUREID].Value = "WORKFLOW_DISPATURE";
                    oDmsEntity.Attributes[ATTR_JOBMETADATA_DISPATUREXML].Value = "workflow.id=" + vTaskContext.ProcessID.ToString() + ";workflow.taskid=" + vTaskContext.TaskID.ToString();
                    // The metadata has to be added first, because its returned id is what the
                    // Job's metadata lookup is set to below.
                    dmsObjectID = pService.AddDmsEntity(oDmsEntity);

                    oDmsEntity = pService.NewDmsEntity(JOB_ENTITY);
                    oDmsEntity = pService.NewDmsEntity(JOB_ENTITY);
                    oDmsEntity.Attributes[ATTR_JOB_TYPE].Value = 1;
                    oDmsEntity.Attributes[ATTR_JOB_STATUS].Value = 0;
                    oDmsEntity.Attributes[ATTR_JOB_STATE].Value = 0;
                    oDmsEntity.Attributes[ATTR_JOB_PRIORITY].Value = 1; // normal
                    oDmsEntity.Attributes[ATTR_JOB_CREATORTYPE].Value = 3; // workflow
                    oDmsEntity.Attributes[ATTR_JOB_DBGUID].Value = "";
                    // The creator lookup is pointed at this task's id.
                    CLookupAttribute oCreator = (CLookupAttribute)oDmsEntity.Attributes[ATTR_JOB_CREATOR];
                    oCreator.EntityID = vTaskContext.TaskID;
                    oCreator.Name = "";
                    oCreator.EntityTypeCode = -14;
                    // Schedule is marked null rather than given a value.
                    oDmsEntity.Attributes[ATTR_JOB_SCHEDULE].IsNullValue = true;
                    CLookupAttribute oMetadata = (CLookupAttribute)oDmsEntity.Attributes[ATTR_JOB_METADATA];
                    oMetadata.EntityID = dmsObjectID;
                    oMetadata.EntityTypeCode = 58; //dmCAJobMetadata
                    // The job becomes due immediately: it starts now and ends ten days later.
                    oDmsEntity.Attributes[ATTR_JOB_STARTDATE].Value = DateTime.Now;
                    oDmsEntity.Attributes[ATTR_JOB_ENDDATE].Value = DateTime.Now.AddDays(10); //dmlCATableJobMaxDuration
                    oDmsEntity.Attributes[ATTR_JOB_PARAMETERXML].Value = "";
                    oDmsEntity.Attributes[ATTR_JOB_ERRORDETAILS].Value = "";
                    oDmsEntity.Attributes[ATTR_JOB_FAILURECOUNT].Value = 0;
                    iNewJobID = pService.AddDmsEntity(oDmsEntity);
                    // Writing the id back lets a later run of this activity find the job and skip
                    // creating another one.
                    vTaskContext.ParameterValues.Item("JOBID").Value = iNewJobID;
                }
            }
            // The message is formatted here, so Log is called with no extra arguments.
            Log(LogType.ltTransactionStartEnd, null, null, String.Format("WkfInstanceName={0}|WkfInstanceID={1}|Activity={2}({3})|User={4}"
                                           , oProcessInstanceContext.ProcessName
                                           , oProcessInstanceContext.ProcessID
                                           , "EndWorkflow"
                                           , vTaskContext.Properties.Item("NAME").Value
                                           , vTaskContext.ResourceName));
            Log(LogType.ltInfo, null, null, "Result: {0}", EnumTaskStatus.tskCompleted);
            Log(LogType.ltMethodStartEnd, null, null, "END");
            return EnumTaskStatus.tskCompleted;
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
