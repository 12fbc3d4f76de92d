/*
 * Wraps the FluentFTP library behind calls that return 1 on success and 0 on failure
 * instead of throwing. Host, port and connect timeout go straight to the library client, while the
 * user name and password are read when Connect builds credentials. Each operation catches
 * exceptions and stores the message, which GetErrorText returns. SendFile connects on demand
 * before writing. The other remote operations rely on whatever connection the library client
 * already has.
 */
using System;
using System.IO;
using System.Net;
using FluentFTP;

namespace renvevex
{
	/// <summary>
	/// Connects to and accesses a FTP Server
	/// </summary>
	internal class FTPClient
	{
		/// <summary>
		/// The underlying FTP client
		/// </summary>
		private FluentFTP.FtpClient moFtpClient;

		/// <summary>
		/// Every public operation returns one of these result codes.
		/// </summary>
		private const int SUCCESSFUL = 1;
		private const int FAILED = 0;

		//************************************************
		// Private members
		//************************************************
		private string msErrMessage;
		private FtpTransferMode meTransFerMode;
		private FtpTransferStructure meTransferStructure;

		/// <summary>
		/// Gets or sets the last error code.
		/// </summary>
		/// <value>The last error code.</value>
		public int LastErrorCode { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether [firewall mode].
		/// </summary>
		/// <value><c>true</c> if [firewall mode]; otherwise, <c>false</c>.</value>
		public bool FireWallMode { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether [blocking mode].
		/// </summary>
		/// <value><c>true</c> if [blocking mode]; otherwise, <c>false</c>.</value>
		public bool BlockingMode { get; set; }

		/// <summary>
		/// Gets or sets the port.
		/// </summary>
		/// <value>The port.</value>
		public int Port
		{
			get
			{
				// Port, HostName and ConnectTimeOut keep no copy in this class; they read and
				// write the library client's own settings.
				return moFtpClient.Port;
			}
			set
			{
				moFtpClient.Port = value;
			}
		}
		/// <summary>
		/// Gets or sets the name of the host.
		/// </summary>
		/// <value>The name of the host.</value>
		public string HostName
		{
			get
			{
				return moFtpClient.Host;
			}
			set
			{
				moFtpClient.Host = value;
			}
		}
		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>The name of the user.</value>
		public string UserName { get; set; }
		/// <summary>
		/// Gets or sets the user password.
		/// </summary>
		/// <value>The user password.</value>
		public string UserPassword { get; set; }

		/// <summary>
		/// Gets or sets the connect time out.
		/// </summary>
		/// <value>The connect time out.</value>
		public int ConnectTimeOut
		{
			get
			{
				return moFtpClient.ConnectTimeout;
			}
			set
			{
				moFtpClient.ConnectTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets the current dir.
		/// </summary>
		/// <value>The current dir.</value>
		public string CurrentDir { get; set; }

		/// <summary>
		/// Gets the transfer mode.
		/// </summary>
		public FtpTransferMode TransferMode
		{
			get
			{
				return meTransFerMode;
			}
		}

		/// <summary>
		/// Gets the transfer structure.
		/// </summary>
		public FtpTransferStructure TransferStructure
		{
			get
			{
				return meTransferStructure;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FTPClient"/> class.
		/// </summary>
		public FTPClient()
		{
			// One library client is created here and reused for every connection this instance
			// makes.
			moFtpClient = new FluentFTP.FtpClient();
			msErrMessage = string.Empty;
			LastErrorCode = 0;
			// CurrentDir starts at the root and changes only when ChDir succeeds. It is never read
			// back from the server.
			CurrentDir = @"/";
		}

		#region public elements

		/// <summary>
		/// Enum defining the data connection transfer modes
		/// </summary>
		public enum FtpTransferMode
		{
			/// <summary>
			/// When using Stream mode, TCP takes over all data transfer properties
			/// </summary>
			tmStream = 0,
			/// <summary>
			/// When using Block mode, a full block must be transfered before
			/// acknowledgement.
			/// </summary>
			tmBlock = 1,
			/// <summary>
			/// Compressed transfer mode
			/// </summary>
			tmCompressed = 2
		}

		/// <summary>
		/// Enum defining file structure
		/// </summary>
		public enum FtpTransferStructure
		{
			/// <summary>
			/// For a File transfer, structure as a file
			/// </summary>
			tsFile = 0,
			/// <summary>
			/// Transfer records instead of undifferentiated data
			/// </summary>
			tsRecord = 1,
			/// <summary>
			/// Transfer data following a page oriented protocol
			/// </summary>
			tsPage = 2
		}

		#endregion

		/// <summary>
		/// Returns text based error encountered during the execution of a
		/// function
		/// </summary>
		/// <returns>Error text</returns>
		public string GetErrorText()
		{
			// This returns the message of the most recent failure. Successful calls do not clear
			// it, so check the return code first.
			return msErrMessage;
		}

		/// <summary>Connects to an FTP Server</summary>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int Connect()
		{
			int result = SUCCESSFUL;
			try
			{
				// Credentials are built at connect time, so UserName and UserPassword must be set
				// before Connect.
				moFtpClient.Credentials = new NetworkCredential(UserName, UserPassword);
				moFtpClient.Connect();
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
				result = FAILED;
			}
			return result;
		}

		/// <summary>Closes connection from FTP</summary>
		/// <returns>1 = Success</returns>
		public int Close()
		{
			try
			{
				// Errors while disconnecting are swallowed, so Close always reports success.
				moFtpClient.Disconnect();
			}
			catch
			{
			}
			return SUCCESSFUL;
		}

		/// <summary>
		/// Sets the structure method used to send/receive data
		/// </summary>
		/// <param name="peTransferStructure">File, Record or Page Structure</param>
		/// <returns>1 = Success, 0 = failed</returns>
		public int SetTransferStructure(FtpTransferStructure peTransferStructure)
		{
			meTransferStructure = peTransferStructure;
			return SUCCESSFUL;
		}

		/// <summary>
		/// Sets the Transfer methods used to send/receive data
		/// </summary>
		/// <param name="peTransferMode">Stream, Block or Compressed method</param>
		/// <returns>1 = Success, 0 = failed</returns>
		public int SetTransferMode(FtpTransferMode peTransferMode)
		{
			meTransFerMode = peTransferMode;
			return SUCCESSFUL;
		}

		/// <summary>
		/// Sends a file to the remote server
		/// </summary>
		/// <param name="psRemoteFile">Filename to store on the server</param>
		/// <param name="psLocalFile">Filename to transfer from the local source</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int SendFile(string psRemoteFile, string psLocalFile)
		{
			int result = SUCCESSFUL;

			if (!moFtpClient.IsConnected)
			{
				// Connect's result is not checked here. If it failed, OpenWrite throws, and the
				// catch below returns FAILED with that message, which replaces Connect's message.
				Connect();
			}

			var fi = new FileInfo(psLocalFile);
			int buffLength = 2048;
			var buff = new byte[buffLength];
			try
			{
				int contentLen;
				// Because the local file is opened inside the try, a missing local file is
				// reported as FAILED with its message.
				using (var fr = fi.OpenRead())
				{
					using (Stream ftpstream = moFtpClient.OpenWrite(psRemoteFile, FtpDataType.Binary))
					{
						try
						{
							// The data is copied in 2048-byte chunks until Read returns 0: a
							// 5000-byte file is written as 2048, 2048 and 904 bytes.
							contentLen = fr.Read(buff, 0, buffLength);
							while (contentLen > 0)
							{
								ftpstream.Write(buff, 0, contentLen);
								contentLen = fr.Read(buff, 0, buffLength);
							}
						}
						finally
						{
							// The finally closes the remote stream even when a write throws,
							// before the exception reaches the outer catch.
							ftpstream.Close();
						}
					}
					fr.Close();
				}
				result = SUCCESSFUL;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
				result = FAILED;
			}
			return result;
		}

		/// <summary>
		/// Receives a file from the remote server
		/// </summary>
		/// <param name="psRemoteFile">Filename to retrieve from the server</param>
		/// <param name="psLocalFile">Filename to store to the local source</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int ReceiveFile(string psRemoteFile, string psLocalFile)
		{
			int result = SUCCESSFUL;
			try
			{
				// FileMode.Create overwrites an existing local file. The file is created before
				// the remote file is opened, so a failed download can leave an empty or partial
				// local file behind.
				using (var fs = new FileStream(psLocalFile, FileMode.Create))
				{
					int buffLength = 2048;
					int contentLen;
					var buff = new byte[buffLength];
					// No connection is attempted here, unlike SendFile. The Binary data type
					// transfers the bytes unchanged.
					using (Stream ftpstream = moFtpClient.OpenRead(psRemoteFile, FtpDataType.Binary))
					{
						contentLen = ftpstream.Read(buff, 0, buffLength);
						while (contentLen > 0)
						{
							fs.Write(buff, 0, contentLen);
							contentLen = ftpstream.Read(buff, 0, buffLength);
						}

						ftpstream.Close();
						fs.Close();
					}
				}
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
				result = FAILED;
			}
			return result;
		}

		/// <summary>
		/// Change Directory on remote server
		/// </summary>
		/// <param name="psDirectoryPath">Directory to change to</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int ChDir(string psDirectoryPath)
		{
			// The result stays FAILED unless the library call returns without throwing. MkDir,
			// DeleteFile, RemoveDir and RenameFile follow the same pattern.
			int result = FAILED;
			try
			{
				moFtpClient.SetWorkingDirectory(psDirectoryPath);
				// CurrentDir is updated only after the server accepted the change.
				CurrentDir = psDirectoryPath;
				result = SUCCESSFUL;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Make a new directory on remote server
		/// </summary>
		/// <param name="psDirectoryPath">Directory to make</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int MkDir(string psDirectoryPath)
		{
			int result = FAILED;
			try
			{
				moFtpClient.CreateDirectory(psDirectoryPath);
				result = SUCCESSFUL;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Removes a file from the remote server
		/// </summary>
		/// <param name="psFileName">File to delete</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int DeleteFile(string psFileName)
		{
			int result = FAILED;
			try
			{
				moFtpClient.DeleteFile(psFileName);
				result = SUCCESSFUL;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Removes the directory and its content from the remote server
		/// </summary>
		/// <param name="psDirectoryPath">Directory to remove</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int RemoveDir(string psDirectoryPath)
		{
			int result = FAILED;
			try
			{
				// true asks the library to delete the directory's contents as well, and AllFiles
				// is the listing option used to find them.
				moFtpClient.DeleteDirectory(psDirectoryPath, FtpListOption.AllFiles);
				result = SUCCESSFUL;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Renames a file on the remote server
		/// </summary>
		/// <param name="psSourceFilename">Original name of file</param>
		/// <param name="psDestFileName">New name of file</param>
		/// <returns>1 = Success, 0 = failed</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public int RenameFile(string psSourceFilename, string psDestFileName)
		{
			int result = FAILED;
			try
			{
				moFtpClient.Rename(psSourceFilename, psDestFileName);
				result = SUCCESSFUL;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}
			return result;
		}

		/// <summary>
		/// Checks to see if directory exists
		/// </summary>
		/// <param name="psPath">directory to check for existence</param>
		/// <returns>1 if directory exists.
		/// If directory doesn't exist, or if error, 0 is returned</returns>
		public int DirectoryExists(string psPath)
		{
			int ret = 0;

			try
			{
				// 0 means either that the directory is missing or that an error occurred.
				// GetErrorText only tells them apart if its message is new, since it is never
				// cleared.
				ret = moFtpClient.DirectoryExists(psPath) ? 1 : 0;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}

			return ret;
		}

		/// <summary>
		/// Checks to see if file exists.
		/// </summary>
		/// <param name="psFile">file to check for existence</param>
		/// <returns>1 if file exists.
		/// If file doesn't exist, or if error, 0 is returned</returns>
		public int FileExists(string psFile)
		{
			int ret = 0;

			try
			{
				ret = moFtpClient.FileExists(psFile) ? 1 : 0;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}

			return ret;
		}

		/// <summary>
		/// Returns the number of entries for a specified directory.  If null or empty string passed,
		/// we'll use the current working directory.
		/// </summary>
		/// <param name="psDir">The directory to obtain a listing of</param>
		/// <returns>Returns the number of entries.
		/// Returns 0 on error or if directory structure passed is invalid file/directory</returns>
		public int GetItemsCount(string psDir)
		{
			int ret = 0;

			try
			{
				// A null or empty path is replaced by the server's working directory, not by
				// CurrentDir.
				if (String.IsNullOrEmpty(psDir))
				{
					psDir = moFtpClient.GetWorkingDirectory();
				}
				// The count includes every entry the listing returns, both files and directories.
				ret = moFtpClient.GetListing(psDir).Length;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}

			return ret;
		}

		/// <summary>
		/// Returns information about the specified file.
		/// </summary>
		/// <param name="psFile">The file to obtain as FTPfileInfo</param>
		/// <returns>FTPfileInfo of the file, or null on error</returns>
		/// <remarks>To obtain error information after a call fails, call <see cref="GetErrorText"/>.
		/// </remarks>
		public FTPfileInfo GetFileInfo(string psFile)
		{
			FTPfileInfo ret = null;

			try
			{
				FtpListItem fileInfo = moFtpClient.GetObjectInfo(psFile);
				ret = new FTPfileInfo();
				// The entry is always typed as File, whatever kind of object the server reports.
				ret.FileType = FTPfileInfo.DirectoryEntryTypes.File;
				ret.Size = fileInfo.Size;
				ret.Filename = fileInfo.Name;
				// FileDateTime takes the Modified time from the listing item.
				ret.FileDateTime = fileInfo.Modified;
			}
			catch (Exception ex)
			{
				msErrMessage = ex.Message;
			}

			// The result is null when the lookup threw.
			return ret;
		}
	}
}
