// Put/get/move files through the file store adaptors that CFileStore mounts
// (Windows folder, FTP on the vsftpd that install.sh starts, S3 on moto's server that install.sh
// starts). Endpoints: DMS_FTP_PORT (2121) and DMS_S3_PORT (5000) on 127.0.0.1, as install.sh sets them.
using System;
using System.IO;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsDocumentTests
{
    public class FileStoreAdaptorTests
    {
        static string Env(string psName, string psDefault)
        {
            string lsValue = Environment.GetEnvironmentVariable(psName);
            return string.IsNullOrEmpty(lsValue) ? psDefault : lsValue;
        }

        static string LocalFile(string psText)
        {
            string lsPath = Path.Combine(Path.GetTempPath(), "docP-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(lsPath, psText);
            return lsPath;
        }

        // Put, exists, get, stream, move and delete through one mounted adaptor, with the paths
        // CFileStore hands it (separator + relative path).
        static void PutGetMove(IFileStoreAdaptor poAdaptor, string psSep)
        {
            Assert.True(poAdaptor.IsReady);
            string lsSrc = LocalFile("hello file store");
            Assert.Equal(1, poAdaptor.PutFile(lsSrc, psSep + "a.txt"));
            Assert.Equal(1, poAdaptor.FileExists(psSep + "a.txt"));
            Assert.Equal(0, poAdaptor.IsFolderEmpty(""));

            string lsDst = lsSrc + ".back";
            Assert.Equal(1, poAdaptor.GetFile(psSep + "a.txt", lsDst));
            Assert.Equal("hello file store", File.ReadAllText(lsDst));

            Stream loStream = null;
            Assert.Equal(1, poAdaptor.GetFileStream(psSep + "a.txt", ref loStream));
            Assert.NotNull(loStream);
            loStream.Position = 0;
            using (StreamReader loReader = new StreamReader(loStream))
                Assert.Equal("hello file store", loReader.ReadToEnd());

            Assert.Equal(1, poAdaptor.CreateFolder(psSep + "sub"));
            Assert.Equal(1, poAdaptor.FolderExists(psSep + "sub"));
            Assert.Equal(0, poAdaptor.FolderExists(psSep + "nosuchfolder"));
            Assert.Equal(1, poAdaptor.MoveFile(psSep + "a.txt", psSep + "sub" + psSep + "b.txt"));
            Assert.Equal(0, poAdaptor.FileExists(psSep + "a.txt"));
            Assert.Equal(1, poAdaptor.FileExists(psSep + "sub" + psSep + "b.txt"));
            Assert.Equal(0, poAdaptor.IsFolderEmpty(psSep + "sub"));

            Assert.Equal(1, poAdaptor.RenameFile(psSep + "sub" + psSep + "b.txt", psSep + "sub" + psSep + "c.txt"));
            Assert.Equal(1, poAdaptor.FileExists(psSep + "sub" + psSep + "c.txt"));
            Assert.Equal(1, poAdaptor.DeleteFile(psSep + "sub" + psSep + "c.txt"));
            Assert.Equal(0, poAdaptor.FileExists(psSep + "sub" + psSep + "c.txt"));
            poAdaptor.Unmount();
            Assert.False(poAdaptor.IsReady);
            File.Delete(lsSrc);
            File.Delete(lsDst);
        }

        [Fact]
        public void WindowsFolderStore_PutGetMove()
        {
            string lsBase = Path.Combine(Path.GetTempPath(), "docP-win-" + Guid.NewGuid().ToString("N"));
            IStorageLocation loLocation = new CWinFSStorage();
            loLocation.Path = lsBase;
            IFileStoreAdaptor loAdaptor = new CAdaptorFactory().GetFSAdaptor(loLocation.Protocol);
            loAdaptor.Mount(((dmsHelper.ISerializable)loLocation).Serialize());
            Assert.Equal(1, loAdaptor.CreateManagedFolder("FSGUID", "DBGUID"));
            Assert.True(File.Exists(Path.Combine(lsBase, "ID", "FSGUID.assoc")));
            PutGetMove(loAdaptor, loLocation.PathSeperator);
            Directory.Delete(lsBase, true);
        }

        [Fact]
        public void WindowsFolderStore_GetOfAMissingFileFails()
        {
            string lsBase = Path.Combine(Path.GetTempPath(), "docP-win-" + Guid.NewGuid().ToString("N"));
            IStorageLocation loLocation = new CWinFSStorage();
            loLocation.Path = lsBase;
            IFileStoreAdaptor loAdaptor = new CAdaptorFactory().GetFSAdaptor(loLocation.Protocol);
            loAdaptor.Mount(((dmsHelper.ISerializable)loLocation).Serialize());
            Assert.Equal(1, loAdaptor.CreateManagedFolder("FSGUID", "DBGUID"));
            string lsDst = Path.Combine(Path.GetTempPath(), "docP-" + Guid.NewGuid().ToString("N") + ".back");
            Exception loError = Assert.ThrowsAny<Exception>(() => loAdaptor.GetFile(loLocation.PathSeperator + "missing.txt", lsDst));
            Assert.Equal("53", loError.Message);
            Assert.False(File.Exists(lsDst));
            Directory.Delete(lsBase, true);
        }

        [Fact]
        public void FtpStore_PutGetMove()
        {
            CFTPStorage loFtp = new CFTPStorage();
            loFtp.ServerName = "127.0.0.1";
            loFtp.RootDirectory = "store" + Guid.NewGuid().ToString("N");
            loFtp.Port = Convert.ToInt32(Env("DMS_FTP_PORT", "2121"));
            loFtp.UserName = Env("DMS_FTP_USER", "dmsftp");
            loFtp.Password = Env("DMS_FTP_PASSWORD", "dmsftp");
            IStorageLocation loLocation = loFtp;
            IFileStoreAdaptor loAdaptor = new CAdaptorFactory().GetFSAdaptor(loLocation.Protocol);
            loAdaptor.Mount(((dmsHelper.ISerializable)loLocation).Serialize());
            Assert.Equal(0, loAdaptor.FolderExists(""));
            Assert.Equal(1, loAdaptor.CreateFolder(""));
            Assert.Equal(1, loAdaptor.FolderExists(""));
            Assert.Equal(1, loAdaptor.CreateManagedFolder("FSGUID", "DBGUID"));
            Assert.Equal(1, loAdaptor.FileExists("/ID/FSGUID.assoc"));
            PutGetMove(loAdaptor, loLocation.PathSeperator);
        }

        [Fact]
        public void S3Store_PutGetMove()
        {
            string lsBucket = "docp" + Guid.NewGuid().ToString("N");
            string lsServiceUrl = "http://127.0.0.1:" + Env("DMS_S3_PORT", "5000");
            using (Amazon.S3.AmazonS3Client loS3 = new Amazon.S3.AmazonS3Client("test", "test",
                new Amazon.S3.AmazonS3Config { ServiceURL = lsServiceUrl, ForcePathStyle = true }))
                loS3.PutBucket(lsBucket);

            CS3FSStorage loS3Location = new CS3FSStorage();
            loS3Location.Path = "s3://" + lsBucket + "/store";
            loS3Location.AWSRegion = "us-east-1";
            loS3Location.UserName = "test";
            loS3Location.Password = "test";
            IStorageLocation loLocation = loS3Location;
            loLocation.Properties.SetValue("serviceurl", lsServiceUrl);
            Assert.True(loLocation.StorageLocationExists());

            IFileStoreAdaptor loAdaptor = new CAdaptorFactory().GetFSAdaptor(loLocation.Protocol);
            loAdaptor.Mount(((dmsHelper.ISerializable)loLocation).Serialize());
            Assert.Equal(1, loAdaptor.IsFolderEmpty(""));
            Assert.Equal(1, loAdaptor.CreateManagedFolder("FSGUID", "DBGUID"));
            Assert.Equal(1, loAdaptor.FolderExists("/ID"));
            Assert.Equal(1, loAdaptor.FileExists("/ID/FSGUID.assoc"));
            PutGetMove(loAdaptor, loLocation.PathSeperator);
        }
    }
}
