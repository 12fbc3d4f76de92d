/*
 * Holds a fixed LR parse action table of 44 states by 15 terminal columns, filled once in the
 * constructor and only read after that. A parser asks GetValue for the entry at its current state
 * and lookahead terminal, and gets back Shift, Reduce, Accept or Error with an Id. SymbolCount
 * gives the column count, and GetSymbolconstants gives readable terminal names. Every cell not set
 * explicitly stays Error, so the table lists only the legal moves.
 */
using System;
using Renrato.Parser.Base;

namespace wkfeng
{
	public class ActionTable:IActionTable
	{
		/// <summary>
		/// Row count; GetValue accepts states 0 through 43 only, and any other state index throws
		/// IndexOutOfRangeException.
		/// </summary>
		const int n_states = 44;
		/// <summary>
		/// Column count, returned by SymbolCount; lookahead indexes must lie in 0 through 14.
		/// </summary>
		const int n_terminals = 15;
	
		/// <summary>
		/// Indexed as [state, lookahead terminal]; BuildActionTable writes each cell, and nothing
		/// changes it afterwards.
		/// </summary>
		ActionInfo[,] mAT = new ActionInfo[n_states, n_terminals];

		public ActionTable ()
		{
			// The table is built in the constructor, so it is complete before any GetValue call.
			BuildActionTable ();
		}

		void BuildActionTable ()
		{
			// Every cell is first set to Error with Id 0, so any state and terminal pair not
			// listed below rejects the input. The bound 43 equals n_states minus one and has to be
			// kept in step with n_states by hand.
			for (int st = 0; st <= 43; ++st)
				for (int i = 0; i < n_terminals; ++i)
				{
					mAT[st, i].ActionType = ActionTypeEnum.Error;
					mAT[st, i].Id = 0;
				}

			// In Shift entries the Id is the state to move to, and every Shift Id below lies in
			// 1..43. For example, in state 0 with lookahead column 5 the parser shifts and goes to
			// state 3.
			mAT[0, 0].ActionType = ActionTypeEnum.Shift;
			mAT[0, 0].Id = 1;
			mAT[0, 1].ActionType = ActionTypeEnum.Shift;
			mAT[0, 1].Id = 2;
			mAT[0, 5].ActionType = ActionTypeEnum.Shift;
			mAT[0, 5].Id = 3;
			mAT[0, 7].ActionType = ActionTypeEnum.Shift;
			mAT[0, 7].Id = 4;
			mAT[0, 10].ActionType = ActionTypeEnum.Shift;
			mAT[0, 10].Id = 5;
			mAT[1, 9].ActionType = ActionTypeEnum.Shift;
			mAT[1, 9].Id = 12;
			mAT[2, 13].ActionType = ActionTypeEnum.Shift;
			mAT[2, 13].Id = 13;
			mAT[3, 6].ActionType = ActionTypeEnum.Shift;
			mAT[3, 6].Id = 14;
			mAT[4, 5].ActionType = ActionTypeEnum.Shift;
			mAT[4, 5].Id = 15;
			mAT[5, 8].ActionType = ActionTypeEnum.Shift;
			mAT[5, 8].Id = 17;
			mAT[6, 3].ActionType = ActionTypeEnum.Shift;
			mAT[6, 3].Id = 18;
			mAT[6, 12].ActionType = ActionTypeEnum.Shift;
			mAT[6, 12].Id = 19;
			// In Reduce entries the Id is a grammar rule number, not a state. For example, state 7
			// reduces by rule 6 when the lookahead is column 2 or column 14.
			mAT[7, 2].ActionType = ActionTypeEnum.Reduce;
			mAT[7, 2].Id = 6;
			mAT[7, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[7, 14].Id = 6;
			mAT[8, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[8, 14].Id = 3;
			mAT[9, 2].ActionType = ActionTypeEnum.Shift;
			mAT[9, 2].Id = 20;
			mAT[9, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[9, 14].Id = 4;
			// State 10 on column 14 shifts to state 43, and the row for state 43 is the only one
			// that holds Accept.
			mAT[10, 14].ActionType = ActionTypeEnum.Shift;
			mAT[10, 14].Id = 43;
			mAT[11, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[11, 14].Id = 2;
			mAT[12, 5].ActionType = ActionTypeEnum.Shift;
			mAT[12, 5].Id = 3;
			mAT[13, 5].ActionType = ActionTypeEnum.Shift;
			mAT[13, 5].Id = 15;
			mAT[14, 5].ActionType = ActionTypeEnum.Shift;
			mAT[14, 5].Id = 23;
			mAT[15, 8].ActionType = ActionTypeEnum.Reduce;
			mAT[15, 8].Id = 17;
			mAT[15, 9].ActionType = ActionTypeEnum.Reduce;
			mAT[15, 9].Id = 17;
			mAT[15, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[15, 14].Id = 17;
			mAT[16, 8].ActionType = ActionTypeEnum.Shift;
			mAT[16, 8].Id = 24;
			mAT[17, 5].ActionType = ActionTypeEnum.Shift;
			mAT[17, 5].Id = 25;
			mAT[18, 4].ActionType = ActionTypeEnum.Shift;
			mAT[18, 4].Id = 29;
			mAT[19, 4].ActionType = ActionTypeEnum.Shift;
			mAT[19, 4].Id = 30;
			mAT[20, 5].ActionType = ActionTypeEnum.Shift;
			mAT[20, 5].Id = 3;
			mAT[21, 2].ActionType = ActionTypeEnum.Shift;
			mAT[21, 2].Id = 20;
			mAT[21, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[21, 14].Id = 21;
			mAT[22, 9].ActionType = ActionTypeEnum.Shift;
			mAT[22, 9].Id = 32;
			mAT[22, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[22, 14].Id = 20;
			mAT[23, 3].ActionType = ActionTypeEnum.Reduce;
			mAT[23, 3].Id = 9;
			mAT[23, 12].ActionType = ActionTypeEnum.Reduce;
			mAT[23, 12].Id = 9;
			mAT[24, 5].ActionType = ActionTypeEnum.Shift;
			mAT[24, 5].Id = 25;
			mAT[25, 12].ActionType = ActionTypeEnum.Reduce;
			mAT[25, 12].Id = 18;
			mAT[26, 9].ActionType = ActionTypeEnum.Shift;
			mAT[26, 9].Id = 34;
			mAT[26, 11].ActionType = ActionTypeEnum.Shift;
			mAT[26, 11].Id = 35;
			mAT[26, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[26, 14].Id = 14;
			mAT[27, 9].ActionType = ActionTypeEnum.Reduce;
			mAT[27, 9].Id = 16;
			mAT[27, 11].ActionType = ActionTypeEnum.Reduce;
			mAT[27, 11].Id = 16;
			mAT[27, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[27, 14].Id = 16;
			mAT[28, 12].ActionType = ActionTypeEnum.Shift;
			mAT[28, 12].Id = 36;
			mAT[29, 2].ActionType = ActionTypeEnum.Reduce;
			mAT[29, 2].Id = 7;
			mAT[29, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[29, 14].Id = 7;
			mAT[30, 2].ActionType = ActionTypeEnum.Reduce;
			mAT[30, 2].Id = 8;
			mAT[30, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[30, 14].Id = 8;
			mAT[31, 2].ActionType = ActionTypeEnum.Reduce;
			mAT[31, 2].Id = 5;
			mAT[31, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[31, 14].Id = 5;
			mAT[32, 5].ActionType = ActionTypeEnum.Shift;
			mAT[32, 5].Id = 3;
			mAT[33, 9].ActionType = ActionTypeEnum.Shift;
			mAT[33, 9].Id = 38;
			mAT[33, 11].ActionType = ActionTypeEnum.Shift;
			mAT[33, 11].Id = 35;
			mAT[33, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[33, 14].Id = 12;
			mAT[34, 5].ActionType = ActionTypeEnum.Shift;
			mAT[34, 5].Id = 3;
			mAT[35, 5].ActionType = ActionTypeEnum.Shift;
			mAT[35, 5].Id = 25;
			mAT[36, 4].ActionType = ActionTypeEnum.Shift;
			mAT[36, 4].Id = 41;
			mAT[37, 2].ActionType = ActionTypeEnum.Shift;
			mAT[37, 2].Id = 20;
			mAT[37, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[37, 14].Id = 19;
			mAT[38, 5].ActionType = ActionTypeEnum.Shift;
			mAT[38, 5].Id = 3;
			mAT[39, 2].ActionType = ActionTypeEnum.Shift;
			mAT[39, 2].Id = 20;
			mAT[39, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[39, 14].Id = 13;
			mAT[40, 9].ActionType = ActionTypeEnum.Reduce;
			mAT[40, 9].Id = 15;
			mAT[40, 11].ActionType = ActionTypeEnum.Reduce;
			mAT[40, 11].Id = 15;
			mAT[40, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[40, 14].Id = 15;
			mAT[41, 9].ActionType = ActionTypeEnum.Reduce;
			mAT[41, 9].Id = 10;
			mAT[41, 11].ActionType = ActionTypeEnum.Reduce;
			mAT[41, 11].Id = 10;
			mAT[41, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[41, 14].Id = 10;
			mAT[42, 2].ActionType = ActionTypeEnum.Shift;
			mAT[42, 2].Id = 20;
			mAT[42, 14].ActionType = ActionTypeEnum.Reduce;
			mAT[42, 14].Id = 11;
			// This is the only cell with Accept and the only Id of -1; reaching it ends a
			// successful parse.
			mAT[43, 14].ActionType = ActionTypeEnum.Accept;
			mAT[43, 14].Id = -1;

		}
		#region IActionTable Members

		/// <summary>
		/// Casts the numeric code to SymbolConstants and maps it to a display name; a code that
		/// matches no case returns the empty string.
		/// </summary>
		string IActionTable.GetSymbolconstants(int plSymbolConstants)
		{
			string returnVal = string.Empty;
			switch ((SymbolConstants)plSymbolConstants)
			{
				case SymbolConstants.sbDeleteDoc :
					returnVal = "Deletedoc";
					break;
				case SymbolConstants.sbDelete :
					returnVal = "Delete";
					break;
				case SymbolConstants.sbLogicalOperator :
					returnVal = "Logical Operator";
					break;
				case SymbolConstants.sbOperator :
					returnVal = "Comparison Operator";
					break;
				case SymbolConstants.sbValue :
					returnVal = "Value";
					break;
				case SymbolConstants.sbIdentifier :
					returnVal = "Identifier";
					break;
				case SymbolConstants.sbDot :
					returnVal = "Dot (.)";
					break;
				case SymbolConstants.sbUpdate:
					returnVal = "Update";
					break;
				case SymbolConstants.sbset :
					returnVal = "Set";
					break;
				case SymbolConstants.sbWhere :
					returnVal = "Where";
					break;
				case SymbolConstants.sbUpdateDoc :
					returnVal = "Updatedoc";
					break;
				case SymbolConstants.sbComma :
					returnVal = "Comma (,)";
					break;
				case SymbolConstants.sbEquals :
					returnVal = "=";
					break;
				case SymbolConstants.sbFrom :
					returnVal = "From";
					break;
				case SymbolConstants.sbEOF :
					returnVal = "EOF";
					break;
				default:
					returnVal = "";
					break;
			}
			return returnVal;
		}

		public int SymbolCount
		{
			get
			{
				return n_terminals;
			}
		}

		/// <summary>
		/// A direct array lookup with no bounds check of its own, so callers must pass a state in
		/// 0..43 and a terminal in 0..14.
		/// </summary>
		public ActionInfo GetValue( int plState, int plLookAheadToken)
		{
			return mAT[plState, plLookAheadToken];
		}


		#endregion
	} // End class ActionTable
} // End namespace
