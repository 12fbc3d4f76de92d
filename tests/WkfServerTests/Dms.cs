using System;
using System.IO;
using dmsHelper;
using renvevex;
using Xunit;

namespace WkfServerTests
{
    /// <summary>The DMS of MariaDB (install.sh's master DB, data DB 1, settings in config/) through its own SDK, logged in as admin.</summary>
    internal sealed class Dms : IDisposable
    {
        private readonly CAuthenticationManager moAuthMgr = new CAuthenticationManager();
        private readonly CSessionContext moSession;
        public readonly CUserManager UserMgr = new CUserManager();

        public Dms()
        {
            moAuthMgr.AppSettings.ConfigFolder = Path.Combine(ServerRun.RepoRoot, "config");
            moSession = moAuthMgr.Login(new CCredentials { UserName = "admin", Password = "admin" }, AccessModeEnum.amFullAccess);
            UserMgr.MasterDB = moSession.MasterDB;
        }

        public static string Tag()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A new full-access user (primary group Administrators) with its full name.</summary>
        public CUser NewUser(string psName)
        {
            CUser oUser = new CUser();
            oUser.Name = psName;
            oUser.FullName = psName;
            oUser.EmailID = psName + "@example.org";
            oUser.AccessType = AccessTypeEnum.atFullAccess;
            oUser.PrimaryGroup = UserMgr.RetriveGroup(1);
            Assert.NotEqual(0, UserMgr.SaveUser(oUser));
            return oUser;
        }

        /// <summary>A new document with a text file in a Windows-folder file store of its own, in data DB 1.</summary>
        public int NewDocument(string psTitle)
        {
            CDBManager oDBMgr = new CDBManager();
            oDBMgr.MasterDB = moSession.MasterDB;
            CDB oDB = new CDB();
            oDB.Mount(oDBMgr.Retrive(1), moSession);
            try
            {
                string sStore = Path.Combine(Path.GetTempPath(), "srvS-store-" + Tag());
                Directory.CreateDirectory(sStore);
                IStorageLocation oLocation = new CWinFSStorage();
                oLocation.Path = sStore;
                CFileStore oStore = new CFileStore();
                oStore.StorageLocation = oLocation;
                oStore.FileStoreName = "srvS " + Path.GetFileName(sStore);
                int lStoreID = new CFileStoreManager { DB = oDB }.SaveFileStore(oStore);

                string sFile = Path.Combine(sStore, psTitle + ".txt");
                File.WriteAllText(sFile, "text of " + psTitle);
                CImage oImage = new CImage();
                oImage.FromDisk(sFile, "");
                CDocumentManager oDocMgr = new CDocumentManager { DB = oDB };
                CDocument oDoc = new CDocument();
                oDoc.BindToFile(oDocMgr.RegisterFile(oImage, new CEntityProxy { EntityID = lStoreID, EntityTypeCode = (int)EntityTypeCodeEnum.FileStore }));
                oDoc.DocumentTitle = psTitle;
                return oDocMgr.SaveDocument(oDoc);
            }
            finally
            {
                oDB.Unmount();
            }
        }

        public void Dispose()
        {
            moAuthMgr.Logout(moSession);
        }
    }
}
