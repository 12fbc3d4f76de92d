// Plain stand-in for the virtual-printer office-to-PDF conversion that the document retrieval service (RenratoDmsDocumentRetrieval)
// calls for "renderer3" requests: NOT the real component. There is no virtual printer here; every export is refused.
using System;

namespace Renrato.Dms.Utilities
{
    public class VirtualPrintOfficeFile
    {
        private readonly string msPrinterName;

        public VirtualPrintOfficeFile(string psPrinterName)
        {
            msPrinterName = psPrinterName;
        }

        public void SaveAs(string psSourceFile, string psPassword, string psDestFile)
        {
            throw new NotSupportedException(string.Format("no virtual printer '{0}' here ({1})", msPrinterName, psSourceFile));
        }
    }
}
