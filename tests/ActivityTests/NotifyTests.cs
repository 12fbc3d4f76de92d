using System.Collections.Generic;
using DmsTests;
using wkfeng;
using Xunit;

namespace ActivityTests
{
    public class NotifyTests
    {
        private const string DEFINITION =
            "INSERT INTO tblProcessDef (ProcessDefID, ProcDefName, State, Priority, MajorVersion, MinorVersion) VALUES (70, 'Notice', 2, 0, 1, 0);" +
            "INSERT INTO tblSwitches (FKProcDefinitionID, SwitchID, SwitchType, DisplayName, SwitchProcDefID) VALUES (70, 701, 2, 'Start', 'S701'), (70, 702, 3, 'End', 'S702');" +
            "INSERT INTO tblActivities (ActivityID, FKProcDefinitionID, ActivityName, ActivityType, Priority, ActivityProcDefID, ActivityTypeMask, ClassID) VALUES (71, 70, 'Tell', 1, 0, 'A71', 0, 'Activities.Notify');" +
            "INSERT INTO tblActivityPropertyBag (ActivityPropertyID, FKActivityID, PropertyName, DisplayName, `Value`, DataType, Attributes, `Min`, `Max`, CreatorType) VALUES " +
            "(71, 71, 'TRIGGER', 'Trigger', '1', 2, 2, 0, 0, 0), (72, 71, 'NAME', 'Name', 'Tell', 1, 2, 0, 0, 0), (73, 71, 'MODE', 'Mode', 'email', 1, 2, 0, 0, 0)," +
            "(74, 71, 'SUBJECT', 'Subject', 'Order arrived', 1, 2, 0, 0, 0), (75, 71, 'MESSAGE_BODY', 'Message', 'Please look at the order', 1, 2, 0, 0, 0)," +
            "(76, 71, 'SENDER_LIST', 'Users', '<users><resource><id>5</id><type>dms.user</type><name>ann</name><email>ann@example.org</email></resource></users>', 1, 2, 0, 0, 0);" +
            "INSERT INTO tblTransitions (FKProcDefinitionID, TransitionID, TransitionProcDefID, FromNodeType, FKFromNodeID, ToNodeType, FKToNodeID, TransitionCondition) VALUES " +
            "(70, 71, 'T71', 2, 701, 1, 71, NULL), (70, 72, 'T72', 1, 71, 2, 702, NULL);";

        // The Notify activity of a process run by the server saves and sends an internal message to
        // the listed user and e-mails it to the SMTP sink.
        [Fact]
        public void A_user_gets_an_internal_message_and_an_email()
        {
            using (SmtpSink oSink = new SmtpSink())
            {
                string sIni = BridgeTests.NewServer("acts_wkf_notify", DEFINITION,
                    "[Smtp]\nServerName=" + oSink.Host + "\nServerPort=" + oSink.Port + "\nUserName=\nPassword=\n");
                CWkfEngine oEngine = BridgeTests.StartServer(sIni, false);
                try
                {
                    int lProcess = oEngine.StartProcess(70, "notice", "1", "admin", "dms.user", new Dictionary<string, object>());
                    Assert.True(lProcess > 0, oEngine.LastError);
                }
                finally
                {
                    oEngine.Stop();
                }

                // the message saved (outgoing, 1) and the one delivered to ann's inbox (incoming, 0)
                Assert.Equal("0 Order arrived: Please look at the order to ann\n1 Order arrived: Please look at the order to ann",
                    Dms.Sql("SELECT CONCAT(Direction, ' ', Subject, ': ', Message, ' to ', RecepientName) FROM tblMessages " +
                        "INNER JOIN tblMsgReceipent ON FKMessageID = MessageID ORDER BY Direction", "acts_wkf_notify"));
                Assert.Single(oSink.Messages);
                Assert.Contains("Subject: Order arrived", oSink.Messages[0]);
                Assert.Contains("ann@example.org", oSink.Messages[0]);
            }
        }

        // From the server's start: a message body with a template and a plain brace of its own is filled in
        // and the brace kept, not the activity stopped.
        [Fact]
        public void A_template_message_with_a_plain_brace_is_filled_in()
        {
            using (ServerJob oJob = new ServerJob("acts_wkf_notify_brace", "Activities.Notify", Dms.DocumentObject(), "MODE", "internal",
                "SUBJECT", "Order arrived", "MESSAGE_BODY", "Order {{\"\\0\",processid}} arrived {see the attachment}",
                "SENDER_LIST", "<users><resource><id>5</id><type>dms.user</type><name>ann</name><email>ann@example.org</email></resource></users>"))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("Order " + oJob.ProcessID + " arrived {see the attachment}",
                    Dms.Sql("SELECT DISTINCT Message FROM tblMessages", oJob.DB));
            }
        }

        // From the server's start: a template that names the same variable twice fills in both places.
        [Fact]
        public void A_template_naming_a_variable_twice_fills_both()
        {
            using (ServerJob oJob = new ServerJob("acts_wkf_notify_twice", "Activities.Notify", Dms.DocumentObject(), "MODE", "internal",
                "SUBJECT", "Order arrived", "MESSAGE_BODY", "Order {{\"\\0 or \\1\",processid,ProcessID}}",
                "SENDER_LIST", "<users><resource><id>5</id><type>dms.user</type><name>ann</name><email>ann@example.org</email></resource></users>"))
            {
                Assert.Equal(ServerJob.CLOSE_COMPLETED, oJob.State);
                Assert.Equal("Order " + oJob.ProcessID + " or " + oJob.ProcessID, Dms.Sql("SELECT DISTINCT Message FROM tblMessages", oJob.DB));
            }
        }

        // A repeated expression with a count (no loop object) repeats its variables' values in the message.
        [Fact]
        public void A_repeated_expression_with_a_count_fills_its_values()
        {
            string sIni = BridgeTests.NewServer("acts_wkf_notify_repeat", DEFINITION.Replace("'email'", "''").Replace("Please look at the order",
                "Please look at {{N:2\\\"\\\\0;\\\",resourcename}}"));
            CWkfEngine oEngine = BridgeTests.StartServer(sIni, false);
            try
            {
                Assert.True(oEngine.StartProcess(70, "notice", "1", "admin", "dms.user", new Dictionary<string, object>()) > 0, oEngine.LastError);
            }
            finally
            {
                oEngine.Stop();
            }

            Assert.Equal("Please look at ann;ann;", Dms.Sql("SELECT Message FROM tblMessages WHERE Direction = 1", "acts_wkf_notify_repeat"));
        }
    }
}
