namespace Renrato.Extractor.Utilities {
    public struct ExtractorInfo {

        /// <summary>
        /// Assembly name
        /// </summary>
        public string AssemblyName;

        /// <summary>
        /// Class Id
        /// </summary>
        public string ClassId;

        private string msId;
        /// <summary>
        /// Extractor ID
        /// </summary>
        public string Id {
            get { return msId; }
            set { msId = value; }
        }

        private string msName;
        /// <summary>
        /// An optional name to identify the extractor
        /// </summary>
        public string Name {
            get { return msName; }
            set { msName = value; }
        }

        /// <summary>
        /// MIMETYPE for the file that the extractor extracts metadata
        /// </summary>
        public string MimeType;

        /// <summary>
        /// File extension that the extractor extracts metadata
        /// </summary>
        public string FileType;

        /// <summary>
        /// Namespace of the extractor. It is used to instantiate the right class from the assembly
        /// </summary>
        public string Namespace;

        internal Renrato.Extractor.Interfaces.IExtractor Extractor;

        internal bool IsInitialized;
    }
}
