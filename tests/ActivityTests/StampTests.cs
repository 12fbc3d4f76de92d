using System;
using Activities;
using wkflib;
using Xunit;

namespace ActivityTests
{
    public class StampTests
    {
        private static int NewStamp(string psLabel, int plTypeMask)
        {
            int lID = 700000 + new Random().Next(99999);
            Dms.Sql("INSERT INTO tblStamp (StampID, CreatedDate, CreatorID, EditMask, IsSystemDefined, ModifiedByUserID, ModifiedDate, OwnerID, OwningGroupID, SDID, StampLabel, StampTypeMask) " +
                "VALUES (" + lID + ", NOW(), 1, 0, 0, 1, NOW(), 1, 1, 0, '" + psLabel + "', " + plTypeMask + ");");
            return lID;
        }

        private static string Annotations(int plDocumentID)
        {
            return Dms.Sql("SELECT CONCAT(PageNumber, ' ', StampIDMask) FROM tblAnnotation WHERE DocVersionID = " + plDocumentID).Replace("\n", ";");
        }

        private static object[] Place(params object[] paMore)
        {
            object[] aPlace = { "LEFT", 1.0, "TOP", 1.0, "WIDTH", 2.0, "HEIGHT", 1.0, "PAGE_NUMBER", 1 };
            object[] aAll = new object[aPlace.Length + paMore.Length];
            aPlace.CopyTo(aAll, 0);
            paMore.CopyTo(aAll, aPlace.Length);
            return aAll;
        }

        // From the server's start: Autostamp puts the named stamp on page 1 of the process's document.
        [Fact]
        public void The_named_stamp_is_put_on_the_document()
        {
            string sLabel = "actS approved " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int lStamp = NewStamp(sLabel, 0);
            int lDoc = Dms.NewDocument("actS stamped");

            using (ServerJob oJob = new ServerJob("acts_wkf_stamp", "Activities.Autostamp", Dms.DocumentObject(lDoc), Place("STAMP_NAME", sLabel)))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal(sLabel, oJob.Output("STAMPNAME"));
            }
            Assert.Equal("1 " + lStamp, Annotations(lDoc));
        }

        // A rejected signature (SIGN false) signs nothing.
        [Fact]
        public void A_rejected_signature_signs_nothing()
        {
            int lRejected = Dms.NewDocument("actS rejected");
            TaskContext oTask = Dms.NewTask(Place("NAME", "sign"), "SIGN", "SIGNEDBY", "SIGNEDON");
            ((Values)oTask.ParameterValues)["SIGN"].Value = false;

            Assert.Equal(EnumTaskStatus.tstFinished, ((IActivityRuntime)new Signature()).Execute(Dms.NewRuntime(Dms.DocumentObject(lRejected)), oTask));

            Assert.Null(Dms.Output(oTask, "SIGNEDBY"));
            Assert.Equal("", Annotations(lRejected));
        }

        // From the server's start: the signer's workitem, completed with SIGN, puts the user's signature
        // stamp (StampTypeMask 1) on the process's document.
        [Fact]
        public void An_accepted_signature_puts_the_signature_stamp_on()
        {
            NewStamp("finV signature", 1);
            int lDoc = Dms.NewDocument("finV signed");

            using (ServerJob oJob = new ServerJob("acts_wkf_sign", "Activities.Signature", Dms.DocumentObject(lDoc),
                Place("ROLE", "<resourceset><resource><id>1</id><name>admin</name><email></email><type>dms.user</type></resource></resourceset>")))
            {
                oJob.Complete(oJob.Workitems()["1"], "SIGN", true);
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("admin", oJob.Output("SIGNEDBY"));
            }
            Assert.StartsWith("1 ", Annotations(lDoc));
        }
    }
}
