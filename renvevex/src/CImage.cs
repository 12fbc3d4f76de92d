/*
 * Holds one document's content and returns it either unchanged or transformed by
 * modEncryptDecryptDocument.PrepareCrypt. The From methods record the source kind in
 * mSrcFileBlob.FileSource, along with sizes, MIME type, extension and timestamps. Byte, Base64 and
 * text input is copied into a MemoryStream at once. Disk and stream input is kept as a path or a
 * reference and is only read when an output method runs. Each To method compares the OIDs of the
 * decryption and encryption certificates: when they are equal the content passes through
 * unchanged, otherwise it is decrypted, encrypted, or both in sequence. CImpersonateUser is a
 * separate credential wrapper.
 */
using Renrato.Dms.CalloutBase;
using System;
using System.IO;
using System.Data;
using dmsHelper;

namespace renvevex
{
	
	/// <summary>
	/// Owns the streams kept in mSrcFileBlob, so Dispose also closes a caller's stream given to
	/// FromStream. It also closes any file handle that FileToBlob opened while building output.
	/// </summary>
	public class CImage : IDisposable
	{
		const string DEFAULT_MIME_TYPE = "application/octet-stream";

		private CEncryption moEncryptionCertificate = null;
		private CEncryption moDecryptionCertificate = null;
		/// <summary>
		/// Set from the file length, the array length, the stream length or the UTF-16 byte count,
		/// depending on the source. FileToStream uses it as the number of bytes to read from disk.
		/// </summary>
		private int mlImageSize;
		/// <summary>
		/// Character count of the string given to FromTextEx. ToText uses it to return an empty
		/// string for text sources without reading the blob.
		/// </summary>
		private int mlSrcTextSize;
		private bool mbAutoDelete;
		private bool mbPreserveTimeStamp;

		/// <summary>
		/// A mutable struct held in a field, so it is always changed through this.mSrcFileBlob
		/// directly. Editing a local copy would leave the stored state untouched. Because it is a
		/// field, ToStream can pass mSrcFileBlob.FileStream by ref.
		/// </summary>
		private struct SrcFileBlob
		{
			public FileSourceEnum FileSource;
			public string FilePath;
			/// <summary>
			/// Either the caller's stream from FromStreamEx or a MemoryStream cached by
			/// FileToStream or BlobToStream. ToStream returns this object itself on its
			/// pass-through path.
			/// </summary>
			public Stream FileStream;
			/// <summary>
			/// The content the crypto path reads from. It is a MemoryStream for array, Base64 and
			/// text input, and a read-only FileStream that FileToBlob opens for disk input.
			/// </summary>
			public Stream FileBlob;
			/// <summary>
			/// Starts FilePath as an empty string rather than null, so SourceFilePath returns empty
			/// until a From method records a path.
			/// </summary>
			public static SrcFileBlob CreateInstance()
			{
				SrcFileBlob oInstance = new SrcFileBlob();
				oInstance.FilePath = string.Empty;
				return oInstance;
			}
		}

		private SrcFileBlob mSrcFileBlob = SrcFileBlob.CreateInstance();
		private string msMimeType = string.Empty;
		private string msSrcFileType = string.Empty;
		/// <summary>
		/// Replaced with the current time by the constructor, and later by FromDisk or the Ex
		/// methods.
		/// </summary>
		private DateTime mdtCreatedDate = DateTime.FromOADate(0.0);
		private DateTime mdtModifiedDate = DateTime.FromOADate(0.0);
		private DateTime mdtAccessedDate = DateTime.FromOADate(0.0);

		/// <summary>
		/// The source starts as fsUnknown with no blob or stream. A From method must run before any
		/// To method: ToArray, ToBase64 and ToText read FileBlob, which is still null at this
		/// point.
		/// </summary>
		public CImage()
		{
			this.mSrcFileBlob.FileSource = FileSourceEnum.fsUnknown;
			this.mbPreserveTimeStamp = true;
			this.mdtCreatedDate = DateTime.Now;
			this.mdtModifiedDate = DateTime.Now;
			this.mdtAccessedDate = DateTime.Now;
		}

		public DateTime CreatedDate
		{
			get
			{
				return this.mdtCreatedDate;
			}
		}
		public DateTime ModifiedDate
		{
			get
			{
				return mdtModifiedDate;
			}
		}
		public DateTime AccessedDate
		{
			get
			{
				return mdtAccessedDate;
			}
		}
		public bool PreserveTimeStamp
		{
			get
			{
				return this.mbPreserveTimeStamp;
			}

			set
			{
				this.mbPreserveTimeStamp = value;
			}
		}

		public bool AutoDelete
		{
			get
			{
				return mbAutoDelete;
			}
			set
			{
				mbAutoDelete = value;
			}
		}

		public int ImageSize
		{
			get
			{
				return mlImageSize;
			}
		}

		public string SourceFileType
		{
			get
			{
				return msSrcFileType;
			}
		}

		public string SourceFilePath
		{
			get
			{
				return this.mSrcFileBlob.FilePath;
			}
		}

		public FileSourceEnum FileSource
		{
			get
			{
				return this.mSrcFileBlob.FileSource;
			}
		}

		public CEncryption EncryptionCertificate
		{
			get
			{
				return moEncryptionCertificate;
			}
		}

		public CEncryption DecryptionCertificate
		{
			get
			{
				return moDecryptionCertificate;
			}
		}

		/// <summary>
		/// Falls back to the constant when the stored type is null or empty. The From methods trim
		/// their argument, so passing "  " stores "" and this returns "application/octet-stream".
		/// </summary>
		public string MimeType
		{
			get
			{
				string sMimeType = string.Empty;
				if (string.IsNullOrEmpty(this.msMimeType))
				{
                    sMimeType = DEFAULT_MIME_TYPE;
				}
				else
				{
					sMimeType = this.msMimeType;
				}
				return sMimeType;
			}
		}

		/// <summary>
		/// Accepts only an entity whose EntityTypeCode is 5. A CEntityProxy is resolved against
		/// poDB through GetEntity; any other object must already be a CEncryption. The final cast
		/// throws InvalidCastException if GetEntity returns some other type. A null result leaves
		/// no encryption certificate, which makes the OID count as 0 in the To methods.
		/// </summary>
		public void SetEncryptionCertificate(IDB poDB, IEntity poEncryptionCertificate)
		{
			IPersistData oPersistData = null;

			if (poEncryptionCertificate.EntityTypeCode != 5)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if ((poEncryptionCertificate as CEntityProxy) != null)
			{
				oPersistData = (IPersistData)((CEntityProxy)poEncryptionCertificate).GetEntity(poDB);
			}
			else
			{
				if ((poEncryptionCertificate as CEncryption) != null)
				{
					oPersistData = (IPersistData)poEncryptionCertificate;
				}
				else
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
			}
			this.moEncryptionCertificate = (CEncryption)oPersistData;
		}

		/// <summary>
		/// Mirrors SetEncryptionCertificate but takes a CDB and fills the decryption slot. Setting
		/// both certificates to the same object gives equal OIDs, so the To methods pass the
		/// content through untouched.
		/// </summary>
		public void SetDecryptionCertificate(CDB poDB, IEntity poDecryptionCertificate)
		{
			IPersistData oPersistData = null;

			if (poDecryptionCertificate.EntityTypeCode != 5)
			{
                throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
			}
			if ((poDecryptionCertificate as CEntityProxy) != null)
			{
				oPersistData = (IPersistData)((CEntityProxy)poDecryptionCertificate).GetEntity(poDB);
			}
			else
			{
				if ((poDecryptionCertificate as CEncryption) != null)
				{
					oPersistData = (IPersistData)poDecryptionCertificate;
				}
				else
				{
					throw new Exception(modErrorHandling.GetString(modErrorNumbers.STDERR_TYPE_MISSMATCH));
				}
			}
			this.moDecryptionCertificate = (CEncryption)oPersistData;
		}

		/// <summary>
		/// The path and extension are only recorded when CheckIfFileExists returns true. The
		/// content is not read here; FileToBlob or FileToStream read it later, so the output
		/// reflects the file as it is at that moment.
		/// </summary>
		public void FromDisk(string psFilePath, string psMimeType)
		{
			if (basFileManagement.CheckIfFileExists(psFilePath, FileAttribute.Normal, ErrorModeEnum.ThrowException))
			{
				this.mSrcFileBlob.FilePath = psFilePath;
				this.msSrcFileType = basFileManagement.ExtractFileExtensionEx(this.mSrcFileBlob.FilePath);
			}
			this.mlImageSize = (int)basFileManagement.FileLenW(this.mSrcFileBlob.FilePath);
			this.msMimeType = psMimeType.Trim();
			if (this.mSrcFileBlob.FileBlob != null)
			{
				this.mSrcFileBlob.FileBlob.Close();
				this.mSrcFileBlob.FileBlob = null;
			}
			this.mSrcFileBlob.FileStream = null;
			this.mSrcFileBlob.FileSource = FileSourceEnum.fsDisk;

			// Timestamps are copied from the file only when it exists. Otherwise the values set by
			// the constructor or an earlier From call remain.
			if (System.IO.File.Exists(psFilePath))
			{
				var fileInfo = new FileInfo(psFilePath);
				this.mdtCreatedDate = fileInfo.CreationTime;
				this.mdtModifiedDate = fileInfo.LastWriteTime;
				this.mdtAccessedDate = fileInfo.LastAccessTime;
			}
		}

		public void FromArray(byte[] pData, string psFileName = "", string psMimeType = "")
		{
			FromArrayEx(pData, psFileName, psMimeType, DateTime.Now, DateTime.Now, DateTime.Now);
		}

        /// <summary>
        /// Copies the bytes into a new MemoryStream whose position ends at the end of the data, so
        /// every reader rewinds it first. pData and psMimeType must not be null, because Length and
        /// Trim are called on them.
        /// </summary>
        public void FromArrayEx(byte[] pData, string psFileName, string psMimeType, DateTime pdtCreatedDate, DateTime pdtModifiedDate, DateTime pdtAccessedDate)
		{
			mSrcFileBlob.FileStream = null;
			mSrcFileBlob.FileBlob = new MemoryStream();
			mSrcFileBlob.FileBlob.Write(pData, 0, pData.Length);
			msMimeType = psMimeType.Trim();
			msSrcFileType = basFileManagement.ExtractFileExtensionEx(psFileName);
			mdtCreatedDate = pdtCreatedDate;
			mdtModifiedDate = pdtModifiedDate;
			mdtAccessedDate = pdtAccessedDate;
			mlImageSize = pData.Length;
			mSrcFileBlob.FileSource = FileSourceEnum.fsArray;
			// FilePath is recorded only when ExtractFileExtension returns something other than the
			// name itself. Otherwise it keeps any value left by an earlier From call.
			if (basFileManagement.ExtractFileExtension(psFileName) != psFileName)
			{
				mSrcFileBlob.FilePath = psFileName;
			}
		}

        public void FromStream(Stream poStream, string psFileName, string psMimeType)
		{
            FromStreamEx(poStream, psFileName, psMimeType, DateTime.Now, DateTime.Now, DateTime.Now);
		}

        /// <summary>
        /// Keeps a reference to the caller's stream and does not copy it. Its Length must be
        /// available here, and the caller must not close it before an output method has read it.
        /// Disposing this object closes it.
        /// </summary>
        public void FromStreamEx(Stream poStream, string psFileName, string psMimeType, DateTime pdtCreatedDate, DateTime pdtModifiedDate, DateTime pdtAccessedDate)
		{
			mlImageSize = (int)poStream.Length;
			if (mSrcFileBlob.FileBlob != null)
			{
				mSrcFileBlob.FileBlob.Close();
				mSrcFileBlob.FileBlob = null;
			}
			mSrcFileBlob.FileStream = poStream;
			msMimeType = psMimeType.Trim();
			msSrcFileType = basFileManagement.ExtractFileExtensionEx(psFileName);
			mdtCreatedDate = pdtCreatedDate;
			mdtModifiedDate = pdtModifiedDate;
			mdtAccessedDate = pdtAccessedDate;
			mSrcFileBlob.FileSource = FileSourceEnum.fsStream;
			if (basFileManagement.ExtractFileExtension(psFileName) != psFileName)
			{
				mSrcFileBlob.FilePath = psFileName;
			}
		}

		public void FromBase64(string psData, string psFileName = "", string psMimeType = "")
		{
			FromBase64Ex(psData, psFileName, psMimeType, DateTime.Now, DateTime.Now, DateTime.Now);
		}

		/// <summary>
		/// Convert.FromBase64String throws FormatException on malformed input, before any other
		/// field of this object is changed.
		/// </summary>
		public void FromBase64Ex(string psData, string psFileName, string psMimeType, DateTime pdtCreatedDate, DateTime pdtModifiedDate, DateTime pdtAccessedDate)
		{
			mSrcFileBlob.FileBlob = new MemoryStream();
			byte[] pData = Convert.FromBase64String(psData);
			mSrcFileBlob.FileStream = null;

			mSrcFileBlob.FileBlob.Write(pData, 0, pData.Length);
			mlImageSize = psData.Length;
			msMimeType = psMimeType.Trim();
			msSrcFileType = basFileManagement.ExtractFileExtensionEx(psFileName);
			mdtCreatedDate = pdtCreatedDate;
			mdtModifiedDate = pdtModifiedDate;
			mdtAccessedDate = pdtAccessedDate;
			mSrcFileBlob.FileSource = FileSourceEnum.fsBase64;
			if (basFileManagement.ExtractFileExtension(psFileName) != psFileName)
			{
				mSrcFileBlob.FilePath = psFileName;
			}
		}

		public void FromText(string psData, string psFileName = "", string psMimeType = "")
		{
			FromTextEx(psData, psFileName, psMimeType, DateTime.Now, DateTime.Now, DateTime.Now);
		}

        /// <summary>
        /// Encodes with Encoding.Unicode (UTF-16, two bytes per character). For example "abc" gives
        /// a 6-byte blob, with ImageSize 6 and mlSrcTextSize 3. Null or empty text leaves an empty
        /// blob and both sizes 0.
        /// </summary>
        public void FromTextEx(string psData, string psFileName, string psMimeType, DateTime pdtCreatedDate, DateTime pdtModifiedDate, DateTime pdtAccessedDate)
		{
			byte[] pData = null;

			mSrcFileBlob.FileStream = null;
			mSrcFileBlob.FileBlob = new MemoryStream();
			if (!string.IsNullOrEmpty(psData))
			{
				pData = System.Text.Encoding.Unicode.GetBytes(psData);
				mlImageSize = pData.Length;
				mSrcFileBlob.FileBlob.Write(pData, 0, pData.Length);
			}
			else
			{
				mlImageSize = 0;
			}
			mlSrcTextSize = string.IsNullOrEmpty(psData) ? 0 : psData.Length;
			msMimeType = psMimeType.Trim();
			msSrcFileType = basFileManagement.ExtractFileExtensionEx(psFileName);
			mdtCreatedDate = pdtCreatedDate;
			mdtModifiedDate = pdtModifiedDate;
			mdtAccessedDate = pdtAccessedDate;
			mSrcFileBlob.FileSource = FileSourceEnum.fsText;
			if (basFileManagement.ExtractFileExtension(psFileName) != psFileName)
			{
				mSrcFileBlob.FilePath = psFileName;
			}
		}

		/// <summary>
		/// A missing certificate counts as OID 0, so the crypto path runs only when the two OIDs
		/// differ. For example, decryption OID 4 with no encryption certificate decrypts, and OID 4
		/// on both sides copies the content unchanged. Returns the path it was given.
		/// </summary>
		public string ToDisk(string psFileName)
		{
			int lDecryptionType = 0;
			int lEncryptionType = 0;

			if (moDecryptionCertificate != null)
			{
				lDecryptionType = moDecryptionCertificate.OID;
			}
			else
			{
				lDecryptionType = 0;
			}
			if (moEncryptionCertificate != null)
			{
				lEncryptionType = moEncryptionCertificate.OID;
			}
			else
			{
				lEncryptionType = 0;
			}
			// PrepareCrypt reads from FileBlob, so disk and stream sources are first turned into a
			// blob.
			if (lDecryptionType != lEncryptionType)
			{
				if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
				{
					FileToBlob();
				}
				else if (mSrcFileBlob.FileSource == FileSourceEnum.fsStream)
				{
					StreamToBlob();
				}
				// Create with ReadWrite replaces an existing destination file or creates a new
				// one.
				using (FileStream oDstFileBlob = new FileStream(psFileName, FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					if ((lDecryptionType != 0) && (lEncryptionType == 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
					}
					else if ((lDecryptionType == 0) && (lEncryptionType != 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);
					}
					else if ((lDecryptionType != 0) && (lEncryptionType != 0))
					{
						// When both certificates are set, the decrypted content is held in memory
						// as a whole and then encrypted into the destination.
						using (MemoryStream oTempFileBlob = new MemoryStream())
						{
							modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oTempFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
							modEncryptDecryptDocument.PrepareCrypt(oTempFileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);

							oTempFileBlob.Close();
						}
					}
					oDstFileBlob.Close();
				}
			}
			else if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
			{
				// On the pass-through path for disk input, the file is copied by path without
				// opening any stream here.
				basFileManagement.FileCopyW(mSrcFileBlob.FilePath, psFileName);
			}
			else if (mSrcFileBlob.FileSource == FileSourceEnum.fsStream)
			{
				// Reads the caller's stream from position 0, wherever the caller left it.
				StreamToFile(psFileName);
			}
			else if ((mSrcFileBlob.FileSource == FileSourceEnum.fsArray) || (mSrcFileBlob.FileSource == FileSourceEnum.fsBase64) || (mSrcFileBlob.FileSource == FileSourceEnum.fsText))
			{
				using (FileStream oDstFileBlob = new FileStream(psFileName, FileMode.Create, System.IO.FileAccess.Write, FileShare.Read))
				{
					// Rewinds because FromArrayEx, FromBase64Ex and FromTextEx leave the position
					// at the end of the data.
					mSrcFileBlob.FileBlob.Position = 0;
					mSrcFileBlob.FileBlob.CopyTo(oDstFileBlob);
					oDstFileBlob.Close();
				}
			}
			return psFileName;
		}

		/// <summary>
		/// Unlike ToDisk and ToStream, this converts disk and stream sources to a blob before the
		/// OID test, so the pass-through branch can always read FileBlob. For disk input that blob
		/// is a file handle that stays open until Dispose.
		/// </summary>
		public byte[] ToArray()
		{
			byte[] pData = null;
			int lDecryptionType = 0;
			int lEncryptionType = 0;

			if (moDecryptionCertificate != null)
			{
				lDecryptionType = moDecryptionCertificate.OID;
			}
			else
			{
				lDecryptionType = 0;
			}
			if (moEncryptionCertificate != null)
			{
				lEncryptionType = moEncryptionCertificate.OID;
			}
			else
			{
				lEncryptionType = 0;
			}
			if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
			{
				FileToBlob();
			}
			else if (mSrcFileBlob.FileSource == FileSourceEnum.fsStream)
			{
				StreamToBlob();
			}
			if (lDecryptionType != lEncryptionType)
			{
				using (MemoryStream oDstFileBlob = new MemoryStream())
				{
					if ((lDecryptionType != 0) && (lEncryptionType == 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
					}
					else if ((lDecryptionType == 0) && (lEncryptionType != 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);
					}
					else if ((lDecryptionType != 0) && (lEncryptionType != 0))
					{
						using (MemoryStream oTempFileBlob = new MemoryStream())
						{
							modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oTempFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
							modEncryptDecryptDocument.PrepareCrypt(oTempFileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);

							oTempFileBlob.Close();
						}
					}
					// Rewinds the output so the whole result is read, wherever PrepareCrypt left
					// the position. A single Read on a MemoryStream returns every byte requested
					// when they are available.
					oDstFileBlob.Position = 0;
					pData = new byte[oDstFileBlob.Length];
					oDstFileBlob.Read(pData, 0, pData.Length);

					oDstFileBlob.Close();
				}
			}
			else
			{
				// On the pass-through path the stored blob is copied out as it is. The blob stays
				// in place, so later calls read it again.
				mSrcFileBlob.FileBlob.Position = 0;
				pData = new byte[mSrcFileBlob.FileBlob.Length];
				mSrcFileBlob.FileBlob.Read(pData, 0, pData.Length);
			}
			return pData;
		}

		/// <summary>
		/// On the crypto path each call builds a new MemoryStream. On the pass-through path it
		/// returns the cached or caller-supplied object in mSrcFileBlob.FileStream. The caller and
		/// this object then share that stream, and Dispose here closes it.
		/// </summary>
		public Stream ToStream()
		{
			Stream oStream = null;
			int lDecryptionType = 0;
			int lEncryptionType = 0;

			if (moDecryptionCertificate != null)
			{
				lDecryptionType = moDecryptionCertificate.OID;
			}
			else
			{
				lDecryptionType = 0;
			}
			if (moEncryptionCertificate != null)
			{
				lEncryptionType = moEncryptionCertificate.OID;
			}
			else
			{
				lEncryptionType = 0;
			}
			if (lDecryptionType != lEncryptionType)
			{
				if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
				{
					FileToBlob();
				}
				else if (mSrcFileBlob.FileSource == FileSourceEnum.fsStream)
				{
					StreamToBlob();
				}
				using (MemoryStream oDstFileBlob = new MemoryStream())
				{
					if ((lDecryptionType != 0) && (lEncryptionType == 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
					}
					else if ((lDecryptionType == 0) && (lEncryptionType != 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);
					}
					else if ((lDecryptionType != 0) && (lEncryptionType != 0))
					{
						using (MemoryStream oTempFileBlob = new MemoryStream())
						{
							modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oTempFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
							modEncryptDecryptDocument.PrepareCrypt(oTempFileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);

							oTempFileBlob.Close();
						}
					}
					// Copies the result into a separate MemoryStream before the using block
					// disposes oDstFileBlob. CopyTo leaves the returned stream positioned at its
					// end, so callers must rewind before reading.
					BlobToStream(oDstFileBlob, ref oStream);
					oDstFileBlob.Close();
				}
			}
			else
			{
				if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
				{
					// Disk content is loaded into a MemoryStream only once; later calls return the
					// same cached stream.
					FileToStream();
				}
				else if ((mSrcFileBlob.FileSource == FileSourceEnum.fsArray) || (mSrcFileBlob.FileSource == FileSourceEnum.fsBase64) || (mSrcFileBlob.FileSource == FileSourceEnum.fsText))
				{
					// For in-memory sources the copy is built on the first call and then reused. A
					// stream source skips both branches and gets its original stream back.
					BlobToStream(mSrcFileBlob.FileBlob, ref mSrcFileBlob.FileStream);
				}
				oStream = mSrcFileBlob.FileStream;
			}
			return oStream;
		}

		/// <summary>
		/// Follows the same source conversion and OID test as ToArray, then encodes the bytes with
		/// Convert.ToBase64String. Empty content yields an empty string.
		/// </summary>
		public string ToBase64()
		{
			string sBase64Data = string.Empty;
			int lDecryptionType = 0;
			int lEncryptionType = 0;

			if (moDecryptionCertificate != null)
			{
				lDecryptionType = moDecryptionCertificate.OID;
			}
			else
			{
				lDecryptionType = 0;
			}
			if (moEncryptionCertificate != null)
			{
				lEncryptionType = moEncryptionCertificate.OID;
			}
			else
			{
				lEncryptionType = 0;
			}
			if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
			{
				FileToBlob();
			}
			else if (mSrcFileBlob.FileSource == FileSourceEnum.fsStream)
			{
				StreamToBlob();
			}
			if (lDecryptionType != lEncryptionType)
			{
				using (MemoryStream oDstFileBlob = new MemoryStream())
				{
					if ((lDecryptionType != 0) && (lEncryptionType == 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
					}
					else if ((lDecryptionType == 0) && (lEncryptionType != 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);
					}
					else if ((lDecryptionType != 0) && (lEncryptionType != 0))
					{
						using (MemoryStream oTempFileBlob = new MemoryStream())
						{
							modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oTempFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
							modEncryptDecryptDocument.PrepareCrypt(oTempFileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);

							oTempFileBlob.Close();
						}
					}
					// Rewinds the output for the same reason as in ToArray, before the bytes are
					// read and encoded.
					oDstFileBlob.Position = 0;
					byte[] pData = new byte[oDstFileBlob.Length];
					oDstFileBlob.Read(pData, 0, pData.Length);

                    // convert to base64
                    sBase64Data = System.Convert.ToBase64String(pData);

                    oDstFileBlob.Close();
				}
			}
			else
			{
				mSrcFileBlob.FileBlob.Position = 0;
				byte[] pData = new byte[mSrcFileBlob.FileBlob.Length];
				mSrcFileBlob.FileBlob.Read(pData, 0, pData.Length);

				sBase64Data = System.Convert.ToBase64String(pData);
            }
			return sBase64Data;
		}

		/// <summary>
		/// Decodes the bytes as UTF-16, the inverse of FromTextEx. Content from any other source is
		/// also read as UTF-16, so it is only meaningful text if it was written in that encoding.
		/// </summary>
		public string ToText()
		{
			string sTextData = string.Empty;
			int lDecryptionType = 0;
			int lEncryptionType = 0;

			if (moDecryptionCertificate != null)
			{
				lDecryptionType = moDecryptionCertificate.OID;
			}
			else
			{
				lDecryptionType = 0;
			}
			if (moEncryptionCertificate != null)
			{
				lEncryptionType = moEncryptionCertificate.OID;
			}
			else
			{
				lEncryptionType = 0;
			}
			if (mSrcFileBlob.FileSource == FileSourceEnum.fsDisk)
			{
				FileToBlob();
			}
			else if (mSrcFileBlob.FileSource == FileSourceEnum.fsStream)
			{
				StreamToBlob();
			}
			if (lDecryptionType != lEncryptionType)
			{
				using (MemoryStream oDstFileBlob = new MemoryStream())
				{
					if ((lDecryptionType != 0) && (lEncryptionType == 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
					}
					else if ((lDecryptionType == 0) && (lEncryptionType != 0))
					{
						modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);
					}
					else if ((lDecryptionType != 0) && (lEncryptionType != 0))
					{
						using (MemoryStream oTempFileBlob = new MemoryStream())
						{
							modEncryptDecryptDocument.PrepareCrypt(mSrcFileBlob.FileBlob, oTempFileBlob, moDecryptionCertificate.EncryptionType, moDecryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcDecrypt);
							modEncryptDecryptDocument.PrepareCrypt(oTempFileBlob, oDstFileBlob, moEncryptionCertificate.EncryptionType, moEncryptionCertificate.EncryptionKeyPhrase, modEncryptDecryptDocument.CryptEnum.bcEncrypt);

							oTempFileBlob.Close();
						}
					}
					oDstFileBlob.Position = 0;
					// Empty output returns an empty string without allocating or reading a buffer.
					if (oDstFileBlob.Length == 0)
					{
						sTextData = string.Empty;
					}
					else
					{
						byte[] pData = new byte[oDstFileBlob.Length];
						oDstFileBlob.Read(pData, 0, pData.Length);

						sTextData = System.Text.Encoding.Unicode.GetString(pData);
					}
				}
			}
			else if (mSrcFileBlob.FileSource == FileSourceEnum.fsText)
			{
				// For text input the stored character count decides emptiness. An empty or null
				// source string therefore returns an empty string.
				if (mlSrcTextSize == 0)
				{
					sTextData = string.Empty;
				}
				else
				{
					mSrcFileBlob.FileBlob.Position = 0;
					byte[] pData = new byte[mSrcFileBlob.FileBlob.Length];
					mSrcFileBlob.FileBlob.Read(pData, 0, pData.Length);

					sTextData = System.Text.Encoding.Unicode.GetString(pData);
				}
			}
			else
			{
				// Other sources decide emptiness by the blob's length, after rewinding it.
				mSrcFileBlob.FileBlob.Position = 0;
				if (mSrcFileBlob.FileBlob.Length == 0)
				{
					sTextData = string.Empty;
				}
				else
				{
					byte[] pData = new byte[mSrcFileBlob.FileBlob.Length];
					mSrcFileBlob.FileBlob.Read(pData, 0, pData.Length);

					sTextData = System.Text.Encoding.Unicode.GetString(pData);
				}
			}
			return sTextData;
		}

		/// <summary>
		/// Opens the source file at most once and keeps the handle in FileBlob. Access is
		/// read-only, with FileShare.Read, so other processes can still read but not write the file
		/// while this object holds it.
		/// </summary>
		private void FileToBlob()
		{
			// we only use ReadWrite for dst docs
			if (mSrcFileBlob.FileBlob != null)
			{
				return;
			}
			mSrcFileBlob.FileBlob = new FileStream(mSrcFileBlob.FilePath, FileMode.OpenOrCreate, System.IO.FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Does nothing when the target already holds a stream, which is what makes ToStream's
		/// cached copy persist. Otherwise it copies the whole source from position 0 into a new
		/// MemoryStream.
		/// </summary>
		private void BlobToStream(Stream poFileBlob, ref Stream poStream)
		{
			if (poStream != null)
			{
				return;
			}

			poFileBlob.Position = 0;
			poStream = new MemoryStream();
			poFileBlob.CopyTo(poStream);
		}

		private void StreamToBlob()
		{
			byte[] pData = null;
			int lStreamLength = 0;
			if (mSrcFileBlob.FileBlob != null)
			{
				return;
			}

			// The whole caller stream is read from position 0
			lStreamLength = (int)mSrcFileBlob.FileStream.Length;
			pData = new byte[lStreamLength];
			mSrcFileBlob.FileStream.Position = 0;
			int lRead = 0;
			while (lRead < lStreamLength)
			{
				int lCount = mSrcFileBlob.FileStream.Read(pData, lRead, lStreamLength - lRead);
				if (lCount <= 0)
				{
					break;
				}
				lRead += lCount;
			}
			mSrcFileBlob.FileBlob = new MemoryStream();
			mSrcFileBlob.FileBlob.Write(pData, 0, pData.Length);
		}

		/// <summary>
		/// Reads mlImageSize bytes, the length captured when FromDisk ran, into a byte array. An
		/// empty file gives an empty MemoryStream. FileShare.ReadWrite lets the read succeed while
		/// another handle has the file open for writing.
		/// </summary>
		private void FileToStream()
		{
			if (mSrcFileBlob.FileStream != null)
			{
				return;
			}
			byte[] pData = null;
			int lStreamLength = mlImageSize;
			if (lStreamLength > 0)
			{
				pData = new byte[lStreamLength];
				using (FileStream oSrcFileBlob = File.Open(mSrcFileBlob.FilePath, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite))
				{
					oSrcFileBlob.Read(pData, 0, lStreamLength);
					oSrcFileBlob.Close();
				}
			}
			// A MemoryStream built over an existing array starts at position 0 but cannot grow
			// beyond that array.
			mSrcFileBlob.FileStream = (pData != null) ? new MemoryStream(pData) : new MemoryStream();
		}

		/// <summary>
		/// Buffers the whole caller stream in memory, reading from position 0, and leaves that
		/// stream's position moved. FileMode.Create replaces any existing destination file.
		/// </summary>
		private void StreamToFile(string psDstFilePath)
		{
			int lStreamLength = (int)mSrcFileBlob.FileStream.Length;
			byte[] pData = new byte[lStreamLength];
			mSrcFileBlob.FileStream.Position = 0;
			mSrcFileBlob.FileStream.Read(pData, 0, lStreamLength);

			using (FileStream oDstFileBlob = File.Open(psDstFilePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.Read))
			{
				oDstFileBlob.Write(pData, 0, lStreamLength);
				oDstFileBlob.Close();
			}
		}

		/// <summary>
		/// Closes both slots in mSrcFileBlob. This covers the caller's stream from FromStream and
		/// any cached or file-backed stream created by the output methods.
		/// </summary>
		public void Dispose()
		{
			if (mSrcFileBlob.FileBlob != null)
			{
				mSrcFileBlob.FileBlob.Close();
				mSrcFileBlob.FileBlob.Dispose();
			}
			if (mSrcFileBlob.FileStream != null)
			{
				mSrcFileBlob.FileStream.Close();
				mSrcFileBlob.FileStream.Dispose();
			}
		}
	}

	/// <summary>
	/// Wraps another ICredentials in Impersonate, together with a free-text ImpersonatedBy value.
	/// Both start empty, as null and an empty string.
	/// </summary>
	public class CImpersonateUser : ICredentials
	{
		private ICredentials moImpersonate;
		private string msImpersonatedBy = string.Empty;

		public CImpersonateUser()
		{
			this.moImpersonate = null;
		}

		public ICredentials Impersonate
		{
			get
			{
				return moImpersonate;
			}

			set
			{
				moImpersonate = value;
			}
		}

		public string ImpersonatedBy
		{
			get
			{
				return msImpersonatedBy;
			}

			set
			{
				msImpersonatedBy = value;
			}
		}

		/// <summary>
		/// Explicit interface implementation, so it is reachable only through an ICredentials
		/// reference, and it always returns false.
		/// </summary>
		bool ICredentials.IsServiceLogin
		{
            get
            {
                return false;
            }
        }
	}
}
