namespace wkfAccess
{
    /// <summary>
    /// State bit of an activity instance that marks a case (process instance) state.
    /// </summary>
    internal enum EnumActivityState
    {
        CaseState = 0x4000000,
    }

    /// <summary>
    /// Started sub state of a case.
    /// </summary>
    internal enum EnumCaseState
    {
        Started = 0x4000004,
    }

    /// <summary>
    /// Message numbers raised by the condition builder.
    /// </summary>
    internal enum EnumExceptionCode
    {
        ERR_ATTR_NOT_FOUND = 8194,
        ERR_UNSUPPORTED_COMPARISON = 8195,
    }
}
