using System;

namespace Renrato.Extractor.Utilities {
    [Flags()]
    public enum MetadataSchemaFlag : int {
        /// <summary>
        /// Default. Returns general, agent and extractor specific metadata schema
        /// </summary>
        Default = 0,
        /// <summary>
        /// Exclude general metadata schema
        /// </summary>
        ExcludeGeneralSchema = 1,
        /// <summary>
        /// Exclude agent metadata schema
        /// </summary>
        ExcludeAgentSchema = 2
    }
}
