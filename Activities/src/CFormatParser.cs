/*
 * Finds expressions such as {{"x=\0",a}} or {{N:3 "row \0",a}} in a template, turns each into a
 * CFormatExpression, and later renders them back into the text. GetNextToken is a character-driven
 * state machine that pushes tokens onto a shared stack. A START marker goes before each scan and
 * an END marker after each complete expression. Malformed input makes it drop the partial tokens
 * and skip ahead to the next brace. Parse then pops the stack, so it reads each expression's
 * tokens in reverse, and builds the expression objects from them.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Globalization; 

namespace Activities
{
  class CFormatParser
  {   
    /// <summary>
    /// One stack entry. TokenID is one of the constants below, Value collects characters for the
    /// text tokens, and ItemIndex holds a template offset for the outer braces or a variable's
    /// position.
    /// </summary>
    private class TokenValue
    {      
      public int TokenID;
      public string Value;
      public int ItemIndex;

      /// <summary>
      /// Value starts empty rather than null, so the scanner can append characters to it with +=.
      /// </summary>
      public static TokenValue CreateInstance()
      {
        TokenValue oToken = new TokenValue();       
        oToken.Value = string.Empty;
        return oToken;
      }
    }

    /// <summary>
    /// GetNextToken pushes to this stack and Parse pops from it. Tokens from every scan stay here
    /// until Parse consumes them, and on a normal return Parse leaves it empty.
    /// </summary>
    private Stack<TokenValue> maTknStack = new Stack<TokenValue>();

    private const int BLOCK_SIZE = 50;

    private const string START_TOKEN = "$";
    private const string END_TOKEN = "^";

    private const int START_TOKEN_ID = -1;
    private const int END_TOKEN_ID = -2;

    private const int OPEN_BRACE1 = 1;
    private const int OPEN_BRACE2 = 2;
    private const int LOOP_INDICATOR = 3;
    private const int LOOP_COLON_SEPERATOR = 4;
    private const int LOOP_OBJECT = 5;
    private const int LOOP_COUNT = 6;
    private const int OPEN_QUOTE = 7;
    private const int FORMAT_STRING = 8;
    private const int CLOSE_QUOTE = 9;
    private const int COMMA_SEPERATOR = 10;
    private const int VARIABLE_NAME = 11;
    private const int CLOSE_BRACE2 = 12;
    private const int CLOSE_BRACE1 = 13;

    /// <summary>
    /// Each outer pass pushes a START and resumes scanning where the previous pass stopped. The
    /// stack ends up holding START, tokens, END groups, one per expression found. Returns null
    /// rather than an empty dictionary when nothing complete was found.
    /// </summary>
    public OrderedDictionary Parse(string psTemplate)
    {
      int lsScanStrBegPtr = 0;
      OrderedDictionary olRetVal = null;
      TokenValue oToken = TokenValue.CreateInstance();
      CFormatExpression oFormatExpr = null;
      CVariable oVariables = null;
      int FormatStrBegPtr = 0;
      int FormatStrEndPtr = 0;
      OrderedDictionary olFormatExpressions = null;      
      int lsScanStrLen = psTemplate.Length;

      lsScanStrBegPtr = 0;
      while (lsScanStrBegPtr < lsScanStrLen)
      {
        TknPush(START_TOKEN_ID, START_TOKEN);
        lsScanStrBegPtr = GetNextToken(psTemplate, lsScanStrLen, lsScanStrBegPtr);
      }

      // A scan that reached the end of the text mid-expression leaves tokens above its START with
      // no END. They are popped here so the reverse walk below begins at an END or a START.
      while (maTknStack.Count > 0 && maTknStack.Peek().TokenID != END_TOKEN_ID && maTknStack.Peek().TokenID != START_TOKEN_ID)
        TknPop();

      olFormatExpressions = new OrderedDictionary();      

      while (maTknStack.Count > 0)
      {       
        // Tokens come off in reverse. END opens a new expression, the inner tokens fill it,
        // OPEN_BRACE1 fixes its text, and START stores it under a fresh Guid key. A START with no
        // expression in progress adds nothing.
        oToken = TknPop();

        switch (oToken.TokenID)
        {          
          case END_TOKEN_ID:
            oFormatExpr = new CFormatExpression();
            FormatStrBegPtr = 0;
            FormatStrEndPtr = 0;
            break;
          case VARIABLE_NAME:
            oVariables = new CVariable();
            oVariables.Name = oToken.Value;
            oVariables.Position = oToken.ItemIndex;
            // Variables are keyed by their position as a string; because of the reverse walk they
            // are added last variable first.
            oFormatExpr.Variables.Add(oToken.ItemIndex.ToString(), oVariables);
            oVariables = null;
            break;
          case FORMAT_STRING:
            oFormatExpr.FormatString = oToken.Value;
            break;
          case LOOP_OBJECT:
            oFormatExpr.LoopObject = oToken.Value;
            break;
          case LOOP_COUNT:            
            // A count of 0 is stored as 1, which sends CFormatExpression down its single-pass
            // branch.
            oFormatExpr.LoopCount = Convert.ToInt32(oToken.Value);           
            if (oFormatExpr.LoopCount == 0)
              oFormatExpr.LoopCount = 1;
            break;
          case LOOP_INDICATOR:
            oFormatExpr.Repeat = true;
            break;
          case START_TOKEN_ID:
            if (oFormatExpr != null)
              olFormatExpressions.Add(Guid.NewGuid().ToString(), oFormatExpr);
            oFormatExpr = null;
            break;
          
          case OPEN_BRACE1:            
            // CLOSE_BRACE1 was popped earlier, so the end offset is known. The substring covers
            // both outer braces inclusive; offsets 4 and 20 give 17 characters.
            FormatStrBegPtr = oToken.ItemIndex;
            oFormatExpr.TemplateString = psTemplate.Substring(FormatStrBegPtr, FormatStrEndPtr - FormatStrBegPtr + 1);
            break;
          case CLOSE_BRACE1:
            FormatStrEndPtr = oToken.ItemIndex;
            break;

        }
      }

      if (olFormatExpressions.Count > 0)
        olRetVal = olFormatExpressions;
      else 
        olRetVal = null;

      return olRetVal;
    }

    /// <summary>
    /// Replaces every occurrence of each expression's text with its rendered output, in dictionary
    /// order, so identical expression texts all take the first one's output. The variables' values
    /// must be set beforehand, since rendering reads them through GetValue.
    /// </summary>
    public string ToStringHashCode(string psTemplate, OrderedDictionary poFormatExpList)
    {      
      string sTemp = string.Empty;
      string sRetVal = psTemplate;

      foreach (CFormatExpression currFmtExpr in poFormatExpList.Values)
      {        
        sTemp = currFmtExpr.ToStringHashCode;
        sRetVal = sRetVal.Replace(currFmtExpr.TemplateString, sTemp);
      }

      return sRetVal;
    }

    private void TknPush(int plID, string psValue, int plIndex = -1)
    {
      TokenValue oToken = TokenValue.CreateInstance();
      oToken.TokenID = plID;
      oToken.Value = psValue;
      oToken.ItemIndex = plIndex;
      maTknStack.Push(oToken);      
    }

    private TokenValue TknPop()
    {
      return maTknStack.Pop();      
    }

    /// <summary>
    /// Reads one character at a time from plStrPtr and advances according to the token on top of
    /// the stack. It stops once an END is pushed or at the end of the text and returns the offset
    /// just past the last character read. Characters that begin no new token fall to the default
    /// case, which appends them to the current text token.
    /// </summary>
    private int GetNextToken(string psScan, int lsScanStrLen, int plStrPtr)
    {      
      string TokenValue = string.Empty;
      int lsStrPtr = plStrPtr;
      // Numbers the variables of the current expression. Starting at -1 makes the first name after
      // the format string position 0, matching the \0 marker.
      int liFormatStrEndPtr = -1;
      int liStrTemp = 0;
      string soFormatString = string.Empty;
      double lsFormat = 0;
      bool blResync = false;

      TokenValue oCurrToken = maTknStack.Peek();

      while (lsStrPtr < lsScanStrLen && oCurrToken.TokenID != END_TOKEN_ID) 
      {
        TokenValue = psScan.Substring(lsStrPtr, 1);       
        switch (TokenValue)
        {
            case "{":
              // Only the brace right after a START records its offset, which Parse later uses to
              // cut out the expression's full text.
              if (oCurrToken.TokenID == START_TOKEN_ID)
              {
                TknPush(OPEN_BRACE1, TokenValue, lsStrPtr);
                oCurrToken = maTknStack.Peek();
              }
              else if (oCurrToken.TokenID == OPEN_BRACE1)
              {
                TknPush(OPEN_BRACE2, TokenValue);   
                oCurrToken = maTknStack.Peek();
                lsStrPtr++;
                // After the second brace, spaces are skipped. N starts a loop header and a quote
                // opens the format string directly; any other character abandons the expression.
                while (lsStrPtr < lsScanStrLen)
                {
                  TokenValue = psScan.Substring(lsStrPtr, 1);                  

                  if (TokenValue == "N")
                  {
                    TknPush(LOOP_INDICATOR, TokenValue);                    
                    oCurrToken = maTknStack.Peek();
                    break;
                  }
                  else if (TokenValue == "\"")
                  {
                    TknPush(OPEN_QUOTE, TokenValue);                    
                    TknPush(FORMAT_STRING, "");
                    oCurrToken = maTknStack.Peek();                    
                    break;
                  }
                  else if (TokenValue != " ")
                  {
                    blResync = true;
                    break;
                  }

                  lsStrPtr++;
                }                
              }
              else
                goto default;
              break;            

            case ":":
              if (oCurrToken.TokenID == LOOP_INDICATOR)
              {
                TknPush(LOOP_COLON_SEPERATOR, TokenValue);
                oCurrToken = maTknStack.Peek();
                // Looks past spaces without moving lsStrPtr. A leading character that parses as a
                // number means a loop count, anything else a loop object name. The characters
                // themselves are appended later by the default case.
                liStrTemp = lsStrPtr + 1;

                while (liStrTemp < lsScanStrLen)
                {
                  soFormatString = psScan.Substring(liStrTemp, 1);
                  if (soFormatString != " ")
                  {                    
                    if (double.TryParse(soFormatString, NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat, out lsFormat) == true)
                      TknPush(LOOP_COUNT, "");
                    else
                      TknPush(LOOP_OBJECT, "");

                    oCurrToken = maTknStack.Peek();                    
                    break;
                  }
                  liStrTemp++;
                }
              }
              else
                goto default;
              break;                  

            case "\"":
              // A loop count or object name ends at the quote that opens the format string.
              if (oCurrToken.TokenID == LOOP_COUNT)
              {
                TknPush(OPEN_QUOTE, TokenValue);
                TknPush(FORMAT_STRING, "");
                oCurrToken = maTknStack.Peek();
              }
              else if (oCurrToken.TokenID == LOOP_OBJECT)
              {
                TknPush(OPEN_QUOTE, TokenValue);
                TknPush(FORMAT_STRING, "");
                oCurrToken = maTknStack.Peek();
              }
              else if (oCurrToken.TokenID == FORMAT_STRING)
              {
                // Inside the format string, any quote ends it; a literal quote needs the / escape
                // handled in the default case.
                TknPush(CLOSE_QUOTE, TokenValue);
                oCurrToken = maTknStack.Peek();
                break;
              }
              else
                goto default;
              break;

            case ",":
              // A comma after the closing quote or after a name starts the next variable, with the
              // next position number.
              if (oCurrToken.TokenID == CLOSE_QUOTE)
              {
                TknPush(COMMA_SEPERATOR, TokenValue);
                liFormatStrEndPtr++;
                TknPush(VARIABLE_NAME, "", liFormatStrEndPtr);
                oCurrToken = maTknStack.Peek();                
              }
              else if (oCurrToken.TokenID == VARIABLE_NAME)
              {
                TknPush(COMMA_SEPERATOR, TokenValue);
                liFormatStrEndPtr++;
                TknPush(VARIABLE_NAME, "", liFormatStrEndPtr);
                oCurrToken = maTknStack.Peek();
              }
              else
                goto default;                              
              break;

            case "}":

              // An expression must end with a non-empty variable name and then two closing braces.
              // Any other } abandons it, including one inside the format string unless it is
              // escaped with /.
              if (oCurrToken.TokenID == VARIABLE_NAME && oCurrToken.Value.Length > 0)
              {
                TknPush(CLOSE_BRACE2, TokenValue);                
                oCurrToken = maTknStack.Peek();                
              }              
              else if (oCurrToken.TokenID == CLOSE_BRACE2)
              {
                TknPush(CLOSE_BRACE1, TokenValue, lsStrPtr);
                TknPush(END_TOKEN_ID, END_TOKEN);
                oCurrToken = maTknStack.Peek();
              }
              else
                blResync = true;
              break;

            default:

              if (oCurrToken.TokenID == FORMAT_STRING)
              {
                // A / makes the next character be appended as is, without passing through the
                // switch, so /" and /} can appear in the format text. A / as the last character of
                // the text is kept literally.
                if (TokenValue == "/" && lsStrPtr + 1 < lsScanStrLen)
                {
                  lsStrPtr++;
                  TokenValue = psScan.Substring(lsStrPtr, 1);                                    
                }
                oCurrToken.Value += TokenValue;                
              }
              else if (oCurrToken.TokenID == VARIABLE_NAME)
              {
                if (TokenValue != " ")
                  oCurrToken.Value += TokenValue;                
              }
              else if (oCurrToken.TokenID == LOOP_COUNT)
              {                
                // Loop counts accept only characters that parse as numbers one at a time; any
                // other non-space character abandons the expression.
                if (TokenValue != " ")
                {
                  if (double.TryParse(TokenValue, NumberStyles.Number, CultureInfo.CurrentCulture.NumberFormat, out lsFormat) == true)
                    oCurrToken.Value += TokenValue;
                  else
                    blResync = true;
                }                
              }
              else if (oCurrToken.TokenID == LOOP_OBJECT)
              {
                if (TokenValue != " ")
                {
                  oCurrToken.Value += TokenValue; 
                }
              }
              break;
        }

        // Pops every token back to and including the current START, pushes a fresh START, and
        // resets the variable numbering. It then moves lsStrPtr forward until it reaches a { or
        // the end of the text.
        if (blResync)
        {
          blResync = false;
          while (maTknStack.Count > 0)
          {
            if (TknPop().TokenID == START_TOKEN_ID)
              break;
          }
          TknPush(START_TOKEN_ID, START_TOKEN);
          oCurrToken = maTknStack.Peek();
          
          liFormatStrEndPtr = -1;
          do
          {
            lsStrPtr++;
            if (lsStrPtr >= lsScanStrLen)
              break;
            TokenValue = psScan.Substring(lsStrPtr, 1);
          } while (TokenValue != "{" && lsStrPtr < lsScanStrLen);
        }

        lsStrPtr++;
      }

      return lsStrPtr;
    }

  }

}
