/*
 * Holds one workflow condition (an attribute reference, an operator name and a comparison value)
 * and evaluates it against a shared collection of global parameters. Evaluate looks up the
 * parameter keyed by the attribute's ActivityID, compares that parameter's value with the stored
 * value, and returns the outcome as the string "True" or "False". The properties should be set
 * before Evaluate is called; with no attribute the result is "False".
 */
using System;
using IXDEBEX.Xrm.wkfHelper;

namespace wkfeng
{
    public class Condition
    {
        private ConditionAttribute moAttribute = null;
        /// <summary>
        /// Dynamic, so the comparison operators in Evaluate bind to the run-time types of both
        /// values.
        /// </summary>
        private dynamic mvValue = null;
        private wkfDataTypeEnum meValueType = wkfDataTypeEnum.TypeString;

        public ConditionAttribute ConditionAttribute
        {
            get { return moAttribute; }
            set { moAttribute = value; }
        }

        private string msComparisonOperator = string.Empty;
        public string ComparisonOperator
        {
            get { return msComparisonOperator; }
            set { msComparisonOperator = value; }
        }

        public object Value
        {
            get { return mvValue; }
            set { mvValue = value; }
        }

        public wkfDataTypeEnum ValueDataType
        {
            get { return meValueType; }
            set { meValueType = value; }
        }

        public string Evaluate(GlobalParameters poGlobalParameters)
        {
            var lbReturnValue = false;
            GlobalParameter loGlobalParameter = null;

            if (moAttribute != null)
            {
                loGlobalParameter = poGlobalParameters.Item(moAttribute.ActivityID);
                if (mvValue != null && loGlobalParameter.Value != null)
                {
                    // Lower-casing lets operator names match in any letter case, so "GreaterThan"
                    // and "greaterthan" both work.
                    switch (msComparisonOperator.ToLower())
                    {
                        case "equals":
                            lbReturnValue = loGlobalParameter.Value == mvValue;
                            break;
                        case "doesnotequal":
                            lbReturnValue = loGlobalParameter.Value != mvValue;
                            break;
                        case "greaterthan":
                            // Ordering operators can throw at run time if the two values have
                            // types that cannot be compared.
                            lbReturnValue = loGlobalParameter.Value > mvValue;
                            break;
                        case "lessthan":
                            lbReturnValue = loGlobalParameter.Value < mvValue;
                            break;
                        case "greaterthanequalto":
                            lbReturnValue = loGlobalParameter.Value >= mvValue;
                            break;
                        case "lessthanequalto":
                            lbReturnValue = loGlobalParameter.Value <= mvValue;
                            break;
                        case "like":
                            // The cast throws at run time if the stored value is not a string.
                            var lsPattern = (string)mvValue;
                            var loWildcard = new Wildcard(lsPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            // The parameter value is converted to text, so a number such as 42 is
                            // matched as "42".
                            lbReturnValue = loWildcard.IsMatch(Convert.ToString(loGlobalParameter.Value));
                            break;
                        // An unrecognised operator yields "False" instead of raising an error.
                        default:
                            lbReturnValue = false;
                            break;
                    }
                }
                else if (mvValue == null)
                {
                    switch (msComparisonOperator.ToLower())
                    {
                        case "equals":
                            lbReturnValue = loGlobalParameter.Value == mvValue;
                            break;
                        case "doesnotequal":
                            lbReturnValue = loGlobalParameter.Value != mvValue;
                            break;
                        default:
                            lbReturnValue = false;
                            break;
                    }
                }
                else
                {
                    switch (msComparisonOperator.ToLower())
                    {
                        case "equals":
                            lbReturnValue = loGlobalParameter.Value == mvValue;
                            break;
                        case "doesnotequal":
                            lbReturnValue = loGlobalParameter.Value != mvValue;
                            break;
                        default:
                            lbReturnValue = false;
                            break;
                    }
                }
            }

            return lbReturnValue.ToString();
        }
    }
}
