/*
 * State changes of the engine's objects through ChangeState and the state-change policy (modPolicy):
 * the requested state is the one the policy weighs, whatever the status reason.
 */
using wkfeng;
using Xunit;

namespace WkfEngineTests
{
    public class StateChangeTests
    {
        [Fact]
        public void PausedTaskResumesAtItsStart()
        {
            var loTask = new CTask();

            Assert.True(loTask.ChangeState((int)EnumTaskState.aisOpenRunning, 0));
            Assert.Equal((int)EnumTaskState.aisOpenStart, loTask.TaskState);
        }

        [Fact]
        public void OpenTaskMovesOnlyToTheNextOpenState()
        {
            var loTask = new CTask();
            loTask.ChangeState((int)EnumTaskState.aisOpenRunning, 0);

            Assert.False(loTask.ChangeState((int)EnumTaskState.aisOpenSuspended, 0));
            Assert.Equal((int)EnumTaskState.aisOpenStart, loTask.TaskState);
            Assert.True(loTask.ChangeState((int)EnumTaskState.aisOpenEnabled, 0));
            Assert.Equal((int)EnumTaskState.aisOpenEnabled, loTask.TaskState);
        }

        [Fact]
        public void ErrorKeepsTheProcessSubState()
        {
            var loProcess = new CProcess();

            Assert.True(loProcess.ChangeState((int)EnumProcessState.wisError, (int)EnumProcessState.wisOpenRunning));
            Assert.Equal((int)(EnumProcessState.wisError | EnumProcessState.wisOpenStart), loProcess.ProcessState);
        }
    }
}
