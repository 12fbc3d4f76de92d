/*
 * The SDK's message, locale and resource helpers, after the data layer's modErrorHandling.
 * Message text is looked up in the embedded idms.Strings resources under the key "str" plus the
 * number; placeholders "%0", "%1" and so on are replaced by the given parameters in order.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace renvevex
{
	/// <summary>
	/// ThrowException and its spellings make CheckIfFileExists and the validators raise; the other
	/// modes only return false (LogAndContinue after logging).
	/// </summary>
	public enum ErrorModeEnum
	{
		ThrowException = 0,
		Raise = 0,
		RaiseErrorAndStop = 0,
		IgnoreAndContinue = 1,
		LogAndContinue = 2
	}

	/// <summary>
	/// Selects between Directory.Exists and File.Exists in CheckIfFileExists.
	/// </summary>
	public enum FileAttribute
	{
		Directory = 0,
		Normal = 1,
		File = 1
	}

	/// <summary>
	/// The system errors whose text GetSystemErrorText gives, numbered as the Visual Basic runtime
	/// errors of the same meaning (see modErrorNumbers).
	/// </summary>
	internal enum ErrorRegistrationEnum
	{
		erInvalidArgument = modErrorNumbers.STDERR_INVALID_PROCEDURE_CALL_OR_ARG,
		erObjectReference = modErrorNumbers.STDERR_OBJECT_NOT_SET
	}

	static class modErrorHandling
	{
		public const string ERR_SRC_STRING = "ptn";
		private const string DEFAULT_LOCALE = "en-US";

		internal static string GetTextFromResource(int plErrorNum)
		{
			// For example, 8197 gives the key "str8197".
			return idms.Strings.ResourceManager.GetString("str" + plErrorNum.ToString());
		}

		internal static string Sprintf(string psFormatStr, params string[] psParams)
		{
			string strFormattedStr = psFormatStr;

			int iCounter = 0;
			foreach (string p in psParams)
			{
				strFormattedStr = strFormattedStr.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}

			return strFormattedStr;
		}

		internal static string GetStringEx(int plResourceId, string psDefault, params string[] psParams)
		{
			string strFormattedStr = GetTextFromResource(plResourceId);

			if (string.IsNullOrEmpty(strFormattedStr))
			{
				strFormattedStr = psDefault;
			}

			return Sprintf(strFormattedStr, psParams);
		}

		internal static string GetString(int plResourceId, params string[] psParams)
		{
			string strFormattedStr = GetTextFromResource(plResourceId);

			int iCounter = 0;
			if (strFormattedStr != null)
			foreach (string p in psParams)
			{
				strFormattedStr = strFormattedStr.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}
			return strFormattedStr;
		}

		/// <summary>
		/// The text of a system error: the resource text of its number, else its name.
		/// </summary>
		internal static string GetSystemErrorText(int plErrorNum)
		{
			return GetStringEx(plErrorNum, ((ErrorRegistrationEnum)plErrorNum).ToString());
		}

		internal static void RaiseError(int plErrorNumber, string psSource, params string[] psParams)
		{
			string strErrDesc = GetTextFromResource(plErrorNumber);

			int iCounter = 0;
			foreach (string p in psParams)
			{
				strErrDesc = strErrDesc.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}
			return;
		}
		internal static string GetLocaleFromLCID(int plLCID)
		{
			string strLocale = string.Empty;

			if (plLCID == 0)
			{
				strLocale = DEFAULT_LOCALE;
			}

			string strFileVerbose = string.Empty;
			string strCommonInstallDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
			string strLanguageXmlPath = strCommonInstallDir + @"\RENRATO\Common\Languages.xml";

			if (!basFileManagement.CheckIfFileExists(strLanguageXmlPath, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
			{
				return DEFAULT_LOCALE;
			}

			XmlDocument lang_xmldoc = new XmlDocument();
			lang_xmldoc.Load(strLanguageXmlPath);

			XmlNode verbose_node = lang_xmldoc.SelectSingleNode(
				"/SupportedLanguages/Language[@LCID=" + "\"" + plLCID.ToString() + "\"]");

			if (verbose_node != null)
			{
				strFileVerbose = verbose_node.Attributes.GetNamedItem("Culture").InnerText;
			}

			if (strFileVerbose.Length != 0)
			{
				strLocale = strFileVerbose;
			}

			return strLocale;
		}

		internal static int GetCurrentInstanceLCID()
		{
			return Thread.CurrentThread.CurrentCulture.LCID;
		}
	}
}
