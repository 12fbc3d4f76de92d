/*
 * Renrato.Parser.Base: the contracts of the table-driven LR parser that the workflow engine (wkfeng)
 * and designer (Wkfdesigner) use to read transition conditions. The tables, the tokenizer and the
 * reduction rules live in those parts; Renrato.Parser.Core.Parser drives them.
 */
using System.Collections;

namespace Renrato.Parser.Base
{
    /// <summary>Kind of an action-table or goto-table entry. The callers spell it three ways.</summary>
    public enum ActionTypeEnum
    {
        Error = 0,
        atError = 0,
        actionError = 0,
        Shift = 1,
        atShift = 1,
        Reduce = 2,
        atReduce = 2,
        Accept = 3,
        atAccept = 3,
        actionAccept = 3,
        /// <summary>The tokenizer handed a token the action table does not know.</summary>
        TokenError = 4,
        actionTokenError = 4
    }

    /// <summary>One entry of the action or goto table: what to do and the target state or reduction ID.</summary>
    public struct ActionInfo
    {
        public ActionTypeEnum ActionType;
        public int Id;
    }

    public interface IToken
    {
        int TokenType { get; }
        string TokenValue { get; }
    }

    public interface ITokenizer
    {
        IToken NextToken();
        IToken CurrentToken();
    }

    public interface IActionTable
    {
        /// <summary>Display name of a terminal symbol.</summary>
        string GetSymbolconstants(int plSymbolConstants);
        /// <summary>Number of terminal symbols; the last one is the end of input.</summary>
        int SymbolCount { get; }
        ActionInfo GetValue(int plState, int plLookAheadToken);
    }

    public interface IGotoTable
    {
        /// <summary>Number of symbols on the right side of the reduction.</summary>
        int GetRuleoperatorcount(int plReductionID);
        ActionInfo GetValue(int plState, int plReductionID);
    }

    public interface IRule
    {
        /// <summary>Pops the reduced symbols' values off poParser.Data and pushes the result.</summary>
        void Reduce(IParser poParser, int plReductionID);
    }

    public interface IParser
    {
        Stack Data { get; }
        void Init(IActionTable poActionTable, IGotoTable poGotoTable, ITokenizer poTokenizer);
        void RegisterReductionRule(int plReductionID, IRule poRule);
        ActionInfo Parse();
    }
}
