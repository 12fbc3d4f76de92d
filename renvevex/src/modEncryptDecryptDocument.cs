/*
 * Document and password crypto of the SDK. PrepareCrypt encrypts or decrypts a document's content
 * from one stream into another with AES, the key derived from the encryption definition's key
 * phrase; the output of an encryption starts with the random IV. HashText gives the stored form of
 * a user password (Base64 of its SHA-256 over UTF-8). EncryptDocumentPassword and
 * DecryptDocumentPassword keep database passwords in tblDBConnector and location files as Base64
 * of the UTF-8 of modSecurity.EncryptDecrypt's output; an empty password stays empty.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace renvevex
{
	internal static class modEncryptDecryptDocument
	{
		private const string PWD_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
		private const string PWD_IV = "ENCRYPTION_IV_PLACEHOLDER";
		private static readonly byte[] KEY_SALT = Encoding.UTF8.GetBytes("RENRATO-DMS-DOC");
		private const int KEY_ITERATIONS = 1000;

		internal enum CryptEnum
		{
			bcEncrypt = 0,
			bcDecrypt = 1
		}

		/// <summary>
		/// Writes the encrypted (or decrypted) content of poSrc, read from its start, to poDst.
		/// </summary>
		internal static void PrepareCrypt(Stream poSrc, Stream poDst, int piEncryptionType, string psKeyPhrase, CryptEnum peCrypt)
		{
			if (poSrc.CanSeek)
			{
				poSrc.Position = 0;
			}
			using (Aes loAes = Aes.Create())
			using (Rfc2898DeriveBytes loKey = new Rfc2898DeriveBytes(psKeyPhrase ?? string.Empty, KEY_SALT, KEY_ITERATIONS))
			{
				loAes.Key = loKey.GetBytes(32);
				if (peCrypt == CryptEnum.bcEncrypt)
				{
					loAes.GenerateIV();
					poDst.Write(loAes.IV, 0, loAes.IV.Length);
					CryptoStream loCrypt = new CryptoStream(poDst, loAes.CreateEncryptor(), CryptoStreamMode.Write);
					poSrc.CopyTo(loCrypt);
					loCrypt.FlushFinalBlock();
				}
				else
				{
					byte[] lbIV = new byte[loAes.BlockSize / 8];
					int liRead = 0;
					while (liRead < lbIV.Length)
					{
						int liCount = poSrc.Read(lbIV, liRead, lbIV.Length - liRead);
						if (liCount <= 0)
						{
							throw new CryptographicException("The encrypted content is too short.");
						}
						liRead += liCount;
					}
					loAes.IV = lbIV;
					CryptoStream loCrypt = new CryptoStream(poSrc, loAes.CreateDecryptor(), CryptoStreamMode.Read);
					loCrypt.CopyTo(poDst);
				}
			}
			poDst.Flush();
		}

		internal static string HashText(string psText)
		{
			using (SHA256 loSha = SHA256.Create())
			{
				return Convert.ToBase64String(loSha.ComputeHash(Encoding.UTF8.GetBytes(psText ?? string.Empty)));
			}
		}

		internal static string EncryptDocumentPassword(string psPassword)
		{
			if (string.IsNullOrEmpty(psPassword))
			{
				return string.Empty;
			}
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(modSecurity.EncryptDecrypt(psPassword, PWD_KEY, PWD_IV)));
		}

		internal static string DecryptDocumentPassword(string psEncrypted)
		{
			if (string.IsNullOrEmpty(psEncrypted))
			{
				return string.Empty;
			}
			return modSecurity.EncryptDecrypt(Encoding.UTF8.GetString(Convert.FromBase64String(psEncrypted)), PWD_KEY, PWD_IV);
		}
	}
}
