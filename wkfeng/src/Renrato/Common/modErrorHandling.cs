/*
 * Provides localization and file helpers: it looks up resource strings by number and fills their
 * %n placeholders, maps between LCIDs and culture names through a Languages.xml file in the common
 * program files folder, and switches the thread's UI culture. It also checks whether files or
 * directories exist, and finds per-language XML resource files beside the assembly. It builds an
 * XSLT that rewrites displayname and description attributes using strings from a resource XML. The
 * only shared state is the thread culture: SetLocale sets CurrentUICulture, and the
 * ResourceManager lookup in GetTextFromResource reads it.
 */
using System;
using System.Text;
using WkfHelper;
using System.Xml;
namespace Renrato.Common
{
	static class modErrorHandling
	{
		#region "Constants"
		//--------------------------- XML processing file constants
		public const string LANG_XML_ROOT_NODE = "UILanguages";
		private const int MAX_PATH = 256;
		/// <summary>
		/// GetXmlResourceInstance compares this value's decimal text with the hex text of a primary
		/// language id; 9 is spelled "9" in both bases, so LCID 1033 (primary id 9) matches.
		/// </summary>
		public const int LANG_ENGLISH = 9; // Primary language
		/// <summary>
		/// GetLocaleFromLCID returns this when Languages.xml is missing, or when it is given LCID 0
		/// and finds no match.
		/// </summary>
		public const string DEFAULT_LOCALE = "en-US";
		
		public const string ERR_SRC_STRING = "ptn";
		//--------------------------- End XML processing file constants
		#endregion
		
		#region "Enums"
		internal enum ErrorModeEnum
		{
			/// <summary>
			/// In CheckIfFileExists only ThrowException changes behaviour; IgnoreAndContinue and
			/// SaveAndcontinue both just return the result.
			/// </summary>
			ThrowException,
			IgnoreAndContinue,
			SaveAndcontinue
		}
		
		internal enum FileAttribute
		{
			/// <summary>
			/// Directory makes CheckIfFileExists call Directory.Exists; Normal makes it call
			/// File.Exists.
			/// </summary>
			Directory,
			Normal
		}
		#endregion
		
		#region "API Declares"
		/// <summary>
		/// Return true if it was able to log the error, else false
		/// </summary>
		/// <param name="plErrNumber"></param>
		/// <param name="psErrSource"></param>
		/// <param name="psErrDescription"></param>
		/// <returns></returns>
		internal static bool LogError(int plErrNumber, string psErrSource, string psErrDescription)
		{
			return false;
		} // End Function LogError
		#endregion
		
		#region "Public methods"
		
		/// <summary>
		/// Used to get the internationalized error description from the .resx file
		/// </summary>
		/// <param name="plErrorNum"></param>
		/// <returns></returns>
		internal static string GetTextFromResource(int plErrorNum)
		{
			string strError = string.Empty;
			// The key is "str" plus the decimal number, so 1001 looks up "str1001".
			// ResourceManager.GetString uses the current UI culture and returns null for a missing
			// key.
			strError = wkfeng.Strings.ResourceManager.GetString("str" + plErrorNum.ToString());
			return strError;
		}
		
		// string = sprintf(formatstring, args)
		internal static string Sprintf(string psFormatStr, params string[] psParams)
		{
			string returnStr = psFormatStr;
			int i = 0;
			// Each parameter replaces the marker for its index, so "Hello %0 from %1" with ("A",
			// "B") gives "Hello A from B". Markers with no matching parameter stay in the text as
			// they are.
			foreach (string item in psParams)
			{
				returnStr = returnStr.Replace("%" + i.ToString(), item);
				i++;
			}
			
			return returnStr;
		}
		
		internal static string GetStringEx(int plResourceId, string psDefault, params string[] psParams)
		{
			string returnStr;
			returnStr = string.Empty;
			
			returnStr = GetTextFromResource(plResourceId);
			// A missing or empty resource falls back to psDefault, and that text then gets the
			// same %n substitution.
			if (string.IsNullOrEmpty(returnStr))
			{
				returnStr = psDefault;
			}
			int i = 0;
			foreach (string item in psParams)
			{
				returnStr = returnStr.Replace("%" + i.ToString(), item);
				i++;
			}
			
			return returnStr;
		}
		
		/// <summary>
		/// string message = GetString(CErrorNumbers.SomeError, psParam);
		/// </summary>
		/// <param name="plResourceId"></param>
		/// <param name="psParams"></param>
		/// <returns></returns>
		internal static string GetString(int plResourceId, params string[] psParams)
		{
			string returnStr;
			returnStr = string.Empty;
			
			returnStr = GetTextFromResource(plResourceId);
			int i = 0;
			// The null check guards only the loop, so a missing resource is handed back to the
			// caller as null.
			if (returnStr != null)
			foreach (string item in psParams)
			{
				returnStr = returnStr.Replace("%" + i.ToString(), item);
				i++;
			}
			
			return returnStr;
		}
		
		/// <summary>
		/// Builds the error text for the given error number and parameters.
		/// </summary>
		/// <param name="plErrorNumber"></param>
		/// <param name="psSource"></param>
		/// <param name="psParams"></param>
		internal static void RaiseError(int plErrorNumber, string psSource, params string[] psParams)
		{
			// Uses the same "str" key scheme and %n substitution as GetString.
			string strError = GetTextFromResource(plErrorNumber);
			
			int i = 0;
			if (strError != null)
			foreach (string item in psParams)
			{
				strError = strError.Replace("%" + i.ToString(), item);
				i++;
			}
		}
		#endregion
		
		#region "Private methods"
		private static string StripNullTerminator(string psCP)
		{
			// Removes every trailing '\0', so "abc\0\0" becomes "abc"; null characters earlier in
			// the string are kept.
			return psCP.TrimEnd('\0');
		}
		
		private static int GetPrimaryLangID(int pLCID)
		{
			// Keeps the low 10 bits of the LCID. For example, 1033 = 0x409 gives 0x009 = 9, and
			// 0x40C gives 0xC.
			return pLCID & 0x3ff;
		}
		
		internal static string GetLocaleFromLCID(int plLCID)
		{
			string language = string.Empty, returnLocale = string.Empty;
			// Zero seeds "en-US", and that value survives if the lookup finds nothing. A nonzero
			// LCID with no match returns an empty string.
			if (plLCID == 0)
			{
				language = DEFAULT_LOCALE;
			}
			string strLanguageFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\RENRATO\\Common\\Languages.xml";
			// If the file is absent, the XML is never read and DEFAULT_LOCALE is returned.
			if (!CheckIfFileExists(strLanguageFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
			{
				return DEFAULT_LOCALE;
			}
			
			System.Xml.XmlDocument cpXmlDoc = new System.Xml.XmlDocument();
			// Errors from loading or parsing the XML are not caught here and reach the caller.
			cpXmlDoc.Load(strLanguageFile);
			
			XmlNode tmpNode = cpXmlDoc.SelectSingleNode("/SupportedLanguages/Language[@LCID=\"" + plLCID.ToString() + "\"]");
			if (tmpNode != null)
			{
				// Each matching Language element must have a Culture attribute; otherwise
				// GetNamedItem returns null and reading InnerText throws.
				returnLocale = tmpNode.Attributes.GetNamedItem("Culture").InnerText;
			}
			
			if (returnLocale.Length > 0)
			{
				language = returnLocale;
			}
			return language;
		}
		
		internal static int GetLCIDFromLocale(string psLocale)
		{
			int language = 0;
			string returnLocale = string.Empty;
			// A null or empty locale seeds 1033, which is kept only if no element matches.
			if (string.IsNullOrEmpty(psLocale))
			{
				language = 1033;
			}
			string strLanguageFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\RENRATO\\Common\\Languages.xml";
			if (!CheckIfFileExists(strLanguageFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
			{
				return 1033;
			}
			
			System.Xml.XmlDocument cpXmlDoc = new System.Xml.XmlDocument();
			cpXmlDoc.Load(strLanguageFile);
			
			XmlNode tmpNode = cpXmlDoc.SelectSingleNode("/SupportedLanguages/Language[@Culture=\"" + psLocale + "\"]");
			if (tmpNode != null)
			{
				returnLocale = tmpNode.Attributes.GetNamedItem("LCID").InnerText;
			}
			
			if (returnLocale.Length > 0)
			{
				// If parsing fails, TryParse sets language to 0, which replaces the 1033 seed.
				int.TryParse(returnLocale, out language);
			}
			
			return language;
		}
		
		internal static void SetLocale(string psLangId)
		{
			try
			{
				System.Globalization.CultureInfo culture;
				// An unknown culture name makes the constructor throw; the empty catch swallows it
				// and leaves the UI culture unchanged. Only the UI culture changes, so resource
				// lookups follow it, but GetCurrentInstanceLCID does not.
				culture = new System.Globalization.CultureInfo(psLangId);
				if (culture != null)
				{
					// Sets the culture for the application context.
					System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
				}
			}
			catch
			{
			}
		} // End Sub SetLocale
		
		/// <summary>
		/// Returns the LCID of the current thread's culture.
		/// </summary>
		/// <returns></returns>
		internal static int GetCurrentInstanceLCID()
		{
			// Reads CurrentCulture, not the CurrentUICulture that SetLocale sets.
			return System.Threading.Thread.CurrentThread.CurrentCulture.LCID;
		}
		
		/// <summary>
		/// Checks if file/directory exists, without raising an error if it does not exist
		/// </summary>
		/// <param name="psFileName"></param>
		/// <param name="peFileAttrib"></param>
		/// <returns></returns>
		internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib)
		{
			return CheckIfFileExists(psFileName, peFileAttrib, ErrorModeEnum.IgnoreAndContinue);
		}
		
		/// <summary>
		/// Checks if file/directory exists.
		/// </summary>
		/// <param name="psFileName"></param>
		/// <param name="peFileAttrib"></param>
		/// <param name="peErrorMode"></param>
		/// <returns></returns>
		internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib, ErrorModeEnum peErrorMode)
		{
			bool returnVal = false;
			returnVal = true;
			// A name made only of whitespace returns false at once. Null and empty names fall
			// through to File.Exists or Directory.Exists, which return false for them.
			if (!string.IsNullOrEmpty(psFileName) && psFileName.Trim().Length == 0)
			{
				return false;
			}
			
			if (peFileAttrib == FileAttribute.Directory)
			{
				returnVal = System.IO.Directory.Exists(psFileName);
			}
			else
			{
				returnVal = System.IO.File.Exists(psFileName);
			}
			
			// For a missing path in ThrowException mode, RaiseError gets the path as its single %0
			// parameter, with an error number that depends on FileAttribute.
			if (!returnVal && peErrorMode == ErrorModeEnum.ThrowException)
			{
				if (peFileAttrib == FileAttribute.Directory)
				{
					RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CheckIfFileExists", psFileName);
				}
				else
				{
					RaiseError(modErrorNumbers.ERR_FILE_DOES_NOT_EXIST, "CheckIfFileExists", psFileName);
				}
			}
			return returnVal;
		}
		
		/// <summary>
		/// Strips any path seperator if the filename ends with a path seperator
		/// Also known as, the trimend() function
		/// </summary>
		/// <param name="psFileName"></param>
		/// <param name="psPathSeperator"></param>
		/// <returns></returns>
		internal static string StripPathSeperatorFromRight(string psFileName, string psPathSeperator)
		{
			// Each character of psPathSeperator counts as a separate character to trim, and all
			// trailing ones are removed, so "C:\dir\\" with "\" gives "C:\dir".
			return psFileName.TrimEnd(psPathSeperator.ToCharArray());
		}
		
		/// <summary>
		/// Returns the current LCID's XML resource instance, which is determined by the language.
		/// </summary>
		/// <param name="piLCID"></param>
		/// <returns>The complete path of the XML resource instance</returns>
		internal static string GetXmlResourceInstance(int piLCID)
		{
			System.Reflection.Assembly cpEngineAssembly;
			
			cpEngineAssembly = System.Reflection.Assembly.GetAssembly(typeof(modErrorHandling));
			
			string returnFile = string.Empty;
			// For 1036 this gives "40C", and the primary id gives "C"; the file names use hex,
			// while the folder name below uses the decimal LCID.
			string sttHexaDecLCID = piLCID.ToString("X");
			string sttHexaDecPrimaryLangId = GetPrimaryLangID(piLCID).ToString("X");
			// English needs no resource instance
			if (sttHexaDecPrimaryLangId == LANG_ENGLISH.ToString())
			{
				returnFile = null;
				return returnFile;
			}
			
			// The first candidate is <assembly folder>\1036\at40C.xml. If it is missing, the next
			// candidate is <assembly folder>\1036\atC.xml, still in the decimal full-LCID folder.
			// Null is returned when neither exists.
			string strFileName = "at" + sttHexaDecLCID + ".xml";
			if (!CheckIfFileExists(System.IO.Path.GetDirectoryName(cpEngineAssembly.Location) + "\\" + piLCID.ToString() + "\\" + strFileName, FileAttribute.Normal))
			{
				// Default away, just checked for the specific locale, didnt find it, lets check for the
				// primary language
				strFileName = "at" + sttHexaDecPrimaryLangId + ".xml";
				// Check if this file exists
				if (!CheckIfFileExists(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + piLCID.ToString() + "\\" + strFileName, FileAttribute.Normal))
				{
					returnFile = null;
				}
				else
				{
					returnFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + piLCID.ToString() + "\\" + strFileName;
				}
			}
			else
			{
				// GetExecutingAssembly here is the assembly that defines modErrorHandling, so this
				// is the same folder that was checked with cpEngineAssembly.
				returnFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + piLCID.ToString() + "\\" + strFileName;
			}
			return returnFile;
		}
		
		/// <summary>
		/// Returns the XSL which needs to be used to transform a resource XML to a
		/// customized Laguage spcific XML
		/// </summary>
		/// <returns></returns>
		internal static string GetTransformXsl()
		{
			// The stylesheet copies every node unchanged and sends each attribute to the
			// priority-2 template. It loads the XML named by the resourcefile parameter once
			// through document().
			string strXsl = "<?xml version=\"1.0\"?>" + 
				Environment.NewLine + 
				"<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" + 
				Environment.NewLine + 
				"<xsl:output encoding=\"UTF-8\" indent=\"yes\" method=\"xml\" version=\"1.0\"   />" + 
				Environment.NewLine + 
				"<xsl:param name=\"resourcefile\" /><xsl:variable name=\"resourcexml\" select=\"document($resourcefile)\" />" + 
				Environment.NewLine + 
				"<xsl:template match=\"node()\" priority=\"1\">" + 
				Environment.NewLine + 
				"<xsl:copy>" + 
				Environment.NewLine + 
				"<xsl:apply-templates select=\"@*\" />" + 
				Environment.NewLine + 
				"<xsl:apply-templates select=\"node()\" />" + 
				Environment.NewLine + 
				"</xsl:copy>" + 
				Environment.NewLine + 
				"<!-- xsl:apply-templates / -->" + 
				Environment.NewLine + 
				"</xsl:template>" + 
				Environment.NewLine + 
				"<xsl:template match=\"@*\" priority=\"2\">" + 
				Environment.NewLine + 
				"<xsl:variable name=\"node\" select=\"local-name()\" />" + 
				Environment.NewLine + 
				"<xsl:copy/>" + 
				Environment.NewLine + 
				"<xsl:choose>" + 
				Environment.NewLine + 
				"<xsl:when test=\"$node = 'displayname'\">" + 
				Environment.NewLine + 
				"<xsl:call-template name=\"substitute\">" + 
				Environment.NewLine + 
				"<xsl:with-param name=\"attr\" select=\"$node\"/>" + 
				Environment.NewLine + 
				"<xsl:with-param name=\"id\" select=\".\"/>" + 
				Environment.NewLine + 
				"</xsl:call-template>" + 
				Environment.NewLine + 
				"</xsl:when>" + 
				Environment.NewLine + 
				"<xsl:when test=\"$node = 'description'\">" + 
				Environment.NewLine;
			// The pieces break in the middle of templates, so they form valid XSL only when joined
			// in the order used in the return statement.
			string middle = "<xsl:call-template name=\"substitute\">" + 
				Environment.NewLine + 
				"<xsl:with-param name=\"attr\" select=\"$node\"/>" + 
				Environment.NewLine + 
				"<xsl:with-param name=\"id\" select=\".\"/>" + 
				Environment.NewLine + 
				"</xsl:call-template>" + 
				Environment.NewLine + 
				"</xsl:when>" + 
				Environment.NewLine + 
				"<xsl:otherwise>" + 
				Environment.NewLine + 
				"<xsl:call-template name=\"copynode\">" + 
				Environment.NewLine + 
				"<xsl:with-param name=\"attr\" select=\"$node\"/>" + 
				Environment.NewLine + 
				"</xsl:call-template>" + 
				Environment.NewLine + 
				"</xsl:otherwise>" + 
				Environment.NewLine + 
				"</xsl:choose>" + 
				Environment.NewLine + 
				"</xsl:template>" + 
				Environment.NewLine + 
				"<xsl:template name=\"substitute\" priority=\"3\">" + 
				Environment.NewLine;
			// For a non-empty id, the attribute value is looked up as
			// $resourcexml/resource/resstr[@id=$id], and the id itself is kept if the lookup is
			// empty. An empty id leaves the copied attribute as it is. Writing an attribute with
			// the same name as one already copied replaces that earlier attribute.
			string substituteTemplate = "<xsl:param name=\"id\" />" + 
				Environment.NewLine + 
				"<xsl:param name=\"attr\" />" + 
				Environment.NewLine + 
				"<xsl:choose>" + 
				Environment.NewLine + 
				"<xsl:when test=\"$id != ''\">" + 
				Environment.NewLine + 
				"<xsl:variable name=\"resstr\" select=\"$resourcexml/resource/resstr[@id=$id]\" />" + 
				Environment.NewLine + 
				"<xsl:attribute name=\"{$attr}\">" + 
				Environment.NewLine + 
				"<xsl:choose>" + 
				Environment.NewLine + 
				"<xsl:when test=\"$resstr != ''\">" + 
				Environment.NewLine + 
				"<xsl:value-of select=\"$resstr\"/>" + 
				Environment.NewLine + 
				"</xsl:when>" + 
				Environment.NewLine + 
				"<xsl:otherwise>" + 
				Environment.NewLine + 
				"<xsl:value-of select=\"$id\"/>" + 
				Environment.NewLine + 
				"</xsl:otherwise>" + 
				Environment.NewLine + 
				"</xsl:choose>" + 
				Environment.NewLine + 
				"</xsl:attribute>" + 
				Environment.NewLine + 
				"</xsl:when>" + 
				Environment.NewLine + 
				"<xsl:otherwise>" + 
				Environment.NewLine + 
				"<xsl:copy/>" + 
				Environment.NewLine + 
				"</xsl:otherwise>" + 
				Environment.NewLine + 
				"</xsl:choose>" + 
				Environment.NewLine + 
				"</xsl:template>" + 
				Environment.NewLine;
			// Rewrites the attribute under its own name with its current value, so attributes
			// other than displayname and description pass through unchanged.
			string end = "<xsl:template name=\"copynode\" priority=\"4\">" + 
				Environment.NewLine + 
				"<xsl:param name=\"attr\" />" + 
				Environment.NewLine + 
				"<xsl:attribute name=\"{$attr}\">" + 
				Environment.NewLine + 
				"<xsl:value-of select=\".\"/>" + 
				Environment.NewLine + 
				"</xsl:attribute>" + 
				Environment.NewLine + 
				"</xsl:template>" + 
				Environment.NewLine + 
				"</xsl:stylesheet>" + 
				Environment.NewLine;
			// With XslCompiledTransform, document($resourcefile) loads the file only when the
			// XsltSettings enable the document function, and the caller must supply resourcefile
			// as a parameter.
			return strXsl + middle + substituteTemplate + end;
		}
	#endregion
	} // End Module modErrorHandling
} // End Namespace
