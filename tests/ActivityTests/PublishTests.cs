using System;
using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class PublishTests
    {
        // Job 3: Publish looks a listed draft (a negative ID) up through the draft entity; a draft that
        // isn't there publishes nothing and the task ends.
        [Fact]
        public void A_listed_draft_is_looked_up()
        {
            int lDraft = -Dms.NewDocument("finV draft");
            TaskContext oTask = Dms.NewTask(new object[] { "NAME", "publish" });

            Assert.Equal(EnumTaskStatus.tstFinished, ((IActivityRuntime)new Publish()).Execute(Dms.NewRuntime(Dms.DocumentObject(lDraft)), oTask));
        }
    }
}
