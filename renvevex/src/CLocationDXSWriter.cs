/*
 * Writes connection settings to a config file instead of a database. Mount decrypts the service
 * ticket into a folder path and opens the writer only if that directory exists. Save then writes a
 * CDBConnector there as multi-user.gdx through moddmsHelper.SaveConfiFile, and Unmount clears the
 * paths and closes the writer. Save does nothing while closed, so Mount must succeed first. The
 * other IPersistContext members are empty and return null, 0 or an empty string, and the principal
 * properties report no user.
 */
using System.Data;
using System.IO;
using System.Reflection;


using Newtonsoft.Json;
using Renrato.Sdk.Base;

namespace renvevex
{
    public class CLocationDXSWriter : dmsHelper.IPersistContext
    {
        private DBStateEnum meState;
        private string msConfigFolder = string.Empty;
        private string msFileName = string.Empty;

        public DBStateEnum State => meState;

        public CLocationDXSWriter()
        {
            meState = DBStateEnum.dbStateClosed;
            // Before Mount, the folder is the directory of the executing assembly; a successful or
            // failed Mount replaces it.
            msConfigFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            msFileName = "multi-user.gdx";
        }

        public string ConfigFolder => msConfigFolder;
        public string FileName => msFileName;

        public int PrimaryGroupID => 0;
        public string PrimaryGroupName => string.Empty;
        public int PrincipalType => 0;
        public int UserAuditID => 0;
        public int UserID => 0;
        public string UserName => string.Empty;

        public void Mount(string psServiceTicket)
        {
            string lsConfigFile = string.Empty;

            // The whole decrypted ticket is the folder path here, unlike CLocationDXSReader.Read,
            // which parses tag=value pairs out of its ticket.
            msConfigFolder = modSecurity.EncryptDecrypt(psServiceTicket, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_SALT_PLACEHOLDER");

            if (!basFileManagement.CheckIfFileExists(msConfigFolder, FileAttribute.Directory, ErrorModeEnum.IgnoreAndContinue))
            {
                // A missing directory clears the folder and leaves the state closed, so a later
                // Save returns without writing.
                msConfigFolder = string.Empty;
                modErrorHandling.RaiseError(modErrorNumbers.ERR_INVALID_SERVICE_TICKET, "CLocationDXSWriter:Mount");
                return;
            }

            msFileName = "multi-user.gdx";
            meState = DBStateEnum.dbStateOpen;
        }

        public void Save(CDBConnector poDBConnector)
        {
            if (meState == DBStateEnum.dbStateClosed)
                return;

            string lsErrorMsg = string.Empty;

            moddmsHelper.SaveConfiFile(msConfigFolder + @"\" + msFileName, poDBConnector);
        }

        public void Unmount()
        {
            msConfigFolder = string.Empty;
            msFileName = string.Empty;
            meState = DBStateEnum.dbStateClosed;
        }

        dmsHelper.IDBAdaptor dmsHelper.IPersistContext.Adaptor()
        {
            return null;
        }

        void dmsHelper.IPersistContext.BeginTrans()
        {
        }

        void dmsHelper.IPersistContext.Close()
        {
        }

        void dmsHelper.IPersistContext.EndTrans(dmsHelper.TransactionEnum peTransState)
        {
        }

        DataTable dmsHelper.IPersistContext.Execute(dmsHelper.IQuery poQuery)
        {
            return null;
        }

        int dmsHelper.IPersistContext.ExecuteNonQuery(dmsHelper.IQuery poQuery)
        {
            return 0;
        }

        string dmsHelper.IPersistContext.ExecuteScalar(dmsHelper.IQuery poQuery, string psDefaultValue)
        {
            return string.Empty;
        }

        void dmsHelper.IPersistContext.Open()
        {
        }

        void dmsHelper.IPersistContext.RetriveBlob(dmsHelper.IQuery poQuery, object poBlob, dmsHelper.BlobTypeEnum peBlobType)
        {
        }

        void dmsHelper.IPersistContext.SaveBlob(dmsHelper.IQuery poQuery, object poBlob, dmsHelper.BlobTypeEnum peBlobType)
        {
        }
    }
}
