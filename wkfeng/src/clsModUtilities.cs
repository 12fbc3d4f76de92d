/*
 * Declares the shared enumerations, a few constants and one messaging interface for the workflow
 * engine, with no executable logic. The process, task and workitem state enums share one numeric
 * layout: a category value sits on high bits and each substate adds a small low bit, so code can
 * test the category by masking. Several enums repeat the same numbers under different names, so
 * values can be cast between them. A few members are aliases that share a value with another
 * member.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using Assembly = System.Reflection.Assembly;
using CultureInfo = System.Globalization.CultureInfo;
using Debug = System.Diagnostics.Debug;
using DirectoryInfo = System.IO.DirectoryInfo;
using Encoding = System.Text.Encoding;
using FileInfo = System.IO.FileInfo;

namespace wkfeng
{
    /// <summary>
    /// Each base state uses high bits: wisopen is 2^26, wisClose is 2^27, wisPause is 2^29, and
    /// wisError is 2^29 + 2^30, so it shares the wisPause bit. Substates add 1, 2, 4 or 8 to their
    /// base. For example, wisOpenRunning is 67108864 + 4 = 67108868, and (value &amp; wisopen) != 0
    /// holds for every open substate.
    /// </summary>
    public enum EnumProcessState
    {
        wisopen = 67108864,
        wisClose = 134217728,
        wisPause = 536870912,
        wisError = 1610612736,
        wisOpenStart = wisopen + 1,
        wisOpenEnabled = wisopen + 2,
        wisOpenRunning = wisopen + 4,
        wisOpenSuspended = wisopen + 8,
        wisCloseCompleted = wisClose + 1,
        wisCloseTerminated = wisClose + 2,
        wisCloseSkipped = wisClose + 4
    }

    /// <summary>
    /// Matches EnumProcessState member for member, so a cast between the two keeps the meaning.
    /// aisUnknown is 0, which is also the value of a default EnumTaskState.
    /// </summary>
    public enum EnumTaskState
    {
        aisOpen = 67108864,
        aisClose = 134217728,
        aisPause = 536870912,
        aisError = 1610612736,
        aisOpenStart = aisOpen + 1,
        aisOpenEnabled = aisOpen + 2,
        aisOpenRunning = aisOpen + 4,
        aisOpenSuspended = aisOpen + 8,
        aisCloseCompleted = aisClose + 1,
        aisCloseTerminated = aisClose + 2,
        aisCloseSkipped = aisClose + 4,
        aisUnknown = 0
    }

    public enum EnumWorkitemState
    {
        wsopen = 67108864,
        wsClose = 134217728,
        wspause = 536870912,
        wsError = 1610612736,
        wsOpenStart = wsopen + 1,
        wsOpenAcknowledge = wsopen + 2,
        wsOpenRunning = wsopen + 4,
        wsOpenSuspended = wsopen + 8,
        wsCloseCompleted = wsClose + 1,
        wsCloseTerminated = wsClose + 2,
        wsCloseSkipped = wsClose + 4,
        /// <summary>
        /// The last three members are aliases with the same values as wsopen, wspause and
        /// wsOpenAcknowledge. ToString may return either name of a pair, and a switch cannot have
        /// case labels for both names.
        /// </summary>
        wsOpen = wsopen,
        wsPause = wspause,
        wsOpenEnabled = wsOpenAcknowledge
    }

    public enum EnumPathState
    {
        psOpen = 1,
        psClose = 2
    }

    public enum EnumThreadState
    {
        tsActive = 1,
        tsInactive = 2
    }

    /// <summary>
    /// Values 7 and 8 are unassigned. DataTypeEnum and wkfDataTypeEnum use the same numbers, so
    /// casts among the three keep the type meaning.
    /// </summary>
    public enum EnumDataType
    {
        ptNotset = 0,
        dtText = 1,
        dtNumber = 2,
        dtBoolean = 3,
        dtDate = 4,
        dtTime = 5,
        dtLookup = 6,
        dtDateTime = 9,
        dtInteger = 10
    }

    public enum DataTypeEnum
    {
        dtNotset = 0,
        dtText = 1,
        dtNumber = 2,
        dtBoolean = 3,
        dtDate = 4,
        dtTime = 5,
        dtLookup = 6,
        dtDateTime = 9,
        dtInteger = 10
    }

    public enum EnumActivityHandlerType
    {
        ahNotSet = 0,
        ahScript = 1,
        ahCOMDll = 2,
        ahWebservice = 3,
        ahDll = 4,
        ahSystem = 5
    }

    /// <summary>
    /// ParameterTypeEnum uses the same values and adds ptUnknown as 0. ptInOut is 3, which equals
    /// ptIn | ptOut numerically.
    /// </summary>
    public enum EnumParameterType
    {
        ptIn = 1,
        ptOut = 2,
        ptInOut = 3
    }

    public enum EnumActivityType
    {
        atNotSet = 0,
        atAtomic = 1,
        atComposite = 2,
        atPattern = 3
    }

    public enum ParameterTypeEnum
    {
        ptUnknown = 0,
        ptIn = 1,
        ptOut = 2,
        ptInOut = 3
    }

    public enum SortOrderEnum
    {
        dsAscending = 0,
        dsDescending = 1
    }

    /// <summary>
    /// Unlike the other state enums these are small sequential values starting at 0, so aisStart is
    /// the default. The member names repeat EnumTaskState names, but the two are distinct types
    /// with different numbers.
    /// </summary>
    public enum EnumSplitState
    {
        aisStart = 0,
        aisOpen = 1,
        aisClose = 2
    }

    public enum EnumCreatorType
    {
        ctCustom = 0,
        ctAppDefined = 1,
        ctSystemDefined = 2
    }

    /// <summary>
    /// Members run from 1 to 21 without gaps, so a default value of 0 names no member.
    /// </summary>
    public enum ReductionEnum
    {
        reStart = 1,
        reSql1 = 2,
        reSql2 = 3,
        reSql3 = 4,
        reFilterExpression1 = 5,
        reFilterExpression2 = 6,
        reConditionExpression1 = 7,
        reConditionExpression2 = 8,
        reAttribute = 9,
        reAssign = 10,
        reUpdateDT1 = 11,
        reUpdateDT2 = 12,
        reUpdateDOC1 = 13,
        reUpdateDOC2 = 14,
        reAssignments1 = 15,
        reAssignments2 = 16,
        reTableName = 17,
        reFieldName = 18,
        reDeleteDT1 = 19,
        reDeleteDT2 = 20,
        reDeleteDOC = 21
    }

    public enum ConditionFieldValueTypeEnum
    {
        dcfvtConstant = 0,
        dcfvtUserDefined = 1
    }

    /// <summary>
    /// Operators are numbered 1 to 45 without gaps, so a default ConditionOperatorEnum of 0 holds
    /// no defined member.
    /// </summary>
    public enum ConditionOperatorEnum
    {
        dcoEqualto = 1,
        dconotequalto = 2,
        dcoLessThan = 3,
        dcoGreaterThan = 4,
        dcoLessThanEqualTo = 5,
        dcoGreaterThanEqualTo = 6,
        dcoBeginsWith = 7,
        dcoEndsWith = 8,
        dcoContains = 9,
        dcoDoesNotBeginWith = 10,
        dcoDoesNotEndWith = 11,
        dcoDoesNotContain = 12,
        dcoContainsSimilar = 13,
        dcoNull = 14,
        dcoNotNull = 15,
        dcoYesterday = 16,
        dcoToday = 17,
        dcoTomorrow = 18,
        dcoNextSevenDays = 19,
        dcoLastSevenDays = 20,
        dcoNextWeek = 21,
        dcoLastWeek = 22,
        dcoThisWeek = 23,
        dcoThisMonth = 24,
        dcoLastMonth = 25,
        dcoNextMonth = 26,
        dcoThisYear = 27,
        dcoLastYear = 28,
        dcoNextYear = 29,
        dcoOn = 30,
        dcoOnOrBefore = 31,
        dcoOnOrAfter = 32,
        dcoLastXHours = 33,
        dcoNextXHours = 34,
        dcoLastXDays = 35,
        dcoNextXDays = 36,
        dcoLastXWeeks = 37,
        dcoNextXWeeks = 38,
        dcoLastXMonths = 39,
        dcoNextXMonths = 40,
        dcoLastXYears = 41,
        dcoNextXYears = 42,
        dcoBefore = 43,
        dcoAfter = 44,
        dcoIn = 45
    }

    public enum LogicalOperatorEnum
    {
        dloNotSet = 0,
        dloAnd = 1,
        dloOr = 2,
        dloNot = 3
    }

    /// <summary>
    /// tmNotset is -1 rather than 0, so a default EnumTriggerType equals tmManual, not tmNotset.
    /// tmImmediate is an alias of tmAuto with value 1.
    /// </summary>
    public enum EnumTriggerType
    {
        tmNotset = -1,
        tmManual = 0,
        tmAuto = 1,
        tmImmediate = tmAuto
    }

    public enum EnumResourceType
    {
        rtUser = 1,
        rtSystem = 2
    }

    public static class modEnumerator
    {
        /// <summary>
        /// Values are powers of two so they can be combined with bitwise OR; for example,
        /// paRequired | paValueSet is 3. The enum has no Flags attribute, so ToString of a combined
        /// value prints the number.
        /// </summary>
        internal enum AttributesEnum
        {
            paNone = 0,
            paRequired = 1,
            paValueSet = 2,
            paIsMapped = 4
        }

        internal enum ParamAttributes
        {
            ctMandatory = 1,
            ctHasValue = 2
        }

        public enum CreatorTypeEnum
        {
            ctCustom = 0,
            ctAppDefined = 1,
            ctSystemDefined = 2,
            /// <summary>
            /// ptSystemDefined is an alias of ctSystemDefined, both with value 2.
            /// </summary>
            ptSystemDefined = ctSystemDefined
        }

        /// <summary>
        /// Repeats only the four base state values used by the public state enums, without any
        /// substates.
        /// </summary>
        internal enum EnumWkfState
        {
            wsopen = 67108864,
            wsClose = 134217728,
            wspause = 536870912,
            wsError = 1610612736
        }
    }

    /// <summary>
    /// Each member takes its number from an error constant in Renrato.Common.modErrorNumbers, so
    /// the values follow that class.
    /// </summary>
    internal enum wkfErrors
    {
        WKF_E_WRITE_ERROR = Renrato.Common.modErrorNumbers.ERR_READONLY_OBJECT_CANNOT_BE_MODIFIED,
        WKF_E_INVALIDPARAMALUE = Renrato.Common.modErrorNumbers.CP_ERR_TYPE_MISSMATCH,
        WKF_E_INVALIDWORKITEMSTATECHANGE = Renrato.Common.modErrorNumbers.ERR_INVALID_STATE_CHANGE
    }

    /// <summary>
    /// Values come from the modEngineConstants constants below: 0 for process and 1 for activity.
    /// Changing those constants changes this enum.
    /// </summary>
    public enum EnumEntityType
    {
        etProcess = modEngineConstants.ENTITYTYPE_PROCESS,
        etActivity = modEngineConstants.ENTITYTYPE_ACTIVITY
    }

    internal static class modEngineConstants
    {
        public const int ENTITYTYPE_PROCESS = 0;
        public const int ENTITYTYPE_ACTIVITY = 1;
    }

    /// <summary>
    /// Members are declared out of numeric order: npTCPIP is 1, placed after npSPXIPX, and
    /// npDefault is 0.
    /// </summary>
    public enum DBNetworkProtocolEnum
    {
        npDefault = 0,
        npNamedPipe = 2,
        npSPXIPX = 3,
        npTCPIP = 1,
        npWinRPC = 4
    }

    public enum WkfMessageState
    {
        msOpen = 0,
        msClose = 1
    }

    public enum WkfMsgDirection
    {
        mdIn,
        mdOut
    }

    /// <summary>
    /// Implicit values are mpNormal 0, mpHigh 1 and mpLow 2. wkfPriorityEnum has pLow 1 and pHigh
    /// 2, so a direct cast between the two swaps high and low.
    /// </summary>
    public enum WkfMsgPriority
    {
        mpNormal,
        mpHigh,
        mpLow
    }

    /// <summary>
    /// A single-method contract for sending a message, identified by an event ID string, with the
    /// sender object and a string argument.
    /// </summary>
    public interface IPublisher
    {
        void SendMessage(string psEventID, object poSender, string psEventArg);
    }
    /// <summary>
    /// Implicit sequential values run from sbDeleteDoc at 0 to sbUnknown at 15, so inserting a
    /// member shifts every later value.
    /// </summary>
    internal enum SymbolConstants
    {
        sbDeleteDoc = 0,
        sbDelete,
        sbLogicalOperator,
        sbOperator,
        sbValue,
        sbIdentifier,
        sbDot,
        sbUpdate,
        sbset,
        sbWhere,
        sbUpdateDoc,
        sbComma,
        sbEquals,
        sbFrom,
        sbEOF,
        sbUnknown
    }

    public enum wkfMsgStatus
    {
        sNone = 0,
        sRead = 1,
        sStar = 2
    }

    public enum wkfPriorityEnum
    {
        pNormal = 0,
        pLow = 1,
        pHigh = 2
    }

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
        TypeString = dtText
    }

    /// <summary>
    /// emNotSet is 0 and so is the default value; the remaining modes run from 1 to 4.
    /// </summary>
    public enum wkfEditModeEnum
    {
        emNotSet = 0,
        emNew = 1,
        emDelete = 2,
        emReadOnly = 3,
        emEdit = 4
    }
}
