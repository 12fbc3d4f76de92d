/*
 * Serves a document store's file operations over FTP through one FTPClient connection, which Mount
 * opens from property bag XML and Unmount closes. Every remote path is built by appending the
 * caller's path to the root directory fixed at mount time, so Mount must run before any other
 * member. Stream and image uploads first go to a uniquely named file in the Windows temp folder,
 * which is sent and then deleted. Downloads to a stream take the same route in reverse. Transfers
 * retry through SendFile and ReceiveFile. Failures are reported through RaiseError with code
 * 12320, while most methods still return SUCCESSFUL.
 */
using System;
using System.IO;
using System.Linq;

using dmsHelper;

namespace renvevex
{
	public class CFTPAdaptor: IFileStoreAdaptor
	{
		/// <summary>
		/// Return code that FTPClient results are compared against; the interface methods return it
		/// too, with FAILED used only by the existence and emptiness checks.
		/// </summary>
		private const int SUCCESSFUL = 1;
		private const int FAILED = 0;
		private const int UNKNOWN = -1;
		private const int DEFAULT_FTP_TIMEOUT = 60;
		/// <summary>
		/// Number of repeats allowed after the first failed transfer, so SendFile and ReceiveFile
		/// make at most six attempts.
		/// </summary>
		private const int DEFAULT_RETRY_COUNT = 5;

		private string msFTPServer = string.Empty;
		/// <summary>
		/// Root as an absolute FTP path with a leading slash; Mount sets it and it is prefixed to
		/// every caller path.
		/// </summary>
		private string msRootDirectory = string.Empty;
		private FTPClient moFtpClient;
		/// <summary>
		/// True only after Mount has connected and applied its transfer settings without error;
		/// Unmount clears it.
		/// </summary>
		private bool mbIsReady = false;

		bool IFileStoreAdaptor.IsReadonly
		{
			get
			{
				return false;
			}
		}

		bool IFileStoreAdaptor.IsReady
		{
			get
			{
				return mbIsReady;
			}
		}

		void IFileStoreAdaptor.Mount(string psStorageXML)
		{
			CPropertyBag oBag = new CPropertyBag();
			
			((IXMLSerializer)oBag).Deserialize(psStorageXML);
			msFTPServer = oBag.GetValue("servername");
			// A bag value "docs/" becomes "/docs" and an empty one becomes "/"; a caller path
			// "/a.txt" then resolves to "/docs/a.txt".
			msRootDirectory = "/" + basFileManagement.StripPathSeperatorFromRight(oBag.GetValue("rootdirectory"), @"/");

			moFtpClient = new FTPClient();
			moFtpClient.BlockingMode = true;

			// Port, credentials and timeout are applied only when the bag has them; non-numeric
			// port or timeout text makes Convert.ToInt32 throw.
			if(oBag.GetValue("port").Length > 0)
			{
				moFtpClient.Port = Convert.ToInt32(oBag.GetValue("port"));
			}

			moFtpClient.HostName = msFTPServer;
			// With no user name the client keeps its own login settings and the password entry is
			// not read.
			if(oBag.GetValue("username").Length > 0)
			{
				moFtpClient.UserName = oBag.GetValue("username");
				moFtpClient.UserPassword = oBag.GetValue("password");
			}

			if(oBag.GetValue("timeout").Length > 0)
			{
				moFtpClient.ConnectTimeOut = Convert.ToInt32(oBag.GetValue("timeout"));
			}
			else
			{
				// A blank timeout falls back to 60.
				moFtpClient.ConnectTimeOut = DEFAULT_FTP_TIMEOUT;
			}

			// The connection is made before the passive and transfer settings below; on failure
			// the adaptor stays not ready.
			if(moFtpClient.Connect() != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:Mount", moFtpClient.GetErrorText());
				return;
			}

			//Check for passive mode
			bool isPassive = false;
			string strPassiveMode = oBag.GetValue("passivemode").Trim();

			//string conversion on null or empty will not throw an exception
			//it will be converted as a false bool
			strPassiveMode = string.IsNullOrEmpty(strPassiveMode) ? "0" : strPassiveMode;
			// "True" or "False" text is parsed directly, and anything else is read as an integer
			// where non-zero means passive. So "1" gives true, a blank becomes "0" and false, and
			// other text makes Int32.Parse throw.
			moFtpClient.FireWallMode = (Boolean.TryParse(strPassiveMode,out isPassive)) ?
			isPassive: Convert.ToBoolean(Int32.Parse(strPassiveMode));

			//Check if the Transfer Mode has been explicitly set otherwise keep it to the default value
			if(((int)moFtpClient.TransferMode) != 0)
			{
				// Stream mode is requested only when the client reports a non-zero transfer mode;
				// a zero mode is left untouched.
				if(moFtpClient.SetTransferMode(FTPClient.FtpTransferMode.tmStream) != SUCCESSFUL)
				{
					modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:Mount", moFtpClient.GetErrorText());
					return;
				}
			}

			//Check if the Transfer Structure has been explicitly set otherwise keep it to the default value
			if (((int)moFtpClient.TransferStructure) != 0)
			{
				// File structure is requested only when the client reports a non-zero transfer
				// structure.
				if (moFtpClient.SetTransferStructure(FTPClient.FtpTransferStructure.tsFile) != SUCCESSFUL)
				{
					modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:Mount", moFtpClient.GetErrorText());
					return;
				}
			}

			// Reached only when every step above succeeded; each earlier failure returns first and
			// leaves the flag false.
			mbIsReady = true;
		}
		/// <summary>
		/// Reports success without contacting the server, so callers cannot tell that the date was
		/// not applied; SetFileModifiedDate behaves the same.
		/// </summary>
		int IFileStoreAdaptor.SetFileCreatedDate(string psPath, DateTime ptDate)
		{
			//FTP protocol does not support setting the created date
			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.SetFileModifiedDate(string psPath, DateTime ptDate)
		{
			//FTP protocol does not support setting the modified date
			return SUCCESSFUL;
		}
		void IFileStoreAdaptor.Unmount()
		{
			// Cleared before closing, so the adaptor reads as not ready even when Close fails.
			mbIsReady = false;

			//Close the server connection
			if(moFtpClient.Close() != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:Unmount", moFtpClient.GetErrorText());
				return;
			}
		}

		/// <summary>
		/// Creates an "ID" folder under the root and uploads two empty marker files into it. They
		/// are named from the file store GUID with ".assoc" and from the database GUID with
		/// ".gxdblink". Each marker is created locally in the Windows temp folder, sent, then
		/// deleted. A MkDir failure is raised but does not stop the uploads.
		/// </summary>
		int IFileStoreAdaptor.CreateManagedFolder(string FileStoreGUID, string DBGUID)
		{
			if(moFtpClient.MkDir(msRootDirectory + "/" + "ID") != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:CreateManagedFolder", moFtpClient.GetErrorText());
			}

			string strFilename = FileStoreGUID + ".assoc";
			string strTargetFile = Path.Combine(basFileManagement.GetWindowsTempFolder(), strFilename);
			// An existing temp file with this name is sent as it is rather than recreated.
			if(!File.Exists(strTargetFile))
			{
				FileStream stream = File.Create(strTargetFile);
				stream.Close();
				stream.Dispose();
			}

			string strFTPTarget = msRootDirectory + "/" + "ID" + "/" + strFilename;
			this.SendFile(strFTPTarget, strTargetFile);

			if(File.Exists(strTargetFile))
			{
				// A failure to remove the local copy is ignored, since the upload has already been
				// attempted.
				try
				{
					File.Delete(strTargetFile);
				}
				catch
				{
				}
			}

			strFilename = DBGUID + ".gxdblink";
			strTargetFile = Path.Combine(basFileManagement.GetWindowsTempFolder(), strFilename);
			if (!File.Exists(strTargetFile))
			{
				FileStream stream = File.Create(strTargetFile);
				stream.Close();
				stream.Dispose();
			}

			strFTPTarget = msRootDirectory + "/" + "ID" + "/" + strFilename;
			this.SendFile(strFTPTarget, strTargetFile);

			if (File.Exists(strTargetFile))
			{
				try
				{
					File.Delete(strTargetFile);
				}
				catch
				{
				}
			}

			return SUCCESSFUL;
		}

		int IFileStoreAdaptor.IsFolderEmpty(string psFolderPath)
		{
			string strLocalDir = string.Empty;

			strLocalDir = msRootDirectory + psFolderPath;

			// Any item count other than zero gives FAILED, so SUCCESSFUL means the folder is
			// empty.
			return (moFtpClient.GetItemsCount(strLocalDir) != 0) ? FAILED : SUCCESSFUL;
		}
		int IFileStoreAdaptor.CreateFolder(string psFolderPath)
		{
			if(moFtpClient.MkDir(msRootDirectory + psFolderPath) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:CreateFolder", moFtpClient.GetErrorText());
			}
			
			// SUCCESSFUL is returned whether or not MkDir worked; a failure shows only through
			// RaiseError, and DeleteFile and DeleteFolder follow the same pattern.
			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.DeleteFile(string psFile)
		{
			if(moFtpClient.DeleteFile(msRootDirectory + psFile) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:DeleteFile", moFtpClient.GetErrorText());
			}

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.DeleteFolder(string psFolderPath)
		{
			if(moFtpClient.RemoveDir(msRootDirectory + psFolderPath) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:DeleteFolder", moFtpClient.GetErrorText());
			}

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.FileExists(string psFilePath)
		{
			string strLocalFile = string.Empty;

			strLocalFile = msRootDirectory + psFilePath;

			// IgnoreAndContinue keeps a missing file from raising an error, so a miss just maps to
			// FAILED.
			return CheckIfFTPFileExists(strLocalFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue) ? SUCCESSFUL : FAILED;
		}
		int IFileStoreAdaptor.FolderExists(string psFolderPath)
		{
			string strLocalFile = string.Empty;

			strLocalFile = msRootDirectory + psFolderPath;

			// A missing folder maps to FAILED without raising.
			return CheckIfFTPFolderExists(strLocalFile, ErrorModeEnum.IgnoreAndContinue) ? SUCCESSFUL : FAILED;
		}
		int IFileStoreAdaptor.MoveFile(string poSrcFile, string psDestFile)
		{
			// The move is carried out with the client's rename command.
			if(moFtpClient.RenameFile(msRootDirectory + poSrcFile, msRootDirectory + psDestFile) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:MoveFile", moFtpClient.GetErrorText());
			}

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.MoveFolder(string psSrcFolder, string psDestFolder)
		{
			if(moFtpClient.RenameFile(msRootDirectory + psSrcFolder, msRootDirectory + psDestFolder) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:MoveFolder", moFtpClient.GetErrorText());
			}

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.GetFileStream(string psFile, ref Stream poStream)
		{
			poStream = FileToStream(msRootDirectory + psFile);
			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.GetFile(string psFile, string psDestFile)
		{
			// Downloads with retries; the local destination is used as given and is not placed
			// under the root.
			ReceiveFile(msRootDirectory + psFile, psDestFile);
			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.PutFileStream(Stream poStream, string psDestFile)
		{
			// The stream is written to a temp file first because uploads go through SendFile,
			// which takes a local path.
			StreamToFile(poStream, msRootDirectory + psDestFile);

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.PutFileEx(CImage poUnmanagedFile, string psDestFile)
		{
			string strTargetFileWithNoExt = string.Empty;
			string strExt = basFileManagement.ExtractFileExtensionEx(psDestFile);
			string strTempFilename;
			int lCounter = 0;

			//Create a temp file form the unmanaged file.
			strTempFilename = basFileManagement.GetWindowsTempFolder() + Convert.ToInt32(Math.Abs((modDateTime.UTCNow() - new System.DateTime(modDateTime.UTCNow().Year, 1, 1)).TotalSeconds)).ToString("X") + "%0." + strExt;
			// Tries the bare name first, then "(1)", "(2)" and so on until no local file has that
			// name: "5A.pdf", then "5A(1).pdf".
			do
			{
				if(lCounter == 0)
				{
					strTargetFileWithNoExt = strTempFilename.Replace("%0", "");
				}
				else
				{
					strTargetFileWithNoExt = strTempFilename.Replace("%0", "(" + lCounter.ToString() + ")");
				}
				lCounter = lCounter + 1;
			}
			while (basFileManagement.CheckIfFileExists(strTargetFileWithNoExt, FileAttribute.Normal));
			// ToDisk returns the path it actually wrote, which replaces the chosen name for the
			// upload and the cleanup.
			strTargetFileWithNoExt = poUnmanagedFile.ToDisk(strTargetFileWithNoExt);

			//Transfer the temp file to the managed storage.
			string strLocalFile = msRootDirectory + psDestFile;
			this.SendFile(strLocalFile, strTargetFileWithNoExt);

			//Cleanup the tempp file
			basFileManagement.DeleteFileW(strTargetFileWithNoExt, FileAttribute.Normal);

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.PutFile(string psUnmanagedFile, string psDestFile)
		{
			// SendFile takes the remote path first and the local path second; the caller's local
			// file is left in place.
			this.SendFile(msRootDirectory + psDestFile, psUnmanagedFile);
			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.RenameFile(string psOldName, string psNewName)
		{
			if(moFtpClient.RenameFile(msRootDirectory + psOldName, msRootDirectory + psNewName) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:RenameFile", moFtpClient.GetErrorText());
			}

			return SUCCESSFUL;
		}
		int IFileStoreAdaptor.RenameFolder(string psOldName, string psNewName)
		{
			if(moFtpClient.RenameFile(msRootDirectory + psOldName, msRootDirectory + psNewName) != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:RenameFolder", moFtpClient.GetErrorText());
			}

			return SUCCESSFUL;
		}

		/// <summary>
		/// Downloads the remote file to a unique temp file, copies it into a MemoryStream in 1 KB
		/// chunks and deletes the temp file. The stream wraps a buffer sized from what the server
		/// reports, so its capacity is fixed at that size, and its position is left after the last
		/// byte written.
		/// </summary>
		private Stream FileToStream(string psRemoteFilePath)
		{
			Stream oStream = null;
			byte[] lbFileBytes = null;
			long lFileSize = 0;
			string strLocalFile = string.Empty;

			FTPfileInfo oFileInfo = moFtpClient.GetFileInfo(psRemoteFilePath);
			if(oFileInfo == null)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:FileToStream", moFtpClient.GetErrorText());
			}

			lFileSize = oFileInfo.Size;
			string strExt = basFileManagement.ExtractFileExtensionEx(psRemoteFilePath);
			string strTempFilename = basFileManagement.GetWindowsTempFolder() + Convert.ToInt32(Math.Abs((modDateTime.UTCNow() - new System.DateTime(modDateTime.UTCNow().Year, 1, 1)).TotalSeconds)).ToString("X") + "%0." + strExt;
			int lCounter = 0;
			// Same unique-name search as PutFileEx, except that the local existence checks ignore
			// errors.
			do
			{
				strLocalFile = (lCounter == 0) ? 
                strTempFilename.Replace("%0", "") : strTempFilename.Replace("%0", "(" + lCounter.ToString() + ")");
                lCounter = lCounter + 1;
			}
			while (basFileManagement.CheckIfFileExists(strLocalFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue));

			//Retrieve file from FTP and save it in a temp folder
			this.ReceiveFile(psRemoteFilePath, strLocalFile);

			if(lFileSize > 0)
			{
				lbFileBytes = new byte[lFileSize];
			}
			oStream = (Stream)(new MemoryStream(lbFileBytes));

			using (FileStream oFS = File.Open(strLocalFile,  
			                             FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
			    // Read from the temp file and write it to memory session.
			    byte[] lbFileArray = new byte[1024];
			    int liCount;

			    while ((liCount = oFS.Read(lbFileArray, 0, lbFileArray.Length)) > 0)
			    {
			        oStream.Write(lbFileArray, 0, liCount);
			    }
			}

			//Cleanup temp files
			basFileManagement.DeleteFileW(strLocalFile, FileAttribute.Normal);

			return oStream;
		}

		/// <summary>
		/// Rewinds the given stream to the start, so the stream must be seekable. It then copies
		/// the stream in 1 KB chunks to a new temp file, uploads that file and deletes it.
		/// </summary>
		private int StreamToFile(Stream poStream, string psRemoteFilePath)
		{
			string strTargetFileWithNoExt = string.Empty;;
			string strExt = basFileManagement.ExtractFileExtensionEx(psRemoteFilePath);
			string strTempFilename;
			int lCounter = 0;

			//Create a file in temp folder
			strTempFilename = basFileManagement.GetWindowsTempFolder() + Convert.ToInt32(Math.Abs((modDateTime.UTCNow() - new System.DateTime(modDateTime.UTCNow().Year, 1, 1)).TotalSeconds)).ToString("X") + "%0." + strExt;
			do
			{
				if(lCounter == 0)
				{
					strTargetFileWithNoExt = strTempFilename.Replace("%0", "");
				}
				else
				{
					strTargetFileWithNoExt = strTempFilename.Replace("%0", "(" + lCounter.ToString() + ")");
				}
				lCounter = lCounter + 1;
			}
			while (basFileManagement.CheckIfFileExists(strTargetFileWithNoExt, FileAttribute.Normal));

			//Write contents of the stream to the temp folder
			using (FileStream oFS = File.Open(strTargetFileWithNoExt, 
			                                 FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read))
			{
			    // Rewinding means the whole stream is sent, wherever the caller left its position.
			    poStream.Position = 0;
			    byte[] lbFileArray = new byte[1024];
			    int liCount;

			    while ((liCount = poStream.Read(lbFileArray, 0, lbFileArray.Length)) > 0)
			    {
			        oFS.Write(lbFileArray, 0, liCount);
			    }
				oFS.Close();
			}

			// Transfer the temp file to the managed storage.
			SendFile(psRemoteFilePath, strTargetFileWithNoExt);

			//Cleanup the tempp file
			basFileManagement.DeleteFileW(strTargetFileWithNoExt, FileAttribute.Normal);

			return SUCCESSFUL;
		}
		/// <summary>
		/// Changes the client's working directory, raising an error and returning false when the
		/// server refuses.
		/// </summary>
		private bool ChDir(string psDirectoryPath)
		{
			bool bSuccess = true;
			if(moFtpClient.ChDir(psDirectoryPath) != SUCCESSFUL)
			{
				bSuccess = false;
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:ChDir", moFtpClient.GetErrorText());
			}
			return bSuccess;
		}

		/// <summary>
		/// Asks the server whether the path exists as a file; a non-empty path made only of
		/// whitespace counts as missing without a server call. In Raise mode a miss raises 8201 for
		/// a directory attribute and 8200 otherwise. In IgnoreAndContinue mode it only returns
		/// false.
		/// </summary>
		private bool CheckIfFTPFileExists(string psPath, FileAttribute peFileAttrib, ErrorModeEnum peErrorMode)
		{
			bool bEntry = true;

			if((!string.IsNullOrEmpty(psPath)) && (psPath.Trim().Length == 0))
			{
				bEntry = false;
			}
			else
			{
				// Any positive result from the client counts as existing.
				bEntry = moFtpClient.FileExists(psPath) > 0;
			}

			if(!bEntry)
			{
				if(peErrorMode == ErrorModeEnum.Raise)
				{
					if(peFileAttrib == FileAttribute.Directory)
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CheckIfFTPFileExists", psPath);
					}
					else
					{
						modErrorHandling.RaiseError(modErrorNumbers.ERR_FILE_DOES_NOT_EXIST, "CheckIfFTPFileExists", psPath);
					}
				}
			}

			return bEntry;
		}

		/// <summary>
		/// Directory counterpart of the check above, raising 8201 on a miss only in Raise mode.
		/// </summary>
		private bool CheckIfFTPFolderExists(string psPath, ErrorModeEnum peErrorMode)
		{
			bool bEntry = true;

			if((!string.IsNullOrEmpty(psPath)) && (psPath.Trim().Length == 0))
			{
				bEntry = false;
			}
			else
			{
				bEntry = moFtpClient.DirectoryExists(psPath) > 0;
			}

			if(!bEntry)
			{
				if(peErrorMode == ErrorModeEnum.Raise)
				{
					modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CheckIfFTPFileExists", psPath);
				}
			}

			return bEntry;
		}

		/// <summary>
		/// Shorthand that never raises on a missing file.
		/// </summary>
		private bool CheckIfFTPFileExists(string psPath, FileAttribute peFileAttrib)
		{
			return CheckIfFTPFileExists(psPath, peFileAttrib, ErrorModeEnum.IgnoreAndContinue);
		}

		/// <summary>
		/// Repeats the download while it fails. The count is bumped before each try, so tries 1 to
		/// 6 run and the loop stops once the count reaches 6. It always returns true; a final
		/// failure is reported only through RaiseError.
		/// </summary>
		public bool ReceiveFile(string psRemoteFile, string psLocalFile)
		{
			int lResult = 0;
			int lRetryCount = 0;
			
			do
			{
				lRetryCount += 1;
				lResult = moFtpClient.ReceiveFile(psRemoteFile, psLocalFile);
			}
			while ((lResult != SUCCESSFUL) && (lRetryCount <= DEFAULT_RETRY_COUNT));

			if (lResult != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:ReceiveFile", moFtpClient.GetErrorText());
			}

			return true;
		}

		/// <summary>
		/// Upload counterpart of ReceiveFile with the same six-attempt limit; the remote path comes
		/// first.
		/// </summary>
		public bool SendFile(string psRemoteFile, string psLocalFile)
		{
			int lResult = 0;
			int lRetryCount = 0;
			
			do
			{
				lRetryCount += 1;
				lResult = moFtpClient.SendFile(psRemoteFile, psLocalFile);
			}
			while ((lResult != SUCCESSFUL) && (lRetryCount <= DEFAULT_RETRY_COUNT));

			if (lResult != SUCCESSFUL)
			{
				modErrorHandling.RaiseError(modErrorNumbers.FTP_ERROR, "CFTPAdaptor:SendFile", moFtpClient.GetErrorText());
			}

			return true;
		}
	}
}
