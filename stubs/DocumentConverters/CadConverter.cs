// Plain stand-in for the CAD converter library (renrato_cad_converter_lib) that the document retrieval
// service (RenratoDmsDocumentRetrieval) calls: NOT the real library. There is no CAD renderer here; every conversion is refused.
using System;

namespace renrato_cad_converter_lib
{
    public class RENRATOCadConverter
    {
        private readonly string msAppName;

        public RENRATOCadConverter(string psAppName)
        {
            msAppName = psAppName;
        }

        /// <summary>Would render the drawing to PNG pages and return the page count.</summary>
        public int ConvertSync(string psSourceFile, string psTargetFile)
        {
            throw new NotSupportedException(string.Format("{0}: no CAD converter here ({1})", msAppName, psSourceFile));
        }
    }
}
