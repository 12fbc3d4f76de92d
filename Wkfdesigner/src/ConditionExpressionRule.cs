/*
 * Reduction rule of a filter expression (reductions 5 and 6) for the designer's condition parser:
 * joins the designer's Condition objects on the parser's data stack into one ConditionExpression.
 * It follows wkfeng.ConditionExpressionRule, which builds the engine's own Condition and
 * ConditionExpression types and so cannot serve CTransition.ParseCondition.
 */
using Renrato.Parser.Base;

namespace Wkfdesigner
{
	internal class ConditionExpressionRule : IRule
	{
		public void Reduce(IParser poParser, int plReductionID)
		{
			ConditionExpression loConRootExp = null;
			ConditionExpression loCondChildExp = null;
			Condition loCond = null;
			string lsLogicalOperator = string.Empty;

			if (plReductionID != 5)
			{
				loConRootExp = new ConditionExpression();
				loCond = (Condition)poParser.Data.Pop();
				loConRootExp.Conditions.Add(System.Guid.NewGuid().ToString(), loCond);
				poParser.Data.Push(loConRootExp);
				return;
			}

			loCond = (Condition)poParser.Data.Pop();
			switch (((wkfeng.ParseObject)poParser.Data.Pop()).TokenSubType.ToUpper())
			{
				case "OR":
					lsLogicalOperator = "OR";
					break;
				case "AND":
					lsLogicalOperator = "AND";
					break;
			}

			loConRootExp = (ConditionExpression)poParser.Data.Pop();
			if (string.IsNullOrEmpty(loConRootExp.LogicalOperator) || loConRootExp.LogicalOperator == lsLogicalOperator)
			{
				loConRootExp.LogicalOperator = lsLogicalOperator;
				loConRootExp.Conditions.Add(System.Guid.NewGuid().ToString(), loCond);
			}
			else
			{
				loCondChildExp = loConRootExp;
				loConRootExp = new ConditionExpression();
				loConRootExp.LogicalOperator = lsLogicalOperator;
				loConRootExp.Conditions.Add(System.Guid.NewGuid().ToString(), loCond);
				loConRootExp.ConditionExpressions.Add(System.Guid.NewGuid().ToString(), loCondChildExp);
			}
			poParser.Data.Push(loConRootExp);
		}
	}
}
