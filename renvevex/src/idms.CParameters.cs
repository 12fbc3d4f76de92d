/*
 * Holds query parameters in insertion order, keyed by lowercased name, and serializes them as
 * parameter elements inside a parameters element. Deserialize creates one CParameter per child
 * element and keys it by the name it read.
 */
namespace renvevex
{
	using System;
	using System.Xml;
	using System.Collections;
	using System.Collections.Specialized;

	[System.Reflection.DefaultMember("Item")]
	public class CParameters:IXMLSerializer,IEnumerable
	{
		OrderedDictionary  mcolParameters;

		public void Add(CParameter poParameter , string psKey)
		{
			// Keys are lowercased, so lookups by string ignore case. Adding a second parameter
			// whose name differs only in case throws, because OrderedDictionary.Add rejects
			// duplicate keys.
			mcolParameters.Add(psKey.ToLower(), poParameter); 
		}

		public bool Exist(int piIndexKey)
		{
			return (piIndexKey<mcolParameters.Count);
		}

		public bool Exist(string psIndexKey)
		{
 		    return (mcolParameters.Contains(psIndexKey.ToLower()));
		}

		public CParameter Item(int piIndexKey)
		{
			return (CParameter)mcolParameters[piIndexKey];
		}

		public CParameter Item(string psIndexKey)
		{
			return (CParameter)mcolParameters[psIndexKey.ToLower()];
		}

		public int Count
		{
			get
			{
				return mcolParameters.Count;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mcolParameters.Values.GetEnumerator();
		}

		public void Remove(int piIndexKey)
		{
			// Indexes at or beyond Count are ignored rather than raising.
			if(piIndexKey < mcolParameters.Count)
				mcolParameters.RemoveAt(piIndexKey);
		}

		public void Remove(string psIndexKey)
		{
			if(mcolParameters.Contains(psIndexKey.ToLower()))
				mcolParameters.Remove(psIndexKey.ToLower());
		}

		public CParameters()
		{
			mcolParameters = new OrderedDictionary(); 
		}

		#region IXMLSerializer Members

		void IXMLSerializer.Deserialize(string psXML)
		{
			if(string.IsNullOrEmpty(psXML) || psXML.Trim().Length==0)
				return;
	
			System.Xml.XmlDocument lxMLDoc = new System.Xml.XmlDocument();
			lxMLDoc.LoadXml(psXML);
			IXMLSerializer lxMLMember;

			foreach(XmlNode lxMLNode in lxMLDoc.SelectSingleNode("/parameters").ChildNodes)
			{
				lxMLMember = new CParameter();
				lxMLMember.Deserialize(lxMLNode.OuterXml);
				// Parsed parameters are added to the existing ones. A name already present makes
				// the load throw part-way, with the earlier parameters already added.
				Add((CParameter)lxMLMember,((CParameter)lxMLMember).Name);
			}
		}

		string IXMLSerializer.Serialize()
		{
			System.Text.StringBuilder loRetVal = new System.Text.StringBuilder();

			// An empty collection writes an empty parameters element, which reads back as no
			// parameters.
			if(mcolParameters.Count==0)
				return "<parameters/>";

			loRetVal.Append ("<parameters>");
			foreach(IXMLSerializer lxMLOrderExp in mcolParameters.Values)
				loRetVal.Append(lxMLOrderExp.Serialize());

			loRetVal.Append("</parameters>");

			return loRetVal.ToString(); 
		}
		#endregion
	}
}
