using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using RENRATO;
using RENRATO.Helpers;

using Renrato.Dms.Utilities;
using Renrato.Dms.Modules.Common;

namespace Renrato.Dms.DocumentRetrieval.Common
{
    public struct FileFilter
    {
        Regex moAllowRx;
        Regex moDisallowRx;

        String msAllow;
        String msDisallow;
        Boolean mbSkipAll;
        Boolean mbResetRx;

        public FileFilter(String psAllow, String psDisallow)
        {
            moAllowRx = null;
            moDisallowRx = null;

            msAllow = psAllow;
            msDisallow = psDisallow;
            mbSkipAll = false;
            mbResetRx = true;
            ResetFilter();
        }
        public String Allow
        {
            get { return msAllow; }
            set { msAllow = value; ResetFilter(); }
        }

        public String Disallow
        {
            get { return msDisallow; }
            set { msDisallow = value; ResetFilter(); }
        }

        void ResetFilter()
        {
            mbSkipAll = (!String.IsNullOrEmpty(msDisallow)) && String.Compare(msDisallow, "*") == 0;
            moAllowRx = null;
            moDisallowRx = null;
            mbResetRx = true;
        }

        Regex AllowRx
        {
            get
            {
                if (moAllowRx == null && mbResetRx)
                {
                    String lsRx = String.IsNullOrEmpty(msAllow) ? "*" : String.Join("|", msAllow.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
                    lsRx = String.Format("^{0}$", lsRx);
                    moAllowRx = new Regex(lsRx, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                }
                return moAllowRx;
            }
        }
        Regex DisallowRx
        {
            get
            {
                if (moDisallowRx == null && mbResetRx)
                {
                    mbResetRx = false;
                    if (!mbSkipAll && !String.IsNullOrEmpty(msDisallow))
                    {
                        String lsRx = String.Join("|", msDisallow.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries));
                        lsRx = String.Format("^{0}$", lsRx);
                        moDisallowRx = new Regex(lsRx, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    }
                }
                return moDisallowRx;
            }
        }

        public Boolean ProcessFile(String psFileName)
        {
            Boolean lbProcessFile = AllowRx.IsMatch(psFileName);
            if (lbProcessFile)
            {
                lbProcessFile &= (DisallowRx == null || !moDisallowRx.IsMatch(psFileName));
            }
            return lbProcessFile;
        }
        public Boolean SkipAll
        {
            get { return mbSkipAll; }
        }
    }

    public struct FolderProfile
    {
        public String Id;
        public Int32 DBId;
        public Boolean CheckForBackLog;
        public FileFilter Filter;

        public FolderProfile(String psId, Int32 plDBId)
        {
            Id = psId;
            DBId = plDBId;
            CheckForBackLog = true;
            Filter = new FileFilter(String.Empty, String.Empty);
        }
    }

    public struct MonitorFolderInfo
    {
        public String Path;
        public List<FolderProfile> Profiles;

        public MonitorFolderInfo(String psPath)
        {
            Path = psPath;
            Profiles = new List<FolderProfile>();
        }

        public Boolean MonitorFolder
        {
            get
            {
                Boolean lbMonitorFolder = false;
                foreach (FolderProfile loFolderProfile in Profiles)
                {
                    FileFilter loFileFilter = loFolderProfile.Filter;
                    lbMonitorFolder = !loFileFilter.SkipAll;
                    if (lbMonitorFolder)
                    {
                        break;
                    }
                }
                return lbMonitorFolder;
            }
        }
    }
}
