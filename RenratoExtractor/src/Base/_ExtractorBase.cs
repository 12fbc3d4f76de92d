using System;
using System.Text;
using System.Xml;
using System.IO;

namespace Renrato.Extractor.Base {
    #region Enums
    public enum AttributeType {
        SmallText,        //String
        LargeText,     //Long text
        Integer,        //Numeric without decimal
        DateTime,      //Date and time
        Date,      //Date Only
        Time,       //Time Only
        YesNo,         //Boolean
        Double,        //Numeric with decimal
        Currency,      //Currency
        Lookup        //Lookup list
    }
    #endregion


    /// <summary>
    /// Abstract Class contains common implementation that can be used by any extractor
    /// </summary>
    public abstract class ExtractorBase {
        #region Public methods
        /// <include file= 'XmlFiles\helpdocs.xml' path='Extractor/function[@name=InsertMetadataNode]/*'/>
        public static string InsertMetadataNode(string psSrcXML, string psInsertNodeXML) {
            StringBuilder loOldBuilder = new StringBuilder();
            StringReader loOldReader = new StringReader(psInsertNodeXML);
            StringWriter loOldWriter = new StringWriter(loOldBuilder);
            XmlTextReader loOldXMLReader = new XmlTextReader(loOldReader);
            loOldXMLReader.XmlResolver = null;
            XmlTextWriter loOldXMLWriter = new XmlTextWriter(loOldWriter);

            //Builder for the source metadata
            StringBuilder loNewBuilder;
            StringReader loNewReader;
            StringWriter loNewWriter;
            XmlTextReader loNewXMLReader;
            XmlTextWriter loNewXMLWriter;

            string lsInnerXML = string.Empty;
            string lsMetadataXml = string.Empty;
            string lsChildnodeName = string.Empty;
            string[,] laAttributeKeyValue = null;

            //First reads the new node to insert and stores it as a string.
            try {
                loOldXMLReader.Read();
                while(!loOldXMLReader.EOF) {
                    if(loOldXMLReader.NodeType != XmlNodeType.XmlDeclaration) loOldXMLWriter.WriteNode(loOldXMLReader, true); else loOldXMLReader.Read();
                }
            } catch {
                return psSrcXML;
            }

            lsInnerXML = loOldBuilder.ToString();

            //Create new reader and writer for the source metadata XML
            loNewBuilder = new StringBuilder();
            loNewReader = new StringReader(psSrcXML);
            loNewWriter = new StringWriter(loNewBuilder);
            loNewXMLReader = new XmlTextReader(loNewReader);
            loNewXMLReader.XmlResolver = null;
            loNewXMLWriter = new XmlTextWriter(loNewWriter);

            //Read the source metadata and collect the inner node - The new node should be inserted after the inner node
            try {
                while(loNewXMLReader.Read()) {
                    if(loNewXMLReader.NodeType != XmlNodeType.XmlDeclaration) {
                        lsChildnodeName = loNewXMLReader.Name;
                        if(loNewXMLReader.HasAttributes) {
                            int n = 0;
                            laAttributeKeyValue = new string[loNewXMLReader.AttributeCount, 2];
                            while(loNewXMLReader.MoveToNextAttribute()) {
                                laAttributeKeyValue[n, 0] = loNewXMLReader.Name;
                                laAttributeKeyValue[n, 1] = loNewXMLReader.Value;
                                n++;
                            }
                            loNewXMLReader.MoveToElement();
                        }
                        lsMetadataXml = loNewXMLReader.ReadInnerXml();
                    }
                }
            } catch {
                return psSrcXML;
            }

            //write new metadata with inner node and new node
            loNewXMLWriter.WriteStartDocument();
            loNewXMLWriter.WriteStartElement(lsChildnodeName);
            if(laAttributeKeyValue != null) {
                for(int i = 0; i < laAttributeKeyValue.GetLength(0); i++) {
                    loNewXMLWriter.WriteAttributeString(laAttributeKeyValue[i, 0], laAttributeKeyValue[i, 1]);
                }
            }
            loNewXMLWriter.WriteRaw(lsMetadataXml + lsInnerXML);
            loNewXMLWriter.WriteEndElement();
            loNewXMLWriter.WriteEndDocument();
            loNewXMLReader.Close();
            loNewXMLWriter.Close();
            return loNewBuilder.ToString();
        }


        /// <summary>
        /// Writes a schema element that describes one metadata attribute.
        /// </summary>
        public static void AttributeSchema(XmlWriter poWriter, string psSchemaname, string psName, AttributeType peType) {
            poWriter.WriteStartElement("Element");
            poWriter.WriteAttributeString("schemaname", psSchemaname);
            poWriter.WriteAttributeString("name", psName);
            poWriter.WriteAttributeString("type", Enum.GetName(typeof(AttributeType), peType).ToLower());
            poWriter.WriteEndElement();
        }
        #endregion
    }
}
