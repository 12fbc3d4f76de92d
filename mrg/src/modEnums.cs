namespace mrg
{
    /// <summary>Error codes of the component: handled errors are this base or-ed with the error number; a failed database connection has its own code.</summary>
    internal enum ErrorControlValues
    {
        CtlOBJHandlingError = unchecked((int)0x80040000),
        CtlOBJDBFailed = unchecked((int)0x8004F001)
    }

    /// <summary>Error numbers of file checks (resource ids of their messages).</summary>
    internal enum ErrNumEnum
    {
        errDirCreationFailed = 61445,
        errFileOpenFailed = 61446
    }

    /// <summary>Names of the ADO.NET factories (Renrato.Common.AdoFactoryManager) the schema readers open connections with.</summary>
    internal static class PEnum
    {
        internal enum AdoNetData
        {
            MySQL
        }
    }
}
