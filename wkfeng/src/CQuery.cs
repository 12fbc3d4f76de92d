/*
 * CQuery holds a query definition (entity name, row limit, distinct flag, column-set number, a
 * criteria tree and a sort list) and converts it to and from an XML string. ToXML builds the text
 * by string concatenation, and SerializeConditionExpression recurses through nested condition
 * expressions. FromXML parses with XmlDocument, and DeserializeConditionExpression rebuilds the
 * tree recursively from the same element names. The sort list is created once in the constructor
 * and only appended to, so calling FromXML on an instance that already has sort entries adds to
 * them.
 */
using System;
using System.Text;
using System.Xml;

using wkflib;

namespace wkfeng
{
	public class CQuery 
	{
		/// <summary>
		/// Default row limit, used at construction and whenever MaxRows is set to 0.
		/// </summary>
		const int CACHE_RECORD_BUFFER = 200; // 1.36 performance tuning

		private CConditionExpression  moCriteria       = null;
		private COrderExpressionList  mcolOrderBy      = null;
		private bool                  mbDistinct       = false;
		private int                   mlMaxRows        = 0;
		private string                msEntityName     = string.Empty;
		/// <summary>
		/// Column-set number; it has no public property here and only round-trips through the
		/// columnset attribute.
		/// </summary>
		private int                   meColumnSet      = 0; 

		public CQuery()
		{
			mcolOrderBy = new COrderExpressionList();
			mlMaxRows   = CACHE_RECORD_BUFFER; // 1.36 performance tuning
		}

		public CConditionExpression Criteria
		{
			get { return moCriteria; }
			set { moCriteria = value; }
		}
		
		public COrderExpressionList OrderBy
		{
			get { return mcolOrderBy; }
		}

		public bool Distinct
		{
			get { return mbDistinct; }
			set { mbDistinct = value; }
		}

		public int MaxRows
		{
			get { return mlMaxRows; }
			// Only an exact 0 is replaced: MaxRows = 0 reads back 200, while negative values are
			// kept as given.
			set {
					mlMaxRows = value; 
					if (mlMaxRows == 0) // 1.36 performance tuning
					{
						mlMaxRows = CACHE_RECORD_BUFFER;
					} 
				}
		}

		public string EntityName
		{
			get { return msEntityName; }
			set { msEntityName = value; }
		}

		/// <summary>
		/// Null or whitespace input returns at once and leaves every field unchanged; otherwise the
		/// root attributes entity, maxrows, distinct and columnset are read directly and must be
		/// present.
		/// </summary>
		public void FromXML(string psXML)
		{
			if (psXML == null   || 
				psXML.Trim().Length == 0)
			{
				return;
			}
			COrderExpression poOrderExpression = null;
			XmlDocument poDoc = new XmlDocument();
			poDoc.LoadXml(psXML);
			XmlNode poNode = poDoc.SelectSingleNode("/query");
			msEntityName = poNode.Attributes.GetNamedItem("entity").InnerText;
			// This assigns the field directly rather than going through MaxRows, so maxrows="0"
			// stays 0 instead of becoming 200.
			mlMaxRows = Convert.ToInt32(poNode.Attributes.GetNamedItem("maxrows").InnerText);

			string sDistinct = poNode.Attributes.GetNamedItem("distinct").InnerText;

			// Accepts both the "True"/"False" text that ToXML writes and numeric text: "1" fails
			// TryParse, then int.Parse gives 1 and Convert.ToBoolean gives true.
			if (!(bool.TryParse(sDistinct, out mbDistinct)))
			{
				mbDistinct = Convert.ToBoolean(int.Parse(sDistinct));
			}

			meColumnSet = Convert.ToInt32(poNode.Attributes.GetNamedItem("columnset").InnerText);

			poNode = poDoc.SelectSingleNode("/query/criteria");

			//Criteria
			if (poNode.ChildNodes.Count > 0)
			{
				// The result can be null when the expression holds no conditions, leaving Criteria
				// null.
				moCriteria = DeserializeConditionExpression(poNode.SelectSingleNode("./conditionexpression"));
			}

			//Joins
			poNode = poDoc.SelectSingleNode("/query/joins");
			foreach (XmlNode poItemNode in poNode.ChildNodes)
			{
			}


			//OrderBy
			poNode = poDoc.SelectSingleNode("/query/orderby");
			foreach (XmlNode poOrderNode in poNode.ChildNodes)
			{
				poOrderExpression = new COrderExpression();
				poOrderExpression.AttributeName = poOrderNode.Attributes.GetNamedItem("attributename").InnerText;
				// The integer sortorder is cast straight to SortOrderEnum, the inverse of the cast
				// in ToXML.
				poOrderExpression.SortOrder = (SortOrderEnum)Convert.ToInt32(poOrderNode.Attributes.GetNamedItem("sortorder").InnerText);
				mcolOrderBy.Add(poOrderExpression);
			}

			//Parameters
			poNode = poDoc.SelectSingleNode("/query/parameters");
			foreach (XmlNode poParamNode in poNode.ChildNodes)
			{
			}
		}

		public string ToXML()
		{
			StringBuilder sb = new StringBuilder();
			// Distinct is written with bool.ToString, giving "True" or "False", which FromXML's
			// TryParse reads back.
			sb.Append("<query entity=\"" + msEntityName + "\" maxrows=\"" + mlMaxRows.ToString() + "\" distinct=\"" + mbDistinct.ToString() + "\" columnset=\"" + meColumnSet.ToString() + "\">");
			// append column set xml
			sb.Append("<columnset/>");

			// append criteria xml
			if (moCriteria != null)
			{
				sb.Append("<criteria>");
				sb.Append(SerializeConditionExpression(moCriteria));
				sb.Append("</criteria>");
			}
			else
			{
				sb.Append("<criteria/>");
			}

			// append join xml
			sb.Append("<joins/>");
			// append orderby xml
			if (mcolOrderBy.Count == 0)
			{
				sb.Append("<orderby/>");
			}
			else
			{
				sb.Append("<orderby>");
				for (int i=0; i<mcolOrderBy.Count; i++)
				{
					COrderExpression orderByAtt = mcolOrderBy.Item(i);

					sb.Append("<sort attributename=\"" + orderByAtt.AttributeName + "\" sortorder=\"" + ((int)orderByAtt.SortOrder).ToString() + "\"/>");
				}
				sb.Append("</orderby>");
			}

			// append parameter list xml
			sb.Append("<parameters/>");
			sb.Append("");
			//end query
			sb.Append("</query>");

			return sb.ToString();
		}

		/// <summary>
		/// Writes the nested expressions first, then the conditions, under the same element names
		/// that DeserializeConditionExpression looks for.
		/// </summary>
		private string SerializeConditionExpression(CConditionExpression poConditionExpression) 
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<conditionexpression logicaloperator=\"" + (int)poConditionExpression.LogicalOperator + "\">");
			//Nested Expressions
			if (poConditionExpression.ConditionExpressions.Count > 0)
			{
				sb.Append("<conditionexpressions>");
				foreach(CConditionExpression pcConditionExpression in poConditionExpression.ConditionExpressions)
				{
					sb.Append(SerializeConditionExpression(pcConditionExpression));
				}
				sb.Append("</conditionexpressions>");
			}
			else
			{
				sb.Append("<conditionexpressions/>");
			}
			//Conditions
			if (poConditionExpression.Conditions.Count > 0)
			{				
				sb.Append("<conditions>");
				foreach (CCondition pcCondition in poConditionExpression.Conditions)
				{
					// Only the condition value passes through XMLEscape; the operator and value
					// type are written as their integer enum values.
					sb.Append("<condition attributename=\"" + pcCondition.AttributeName + "\" operator=\"" + (int)pcCondition.Operator + "\" valuetype=\"" + (int)pcCondition.ValueType + "\">" + XMLEscape(Convert.ToString(pcCondition.Value)) + "</condition>");
				}
				sb.Append("</conditions>");
			}
			else
			{
				sb.Append("<conditions/>");
			}
			sb.Append("</conditionexpression>");

			return sb.ToString();
		}


		/// <summary>
		/// Returns null for an expression with neither nested expressions nor conditions, and
		/// parents skip null children, so empty subtrees are pruned: an expression whose only child
		/// is empty also becomes null.
		/// </summary>
		private CConditionExpression DeserializeConditionExpression(XmlNode poNode) 
		{
			CConditionExpression poNewConditionExpression = new CConditionExpression();

			poNewConditionExpression.LogicalOperator = (LogicalOperatorEnum) Convert.ToInt32(poNode.Attributes.GetNamedItem("logicaloperator").InnerText);

			XmlNode poNeConditionExpressionNode = poNode.SelectSingleNode("./conditionexpressions");
			foreach (XmlNode poConNode in poNeConditionExpressionNode.ChildNodes)
			{
				CConditionExpression poConExCriteria = DeserializeConditionExpression(poConNode);
				if (poConExCriteria != null)
				{
					poNewConditionExpression.ConditionExpressions.Add(poConExCriteria);
				}
			}

			XmlNode poConditionsNode = poNode.SelectSingleNode("./conditions");
			foreach (XmlNode poConditionNode in poConditionsNode.ChildNodes)
			{
				CCondition  poNewCondition     = new CCondition();
				poNewCondition.AttributeName   = poConditionNode.Attributes.GetNamedItem("attributename").InnerText;
				poNewCondition.Operator        = (ConditionOperatorEnum) Convert.ToInt32(poConditionNode.Attributes.GetNamedItem("operator").InnerText);
				poNewCondition.ValueType       = (ConditionFieldValueTypeEnum) Convert.ToInt32(poConditionNode.Attributes.GetNamedItem("valuetype").InnerText);
				// InnerText decodes entities, so a value written as a&lt;b reads back as a<b.
				poNewCondition.Value           = poConditionNode.InnerText;
				
				poNewConditionExpression.Conditions.Add(poNewCondition);
			}
			
			if (poNewConditionExpression.ConditionExpressions.Count <= 0 && poNewConditionExpression.Conditions.Count <= 0)
			{
				return null;
			}
			else
			{
				return poNewConditionExpression;
			}
    
		}

		private string XMLEscape(string psXMLStr)
		{
			// replace the special char before ' <' and '>' ,Const_Defect_1825
			return psXMLStr.Replace("\\","\\\\").Replace("\t","\\t").Replace(Environment.NewLine, "").Replace("\r","\\n").Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");

		}
	}
}
