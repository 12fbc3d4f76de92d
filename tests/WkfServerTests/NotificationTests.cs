using System.IO;
using DmsTests;
using Xunit;

namespace WkfServerTests
{
    public class NotificationTests
    {
        // A message with an attachment is saved, sent internally and e-mailed to the SMTP sink.
        [Fact]
        public void MessageWithAttachmentIsSavedSentAndMailed()
        {
            using (SmtpSink oSink = new SmtpSink())
            {
                string sIni = ServerRun.WriteIni(ServerRun.NewWorkflowDB("wkfsrv_job6"), "MYSQL", oSink.Host, oSink.Port);
                string sFile = Path.Combine(Path.GetDirectoryName(sIni), "note.txt");
                File.WriteAllText(sFile, "attached text of the note");

                ServerRun oRun = ServerRun.Run(sIni, "mail someone@example.org \"Approval needed\" \"Please approve\" \"" + sFile + "\"");

                Assert.True(oRun.ExitCode == 0, oRun.Output + oRun.Error);
                Assert.Matches("message [0-9]+ sent=True emailed=True attachments=1", oRun.Output);
                Assert.Single(oSink.Messages);
                Assert.Contains("Subject: Approval needed", oSink.Messages[0]);
                // the attachment keeps its file name and MIME type
                Assert.Matches("(?i)content-type: text/plain; name=\"?note\\.txt", oSink.Messages[0]);
                // the attachment keeps its body (base64 of "attached text of the note")
                Assert.Contains("YXR0YWNoZWQgdGV4dCBvZiB0aGUgbm90ZQ==", oSink.Messages[0].Replace("\r", "").Replace("\n", ""));
            }
        }
    }
}
