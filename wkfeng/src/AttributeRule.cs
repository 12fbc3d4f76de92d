/*
 * Reduces the tokens of an attribute reference on the parser's data stack into one
 * ConditionAttribute and pushes that back; the reduction ID is not used.
 */
using Renrato.Parser.Base;
namespace wkfeng
{

public class AttributeRule : IRule
{
  void  Renrato.Parser.Base.IRule.Reduce(Renrato.Parser.Base.IParser poParser, int plReductionID)
    {
        ConditionAttribute oCondAttr = new ConditionAttribute();
        ParseObject oParseObj;

        //The first token must be a attribute name
        oParseObj = (ParseObject)poParser.Data.Pop();
        // The attribute name is on top, so it was pushed last; the text therefore reads activity
        // name, dot, attribute name.
        oCondAttr.AttributeName = oParseObj.TokenValue;

        //Next item will be dot, pop it
        poParser.Data.Pop();

        //Get the activity name
        oParseObj = (ParseObject)poParser.Data.Pop();
        oCondAttr.ActivityName = oParseObj.TokenValue;

        poParser.Data.Push(oCondAttr);
    }
}
}
