using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using Xunit;

namespace ClientTests
{
    /// <summary>The converter programs RENRATODMSConverter and OfficeFileToPDFConvertor, run under Mono as RenratoDmsDocumentRetrieval starts them.</summary>
    public class ConverterTests : IDisposable
    {
        private readonly string msDir = Path.Combine(Path.GetTempPath(), "convertertests-" + Guid.NewGuid().ToString("N"));
        private static readonly string msBin = Path.GetDirectoryName(new Uri(typeof(ConverterTests).Assembly.CodeBase).LocalPath);

        public ConverterTests()
        {
            Directory.CreateDirectory(msDir);
        }

        public void Dispose()
        {
            Directory.Delete(msDir, true);
        }

        private string msOutput;

        private int Run(string psProgram, string psArgs, int piTimeoutMs = 120000)
        {
            ProcessStartInfo loInfo = new ProcessStartInfo("mono", "\"" + psProgram + "\" " + psArgs);
            loInfo.UseShellExecute = false;
            loInfo.RedirectStandardOutput = true;
            loInfo.RedirectStandardError = true;
            using (Process loProcess = Process.Start(loInfo))
            {
                msOutput = loProcess.StandardOutput.ReadToEnd() + loProcess.StandardError.ReadToEnd();
                Assert.True(loProcess.WaitForExit(piTimeoutMs));
                return loProcess.ExitCode;
            }
        }

        private string Exe(string psName)
        {
            return Path.Combine(msBin, psName);
        }

        // a small office file made by LibreOffice from plain text
        private string OfficeFile(string psSourceName, string psText, string psFormat)
        {
            string lsSource = Path.Combine(msDir, psSourceName);
            File.WriteAllText(lsSource, psText);
            ProcessStartInfo loInfo = new ProcessStartInfo("soffice", string.Format("-env:UserInstallation=file://{0}/profile --headless --convert-to {1} --outdir \"{0}\" \"{2}\"", msDir, psFormat, lsSource));
            loInfo.UseShellExecute = false;
            loInfo.RedirectStandardOutput = true;
            loInfo.RedirectStandardError = true;
            using (Process loProcess = Process.Start(loInfo))
            {
                loProcess.StandardOutput.ReadToEnd();
                loProcess.StandardError.ReadToEnd();
                loProcess.WaitForExit();
            }
            string lsResult = Path.Combine(msDir, Path.GetFileNameWithoutExtension(psSourceName) + "." + psFormat);
            Assert.True(File.Exists(lsResult));
            return lsResult;
        }

        private static bool IsPdf(string psFile)
        {
            byte[] laHead = new byte[5];
            using (FileStream loStream = File.OpenRead(psFile)) loStream.Read(laHead, 0, 5);
            return Encoding.ASCII.GetString(laHead) == "%PDF-";
        }

        [Fact]
        public void PdfToPng_LicenceRefused_WritesErrorImage_Exit99()
        {
            string lsPdf = Path.Combine(msDir, "in.pdf");
            File.WriteAllText(lsPdf, "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[]/Count 0>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");
            Assert.Equal(99, Run(Exe("pdf-to-png-converter.exe"), "\"" + lsPdf + "\" \"" + Path.Combine(msDir, "page-1-of-[totalpages].png") + "\" 1"));
            string lsPng = Path.Combine(msDir, "page-1-of-1.png");
            using (Bitmap loImage = new Bitmap(lsPng))
            {
                Assert.Equal(597, loImage.Width);
                Assert.Equal(842, loImage.Height);
            }
        }

        [Fact]
        public void PdfToPng_TooFewArguments_Exit1()
        {
            Assert.Equal(1, Run(Exe("pdf-to-png-converter.exe"), "a.pdf out.png"));
        }

        [Fact]
        public void OfficeToPdf_Docx_And_Xlsx()
        {
            string lsDocx = OfficeFile("letter.txt", "Dear reader,\nthis is a letter.\n", "docx");
            string lsPdf = Path.Combine(msDir, "letter.pdf.out");
            Assert.Equal(0, Run(Exe("OfficeFileToPDFConvertor.exe"), "\"" + lsDocx + "\" \"" + lsPdf + "\" 0"));
            Assert.True(IsPdf(lsPdf));

            string lsXlsx = OfficeFile("sheet.csv", "name,amount\napples,3\npears,4\n", "xlsx");
            string lsSheetPdf = Path.Combine(msDir, "sheet.pdf.out");
            Assert.Equal(0, Run(Exe("OfficeFileToPDFConvertor.exe"), "\"" + lsXlsx + "\" \"" + lsSheetPdf + "\" 0"));
            Assert.True(IsPdf(lsSheetPdf));
        }

        [Fact]
        public void OfficeToPdf_TooFewArguments_Exit1()
        {
            Assert.Equal(1, Run(Exe("OfficeFileToPDFConvertor.exe"), "a.docx b.pdf"));
        }

        [Fact]
        public void OfficeToPdf_MissingSource_Or_UnknownType_Exit99()
        {
            Assert.Equal(99, Run(Exe("OfficeFileToPDFConvertor.exe"), "\"" + Path.Combine(msDir, "missing.docx") + "\" \"" + Path.Combine(msDir, "m.pdf") + "\" 0"));
            string lsText = Path.Combine(msDir, "plain.txt");
            File.WriteAllText(lsText, "x");
            Assert.Equal(99, Run(Exe("OfficeFileToPDFConvertor.exe"), "\"" + lsText + "\" \"" + Path.Combine(msDir, "p.pdf") + "\" 0"));
        }
    }
}
