namespace wkflib
{
    /// <summary>
    /// State of a service. The service manager starts a service found in its new state; every
    /// service starts out stopped (or leaves its state unset), so the stopped spellings share the
    /// new state's value, and the running spellings share the available state's value.
    /// </summary>
    public enum EnumServiceState
    {
        ssNew = 0,
        ssStopped = ssNew,
        STOPPED = ssNew,
        lsStopped = ssNew,
        essStopped = ssNew,
        sInactive = ssNew,

        ssAvailable = 1,
        ssRunning = ssAvailable,
        STARTED = ssAvailable,
        lsRunning = ssAvailable,
        essRunning = ssAvailable,
        sActive = ssAvailable,
    }

    /// <summary>Network protocol of a data provider connection (the ini's dbprotocol number).</summary>
    public enum EnumNetworkProtocol
    {
    }

    /// <summary>Data type of a parameter or property; the engine's numbers (wkfeng.EnumDataType), cast both ways.</summary>
    public enum EnumDataType
    {
        dtText = 1,
        dtNumber = 2,
        dtBoolean = 3,
        dtDate = 4,
        dtTime = 5,
        dtLookup = 6,
        dtDateTime = 9,
        dtInteger = 10,
    }

    /// <summary>Who created a parameter value (the engine's numbers, cast from them).</summary>
    public enum EnumCreatorType
    {
    }

    /// <summary>Direction of a parameter (the engine's numbers, cast from them).</summary>
    public enum EnumParameterType
    {
    }

    /// <summary>Kind of an activity.</summary>
    public enum EnumActivityType
    {
        atAtomic = 1,
        atComposite = 2,
    }

    /// <summary>
    /// Result of executing a task. Each activity spells "the task is done" its own way: all those
    /// spellings share one value.
    /// </summary>
    public enum EnumTaskStatus
    {
        STATUS_NOTRUNNING = 0,
        tskActive = 1,

        Completed = 2,
        Complete = Completed,
        ETS_COMPLETE = Completed,
        TASKSTATUS_COMPLETE = Completed,
        TASKSTATUS_DONE = Completed,
        TASK_COMPLETED = Completed,
        TASK_FINISHED = Completed,
        TS_COMPLETED = Completed,
        TS_SUCCESS = Completed,
        TaskFinished = Completed,
        TaskOutputRejected = Completed,
        activity_completed = Completed,
        cTS_SUCCESS = Completed,
        cs_TASK_STATUS_COMPLETE = Completed,
        etsCompleteSucess = Completed,
        tsCompleted = Completed,
        tskCompleted = Completed,
        tstFinished = Completed,
    }

    /// <summary>
    /// Result of evaluating a composite task: done (every activity's own spelling), or still
    /// waiting for responses.
    /// </summary>
    public enum EnumCompositeTaskStatus
    {
        Intermediate = 1,
        CTS_CONTINUE = Intermediate,

        Completed = 2,
        Complete = Completed,
        COMPOSITETASKSTATUS_COMPLETE = Completed,
        COMPOSITETASK_COMPLETED = Completed,
        COMPOSITETASK_FINISHED = Completed,
        COMPOSITETASK_NESTED = Completed,
        COMPSTATUS_DONE = Completed,
        CTS_COMPLETED = Completed,
        CompositeTaskEvaluated = Completed,
        CompositeTaskFinished = Completed,
        ECTS_COMPLETE = Completed,
        activity_completed = Completed,
        cTS_COMPLETED = Completed,
        cs_COMPOSITE_TASK_STATUS_COMPLETED = Completed,
        ctsCompleted = Completed,
        ctsFailed = Completed,
        ecsCompositeTaskSucess = Completed,
        ecsFinished = Completed,
    }

    /// <summary>Mailbox of a message.</summary>
    public enum EnumMsgDirection
    {
        Inbox = 0,
        Outbox = 1,
        Outgoing = Outbox,
    }

    /// <summary>Priority of a message.</summary>
    public enum EnumMsgPriority
    {
        Normal = 0,
    }

    /// <summary>State of a message.</summary>
    public enum EnumMessageState
    {
        Draft = 0,
        Final = 1,
    }

    /// <summary>Status flags of a message.</summary>
    public enum EnumMsgStatus
    {
    }

    /// <summary>Edit state of an object (the numbers of WkfHelper.wkfEditModeEnum).</summary>
    public enum EnumObjectState
    {
    }
}
