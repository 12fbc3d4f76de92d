/*
 * Wraps a Windows folder as a file store. Mount reads the base folder from a storage location XML
 * document and marks the adaptor ready. Every later call joins that base with the relative path it
 * is given by plain string concatenation. Nothing is inserted between the two parts, so relative
 * paths carry their own leading backslash, as CreateManagedFolder does with "\ID". The work is
 * handed to basFileManagement helpers, File and Directory; methods return SUCCESSFUL once those
 * calls return, and FAILED comes only from the existence and emptiness checks. Unmount only clears
 * the ready flag and leaves the base path in place.
 */
using System;
using dmsHelper;
using System.IO;
using System.Xml;
using System.Threading;
using renvevex;


namespace renvevex
{    
    public class CWinFSAdaptor : IFileStoreAdaptor
    {
        private string msBaseFolderPath = string.Empty;

        private const int SUCCESSFUL = 1;
        private const int FAILED = 0;
        private const int UNKNOWN = -1;
        private const int READONLY_TRUE = 1;
        private const int READONLY_FALSE = 0;
        
        // Flags to track the status of this FileStoreAdaptor:
        //  - IsReady: when set, this adaptor class is initialised and all methods can run ok.
        //  - IsFolderReadOnly : If the corresponding storage location folder is readonly.
        private bool mbIsReady = false;
        /// <summary>
        /// Cached read-only state of the base folder: UNKNOWN, READONLY_TRUE or READONLY_FALSE.
        /// Before Mount it keeps its default 0, which equals READONLY_FALSE, so IsReadonly reports
        /// a writable folder without touching the disk.
        /// </summary>
        private int mlIsFolderReadOnly;

        bool IFileStoreAdaptor.IsReadonly
        {
            get
            {
                // The folder is checked once per mount. The first read after Mount finds UNKNOWN,
                // asks the file system and caches the answer. A later change to the folder's
                // ReadOnly attribute is not seen until the next Mount.
                if (this.mlIsFolderReadOnly == UNKNOWN)
                {
                    basFileManagement.CheckIfFileExists(msBaseFolderPath, FileAttribute.Directory, ErrorModeEnum.ThrowException);

                    DirectoryInfo oDirInfo = new DirectoryInfo(msBaseFolderPath);
                    if ((oDirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        mlIsFolderReadOnly = READONLY_TRUE;
                    }
                    else
                    {
                        mlIsFolderReadOnly = READONLY_FALSE;
                    }
                }

                return (this.mlIsFolderReadOnly == READONLY_TRUE);
            }
        }

        bool IFileStoreAdaptor.IsReady
        {
            get
            {
                return this.mbIsReady;
            }
        }

        void IFileStoreAdaptor.Mount(string psStorageXML)
        {
            XmlDocument oXmlDoc = new XmlDocument();            
            // LoadXml throws XmlException on malformed input before any field changes. If the
            // document has no /storagelocation/basedir node, the previous base path is kept (empty
            // on a first mount), yet the adaptor is still marked ready.
            oXmlDoc.LoadXml(psStorageXML);
            XmlNode oBaseDirNode = oXmlDoc.SelectSingleNode("/storagelocation/basedir");
            if (oBaseDirNode != null)
            {
                msBaseFolderPath = oBaseDirNode.InnerText;
            }
            // Resetting to UNKNOWN makes the next IsReadonly read examine the newly mounted folder
            // instead of returning an answer cached for an earlier one.
            this.mlIsFolderReadOnly = UNKNOWN; 
            this.mbIsReady = true;
        }

        int IFileStoreAdaptor.SetFileCreatedDate(string psPath, DateTime ptDate)
        {
            FileInfo fileInfo = new FileInfo(msBaseFolderPath + psPath);

            bool isLocked = basFileManagement.IsFileLocked(fileInfo);
            int tryCount = 0;

            // Polls the lock up to five more times, 250 ms apart, so the wait is at most about
            // 1.25 seconds. For example, a file locked on the first two checks gives tryCount 2
            // and logs "After 2 time file locked: False". The date is set whether or not the lock
            // cleared.
            while (isLocked && tryCount < 5)
            {
                Thread.Sleep(250);


                tryCount++;
                isLocked = basFileManagement.IsFileLocked(fileInfo);
            }

            modGeneral.Log(LogHelper.LogType.Info, null, null, string.Format("After {0} time file locked: {1}",
                                                                    tryCount, isLocked));


            basFileManagement.SetFileCreatedDate((msBaseFolderPath + psPath), ptDate, true);
            return SUCCESSFUL;
        }
       
        int IFileStoreAdaptor.SetFileModifiedDate(String psPath, DateTime ptDate)
        {
            FileInfo fileInfo = new FileInfo(msBaseFolderPath + psPath);

            bool isLocked = basFileManagement.IsFileLocked(fileInfo);
            int tryCount = 0;

            // Same bounded wait as SetFileCreatedDate: at most five extra checks 250 ms apart,
            // after which the date is written regardless of the last lock state.
            while (isLocked && tryCount < 5)
            {
                Thread.Sleep(250);

                tryCount++;
                isLocked = basFileManagement.IsFileLocked(fileInfo);
            }

            modGeneral.Log(LogHelper.LogType.Info, null, null, string.Format("After {0} time file locked: {1}",
                                                                    tryCount, isLocked));

            basFileManagement.SetFileModifiedDate((msBaseFolderPath + psPath), ptDate, true);
            return SUCCESSFUL;
        }

        void IFileStoreAdaptor.Unmount()
        {
            this.mbIsReady = false;
        }

        int IFileStoreAdaptor.CreateManagedFolder(string FileStoreGUID, string DBGUID)
        {
            string sDbLinkFileName = ".gxdblink";

            // The base folder is created first when it is missing. Directory.CreateDirectory on ID
            // then succeeds whether or not ID already exists.
            if (basFileManagement.CheckIfFileExists(msBaseFolderPath, FileAttribute.Directory, ErrorModeEnum.IgnoreAndContinue) == false)
                Directory.CreateDirectory(msBaseFolderPath);

            Directory.CreateDirectory(msBaseFolderPath + "\\ID");
            string lsIDPath = msBaseFolderPath + "\\ID\\";

            // Both marker files are empty: the store GUID with ".assoc" and the database GUID with
            // ".gxdblink", side by side in ID. File.Create truncates a marker that already exists
            // instead of failing.
            using (FileStream oFs1 = File.Create(lsIDPath + FileStoreGUID + ".assoc")) { oFs1.Close(); }
            using (FileStream oFs2 = File.Create(lsIDPath + DBGUID + sDbLinkFileName)) { oFs2.Close(); }
                       
            return SUCCESSFUL;
        }

        /// <summary>
        /// SUCCESSFUL means the folder has no files at its top level; FAILED means it has at least
        /// one. Directory.GetFiles throws DirectoryNotFoundException if the folder is absent.
        /// </summary>
        int IFileStoreAdaptor.IsFolderEmpty(string psFolderPath)
        {
            //Only looks at files, not folders...
            if (Directory.GetFiles(msBaseFolderPath + psFolderPath, "*.*", SearchOption.TopDirectoryOnly).Length > 0)
                return FAILED;
            else
                return SUCCESSFUL;
        }

        int IFileStoreAdaptor.CreateFolder(string psFolderPath)
        {
            Directory.CreateDirectory(msBaseFolderPath + psFolderPath);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.DeleteFile(string psFile)
        {
            // Files and folders go through the same helper; only the FileAttribute value tells it
            // which kind to remove.
            basFileManagement.DeleteFileW(msBaseFolderPath + psFile, FileAttribute.Normal);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.DeleteFolder(string psFolderPath)
        {
            basFileManagement.DeleteFileW(msBaseFolderPath + psFolderPath, FileAttribute.Directory);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.FileExists(string psFilePath)
        {            
            if (basFileManagement.CheckIfFileExists(msBaseFolderPath + psFilePath, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue) == false)
                return FAILED;

            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.FolderExists(string psFolderPath)
        {
            if (basFileManagement.CheckIfFileExists(msBaseFolderPath + psFolderPath, FileAttribute.Directory, ErrorModeEnum.IgnoreAndContinue) == false)
                return FAILED;
            
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.MoveFile(string poSrcFile, string psDestFile)
        {
            // Moves, and the renames below, stay inside the store, because both source and
            // destination get the base folder prepended.
            basFileManagement.MoveFileW(msBaseFolderPath + poSrcFile, msBaseFolderPath + psDestFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.MoveFolder(string psSrcFolder, string psDestFolder)
        {
            basFileManagement.MoveFileW(msBaseFolderPath + psSrcFolder, msBaseFolderPath + psDestFolder);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.GetFileStream(string psFile, ref Stream poStream)
        {
            poStream = this.FileToStream(msBaseFolderPath + psFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.GetFile(string psFile, string psDestFile)
        {
            // Copies out of the store: only the source is under the base folder, and psDestFile is
            // used as given. PutFile does the reverse and prepends the base folder to the
            // destination only.
            basFileManagement.FileCopyW(msBaseFolderPath + psFile, psDestFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.PutFileStream(Stream poStream, string psDestFile)
        {
            this.StreamToFile(poStream, msBaseFolderPath + psDestFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.PutFile(string psUnmanagedFile, string psDestFile)
        {
            basFileManagement.FileCopyW((psUnmanagedFile), (msBaseFolderPath + psDestFile));
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.PutFileEx(CImage poUnmanagedFile, string psDestFile)
        {
            //Scan and save on file store must honour the target path:
            //the BaseFolderpath is added, same as in PutFile
            poUnmanagedFile.ToDisk(msBaseFolderPath + psDestFile);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.RenameFile(string psOldName, string psNewName)
        {
            basFileManagement.MoveFileW(msBaseFolderPath + psOldName, msBaseFolderPath + psNewName);
            return SUCCESSFUL;
        }

        int IFileStoreAdaptor.RenameFolder(string psOldName, string psNewName)
        {
            basFileManagement.MoveFileW(msBaseFolderPath + psOldName, msBaseFolderPath + psNewName);
            return SUCCESSFUL;
        }

        private Stream FileToStream(string psSrcFile)
        {
            return File.OpenRead(psSrcFile);
        }

        private long StreamToFile(Stream poStream, string psDstFilePath)
        {
            // Length is read before the copy and returned as the byte count. Reading it, like
            // resetting Position below, needs a seekable stream.
            long lCounter = poStream.Length;

            using (FileStream oFileStream = File.Create(psDstFilePath))
            {                
                byte[] data = new byte[32768];
                
                int iBytes = 0;
                // Copying always starts at the stream's beginning, whatever its position was on
                // entry. Data moves in 32 KB chunks until Read returns 0, and File.Create
                // overwrites an existing destination file.
                poStream.Position = 0;

                while ((iBytes = poStream.Read(data, 0, data.Length)) > 0)
                {
                    oFileStream.Write(data, 0, iBytes);                    
                }                
            }
              
            return lCounter;
        }
    }
}
