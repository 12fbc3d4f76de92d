/*
 * What FtpClient.GetFileInfo reports of one file on the FTP server.
 */
using System;

namespace renvevex
{
	public class FTPfileInfo
	{
		public enum DirectoryEntryTypes
		{
			File = 0,
			Directory = 1
		}

		public DirectoryEntryTypes FileType;
		public long Size;
		public string Filename;
		public DateTime FileDateTime;
	}
}
