/*
 * Splits a filter or statement string into typed tokens, one per call, by consuming characters
 * from the front of the stored input. nextToken recognises punctuation, comparison operators,
 * #date#, 'string' and [bracketed] literals, numbers and plain words. It then runs a chain of
 * keyword passes that turn matching words into logical operators, word operators, null,
 * unspecified, statement keywords or booleans. init must run first, because it creates the single
 * ParseObject that nextToken overwrites and returns. ITokenizer.NextToken and CurrentToken hand
 * out copies of that object, and NextToken produces an EOF token once the input is used up. Syntax
 * errors are reported through modErrorHandling.RaiseError, after which nextToken returns null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Renrato.Common;
using Renrato.Parser.Base;

namespace wkfeng
{
    public class Tokenizer : ITokenizer
    {
        /// <summary>
        /// Unread input; after each successful token the rest is trimmed, so it does not start with
        /// the space that separated two tokens.
        /// </summary>
        private string msStr = string.Empty;
        /// <summary>
        /// The one token object that nextToken fills and returns; created by init.
        /// </summary>
        private ParseObject moCurrentToken;
        /// <summary>
        /// True from init until the first token is read without error.
        /// </summary>
        private bool mbBof;
        /// <summary>
        /// Set true only by ITokenizer.NextToken when no input is left; init and nextToken set it
        /// back to false.
        /// </summary>
        private bool mbEof;
        /// <summary>
        /// Trims the input so that outer blanks never produce tokens, and starts a fresh token
        /// object and fresh flags.
        /// </summary>
        public void init(string psStr)
        {
            this.msStr = psStr.Trim();
            this.mbBof = true;
            mbEof = false;
            this.moCurrentToken = new ParseObject();
        }

        /// <summary>
        /// The main loop appends characters to lsStr and stops at a space or at the end of a
        /// recognised token. The keyword passes after the loop then reclassify plain identifiers. A
        /// character is removed from msStr only once it belongs to the token, so a delimiter that
        /// ends a word stays in the input for the next call.
        /// </summary>
        public ParseObject nextToken()
        {
            bool lbComplete;
            string lsStr = string.Empty;
            string lsChar = string.Empty;
            // Stays sbUnknown when nothing valid was read, which leads to the syntax error at the
            // end.
            int llType = (int)SymbolConstants.sbUnknown;
            string lsSubType = "UNKNOWN";
            DateTime ldDateTime = DateTime.FromOADate(0);
            bool lbCharString2;
            bool lbTag;
            // lsChar starts empty and is set to the next unread character at the bottom of each
            // pass, so a space there ends the token; the final Trim removes that space.
            while (lsChar != " " && msStr.Length != 0)
            {
                lsChar = msStr.Substring(0, 1);
                lsStr = lsStr + lsChar;
                // These single-character checks only match when lsStr holds just that character,
                // that is at the start of a token. Later in a token, a comma or dot either extends
                // a number or ends the word through the delimiter branch below.
                if (lsStr == "," && lsStr.Length == 1)
                {
                    llType = (int)SymbolConstants.sbComma;
                    msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                    break;
                }
                if (lsStr == "." && lsStr.Length == 1)
                {
                    llType = (int)SymbolConstants.sbDot;
                    msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                    break;
                }
                // The operator character is consumed, and the next one is peeked at and joined
                // only to form >=, <= or <>. For example, => gives = and leaves > for the next
                // call.
                if (lsStr == "=" || lsStr == ">" || lsStr == "<")
                {
                    if (lsStr.Length == 1)
                    {
                        msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                        lsChar = msStr.Length > 0 ? msStr.Substring(0, 1) : "";
                        if ((lsStr == ">" || lsStr == "<") && lsChar == "=" || lsStr == "<" && lsChar == ">")
                        {
                            lsStr = lsStr + lsChar;
                            msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                        }
                        // Each operator is sbOperator except a plain =, which gets the separate
                        // sbEquals type.
                        llType = (int)SymbolConstants.sbOperator;
                        switch (lsStr)
                        {
                            case "=":
                                {
                                    llType = (int)SymbolConstants.sbEquals;
                                    lsSubType = "EQUALS";
                                    break;
                                }

                            case "<>":
                                {
                                    lsSubType = "DOESNOTEQUAL";
                                    break;
                                }

                            case ">":
                                {
                                    lsSubType = "GREATERTHAN";
                                    break;
                                }

                            case "<":
                                {
                                    lsSubType = "LESSTHAN";
                                    break;
                                }

                            case ">=":
                                {
                                    lsSubType = "GREATERTHANEQUALTO";
                                    break;
                                }

                            case "<=":
                                {
                                    lsSubType = "LESSTHANEQUALTO";
                                    break;
                                }
                        }

                        break;
                    }
                }
                // Date literal between # marks: characters are consumed up to and including the
                // closing #, and input that ends first raises a syntax error.
                if (lsStr == "#" && lsStr.Length == 1)
                {
                    // date
                    msStr = msStr.Substring(1);
                    do
                    {
                        lsChar = msStr.Length > 0 ? msStr.Substring(0, 1) : "";
                        lsStr = lsStr + lsChar;
                        msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                    }
                    while (!(lsChar == "#") && !string.IsNullOrEmpty(msStr));
                    if (lsChar != "#")
                    {
                        // error
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_SYNTAX_ERROR_1, "Tokenizer: nextToken Function", lsStr);
                        return null;
                    }

                    // Drops the opening # and then the closing one before the text is trimmed and
                    // parsed.
                    if (lsStr.Length > 1)
                    {
                        lsStr = lsStr.Substring(1);
                    }

                    if (lsStr.Length > 1)
                    {
                        lsStr = lsStr.Substring(0, lsStr.Length - 1);
                    }

                    lsStr = lsStr.Trim();
                    ldDateTime = DateTime.FromOADate(0);
                    // The token value becomes the OLE Automation number of the parsed value,
                    // formatted in the current culture. A time-only literal such as #14:30# lands
                    // on the OA base day and gives a fraction of about 0.604. If parsing fails and
                    // RaiseError returns, ValidateDate yields OA date 0, so the value is 0.
                    ldDateTime = ValidateDate(lsStr, ref lsSubType);
                    llType = (int)SymbolConstants.sbValue;
                    lsStr = ldDateTime.ToOADate().ToString();
                    break;
                }
                // Quoted string: a backslash makes the next character literal, so 'it\'s' yields
                // it's. The loop stops at the first unescaped quote, and input that ends first
                // raises a syntax error.
                if (lsStr == "'" && lsStr.Length == 1)
                {
                    // string
                    msStr = msStr.Substring(1);
                    do
                    {
                        lsChar = msStr.Length > 0 ? msStr.Substring(0, 1) : "";
                        lbCharString2 = lsChar == "\\";
                        if (lbCharString2)
                        {
                            if (msStr.Length > 1)
                            {
                                msStr = msStr.Substring(1);
                                lsChar = msStr.Substring(0, 1);
                            }
                            else
                            {
                                msStr = "";
                                lsChar = "";
                            }
                        }
                        lsStr = lsStr + lsChar;
                        msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                        if (lsChar == "'" && !lbCharString2)
                        {
                            break;
                        }
                    }
                    while (!string.IsNullOrEmpty(msStr));
                    if (lsChar != "'")
                    {
                        // error
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_SYNTAX_ERROR_1, "Tokenizer: nextToken Function", lsStr);
                        return null;
                    }

                    // Strips both quotes. For the empty literal '' the first cut leaves a single
                    // quote, which the else branch turns into an empty value.
                    if (lsStr.Length > 1)
                    {
                        lsStr = lsStr.Substring(1);
                    }

                    if (lsStr.Length > 1)
                    {
                        lsStr = lsStr.Substring(0, lsStr.Length - 1);
                    }
                    else
                    {
                        lsStr = "";
                    }
                    llType = (int)SymbolConstants.sbValue;
                    lsSubType = "STRING";
                    break;
                }
                // Bracketed name: spaces and most symbols are kept, so [Due Date] becomes the
                // identifier Due Date. A backtick, !, [, # or . inside stops the scan without
                // consuming it and sets lbTag.
                if (lsStr == "[" && lsStr.Length == 1)
                {
                    //tag
                    msStr = msStr.Substring(1);
                    lbTag = false;
                    do
                    {
                        lsChar = msStr.Length > 0 ? msStr.Substring(0, 1) : "";
                        if (Regex.IsMatch(lsChar, "[`![#.]"))
                        {
                            lbTag = true;
                        }
                        else
                        {
                            lsStr = lsStr + lsChar;
                            msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                        }
                        lbComplete = lsChar == "]" || string.IsNullOrEmpty(msStr);
                    }
                    while (!(lbComplete | lbTag));
                    // Leaves the loop with the type still sbUnknown, so the check at the end
                    // reports a syntax error for such a name.
                    if (lbTag)
                    {
                        // ignore the tag
                        break;
                    }

                    if (lsChar != "]")
                    {
                        // error
                        modErrorHandling.RaiseError(modErrorNumbers.ERR_SYNTAX_ERROR_1, "Tokenizer: nextToken Function", lsStr);
                        return null;
                    }

                    if (lsStr.Length > 1)
                    {
                        lsStr = lsStr.Substring(1);
                    }
                    if (lsStr.Length > 1)
                    {
                        lsStr = lsStr.Substring(0, lsStr.Length - 1);
                    }
                    // Bracketed names still go through the keyword passes below, so [and] is read
                    // as a logical operator.
                    lsStr = lsStr.Trim();
                    llType = (int)SymbolConstants.sbIdentifier;
                    lsSubType = "";
                    break;
                }
                else if (IsNumericValue(lsStr, ".", ","))
                {
                    llType = (int)SymbolConstants.sbValue;
                    lsSubType = "NUMERIC";
                }
                else if (" !~@#$%^&*()_+=/`\"':;,.?<>][{}|\\".IndexOf(lsChar) == -1)
                {
                    llType = (int)SymbolConstants.sbIdentifier;
                    lsSubType = "";
                }
                else
                {
                    // trim lsChar from lsStr
                    lsStr = lsStr.Substring(0, lsStr.Length - 1);
                    break;
                }
                // Consumes the character just accepted and peeks at the next one for the loop
                // test.
                msStr = msStr.Length > 1 ? msStr.Substring(1) : "";
                lsChar = msStr.Length > 0 ? msStr.Substring(0, 1) : "";
            }
            // The passes below act only on identifiers and run in order, so once one pass
            // reclassifies a token the later passes skip it. Matching is case-insensitive, but the
            // token value keeps its original text.
            if (llType == (int)SymbolConstants.sbIdentifier)
            {
                // operations logic
                if (lsStr.ToLower() == "and" || lsStr.ToLower() == "or")
                {
                    llType = (int)SymbolConstants.sbLogicalOperator;
                    switch (lsStr.ToLower())
                    {
                        case "or":
                            {
                                lsSubType = "OR";
                                break;
                            }

                        case "and":
                            {
                                lsSubType = "AND";
                                break;
                            }
                    }
                }
            }
            if (llType == (int)SymbolConstants.sbIdentifier)
            {
                // Word operators become sbOperator, and the ones with a case get the matching
                // subtype; equals becomes sbEquals, like =. Words such as contains or beginswith
                // have no case and keep the empty identifier subtype, so only the token value
                // tells them apart.
                if (lsStr.ToLower() == "contains" || lsStr.ToLower() == "containssimilar" || lsStr.ToLower() == "beginswith" || lsStr.ToLower() == "endswith" || lsStr.ToLower() == "doesnotcontain" || lsStr.ToLower() == "doesnotbeginwith" || lsStr.ToLower() == "doesnotendwith" || lsStr.ToLower() == "equals" || lsStr.ToLower() == "doesnotequal" || lsStr.ToLower() == "greaterthan" || lsStr.ToLower() == "lessthan" || lsStr.ToLower() == "greaterthanequalto" || lsStr.ToLower() == "lessthanequalto" || lsStr.ToLower() == "like")
                {
                    llType = (int)SymbolConstants.sbOperator;
                    switch (lsStr.ToLower())
                    {
                        case "equals":
                            {
                                llType = (int)SymbolConstants.sbEquals;
                                lsSubType = "EQUALS";
                                break;
                            }

                        case "doesnotequal":
                            {
                                lsSubType = "DOESNOTEQUAL";
                                break;
                            }

                        case "greaterthan":
                            {
                                lsSubType = "GREATERTHAN";
                                break;
                            }

                        case "lessthan":
                            {
                                lsSubType = "LESSTHAN";
                                break;
                            }

                        case "greaterthanequalto":
                            {
                                lsSubType = "GREATERTHANEQUALTO";
                                break;
                            }

                        case "lessthanequalto":
                            {
                                lsSubType = "LESSTHANEQUALTO";
                                break;
                            }

                        case "like":
                            {
                                lsSubType = "LIKE";
                                break;
                            }
                    }
                }
            }
            if (llType == (int)SymbolConstants.sbIdentifier)
            {
                if (lsStr.ToLower() == "null")
                {
                    llType = (int)SymbolConstants.sbValue;
                    lsSubType = "NULL";
                }
            }
            if (llType == (int)SymbolConstants.sbIdentifier)
            {
                if (lsStr.ToLower() == "unspecified")
                {
                    llType = (int)SymbolConstants.sbValue;
                    lsSubType = "UNSPECIFIED";
                }
            }
            // Statement keywords get their own token types and keep the empty subtype.
            if (llType == (int)SymbolConstants.sbIdentifier)
            {
                switch (lsStr.ToLower())
                {
                    case "deletedoc":
                        {
                            llType = (int)SymbolConstants.sbDeleteDoc;
                            break;
                        }

                    case "delete":
                        {
                            llType = (int)SymbolConstants.sbDelete;
                            break;
                        }

                    case "update":
                        {
                            llType = (int)SymbolConstants.sbUpdate;
                            break;
                        }

                    case "set":
                        {
                            llType = (int)SymbolConstants.sbset;
                            break;
                        }

                    case "where":
                        {
                            llType = (int)SymbolConstants.sbWhere;
                            break;
                        }

                    case "updatedoc":
                        {
                            llType = (int)SymbolConstants.sbUpdateDoc;
                            break;
                        }

                    case "from":
                        {
                            llType = (int)SymbolConstants.sbFrom;
                            break;
                        }
                }
            }
            if (llType == (int)SymbolConstants.sbIdentifier)
            {
                // Accepts true, false, yes, no and the strings modErrorHandling.GetString returns
                // for STR_YES and STR_NO. The yes and no forms are rewritten to true and false,
                // while true and false keep the casing they were written in.
                if (lsStr.ToLower() == "false" || lsStr.ToLower() == "true" || lsStr.ToLower() == "no" || lsStr.ToLower() == "yes" || lsStr.ToLower() == modErrorHandling.GetString(modErrorNumbers.STR_YES).ToLower() || lsStr.ToLower() == modErrorHandling.GetString(modErrorNumbers.STR_NO).ToLower())
                {
                    if (lsStr.ToLower() == "no" || lsStr.ToLower() == modErrorHandling.GetString(modErrorNumbers.STR_NO).ToLower())
                    {
                        lsStr = "false";
                    }
                    if (lsStr.ToLower() == "yes" || lsStr.ToLower() == modErrorHandling.GetString(modErrorNumbers.STR_YES).ToLower())
                    {
                        lsStr = "true";
                    }
                    llType = (int)SymbolConstants.sbValue;
                    lsSubType = "BOOLEAN";
                }
            }
            // Reached for empty input, for a leading delimiter that no branch above handles, such
            // as (, and for a bracketed name stopped by lbTag.
            if (llType == (int)SymbolConstants.sbUnknown)
            {
                // error
                modErrorHandling.RaiseError(modErrorNumbers.ERR_SYNTAX_ERROR_1, "Tokenizer: nextToken Function", lsStr);
                return null;
            }
            // The shared token is overwritten in place, so a ParseObject kept from an earlier call
            // changes as well.
            mbBof = false;
            mbEof = false;
            this.moCurrentToken.TokenType = llType;
            this.moCurrentToken.TokenValue = lsStr;
            this.moCurrentToken.TokenSubType = lsSubType;
            msStr = msStr.Trim();
            return this.moCurrentToken;
        }

        /// <summary>
        /// True while unread input remains; because the input is trimmed after each token, trailing
        /// blanks do not count.
        /// </summary>
        public bool hasMoreElements()
        {
            return this.msStr.Length > 0;
        }

        public bool BOF
        {
            get
            {
                return this.mbBof;
            }
        }

        public bool EOF
        {
            get
            {
                return this.mbEof;
            }
        }
        /// <summary>
        /// Returns a copy, so tokens handed out through ITokenizer are not changed by later calls.
        /// </summary>
        private ParseObject CurrentToken
        {
            get
            {
                ParseObject loParseObject = new ParseObject();
                loParseObject.TokenSubType = this.moCurrentToken.TokenSubType;
                loParseObject.TokenType = this.moCurrentToken.TokenType;
                loParseObject.TokenValue = this.moCurrentToken.TokenValue;
                return loParseObject;
            }
        }

        /// <summary>
        /// With input left, it scans and returns a copy of the shared token; the value returned by
        /// nextToken itself is not used. With no input left, it turns the shared token into an EOF
        /// token and sets EOF instead of scanning.
        /// </summary>
        IToken ITokenizer.NextToken()
        {
            if (this.msStr.Length > 0)
            {
                this.nextToken();
                this.mbEof = false;
            }
            else
            {
                this.moCurrentToken.TokenType = (int)SymbolConstants.sbEOF;
                this.moCurrentToken.TokenValue = "";
                this.moCurrentToken.TokenSubType = "UNKNOWM";
                this.mbEof = true;
            }
            return this.CurrentToken;
        }

        IToken ITokenizer.CurrentToken()
        {
            return this.CurrentToken;
        }

        /// <summary>
        /// Tries the date-and-time formats first, then time-only, then date-only, all with en-US
        /// rules, and reports through psSubType which of them matched. NoCurrentDateDefault puts a
        /// time-only value on the minimum date instead of today, so ToOADate treats it as a pure
        /// time of day.
        /// </summary>
        private DateTime ValidateDate(string psDate, ref string psSubType)
        {
            DateTime returnValue;
            string[] loDateDtFormat = { "M/d/yyyy h:mm:ss tt", "M/d/yyyy h:mm tt",
            "MM/dd/yyyy h:mm:ss tt", "MM/dd/yyyy h:mm tt", "M/d/yyyy HH:mm:ss", "M/d/yyyy HH:mm",
            "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy HH:mm", "M/d/yyyy HH:mm:s", "MM/dd/yyyy HH:mm:s" };
            string[] loDateFormat = { "M/d/yyyy", "MM/dd/yyyy" };
            string[] loTimeFormat = { "h:mm:ss tt", "h:mm tt", "HH:mm:ss", "HH:mm:s", "HH:mm" };
            if ((DateTime.TryParseExact(psDate, loDateDtFormat, new CultureInfo("en-US"), DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.NoCurrentDateDefault, out returnValue)))
            {
                psSubType = "DATETIME";
            }
            else if ((DateTime.TryParseExact(psDate, loTimeFormat, new CultureInfo("en-US"), DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.NoCurrentDateDefault, out returnValue)))
            {
                psSubType = "TIME";
            }
            else if ((DateTime.TryParseExact(psDate, loDateFormat, new CultureInfo("en-US"), DateTimeStyles.AllowLeadingWhite | System.Globalization.DateTimeStyles.AllowTrailingWhite | System.Globalization.DateTimeStyles.NoCurrentDateDefault, out returnValue)))
            {
                psSubType = "DATE";
            }
            else
            {
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_DATEFORMAT_1, "Tokenizer: ValidateDate Function", psDate);
                return DateTime.FromOADate(0);
            }
            return returnValue;
        }

        /// <summary>
        /// Walks the trimmed text one character at a time and uses thrown exceptions, all of them
        /// caught, to return false. There may be one decimal separator. A thousand separator needs
        /// an earlier digit and cannot directly follow another one. An uppercase E may appear once
        /// but not first, and + or - only first or right after E. No digit is required, so ., + or
        /// - alone return true, while a lowercase e or any letter returns false.
        /// </summary>
        public bool IsNumericValue(string pValue, string pDecimalSeparator, string pthousandSeparator)
        {
            int liCounter = 0;
            const int BLANK_NOTVALID = 0;
            bool sDecimalUsed = false;
            // True right after a thousand separator; a digit, a sign, E or a decimal separator
            // clears it.
            bool thouAfterDecimal = false;
            bool exponentUsed = false;
            bool numberUsed = false;
            string schar = string.Empty;
            try
            {
                schar = pValue;
                sDecimalUsed = false;
                thouAfterDecimal = false;
                exponentUsed = false;
                numberUsed = false;
                pValue = pValue.Trim();
                liCounter = pValue.Length;
                if (liCounter == BLANK_NOTVALID)
                {
                    throw new Exception();
                }
                else
                {
                    {
                        var withBlock = pValue;
                        for (int i = 0; i < liCounter; i++)
                        {
                            schar = withBlock.Substring(i, 1);
                            if (schar == pDecimalSeparator)
                            {
                                if (sDecimalUsed)
                                {
                                    throw new Exception();
                                }
                                else
                                {
                                    sDecimalUsed = true;
                                    thouAfterDecimal = false;
                                }
                            }
                            else if (schar == pthousandSeparator)
                            {
                                if (!numberUsed)
                                {
                                    throw new Exception();
                                }
                                else if (thouAfterDecimal)
                                {
                                    throw new Exception();
                                }
                                else
                                {
                                    thouAfterDecimal = true;
                                }
                            }
                            else if (Regex.IsMatch(schar, "[0-9E+\\-]"))
                            {
                                if (schar == "+" || schar == "-" || schar == "E")
                                {
                                    if (i == 0 && schar == "E")
                                    {
                                        throw new Exception();
                                    }
                                    else if (schar == "E" ? exponentUsed : i != 0 && withBlock.Substring(i - 1, 1) != "E")
                                    {
                                        throw new Exception();
                                    }
                                    else
                                    {
                                        exponentUsed = exponentUsed || schar == "E";
                                    }
                                }
                                else
                                {
                                    numberUsed = true;
                                }
                                thouAfterDecimal = false;
                            }
                            else
                            {
                                throw new Exception();
                            }
                        }
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
