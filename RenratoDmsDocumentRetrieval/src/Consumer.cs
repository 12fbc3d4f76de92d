using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Linq;

using RENRATO;
using RENRATO.Helpers;
using Renrato.Dms.Modules.Common;
using Renrato.Dms.Utilities;
using Renrato.Dms.DocumentRetrieval.Common;
using System.Diagnostics;

namespace Renrato.Dms.DocumentRetrieval
{
    using Helper = Renrato.Dms.Modules.Common.Helper;

    class Consumer
    {
        private const int DOCUMENT_ETC = 2;

        private Queue<FileCacheRequest> mProcessQueue = null;
        private SyncEvents moSyncEvents = null;

        public Consumer(Queue<FileCacheRequest> pProcessQueue, SyncEvents poSyncEvents)
        {
            mProcessQueue = pProcessQueue;
            moSyncEvents = poSyncEvents;
        }

        public void ProcessRequest(Object pInfo)
        {
            Helper.Log(LogHelper.LogType.Info, null, null, "Enter consumer processing thread.");

            if (moSyncEvents != null) moSyncEvents.ManageThread(Thread.CurrentThread.ManagedThreadId.ToString());

            FolderWatchInfo loFolderWatchInfo = (FolderWatchInfo)pInfo;
            DmsSession loDmsSession = null;
            
            FileCacheRequest loItem = new FileCacheRequest();

            while (moSyncEvents != null && WaitHandle.WaitAny(moSyncEvents.ConsumerEventArray, Timeout.Infinite, false) != SyncEvents.EVENT_EXIT_THREAD)
            {
                if (mProcessQueue.Count <= 0)
                {
                    if (moSyncEvents.ExitThreadEvent.WaitOne(0, false))
                    {
                        break;
                    }
                    continue;
                }

                try
                {
                    loDmsSession = new DmsSession();
                    loDmsSession.BatchProgress += new BatchProgressHandler(loDmsSession_BatchProgress);

                    Helper.Log(LogHelper.LogType.Info, null, null, "Sign in...");
                    bool lbSignedIn = false;
                    if (DmsSession.UserAuthenticationMode(Helper.DefaultRootFolder) == AuthenticationMode.Secure)
                    {
                        String lsUserName = Environment.UserDomainName + "\\" + Environment.UserName;
                        Helper.Log(LogHelper.LogType.Info, null, null, "User name: {0}", lsUserName);
                        lbSignedIn = loDmsSession.ImpersonateUser(lsUserName, Renrato.Helper.RijndaelSimple.Decrypt("0WI+7LITrg6D44U4yzPJNEZNpqr49MVA6zw1CfOSi1I="), Helper.DefaultRootFolder, "Document Retrieval Service", AppTypeEnum.DRS);
                    }
                    else
                    {
                        Helper.Log(LogHelper.LogType.Info, null, null, "User name: {0}", "DmsService");
                        lbSignedIn = loDmsSession.Login("DmsService", Renrato.Helper.RijndaelSimple.Decrypt("0WI+7LITrg6D44U4yzPJNEZNpqr49MVA6zw1CfOSi1I="), Helper.DefaultRootFolder, "Document Retrieval Service", AppTypeEnum.DRS);
                    }
                    
                    if (!lbSignedIn)
                    {
                        Helper.Log(LogHelper.LogType.Warning, null, null, "Sign in...FAILED");
                    }
                    else
                    {
                        Helper.Log(LogHelper.LogType.Warning, null, null, "Sign in...SUCCESSFUL");
                    }

                    while (loDmsSession.State != SesssionState.NoState && mProcessQueue.Count > 0)
                    {
                        lock (((System.Collections.ICollection)mProcessQueue).SyncRoot)
                        {
                            loItem = mProcessQueue.Dequeue();
                        }
                      
                        Helper.Log(LogHelper.LogType.Info, null, null, "Processing file '{0}'...", loItem.FilePath);
                        if (!File.Exists(loItem.FilePath))
                        {
                            Helper.Log(LogHelper.LogType.Info, null, null, "File '{0}' does not exist.", loItem.FilePath);
                            Helper.Log(LogHelper.LogType.Info, null, null, "Processing file '{0}'...FAILED", loItem.FilePath);
                            continue;
                        }

                        loItem.State = RequestState.Processing;

                        MonitorFolderInfo loMnFolderInfo = loFolderWatchInfo.MonitorFolderList[(Path.GetDirectoryName(loItem.FilePath)).ToLower()];
                        foreach (FolderProfile loFolderProfile in loMnFolderInfo.Profiles)
                        {
                            FileFilter loFileFilter = loFolderProfile.Filter;
                            if (!loFileFilter.ProcessFile(Path.GetFileName(loItem.FilePath))) continue;

                            if (loDmsSession.State != SesssionState.Active || loDmsSession.ActiveDB != loItem.DbID)
                            {
                                if (loDmsSession.State == SesssionState.Active)
                                {
                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Unmount database id '{0}'....", loDmsSession.ActiveDB);
                                    loDmsSession.UnMountDB();
                                }

                                Helper.Log(LogHelper.LogType.Warning, null, null, "Mount database id '{0}'....", loItem.DbID);
                                if (!loDmsSession.MountDB(loItem.DbID))
                                {
                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Mount database id '{0}'....FAILED", loItem.DbID);
                                    Helper.Log(LogHelper.LogType.Info, null, null, loDmsSession.LastError.ErrMessage);
                                    Helper.Log(LogHelper.LogType.Error, null, loDmsSession.LastError.ErrException, loDmsSession.LastError.ErrMessage);
                                    loItem.State = RequestState.Error;
                                }
                                else
                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Mount database id '{0}'....SUCCESSFUL", loItem.DbID);
                            }

                            if (loDmsSession.State == SesssionState.Active)
                            {
                                String lsTgtPath = string.Format("{0}\\{1}-{2}-{3}-{4}", FileCacheHelper.FileCacheFolder, loItem.DbID, loItem.IsDocVersion ? "dv" : "d", loItem.DocumentID, loItem.DocVersion);
                                Helper.Log(LogHelper.LogType.Info, null, null, "Searching for..." + "'" + lsTgtPath + "'");
                                String lsCacheFile = CheckIfCachedFileExists(lsTgtPath + ".*");
                                if (String.IsNullOrEmpty(lsCacheFile))
                                {
                                    Helper.Log(LogHelper.LogType.Info, null, null, "File not found in CACHE, fetching from File Store....");
                                    String lsFileName = loDmsSession.FetchDocumentFile(loItem.DocumentID, loItem.IsDocVersion, lsTgtPath);
                                    Helper.Log(LogHelper.LogType.Info, null, null, "Fetched File..." + "'" + lsFileName + "'");
                                    if (loDmsSession.LastError.ErrType != null)
                                    {
                                        Helper.Log(LogHelper.LogType.Warning, null, null, "Fetch from File Store....FAILED");
                                        loItem.State = RequestState.Error;
                                        try
                                        {
                                            String lsTgtDir = Path.GetDirectoryName(lsTgtPath);
                                            if (!String.IsNullOrEmpty(lsTgtDir))
                                            {
                                                String[] losFiles = Directory.GetFiles(lsTgtDir, Path.GetFileName(lsTgtPath) + "*");
                                                if (losFiles.Length > 0)
                                                {
                                                    Helper.DeleteFile(losFiles[0]);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    else
                                    {
                                        string lsExtension = Path.GetExtension(lsFileName).ToLower();
                                        if (String.Compare(lsExtension, ".ppt") == 0 && String.Compare(loItem.Renderer, "renderer3", true) != 0)
                                        {
                                            loItem.State = RequestState.Skip;
                                            Helper.DeleteFile(lsFileName);
                                        }
                                        else if (String.Compare(lsExtension, ".doc") == 0 ||
                                           String.Compare(lsExtension, ".docx") == 0 ||
                                           String.Compare(lsExtension, ".xls") == 0 ||
                                           String.Compare(lsExtension, ".xlsx") == 0 ||
                                           String.Compare(lsExtension, ".ppt") == 0 ||
                                           String.Compare(lsExtension, ".pptx") == 0
                                           )
                                        {
                                            lsCacheFile = lsTgtPath + ".pdf";

                                            if (String.Compare(loItem.Renderer, "renderer3", true) == 0)
                                            {
                                                Helper.Log(LogHelper.LogType.Info, null, null, "Converting from Office to PDF using Virtual Printer...");

                                                if (!ConvertOfficeFileToPDFUsingVirtualPrinter(lsFileName, lsCacheFile, FileCacheHelper.ConversionTimeout))
                                                {
                                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from Office to PDF using Virtual Printer...FAILED");
                                                    loItem.State = RequestState.Error;
                                                    try
                                                    {
                                                        Helper.DeleteFile(lsFileName);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    Helper.DeleteFile(lsFileName);
                                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from Office to PDF using Virtual Printer...SUCCESSFUL");
                                                }
                                            }
                                            else
                                            {
                                                Helper.Log(LogHelper.LogType.Info, null, null, "Converting from Office to PDF using Command Line...");

                                                if (!ConvertOfficeFileToPDFUsingCommandlLine(lsFileName, lsCacheFile, loItem.Renderer, FileCacheHelper.ConversionTimeout))
                                                {
                                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from Office to PDF using Command Line...FAILED");
                                                    loItem.State = RequestState.Error;
                                                    try
                                                    {
                                                        Helper.DeleteFile(lsFileName);
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                else
                                                {
                                                    Helper.DeleteFile(lsFileName);
                                                    Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from Office to PDF using Command Line...SUCCESSFUL");
                                                }
                                            }
                                        }
                                        else if (String.Compare(lsExtension, ".pdf") == 0 || String.Compare(lsExtension, ".dwg") == 0 || String.Compare(lsExtension, ".dxf") == 0)
                                        {
                                            lsCacheFile = lsFileName;
                                        }
                                    }
                                }

                                Helper.Log(LogHelper.LogType.Warning, null, null, "CacheFile=" + lsCacheFile);
                                if (loItem.State != RequestState.Error && loItem.State != RequestState.Skip)
                                {
                                    String lsCacheFileExtension = Path.GetExtension(lsCacheFile).ToLower();
                                    Helper.Log(LogHelper.LogType.Warning, null, null, "CacheFileExtension=" + lsCacheFileExtension);
                                    if (lsCacheFileExtension == ".pdf")
                                    {
                                        Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from PDF to Image...");

                                        try
                                        {
                                            string lsResponsePath = string.Format("{0}\\{1}-{2}-{3}-{4}-{5}-of-[totalpages].png", FileCacheHelper.FileResponseFolder, 
                                                             loItem.DbID, loItem.IsDocVersion ? "dv" : "d", loItem.DocumentID, loItem.DocVersion, loItem.PageNumber);
                                            
                                            if(ConvertPDFFileToImage(lsCacheFile, string.Empty, lsResponsePath, loItem.PageNumber)) loItem.State = RequestState.Success;
                                            else loItem.State = RequestState.Error;
                                        }
                                        catch (Exception ex)
                                        {
                                            loItem.State = RequestState.Error;
                                            Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from PDF to Image...FAILED");
                                            Helper.Log(LogHelper.LogType.Error, null, ex, ex.Message);
                                        }
                                    }
                                    else if (lsCacheFileExtension == ".dwg" || lsCacheFileExtension == ".dxf" || lsCacheFileExtension == ".dwf" || lsCacheFileExtension == ".dwfx")
                                    {
                                        if (DmsSession.IsFeatureAvailableInKey("cadpvw", FileCacheHelper.DefaultConfigFolder))
                                        {
                                            Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from " + lsCacheFileExtension.ToUpper() + " to Image...");
                                            String lsTgtfilePath = string.Format("{0}\\{1}-{2}-{3}-{4}.png", FileCacheHelper.FileResponseFolder, loItem.DbID, loItem.IsDocVersion ? "dv" : "d", loItem.DocumentID, loItem.DocVersion);

                                            int cadconverterExitcode = ConvertCADFilesToImage(lsCacheFile, lsTgtfilePath);
                                            Helper.Log(LogHelper.LogType.Warning, null, null, String.Format("Converting from {0} to Image...TotalPages={1}", lsCacheFileExtension.ToUpper(), cadconverterExitcode));
                                            if (cadconverterExitcode > 0)
                                                Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from " + lsCacheFileExtension.ToUpper() + " to Image...SUCCESS");
                                            else
                                            {
                                                Helper.Log(LogHelper.LogType.Warning, null, null, "Converting from " + lsCacheFileExtension.ToUpper() + " to Image...FAILED");
                                                loItem.State = RequestState.Error;
                                            }
                                        }
                                    }
                                }
                            }

                            OnRequestProcessed(loItem);
                            if (loItem.State == RequestState.Error) Helper.Log(LogHelper.LogType.Info, null, null, "Processing file '{0}'...FAILED", loItem.FilePath);
                            else if (loItem.State == RequestState.Skip) { Helper.Log(LogHelper.LogType.Info, null, null, "Processing file '{0}'...SKIPPED", loItem.FilePath); }
                            else Helper.Log(LogHelper.LogType.Info, null, null, "Processing file '{0}'...SUCCESSFUL", loItem.FilePath);

                            break;
                        }
                        if (loItem.State == RequestState.Processing)
                        {
                            Helper.Log(LogHelper.LogType.Info, null, null, "Processing file '{0}'...SUCCESSFUL", loItem.FilePath);
                            loItem.State = RequestState.Skip;
                            if(loItem.State == RequestState.Skip)OnRequestProcessed(loItem);
                        }

                        if (moSyncEvents.ExitThreadEvent.WaitOne(0, false))
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    loItem.State = RequestState.Error;
                    Helper.Log(LogHelper.LogType.Error, null, ex, ex.Message);
                }
                finally
                {
                    if (loDmsSession != null)
                    {
                        loDmsSession.BatchProgress -= new BatchProgressHandler(loDmsSession_BatchProgress);
                        DmsSession.ResetDmsSession(loDmsSession);
                        loDmsSession.Dispose();
                        loDmsSession = null;
                    }
                }
            }

            if (moSyncEvents != null) moSyncEvents.ReleaseThread(Thread.CurrentThread.ManagedThreadId.ToString());
            Helper.Log(LogHelper.LogType.Warning, null, null, "Exit consumer processing thread.");
        }

        private String CheckIfCachedFileExists(String pPath)
        {
            String lsCachedFile = String.Empty;
            String lsFileFolder = Path.GetDirectoryName(pPath);
            String lsFileName = Path.GetFileName(pPath);
            string[] losFiles = Directory.GetFiles(lsFileFolder, lsFileName, SearchOption.TopDirectoryOnly);
            if (losFiles.Length > 0) lsCachedFile = losFiles[0];
            return lsCachedFile;
        }

        private bool ConvertPDFFileToImage(String pSourceFile, String pPassword, String pTargetImageFile, int pPageNumber)
        {
            ProcessStartInfo loPdfToPNG = new ProcessStartInfo();
            
            loPdfToPNG.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "pdf-to-png-converter.exe");

            loPdfToPNG.Arguments = string.Format("\"{0}\" \"{1}\" {2} {3}", pSourceFile, pTargetImageFile, pPageNumber, pPassword);
            
            loPdfToPNG.UseShellExecute = false;
            loPdfToPNG.CreateNoWindow = true;
            loPdfToPNG.RedirectStandardError = true;
            loPdfToPNG.RedirectStandardInput = true;
            loPdfToPNG.RedirectStandardOutput = true;
            loPdfToPNG.ErrorDialog = false;
            loPdfToPNG.WindowStyle = ProcessWindowStyle.Hidden;

            bool lbExited = false;
            using (Process loProcess = System.Diagnostics.Process.Start(loPdfToPNG))
            {
                int iWaitCounter = 10;
                do
                {
                    lbExited = loProcess.WaitForExit(1000);
                    iWaitCounter--;
                } while (iWaitCounter > 0 && !lbExited);
                if (!lbExited) loProcess.Kill();
                lbExited = lbExited && loProcess.ExitCode == 0;
            }

            return lbExited;
        }

        private Boolean ConvertOfficeFileToPDFUsingCommandlLine(String psSourceFile, String psDestFile, string psRenderer, int piConversionTimeout)
        {
            Boolean lbConversionSuccess = false;

            ProcessStartInfo loWord2PDF = new ProcessStartInfo();
            
            if(String.Compare(psRenderer, "renderer4", true) == 0)
                loWord2PDF.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "OfficeToPDF.exe");
            else
                loWord2PDF.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "OfficeFileToPDFConvertor.exe");
            
            loWord2PDF.Arguments = string.Format("\"{0}\" \"{1}\" {2}", psSourceFile, psDestFile, 0);
            
            loWord2PDF.UseShellExecute = false;
            loWord2PDF.CreateNoWindow = true;
            loWord2PDF.RedirectStandardError = true;
            loWord2PDF.RedirectStandardInput = true;
            loWord2PDF.RedirectStandardOutput = true;
            loWord2PDF.ErrorDialog = false;
            loWord2PDF.WindowStyle = ProcessWindowStyle.Hidden;

            
            using (Process loProcess = System.Diagnostics.Process.Start(loWord2PDF))
            {
                loProcess.WaitForExit(piConversionTimeout);
                try
                {
                    if (!loProcess.HasExited)
                    {
                        loProcess.Kill();
                        while (!loProcess.HasExited)
                        {
                            Thread.Sleep(200);
                        }
                    }
                }
                catch
                {
                }
                if (loProcess.ExitCode == 0)
                {
                    lbConversionSuccess = true;
                }
            }
            
            return lbConversionSuccess;
        }
        private Boolean ConvertOfficeFileToPDFUsingVirtualPrinter(String psSourceFile, String psDestFile, int piConversionTimeout)
        {
            Boolean lbConversionSuccess = false;
            try
            {
                VirtualPrintOfficeFile oVPrintConvertor = new VirtualPrintOfficeFile("Globodox");
              

                Helper.Log(LogHelper.LogType.Info, null, null, "Start Exporting file {0}...", psSourceFile);


                oVPrintConvertor.SaveAs(psSourceFile, String.Empty, psDestFile);
                Helper.Log(LogHelper.LogType.Info, null, null, "Export file completed. PDF File: {0}", psDestFile);

                if (File.Exists(psDestFile)) lbConversionSuccess = true;
            }
            catch(Exception ex)
            {
                Helper.Log(LogHelper.LogType.Info, null, null, "Export ERROR: {0} | {1}", ex.Message, ex.GetType().ToString());
            }
            return lbConversionSuccess;
        }

        private string RenameFileForVirtualPrint(string psFileName)
        {
            string lsRetFile = psFileName;
            string lsRenameFile = Path.GetDirectoryName(psFileName) + "\\[ITAZVP]" + Path.GetFileNameWithoutExtension(psFileName) + Path.GetExtension(psFileName);
            try
            {
                File.Move(psFileName, lsRenameFile);
                lsRetFile = lsRenameFile;
                Helper.Log(LogHelper.LogType.Info, null, null, "File Rename...SUCCESS");
            }
            catch (Exception ex)
            {
                Helper.Log(LogHelper.LogType.Info, null, null, "Rename Failed...{0} | {1}", ex.Message, ex.GetType().ToString());
            }

            return lsRetFile;
        }
         private int ConvertCADFilesToImage(string pSourceFile, string pTargetFile)
        {
            int iExitCode = 0;
            renrato_cad_converter_lib.RENRATOCadConverter oDWGConvertor = new renrato_cad_converter_lib.RENRATOCadConverter("Globodox");
            iExitCode = oDWGConvertor.ConvertSync(pSourceFile, pTargetFile);
            
            if (iExitCode <= 0)
            {
                if (iExitCode > -5)
                    Helper.Log(LogHelper.LogType.Error, null, new OutOfMemoryException(String.Format("Exit Code: {0}", iExitCode)), "Error while converting CAD files");
                else
                    Helper.Log(LogHelper.LogType.Error, null, new ApplicationException(String.Format("Exit Code: {0}", iExitCode)),"Error while converting CAD files");
            }
            return iExitCode;
        }

        private void loDmsSession_BatchProgress(object sender, BatchProgressEventArgs e)
        {
            e.Cancel = moSyncEvents.ExitThreadEvent.WaitOne(0, false);
        }

        private void OnRequestProcessed(FileCacheRequest pRequest)
        {
            try
            {
                if (pRequest.State == RequestState.Success)
                    Helper.DeleteFile(pRequest.FilePath);
                else if (pRequest.State == RequestState.Skip)
                    Helper.MoveFile(pRequest.FilePath, string.Format("{0}\\ExcludedFiles\\", Path.GetDirectoryName(pRequest.FilePath)));
                else if (pRequest.State == RequestState.Error)
                    Helper.MoveFile(pRequest.FilePath, string.Format("{0}\\ExcludedFiles\\Error\\", Path.GetDirectoryName(pRequest.FilePath)));

            }
            catch
            {
            }
        }
    }
}
