/*
 * Leaf of a condition tree: one test that compares the attribute named by AttributeName against
 * Value using Operator, where ValueType tells how Value is to be read. The class holds data only;
 * evaluation happens in a visitor reached through Accept.
 */
namespace wkfeng
{
    using System;
    using System.Runtime.CompilerServices;
    using WkfHelper;

    public class CCondition : ILeafNode
    {
        /// <summary>
        /// CCondition
        /// </summary>
        private ConditionOperatorEnum meOperator = ConditionOperatorEnum.dcoEqualto;
        private string msAttributeName = string.Empty;
        private object mvValue;
        private ConditionFieldValueTypeEnum meValueType;

        /// <summary>
        /// The defaults are the Equalto operator and a constant value type, with Value left null
        /// and AttributeName empty.
        /// </summary>
        public CCondition()
        {
            this.meValueType = ConditionFieldValueTypeEnum.dcfvtConstant;
        }


        public ConditionOperatorEnum Operator
        {
            get
            {
                return this.meOperator;
            }
            set
            {
                this.meOperator = value;
            }
        }

        public string AttributeName
        {
            get
            {
                return this.msAttributeName;
            }
            set
            {
                this.msAttributeName = value;
            }
        }

        public ConditionFieldValueTypeEnum ValueType
        {
            get
            {
                return this.meValueType;
            }
            set
            {
                this.meValueType = value;
            }
        }

        public object Value
        {
            get
            {
                return this.mvValue;
            }
            set
            {
                this.mvValue = value;
            }
        }

        /// <summary>
        /// Returns the visitor's answer, which CConditionExpression.Accept uses to decide whether
        /// to keep visiting the sibling nodes.
        /// </summary>
        public bool Accept(IVisitor poVisitor)
        {
            return poVisitor.Visit(this);
        }

    }
}
