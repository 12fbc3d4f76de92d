/*
 * Produces the next value of a numbering scheme and checks values against that scheme. A template
 * marks letter slots with '@' and digit slots with '#', and any other character is a literal that
 * is copied as is. GenerateValue adds a step to the last value from right to left with carries,
 * like an odometer. When a carry runs past the leftmost wildcard, the value grows there.
 * IsSecondValueGreater and ValidateValue compare and check values written against the same
 * template.
 */
using System;

namespace renvevex
{
    public class CValueGenerator
    {

	
        /// <summary>
        /// Adds plStep to psLastValue, walking from the last character to the first. iInc holds the
        /// amount still to add, so after each slot it becomes the carry into the slot on its left.
        /// Example: template "@##", last value "A09", step 1. The units 9 becomes 0 with carry 1,
        /// the tens 0 becomes 1 with carry 0, and the letter stays A, giving "A10".
        /// </summary>
        public string GenerateValue(string psTemplate, int plStep, string psLastValue = "")
        {
            int A = 0, B = 0, R = 0, C = 0, Z = 0, y = 0;
            string oWildCard = string.Empty;
            psLastValue = psLastValue.Trim();
            psTemplate = psTemplate.Trim();

            string sNewValue = string.Empty;
            string sTemplateChar = string.Empty;
            string sValueChar = string.Empty;
            int iInc = plStep;
            // The wildcard furthest left, of either kind, decides where overflow is inserted and
            // whether the overflow is digits or letters.
            int iTempZPos = psTemplate.IndexOf('@');
            int iAddZero = psTemplate.IndexOf('#');
            if (iTempZPos > -1 && ((iTempZPos < iAddZero) || iAddZero == -1))
            {
                y = iTempZPos;
                oWildCard = "@";
            }
            else
            {
                y = iAddZero;
                oWildCard = "#";
            }
            //This thing is to cater to cases where a Wild Card value like '@' or '#' has been set in the 
            //First digit of a Document format
            int ExtraSpace = 0;
            // When an earlier overflow made the value longer than the template, extra wildcards
            // are inserted after position y so the two strings line up. For template "##" and last
            // value "100", ExtraSpace is 1 and the template becomes "###".
            if (psTemplate.Length < psLastValue.Length)
            {
                ExtraSpace = psLastValue.Length - psTemplate.Length;
                psTemplate = psTemplate.Substring(0, y + 1) + new string(oWildCard[0], ExtraSpace) + psTemplate.Substring(y + 1, psTemplate.Length - y - 1);
            }
	        if (psLastValue.Length > 0)
	        {
		        // Both strings are indexed by the same Z, so the last value must be at least as
		        // long as the possibly widened template.
		        for (Z = psTemplate.Length - 1; Z >= 0; Z--)
		        {
			        sTemplateChar = psTemplate.Substring(Z, 1);
			        sValueChar = psLastValue.Substring(Z, 1);
			        
			        switch(sTemplateChar)
			        {
                        case "@":
							{
								// Letters count from 'A' as 0 to 'Z' as 25. Example: "Z" plus 1
								// gives A=25, and B=26 wraps to 0 and carries 1, so the slot
								// becomes "A".
								A = sValueChar[0] - 65;
								if (A + iInc > 25)
								{
									B = A + iInc % 26;
									if (B > 25)
									{
										B = B % 26;
										iInc = iInc / 26 + 1;
									}
									else
									{
										iInc = iInc / 26;
									}
								}
								else
								{
									B = A + iInc;
									iInc = 0;
								}
								sNewValue = ((char)(65 + B)).ToString() + sNewValue;
								break;
							}
						case "#":
							{
								// For digit 9 plus 1, C is 10, which wraps to 0 and sets the carry
								// for the slot on the left to 1.
								R = Convert.ToInt32(sValueChar);
								if (R + iInc > 9)
								{
									C = R + iInc % 10;
									if (C > 9)
									{
										C = C % 10;
										iInc = iInc / 10 + 1;
									}
									else
									{
										iInc = iInc / 10;
									}
								}
								else
									// It's just a 1-character change
								{
									C = R + iInc;
									iInc = 0;
								}
								sNewValue = C.ToString().Trim() + sNewValue;
								break;
							}
						default:
							{
								sNewValue = sValueChar + sNewValue;
								break;
							}
			        }
                    // At the leftmost wildcard, leftover carry widens the value instead of
                    // wrapping. Template "##" with last value "99" and step 1 gives "100". A
                    // letter carry is spelled out by GetAlphaValue.
                    if (y == Z && iInc > 0)
                    {
                        if (oWildCard == "#")
                        { sNewValue = iInc.ToString().Trim() + sNewValue; }
                        else
                        { sNewValue = GetAlphaValue(ref iInc) + sNewValue; }
				
                    }
		
		        }
	        }
	        else
	        {
                // With no last value, each slot gets its lowest value, so "INV-##" starts as
                // "INV-00".
                for (Z = psTemplate.Length - 1; Z >= 0; Z--)
                {

                    sTemplateChar = psTemplate.Substring(Z, 1);
                    switch (sTemplateChar)
                    {
                        case "@":
                            {
                                sNewValue = "A" + sNewValue;
                                break;
                            }
                        case "#":
                            {
                                sNewValue = "0" + sNewValue;
                                break;
                            }
                        default:
                            {
                                sNewValue = sTemplateChar + sNewValue;
                                break;
                            }
                    }
                }
	        }
            return sNewValue;
        }

        /// <summary>
        /// Spells a count as letters where A is 1, Z is 26 and there is no zero letter, so 27 is
        /// "AA". For 52, the remainder is 0, so it is taken as 26 with one borrowed, giving "AZ".
        /// Number is used up and ends at 0.
        /// </summary>
        private string GetAlphaValue(ref int Number)
	    {
	        string NextAlphaValue = string.Empty;
		    int remainder;
		    do {
			    if (Number > 26) {
				    remainder = Number % 26;
				    Number = Number / 26;
				    if (remainder == 0) {
					    remainder = 26;
					    Number = Number - 1;
				    }
			    } else {
				    remainder = Number;
				    Number = 0;
			    }
    	        NextAlphaValue = ((char)(64 + remainder)).ToString() + NextAlphaValue;
		    } while (Number != 0);
		
		    return NextAlphaValue;
    	    }

        /// <summary>
        /// A longer value always counts as greater, so "A10" beats "A9". Only equal lengths reach
        /// the string comparison, and equal strings return true.
        /// </summary>
        public bool IsSecondValueGreater(string FirstValue, string SecondValue)
        {
            if (SecondValue.Length > FirstValue.Length)
            {
                return true;
            }

            else if (SecondValue.Length < FirstValue.Length)
            {
                return false;
            }
            else
            // Comparisons are Based on ASCII values of the two strings
            if (FirstValue.CompareTo(SecondValue) > 0)
            {
                return false; 
            } 
            return true;
        }

        /// <summary>
        /// Returns true when each character fits its slot: '@' needs A–Z, '#' needs a digit, and a
        /// literal must match exactly. On failure, psErrorMessage gets resource text with the
        /// character and its zero-based position. With pbInitialValue the length must match
        /// exactly; otherwise the template is widened as GenerateValue widens it.
        /// </summary>
        public bool ValidateValue(string psTemplate, string psValue, ref string psErrorMessage, bool pbInitialValue)
        {

            bool retValue = false;
            string sTemplateChar = string.Empty;
            string sValueChar = string.Empty;
            int y = 0;
            int iAddZero = 0, iTempZPos =0, iErrorIndex = 0;
            string oWildCard = string.Empty;
            psTemplate = psTemplate.Trim();
            psValue = psValue.Trim();
            psErrorMessage = null;//to reset previous values
            if (!pbInitialValue)
            {
                // Comparison being done to version incrememnt function where a user provided Initial value has to be incremented
                int ExtraSpace = 0;
                // These positions are one higher than IndexOf returns, so 0 means absent and y - 1
                // is the wildcard's index.
                y = psTemplate.IndexOf('@') + 1;
                iTempZPos = y;
                y= psTemplate.IndexOf('#') + 1;
                iAddZero = y;
                if (iTempZPos > 0 && ((iTempZPos < iAddZero) || iAddZero == 0))
                {
                    y = iTempZPos;
                    oWildCard = "@";
                }
                else
                {
                    y = iAddZero;
                    oWildCard = "#";
                }
                //This thing is to cater to cases where a Wild Card value like '@' or '#' has been set in the 
                //First digit of a Document format
                if (psTemplate.Length < psValue.Length)
                {
                    ExtraSpace = psValue.Length - psTemplate.Length;
                    psTemplate = psTemplate.Substring(0, y) + new string(oWildCard[0], ExtraSpace) + psTemplate.Substring(y, psTemplate.Length - y);
                }
            }
            if (psValue.Length != psTemplate.Length)
	        {

                psErrorMessage = modErrorHandling.GetTextFromResource(modErrorNumbers.CVALUEGEN_FORMATSTR_VALUESTR_LENGTH_MISMATCH_ERR);
		        return retValue;
	        }
            for (int Z = 0; Z < psTemplate.Length; Z++)
	        {
		        sTemplateChar = psTemplate.Substring(Z, 1);
		        sValueChar = psValue.Substring(Z, 1);
		        switch(sTemplateChar)
		        {
			        case "@":
				        {
					        if ("ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(sValueChar) + 1 == 0)
					        {
						        psErrorMessage = modErrorHandling.GetTextFromResource(modErrorNumbers.CVALUEGEN_FORMATSTR_VALUESTR_LENGTH_MISMATCH_ERR);
						        return retValue;
					        }
					        break;
				        }
                    case "#":
                        {
                            if ("1234567890".IndexOf(sValueChar) + 1 == 0)
                            {
                                iErrorIndex = Z;
                                psErrorMessage = modErrorHandling.Sprintf(modErrorHandling.GetTextFromResource(modErrorNumbers.CVALUEGEN_VALUESTR_INVALID_NUMERIC_CHAR_ERR), sValueChar, iErrorIndex.ToString());
                                return retValue;
                            }
                            break;
                        }
			        default:
				        if (sTemplateChar != sValueChar)
				        {
					        iErrorIndex = Z;
					        psErrorMessage = modErrorHandling.Sprintf(modErrorHandling.GetTextFromResource(modErrorNumbers.CVALUEGEN_VALUESTR_INVALID_CHAR_ERR), sValueChar, iErrorIndex.ToString(), sTemplateChar);
					        return retValue;
				        }
				        break;
		        }
            }
            retValue = true;
            return retValue;
        }
    }
}
