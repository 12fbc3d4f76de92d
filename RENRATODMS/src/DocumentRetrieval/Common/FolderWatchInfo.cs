/*
 * Carries one set of folder-watch settings as a mutable value type; copies share the same
 * MonitorFolderList dictionary, since only its reference is copied.
 */
using System;
using System.Collections.Generic;

namespace Renrato.Dms.DocumentRetrieval.Common
{
    #region FolderWatchInfo Structure
    public struct FolderWatchInfo
    {
        public string UserName;
        public string Password;
        public int DebugLevel;
        public DateTime LastModifiedOn;
        public Dictionary<string, MonitorFolderInfo> MonitorFolderList;
        public int ActiveThreads;
        public int AgeOfFileInHoursToBeDeleted;
        public int delayStartInSeconds;
    }
    #endregion
}
