using nordeVel;
using Xunit;

namespace DmsTests
{
    public class NordeVelTests
    {
        [Fact]
        public void SendMailReachesTheSmtpServer()
        {
            using (var sink = new SmtpSink())
            {
                var mail = new CSendMail { Sender = "wkf@example.org", Recipients = "a@example.org;b@example.org", Subject = "Approval", Message = "Please approve" };
                Assert.True(mail.Send(sink.Host, sink.Port, "", ""));
                Assert.Single(sink.Messages);
                Assert.Contains("Subject: Approval", sink.Messages[0]);
                Assert.Contains("Please approve", sink.Messages[0]);
            }
        }
    }
}
