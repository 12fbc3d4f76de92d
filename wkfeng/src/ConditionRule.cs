/*
 * Reduces a comparison from the grammar into a Condition. It pops the literal value token, the
 * comparison operator token and the ConditionAttribute beneath them, and converts the literal to a
 * typed value. It then checks the value's type against the attribute's declared data type before
 * pushing the Condition back. A type mismatch is reported through modErrorHandling.RaiseError with
 * the expected type, the attribute and the literal's type.
 */
namespace wkfeng
{
    using Renrato.Common;
    using System;

    public class ConditionRule : Renrato.Parser.Base.IRule
    {
        #region IRule Implementation
        void Renrato.Parser.Base.IRule.Reduce(Renrato.Parser.Base.IParser poParser, int plReductionID)
        {
            Condition loCond = null;
            loCond = new Condition();

            //value section
            ParseObject loValueToken = (ParseObject)poParser.Data.Pop();
            // The token subtype selects the conversion and is matched in upper case; an
            // unrecognised subtype leaves Value and ValueDataType untouched.
            switch (loValueToken.TokenSubType.ToUpper())
            {
                case "STRING":
                    loCond.Value = loValueToken.TokenValue;
                    loCond.ValueDataType = wkfDataTypeEnum.dtText;
                    break;
                case "DATE":
                    // Date, time and datetime literals arrive as OLE Automation serial numbers
                    // parsed with the current culture; the fractional part is the time of day, so
                    // a value ending in .5 means noon.
                    loCond.Value = DateTime.FromOADate(double.Parse(loValueToken.TokenValue));
                    loCond.ValueDataType = wkfDataTypeEnum.dtDate;
                    break;
                case "TIME":
                    loCond.Value = DateTime.FromOADate(double.Parse(loValueToken.TokenValue));
                    loCond.ValueDataType = wkfDataTypeEnum.dtTime;
                    break;
                case "DATETIME":
                    loCond.Value = DateTime.FromOADate(double.Parse(loValueToken.TokenValue));
                    loCond.ValueDataType = wkfDataTypeEnum.dtDateTime;
                    break;
                case "NUMERIC":
                    // Invariant culture with Number and AllowExponent accepts "1,234.5" and
                    // "1.5E3" (1500) whatever the machine locale.
                    loCond.Value = decimal.Parse(loValueToken.TokenValue, System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowExponent, System.Globalization.CultureInfo.InvariantCulture);
                    loCond.ValueDataType = wkfDataTypeEnum.dtNumber;
                    break;

                case "BOOLEAN":
                    bool result = false;
                    string val = loValueToken.TokenValue;
                    // "true" or "False" parse directly; otherwise the text is read as an integer
                    // where nonzero is true, so "2" gives true, and non-numeric text makes
                    // int.Parse throw FormatException.
                    loCond.Value = (bool.TryParse(val, out result) ? result : Convert.ToBoolean(int.Parse(val)));
                    loCond.ValueDataType = wkfDataTypeEnum.dtBoolean;
                    break;
                case "NULL":
                // NULL and UNSPECIFIED leave ValueDataType unchanged, and Validate skips its type
                // check for a null value.
                case "UNSPECIFIED":
                    loCond.Value = null;
                    break;
            }

            //comparison operator
            loValueToken = (ParseObject)poParser.Data.Pop();
            // Only reConditionExpression1 carries an explicit operator subtype; every other
            // reduction still pops a token here but records EQUALS.
            if (plReductionID == (int)ReductionEnum.reConditionExpression1)
            {
                loCond.ComparisonOperator = loValueToken.TokenSubType;
            }
            else
            {
                loCond.ComparisonOperator = "EQUALS";
            }

            //activity name & attribute name
            loCond.ConditionAttribute = (ConditionAttribute)(poParser.Data.Pop());

            // The Condition is pushed whatever Validate returns; a mismatch is reported by
            // RaiseError inside Validate.
            Validate(loCond);
            poParser.Data.Push(loCond);
        }

        private bool Validate(Condition poCondition)
        {
            string lsExpectedValueDataType = string.Empty;
            string lsValueValueDataType = string.Empty;
            bool lbResult = false;

            //check if valueType matches with value
            if (poCondition.Value != null)
            {
                switch (poCondition.ValueDataType)
                {
                    case wkfDataTypeEnum.dtBoolean:
                        lsValueValueDataType = "boolean";
                        break;

                    case wkfDataTypeEnum.dtDateTime:
                        lsValueValueDataType = "datetime";
                        break;

                    case wkfDataTypeEnum.dtDate:
                        lsValueValueDataType = "date";
                        break;

                    case wkfDataTypeEnum.dtTime:
                        lsValueValueDataType = "time";
                        break;

                    case wkfDataTypeEnum.dtNumber:
                        lsValueValueDataType = "numeric";
                        break;

                    case wkfDataTypeEnum.dtText:
                        lsValueValueDataType = "string";
                        break;
                }
            }
            else
            {
                lsValueValueDataType = "NULL";
            }

            //check if valueType matches with attribute
            if (poCondition.Value != null)
            {
                switch (poCondition.ConditionAttribute.AttributeDataType)
                {
                    case wkfDataTypeEnum.dtBoolean:
                        lbResult = (poCondition.ValueDataType != wkfDataTypeEnum.dtBoolean);
                        lsExpectedValueDataType = ("boolean");
                        break;

                    case wkfDataTypeEnum.dtDateTime:
                        lbResult = (poCondition.ValueDataType != wkfDataTypeEnum.dtDateTime);
                        lsExpectedValueDataType = ("datetime");
                        break;

                    case wkfDataTypeEnum.dtDate:
                        lbResult = (poCondition.ValueDataType != wkfDataTypeEnum.dtDate);
                        lsExpectedValueDataType = ("date");
                        break;
                    case wkfDataTypeEnum.dtTime:
                        lbResult = (poCondition.ValueDataType != wkfDataTypeEnum.dtTime);
                        lsExpectedValueDataType = ("time");
                        break;

                    case wkfDataTypeEnum.dtNumber:
                        lbResult = (poCondition.ValueDataType != wkfDataTypeEnum.dtNumber);
                        lsExpectedValueDataType = ("numeric");
                        break;
                    case wkfDataTypeEnum.dtText:
                        lbResult = (poCondition.ValueDataType != wkfDataTypeEnum.dtText);
                        lsExpectedValueDataType = ("string");
                        break;
                }

                if (lbResult)
                {
                    // For that example the arguments are "numeric", the attribute as
                    // ActivityName.AttributeName (such as "Order.Amount"), and "string".
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_FIELD_TYPE_MISSMATCH, "ConditionRule: Validate Function", lsExpectedValueDataType, poCondition.ConditionAttribute.ActivityName + "." + poCondition.ConditionAttribute.AttributeName, lsValueValueDataType.ToLower());
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
