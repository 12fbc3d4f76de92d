using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Renrato.Extractor.Base;
using Renrato.Extractor.Interfaces;
using Renrato.Extractor.Utilities;
using Xunit;

namespace ClientTests
{
    /// <summary>An extractor registered by the test: counts the lines of a text file.</summary>
    public class LineCountExtractor : IExtractor
    {
        public void ExtractMetadata(XmlWriter poWriter, string psFileName, string psUserDefinedMetadataXML)
        {
            poWriter.WriteElementString("linecount", File.ReadAllLines(psFileName).Length.ToString());
        }

        public void MetadataSchema(XmlWriter poWriter)
        {
            ExtractorBase.AttributeSchema(poWriter, "linecount", "Line count", AttributeType.Integer);
        }

        public void Initialize(Dictionary<string, string> pOptions)
        {
        }
    }

    /// <summary>Metadata XML of a file through RenratoExtractor's MetadataManager.</summary>
    public class MetadataTests : IDisposable
    {
        private readonly string msDir = Path.Combine(Path.GetTempPath(), "metadatatests-" + Guid.NewGuid().ToString("N"));

        public MetadataTests()
        {
            Directory.CreateDirectory(msDir);
        }

        public void Dispose()
        {
            Directory.Delete(msDir, true);
        }

        private MetadataManager Manager(string psConfig = null)
        {
            string lsConfig = psConfig ?? Path.Combine(msDir, "extractors.xml");
            ExtractorInfo loInfo = new ExtractorInfo
            {
                Id = "linecounter",
                Name = "Line counter",
                AssemblyName = typeof(LineCountExtractor).Assembly.Location,
                ClassId = typeof(LineCountExtractor).FullName,
                Namespace = typeof(LineCountExtractor).Namespace,
                FileType = "txt;log;",
                MimeType = "text/plain"
            };
            new MetadataManager(lsConfig).RegisterExtractor(loInfo);
            return new MetadataManager(lsConfig);
        }

        private string WriteFile(string psName, string psText)
        {
            string lsPath = Path.Combine(msDir, psName);
            File.WriteAllText(lsPath, psText);
            return lsPath;
        }

        [Fact]
        public void ExtractMetadata_WithRegisteredExtractor()
        {
            MetadataManager loManager = Manager();
            string lsFile = WriteFile("notes.txt", "one\ntwo\nthree\n");
            XElement loXml = XElement.Parse(loManager.ExtractMetadata(lsFile, new AgentInfo("Indexer", "Service", "share", "docs")));
            Assert.Equal("notes.txt", (string)loXml.Element("filename"));
            Assert.Equal("txt", (string)loXml.Element("extension"));
            Assert.Equal("14", (string)loXml.Element("size"));
            Assert.Equal("text/plain", (string)loXml.Element("mimetype"));
            Assert.Equal("3", (string)loXml.Element("linecount"));
            Assert.Equal("Indexer", (string)loXml.Element("agent_name"));
            Assert.Equal("docs", (string)loXml.Element("data_source_alias"));
        }

        [Fact]
        public void ExtractMetadata_ConfigFileNamedWithoutFolder_UsesRegisteredExtractor()
        {
            // a config file name alone stands in the current folder
            string lsConfig = "extractors-" + Guid.NewGuid().ToString("N") + ".xml";
            try
            {
                MetadataManager loManager = Manager(lsConfig);
                Assert.Equal("2", (string)XElement.Parse(loManager.ExtractMetadata(WriteFile("two.txt", "a\nb\n"))).Element("linecount"));
            }
            finally
            {
                File.Delete(lsConfig);
            }
        }

        [Fact]
        public void ExtractMetadata_UnregisteredExtension_GivesGeneralMetadataOnly()
        {
            MetadataManager loManager = Manager();
            XElement loXml = XElement.Parse(loManager.ExtractMetadata(WriteFile("data.csv", "a,b\n")));
            Assert.Equal("data", (string)loXml.Element("filenamewithoutext"));
            Assert.Equal("", (string)loXml.Element("mimetype"));
            Assert.Null(loXml.Element("linecount"));
        }

        [Fact]
        public void TemplateMetadataXML_HasAnEmptyElementPerSchemaAttribute()
        {
            XElement loXml = XElement.Parse(Manager().TemplateMetadataXML("linecounter"));
            Assert.Equal("", (string)loXml.Element("linecount"));
            Assert.Equal("", (string)loXml.Element("filename"));
            Assert.Equal("", (string)loXml.Element("agent_name"));
        }

        [Fact]
        public void UnregisterExtractor_RemovesItFromTheConfiguration()
        {
            Manager().UnregisterExtractor("linecounter");
            MetadataManager loManager = new MetadataManager(Path.Combine(msDir, "extractors.xml"));
            Assert.Empty(loManager.Extractors);
            Assert.Null(XElement.Parse(loManager.ExtractMetadata(WriteFile("n.txt", "x\n"))).Element("linecount"));
        }

        [Fact]
        public void MetadataSchema_NamesAgentFieldsFromResources_AndHonoursFlags()
        {
            MetadataManager loManager = Manager();
            SchemaInfo[] laAll = loManager.MetadataSchema("linecounter", MetadataSchemaFlag.Default);
            Assert.Contains(laAll, s => s.SchemaName == "linecount" && s.Type == AttributeType.Integer);
            Assert.Contains(laAll, s => s.SchemaName == "data_source_alias" && s.DisplayName == "Provider Alias");
            SchemaInfo[] laOwn = loManager.MetadataSchema("linecounter", MetadataSchemaFlag.ExcludeGeneralSchema | MetadataSchemaFlag.ExcludeAgentSchema);
            Assert.Equal("linecount", Assert.Single(laOwn).SchemaName);
            Assert.Empty(loManager.MetadataSchema("pdf", MetadataSchemaFlag.Default));
        }

        [Fact]
        public void UpdateAgentMetadata_ReplacesAgentValues()
        {
            MetadataManager loManager = Manager();
            string lsXml = loManager.ExtractMetadata(WriteFile("a.txt", "x\n"), new AgentInfo("Old", "T", "S", "A"));
            XElement loXml = XElement.Parse(loManager.UpdateAgentMetadata(lsXml, new AgentInfo("New", "T2", "S2", "A2")));
            Assert.Equal("New", (string)loXml.Element("agent_name"));
            Assert.Equal("S2", (string)loXml.Element("data_source"));
        }

        [Fact]
        public void InsertExtendedImageMetadata_KeepsRootAttributes_AndTheWholeNewNode()
        {
            string lsXml = Manager().InsertExtendedImageMetadata("<metadata version=\"1\"><filename>a.png</filename></metadata>",
                "<?xml version=\"1.0\"?>\n<image><width>5</width></image>");
            XElement loXml = XElement.Parse(lsXml);
            Assert.Equal("1", (string)loXml.Attribute("version"));
            Assert.Equal("a.png", (string)loXml.Element("filename"));
            Assert.Equal("5", (string)loXml.Element("image")?.Element("width"));
        }

        [Fact]
        public void ToDateTime_RejectsWrongLength_WithResourceMessage()
        {
            Exception loEx = Assert.Throws<Exception>(() => Convertor.ToDateTime("2024"));
            Assert.Equal("Date time encode string is invalid", loEx.Message);
            Assert.Equal(new DateTime(2024, 3, 5, 6, 7, 8), Convertor.ToDateTime(Convertor.DateTimeToString(new DateTime(2024, 3, 5, 6, 7, 8))));
        }
    }
}
