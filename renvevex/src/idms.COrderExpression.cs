/*
 * Holds one sort key, an attribute name and a SortOrderEnum direction, and round-trips it as a
 * single sort element.
 */
namespace renvevex
{
	using System;
	using System.Xml;

	public class COrderExpression:IXMLSerializer
	{
		string msAttributeName=string.Empty;
		SortOrderEnum meSortOrder;

		public string AttributeName
		{
			get
			{
				return msAttributeName;
			}
			set
			{
				msAttributeName=value;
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
				meSortOrder=value;
			}
		}

		#region IXMLSerializer Members

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
			// Both attributes must be present on the sort root; the sort order is stored as the
			// enum's integer value.
			XmlNode lxMLNode = lxMLDoc.SelectSingleNode("/sort");		
			msAttributeName = lxMLNode.Attributes.GetNamedItem("attributename").InnerText;
			meSortOrder=(SortOrderEnum)System.Convert.ToInt32(lxMLNode.Attributes.GetNamedItem("sortorder").InnerText);
		}

		string IXMLSerializer.Serialize()
		{
			// The output has the shape Deserialize reads, for example attribute Name with order 1
			// gives a sort element with attributename Name and sortorder 1.
			return "<sort attributename="+"\"" + System.Security.SecurityElement.Escape(msAttributeName)+"\""+ " sortorder="+"\"" + ((int)meSortOrder).ToString()+"\""+"/>";
		}

		#endregion
	}
}
