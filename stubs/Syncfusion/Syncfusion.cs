// Stand-in for the Syncfusion office libraries (DocIO, XlsIO, Presentation, the PDF converters): NOT the
// real libraries. It has only the members that OfficeFileToPDFConvertor calls; opening a document
// remembers its file, and saving the PDF hands the conversion on to LibreOffice running headless
// (`soffice`, or the program named by the SOFFICE setting in the environment).
using System;
using System.Diagnostics;
using System.IO;

namespace Syncfusion.Pdf
{
    public class PdfDocument
    {
        /// <summary>The office file this PDF is converted from.</summary>
        internal string SourceFile;

        public void Save(string psFileName)
        {
            if (SourceFile == null)
                throw new InvalidOperationException("The PDF document has no content");
            string lsWork = Path.Combine(Path.GetTempPath(), "officepdf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsWork);
            try
            {
                string lsSource = Path.GetFullPath(SourceFile);
                ProcessStartInfo loInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("SOFFICE") ?? "soffice",
                    string.Format("-env:UserInstallation=file://{0}/profile --headless --convert-to pdf --outdir \"{0}\" \"{1}\"", lsWork, lsSource));
                loInfo.UseShellExecute = false;
                loInfo.RedirectStandardOutput = true;
                loInfo.RedirectStandardError = true;
                string lsOutput;
                using (Process loProcess = Process.Start(loInfo))
                {
                    lsOutput = loProcess.StandardOutput.ReadToEnd() + loProcess.StandardError.ReadToEnd();
                    loProcess.WaitForExit();
                }
                string lsPdf = Path.Combine(lsWork, Path.GetFileNameWithoutExtension(lsSource) + ".pdf");
                if (!File.Exists(lsPdf))
                    throw new IOException("Conversion to PDF failed: " + lsOutput);
                File.Copy(lsPdf, psFileName, true);
            }
            finally
            {
                Directory.Delete(lsWork, true);
            }
        }

        public void Close(bool pbCompletely)
        {
        }
    }
}

namespace Syncfusion.DocIO
{
    public enum FormatType
    {
        Automatic
    }
}

namespace Syncfusion.DocIO.DLS
{
    using Syncfusion.DocIO;

    public class WordDocument
    {
        internal string FileName;

        /// <summary>LibreOffice converts the document as it stands; tracked changes are not read here.</summary>
        public bool TrackChanges
        {
            get { return false; }
        }

        public void Open(string psFileName, FormatType peType)
        {
            Open(psFileName, peType, null);
        }

        public void Open(string psFileName, FormatType peType, string psPassword)
        {
            if (!File.Exists(psFileName))
                throw new FileNotFoundException("Document not found", psFileName);
            FileName = psFileName;
        }

        public void AcceptChanges()
        {
        }

        public void Close()
        {
            FileName = null;
        }
    }
}

namespace Syncfusion.DocToPDFConverter
{
    using Syncfusion.DocIO.DLS;
    using Syncfusion.Pdf;

    public class DocToPDFConverter : IDisposable
    {
        public PdfDocument ConvertToPDF(WordDocument poDocument)
        {
            return new PdfDocument { SourceFile = poDocument.FileName };
        }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.XlsIO
{
    public enum ExcelVersion
    {
        Excel97to2003,
        Excel2010
    }

    public enum ExcelParseOptions
    {
        Default
    }

    public enum ExcelOpenType
    {
        Automatic
    }

    public class PasswordRequiredEventArgs : EventArgs
    {
        public bool StopParsing { get; set; }
    }

    public delegate void PasswordRequiredEventHandler(object sender, PasswordRequiredEventArgs e);

    public interface IWorkbook
    {
        void Close(bool pbSaveChanges);
    }

    public interface IWorkbooks
    {
        IWorkbook Open(string psFileName, ExcelParseOptions peOptions, bool pbReadOnly, string psPassword, ExcelOpenType peOpenType);
    }

    public interface IApplication
    {
        ExcelVersion DefaultVersion { get; set; }
        IWorkbooks Workbooks { get; }
        event PasswordRequiredEventHandler OnWrongPassword;
    }

    public class ExcelEngine : IDisposable
    {
        private readonly ExcelApplication moApplication = new ExcelApplication();

        public IApplication Excel
        {
            get { return moApplication; }
        }

        public void Dispose()
        {
        }
    }

    internal class ExcelApplication : IApplication, IWorkbooks
    {
        public ExcelVersion DefaultVersion { get; set; }

        public IWorkbooks Workbooks
        {
            get { return this; }
        }

        public event PasswordRequiredEventHandler OnWrongPassword;

        public IWorkbook Open(string psFileName, ExcelParseOptions peOptions, bool pbReadOnly, string psPassword, ExcelOpenType peOpenType)
        {
            if (!File.Exists(psFileName))
                throw new FileNotFoundException("Workbook not found", psFileName);
            return new Workbook { FileName = psFileName };
        }
    }

    internal class Workbook : IWorkbook
    {
        internal string FileName;

        public void Close(bool pbSaveChanges)
        {
        }
    }
}

namespace Syncfusion.ExcelToPdfConverter
{
    using Syncfusion.Pdf;
    using Syncfusion.XlsIO;

    public enum LayoutOptions
    {
        Automatic,
        FitAllColumnsOnOnePage
    }

    public enum GridLinesDisplayStyle
    {
        Invisible,
        Visible
    }

    public class ExcelToPdfConverterSettings
    {
        public LayoutOptions LayoutOptions { get; set; }
        public PdfDocument TemplateDocument { get; set; }
        public GridLinesDisplayStyle DisplayGridLines { get; set; }
    }

    public class ExcelToPdfConverter : IDisposable
    {
        private readonly Workbook moWorkbook;

        public ExcelToPdfConverter(IWorkbook poWorkbook)
        {
            if (poWorkbook == null)
                throw new ArgumentNullException("poWorkbook");
            moWorkbook = (Workbook)poWorkbook;
        }

        public PdfDocument Convert(ExcelToPdfConverterSettings poSettings)
        {
            PdfDocument loDocument = poSettings.TemplateDocument ?? new PdfDocument();
            loDocument.SourceFile = moWorkbook.FileName;
            return loDocument;
        }

        public void Dispose()
        {
        }
    }
}

namespace Syncfusion.OfficeChart
{
    public enum ScalingMode
    {
        Normal,
        Best
    }

    public interface IOfficeChartToImageConverter
    {
        ScalingMode ScalingMode { get; set; }
    }
}

namespace Syncfusion.OfficeChartToImageConverter
{
    using Syncfusion.OfficeChart;

    public class ChartToImageConverter : IOfficeChartToImageConverter
    {
        public ScalingMode ScalingMode { get; set; }
    }
}

namespace Syncfusion.Presentation
{
    using Syncfusion.OfficeChart;

    public interface IPresentation
    {
        IOfficeChartToImageConverter ChartToImageConverter { get; set; }
        void Close();
    }

    public static class Presentation
    {
        public static IPresentation Open(string psFileName)
        {
            return Open(psFileName, null);
        }

        public static IPresentation Open(string psFileName, string psPassword)
        {
            if (!File.Exists(psFileName))
                throw new FileNotFoundException("Presentation not found", psFileName);
            return new PresentationFile { FileName = psFileName };
        }
    }

    internal class PresentationFile : IPresentation
    {
        internal string FileName;

        public IOfficeChartToImageConverter ChartToImageConverter { get; set; }

        public void Close()
        {
        }
    }
}

namespace Syncfusion.PresentationToPdfConverter
{
    using Syncfusion.Pdf;
    using Syncfusion.Presentation;

    public class PresentationToPdfConverterSettings
    {
        public bool ShowHiddenSlides { get; set; }
    }

    public static class PresentationToPdfConverter
    {
        public static PdfDocument Convert(IPresentation poPresentation, PresentationToPdfConverterSettings poSettings)
        {
            return new PdfDocument { SourceFile = ((PresentationFile)poPresentation).FileName };
        }
    }
}
