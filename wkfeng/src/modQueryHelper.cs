/*
 * Builds a CCondition from an attribute, operator and value, with the value type defaulting to a
 * constant, so a criterion takes one call.
 */
namespace wkfeng
{
	using System;
    using WkfHelper;

	internal static class modQueryHelper
	{
		internal static CCondition AddCondition(string psAttribute, ConditionOperatorEnum peOperator, object pValue, ConditionFieldValueTypeEnum peValueType = ConditionFieldValueTypeEnum.dcfvtConstant)
		{
			CCondition oCondition = new CCondition();
			oCondition.AttributeName=psAttribute;
			oCondition.Operator=peOperator;
			oCondition.Value=pValue;
			oCondition.ValueType=peValueType;
			return oCondition;
		}
	}
}
