using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace WkfServerTests
{
    /// <summary>
    /// Process instances of the definitions in definitions.sql, run by the server with the activities of
    /// Activities.dll and the DMS service: EndWorkflow queues its DMS job and completes, Wait keeps waiting.
    /// </summary>
    public class ProcessTests
    {
        internal const string OPEN_START = "67108865";
        private const string OPEN_RUNNING = "67108868";
        internal const string CLOSE_COMPLETED = "134217729";
        private const string CLOSE_TERMINATED = "134217730";
        internal const string CLOSE_SKIPPED = "134217732";

        internal static string NewIni(string psDB)
        {
            string sDB = ServerRun.NewWorkflowDB(psDB);
            ServerRun.Sql(sDB, File.ReadAllText(Path.Combine(ServerRun.RepoRoot, "tests", "WkfServerTests", "definitions.sql")));
            return ServerRun.WriteIni(sDB);
        }

        internal static ServerRun Run(string psIni, string psCommands)
        {
            ServerRun oRun = ServerRun.Run(psIni, psCommands);
            Assert.True(oRun.ExitCode == 0, oRun.Output + oRun.Error);
            return oRun;
        }

        internal static string StartProcess(string psIni, string psCommand)
        {
            ServerRun oRun = Run(psIni, psCommand);
            Match oMatch = Regex.Match(oRun.Output, "^process ([0-9]+)$", RegexOptions.Multiline);
            Assert.True(oMatch.Success, oRun.Output + oRun.Error);
            return oMatch.Groups[1].Value;
        }

        internal static string ProcessState(string psIni, string psID)
        {
            return Regex.Match(Run(psIni, "show " + psID).Output, "^process [0-9]+ state=([0-9]+)", RegexOptions.Multiline).Groups[1].Value;
        }

        /// <summary>ID (group 1) and state (group 2) of the activity instance of an activity.</summary>
        private static Match Task(string psIni, string psID, string psActivity)
        {
            return Regex.Match(Run(psIni, "tasks " + psID).Output, "^task ([0-9]+) activity=" + psActivity + " state=([0-9]+)", RegexOptions.Multiline);
        }

        // An instance of a published definition with two automatic activities and a condition
        // (Check.Level = 'high', the value Check leaves) runs to its end; state and parameters read back.
        [Fact]
        public void ProcessRunsThroughTwoAutomaticActivitiesToItsEnd()
        {
            string sIni = NewIni("wkfsrv_job2");
            string sID = StartProcess(sIni, "start 1 \"First order\" Amount=120 Requester=ann");

            string sShow = Run(sIni, "show " + sID).Output;
            Assert.Contains("process " + sID + " state=" + CLOSE_COMPLETED + " name=First order definition=1", sShow);
            Assert.Contains("param Amount=120", sShow);
            Assert.Contains("param Requester=ann", sShow);
            Assert.Equal(CLOSE_COMPLETED, Task(sIni, sID, "Check").Groups[2].Value);
            Assert.Equal(CLOSE_COMPLETED, Task(sIni, sID, "Archive").Groups[2].Value);
        }

        // Optional process parameters (definition 8: Attributes 0) given at the start are read back; one left out (a
        // number) is stored without a value.
        [Fact]
        public void OptionalParametersAreReadBack()
        {
            string sIni = NewIni("wkfsrv_job2o");
            string sShow = Run(sIni, "show " + StartProcess(sIni, "start 8 Order Price=120 Buyer=ann")).Output;
            Assert.Contains("param Price=120", sShow);
            Assert.Contains("param Buyer=ann", sShow);
            sShow = Run(sIni, "show " + StartProcess(sIni, "start 8 Order Buyer=bob")).Output;
            Assert.Matches("(?m)^param Price=\\r?$", sShow);
        }

        // A text parameter given as a variable reference ("[name]") at the start is stored with its value
        // and read back.
        [Fact]
        public void VariableReferenceParameterIsReadBack()
        {
            string sIni = NewIni("wkfsrv_job2v");
            string sShow = Run(sIni, "show " + StartProcess(sIni, "start 8 Order Buyer=[Requester]")).Output;
            Assert.Contains("param Buyer=[Requester]", sShow);
        }

        // An activity parameter keeps the fractional bounds of its definition in the activity instance.
        [Fact]
        public void ActivityParameterKeepsFractionalBounds()
        {
            string sIni = NewIni("wkfsrv_job2m");
            ServerRun.Sql("wkfsrv_job2m", "UPDATE tblActivityParamBag SET `Min` = 0.5, `Max` = 999.75 WHERE FKActivityID = 11 AND ParameterName = 'Amount';");
            StartProcess(sIni, "start 1 Order Amount=120 Requester=ann");
            Assert.Equal("0.5\t999.75", ServerRun.Sql("wkfsrv_job2m", "SELECT DISTINCT `Min`, `Max` FROM tblActivityInstanceData WHERE ParameterName = 'Amount';"));
        }

        // An unknown process parameter is refused and no instance is made.
        [Fact]
        public void UnknownParameterIsRefused()
        {
            string sIni = NewIni("wkfsrv_job2b");
            Assert.Contains("error Unknown process parameter Colour", Run(sIni, "start 1 Order Colour=red").Output);
            Assert.Contains("error no process 1", Run(sIni, "show 1").Output);
        }

        // A human task gets one workitem per allocated resource; one completes it (one response is
        // needed), the other workitem is skipped and the process goes on to its end.
        [Fact]
        public void HumanTaskIsCompletedByOneOfItsResources()
        {
            string sIni = NewIni("wkfsrv_job3");
            string sID = StartProcess(sIni, "start 4 Approval");

            string sWorkitems = Run(sIni, "workitems " + sID).Output;
            Match oAnn = Regex.Match(sWorkitems, "^workitem ([0-9]+) task=[0-9]+ resource=ann state=" + OPEN_START, RegexOptions.Multiline);
            Assert.True(oAnn.Success, sWorkitems);
            Assert.Matches("workitem [0-9]+ task=[0-9]+ resource=bob state=" + OPEN_START, sWorkitems);
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "complete " + oAnn.Groups[1].Value).Output);
            sWorkitems = Run(sIni, "workitems " + sID).Output;
            Assert.Contains("resource=ann state=" + CLOSE_COMPLETED, sWorkitems);
            Assert.Contains("resource=bob state=" + CLOSE_SKIPPED, sWorkitems);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));

            // a closed workitem is not completed again
            Assert.Contains("error Workitem " + oAnn.Groups[1].Value + " can not be completed in its state",
                Run(sIni, "complete " + oAnn.Groups[1].Value).Output);
        }

        // An XOR split takes the one transition whose condition holds; at the XOR join only pending
        // tasks of the split are skipped, the one that ran stays completed.
        [Fact]
        public void XorSplitChoosesByCondition()
        {
            string sIni = NewIni("wkfsrv_job4x");
            string sID = StartProcess(sIni, "start 2 Choice");
            Assert.Equal(CLOSE_COMPLETED, Task(sIni, sID, "High").Groups[2].Value);
            Assert.False(Task(sIni, sID, "Low").Success);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));
        }

        // An AND split opens both paths; the AND join goes on only when both are done (Left waits
        // until it is skipped).
        [Fact]
        public void AndJoinWaitsForBothPaths()
        {
            string sIni = NewIni("wkfsrv_job4a");
            string sID = StartProcess(sIni, "start 3 Parallel");
            Match oLeft = Task(sIni, sID, "Left");
            Assert.Equal(OPEN_RUNNING, oLeft.Groups[2].Value);
            Assert.Equal(CLOSE_COMPLETED, Task(sIni, sID, "Right").Groups[2].Value);
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "skip " + oLeft.Groups[1].Value).Output);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));
        }

        // An XOR join goes on with the first path of an AND split that reaches it; the task still
        // pending on the other path is skipped, the one that ran stays completed.
        [Fact]
        public void XorJoinSkipsOnlyThePendingTasksOfItsSplit()
        {
            string sIni = NewIni("wkfsrv_job4j");
            string sID = StartProcess(sIni, "start 7 First");
            Assert.Equal(CLOSE_SKIPPED, Task(sIni, sID, "Left").Groups[2].Value);
            Assert.Equal(CLOSE_COMPLETED, Task(sIni, sID, "Right").Groups[2].Value);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));
        }

        // Pause, resume and terminate a process instance.
        [Fact]
        public void PauseResumeTerminate()
        {
            string sIni = NewIni("wkfsrv_job5");
            string sID = StartProcess(sIni, "start 5 Hold");
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "pause " + sID).Output);
            Assert.Equal((67108868 | 0x20000000).ToString(), ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "resume " + sID).Output);
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "terminate " + sID).Output);
            Assert.Equal(CLOSE_TERMINATED, ProcessState(sIni, sID));
        }

        // Skipping the waiting activity lets the process go on to its end; a closed activity
        // instance is not skipped again.
        [Fact]
        public void SkippedActivityLetsTheProcessGoOn()
        {
            string sIni = NewIni("wkfsrv_job5b");
            string sID = StartProcess(sIni, "start 5 Hold");
            Match oHold = Task(sIni, sID, "Hold");
            Assert.Equal(OPEN_RUNNING, oHold.Groups[2].Value);
            Assert.False(Task(sIni, sID, "Done").Success);

            Assert.Contains("ok", Run(sIni, "skip " + oHold.Groups[1].Value).Output);
            Assert.Equal(CLOSE_SKIPPED, Task(sIni, sID, "Hold").Groups[2].Value);
            Assert.Equal(CLOSE_COMPLETED, Task(sIni, sID, "Done").Groups[2].Value);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));

            Assert.Contains("error Activity instance " + oHold.Groups[1].Value + " is not open", Run(sIni, "skip " + oHold.Groups[1].Value).Output);
        }

        // The DMS bridge's subscriber (the ini's [Subscribers]) is called at process start and before
        // the end (its events), not after the end.
        [Fact]
        public void SubscriberIsCalledAtStartAndEnd()
        {
            string sIni = NewIni("wkfsrv_job7");
            string sID = StartProcess(sIni, "start 1 Order Amount=5 Requester=ann");
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));

            string sLog = ServerRun.Log(sIni);
            Assert.Equal(2, Regex.Matches(sLog, "Subscriber Name: idmswkfbridge").Count);
            Assert.Equal(2, Regex.Matches(sLog, "Subscriber message...SENT").Count);
        }
    }
}
