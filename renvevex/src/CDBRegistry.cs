/*
 * Reads and writes per-database settings through a registry helper that works on the DB assigned
 * to the DB property. Reads need no permission. Writes first check the change-settings privilege
 * and audit a denial. For the root file store folder, a write also checks that the resolved
 * directory exists. A stored change is audited with a readable description built by
 * GetAuditDescriptionForSetting, and then the DB object is refreshed. DB must be assigned before
 * any read or write, because both dereference it.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using dmsHelper;

namespace renvevex
{
    public class CDBRegistry
    {
        private CDB moDB;

        /// <summary>
        /// Registry helper created in the constructor. Every read and write goes through it and
        /// passes moDB.
        /// </summary>
        private CRegistry moDBRegistry;

        public CDBRegistry()
        {
            moDBRegistry = new CRegistry();
        }

        public CDB DB
        {
            get { return moDB; }
            set { moDB = value; }
        }

        public string GetDBRegistryKey(DBRegKeysEnum peRegKey)
        {
            string DBRegKeyVal = string.Empty;

            // The default user file store is kept per user, so the current session user's ID is
            // passed. Every other key is read with 0 and an empty string instead.
            switch (peRegKey)
            {
                case DBRegKeysEnum.dbrkDefaultUserFileStore:
                    DBRegKeyVal = moDBRegistry.GetDBRegistryValueForKey(moDB, peRegKey, moDB.Session.WhoAmI.UserID, 0.ToString());
                    break;
                default:
                    DBRegKeyVal = moDBRegistry.GetDBRegistryValueForKey(moDB, peRegKey, 0, "");
                    break;
            }

            return DBRegKeyVal;
        }

        public bool SetDBRegistryKey(DBRegKeysEnum peRegKey, string psKeyValue)
        {
            CAuthorizationManager oAuthMgr = new CAuthorizationManager();
            // The privilege check comes before any validation. A user without pChangeDBSettings
            // therefore gets the denial audit and error 4136 even when the folder value is also
            // invalid.
            if (oAuthMgr.AllowAccess(moDB.Session.WhoAmI, PrivilegeGroupEnum.pChangeDBSettings) == PrivilegeEnum.NoPermission)
            {
                modAuditTrail.AuditEvent(moDB, AuditEventEnum.db_changesettings.ToString(), EventGroupEnum.egOthers, 0, 0, EventResultEnum.erPermissionDenied, "");
                modErrorHandling.RaiseError(modErrorNumbers.ERR_ACCESS_DENIED_CHANGE_DBSETTINGS, "CDBRegistry:SetDBRegistryKey");
                return false;
            }

            // Only the root file store folder is validated. Each occurrence of the .\ marker in
            // the value is replaced with the configured root data folder, and that directory must
            // exist. Otherwise error 8201 is raised with the resolved path and nothing is stored.
            if ((int)DBRegKeysEnum.dbrkRootFileStoreFolder == (int)peRegKey)
            {
                string sRootDataFolder = moDBRegistry.GetValueForKey(RegKeysEnum.drkRootDataFolder, moDB.Session.ConfigFolder);
                string sResolvedRootFileStoreFolder = psKeyValue.Replace(".\\", sRootDataFolder);
                if (basFileManagement.CheckIfFileExists(sResolvedRootFileStoreFolder, FileAttribute.Directory, ErrorModeEnum.IgnoreAndContinue) == false)
                {
                    modErrorHandling.RaiseError(modErrorNumbers.ERR_SRC_FOLDER_DOES_NOT_EXIST, "CDBRegistry:SetDBRegistryKey", sResolvedRootFileStoreFolder);
                    return false;
                }
            }

            // The audit entry and Refresh happen only when the helper returns nonzero. The method
            // still returns true when the helper returns 0.
            if (moDBRegistry.SetDBRegistryValueForKey(moDB, peRegKey, psKeyValue, moDB.Session.WhoAmI.UserID) != 0)
            {

                modAuditTrail.AuditEvent(moDB,
                                        5040.ToString(),
                                        EventGroupEnum.egOthers, 0, 0, EventResultEnum.erSuccess,
                                        GetAuditDescriptionForSetting(peRegKey, psKeyValue));

                moDB.Refresh();
            }

            return true;
        }

        /// <summary>
        /// Builds the audit description for a setting change. Unlisted keys, including
        /// dbrkDBDocCheckInOutFlag, keep the default "key : value" form, where the key prints as
        /// its enum name. Flag keys parse the value with Convert.ToInt32 and print ENABLED for any
        /// nonzero number, so a non-numeric value throws FormatException here.
        /// </summary>
        private string GetAuditDescriptionForSetting(DBRegKeysEnum peRegKey, string psValue)
        {
            string psMessage = string.Format("{0} : {1}", peRegKey, psValue);
            string sValue = string.Empty;

            switch (peRegKey)
            {
                case DBRegKeysEnum.dbrkDBDocumentEncryptionFlag:

                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Document Encryption: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBAutoDocEncryptionFlag:

                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Always encrypt documents on check-in: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBDocVersioningEnabled:

                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Document Versioning: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBCreateNewVerOnCheckIn:

                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Automatically create new document version on check-in: " + sValue;

                    break;

                case DBRegKeysEnum.dbrkDBDocVersionLimit:

                    psMessage = "Document versions to retain: " + psValue;
                    break;

                case DBRegKeysEnum.dbrkDBAuditEventsEnabled:

                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Event Auditing: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkExtratctDocTextOnCheckIn:

                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Automatically extract document text on checkin: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkArchivalTransferStatus:

                    // 0 gives DISABLED and 1 gives "Archive but do not move". Any other number,
                    // such as 2 or -1, gives the archive-and-move text.
                    sValue = Convert.ToInt32(psValue) == 0 ? "DISABLED" : (Convert.ToInt32(psValue) == 1) ? "Archive but do not move" : "Archive and move to archive DB";
                    psMessage = "Archival Status: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkArchiveDocumentSecurityLabelID:
                    psMessage = "Security Label for Archived Documents: " + psValue;
                    break;

                case DBRegKeysEnum.dbrkArchiveNonDocumentSecurityLabelID:
                    psMessage = "Security Label for Archived Non-Documents: " + psValue;
                    break;

                case DBRegKeysEnum.dbrkArchiveDBID:

                    sValue = psValue;
                    psMessage = "Archive DB created and set - DB ID: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBExpiryDateEnabled:
                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Expiry Date: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBAutoDeleteOnExpiry:
                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Auto Delete on Expiry: " + sValue;
                    break;


                case DBRegKeysEnum.dbrkDBRecycleBinEnabled:
                    sValue = Convert.ToInt32(psValue) != 0 ? "ENABLED" : "DISABLED";
                    psMessage = "Recycle Bin: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBRemoveFromRecycleBinAfterDays:
                    // A positive count is shown in days: "30" gives "Remove from recycle bin:
                    // after 30 days". A count of 0 or below gives "As soon as possible".
                    sValue = Convert.ToInt32(psValue) > 0 ? "after " + psValue + " days": "As soon as possible" ;
                    psMessage = "Remove from recycle bin: " + sValue;
                    break;

                case DBRegKeysEnum.dbrkDBDocCheckInOutFlag:
                    break;

                default:
                    break;
            }

            return psMessage;
        }
    }
}
