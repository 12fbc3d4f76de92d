/*
 * Reads and writes configuration values in two stores: a config.ini file inside a caller-supplied
 * folder, and the tblRegistry and tblFileHeader database tables. Callers pass an enum key, and a
 * private mapper turns it into the text key used in that store. The INI methods pick the section
 * from the key and build the file path by appending \config.ini to the folder. The database
 * methods build SQL text, run it through the caller's IPersistContext, and quote key text with the
 * adaptor's DBStringW. SetDBRegistryValueForKey first looks up the row id by key, then inserts or
 * updates.
 */
using dmsHelper;
using System;

namespace renvevex
{
    internal class CRegistry
    {
        /// <summary>
        /// INI section names. StartUp holds the root data and template folder paths, FullTextSearch
        /// holds the text-extraction and indexer settings, and General holds the command timeout.
        /// </summary>
        private const string SEC_STARTUP = "StartUp";
        private const string SEC_FULLTEXT = "FullTextSearch";
        private const string SEC_GENERAL = "General";
        private const string SEC_FILEIO = "FileIO";
        /// <summary>
        /// Maps a database registry enum to the key text stored in the RegistryKey or FileHeaderKey
        /// column. Any enum value not listed falls through and returns string.Empty, so adding an
        /// enum member means adding a branch here as well.
        /// </summary>
        private string GetDBKeyString(DBRegKeysEnum vKey)
        {
            string vValue = string.Empty;

            if (vKey == DBRegKeysEnum.dbrkDefaultUserFileStore)
            {
                vValue = "UserDefaultStorageID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkRegisteredAndSecured)
            {
                vValue = "RegisteredAndSecured";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBOwnerID)
            {
                // The stored key text differs from the enum name. Queries against the table must
                // use DQDOwnerID, not DBOwnerID.
                vValue = "DQDOwnerID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBOwningGroupID)
            {
                vValue = "DQDOwningGroupID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBDocCheckInOutFlag)
            {
                vValue = "DocumentCheckInOutEnabled";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBDocumentEncryptionFlag)
            {
                vValue = "DocumentEncryption";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBAutoDocEncryptionFlag)
            {
                vValue = "EnableAutomaticDocumentEncryption";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBDocVersioningEnabled)
            {
                vValue = "DocumentVersioningEnabled";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBCreateNewVerOnCheckIn)
            {
                vValue = "CreateNewVersionOnCheckIn";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBDocVersionLimit)
            {
                vValue = "DocumentVersioningLimit";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBAuditEventsEnabled)
            {
                vValue = "AuditEventsEnabled";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkVersion)
            {
                vValue = "Version";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkFulltextSearchFlag)
            {
                vValue = "FulltextSearchEnabled";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkExtratctDocTextOnCheckIn)
            {
                vValue = "ExtractDocTextonCheckIn";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkWritePacketCount)
            {
                // The enum says PacketCount, but the stored key is WritePacketSize.
                vValue = "WritePacketSize";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBGuid)
            {
                // dbrkDBGuid is stored under AssociateGUID. Searching the table for a GUID-named
                // key will not find it.
                vValue = "AssociateGUID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkRootDataFolder)
            {
                vValue = "RootDataFolder";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkRootFileStoreFolder)
            {
                vValue = "RootFileStoreFolder";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkMasterDBVersion)
            {
                vValue = "MasterDBVersion";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkMasterDBGuid)
            {
                vValue = "MasterDBGUID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkSynchronizeWithMasterDB)
            {
                vValue = "SynchronizeWithMasterDB";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkLastSynchronizedOn)
            {
                vValue = "LastSynchronizedOn";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBAttributeMask)
            {
                vValue = "DBAttributeMask";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkArchiveParentDBID)
            {
                vValue = "ArchiveParentDBID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkArchiveDocumentSecurityLabelID)
            {
                vValue = "ArchiveDocumentSecurityLabelID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkArchiveNonDocumentSecurityLabelID)
            {
                vValue = "ArchiveNonDocumentSecurityLabelID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkArchiveDBID)
            {
                vValue = "ArchiveDBID";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkArchivalTransferStatus)
            {
                vValue = "ArchivalTransferStatus";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBExpiryDateEnabled)
            {
                vValue = "ExpiryDateEnabled";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBAutoDeleteOnExpiry)
            {
                vValue = "AutoDeleteOnExpiry";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBRecycleBinEnabled)
            {
                vValue = "RecycleBinEnabled";
            }
            else
            if (vKey == DBRegKeysEnum.dbrkDBRemoveFromRecycleBinAfterDays)
            {
                vValue = "RemoveFromRecycleBinAfterDays";
            }
            return vValue;
        }

        /// <summary>
        /// Maps a file-registry enum to its config.ini key name. Only these eight values are
        /// mapped, and every other value yields string.Empty.
        /// </summary>
        private string GetKeyString(RegKeysEnum vKey)
        {
            string vValue = string.Empty;
            if (vKey == RegKeysEnum.drkDBTemplateFolderPath)
            {
                vValue = "TemplateFolderPath";
            }
            else
            if (vKey == RegKeysEnum.drkReadPacketSize)
            {
                vValue = "ReadPacketSize";
            }
            else
            if (vKey == RegKeysEnum.drkAutoExtractTextOnMachine)
            {
                vValue = "ExtractTextOnMachine";
            }
            else
            if (vKey == RegKeysEnum.drkExtractTextSizeLimitOnMachine)
            {
                vValue = "ExtractTextSizeLimitOnMachine";
            }
            else
            if (vKey == RegKeysEnum.drkIndexFileType)
            {
                vValue = "IndexFileType";
            }
            else
            if (vKey == RegKeysEnum.drkIndexerErrorMode)
            {
                vValue = "IndexerErrorMode";
            }
            else
            if (vKey == RegKeysEnum.drkRootDataFolder)
            {
                // Uses the same key text as the database's RootDataFolder, but this one is read
                // from the StartUp section of config.ini.
                vValue = "RootDataFolder";
            }
            else
            if (vKey == RegKeysEnum.drkCommandTimeout)
            {
                vValue = "CommandTimeout";
            }
            return vValue;
        }
        /// <summary>
        /// Returns the full path of multi-user.gdx when it exists in the given folder, or
        /// string.Empty otherwise. For example, "C:\Cfg" gives "C:\Cfg\multi-user.gdx". File-check
        /// errors are ignored under ErrorModeEnum.IgnoreAndContinue, so a failing check also gives
        /// string.Empty.
        /// </summary>
        private string GetMultiuserConfigFilePath(string vConfigFolder)
        {
            string vSelected = string.Empty;
            string psFilePath = vConfigFolder + "\\multi-user.gdx";
            bool pbExists = basFileManagement.CheckIfFileExists(psFilePath, FileAttribute.Normal, ErrorModeEnum.IgnoreAndContinue);
            if (pbExists )
            {
                vSelected = psFilePath;
            }
            return vSelected;
        }
        /// <summary>
        /// Only the three FullTextSearch keys are actually written. XWTempFolder and SolutionFolder
        /// report true without writing anything. Every other key returns false. The value is stored
        /// as vValue.ToString().
        /// </summary>
        public bool SetValueForKey(RegKeysEnum vKey, object vValue, string psConfigFolder = "")
        {
            bool vSelected = false;

            string szSection = string.Empty;
            string szValue = string.Empty;
            string psFilePath = psConfigFolder;
            switch(vKey)
            {

                case RegKeysEnum.drkXWTempFolder:
                case RegKeysEnum.drkSolutionFolder:
                    vSelected = true;
                    break;
                case RegKeysEnum.drkAutoExtractTextOnMachine:
                case RegKeysEnum.drkExtractTextSizeLimitOnMachine:
                case RegKeysEnum.drkIndexFileType:
                    szSection = SEC_FULLTEXT;
                    szValue = GetKeyString(vKey);
                    // The result of BASIni.SaveSettings becomes the method's return value. The
                    // path is the folder plus \config.ini, so "C:\Cfg" writes to
                    // "C:\Cfg\config.ini".
                    vSelected = BASIni.SaveSettings(psFilePath + "\\config.ini", szSection, szValue, vValue.ToString());
                    break;
                default:
                    break;
            }
            return vSelected;
        }

        /// <summary>
        /// Returns the INI value for the key, or string.Empty for a missing entry or an unhandled
        /// key. The multi-user path and the crypt key are not read from config.ini.
        /// </summary>
        public string GetValueForKey(RegKeysEnum vKey, string psConfigFolder = "")
        {
            string vSelected = string.Empty;

            string szSection = string.Empty;
            string szValue = string.Empty;
            string psFilePath = psConfigFolder;        
            switch (vKey)
            {
                case RegKeysEnum.drkReadPacketSize:
                case RegKeysEnum.drkAutoExtractTextOnMachine:
                case RegKeysEnum.drkExtractTextSizeLimitOnMachine:
                case RegKeysEnum.drkIndexFileType:
                case RegKeysEnum.drkIndexerErrorMode:
                    szSection = SEC_FULLTEXT;
                    szValue = GetKeyString(vKey);
                    vSelected = BASIni.GetSettings(psFilePath + "\\config.ini", szSection, szValue, "");
                    break;
                case RegKeysEnum.drkCommandTimeout:
                    szSection = SEC_GENERAL;
                    szValue = GetKeyString(vKey);
                    // CommandTimeout is returned as raw text. Callers must parse it and handle an
                    // empty result.
                    vSelected = BASIni.GetSettings(psFilePath + "\\config.ini", szSection, szValue, "");
                    break;
                case RegKeysEnum.drkMultiuserConfigFilePath:
                    vSelected = GetMultiuserConfigFilePath(psFilePath);
                    break;
                // When StartUp has no RootDataFolder entry, the config folder itself is the
                // fallback. Either way, the value then goes through
                // modGeneral.StripBackSlashFromRight before it is returned.
                case RegKeysEnum.drkRootDataFolder:
                    szSection = SEC_STARTUP;
                    szValue = GetKeyString(vKey);
                    vSelected = BASIni.GetSettings(psFilePath + "\\config.ini", szSection, szValue, psConfigFolder);
                    vSelected = modGeneral.StripBackSlashFromRight(vSelected);
                    break;
                // Returns a fixed string without touching any file.
                case RegKeysEnum.drkWodCryptDLLKey:
                    vSelected = "<WODCRYPT_LICENSE_KEY>";
                    break;
                case RegKeysEnum.drkDBTemplateFolderPath:
                    szSection = SEC_STARTUP;
                    szValue = GetKeyString(vKey);
                    vSelected = BASIni.GetSettings(psFilePath + "\\config.ini", szSection, szValue, "");
                    break;
                default:
                    vSelected = string.Empty;
                    break;
            }           
            return vSelected;
        }   
        /// <summary>
        /// Reads one FileHeaderValue from tblFileHeader by key text. The UserID filter is added
        /// only for a nonzero id, so 0 queries across all users. ExecuteScalar gets string.Empty
        /// here, whereas GetDBRegistryValueForKey passes the caller's psDefaultValue.
        /// </summary>
        public string GetFileHeaderValueForKey(dmsHelper.IPersistContext poPersistCtx, DBRegKeysEnum RegKey, int vUserID =0)
        {
            CPassThroughQuery poPtq = new CPassThroughQuery();
            string sSQL = " SELECT FileHeaderValue FROM tblFileHeader WHERE " +
                "FileHeaderKey = " + poPersistCtx.Adaptor().DBStringW(GetDBKeyString(RegKey),false, 255);

            if(vUserID !=0)
            {
                sSQL = sSQL + " AND USerID = " + vUserID.ToString();
            }

            poPtq.SQL = sSQL;
            return poPersistCtx.ExecuteScalar(poPtq,string.Empty);
        }
        /// <summary>
        /// Same shape as GetFileHeaderValueForKey but against tblRegistry, with a caller-chosen
        /// default passed to ExecuteScalar.
        /// </summary>
        public string GetDBRegistryValueForKey(dmsHelper.IPersistContext poPersistCtx, DBRegKeysEnum RegKey, int vUserID = 0, string psDefaultValue = "")
        {
            CPassThroughQuery poPtq = new CPassThroughQuery();
            string sSQL = " SELECT RegistryValue FROM tblRegistry " +
                " WHERE RegistryKey = " + poPersistCtx.Adaptor().DBStringW(GetDBKeyString(RegKey),false, 255);

            if (vUserID != 0)
            {
                sSQL = sSQL + " AND USerID = " + vUserID.ToString();
            }

            poPtq.SQL = sSQL;
            return poPersistCtx.ExecuteScalar(poPtq, psDefaultValue);
        }
        /// <summary>
        /// Inserts or updates the tblRegistry row for a key and returns that row's RegistryItemID.
        /// For example, if DocumentVersioningLimit already has row 42, the method runs an UPDATE
        /// with WHERE RegistryItemID = 42 and returns 42.
        /// </summary>
        public int SetDBRegistryValueForKey(dmsHelper.IPersistContext poPersistCtx, DBRegKeysEnum RegKey, string psKeyValue, int piUserID = 0)
        {
            bool bInsert = false;
            string sSQL = string.Empty;

            string sKey = GetDBKeyString(RegKey);

            CPassThroughQuery poPtq = new CPassThroughQuery();
            // The lookup matches on key text only, not on user. So one row per key is found
            // whatever piUserID is, and an update rewrites that row's UserID.
            sSQL = " SELECT RegistryItemID FROM tblRegistry WHERE RegistryKey = " + poPersistCtx.Adaptor().DBStringW(sKey,false,255);
            poPtq.SQL = sSQL;

            // "0" is passed to ExecuteScalar as the default, and the next check treats a 0 result
            // as "no row yet".
            string sValue = poPersistCtx.ExecuteScalar(poPtq, 0.ToString());

            if (System.Convert.ToInt32(sValue) == 0)
            {
                bInsert = true;
            }

            if (bInsert)
            {
                CAutoValueGenerator poAvg = new CAutoValueGenerator();
                // A new key gets its id from CAutoValueGenerator.GetNextID, and that id is also
                // what the method returns.
                sValue = poAvg.GetNextID(poPersistCtx, 10);

                sSQL = " INSERT INTO tblRegistry (RegistryItemID,RegistryKey,RegistryValue,UserID,CreatedDate,ModifiedDate) VALUES (";
                sSQL = sSQL + sValue + "," + poPersistCtx.Adaptor().DBStringW(sKey, false, 255);
                sSQL = sSQL + "," + poPersistCtx.Adaptor().DBStringW(psKeyValue, false, 255);

                // A user id of 0 is stored as NULL rather than 0, both here and in the UPDATE
                // branch.
                if (piUserID == 0)
                {
                    sSQL = sSQL + ",NULL";
                }
                else
                {
                    sSQL = sSQL + "," + piUserID.ToString();
                }
                // CreatedDate and ModifiedDate both take a UTC timestamp on insert. An update sets
                // only ModifiedDate, so CreatedDate keeps its first value.
                sSQL = sSQL + "," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
                sSQL = sSQL + "," + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
                sSQL = sSQL + ")";
            }
            else
            {
                sSQL = " UPDATE tblRegistry SET RegistryValue = " + poPersistCtx.Adaptor().DBStringW(psKeyValue,false, 255);

                if (piUserID == 0)
                {
                    sSQL = sSQL + ",UserID = NULL";
                }
                else
                {
                    sSQL = sSQL + ",UserID = " + piUserID.ToString();
                }
                sSQL = sSQL + ",ModifiedDate = " + poPersistCtx.Adaptor().DBDateTime(modDateTime.UTCNow());
                // Targets the id found by the lookup, so only that single row changes.
                sSQL = sSQL + " WHERE RegistryItemID = " + sValue;
            }
            poPtq.SQL = sSQL;
            poPersistCtx.ExecuteNonQuery(poPtq);
            // sValue now holds either the existing id or the newly generated one.
            return System.Convert.ToInt32(sValue);
        }
    }
}
