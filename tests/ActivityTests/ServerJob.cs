using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using wkfeng;
using Xunit;

namespace ActivityTests
{
    /// <summary>
    /// One activity run from the workflow server's start: the server (as WkfServer starts it: the DMS service logged in
    /// by its own service login, the DMS bridge) on a workflow DB of its own holding definition 1, start -> the activity
    /// -> end, whose properties and parameters are those of the activity's template in the shipped catalogue
    /// (wkfxml/at.xml) with the values given; process parameter 0 is the dms.object XML, "process.X" values are
    /// further process parameters. The process is started at once.
    /// </summary>
    internal sealed class ServerJob : IDisposable
    {
        internal const int CLOSE_COMPLETED = 134217729;
        internal readonly CWkfEngine Engine;
        internal readonly string DB;
        internal readonly int ProcessID;

        internal ServerJob(string psDB, string psClassID, string psDmsObject, params object[] paValues)
        {
            DB = psDB;
            Engine = BridgeTests.StartServer(BridgeTests.NewServer(psDB, Definition(psClassID, paValues)), false);
            Dictionary<string, object> colParams = new Dictionary<string, object> { { "DmsObject", psDmsObject } };
            for (int i = 0; i < paValues.Length; i += 2)
                if (((string)paValues[i]).StartsWith("process."))
                    colParams[((string)paValues[i]).Substring(8)] = paValues[i + 1];
            ProcessID = Engine.StartProcess(1, psClassID, "1", "admin", "dms.user", colParams);
            Assert.True(ProcessID > 0, Engine.LastError);
        }

        internal int State => (int)Engine.GetProcessByID(ProcessID).ProcessState;

        /// <summary>Runs an automatic activity from the server's start and checks that its process ended.</summary>
        internal static void Run(string psDB, string psClassID, string psDmsObject, params object[] paValues)
        {
            using (ServerJob oJob = new ServerJob(psDB, psClassID, psDmsObject, paValues))
                Assert.True(oJob.State == CLOSE_COMPLETED, psClassID + ": " + oJob.Engine.LastError);
        }

        /// <summary>The value of the activity's parameter in the workitem of the given index, as text (NULL when none).</summary>
        internal string Output(string psName, int plTaskIndex = 1)
        {
            return Dms.Sql("SELECT COALESCE(TextValue, NumericValue, 'NULL') FROM tblActivityInstanceData WHERE ParameterName = '" + psName +
                "' AND TaskIndex = " + plTaskIndex, DB);
        }

        /// <summary>The open workitems of the process by resource ID.</summary>
        internal Dictionary<string, int> Workitems()
        {
            Dictionary<string, int> colItems = new Dictionary<string, int>();
            foreach (string sRow in Dms.Sql("SELECT CONCAT(ResourceID, ' ', WorkitemID) FROM tblWorkitems WHERE (State & 67108864) <> 0", DB).Split('\n'))
                if (sRow.Length > 0)
                    colItems[sRow.Substring(0, sRow.LastIndexOf(' '))] = Convert.ToInt32(sRow.Substring(sRow.LastIndexOf(' ') + 1));
            return colItems;
        }

        internal void Complete(int plWorkitemID, params object[] paValues)
        {
            Dictionary<string, object> colValues = new Dictionary<string, object>();
            for (int i = 0; i < paValues.Length; i += 2)
                colValues[(string)paValues[i]] = paValues[i + 1];
            Assert.True(Engine.CompleteWorkitem(plWorkitemID, colValues), Engine.LastError);
        }

        public void Dispose()
        {
            Engine.Stop();
        }

        private static string Text(object pvValue)
        {
            if (pvValue == null) return null;
            if (pvValue is bool) return (bool)pvValue ? "1" : "0";
            return Convert.ToString(pvValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Data type numbers as the designer stores them (integer properties 10, integer parameters 2).</summary>
        private static int DataType(string psType, bool pbProperty)
        {
            switch (psType)
            {
                case "integer": return pbProperty ? 10 : 2;
                case "number": return 2;
                case "boolean": return 3;
                case "date": return 4;
                case "time": return 5;
                case "datetime": return 9;
                default: return 1;
            }
        }

        private static string Quote(string psValue)
        {
            return psValue == null ? "NULL" : "'" + psValue.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        private static string Definition(string psClassID, object[] paValues)
        {
            Dictionary<string, string> colValues = new Dictionary<string, string>();
            for (int i = 0; i < paValues.Length; i += 2)
                colValues[(string)paValues[i]] = Text(paValues[i + 1]);
            XmlDocument oCatalogue = new XmlDocument();
            oCatalogue.Load(Path.Combine(Dms.RepoRoot, "wkfxml", "at.xml"));
            XmlElement oActivity = (XmlElement)oCatalogue.SelectSingleNode("//activity[@classid='" + psClassID + "']");
            Assert.NotNull(oActivity);

            string sSql = "INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (1, " + Quote(psClassID) + ", 2, 0, 1, 0);" +
                "INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType, LookupTypeCode) VALUES " +
                "(1, 1, 'DmsObject', 'DmsObject', 1, NULL, 1, 1, 0, 0, 0, 'dms.object')";
            int lID = 1;
            foreach (string sName in colValues.Keys)
                if (sName.StartsWith("process."))
                    sSql += ", (" + (++lID) + ", 1, " + Quote(sName.Substring(8)) + ", " + Quote(sName.Substring(8)) + ", 1, NULL, 1, 1, 0, 0, 0, '')";
            sSql += ";INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES (1, 1, 2, 'Start', 'S1'), (1, 2, 3, 'End', 'S2');" +
                "INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES (1, 1, 'Step', " +
                (oActivity.GetAttribute("type") == "composite" ? 2 : 1) + ", 0, 'A1', 0, " + Quote(psClassID) + ");" +
                "INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES " +
                "(1, 1, 'T1', 2, 1, 1, 1, NULL), (1, 2, 'T2', 1, 1, 2, 2, NULL);";
            lID = 0;
            foreach (XmlElement oProperty in oActivity.SelectNodes("properties/property"))
            {
                string sName = oProperty.GetAttribute("name");
                string sValue = colValues.ContainsKey(sName) ? colValues[sName] : (oProperty.GetAttribute("isnull") == "1" ? null : oProperty.GetAttribute("value"));
                sSql += "INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES (" +
                    (++lID) + ", 1, " + Quote(sName) + ", " + Quote(sName) + ", " + Quote(sValue) + ", " + DataType(oProperty.GetAttribute("datatype"), true) + ", " + (sValue == null ? 0 : 2) + ", 0, 0, 0);";
            }
            lID = 0;
            foreach (XmlElement oParameter in oActivity.SelectNodes("parameters/parameter"))
            {
                string sName = oParameter.GetAttribute("name");
                string sValue = colValues.ContainsKey(sName) ? colValues[sName] : null;
                int lType = oParameter.GetAttribute("parametertype") == "in" ? 1 : oParameter.GetAttribute("parametertype") == "out" ? 2 : 3;
                sSql += "INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES (1, " +
                    (++lID) + ", " + Quote(sName) + ", " + Quote(sName) + ", " + Quote(sValue) + ", " + DataType(oParameter.GetAttribute("datatype"), false) + ", " + (sValue == null ? 0 : 2) + ", 0, 0, " + lType + ", 0);";
            }
            return sSql;
        }
    }
}
