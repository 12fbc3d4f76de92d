/*
 * Start of the document retrieval service: reads its settings (the program's .config, or the config
 * file named as the first argument), fills FolderWatchInfo, starts the RequestGuard thread and the
 * Consumer threads, and hands every file that is in or arrives in the request folder to the guard.
 * Runs until standard input ends or reads "quit".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;
using RENRATO.Helpers;
using Renrato.Dms.DocumentRetrieval.Common;

namespace Renrato.Dms.DocumentRetrieval
{
    using Helper = Renrato.Dms.Modules.Common.Helper;

    internal static class Program
    {
        private static RequestGuard moGuard;

        private static int Main(string[] args)
        {
            KeyValueConfigurationCollection loSettings = args.Length > 0
                ? ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = Path.GetFullPath(args[0]) }, ConfigurationUserLevel.None).AppSettings.Settings
                : ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
            Func<string, string, string> Setting = (psKey, psDefault) => loSettings[psKey] != null ? loSettings[psKey].Value : psDefault;

            Helper.DefaultRootFolder = Path.GetFullPath(Setting("RootFolder", "config"));
            FileCacheHelper.DefaultConfigFolder = Helper.DefaultRootFolder;
            FileCacheHelper.FileCacheFolder = Directory.CreateDirectory(Setting("CacheFolder", "bin/drs/cache")).FullName;
            FileCacheHelper.FileResponseFolder = Directory.CreateDirectory(Setting("ResponseFolder", "bin/drs/response")).FullName;
            FileCacheHelper.ConversionTimeout = Convert.ToInt32(Setting("ConversionTimeout", "60000"));

            FolderWatchInfo loInfo = new FolderWatchInfo();
            loInfo.DebugLevel = Convert.ToInt32(Setting("DebugLevel", "1"));
            loInfo.ActiveThreads = Convert.ToInt32(Setting("ActiveThreads", "1"));
            loInfo.delayStartInSeconds = Convert.ToInt32(Setting("DelayStartInSeconds", "0"));
            loInfo.LastModifiedOn = DateTime.Now;
            loInfo.MonitorFolderList = new Dictionary<string, MonitorFolderInfo>();
            string lsRequestFolder = Directory.CreateDirectory(Setting("RequestFolder", "bin/drs/requests")).FullName;
            MonitorFolderInfo loFolder = new MonitorFolderInfo(lsRequestFolder);
            FolderProfile loProfile = new FolderProfile("requests", 0);
            loProfile.Filter = new FileFilter(Setting("Allow", ".*"), Setting("Disallow", ""));
            loFolder.Profiles.Add(loProfile);
            loInfo.MonitorFolderList.Add(lsRequestFolder.ToLower(), loFolder);

            Thread.Sleep(loInfo.delayStartInSeconds * 1000);

            Queue<FileCacheRequest> loRequestQueue = new Queue<FileCacheRequest>();
            Queue<FileCacheRequest> loProcessQueue = new Queue<FileCacheRequest>();
            SyncEvents loSyncEvents = new SyncEvents();
            moGuard = new RequestGuard(loRequestQueue, loProcessQueue, loSyncEvents);
            List<Thread> loThreads = new List<Thread>();
            loThreads.Add(new Thread(moGuard.ReviewRequest));
            loThreads[0].Start();
            for (int i = 0; i < loInfo.ActiveThreads; i++)
            {
                loThreads.Add(new Thread(new Consumer(loProcessQueue, loSyncEvents).ProcessRequest));
                loThreads[loThreads.Count - 1].Start(loInfo);
            }

            List<FileSystemWatcher> loWatchers = new List<FileSystemWatcher>();
            foreach (MonitorFolderInfo loMonitor in loInfo.MonitorFolderList.Values)
            {
                if (!loMonitor.MonitorFolder) continue;
                FileSystemWatcher loWatcher = new FileSystemWatcher(loMonitor.Path);
                loWatcher.Created += (sender, e) => { if (!Directory.Exists(e.FullPath)) AddRequest(e.FullPath); };
                loWatcher.Renamed += (sender, e) => { if (!Directory.Exists(e.FullPath)) AddRequest(e.FullPath); };
                loWatcher.EnableRaisingEvents = true;
                loWatchers.Add(loWatcher);
                foreach (FolderProfile loFolderProfile in loMonitor.Profiles)
                {
                    if (!loFolderProfile.CheckForBackLog) continue;
                    foreach (string lsFile in Directory.GetFiles(loMonitor.Path))
                        AddRequest(lsFile);
                    break;
                }
                Console.WriteLine("watching {0}", loMonitor.Path);
            }
            Helper.Log(LogHelper.LogType.Info, null, null, "Document Retrieval Service started.");

            string lsLine;
            while ((lsLine = Console.ReadLine()) != null && lsLine.Trim() != "quit") { }

            foreach (FileSystemWatcher loWatcher in loWatchers)
                loWatcher.Dispose();
            loSyncEvents.ExitThreadEvent.Set();
            foreach (Thread loThread in loThreads)
                loThread.Join();
            Helper.Log(LogHelper.LogType.Info, null, null, "Document Retrieval Service stopped.");
            return 0;
        }

        /// <summary>A file whose name is no request (DbID-d|dv-DocumentID-Version-Page[-Renderer]) goes to ExcludedFiles\Error.</summary>
        private static void AddRequest(string psFilePath)
        {
            try
            {
                moGuard.AddRequest(psFilePath);
            }
            catch (Exception ex)
            {
                Helper.Log(LogHelper.LogType.Error, null, ex, "Invalid request '{0}'", psFilePath);
                try
                {
                    Helper.MoveFile(psFilePath, string.Format("{0}\\ExcludedFiles\\Error\\", Path.GetDirectoryName(psFilePath)));
                }
                catch (Exception exMove)
                {
                    Helper.Log(LogHelper.LogType.Error, null, exMove, exMove.Message);
                }
            }
        }
    }
}
