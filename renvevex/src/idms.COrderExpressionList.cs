/*
 * Keeps sort keys in the order they were added and serializes them, in that order, as sort
 * elements inside an orderby element. Deserialize rebuilds each child element through
 * COrderExpression and adds it with Add.
 */
namespace renvevex
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Xml;

	[System.Reflection.DefaultMember("Item")]
	public class COrderExpressionList:IXMLSerializer,IEnumerable
	{
		OrderedDictionary  mcolOrderExpression;

		public void Add(COrderExpression poOrderExp)
		{
			// Each entry is keyed by a fresh lowercase GUID, so adds never collide and entries are
			// in practice reached by position rather than by key.
			mcolOrderExpression.Add(Guid.NewGuid().ToString().ToLower(), poOrderExp); 
		}

		public bool Exist(int piIndexKey)
		{
			return (piIndexKey<mcolOrderExpression.Count);
		}

		public bool Exist(string psIndexKey)
		{
 		    return (mcolOrderExpression.Contains(psIndexKey.ToLower()));
		}

		public COrderExpression Item(int piIndexKey)
		{
			return (COrderExpression)mcolOrderExpression[piIndexKey];
		}

		public COrderExpression Item(string psIndexKey)
		{
			return (COrderExpression)mcolOrderExpression[psIndexKey];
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
			mcolOrderExpression = new OrderedDictionary(); 
		}
		#region IXMLSerializer Members

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
			IXMLSerializer lxMLMember;

			// Parsed entries are appended to whatever the list already holds; nothing is cleared
			// first.
			foreach(XmlNode lxMLNode in lxMLDoc.SelectSingleNode("/orderby").ChildNodes)
			{
				lxMLMember = new COrderExpression();
				lxMLMember.Deserialize(lxMLNode.OuterXml);
				Add((COrderExpression)lxMLMember);
			}
		}

		string IXMLSerializer.Serialize()
		{
			System.Text.StringBuilder loRetVal = new System.Text.StringBuilder();

			// An empty list still yields an element, an empty orderby, which Deserialize reads
			// back as no entries.
			if(mcolOrderExpression.Count==0)
				loRetVal = new System.Text.StringBuilder("<orderby/>");

			else
			{
				loRetVal.Append ("<orderby>");
				foreach(IXMLSerializer lxMLOrderExp in mcolOrderExpression.Values)
					loRetVal.Append(lxMLOrderExp.Serialize());

				loRetVal.Append("</orderby>");
			}

			return loRetVal.ToString(); 
		}


		#endregion
	}
}
