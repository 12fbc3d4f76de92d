/*
 * Holds one comparison of a workflow activity attribute against a typed value and renders it as
 * text such as Approve.Amount > 5. Display mode uses the attribute's display name, while the other
 * mode uses its schema name and literal true/false. Register and Unregister are passed on to the
 * attached attribute when one is set.
 */
using System;
using Renrato.Common;
using WkfHelper;
namespace Wkfdesigner
{
	internal class Condition
	{
		#region Member Variables
		private string msComparisonOperator = string.Empty;
		private ConditionAttribute moAttribute;
		private object mvValue;
		private wkfDataTypeEnum meValueType;
		#endregion
		#region Properties
		public ConditionAttribute ConditionAttribute
		{
			get { return moAttribute; }
			set { moAttribute = value; }
		}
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
		#endregion
		#region Public Methods
		/// <summary>
		/// Builds the text as activity.attribute, then operator, then value; returns an empty
		/// string when no attribute is set, whatever the operator or value.
		/// </summary>
		public string ToStringHashCode(bool pbForDispaly = true)
		{
			string sRetVal = string.Empty;
			string sAttributeName = string.Empty;
			sRetVal = "";
			if (moAttribute != null)
			{
				if (pbForDispaly)
					sAttributeName = moAttribute.AttributeName;
				else
					sAttributeName = moAttribute.AttributeSchemaName;

				// Names containing a space are bracketed, so activity Approve with attribute Due
				// Date gives Approve.[Due Date].
				if (sAttributeName.IndexOf(' ') >= 0)
					sRetVal = moAttribute.ActivityName + ".[" + sAttributeName + "]";
				else
					sRetVal = moAttribute.ActivityName + "." + sAttributeName;

				// Matching ignores case; an operator outside these seven adds nothing, so the
				// attribute and value text run together with no operator between them.
				switch (msComparisonOperator.ToLower())
				{
					case "equals":
						sRetVal += " = ";
						break;
					case "doesnotequal":
						sRetVal += " <> ";
						break;
					case "greaterthan":
						sRetVal += " > ";
						break;
					case "lessthan":
						sRetVal += " < ";
						break;
					case "greaterthanequalto":
						sRetVal += " >= ";
						break;
					case "lessthanequalto":
						sRetVal += " <= ";
						break;
					case "like":
						sRetVal += " Like ";
						break;
				}
				if (mvValue == null)
					sRetVal += "NULL ";
			    else if(Equals(mvValue,null))
			        sRetVal += "UNSPECIFIED ";
				else
				{
					switch (meValueType)
					{
						case wkfDataTypeEnum.dtBoolean:
							// Display mode uses text from modErrorHandling.GetString, and the
							// other mode writes lowercase true or false; either way mvValue must
							// be a boxed bool.
							if (pbForDispaly)
							{
								if ((bool)mvValue)
									sRetVal += modErrorHandling.GetString(40960) + " ";
								else
									sRetVal += modErrorHandling.GetString(40961) + " ";
							}
							else
							{
								if ((bool)mvValue)
									sRetVal += @"true ";
								else
									sRetVal += @"false ";
							}
							break;
						// Dates are wrapped in # marks with unpadded month and day, and times use
						// a 24-hour clock; mvValue must hold a DateTime.
						case wkfDataTypeEnum.dtDate:
							sRetVal += ((DateTime)mvValue).ToString(@"\#M\/d\/yyyy\# ");
							break;
						case wkfDataTypeEnum.dtTime:
							sRetVal += ((DateTime)mvValue).ToString(@"\#HH\:mm\:ss\# ");
							break;
						case wkfDataTypeEnum.dtDateTime:
							sRetVal += ((DateTime)mvValue).ToString(@"\#M\/d\/yyyy HH\:mm\:ss\# ");
							break;
						case wkfDataTypeEnum.dtNumber:
							// Invariant culture keeps a decimal point, so 2.5 renders as 2.5 in
							// any locale; no trailing space is added here, unlike the other
							// branches, and a boxed int instead of a double fails the cast.
							sRetVal += ((double)mvValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
							break;
						default:
							// Any other type is cast to string and wrapped in single quotes, so
							// abc becomes 'abc'.
							sRetVal += @"'" + (string)mvValue + "'";
							break;
					}
				}
			}
			return sRetVal;
		}
		/// <summary>
		/// Does nothing when no attribute is attached; Unregister below behaves the same way.
		/// </summary>
		public void Register()
		{
			if (moAttribute != null)
			{
				moAttribute.Register();
			}
		}
		public void Unregister()
		{
			if (moAttribute != null)
			{
				moAttribute.Unregister();
			}
		}
		#endregion
	}
}
