/*
 * Mutable token record holding a numeric type, a text subtype and the token text; Tokenizer sets
 * all three, while the IToken view exposes only the type and the value, read-only.
 */
using Renrato.Parser.Base;

namespace wkfeng
{
    public class ParseObject : IToken
    {
        private int mlTokenType;
        public int TokenType { get { return mlTokenType; } set { mlTokenType = value; } }

        private string msTokenSubType = string.Empty;
        public string TokenSubType { get { return msTokenSubType; } set { msTokenSubType = value; } }

        private string msTokenValue = string.Empty;
        public string TokenValue { get { return msTokenValue; } set { msTokenValue = value; } }

        int IToken.TokenType { get { return mlTokenType; } }
        string IToken.TokenValue { get { return msTokenValue; } }
    }
}
