global using EnumQuerySortOrder = Renrato.Workflow.Common.SortOrderEnum;

namespace wkfmysql
{
    /// <summary>
    /// Key generator codes (the entity type code of the next-ID counter) of messages, their
    /// recipients, attachments and path instances.
    /// </summary>
    internal enum EnumLongIDIndexes
    {
        lngPathInstanceId = -16,
        lngMessageId = -18,
        lngAttachmentId = -19,
        lngMsgRecepintId = -25,
    }

    /// <summary>Key generator codes of process instances and their parameters.</summary>
    internal enum EnumObjects
    {
        ctProcessInstance = -11,
        ctProcessInstanceData = -22,
    }

    /// <summary>Key generator code of workitems.</summary>
    internal enum EnumResetPoint
    {
        rpOnNone = -10,
    }

    /// <summary>The parameter data type codes whose values are stored as text (wkfmssql's literals 1, 6, 7, 8).</summary>
    internal enum EnumParameterDataTypes
    {
        edtBoolean = 1,
        edtLookup = 6,
        edtCustomEntity = 7,
        edtProgramClass = 8,
    }

    /// <summary>The workitem state bits ChangeWorkitemState tests (wkfmssql's literals).</summary>
    internal static class CWorkitem
    {
        internal enum EnumWorkitemState
        {
            sOpen = 0x04000000,
            sClose = 0x08000000,
        }

        internal enum EnumSubWorkitemState
        {
            ssStarted = 0x04000004,
        }
    }
}
