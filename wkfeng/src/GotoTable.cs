/*
 * Supplies the compiled lookup tables for an LALR parser: a goto table of 43 states by 11
 * nonterminal columns, and a table of 21 reductions. The constructor fills both once. A caller
 * passes a one-based reduction ID, and the reduction table turns it into a symbol count and a rule
 * number. That rule number, together with a state, selects the goto entry. Cells that are never
 * set explicitly keep action type 0 and Id 0.
 */
using Renrato.Parser.Base;

namespace wkfeng
{
	/// <summary>
	/// GoToTable class for LALR Parser compiled code
	/// </summary>
	public class GoToTable : IGotoTable
	{
		/// <summary>
		/// Builds the goto table before the reduction table, though neither depends on the other.
		/// Both arrays already exist here, because field initializers run before the constructor
		/// body.
		/// </summary>
		public GoToTable()
		{
			BuildGoToTable();
			BuildReductionTable();
		}

		/// <summary>
		/// Entry k describes reduction ID k+1. SymbolCount is the rule's symbol count, and RuleID
		/// is the RuleEnum value that later picks the goto column. Several entries share one rule,
		/// such as rSQL for reduction IDs 2 to 4.
		/// </summary>
		private void BuildReductionTable()
		{
			// The elements are structs, so assigning through the array index updates the stored
			// element in place.
			mReduceTable[0].SymbolCount = 1;
			mReduceTable[0].RuleID = (int)RuleEnum.rStart;

			mReduceTable[1].SymbolCount = 1;
			mReduceTable[1].RuleID = (int)RuleEnum.rSQL;

			mReduceTable[2].SymbolCount = 1;
			mReduceTable[2].RuleID = (int)RuleEnum.rSQL;

			mReduceTable[3].SymbolCount = 1;
			mReduceTable[3].RuleID = (int)RuleEnum.rSQL;

			mReduceTable[4].SymbolCount = 3;
			mReduceTable[4].RuleID = (int)RuleEnum.rFilterExp;

			mReduceTable[5].SymbolCount = 1;
			mReduceTable[5].RuleID = (int)RuleEnum.rFilterExp;

			mReduceTable[6].SymbolCount = 3;
			mReduceTable[6].RuleID = (int)RuleEnum.rCondition;

			mReduceTable[7].SymbolCount = 3;
			mReduceTable[7].RuleID = (int)RuleEnum.rCondition;

			mReduceTable[8].SymbolCount = 3;
			mReduceTable[8].RuleID = (int)RuleEnum.rAttribute;

			mReduceTable[9].SymbolCount = 3;
			mReduceTable[9].RuleID = (int)RuleEnum.rAssignExp;

			mReduceTable[10].SymbolCount = 6;
			mReduceTable[10].RuleID = (int)RuleEnum.rUpdateData;

			mReduceTable[11].SymbolCount = 4;
			mReduceTable[11].RuleID = (int)RuleEnum.rUpdateData;

			mReduceTable[12].SymbolCount = 5;
			mReduceTable[12].RuleID = (int)RuleEnum.rUpdateData;

			mReduceTable[13].SymbolCount = 3;
			mReduceTable[13].RuleID = (int)RuleEnum.rUpdateData;

			mReduceTable[14].SymbolCount = 3;
			mReduceTable[14].RuleID = (int)RuleEnum.rAssignments;

			mReduceTable[15].SymbolCount = 1;
			mReduceTable[15].RuleID = (int)RuleEnum.rAssignments;

			mReduceTable[16].SymbolCount = 1;
			mReduceTable[16].RuleID = (int)RuleEnum.rTableName;

			mReduceTable[17].SymbolCount = 1;
			mReduceTable[17].RuleID = (int)RuleEnum.rFieldName;

			mReduceTable[18].SymbolCount = 5;
			mReduceTable[18].RuleID = (int)RuleEnum.rDeleteData;

			mReduceTable[19].SymbolCount = 3;
			mReduceTable[19].RuleID = (int)RuleEnum.rDeleteData;

			mReduceTable[20].SymbolCount = 3;
			mReduceTable[20].RuleID = (int)RuleEnum.rDeleteData;
		}

		private void BuildGoToTable()
		{
			int i, j;

			// The bounds 42 and 10 are n_states - 1 and n_nonterminals - 1, so every cell is reset
			// to action type 0, Id 0 before the nonzero entries are written.
			for (i=0; i<=42; i++)
			{
				for (j=0; j<=10; j++)
				{
					mGotoTable[i, j].ActionType = 0;
					mGotoTable[i, j].Id = 0;
				}
			}

			// Each explicit cell gets action type 1, cast to ActionTypeEnum, and a target Id. The
			// row is the state and the column is the RuleEnum value.
			mGotoTable[0, 2].ActionType = (ActionTypeEnum)1;
			mGotoTable[0, 2].Id = 6;

			mGotoTable[0, 3].ActionType = (ActionTypeEnum)1;
			mGotoTable[0, 3].Id = 7;

			mGotoTable[0, 4].ActionType = (ActionTypeEnum)1;
			mGotoTable[0, 4].Id = 8;

			mGotoTable[0, 6].ActionType = (ActionTypeEnum)1;
			mGotoTable[0, 6].Id = 9;

			mGotoTable[0, 8].ActionType = (ActionTypeEnum)1;
			mGotoTable[0, 8].Id = 10;

			mGotoTable[0, 10].ActionType = (ActionTypeEnum)1;
			mGotoTable[0, 10].Id = 11;

			mGotoTable[4, 9].ActionType = (ActionTypeEnum)1;
			mGotoTable[4, 9].Id = 16;

			mGotoTable[12, 2].ActionType = (ActionTypeEnum)1;
			mGotoTable[12, 2].Id = 6;

			mGotoTable[12, 3].ActionType = (ActionTypeEnum)1;
			mGotoTable[12, 3].Id = 7;

			mGotoTable[12, 6].ActionType = (ActionTypeEnum)1;
			mGotoTable[12, 6].Id = 21;

			mGotoTable[13, 9].ActionType = (ActionTypeEnum)1;
			mGotoTable[13, 9].Id = 22;

			mGotoTable[17, 0].ActionType = (ActionTypeEnum)1;
			mGotoTable[17, 0].Id = 26;

			mGotoTable[17, 5].ActionType = (ActionTypeEnum)1;
			mGotoTable[17, 5].Id = 27;

			mGotoTable[17, 7].ActionType = (ActionTypeEnum)1;
			mGotoTable[17, 7].Id = 28;

			mGotoTable[20, 2].ActionType = (ActionTypeEnum)1;
			mGotoTable[20, 2].Id = 6;

			mGotoTable[20, 3].ActionType = (ActionTypeEnum)1;
			mGotoTable[20, 3].Id = 31;

			mGotoTable[24, 0].ActionType = (ActionTypeEnum)1;
			mGotoTable[24, 0].Id = 33;

			mGotoTable[24, 5].ActionType = (ActionTypeEnum)1;
			mGotoTable[24, 5].Id = 27;

			mGotoTable[24, 7].ActionType = (ActionTypeEnum)1;
			mGotoTable[24, 7].Id = 28;

			mGotoTable[32, 2].ActionType = (ActionTypeEnum)1;
			mGotoTable[32, 2].Id = 6;

			mGotoTable[32, 3].ActionType = (ActionTypeEnum)1;
			mGotoTable[32, 3].Id = 7;

			mGotoTable[32, 6].ActionType = (ActionTypeEnum)1;
			mGotoTable[32, 6].Id = 37;

			mGotoTable[34, 2].ActionType = (ActionTypeEnum)1;
			mGotoTable[34, 2].Id = 6;

			mGotoTable[34, 3].ActionType = (ActionTypeEnum)1;
			mGotoTable[34, 3].Id = 7;

			mGotoTable[34, 6].ActionType = (ActionTypeEnum)1;
			mGotoTable[34, 6].Id = 39;

			mGotoTable[35, 5].ActionType = (ActionTypeEnum)1;
			mGotoTable[35, 5].Id = 40;

			mGotoTable[35, 7].ActionType = (ActionTypeEnum)1;
			mGotoTable[35, 7].Id = 28;

			mGotoTable[38, 2].ActionType = (ActionTypeEnum)1;
			mGotoTable[38, 2].Id = 6;

			mGotoTable[38, 3].ActionType = (ActionTypeEnum)1;
			mGotoTable[38, 3].Id = 7;

			mGotoTable[38, 6].ActionType = (ActionTypeEnum)1;
			mGotoTable[38, 6].Id = 42;
		}

		/// <summary>
		/// Returns the symbol count of a one-based reduction ID: ID 11 reads mReduceTable[10] and
		/// returns 6. ID 0, or any ID above 21, falls outside the array and throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int GetRuleoperatorcount(int plReductionID)
		{
			return mReduceTable[plReductionID - 1].SymbolCount;
		}

		/// <summary>
		/// Maps the reduction to its rule column, then reads the goto cell for the given state.
		/// Example: state 0 with reduction 2 reads mReduceTable[1].RuleID = rSQL = 8 and returns
		/// mGotoTable[0, 8], which is action type 1 with Id 10. A state outside 0 to 42 throws
		/// IndexOutOfRangeException, and an unset cell comes back as action type 0, Id 0.
		/// </summary>
		public ActionInfo GetValue(int plState, int plReductionID)
		{
			int c;
			c = mReduceTable[plReductionID - 1].RuleID;
			return mGotoTable[plState, c];
		}

		private struct ReductionInfo
		{
			public int SymbolCount;
			public int RuleID;
		}
		/// <summary>
		/// Values 0 to 10 are the goto table's column indices, matching n_nonterminals = 11.
		/// Renumbering them would misdirect every goto lookup.
		/// </summary>
		public enum RuleEnum
		{
			rAssignments			= 0,
			rStart					= 1,
			rAttribute				= 2,
			rCondition				= 3,
			rDeleteData				= 4,
			rAssignExp				= 5,
			rFilterExp				= 6,
			rFieldName				= 7,
			rSQL					= 8,
			rTableName				= 9,
			rUpdateData				= 10
		}

		private ActionInfo[,] mGotoTable = new ActionInfo[n_states, n_nonterminals];
		private ReductionInfo[] mReduceTable = new ReductionInfo[n_reductions];
		private const int n_states = 43;
		private const int n_nonterminals = 11;
		private const int n_reductions = 21;
	}
}
