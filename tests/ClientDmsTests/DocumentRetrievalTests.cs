/*
 * RenratoDmsDocumentRetrieval, the document retrieval service, run as its README starts it (mono RenratoDmsDocumentRetrieval.exe
 * <settings>) on folders of its own: a request dropped in the request folder is picked up and goes as far
 * as the code goes here (its sign-in decodes a hidden string, and no decoder is written, so sign-in fails
 * and is logged); a file whose name is no request goes to ExcludedFiles/Error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ClientDmsTests
{
    public class DocumentRetrievalTests : IDisposable
    {
        private readonly string msWork = Path.Combine(Path.GetTempPath(), "drs-tests-" + Guid.NewGuid().ToString("N"));
        private Process moService;

        public DocumentRetrievalTests()
        {
            Directory.CreateDirectory(msWork);
            File.WriteAllText(Path.Combine(msWork, "drs.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"RootFolder\" value=\"" + Path.Combine(SdkReportTests.RepoRoot, "config") + "\" />" +
                "<add key=\"RequestFolder\" value=\"" + Path.Combine(msWork, "requests") + "\" />" +
                "<add key=\"CacheFolder\" value=\"" + Path.Combine(msWork, "cache") + "\" />" +
                "<add key=\"ResponseFolder\" value=\"" + Path.Combine(msWork, "response") + "\" />" +
                "</appSettings></configuration>");
        }

        public void Dispose()
        {
            if (moService != null && !moService.HasExited) moService.Kill();
            Directory.Delete(msWork, true);
        }

        private string Log { get { string lsLog = Path.Combine(msWork, "logs", "RenratoDmsDocumentRetrieval.log"); return File.Exists(lsLog) ? File.ReadAllText(lsLog) : string.Empty; } }

        private void StartService()
        {
            ProcessStartInfo loStart = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenratoDmsDocumentRetrieval.exe") + "\" \"" + Path.Combine(msWork, "drs.config") + "\"");
            loStart.UseShellExecute = false;
            loStart.RedirectStandardInput = true;
            loStart.RedirectStandardOutput = true;
            loStart.EnvironmentVariables["MONO_IOMAP"] = "all";
            loStart.EnvironmentVariables["LOG_FOLDER"] = Path.Combine(msWork, "logs");
            moService = Process.Start(loStart);
            Assert.Equal("watching " + Path.Combine(msWork, "requests"), moService.StandardOutput.ReadLine());
        }

        private bool WaitFor(Func<bool> poCondition)
        {
            for (int i = 0; i < 300 && !poCondition(); i++) Thread.Sleep(100);
            return poCondition();
        }

        private void StopService()
        {
            moService.StandardInput.WriteLine("quit");
            Assert.True(moService.WaitForExit(30000));
            Assert.Equal(0, moService.ExitCode);
        }

        [Fact]
        public void DroppedRequestIsPickedUpAndSignInFails()
        {
            StartService();
            string lsRequest = Path.Combine(msWork, "requests", "1-d-5-1-2.req");
            File.WriteAllText(lsRequest, string.Empty);

            Assert.True(WaitFor(() => Log.Contains("Add file for processing '" + lsRequest + "'")), Log);
            Assert.True(WaitFor(() => Log.Contains("RijndaelSimple.Decrypt: no decoder here")), Log);
            Assert.Contains("FileCacheRequest-Data[2]=5", Log);
            Assert.Contains("Sign in...", Log);
            Assert.DoesNotContain("Sign in...SUCCESSFUL", Log);
            // not signed in: the request waits in its folder
            Assert.True(File.Exists(lsRequest));
            StopService();
            Assert.Contains("Exit consumer processing thread.", Log);
        }

        [Fact]
        public void RequestsWaitingAtStartAreTakenAndMalformedNamesExcluded()
        {
            Directory.CreateDirectory(Path.Combine(msWork, "requests"));
            string lsWaiting = Path.Combine(msWork, "requests", "1-dv-7-2-1-renderer3.req");
            File.WriteAllText(lsWaiting, string.Empty);
            StartService();
            Assert.True(WaitFor(() => Log.Contains("Add file for processing '" + lsWaiting + "'")), Log);

            string lsBad = Path.Combine(msWork, "requests", "not-a-request.req");
            File.WriteAllText(lsBad, string.Empty);
            string lsExcluded = Path.Combine(msWork, "requests", "ExcludedFiles", "Error", "not-a-request.req");
            Assert.True(WaitFor(() => File.Exists(lsExcluded)), Log);
            Assert.False(File.Exists(lsBad));
            Assert.Contains("Invalid request '" + lsBad + "'", Log);
            StopService();
        }
    }
}
