/*
 * The document retrieval service's session on the DMS, held in process over the DMS SDK (renvevex):
 * sign-in through CAuthenticationManager, one mounted data DB at a time, fetching a document's file
 * from its file store. Errors are kept in LastError rather than thrown.
 */
// the Consumer names the SDK's application types without its namespace
global using AppTypeEnum = renvevex.AppTypeEnum;
using System;
using System.IO;
using renvevex;

namespace RENRATO
{
    public enum SesssionState
    {
        NoState = 0,
        SignedIn = 1,
        Active = 2
    }

    public enum AuthenticationMode
    {
        Native = 0,
        Secure = 1
    }

    public class BatchProgressEventArgs : EventArgs
    {
        public bool Cancel;
    }

    public delegate void BatchProgressHandler(object sender, BatchProgressEventArgs e);

    public class DmsSessionError
    {
        public Type ErrType;
        public string ErrMessage;
        public Exception ErrException;
    }

    public class DmsSession : IDisposable
    {
        private CAuthenticationManager moAuthMgr;
        private CSessionContext moSession;
        private CDB moDB;
        private int mlActiveDB = -1;
        private SesssionState meState = SesssionState.NoState;
        private DmsSessionError moLastError = new DmsSessionError();

        public event BatchProgressHandler BatchProgress;

        public SesssionState State { get { return meState; } }
        public int ActiveDB { get { return mlActiveDB; } }
        public DmsSessionError LastError { get { return moLastError; } }

        /// <summary>Secure when the DMS authenticates its users against the directory (Windows accounts).</summary>
        public static AuthenticationMode UserAuthenticationMode(string psRootFolder)
        {
            CAppSettings loSettings = new CAppSettings();
            loSettings.ConfigFolder = psRootFolder;
            return loSettings.UserAuthenticationMode == UserAuthenticationModeEnum.uaActiveDirectory ? AuthenticationMode.Secure : AuthenticationMode.Native;
        }

        /// <summary>A feature of the licence key in the settings folder; without a registered key nothing is available.</summary>
        public static bool IsFeatureAvailableInKey(string psFeature, string psRootFolder)
        {
            CAppSettings loSettings = new CAppSettings();
            loSettings.ConfigFolder = psRootFolder;
            CRegInfo loRegInfo = loSettings.RegInfo;
            return loRegInfo.IsRegisteredCopy() && (loRegInfo.EditionType == (int)LicenseEditionEnum.Ultimate || loRegInfo.ExtendedInfo(psFeature) == "1");
        }

        public bool Login(string psUserName, string psPassword, string psRootFolder, string psAppName, AppTypeEnum peAppType)
        {
            return SignIn(psUserName, psPassword, psRootFolder, psAppName, peAppType);
        }

        /// <summary>Signs in as the given Windows account (the DMS's directory authentication checks it).</summary>
        public bool ImpersonateUser(string psUserName, string psPassword, string psRootFolder, string psAppName, AppTypeEnum peAppType)
        {
            return SignIn(psUserName, psPassword, psRootFolder, psAppName, peAppType);
        }

        private bool SignIn(string psUserName, string psPassword, string psRootFolder, string psAppName, AppTypeEnum peAppType)
        {
            SetError(null);
            try
            {
                moAuthMgr = new CAuthenticationManager();
                moAuthMgr.AppSettings.ConfigFolder = psRootFolder;
                moAuthMgr.AppSettings.AppName = psAppName;
                moAuthMgr.AppSettings.AppType = peAppType;
                CCredentials loCredentials = new CCredentials();
                loCredentials.UserName = psUserName;
                loCredentials.Password = psPassword;
                moSession = moAuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
            if (moSession != null) meState = SesssionState.SignedIn;
            return moSession != null;
        }

        public bool MountDB(int plDBID)
        {
            SetError(null);
            try
            {
                CDBManager loDBMgr = new CDBManager();
                loDBMgr.MasterDB = moSession.MasterDB;
                CDB loDB = new CDB();
                loDB.Mount(loDBMgr.Retrive(plDBID), moSession);
                moDB = loDB;
                mlActiveDB = plDBID;
                meState = SesssionState.Active;
                return true;
            }
            catch (Exception ex)
            {
                SetError(ex);
                return false;
            }
        }

        public void UnMountDB()
        {
            if (moDB != null) moDB.Unmount();
            moDB = null;
            mlActiveDB = -1;
            if (meState == SesssionState.Active) meState = SesssionState.SignedIn;
        }

        /// <summary>
        /// Writes the file of a document (its current version) or of a document version to psTargetPath
        /// plus the stored file's extension and returns that path; empty, with LastError set, on failure.
        /// </summary>
        public string FetchDocumentFile(int plDocumentID, bool pbIsDocVersion, string psTargetPath)
        {
            SetError(null);
            try
            {
                BatchProgressEventArgs loArgs = new BatchProgressEventArgs();
                if (BatchProgress != null) BatchProgress(this, loArgs);
                if (loArgs.Cancel) throw new OperationCanceledException();

                CDocumentManager loDocMgr = new CDocumentManager();
                loDocMgr.DB = moDB;
                CDocImage loVersion = pbIsDocVersion ? loDocMgr.RetriveDocVersion(plDocumentID) : loDocMgr.RetriveDocument(plDocumentID).CurrentVersion;
                string lsFileName = psTargetPath + Path.GetExtension(loVersion.File.FileName);
                using (CImage loImage = loVersion.Copy(false, string.Empty, string.Empty))
                {
                    loImage.ToDisk(lsFileName);
                }
                return lsFileName;
            }
            catch (Exception ex)
            {
                SetError(ex);
                return string.Empty;
            }
        }

        /// <summary>Closes the mounted data DB and signs the session out.</summary>
        public static void ResetDmsSession(DmsSession poSession)
        {
            try
            {
                poSession.UnMountDB();
                if (poSession.moSession != null) poSession.moAuthMgr.Logout(poSession.moSession);
            }
            catch (Exception ex)
            {
                poSession.SetError(ex);
            }
            poSession.moSession = null;
            poSession.meState = SesssionState.NoState;
        }

        public void Dispose()
        {
            if (meState != SesssionState.NoState) ResetDmsSession(this);
            moAuthMgr = null;
        }

        private void SetError(Exception poException)
        {
            moLastError = new DmsSessionError();
            if (poException == null) return;
            moLastError.ErrType = poException.GetType();
            moLastError.ErrMessage = poException.Message;
            moLastError.ErrException = poException;
        }
    }
}
