/*
 * Shared error and localisation helpers. Resource text is looked up by number under a "str" key in
 * the current UI culture, and the %0, %1 and later placeholders are filled by position. RaiseError
 * wraps the result in an mrgException tagged with the module source string and the entry
 * assembly's version. CheckIfFileExists either reports a missing path or raises through
 * RaiseError, and SetLocale changes the UI culture used by later lookups.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using Migrator;


namespace mrg
{
    internal static class modErrorHandling
    {
        //this is how error raised will show on the caller page
        public const string ERR_SRC_STRING = "dmsMrg";
        public const int MAX_PATH = 256;

        /// <summary>
        /// Decides how a failed check reacts; in CheckIfFileExists only ThrowException raises, and
        /// SaveAndcontinue behaves like IgnoreAndContinue.
        /// </summary>
        internal enum ErrorModeEnum
        {
            ThrowException = 0,
            IgnoreAndContinue,
            SaveAndcontinue
        }

        /// <summary>
        /// Selects whether CheckIfFileExists tests for a directory or for a file.
        /// </summary>
        internal enum FileAttribute
        {
            Directory = 0,
            Normal = 1
        }

        //constants for GetLocale
        private const int LANG_ENGLISH = 0x09;

        //constants for FormatMessage
        private const int FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100;
        private const int FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000;
        private const int FORMAT_MESSAGE_FROM_HMODULE = 0x00000800;
        private const int FORMAT_MESSAGE_FROM_STRING = 0x00000400;
        private const int FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        private const int FORMAT_MESSAGE_MAX_WIDTH_MASK = 0x000000FF;
        private const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200;
        private const int FORMAT_MESSAGE_TEXT_LEN = 160;

        internal enum LoadLibraryExFlags
        {
            DONT_RESOLVE_DLL_REFERENCES = 0x00000001,
            LOAD_LIBRARY_AS_DATAFILE = 0x00000002,
            LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008
        }

        internal static void Throw(int plNumber, string psSource, string psDescription)
        {
            throw new mrgException(plNumber, psSource, psDescription);
        }

        //Error handling
        internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib)
        {
            // The two-argument form never throws; it only reports whether the path exists.
            return CheckIfFileExists(psFileName, peFileAttrib, ErrorModeEnum.IgnoreAndContinue);
        }

        internal static bool CheckIfFileExists(string psFileName, FileAttribute peFileAttrib, ErrorModeEnum peErrorMode)
        {
            bool lbValid = false;

            lbValid = true;

            // Only a non-empty, whitespace-only name returns early, and it does not raise even in
            // ThrowException mode. Null and empty names go on to the existence check, which
            // reports false for them.
            if (!String.IsNullOrEmpty(psFileName) && psFileName.Trim().Length == 0)
            {
                return false;
                // invalid input file name
            }

            if (peFileAttrib == FileAttribute.Directory)
            {
                // valid directory
                lbValid = System.IO.Directory.Exists(psFileName);
            }
            else
            {
                lbValid = System.IO.File.Exists(psFileName);
            }

            if (!lbValid)
            {
                // The path becomes the %0 argument of the message; a missing directory raises
                // errDirCreationFailed and a missing file raises errFileOpenFailed.
                if (peErrorMode == ErrorModeEnum.ThrowException)
                {
                    if (peFileAttrib == FileAttribute.Directory)
                    {
                        RaiseError((int)ErrNumEnum.errDirCreationFailed, "CheckIfFileExists", new string[] { psFileName });
                    }
                    else
                    {
                        RaiseError((int)ErrNumEnum.errFileOpenFailed, "CheckIfFileExists", new string[] { psFileName });
                    }
                }
            }
            // valid file name

            return lbValid;
        }
        /// <summary>
        /// Added method for LCID from locale
        /// </summary>
        /// <param name="psLocale">locale name</param>
        /// <returns>LCID corresponding to locale</returns>
        /// <remarks></remarks>
        internal static int GetLCIDFromLocale(string psLocale)
        {
            int liLCID = 0;

            string lsLCID = "";
            try
            {
                // An empty locale or a missing language file only sets 1033 and does not return.
                // If the file is missing, Load then throws and the catch returns 1033.
                if (String.IsNullOrEmpty(psLocale))
                {
                    liLCID = 1033;
                }

                string lsLanguageFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\RENRATO\Common\Languages.xml";

                if (CheckIfFileExists(lsLanguageFilePath, FileAttribute.Normal) == false)
                {
                    liLCID = 1033;
                }

                XmlDocument loXmlDoc = new XmlDocument();
                loXmlDoc.Load(lsLanguageFilePath);

                // The culture name goes inside double quotes in the XPath, so a name containing a
                // double quote makes the query throw. A missing LCID attribute or an unparsable
                // number ends the same way, with 1033.
                XmlNode loNode = loXmlDoc.SelectSingleNode("/SupportedLanguages/Language[@Culture=" + '"' + psLocale + '"' + "]");
                if (loNode != null)
                {
                    lsLCID = loNode.Attributes.GetNamedItem("LCID").InnerText;
                    loNode = null;
                }
                // If no Language element matches, lsLCID stays empty and the result is liLCID as
                // it stands, which is 0 for a non-empty, unknown locale.
                if (lsLCID.Length != 0)
                {
                    liLCID = Int32.Parse(lsLCID);
                }
            }
            catch
            {
                return 1033;
            }

            return liLCID;
        }
        /// <summary>
        /// This Function is added to Set the Locale passed to read resource strings as per this Locale
        /// </summary>
        /// <param name="psLangId">culture name</param>
        /// <remarks>Sets the thread UI culture</remarks>
        internal static void SetLocale(string psLangId)
        {
            // An unknown or null culture name makes the constructor throw, and the catch leaves
            // the UI culture unchanged. Only CurrentUICulture is set, so formats read through
            // CurrentCulture, as in modGeneral.GetDecimalSeparator, stay as they were.
            try
            {
                System.Globalization.CultureInfo loCultureInfo;
                loCultureInfo = new System.Globalization.CultureInfo(psLangId);


                if (loCultureInfo != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = loCultureInfo;
                }
            }
            catch
            {
                //silently fail without afecting processing
            }
        }

        internal static string GetTextFromResource(int plErrorNum)
        {
            string lsText = string.Empty;

            // The key is "str" plus the decimal number, e.g. 61441 gives "str61441"; the lookup
            // uses the current UI culture and yields null when no such string exists.
            return Migrator.Strings.ResourceManager.GetString("str" + plErrorNum.ToString());
        }

        /// <summary>
        /// Replaces %0 with the first parameter, %1 with the second and so on, e.g. ("Table %0 has
        /// %1 rows", "A", "3") gives "Table A has 3 rows". On any exception the unformatted string
        /// is returned.
        /// </summary>
        internal static string Sprintf(string psFormatStr, params string[] psParams)
        {
            string lsMessage = psFormatStr;
            try
            {
                int liVarNum = 0;
                foreach (string loParam in psParams)
                {
                    lsMessage = lsMessage.Replace("%" + liVarNum.ToString(), loParam);
                    liVarNum += 1;
                }
            }
            catch
            {
                lsMessage = psFormatStr;
            }

            return lsMessage;
        }


        /// <summary>
        /// Falls back to psDefault when the resource is missing or empty, and returns an empty
        /// string if the lookup or substitution throws.
        /// </summary>
        internal static string GetStringEx(int plResourceId, string psDefault, params string[] psParams)
        {
            string functionReturnValue = string.Empty;
            string lsText = string.Empty;

            try
            {
                lsText = GetTextFromResource(plResourceId);
                if (string.IsNullOrEmpty(lsText))
                    lsText = psDefault;

                int liVarNum = 0;

                foreach (string loParam in psParams)
                {
                    lsText = lsText.Replace("%" + liVarNum.ToString(), loParam);
                    liVarNum += 1;
                }

                functionReturnValue = lsText;
            }
            catch
            {
                functionReturnValue = "";
            }

            return functionReturnValue;
        }

        /// <summary>
        /// There is no default text here: a missing resource gives an empty string. The loop casts
        /// each argument to string, so a non-string argument throws InvalidCastException, and
        /// nothing catches it.
        /// </summary>
        internal static string GetString(int plResourceId, params object[] psParams)
        {
            string functionReturnValue = string.Empty;
            string lsText = string.Empty;

            lsText = GetTextFromResource(plResourceId);
            int liVarNum = 0;

            if (lsText != null)
            foreach (string loParam in psParams)
            {
                lsText = lsText.Replace("%" + liVarNum.ToString(), loParam);
                liVarNum += 1;
            }


            return lsText ?? string.Empty;
        }

        internal static void RaiseError(int plErrorNumber, string psSource, params string[] psParams)
        {
            string lsMessage = GetTextFromResource(plErrorNumber);
            int liVarNum = 0;

            string desc = lsMessage;
            foreach (string loParam in psParams)
            {
                desc = desc.Replace("%" + liVarNum.ToString(), loParam);
                liVarNum += 1;
            }
            lsMessage = desc;

            // The error number is combined by bitwise OR with CtlOBJHandlingError. The source
            // reads "dmsMrg=> [Err:" plus the number, then "][Ver:" plus the entry assembly's
            // version and "]".
            Throw((int)ErrorControlValues.CtlOBJHandlingError | plErrorNumber,
                    ERR_SRC_STRING + "=> [Err:" + plErrorNumber + "][Ver:" + Assembly.GetEntryAssembly().GetName().Version.ToString() + "]",
                    lsMessage
                    );
        }
    }
}
