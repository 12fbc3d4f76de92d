using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class ApprovalTests
    {
        // A reviewer's workitem: the details of a repeated format list every document of the process
        // with the reviewer's answer (the answer is read where it was written, for each document).
        [Fact]
        public void The_repeated_detail_format_lists_each_document_with_the_answer()
        {
            Runtime oRuntime = new Runtime();
            oRuntime.Process.Parameters = new Values(new ParamValue("DmsObject", Dms.DocumentObject(11, 12), EnumDataType.dtText, "dms.object"));
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "approve", "DETAIL_FORMAT", "{{N:DmsObject\"\\0=\\1;\",dmsobject.name,approved}}",
                "COMMENTSASNOTES", false, "AUDIT_ACTIVITY", false }, "APPROVED", "APPROVALDATE", "DETAILS", "COMMENTS");
            ((Values)oTask.ParameterValues)["APPROVED"].Value = true;

            ((IActivityRuntime)new DocApproval()).Execute(oRuntime, oTask);

            Assert.Equal("doc11=True;doc12=True;", Dms.Output(oTask, "DETAILS"));
        }

        // A reviewer's workitem: Review fills the repeated detail format for every document too.
        [Fact]
        public void The_review_details_list_each_document()
        {
            Runtime oRuntime = new Runtime();
            oRuntime.Process.Parameters = new Values(new ParamValue("DmsObject", Dms.DocumentObject(21, 22), EnumDataType.dtText, "dms.object"));
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "review", "DETAIL_FORMAT", "{{N:DmsObject\"\\0 seen;\",dmsobject.name}}",
                "COMMENTSASNOTES", false, "AUDIT_ACTIVITY", false }, "REVIEWDATE", "REVIEWER", "DETAILS", "COMMENTS");

            ((IActivityRuntime)new Review()).Execute(oRuntime, oTask);

            Assert.Equal("doc21 seen;doc22 seen;", Dms.Output(oTask, "DETAILS"));
        }

        // Comments as notes, and the reviewer or approver left the comment empty: the task goes on without a note.
        [Fact]
        public void An_empty_comment_adds_no_note_when_comments_are_notes()
        {
            object[] aProps = { "NAME", "check", "DETAIL_FORMAT", "", "COMMENTSASNOTES", true, "AUDIT_ACTIVITY", false };
            TaskContext oReview = Dms.NewTask(aProps, "REVIEWDATE", "REVIEWER", "DETAILS", "COMMENTS");
            ((IActivityRuntime)new Review()).Execute(new Runtime(), oReview);
            TaskContext oApproval = Dms.NewTask(aProps, "APPROVED", "APPROVALDATE", "DETAILS", "COMMENTS");
            ((IActivityRuntime)new DocApproval()).Execute(new Runtime(), oApproval);

            Assert.Equal("", Dms.Output(oReview, "DETAILS"));
            Assert.Equal("", Dms.Output(oApproval, "DETAILS"));
        }
    }
}
