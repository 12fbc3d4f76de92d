using System.IO;
namespace nordeVel;

/// <summary>
/// Class of maintaning an attachement
/// </summary>
public class CAttachment {

	/// <summary>
	/// Enum of a file source
	/// </summary>
	public enum FileSourceEnum
	{fsNone = 0, fsDisk = 1, fsStream = 2, fsText = 4}

	string msMimeType = string.Empty;
	string msFileName = string.Empty;
	string msFilePath = string.Empty;

	FileSourceEnum meSource;

	Stream moStream;
	string msBody = string.Empty;
	string msCharset = string.Empty;

	/// <summary>
	/// Class constructior
	/// </summary>
	public CAttachment() 
	{msCharset = "us-ascii";
		msMimeType = "";
	} 
		
	/// <summary>
	/// Gets or sets MimeType
	/// </summary>
	public string MimeType { get { return msMimeType; } set { msMimeType = value; } }

	/// <summary>
	/// Gets or sets FileName
	/// </summary>
	public string FileName { get { return msFileName; } set { msFileName = value; } }

	/// <summary>
	/// Gets the File Source
	/// </summary>
	public FileSourceEnum Source { get { return meSource; } }

	/// <summary>
	/// Gets or sets the attachment body
	/// </summary>
	public string Body { get { return msBody; } set { msBody = value; meSource = FileSourceEnum.fsText; } }

	/// <summary>
	/// Gets or sets file path
	/// </summary>
	public string FilePath { get { return msFilePath; } set { msFilePath = value; meSource = FileSourceEnum.fsDisk; } }

	/// <summary>
	/// Gets or sets the attachment stream
	/// </summary>
	public Stream Stream { get { return moStream; } set { moStream = value; meSource = FileSourceEnum.fsStream; } }

}
