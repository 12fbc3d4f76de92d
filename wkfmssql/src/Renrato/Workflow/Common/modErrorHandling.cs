/*
 * Supplies the data layer's message, locale and resource helpers as static methods on one class.
 * Message text is looked up in the embedded Strings resources under the key "str" plus the number.
 * Placeholders "%0", "%1" and so on are then replaced by the given parameters in order. Locale and
 * LCID conversion read Languages.xml under the common program files folder, and fall back to en-US
 * or 1033 when that file is absent. GetXmlResourceInstance finds a localized at*.xml file beside
 * the assembly, and GetTransformXsl returns a stylesheet that copies an XML document while
 * swapping displayname and description attributes for strings from a resource file passed to it.
 * SetLocale changes the thread's UI culture, which the resource lookups follow.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace Renrato.Workflow.Common
{
	static class modErrorHandling
	{
		public const string LANG_XML_ROOT_NODE = "UILanguages";

        private const int MAX_PATH = 256;
		/// <summary>
		/// Compared as text in GetXmlResourceInstance: its decimal string "9" is the same as the
		/// hex string that GetPrimaryLangID(...).ToString("X") gives for English.
		/// </summary>
		private const int LANG_ENGLISH = 0x09;
		/// <summary>
		/// Returned by GetLocaleFromLCID when the languages file is missing, and for LCID 0 unless
		/// the file has an entry for it.
		/// </summary>
		private const string DEFAULT_LOCALE = "en-US";
		public const string ERR_SRC_STRING = "ptn";

        /// <summary>
        /// ThrowException makes CheckIfFileExists pass a missing path to RaiseError; the other two
        /// modes only return false.
        /// </summary>
        internal enum ErrorModeEnum
		{
			ThrowException = 0,
			IgnoreAndContinue = 1,
			SaveAndcontinue = 2
		};

		
		/// <summary>
		/// Selects between Directory.Exists and File.Exists in CheckIfFileExists.
		/// </summary>
		internal enum FileAttribute
		{
			Directory = 0,
			Normal = 1,
		}


		//***********************************************************
		//
		// LogError(...):	Event logging is disabled.
		// IN:				plErrNumber		: err number
		// IN:				psErrSource		: err source description
		// IN:				psErrDescription: err description
		//
		// *RETURNS:		Always FALSE.
		//
		//***********************************************************
		//
		internal static bool LogError(int plErrNumber, string psErrSource, 
			string psErrDescription)
		{
            return false;
		}
		//***********************************************************
		//
		// FCGetTextFromResource(...):	
		//	Fetches from the RC file if exists otherwise NULL
		//
		// IN:	plErrorNum
		//
		//***********************************************************
		//
		internal static string GetTextFromResource(int plErrorNum)
		{
			
			string strErrText = string.Empty;
			string sErrName = string.Empty;
			// For example, 8197 gives the key "str8197".
			sErrName = "str" + plErrorNum.ToString();

			// ResourceManager.GetString looks the key up for the current thread's UI culture,
			// falls back through parent cultures to the neutral resources, and returns null when
			// no resource has that key.
			strErrText = wkfmssql.Strings.ResourceManager.GetString(sErrName);
			return strErrText;
		}

		/// <summary>
		/// Replaces every "%0" with the first parameter, every "%1" with the second and so on, one
		/// pass per parameter; "File %0 in %1" with ("a.xml", "C:\") becomes "File a.xml in C:\".
		/// Placeholders without a matching parameter stay as they are.
		/// </summary>
		internal static string Sprintf(string psFormatStr, params string[] psParams)
		{			
			string strFormattedStr = psFormatStr;

			int iCounter = 0;
			foreach(string p in psParams)
			{
				strFormattedStr = strFormattedStr.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}

			return strFormattedStr;			
		}

		//***********************************************************
		//
		// FCGetStringEx(...):	Returns the user string that should
		//		correspond to the error number, depending
		//		on current locale, and if not default to given string.
		//		Replaces place holder.
		//
		//***********************************************************
		//
		internal static string GetStringEx(int plResourceId, string psDefault, 
			params string[] psParams)
		{
			
			string strFormattedStr = string.Empty;

			strFormattedStr = GetTextFromResource(plResourceId);

			// Null and empty resource text both fall back to psDefault, so the substitution below
			// works on the default text when the key is missing.
			if(string.IsNullOrEmpty(strFormattedStr))
			{
				strFormattedStr = psDefault;
			}

			int iCounter = 0;
			foreach(string p in psParams)
			{
				strFormattedStr = strFormattedStr.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}

			return strFormattedStr;
		}


		//***********************************************************
		//
		// FCGetString(...): 
		//			Returns the user string that should
		//			correspond to the error number, depending
		//			on current locale.
		//			Replaces place holder.
		//
		//***********************************************************
		//
		internal static string GetString(int plResourceId, params string[] psParams)
		{
			
			string strFormattedStr = string.Empty;

			// There is no fallback here: a missing key leaves null, which is returned as is.
			strFormattedStr = GetTextFromResource(plResourceId);

			int iCounter = 0;
			if (strFormattedStr != null)
			foreach(string p in psParams)
			{
				strFormattedStr = strFormattedStr.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}
			return strFormattedStr;
		}

		//***********************************************************
		//
		// RaiseError()
		//
		//***********************************************************
		//

		internal static void RaiseError(int plErrorNumber, string psSource, 
			params string[] psParams)
		{

			// Builds the description the same way as GetString, with the same need for the ID to
			// exist in the resources when parameters are given.
			string strErrDesc = GetTextFromResource(plErrorNumber);

			int iCounter = 0;
			foreach(string p in psParams)
			{
				strErrDesc = strErrDesc.Replace("%" + iCounter.ToString(), p);
				iCounter++;
			}
			return;
		}

		
		private static string StripNullTerminator(string psCP)
		{
			// TrimEnd removes every trailing '\0', not just one, and leaves inner ones in place.
			psCP = psCP.TrimEnd('\0');
			return psCP;
		}

		private static int GetPrimaryLangID(int pLCID)
		{
			// Keeps the low ten bits, the primary language part of an LCID: 1033 (0x0409) gives
			// 0x09 and 1036 (0x040C) gives 0x0C.
			return (pLCID & 0x3FF);
		}

		//***********************************************************
		//
		//	Returns the Locale given an LCID
		//
		//***********************************************************
		//
		internal static string GetLocaleFromLCID(int plLCID)
		{

			string strLocale = string.Empty;

			// For LCID 0 the default is set but the method goes on, so an entry with LCID "0" in
			// the file would still replace it.
			if(plLCID == 0)
			{
				strLocale = DEFAULT_LOCALE;
			}

			string strFileVerbose = string.Empty;

			string strCommonInstallDir = 
				Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);

			// Both conversion methods use this fixed path under the machine-wide common program
			// files folder.
			string strLanguageXmlPath = strCommonInstallDir + @"\RENRATO\Common\Languages.xml";

			if(!CheckIfFileExists(strLanguageXmlPath, FileAttribute.Normal, 
				ErrorModeEnum.IgnoreAndContinue))
			{
				strLocale = DEFAULT_LOCALE;
				return strLocale;
			}

			XmlDocument lang_xmldoc = new XmlDocument();

			
			// A malformed or unreadable file makes Load throw, and the exception reaches the
			// caller.
			lang_xmldoc.Load(strLanguageXmlPath);
			

			// Matches the LCID attribute as decimal text, for example LCID="1033", and takes the
			// first such Language element under the SupportedLanguages root.
			XmlNode verbose_node = lang_xmldoc.SelectSingleNode(
				"/SupportedLanguages/Language[@LCID=" + "\"" + plLCID.ToString() + "\"]");

			
			if(verbose_node != null)
			{
				// A matching element must carry a Culture attribute, because GetNamedItem returns
				// null otherwise and reading InnerText from it throws.
				strFileVerbose = verbose_node.Attributes.GetNamedItem("Culture").InnerText;
			}
			
			if(strFileVerbose.Length != 0)
			{
 				strLocale = strFileVerbose;
			}				

			// For a non-zero LCID with no entry in the file, the result is an empty string, not
			// the default locale.
			return strLocale;
		}

		//***********************************************************
		//
		//	Returns the LCID given a Locale
		//
		//***********************************************************
		//
		internal static int GetLCIDFromLocale(string psLocale)
		{

			int iLcid = 0;
			string strFileLcid = string.Empty;

			// An empty or null locale starts at 1033, and keeps it unless the file has an element
			// whose Culture is empty.
			if(string.IsNullOrEmpty(psLocale))
			{
				iLcid = 1033;	//default language is En
			}
			
			
			string strCommonInstallDir = 
				Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);

			string strLanguageXmlPath = strCommonInstallDir + @"\RENRATO\Common\Languages.xml";


			if(!CheckIfFileExists(strLanguageXmlPath, FileAttribute.Normal, 
				ErrorModeEnum.IgnoreAndContinue))
			{
				iLcid = 1033;
				return iLcid;
			}

			XmlDocument lang_xmldoc = new XmlDocument();
			
			lang_xmldoc.Load(strLanguageXmlPath);
			

			// A null psLocale is concatenated as empty text, so the expression then looks for
			// Culture="".
			XmlNode verbose_node = lang_xmldoc.SelectSingleNode(
				"/SupportedLanguages/Language[@Culture=" + "\"" + psLocale + "\"]");

			
			if(verbose_node != null)
			{
				// As in GetLocaleFromLCID, a matching element must carry the looked-up attribute,
				// here LCID.
				strFileLcid = verbose_node.Attributes.GetNamedItem("LCID").InnerText;
			}
			

			if(strFileLcid.Length != 0)
			{
 				// If the LCID text is not a valid integer, TryParse sets iLcid to 0, which also
 				// overwrites the 1033 set for an empty locale.
 				int.TryParse(strFileLcid, out iLcid);
			}
				

			// A non-empty locale with no entry in the file returns 0.
			return iLcid;
		}
	
		//***********************************************************
		//
		// SetLocale(): 
		//	Changes the application's UI culture.
		//
		//***********************************************************
		//

		internal static void SetLocale(string psLangId)
		{

			try
			{
				
				CultureInfo ci;
				// The CultureInfo constructor throws for a name it does not recognize; the catch
				// below swallows that, leaving the UI culture unchanged.
				ci = ci = new CultureInfo(psLangId);

				if(ci != null)
				{
					// Only the calling thread's UI culture changes. ResourceManager lookups on
					// this thread, and so GetTextFromResource, follow it, while CurrentCulture and
					// other threads keep their settings.
					Thread.CurrentThread.CurrentUICulture = ci;
				}

			}
			catch
			{
				//Swallow up error.
			}
		}


		/// <summary>
		/// Please note that you cannot set locales for applications and
		/// wrongly assume that string resource based controls would change
		/// the behaviour.UI-Culture binds all message boxes and static
		/// text to a different runtime setting.
		/// </summary>
		internal static int GetCurrentInstanceLCID()
		{
			// Reads CurrentCulture, which SetLocale does not change, so after SetLocale this can
			// still report the earlier LCID.
			return Thread.CurrentThread.CurrentCulture.LCID;
		}

		

		//***********************************************************
		//
		// CheckIfFileExists():
		//	Checks if the given file exists.
		//
		// IN: psFileName: The complete full path.
		//
		// RETURNS: TRUE only if found.
		//
		//***********************************************************
		//
		internal static bool CheckIfFileExists(string psFileName, 
			FileAttribute peFileAttrib)
		{
			// The two-argument form always uses IgnoreAndContinue and so never goes to RaiseError.
			return CheckIfFileExists(psFileName, peFileAttrib, 
				ErrorModeEnum.IgnoreAndContinue);
		}
		
		internal static bool CheckIfFileExists(string psFileName, 
			FileAttribute peFileAttrib, 
			ErrorModeEnum peErrorMode)
		{
			bool bRetVal = false;

			//let's not assume behaviour of GetFileAttributes based on name
			//length. Just bail out.

			bRetVal = true;
			// Returns false for a name made only of whitespace. Null and empty names go on to
			// File.Exists or Directory.Exists, which return false for them.
			if(!string.IsNullOrEmpty(psFileName) &&  psFileName.Trim().Length == 0)
			{
				return false;
			}

			if(FileAttribute.Directory == peFileAttrib)
			{
				bRetVal = Directory.Exists(psFileName);
			}
			else
			{
				bRetVal = File.Exists(psFileName);
			}

			// Only ThrowException mode reports the miss through RaiseError; IgnoreAndContinue and
			// SaveAndcontinue both just return false.
			if(!bRetVal && ErrorModeEnum.ThrowException == peErrorMode)
			{
				if(FileAttribute.Directory == peFileAttrib)
				{
					RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, 
						"CheckIfFileExists",psFileName);
				}
				else
				{
					RaiseError(modErrorNumbers.ERR_FILE_DOES_NOT_EXIST, 
						"CheckIfFileExists", psFileName);
				}
			}
			return bRetVal;
		}
		
		internal static string StripPathSeperatorFromRight(string psFileName, 
			string psPathSeperator)
		{
			// TrimEnd treats psPathSeperator as a set of characters and strips any trailing run of
			// them: "C:\data\\" with "\" gives "C:\data", and "/\" would strip both kinds of
			// separator.
			return psFileName.TrimEnd(psPathSeperator.ToCharArray());
		}

		//*********************************************************************
		//
		// GetXmlResourceInstance(...):	
		// Function checks the existence of the specified language folder
		// in the component folder.
		// Returns the  XML resource instance matching the language folder.
		//
		// IN: piLCID: The LANGID (Locale ID) of the language being sought.
		//
		// RETURNS:	The function returns the string containing the path for usage
		// in the calling function to bring up the appropriate localized dialog.
		//
		//*********************************************************************
		//
		internal static string GetXmlResourceInstance(int piLCID)
		{

			string sRetValue = string.Empty;

			// The LCID as upper-case hex without leading zeros: 1036 gives "40C".
			string sMainResourceDll = piLCID.ToString("X");

			// We accommodate for a locale to be served with the primary
			// language if the requested resource is not available.

			string strPrimaryLangID = GetPrimaryLangID(piLCID).ToString("X");
			
			// English locales get no XML resource. For example, 1033 and 2057 both have primary ID
			// 9, whose hex text is "9", so the empty string is returned.
			if(strPrimaryLangID == LANG_ENGLISH.ToString())
			{
				sRetValue = string.Empty;
				return sRetValue;
			}


			// File names are "at" plus hex ID plus ".xml": for 1036 the full name is at40C.xml and
			// the primary-language fallback is atC.xml.
			string strPrimaryResourceDll = @"at"  + strPrimaryLangID + @".xml";
			sMainResourceDll = @"at" + sMainResourceDll + @".xml";

			// Assembly.GetAssembly(typeof(modErrorHandling)) and the GetExecutingAssembly calls
			// below name the same assembly, because this method runs inside it. Both candidates
			// are sought in a subfolder named with the decimal LCID, e.g. the assembly's
			// folder\1036\at40C.xml, then the assembly's folder\1036\atC.xml.
			string iDir = Path.GetDirectoryName(Assembly.GetAssembly((typeof(modErrorHandling))).Location);


			if(!CheckIfFileExists(iDir + @"\" + 
				piLCID.ToString() + @"\" + 
				sMainResourceDll, FileAttribute.Normal))
			{
				// The fallback name is tried in the same decimal-LCID folder; it does not move to
				// a folder for the primary language.
				sMainResourceDll = strPrimaryResourceDll;

				if(!CheckIfFileExists(Path.GetDirectoryName(
					Assembly.GetExecutingAssembly().Location) + @"\" + 
										  piLCID.ToString() + @"\" + 
										  sMainResourceDll, FileAttribute.Normal))
					
				
				{
					
					//	This is the common sense of fallback in Win32. In .NET it is
					//	governed by Parent cultures and there is no binary resource
					//	fallback at runtime.

					sRetValue = string.Empty;
				}
				else
				{
					sRetValue = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" +
						piLCID.ToString() + @"\" + sMainResourceDll;
				}
			}
			else
			{
				sRetValue = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" +
					piLCID.ToString() + @"\" + sMainResourceDll;
			}
			// Empty means no localized file was found, which includes every English locale.
			return sRetValue;

		}

		internal static string GetTransformXsl()
		{
			// The stylesheet copies all nodes and attributes of the input. The values of
			// displayname and description attributes are treated as IDs and replaced by the text
			// of the matching resstr element in the document named by the resourcefile parameter,
			// which the caller must set and document() loads into $resourcexml.
			string strResourceXsl = @"<?xml version=""1.0""?>" + Environment.NewLine
 + @"<xsl:stylesheet version=""1.0"" xmlns:xsl=""http://www.w3.org/1999/XSL/Transform"">" + Environment.NewLine
 + @"<xsl:output encoding=""UTF-8"" indent=""yes"" method=""xml"" version=""1.0""   />" + Environment.NewLine
 + @"<xsl:param name=""resourcefile"" /><xsl:variable name=""resourcexml"" select=""document($resourcefile)"" />" + Environment.NewLine
 + @"<xsl:template match=""node()"" priority=""1"">" + Environment.NewLine
 + @"<xsl:copy>" + Environment.NewLine
 + @"<xsl:apply-templates select=""@*"" />" + Environment.NewLine
 + @"<xsl:apply-templates select=""node()"" />" + Environment.NewLine
 + @"</xsl:copy>" + Environment.NewLine
 + @"<!-- xsl:apply-templates / -->" + Environment.NewLine
 + @"</xsl:template>" + Environment.NewLine
 + @"<xsl:template match=""@*"" priority=""2"">" + Environment.NewLine
 + @"<xsl:variable name=""node"" select=""local-name()"" />" + Environment.NewLine
 + @"<xsl:copy/>" + Environment.NewLine
 + @"<xsl:choose>" + Environment.NewLine
 + @"<xsl:when test=""$node = 'displayname'"">" + Environment.NewLine
 + @"<xsl:call-template name=""substitute"">" + Environment.NewLine
 + @"<xsl:with-param name=""attr"" select=""$node""/>" + Environment.NewLine
 + @"<xsl:with-param name=""id"" select="".""/>" + Environment.NewLine
 + @"</xsl:call-template>" + Environment.NewLine
 + @"</xsl:when>" + Environment.NewLine
 + @"<xsl:when test=""$node = 'description'"">" + Environment.NewLine;
			// Each attribute is first copied and then written again by substitute or copynode
			// under the same name; in XSLT the later attribute replaces the earlier one, so the
			// written value is what remains.
			string strResourceXsl2 = @"<xsl:call-template name=""substitute"">" + Environment.NewLine
 + @"<xsl:with-param name=""attr"" select=""$node""/>" + Environment.NewLine
 + @"<xsl:with-param name=""id"" select="".""/>" + Environment.NewLine
 + @"</xsl:call-template>" + Environment.NewLine
 + @"</xsl:when>" + Environment.NewLine
 + @"<xsl:otherwise>" + Environment.NewLine
 + @"<xsl:call-template name=""copynode"">" + Environment.NewLine
 + @"<xsl:with-param name=""attr"" select=""$node""/>" + Environment.NewLine
 + @"</xsl:call-template>" + Environment.NewLine
 + @"</xsl:otherwise>" + Environment.NewLine
 + @"</xsl:choose>" + Environment.NewLine
 + @"</xsl:template>" + Environment.NewLine
 + @"<xsl:template name=""substitute"" priority=""3"">" + Environment.NewLine;
			// In substitute, a non-empty ID with a resstr whose id equals it gives the resource
			// text. A non-empty ID without a match, or whose resstr text is empty, keeps the ID
			// itself, and an empty attribute is copied unchanged.
			string strResourceXsl3 = @"<xsl:param name=""id"" />" + Environment.NewLine
 + @"<xsl:param name=""attr"" />" + Environment.NewLine
 + @"<xsl:choose>" + Environment.NewLine
 + @"<xsl:when test=""$id != ''"">" + Environment.NewLine
 + @"<xsl:variable name=""resstr"" select=""$resourcexml/resource/resstr[@id=$id]"" />" + Environment.NewLine
 + @"<xsl:attribute name=""{$attr}"">" + Environment.NewLine
 + @"<xsl:choose>" + Environment.NewLine
 + @"<xsl:when test=""$resstr != ''"">" + Environment.NewLine
 + @"<xsl:value-of select=""$resstr""/>" + Environment.NewLine
 + @"</xsl:when>" + Environment.NewLine
 + @"<xsl:otherwise>" + Environment.NewLine
 + @"<xsl:value-of select=""$id""/>" + Environment.NewLine
 + @"</xsl:otherwise>" + Environment.NewLine
 + @"</xsl:choose>" + Environment.NewLine
 + @"</xsl:attribute>" + Environment.NewLine
 + @"</xsl:when>" + Environment.NewLine
 + @"<xsl:otherwise>" + Environment.NewLine
 + @"<xsl:copy/>" + Environment.NewLine
 + @"</xsl:otherwise>" + Environment.NewLine
 + @"</xsl:choose>" + Environment.NewLine
 + @"</xsl:template>" + Environment.NewLine;

			string strResourceXsl4 = @"<xsl:template name=""copynode"" priority=""4"">" + Environment.NewLine
 + @"<xsl:param name=""attr"" />" + Environment.NewLine
 + @"<xsl:attribute name=""{$attr}"">" + Environment.NewLine
 + @"<xsl:value-of select="".""/>" + Environment.NewLine
 + @"</xsl:attribute>" + Environment.NewLine
 + @"</xsl:template>" + Environment.NewLine
 + @"</xsl:stylesheet>" + Environment.NewLine;

			// The four parts are only joined here; splitting them changes nothing in the
			// stylesheet text.
			return strResourceXsl + strResourceXsl2 + strResourceXsl3 + strResourceXsl4;

		}


	}
}
