/*
 * Holds one leaf of a condition tree: an attribute name, its data type group, a comparison
 * operator and a value. Accept passes the leaf to a visitor and returns the visitor's answer,
 * which tells the parent expression whether to keep walking.
 */
using System;
using dmsHelper;

namespace mrg
{
	/// <summary>
	/// Summary description for DbCondition.
	/// </summary>
	public class DbCondition : ILeaf
	{
		private DbConditionOperatorEnum meOperator;
		private string msAttributeName = string.Empty;
		private DataTypeGroupEnum meAttributeDataType;
		private object mvValue;
		private DbConditionValueTypeEnum meValueType;
		
		public DbCondition()
		{
            // Constant is the default, so Value is used. When ValueType is user-defined, the
            // builder ignores Value and looks up a parameter named by AttributeName.
            meValueType = DbConditionValueTypeEnum.dcvtConstant;
        }

        public DbConditionOperatorEnum Operator
		{
			get
			{
				return meOperator;
			}
			set
			{
				meOperator = value;
			}
		}

		public string AttributeName
		{
			get
			{
				return msAttributeName;
			}
			set
			{
				msAttributeName = value;
			}
		}

		public DataTypeGroupEnum AttributeDataType
		{
			get
			{
				return meAttributeDataType;
			}
			set
			{
				meAttributeDataType = value;
			}
		}

		public DbConditionValueTypeEnum ValueType
		{
			get
			{
				return meValueType;
			}
			set
			{
				meValueType = value;
			}
		}

		public object Value
		{
			get
			{
				return mvValue;
			}
			set
			{
				mvValue = value;
			}
		}

		public bool Accept(IVisitor poVisitor)
		{
			return poVisitor.Visit(this);
		}
	}
}
