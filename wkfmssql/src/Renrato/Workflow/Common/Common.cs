/*
 * Models a query (entity name, criteria tree, sort terms, row limit and distinct flag) and turns
 * it into an XML string and back. CQuery.ToXML walks the criteria tree with the recursive
 * SerializeConditionExpression, and FromXML reads the same element layout back through
 * DeserializeConditionExpression. CConditionExpression is a composite node that holds nested
 * expressions and leaf CCondition objects, and its Accept drives a visitor over that tree. Each
 * list class wraps an OrderedDictionary, so enumeration yields values in insertion order.
 * CAttributes keys entries by lowercased name, while the other lists key them by new GUID strings.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Xml;

using System.Collections.Generic;

using WkfHelper;
using System.Reflection;

namespace Renrato.Workflow.Common
{
	/// <summary>
	/// Plain holder for one attribute's name, schema name, entity alias and data type;
	/// CAttributes.Add fills in all four.
	/// </summary>
	class CAttribute
	{
		private string msName = string.Empty;
		private string msSchemaName = string.Empty;
		private string msEntityAlias = string.Empty;
		private EnumQueryDataType	meDataType;

		public string EntityAlias
		{
			get
			{
				return this.msEntityAlias;
			}
			set
			{
				this.msEntityAlias = value;
			}
		}

		public EnumQueryDataType DataType
		{
			get
			{
				return this.meDataType;
			}
			set
			{
				this.meDataType = value;
			}
		}
		public string SchemaName
		{
			get
			{
				return this.msSchemaName;
			}
			set
			{
				this.msSchemaName = value;
			}
		}

		public string Name
		{
			get
			{
				return this.msName;
			}
			set
			{
				this.msName = value;
			}
		}
	}

	/// <summary>
	/// DefaultMember marks Item as the default member for late-bound callers; entries are keyed by
	/// lowercased Name, so string lookups ignore case and integer lookups follow insertion order.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	class CAttributes : IEnumerable
	{
		private System.Collections.Specialized.OrderedDictionary moAttributes;

		public CAttributes()
		{
			moAttributes = new OrderedDictionary();
		}

		/// <summary>
		/// Stores the new attribute under its lowercased Name; a second name differing only in case
		/// hits an existing key, so OrderedDictionary.Add throws ArgumentException. A null psName
		/// throws at ToLower.
		/// </summary>
		public void Add(string psAlias, string psSchemaName, string psName, EnumQueryDataType peDataType)
		{
			CAttribute loAttribute = new CAttribute();

			loAttribute.EntityAlias = psAlias;
			loAttribute.SchemaName = psSchemaName;
			loAttribute.Name = psName;
			loAttribute.DataType = peDataType;

			moAttributes.Add(
					loAttribute.Name.ToLower().ToLower(),
					loAttribute);
		}

		public int Count
		{
			get
			{
				return moAttributes.Count;
			}

		}

		/// <summary>
		/// Enumerates the dictionary's values rather than its entries, so foreach yields CAttribute
		/// objects in the order they were added.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.moAttributes.Values.GetEnumerator();
		}

		/// <summary>
		/// Positional, zero-based lookup; an index outside 0 to Count-1 makes OrderedDictionary
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		public CAttribute Item(int piIndexKey)
		{
			return (CAttribute)moAttributes[piIndexKey];
		}

		/// <summary>
		/// Lowercases the key to match how Add stored it; an unknown name yields null rather than
		/// an exception.
		/// </summary>
		public CAttribute Item(string psIndexKey)
		{
			return (CAttribute)moAttributes[psIndexKey.ToLower()];
		}
	}
}

namespace Renrato.Workflow.Common
{
	/// <summary>
	/// Leaf of the criteria tree: an attribute name, an operator, a value type and the value kept
	/// as a string.
	/// </summary>
	public class CCondition : WkfHelper.ILeafNode
	{
		private string mvValue = string.Empty;
		private string msAttributeName = string.Empty;
		private ConditionOperatorEnum meOperator;
		private ConditionFieldValueTypeEnum meValueType;

		public ConditionOperatorEnum Operator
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
		public ConditionFieldValueTypeEnum ValueType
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
		public string Value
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

		public CCondition()
		{
			// Constant is the default; FromXML overwrites it with the number read from the
			// valuetype attribute.
			meValueType = ConditionFieldValueTypeEnum.dcfvtConstant;
		}

		/// <summary>
		/// Passes this node to the visitor's leaf overload; the returned flag tells the parent
		/// CConditionExpression whether to keep visiting siblings.
		/// </summary>
		public bool Accept(IVisitor poVisitor)
		{
			return poVisitor.Visit((WkfHelper.ILeafNode)this);
		}

	}
}
namespace Renrato.Workflow.Common
{
	/// <summary>
	/// Composite node that groups nested expressions and conditions under one logical operator, AND
	/// by default.
	/// </summary>
	public class CConditionExpression : WkfHelper.ICompositeNode
	{
		private CConditions mcolConditions;
		private CConditionExpressionList mcolConditionExps;
		private LogicalOperatorEnum meLogicalOperator;

		public CConditions Conditions
		{
			get
			{
				return mcolConditions;
			}
		}
		public CConditionExpressionList ConditionExpressions
		{
			get
			{
				return mcolConditionExps;
			}
		}

		public LogicalOperatorEnum LogicalOperator
		{
			get
			{
				return meLogicalOperator;
			}
			set
			{
				meLogicalOperator = value;
			}
		}

		public CConditionExpression()
		{
			mcolConditions = new CConditions();
			mcolConditionExps = new CConditionExpressionList();
			meLogicalOperator = LogicalOperatorEnum.dloAnd;
		}

		~CConditionExpression()
		{
			mcolConditionExps = null;
			mcolConditions = null;
		}

		/// <summary>
		/// If VisitEnter returns false, no children are visited, but lbAccept stays true, so
		/// VisitLeave still runs and its result is returned. If any child returns false, iteration
		/// stops and VisitLeave is skipped, giving false. Example: with two nested expressions
		/// where the second returns false, no condition is visited and the result is false.
		/// </summary>
		public bool Accept(IVisitor poVisitor)
		{
			bool vAccept = false;
			bool lbAccept = true;

			if (poVisitor.VisitEnter((WkfHelper.ICompositeNode)this))
			{
				foreach (WkfHelper.ICompositeNode loEachConditionExp in mcolConditionExps)
				{
					lbAccept = loEachConditionExp.Accept(poVisitor);
					if (lbAccept == false)
					{
						break;
					}
				}
				if (lbAccept)
				{
					// Conditions are reached only after every nested expression has accepted the
					// visitor, so nested groups are always visited before this node's own leaves.
					foreach (WkfHelper.ILeafNode loEachCondition in mcolConditions)
					{
						lbAccept = loEachCondition.Accept(poVisitor);
						if (lbAccept == false)
						{
							break;
						}
					}
				}
			}

			if (lbAccept)
			{
				vAccept = poVisitor.VisitLeave((WkfHelper.ICompositeNode)this);
			}
			return vAccept;
		}
	}
}
namespace Renrato.Workflow.Common
{
	public class CConditionExpressionList : IEnumerable
	{
		private System.Collections.Specialized.OrderedDictionary mcolConditionExpression; // system own Collection Data Type

		public void Add(CConditionExpression poConditionExp)
		{
			// Each entry gets a fresh GUID key, so the same expression can be added twice and
			// callers never receive the key.
			mcolConditionExpression.Add(Guid.NewGuid().ToString(), poConditionExp);
		}

		public bool Exist(object vntindexKey)
		{
			// True when Item finds a non-null entry for the key; an unknown key gives null, so
			// this returns false.
			return Item(vntindexKey) != null;
		}

		public CConditionExpression Item(object vntindexKey)
		{
			return (CConditionExpression)mcolConditionExpression[vntindexKey];
		}

		public int Count
		{
			get
			{
				return mcolConditionExpression.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.mcolConditionExpression.Values.GetEnumerator();
		}

		internal void Remove(object vntindexKey) {   // system own remove() method
			// The cast makes a non-string key throw InvalidCastException; lowercasing still
			// matches stored keys because Guid.ToString produces lowercase hex.
			mcolConditionExpression.Remove(((string)vntindexKey).ToLower());
		}

		public CConditionExpressionList()
		{
			mcolConditionExpression = new System.Collections.Specialized.OrderedDictionary();
		}

	}
}
namespace Renrato.Workflow.Common
{
	/// <summary>
	/// Same GUID-keyed, insertion-ordered pattern as CConditionExpressionList, holding the leaf
	/// conditions of one expression.
	/// </summary>
	public class CConditions : IEnumerable
	{
		private System.Collections.Specialized.OrderedDictionary mcolCondition; // system own Collection Data Type

		public void Add(CCondition poCondition)
		{
			mcolCondition.Add(Guid.NewGuid().ToString(), poCondition);
		}

		public bool Exist(object vntindexKey)
		{
			return Item(vntindexKey) != null;
		}

		public CCondition Item(object vntindexKey)
		{
			return (CCondition)mcolCondition[vntindexKey];
		}

		public int Count
		{
			get
			{
				return mcolCondition.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mcolCondition.Values.GetEnumerator();
		}

		public CConditions()
		{
			mcolCondition = new OrderedDictionary();
		}
	}
}
namespace Renrato.Workflow.Common
{
	/// <summary>
	/// One sort term: the attribute to sort on and its direction.
	/// </summary>
	public class COrderExpression
	{
		private string msAttributeName = string.Empty;
		private SortOrderEnum meSortOrder;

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
		public SortOrderEnum SortOrder
		{
			get
			{
				return meSortOrder;
			}
			set
			{
				meSortOrder = value;
			}
		}

	}
}

namespace Renrato.Workflow.Common
{
	/// <summary>
	/// Insertion order here becomes the order of the sort elements that ToXML writes.
	/// </summary>
	public class COrderExpressionList : IEnumerable
	{
		private System.Collections.Specialized.OrderedDictionary mcolOrderExpression; // system own Collection Data Type

		public void Add(COrderExpression poOrderExp)
		{
			mcolOrderExpression.Add(Guid.NewGuid().ToString(), poOrderExp);
		}

		public bool Exist(object vntindexKey)
		{
			return Item(vntindexKey) != null;
		}

		public COrderExpression Item(object vntindexKey)
		{
			return (COrderExpression)mcolOrderExpression[vntindexKey];
		}

		public int Count
		{
			get
			{
				return mcolOrderExpression.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mcolOrderExpression.Values.GetEnumerator();
		}
		public COrderExpressionList()
		{
			mcolOrderExpression = new System.Collections.Specialized.OrderedDictionary();
		}
	}
}
namespace Renrato.Workflow.Common
{
	public class CQuery
	{
		/// <summary>
		/// Row limit used when MaxRows is never set or is set to zero.
		/// </summary>
		private const int CACHE_RECORD_BUFFER = 200;

		private string msEntityName = string.Empty;
		private CConditionExpression moCriteria;
		private COrderExpressionList mcolOrderBy;
		private bool mbDistinct;
		private int mlMaxRows;
		/// <summary>
		/// Integer carried through the columnset root attribute by FromXML and ToXML; no property
		/// in this class exposes it.
		/// </summary>
		private int meColumnSet;

		public CQuery()
		{
			mcolOrderBy = new COrderExpressionList();
			mlMaxRows = CACHE_RECORD_BUFFER;
		}


		public CConditionExpression Criteria
		{
			get
			{
				return moCriteria;
			}
			set
			{
				moCriteria = value;
			}
		}

		public COrderExpressionList OrderBy
		{
			get
			{
				return mcolOrderBy;
			}
		}

		public bool Distinct
		{
			get
			{
				return mbDistinct;
			}
			set
			{
				mbDistinct = value;
			}
		}

		public int MaxRows
		{
			get
			{
				return mlMaxRows;
			}
			// Zero falls back to 200; negative values are kept as given.
			set
			{
				mlMaxRows = value;
				if (mlMaxRows == 0)
				{
					mlMaxRows = CACHE_RECORD_BUFFER;
				}
			}
		}

		public string EntityName
		{
			get
			{
				return msEntityName;
			}
			set
			{
				msEntityName = value;
			}
		}

		/// <summary>
		/// Empty or whitespace-only input returns with the object unchanged. Otherwise the query
		/// root needs entity, maxrows, distinct and columnset attributes plus criteria, joins,
		/// orderby and parameters children; if any is missing, a NullReferenceException follows.
		/// Sort terms are appended to the existing OrderBy list, not swapped in.
		/// </summary>
		public void FromXML(string psXML)
		{
			XmlDocument loDoc = null;
			XmlNode loNode = null;
			COrderExpression loOrderExp = null;

			if (string.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
			{
				return;
			}

			loDoc = new XmlDocument();
			loDoc.LoadXml(psXML);

			//root query
			loNode = loDoc.SelectSingleNode("/query");
			msEntityName = loNode.Attributes.GetNamedItem("entity").InnerText;
			mlMaxRows = Convert.ToInt32(loNode.Attributes.GetNamedItem("maxrows").InnerText);
			string result = loNode.Attributes.GetNamedItem("distinct").InnerText;
			// TryParse accepts True or False in any letter case, which matches what bool.ToString
			// writes in ToXML; text it rejects goes on to Convert.ToBoolean, which throws
			// FormatException.
			mbDistinct = (bool.TryParse(result, out mbDistinct)) ? mbDistinct : Convert.ToBoolean(result);
			meColumnSet = Convert.ToInt32(loNode.Attributes.GetNamedItem("columnset").InnerText);

			//criteria
			loNode = loDoc.SelectSingleNode("/query/criteria");
			// Criteria is replaced only when the element has children, and the deserializer
			// returns null for an expression with no content, so moCriteria can still end up null.
			if (loNode.ChildNodes.Count > 0)
			{
				moCriteria = DeserializeConditionExpression(loNode.SelectSingleNode("./conditionexpression"));
			}

			//joins
			loNode = loDoc.SelectSingleNode("/query/joins");
			foreach (XmlNode loTmpNode in loNode.ChildNodes)
			{
			}

			//orderby
			loNode = loDoc.SelectSingleNode("/query/orderby");
			foreach (XmlNode loTmpNode in loNode.ChildNodes)
			{
				loOrderExp = new COrderExpression();
				loOrderExp.AttributeName = loTmpNode.Attributes.GetNamedItem("attributename").InnerText;
				// The number is wrapped with Enum.ToObject, so a value outside SortOrderEnum's
				// members is kept without error.
				loOrderExp.SortOrder = (SortOrderEnum)Enum.ToObject(typeof(SortOrderEnum), int.Parse(loTmpNode.Attributes.GetNamedItem("sortorder").InnerText));
				mcolOrderBy.Add(loOrderExp);
				loOrderExp = null;
			}
			//parameters
			loNode = loDoc.SelectSingleNode("/query/parameters");
			foreach (XmlNode loTmpNode in loNode.ChildNodes)
			{
			}
		}

		/// <summary>
		/// Built by string concatenation: only condition values pass through XMLEscape, so entity
		/// and sort attribute names must not contain quotes or angle brackets. Example: a default
		/// query for entity account gives &lt;query entity="account" maxrows="200" distinct="False"
		/// columnset="0"&gt;&lt;columnset/&gt;&lt;criteria/&gt;&lt;joins/&gt;&lt;orderby/&gt;&lt;parameters/&gt;&lt;/query&gt;.
		/// </summary>
		public string ToXML()
		{
			const string EOL = "";

			StringBuilder lsbXml = new StringBuilder();
			lsbXml.Append( // root query
				"<query entity=\"" + msEntityName +
				"\" maxrows=\"" + mlMaxRows.ToString() + "\" distinct=\"" + mbDistinct.ToString() + "\" columnset=\"" + meColumnSet.ToString() + "\">");
			// Always written empty; FromXML reads the column set only from the root attribute.
			lsbXml.Append("<columnset/>");
			//criteria
			if (moCriteria != null)
			{
				lsbXml.Append("<criteria>");
				lsbXml.Append(this.SerializeConditionExpression(moCriteria));
				lsbXml.Append("</criteria>");
			}
			else
			{
				lsbXml.Append("<criteria/>");
			}
			lsbXml.Append("<joins/>");
			//orderby
			if (mcolOrderBy.Count == 0)
			{
				lsbXml.Append("<orderby/>");
			}
			else
			{
				lsbXml.Append("<orderby>");
				foreach (COrderExpression loOrderExp in mcolOrderBy)
				{
					lsbXml.Append("<sort attributename=\"" + loOrderExp.AttributeName + "\" sortorder=\"" + ((int)loOrderExp.SortOrder).ToString() + "\"/>");
				}
				lsbXml.Append("</orderby>");
			}
			//parameters
			lsbXml.Append("<parameters/>");
			lsbXml.Append(EOL);

			lsbXml.Append("</query>");

			return lsbXml.ToString();
		}

		/// <summary>
		/// Writes operators as their integer values, nested expressions (recursively) before
		/// conditions, and empty collections as self-closing elements.
		/// DeserializeConditionExpression selects both child elements on every node, so both must
		/// always be present.
		/// </summary>
		private string SerializeConditionExpression(CConditionExpression poConditionExpression)
		{
			StringBuilder lsbXml = new StringBuilder();

			lsbXml.Append("<conditionexpression logicaloperator=\"" + ((int)poConditionExpression.LogicalOperator).ToString() + "\">");
			if (poConditionExpression.ConditionExpressions.Count > 0)
			{
				lsbXml.Append("<conditionexpressions>");
				foreach (CConditionExpression loEachConditionExpression in poConditionExpression.ConditionExpressions)
				{
					lsbXml.Append(this.SerializeConditionExpression(loEachConditionExpression));
				}
				lsbXml.Append("</conditionexpressions>");
			}
			else
			{
				lsbXml.Append("<conditionexpressions/>");
			}

			if (poConditionExpression.Conditions.Count > 0)
			{
				lsbXml.Append("<conditions>");
				foreach (Renrato.Workflow.Common.CCondition loEachCondition in poConditionExpression.Conditions)
				{
					lsbXml.Append("<condition attributename=\"" + loEachCondition.AttributeName + "\" operator=\"" + ((int)loEachCondition.Operator).ToString() + "\" valuetype=\"" + ((int)loEachCondition.ValueType).ToString() + "\">" + XMLEscape(loEachCondition.Value) + "</condition>");
				}
				lsbXml.Append("</conditions>");
			}
			else
			{
				lsbXml.Append("<conditions/>");
			}

			lsbXml.Append("</conditionexpression>");
			return lsbXml.ToString();
		}
		/// <summary>
		/// Rebuilds one expression recursively and returns null when it has neither nested
		/// expressions nor conditions. Null children are dropped, so empty groups disappear after a
		/// round trip. A missing conditionexpressions or conditions element throws
		/// NullReferenceException.
		/// </summary>
		private CConditionExpression DeserializeConditionExpression(XmlNode poNode)
		{
			CConditionExpression loConditionExpression = null;
			CConditionExpression loChildConditionExpression = null;
			CCondition loCondition = null;
			CConditionExpression loNewConditionExpression = new CConditionExpression();

			loNewConditionExpression.LogicalOperator = (LogicalOperatorEnum)Convert.ToInt32(poNode.Attributes.GetNamedItem("logicaloperator").InnerText);

			if (poNode.SelectSingleNode("./conditionexpressions").ChildNodes.Count > 0)
			{
				foreach (XmlNode loEachConditionExp in poNode.SelectSingleNode("./conditionexpressions").ChildNodes)
				{
					loChildConditionExpression = DeserializeConditionExpression(loEachConditionExp);
					if (loChildConditionExpression != null)
					{
						loNewConditionExpression.ConditionExpressions.Add(loChildConditionExpression);
						loChildConditionExpression = null;
					}
				}
			}
			// conditions
			if (poNode.SelectSingleNode("./conditions").ChildNodes.Count > 0)
			{
				foreach (XmlNode loEachCondition in poNode.SelectSingleNode("./conditions").ChildNodes)
				{
					loCondition = new CCondition();
					loCondition.AttributeName = loEachCondition.Attributes.GetNamedItem("attributename").InnerText;
					loCondition.Operator = (Renrato.Workflow.Common.ConditionOperatorEnum)Convert.ToInt32(loEachCondition.Attributes.GetNamedItem("operator").InnerText);
					loCondition.ValueType = (ConditionFieldValueTypeEnum)Convert.ToInt32(loEachCondition.Attributes.GetNamedItem("valuetype").InnerText);
					// InnerText turns entities such as &amp; back into characters, but the
					// backslash sequences added by XMLEscape are not reversed: a value a\b is
					// written as a\\b and read back as a\\b.
					loCondition.Value = loEachCondition.InnerText;

					loNewConditionExpression.Conditions.Add(loCondition);
					loCondition = null;
				}
			}

			if (loNewConditionExpression.ConditionExpressions.Count > 0 || loNewConditionExpression.Conditions.Count > 0)
			{
				loConditionExpression = loNewConditionExpression;
			}
			else
			{
				loConditionExpression = null;
			}
			return loConditionExpression;
		}

		/// <summary>
		/// Order matters: backslashes are doubled first so the \t and \n sequences added later are
		/// not doubled again, and &amp; is replaced before the entity replacements that introduce
		/// new ampersands. Where NewLine is \r\n, that pair is deleted before any lone \r becomes a
		/// literal \n. Example: a"b\c becomes a&amp;quot;b\\c. A null argument throws.
		/// </summary>
		private string XMLEscape(string psXMLStr)
		{
			return psXMLStr.Replace("\\", @"\\")
					.Replace("\t", @"\t")
					.Replace(Environment.NewLine, "")
					.Replace("\r", @"\n")
					.Replace("&", "&amp;")
					.Replace("\"", "&quot;")
					.Replace("<", "&lt;")
					.Replace(">", "&gt;");
		}
	}
}
