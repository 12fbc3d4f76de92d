/*
 * Describes one result column (name, alias, owning entity, value type, ID and position) and
 * converts it to and from a single <column> XML element. Serialize writes five attributes and
 * Deserialize reads the same five back, so the two must change together. Position is in neither,
 * so it lives only in memory and a round trip leaves it unchanged.
 */
using System;
using System.Xml;
using dmsHelper;


namespace renvevex
{
    public class CColumn : IXMLSerializer
    {
        public CColumn()
        {

        }
        #region Properties
        public string ColumnName
        {
            get
            {
                // Trimmed again on read because Deserialize writes the field directly and so
                // bypasses the trimming setter.
                return msColumnName.Trim();
            }
            set
            {
                this.msColumnName = value.Trim();
            }
        }
        public string Alias
        {
            get
            {
                return msAlias;
            }
            set
            {
                // Trimmed only here, so an alias loaded by Deserialize keeps any surrounding
                // spaces; a null value throws on Trim.
                this.msAlias = value.Trim();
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
        public int Position
        {
            get
            {
                return this.mlPosition;
            }
            set
            {
                this.mlPosition = value;
            }
        }
        public FieldValueTypeEnum DataType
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

        public string ColumnID
        {
            get
            {
                return this.msColumnID;
            }
            set
            {
                msColumnID = value;
            }
        }
        #endregion

        public void Deserialize(string psXML)
        {
            // Null, empty and whitespace-only input all leave every field as it was.
            if (string.IsNullOrEmpty(psXML) || psXML.Trim().Length == 0)
            {
                // nothing to load
                return;
            }
            XmlDocument oXMLDoc = new XmlDocument();
            oXMLDoc.LoadXml(psXML);

            // The root must be <column> and carry all five attributes. A missing root or attribute
            // makes the lookup return null, and the following InnerText access then throws.
            XmlNode oNode = oXMLDoc.SelectSingleNode("/column");
            this.msColumnName = oNode.Attributes.GetNamedItem("columnname").InnerText;
            this.msAlias = oNode.Attributes.GetNamedItem("alias").InnerText;
            this.msEntityName = oNode.Attributes.GetNamedItem("entityname").InnerText;
            // valuetype holds the enum's integer. Non-numeric text throws in Convert.ToInt32, and
            // the cast does not check that the number is a defined member.
            this.meDataType = (FieldValueTypeEnum)System.Convert.ToInt32(oNode.Attributes.GetNamedItem("valuetype").InnerText);
            this.msColumnID = oNode.Attributes.GetNamedItem("columnid").InnerText;
        }

        public string Serialize()
        {
            // Values go between the quotes with XML special characters escaped, and the data type is written as its
            // integer; for example, ColumnName Amount with an empty alias gives
            // columnname="Amount" alias="".
            string lsXML = "<column" +
                                " columnname=" + "\"" + System.Security.SecurityElement.Escape(this.msColumnName) + "\"" +
                                " alias=" + "\"" + System.Security.SecurityElement.Escape(this.msAlias) + "\"" +
                                " entityname=" + "\"" + System.Security.SecurityElement.Escape(this.msEntityName) + "\"" +
                                " valuetype=" + "\"" + ((int)this.meDataType).ToString() + "\"" +
                                " columnid=" + "\"" + System.Security.SecurityElement.Escape(this.msColumnID) + "\"" +
                            "/>";
            return lsXML;
        }


        #region Member Variables
        private string msColumnName = string.Empty;
        private string msAlias = string.Empty;
        private string msEntityName = string.Empty;
        private int mlPosition;
        FieldValueTypeEnum meDataType;

        private string msColumnID = string.Empty;
        #endregion

    }
}
