namespace wkfmssql
{
    /// <summary>
    /// Key generator codes (the entity type code of the next-ID counter) of the workflow objects.
    /// </summary>
    internal enum OBJECT_TYPE_ENUM
    {
        otAIPropertyData = -8,
        otProcSplitInstance = -15,
        otProcPathInstance = -16,
        otPIReleventData = -21,
    }

    /// <summary>
    /// Key generator codes of messages, their recipients and attachments.
    /// </summary>
    internal enum enYWCounter
    {
        OT_MESSAGE = -18,
        OT_ATTACHMENT = -19,
        OT_MESSAGERECEPIENT = -25,
    }

    /// <summary>
    /// State bits of a case (process instance): the running state and its started sub state.
    /// </summary>
    internal enum EnumCaseState
    {
        csRunning = 0x4000000,
        csSubStateRunning = 0x4000004,
    }

    /// <summary>
    /// Message numbers raised by the condition builder (see modErrorNumbers).
    /// </summary>
    internal enum EnumExceptionCode
    {
        ERR_ATTR_NOT_FOUND = 8194,
        ERR_UNSUPPORTED_COMPARISON = 8195,
    }
}
