/*
 * Holds one node of a nested filter tree: its own conditions, its child condition expressions, and
 * the AND/OR operator that joins them. A visitor walks the tree depth-first through Accept,
 * handling child expressions before this node's conditions. Serialize and Deserialize turn the
 * node into a conditionexpression element that wraps a conditionexpressions element and then a
 * conditions element, in that order.
 */
namespace renvevex
{
	using System;
	using System.Xml;
	using dmsHelper;

	public class ConditionExpression:IComposite,IXMLSerializer
	{
		Conditions mcolConditions;
		CConditionExpressions mcolConditionExps;
		LogicalOperatorEnum meLogicalOperator;

		public Conditions Conditions
		{
			get
			{
				return mcolConditions;
			}
		}

		public CConditionExpressions ConditionExpressions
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

		#region IComposite Members

		/// <summary>
		/// Child expressions are visited first, then this node's own conditions, then VisitLeave
		/// closes the node. A false from any child or condition stops the walk, skips VisitLeave
		/// and returns false, which in turn breaks the parent's loop. When VisitEnter returns
		/// false, nothing below this node is visited and false is returned as well.
		/// </summary>
		bool IComposite.Accept(IVisitor poVisitor) 
		{
			bool lbRetVal= false;
			bool lbCanContinue=true;

			if(poVisitor.VisitEnter(this))
			{
				foreach(object lcChild in  mcolConditionExps)
				{
					lbCanContinue=((IComposite)lcChild).Accept(poVisitor);
					if(!lbCanContinue)
						break;
				}

				if(lbCanContinue)
				{
					foreach(object lcChild in mcolConditions)
					{
						lbCanContinue = ((ILeaf)lcChild).Accept(poVisitor);
						if(!lbCanContinue)
							break;
					}
				}

				if(lbCanContinue)
					lbRetVal=poVisitor.VisitLeave(this);
			}

			return lbRetVal;
		}


		#endregion
		#region IXMLSerializer Members

		public ConditionExpression()
		{
			mcolConditions= new Conditions();
			mcolConditionExps= new	CConditionExpressions();
			// A new expression joins its members with AND until LogicalOperator is set.
			meLogicalOperator =	LogicalOperatorEnum.dloAnd;
		}

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
			XmlNode lxMLNode = lxMLDoc.SelectSingleNode("/conditionexpression");
			meLogicalOperator =(LogicalOperatorEnum)System.Convert.ToInt32(lxMLNode.Attributes.GetNamedItem("logicaloperator").InnerText);
			// An absolute XPath is evaluated from the document root whichever node it is called
			// on, so these lookups still find the child elements after lxMLNode has moved.
			lxMLNode = 	lxMLNode.SelectSingleNode("/conditionexpression/conditionexpressions");
			((IXMLSerializer)mcolConditionExps).Deserialize(lxMLNode.OuterXml);
			lxMLNode = 	lxMLNode.SelectSingleNode("/conditionexpression/conditions");
			((IXMLSerializer)mcolConditions).Deserialize(lxMLNode.OuterXml);
		}

		string IXMLSerializer.Serialize()
		{
			// An expression with no conditions and no children serializes to an empty string
			// rather than an empty element.
			if(mcolConditions.Count==0 && mcolConditionExps.Count==0)
				return string.Empty;

			string lsRetVal = "<conditionexpression logicaloperator="+"\"" + ((int)meLogicalOperator).ToString() +"\"" +">";
			IXMLSerializer lxMLMember;
			lxMLMember = mcolConditionExps;

			lsRetVal = lsRetVal + lxMLMember.Serialize();
			lxMLMember = mcolConditions;
			lsRetVal=lsRetVal + lxMLMember.Serialize();
	
			return lsRetVal + "</conditionexpression>";
		}

		#endregion IXMLSerializer Members
	}
}
