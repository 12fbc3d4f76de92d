using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace WkfServerTests
{
    /// <summary>
    /// Process instances of the definitions in definitions.sql, run by the server. The activities'
    /// handlers (Activities.dll) are not in this build, so an activity stays open in error with a note
    /// until it is skipped; skipping lets the process go on along its transitions.
    /// </summary>
    public class ProcessTests
    {
        private const string OPEN_RUNNING = "67108868";
        private const string CLOSE_COMPLETED = "134217729";
        private const string CLOSE_TERMINATED = "134217730";
        private const string CLOSE_SKIPPED = "134217732";

        private static string NewIni(string psDB)
        {
            string sDB = ServerRun.NewWorkflowDB(psDB);
            ServerRun.Sql(sDB, File.ReadAllText(Path.Combine(ServerRun.RepoRoot, "tests", "WkfServerTests", "definitions.sql")));
            return ServerRun.WriteIni(sDB);
        }

        private static ServerRun Run(string psIni, string psCommands)
        {
            ServerRun oRun = ServerRun.Run(psIni, psCommands);
            Assert.True(oRun.ExitCode == 0, oRun.Output + oRun.Error);
            return oRun;
        }

        private static string StartProcess(string psIni, string psCommand)
        {
            Match oMatch = Regex.Match(Run(psIni, psCommand).Output, "^process ([0-9]+)$", RegexOptions.Multiline);
            Assert.True(oMatch.Success);
            return oMatch.Groups[1].Value;
        }

        private static string ProcessState(string psIni, string psID)
        {
            return Regex.Match(Run(psIni, "show " + psID).Output, "^process [0-9]+ state=([0-9]+)", RegexOptions.Multiline).Groups[1].Value;
        }

        /// <summary>ID and state of the activity instance of an activity, "" when there is none.</summary>
        private static Match Task(string psIni, string psID, string psActivity)
        {
            return Regex.Match(Run(psIni, "tasks " + psID).Output, "^task ([0-9]+) activity=" + psActivity + " state=([0-9]+)", RegexOptions.Multiline);
        }

        // Job 2: an instance of a published definition starts with its parameters, which read back, and
        // its first activity gets an activity instance.
        [Fact]
        public void ProcessStartsWithItsParameters()
        {
            string sIni = NewIni("wkfsrv_job2");
            string sID = StartProcess(sIni, "start 1 \"First order\" Amount=120 Requester=ann");

            string sShow = Run(sIni, "show " + sID).Output;
            Assert.Contains("name=First order definition=1", sShow);
            Assert.Contains("param Amount=120", sShow);
            Assert.Contains("param Requester=ann", sShow);
            Assert.True(Task(sIni, sID, "Check").Success);
        }

        // An unknown process parameter is refused and no instance is made.
        [Fact]
        public void UnknownParameterIsRefused()
        {
            string sIni = NewIni("wkfsrv_job2b");
            Assert.Contains("error Unknown process parameter Colour", Run(sIni, "start 1 Order Colour=red").Output);
            Assert.Contains("error no process 1", Run(sIni, "show 1").Output);
        }

        // Job 3, as far as this build goes: a human task needs the resource manager service
        // (DmsResourceManagerService, DmsUserMgr.dll in Services/); without it the task is kept in error
        // with the reason, and no workitem is made.
        [Fact]
        public void HumanTaskWithoutResourceManagerIsReported()
        {
            string sIni = NewIni("wkfsrv_job3");
            string sID = StartProcess(sIni, "start 4 Approval");
            Assert.Contains("activity=Approve state=" + (67108868 | 0x60000000) + " note=No resource manager service (DmsResourceManagerService)",
                Run(sIni, "tasks " + sID).Output);
            Assert.DoesNotContain("workitem ", Run(sIni, "workitems " + sID).Output);
        }

        // Job 5: pause, resume and terminate a process instance.
        [Fact]
        public void PauseResumeTerminate()
        {
            string sIni = NewIni("wkfsrv_job5");
            string sID = StartProcess(sIni, "start 1 Order Amount=10 Requester=bob");
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "pause " + sID).Output);
            Assert.Equal((67108868 | 0x20000000).ToString(), ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "resume " + sID).Output);
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "terminate " + sID).Output);
            Assert.Equal(CLOSE_TERMINATED, ProcessState(sIni, sID));
        }

        // Job 5 and 2: skipping the activities lets the process follow its transitions (the condition
        // Check.Amount > 100 holds for the definition's Amount of 150) to its end.
        [Fact]
        public void SkippedActivitiesLetTheProcessRunToItsEnd()
        {
            string sIni = NewIni("wkfsrv_job5b");
            string sID = StartProcess(sIni, "start 1 Order Amount=120 Requester=ann");

            Match oCheck = Task(sIni, sID, "Check");
            Assert.Contains("ok", Run(sIni, "skip " + oCheck.Groups[1].Value).Output);
            Assert.Equal(CLOSE_SKIPPED, Task(sIni, sID, "Check").Groups[2].Value);

            Match oArchive = Task(sIni, sID, "Archive");
            Assert.True(oArchive.Success);
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "skip " + oArchive.Groups[1].Value).Output);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));

            // a closed activity instance is not skipped again
            Assert.Contains("error Activity instance " + oCheck.Groups[1].Value + " is not open", Run(sIni, "skip " + oCheck.Groups[1].Value).Output);
        }

        // Job 4: an XOR split takes the one transition whose condition holds.
        [Fact]
        public void XorSplitChoosesByCondition()
        {
            string sIni = NewIni("wkfsrv_job4x");
            string sID = StartProcess(sIni, "start 2 Choice");
            Assert.Contains("ok", Run(sIni, "skip " + Task(sIni, sID, "Check").Groups[1].Value).Output);

            Match oHigh = Task(sIni, sID, "High");
            Assert.True(oHigh.Success);
            Assert.False(Task(sIni, sID, "Low").Success);

            Assert.Contains("ok", Run(sIni, "skip " + oHigh.Groups[1].Value).Output);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));
        }

        // Job 4: an AND split opens both paths; the AND join goes on only when both are done.
        [Fact]
        public void AndJoinWaitsForBothPaths()
        {
            string sIni = NewIni("wkfsrv_job4a");
            string sID = StartProcess(sIni, "start 3 Parallel");
            Match oLeft = Task(sIni, sID, "Left");
            Match oRight = Task(sIni, sID, "Right");
            Assert.True(oLeft.Success && oRight.Success);

            Assert.Contains("ok", Run(sIni, "skip " + oLeft.Groups[1].Value).Output);
            Assert.Equal(OPEN_RUNNING, ProcessState(sIni, sID));

            Assert.Contains("ok", Run(sIni, "skip " + oRight.Groups[1].Value).Output);
            Assert.Equal(CLOSE_COMPLETED, ProcessState(sIni, sID));
        }
    }
}
