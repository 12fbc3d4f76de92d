/*
 * Holds one activity of a workflow definition in the designer: its name, text fields, timing
 * values, priority and type, plus parameter and property collections that load on first use.
 * Deserialize fills it from the owning definition, from a template or from a dataset row.
 * Serialize writes it back through the activities data source, inserting it when new and updating
 * it otherwise, then saves both child collections under the activity's ID. Setters check the edit
 * mode and mark the object dirty, and renaming notifies registered observers. Serialize needs the
 * owning definition to have been supplied first.
 */
using System;
using System.Collections.Specialized;
using WkfHelper;
using wkflib;
using wkfdp;
using Wkfdesigner;
using Renrato.Common;

namespace Wkfdesigner
{
	public class CActivity : WkfHelper.ISerializable, ISubject
	{
		private string msTemplateName = string.Empty;
		private string msActivityName = string.Empty;
		private string msDescription = string.Empty;
		private string msSubject = string.Empty;
		private string msNote = string.Empty;
		/// <summary>
		/// Identity used by observers, by the duplicate-name check and as a key in update calls. It
		/// gets a fresh value when built from a template and is read from ActivityProcDefID when
		/// loaded.
		/// </summary>
		private string msGUID = string.Empty;
		private string msClassID = string.Empty;
        
		/// <summary>
		/// Starts as modgeneral.NEW_OBJECT_ID and is replaced by the ID that the data source's Add
		/// returns, or by the ActivityID column when loaded. Saved child collections are parented
		/// to it.
		/// </summary>
		private int mlActivityId;
		/// <summary>
		/// mlStartTime, mlDuration and mlTimeout hold minutes whatever their unit fields say; the
		/// unit only decides how the getters scale the value back.
		/// </summary>
		private int mlStartTime;
		private WkfHelper.wkfDurationUnitsEnum meStartTimeUnit;
		private int mlDuration;
		private WkfHelper.wkfDurationUnitsEnum meDurationUnit;
		private int mlTimeout;		
		private WkfHelper.wkfDurationUnitsEnum meTimeoutUnit;
		/// <summary>
		/// Stays -1 until a definition is supplied, and Validate rejects the activity while it is
		/// -1.
		/// </summary>
		private int mlWkfDefinitionID;
		private WkfHelper.wkfPriorityEnum mePriority;
		private int meActivityPositionMask;
		private WkfHelper.wkfActivityTypeEnum meActivityType;
		private WkfHelper.wkfEditModeEnum meEditMode;
		private bool mbIsDirty;
		/// <summary>
		/// Set only by DisplayName. It makes Validate run the uniqueness and character checks on
		/// the name, and it also counts as dirty.
		/// </summary>
		private bool mNameModified;		
		/// <summary>
		/// Both collections stay null until first read through Parameters or Properties, and are
		/// reset to null when the activity is reloaded from a dataset.
		/// </summary>
		private CActivityParamCollection mcolParameterValue = null;
		private CActivityPropertyCollection mcolPropertyValue = null;		
		private CWkfDefinition moWkfDef;
		/// <summary>
		/// Observers keyed by lower-cased observer ID, kept in registration order.
		/// </summary>
		OrderedDictionary moObservers;
		/// <summary>
		/// Set only when loading from a dataset; passed to the child collections when they are
		/// built.
		/// </summary>
		IWkfDataHandler moDataHandler = null;
		/// <summary>
		/// A new activity starts in emNew mode, not dirty, with no definition, unset time units and
		/// normal priority. Deserialize fills the rest.
		/// </summary>
		internal CActivity()
		{
			mlActivityId = modgeneral.NEW_OBJECT_ID;
			meStartTimeUnit = WkfHelper.wkfDurationUnitsEnum.duNotSet;
			meDurationUnit = WkfHelper.wkfDurationUnitsEnum.duNotSet;
			meTimeoutUnit = WkfHelper.wkfDurationUnitsEnum.duNotSet;
			mlWkfDefinitionID = -1;
			mePriority = WkfHelper.wkfPriorityEnum.pNormal;
			meEditMode = WkfHelper.wkfEditModeEnum.emNew;
			mbIsDirty = false;
			mNameModified = false;
			moObservers = new OrderedDictionary();
		}

		/// <summary>
		/// Determines whether there are registered observers on this activity.
		/// </summary>
		/// <value>
		/// true if this CActivity has shared state.
		/// </value>
		public bool IsShared
		{
			get { return moObservers.Count > 0; }
		}		

		/// <summary>
		/// Builds the parameter collection on first read and caches it. In emNew mode the list is
		/// the parameter definitions for msClassID, fetched through a data provider from a newly
		/// created connector. Otherwise it is the stored values for mlActivityId, fetched from
		/// moDataHandler.
		/// </summary>
		public CActivityParamCollection Parameters
		{
			get
			{
				CLoadInitListArg loArg = null;
				CLoadFromList loList = null;				
				CATConnector loConnector = null;
				IATParametersDP loActivityDP = null;				
				IParameterValueDP loParameterValueDP = null;
				
				try
				{
					if (mcolParameterValue == null)
					{
						if (this.meEditMode == WkfHelper.wkfEditModeEnum.emNew)
						{
							CDataProvideClassFactory loClassFactory = new CDataProvideClassFactory();							
							loConnector = new CATConnector();
							
							loActivityDP = (IATParametersDP)((IWkfDataHandler)loClassFactory.GetDataProvider(loConnector)).GetDataSource(WkfHelper.DataSourceEnum.dsATParameter);							
							mcolParameterValue = new CActivityParamCollection();
							loArg = new CLoadInitListArg();
							loArg.List = loActivityDP.GetParameterForActivity(msClassID);
							mcolParameterValue.Deserialize(this.moDataHandler, loArg);
							loActivityDP = null;
							loArg = null;
							loConnector = null;
						}
						else
						{							
							loParameterValueDP = (IParameterValueDP)this.moDataHandler.GetDataSource(DataSourceEnum.dsParameterValue);
							mcolParameterValue = new CActivityParamCollection();
							loList = new CLoadFromList();
							loList.List = loParameterValueDP.GetParameterForEntity(this.mlActivityId);
							mcolParameterValue.Deserialize(this.moDataHandler, loList);
							loParameterValueDP = null;
							loList = null;
						}					
					}
				}
				finally
				{
					
				}
				return mcolParameterValue;
			}			
		}
		/// <summary>
		/// Follows the same lazy pattern as Parameters: definitions by msClassID when new, stored
		/// values by mlActivityId otherwise. Validate and Serialize read it, so their first call
		/// may query the data source.
		/// </summary>
		public CActivityPropertyCollection Properties
		{			
			get
			{
				CLoadInitListArg loArg = null;
				CLoadFromList loList = null;	
				CATConnector loConnector = null;
				IATPropertiesDP loActivityDP = null;
				IPropertyValueDP loPropertyValueDP = null;

				if (mcolPropertyValue == null)
				{
					if (this.meEditMode == WkfHelper.wkfEditModeEnum.emNew)
					{
						CDataProvideClassFactory loClassFactory = new CDataProvideClassFactory();
						
						loConnector = new CATConnector();
						loActivityDP = (IATPropertiesDP)((IWkfDataHandler)loClassFactory.GetDataProvider(loConnector)).GetDataSource(WkfHelper.DataSourceEnum.dsATProperty);						
						mcolPropertyValue = new CActivityPropertyCollection();
						loArg = new CLoadInitListArg();
						loArg.List = loActivityDP.GetPropertyForActivity(msClassID);
						mcolPropertyValue.Deserialize(this.moDataHandler, loArg);
						loActivityDP = null;
						loArg = null;
						loConnector = null;
					}
					else
					{						
						loPropertyValueDP = (IPropertyValueDP)this.moDataHandler.GetDataSource(DataSourceEnum.dsPropertyValue);						
						mcolPropertyValue = new CActivityPropertyCollection();
						loList = new CLoadFromList();
						loList.List = loPropertyValueDP.GetPropertiesForEntity(this.mlActivityId);
						mcolPropertyValue.Deserialize(this.moDataHandler, loList);
						loPropertyValueDP = null;
						loList = null;
					}					
				}
				return mcolPropertyValue;
			}
		}
		/// <summary>
		/// Decides which definitions the collections load in emNew mode. Changing it does not
		/// rebuild a collection that already exists.
		/// </summary>
		public string ClassID
		{
			get { return msClassID; }
			set
			{
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						"CActivity:ClassID");
				}														
				this.msClassID = value;
				this.mbIsDirty = true;
			}
		}
		public WkfHelper.wkfActivityTypeEnum ActivityType
		{
			get{ return meActivityType; }
			set
			{
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						"CActivity:ActivityType");
				}
				this.meActivityType = value; 
				this.mbIsDirty = true;
			}
		}		
		public int ID
		{
			get{ return mlActivityId; }
		}
		public string GUID
		{
			get	{ return	msGUID; }
		}
		/// <summary>
		/// Goes through the explicit ISerializable.IsDirty, so child collections are included.
		/// </summary>
		public bool IsDirty
		{
			get	{ return (((WkfHelper.ISerializable)this).IsDirty); }
		}
		public WkfHelper.wkfEditModeEnum EditMode
		{
			get
			{
				return meEditMode;
			}			
		}
		public string DisplayName
		{
			get	{ return  this.msActivityName; }
			set
			{
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						"CActivity:DisplayName");
					return;
				}				
				else if(value.Trim().Length !=0 &&
					System.Text.RegularExpressions.Regex.IsMatch(value.Trim(), ".*[\\/\".*:.<>| ].*"))
				{
					modErrorHandling.RaiseError(8225,
						"CActivity:DisplayName");
					return;
				}
				
				// The name is stored trimmed, so "  Step1 " becomes "Step1". mNameModified makes
				// the next Validate compare it with the definition's other activities.
				this.msActivityName = value.Trim();
				this.mbIsDirty = true;				
				this.mNameModified = true;

				// Observers receive event 1 with this activity's GUID, and only when at least one
				// observer is registered.
				if (this.IsShared)
				{
					this.Notify(1);
				}
				
			}
		}
		public string Description
		{
			get{ return this.msDescription; }
			set
			{
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						 "CActivity:Description");
				}
				this.msDescription = value;	
				this.mbIsDirty = true;							
			}
		}
		/// <summary>
		/// Converts the stored minutes to the stored unit with integer division: 150 minutes with
		/// duHours gives 2. duNotSet or any other unit yields 0.
		/// </summary>
		public int StartTime		
		{
			get
			{
				int liStartTime = 0;
				switch (this.meStartTimeUnit)
				{
					case wkfDurationUnitsEnum.duMinutes:
						liStartTime = this.mlStartTime;
						break;

					case wkfDurationUnitsEnum.duHours:
						liStartTime = this.mlStartTime / 60;
						break;

					case wkfDurationUnitsEnum.duDays:
						liStartTime = this.mlStartTime / 1440;
						break;

					default:
						liStartTime = 0;
						break;
				}
				return liStartTime;
			}
		}
		public WkfHelper.wkfDurationUnitsEnum StartTimeUnit
		{
			get	{ return meStartTimeUnit; }
		}		
		/// <summary>
		/// Uses the same conversion as StartTime, applied to mlDuration and meDurationUnit.
		/// </summary>
		public int Duration		
		{
			get
			{
				int liDuration = 0;
				switch (this.meDurationUnit)
				{
					case wkfDurationUnitsEnum.duMinutes:
						liDuration = this.mlDuration;
						break;

					case wkfDurationUnitsEnum.duHours:
						liDuration = this.mlDuration / 60;
						break;

					case wkfDurationUnitsEnum.duDays:
						liDuration = this.mlDuration / 1440;
						break;
					
					default:
						liDuration = 0;
						break;
				}
				return liDuration;
			}
		}
		public WkfHelper.wkfDurationUnitsEnum DurationUnit
		{
			get{ return meDurationUnit; }
		}	
		/// <summary>
		/// Uses the same conversion as StartTime, applied to mlTimeout and meTimeoutUnit.
		/// </summary>
		public int Timeout
		{
			get 
			{				
				int liTimeout = 0;
				switch (this.meTimeoutUnit)
				{
					case wkfDurationUnitsEnum.duMinutes:
						liTimeout = this.mlTimeout;
						break;

					case wkfDurationUnitsEnum.duHours:
						liTimeout = this.mlTimeout / 60;
						break;

					case wkfDurationUnitsEnum.duDays:
						liTimeout = this.mlTimeout / 1440;
						break;
				
					default:
						liTimeout = 0;
						break;
				}
				return liTimeout;
			}
		}		
		public WkfHelper.wkfDurationUnitsEnum TimeoutUnit
		{
			get{ return meTimeoutUnit; }
		}
		public int ActivityPositionMask
		{
			get { return this.meActivityPositionMask; }
			set
			{
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						"CActivity:ActivityPositionMask");
				}
				this.meActivityPositionMask = value;							
				this.mbIsDirty = true;
			}
		}		
		public WkfHelper.wkfPriorityEnum Priority
		{
			get	{return this.mePriority; }
			set
			{
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						"CActivity:Priority");
				}
				this.mePriority = value;	
				this.mbIsDirty = true;			
			}
		}
		public string Subject
		{
			get	{ return this.msSubject; }
			set 
			{	
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						 "CActivity:Subject");
				}
				this.msSubject = value;	
				this.mbIsDirty = true;			
			}
		}
		public string Note
		{
			get	{ return this.msNote; }
			set 
			{	
				if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
				{
					modErrorHandling.RaiseError(8192,
						 "CActivity:Note");
				}
				this.msNote = value;	
				this.mbIsDirty = true;			
			}
		}		
		/// <summary>
		/// Dirty if a scalar or the name changed, or if a child collection that has already been
		/// built reports dirty. Collections never read are not consulted.
		/// </summary>
		bool WkfHelper.ISerializable.IsDirty
		{
			get
			{
				bool lbIsDirty = this.mbIsDirty || this.mNameModified;
				if (!lbIsDirty)
				{
					if (this.mcolPropertyValue != null && ((WkfHelper.ISerializable)this.mcolPropertyValue).IsDirty)
					{
						lbIsDirty = true;
					}
					if (!lbIsDirty && this.mcolParameterValue != null && ((WkfHelper.ISerializable)this.mcolParameterValue).IsDirty)
					{
						lbIsDirty = true;
					}
				}
				return lbIsDirty;
			}
		}
		
		/// <summary>
		/// Records the unit and stores the value as minutes: SetStartTime(3, duDays) stores and
		/// returns 4320. An unset or other unit stores 0, and the return value is the stored
		/// minutes, not the input.
		/// </summary>
		public int SetStartTime(int vStartTime, WkfHelper.wkfDurationUnitsEnum vStartTimeUnit)
		{
			int SetStartTime = 0;
			if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
			{
				modErrorHandling.RaiseError(8192,
					"CActivity:SetStartTime");
			}
			this.meStartTimeUnit = vStartTimeUnit;
			switch (this.meStartTimeUnit)
			{
				case wkfDurationUnitsEnum.duMinutes:
					this.mlStartTime = vStartTime;
					break;
				
				case wkfDurationUnitsEnum.duHours:
					this.mlStartTime = vStartTime * 60;
					break;
				
				case wkfDurationUnitsEnum.duDays:
					this.mlStartTime = vStartTime * 1440;
					break;
				default:
					this.mlStartTime = 0;
					break;
			}
			SetStartTime = this.mlStartTime;
			this.mbIsDirty = true;		
				
			return SetStartTime;
		}
		/// <summary>
		/// Uses the same minute conversion: SetDuration(2, duHours) returns 120, and Duration then
		/// reads back 2.
		/// </summary>
		public int SetDuration(int vDuration, WkfHelper.wkfDurationUnitsEnum vDurationUnit)
		{
			int SetDuration = 0;
			if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
			{
				modErrorHandling.RaiseError(8192,
					"CActivity:SetDuration Function");
			}
			this.meDurationUnit = vDurationUnit;
			switch (vDurationUnit)
			{
				case wkfDurationUnitsEnum.duMinutes:
					this.mlDuration = vDuration;
					break;
				
				case wkfDurationUnitsEnum.duHours:
					this.mlDuration = vDuration * 60;
					break;
				
				case wkfDurationUnitsEnum.duDays:
					this.mlDuration = vDuration * 1440;
					break;
				
				default:
					this.mlDuration = 0;
					break;
			}
			SetDuration = this.mlDuration;	
			this.mbIsDirty = true;
			
			return SetDuration;
		}
		/// <summary>
		/// Uses the same conversion for the timeout; duMinutes stores the value unchanged.
		/// </summary>
		public int SetTimeout(int vTimeout, WkfHelper.wkfDurationUnitsEnum vTimeoutUnit)
		{
			int SetTimeout = 0;
			if (this.meEditMode == WkfHelper.wkfEditModeEnum.emReadOnly)
			{
				modErrorHandling.RaiseError(8192,
					"CActivity:SetTimeOut Function");
			}
			this.meTimeoutUnit = vTimeoutUnit;
			switch (vTimeoutUnit)
			{
				case wkfDurationUnitsEnum.duMinutes:
					this.mlTimeout = vTimeout;
					break;
				
				case wkfDurationUnitsEnum.duHours:
					this.mlTimeout = vTimeout * 60;
					break;
				
				case wkfDurationUnitsEnum.duDays:
					this.mlTimeout = vTimeout * 1440;
					break;

				default:
					this.mlTimeout = 0;
					break;
			}
			SetTimeout = this.mlTimeout;			
			this.mbIsDirty = true;
			return SetTimeout;
		}		
		/// <summary>
		/// Checks in order: a non-empty name, a definition ID, then the name rules (only if the
		/// name changed), then a value for every required property. Each failure raises its error
		/// and returns false.
		/// </summary>
		public bool Validate()
		{			
			bool lbValidate = false;
			bool lbFound;

			if ((this.msActivityName == null || this.msActivityName.Length == 0))
			{
				modErrorHandling.RaiseError(8219, "CActivity:Validate");
				return lbValidate;
			}
			else if(this.mlWkfDefinitionID == -1)
			{
				modErrorHandling.RaiseError(8226,
					 "CActivity:Validate");
				return lbValidate;
			}

			if (this.mNameModified)
			{
				lbFound = false;
				// The scan needs moWkfDef, which a CLoadWkfDefinition argument supplies. An entry
				// with this GUID counts as this activity and is skipped, and names are compared
				// case-sensitively.
				foreach (CActivity loActivity in moWkfDef.Activities)
				{
					if (loActivity.GUID != this.msGUID && loActivity.DisplayName == this.msActivityName)
					{
						lbFound = true;
						break;
					}
				}

				if(lbFound)
				{
					modErrorHandling.RaiseError(8220, "CActivity:Validate", this.msActivityName);
					return lbValidate;
				}

				// The reserved word is compared case-insensitively, so "Document" is refused too.
				if("document".ToLower() == this.msActivityName.ToLower())
				{
					modErrorHandling.RaiseError(8224, "CActivity:Validate", "document".ToLower());
					return lbValidate;
				}

				// Uses a wider character set than the DisplayName setter. "]" is checked
				// separately with IndexOf.
				if (System.Text.RegularExpressions.Regex.IsMatch(this.msActivityName.Trim(), ".*[#$%^&.*@\\/.*:.,;()'\"`.<>|[ !].*") || this.msActivityName.Trim().IndexOf("]") >= 0 )
				{
					modErrorHandling.RaiseError(8225, "CActivity:Validate");
					return lbValidate;
				}				
			}
			// Reading Properties here may load the collection on the spot.
			foreach (CActivityProperty loActivityProperty in this.Properties)
			{
				if (loActivityProperty.Required && loActivityProperty.IsNullValue)
				{
					modErrorHandling.RaiseError(8221,
						"CActivity:Validate", loActivityProperty.DisplayName, this.msActivityName);						
					return lbValidate;					
				}
			}
			return true;
		}
		
		/// <summary>
		/// Clears only this object's flags; child collections clear their own during their
		/// Serialize.
		/// </summary>
		private void ResetDirty()
		{
			this.mbIsDirty = false;
			this.mNameModified = false;
		}
		/// <summary>
		/// Dispatches on the argument type: CLoadWkfDefinition attaches the owning definition,
		/// CLoadFromTemplate starts a new activity, and CLoadFromDataset loads a stored row. Other
		/// arguments are ignored, and no branch marks the object dirty.
		/// </summary>
		public void Deserialize(WkfHelper.IWkfDataHandler poProvider, WkfHelper.IArgument poArgument)
		{
			CLoadWkfDefinition loArg = null;
			CLoadFromDataset loSet = null;
			CLoadFromTemplate loTemplate = null;
			IListItem moItem = null;
			
			if (poArgument is CLoadWkfDefinition)
			{
				loArg = (CLoadWkfDefinition)poArgument;
				moWkfDef = null;
				moWkfDef = loArg.WkfDefinition;
				this.mlWkfDefinitionID = moWkfDef.ID;
				loArg = null;
			}
			else if (poArgument is CLoadFromTemplate)
			{
				loTemplate = (CLoadFromTemplate)poArgument;
				msTemplateName = loTemplate.Template.Name;
				// A template-built activity gets a new GUID and the template name with spaces
				// replaced, so "Send Mail" becomes "Send_Mail". Its edit mode is left unchanged.
				msGUID = modgeneral.GetGUID();
				meActivityType = loTemplate.Template.ActivityType;
				msClassID = loTemplate.Template.ClassID;
				msActivityName = loTemplate.Template.Name.Replace(" ", "_");
				msDescription = "";
				loTemplate = null;
				
			}
			else if (poArgument is CLoadFromDataset)
			{	
				// Clearing the cached collections makes them reload for this row and edit mode.
				this.mcolParameterValue = null;
				this.mcolPropertyValue = null;

				loSet = (CLoadFromDataset)poArgument;
				moItem = loSet.ListItem;	
			
				this.mlActivityId = (int)moItem.GetValue("ActivityID");
				this.msGUID = (moItem.GetValue("ActivityProcDefID"))?.ToString()??""; 
				this.msActivityName = (moItem.GetValue("ActivityName"))?.ToString()??""; 
				this.msDescription = (moItem.GetValue("Description"))?.ToString()??""; 
				this.meActivityType = (WkfHelper.wkfActivityTypeEnum) moItem.GetValue("ActivityType");
				
				// A stored time value is taken as minutes. A missing unit defaults to duMinutes,
				// and a missing value gives 0 with duNotSet. Duration and Timeout follow the same
				// rule.
				if (moItem.GetValue("StartTime") != null)
				{
					this.mlStartTime = (int) moItem.GetValue("StartTime");
					if (moItem.GetValue("StartTimeUnit") != null)
					{
						this.meStartTimeUnit = (WkfHelper.wkfDurationUnitsEnum) moItem.GetValue("StartTimeUnit");
					}
					else
					{
						this.meStartTimeUnit = WkfHelper.wkfDurationUnitsEnum.duMinutes;
					}
				}
				else
				{
					this.mlStartTime = 0;
					this.meStartTimeUnit = WkfHelper.wkfDurationUnitsEnum.duNotSet;
				}
				if (moItem.GetValue("Duration") != null)
				{
					this.mlDuration = (int) moItem.GetValue("Duration");
					if (moItem.GetValue("DurationUnit") != null)
					{
						this.meDurationUnit = (WkfHelper.wkfDurationUnitsEnum) moItem.GetValue("DurationUnit");
					}
					else
					{
						this.meDurationUnit = WkfHelper.wkfDurationUnitsEnum.duMinutes;
					}
				}
				else
				{
					this.mlDuration = 0;
					this.meDurationUnit = WkfHelper.wkfDurationUnitsEnum.duNotSet;
				}
				
				if (moItem.GetValue("Timeout") != null)
				{
					this.mlTimeout = (int) moItem.GetValue("Timeout");
					if (moItem.GetValue("TimeoutUnit") != null)
					{
						this.meTimeoutUnit = (WkfHelper.wkfDurationUnitsEnum) moItem.GetValue("TimeoutUnit");
					}
					else
					{
						this.meTimeoutUnit = WkfHelper.wkfDurationUnitsEnum.duMinutes;
					}
				}
				else
				{
					this.mlTimeout = 0;
					this.meTimeoutUnit = WkfHelper.wkfDurationUnitsEnum.duNotSet;
				}

				this.mePriority = (wkfPriorityEnum) moItem.GetValue("Priority");
				this.msSubject = (moItem.GetValue("Subject"))?.ToString()??""; 
				this.msNote = (moItem.GetValue("Message"))?.ToString()??""; 
				this.meActivityPositionMask = (int) moItem.GetValue("ActivityTypeMask");
				this.msClassID = (moItem.GetValue("ClassID"))?.ToString()??""; 				
				// The edit mode and data handler decide how the child collections load later.
				this.meEditMode = loSet.EditMode;	
				this.moDataHandler = poProvider;
			}			
		}
		/// <summary>
		/// Refreshes the definition ID from moWkfDef, so that must be set first. Returns without
		/// writing when nothing is dirty or Validate fails.
		/// </summary>
		public void Serialize(WkfHelper.IWkfDataHandler poProvider, bool pbResetDirtyFlag)
		{
			string lsTemp = string.Empty;
			CActivityParamCollection loParams = null;
			CActivityPropertyCollection loProperties = null;
			CLoadParentInfo loParentInfo;
			IActivitiesDP loDP =	(IActivitiesDP) poProvider.GetDataSource
				(WkfHelper.DataSourceEnum.dsActivity);
			
			
			
			this.mlWkfDefinitionID = moWkfDef.ID;
			if (this.IsDirty)
			{
				if (!this.Validate())
				{
					return;
				}
			}
			else
			{
				return;
			}

			// A new activity is inserted and takes the returned ID. Its collections are read
			// before the mode switches to emEdit, so unbuilt ones load from the definitions. An
			// existing activity is updated, and only collections already built are saved.
			if (this.meEditMode == wkfEditModeEnum.emNew)
			{
				mlActivityId = loDP.Add(msActivityName,msDescription,meActivityType ,mlStartTime ,meStartTimeUnit
					,mlDuration, meDurationUnit,
					mlWkfDefinitionID, mePriority, msSubject, msNote, msGUID, mlTimeout, meTimeoutUnit, meActivityPositionMask, msClassID);
				loParams = this.Parameters;
				loProperties = this.Properties;
				meEditMode = wkfEditModeEnum.emEdit;
				
			}
			else
			{				
				loDP.Update(this.mlWkfDefinitionID,this.msGUID,msActivityName,msDescription,meActivityType
					,mlStartTime,meStartTimeUnit ,mlDuration ,meDurationUnit,
					mlWkfDefinitionID, mePriority, msSubject, msNote, msGUID, mlTimeout, meTimeoutUnit, meActivityPositionMask, msClassID);
				loParams = this.mcolParameterValue;
				loProperties = this.mcolPropertyValue;
			}
			// Each collection saved is given the activity ID as its parent, then serialized with
			// the same reset flag.
			loParentInfo = new CLoadParentInfo();
			loParentInfo.Parent = mlActivityId.ToString();
			if(loProperties != null)
			{
				loProperties.Deserialize(poProvider, loParentInfo);
				loProperties.Serialize(poProvider, pbResetDirtyFlag);
			}
			if(loParams != null)
			{
				loParams.Deserialize(poProvider, loParentInfo);
				loParams.Serialize(poProvider, pbResetDirtyFlag);
			}
			loParentInfo = null;
			if (pbResetDirtyFlag)
			{
				this.ResetDirty();
			}			
		}
		/// <summary>
		/// Calls Update on each observer in registration order with the GUID and event ID.
		/// </summary>
		public void Notify(int piEventID)
		{
			string msLog = string.Empty;
			foreach (IObserver loObserver in moObservers.Values)
			{
				loObserver.Update(this.msGUID, piEventID);
			}
		}
		/// <summary>
		/// Keys are lower-cased IDs, so "Obs1" and "OBS1" count as one, and registering again under
		/// the same key keeps the first observer. Always returns 0.
		/// </summary>
		public int RegisterObserver(IObserver poObserver)
		{
			IObserver loObserver = null;			
			if (moObservers.Contains(poObserver.ID.ToLower()))
			{
				loObserver = (IObserver) this.moObservers[poObserver.ID.ToLower()];
			}
			if (loObserver == null)
			{
				moObservers.Add(poObserver.ID.ToLower(), poObserver);
			}
			return 0;
		}
		/// <summary>
		/// Null is ignored, removal uses the same lower-cased key, and an unknown observer changes
		/// nothing.
		/// </summary>
		public void UnRegisterObserver(IObserver poObserver)
		{
			if (poObserver == null)
			{
				return;
			}
			if (moObservers.Contains(poObserver.ID.ToLower()))
			{
				moObservers.Remove(poObserver.ID.ToLower());
			}
		}
	}
}
