/*
 * Represents one workflow process definition: header values such as name, owner, dates, priority,
 * version, state, layout, duration and timeout, plus child collections of activities, switches,
 * transitions and parameters. Deserialize fills the header from a data row and keeps the data
 * handler. Unless the definition is new, the collection getters later use that handler to load
 * each child set on first access. Setters check the edit mode, store the value and mark the object
 * dirty. Serialize validates, adds or updates the header through the process data source, and only
 * then hands the resulting ID to the loaded child collections and saves them.
 */
using System;
using Renrato.Common;
using WkfHelper;
using wkfdp;

namespace Wkfdesigner
{
    public class CWkfDefinition : ISerializable
    {
        /// <summary>
        /// Set by Deserialize or by the first Serialize of a new definition; the lazy collection
        /// getters need it whenever the edit mode is not emNew.
        /// </summary>
        private IWkfDataHandler moDataHandler;
        private int mlProcessDefID;
        private string msName = string.Empty;
        private string msDescription = string.Empty;
        private wkfAccessLevelEnum meAccessLevel;
        private DateTime mtCreatedDate = DateTime.FromOADate(0);
        private DateTime mtModifiedDate = DateTime.FromOADate(0);
        private string msCreatorID = string.Empty;
        private string msCreatorType = string.Empty;
        private string msCreatorName = string.Empty;
        private string msProcModifiedByUserID = string.Empty;
        private string msProcModifiedByUserType = string.Empty;
        private string msProcModifiedByUserName = string.Empty;
        /// <summary>
        /// Duration and timeout are kept in minutes whatever unit was chosen; the unit fields
        /// record how to convert back.
        /// </summary>
        private int mlDuration;
        private wkfDurationUnitsEnum meDurationUnit;
        private int mlTimeout;
        private wkfDurationUnitsEnum meTimeoutUnit;
        private wkfPriorityEnum mePriority;
        private bool mbExcludeNonWorkingHours;
        private int mlACLId;
        private int mlMajorVersion;
        private int mlMinorVersion;
        private wkfWorkflowStateEnum meState;
        private string msLayout = string.Empty;
        private int meWkfDefTypeMask;
        private int mlTrigger;
        /// <summary>
        /// Child collections stay null until first read through their properties, and Deserialize
        /// resets them to null; a null collection is skipped by IsDirty, Validate and Serialize.
        /// </summary>
        private CActivityCollection mcolActivity;
        private CTransitionCollection mcolTransition;
        private CSwitchCollection mcolSwitch;
        private CWorkflowParamCollection mcolParameters;
        private wkfEditModeEnum meEditMode;
        private bool mIsDirty;
        /// <summary>
        /// Tracked apart from mIsDirty because only a changed name makes Validate ask the data
        /// source whether the name is already taken.
        /// </summary>
        private bool mNameModified;

        /// <summary>
        /// A new definition starts in emNew, so its collection getters create empty collections
        /// instead of reading the data source. Creator and modifier IDs start as "-1", the version
        /// as 1.0 and both units as duNotSet, which makes Duration and Timeout read 0 until set.
        /// </summary>
        public CWkfDefinition()
        {
            mlProcessDefID = modgeneral.NEW_OBJECT_ID;
            meAccessLevel = wkfAccessLevelEnum.alPublic;
            mtCreatedDate = DateTime.Now;
            mtModifiedDate = DateTime.Now;
            msCreatorID = (-1).ToString();
            msProcModifiedByUserID = (-1).ToString();
            mePriority = wkfPriorityEnum.pNormal;
            mlMajorVersion = 1;
            mlMinorVersion = 0;
            meState = wkfWorkflowStateEnum.wsUnderReview;
            mlACLId = -1;
            mlDuration = 0;
            meDurationUnit = wkfDurationUnitsEnum.duNotSet;
            mlTimeout = 0;
            meTimeoutUnit = wkfDurationUnitsEnum.duNotSet;
            meEditMode = wkfEditModeEnum.emNew;
        }

        public int Trigger
        {
            get { return mlTrigger; }
            // Setting marks the definition dirty so the next Serialize writes it.
            set { mlTrigger = value; mIsDirty = true; }
        }

        /// <summary>
        /// Built on first access and then cached: a new definition gets an empty collection, and an
        /// existing one loads the parameters stored for its process ID through a CLoadFromList.
        /// </summary>
        public CWorkflowParamCollection Parameters
        {
            get
            {
                if (mcolParameters == null)
                {
                    if (meEditMode == wkfEditModeEnum.emNew)
                    {
                        mcolParameters = new CWorkflowParamCollection();
                    }
                    else
                    {
                        // Needs moDataHandler, which Deserialize sets, or the first save of a new
                        // definition.
                        IProcessParamsDP poParameter =
                            (IProcessParamsDP) moDataHandler.GetDataSource(DataSourceEnum.wchProcessParams);
                        mcolParameters = new CWorkflowParamCollection();
                        var loadFromList = new CLoadFromList();
                        loadFromList.List = poParameter.GetParameterForProcess(mlProcessDefID);
                        mcolParameters.Deserialize(moDataHandler, loadFromList);
                    }
                }
                return mcolParameters;
            }
        }

        /// <summary>
        /// Same lazy pattern as Parameters, loading the activities stored for this process ID when
        /// the definition is not new.
        /// </summary>
        public CActivityCollection Activities
        {
            get
            {
                if (mcolActivity == null)
                {
                    if (meEditMode == wkfEditModeEnum.emNew)
                    {
                        mcolActivity = new CActivityCollection();
                    }
                    else
                    {
                        IActivitiesDP lodActivitiesDP =
                            (IActivitiesDP) moDataHandler.GetDataSource(DataSourceEnum.wchActivities);
                        mcolActivity = new CActivityCollection();
                        var loadFromList = new CLoadFromList();
                        loadFromList.List = lodActivitiesDP.GetActivitiesForProcess(mlProcessDefID);
                        mcolActivity.Deserialize(moDataHandler, loadFromList);
                    }
                }
                return mcolActivity;
            }
        }

        /// <summary>
        /// Same lazy pattern again, reading the switches stored for this process ID.
        /// </summary>
        public CSwitchCollection Switches
        {
            get
            {
                if (mcolSwitch == null)
                {
                    if (meEditMode == wkfEditModeEnum.emNew)
                    {
                        mcolSwitch = new CSwitchCollection();
                    }
                    else
                    {
                        ISwitchesDP lodSwitchesDP = (ISwitchesDP) moDataHandler.GetDataSource(DataSourceEnum.wchSwitches);
                        mcolSwitch = new CSwitchCollection();
                        var loadFromList = new CLoadFromList();
                        loadFromList.List = lodSwitchesDP.GetSwitchesForProcess(mlProcessDefID);
                        mcolSwitch.Deserialize(moDataHandler, loadFromList);
                    }
                }
                return mcolSwitch;
            }
        }

        /// <summary>
        /// The collection is first handed this definition through CLoadWkfDefinition, in every edit
        /// mode. Only a definition that is not new then fills it with the transitions stored for
        /// its ID. For a constructed, unsaved definition, moDataHandler is still null at that first
        /// call.
        /// </summary>
        public CTransitionCollection Transitions
        {
            get
            {
                if (mcolTransition == null)
                {
                    mcolTransition = new CTransitionCollection();
                    var loadWkfDefinition = new CLoadWkfDefinition();
                    loadWkfDefinition.WkfDefinition = this;
                    ISerializable transitions = mcolTransition;
                    transitions.Deserialize(moDataHandler, loadWkfDefinition);

                    if (meEditMode != wkfEditModeEnum.emNew)
                    {
                        ITransitionsDP lodTransitionsDP =
                            (ITransitionsDP) moDataHandler.GetDataSource(DataSourceEnum.wchTransitions);
                        var loadFromList = new CLoadFromList();
                        loadFromList.List = lodTransitionsDP.GetTransitionsForProcess(mlProcessDefID);
                        transitions.Deserialize(moDataHandler, loadFromList);
                    }
                }
                return mcolTransition;
            }
        }

        /// <summary>
        /// Converts the stored minutes back to the chosen unit by integer division, dropping any
        /// fraction: 90 minutes in duHours reads 1, and 2880 minutes in duDays reads 2. An unset or
        /// unknown unit reads 0.
        /// </summary>
        public int Duration
        {
            get
            {
                int Duration = 0;

                switch (meDurationUnit)
                {
                    case wkfDurationUnitsEnum.duMinutes:
                        Duration = mlDuration;
                        break;
                    case wkfDurationUnitsEnum.duHours:
                        Duration = mlDuration / 60;
                        break;
                    case wkfDurationUnitsEnum.duDays:
                        Duration = mlDuration / 1440;
                        break;
                    default:
                        Duration = 0;
                        break;
                }

                return Duration;
            }
        }

        public wkfDurationUnitsEnum DurationUnit
        {
            get { return meDurationUnit; }
        }

        /// <summary>
        /// Same conversion as Duration, applied to the stored timeout minutes.
        /// </summary>
        public int Timeout
        {
            get
            {
                int Timeout = 0;

                switch (meTimeoutUnit)
                {
                    case wkfDurationUnitsEnum.duMinutes:
                        Timeout = mlTimeout;
                        break;
                    case wkfDurationUnitsEnum.duHours:
                        Timeout = mlTimeout / 60;
                        break;
                    case wkfDurationUnitsEnum.duDays:
                        Timeout = mlTimeout / 1440;
                        break;
                    default:
                        Timeout = 0;
                        break;
                }

                return Timeout;
            }
        }

        public wkfDurationUnitsEnum TimeoutUnit
        {
            get { return meTimeoutUnit; }
        }

        /// <summary>
        /// A plain int mask; its bits are not interpreted here.
        /// </summary>
        public int WorkflowTypeMask
        {
            get
            {
                return meWkfDefTypeMask;
            }
            set
            {
                // Every guarded setter follows this pattern: in emReadOnly it reports error 8192
                // through modErrorHandling.RaiseError, naming the member, before the assignment
                // line.
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition:WorkflowTypeMask");
                }
                meWkfDefTypeMask = value;
                mIsDirty = true;
            }
        }

        public int ID
        {
            get
            {
                return mlProcessDefID;
            }
        }

        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: Name");
                }
                // Surrounding whitespace is trimmed, so " A " is stored as "A", and a null value
                // fails at Trim. The separate name flag makes the next Validate check the name
                // against the data source.
                msName = value.Trim();
                mNameModified = true;
                mIsDirty = true;
            }
        }

        public string Description
        {
            get
            {
                return msDescription;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: Description");
                }
                msDescription = value;
                mIsDirty = true;
            }
        }

        public wkfAccessLevelEnum AccessLevel
        {
            get
            {
                return meAccessLevel;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: AccessLevel");
                }
                meAccessLevel = value;
                mIsDirty = true;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return mtCreatedDate;
            }
        }

        public DateTime ModifiedDate
        {
            get
            {
                return mtModifiedDate;
            }
        }

        public string CreatorID
        {
            get
            {
                return msCreatorID;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: CreatorID");
                }
                msCreatorID = value;
                mIsDirty = true;
            }
        }

        public string CreatorType
        {
            get
            {
                return msCreatorType;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: CreatorType");
                }
                msCreatorType = value;
                mIsDirty = true;
            }
        }

        public string CreatorName
        {
            get
            {
                return msCreatorName;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: CreatorName");
                }
                msCreatorName = value;
                mIsDirty = true;
            }
        }

        public string LastModifiedByUserType
        {
            get
            {
                return msProcModifiedByUserType;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CWkfDefinition: LastModifiedByUserType");
                }
                msProcModifiedByUserType = value;
                mIsDirty = true;
            }
        }

        public string LastModifiedByUserName
        {
            get
            {
                return msProcModifiedByUserName;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192,
                        "CWkfDefinition: LastModifiedByUserName");
                }
                msProcModifiedByUserName = value;
                mIsDirty = true;
            }
        }

        /// <summary>
        /// Kept as text as it came from the row; the getter converts it back, giving -1 for a fresh
        /// object, and needs text that parses as an int.
        /// </summary>
        public int LastModifiedByUserID
        {
            get
            {
                return Convert.ToInt32(msProcModifiedByUserID);
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: LastModifiedByUserID");
                }
                msProcModifiedByUserID = value.ToString();
                mIsDirty = true;
            }
        }

        public wkfPriorityEnum Priority
        {
            get
            {
                return mePriority;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: Priority");
                }
                mePriority = value;
                mIsDirty = true;
            }
        }

        public bool ExcludeNonWorkingHours
        {
            get
            {
                return mbExcludeNonWorkingHours;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: ExcludeNonWorkingHours");
                }
                mbExcludeNonWorkingHours = value;
                mIsDirty = true;
            }
        }

        public int MajorVersion
        {
            get
            {
                return mlMajorVersion;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: MajorVersion");
                }
                mlMajorVersion = value;
                mIsDirty = true;
            }
        }

        public int MinorVersion
        {
            get
            {
                return mlMinorVersion;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: MinorVersion");
                }
                mlMinorVersion = value;
                mIsDirty = true;
            }
        }

        /// <summary>
        /// Public route to the explicit ISerializable.IsDirty below, which also checks loaded child
        /// collections.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return ((ISerializable) this).IsDirty;
            }
        }

        public wkfEditModeEnum EditMode
        {
            get
            {
                return meEditMode;
            }
        }

        public wkfWorkflowStateEnum State
        {
            get
            {
                return meState;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: State");
                }
                meState = value;
                mIsDirty = true;
            }
        }

        public string Layout
        {
            get
            {
                return msLayout;
            }
            set
            {
                if (meEditMode == wkfEditModeEnum.emReadOnly)
                {
                    modErrorHandling.RaiseError(8192, "CWkfDefinition: Layout");
                }
                msLayout = value;
                mIsDirty = true;
            }
        }

        /// <summary>
        /// True if a header field or the name was set since the last reset, or if any child
        /// collection already loaded reports dirty. Collections never read stay null and are not
        /// loaded here, so asking does not touch the data source.
        /// </summary>
        bool ISerializable.IsDirty
        {
            get
            {
                bool isDirty = mIsDirty || mNameModified;
                if (!isDirty)
                {
                    if (mcolActivity != null && mcolActivity.IsDirty)
                    {
                        isDirty = true;
                        return isDirty;
                    }

                    if (mcolParameters != null && mcolParameters.IsDirty)
                    {
                        isDirty = true;
                        return isDirty;
                    }

                    if (mcolSwitch != null && mcolSwitch.IsDirty)
                    {
                        isDirty = true;
                        return isDirty;
                    }

                    if (mcolTransition != null && mcolTransition.IsDirty)
                    {
                        isDirty = true;
                        return isDirty;
                    }
                }
                return isDirty;
            }
        }

        /// <summary>
        /// Stores the duration in minutes and returns that minute count, not the input:
        /// SetDuration(2, duHours) stores and returns 120, and SetDuration(3, duDays) stores and
        /// returns 4320. Any other unit, including duNotSet, stores 0. The minute count has to fit
        /// an int, which caps days at 1,491,308.
        /// </summary>
        public int SetDuration(int plDuration, wkfDurationUnitsEnum peDurationUnit)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CWkfDefinition:SetDuration Function");
            }
            meDurationUnit = peDurationUnit;
            switch (peDurationUnit)
            {
                case wkfDurationUnitsEnum.duMinutes:
                    mlDuration = plDuration;
                    break;
                case wkfDurationUnitsEnum.duHours:
                    mlDuration = plDuration * 60;
                    break;
                case wkfDurationUnitsEnum.duDays:
                    mlDuration = plDuration * 1440;
                    break;
                default:
                    mlDuration = 0;
                    break;
            }
            mIsDirty = true;
            return mlDuration;
        }

        /// <summary>
        /// Mirrors SetDuration for the timeout: the input becomes minutes, so 1 day gives 1440,
        /// which is stored and returned.
        /// </summary>
        public int SetTimeout(int plTimeout, wkfDurationUnitsEnum peTimeoutUnit)
        {
            if (meEditMode == wkfEditModeEnum.emReadOnly)
            {
                modErrorHandling.RaiseError(8192, "CWkfDefinition:SetTimeout Function");
            }
            meTimeoutUnit = peTimeoutUnit;
            switch (peTimeoutUnit)
            {
                case wkfDurationUnitsEnum.duMinutes:
                    mlTimeout = plTimeout;
                    break;
                case wkfDurationUnitsEnum.duHours:
                    mlTimeout = plTimeout * 60;
                    break;
                case wkfDurationUnitsEnum.duDays:
                    mlTimeout = plTimeout * 1440;
                    break;
                default:
                    mlTimeout = 0;
                    break;
            }
            mIsDirty = true;
            return mlTimeout;
        }

        /// <summary>
        /// Checks run in this order: a name is present (error 8209), a creator name is present
        /// (8210), and, only when the name was set, the data source reports no definition with that
        /// name for this ID (8208, with the name as detail). Each failure returns false right after
        /// raising.
        /// </summary>
        public bool Validate(IWkfDefinitionsDP vWkfDefinitionDP)
        {
            bool oResult = false;
            if (string.IsNullOrEmpty(msName))
            {
                modErrorHandling.RaiseError(8209, "CWkfDefinition: Validate Function ");
                return oResult;
            }
            if (string.IsNullOrEmpty(msCreatorName))
            {
                modErrorHandling.RaiseError(8210, "CWkfDefinition: Validate Function ");
                return oResult;
            }
            if (mNameModified)
            {
                if (vWkfDefinitionDP.WorkflowDefinitionExist(msName, mlProcessDefID))
                {
                    modErrorHandling.RaiseError(8208, "CWkfDefinition: Validate Function ", msName);
                    return oResult;
                }
            }
            // For a definition that is not new and whose activities were loaded, each activity is
            // first handed this definition and then validated if dirty. Those checks do not change
            // the true returned below.
            if (mcolActivity != null && meEditMode != wkfEditModeEnum.emNew)
            {
                var loadWkfDefinition = new CLoadWkfDefinition();
                loadWkfDefinition.WkfDefinition = this;
                foreach (CActivity activity in mcolActivity)
                {
                    activity.Deserialize(moDataHandler, loadWkfDefinition);
                    if (activity.IsDirty)
                    {
                        activity.Validate();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Clears only the definition's own flags; child collections reset theirs through the flag
        /// passed to their Serialize.
        /// </summary>
        private void ResetDirty()
        {
            mNameModified = false;
            mIsDirty = false;
        }

        /// <summary>
        /// Only a CLoadFromDataset argument is read. Loaded child collections are dropped first, so
        /// the next access reloads them for the row's process ID. Int and date columns are unboxed
        /// directly and must hold exactly int and DateTime values; text columns fall back to empty
        /// strings when null.
        /// </summary>
        public void Deserialize(IWkfDataHandler poProvider, IArgument poArgument)
        {
            if (poArgument is CLoadFromDataset)
            {
                mcolActivity = null;
                mcolTransition = null;
                mcolSwitch = null;
                mcolParameters = null;
                var loadFromDataSet = (CLoadFromDataset) poArgument;
                IListItem poItem = loadFromDataSet.ListItem;
                mlProcessDefID = (int) poItem.GetValue("ProcessDefID");
                msName = (string) poItem.GetValue("ProcDefName");
                msDescription = poItem.GetValue("ProcdefDescription")?.ToString() ?? "";
                meAccessLevel = (wkfAccessLevelEnum) (int) poItem.GetValue("AccessLevel");
                mtCreatedDate = (DateTime) poItem.GetValue("CreatedDate");
                mtModifiedDate = (DateTime) poItem.GetValue("ModifiedDate");
                msCreatorID = poItem.GetValue("CreatorID")?.ToString() ?? "";
                msCreatorType = poItem.GetValue("CreatorType")?.ToString() ?? "";
                msCreatorName = poItem.GetValue("CreatorName")?.ToString() ?? "";
                msProcModifiedByUserID = poItem.GetValue("ProcModifiedByUserID")?.ToString() ?? "";
                msProcModifiedByUserType = poItem.GetValue("ProcModifiedByUserType")?.ToString() ?? "";
                msProcModifiedByUserName = poItem.GetValue("ProcModifiedByUserName")?.ToString() ?? "";
                // A missing duration reads as 0 and a missing unit as duMinutes, not the duNotSet
                // a constructed object starts with; the timeout columns below follow the same
                // rule.
                if (poItem.GetValue("Duration") != null)
                    mlDuration = (int) poItem.GetValue("Duration");
                else
                    mlDuration = 0;
                if (poItem.GetValue("DurationUnit") != null)
                    meDurationUnit = (wkfDurationUnitsEnum) (int) poItem.GetValue("DurationUnit");
                else
                    meDurationUnit = wkfDurationUnitsEnum.duMinutes;
                if (poItem.GetValue("Timeout") != null)
                    mlTimeout = (int) poItem.GetValue("Timeout");
                else
                    mlTimeout = 0;
                if (poItem.GetValue("TimeoutUnit") != null)
                    meTimeoutUnit = (wkfDurationUnitsEnum) (int) poItem.GetValue("TimeoutUnit");
                else
                    meTimeoutUnit = wkfDurationUnitsEnum.duMinutes;
                mePriority = (wkfPriorityEnum) (int) poItem.GetValue("Priority");
                bool result;
                // Accepts boolean text or an integer: "True" parses directly, while "1" fails
                // TryParse, is parsed as 1 and converts to true, and "0" gives false.
                this.mbExcludeNonWorkingHours = bool.TryParse(poItem.GetValue("ExcludeNonWorkingHours").ToString(),out result) ? result : Convert.ToBoolean(Int32.Parse(poItem.GetValue("ExcludeNonWorkingHours").ToString()));
                mlMajorVersion = (int) poItem.GetValue("MajorVersion");
                mlMinorVersion = (int) poItem.GetValue("MinorVersion");
                meState = (wkfWorkflowStateEnum) (int) poItem.GetValue("State");
                msLayout = poItem.GetValue("Layout")?.ToString() ?? "";
                meWkfDefTypeMask = (int) poItem.GetValue("ProcDefTypeMask");
                mlTrigger = (int) poItem.GetValue("Trigger");
                // Edit mode and data handler come from the load, and the lazy collection getters
                // depend on both.
                meEditMode = loadFromDataSet.EditMode;
                moDataHandler = poProvider;
            }
        }

        /// <summary>
        /// Returns without writing when neither the header nor any loaded collection is dirty.
        /// </summary>
        public void Serialize(IWkfDataHandler poProvider, bool pbResetDirtyFlag)
        {
            if (!((ISerializable) this).IsDirty)
            {
                return;
            }
            

            IWkfDefinitionsDP lodDefinitionDP = (IWkfDefinitionsDP) poProvider.GetDataSource(DataSourceEnum.wchProcesses);
            // When Validate returns false, nothing is written and the dirty flags stay set.
            if (Validate(lodDefinitionDP))
            {
                // A new definition gets fresh dates and the ID returned by Add. It then switches
                // to emEdit and keeps the provider, so a second Serialize updates that row instead
                // of adding another.
                if (meEditMode == wkfEditModeEnum.emNew)
                {
                    mtCreatedDate = DateTime.Now;
                    mtModifiedDate = DateTime.Now;
                    mlProcessDefID = lodDefinitionDP.Add(msName, msDescription, meAccessLevel, mtCreatedDate,
                        mtModifiedDate, msCreatorName, LastModifiedByUserName, msCreatorID, msProcModifiedByUserID,
                        mlDuration, meDurationUnit, mePriority, mbExcludeNonWorkingHours, mlACLId, mlMajorVersion,
                        mlMinorVersion, meState, msLayout, msCreatorType, msProcModifiedByUserType, mlTimeout,
                        meTimeoutUnit, meWkfDefTypeMask,mlTrigger);
                    meEditMode = wkfEditModeEnum.emEdit;
                    moDataHandler = poProvider;
                }
                else
                {
                    // An existing definition keeps its created date; only the modified date moves
                    // to now.
                    mtModifiedDate = DateTime.Now;
                    lodDefinitionDP.Update
                        (mlProcessDefID, msName, msDescription, meAccessLevel, mtCreatedDate, mtModifiedDate,
                            msCreatorName, LastModifiedByUserName, msCreatorID, msProcModifiedByUserID, mlDuration,
                            meDurationUnit, mePriority, mbExcludeNonWorkingHours, mlACLId, mlMajorVersion, mlMinorVersion,
                            meState, msLayout, msCreatorType, msProcModifiedByUserType, mlTimeout, meTimeoutUnit, meWkfDefTypeMask,mlTrigger);
                }
                // Children are written only once the header has a positive ID. Activities and
                // transitions receive this definition, and switches and parameters receive the ID
                // as text, before each loaded collection saves itself; collections never read are
                // skipped.
                if (mlProcessDefID > 0)
                {
                    var loadWkfDefinition = new CLoadWkfDefinition();
                    loadWkfDefinition.WkfDefinition = this;
                    var loadParentInfo = new CLoadParentInfo();
                    loadParentInfo.Parent = mlProcessDefID.ToString();
                    if (mcolActivity != null)
                    {
                        CActivityCollection activityCollection = mcolActivity;
                        activityCollection.Deserialize(poProvider, loadWkfDefinition);
                        activityCollection.Serialize(poProvider, pbResetDirtyFlag);
                    }
                    if (mcolSwitch != null)
                    {
                        CSwitchCollection switchCollection = mcolSwitch;
                        switchCollection.Deserialize(poProvider, loadParentInfo);
                        switchCollection.Serialize(poProvider, pbResetDirtyFlag);
                    }
                    if (mcolTransition != null)
                    {
                        CTransitionCollection transitionCollection = mcolTransition;
                        transitionCollection.Deserialize(poProvider, loadWkfDefinition);
                        transitionCollection.Serialize(poProvider, pbResetDirtyFlag);
                    }
                    if (mcolParameters != null)
                    {
                        CWorkflowParamCollection parameters = mcolParameters;
                        parameters.Deserialize(poProvider, loadParentInfo);
                        parameters.Serialize(poProvider, pbResetDirtyFlag);
                    }
                    loadParentInfo = null;
                    loadWkfDefinition = null;
                }
                // Own flags are reset only after a successful validation and save, and only when
                // asked.
                if (pbResetDirtyFlag)
                {
                    ResetDirty();
                }
            }
        }
    }
}
