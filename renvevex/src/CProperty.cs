/*
 * One named document property with a type, a lookup type, attribute flags and a string value, plus
 * dirty and null tracking. It round-trips through a <property> XML element; when the Encrypted
 * attribute bit is set, the value is encrypted on Serialize and decrypted on Deserialize, so only
 * the XML carries the encrypted form. The IPersistData members change status and dirty flags only;
 * no database work happens here.
 */
using System;
using dmsHelper;
using System.Xml;

namespace renvevex
{
    public class CProperty : IPersistData, IXMLSerializer
    {
        private IPersistContext moPersistCtx;
        private ObjectStatus meObjectStatus;

        /// <summary>
        /// Set by every public setter except PropertyAttribute and cleared only by ResetDirty;
        /// Deserialize leaves it as it was.
        /// </summary>
        private bool mbIsDirty;
        /// <summary>
        /// The Value setter always sets these two flags to opposite states; the IsNullValue setter
        /// and Deserialize change only the null flag.
        /// </summary>
        private bool mbIsValueSet;
        private bool mbIsNullValue;

        private string msName = String.Empty;
        private string msValue = String.Empty;
        private int mePropertyAttribute;

        private FieldValueTypeEnum mePropertyType;
        private string msLookupType = String.Empty;

        public CProperty()
        {
            meObjectStatus = ObjectStatus.stNewData;
            mePropertyType = FieldValueTypeEnum.vtString;
        }
        #region Public members
        
        public string LookupType
        {
            get
            {
                return msLookupType;
            }
            set
            {
                msLookupType = value;
                mbIsDirty = true;
            }
        }

        public FieldValueTypeEnum PropertyType
        {
            get
            {
                return mePropertyType;
            }
            set
            {
                mePropertyType = value;
                mbIsDirty = true;
            }
        }

        public string Name
        {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
                mbIsDirty = true;
            }
        }

        public string Value
        {
            get
            {
                return msValue;
            }
            set
            {
                // Null becomes empty and other input is trimmed, so "  abc " is stored as "abc";
                // an unchanged value returns early without marking the property dirty.
                String lsValue = String.IsNullOrEmpty(value) ? String.Empty : value.Trim();
                if (msValue == lsValue)
                {
                    return;
                }

                msValue = lsValue;
                // An empty value is recorded as not set and null.
                if (String.IsNullOrEmpty(msValue))
                {
                    mbIsValueSet = false;
                    mbIsNullValue = true;
                }
                else
                {
                    mbIsValueSet = true;
                    mbIsNullValue = false;
                }
                mbIsDirty = true;
            }
        }

        public bool IsValueSet
        {
            get
            {
                return mbIsValueSet;
            }
        }

        public bool IsNullValue
        {
            get
            {
                return this.mbIsNullValue;
            }
            set
            {
                mbIsNullValue = value;
                // Setting true clears the value through the Value setter, which also resets both
                // flags; setting false changes neither the value nor IsValueSet. Both paths mark
                // the property dirty.
                if (value)
                {
                    Value = null;
                }
                mbIsDirty = true;
            }
        }

        public int PropertyAttribute
        {
            get
            {
                return mePropertyAttribute;
            }
            set
            {
                // Changing the attribute does not mark the property dirty.
                mePropertyAttribute = value;
            }
        }

        #endregion

        #region Implementation of the IPersistData interface

        string IPersistData.ID
        {
            get
            {
                // A property has no identity of its own, so its ID is always empty.
                return String.Empty;
            }
        }

        IPersistContext IPersistData.PersistContext
        {
            get
            {
                return moPersistCtx;
            }
            set
            {
                moPersistCtx = value;
            }
        }

        ObjectStatus IPersistData.Status
        {
            get
            {
                return meObjectStatus;
            }
        }

        int IPersistData.IsDirty
        {
            get
            {
                // Dirty is reported as -1 and clean as 0.
                return mbIsDirty ? -1 : 0;
            }
        }

        void IPersistData.Delete()
        {
            meObjectStatus = ObjectStatus.stObsolete;
        }

        void IPersistData.Insert(bool pbValidate)
        {
            // Insert and Update both only set the status to stNewData, and Delete only marks it
            // obsolete.
            meObjectStatus = ObjectStatus.stNewData;
        }

        void IPersistData.Update(bool pbValidate)
        {
            meObjectStatus = ObjectStatus.stNewData;
        }

        bool IPersistData.Validate()
        {
            return false; // no validation now   
        }

        void IPersistData.Load(IArguments poArgument)
        {
        }

        void IPersistData.ResetDirty()
        {
            mbIsDirty = false;
        }

        #endregion

        #region Implementation of the IXMLSerializer interface

        void IXMLSerializer.Deserialize(String psXML)
        {
            // Empty or blank XML leaves every field unchanged.
            if (String.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                return;
            }

            XmlDocument loXML = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while parsing.
            loXML.XmlResolver = null;
            loXML.LoadXml(psXML);

            // The root element must be <property> with "name" and "attribute" attributes; a
            // missing one causes a NullReferenceException, and "attribute" must parse as an
            // integer.
            XmlNode loNode = loXML.SelectSingleNode("/property");

            msName = loNode.Attributes.GetNamedItem("name").InnerText;
            mePropertyAttribute = Convert.ToInt32(loNode.Attributes.GetNamedItem("attribute").InnerText);

            // "propertytype" is optional and defaults to vtString; a missing "lookuptype" becomes
            // an empty string.
            mePropertyType = FieldValueTypeEnum.vtString;
            XmlNode loTypeNode = loNode.Attributes.GetNamedItem("propertytype");
            if ((loTypeNode != null) && loTypeNode.InnerText.Trim().Length > 0)
            {
                mePropertyType = (FieldValueTypeEnum)Convert.ToInt32(loTypeNode.InnerText);
            }

            loTypeNode = loNode.Attributes.GetNamedItem("lookuptype");
            if (loTypeNode == null)
            {
                msLookupType = "";
            }
            else
            {
                msLookupType = loTypeNode.InnerText;
            }
            
            // InnerText joins adjacent CDATA sections, so text split by CDataContent comes back
            // whole.
            string lsPropValue = loNode.InnerText;
            
            // The Encrypted bit in the attribute decides whether the text is decrypted before it
            // is trimmed.
            if (((DocPropAttributes)mePropertyAttribute & DocPropAttributes.Encrypted) == DocPropAttributes.Encrypted)
            {//decrypt the value
                msValue = (modEncryptDecryptDocument.DecryptDocumentPassword(lsPropValue)).Trim();
            }
            else
            {
                msValue = lsPropValue.Trim();
            }
            // The null flag comes from the value itself, not from the "isnullvalue" attribute;
            // IsValueSet is not changed here.
            mbIsNullValue = (msValue.Length == 0);
        }

        String IXMLSerializer.Serialize()
        {//'ok do encryption
            string lsXML = String.Empty;

            // Name and lookup type are escaped for attribute text; "isnullvalue" is written as
            // "True" or "False" but Deserialize does not read it.
            lsXML = "<property name=\"" + System.Security.SecurityElement.Escape(msName) + "\" propertytype=\"" + ((int)mePropertyType).ToString();
            lsXML = lsXML + "\" isnullvalue=\"" + mbIsNullValue.ToString() + "\"";
            lsXML = lsXML + " lookuptype=\"" + System.Security.SecurityElement.Escape(msLookupType) + "\" attribute=\"" + mePropertyAttribute.ToString() + "\">";

            if ((mePropertyAttribute & (int)DocPropAttributes.Encrypted) == (int)DocPropAttributes.Encrypted)
            {
                // The value goes inside CDATA, so it needs no escaping apart from "]]>"; the
                // encrypted form is written when the Encrypted bit is set.
                lsXML = lsXML + "<![CDATA[" + CDataContent(modEncryptDecryptDocument.EncryptDocumentPassword(msValue)) + "]]>";
            }
            else
            {
                lsXML = lsXML + "<![CDATA[" + CDataContent(msValue) + "]]>";
            }

            lsXML = lsXML + "</property>";
            return lsXML;
        }

        private static string CDataContent(string psText)
        {
            if (String.IsNullOrEmpty(psText))
            {
                return String.Empty;
            }
            // Each "]]>" is split across two CDATA sections: "a]]>b" becomes "a]]]]><![CDATA[>b",
            // which inside the wrapper parses as the sections "a]]" and ">b".
            return psText.Replace("]]>", "]]]]><![CDATA[>");
        }

        #endregion
    }
}
