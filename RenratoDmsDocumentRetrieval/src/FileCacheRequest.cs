/*
 * Turns a cached file path into a request by parsing the file name into database, document,
 * version, page and optional renderer fields. The constructor also records when the request was
 * queued and starts it as OnHold; RequestGuard's retry logic reads and updates both.
 */
using System;
using System.Linq;
using System.IO;

namespace Renrato.Dms.DocumentRetrieval
{
    struct FileCacheRequest
    {
        public string FilePath;
        public Renrato.Dms.Modules.Common.RequestState State;
        public readonly DateTime AddedToQueueOn;
        public int DbID;
        public int DocumentID;
        public string DocVersion;
        public int PageNumber;

        public bool IsDocVersion;

        public string Renderer; 
        public FileCacheRequest(string psFilePath)
        {
            FilePath = psFilePath;
            State = Modules.Common.RequestState.OnHold;
            // Local time taken once here; the five-minute retry window in RequestGuard is measured
            // from it.
            AddedToQueueOn = DateTime.Now;

            bool bIsDraft = false;

            string lsfileName = Path.GetFileNameWithoutExtension(psFilePath);

            Renrato.Dms.Modules.Common.Helper.Log(LogHelper.LogType.Debug, null, null, "FileCacheRequest={0}", lsfileName);
            // Any double dash marks a draft, and Replace turns every "--" into "-" so the split
            // gives one field per dash: "12-dv--345-2-1" becomes "12-dv-345-2-1" with the draft
            // flag set.
            if (lsfileName.Contains("--"))
            {
                bIsDraft = true;
                lsfileName = lsfileName.Replace("--", "-");
                Renrato.Dms.Modules.Common.Helper.Log(LogHelper.LogType.Debug, null, null,"FileCacheRequest: IsDraft={0}", bIsDraft);
                Renrato.Dms.Modules.Common.Helper.Log(LogHelper.LogType.Debug, null, null, "FileCacheRequest-MODIFIED={0}", lsfileName);
            }
            string[] aData = lsfileName.Split('-');

            Renrato.Dms.Modules.Common.Helper.Log(LogHelper.LogType.Debug, null, null, "FileCacheRequest-SplitLength={0}", aData.Length);

            for (int i = 0; i < aData.Length; i++)
            {
                Renrato.Dms.Modules.Common.Helper.Log(LogHelper.LogType.Debug, null, null, "FileCacheRequest-Data[{0}]={1}", i, aData[i]);
            }
            //File Name Anatomy
            //DbID + "-" + m_DocumentID & suffix + "-" + Version + "-" + PageNumber
            DbID = Convert.ToInt32(aData[0]);
            // Fields are read by position, so "12-dv-345-2-1" gives DbID 12, IsDocVersion true
            // (the case-insensitive "dv" match), DocumentID 345, DocVersion "2" and PageNumber 1.
            // Fewer than five fields throw IndexOutOfRangeException, and non-numeric ids throw
            // FormatException.
            IsDocVersion = string.Compare(aData[1], "dv", true) == 0;
            DocumentID = Convert.ToInt32(aData[2]);
            // A draft's id is negated, so the draft example above gives -345.
            DocumentID = (bIsDraft ? DocumentID * -1 : DocumentID);
            DocVersion = aData[3];
            PageNumber = Convert.ToInt32(aData[4]);
            Renderer = "";
            if (aData.Length > 5) //if length is greater than 5 it means Rendering type was added in file name - Renderer
                Renderer = aData[5];
        }
    }
}
