/*
 * CWkfEngine, the running of process instances: a process is started from a published definition,
 * its transitions are followed from the start switch (conditions parsed with the engine's own
 * tables and rules, evaluated over GlobalParameters), each activity gets an activity instance
 * (CTask) whose handler is loaded through CActivityHandlerAdpatorFactory, human tasks get one
 * workitem per allocated resource, AND/OR/XOR splits open paths that their joins close, and the
 * end switch ends the process. States go through modPolicy.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Renrato.Parser.Base;
using LogHelper;
using WkfHelper;
using wkflib;

namespace wkfeng
{
    public partial class CWkfEngine
    {
        private const int SWITCH_START = 2;
        private const int SWITCH_END = 3;
        private const int SWITCH_ANDSPLIT = 4;
        private const int SWITCH_ORSPLIT = 5;
        private const int SWITCH_XORSPLIT = 6;
        private const int SWITCH_NULLSPLIT = 7;
        private const int SWITCH_ANDJOIN = 8;
        private const int SWITCH_ORJOIN = 9;
        private const int SWITCH_XORJOIN = 10;
        private const int SWITCH_NULLJOIN = 11;

        private const string PROP_ROLE = "ROLE";
        private const string PROP_MAXRESOURCES = "MAX_RESOURCE_TO_BE_ALLOCATED";

        #region Process

        /// <summary>
        /// Starts an instance of the published definition plWkfDefID with the given parameter values
        /// (parameter name to value) and runs it until it waits for a workitem or ends.
        /// Returns the process instance ID, -1 when it could not be started.
        /// </summary>
        public int StartProcess(int plWkfDefID, string psProcessName, string psInitiatorID, string psInitiatorName,
            string psInitiatorType, IDictionary<string, object> pcolParameters)
        {
            Log(LogType.Info, null, null, "StartProcess: definition {0}", plWkfDefID);

            INode oStartNode = EngineDP.GetStartNodeID(plWkfDefID);
            if (oStartNode == null)
            {
                msLastError = "No start switch in workflow definition " + plWkfDefID.ToString();
                return -1;
            }

            CWkfContext oContext = new CWkfContext();
            CLoadParentInfo oParent = new CLoadParentInfo();
            oParent.Parent = plWkfDefID.ToString();
            ((ISerializable)oContext).Deserialize(moDataHandler, oParent);
            oContext.InitiatorID = psInitiatorID;
            oContext.InitiatorName = psInitiatorName;
            oContext.InitiatorType = psInitiatorType;

            CProcessParameterCollection oParameters = oContext.Parameters;
            if (pcolParameters != null)
            {
                foreach (KeyValuePair<string, object> oPair in pcolParameters)
                {
                    if (!oParameters.Exist(oPair.Key))
                    {
                        msLastError = "Unknown process parameter " + oPair.Key;
                        return -1;
                    }
                    oParameters.Item(oPair.Key).Value = TypedValue(oParameters.Item(oPair.Key).Datatype, oPair.Value);
                }
            }

            CProcess oProcess = new CProcess();
            oProcess.Context = oContext;
            oProcess.DisplayName = psProcessName;
            oProcess.ChangeState((int)modPolicy.EnumProcessState.wisOpenStart, 0);
            oProcess.ChangeState((int)modPolicy.EnumProcessState.wisOpenEnabled, 0);
            ((ISerializable)oProcess).Serialize(moDataHandler, true);
            if (oProcess.ID <= 0)
            {
                msLastError = "The process instance could not be saved";
                return -1;
            }

            if (modPolicy.EnforceProcessActionPolicy(oProcess.ProcessState, modPolicy.ACTION_STARTPROCESS) != modPolicy.VALID_ACTION)
            {
                msLastError = "The process instance can not be started";
                return -1;
            }
            oProcess.ChangeState((int)modPolicy.EnumProcessState.wisOpenRunning, 0);
            modPolicy.SaveProcessState(moDataHandler, oProcess.ID, oProcess.ProcessState);

            EngineDP.InsertCaseRelatedData(oProcess.ID, oProcess.ID, modEngineConstants.ENTITYTYPE_PROCESS, 0,
                psInitiatorID, psInitiatorType, psInitiatorName);

            Publish(basAppconstants.PROCESS_ONSTART, oProcess.ID);

            CThreadInstance oThread = new CThreadInstance();
            oThread.ProcessID = oProcess.ID;
            ((ISerializable)oThread).Serialize(moDataHandler, true);

            FollowTransitions(oProcess, Convert.ToInt32(oStartNode.NodeType), oStartNode.NodeID, -1, -1, oThread.ID, false);
            return oProcess.ID;
        }

        public bool PauseProcess(int plProcessID)
        {
            return EngineDP.PauseProcess(plProcessID);
        }

        public bool ResumeProcess(int plProcessID)
        {
            return EngineDP.ResumeProcess(plProcessID);
        }

        public bool TerminateProcess(int plProcessID)
        {
            return EngineDP.TerminateProcess(plProcessID, false);
        }

        /// <summary>Skips an activity instance that is still open and goes on from its activity.</summary>
        public bool SkipActivity(int plTaskID)
        {
            CTask oTask = (CTask)modUtility.RetriveTask(moDataHandler, plTaskID);
            if (oTask == null)
            {
                msLastError = "No activity instance " + plTaskID.ToString();
                return false;
            }
            if ((oTask.TaskState & (int)EnumTaskState.aisOpen) != (int)EnumTaskState.aisOpen)
            {
                msLastError = "Activity instance " + plTaskID.ToString() + " is not open";
                return false;
            }
            if (!EngineDP.SkipActivity("ActivityInstanceID = " + plTaskID.ToString()))
                return false;

            oTask = (CTask)modUtility.RetriveTask(moDataHandler, plTaskID);
            if (modPolicy.EnforceTaskActionPolicy(oTask.TaskState, modPolicy.ACTION_EXECUTETASK) != modPolicy.SKIP_ACTION)
                return false;

            CProcess oProcess = GetProcessByID(oTask.ProcessID);
            FollowTransitions(oProcess, (int)EnumNodeType.nodeActivity, oTask.ActivityID, oTask.ParentSplitID,
                oTask.PathID, oTask.ThreadID, false);
            return true;
        }

        private void EndProcess(CProcess poProcess)
        {
            Publish(basAppconstants.PROCESS_BEFOREEND, poProcess.ID);
            EngineDP.EndProcess(poProcess.ID, false);
            Publish(basAppconstants.PROCESS_AFTEREND, poProcess.ID);
        }

        #endregion

        #region Navigation

        /// <summary>
        /// The nodes (node type, node ID) that the transitions leaving a node lead to: every transition
        /// whose condition holds, or only the first one when pbFirstOnly.
        /// </summary>
        private List<int[]> ChooseTransitions(CProcess poProcess, int plFromNodeType, int plFromNodeID, bool pbFirstOnly)
        {
            List<int[]> colChosen = new List<int[]>();
            IListIterator oList = EngineDP.GetTransitions(poProcess.Context.WkfDefinitionID, plFromNodeType, plFromNodeID);
            GlobalParameters oGlobals = null;
            oList.Reset();
            while (oList.GetNext())
            {
                IListItem oItem = oList.CurrentItem();
                string sCondition = Convert.ToString(oItem.GetValue("TransitionCondition")).Trim();
                if (sCondition.Length > 0)
                {
                    if (oGlobals == null)
                    {
                        oGlobals = new GlobalParameters();
                        oGlobals.Load(moDataHandler, poProcess.Context.WkfDefinitionID, poProcess.ID);
                    }
                    if (!EvaluateCondition(sCondition, oGlobals))
                        continue;
                }
                // the iterator hands out one row object that the next row overwrites
                colChosen.Add(new int[] { Convert.ToInt32(oItem.GetValue("ToNodeType")), Convert.ToInt32(oItem.GetValue("FKToNodeID")) });
                if (pbFirstOnly)
                    break;
            }
            return colChosen;
        }

        private void FollowTransitions(CProcess poProcess, int plFromNodeType, int plFromNodeID, int plSplitID, int plPathID,
            string psThreadID, bool pbFirstOnly)
        {
            foreach (int[] alNode in ChooseTransitions(poProcess, plFromNodeType, plFromNodeID, pbFirstOnly))
            {
                EnterNode(poProcess, alNode[0], alNode[1], plSplitID, plPathID, psThreadID);
            }
        }

        private void EnterNode(CProcess poProcess, int plNodeType, int plNodeID, int plSplitID, int plPathID, string psThreadID)
        {
            if (plNodeType == (int)EnumNodeType.nodeActivity)
            {
                EnterActivity(poProcess, plNodeID, plSplitID, plPathID, psThreadID);
                return;
            }

            IListIterator oSwitch = ((ISwitchesDP)moDataHandler.GetDataSource(DataSourceEnum.DS_SWITCHES)).GetSwitchByID(plNodeID);
            oSwitch.Reset();
            if (!oSwitch.GetNext())
            {
                Log(LogType.Error, null, null, "Switch {0} not found", plNodeID);
                return;
            }
            int lSwitchType = Convert.ToInt32(oSwitch.CurrentItem().GetValue("SwitchType"));

            switch (lSwitchType)
            {
                case SWITCH_END:
                    EndProcess(poProcess);
                    break;

                case SWITCH_ANDSPLIT:
                case SWITCH_ORSPLIT:
                case SWITCH_XORSPLIT:
                    Split(poProcess, plNodeType, plNodeID, lSwitchType, plSplitID, plPathID, psThreadID);
                    break;

                case SWITCH_ANDJOIN:
                case SWITCH_ORJOIN:
                case SWITCH_XORJOIN:
                    Join(poProcess, plNodeType, plNodeID, lSwitchType, plPathID);
                    break;

                default:
                    // start, null split and null join pass on
                    FollowTransitions(poProcess, plNodeType, plNodeID, plSplitID, plPathID, psThreadID, false);
                    break;
            }
        }

        private void Split(CProcess poProcess, int plNodeType, int plNodeID, int plSplitType, int plParentSplitID,
            int plPathID, string psThreadID)
        {
            List<int[]> colChosen = ChooseTransitions(poProcess, plNodeType, plNodeID, plSplitType == SWITCH_XORSPLIT);

            CSplitInstance oSplit = new CSplitInstance();
            oSplit.SplitType = plSplitType;
            oSplit.ParentSplitID = plParentSplitID;
            oSplit.PathID = plPathID;
            oSplit.ProcessID = poProcess.ID;
            oSplit.ThreadID = psThreadID;
            ((ISerializable)oSplit).Serialize(moDataHandler, true);

            // all paths are saved open before the first one runs, so that a join reached early waits
            List<CPathInstance> colPaths = new List<CPathInstance>();
            foreach (int[] alNode in colChosen)
            {
                CPathInstance oPath = new CPathInstance();
                oPath.ParentSplitID = oSplit.ID;
                oPath.ProcessID = poProcess.ID;
                ((ISerializable)oPath).Serialize(moDataHandler, true);
                colPaths.Add(oPath);
            }
            for (int i = 0; i < colChosen.Count; i++)
            {
                EnterNode(poProcess, colChosen[i][0], colChosen[i][1], oSplit.ID, colPaths[i].ID, psThreadID);
            }
        }

        private void Join(CProcess poProcess, int plNodeType, int plNodeID, int plJoinType, int plPathID)
        {
            ISplitInstanceDP oSplitDP = (ISplitInstanceDP)moDataHandler.GetDataSource(DataSourceEnum.DS_SPLITINST);
            modPolicy.SavePathState(moDataHandler, plPathID, (int)EnumPathState.psClose);

            IListIterator oList;
            if (plJoinType == SWITCH_ANDJOIN)
                oList = oSplitDP.GetSplitForAndJoin(plPathID);
            else if (plJoinType == SWITCH_ORJOIN)
                oList = oSplitDP.GetSplitForOrJoin(plPathID);
            else
                oList = oSplitDP.GetSplitForXorJoin(plPathID);

            oList.Reset();
            if (!oList.GetNext())
                return; // other paths of the split are still open

            IListItem oSplit = oList.CurrentItem();
            if (plJoinType == SWITCH_XORJOIN)
            {
                EngineDP.SkipPendingTaskOnSplit(plPathID);
            }
            modPolicy.SaveSplitState(moDataHandler, Convert.ToInt32(oSplit.GetValue("SplitInstanceID")), (int)EnumSplitState.aisClose);

            FollowTransitions(poProcess, plNodeType, plNodeID, Convert.ToInt32(oSplit.GetValue("ParentID")),
                Convert.ToInt32(oSplit.GetValue("FKPathInstanceID")), Convert.ToString(oSplit.GetValue("FKThreadInstanceID")), false);
        }

        /// <summary>Parses a stored transition condition and evaluates it over the process's parameters.</summary>
        private bool EvaluateCondition(string psCondition, GlobalParameters poGlobals)
        {
            string sCondition = psCondition.Trim();
            bool bNot = false;
            if (System.Text.RegularExpressions.Regex.IsMatch(sCondition, "^NOT \\(.*\\)$"))
            {
                sCondition = sCondition.Substring(5, sCondition.Length - 6);
                bNot = true;
            }

            Tokenizer oTokenizer = new Tokenizer();
            oTokenizer.init(sCondition);
            IParser oParser = new Renrato.Parser.Core.Parser();
            oParser.Init(new ActionTable(), new GoToTable(), oTokenizer);

            ConditionExpressionRule oExpressionRule = new ConditionExpressionRule();
            ConditionRule oConditionRule = new ConditionRule();
            ConditionAttributeRule oAttributeRule = new ConditionAttributeRule();
            oAttributeRule.init(poGlobals);
            oParser.RegisterReductionRule((int)ReductionEnum.reFilterExpression1, oExpressionRule);
            oParser.RegisterReductionRule((int)ReductionEnum.reFilterExpression2, oExpressionRule);
            oParser.RegisterReductionRule((int)ReductionEnum.reConditionExpression1, oConditionRule);
            oParser.RegisterReductionRule((int)ReductionEnum.reConditionExpression2, oConditionRule);
            oParser.RegisterReductionRule((int)ReductionEnum.reAttribute, oAttributeRule);

            if (oParser.Parse().ActionType != ActionTypeEnum.actionAccept)
            {
                Log(LogType.Error, null, null, "Condition not understood: {0}", psCondition);
                return false;
            }
            ConditionExpression oExpression = (ConditionExpression)oParser.Data.Pop();
            if (bNot)
            {
                ConditionExpression oNot = new ConditionExpression();
                oNot.ConditionExpressions.Add(Guid.NewGuid().ToString(), oExpression);
                oNot.LogicalOperator = "NOT";
                oExpression = oNot;
            }
            return oExpression.Evaluate(poGlobals);
        }

        #endregion

        #region Tasks and workitems

        private void EnterActivity(CProcess poProcess, int plActivityID, int plSplitID, int plPathID, string psThreadID)
        {
            IListIterator oActivities = ((IActivitiesDP)moDataHandler.GetDataSource(DataSourceEnum.DS_ACTIVITY)).GetActivityByID(plActivityID);
            oActivities.Reset();
            if (!oActivities.GetNext())
            {
                Log(LogType.Error, null, null, "Activity {0} not found", plActivityID);
                return;
            }
            IListItem oActivity = oActivities.CurrentItem();

            CTask oTask = new CTask();
            CLoadParentInfo oParent = new CLoadParentInfo();
            oParent.Parent = poProcess.ID.ToString();
            ((ISerializable)oTask).Deserialize(moDataHandler, oParent);
            oTask.ActivityID = plActivityID;
            oTask.DisplayName = Convert.ToString(oActivity.GetValue("ActivityName"));
            oTask.ActivityType = (EnumActivityType)Convert.ToInt32(oActivity.GetValue("ActivityType"));
            oTask.ActivityGUID = Convert.ToString(oActivity.GetValue("ActivityProcDefID"));
            oTask.Priority = (wkfPriorityEnum)Convert.ToInt32(oActivity.GetValue("Priority"));
            oTask.ParentSplitID = plSplitID;
            oTask.PathID = plPathID;
            oTask.ThreadID = psThreadID;
            // the handler adaptor reads the class to create from the instance's "progid"
            oTask.ExtendedAttributes.Add("progid", Convert.ToString(oActivity.GetValue("ClassID")));
            oTask.ChangeState((int)modPolicy.EnumTaskState.aisOpenStart, 0);

            bool bHuman = oTask.ActivityType == EnumActivityType.atComposite || oTask.Trigger == EnumTriggerType.tmManual;
            string sResourceSet = basAppconstants.DEFAULT_SYSTEM_RESOURCESET;
            IResourceManager oResourceMgr = null;
            if (bHuman)
            {
                oResourceMgr = moSrvMgr.GetService(basAppconstants.DEFAULT_DMS_RESOURCE_MANAGER) as IResourceManager;
                if (oResourceMgr != null)
                {
                    string sCount = oTask.ActivityType == EnumActivityType.atComposite
                        ? Convert.ToString(oTask.Properties.Item(PROP_MAXRESOURCES).Value) : "1";
                    sResourceSet = oResourceMgr.AllocateResource(poProcess, Convert.ToString(oTask.Properties.Item(PROP_ROLE).Value), sCount);
                }
            }
            oTask.ResourceSet = sResourceSet;
            ((ISerializable)oTask).Serialize(moDataHandler, true);
            ((ISerializable)oTask.Parameters).Serialize(moDataHandler, true);
            if (bHuman && oResourceMgr == null)
            {
                SetTaskError(oTask.ID, "No resource manager service (" + basAppconstants.DEFAULT_DMS_RESOURCE_MANAGER + ")");
                return;
            }

            if (modPolicy.EnforceTaskActionPolicy(oTask.TaskState, modPolicy.ACTION_ALLOCATERESOURCE) != modPolicy.VALID_ACTION)
                return;
            oTask.ChangeState((int)modPolicy.EnumTaskState.aisOpenEnabled, 0);
            oTask.ChangeState((int)modPolicy.EnumTaskState.aisOpenRunning, 0);
            modPolicy.SaveTaskState(moDataHandler, oTask.ID, oTask.TaskState, "");

            IActivityRuntime oHandler = new CActivityHandlerAdpatorFactory().LoadHandler((IDataProvider)moDataHandler, this, oTask.ID);
            if (oHandler == null)
            {
                SetTaskError(oTask.ID, "No activity handler for " + oTask.ExtendedAttributes.Item("progid").Value);
                return;
            }

            List<int> colWorkitems = CreateWorkitems(poProcess, oTask, sResourceSet, bHuman);
            if (oTask.ActivityType == EnumActivityType.atComposite)
            {
                // the composite activity is handed its workitems (the requests)
                oHandler.Initialize(this, RetriveCompositeContext(oTask.ID));
            }
            if (!bHuman)
            {
                ExecuteWorkitem(oHandler, poProcess, oTask, colWorkitems[0]);
            }
        }

        private List<int> CreateWorkitems(CProcess poProcess, CTask poTask, string psResourceSet, bool pbHuman)
        {
            List<int> colIDs = new List<int>();
            XmlDocument oDoc = new XmlDocument();
            oDoc.LoadXml(psResourceSet);
            int lIndex = 0;
            foreach (XmlNode oResource in oDoc.SelectNodes("//resource"))
            {
                lIndex++;
                CWorkitem oWorkitem = new CWorkitem();
                oWorkitem.TaskID = poTask.ID;
                oWorkitem.ProcessID = poProcess.ID;
                oWorkitem.TaskIndex = lIndex;
                oWorkitem.TaskType = (wkflib.EnumActivityType)poTask.ActivityType;
                oWorkitem.Priority = poTask.Priority;
                oWorkitem.ResourceID = oResource.SelectSingleNode("./id").InnerText;
                oWorkitem.ResourceName = oResource.SelectSingleNode("./name").InnerText;
                oWorkitem.ResourceType = oResource.SelectSingleNode("./type").InnerText;
                oWorkitem.Subject = poTask.DisplayName;
                oWorkitem.ScheduledStartTime = DateTime.Now;
                oWorkitem.ChangeState((int)EnumWorkitemState.wsOpenStart, 0);
                if (!pbHuman)
                {
                    oWorkitem.ChangeState((int)EnumWorkitemState.wsOpenEnabled, 0);
                    oWorkitem.ChangeState((int)EnumWorkitemState.wsOpenRunning, 0);
                }
                ((ISerializable)oWorkitem).Serialize(moDataHandler, true);
                colIDs.Add(oWorkitem.ID);
            }
            return colIDs;
        }

        /// <summary>
        /// Completes a workitem of a human task with the given parameter values: the task's handler
        /// executes it, and when the task is done the process goes on.
        /// </summary>
        public bool CompleteWorkitem(int plWorkitemID, IDictionary<string, object> pcolParameters)
        {
            CWorkitem oWorkitem = modUtility.RetriveWorkitem(moDataHandler, plWorkitemID);
            if (oWorkitem == null)
            {
                msLastError = "No workitem " + plWorkitemID.ToString();
                return false;
            }
            if (modPolicy.EnforceWorkitemActionPolicy((int)oWorkitem.WorkitemState, modPolicy.ACTION_EXECUTETASK) != modPolicy.VALID_ACTION)
            {
                msLastError = "Workitem " + plWorkitemID.ToString() + " can not be completed in its state";
                return false;
            }
            if (oWorkitem.WorkitemState == EnumWorkitemState.wsOpenStart)
            {
                oWorkitem.ChangeState((int)EnumWorkitemState.wsOpenEnabled, 0);
            }
            if (oWorkitem.WorkitemState == EnumWorkitemState.wsOpenEnabled)
            {
                oWorkitem.ChangeState((int)EnumWorkitemState.wsOpenRunning, 0);
                modPolicy.SaveWorkitemState(moDataHandler, plWorkitemID, (int)oWorkitem.WorkitemState);
            }

            CTaskContext oContext = (CTaskContext)modUtility.RetriveTaskContext(moDataHandler, plWorkitemID, oWorkitem.TaskIndex);
            if (pcolParameters != null && oContext != null)
            {
                foreach (KeyValuePair<string, object> oPair in pcolParameters)
                {
                    if (!oContext.Parameters.Exist(oPair.Key))
                    {
                        msLastError = "Unknown workitem parameter " + oPair.Key;
                        return false;
                    }
                    oContext.Parameters.Item(oPair.Key).Value = TypedValue(oContext.Parameters.Item(oPair.Key).Datatype, oPair.Value);
                }
            }

            CTask oTask = (CTask)modUtility.RetriveTask(moDataHandler, oWorkitem.TaskID);
            CProcess oProcess = GetProcessByID(oWorkitem.ProcessID);
            IActivityRuntime oHandler = new CActivityHandlerAdpatorFactory().LoadHandler((IDataProvider)moDataHandler, this, oTask.ID);
            if (oHandler == null)
            {
                SetTaskError(oTask.ID, "No activity handler for " + oTask.ExtendedAttributes.Item("progid").Value);
                return false;
            }
            return ExecuteWorkitem(oHandler, oProcess, oTask, plWorkitemID, oContext);
        }

        private bool ExecuteWorkitem(IActivityRuntime poHandler, CProcess poProcess, CTask poTask, int plWorkitemID,
            CTaskContext poContext = null)
        {
            CTaskContext oContext = poContext ?? (CTaskContext)modUtility.RetriveTaskContext(moDataHandler, plWorkitemID, 1);
            EnumTaskStatus eStatus;
            string sFailure;
            try
            {
                eStatus = poHandler.Execute(this, oContext);
                sFailure = "Activity returned " + eStatus.ToString();
            }
            catch (Exception e)
            {
                Log(LogType.Error, null, e, e.Message);
                eStatus = EnumTaskStatus.STATUS_NOTRUNNING;
                sFailure = "Activity failed: " + e.Message;
            }
            if (eStatus == EnumTaskStatus.tskActive)
                return true; // the activity goes on later

            if (eStatus != EnumTaskStatus.tskCompleted)
            {
                // the activity stays open in error with the reason as its note, until it is skipped
                modPolicy.SaveWorkitemState(moDataHandler, plWorkitemID, (int)EnumWorkitemState.wsError | (int)oContext.WorkitemState);
                SetTaskError(poTask.ID, sFailure);
                return false;
            }

            CLoadTaskInfoArg oTaskInfo = new CLoadTaskInfoArg();
            oTaskInfo.TaskID = poTask.ID;
            oTaskInfo.TaskIndex = oContext.TaskIndex;
            ((ISerializable)oContext.Parameters).Deserialize(moDataHandler, oTaskInfo);
            ((ISerializable)oContext.Parameters).Serialize(moDataHandler, true);
            modPolicy.SaveWorkitemState(moDataHandler, plWorkitemID, (int)EnumWorkitemState.wsCloseCompleted);
            EngineDP.InsertCaseRelatedData(poProcess.ID, poTask.ID, modEngineConstants.ENTITYTYPE_ACTIVITY, oContext.TaskIndex,
                oContext.ResourceID, oContext.ResourceType, oContext.ResourceName);

            if (poTask.ActivityType == EnumActivityType.atComposite)
            {
                EnumCompositeTaskStatus eComposite = poHandler.EvaluateCompositeTask(this, RetriveCompositeContext(poTask.ID), oContext);
                if (eComposite != EnumCompositeTaskStatus.ctsCompleted)
                    return true; // more responses are needed
                // the composite's output, evaluated into the last workitem's context, is stored as that workitem's data
                ((ISerializable)oContext.Parameters).Serialize(moDataHandler, true);
                EngineDP.InsertCaseRelatedData(poProcess.ID, poTask.ID, modEngineConstants.ENTITYTYPE_ACTIVITY, oContext.TaskIndex,
                    oContext.ResourceID, oContext.ResourceType, oContext.ResourceName);
            }

            CompleteTask(poProcess, poTask);
            return true;
        }

        private void CompleteTask(CProcess poProcess, CTask poTask)
        {
            // workitems of the task that nobody completed are skipped
            IListIterator oList = WorkitemsDP.GetWorkItemsForATask(poTask.ID);
            oList.Reset();
            while (oList.GetNext())
            {
                int lState = Convert.ToInt32(oList.CurrentItem().GetValue("State"));
                if ((lState & (int)EnumWorkitemState.wsOpen) == (int)EnumWorkitemState.wsOpen)
                {
                    modPolicy.SaveWorkitemState(moDataHandler, Convert.ToInt32(oList.CurrentItem().GetValue("WorkitemID")),
                        (int)EnumWorkitemState.wsCloseSkipped);
                }
            }
            modPolicy.SaveTaskState(moDataHandler, poTask.ID, (int)modPolicy.EnumTaskState.aisCloseCompleted, "");
            FollowTransitions(poProcess, (int)EnumNodeType.nodeActivity, poTask.ActivityID, poTask.ParentSplitID,
                poTask.PathID, poTask.ThreadID, false);
        }

        private void SetTaskError(int plTaskID, string psNote)
        {
            msLastError = psNote;
            Log(LogType.Error, null, null, psNote);
            modPolicy.SaveTaskState(moDataHandler, plTaskID,
                (int)modPolicy.EnumTaskState.aisOpenRunning | (int)modPolicy.EnumTaskState.aisError, psNote);
        }

        private CCompositeTaskContext RetriveCompositeContext(int plTaskID)
        {
            IListIterator oList = ((IActivityInstanceDP)moDataHandler.GetDataSource(DataSourceEnum.DS_ACTINSTANCE)).GetTaskByID(plTaskID);
            oList.Reset();
            oList.GetNext();
            CLoadFromDataset oArg = new CLoadFromDataset();
            oArg.ListItem = oList.CurrentItem();
            CCompositeTaskContext oContext = new CCompositeTaskContext();
            ((ISerializable)oContext).Deserialize(moDataHandler, oArg);
            return oContext;
        }

        #endregion

        /// <summary>A value typed as text (a command's word) in the data type of its parameter.</summary>
        private static object TypedValue(EnumDataType peDataType, object pvValue)
        {
            string sValue = pvValue as string;
            if (sValue == null)
                return pvValue;
            switch (peDataType)
            {
                case EnumDataType.dtNumber:
                case EnumDataType.dtInteger:
                    return decimal.Parse(sValue, System.Globalization.CultureInfo.InvariantCulture);
                case EnumDataType.dtBoolean:
                    return bool.Parse(sValue);
                case EnumDataType.dtDate:
                case EnumDataType.dtTime:
                case EnumDataType.dtDateTime:
                    return DateTime.Parse(sValue, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return sValue;
            }
        }

        private IWkfEngineDP EngineDP
        {
            get { return (IWkfEngineDP)moDataHandler.GetDataSource(DataSourceEnum.DS_WKFENGINE); }
        }

        private IWorkitemsDP WorkitemsDP
        {
            get { return (IWorkitemsDP)moDataHandler.GetDataSource(DataSourceEnum.DS_WORKITEMS); }
        }
    }
}
