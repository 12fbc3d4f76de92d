/*
 * A wildcard pattern ('*' any run of characters, '?' one character) matched against a whole string,
 * as the "Like" comparison of a transition condition uses it.
 */
using System.Text.RegularExpressions;

namespace IXDEBEX.Xrm.wkfHelper
{
    public class Wildcard : Regex
    {
        public Wildcard(string psPattern, RegexOptions peOptions)
            : base(ToRegex(psPattern), peOptions)
        {
        }

        private static string ToRegex(string psPattern)
        {
            return "^" + Regex.Escape(psPattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }
    }
}
