/*
 * The service's helpers: its log, file moves, the folders it works in (set by the service start from
 * its settings), and the decoder of hidden strings, which is not written here.
 */
using System;
using System.IO;

namespace Renrato.Dms.Modules.Common
{
    public static class Helper
    {
        private static readonly LogHelper.LogWrapper moLog = new LogHelper.LogWrapper("DRS", "RenratoDmsDocumentRetrieval", null);

        /// <summary>The DMS settings folder (multi-user.gdx, licence key).</summary>
        public static string DefaultRootFolder;

        public static void Log(LogHelper.LogType peLogType, System.Collections.Generic.IDictionary<object, object> poExtendedColumns, Exception poException, string psMessage, params object[] paArgs)
        {
            moLog.Log(peLogType, poExtendedColumns, poException, psMessage, paArgs);
        }

        public static void DeleteFile(string psFilePath)
        {
            if (File.Exists(psFilePath)) File.Delete(psFilePath);
        }

        /// <summary>Moves the file into the folder (created when missing), replacing a file of that name there.</summary>
        public static void MoveFile(string psFilePath, string psTargetFolder)
        {
            Directory.CreateDirectory(psTargetFolder);
            string lsTarget = Path.Combine(psTargetFolder, Path.GetFileName(psFilePath));
            DeleteFile(lsTarget);
            File.Move(psFilePath, lsTarget);
        }
    }
}

namespace RENRATO.Helpers
{
    public static class FileCacheHelper
    {
        /// <summary>Where fetched and converted documents are kept.</summary>
        public static string FileCacheFolder;
        /// <summary>Where the page images are written for the requester.</summary>
        public static string FileResponseFolder;
        /// <summary>Milliseconds an office-to-PDF conversion may take.</summary>
        public static int ConversionTimeout;
        /// <summary>The settings folder holding the licence key.</summary>
        public static string DefaultConfigFolder;
    }
}

namespace Renrato.Helper
{
    public static class RijndaelSimple
    {
        /// <summary>No decoder is written for the strings the code hides (owner's rule): every call fails.</summary>
        public static string Decrypt(string psCipherText)
        {
            throw new NotSupportedException("RijndaelSimple.Decrypt: no decoder here");
        }
    }
}
