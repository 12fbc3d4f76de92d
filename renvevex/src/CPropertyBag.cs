/*
 * An ordered, name-keyed collection of CProperty objects that serializes as a <propertybag>
 * element wrapping each property's own XML. SetValue and SetValueEx add a property the first time
 * a name is used and update it afterwards; insertion order is kept and is the order of enumeration
 * and output. Deserialize replaces the whole collection with the child elements of the first
 * propertybag node found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Xml;
using dmsHelper;

namespace renvevex
{
    [System.Reflection.DefaultMember("Item")]
    public class CPropertyBag : IXMLSerializer, System.Collections.IEnumerable
    {
        private OrderedDictionary moProperties;
                
        public CPropertyBag()
        {
            moProperties = new OrderedDictionary();
        }

        #region Collection members

        public bool Exist(int piIndexKey)
        {
            // True for any index below Count.
            return piIndexKey < moProperties.Count ? true : false;
        }

        public bool Exist(string psIndexKey)
        {
            // Names are matched with case-sensitive string keys, so "Title" and "title" are
            // different properties.
            return moProperties.Contains(psIndexKey);
        }

        public CProperty Item(int piIndexKey)
        {
            // The integer index is the insertion position; the string indexer returns null for a
            // missing name.
            return (CProperty)moProperties[piIndexKey];
        }

        public CProperty Item(string psIndexKey)
        {
            return (CProperty)moProperties[psIndexKey];
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return moProperties.Values.GetEnumerator();
        }

        public int Count
        {
            get
            {
                return moProperties.Count;
            }
        }

        #endregion

        #region Public methods
        public string GetValue(string psPropertyName)
        {
            // A missing name yields null, and reading Value on it throws a NullReferenceException.
            return ((CProperty)moProperties[psPropertyName]).Value;
        }

        public Boolean SetValueEx(string psPropertyName, int pePropertyType, string pValue, int pAttribute = 0)
        {
            // A new CProperty is created on every call but used only when the name is new; the
            // type is applied only then, so an existing property keeps its type.
            CProperty loProperty = new CProperty();

            if (!this.Exist(psPropertyName))
            {
                loProperty.Name = psPropertyName;
                loProperty.PropertyType = (FieldValueTypeEnum)pePropertyType;
                
                moProperties.Add(psPropertyName, loProperty);
            }
            else
            {
                loProperty = (CProperty)moProperties[psPropertyName];
            }

            loProperty.PropertyAttribute = pAttribute;
            loProperty.Value = pValue;

            return true;
        }


        public Boolean SetValue(string psPropertyName, string psValue, int piAttribute = 0)
        {
            CProperty loProperty = null;

            // New properties made here keep the default vtString type.
            if (!Exist(psPropertyName))
            {
                loProperty = new CProperty();
                loProperty.Name = psPropertyName;
                moProperties.Add(psPropertyName, loProperty);
            }
            else
            {
                loProperty = (CProperty)moProperties[psPropertyName];
            }

            loProperty.PropertyAttribute = piAttribute;
            loProperty.Value = psValue;

            return true;
        }




        #endregion

        #region Implementation of the IXMLSerializer interface

        void IXMLSerializer.Deserialize(string psXML)
        {
            // The collection is replaced before the empty check, so empty input leaves an empty
            // bag.
            this.moProperties = new OrderedDictionary();

            if (String.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                return;
            }

            XmlDocument loXML = new XmlDocument();
            loXML.XmlResolver = null;
            loXML.LoadXml(psXML);

            XmlNodeList loOuterNodes;
            XmlNode loOuterNode;
            int i;
            CProperty loProperty;

            //get node for object properties
            loOuterNode = loXML.SelectSingleNode("//propertybag");
            // "//propertybag" takes the first such element anywhere in the document; if there is
            // none, reading ChildNodes throws a NullReferenceException.
            loOuterNodes = loOuterNode.ChildNodes;
            
            for (i = 0; i < loOuterNodes.Count; i++)
            {
                loProperty = new CProperty();                
                ((IXMLSerializer)loProperty).Deserialize(loOuterNodes[i].OuterXml);
                // A name that appears twice in the XML makes Add throw an ArgumentException.
                moProperties.Add(loProperty.Name, loProperty);
            }
        }

        String IXMLSerializer.Serialize()
        {
            // An empty bag serializes to an empty string rather than an empty element, which
            // Deserialize turns back into an empty bag.
            if (moProperties.Count == 0)
            {
                return String.Empty;
            }

            StringBuilder loStrBld = new StringBuilder();
            CProperty loProperty;

            loStrBld.Append(String.Empty);

            //Open
            loStrBld.Append("<propertybag>");

            //Serialize the properties
            foreach (Object loObject in moProperties.Values)
            {
                loProperty = (CProperty)loObject;
                loStrBld.Append(((IXMLSerializer)loProperty).Serialize());
            }

            //Close
            loStrBld.Append("</propertybag>");

            return loStrBld.ToString();
        }

        #endregion
    }
}
