/*
 * Describes a file's general file-system properties as XML: one side declares what can be
 * extracted, the other writes the actual values. MetadataSchema declares each element name,
 * display name and type through ExtractorBase.AttributeSchema. ExtractMetadata writes values under
 * the same names through ExtractGeneralMetadata, so the two lists must stay in step. Both
 * interface methods flush the writer after writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Renrato.Extractor.Utilities;

using Renrato.Extractor.Interfaces;

namespace Renrato.Extractor.Base {
    internal class GenericExtratctor : ExtractorBase, IExtractor {

        public GenericExtratctor() {
        }

        #region Protected Methods
        /// <summary>
        /// Writes sibling elements straight into whatever element the caller currently has open, so
        /// the caller owns the enclosing element.
        /// </summary>
        protected void ExtractGeneralMetadata(System.Xml.XmlWriter poWriter, string psFileName) {
            FileInfo loFileInfo = new FileInfo(psFileName);
            string lsFileExt = loFileInfo.Extension;
            // Extension keeps its leading dot, so ".txt" becomes "txt"; an empty extension stays
            // empty.
            if(lsFileExt.Length > 1) {
                lsFileExt = lsFileExt.Substring(1);
            }

            poWriter.WriteElementString("filename", loFileInfo.Name);
            poWriter.WriteElementString("filenamewithoutext", Path.GetFileNameWithoutExtension(psFileName));
            poWriter.WriteElementString("location", loFileInfo.DirectoryName);
            poWriter.WriteElementString("extension", lsFileExt);
            // Length throws FileNotFoundException for a missing file, so the name and location
            // elements above are already written when that happens.
            poWriter.WriteElementString("size", Utilities.Convertor.LongToString(loFileInfo.Length));
            poWriter.WriteElementString("createddate", Utilities.Convertor.DateTimeToString(loFileInfo.CreationTime));
            poWriter.WriteElementString("modifieddate", Utilities.Convertor.DateTimeToString(loFileInfo.LastWriteTime));
            poWriter.WriteElementString("accesseddate", Utilities.Convertor.DateTimeToString(loFileInfo.LastAccessTime));
            // Each attribute is tested by masking one flag, so a file that is both hidden and
            // read-only reports true for both elements.
            poWriter.WriteElementString("isreadonly", Utilities.Convertor.BooleanToString((((loFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) == true)));
            poWriter.WriteElementString("ishidden", Utilities.Convertor.BooleanToString((((loFileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) == true)));
        }
        #endregion

        #region Implementation of IExtractor
        void IExtractor.Initialize(Dictionary<string, string> poOptions) {
        }

        void IExtractor.MetadataSchema(XmlWriter poWriter) {
            // These names and types describe the elements that ExtractGeneralMetadata writes, for
            // example "size" as an integer.
            ExtractorBase.AttributeSchema(poWriter, "filename", "File name", AttributeType.SmallText);
            ExtractorBase.AttributeSchema(poWriter, "filenamewithoutext", "File name without extension", AttributeType.SmallText);
            ExtractorBase.AttributeSchema(poWriter, "location", "Location", AttributeType.SmallText);
            ExtractorBase.AttributeSchema(poWriter, "extension", "Extension", AttributeType.SmallText);
            ExtractorBase.AttributeSchema(poWriter, "size", "File size", AttributeType.Integer);
            ExtractorBase.AttributeSchema(poWriter, "createddate", "Created on", AttributeType.DateTime);
            ExtractorBase.AttributeSchema(poWriter, "modifieddate", "Last modified on", AttributeType.DateTime);
            ExtractorBase.AttributeSchema(poWriter, "accesseddate", "Last accessed on", AttributeType.DateTime);
            ExtractorBase.AttributeSchema(poWriter, "isreadonly", "Read only", AttributeType.YesNo);
            ExtractorBase.AttributeSchema(poWriter, "ishidden", "Hidden", AttributeType.YesNo);
            poWriter.Flush();
        }

        void IExtractor.ExtractMetadata(XmlWriter poWriter, string psFileName, string psProcessingInstructionsXML) {
            ExtractGeneralMetadata(poWriter, psFileName);
            poWriter.Flush();
        }
        #endregion
    }
}
