using Renrato.Extractor.Base;

namespace Renrato.Extractor.Utilities {
    public struct SchemaInfo {

        /// <summary>
        /// Metadata xml element nane without space or underscore. It must be lower case
        /// </summary>
        public string SchemaName;
        /// <summary>
        /// Display name of the schema
        /// </summary>
        public string DisplayName;
        /// <summary>
        /// Datatype of the schema. The extractor returns a string. The caller needs to 
        /// convert this string to appropriate type for inserting into database.
        /// </summary>
        public AttributeType Type;
    }
}
