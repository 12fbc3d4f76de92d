/*
 * Maps configuration enums to adaptor objects: storage-location and file-store adaptors per file
 * system, connection-string builders and database adaptors per database type, and an
 * authentication adaptor per user mode. Every call creates a new instance and keeps no state
 * between calls.
 */
using dmsHelper;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DmsDocumentTests")]

namespace renvevex
{
    internal class CAdaptorFactory
    {
        public IStorageLocation GetStorage(FileSystemEnum peFSType)
        {
            IStorageLocation iStor = null;

            // Figure out what file store adpator we will be using
            if (peFSType == FileSystemEnum.fsWindows)
            {
                iStor = new CWinFSStorage();
            }
            else if (peFSType == FileSystemEnum.fsFTP)
            {
                iStor = new CFTPStorage();
            }
            else if (peFSType == FileSystemEnum.fsAWSS3)
            {
                iStor = new CS3FSStorage();
            }

            // A file system other than Windows, FTP or AWS S3 gives null, so callers must check
            // the result.
            return iStor;
        }

        public IFileStoreAdaptor GetFSAdaptor(FileSystemEnum peFSType)
        {
            IFileStoreAdaptor iFs = null;

            // Figure out what file store adpator we will be using
            if (peFSType == FileSystemEnum.fsWindows)
            {
                iFs = new CWinFSAdaptor();
            }
            else if (peFSType == FileSystemEnum.fsFTP)
            {
                iFs = new CFTPAdaptor();
            }
            else if (peFSType == FileSystemEnum.fsAWSS3)
            {
                iFs = new CAWSS3Adaptor();
            }

            // Handles the same three file systems as GetStorage and likewise returns null for any
            // other value.
            return iFs;
        }

        public IConnectionStringAdaptor GetConnectionStringAdaptor(DBTypeEnum peDBType)
        {
            IConnectionStringAdaptor iCon = null;

            // Figure out what connection adpator we will be using
            if (peDBType == DBTypeEnum.dbMSAccess)
            {
                iCon = new CMSAccessConnBuilder();
            }
            else if (peDBType == DBTypeEnum.dbMSSQL)
            {
                iCon = new CMSSQLConnBuilder();
            }
            else if (peDBType == DBTypeEnum.dbMySQL)
            {
                iCon = new CMYSQLConnBuilder();
            }

            // Access, SQL Server and MySQL are the only types handled; any other value gives null.
            return iCon;
        }

        public IAuthenticationAdaptor GetAuthenticationAdaptor(UserAuthenticationModeEnum plAuthenticationMode)
        {
            IAuthenticationAdaptor iAA = null;

            // Figure out what authentication adpator we will be using
            if (plAuthenticationMode == UserAuthenticationModeEnum.uaActiveDirectory)
            {
                iAA = new CWindowsAuthentication();
            }
            else
            {
                iAA = new CDmsEnterpriseAuthentication();
            }

            return iAA;
        }

        public dmsHelper.IDBAdaptor GetDBAdaptor(CDBConnector poConnector)
        {
            dmsHelper.IDBAdaptor poAdaptor = null;

            // The type is read from the connector and matched against the same three cases as
            // GetConnectionStringAdaptor; an unknown type returns null.
            DBTypeEnum dBTypeEnum = poConnector.DBType;
            if (dBTypeEnum == DBTypeEnum.dbMSAccess)
            {
                poAdaptor = new CDBMSAccess();
            }
            else if (dBTypeEnum == DBTypeEnum.dbMSSQL)
            {
                poAdaptor = new CDBMSSQL();
            }
            else if (dBTypeEnum == DBTypeEnum.dbMySQL)
            {
                poAdaptor = new CDBMySQL();
            }

            return poAdaptor;
        }
    }
}
