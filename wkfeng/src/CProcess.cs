/*
 * Holds one workflow process instance and persists it through the process-instance data source.
 * The instance carries its schedule, timestamps, state, priority and comment, plus a CWkfContext
 * with the initiator and parameters. A new object accepts edits through its setters, and each
 * accepted edit marks it dirty. Once Deserialize loads it from a row or Serialize inserts it, the
 * object is read-only and the setters silently do nothing. Serialize validates the context,
 * inserts or updates the row, and when dirty passes the process ID on to the context before saving
 * the context. The explicit IProcessInstanceContext members give a read-only view that falls back
 * to empty strings or null when no context is set.
 */
using Renrato.Common;
using System;
using System.Data;
using WkfHelper;
using wkflib;

namespace wkfeng
{
	// This class represents a Process
	public class CProcess : ISerializable, IEventArg, IProcessInstanceContext
	{
		// Data members
		private string msDisplayName		= String.Empty;
		private string msGUID				= String.Empty;
		/// <summary>
		/// Stays -1 until Serialize inserts the row or Deserialize reads ProcInstanceID.
		/// </summary>
		private int    mlProcessID			= -1;

		private DateTime mtScheduledStartTime	= DateTime.FromOADate(0);
		private DateTime mtScheduledEndTime		= DateTime.FromOADate(0);
		private DateTime mtScheduledTimeout		= DateTime.FromOADate(0);
		private DateTime mtCreatedOn			= DateTime.FromOADate(0);
		private DateTime mtStartedOn			= DateTime.FromOADate(0);
		private DateTime mtFinishedOn			= DateTime.FromOADate(0);

		private string msComment			= String.Empty;
		private wkfPriorityEnum mePriority;
		/// <summary>
		/// Stored as a raw int; after construction only ChangeState and Deserialize change it.
		/// </summary>
		private int meProcessState;
		/// <summary>
		/// Holds a wkfEditModeEnum as int; every setter compares it with emNew.
		/// </summary>
		private int meEditMode;

		private bool mbIsDirty	  = false;
		/// <summary>
		/// Set by ChangeState and cleared by ResetDirty.
		/// </summary>
		private bool mbStateChanged = false;

		private IWkfDataHandler moDataHandler = null;

		private CWkfContext moProcessCtx = null;

		public CProcess()
		{
			mlProcessID = -1;
			meProcessState = 603979777;
			meEditMode = (int) wkfEditModeEnum.emNew;
			// DEFAULT_DATE marks a date as unset, and IsProcessOverdue tests for it, so these
			// assignments replace the field initialisers above.
			mtScheduledStartTime = basAppconstants.DEFAULT_DATE;
			mtScheduledEndTime   = basAppconstants.DEFAULT_DATE;
			mtScheduledTimeout   = basAppconstants.DEFAULT_DATE;
			mtCreatedOn			 = basAppconstants.DEFAULT_DATE;
			mtStartedOn			 = basAppconstants.DEFAULT_DATE;
			mtFinishedOn		 = basAppconstants.DEFAULT_DATE;
			mePriority = wkfPriorityEnum.pNormal;
		}

		public CWkfContext Context
		{
			get 
			{
				return moProcessCtx;
			}
			set 
			{
				// As with every setter here, an assignment made after the object is loaded or
				// saved is dropped without error.
				if (meEditMode == (int) wkfEditModeEnum.emNew)
				{
					moProcessCtx = value;	
					mbIsDirty = true;
				}
			}
		}

		public int ID
		{
			get{ return mlProcessID; }
		}

		public string GUID
		{
			get
			{
				// The GUID is generated lazily on its first read, which includes the read
				// Serialize makes, so a new process gets one at its first save if nobody asked
				// earlier; generating it also marks the object dirty.
				if (msGUID == String.Empty ||	msGUID == null ||	msGUID.Length == 0)
				{
					msGUID = modGeneral.GetGUID();
					mbIsDirty = true;
				}

				return msGUID;
			}
		}

		public string DisplayName
		{
			get{ return msDisplayName; }
			set
			{
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					// trim the string to avoid situation: whitespace between two text
					msDisplayName = value.Trim();
					mbIsDirty = true;
				}
			}
		}

		public DateTime ScheduledStartTime
		{
			get{ return mtScheduledStartTime; }
			set
			{
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					mtScheduledStartTime = value;
					mbIsDirty = true;
				}
			}
		}

		public DateTime ScheduledEndTime
		{
			get{ return mtScheduledEndTime; }
			set
			{
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					mtScheduledEndTime = value;
					mbIsDirty = true;
				}
			}
		}

		public DateTime ScheduledTimeout
		{
			get{ return mtScheduledTimeout; }
			set
			{
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					mtScheduledTimeout = value;
					mbIsDirty = true;
				}
			}
		}

		public DateTime CreatedOn
		{
			get{ return mtCreatedOn; }
		}

		public DateTime StartedOn
		{
			get{ return mtStartedOn; }
		}

		public DateTime FinishedOn
		{
			get{ return mtFinishedOn; }
		}

		public string Comment
		{
			get{ return msComment; }
			set
			{
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					msComment = value;
					mbIsDirty = true;
				}
			}
		}

		public int ProcessState
		{
			get{ return meProcessState; }
		}

		public wkfPriorityEnum Priority
		{
			get { return mePriority;}
			set
			{
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					mePriority = value;
					mbIsDirty = true;
				}
			}
		}

		public bool IsDirty
		{
			// Goes through the explicit ISerializable member, which returns mbIsDirty.
			get{ return ((ISerializable)this).IsDirty; }

		}
		
		public wkfEditModeEnum EditMode
		{
			get{ return (wkfEditModeEnum)meEditMode; }

		}

		/// <summary>
		/// Compares the scheduled end with the finish time, or with the current time while
		/// unfinished. Example: an end of 10:00 and a finish of 10:05 give -300 seconds, so the
		/// process is overdue. Unfinished with the clock at 09:00 gives +3600, so it is not.
		/// </summary>
		public bool IsProcessOverdue()
		{
			bool bResult = false;
			// Without a scheduled end the process is never overdue.
			if  (mtScheduledEndTime == basAppconstants.DEFAULT_DATE)
			{
				return bResult;
			}
			if (mtFinishedOn	   == basAppconstants.DEFAULT_DATE)
			{
				double dTotalSeconds = (mtScheduledEndTime - DateTime.Now).TotalSeconds;
				if (dTotalSeconds < 0)
				{
					bResult = true;
				}
			}
			else
			{
				double dTotalSeconds = (mtScheduledEndTime - mtFinishedOn).TotalSeconds;
				if (dTotalSeconds < 0)
				{
					bResult = true;
				}
			}
			return bResult;
		}

		public bool ChangeState(int peState, int peStatusReason)
		{	
			// The policy decides the resulting state; what gets stored is its return value, not
			// peState directly.
			int eState = modPolicy.EnforceProcessStateChangePolicy(meProcessState, peState);
			// On refusal the current state is left unchanged.
			if (eState!=modPolicy.INVALID_STATE)
			{
				meProcessState = eState;
				mbStateChanged = true;
			}
			else
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_STATE_CHANGE, "CProcess:ChangeState");
				return false;
			}
			return true;
		}

		private void ResetDirty()
		{
			mbIsDirty		= false;
			mbStateChanged  = false;
		}

		/// <summary>
		/// Serialize calls this before writing anything. It needs a context, non-empty initiator
		/// ID, name and type, and a value for every required parameter, and it stops at the first
		/// failure.
		/// </summary>
		private bool Validate()
		{
			if (moProcessCtx == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_PROCESS_CONTEXT_NOTSET, "CProcess:Validate");
				return false;
			}
			
			if (String.IsNullOrEmpty(moProcessCtx.InitiatorID) || 
				String.IsNullOrEmpty(moProcessCtx.InitiatorName) || 
				String.IsNullOrEmpty(moProcessCtx.InitiatorType))
			{
				modErrorHandling.RaiseError(modErrorNumbers.ERR_INITIATOR_NOTSET, "CProcess:Validate");
				return false;
			}

			// Only the first missing required parameter is reported, by its display name.
			foreach (CProcessParameter poParam in moProcessCtx.Parameters)
			{
				if (poParam.Required && poParam.IsNullValue)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_REQUIERD_PARAMETER_NOTSET, "CProcess:Validate", poParam.DisplayName);
					return false;
				}
			}
			return true;
		}


		#region IProcessInstance

		DateTime IProcessInstanceContext.ScheduledEndTime
		{
			get
			{
				return mtScheduledEndTime;
			}
		}

		DateTime IProcessInstanceContext.ScheduledStartTime
		{
			get
			{
				return mtScheduledStartTime;
			}
		}

		DateTime IProcessInstanceContext.ScheduledTimeout
		{
			get
			{
				return mtScheduledTimeout;
			}
		}

		DateTime IProcessInstanceContext.StartedOn
		{
			get
			{
				return mtStartedOn;
			}
		}

		int IProcessInstanceContext.ProcessID
		{
			get
			{
				return mlProcessID;
			}
		}

		string IProcessInstanceContext.ProcessName
		{
			get
			{
				return msDisplayName;
			}
		}

		string IProcessInstanceContext.InitiatorComments
		{
			get
			{
				return msComment;
			}
		}

		/// <summary>
		/// Each initiator getter returns an empty string rather than failing when no context has
		/// been set.
		/// </summary>
		string IProcessInstanceContext.InitiatorID
		{
			get
			{
				string sID = string.Empty;
				if (moProcessCtx==null) sID = "";
				else sID = moProcessCtx.InitiatorID;

				return sID;
			}
		}

		string IProcessInstanceContext.InitiatorName
		{
			get
			{
				string sName = string.Empty;
				if (moProcessCtx==null) sName = "";
				else sName = moProcessCtx.InitiatorName;

				return sName;
			}
		}

		string IProcessInstanceContext.InitiatorType
		{
			get
			{
				string sType = string.Empty;
				if (moProcessCtx==null) sType = "";
				else sType = moProcessCtx.InitiatorType;

				return sType;
			}
		}

		/// <summary>
		/// Returns null when there is no context, unlike the string getters above.
		/// </summary>
		IParameterValueCollection IProcessInstanceContext.Parameters
		{
			get
			{
				IParameterValueCollection poParams = null;
				if (moProcessCtx==null) poParams = null;
				else poParams = moProcessCtx.Parameters;
				return poParams;
			}
		}

		#endregion


		#region ISerializable
		bool ISerializable.IsDirty
		{
			get
			{
				return mbIsDirty;
			}
		}

		void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			// Only a CLoadFromDataset argument loads data; any other argument just records the
			// provider.
			if (poArgument is CLoadFromDataset)
			{	
				// Cleared first, so if a column cast below throws, no context from an earlier load
				// remains attached.
				moProcessCtx	 = null;
				IListItem poListItem = ((CLoadFromDataset)(poArgument)).ListItem;
				
				// get the Process instance info
				mlProcessID = (int)poListItem.GetValue("ProcInstanceID");
				msDisplayName = (string)poListItem.GetValue("ProcInstanceName");
                // GUID and Note tolerate a null column value and become empty; the other columns
                // are cast directly.
                msGUID = poListItem.GetValue("GUID")?.ToString() ?? "";
                msComment = poListItem.GetValue("Note")?.ToString() ?? "";
				
				// The value is unboxed to int before the enum cast, so the column must hold a
				// boxed int.
				mePriority = (wkfPriorityEnum) (int) poListItem.GetValue("Priority");
				meProcessState = (int) poListItem.GetValue("State");

				mtScheduledStartTime = (DateTime) poListItem.GetValue("ScheduledStartTime");
				mtScheduledEndTime   = (DateTime) poListItem.GetValue("ScheduledEndTime");
				mtScheduledTimeout   = (DateTime) poListItem.GetValue("ScheduledTimeOut");
				
				mtCreatedOn  = (DateTime) poListItem.GetValue("CreatedOn");
				mtStartedOn  = (DateTime) poListItem.GetValue("StartedOn");
				mtFinishedOn = (DateTime) poListItem.GetValue("FinishedOn");

				// The context reads its own part from the same row argument.
				moProcessCtx = new CWkfContext();
				((ISerializable)moProcessCtx).Deserialize(poProvider, poArgument);
				// Loaded processes are read-only whatever EditMode the argument carries.
				meEditMode = (int)wkfEditModeEnum.emReadOnly;
			}
			
			moDataHandler = poProvider;
		}

		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			// get IDP to wkf input genenric table
			IProcInstanceDP poDP = (IProcInstanceDP)
				poProvider.GetDataSource(DataSourceEnum.seProcessInstance);
			
			// validate some mandatory paramters
			if (Validate())
			{
				// If Validate fails, nothing is written, but the dirty flags are still reset below
				// when requested.
				if (meEditMode == (int)wkfEditModeEnum.emNew)
				{
					// CreatedOn is stamped here, so it records the first save, not construction.
					mtCreatedOn = DateTime.Now;
					// Add returns the new row's ID, which the context step below passes on.
					mlProcessID = poDP.Add(msDisplayName, 
						moProcessCtx.WkfDefinitionID,
						mtScheduledStartTime, 
						moProcessCtx.InitiatorID,
						mtScheduledEndTime, 
						meProcessState,
						mePriority,
						mtScheduledTimeout,
						GUID,		// the GUID will be update to Process table now
						moProcessCtx.ParentID,
						moProcessCtx.InitiatorType,
						moProcessCtx.InitiatorName,
						mtCreatedOn,
						mtStartedOn,
						mtFinishedOn,
						msComment);

					// maintain edit mode
					meEditMode = (int) wkfEditModeEnum.emReadOnly;
				}
				else
				{
					// In read-only mode the setters have no effect, so these values come from the
					// last load or insert, plus any state ChangeState set.
					poDP.Update(mlProcessID, 
						msDisplayName, 
						moProcessCtx.WkfDefinitionID,
						mtScheduledStartTime, 
						moProcessCtx.InitiatorID,
						mtScheduledEndTime, 
						meProcessState,
						mePriority,
						mtScheduledTimeout,
						GUID,
						moProcessCtx.ParentID,
						moProcessCtx.InitiatorType,
						moProcessCtx.InitiatorName,
						mtCreatedOn,
						mtStartedOn,
						mtFinishedOn,
						msComment);
				}

				// The context receives a CLoadProcessInfoArg carrying this process's ID and is
				// then saved with the same reset flag.
				if (mbIsDirty)
				{
					CLoadProcessInfoArg oLoadProcessInfoArg = new CLoadProcessInfoArg();
					oLoadProcessInfoArg.ProcessID  = mlProcessID;

					// Serialize CWkfContext
					((ISerializable)moProcessCtx).Deserialize(poProvider, oLoadProcessInfoArg);
					((ISerializable)moProcessCtx).Serialize(poProvider, pbResetDirtyFlag);
				}
			}

			// Clears both flags, whether or not validation passed.
			if (pbResetDirtyFlag)
				this.ResetDirty();
		}
		#endregion

	}
}
