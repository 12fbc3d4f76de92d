using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;

namespace Renrato.Common
{
	internal static class modErrorHandling
	{
		internal enum FileAttribute
		{
			Directory = 0,
			Normal = 1
		}
		#region Enums

		internal enum ErrorModeEnum {
			ThrowException = 0,
			IgnoreAndContinue = 1,
			SaveAndcontinue = 2
		}

		#endregion

		// this is the root node for multilanguage handling
		public const string LANG_XML_ROOT_NODE = "UILanguages";

		private const int MAX_PATH = 256;

		// this value doesn't exists in .Net should be set to en-US
		public const int LANG_ENGLISH = 0x09;

		// default locale for windows
		public const string DEFAULT_LOCALE = "en-US";
		// if the errors are only from dev. then we will use this constant
		public const string ERR_SRC_STRING = "ptn";

		#region Raise/Log Error Functions

		/// <summary>capabilty to do loging reserved for version 2.x, the return value should not be evaluated since this is not implemented</summary>
		/// <param name="plErrNumber"></param> <param name="psErrSource"></param> <param name="psErrDescription"></param>
		/// <returns></returns>
		internal static bool LogError(int plErrNumber, string psErrSource, string psErrDescription)
		{
			return false;
		}
		#endregion

		/// <summary> Returns the multilanguage error text for the error code psErrorNum.
		///			  As a future enhancement this can be changed to return the error based on the locale</summary>
		/// <param name="plErrorNum"></param>
		/// <returns></returns>
		internal static string GetTextFromResource(int plErrorNum)
		{
			return Wkfdesigner.Strings.ResourceManager.GetString("str" + plErrorNum.ToString());
		}

		internal static string Sprintf(string psFormatStr, params string[] psParams)
		{
			String str          = psFormatStr;
			Int32  iPos         = 0;
			foreach (String sParam in psParams)
			{
				str = str.Replace("%" + iPos.ToString(), sParam);
				++ iPos;
			}

		    return str;
		}

	    internal static string GetStringEx(int plResourceId, string psDefault, params string[] psParams)
	    {
	        string str = GetTextFromResource(plResourceId);
	        if (string.IsNullOrEmpty(str))
	        {
	            str = psDefault;
	        }

	        int num = 0;
	        foreach (string psParam in psParams)
	        {
	            str = str.Replace("%" + num.ToString(), psParam);
	            ++num;
	        }
	        return str;
	    }

		/// <summary> Returns formated multilanguage text for resource id plResourceId.
		///			  Every occurance in message will be replaced</summary>
		/// <param name="plResourceId">Resource message id</param>
		/// <param name="psParams">List of parameter to be replaced</param>
		/// <returns>Resource</returns>
		internal static string GetString(int plResourceId,params string[] psParams)
		{
			String str          = GetTextFromResource(plResourceId);
			Int32  iPos         = 0;
			if (str != null)
			foreach (String sParam in psParams)
			{
				str = str.Replace("%" + iPos.ToString(), sParam);
				++ iPos;
			}

			
		    return str;
		}


		/// <summary> Builds the error text for a system error.</summary>

		/// <param name="plErrorNumber">Error number corresponding to projects resource files or 
		///	 Native System error number</param>
		/// <param name="psSource">Rules engine identifier or native error source</param>
		/// <param name="psParams">optional Strings</param>
		internal static void RaiseError(int plErrorNumber, string psSource, params string[] psParams)
		{
			string        sTextFromResource = GetTextFromResource(plErrorNumber);
			String str              = sTextFromResource;
			Int32           iPos              = 0;
			foreach (String sParam in psParams)
			{
				str = str.Replace("%" + iPos.ToString(), sParam);
				++ iPos;
			}
		}
        private static string StripNullTerminator(string psCP)
        {
            return psCP.TrimEnd(new char[1]);
        }

        private static Int32 GetPrimaryLangID(int pLCID)
        {
            return (pLCID & 0x3ff); 
        }

        /// <summary> Returns a locale name (i.e., en-us) from an LCID</summary>
        /// <param name="plLCID"></param> 
        /// <returns></returns>
        internal static string GetLocaleFromLCID(int plLCID)
        {

            string sLocale = string.Empty;
            string sCultureName = string.Empty;

            if (plLCID == 0)
                sLocale = DEFAULT_LOCALE;

            String sLanguageFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\RENRATO\Common\Languages.xml";
            // Check if the file exists, if yes proceed to get the right language code

            if (!CheckIfFileExists(sLanguageFile,FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
                return DEFAULT_LOCALE;

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(sLanguageFile);

            XmlNode tNode = xDoc.SelectSingleNode("/SupportedLanguages/Language[@LCID=\"" + plLCID.ToString() + "\"]");

            if (tNode != null)
                sCultureName = tNode.Attributes.GetNamedItem("Culture").InnerText;

            if (sCultureName.Length != 0)
                sLocale = sCultureName;

            return sLocale;
        }

        /// <summary>Returns the LCID for a locale name (i.e., en-US) as listed in the language file</summary>
        /// <returns>int</returns>
        internal static int GetLCIDFromLocale(string psLocale)
        {
            int iLCID = 0;

            string sCultureName = string.Empty;

            if (string.IsNullOrEmpty(psLocale))
                iLCID = 1033;

            String sLanguageFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\RENRATO\Common\Languages.xml";
            // Check if the file exists, if yes proceed to get the right language code

            if (!CheckIfFileExists(sLanguageFile, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue))
                return 1033;

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(sLanguageFile);

            XmlNode tNode = xDoc.SelectSingleNode("/SupportedLanguages/Language[@Culture=\"" + psLocale + "\"]");

            if (tNode != null)
                sCultureName = tNode.Attributes.GetNamedItem("LCID").InnerText;

            if (sCultureName.Length != 0)
                int.TryParse(sCultureName, out iLCID);

            return iLCID;
        }


        /// <summary>Application defined CurrentUICulture for 2.1.x </summary>
        internal static void SetLocale(String psLangId)
        {
            try
            {
                CultureInfo oNewCI;
                oNewCI = oNewCI = new CultureInfo(psLangId);
                if (oNewCI != null)
                    Thread.CurrentThread.CurrentUICulture = oNewCI;
            }
            catch
            {
            }
        }

		/// <summary> Returns the current culture's LCID. Don't use this if you want the LCID in the current user context.</summary>
		/// <returns>int</returns>
		internal static int GetCurrentInstanceLCID()
		{
			return Thread.CurrentThread.CurrentCulture.LCID;
		}
		
		/// <summary> Determines if a file or directory exists. The second parameter describes the type</summary>
        /// <param name="psFileName"></param>
        /// <param name="peFileAttrib"></param>
		/// <returns></returns>
		internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib)
		{
			return CheckIfFileExists(psFileName, peFileAttrib, ErrorModeEnum.IgnoreAndContinue);
		}

        /// <summary> Determines if a file or directory exists. The second parameter describes the type</summary>
        /// <param name="psFileName">File name</param>
        /// <param name="peFileAttrib"></param>
        /// <param name="peErrorMode"></param>
        /// <returns></returns>
        internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib, ErrorModeEnum peErrorMode)
		{
            bool bRet = false;
            bRet = true;
            // check for invalid filename (whitespace only)
            if (!string.IsNullOrEmpty(psFileName) && psFileName.Trim().Length == 0)
				return false;
			if (peFileAttrib == FileAttribute.Directory)
				bRet = Directory.Exists(psFileName);
			else
				bRet = File.Exists(psFileName);

			if (!bRet && peErrorMode == ErrorModeEnum.ThrowException)
			{
				if (peFileAttrib == FileAttribute.Directory)
					RaiseError(8193, "CheckIfFileExists",psFileName);
				else
					RaiseError(8192, "CheckIfFileExists",psFileName);
			}
			return bRet;
		}

		internal static string StripPathSeperatorFromRight(string psFileName, string psPathSeperator)
		{
			return psFileName.TrimEnd(psPathSeperator.ToCharArray());
		}

		/// <summary>This function locates the language specific (ie. at407.xml) resource file in the LCID folder beside the assembly</summary> 
		/// <param name="piLCID">Four digit number to indicate resource instance requested</param>
		/// <returns></returns>
		internal static string GetXmlResourceInstance(int piLCID)
		{
            string sReturn = string.Empty;
			string sHexLCID     = piLCID.ToString("X");
			string sHexLCIDMain = GetPrimaryLangID(piLCID).ToString("X");

            if (sHexLCIDMain == (0x09).ToString())
            {
                sReturn = null;
                return sReturn;
            }

            string sFileName    = "at" + sHexLCID + ".xml" ;
            if (!CheckIfFileExists(Path.GetDirectoryName(Assembly.GetAssembly(typeof(modErrorHandling)).Location) + @"\" + piLCID.ToString() + @"\" + sFileName , FileAttribute.Normal))
            {
                sFileName = "at" + sHexLCIDMain + ".xml";

                if (!CheckIfFileExists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + piLCID.ToString() + @"\" + sFileName, FileAttribute.Normal))
                {
                    sReturn = null;
                }
                else
                {
                    sReturn = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + piLCID.ToString() + @"\" + sFileName;
                }
            }
            else
            {
                sReturn = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + piLCID.ToString() + @"\" + sFileName;
            }

		    return sReturn;
		}

        internal static string GetTransformXsl()
        {
            string sTransformXsl = 
                    "<?xml version=\"1.0\"?>" + Environment.NewLine +
                    "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" + Environment.NewLine +
                    "<xsl:output encoding=\"UTF-8\" indent=\"yes\" method=\"xml\" version=\"1.0\"   />" + Environment.NewLine +
                    "<xsl:param name=\"resourcefile\" />" +
                    "<xsl:variable name=\"resourcexml\" select=\"document($resourcefile)\" />" + Environment.NewLine +
                    "<xsl:template match=\"node()\" priority=\"1\">" + Environment.NewLine +
                    "<xsl:copy>" + Environment.NewLine +
                    "<xsl:apply-templates select=\"@*\" />" + Environment.NewLine +
                    "<xsl:apply-templates select=\"node()\" />" + Environment.NewLine +
                    "</xsl:copy>" + Environment.NewLine +
                    "<!-- xsl:apply-templates / -->" + Environment.NewLine +
                    "</xsl:template>" + Environment.NewLine +
                    "<xsl:template match=\"@*\" priority=\"2\">" + Environment.NewLine +
                    "<xsl:variable name=\"node\" select=\"local-name()\" />" + Environment.NewLine +
                    "<xsl:copy/>" + Environment.NewLine +
                    "<xsl:choose>" + Environment.NewLine +
                    "<xsl:when test=\"$node = 'displayname'\">" + Environment.NewLine +
                    "<xsl:call-template name=\"substitute\">" + Environment.NewLine +
                    "<xsl:with-param name=\"attr\" select=\"$node\"/>" + Environment.NewLine +
                    "<xsl:with-param name=\"id\" select=\".\"/>" + Environment.NewLine +
                    "</xsl:call-template>" + Environment.NewLine +
                    "</xsl:when>" + Environment.NewLine +
                    "<xsl:when test=\"$node = 'description'\">" + Environment.NewLine;

            sTransformXsl += "<xsl:call-template name=\"substitute\">" + Environment.NewLine +
                    "<xsl:with-param name=\"attr\" select=\"$node\"/>" + Environment.NewLine +
                    "<xsl:with-param name=\"id\" select=\".\"/>" + Environment.NewLine +
                    "</xsl:call-template>" + Environment.NewLine +
                    "</xsl:when>" + Environment.NewLine +
                    "<xsl:otherwise>" + Environment.NewLine +
                    "<xsl:call-template name=\"copynode\">" + Environment.NewLine +
                    "<xsl:with-param name=\"attr\" select=\"$node\"/>" + Environment.NewLine +
                    "</xsl:call-template>" + Environment.NewLine +
                    "</xsl:otherwise>" + Environment.NewLine +
                    "</xsl:choose>" + Environment.NewLine +
                    "</xsl:template>" + Environment.NewLine +
                    "<xsl:template name=\"substitute\" priority=\"3\">" + Environment.NewLine;

            sTransformXsl +=
                    "<xsl:param name=\"id\" />" + Environment.NewLine +
                    "<xsl:param name=\"attr\" />" + Environment.NewLine +
                    "<xsl:choose>" + Environment.NewLine +
                    "<xsl:when test=\"$id != ''\">" + Environment.NewLine +
                    "<xsl:variable name=\"resstr\" select=\"$resourcexml/resource/resstr[@id=$id]\" />" + Environment.NewLine +
                    "<xsl:attribute name=\"{$attr}\">" + Environment.NewLine +
                    "<xsl:choose>" + Environment.NewLine +
                    "<xsl:when test=\"$resstr != ''\">" + Environment.NewLine +
                    "<xsl:value-of select=\"$resstr\"/>" + Environment.NewLine +
                    "</xsl:when>" + Environment.NewLine +
                    "<xsl:otherwise>" + Environment.NewLine +
                    "<xsl:value-of select=\"$id\"/>" + Environment.NewLine +
                    "</xsl:otherwise>" + Environment.NewLine +
                    "</xsl:choose>" + Environment.NewLine +
                    "</xsl:attribute>" + Environment.NewLine +
                    "</xsl:when>" + Environment.NewLine +
                    "<xsl:otherwise>" + Environment.NewLine +
                    "<xsl:copy/>" + Environment.NewLine +
                    "</xsl:otherwise>" + Environment.NewLine +
                    "</xsl:choose>" + Environment.NewLine +
                    "</xsl:template>" + Environment.NewLine;

            sTransformXsl += "<xsl:template name=\"copynode\" priority=\"4\">" + Environment.NewLine +
                    "<xsl:param name=\"attr\" />" + Environment.NewLine +
                    "<xsl:attribute name=\"{$attr}\">" + Environment.NewLine +
                    "<xsl:value-of select=\".\"/>" + Environment.NewLine +
                    "</xsl:attribute>" + Environment.NewLine +
                    "</xsl:template>" + Environment.NewLine +
                    "</xsl:stylesheet>" + Environment.NewLine;

            return sTransformXsl;
        }
	}
}
