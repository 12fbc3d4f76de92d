using System;
using System.Diagnostics;
using Renrato.Common;
using WkfHelper;
using wkflib;
using wkfdp;

namespace wkfeng
{		
	///	<summary>
	///	Workitem object class
	///	</summary>
	public class CWorkitem: ISerializable 
	{
		#region members
		#region private members
		
		private int                         mlWorkflowDefinitionID;
		private string                      msWorkflowDefinitionName    = string.Empty;
		private string                      msWorkflowInstanceName      = string.Empty;
		private EnumWorkitemState           meWorkflowInstanceState     = EnumWorkitemState.wsClose;
		private string                      msWorkflowInstanceCreatorID = string.Empty;
		private string                      msWorkflowInstanceCreatorName = string.Empty;
		private string                      msWorkflowInstanceCreatorType = string.Empty;
		private int                         mlActivityID;
		private string                      msActivityName              = string.Empty;
		private string                      msActivityNote              = string.Empty;
		private string                      msExtendedAttributes        = string.Empty;
		//system time
		private DateTime                    mtWorkflowInstanceStartedOn = DateTime.FromOADate(0);
		private DateTime                    mtWorkflowInstanceFinishedOn = DateTime.FromOADate(0);
		private DateTime                    mtWorkflowInstanceCreatedOn = DateTime.FromOADate(0);
		private DateTime                    mtActivityInstanceStartedOn = DateTime.FromOADate(0);
		private DateTime                    mtActivityInstanceFinishedOn = DateTime.FromOADate(0);
		private DateTime                    mtActivityInstanceCreatedOn = DateTime.FromOADate(0);
		private int                         mlWorkitemID;
		private string                      msResourceID                = string.Empty;
		private string                      msResourceType              = string.Empty;
		private string                      msResourceName              = string.Empty;
		private string                      msSubject                   = string.Empty;
		private string                      msNote                      = string.Empty;
		private EnumWorkitemState           meWIState                   = EnumWorkitemState.wsClose;
		private DateTime                    mtAcknowledgedOn            = DateTime.FromOADate(0);
		private DateTime                    mtStartedOn                 = DateTime.FromOADate(0);
		private DateTime                    mtFinishedOn                = DateTime.FromOADate(0);
		private DateTime                    mtCreatedOn                 = DateTime.FromOADate(0);
		private int                         mlTaskID;
		private EnumActivityType            meActivityInstanceType      = EnumActivityType.atAtomic;
		private int                         mlProcessID;
		private DateTime                    mtScheduledStartTime        = DateTime.FromOADate(0);
		private DateTime                    mtScheduledEndTime          = DateTime.FromOADate(0);
		private DateTime                    mtScheduledTimeout          = DateTime.FromOADate(0);
		private int                         mlTaskIndex                 = 1;
		private wkfPriorityEnum             mePriority                  = wkfPriorityEnum.pNormal;
		private int                         meDisplayMask               = 0;
		private wkfEditModeEnum             meEditMode                  = wkfEditModeEnum.emNew;
		private IWkfDataHandler             moDataHandler;
		private bool                        mbIsDirty;
		private bool                        mbStateChanged;
		#endregion
		#region constructor
		//private member-wise initialization
		public CWorkitem()
		{
			moDataHandler               = null;
			mlWorkitemID                = -1;
			mtScheduledStartTime        = basAppconstants.DEFAULT_DATE;
			mtScheduledTimeout          = basAppconstants.DEFAULT_DATE;
			mtScheduledEndTime          = basAppconstants.DEFAULT_DATE;
			mtAcknowledgedOn            = basAppconstants.DEFAULT_DATE;
			mtFinishedOn                = basAppconstants.DEFAULT_DATE;
			mtCreatedOn                 = basAppconstants.DEFAULT_DATE;
			mtStartedOn                 = basAppconstants.DEFAULT_DATE;
			mlTaskIndex                 = 1;
			mePriority                  = wkfPriorityEnum.pNormal;
			meDisplayMask               = 0;
			meWIState                   = EnumWorkitemState.wspause;
			meEditMode                  = wkfEditModeEnum.emNew;
			meActivityInstanceType      = EnumActivityType.atAtomic;
		}
		#endregion
		#endregion
		
		#region properties 
		#region public
		/// <summary>
		/// Gets the id of the Workitem object.
		/// </summary>
		public int                          ID
		{ 
			get { return mlWorkitemID; }
		}
		/// <summary>
		/// Gets/sets the priority of the Workitem object.
		/// </summary>
		public wkfPriorityEnum              Priority
		{ 
			get { return mePriority; }
			set
			{
				mePriority = value;
				mbIsDirty = true;
			}
			
		}
		/// <summary>
		/// Gets/sets the ResourceID of the Workitem.
		/// </summary>
		public string                       ResourceID
		{ 
			get { return msResourceID; }
			set
			{
				msResourceID = value.Trim();
				mbIsDirty = true;
			}
			
		}
		/// <summary>
		/// Gets/sets the ResourceName of the Workitem
		/// </summary>
		public string                       ResourceName
		{ 
			get { return msResourceName; }
			set
			{
				msResourceName = value.Trim();
				mbIsDirty = true;
			}
			
		}
		/// <summary>
		/// Gets/sets the ResourceType of the Workitem
		/// </summary>
		public string                       ResourceType
		{ 
			get { return msResourceType; }
			set
			{
				msResourceType = value.Trim();
				mbIsDirty = true;
			}
			
		}
		/// <summary>
		/// Gets/sets the Subject of the Workitem
		/// </summary>
		public string                       Subject
		{ 
			get { return msSubject; }
			set
			{
				msSubject = value.Trim();
				mbIsDirty = true;
			}
			
		}
		/// <summary>
		/// Gets/sets the Note of the Workitem
		/// </summary>
		public string                       Note
		{ 
			get { return msNote; }
			set
			{
				msNote = value.Trim();
				mbIsDirty = true;
			}
		}
		/// <summary>
		/// Gets the state of the Workitem
		/// </summary>
		public EnumWorkitemState            WorkitemState
		{ 
			get { return meWIState; }
		}
		/// <summary>
		/// gets the edit mode of the Workitem object
		/// </summary>
		public wkfEditModeEnum              EditMode
		{ 
			get { return meEditMode; }
		}
		/// <summary>
		/// Gets/sets the taskId of the associated Activity instance
		/// </summary>
		public int                          TaskID
		{ 
			get { return mlTaskID; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlTaskID = value;
					mbIsDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets/sets the Type of the associated Activity Instance
		/// </summary>
		public wkflib.EnumActivityType      TaskType
		{ 
			get { return (wkflib.EnumActivityType)meActivityInstanceType; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					meActivityInstanceType = (EnumActivityType)value;
					mbIsDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets/sets the ProcessID of the associated ProcessInstance
		/// </summary>
		public int                          ProcessID
		{ 
			get { return mlProcessID; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlProcessID = value;
					mbIsDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets the date time value of when this task was acknowledged.
		/// </summary>
		public DateTime                     AcknowledgedOn
		{ 
			get { return mtAcknowledgedOn; }
		}
		/// <summary>
		/// Gets the date time value of when the execution of this task started.
		/// </summary>
		public DateTime                     StartedOn
		{ 
			get { return mtStartedOn; }
		}
		/// <summary>
		/// Gets the date time value of when the execution of this task ended.
		/// </summary>
		public DateTime                     FinishedOn
		{ 
			get { return mtFinishedOn; }
		}
		/// <summary>
		/// Gets the date time value of when the workitem got created
		/// </summary>
		public DateTime                     CreatedOn
		{ 
			get { return mtCreatedOn; }
		}
		/// <summary>
		/// Gets/sets task start time
		/// </summary>
		public DateTime                     ScheduledStartTime
		{ 
			get { return mtScheduledStartTime; }
			set
			{
				mtScheduledStartTime = value;
				mbIsDirty = true;
			}
		}
		/// <summary>
		/// Gets/sets the task time-out
		/// </summary>
		public DateTime                     ScheduledTimeout
		{ 
			get { return mtScheduledTimeout; }
			set
			{
				mtScheduledTimeout = value;
				mbIsDirty = true;
			}
		}
		/// <summary>
		/// Gets/sets task end time
		/// </summary>
		public DateTime                     ScheduledEndTime
		{ 
			get { return mtScheduledEndTime; }
			set
			{
				mtScheduledEndTime = value;
				mbIsDirty = true;
			}
		}
		/// <summary>
		/// Gets/sets the task index.
		/// </summary>
		public int                          TaskIndex
		{ 
			get { return mlTaskIndex; }
			set
			{
				if (meEditMode == wkfEditModeEnum.emNew)
				{
					mlTaskIndex = value;
					mbIsDirty = true;
				}
			}
		}
		/// <summary>
		/// Gets the ProcessDef ID of the Process being processed by this task.
		/// </summary>
		public int                          WorkflowDefinitionID
		{ 
			get { return mlWorkflowDefinitionID; }
		}
		/// <summary>
		/// Gets the ProcessDef Name of the Process being processed by this task.
		/// </summary>
		public string                       WorkflowDefinitionName
		{ 
			get { return msWorkflowDefinitionName; }
		}
		/// <summary>
		/// Gets the ProcessInstance Name for this task.
		/// </summary>
		public string                       WorkflowInstanceName
		{ 
			get { return msWorkflowInstanceName; }
		}

		
		/// <summary>
		/// Gets the process state
		/// </summary>
		public EnumWorkitemState            WorkflowInstanceState
		{ 
			get { return meWorkflowInstanceState; }
		}
		/// <summary>
		/// Gets the userid of the process instance creator.
		/// </summary>
		public string                       WorkflowInstanceCreatorID
		{ 
			get { return msWorkflowInstanceCreatorID; }
		}
		/// <summary>
		/// Gets the name of the process creator.
		/// </summary>
		public string                       WorkflowInstanceCreatorName
		{ 
			get { return msWorkflowInstanceCreatorName; }
		}
		/// <summary>
		/// Gets the type of the workflow creator
		/// </summary>
		public string                       WorkflowInstanceCreatorType
		{ 
			get { return msWorkflowInstanceCreatorType; }
		}
		/// <summary>
		/// Gets the date time value of when this workflow instance was created
		/// </summary>
		public DateTime                     WorkflowInstanceCreatedOn
		{ 
			get { return mtWorkflowInstanceCreatedOn; }
		}
		/// <summary>
		/// Gets the date time value of when the workflow instance was started
		/// </summary>
		public DateTime                     WorkflowInstanceStartedOn
		{ 
			get { return mtWorkflowInstanceStartedOn; }
		}

		/// <summary>
		/// Gets the date time value of when the process instance was finished.
		/// </summary>
		public DateTime                     WorkflowInstanceFinishedOn
		{ 
			get { return mtWorkflowInstanceFinishedOn; }
		}
		/// <summary>
		/// Gets the Activity ID of the activity that this Activity Instance derives from.
		/// </summary>
		public int                          ActivityID
		{ 
			get { return mlActivityID; }
		}
		/// <summary>
		/// Gets the name of the Activity that this Activity Instance derives from.
		/// </summary>
		public string                       ActivityName
		{ 
			get { return msActivityName; }
		}
		/// <summary>
		/// Gets the note of the activity that this Activity Instance derives from.
		/// </summary>
		public string                       ActivityNote
		{ 
			get { return msActivityNote; }
		}
		/// <summary>
		/// Gets extended attributes
		/// </summary>
		public string                       ExtendedAttributes
		{
			get { return msExtendedAttributes; }
		}
		/// <summary>
		/// Gets the date time value of when the activity instance was created
		/// </summary>
		public DateTime                     ActivityInstanceCreatedOn
		{ 
			get { return mtActivityInstanceCreatedOn; }
		}
		/// <summary>
		/// Gets the date time value of when the activity instance was started
		/// </summary>
		public DateTime                     ActivityInstanceStartedOn
		{ 
			get { return mtActivityInstanceStartedOn; }
		}
		/// <summary>
		/// Gets the date time value of when the activity instance was finished
		/// </summary>
		public DateTime                     ActivityInstanceFinishedOn
		{ 
			get { return mtActivityInstanceFinishedOn; }
		}
		#endregion
		#endregion

		#region methods
		#region public

		///	<summary>
		///	Used to determine if the Process Instance has overdue or not
		///	</summary>
		public bool IsProcessOverdue()
		{
			// assigning initial value
			if (mtScheduledEndTime == basAppconstants.DEFAULT_DATE)
			{
				return false;
			}
			bool bResult = false;
			// calculated based on current system time
			if (mtFinishedOn == basAppconstants.DEFAULT_DATE)
			{
				if (((int)(mtScheduledEndTime - System.DateTime.Now).TotalSeconds)  < 0)
				{
					bResult = true;
				}
			}
				// calculated based on current finished on time
			else if (((int)(mtScheduledEndTime - mtFinishedOn).TotalSeconds) < 0)
			{
				bResult = true;
			}
			return bResult;
		}
		///	<summary>
		///	Used to change the Workitem to another state
		///	</summary>
		///	<param name="peState">The state to be changed to</param>
		///	<param name="peStatusReason">"optional Status Reason"</param>
		///	<returns>Boolean-Status indicating whether the state change is successfull</returns>
		public bool ChangeState(int peState, int peStatusReason)
		{
			int iNewState = modPolicy.EnforceWorkitemStateChangePolicy((int)meWIState, peState);
			if (iNewState != modPolicy.INVALID_STATE) 
			{
				meWIState = (EnumWorkitemState)iNewState;
				mbStateChanged = true;
			}
			else
			{
				modErrorHandling.RaiseError((int)(wkfErrors.WKF_E_INVALIDWORKITEMSTATECHANGE), "CWorkitem:ChangeState");
				return false;
			}
			return true;
		}
		#endregion
		#region private
		private void ResetDirty()
		{
			mbIsDirty = false;
			mbStateChanged = false;
		}
		#endregion
		#endregion

		#region Interface method implementations
		/// <summary>
		/// Interface property implementation of ISerializable.
		/// Used to determine whether this object is dirty or not.
		/// </summary>
		bool WkfHelper.ISerializable.IsDirty
		{
			get { return mbIsDirty; }
		}
		/// <summary>
		/// Interface method implementation of ISerializable.
		/// </summary>
		void ISerializable.Deserialize (IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
		{
			if (poArgument is CLoadFromDataset)
			{

				CLoadFromDataset oArg = (CLoadFromDataset)poArgument;
				IListItem loListItem = oArg.ListItem;
				// assigning ProcessDef Id
				mlWorkflowDefinitionID = loListItem.GetValue("ProcessDefID") != null ? Convert.ToInt32(loListItem.GetValue("ProcessDefID")) : mlWorkflowDefinitionID;
				// assigning ProcessDef Name
				msWorkflowDefinitionName = loListItem.GetValue("ProcDefName") != null ? Convert.ToString(loListItem.GetValue("ProcDefName")) : msWorkflowDefinitionName;
				// assigning process instance name
				msWorkflowInstanceName = loListItem.GetValue("ProcInstanceName") != null ? Convert.ToString(loListItem.GetValue("ProcInstanceName")) : msWorkflowInstanceName;
				meWorkflowInstanceState = loListItem.GetValue("ProcessInstanceState") != null ? (EnumWorkitemState)(int)loListItem.GetValue("ProcessInstanceState") : meWorkflowInstanceState;
				// assigning process creator ID
				msWorkflowInstanceCreatorID = loListItem.GetValue("CreatorID") != null ? Convert.ToString(loListItem.GetValue("CreatorID")) : msWorkflowInstanceCreatorID;
				// assigning process creator name
				msWorkflowInstanceCreatorName = loListItem.GetValue("CreatorName") != null ? Convert.ToString(loListItem.GetValue("CreatorName")) : msWorkflowInstanceCreatorName;
				// assigning userType
				msWorkflowInstanceCreatorType = loListItem.GetValue("CreatorType") != null ? Convert.ToString(loListItem.GetValue("CreatorType")) : msWorkflowInstanceCreatorType;
				// assigning process instance createdOn
				mtWorkflowInstanceCreatedOn = loListItem.GetValue("ProcessInstanceCreatedOn") != null ? Convert.ToDateTime(loListItem.GetValue("ProcessInstanceCreatedOn")) : mtWorkflowInstanceCreatedOn;
				// assigning process instance startedOn
				mtWorkflowInstanceStartedOn = loListItem.GetValue("ProcessInstanceStartedOn") != null ? Convert.ToDateTime(loListItem.GetValue("ProcessInstanceStartedOn")) : mtWorkflowInstanceStartedOn;
				// assigning process instance finishedOn
				mtWorkflowInstanceFinishedOn = loListItem.GetValue("ProcessInstanceFinishedOn") != null ? Convert.ToDateTime(loListItem.GetValue("ProcessInstanceFinishedOn")) : mtWorkflowInstanceFinishedOn;
				// assigning activity ID
				mlActivityID = loListItem.GetValue("FKActivityID") != null ? Convert.ToInt32(loListItem.GetValue("FKActivityID")) : mlActivityID;
				// assigning activity name
				msActivityName = loListItem.GetValue("ActivityName") != null ? Convert.ToString(loListItem.GetValue("ActivityName")) : msActivityName;
				// assigning activity note
				msActivityNote = loListItem.GetValue("ActivityNote") != null ? Convert.ToString(loListItem.GetValue("ActivityNote")) : msActivityNote;
				// Assigning Extended Attributes
				msExtendedAttributes = loListItem.GetValue("ExtendedAttributes")  != null ? Convert.ToString(loListItem.GetValue("ExtendedAttributes")) : msExtendedAttributes;
				// assigning activity instance createdOn
				mtActivityInstanceCreatedOn = loListItem.GetValue("ActivityInstanceCreatedOn") != null ? Convert.ToDateTime(loListItem.GetValue("ActivityInstanceCreatedOn")) : mtActivityInstanceCreatedOn;
				// assigning activity instance startedOn
				mtActivityInstanceStartedOn = loListItem.GetValue("ActivityInstanceStartedOn") != null ? Convert.ToDateTime(loListItem.GetValue("ActivityInstanceStartedOn")) : mtActivityInstanceStartedOn;
				// assigning activity instance finishedOn
				mtActivityInstanceFinishedOn = loListItem.GetValue("ActivityInstanceFinishedOn") != null ? Convert.ToDateTime(loListItem.GetValue("ActivityInstanceFinishedOn")) : mtActivityInstanceFinishedOn;
				// assigning workitemID
				mlWorkitemID = loListItem.GetValue("WorkitemID") != null ? Convert.ToInt32(loListItem.GetValue("WorkitemID")) : mlWorkitemID;
				// assigning resourceID
				msResourceID = loListItem.GetValue("ResourceID") != null ? Convert.ToString(loListItem.GetValue("ResourceID")) : msResourceID;
				// assigning resourceType
				msResourceType = loListItem.GetValue("ResourceType") != null ? Convert.ToString(loListItem.GetValue("ResourceType")) : msResourceType;
				// assigning resourceName
				msResourceName = loListItem.GetValue("ResourceName") != null ? Convert.ToString(loListItem.GetValue("ResourceName")) : msResourceName;
				// assigning subject
				msSubject = loListItem.GetValue("Subject") != null ? Convert.ToString(loListItem.GetValue("Subject")) : msSubject;
				// assigning note
				msNote = loListItem.GetValue("Note") != null ? Convert.ToString(loListItem.GetValue("Note")) : msNote;
				// assigning state
				meWIState = loListItem.GetValue("State") != null ? (EnumWorkitemState)(int)loListItem.GetValue("State") : meWIState;
				// assigning activity instance ID
				mlTaskID = loListItem.GetValue("FKActivityInstanceID") != null ? Convert.ToInt32(loListItem.GetValue("FKActivityInstanceID")) : mlTaskID;
				// assigning activity instance type
				meActivityInstanceType = loListItem.GetValue("WorkitemActivityInstanceType") != null ? (EnumActivityType)(int)loListItem.GetValue("WorkitemActivityInstanceType") : meActivityInstanceType;
				// assigning process instance ID
				mlProcessID = loListItem.GetValue("FKProcInstanceID") != null ? Convert.ToInt32(loListItem.GetValue("FKProcInstanceID")) : mlProcessID;
				// assigning task index
				mlTaskIndex = loListItem.GetValue("TaskIndex") != null ? Convert.ToInt32(loListItem.GetValue("TaskIndex")) : mlTaskIndex;
				// assigning priority
				mePriority = loListItem.GetValue("Priority") != null ? (wkfPriorityEnum)(int)loListItem.GetValue("Priority") : mePriority;
				// assigning acknowledgedOn
				mtAcknowledgedOn = loListItem.GetValue("AcknowledgedOn") != null ? Convert.ToDateTime(loListItem.GetValue("AcknowledgedOn")) : mtAcknowledgedOn;
				// assigning scheduled time to start
				mtScheduledStartTime = loListItem.GetValue("ScheduledStartTime") != null ? Convert.ToDateTime(loListItem.GetValue("ScheduledStartTime")) : mtScheduledStartTime;
				// assigning scheduled time to finish
				mtScheduledEndTime = loListItem.GetValue("ScheduledEndTime") != null ? Convert.ToDateTime(loListItem.GetValue("ScheduledEndTime")) : mtScheduledEndTime;
				// assigning scheduled timeout
				mtScheduledTimeout = loListItem.GetValue("ScheduledTimeout") != null ? Convert.ToDateTime(loListItem.GetValue("ScheduledTimeout")) : mtScheduledTimeout;
				// assigning display type
				meDisplayMask = loListItem.GetValue("DisplayMask") != null ? Convert.ToInt32(loListItem.GetValue("DisplayMask")) : meDisplayMask;
				// assigning created on
				mtCreatedOn = loListItem.GetValue("CreatedOn") != null ? Convert.ToDateTime(loListItem.GetValue("CreatedOn")) : mtCreatedOn;
				// assigning startedOn
				mtStartedOn = loListItem.GetValue("StartedOn") != null ? Convert.ToDateTime(loListItem.GetValue("StartedOn")) : mtStartedOn;
				// assigning finishedOn
				mtFinishedOn = loListItem.GetValue("FinishedOn") != null ? Convert.ToDateTime(loListItem.GetValue("FinishedOn")) : mtFinishedOn;
				// Assigning Edit mode
				meEditMode = oArg.EditMode;
			}
			moDataHandler = poProvider;
		}
		/// <summary>
		/// Used to serialize this object to a source that implements the ISerialize interface.
		/// </summary>
		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			IWorkitemsDP		oWorkitemsDP = (IWorkitemsDP) poProvider.GetDataSource(DataSourceEnum.wkfDSE_Workitems);
			// adding a new object
			if (meEditMode == wkfEditModeEnum.emNew)
			{
				mtCreatedOn = DateTime.Now;
				mlWorkitemID = oWorkitemsDP.Add (meWIState, mtCreatedOn, mtFinishedOn, mtAcknowledgedOn, 
					msResourceID, msResourceType, msResourceName, 
					msSubject, msNote, mlTaskID, 
					mlProcessID, mlTaskIndex, mtStartedOn, 
					meActivityInstanceType, mtScheduledStartTime, mtScheduledEndTime, 
					mtScheduledTimeout, mePriority, meDisplayMask);
				// changing state from emNew to emEdit to indicate that the 
				// object is no longer in an added state
				// and repeated calling of this mehtod will result in save operation
				meEditMode = wkfEditModeEnum.emEdit;
			}
				// saving the object
			else
			{
				oWorkitemsDP.Update(mlWorkitemID, meWIState, mtCreatedOn, mtFinishedOn, mtAcknowledgedOn, 
					msResourceID, msResourceType, msResourceName, 
					msSubject, msNote, mlTaskID, 
					mlProcessID, mlTaskIndex, mtStartedOn, 
					meActivityInstanceType, mtScheduledStartTime, mtScheduledEndTime, 
					mtScheduledTimeout, mePriority, meDisplayMask);
			}
			if (pbResetDirtyFlag) 
			{
                ResetDirty();
			}

		}
		#endregion
	}
}
