/*
 * Holds the fixed action table of a shift-reduce parser: 44 states by 15 terminal symbols, each
 * cell holding an action type and an Id. The constructor fills the table once through
 * BuildActionTable, and after that the table is only read. A parser asks GetValue for the action
 * of a state and a lookahead token, and SymbolCount gives the number of terminal columns.
 * GetSymbolconstants turns a symbol code into a readable name.
 */
using System;
using Renrato.Parser.Base;


namespace Wkfdesigner
{
	class ActionTable : IActionTable
	{

		/// <summary>
		/// Row count of the table; the array size and the initialisation loop below repeat 44 and
		/// 43 as literals instead of using this constant.
		/// </summary>
		private const int n_states = 44;
		/// <summary>
		/// Column count of the table, returned by SymbolCount; the array size and the inner loop
		/// repeat 15 and 14 as literals.
		/// </summary>
		private const int n_terminals = 15;
		/// <summary>
		/// Indexed as [state, terminal]; resizing the grammar means changing these bounds, both
		/// constants and both loop limits together.
		/// </summary>
		private ActionInfo[, ] mAT = new ActionInfo[44, 15];
		public ActionTable()
		{
			// The table must be complete before any GetValue call, so it is built here and never
			// changed afterwards.
			BuildActionTable();
		}

		/// <summary>
		/// Writes every cell as an error first, then overwrites only the cells that have a real
		/// action, so any state and token pair not listed below is rejected.
		/// </summary>
		private void BuildActionTable()
		{
			// Initialise the table
			for (int j = 0; j <= 43; j++)
			{
				// Walks all 44 x 15 = 660 cells; the bounds 43 and 14 are inclusive.
				for (int i = 0; i <= 14; i++)
				{
					//error
					mAT[j, i].ActionType = ActionTypeEnum.atError;
					// Error cells carry Id 0, so callers should test ActionType and not rely on
					// the Id alone.
					mAT[j, i].Id = 0;
				}
			}
			//shift
			mAT[0, 0].ActionType = ActionTypeEnum.atShift;
			// State 0 has a shift on 5 of the 15 terminals (0, 1, 5, 7 and 10); any other first
			// token stays an error. For example, GetValue(0, 5) returns a shift with Id 3.
			mAT[0, 0].Id = 1;
			//shift
			mAT[0, 1].ActionType = ActionTypeEnum.atShift;
			mAT[0, 1].Id = 2;
			//shift
			mAT[0, 5].ActionType = ActionTypeEnum.atShift;
			mAT[0, 5].Id = 3;
			//shift
			mAT[0, 7].ActionType = ActionTypeEnum.atShift;
			mAT[0, 7].Id = 4;
			//shift
			mAT[0, 10].ActionType = ActionTypeEnum.atShift;
			mAT[0, 10].Id = 5;
			//shift
			mAT[1, 9].ActionType = ActionTypeEnum.atShift;
			mAT[1, 9].Id = 12;
			//shift
			mAT[2, 13].ActionType = ActionTypeEnum.atShift;
			mAT[2, 13].Id = 13;
			//shift
			mAT[3, 6].ActionType = ActionTypeEnum.atShift;
			mAT[3, 6].Id = 14;
			//shift
			mAT[4, 5].ActionType = ActionTypeEnum.atShift;
			mAT[4, 5].Id = 15;
			//shift
			mAT[5, 8].ActionType = ActionTypeEnum.atShift;
			mAT[5, 8].Id = 17;
			//shift
			mAT[6, 3].ActionType = ActionTypeEnum.atShift;
			mAT[6, 3].Id = 18;
			//shift
			mAT[6, 12].ActionType = ActionTypeEnum.atShift;
			mAT[6, 12].Id = 19;
			//reduce
			mAT[7, 2].ActionType = ActionTypeEnum.atReduce;
			mAT[7, 2].Id = 6;
			//reduce
			mAT[7, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[7, 14].Id = 6;
			//reduce
			mAT[8, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[8, 14].Id = 3;
			//shift
			mAT[9, 2].ActionType = ActionTypeEnum.atShift;
			mAT[9, 2].Id = 20;
			//reduce
			mAT[9, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[9, 14].Id = 4;
			//shift
			mAT[10, 14].ActionType = ActionTypeEnum.atShift;
			// State 10 shifts terminal 14 into state 43, the only state with an accept entry.
			mAT[10, 14].Id = 43;
			//reduce
			mAT[11, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[11, 14].Id = 2;
			//shift
			mAT[12, 5].ActionType = ActionTypeEnum.atShift;
			mAT[12, 5].Id = 3;
			//shift
			mAT[13, 5].ActionType = ActionTypeEnum.atShift;
			mAT[13, 5].Id = 15;
			//shift
			mAT[14, 5].ActionType = ActionTypeEnum.atShift;
			mAT[14, 5].Id = 23;
			//reduce
			mAT[15, 8].ActionType = ActionTypeEnum.atReduce;
			mAT[15, 8].Id = 17;
			//reduce
			mAT[15, 9].ActionType = ActionTypeEnum.atReduce;
			mAT[15, 9].Id = 17;
			//reduce
			mAT[15, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[15, 14].Id = 17;
			//shift
			mAT[16, 8].ActionType = ActionTypeEnum.atShift;
			mAT[16, 8].Id = 24;
			//shift
			mAT[17, 5].ActionType = ActionTypeEnum.atShift;
			mAT[17, 5].Id = 25;
			//shift
			mAT[18, 4].ActionType = ActionTypeEnum.atShift;
			mAT[18, 4].Id = 29;
			//shift
			mAT[19, 4].ActionType = ActionTypeEnum.atShift;
			mAT[19, 4].Id = 30;
			//shift
			mAT[20, 5].ActionType = ActionTypeEnum.atShift;
			mAT[20, 5].Id = 3;
			//shift
			mAT[21, 2].ActionType = ActionTypeEnum.atShift;
			mAT[21, 2].Id = 20;
			//reduce
			mAT[21, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[21, 14].Id = 21;
			//shift
			mAT[22, 9].ActionType = ActionTypeEnum.atShift;
			mAT[22, 9].Id = 32;
			//reduce
			mAT[22, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[22, 14].Id = 20;
			//reduce
			mAT[23, 3].ActionType = ActionTypeEnum.atReduce;
			mAT[23, 3].Id = 9;
			//reduce
			mAT[23, 12].ActionType = ActionTypeEnum.atReduce;
			mAT[23, 12].Id = 9;
			//shift
			mAT[24, 5].ActionType = ActionTypeEnum.atShift;
			mAT[24, 5].Id = 25;
			//reduce
			mAT[25, 12].ActionType = ActionTypeEnum.atReduce;
			mAT[25, 12].Id = 18;
			//shift
			mAT[26, 9].ActionType = ActionTypeEnum.atShift;
			mAT[26, 9].Id = 34;
			//shift
			mAT[26, 11].ActionType = ActionTypeEnum.atShift;
			mAT[26, 11].Id = 35;
			//reduce
			mAT[26, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[26, 14].Id = 14;
			//reduce
			mAT[27, 9].ActionType = ActionTypeEnum.atReduce;
			mAT[27, 9].Id = 16;
			//reduce
			mAT[27, 11].ActionType = ActionTypeEnum.atReduce;
			mAT[27, 11].Id = 16;
			//reduce
			mAT[27, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[27, 14].Id = 16;
			//shift
			mAT[28, 12].ActionType = ActionTypeEnum.atShift;
			mAT[28, 12].Id = 36;
			//reduce
			mAT[29, 2].ActionType = ActionTypeEnum.atReduce;
			mAT[29, 2].Id = 7;
			//reduce
			mAT[29, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[29, 14].Id = 7;
			//reduce
			mAT[30, 2].ActionType = ActionTypeEnum.atReduce;
			mAT[30, 2].Id = 8;
			//reduce
			mAT[30, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[30, 14].Id = 8;
			//reduce
			mAT[31, 2].ActionType = ActionTypeEnum.atReduce;
			mAT[31, 2].Id = 5;
			//reduce
			mAT[31, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[31, 14].Id = 5;
			//shift
			mAT[32, 5].ActionType = ActionTypeEnum.atShift;
			mAT[32, 5].Id = 3;
			//shift
			mAT[33, 9].ActionType = ActionTypeEnum.atShift;
			mAT[33, 9].Id = 38;
			//shift
			mAT[33, 11].ActionType = ActionTypeEnum.atShift;
			mAT[33, 11].Id = 35;
			//reduce
			mAT[33, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[33, 14].Id = 12;
			//shift
			mAT[34, 5].ActionType = ActionTypeEnum.atShift;
			mAT[34, 5].Id = 3;
			//shift
			mAT[35, 5].ActionType = ActionTypeEnum.atShift;
			mAT[35, 5].Id = 25;
			//shift
			mAT[36, 4].ActionType = ActionTypeEnum.atShift;
			mAT[36, 4].Id = 41;
			//shift
			mAT[37, 2].ActionType = ActionTypeEnum.atShift;
			mAT[37, 2].Id = 20;
			//reduce
			mAT[37, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[37, 14].Id = 19;
			//shift
			mAT[38, 5].ActionType = ActionTypeEnum.atShift;
			mAT[38, 5].Id = 3;
			//shift
			mAT[39, 2].ActionType = ActionTypeEnum.atShift;
			mAT[39, 2].Id = 20;
			//reduce
			mAT[39, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[39, 14].Id = 13;
			//reduce
			mAT[40, 9].ActionType = ActionTypeEnum.atReduce;
			mAT[40, 9].Id = 15;
			//reduce
			mAT[40, 11].ActionType = ActionTypeEnum.atReduce;
			mAT[40, 11].Id = 15;
			//reduce
			mAT[40, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[40, 14].Id = 15;
			//reduce
			mAT[41, 9].ActionType = ActionTypeEnum.atReduce;
			mAT[41, 9].Id = 10;
			//reduce
			mAT[41, 11].ActionType = ActionTypeEnum.atReduce;
			mAT[41, 11].Id = 10;
			//reduce
			mAT[41, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[41, 14].Id = 10;
			//shift
			mAT[42, 2].ActionType = ActionTypeEnum.atShift;
			mAT[42, 2].Id = 20;
			//reduce
			mAT[42, 14].ActionType = ActionTypeEnum.atReduce;
			mAT[42, 14].Id = 11;
			//accept
			mAT[43, 14].ActionType = ActionTypeEnum.atAccept;
			// The accept cell is the only one with a negative Id; every shift Id lies between 1
			// and 43 and so names a row of this table.
			mAT[43, 14].Id = -1;
		}


		/// <summary>
		/// Casts the raw code to SymbolConstants and returns a fixed label for each known symbol. A
		/// code matching no case falls to the default branch and returns an empty string, not an
		/// exception.
		/// </summary>
		string IActionTable.GetSymbolconstants(int plSymbolConstants)
		{
			string sNewValue = string.Empty;
			switch ((SymbolConstants) plSymbolConstants)
			{
				case SymbolConstants.sbDeleteDoc :
					sNewValue = "Deletedoc";
					break;
				case SymbolConstants.sbDelete :
					sNewValue = "Delete";
					break;
				case SymbolConstants.sbLogicalOperator :
					sNewValue = "Logical Operator";
					break;
				case SymbolConstants.sbOperator :
					sNewValue = "Comparison Operator";
					break;
				case SymbolConstants.sbValue :
					sNewValue = "Value";
					break;
				case SymbolConstants.sbIdentifier :
					sNewValue = "Identifier";
					break;
				case SymbolConstants.sbDot :
					sNewValue = "Dot (.)";
					break;
				case SymbolConstants.sbUpdate :
					sNewValue = "Update";
					break;
				case SymbolConstants.sbset :
					sNewValue = "Set";
					break;
				case SymbolConstants.sbWhere :
					sNewValue = "Where";
					break;
				case SymbolConstants.sbUpdateDoc :
					sNewValue = "Updatedoc";
					break;
				case SymbolConstants.sbComma :
					sNewValue = "Comma (,)";
					break;
				case SymbolConstants.sbEquals :
					sNewValue = "=";
					break;
				case SymbolConstants.sbFrom :
					sNewValue = "From";
					break;
				case SymbolConstants.sbEOF :
					sNewValue = "EOF";
					break;
				default :
					sNewValue = "";
					break;
			}
			return sNewValue;
		}
		/// <summary>
		/// Reports the column count (15), which is also the exclusive upper bound for the token
		/// argument of GetValue.
		/// </summary>
		public int SymbolCount
		{
			get
			{
				return n_terminals;
			}
		}
		/// <summary>
		/// Plain two-dimensional lookup with no range check; a state outside 0 to 43 or a token
		/// outside 0 to 14 raises IndexOutOfRangeException. GetValue(43, 14) returns the accept
		/// entry with Id -1.
		/// </summary>
		public ActionInfo GetValue(int plState, int plLookAheadToken)
		{
			return mAT[plState, plLookAheadToken];
		}
	}
}
