/*
 * Builds a ConditionAttribute during parsing. It pops an attribute token, a separator token and an
 * activity token from the parse stack, then pushes the result with an ActivityID that joins the
 * activity name and the space-stripped attribute name.
 */
namespace wkfeng
{
    using System;

    public class ConditionAttributeRule : Renrato.Parser.Base.IRule
    {
        private GlobalParameters moGlobalParameters;

        public void init(GlobalParameters poGlobalParams)
        {
            moGlobalParameters = poGlobalParams;
        }

        void Renrato.Parser.Base.IRule.Reduce(Renrato.Parser.Base.IParser poParser, int plReductionID)
        {
            ConditionAttribute loConditionAttribute = new ConditionAttribute();

            // The stack is popped in reverse of source order, so the attribute name is on top and
            // the activity name sits below the discarded separator.
            loConditionAttribute.AttributeName = ((ParseObject)poParser.Data.Pop()).TokenValue;
            poParser.Data.Pop();
            loConditionAttribute.ActivityName = ((ParseObject)poParser.Data.Pop()).TokenValue;

            Validate(loConditionAttribute);
            poParser.Data.Push(loConditionAttribute);
        }

        private bool Validate(ConditionAttribute poAttribute)
        {
            // For activity "Order" and attribute "Due Date", ActivityID becomes "Order.DueDate".
            poAttribute.ActivityID = poAttribute.ActivityName + "." + poAttribute.AttributeName.Replace(" ", "");

            return true;
        }
    }

}
