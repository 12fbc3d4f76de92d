/*
 * The crypto of location files and keys. A location file (multi-user.gdx and the temporary files
 * GetServiceTicket writes) holds Base64 of the UTF-8 of modSecurity.EncryptDecrypt's output over
 * its key=value lines. DecryptRSA and DecryptRSAEx apply the RSA public key given as XML to
 * Base64 text (a whole key file for DecryptRSA) and return the recovered text, or an empty string
 * when the text or the key can't be used. DecryptSysDLL reads the evaluation key the same way with
 * the evaluation public key.
 */
using System;
using System.IO;
using System.Numerics;
using System.Text;
using System.Xml;

namespace renvevex
{
	internal static class basRegEncrypt
	{
		private const string DQS_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
		private const string DQS_IV = "ENCRYPTION_IV_PLACEHOLDER";
		private const string EVAL_KEY = "<RSAKeyValue><Modulus>EVALUATION_PUBLIC_KEY_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		internal static void EncryptLocationDQS(string psText, string psFileName)
		{
			File.WriteAllText(psFileName, Convert.ToBase64String(Encoding.UTF8.GetBytes(modSecurity.EncryptDecrypt(psText, DQS_KEY, DQS_IV))));
		}

		internal static string DecryptLocationDQS(string psFileName)
		{
			string lsText = File.ReadAllText(psFileName).Trim();
			return modSecurity.EncryptDecrypt(Encoding.UTF8.GetString(Convert.FromBase64String(lsText)), DQS_KEY, DQS_IV);
		}

		internal static string DecryptRSA(string psKeyFileName, string psPublicKeyXml)
		{
			if (!File.Exists(psKeyFileName))
			{
				return string.Empty;
			}
			return DecryptRSAEx(File.ReadAllText(psKeyFileName), psPublicKeyXml);
		}

		internal static string DecryptSysDLL(string psKeyFileName)
		{
			return DecryptRSA(psKeyFileName, EVAL_KEY);
		}

		/// <summary>
		/// Applies the public exponent to each key-sized block of the Base64 text and strips the
		/// PKCS#1 type 1 padding of each block.
		/// </summary>
		internal static string DecryptRSAEx(string psText, string psPublicKeyXml)
		{
			try
			{
				XmlDocument loKey = new XmlDocument();
				loKey.LoadXml(psPublicKeyXml);
				byte[] lbModulus = Convert.FromBase64String(loKey.SelectSingleNode("/RSAKeyValue/Modulus").InnerText);
				byte[] lbExponent = Convert.FromBase64String(loKey.SelectSingleNode("/RSAKeyValue/Exponent").InnerText);
				BigInteger liModulus = ToUnsigned(lbModulus);
				BigInteger liExponent = ToUnsigned(lbExponent);
				byte[] lbCipher = Convert.FromBase64String(psText.Trim());
				int liBlock = lbModulus.Length;
				if (liBlock == 0 || lbCipher.Length == 0 || lbCipher.Length % liBlock != 0)
				{
					return string.Empty;
				}

				MemoryStream loPlain = new MemoryStream();
				for (int liPos = 0; liPos < lbCipher.Length; liPos += liBlock)
				{
					byte[] lbChunk = new byte[liBlock];
					Array.Copy(lbCipher, liPos, lbChunk, 0, liBlock);
					byte[] lbBlock = ToBigEndian(BigInteger.ModPow(ToUnsigned(lbChunk), liExponent, liModulus), liBlock);
					// 00 01 FF .. FF 00 data
					if (lbBlock[0] != 0 || lbBlock[1] != 1)
					{
						return string.Empty;
					}
					int liData = Array.IndexOf(lbBlock, (byte)0, 2);
					if (liData < 0)
					{
						return string.Empty;
					}
					loPlain.Write(lbBlock, liData + 1, lbBlock.Length - liData - 1);
				}
				return Encoding.UTF8.GetString(loPlain.ToArray());
			}
			catch (FormatException)
			{
				return string.Empty;
			}
			catch (XmlException)
			{
				return string.Empty;
			}
			catch (NullReferenceException)
			{
				return string.Empty;
			}
		}

		private static BigInteger ToUnsigned(byte[] pbBigEndian)
		{
			byte[] lbLittle = new byte[pbBigEndian.Length + 1];
			for (int i = 0; i < pbBigEndian.Length; i++)
			{
				lbLittle[i] = pbBigEndian[pbBigEndian.Length - 1 - i];
			}
			return new BigInteger(lbLittle);
		}

		private static byte[] ToBigEndian(BigInteger piValue, int piLength)
		{
			byte[] lbLittle = piValue.ToByteArray();
			byte[] lbResult = new byte[piLength];
			for (int i = 0; i < lbLittle.Length && i < piLength; i++)
			{
				lbResult[piLength - 1 - i] = lbLittle[i];
			}
			return lbResult;
		}
	}
}
