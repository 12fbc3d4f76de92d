/*
 * Decides whether and how the text of a checked-in image is extracted, using settings cached when
 * a database object is assigned to DB. The DB setter calls CacheIndexingInfo, which reads feature
 * flags, the database adaptor's full-text support and registry values into fields. ExtractText
 * then checks those fields, the file-type mask through CanIndexFile and the size limits before it
 * extracts anything. An image that is not already a usable file on disk is written to a uniquely
 * named temp file, handed to ExtractFromIFilter, and the temp file is removed afterwards. Until DB
 * is assigned, on-machine extraction stays off and ExtractText returns null.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

using System.Globalization;
using dmsHelper;

namespace renvevex

{
    /// <summary>
    /// This is the indexer layer for DocMgt Server. Many other service components are indirectly using this
    /// layer to extract metadata and text content (using IFilter) from different file types.
    /// </summary>
    public class CIndexingService
    {
        /// The DB object is injected into the indexer when user chooses route option.
        /// It is possible that different users in same session use different DB objects,
        /// meaning different users may have difference indexing related settings.
        /// The indexing related registry settings have cached to performance optimization purpose.
        private CDB moDB;

        /// <summary>
        /// If its value is true, then text of full text indexing file would be automatically extracted and save in teh database.
        /// </summary>
        private bool mbAutoExtractDocText = false;

        /// <summary>
        /// Determines whether DocMgt server extracts the full text, only partial text or no text of a checked in file.
        /// </summary>
        private EnumExtractText meExtratctPartText;

        /// <summary>
        /// The limit of maximum file size of extracting partial file content.
        /// When file size is bigger than this limit, DocMgt Server will not extract partial file for the file.
        /// The limit is taken from the maximum BLOB size supported by the database adaptor.
        /// </summary>
        private int mlExtractTextFileLimit;

        /// <summary>
        /// Flag indicates whether to extract text of check-in file for full text indexing on user machine.
        /// </summary>
        private bool mbExtractTextOnMachine = false;

        /// <summary>
        /// Limitation of file size (unit is MB) for auto text extraction on machine.
        /// The file whose size is less than this size limitation could have its text automatically extracted,
        /// otherwise DMS does not extract text for the check-in file.
        /// </summary>
        private int mlExtractTextSizeLimitOnMachine;

        /// <summary>
        /// Determine whether DMS should extract text content from documents automatically during checkin.
        /// This option can be controlled by registry settings.
        /// </summary>
        public bool AutoExtractTextOnMachine
        {
            get
            {
                return mbExtractTextOnMachine;
            }
        }

        /// <summary>
        /// Return limit of file size for auto text extraction on machine.
        /// The file whose size is less than this size limitation could have its text automatically extracted,
        /// otherwise, Dms does not extract text for check-in file.
        /// The value is read from the registry of ExtractTextSizeLimitOnMachine; -1 means there is no limit.
        /// </summary>
        public int ExtractTextSizeLimitOnMachine
        {
            get
            {
                return mlExtractTextSizeLimitOnMachine;
            }
        }

        /// <summary>
        /// Determine how Dms Server process text part for full text indexing file.
        /// for details about different partial text process, please see EnumExtractText.
        /// </summary>
        public EnumExtractText ExtratctPartText
        {
            get
            {
                return meExtratctPartText;
            }
        }

        public CDB DB
        {
            get
            {
                return moDB;
            }
            set
            {
                moDB = value;
                // Only a non-null database refreshes the cached settings; assigning null keeps
                // whatever was read from the previous database.
                if (moDB != null)
                { CacheIndexingInfo(); }
            }
        }
        /// <summary>
        /// File type mask used during indexing
        /// </summary>
        private string msIndexFileTypeMask = string.Empty;

        /// <summary>
        /// Checks whether a file type can be indexed/ extracted
        /// </summary>
        /// <param name="psFileExt">The dot notation file extension</param>
        /// <returns>True if the document can be indexed</returns>
        public bool CanIndexFile(string psFileExt)
        {
            bool bRetVal = false;

            // A mask of "*" accepts every extension, even an empty one. Otherwise the mask looks
            // like ",pdf,doc," and the extension is wrapped in commas so only whole entries match:
            // "doc" finds ",doc," but "do" does not. The extension must be written as it is in the
            // mask, so "doc" and ".doc" are different entries. An empty extension, or an empty
            // mask before any database is assigned, gives false, and psFileExt must not be null
            // unless the mask is "*".
            if (msIndexFileTypeMask == "*")
            {
                bRetVal = true;
            }
            else if (psFileExt.Length > 0)
            {
                // IndexOf returns -1 when nothing is found, so adding 1 turns any found position
                // into a number above zero.
                if (msIndexFileTypeMask.IndexOf("," + psFileExt.ToLower() + ",", StringComparison.CurrentCultureIgnoreCase) + 1 > 0)
                { bRetVal = true; }
            }
            return bRetVal;
        }

        /// <summary>
        /// This method is used to extract the text content of the given image
        /// </summary>
        /// <param name="poImage">The given image file content to extract text from</param>
        /// <returns>The extracted text for the image</returns>
        public CImage ExtractText(CImage poImage)
        {
            // Each early return gives null, meaning no text was extracted. The checks, in order,
            // are on-machine extraction, the no-extract mode and the file type.
            if (!mbExtractTextOnMachine)
            {
                return null;
            }

            if (meExtratctPartText == EnumExtractText.eptNoExtract)
            {
                return null;
            }

            //Check whether given image can be indexed on the machine
            if (!CanIndexFile(poImage.SourceFileType))
            {
                return null;
            }

            CImage oExtractedTextImage = null;   //Context of the image containing extracted text
            string sTemp = string.Empty;
            int i = 0;
            string sHiddenTempFile = string.Empty;
            bool bFileCreatedLocally = false;


            // In partial-text mode the limit is the adaptor's maximum BLOB size in bytes, so a
            // larger image is skipped; -1 means no limit, as for the on-machine limit below.
            if (meExtratctPartText == EnumExtractText.eptExtractPartialText)
            {
                if (mlExtractTextFileLimit != -1 && poImage.ImageSize > mlExtractTextFileLimit)
                {
                    return oExtractedTextImage;
                }
            }

            // The on-machine limit is in MB and -1 means none. A limit of 5 allows up to 5,242,880
            // bytes, so a 6,000,000-byte image returns null.
            if (mlExtractTextSizeLimitOnMachine != -1 && poImage.ImageSize > (1024 * 1024 * mlExtractTextSizeLimitOnMachine))
            {
                return oExtractedTextImage;
            }


            // The source path is used directly only for a disk file without a decryption
            // certificate; every other image is first written out through ToDisk.
            if (poImage.FileSource == FileSourceEnum.fsDisk)
            {
                if (poImage.DecryptionCertificate == null)
                {
                    sTemp = poImage.SourceFilePath;
                }
            }

            if (string.IsNullOrEmpty(sTemp))
            {

                // The temp name is the temp folder, then the seconds since 1 January of the
                // current year written in hex, then a "%0" placeholder and the source type as the
                // extension, for example 1A2B3C%0.pdf.
                sHiddenTempFile = renvevex.basFileManagement.GetWindowsTempFolder("") + ((long)Math.Abs(modDateTime.UTCNow().Subtract(new DateTime(modDateTime.UTCNow().Year, 1, 1)).TotalSeconds)).ToString("X") + "%0." + poImage.SourceFileType;
                i = 0;
                // The first try drops the placeholder (1A2B3C.pdf). Later tries insert a counter,
                // giving 1A2B3C(1).pdf, then 1A2B3C(2).pdf, until no file with that name exists.
                do
                {
                    if (i == 0)
                    {
                        sTemp = sHiddenTempFile.Replace("%0", "");
                    }
                    else
                    {
                        sTemp = sHiddenTempFile.Replace("%0", "(" + i.ToString() + ")");
                    }
                    i++;

                }
                while (renvevex.basFileManagement.CheckIfFileExists(sTemp, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue));

                // From here on the path returned by ToDisk is used, and the flag records that this
                // method created the file.
                sTemp = poImage.ToDisk(sTemp);
                bFileCreatedLocally = true;
            }

            // An "eml" file is loaded as the result image itself instead of going through the
            // extractor. The temp copy is not deleted here; the result's AutoDelete flag is set
            // instead, and only when this method made the copy.
            if (poImage.SourceFileType == "eml")
            {
                oExtractedTextImage = new CImage();
                oExtractedTextImage.FromDisk(sTemp, "");
                oExtractedTextImage.AutoDelete = bFileCreatedLocally;//Auto delete the extracted text file only if the original file was saved on disk
            }
            else
            {
                // For other types the text is read into a new text image. A temp copy made here is
                // deleted afterwards, but a caller's own source file is never deleted.
                try
                {
                    oExtractedTextImage = ExtractFromIFilter(sTemp);
                }
                finally
                {
                    if (bFileCreatedLocally)
                    {
                        renvevex.basFileManagement.DeleteFileW(sTemp, FileAttribute.Normal);
                    }
                }
            }

            return oExtractedTextImage;
        }

        /// <summary>
        /// Used to extract text using Indexing IFilter interfaces as defined in
        ///  http://msdn.microsoft.com/library/default.asp?url=/library/en-us/indexsrv/html/ixufilt_5t61.asp
        /// </summary>
        /// <param name="psIndexFileName">Path of the file to extract text for</param>
        /// <returns>Context if the extracted text image</returns>
        private CImage ExtractFromIFilter(string psIndexFileName)
        {
            // The file length in bytes caps how much text the extractor may return, and that cap
            // is itself held at 536870912.
            int maxDataLen = (int)renvevex.basFileManagement.FileLenW(psIndexFileName);
            if (maxDataLen > 536870912)
            {
                maxDataLen = 536870912;
            }
            CImage oExtractedTextImage = new CImage();
            TextExtractor extractor = new TextExtractor();
            System.Text.StringBuilder textContent = extractor.ExtractText(psIndexFileName, maxDataLen);


            // The extracted text becomes a new image of type "txt".
            oExtractedTextImage.FromText(textContent.ToString(), "txt", "");

            return oExtractedTextImage;
        }

        /// <summary>
        /// Check whether DocMgtServer should auto extract file text content while user check in file.
        /// If feature of indexing document is not enabled, set all text extraction related variables to their default value.
        /// </summary>
        private void CacheIndexingInfo()
        {
            //When featire of indexing document is not enabled, set text extraction related variables to their default value. and return
            if (moDB.IsFeatureEnabled(FeatureTypeEnum.IndexDocument) == false)
            {
                // With document indexing disabled, the mode becomes eptNotset and on-machine
                // extraction is turned off, so ExtractText returns null for every image.
                meExtratctPartText = EnumExtractText.eptNotset;
                mbExtractTextOnMachine = false;
                mlExtractTextSizeLimitOnMachine = -1;
                return;
            }

            CRegistry oRegistry = new CRegistry();
            mbAutoExtractDocText = moDB.IsFeatureEnabled(FeatureTypeEnum.IndexDocumentTextOnCheckIn);
            IPersistContext oPersistContext = moDB;
            // Without full-text indexing in the database only partial text is kept, limited to the
            // adaptor's maximum BLOB size; with it, full text is extracted.
            if (oPersistContext.Adaptor().IsSupported(DBFeatureEnum.dbFullTextIndexing) == false)
            {
                mlExtractTextFileLimit = oPersistContext.Adaptor().MaxBLOBSize();
                meExtratctPartText = EnumExtractText.eptExtractPartialText;
            }
            else
            {
                meExtratctPartText = EnumExtractText.eptExtractFullText;
            }

            String regValue = oRegistry.GetValueForKey(RegKeysEnum.drkAutoExtractTextOnMachine, moDB.Session.ConfigFolder);
            // On-machine extraction is on when the registry value is missing or empty. Otherwise
            // "true" or "false" are accepted in any letter case, and anything else is read as an
            // integer, so "0" means off and "1" means on. A value that is not a number throws.
            if (string.IsNullOrEmpty(regValue))
            {
                mbExtractTextOnMachine = true;
            }
            else
            {
                if (!Boolean.TryParse(regValue, out mbExtractTextOnMachine))
                {
                    mbExtractTextOnMachine = Convert.ToBoolean(int.Parse(regValue));
                }
            }

            regValue = oRegistry.GetValueForKey(RegKeysEnum.drkExtractTextSizeLimitOnMachine, moDB.Session.ConfigFolder);
            // A missing size limit means no limit (-1). Any other value must be a whole number of
            // MB, or Convert.ToInt32 throws.
            if (string.IsNullOrEmpty(regValue))
            {
                mlExtractTextSizeLimitOnMachine = -1;
            }
            else
            {
                mlExtractTextSizeLimitOnMachine = Convert.ToInt32(regValue);
            }


            // The file-type mask is prepared for CanIndexFile: it is lower-cased, its spaces are
            // removed and it is wrapped in commas, so " PDF, Doc" becomes ",pdf,doc,". An empty
            // value, or "*", means every type.
            msIndexFileTypeMask = oRegistry.GetValueForKey(RegKeysEnum.drkIndexFileType, moDB.Session.ConfigFolder).Trim();
            if (msIndexFileTypeMask.Length > 0)
            {
                if (msIndexFileTypeMask != "*")
                {
                    msIndexFileTypeMask = "," + msIndexFileTypeMask.ToLower().Replace(" ", "") + ",";
                }
            }
            else
            {
                msIndexFileTypeMask = "*";  //Means we will index all files
            }
            regValue = oRegistry.GetValueForKey(RegKeysEnum.drkIndexerErrorMode, moDB.Session.ConfigFolder);
            // dAdmin only checks that the value is numeric. An empty or non-numeric error mode
            // falls back to ThrowException; otherwise the integer is cast to ErrorModeEnum, so "2"
            // gives (ErrorModeEnum)2.
            double dAdmin = 0;
            if (string.IsNullOrEmpty(regValue))
                meIndexerErrorMode = ErrorModeEnum.ThrowException;
            else if ((!double.TryParse(regValue, NumberStyles.Number, NumberFormatInfo.CurrentInfo, out dAdmin)))
                meIndexerErrorMode = ErrorModeEnum.ThrowException;
            else
                meIndexerErrorMode = (ErrorModeEnum)Convert.ToInt32(regValue);
        }

        /// <summary>
        /// Error mode for indexer operations
        /// </summary>
        private ErrorModeEnum meIndexerErrorMode;
    }
}
