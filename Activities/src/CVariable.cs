/*
 * Holds one template variable. Position is the number used in its backslash marker, and the values
 * are strings keyed by loop index, one per repetition. GetValue on an index never set gets null
 * from the dictionary, so the ToString call throws.
 */
using System;
using System.Linq;
using System.Collections.Specialized;

namespace Activities
{
  class CVariable
  {
    private string msName = string.Empty;
    private OrderedDictionary moValue = new OrderedDictionary();
    private int miPosition = 0;
    private const int BLOCK_SIZE = 5;

    public string Name
    {
      get { return msName; }
      set { msName = value; }
    }
   
    public string GetValue(int plIndex)
    {
      return moValue[plIndex.ToString()].ToString(); 
    }

    public void SetValue(int plIndex, string value)
    {
      if (moValue.Contains(plIndex.ToString()))
        moValue[plIndex.ToString()] = value;
      else
        moValue.Add(plIndex.ToString(), value);
    }

    public int Position
    {
      get { return miPosition; }
      set { miPosition = value; }
    }
  
  }
}
