using System.Collections.Generic;
using wkfeng;
using WkfHelper;
using Xunit;

namespace ActivityTests
{
    public class CompositeTests
    {
        // start -> Approve (DocApproval for two users, both must answer, two approvals needed) -> end
        private const string DEFINITION =
            "INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (80, 'Approval', 2, 0, 1, 0);" +
            "INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES (80, 801, 2, 'Start', 'S801'), (80, 802, 3, 'End', 'S802');" +
            "INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES (81, 80, 'Approve', 2, 0, 'A81', 0, 'Activities.DocApproval');" +
            "INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES " +
            "(81, 81, 'NAME', 'Name', 'Approve', 1, 2, 0, 0, 0), (82, 81, 'ROLE', 'Role', '<resourceset><resource><id>5</id><name>ann</name><email>ann@example.org</email><type>dms.user</type></resource>" +
            "<resource><id>6</id><name>bob</name><email>bob@example.org</email><type>dms.user</type></resource></resourceset>', 1, 2, 0, 0, 0)," +
            "(83, 81, 'THRESHOLD', 'Threshold', '2', 1, 2, 0, 0, 0), (84, 81, 'MAX_RESOURCE_TO_BE_ALLOCATED', 'Resources', '2', 1, 2, 0, 0, 0)," +
            "(85, 81, 'MIN_RESPONSE_TO_RECEIVE', 'Responses', '2', 1, 2, 0, 0, 0), (86, 81, 'AUDIT_ACTIVITY', 'Audit', '0', 3, 2, 0, 0, 0)," +
            "(87, 81, 'COMMENTSASNOTES', 'Comments as notes', '0', 3, 2, 0, 0, 0), (88, 81, 'DETAIL_FORMAT', 'Detail format', '{{\"\\\\1:\\\\0;\",approved,resourcename}}', 1, 2, 0, 0, 0);" +
            "INSERT INTO tblActivityParamBag (FKActivityID, ActivityParameterID, ParameterName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, ParameterType, CreatorType) VALUES " +
            "(81, 81, 'APPROVED', 'Approved', NULL, 3, 2, 0, 0, 3, 0), (81, 82, 'APPROVALDATE', 'Approval date', NULL, 9, 2, 0, 0, 3, 0)," +
            "(81, 83, 'DETAILS', 'Details', NULL, 1, 2, 0, 0, 3, 0), (81, 84, 'COMMENTS', 'Comments', NULL, 1, 2, 0, 0, 3, 0);" +
            "INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES " +
            "(80, 81, 'T81', 2, 801, 1, 81, NULL), (80, 82, 'T82', 1, 81, 2, 802, NULL);";

        /// <summary>Runs the approval with ann's and bob's answers; returns the process state and the composite's APPROVED.</summary>
        private static string Approve(string psDB, bool pbAnn, bool pbBob)
        {
            CWkfEngine oEngine = BridgeTests.StartServer(BridgeTests.NewServer(psDB, DEFINITION, ""), false);
            try
            {
                int lProcess = oEngine.StartProcess(80, "approval", "1", "admin", "dms.user", new Dictionary<string, object>());
                Assert.True(lProcess > 0, oEngine.LastError);

                Dictionary<string, int> colWorkitems = new Dictionary<string, int>();
                IListIterator oList = ((IWorkitemsDP)oEngine.DataHandler.GetDataSource(DataSourceEnum.DS_WORKITEMS)).GetWorkItemsForAProcess(lProcess);
                oList.Reset();
                while (oList.GetNext())
                    colWorkitems[System.Convert.ToString(oList.CurrentItem().GetValue("ResourceName"))] = System.Convert.ToInt32(oList.CurrentItem().GetValue("WorkitemID"));
                Assert.Equal(2, colWorkitems.Count);

                Assert.True(oEngine.CompleteWorkitem(colWorkitems["ann"], new Dictionary<string, object> { { "APPROVED", pbAnn } }), oEngine.LastError);
                Assert.True(oEngine.CompleteWorkitem(colWorkitems["bob"], new Dictionary<string, object> { { "APPROVED", pbBob } }), oEngine.LastError);
                // the first answer with the details its format made; the composite's output (APPROVED, all details)
                // stored as the last workitem's data, once
                return oEngine.GetProcessByID(lProcess).ProcessState + " " +
                    Dms.Sql("SELECT CONCAT(TaskIndex, ' ', COALESCE(NumericValue, TextValue)) FROM tblActivityInstanceData WHERE ParameterName IN ('APPROVED', 'DETAILS') AND TaskIndex > 0 " +
                        "AND FKActivityInstanceID IN (SELECT ActivityInstanceID FROM tblActivityInstance WHERE FKProcInstanceID = " + lProcess + ") ORDER BY TaskIndex, AIParameterID", psDB).Replace("\n", " ");
            }
            finally
            {
                oEngine.Stop();
            }
        }

        // The workitems of an approval go to its users, each answers (details in the activity's format);
        // when both answered the composite is evaluated, its output stored, and the process goes on to its end,
        // approved or rejected.
        [Fact]
        public void Both_users_answer_and_the_approval_ends_approved_or_rejected()
        {
            Assert.Equal("134217729 1 1 1 ann:True; 2 1 2 ann:True;bob:True;", Approve("acts_wkf_approve", true, true));
            Assert.Equal("134217729 1 1 1 ann:True; 2 0 2 ann:True;bob:False;", Approve("acts_wkf_reject", true, false));
        }

        // From the server's start: a Review for a DMS group goes to the group's member users (group 1: admin;
        // the service account, its other member, is no user of type 0); the member's answer ends it, the review
        // names its reviewer.
        [Fact]
        public void A_review_for_a_group_goes_to_its_members()
        {
            using (ServerJob oJob = new ServerJob("acts_wkf_review", "Activities.Review", Dms.DocumentObject(Dms.NewDocument("actS review")),
                "ROLE", "<resourceset><resource><id>1</id><name>Administrators</name><email></email><type>dms.group</type></resource></resourceset>"))
            {
                Dictionary<string, int> colWorkitems = oJob.Workitems();
                Assert.Equal(new[] { "1" }, colWorkitems.Keys);

                oJob.Complete(colWorkitems["1"], "COMMENTS", "seen");
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("Administrator", oJob.Output("REVIEWER"));
            }
        }
    }
}
