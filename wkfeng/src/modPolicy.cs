/*
 * Applies bit-flag rules to state changes and actions for processes, tasks, workitems, splits,
 * threads, paths and messages, then persists the chosen states. Each Enforce...StateChangePolicy
 * method takes the current and requested state and returns the state to store, or a rejection
 * value when the move is not allowed. Each Enforce...ActionPolicy method returns VALID_ACTION,
 * SKIP_ACTION or INVALID_ACTION for an action in the current state. The Save... methods get the
 * matching data provider from the IWkfDataHandler and write the state. For processes, tasks and
 * workitems they pass a masked category plus the full value. No state is kept between calls.
 */
using WkfHelper;
namespace wkfeng
{
	internal static class modPolicy
	{
		public const int INVALID_STATE = 0;
		/// <summary>
		/// 0x6C000000 is the union of the open (0x04000000), close (0x08000000) and error
		/// (0x60000000, which includes pause 0x20000000) bits of the enums below. ANDing with it
		/// keeps the category and drops the low sub-state bits; e.g. 0x04000004 (open running)
		/// masks to 0x04000000.
		/// </summary>
		private const int STATE_MASK = 1811939328;
		/// <summary>
		/// These three serve as result codes of the action policies and as bit masks (bit 1, bit 2)
		/// on the raw states tested by the message, split, thread and path policies.
		/// </summary>
		public const int VALID_ACTION = 1;
		public const int INVALID_ACTION = 0;
		public const int SKIP_ACTION = 2;
		/// <summary>
		/// Action codes overlap across entities (start-process, allocate-resource and execute-task
		/// are all 1), so a code only has meaning inside the policy method for its entity.
		/// </summary>
		public const int ACTION_STARTPROCESS = 1;
		public const int ACTION_INVOKEPROCESS = 2;
		public const int ACTION_ALLOCATERESOURCE = 1;
		public const int ACTION_EXECUTETASK = 1;
		public const int ACTION_ACKNOWLEDGE_WORKITEM = 2;
		/// <summary>
		/// Returns peNewState when its VALID_ACTION bit is set, otherwise INVALID_STATE. Masking
		/// with INVALID_STATE (0) always gives 0, so the current state never changes the result;
		/// e.g. new 3 returns 3, new 2 returns 0.
		/// </summary>
		internal static int EnforceMessageStateChangePolicy(int peCurrentState, int peNewState)
		{
			int s = INVALID_STATE;
			if ((peCurrentState & INVALID_STATE) == INVALID_STATE && (peNewState & VALID_ACTION) == VALID_ACTION)
			{
				s = peNewState;
			}
			return s;
		}
		/// <summary>
		/// Rules, in order: an error state may go back to open or be replaced. A paused state may
		/// gain error, resume or be replaced. An open state may step Start to Enabled to Running
		/// and toggle between Running and Suspended, may gain error or pause, or may take any other
		/// new state. A current state with none of these bits, e.g. closed, returns 0, meaning
		/// rejected.
		/// </summary>
		internal static int EnforceProcessStateChangePolicy(int peCurrentState, int peNewState)
		{
			EnumProcessState s = (EnumProcessState)0;
			// Error must be tested before pause: wisError (0x60000000) contains the pause bit
			// (0x20000000), so every error state would also pass the pause test.
			if ((peCurrentState & (int)EnumProcessState.wisError) == (int)EnumProcessState.wisError)
			{
				if ((peNewState & (int)EnumProcessState.wisopen) == (int)EnumProcessState.wisopen)
				{
					// XOR strips both error bits and restores the state underneath; e.g.
					// 0x64000004 (running with error) becomes 0x04000004. A bare wisError becomes
					// 0, so the call returns 0.
					s = (EnumProcessState)(peCurrentState ^ (int)EnumProcessState.wisError);
				}
				else
				{
					s = (EnumProcessState)peNewState;
				}
			}
			else if ((peCurrentState & (int)EnumProcessState.wisPause) == (int)EnumProcessState.wisPause)
			{
				if ((peNewState & (int)EnumProcessState.wisError) == (int)EnumProcessState.wisError)
				{
					// OR adds the remaining error bit while keeping the pause and sub-state bits;
					// e.g. 0x24000004 becomes 0x64000004.
					s = (EnumProcessState)(peCurrentState | (int)EnumProcessState.wisError);
				}
				else if ((peNewState & (int)EnumProcessState.wisopen) == (int)EnumProcessState.wisopen)
				{
					// Clearing pause restores the open sub-state, e.g. 0x24000004 becomes
					// 0x04000004. A bare wisPause clears to 0, and the check below substitutes
					// wisOpenStart.
					s = (EnumProcessState)(peCurrentState ^ (int)EnumProcessState.wisPause);
					if ((int)s == 0)
					{
						s = EnumProcessState.wisOpenStart;
					}
				}
				else
				{
					s = (EnumProcessState)peNewState;
				}
			}
			else if ((peCurrentState & (int)EnumProcessState.wisopen) == (int)EnumProcessState.wisopen)
			{
				if ((peNewState & (int)EnumProcessState.wisopen) == (int)EnumProcessState.wisopen)
				{
					// Only these four exact open-to-open moves pass. Anything else, including
					// repeating the same sub-state or going from Start straight to Running, leaves
					// s at 0.
					if (peCurrentState == (int)EnumProcessState.wisOpenStart && peNewState == (int)EnumProcessState.wisOpenEnabled)
					{
						s = (EnumProcessState)peNewState;
					}
					else if (peCurrentState == (int)EnumProcessState.wisOpenEnabled && peNewState == (int)EnumProcessState.wisOpenRunning)
					{
						s = (EnumProcessState)peNewState;
					}
					else if (peCurrentState == (int)EnumProcessState.wisOpenRunning && peNewState == (int)EnumProcessState.wisOpenSuspended)
					{
						s = (EnumProcessState)peNewState;
					}
					else if (peCurrentState == (int)EnumProcessState.wisOpenSuspended && peNewState == (int)EnumProcessState.wisOpenRunning)
					{
						s = (EnumProcessState)peNewState;
					}
				}
				else if ((peNewState & (int)EnumProcessState.wisError) == (int)EnumProcessState.wisError)
				{
					// Error is checked before pause here too; the open sub-state bits are kept,
					// e.g. 0x04000008 becomes 0x64000008.
					s = (EnumProcessState)(peCurrentState | (int)EnumProcessState.wisError);
				}
				else if ((peNewState & (int)EnumProcessState.wisPause) == (int)EnumProcessState.wisPause)
				{
					s = (EnumProcessState)(peCurrentState | (int)EnumProcessState.wisPause);
				}
				else
				{
					// A new state with none of the open, error or pause bits, such as a close
					// state, replaces the current one outright.
					s = (EnumProcessState)peNewState;
				}
			}
			return (int)s;
		}
		/// <summary>
		/// Same rules and order as the process policy, applied to EnumTaskState, whose values match
		/// EnumProcessState bit for bit.
		/// </summary>
		internal static int EnforceTaskStateChangePolicy(int peCurrentState, int peNewState)
		{
			int s = INVALID_STATE;
			if ((peCurrentState & (int)EnumTaskState.aisError) == (int)EnumTaskState.aisError)
			{
				if ((peNewState & (int)EnumTaskState.aisOpen) == (int)EnumTaskState.aisOpen)
				{
					s = peCurrentState ^ (int)EnumTaskState.aisError;
				}
				else
				{
					s = peNewState;
				}
			}
			else if ((peCurrentState & (int)EnumTaskState.aisPause) == (int)EnumTaskState.aisPause)
			{
				if ((peNewState & (int)EnumTaskState.aisError) == (int)EnumTaskState.aisError)
				{
					s = peCurrentState | (int)EnumTaskState.aisError;
				}
				else if ((peNewState & (int)EnumTaskState.aisOpen) == (int)EnumTaskState.aisOpen)
				{
					s = peCurrentState ^ (int)EnumTaskState.aisPause;
					if (s == 0)
					{
						s = (int)EnumTaskState.aisOpenStart;
					}
				}
				else
				{
					s = peNewState;
				}
			}
			else if ((peCurrentState & (int)EnumTaskState.aisOpen) == (int)EnumTaskState.aisOpen)
			{
				if ((peNewState & (int)EnumTaskState.aisOpen) == (int)EnumTaskState.aisOpen)
				{
					if (peCurrentState == (int)EnumTaskState.aisOpenStart && peNewState == (int)EnumTaskState.aisOpenEnabled)
					{
						s = peNewState;
					}
					else if (peCurrentState == (int)EnumTaskState.aisOpenEnabled && peNewState == (int)EnumTaskState.aisOpenRunning)
					{
						s = peNewState;
					}
					else if (peCurrentState == (int)EnumTaskState.aisOpenRunning && peNewState == (int)EnumTaskState.aisOpenSuspended)
					{
						s = peNewState;
					}
					else if (peCurrentState == (int)EnumTaskState.aisOpenSuspended && peNewState == (int)EnumTaskState.aisOpenRunning)
					{
						s = peNewState;
					}
				}
				else if ((peNewState & (int)EnumTaskState.aisError) == (int)EnumTaskState.aisError)
				{
					s = peCurrentState | (int)EnumTaskState.aisError;
				}
				else if ((peNewState & (int)EnumTaskState.aisPause) == (int)EnumTaskState.aisPause)
				{
					s = peCurrentState | (int)EnumTaskState.aisPause;
				}
				else
				{
					s = peNewState;
				}
			}
			return s;
		}
		/// <summary>
		/// Same rules and order as the process policy, applied to the EnumWorkitemState flags; the
		/// result is 0 when no rule matches.
		/// </summary>
		internal static int EnforceWorkitemStateChangePolicy(int peCurrentState, int peNewState)
		{
			EnumWorkitemState s = (EnumWorkitemState)0;
			if ((peCurrentState & (int)EnumWorkitemState.wsError) == (int)EnumWorkitemState.wsError)
			{
				if ((peNewState & (int)EnumWorkitemState.wsOpen) == (int)EnumWorkitemState.wsOpen)
				{
					s = (EnumWorkitemState)(peCurrentState ^ (int)EnumWorkitemState.wsError);
				}
				else
				{
					s = (EnumWorkitemState)peNewState;
				}
			}
			else if ((peCurrentState & (int)EnumWorkitemState.wsPause) == (int)EnumWorkitemState.wsPause)
			{
				if ((peNewState & (int)EnumWorkitemState.wsError) == (int)EnumWorkitemState.wsError)
				{
					s = (EnumWorkitemState)(peCurrentState | (int)EnumWorkitemState.wsError);
				}
				else if ((peNewState & (int)EnumWorkitemState.wsOpen) == (int)EnumWorkitemState.wsOpen)
				{
					s = (EnumWorkitemState)(peCurrentState ^ (int)EnumWorkitemState.wsPause);
					if ((int)s == 0)
					{
						s = EnumWorkitemState.wsOpenStart;
					}
				}
				else
				{
					s = (EnumWorkitemState)peNewState;
				}
			}
			else if ((peCurrentState & (int)EnumWorkitemState.wsOpen) == (int)EnumWorkitemState.wsOpen)
			{
				if ((peNewState & (int)EnumWorkitemState.wsOpen) == (int)EnumWorkitemState.wsOpen)
				{
					if (peCurrentState == (int)EnumWorkitemState.wsOpenStart && peNewState == (int)EnumWorkitemState.wsOpenEnabled)
					{
						s = (EnumWorkitemState)peNewState;
					}
					else if (peCurrentState == (int)EnumWorkitemState.wsOpenEnabled && peNewState == (int)EnumWorkitemState.wsOpenRunning)
					{
						s = (EnumWorkitemState)peNewState;
					}
					else if (peCurrentState == (int)EnumWorkitemState.wsOpenRunning && peNewState == (int)EnumWorkitemState.wsOpenSuspended)
					{
						s = (EnumWorkitemState)peNewState;
					}
					else if (peCurrentState == (int)EnumWorkitemState.wsOpenSuspended && peNewState == (int)EnumWorkitemState.wsOpenRunning)
					{
						s = (EnumWorkitemState)peNewState;
					}
				}
				else if ((peNewState & (int)EnumWorkitemState.wsError) == (int)EnumWorkitemState.wsError)
				{
					s = (EnumWorkitemState)(peCurrentState | (int)EnumWorkitemState.wsError);
				}
				else if ((peNewState & (int)EnumWorkitemState.wsPause) == (int)EnumWorkitemState.wsPause)
				{
					s = (EnumWorkitemState)(peCurrentState | (int)EnumWorkitemState.wsPause);
				}
				else
				{
					s = (EnumWorkitemState)peNewState;
				}
			}
			return (int)s;
		}
		/// <summary>
		/// A split starting from INVALID_STATE accepts any new state carrying bit 1 or bit 2. One
		/// with bit 1 may only move to a state with bit 2. Everything else returns aisClose rather
		/// than 0; e.g. current 1, new 1 returns aisClose.
		/// </summary>
		internal static int EnforceSplitStateChangePolicy(int peCurrentState, int peNewState)
		{
			EnumSplitState s = EnumSplitState.aisClose;
			if (peCurrentState == INVALID_STATE)
			{
				if ((peNewState & VALID_ACTION) == VALID_ACTION)
				{
					s = (EnumSplitState)peNewState;
				}
				else if ((peNewState & SKIP_ACTION) == SKIP_ACTION)
				{
					s = (EnumSplitState)peNewState;
				}
			}
			else if ((peCurrentState & VALID_ACTION) == VALID_ACTION && (peNewState & SKIP_ACTION) == SKIP_ACTION)
			{
				s = (EnumSplitState)peNewState;
			}
			return (int)s;
		}
		/// <summary>
		/// Threads toggle: a current state with bit 2 accepts a new state with bit 1, and one with
		/// only bit 1 accepts a new state with bit 2. A current state holding both bits takes the
		/// first branch. Rejections return tsInactive.
		/// </summary>
		internal static int EnforceThreadStateChangePolicy(int peCurrentState, int peNewState)
		{
			EnumThreadState s = EnumThreadState.tsInactive;
			if ((peCurrentState & SKIP_ACTION) == SKIP_ACTION)
			{
				if ((peNewState & VALID_ACTION) == VALID_ACTION)
				{
					s = (EnumThreadState)peNewState;
				}
			}
			else if ((peCurrentState & VALID_ACTION) == VALID_ACTION && (peNewState & SKIP_ACTION) == SKIP_ACTION)
			{
				s = (EnumThreadState)peNewState;
			}
			return (int)s;
		}
		/// <summary>
		/// A path only moves from a state with bit 1 to one with bit 2; any other pair returns 0.
		/// </summary>
		internal static int EnforcePathStateChangePolicy(int peCurrentState, int peNewState)
		{
			EnumPathState s = (EnumPathState)0;
			if ((peCurrentState & VALID_ACTION) == VALID_ACTION && (peNewState & SKIP_ACTION) == SKIP_ACTION)
			{
				s = (EnumPathState)peNewState;
			}
			return (int)s;
		}
		/// <summary>
		/// Nothing is allowed while paused or in error. Open-enabled permits ACTION_STARTPROCESS
		/// and open-running permits ACTION_INVOKEPROCESS. Every other state or action returns
		/// INVALID_ACTION.
		/// </summary>
		internal static int EnforceProcessActionPolicy(int peCurrentState, int peAction)
		{
			int s = INVALID_ACTION;
			if ((peCurrentState & (int)EnumProcessState.wisError) != (int)EnumProcessState.wisError && (peCurrentState & (int)EnumProcessState.wisPause) != (int)EnumProcessState.wisPause)
			{
				if ((peCurrentState & (int)EnumProcessState.wisopen) == (int)EnumProcessState.wisopen)
				{
					if (peCurrentState == (int)EnumProcessState.wisOpenEnabled)
					{
						if (peAction == ACTION_STARTPROCESS)
						{
							s = VALID_ACTION;
						}
					}
					else if (peCurrentState == (int)EnumProcessState.wisOpenRunning)
					{
						if (peAction == ACTION_INVOKEPROCESS)
						{
							s = VALID_ACTION;
						}
					}
				}
			}
			return s;
		}
		/// <summary>
		/// Paused or error states allow nothing. Open-start permits ACTION_ALLOCATERESOURCE and
		/// open-running permits ACTION_EXECUTETASK; both are 1, so the state decides which is
		/// meant. Open-enabled and open-suspended permit nothing.
		/// </summary>
		internal static int EnforceTaskActionPolicy(int peCurrentState, int peAction)
		{
			int s = INVALID_ACTION;
			if ((peCurrentState & (int)EnumTaskState.aisError) != (int)EnumTaskState.aisError && (peCurrentState & (int)EnumTaskState.aisPause) != (int)EnumTaskState.aisPause)
			{
				if ((peCurrentState & (int)EnumTaskState.aisOpen) == (int)EnumTaskState.aisOpen)
				{
					if (peCurrentState == (int)EnumTaskState.aisOpenStart)
					{
						if (peAction == ACTION_ALLOCATERESOURCE)
						{
							s = VALID_ACTION;
						}
					}
					else if (peCurrentState != (int)EnumTaskState.aisOpenEnabled)
					{
						if (peCurrentState == (int)EnumTaskState.aisOpenRunning)
						{
							if (peAction == ACTION_EXECUTETASK)
							{
								s = VALID_ACTION;
							}
						}
					}
				}
				else if ((peCurrentState & (int)EnumTaskState.aisClose) == (int)EnumTaskState.aisClose)
				{
					// A skipped task yields SKIP_ACTION whatever peAction is; other close states
					// stay INVALID_ACTION.
					if (peCurrentState == (int)EnumTaskState.aisCloseSkipped)
					{
						s = SKIP_ACTION;
					}
				}
			}
			return s;
		}
		/// <summary>
		/// For an open workitem that is not paused or in error, ACTION_EXECUTETASK is valid in
		/// every open sub-state and ACTION_ACKNOWLEDGE_WORKITEM only in wsOpenStart. A skipped
		/// closed workitem answers ACTION_EXECUTETASK with SKIP_ACTION.
		/// </summary>
		internal static int EnforceWorkitemActionPolicy(int peCurrentState, int peAction)
		{
			int s = INVALID_ACTION;
			if ((peCurrentState & (int)EnumWorkitemState.wsError) != (int)EnumWorkitemState.wsError && (peCurrentState & (int)EnumWorkitemState.wsPause) != (int)EnumWorkitemState.wsPause)
			{
				if ((peCurrentState & (int)EnumWorkitemState.wsOpen) == (int)EnumWorkitemState.wsOpen)
				{
					if (peAction == ACTION_EXECUTETASK)
					{
						s = VALID_ACTION;
					}
					if (peCurrentState == (int)EnumWorkitemState.wsOpenStart)
					{
						if (peAction == ACTION_ACKNOWLEDGE_WORKITEM)
						{
							s = VALID_ACTION;
						}
					}
				}
				else if ((peCurrentState & (int)EnumWorkitemState.wsClose) == (int)EnumWorkitemState.wsClose)
				{
					if (peCurrentState == (int)EnumWorkitemState.wsCloseSkipped)
					{
						if (peAction == ACTION_EXECUTETASK)
						{
							s = SKIP_ACTION;
						}
					}
				}
			}
			return s;
		}
		/// <summary>
		/// Passes the category (peState &amp; STATE_MASK) and the full state. The boolean is true
		/// only when peState is exactly wisPause or exactly wisError, since x ^ y is 0 only when x
		/// == y. E.g. bare 0x20000000 sends (0x20000000, 0x20000000, true), while paused running
		/// 0x24000004 sends (0x24000000, 0x24000004, false).
		/// </summary>
		internal static bool SaveProcessState(IWkfDataHandler poDataProvider, int plProcessID, int peState)
		{
			bool s = false;
			IProcInstanceDP oDP = (IProcInstanceDP)poDataProvider.GetDataSource(DataSourceEnum.dsProcessInstance);
			if ((peState & (int)EnumProcessState.wisPause) == (int)EnumProcessState.wisPause || (peState & (int)EnumProcessState.wisError) == (int)EnumProcessState.wisError)
			{
				if ((peState ^ (int)EnumProcessState.wisPause) != 0 && (peState ^ (int)EnumProcessState.wisError) != 0)
				{
					s = oDP.ChangeWIState(plProcessID, peState & STATE_MASK, peState, false);
				}
				else
				{
					s = oDP.ChangeWIState(plProcessID, peState & STATE_MASK, peState, true);
				}
			}
			else
			{
				s = oDP.ChangeWIState(plProcessID, peState & STATE_MASK, peState, false);
			}
			return s;
		}
		/// <summary>
		/// Same masking and flag rule as SaveProcessState, using the task enum, with psNote passed
		/// through to the provider.
		/// </summary>
		internal static bool SaveTaskState(IWkfDataHandler poDataProvider, int plTaskID, int peState, string psNote)
		{
			bool s = false;
			IActivityInstanceDP oDP = (IActivityInstanceDP) poDataProvider.GetDataSource( DataSourceEnum.dsActivityInstance);
			if ((peState & (int)EnumTaskState.aisPause) == (int)EnumTaskState.aisPause || (peState & (int)EnumTaskState.aisError) == (int)EnumTaskState.aisError)
			{
				if ((peState ^ (int)EnumTaskState.aisPause) != 0 && (peState ^ (int)EnumTaskState.aisError) != 0)
				{
					s = oDP.ChangeAIState(plTaskID, peState & STATE_MASK, peState, false, psNote);
				}
				else
				{
					s = oDP.ChangeAIState(plTaskID, peState & STATE_MASK, peState, true, psNote);
				}
			}
			else
			{
				s = oDP.ChangeAIState(plTaskID, peState & STATE_MASK, peState, false, psNote);
			}
			return s;
		}
		/// <summary>
		/// Same masking and flag rule as SaveProcessState, using the workitem flags.
		/// </summary>
		internal static bool SaveWorkitemState(IWkfDataHandler poDataProvider, int plWorkitemID, int peState)
		{
			bool s = false;
			IWorkitemsDP oDP = (IWorkitemsDP)poDataProvider.GetDataSource(DataSourceEnum.dsWorkitems);
			if ((peState & (int)EnumWorkitemState.wsPause) == (int)EnumWorkitemState.wsPause || (peState & (int)EnumWorkitemState.wsError) == (int)EnumWorkitemState.wsError)
			{
				if ((peState ^ (int)EnumWorkitemState.wsPause) != 0 && (peState ^ (int)EnumWorkitemState.wsError) != 0)
				{
					s = oDP.ChangeWorkitemState(plWorkitemID, peState & STATE_MASK, peState, false);
				}
				else
				{
					s = oDP.ChangeWorkitemState(plWorkitemID, peState & STATE_MASK, peState, true);
				}
			}
			else
			{
				s = oDP.ChangeWorkitemState(plWorkitemID, peState & STATE_MASK, peState, false);
			}
			return s;
		}
		/// <summary>
		/// Split, thread and path states go to their providers unmasked and with no flag.
		/// </summary>
		internal static bool SaveSplitState(IWkfDataHandler poDataProvider, int plSplitID, int peState)
		{
			ISplitInstanceDP oDP = (ISplitInstanceDP) poDataProvider.GetDataSource( DataSourceEnum.dsSplitInstance);
			return oDP.ChangeSIState(plSplitID, peState);
		}
		internal static bool SaveThreadState(IWkfDataHandler poDataProvider, string psThreadID, int peState)
		{
			IThreadInstanceDP oDP = (IThreadInstanceDP) poDataProvider.GetDataSource( DataSourceEnum.dsThreadInstance);
			return oDP.ChangeThreadState(psThreadID, peState);
		}
		internal static bool SavePathState(IWkfDataHandler poDataProvider, int plPathID, int peState)
		{
			IPathInstanceDP oDP = (IPathInstanceDP)poDataProvider.GetDataSource(DataSourceEnum.dsPathInstance);
			return oDP.ChangePathState(plPathID, peState);
		}
		/// <summary>
		/// High bits mark the category (open 0x04000000, close 0x08000000, pause 0x20000000, error
		/// 0x60000000). Low bits 1, 2, 4 and 8 pick the sub-state, so an open or close state is its
		/// category plus one low bit.
		/// </summary>
		internal enum EnumProcessState
		{
			wisopen = 67108864,
			wisClose = 134217728,
			wisPause = 536870912,
			wisError = 1610612736,
			wisOpenStart = 67108865,
			wisOpenEnabled = 67108866,
			wisOpenRunning = 67108868,
			wisOpenSuspended = 67108872,
			wisCloseCompleted = 134217729,
			wisCloseTerminated = 134217730,
			wisCloseSkipped = 134217732
		}
		/// <summary>
		/// Mirrors EnumProcessState value for value, so the task and process rules work on the same
		/// bit layout.
		/// </summary>
		internal enum EnumTaskState
		{
			aisOpen = 67108864,
			aisClose = 134217728,
			aisPause = 536870912,
			aisError = 1610612736,
			aisOpenStart = 67108865,
			aisOpenEnabled = 67108866,
			aisOpenRunning = 67108868,
			aisOpenSuspended = 67108872,
			aisCloseCompleted = 134217729,
			aisCloseTerminated = 134217730,
			aisCloseSkipped = 134217732
		}
	}
}
