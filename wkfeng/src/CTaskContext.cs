/*
 * Holds the runtime context of one workitem: its IDs, task index, activity type, state, priority,
 * scheduled times and the resource it is assigned to. Deserialize fills these fields either from a
 * dataset row or, for a composite task, from the IDs in the argument. Deserialize also stores the
 * data handler. The Parameters and Properties collections are loaded through that handler on first
 * access and cached after that, so Deserialize must run before either one is read. Validate checks
 * the loaded parameters against their required flag and Min/Max bounds. ChangeState moves the
 * state only when modPolicy allows the transition.
 */
using System;
using System.Collections.Generic;
using System.Resources;

using Renrato.Common;

using WkfHelper;
using wkfdp;
using wkflib;

namespace wkfeng
{
    public class CTaskContext : ISerializable, ITaskContext
    {
        /// <summary>
        /// These -1 defaults mark a context whose IDs have not been loaded yet; the constructor
        /// sets the same values again, and Deserialize overwrites them.
        /// </summary>
        int mlProcessID = -1;
        int mlTaskID = -1;
        EnumActivityType meAIType = EnumActivityType.atAtomic;
        int mlActivityID = -1;
        int mlWorkitemID = -1;
        int mlTaskIndex;
        wkfPriorityEnum mePriority = wkfPriorityEnum.pNormal;
        EnumWorkitemState meWorkitemState = EnumWorkitemState.wsClose;
        /// <summary>
        /// This stays null until the first read of Parameters loads it, and it is never reloaded
        /// after that, even if the state changes later.
        /// </summary>
        CWorkitemParamaterCollection mcolParameters = null;
        /// <summary>
        /// This is set only by Deserialize; Parameters and Properties use it, so neither can load
        /// before Deserialize has run.
        /// </summary>
        IWkfDataHandler moDataHandler;

        DateTime mtScheduledStartTime = DateTime.FromOADate(0);
        DateTime mtScheduledEndTime  = DateTime.FromOADate(0);
        DateTime mtScheduledTimeout  = DateTime.FromOADate(0);
        string msResourceType = string.Empty;
        string msResourceID = string.Empty;
        string msResourceName = string.Empty;
        CTaskPropertyCollection mcolProperties = null;

        /// <summary>
        /// A new context runs as the "System" resource in the open-running state, which replaces
        /// the wsClose value given by the field initializer.
        /// </summary>
        public CTaskContext()
        {
            mlProcessID = -1;
            mlTaskID = -1;
            meAIType = EnumActivityType.atAtomic;
            mlActivityID = -1;
            mlWorkitemID = -1;
            msResourceType = "System";
            msResourceID = "0";
            msResourceName = "System";

            mtScheduledStartTime = basAppconstants.DEFAULT_DATE;
            mtScheduledTimeout = basAppconstants.DEFAULT_DATE;
            mtScheduledEndTime = basAppconstants.DEFAULT_DATE;

            mePriority = wkfPriorityEnum.pNormal;
            meWorkitemState = EnumWorkitemState.wsOpenRunning;
        }

        /// <summary>
        /// The parameters are loaded once, on first access, through the task-parameter data source
        /// and deserialized with a CLoadFromList argument.
        /// </summary>
        public CWorkitemParamaterCollection Parameters
        {
            get
            {
                if (mcolParameters == null)
                {
                    ISerializable oTemp = new CWorkitemParamaterCollection();

                    ITaskParamsDP odpTaskParam = (ITaskParamsDP)moDataHandler.GetDataSource(DataSourceEnum.dpTaskParam);

                    CLoadFromList oLoadArg = new CLoadFromList();

                    // The state is tested as bit flags. When neither the wsClose nor the
                    // wsOpenSuspended bit is set, for example while the workitem is running, the
                    // load passes -1 for task ID and index. Otherwise it passes this context's own
                    // task ID and task index.
                    if ((meWorkitemState & EnumWorkitemState.wsClose) != EnumWorkitemState.wsClose &&
                        (meWorkitemState & EnumWorkitemState.wsOpenSuspended) != EnumWorkitemState.wsOpenSuspended)
                        oLoadArg.List = odpTaskParam.LoadTaskInstanceParameters(mlActivityID, -1, -1);
                    else
                        oLoadArg.List = odpTaskParam.LoadTaskInstanceParameters(mlActivityID, mlTaskID, mlTaskIndex);
                    
                    oTemp.Deserialize(moDataHandler, oLoadArg);

                    mcolParameters = (CWorkitemParamaterCollection)oTemp;
                }

                return mcolParameters;
            }
        }
        public wkfPriorityEnum Priority { get => mePriority; }
        public DateTime ScheduledStartTime  { get => mtScheduledStartTime; }
        public DateTime ScheduledTimeout    { get => mtScheduledTimeout; }
        public DateTime ScheduledEndTime    { get => mtScheduledEndTime; }
        public int ID { get => mlWorkitemID; }
        public int ProcessID { get => mlProcessID;}
        public int TaskID { get => mlTaskID; }

        public EnumActivityType ActivityInstanceType  { get => meAIType; }
        public int TaskIndex { get => mlTaskIndex; }

        /// <summary>
        /// The state is exposed as a plain int, so callers compare it with the EnumWorkitemState
        /// values themselves.
        /// </summary>
        public int WorkitemState { get => ((int)meWorkitemState); }
        public int ActivityID { get => mlActivityID; }
        public string ResourceID { get => msResourceID; }
        public string ResourceType    { get => msResourceType; }
        public string ResourceName  { get => msResourceName; }

        /// <summary>
        /// EnforceWorkitemStateChangePolicy gets the current and the requested state and returns
        /// either the state to move to or INVALID_STATE. peStatusReason does not take part in the
        /// decision.
        /// </summary>
        public bool ChangeState(int peState, int peStatusReason)
        {
            int liToState = modPolicy.EnforceWorkitemStateChangePolicy((int)meWorkitemState, peState);
            if (liToState != modPolicy.INVALID_STATE)
                meWorkitemState = (EnumWorkitemState)liToState;
            else
            {
                // If RaiseError returns, the caller gets false and the state is left as it was.
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_STATE_CHANGE, "CTaskContext:ChangeState");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This returns true only when every parameter passes. Reading Parameters may trigger the
        /// lazy load, so the data handler must already be set. With no parameters at all, the
        /// result is true.
        /// </summary>
        public bool Validate()
        {
            bool lbIsValid = true;

            foreach (CWorkitemParameter loWkItemPrm in Parameters)
            {
                // A required parameter with a null value fails the whole check, and its bounds are
                // never examined.
                if (loWkItemPrm.Required && loWkItemPrm.IsNullValue)
                    lbIsValid = false;

                if(loWkItemPrm.IsNullValue == false)
                {
                    // Bounds are checked only while the result is still valid, so a value that
                    // already failed is not converted again.
                    if(lbIsValid)
                    {
                        switch ((wkfDataTypeEnum)loWkItemPrm.Datatype)
                        {
                            // For date, time and number types, the value is converted to double
                            // and compared with Min and Max. A bound of 0 means that side is not
                            // checked. For example, Min 5 with Max 0 rejects 3 but accepts any
                            // value of 5 or more.
                            case wkfDataTypeEnum.dtDateTime:
                                if (loWkItemPrm.Min != 0)
                                    if (loWkItemPrm.Min > Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                if (loWkItemPrm.Max != 0)
                                    if (loWkItemPrm.Max < Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                break;
                            case wkfDataTypeEnum.dtDate:
                                if (loWkItemPrm.Min != 0)
                                    if (loWkItemPrm.Min > Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                if (loWkItemPrm.Max != 0)
                                    if (loWkItemPrm.Max < Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                break;
                            case wkfDataTypeEnum.dtTime:
                                if (loWkItemPrm.Min != 0)
                                    if (loWkItemPrm.Min > Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                if (loWkItemPrm.Max != 0)
                                    if (loWkItemPrm.Max < Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                break;
                            case wkfDataTypeEnum.dtNumber:
                                if (loWkItemPrm.Min != 0)
                                    if (loWkItemPrm.Min > Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                if (loWkItemPrm.Max != 0)
                                    if (loWkItemPrm.Max < Convert.ToDouble(loWkItemPrm.Value))
                                        lbIsValid = false;
                                break;
                            // For text, the bounds apply to the string length, not to its content.
                            // With Min 2 and Max 4, "a" fails, "abc" passes and "abcde" fails.
                            case wkfDataTypeEnum.dtText:
                                if (loWkItemPrm.Min != 0)
                                    if (loWkItemPrm.Min > Convert.ToString(loWkItemPrm.Value).Length)
                                        lbIsValid = false;
                                if (loWkItemPrm.Max != 0)
                                    if (loWkItemPrm.Max < Convert.ToString(loWkItemPrm.Value).Length)
                                        lbIsValid = false;
                                break;
                            // This is reached only while lbIsValid is already true, so a parameter
                            // of any other datatype leaves the result unchanged.
                            default:
                                lbIsValid = true;
                                break;
                        }
                    }
                }

                // The first failing parameter ends the loop, which leaves later parameters
                // unchecked.
                if (lbIsValid == false)
                    break;
            }
            return lbIsValid;
        }

        #region ISerializable Members

        /// <summary>
        /// Always false: the context itself is never written back.
        /// </summary>
        bool ISerializable.IsDirty
        {
            get { return false; }
        }

        /// <summary>
        /// Argument types other than the two handled here leave every field as it was, but the data
        /// handler is still stored.
        /// </summary>
        void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadCompositeTaskCtxArg)
            {
                // A composite task has no workitem row of its own, so it gets workitem ID -1 and
                // task index 0, and runs as the "System" resource in the open-running state.
                CLoadCompositeTaskCtxArg oArg = (CLoadCompositeTaskCtxArg)poArgument;
                mlWorkitemID = -1;
                mlTaskID = oArg.TaskID;
                mlProcessID = oArg.ProcessID;
                mlActivityID = oArg.ActivityID;
                mlTaskIndex = 0;
                meAIType = EnumActivityType.atComposite;
                meWorkitemState = EnumWorkitemState.wsOpenRunning;
                msResourceID = "0";
                msResourceType = "System";
                msResourceName = "System";
            }
            else if (poArgument is CLoadFromDataset)
            {
                // Each column is cast directly with (int) or (DateTime). A row that lacks the
                // value or holds another type fails the cast instead of falling back to a default.
                IListItem oListItem = ((CLoadFromDataset)poArgument).ListItem;

                mlWorkitemID = (int)oListItem.GetValue("WorkitemID");

                mlTaskID = (int)oListItem.GetValue("FKActivityInstanceID");
                mlProcessID = (int)oListItem.GetValue("FKProcInstanceID");
                mlActivityID = (int)oListItem.GetValue("FKActivityID");
                mlTaskIndex = (int)oListItem.GetValue("TaskIndex");
                meAIType = (EnumActivityType)(int)oListItem.GetValue("WorkitemActivityInstanceType");

                // When a resource column is null, the field becomes an empty string rather than
                // the "System" default set by the constructor.
                msResourceID = oListItem.GetValue("ResourceID")?.ToString() ?? "";
                msResourceType = oListItem.GetValue("ResourceType")?.ToString() ?? "";
                msResourceName = oListItem.GetValue("ResourceName")?.ToString() ?? "";

                meWorkitemState = (EnumWorkitemState)(int)oListItem.GetValue("State");
                mtScheduledStartTime = (DateTime)oListItem.GetValue("ScheduledStartTime");
                mtScheduledEndTime = (DateTime)oListItem.GetValue("ScheduledEndTime");
                mtScheduledTimeout = (DateTime)oListItem.GetValue("ScheduledTimeout");
                mePriority = (wkfPriorityEnum)(int)oListItem.GetValue("Priority");
            }
            moDataHandler = poProvider;
        }

        /// <summary>
        /// Empty: nothing in the context is persisted.
        /// </summary>
        void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
        }
        #endregion

        #region ITaskContext Members

        int ITaskContext.ActivityID { get => mlActivityID; }
        int ITaskContext.TaskID { get => mlTaskID; }
        int ITaskContext.ID { get => mlWorkitemID; }
        IParameterValueCollection ITaskContext.ParameterValues { get => Parameters; }
        int ITaskContext.Priority { get => (int)mePriority; }
        /// <summary>
        /// The properties follow the same lazy, load-once pattern as Parameters, but they are
        /// always looked up by activity ID and task ID, whatever the state is.
        /// </summary>
        IPropertyValueCollection ITaskContext.Properties
        {
            get
            {
                if (mcolProperties == null)
                {
                    ISerializable oTemp = new CTaskPropertyCollection();

                    ITaskPropertyDP odpTaskProp = (ITaskPropertyDP)moDataHandler.GetDataSource(DataSourceEnum.dpTaskProp);

                    CLoadFromList oLoadArg = new CLoadFromList();

                    oLoadArg.List = odpTaskProp.LoadTaskInstanceProperties(mlActivityID, mlTaskID);
                    oTemp.Deserialize(moDataHandler, oLoadArg);

                    mcolProperties = (CTaskPropertyCollection)oTemp;
                }

                return mcolProperties;
            }
        }
        string ITaskContext.ResourceID { get => msResourceID; }
        string ITaskContext.ResourceName { get => msResourceName; }
        string ITaskContext.ResourceType { get => msResourceType; }
        /// <summary>
        /// Convert.ToInt32 rounds the OA date to the nearest whole day and drops the time of day.
        /// For example, 45000.75 becomes 45001, and 45000.5 rounds to the even value 45000.
        /// ScheduledTimeout is handled the same way.
        /// </summary>
        int ITaskContext.ScheduledEndTime { get => (Convert.ToInt32(mtScheduledEndTime.ToOADate())); }
        /// <summary>
        /// Unlike the end time and the timeout, the start time is returned as a double and keeps
        /// its time of day.
        /// </summary>
        double ITaskContext.ScheduledStartTime { get => (mtScheduledStartTime.ToOADate()); }
        int ITaskContext.ScheduledTimeout { get => (Convert.ToInt32(mtScheduledTimeout.ToOADate())); }
        int ITaskContext.TaskIndex { get => mlTaskIndex; }
        int ITaskContext.WorkitemState { get => (int)meWorkitemState; }
        int ITaskContext.ProcessID { get => mlProcessID; }
        /// <summary>
        /// This is a plain cast between the two EnumActivityType types, so the numeric value passes
        /// through unchanged.
        /// </summary>
        wkflib.EnumActivityType ITaskContext.ActivityInstanceType { get => (wkflib.EnumActivityType)meAIType; }

        #endregion
    }
}
