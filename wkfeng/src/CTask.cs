/*
 * Holds one workflow task (an activity instance) in memory. Deserialize fills it from a data row
 * or records only its parent process. Property setters change fields under edit-mode rules and set
 * a dirty flag. Serialize writes the task back through the activity-instance data source,
 * inserting it when new and updating it otherwise. The parameter, property and extended-attribute
 * collections load lazily on first access and need the data handler that Deserialize stores. After
 * an insert the edit mode becomes edit, so the next Serialize updates the same row.
 */
using System;
using WkfHelper;

namespace wkfeng
{
	public class CTask : ISerializable 
	{
        #region private instance vars
        private int mlTaskID;
        private int mlActivityID;
        private int mlProcessID;
        private EnumActivityHandlerType meActivityHandlerType;
        private EnumActivityType meActivityType;
        private EnumTaskState meTaskState = EnumTaskState.aisClose;
        private wkfPriorityEnum mePriority;
        private string msDisplayName = String.Empty;
        private string msActivityGUID = String.Empty;
        /// <summary>
        /// Min, Max and Threshold are held as strings; an empty string means no value was stored,
        /// and the getters then fall back to task properties.
        /// </summary>
        private string msMaxWorkItems = String.Empty;
        private string msMinTaskToBeCompleted = String.Empty;
        private string msThreshold = String.Empty;
        /// <summary>
        /// tmNotset tells the Trigger getter to look the value up from the TRIGGER property and
        /// cache it.
        /// </summary>
        private EnumTriggerType meTrigger = EnumTriggerType.tmNotset;
        private string msTaskGUID = String.Empty;
        private string msResourceSet = String.Empty;
        private string msActivityNote = String.Empty;
        private int mlParentSplitID;
        private int mlPathID;
        private string msThreadID = String.Empty;
        private System.DateTime mtCreatedOn = DateTime.FromOADate(0);
        private System.DateTime mtStartedOn = DateTime.FromOADate(0);
        private System.DateTime mtFinishedOn = DateTime.FromOADate(0);
        private System.DateTime mtScheduledStartTime = DateTime.FromOADate(0);
        private System.DateTime mtScheduledEndTime = DateTime.FromOADate(0);
        private System.DateTime mtScheduledTimeout = DateTime.FromOADate(0);
        /// <summary>
        /// Raw serialized text for the extended attributes; it is parsed only when
        /// ExtendedAttributes is first read.
        /// </summary>
        private string msExtendedAttributes = String.Empty;
        private CTaskParameterCollection mcolParameterValue;
        private CTaskPropertyCollection mcolPropertyValue;
        private CExtAttributesCollection mcolExtendedAttribute;
        private IWkfDataHandler moDataHandler;
        private wkfEditModeEnum meEditMode;
        /// <summary>
        /// Covers changes to scalar fields only; state changes are tracked apart in mbStateChanged,
        /// and child collections report their own dirtiness.
        /// </summary>
        private bool mbIsDirty;
		private bool mbStateChanged;
		#endregion
		
		#region constructors

		/// <summary>
		/// These assignments replace the field initializers, so a new task starts paused, in emNew
		/// mode, with normal priority and -1 for every ID until it is loaded or set.
		/// </summary>
		public CTask()
		{
			meTaskState = EnumTaskState.aisPause;
			meEditMode = wkfEditModeEnum.emNew;
			mePriority = wkfPriorityEnum.pNormal;
			mtScheduledStartTime = basAppconstants.DEFAULT_DATE;
			mtScheduledTimeout = basAppconstants.DEFAULT_DATE;
			mtScheduledEndTime = basAppconstants.DEFAULT_DATE;
			mtCreatedOn = basAppconstants.DEFAULT_DATE;
			mtStartedOn = basAppconstants.DEFAULT_DATE;
			mtFinishedOn = basAppconstants.DEFAULT_DATE;
			mlTaskID = -1;
			mlActivityID = -1;
			mlProcessID = -1;
			meActivityHandlerType = EnumActivityHandlerType.ahNotSet;
			meActivityType = EnumActivityType.atAtomic;
			meTrigger = EnumTriggerType.tmNotset;
			mlParentSplitID = -1;
			mlPathID = -1;
		}

		#endregion
		#region public methods and properties
		
		/// <summary>
		/// Parsed once from msExtendedAttributes with the current edit mode; later changes to that
		/// string do not reach an instance that is already built.
		/// </summary>
		public CExtAttributesCollection ExtendedAttributes
		{
			get
			{
				if (mcolExtendedAttribute == null)
				{
					mcolExtendedAttribute = new CExtAttributesCollection();
					mcolExtendedAttribute.Load(meEditMode, msExtendedAttributes);
				}
				return mcolExtendedAttribute;
			}
		}
		
		/// <summary>
		/// Loads from the task-instance property source by activity ID and task ID on first read.
		/// It needs moDataHandler, which only Deserialize sets.
		/// </summary>
		public CTaskPropertyCollection Properties
		{
			get
			{
				if (mcolPropertyValue == null)
				{
					ISerializable oColl;
					oColl = new CTaskPropertyCollection();
					ITaskPropertyDP oTaskPropertyDp = (ITaskPropertyDP)moDataHandler.GetDataSource(DataSourceEnum.dsTaskInstancePropertyValue);
					CLoadFromList oArg = new CLoadFromList(); 
			
					oArg.List = oTaskPropertyDp.LoadTaskInstanceProperties(this.mlActivityID, this.mlTaskID);
					oColl.Deserialize(moDataHandler, oArg);
					mcolPropertyValue = (CTaskPropertyCollection)oColl;
				}
				return mcolPropertyValue;
			}
		}
		
		/// <summary>
		/// Loaded lazily like Properties; the extra -1 argument goes to the data source unchanged.
		/// </summary>
		public CTaskParameterCollection Parameters
		{
			get
			{
				if (mcolParameterValue == null)
				{
					ISerializable oColl;
					oColl = new CTaskParameterCollection();
					ITaskParamsDP oTaskParamsDp = (ITaskParamsDP)moDataHandler.GetDataSource(DataSourceEnum.dsTaskInstanceParamValue);
					CLoadFromList oArg = new CLoadFromList();

					
					oArg.List = oTaskParamsDp.LoadTaskInstanceParameters(this.mlActivityID, this.mlTaskID, -1);
					oColl.Deserialize(moDataHandler, oArg);
					mcolParameterValue = (CTaskParameterCollection)oColl;
				}
				return mcolParameterValue;
			}
		}
		
		public int ID { get { return mlTaskID; } }

		public wkfPriorityEnum Priority
		{ get { return mePriority; }
			set { mePriority = value; }
		}
	
		/// <summary>
		/// Generates a GUID on first read when none is stored, so reading it can change the
		/// object's state.
		/// </summary>
		public string TaskGUID
		{ get { if (string.IsNullOrEmpty(msTaskGUID)) msTaskGUID = modGeneral.GetGUID();
				return msTaskGUID; }
		}
		
		public int ActivityID
		{
			get { return (mlActivityID); }
			// In emReadOnly an error is raised. The value is kept only in emNew, so in emEdit the
			// assignment is silently ignored and the dirty flag stays unchanged.
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ActivityID");
				if (meEditMode == wkfEditModeEnum.emNew) { mlActivityID = value; mbIsDirty = true; } }
		}

		/// <summary>
		/// Same rule as ActivityID: the value is written only while the task is new.
		/// </summary>
		public string ActivityGUID
		{
			get { return (msActivityGUID); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask:ActivityGUID");
				if (meEditMode == wkfEditModeEnum.emNew) {
					msActivityGUID = value;
					mbIsDirty = true;
				}
			}
		}

		public int ParentSplitID
		{
			get { return (mlParentSplitID); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ParentSplitID");
				mlParentSplitID = value; mbIsDirty = true; }
		}


		public int PathID
		{
			get { return (mlPathID); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: PathID");
				mlPathID = value; mbIsDirty = true; }
		}

		public string ThreadID
		{
			get { return (msThreadID); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ThreadID");
				msThreadID = value; mbIsDirty = true; }
		}

		public int ProcessID
		{
			get { return (mlProcessID); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ProcessID");
				// Same rule as ActivityID: the process ID can be assigned only while the task is
				// in emNew mode.
				if (meEditMode == wkfEditModeEnum.emNew) { mlProcessID = value; mbIsDirty = true;} }
		}

		public string DisplayName
		{
			get { return (msDisplayName); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: DisplayName");
				msDisplayName = value; mbIsDirty = true;
			}
		}

		public string Note
		{
			get 
			{
				return (msActivityNote); 
			}
			// This setter skips the edit-mode check and the dirty flag, so a changed note is
			// written only when some other change makes the task dirty.
			set
			{
				msActivityNote = value;
			}
		}

		public System.DateTime ScheduledStartTime
		{
			get { return (mtScheduledStartTime); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask:ScheduledStartTime");
				mtScheduledStartTime = value; mbIsDirty = true; }
		}

		public System.DateTime ScheduledTimeout
		{
			get { return (mtScheduledTimeout); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask:ScheduledTimeOut");
				mtScheduledTimeout = value; mbIsDirty = true; }
		}

		public System.DateTime ScheduledEndTime
		{
			get { return (mtScheduledEndTime); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask:ScheduledEndTime");
				mtScheduledEndTime = value; mbIsDirty = true; }
		}

		public System.DateTime CreatedOn { get { return (mtCreatedOn); } }

		public System.DateTime StartedOn { get { return (mtStartedOn); } }

		public System.DateTime FinishedOn { get { return (mtFinishedOn); } }

		/// <summary>
		/// Returned as the enum's integer value; it changes only through ChangeState or
		/// Deserialize.
		/// </summary>
		public int  TaskState { get { return ((int)meTaskState); } }

		/// <summary>
		/// Delegates to the explicit ISerializable implementation, which also looks at any
		/// collections already loaded.
		/// </summary>
		public bool IsDirty { get { return (((ISerializable)this).IsDirty); } }
		
		public EnumActivityHandlerType ActivityHandler
		{
			get { return ( meActivityHandlerType); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ActivityHandler");
				meActivityHandlerType = value;
			mbIsDirty = true;}
		}

		public EnumActivityType ActivityType
		{
			get { return (  meActivityType); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ActivityType");
				meActivityType = value;
				mbIsDirty = true; }
		}
		
		/// <summary>
		/// A value stored on the task wins. Otherwise MAX_RESOURCE_TO_BE_ALLOCATED is read: a
		/// numeric string such as "5" or a number gives 5, while an empty string, another type, a
		/// missing property or any exception gives 1. Nothing found is cached, so each read repeats
		/// the property look-up.
		/// </summary>
		public int Max
		{
			get
			{
				int liMaxResponseToReceive = 0;
				CTaskProperty oTP = null;
				string lsMaxWorkItems;

				if(string.IsNullOrEmpty(msMaxWorkItems))
				{
					try
					{
						oTP = this.Properties.Item("MAX_RESOURCE_TO_BE_ALLOCATED");

						if(oTP.Value is string)
						{
							lsMaxWorkItems = (string) oTP.Value;
							if(string.IsNullOrEmpty(lsMaxWorkItems))
								liMaxResponseToReceive = 1;
							else
								liMaxResponseToReceive = Convert.ToInt32(oTP.Value);
						}
						else if(oTP.Value is short || oTP.Value is int || oTP.Value is double)
								liMaxResponseToReceive = Convert.ToInt32(oTP.Value);
						else
							liMaxResponseToReceive = 1;
					}
				
					catch
					{
						liMaxResponseToReceive = 1;
					}
				}
				else
				{
					// The stored string must hold an integer; Convert.ToInt32 throws outside this
					// try block if it does not.
					liMaxResponseToReceive = Convert.ToInt32(msMaxWorkItems);
				}
				return liMaxResponseToReceive;
			}

			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: Threshold");
				// Stored as text, so the next read returns this value and no longer looks at the
				// property.
				msMaxWorkItems = value.ToString();
				mbIsDirty = true;
			}
		}
		
		/// <summary>
		/// Works like Max but reads MIN_RESPONSE_TO_RECEIVE. With the value "3" the result is 3;
		/// with "" or a failed look-up it is 1.
		/// </summary>
		public int Min
		{
			get
			{
				int liMinResponseToReceive = 0;
				CTaskProperty oTP = null;
				string lsMinResponse;

				if(string.IsNullOrEmpty(msMinTaskToBeCompleted))
				{
					try
					{
						oTP = this.Properties.Item("MIN_RESPONSE_TO_RECEIVE");

						if(oTP.Value is string)
						{
							lsMinResponse = (string) oTP.Value;
							if(string.IsNullOrEmpty(lsMinResponse))
								liMinResponseToReceive = 1;
							else
								liMinResponseToReceive = Convert.ToInt32(oTP.Value);
						}
						else if(oTP.Value is short || oTP.Value is int || oTP.Value is double)
								liMinResponseToReceive = Convert.ToInt32(oTP.Value);
						else
							liMinResponseToReceive = 1;
					}
				
					catch
					{
						liMinResponseToReceive = 1;
					}
				}
				else
				{
					liMinResponseToReceive = Convert.ToInt32(msMinTaskToBeCompleted);
				}
				return liMinResponseToReceive;
			}
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: Min");
				msMinTaskToBeCompleted = value.ToString();
				mbIsDirty = true;
			}
		}

		/// <summary>
		/// Works like Max but reads the THRESHOLD property, and also defaults to 1.
		/// </summary>
		public int Threshold
		{
			get
			{
				int liThreshold = 0;
				CTaskProperty oTP = null;
				string lsThreshold;

				if(string.IsNullOrEmpty(msThreshold))
				{
					try
					{
						oTP = this.Properties.Item("THRESHOLD");

						if(oTP.Value is string)
						{
							lsThreshold = (string) oTP.Value;
							if(string.IsNullOrEmpty(lsThreshold))
								liThreshold = 1;
							else
								liThreshold = Convert.ToInt32(oTP.Value);
						}
						else if(oTP.Value is short || oTP.Value is int || oTP.Value is double)
								liThreshold = Convert.ToInt32(oTP.Value);
						else
							liThreshold = 1;
					}
				
					catch
					{
						liThreshold = 1;
					}
				}
				else
				{
					liThreshold = Convert.ToInt32(msThreshold);
				}
				return liThreshold;
			}
			set
			{
				if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: Threshold");
				msThreshold = value.ToString();
				mbIsDirty = true;
			}
		}

		/// <summary>
		/// On first read from the tmNotset state, reads the TRIGGER property. An empty value gives
		/// tmImmediate, an integer string such as "2" is cast to the enum, and any failure,
		/// including a missing property, gives tmManual. The result is cached in meTrigger.
		/// </summary>
		public EnumTriggerType Trigger
		{
			get
			{
				string lsTrigger;
				if(meTrigger == EnumTriggerType.tmNotset)
				{
					try
					{
						lsTrigger = Convert.ToString(this.Properties.Item("TRIGGER").Value);
						meTrigger = string.IsNullOrEmpty(lsTrigger) ? EnumTriggerType.tmImmediate : ((EnumTriggerType)Convert.ToInt32(lsTrigger.Trim()));
					}
					catch
					{
						meTrigger = EnumTriggerType.tmManual;
					}
				}
				return meTrigger;
			}
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: Trigger");
				meTrigger = value;
				mbIsDirty = true;}
		}
		
		public string ResourceSet
		{
			get { return (msResourceSet); }
			set { if (meEditMode == wkfEditModeEnum.emReadOnly) Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED, "CTask: ResourceSet");
				// Trimmed before storing, so " abc " is saved as "abc".
				msResourceSet = value.Trim(); mbIsDirty = true; }
		}

		/// <summary>Returs editmode of current object</summary>
		/// <returns>wkfEditModeEnum</returns>
		public wkfEditModeEnum EditMode
        {
			get { return this.meEditMode; }
        }
		/// <summary>Returns True if current process is overdue and False if it is not</summary>
		/// <returns>Boolean</returns>
		public bool IsProcessOverdue()
		{
			bool lbIsProcessOverdue = false;
			if(this.mtScheduledEndTime == basAppconstants.DEFAULT_DATE)
			{
				return (lbIsProcessOverdue);
			}
			if(this.mtFinishedOn == basAppconstants.DEFAULT_DATE)
			{
				if((this.mtScheduledEndTime - DateTime.Now).TotalSeconds < 0)
					lbIsProcessOverdue = true;
			}
			else // already finished
			{
				if((this.mtScheduledEndTime - this.mtFinishedOn).TotalSeconds < 0)
					lbIsProcessOverdue	= true;
			}
			return (lbIsProcessOverdue);
		}
		
		public bool ChangeState(int peState, int peStatusReason)
		{
			int liState;
			// The policy maps the current state and the requested state to the resulting state;
			// aisUnknown marks a transition it does not allow.
			liState = modPolicy.EnforceTaskStateChangePolicy((int)meTaskState, peState);
			if (liState != (int)EnumTaskState.aisUnknown)
			{
				meTaskState = (EnumTaskState)liState;
				// Tracked apart from mbIsDirty so that a state change alone still makes IsDirty
				// true and forces a write.
				mbStateChanged = true;
			}
			else
			{
				// If RaiseError returns instead of throwing, the state stays unchanged and false
				// is returned.
				Renrato.Common.modErrorHandling.RaiseError(Renrato.Common.modErrorNumbers.ERR_INVALID_STATE_CHANGE, "CTask:ChangeState");
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// Clears only this task's own flags; child collections keep their own dirty state.
		/// </summary>
		private void ResetDirty()
		{
			mbIsDirty = false;
			mbStateChanged = false;
		}

		#region ISerializable

		bool ISerializable.IsDirty
		{
			get
			{
				// Own flags are checked first. Collections count only if they have been loaded,
				// because a collection never read cannot hold edits.
				bool lbIsDirty;
				lbIsDirty = mbIsDirty || mbStateChanged;
				if (!lbIsDirty)
				{
					if (this.mcolParameterValue != null)
					{
						if (this.mcolParameterValue.IsDirty) lbIsDirty = true;
					}
					if (this.mcolPropertyValue != null)
					{
						if (! lbIsDirty)
						{
							if (this.mcolPropertyValue.IsDirty) lbIsDirty = true;
						}
					}
					if (this.mcolExtendedAttribute != null)
					{
						if (! lbIsDirty)
						{
							if (this.mcolExtendedAttribute.IsDirty) lbIsDirty = true;
						}
					}
				}
				return lbIsDirty;
			}
		}

		void ISerializable.Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
		{
			// A parent-info argument sets only the process ID, so the task can be re-linked to its
			// process before Serialize; every other field is left as it is.
			if (poArgument is CLoadParentInfo)
			{
				CLoadParentInfo oArg = (CLoadParentInfo)poArgument;
				mlProcessID = Convert.ToInt32(oArg.Parent);
			}
			else if (poArgument is CLoadFromDataset)
			{
				CLoadFromDataset oArg = (CLoadFromDataset)poArgument;
				IListItem oListItem;
				oListItem = oArg.ListItem;
				// Direct unboxing casts such as (int) and (DateTime) need the column to hold
				// exactly that type; a different boxed type or a DBNull throws
				// InvalidCastException.
				mlTaskID = (int)oListItem.GetValue("ActivityInstanceID");
				mlActivityID	= (int)oListItem.GetValue("FKActivityID");
				msTaskGUID = Convert.ToString(oListItem.GetValue("ActivityInstanceIndex"));
				meTaskState = (EnumTaskState)(int)oListItem.GetValue("State");

                mtScheduledStartTime = (DateTime)oListItem.GetValue("ScheduledStartTime");
				mtScheduledTimeout = (DateTime)oListItem.GetValue("ScheduledTimeout");
                mtScheduledEndTime = (DateTime)oListItem.GetValue("ScheduledEndTime");
				msDisplayName = Convert.ToString(oListItem.GetValue("ActivityName"));
				mlProcessID = (int)oListItem.GetValue("FKProcInstanceID");				
				meActivityType = (EnumActivityType)(int)oListItem.GetValue("ActivityType");
				// Stored Min, Max and Threshold strings from the row take priority over property
				// look-ups; an empty column makes the getters fall back.
				msMinTaskToBeCompleted = Convert.ToString(oListItem.GetValue("Min"));
				msMaxWorkItems = Convert.ToString(oListItem.GetValue("Max"));
				msThreshold	= Convert.ToString(oListItem.GetValue("Threshold"));
				meActivityHandlerType =  (EnumActivityHandlerType)(int)oListItem.GetValue("ActivityHandlerType");
				meTrigger = (EnumTriggerType)(int)oListItem.GetValue("Trigger");
				this.msExtendedAttributes = Convert.ToString(oListItem.GetValue("ExtendedAttributes"));
				this.msResourceSet = Convert.ToString(oListItem.GetValue("ResourceSet"));
				mlParentSplitID = (int) oListItem.GetValue("FKSplitInstanceID");
				mlPathID = (int)oListItem.GetValue("FKPathInstanceID");
				msThreadID = Convert.ToString(oListItem.GetValue("FKThreadInstanceID"));
				msActivityGUID = (string)oListItem.GetValue("FKActivityProcDefID");
				mtCreatedOn = (DateTime)oListItem.GetValue("CreatedOn");
				mtStartedOn = (DateTime)oListItem.GetValue("StartedOn");
				mtFinishedOn = (DateTime)oListItem.GetValue("FinishedOn");
				mePriority = (wkfPriorityEnum)(int)oListItem.GetValue("Priority");
				msActivityNote = Convert.ToString(oListItem.GetValue("ActivityNote"));
				meEditMode = oArg.EditMode;
				// The object has just been loaded, so it matches the store and starts out clean.
				ResetDirty();
			}
			// Set on every path, including parent-info, so the lazy collection getters can always
			// reach the data sources.
			moDataHandler = poProvider;
		}

		void ISerializable.Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			// Clean tasks are skipped completely, so their child collections are not written here
			// either.
			if (!IsDirty) return;
			IActivityInstanceDP oTaskDp = (IActivityInstanceDP)poProvider.GetDataSource(DataSourceEnum.dsActivityInstance);

			CLoadParentInfo oArg = new CLoadParentInfo();
			if (meEditMode == wkfEditModeEnum.emNew)
			{
				this.mtCreatedOn = DateTime.Now;
				// Reading Max, Min, Threshold, Trigger and ExtendedAttributes here can trigger
				// lazy loads from the data handler. Because TaskGUID is evaluated before the later
				// msTaskGUID argument, a freshly generated GUID is already stored when that field
				// is passed.
				mlTaskID = oTaskDp.Add(meTaskState, mtScheduledStartTime, mtScheduledTimeout, msDisplayName, mlActivityID, mlProcessID, meActivityHandlerType, meActivityType, this.Max.ToString(), this.Min.ToString(), this.Threshold.ToString(), (int)this.Trigger, this.ExtendedAttributes.GetString(),
					this.TaskGUID, this.msResourceSet, this.mlParentSplitID, this.mlPathID, this.msThreadID, this.msTaskGUID, this.mtScheduledEndTime, this.mtCreatedOn, this.mtStartedOn,
					this.mtFinishedOn, this.mePriority, this.msActivityNote);
				// The new task ID becomes the parent key that child collections use when they are
				// written.
				oArg.Parent = mlTaskID.ToString();

				((ISerializable)Parameters).Deserialize(poProvider, oArg);
				CTaskPropertyCollection oSerializable = Properties;
				((ISerializable)oSerializable).Deserialize(poProvider, oArg);
				((ISerializable)oSerializable).Serialize(poProvider, true);

				// Later Serialize calls take the Update branch for the row that was just inserted.
				meEditMode = wkfEditModeEnum.emEdit;
			}
			else
			{
				oTaskDp.Update(mlTaskID, meTaskState, mtScheduledStartTime, mtScheduledTimeout, msDisplayName, mlActivityID, mlProcessID, meActivityHandlerType, meActivityType, Max.ToString(),
					Min.ToString(), this.Threshold.ToString(), (int)this.Trigger, ExtendedAttributes.GetString(), this.msTaskGUID, this.msResourceSet, this.mlParentSplitID, this.mlPathID,
					this.msThreadID, this.msTaskGUID, mtScheduledEndTime, this.mtCreatedOn, this.mtStartedOn, this.mtFinishedOn, this.mePriority, this.msActivityNote);
				oArg.Parent = mlTaskID.ToString();
				// In edit mode only collections already loaded get the task ID; parameters are
				// given the parent but are not serialized here, while properties are.
				if (mcolParameterValue != null)
				{
					((ISerializable)this.mcolParameterValue).Deserialize(poProvider, oArg); 
				}
				if (this.mcolPropertyValue != null)
				{
					CTaskPropertyCollection oSerializable = mcolPropertyValue;
					((ISerializable)oSerializable).Deserialize(poProvider, oArg);
					((ISerializable)oSerializable).Serialize(poProvider, true);
				}
			}
			
			// With false, the flags stay set and the next Serialize writes the task again.
			if (pbResetDirtyFlag) this.ResetDirty();
		}
		#endregion
	}
}
