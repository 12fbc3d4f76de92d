using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Resources;

using Renrato.Extractor.Interfaces;
using Renrato.Extractor.Base;

namespace Renrato.Extractor.Utilities {
    /// <summary>
    /// Manager class to access metadata extract functionality.
    /// </summary>
    /// <remarks>
    /// <para>
    /// MetadataManager class allows to run pre-defined metadata extraction or 
    /// register a new metadata extractor. This class also provides various methods to query 
    /// metadata schema and templates.
    /// </para>
    /// <para>Instantiate the MetadataManager class with the configuration XML file that contains 
    /// list of metadata extractors. The XML configuration looks like below:
    /// <code>
    /// &lt;?xml version="1.0"?&gt;
    /// &lt;metadata_extractor_Config&gt;
    /// 	&lt;metadata_extractors&gt;
    /// 		&lt;extractor id="109315F6-D75F-40e3-B483-EE69416827A2" name="General document extractor " assembly="DocMetadataExtractor.dll" namespace="Renrato.Extractor.DocMetadataExtractor" classid="DocMetadataExtractor" filetype="doc;rtf;" mimetype="application/msword,application/rtf"&gt;
    /// 			&lt;options&gt;
    /// 				&lt;option key="test" value="value" /&gt;
    /// 			&lt;/options&gt;
    /// 		&lt;/extractor&gt;
    /// 	&lt;/metadata_extractors&gt;
    /// &lt;/metadata_extractor_Config&gt;
    /// </code>
    /// </para>
    /// <para>
    /// The metadata extractors may have dependancy on various libraries will need special 
    /// options to operate. These options can be specified in the "options" node under "extractor"
    /// node. Each option can be specified as key/value pair. This will be passed to the extractor on 
    /// initialization.
    /// </para>
    /// </remarks>
    public class MetadataManager {

        private string msConfigFile;

        /// <summary>
        /// List of registered extractors.
        /// </summary>
        public Dictionary<string, ExtractorInfo> Extractors {
            get { return moExtractors; }
        }

        /// <summary>
        /// Sets/Gets extractor config file name.
        /// </summary>
        /// <remarks>
        /// If you do not specify a directory path, the current working directory is used.
        /// </remarks>
        public string ConfigFile {
            get { return msConfigFile; }
            set {
                msConfigFile = value;
                Initialize();
            }
        }

        private Dictionary<string, ExtractorInfo> moExtractors = new Dictionary<string, ExtractorInfo>();

        IExtractor moDefaultExtractor = new Renrato.Extractor.Base.GenericExtratctor();

        /// <summary>
        /// Creates a MetadataManager class instance.
        /// </summary>
        /// <param name="psConfigFile">Extractor config file name with full path.</param>
        public MetadataManager(string psConfigFile) {
            ConfigFile = psConfigFile;
        }

        #region Extractor registration For future
        /// <summary>
        /// Registers extractor in the configuration file.
        /// </summary>
        /// <param name="pExtractorInfo">Extractor information.</param>
        /// <remarks>
        /// If the configuration already has this extractor registered then the entry is updated with new information.
        /// </remarks>
        public void RegisterExtractor(ExtractorInfo pExtractorInfo) {
            System.Xml.XmlDocument loDoc = new XmlDocument();
            System.Xml.XmlNode loNodeExtractors = null;
            System.Xml.XmlNode loNodeExtractor = null;
            System.Xml.XmlElement loElement = null;
            if(!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(msConfigFile)))) {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(msConfigFile)));
            }

            if(File.Exists(msConfigFile)) {
                loDoc.Load(msConfigFile);
                loNodeExtractors = loDoc.GetElementsByTagName("metadata_extractors")[0];
                string lsPath = string.Format("//metadata_extractor_Config/metadata_extractors/extractor[@id= '{0}']", pExtractorInfo.Id);
                loNodeExtractor = loDoc.SelectSingleNode(lsPath);
            }//create XML file and root node
            else {
                System.Xml.XmlDeclaration loDecl = loDoc.CreateXmlDeclaration("1.0", null, null);
                loDoc.AppendChild(loDecl);
                System.Xml.XmlElement loRootNode = loDoc.CreateElement("metadata_extractor_Config");
                loDoc.AppendChild(loRootNode);
                loNodeExtractors = loRootNode.AppendChild(loDoc.CreateElement("metadata_extractors"));
            }

            if(loNodeExtractor == null) {
                loElement = (XmlElement)loNodeExtractors.AppendChild(loDoc.CreateElement("extractor"));
            } else {
                loElement = (XmlElement)loNodeExtractor;
            }

            loElement.SetAttribute("id", pExtractorInfo.Id);
            loElement.SetAttribute("name", pExtractorInfo.Name);
            loElement.SetAttribute("assembly", pExtractorInfo.AssemblyName);
            loElement.SetAttribute("namespace", pExtractorInfo.Namespace);
            loElement.SetAttribute("classid", pExtractorInfo.ClassId);
            loElement.SetAttribute("filetype", pExtractorInfo.FileType);
            loElement.SetAttribute("mimetype", pExtractorInfo.MimeType);

            loDoc.Save(msConfigFile);
        }

        /// <summary>
        /// Unregister extractors from the configuration file.
        /// </summary>
        /// <param name="psId">Extractor ID.</param>
        public void UnregisterExtractor(string psId) {
            if(!File.Exists(msConfigFile)) {
                return;
            }
            System.Xml.XmlDocument loDoc = new XmlDocument();
            loDoc.Load(msConfigFile);
            string lsPath = string.Format("//metadata_extractor_Config/metadata_extractors/extractor[@id= '{0}']", psId);
            System.Xml.XmlNode loNodeExtractor = loDoc.SelectSingleNode(lsPath);
            if(loNodeExtractor != null) {
                loNodeExtractor.ParentNode.RemoveChild(loNodeExtractor);
                loDoc.Save(msConfigFile);
            }
            moExtractors.Remove(psId);
        }
        #endregion

        #region Extracting method
        /// <summary>
        /// Inserts given metadata node into the source metadata XML.
        /// </summary>
        /// <param name="psRawFileMetadataXML">Source metadata XML.</param>
        /// <param name="psNewNodeXML">The metadata node XML is inserted into the source metadata XML.</param>
        public string InsertExtendedImageMetadata(string psRawFileMetadataXML, string psNewNodeXML) {
            return Base.ExtractorBase.InsertMetadataNode(psRawFileMetadataXML, psNewNodeXML);
        }
        /// <summary>
        /// Retains application level data to the generated metadata XML.
        /// </summary>
        /// <param name="psRawFileMetadataXML">Metadata XML</param>
        /// <param name="pAgentInfo">Description of the source application</param>
        /// <returns></returns>
        public string UpdateAgentMetadata(string psRawFileMetadataXML, AgentInfo pAgentInfo) {

            if(string.IsNullOrEmpty(psRawFileMetadataXML)) {
                return psRawFileMetadataXML;
            }

            System.Xml.XmlDocument xml = new XmlDocument();
            xml.LoadXml(psRawFileMetadataXML);
            System.Xml.XmlNode node;
            node = xml.GetElementsByTagName("agent_name")[0];
            if(node != null) node.InnerText = pAgentInfo.Name;
            node = xml.GetElementsByTagName("agent_type")[0];
            if(node != null) node.InnerText = pAgentInfo.Type;
            node = xml.GetElementsByTagName("data_source")[0];
            if(node != null) node.InnerText = pAgentInfo.DataSource;
            node = xml.GetElementsByTagName("data_source_alias")[0];
            if(node != null) node.InnerText = pAgentInfo.DataSourceAlias;

            return xml.OuterXml;

        }


        /// <summary>
        /// Extracts metadata of the file specified.
        /// </summary>
        /// <param name="psFileName">Full path of the file.</param>
        /// <returns>
        /// Metadata xml is returned when the file is processed sucessfully. 
        /// If there is an error, valid Metadata xml with "error_message" element 
        /// is returned.
        /// </returns>
        public string ExtractMetadata(string psFileName) {
            AgentInfo loAgentInfo;
            loAgentInfo.DataSource = "";
            loAgentInfo.DataSourceAlias = "";
            loAgentInfo.Type = "";
            loAgentInfo.Name = "";
            return ExtractMetadata(psFileName, loAgentInfo);
        }

        /// <summary>
        /// Extracts metadata of the file specified.
        /// </summary>
        /// <param name="psFileName">Full path of the file.</param>
        /// <param name="pAgentInfo">Description of the source application</param>
        /// <returns>
        /// Metadata xml is returned when the file is processed sucessfully. 
        /// If there is an error, valid Metadata xml with "error_message" element 
        /// is returned.
        /// </returns>
        public string ExtractMetadata(string psFileName, AgentInfo pAgentInfo) {
            string lsFileExtention = Path.GetExtension(psFileName);
            if(lsFileExtention.Length > 0) {
                lsFileExtention = lsFileExtention.Substring(1);
            }
            foreach(ExtractorInfo loInfo in moExtractors.Values) {
                if(lsFileExtention.Length > 0 && (";" + loInfo.FileType + ";").IndexOf(";" + lsFileExtention + ";", StringComparison.OrdinalIgnoreCase) >= 0) {
                    return ExtractMetadata(loInfo.Id, psFileName, pAgentInfo);
                }
            }
            return ExtractMetadata(lsFileExtention, psFileName, pAgentInfo);
        }

        /// <summary>
        /// Extracts metadata of the file specified using the extractor referenced by extractor id.
        /// </summary>
        /// <param name="psExtractorID">Id of the extractor to use.</param>
        /// <param name="psFileName">Full path of the file.</param>
        /// <param name="pAgentInfo"></param>
        /// <returns>
        /// Metadata xml is returned when the file is processed sucessfully. 
        /// If there is an error, valid Metadata xml with "error_message" element 
        /// is returned.
        /// </returns>
        public string ExtractMetadata(string psExtractorID, string psFileName, AgentInfo pAgentInfo) {
            return ExtractMetadata(psExtractorID, psFileName, pAgentInfo, "");
        }

        /// <summary>
        /// Extracts metadata of the file specified using the extractor referenced by extractor id.
        /// </summary>
        /// <param name="psExtractorID">Id of the extractor to use.</param>
        /// <param name="psFileName">Full path of the file.</param>
        /// <param name="psUserDefinedMetadataXML">User defined metadata XML that can be used to pass additional input data to extractor.</param>
        /// <param name="pAgentInfo">Description of the source application</param>
        /// <returns>
        /// Metadata xml is returned when the file is processed sucessfully. 
        /// If there is an error, valid Metadata xml with "error_message" element 
        /// is returned.
        /// </returns>
        public string ExtractMetadata(string psExtractorID, string psFileName, AgentInfo pAgentInfo, string psUserDefinedMetadataXML) {
            string lsMimeType;
            IExtractor loExtractor;
            if(moExtractors.ContainsKey(psExtractorID)) {
                loExtractor = moExtractors[psExtractorID].Extractor;
                lsMimeType = moExtractors[psExtractorID].MimeType;
                if(!moExtractors[psExtractorID].IsInitialized) {
                    InializeExtractor(psExtractorID, loExtractor);
                }
            } else {
                loExtractor = null;
                lsMimeType = "";
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CheckCharacters = false;
            StringBuilder loMetadataXml = new StringBuilder(4096);

            //create a new xmlwriter for generating the metadataxml
            using(XmlWriter loOut = XmlWriter.Create(loMetadataXml,settings)) {
                loOut.WriteStartDocument();
                loOut.WriteStartElement("metadata");
                moDefaultExtractor.ExtractMetadata(loOut, psFileName, "");
                loOut.WriteElementString("mimetype", lsMimeType);

                if(loExtractor != null) {
                    loExtractor.ExtractMetadata(loOut, psFileName, psUserDefinedMetadataXML);
                }

                loOut.WriteElementString("agent_name", pAgentInfo.Name);
                loOut.WriteElementString("agent_type", pAgentInfo.Type);
                loOut.WriteElementString("data_source", pAgentInfo.DataSource);
                loOut.WriteElementString("data_source_alias", pAgentInfo.DataSourceAlias);

                loOut.WriteEndElement();
                loOut.WriteEndDocument();
                loOut.Flush();
                loOut.Close();
            }

            return loMetadataXml.ToString();
        }
        #endregion

        #region Metadata querying methods
        /// <summary>
        /// Returns SchemaInfo array that describes metadata structure.
        /// </summary>
        /// <param name="psExtractorID">Id of the extractor to use.</param>
        /// <param name="peFlag">This allows to include/exclude general/agent schema. Use MetadataSchemaFlag.Default if all schemas need to be returned.</param>
        /// <returns>Array of SchemaInfo.</returns>
        public SchemaInfo[] MetadataSchema(string psExtractorID, MetadataSchemaFlag peFlag) {
            string lsSchema = MetadataSchemaXML(psExtractorID, peFlag);
            if(string.IsNullOrEmpty(lsSchema)) {
                return new SchemaInfo[0];
            }
            XmlTextReader loSchemaReader = new XmlTextReader(new System.IO.StringReader(lsSchema));

            List<SchemaInfo> loInfo = new List<SchemaInfo>();
            while(loSchemaReader.Read()) {
                if((loSchemaReader.NodeType != XmlNodeType.XmlDeclaration) && loSchemaReader.HasAttributes) {
                    SchemaInfo loItem = new SchemaInfo();
                    while(loSchemaReader.MoveToNextAttribute()) {
                        switch(loSchemaReader.Name) {
                            case "schemaname":
                                loItem.SchemaName = loSchemaReader.Value;
                                break;
                            case "name":
                                loItem.DisplayName = loSchemaReader.Value;
                                break;
                            case "type":
                                loItem.Type = (AttributeType)Enum.Parse(typeof(AttributeType), loSchemaReader.Value, true);
                                break;
                        }
                    }
                    loInfo.Add(loItem);
                }
            }
            loSchemaReader.Close();
            return loInfo.ToArray();
        }
        /// <summary>
        /// Returns metadata schema in XML.
        /// </summary>
        /// <param name="psExtractorID">Id of the extractor to use.</param>
        /// <param name="peFlag"></param>
        public string MetadataSchemaXML(string psExtractorID, MetadataSchemaFlag peFlag) {

            if(!moExtractors.ContainsKey(psExtractorID)) {
                return "";
            }
            IExtractor loExtractor = null;

            loExtractor = moExtractors[psExtractorID].Extractor;
            if(!moExtractors[psExtractorID].IsInitialized) {
                InializeExtractor(psExtractorID, loExtractor);
            }

            //Create Metadata template
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CheckCharacters = false;
            StringBuilder loMetadataXml = new StringBuilder(4096);

            using(XmlWriter loOut = XmlWriter.Create(loMetadataXml,settings)) {

                loOut.WriteStartDocument();
                loOut.WriteStartElement("metadata_schema");

                if((peFlag & MetadataSchemaFlag.ExcludeGeneralSchema) == 0) {
                    moDefaultExtractor.MetadataSchema(loOut);
                    //MIMETYPE
                    Base.ExtractorBase.AttributeSchema(loOut, "mimetype", "MIME type", AttributeType.SmallText);
                }

                if(loExtractor != null) {
                    loExtractor.MetadataSchema(loOut);
                }

                if((peFlag & MetadataSchemaFlag.ExcludeAgentSchema) == 0) {
                    //Source app info
                    Base.ExtractorBase.AttributeSchema(loOut, "agent_name", Renrato.Extractor.Resource.Resource.AgentName, AttributeType.SmallText);
                    Base.ExtractorBase.AttributeSchema(loOut, "agent_type", Renrato.Extractor.Resource.Resource.AgentType, AttributeType.SmallText);
                    Base.ExtractorBase.AttributeSchema(loOut, "data_source", Renrato.Extractor.Resource.Resource.DataSource, AttributeType.SmallText);
                    Base.ExtractorBase.AttributeSchema(loOut, "data_source_alias", Renrato.Extractor.Resource.Resource.Alias, AttributeType.SmallText);
                }
                loOut.WriteEndElement();
                loOut.WriteEndDocument();

                loOut.Flush();
                loOut.Close();
            }
            return loMetadataXml.ToString();
        }

        /// <summary>
        /// Returns metadata template in XML.
        /// </summary>
        /// <param name="psExtractorID"></param>
        public string TemplateMetadataXML(string psExtractorID) {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CheckCharacters = false;
            StringBuilder loMetadataXml = new StringBuilder(4096);
            using(XmlWriter loOut = XmlWriter.Create(loMetadataXml, settings)) {
                loOut.WriteStartDocument();
                loOut.WriteStartElement("metadata");
                foreach(SchemaInfo loItem in MetadataSchema(psExtractorID, MetadataSchemaFlag.Default)) {
                    loOut.WriteElementString(loItem.SchemaName, "");
                }
                loOut.WriteEndElement();
                loOut.WriteEndDocument();
            }
            return loMetadataXml.ToString();
        }
        #endregion

        private IExtractor GetInstance(string psAssembly, string psClassId) {
            IExtractor loExtractor = null;
            try {
                Assembly loExtractAssembly = Assembly.LoadFrom(psAssembly);

                if(loExtractAssembly != null) {
                    Type loType = loExtractAssembly.GetType(psClassId);
                    if(loType != null) {
                        loExtractor = Activator.CreateInstance(loType) as IExtractor;
                    }
                }
            } catch {
                return null;
            }
            return loExtractor;
        }

        private void Initialize() {

            moExtractors.Clear();

            if(!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(msConfigFile)))) {
                return;
            }

            if(!File.Exists(msConfigFile)) {
                return;
            }

            XmlTextReader loReader = new XmlTextReader(msConfigFile);
            while(loReader.Read()) {
                if((loReader.NodeType == XmlNodeType.Element) &&
                    (string.Compare(loReader.Name, "extractor", true) == 0)) {
                    ExtractorInfo loInfo = new ExtractorInfo();
                    while(loReader.MoveToNextAttribute()) {
                        loInfo.IsInitialized = false;
                        switch(loReader.Name.ToLower()) {
                            case "assembly":
                                loInfo.AssemblyName = loReader.Value.Trim();
                                break;
                            case "classid":
                                loInfo.ClassId = loReader.Value.Trim();
                                break;
                            case "id":
                                loInfo.Id = loReader.Value;
                                break;
                            case "name":
                                loInfo.Name = loReader.Value;
                                break;
                            case "namespace":
                                loInfo.Namespace = loReader.Value;
                                break;
                            case "filetype":
                                loInfo.FileType = loReader.Value;
                                break;
                            case "mimetype":
                                loInfo.MimeType = loReader.Value;
                                break;
                        }
                    }
                    if(!string.IsNullOrEmpty(loInfo.AssemblyName) && !string.IsNullOrEmpty(loInfo.ClassId)) {
                        loInfo.Extractor = GetInstance(loInfo.AssemblyName, loInfo.ClassId);
                        if(loInfo.Extractor != null) {
                            moExtractors.Add(loInfo.Id, loInfo);
                        }
                    }
                }
            }
            loReader.Close();
        }

        private bool InializeExtractor(string psExtractorId) {
            if(moExtractors.ContainsKey(psExtractorId) == true) {

                if(moExtractors[psExtractorId].IsInitialized == false) {
                    return InializeExtractor(psExtractorId, moExtractors[psExtractorId].Extractor);
                }
            }
            return true;
        }

        private bool InializeExtractor(string psExtractorId, IExtractor poExtractor) {
            XmlDocument loDoc = new XmlDocument();
            loDoc.Load(msConfigFile);
            XmlNodeList loOptionNodes = loDoc.SelectNodes(string.Format("/metadata_extractor_Config/metadata_extractors/extractor[@id='{0}']/options/option", psExtractorId));
            XmlAttributeCollection loAttribColl;
            Dictionary<string, string> loOptions = new Dictionary<string, string>();
            if(loOptionNodes.Count > 0) {
                foreach(XmlNode loNode in loOptionNodes) {
                    loAttribColl = loNode.Attributes;
                    loOptions.Add(loAttribColl["key"].Value, loAttribColl["value"].Value);
                }
            }

            poExtractor.Initialize(loOptions);
            ExtractorInfo loInfo = moExtractors[psExtractorId];
            loInfo.IsInitialized = true;
            moExtractors[psExtractorId] = loInfo;
            return true;
        }
    }
}
