using System;
using System.Text.RegularExpressions;
using renvevex;
using Xunit;

namespace WkfServerTests
{
    /// <summary>
    /// Processes run by the server started with the DMS service (its service login) on the MariaDB DMS, whose group,
    /// role, users and documents the tests make through the DMS's own SDK.
    /// </summary>
    public class DmsProcessTests
    {
        // A human task allocated to a DMS group and a DMS role gets one workitem per member (read from the DMS
        // by the resource manager); one member completes it, the others' workitems are skipped, the process goes on.
        [Fact]
        public void HumanTaskOfAGroupAndARoleGoesToTheirMembers()
        {
            string sTag = Dms.Tag();
            string sGroupID, sRoleID;
            using (Dms oDms = new Dms())
            {
                CGroup oGroup = new CGroup { Name = "g" + sTag, Description = "srvS group" };
                sGroupID = oDms.UserMgr.SaveGroup(oGroup).ToString();
                CRole oRole = new CRole { Name = "r" + sTag, Description = "srvS role" };
                sRoleID = oDms.UserMgr.SaveRole(oRole).ToString();
                Assert.True(oDms.UserMgr.AddUserGroupLink(oDms.NewUser("a" + sTag), oGroup));
                Assert.True(oDms.UserMgr.AddUserGroupLink(oDms.NewUser("b" + sTag), oGroup));
                Assert.True(oDms.UserMgr.AddUserRoleLink(oDms.NewUser("c" + sTag), oRole));
            }
            string sIni = ProcessTests.NewIni("wkfsrv_job3g");
            ServerRun.Sql("wkfsrv_job3g", "UPDATE tblActivityPropertyBag SET `Value` = '<resourceset><resource><id>" + sGroupID +
                "</id><name>g</name><email/><type>dms.group</type></resource><resource><id>" + sRoleID +
                "</id><name>r</name><email/><type>dms.role</type></resource></resourceset>' WHERE ActivityPropertyID = 42;" +
                "UPDATE tblActivityPropertyBag SET `Value` = '3' WHERE ActivityPropertyID IN (43, 44);");
            string sID = ProcessTests.StartProcess(sIni, "start 4 Approval");

            string sWorkitems = ProcessTests.Run(sIni, "workitems " + sID).Output;
            Assert.Equal(3, Regex.Matches(sWorkitems, "^workitem ", RegexOptions.Multiline).Count);
            Match oA = Regex.Match(sWorkitems, "^workitem ([0-9]+) task=[0-9]+ resource=a" + sTag + " state=" + ProcessTests.OPEN_START, RegexOptions.Multiline);
            Assert.True(oA.Success, sWorkitems);
            Assert.Contains("resource=b" + sTag + " state=" + ProcessTests.OPEN_START, sWorkitems);
            Assert.Contains("resource=c" + sTag + " state=" + ProcessTests.OPEN_START, sWorkitems);

            Assert.Contains("ok", ProcessTests.Run(sIni, "complete " + oA.Groups[1].Value).Output);
            sWorkitems = ProcessTests.Run(sIni, "workitems " + sID).Output;
            Assert.Contains("resource=a" + sTag + " state=" + ProcessTests.CLOSE_COMPLETED, sWorkitems);
            Assert.Contains("resource=b" + sTag + " state=" + ProcessTests.CLOSE_SKIPPED, sWorkitems);
            Assert.Contains("resource=c" + sTag + " state=" + ProcessTests.CLOSE_SKIPPED, sWorkitems);
            Assert.Equal(ProcessTests.CLOSE_COMPLETED, ProcessTests.ProcessState(sIni, sID));
        }

        // A process started by a DMS user (@1:admin) on a DMS document is logged in the DMS with its initiator
        // and the document is in the workflow; when its human task is done the process ends and the bridge
        // unregisters it cleanly.
        [Fact]
        public void ProcessOnADocumentEndsCleanForItsInitiator()
        {
            int lDocument;
            using (Dms oDms = new Dms())
                lDocument = oDms.NewDocument("srvS review " + Dms.Tag());
            string sIni = ProcessTests.NewIni("wkfsrv_job7d");
            // process IDs apart from those that earlier runs left in the DMS's workflow log
            ServerRun.Sql("wkfsrv_job7d", "UPDATE tblKeyGen SET LastAllocatedKey = " + (100000 * new Random().Next(20000, 21000)) + ";");
            string sID = ProcessTests.StartProcess(sIni, "start 6 Review \"DmsObject=<dmsobject dbid='1' entitytype='document' dbpath='' dbtype='2'>" +
                "<documents><document id='" + lDocument + "' typecode='2' name='review'/></documents></dmsobject>\" @1:admin");
            Assert.Equal("1 1", ServerRun.Sql("renrato_dms_data", "SELECT (SELECT StartedByUserID FROM tblProcessLog WHERE ProcessID = " + sID +
                "), IsInWorkflow FROM tblDocument WHERE DocumentID = " + lDocument).Replace('\t', ' '));

            string sWorkitem = Regex.Match(ProcessTests.Run(sIni, "workitems " + sID).Output, "^workitem ([0-9]+)", RegexOptions.Multiline).Groups[1].Value;
            ServerRun oRun = ProcessTests.Run(sIni, "complete " + sWorkitem);
            Assert.True(oRun.Output.Contains("ok"), oRun.Output + oRun.Error);
            Assert.Equal(ProcessTests.CLOSE_COMPLETED, ProcessTests.ProcessState(sIni, sID));
            Assert.Equal("0 0", ServerRun.Sql("renrato_dms_data", "SELECT (SELECT COUNT(*) FROM tblProcessLog WHERE ProcessID = " + sID +
                "), IsInWorkflow FROM tblDocument WHERE DocumentID = " + lDocument).Replace('\t', ' '));
        }
    }
}
