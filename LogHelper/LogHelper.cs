using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LogHelper
{
    /// <summary>Kind of a log line; the callers spell each kind several ways, aliases share one value.</summary>
    public enum LogType
    {
        Debug = 0, DEBUG = Debug, logDebug = Debug, logDEBUG = Debug, ltDebug = Debug, LogTypeDebug = Debug, Debugging = Debug,
        DebugDetails = Debug, DIAGNOSIS = Debug, DeveloperAssertion = Debug,
        Trace = 1, TRACE = Trace, llTrace = Trace, LOG_TRACE = Trace, TraceXml = Trace, Verbose = Trace, verbose = Trace,
        ltVerbose = Trace, lt_VERBOSE = Trace, LOGTYP_FULL = Trace,
        Enter = 2, BeginMethod = Enter, FunctionBegin = Enter, FunctionEntry = Enter, logFunction = Enter, ltMethodStartEnd = Enter,
        LOGSTART = Enter, LOGEND = Enter,
        Info = 3, INFO = Info, Inform = Info, Information = Info, INFORMATION = Info, ltInfo = Info, ltInformation = Info,
        lt_INFO = Info, LOG_INFO = Info, LogTypeInfo = Info, LogRegular = Info, overview = Info, ltSDK = Info, User = Info,
        FileOnly = Info, Analytic = Info, ActivityLogging = Info, WKFAction = Info, TIntegrationLog = Info,
        DBSQL = 4, TQuery = DBSQL, Transaction = DBSQL, ltTransactionStartEnd = DBSQL,
        Warning = 5,
        Error = 6, ERROR = Error, lt_ERROR = Error, LOG_ERROR = Error, LogTypeError = Error,
        Audit = 7, AUDIT = Audit, lt_AUDIT = Audit, LOG_ADMIN = Audit
    }

    /// <summary>Writes log lines of one application to its log file (LOG_FOLDER, else the logs folder beside the program).</summary>
    public class LogWrapper
    {
        static readonly object moLock = new object();
        readonly string msCode;
        readonly string msFile;

        public LogWrapper(string psCode, string psApplication, string psFolder)
        {
            msCode = psCode;
            string lsFolder = !string.IsNullOrEmpty(psFolder) ? psFolder
                : Environment.GetEnvironmentVariable("LOG_FOLDER") ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            msFile = Path.Combine(lsFolder, psApplication + ".log");
        }

        public void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            var line = new StringBuilder();
            line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(' ').Append(msCode).Append(' ').Append(pLogType).Append(' ');
            try { line.Append(args != null && args.Length > 0 ? string.Format(pMessage ?? "", args) : pMessage); }
            catch (FormatException) { line.Append(pMessage); }
            if (pExtendedColumns != null)
                foreach (var item in pExtendedColumns) line.Append(" [").Append(item.Key).Append('=').Append(item.Value).Append(']');
            if (pException != null) line.Append(Environment.NewLine).Append(pException);
            try
            {
                lock (moLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(msFile));
                    File.AppendAllText(msFile, line.Append(Environment.NewLine).ToString());
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
