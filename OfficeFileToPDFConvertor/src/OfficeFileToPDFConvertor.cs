/*
 * Converts a Word, Excel or PowerPoint file to PDF with the Syncfusion libraries, writing each
 * outcome to the Windows event log and returning a ResultCode value as the process exit code. Main
 * checks the arguments, can refuse to run while total CPU load is at or above a given threshold,
 * and then calls ConvertToPDF. ConvertToPDF picks a converter from the source file's extension.
 * Each converter opens the source, converts it, saves and closes the PDF, and closes the source in
 * a finally block even when a step throws.
 */
using System;
using System.Diagnostics;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using Syncfusion.DocToPDFConverter;
using Syncfusion.OfficeChart;
using Syncfusion.OfficeChartToImageConverter;
using Syncfusion.Pdf;
using Syncfusion.Presentation;
using Syncfusion.PresentationToPdfConverter;
using Syncfusion.XlsIO;
using Syncfusion.ExcelToPdfConverter;

namespace OfficeFileToPDFConvertor
{
	class Program
	{
		static string LOG_SOURCE = "OfficeFileToPDFConvertor";
		/// <summary>
		/// Holds the application object of the ExcelEngine passed to the latest OpenWorkbook call.
		/// OpenWorkbook replaces it on every call, so it never points to an earlier engine.
		/// </summary>
		static Syncfusion.XlsIO.IApplication moExcelApp = null;

		static int Main(string[] args)
		{
			// Setup mode with exactly two arguments, "/initializelog" and a log name. It registers
			// the event source, exits with 0 and converts nothing.
			if ((args.Length == 2) && (args[0] == "/initializelog"))
			{
				InitializeLog(args[1]);
				return (int)(ResultCode.Success);
			}

			// Expected arguments are the source path, the destination path and an integer CPU
			// threshold, with an optional password as a fourth argument.
			if (args.Length < 3)
			{
				EventLog.WriteEntry(LOG_SOURCE, string.Format("Invalid Arguments: {0}", string.Join("|", args)), EventLogEntryType.Error, (int)(ResultCode.InvalidArgs));
				return (int)(ResultCode.InvalidArgs);
			}
			string lsSrcFileName = args[0];
			string lsDestinationFile = args[1];
			int lnCPUThreshold;
			if (!int.TryParse(args[2], out lnCPUThreshold))
			{
				EventLog.WriteEntry(LOG_SOURCE, string.Format("Invalid Arguments: {0}", string.Join("|", args)), EventLogEntryType.Error, (int)(ResultCode.InvalidArgs));
				return (int)(ResultCode.InvalidArgs);
			}

			EventLog.WriteEntry(LOG_SOURCE, string.Format("SourceFile: {0}{1}TargetFile: {2}{3}CPUThreshold: {4}",
				lsSrcFileName, Environment.NewLine,
				lsDestinationFile, Environment.NewLine,
				lnCPUThreshold), EventLogEntryType.Information, (int)(ResultCode.Success));
			// A threshold of zero or less skips the CPU check. For example, with a threshold of
			// 80, a reading of 79.2 is rounded up to 80, meets the threshold, logs a warning and
			// exits with 99.
			if (lnCPUThreshold > 0)
			{
				int lnCPUCounter = getCPUCounter();
				if (lnCPUCounter >= lnCPUThreshold)
				{
					EventLog.WriteEntry(LOG_SOURCE, string.Format("CPU Counter {0} higher than threshold {1}",
						lnCPUCounter, lnCPUThreshold), EventLogEntryType.Warning, (int)(ResultCode.Error));
					return (int)(ResultCode.Error);
				}
				EventLog.WriteEntry(LOG_SOURCE, string.Format("CPU Counter: {0}",
						lnCPUCounter), EventLogEntryType.Information, (int)(ResultCode.Success));
			}

			// With no fourth argument the password stays empty, and each converter then opens the
			// file without one.
			string lsPassword = string.Empty;
			if (args.Length > 3)
			{
				lsPassword = args[3];
			}
			bool lbRetResult = ConvertToPDF(lsSrcFileName, lsDestinationFile, lsPassword);
			// False covers both a caught conversion exception and an extension that no converter
			// handles.
			if (!lbRetResult)
			{
				EventLog.WriteEntry(LOG_SOURCE, string.Format("Error converting file '{0}'", lsSrcFileName), EventLogEntryType.Error, (int)(ResultCode.Error));
				return (int)(ResultCode.Error);
			}
			EventLog.WriteEntry(LOG_SOURCE, string.Format("Converted '{0}' Successfully", lsSrcFileName), EventLogEntryType.Information, (int)(ResultCode.Success));
			return (int)(ResultCode.Success);
		}

		/// <summary>
		/// Compares extensions without regard to case. A name ending in anything other than
		/// doc/docx, xls/xlsx or ppt/pptx returns false without an entry here. Any exception from a
		/// converter is logged with its stack trace here and becomes a false result.
		/// </summary>
		private static bool ConvertToPDF(string psSrcFileName, string psDestinationFile, string psPassword)
		{
			bool lbResult = false;
			try
			{
				if (psSrcFileName.ToLower().EndsWith(".doc", StringComparison.CurrentCultureIgnoreCase) ||
					psSrcFileName.ToLower().EndsWith(".docx", StringComparison.CurrentCultureIgnoreCase))
				{
					lbResult = ConvertWordToPDF(psSrcFileName, psDestinationFile, psPassword);
				}
				else if (psSrcFileName.ToLower().EndsWith(".xls", StringComparison.CurrentCultureIgnoreCase) ||
					psSrcFileName.ToLower().EndsWith(".xlsx", StringComparison.CurrentCultureIgnoreCase))
				{
					lbResult = ConvertExcelToPDF(psSrcFileName, psDestinationFile, psPassword);
				}
				else if (psSrcFileName.ToLower().EndsWith(".ppt", StringComparison.CurrentCultureIgnoreCase) ||
					psSrcFileName.ToLower().EndsWith(".pptx", StringComparison.CurrentCultureIgnoreCase))
				{
					lbResult = ConvertPowerPointToPDF(psSrcFileName, psDestinationFile, psPassword);
				}
			}
			catch (Exception ex)
			{
				string lsError = ex.Message + Environment.NewLine + ex.StackTrace;
				EventLog.WriteEntry(LOG_SOURCE, string.Format("Error converting '{0}'{1}{2}",
					psSrcFileName, Environment.NewLine, lsError), EventLogEntryType.Error, (int)(ResultCode.Error));
			}

			return lbResult;
		}

		private static bool ConvertWordToPDF(string psSrcFileName, string psDestinationFile, string psPassword)
		{
			WordDocument loWordDocument = null;
			PdfDocument lotoPDFDocument = null;

			bool lbRetResult = false;
			try
			{
				loWordDocument = OpenWordDocument(psSrcFileName, psPassword);
				// Accepting tracked revisions first means the PDF shows the document with those
				// revisions applied.
				if (loWordDocument.TrackChanges == true)
				{
					loWordDocument.AcceptChanges();
				}
				using (DocToPDFConverter converter = new DocToPDFConverter())
				{
					lotoPDFDocument = converter.ConvertToPDF(loWordDocument);
					// True is set only after Save returns. The PDF is closed even if Save throws,
					// and the finally block below closes the Word document even if opening or
					// converting failed; a failed open leaves it null, which CloseWordDocument
					// skips.
					if (lotoPDFDocument != null)
					{
						try
						{
							lotoPDFDocument.Save(psDestinationFile);
						}
						finally
						{
							lotoPDFDocument.Close(true);
						}
						lbRetResult = true;
					}
				}
			}
			finally
			{
				CloseWordDocument(loWordDocument);
			}
			return lbRetResult;
		}

		private static WordDocument OpenWordDocument(string psFileName, string psPassword)
		{
			WordDocument loWordDocument = null;
			loWordDocument = new WordDocument();
			// The password overload is used only for a non-empty password, and
			// FormatType.Automatic leaves format detection to DocIO.
			if (String.IsNullOrEmpty(psPassword))
			{
				loWordDocument.Open(psFileName, FormatType.Automatic);
			}
			else
			{
				loWordDocument.Open(psFileName, FormatType.Automatic, psPassword);
			}

			return loWordDocument;
		}

		private static void CloseWordDocument(WordDocument poWordDocument)
		{
			if (poWordDocument != null)
			{
				poWordDocument.Close();
			}
			// This clears only the local parameter, so the caller's reference is unchanged.
			poWordDocument = null;
		}

		private static bool ConvertExcelToPDF(string psSrcFileName, string psDestinationFile, string psPassword)
		{
			ExcelEngine loExcelEngine = null;
			IWorkbook workbook = null;
			// This blank document is given to the converter as the template, and the variable is
			// then replaced by the document that Convert returns.
			PdfDocument lotoPdfDocument = new PdfDocument();
			bool lbRetResult = false;
			try
			{
				loExcelEngine = new ExcelEngine();
				workbook = OpenWorkbook(loExcelEngine, psSrcFileName, psPassword);

				using (ExcelToPdfConverter converter = new ExcelToPdfConverter(workbook))
				{
					ExcelToPdfConverterSettings settings = new ExcelToPdfConverterSettings();
					// Wide sheets are scaled so that all their columns fit across one page width.
					settings.LayoutOptions = LayoutOptions.FitAllColumnsOnOnePage;
					settings.TemplateDocument = lotoPdfDocument;
					settings.DisplayGridLines = GridLinesDisplayStyle.Visible;
					lotoPdfDocument = converter.Convert(settings);
					if (lotoPdfDocument != null)
					{
						try
						{
							lotoPdfDocument.Save(psDestinationFile);
						}
						finally
						{
							lotoPdfDocument.Close(true);
						}
						lbRetResult = true;
					}
				}
			}
			finally
			{
				// The workbook is closed before the engine that created it is disposed.
				if (workbook != null)
				{
					CloseWorkbook(workbook);
				}
				if (loExcelEngine != null)
				{
					loExcelEngine.Dispose();
				}
			}
			return lbRetResult;
		}

		/// <summary>
		/// The default version comes from the extension: ".xlsx" selects Excel2010 and anything
		/// else, including ".xls", selects Excel97to2003. The wrong-password handler is attached
		/// only for the Open call and is detached in finally, so it never stays attached after this
		/// method returns.
		/// </summary>
		static Syncfusion.XlsIO.IWorkbook OpenWorkbook(ExcelEngine poExcelEngine, string psFileName, string psPassword)
		{
			Syncfusion.XlsIO.IWorkbook loWorkBook = null;
			if (moExcelApp != null)
			{
				moExcelApp = null;
			}

			// Create a new instance of Excel when MoExcelApp is null
			if (moExcelApp == null)
			{
				moExcelApp = poExcelEngine.Excel;
				if (psFileName.EndsWith(".xlsx", StringComparison.CurrentCultureIgnoreCase))
				{
					moExcelApp.DefaultVersion = Syncfusion.XlsIO.ExcelVersion.Excel2010;
				}
				else
				{
					moExcelApp.DefaultVersion = Syncfusion.XlsIO.ExcelVersion.Excel97to2003;
				}

				moExcelApp.OnWrongPassword += new Syncfusion.XlsIO.PasswordRequiredEventHandler(moExcelApp_OnWrongPassword);
			}

			try
			{
				// The password is passed even when it is empty, and the parser chooses the open
				// type automatically.
				loWorkBook = moExcelApp.Workbooks.Open(psFileName, ExcelParseOptions.Default, false, psPassword, Syncfusion.XlsIO.ExcelOpenType.Automatic);
			}
			catch
			{
				throw;
			}
			finally
			{
				moExcelApp.OnWrongPassword -= new Syncfusion.XlsIO.PasswordRequiredEventHandler(moExcelApp_OnWrongPassword);
			}
			return loWorkBook;
		}

		static void CloseWorkbook(Syncfusion.XlsIO.IWorkbook poWorkBook)
		{
			if (poWorkBook != null)
			{
				poWorkBook.Close(false);
			}
		}

		/// <summary>
		/// Tells the parser to stop when a password is rejected, instead of asking again.
		/// </summary>
		static void moExcelApp_OnWrongPassword(object sender, Syncfusion.XlsIO.PasswordRequiredEventArgs e)
		{
			e.StopParsing = true;
		}

		private static bool ConvertPowerPointToPDF(string psSrcFileName, string psDestinationFile, string psPassword)
		{
			IPresentation loPresentation = null;
			PdfDocument lotoPDFDocument = null;
			bool lbRetResult = false;
			try
			{
				// With a password, Presentation.Open is called directly with it; without one,
				// OpenPresentation is used.
				loPresentation = String.IsNullOrEmpty(psPassword) ? OpenPresentation(psSrcFileName) : Presentation.Open(psSrcFileName, psPassword);
				PresentationToPdfConverterSettings settings = new PresentationToPdfConverterSettings();
				// Hidden slides are rendered as well, so the PDF has a page for every slide.
				settings.ShowHiddenSlides = true;
				// The chart converter must be set before conversion so that charts can be rendered
				// as images in the PDF.
				loPresentation.ChartToImageConverter = new ChartToImageConverter();
				loPresentation.ChartToImageConverter.ScalingMode = Syncfusion.OfficeChart.ScalingMode.Best;
				lotoPDFDocument = PresentationToPdfConverter.Convert(loPresentation, settings);
				if (lotoPDFDocument != null)
				{
					try
					{
						lotoPDFDocument.Save(psDestinationFile);
					}
					finally
					{
						lotoPDFDocument.Close(true);
					}
					lbRetResult = true;
				}
			}
			finally
			{
				ClosePresentation(loPresentation);
			}
			return lbRetResult;
		}

		static IPresentation OpenPresentation(string psFileName)
		{
			return Presentation.Open(psFileName);
		}

		static void ClosePresentation(IPresentation poPresentation)
		{
			if (poPresentation != null)
			{
				poPresentation.Close();
			}
			poPresentation = null;
		}

		/// <summary>
		/// The first NextValue call on this rate counter only sets a baseline, so the value used is
		/// the second reading, averaged over the one-second sleep. Any exception leaves the value
		/// at 0, which is below any positive threshold, so the check then lets conversion go ahead.
		/// Ceiling rounds up, so 12.3 becomes 13.
		/// </summary>
		private static int getCPUCounter()
		{
			float lnValue = 0;
			try
			{
				var lotoPerfCounter = new PerformanceCounter
				{
					CategoryName = "Processor",
					CounterName = "% Processor Time",
					InstanceName = "_Total"
				};

				lotoPerfCounter.NextValue();
				System.Threading.Thread.Sleep(1000);
				lnValue = lotoPerfCounter.NextValue();
			}
			catch
			{
			}
			return Convert.ToInt32(Math.Ceiling(lnValue));
		}

		private static void InitializeLog(string psLogName)
		{
			// The source is created under the given log only if it does not exist yet; an existing
			// source stays where it is.
			if (!EventLog.SourceExists(LOG_SOURCE))
			{
				EventLog.CreateEventSource(LOG_SOURCE, psLogName);
			}
		}
	}

	/// <summary>
	/// Values returned by Main as the process exit code. A CPU reading at or above the threshold is
	/// reported with Error (99).
	/// </summary>
	enum ResultCode : int
	{
		Success = 0,
		InvalidArgs = 1,
		CPUThreshold = 2,
		Error = 99
	}
}
