/*
 * Renrato.Parser.Core.Parser: the LR driver over an action table, a goto table and a tokenizer.
 * Shifted tokens go onto Data; a reduction pops its states and hands Data to the rule registered
 * for its ID (a reduction without a rule leaves Data as it is). Parse returns the final action:
 * Accept (the result is on top of Data), Error, or TokenError for a token the table does not know.
 */
using System.Collections;
using System.Collections.Generic;
using Renrato.Parser.Base;

namespace Renrato.Parser.Core
{
    public class Parser : IParser
    {
        private IActionTable moActionTable;
        private IGotoTable moGotoTable;
        private ITokenizer moTokenizer;
        private Stack moData = new Stack();
        private Dictionary<int, IRule> mcolRules = new Dictionary<int, IRule>();

        public Stack Data
        {
            get { return moData; }
        }

        public void Init(IActionTable poActionTable, IGotoTable poGotoTable, ITokenizer poTokenizer)
        {
            moActionTable = poActionTable;
            moGotoTable = poGotoTable;
            moTokenizer = poTokenizer;
            moData.Clear();
        }

        public void RegisterReductionRule(int plReductionID, IRule poRule)
        {
            mcolRules[plReductionID] = poRule;
        }

        public ActionInfo Parse()
        {
            Stack<int> loStates = new Stack<int>();
            ActionInfo loAction;
            IToken loToken;
            int llEOF = moActionTable.SymbolCount - 1;
            IRule loRule;

            loStates.Push(0);
            loToken = moTokenizer.NextToken();
            while (true)
            {
                if (loToken == null || loToken.TokenType < 0 || loToken.TokenType >= moActionTable.SymbolCount)
                {
                    loAction.ActionType = ActionTypeEnum.TokenError;
                    loAction.Id = loStates.Peek();
                    return loAction;
                }

                loAction = moActionTable.GetValue(loStates.Peek(), loToken.TokenType);
                switch (loAction.ActionType)
                {
                    case ActionTypeEnum.Shift:
                        loStates.Push(loAction.Id);
                        if (loToken.TokenType != llEOF)
                        {
                            moData.Push(loToken);
                            loToken = moTokenizer.NextToken();
                        }
                        break;

                    case ActionTypeEnum.Reduce:
                        for (int i = moGotoTable.GetRuleoperatorcount(loAction.Id); i > 0; i--)
                        {
                            loStates.Pop();
                        }
                        if (mcolRules.TryGetValue(loAction.Id, out loRule))
                        {
                            loRule.Reduce(this, loAction.Id);
                        }
                        ActionInfo loGoto = moGotoTable.GetValue(loStates.Peek(), loAction.Id);
                        if (loGoto.ActionType == ActionTypeEnum.Error)
                        {
                            return loGoto;
                        }
                        loStates.Push(loGoto.Id);
                        break;

                    default:
                        // Accept or Error
                        return loAction;
                }
            }
        }
    }
}
