/*
 * Holds the attributes of one XML node as pairs of lower-cased name and string value, refilled by
 * Init each time the owning list moves. GetValue lowercases the requested column name, so lookups
 * ignore case.
 */
using System;
using System.Xml;
using WkfHelper;
using System.Collections.Specialized ;

namespace wkfxml
{
	public class CXmlListItem:IListItem
	{

		#region Objects
		private OrderedDictionary moProperties ;

		string[] msArray = new string[301];

		/// <summary>
		/// Returns null for an unknown name, or when no attributes have been loaded yet.
		/// </summary>
		public object GetValue(string psColumnHeader)
		{
			object oValue = null;
			if(moProperties == null)
			{
				oValue = null;
			}
			else
			{
				oValue = moProperties[psColumnHeader.ToLower()];
			}
			return oValue;
		}

		#endregion

		/// <summary>
		/// The first node with attributes fixes the key order. Later calls set every value to null,
		/// then write the new node's attributes and add any keys not seen before, so a missing
		/// attribute reads as null rather than the previous node's value.
		/// </summary>
		public void Init(XmlNode poXmlNode)
		{
			if(moProperties == null)
			{
				LoadSchema(poXmlNode);
			}
			else
			{

				for(int j = 0; j < moProperties.Count; j++)
				{
					moProperties[j] = null;
				}
				foreach(XmlAttribute oAttribute in poXmlNode.Attributes)
				{
					moProperties[oAttribute.Name.ToLower()]=oAttribute.Value.ToString();
				}
			}
		}

		private void LoadSchema(XmlNode poXmlNode)
		{
			int i = 0;

			// A node without attributes leaves moProperties null, so the next Init tries
			// LoadSchema again. Two attributes whose names differ only in case collide after
			// ToLower, and Add throws ArgumentException.
			if(poXmlNode.Attributes.Count==0) return;
			moProperties = new OrderedDictionary();
			foreach(XmlAttribute oAttribute in poXmlNode.Attributes)
			{
				moProperties.Add(oAttribute.Name.ToLower(), oAttribute.Value.ToString());
				i++;

			}
		}
	}

}
