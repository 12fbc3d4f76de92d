/*
 * Holds one parsed template expression and renders it. Rendering turns the two-character \t and \n
 * escapes into a tab and a newline. It then replaces each marker, a backslash followed by a
 * variable's Position, with that variable's value. CFormatParser fills the fields, and later swaps
 * the TemplateString text in the template for the rendered result.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized; 

namespace Activities
{
  class CFormatExpression
  {
    private string msTemplateString = string.Empty;
    private string msFormatString = string.Empty;    
    private OrderedDictionary mcolVariables;
    private int milLoopCount = 0;
    private string msLoopObject =  string.Empty;
    private bool mbRepeat = false;

    public CFormatExpression()
    {
      mcolVariables = new OrderedDictionary();
    }

    public string FormatString
    {
      get { return msFormatString; }
      set { msFormatString = value; }
    }

    public OrderedDictionary Variables
    {
      get { return mcolVariables; }
    }

    public int LoopCount
    {
      get { return milLoopCount; }
      set { milLoopCount = value; }
    }

    public string LoopObject
    {
      get { return msLoopObject; }
      set { msLoopObject = value; }
    }

    public bool Repeat
    {
      get { return mbRepeat; }
      set { mbRepeat = value; }
    }

    public string TemplateString
    {
      get { return msTemplateString; }
      set { msTemplateString = value; }
    }

    public string ToStringHashCode
    {
      get
      {
        string sbuf1 = string.Empty;
        string sbuf2 = string.Empty;

        sbuf1 = msFormatString;
        sbuf1 = sbuf1.Replace("\\t", "\t");
        sbuf1 = sbuf1.Replace("\\n", Environment.NewLine);

        // One pass uses value 0 of each variable. A repeat appends a fresh copy of the format
        // string on each turn and fills its markers with value i; earlier copies hold no markers
        // any more, so only the new copy changes. For example, \0; repeated twice with values a
        // and b gives a;b;. With Repeat set and LoopCount 0 the loop never runs and the result is
        // empty.
        if (!mbRepeat || milLoopCount == 1)
        {
          foreach (CVariable currVar in mcolVariables.Values)
          {
            sbuf1 = sbuf1.Replace("\\" + currVar.Position, currVar.GetValue(0));
          }
        }
        else
        {
          sbuf2 = sbuf1;
          sbuf1 = "";

          for (int i = 0; i < milLoopCount; i++)
          {
            sbuf1 += sbuf2;

            foreach (CVariable currVar in mcolVariables.Values)
            {
              sbuf1 = sbuf1.Replace("\\" + currVar.Position, currVar.GetValue(i));
            }
          }
        }

        return sbuf1;
      }    
    }

  }
}
