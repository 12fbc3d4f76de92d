namespace WkfHelper
{
    /// <summary>
    /// The data sources a provider hands out. The designer, the engine and each provider name them
    /// their own way: every spelling of one data source shares its value. The values are the
    /// sources' key generator codes (GetNextID takes the negative code), e.g. attachments 19.
    /// </summary>
    public enum DataSourceEnum
    {
        // process definitions (tblProcessDef)
        DS_WKFDEFINITIONS = 1,
        DS_WORKFLOWDEF = DS_WKFDEFINITIONS,
        WkfDefinitions = DS_WKFDEFINITIONS,
        dsWORKFLOW_DEFINITIONS = DS_WKFDEFINITIONS,
        dsWkfDefinition = DS_WKFDEFINITIONS,
        wchProcesses = DS_WKFDEFINITIONS,

        // transitions (tblTransitions)
        DS_TRANSITIONS = 2,
        DS_TABLE_TRANSITIONS = DS_TRANSITIONS,
        dsTRANSITIONS = DS_TRANSITIONS,
        dsTransitionProcedureDefinition = DS_TRANSITIONS,
        wchTransitions = DS_TRANSITIONS,
        wkfDS_Transitions = DS_TRANSITIONS,

        // engine helpers
        DS_WKFENGINE = 3,
        DS_TABLE_WKFENGINE = DS_WKFENGINE,
        dsWORKFLOW_ENGINE = DS_WKFENGINE,

        // switches (tblSwitches)
        DS_SWITCHES = 6,
        DS_TABLE_SWITCHES = DS_SWITCHES,
        dsSWITCHES = DS_SWITCHES,
        dsSwitch = DS_SWITCHES,
        dsSwitches = DS_SWITCHES,
        wchSwitches = DS_SWITCHES,

        // activities of a definition (tblActivities)
        DS_ACTIVITY = 7,
        DS_TABLE_ACTIVITIES = DS_ACTIVITY,
        dsACTIVITIES = DS_ACTIVITY,
        dsActivity = DS_ACTIVITY,
        wchActivities = DS_ACTIVITY,
        wkfDS_Activity = DS_ACTIVITY,
        dtActivitys = DS_ACTIVITY,

        // properties of activity instances (tblAIPropertyData)
        DS_AIPROPERTY = 8,
        DS_TABLE_ACTIVITYPROPERTYDATA = DS_AIPROPERTY,
        dpTaskProp = DS_AIPROPERTY,
        dsTaskProperties = DS_AIPROPERTY,
        dsTaskProperty = DS_AIPROPERTY,
        dsTaskInstancePropertyValue = DS_AIPROPERTY,
        // wkfmssql's GetDataSource hands out its activity instance property data under this name
        dsPROCESS_INSTANCES_DATA = DS_AIPROPERTY,

        // parameters of activity instances (tblActivityInstanceData)
        DS_ACTINSTANCEDATA = 9,
        DS_TABLE_ACTIVITYINSTANCEDATA = DS_ACTINSTANCEDATA,
        dsACTIVITY_INSTANCE_DATA = DS_ACTINSTANCEDATA,
        dpTaskParam = DS_ACTINSTANCEDATA,
        dsTaskParamsData = DS_ACTINSTANCEDATA,
        edsTaskParams = DS_ACTINSTANCEDATA,
        wkfDSE_TaskParams = DS_ACTINSTANCEDATA,
        dtTaskParams = DS_ACTINSTANCEDATA,
        dsTaskInstanceParamValue = DS_ACTINSTANCEDATA,

        // workitems (tblWorkitems)
        DS_WORKITEMS = 10,
        dsWORKITEMS = DS_WORKITEMS,
        dsWorkitems = DS_WORKITEMS,
        dpWorkitemInstance = DS_WORKITEMS,
        dtWorkitem = DS_WORKITEMS,
        wkfDSE_Workitems = DS_WORKITEMS,

        // process instances (tblProcessInstance)
        DS_PROCINST = 11,
        DS_TABLE_PROCESSINSTANCE = DS_PROCINST,
        dsPROCESS_INSTANCES = DS_PROCINST,
        dsProcessInstance = DS_PROCINST,
        seProcessInstance = DS_PROCINST,

        // thread instances (tblProcThreadInstance)
        DS_THREADINST = 12,
        DS_TABLE_THREADINSTANCE = DS_THREADINST,
        dsTHREAD_INSTANCES = DS_THREADINST,
        dsThreadInstance = DS_THREADINST,
        dpThreadInst = DS_THREADINST,

        // client cache (tblClientCache)
        DS_CACHEITEM = 13,
        DS_TABLE_CACHEITEMS = DS_CACHEITEM,
        dsCACHE_ITEMS = DS_CACHEITEM,
        dsCacheItems = DS_CACHEITEM,

        // activity instances (tblActivityInstance)
        DS_ACTINSTANCE = 14,
        DS_TABLE_ACTIVITYINSTANCE = DS_ACTINSTANCE,
        dsACTIVITY_INSTANCES = DS_ACTINSTANCE,
        dsActivityInstance = DS_ACTINSTANCE,
        edsAI = DS_ACTINSTANCE,

        // split instances (tblProcSplitInstance)
        DS_SPLITINST = 15,
        DS_TABLE_SPLITINSTANCE = DS_SPLITINST,
        dsSPLIT_INSTANCES = DS_SPLITINST,
        dsSplitInstance = DS_SPLITINST,
        seSplitInstance = DS_SPLITINST,

        // path instances (tblProcPathInstance)
        DS_PATHINST = 16,
        DS_TABLE_PATHINSTANCE = DS_PATHINST,
        dsPATH_INSTANCES = DS_PATHINST,
        dsPathInstance = DS_PATHINST,
        Path = DS_PATHINST,

        // messages (tblMessages)
        DS_MESSAGE = 18,
        DS_TABLE_MESSAGES = DS_MESSAGE,
        dsMESSAGE = DS_MESSAGE,
        dsMessage = DS_MESSAGE,
        eMessage = DS_MESSAGE,
        edsMessage = DS_MESSAGE,

        // attachments (tblAttachments)
        DS_ATTACH = 19,
        DS_TABLE_ATTACHMENTS = DS_ATTACH,
        dsATTACHMENTS = DS_ATTACH,
        deAttachment = DS_ATTACH,
        eAttachment = DS_ATTACH,
        edsAttachment = DS_ATTACH,

        // parameters of activities (tblActivityParamBag)
        DS_ACTPARAMBAG = 20,
        DS_TABLE_ACTIVITYPARAMBAG = DS_ACTPARAMBAG,
        dsACTIVITY_PARAM_BAGS = DS_ACTPARAMBAG,
        dsParameterValue = DS_ACTPARAMBAG,
        dsParameters = DS_ACTPARAMBAG,
        dtActivityParameterDefinitions = DS_ACTPARAMBAG,

        // relevant data of process instances (tblPIReleventData)
        DS_PIRELATEDDATA = 21,
        DS_TABLE_PROCESSINSTANCERELEVANTDATA = DS_PIRELATEDDATA,
        dsPI_RELEVENT_DATA = DS_PIRELATEDDATA,
        dtWorkitemParameterValues = DS_PIRELATEDDATA,

        // parameters of process instances (tblProcInstanceData)
        DS_PROCINSTDATA = 22,
        DS_TABLE_PROCESSINSTANCEDATA = DS_PROCINSTDATA,
        dsPROCESS_INST_DATA = DS_PROCINSTDATA,
        wkfProcInstParams = DS_PROCINSTDATA,

        // properties of activities (tblActivityPropertyBag)
        DS_ACTPROPBAG = 23,
        DS_TABLE_ACTIVITYPROPERTYBAG = DS_ACTPROPBAG,
        dsACTIVITY_PROPERTY_BAGS = DS_ACTPROPBAG,
        dsPropertyValue = DS_ACTPROPBAG,
        dsActivityProperties = DS_ACTPROPBAG,

        // parameters of process definitions (tblProcessParams)
        DS_PROCESSPARAMS = 24,
        dsPROCESS_PARAMETERS = DS_PROCESSPARAMS,
        dsProcessParameters = DS_PROCESSPARAMS,
        edsWkfProcessParams = DS_PROCESSPARAMS,
        wchProcessParams = DS_PROCESSPARAMS,

        // the activity catalogue (at.xml)
        CATEGORYDP = 30,
        dsActivityCategory = CATEGORYDP,
        wchActCategories = CATEGORYDP,

        ACTIVITYTEMPLATEDP = 31,
        dsActivityTemplate = ACTIVITYTEMPLATEDP,
        wchActTemplates = ACTIVITYTEMPLATEDP,
        dsATDefinitionData = ACTIVITYTEMPLATEDP,

        ATPROPERTIESDP = 32,
        dsATProperties = ATPROPERTIESDP,
        dsATProperty = ATPROPERTIESDP,
        dsActiveTemplateProperties = ATPROPERTIESDP,
        dsATPropertyData = ATPROPERTIESDP,

        ATPARAMETERSDP = 33,
        dsATParameter = ATPARAMETERSDP,
        dseATParameters = ATPARAMETERSDP,
    }

    /// <summary>
    /// Kind of a node of a workflow graph, the number stored in tblTransitions' From/ToNodeType.
    /// A process starts at its start switch, so the start node's type is the switch's.
    /// </summary>
    public enum EnumNodeType
    {
        nodeUndefined = 0,

        nodeActivity = 1,
        Activity = nodeActivity,

        nodeSwitch = 2,
        NODETYPE_GATEWAY = nodeSwitch,
        NODETYPE_START = nodeSwitch,
        NODE_TYPE_ACTIVITY = nodeSwitch,
    }

    /// <summary>Kind of a switch (tblSwitches.SwitchType); the start switch is 2.</summary>
    public enum EnumGatewayType
    {
        GTSTART = 2,
    }

    /// <summary>State bits of workitems, activity instances and process instances.</summary>
    public enum EnumWorkItemState
    {
        WSACTIVE = 0x04000000,
        WSREMOVEFROMPROCESSMONITORING = 0x08000000,
        WSCOMPLETED = WSREMOVEFROMPROCESSMONITORING + 1,
        WSTERMINATED = WSREMOVEFROMPROCESSMONITORING + 2,
        WSSUSPEND = 0x20000000,
        WSSEEKHELP = 0x40000000,
    }

    /// <summary>Kind of an activity (the engine's numbers).</summary>
    public enum wkfActivityTypeEnum
    {
        atNotSet = 0,
        atAtomic = 1,
        atComposite = 2,
        atPattern = 3,
    }

    /// <summary>Data type of a parameter (the engine's numbers).</summary>
    public enum wkfDataTypeEnum
    {
        dtNotset = 0,
        dtText = 1,
        dtNumber = 2,
        dtBoolean = 3,
        dtDate = 4,
        dtTime = 5,
        dtLookup = 6,
        dtDateTime = 9,
        dtInteger = 10,
        TypeString = dtText,
    }

    /// <summary>Unit of a duration.</summary>
    public enum wkfDurationUnitsEnum
    {
        duNotSet = 0,
        duMinutes = 1,
        duHours = 2,
        duDays = 3,
    }

    /// <summary>Edit state of a designer object (the engine's numbers).</summary>
    public enum wkfEditModeEnum
    {
        emNotSet = 0,
        emNew = 1,
        emDelete = 2,
        emReadOnly = 3,
        emEdit = 4,
    }

    /// <summary>Priority (the engine's numbers).</summary>
    public enum wkfPriorityEnum
    {
        pNormal = 0,
        pLow = 1,
        pHigh = 2,
    }

    /// <summary>Who may see a workflow definition.</summary>
    public enum wkfAccessLevelEnum
    {
        alPublic = 0,
    }

    /// <summary>Direction of a parameter (the engine's numbers).</summary>
    public enum wkfParameterTypeEnum
    {
        ptIn = 1,
        ptOut = 2,
        ptInOut = 3,
    }

    /// <summary>Life cycle state of a workflow definition.</summary>
    public enum wkfWorkflowStateEnum
    {
        wsUnderReview = 0,
        wsTesting = 1,
        wsPublish = 2,
    }

    /// <summary>Network protocol of a database connector (the engine's numbers).</summary>
    public enum DBNetworkProtocolEnum
    {
        npDefault = 0,
        npTCPIP = 1,
        npNamedPipe = 2,
        npSPXIPX = 3,
        npWinRPC = 4,
    }
}
