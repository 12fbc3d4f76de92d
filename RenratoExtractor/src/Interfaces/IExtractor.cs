using System.Xml;
using System.Collections.Generic;

namespace Renrato.Extractor.Interfaces {
    public interface IExtractor {

        /// <summary>
        /// Extracts metadata of the given file and outputs it in XML format.
        /// </summary>
        /// <param name="poWriter">Output writer</param>
        /// <param name="psFileName">File name with full path</param>
        /// <param name="psUserDefinedMetadataXML">Optional. User defined metadata may be used when driven by a application.</param>
        void ExtractMetadata(XmlWriter poWriter, string psFileName, string psUserDefinedMetadataXML);

        /// <summary>
        /// Returns metadata structure in XML format.
        /// </summary>
        /// <param name="poWriter">Output writer</param>
        void MetadataSchema(XmlWriter poWriter);

        /// <summary>
        /// Initializes the extractor
        /// </summary>
        /// <param name="pOptions">Initialization options</param>
        void Initialize(Dictionary<string, string> pOptions);

    }
}
