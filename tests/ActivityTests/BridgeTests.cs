using System;
using System.Collections.Generic;
using System.IO;
using LibDmsSvr20;
using wkfeng;
using Xunit;

namespace ActivityTests
{
    /// <summary>
    /// The workflow server (wkfeng.CWkfEngine) run in the test with the DMS service and the DMS bridge
    /// (idmswkfbrg.DmsSubscriber) as its ini registers them. CDmsService.Start logs the service account in;
    /// StartServer then logs the same service in as admin unless told not to.
    /// </summary>
    public class BridgeTests
    {
        private const string DEFINITION =
            "INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (60, 'Bridge', 2, 0, 1, 0);" +
            "INSERT INTO tblProcessParams (ParameterID, FKProcDefID, ParameterName, DisplayName, DataType, DefaultValue, Attributes, ParameterType, `Min`, `Max`, CreatorType, LookupTypeCode) VALUES " +
            "(60, 60, 'DmsObject', 'DmsObject', 1, NULL, 1, 1, 0, 0, 0, 'dms.object');" +
            "INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES (60, 601, 2, 'Start', 'S601'), (60, 602, 3, 'End', 'S602');" +
            "INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES (61, 60, 'Approve', 2, 0, 'A61', 0, 'Activities.ToDo');" +
            "INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES " +
            "(61, 61, 'NAME', 'Name', 'Approve', 1, 2, 0, 0, 0), (62, 61, 'ROLE', 'Role', '<resourceset><resource><id>1</id><name>admin</name><email></email><type>dms.user</type></resource></resourceset>', 1, 2, 0, 0, 0)," +
            "(63, 61, 'THRESHOLD', 'Threshold', '1', 2, 2, 0, 0, 0), (64, 61, 'MAX_RESOURCE_TO_BE_ALLOCATED', 'Resources', '1', 2, 2, 0, 0, 0)," +
            "(65, 61, 'MIN_RESPONSE_TO_RECEIVE', 'Responses', '1', 2, 2, 0, 0, 0), (66, 61, 'AUDIT_ACTIVITY', 'Audit', '0', 3, 2, 0, 0, 0);" +
            "INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES " +
            "(60, 61, 'T61', 2, 601, 1, 61, NULL), (60, 62, 'T62', 1, 61, 2, 602, NULL);";

        /// <summary>A fresh workflow DB with the definition, and the server's ini (DMS service, DMS bridge) in a folder with the DMS settings.</summary>
        internal const string DMS_SECTIONS = "[Services]\nService1=DmsService\n\n[DmsService]\nProgID=LibDmsSvr20.CDmsService\nusername=dmsservice\n\n" +
            "[Subscribers]\nSubscriber1=DmsSubscriber\n\n[DmsSubscriber]\nProgID=idmswkfbrg.DmsSubscriber\nEvents=PROCESS_ONSTART,PROCESS_BEFOREEND\n";

        private static long mlLastKey;

        internal static string NewServer(string psDB, string psDefinitions, string psSections = DMS_SECTIONS)
        {
            Dms.Sql("DROP DATABASE IF EXISTS " + psDB + "; CREATE DATABASE " + psDB + ";", "");
            Dms.Sql(File.ReadAllText(Path.Combine(Dms.RepoRoot, "schema", "workflow-mysql.sql")), psDB);
            // process and task IDs of their own, past those that earlier runs left in the DMS (its process log and the
            // workflow jobs named W<process>-T<task>) and those of this run's servers (a waiting process's log row is
            // not yet committed)
            long lKey = Convert.ToInt64(Dms.Sql("SELECT 1000 + GREATEST((SELECT COALESCE(MAX(ProcessID), 0) FROM renrato_dms_data.tblProcessLog), " +
                "(SELECT COALESCE(MAX(CAST(SUBSTRING_INDEX(SUBSTRING(DisplayName, 2), '-', 1) AS UNSIGNED)), 0) FROM renrato_dms_master.tblJobMetadata WHERE DisplayName LIKE 'W%-T%'))"));
            mlLastKey = Math.Max(lKey, mlLastKey + 1000);
            Dms.Sql("UPDATE tblKeyGen SET LastAllocatedKey = " + mlLastKey + ";" + psDefinitions, psDB);
            string sFolder = Path.Combine(Path.GetTempPath(), "actS-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            foreach (string sFile in new[] { "multi-user.gdx", "config.ini", "inactivity-timeouts.config" })
                File.Copy(Path.Combine(Dms.ConfigFolder, sFile), Path.Combine(sFolder, sFile));
            string sIni = Path.Combine(sFolder, "WkfServer.ini");
            File.WriteAllText(sIni, "[general]\ndbtype=MYSQL\ndblocation=127.0.0.1\ndbport=3306\ndbname=" + psDB + "\ndbusername=renrato\ndbpassword=renrato\ndbprotocol=0\n\n" + psSections);
            return sIni;
        }

        internal static CWkfEngine StartServer(string psIni, bool pbDms = true)
        {
            // the resource manager, which the server loads from the Services folder beside wkfeng.dll
            string sBin = Path.GetDirectoryName(typeof(CWkfEngine).Assembly.Location);
            Directory.CreateDirectory(Path.Combine(sBin, "Services"));
            File.Copy(typeof(DmsUserMgr.CDmsUserMgr).Assembly.Location, Path.Combine(sBin, "Services", "DmsUserMgr.dll"), true);
            CWkfEngine oEngine = new CWkfEngine();
            Assert.True(oEngine.Start(psIni), oEngine.LastError);
            if (!pbDms)
                return oEngine;
            CDmsService oDms = (CDmsService)oEngine.GetService("DmsService");
            CCredentials oCredentials = new CCredentials();
            oCredentials.UserName = "admin";
            oCredentials.Password = "admin";
            oDms.LoginEx(oCredentials, CDmsService.EnumUserAccessMode.amFullAccess, Dms.ConfigFolder, "en-US");
            return oEngine;
        }

        private static string Links(int plProcessID, int plDocumentID)
        {
            return Dms.Sql("SELECT CONCAT((SELECT COUNT(*) FROM tblProcessLog WHERE ProcessID = " + plProcessID + "), ' ', " +
                "(SELECT COUNT(*) FROM tblEntityProcessLink WHERE ProcessID = " + plProcessID + " AND EntityObjectID = " + plDocumentID + "), ' ', " +
                "(SELECT IsInWorkflow FROM tblDocument WHERE DocumentID = " + plDocumentID + "))");
        }

        // At the process start the DMS document is registered to the workflow and linked, while the
        // process waits for its human task.
        [Fact]
        public void The_document_is_registered_and_linked_at_the_start()
        {
            CWkfEngine oEngine = StartServer(NewServer("acts_wkf_bridge", DEFINITION));
            try
            {
                int lDoc = Dms.NewDocument("actS bridge");
                int lProcess = oEngine.StartProcess(60, "bridge", "1", "admin", "dms.user",
                    new Dictionary<string, object> { { "DmsObject", Dms.DocumentObject(lDoc) } });
                Assert.True(lProcess > 0, oEngine.LastError);
                Assert.Equal("1 1 1", Links(lProcess, lDoc));
                Assert.Equal("bridge", Dms.Sql("SELECT ProcessName FROM tblProcessLog WHERE ProcessID = " + lProcess));
            }
            finally
            {
                oEngine.Stop();
            }
        }

        // When the human task is done and the process ends, DmsSubscriber unregisters the document.
        [Fact]
        public void The_document_leaves_the_workflow_at_the_end()
        {
            CWkfEngine oEngine = StartServer(NewServer("finv_wkf_bridge", DEFINITION));
            try
            {
                int lDoc = Dms.NewDocument("finV bridge");
                int lProcess = oEngine.StartProcess(60, "bridge", "1", "admin", "dms.user",
                    new Dictionary<string, object> { { "DmsObject", Dms.DocumentObject(lDoc) } });
                Assert.True(lProcess > 0, oEngine.LastError);
                int lWorkitem = Convert.ToInt32(Dms.Sql("SELECT WorkitemID FROM tblWorkitems WHERE FKProcInstanceID = " + lProcess, "finv_wkf_bridge"));

                Assert.True(oEngine.CompleteWorkitem(lWorkitem, new Dictionary<string, object>()), oEngine.LastError);

                Assert.Equal("0", Dms.Sql("SELECT IsInWorkflow FROM tblDocument WHERE DocumentID = " + lDoc));
            }
            finally
            {
                oEngine.Stop();
            }
        }
    }
}
