using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using ApiClientBase;
using ApiServerStandIn;
using Xunit;

namespace ClientTests
{
    /// <summary>The API client (ApiClientBase) against the REST stand-in started here on 127.0.0.1.</summary>
    public class ApiClientTests : IDisposable
    {
        private readonly ApiStandInServer moServer;
        private readonly string msDir;

        public ApiClientTests()
        {
            TcpListener loProbe = new TcpListener(IPAddress.Loopback, 0);
            loProbe.Start();
            int liPort = ((IPEndPoint)loProbe.LocalEndpoint).Port;
            loProbe.Stop();
            moServer = new ApiStandInServer(liPort);
            moServer.AddUser("clerk", "s3cret", 12);
            moServer.AddUser("other", "pw");
            moServer.AddDatabase(1, "Main");
            moServer.Start();
            msDir = Path.Combine(Path.GetTempPath(), "clienttests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(msDir);
        }

        public void Dispose()
        {
            moServer.Dispose();
            Directory.Delete(msDir, true);
        }

        private ApiWrapper SignIn(string psUser, string psPassword)
        {
            ApiWrapper loApi = new ApiWrapper(ApiServerTypeEnum.REMOTE);
            loApi.Handshake(moServer.BaseUrl);
            loApi.Login(psUser, psPassword, "default", "ClientTests");
            return loApi;
        }

        private string WriteFile(string psName, string psText)
        {
            string lsPath = Path.Combine(msDir, psName);
            File.WriteAllText(lsPath, psText);
            return lsPath;
        }

        [Fact]
        public void SignIn_Upload_Download_CheckOut_CheckIn_SignOut()
        {
            ApiWrapper loApi = SignIn("clerk", "s3cret");
            Assert.False(string.IsNullOrEmpty(loApi.ServerBase.SessionToken));

            string lsDbs = loApi.GetDBList();
            Assert.Equal(1, loApi.GetResponseSummary(lsDbs).ReturnCount);
            string lsDb = loApi.GetNodeValue(lsDbs, "oid");
            Assert.Equal("Main", loApi.GetNodeValue(lsDbs, "name"));

            string lsOid = loApi.GetNodeValue(loApi.UploadDocument(int.Parse(lsDb), "document", WriteFile("note.txt", "first version")), "oid");
            string lsList = loApi.GetDocTypeRelatedDoc("document", int.Parse(lsDb), 0, 100);
            Assert.Equal(1, loApi.GetResponseSummary(lsList).ReturnCount);
            Assert.Equal(lsOid, loApi.GetNodeValue(lsList, "oid"));

            Directory.CreateDirectory(Path.Combine(msDir, "down"));
            DownloadedFile lsDown = Download(loApi, lsOid, lsDb);
            Assert.Equal("note.txt", lsDown.Name);
            Assert.Equal("first version", File.ReadAllText(lsDown.Path));

            Assert.True(loApi.CheckOutDocument(lsOid, lsDb));
            loApi.CheckInDocument(lsOid, lsDb, WriteFile("note.txt", "second version"));
            string lsDoc = loApi.GetDocument(lsOid, lsDb);
            Assert.Equal("2", loApi.GetNodeValue(lsDoc, "version"));
            Assert.Equal("", loApi.GetNodeValue(lsDoc, "checkedoutby"));
            Assert.Equal("second version", File.ReadAllText(Download(loApi, lsOid, lsDb).Path));

            loApi.Logout();
            ApiException loEx = Assert.Throws<ApiException>(() => loApi.GetDocument(lsOid, lsDb));
            Assert.Equal(401, loEx.ErrorCode);
        }

        private struct DownloadedFile
        {
            public string Path;
            public string Name;
        }

        private DownloadedFile Download(ApiWrapper poApi, string psOid, string psDb)
        {
            var loResult = poApi.DownloadDocument(Path.Combine(msDir, "down"), int.Parse(psOid), int.Parse(psDb), null);
            return new DownloadedFile { Path = loResult.Key, Name = loResult.Value };
        }

        [Fact]
        public void WrongPassword_IsRefused()
        {
            ApiException loEx = Assert.Throws<ApiException>(() => SignIn("clerk", "wrong"));
            Assert.Equal(401, loEx.ErrorCode);
        }

        [Fact]
        public void CallsBeforeHandshake_AnswerNothing()
        {
            ApiWrapper loApi = new ApiWrapper(ApiServerTypeEnum.REMOTE);
            Assert.Equal(string.Empty, loApi.GetDBList());
        }

        [Fact]
        public void CheckInAsDraft_KeepsVersionAndCheckOut()
        {
            ApiWrapper loApi = SignIn("clerk", "s3cret");
            string lsOid = loApi.GetNodeValue(loApi.UploadDocument(1, "document", WriteFile("draft.txt", "v1")), "oid");
            Assert.True(loApi.CheckOutDocument(lsOid, "1"));
            loApi.CheckInDocumentAsDraft(lsOid, "1", WriteFile("draft.txt", "v1 draft"));
            string lsDoc = loApi.GetDocument(lsOid, "1");
            Assert.Equal("1", loApi.GetNodeValue(lsDoc, "version"));
            Assert.Equal("1", loApi.GetNodeValue(lsDoc, "isdraft"));
            Assert.Equal("clerk", loApi.GetNodeValue(lsDoc, "checkedoutby"));
            Assert.True(loApi.CancelCheckOutDocument(lsOid, "1"));
        }

        [Fact]
        public void CheckOut_HeldByAnotherUser_IsRefused()
        {
            ApiWrapper loClerk = SignIn("clerk", "s3cret");
            string lsOid = loClerk.GetNodeValue(loClerk.UploadDocument(1, "document", WriteFile("held.txt", "x")), "oid");
            Assert.True(loClerk.CheckOutDocument(lsOid, "1"));
            ApiWrapper loOther = SignIn("other", "pw");
            ApiException loEx = Assert.Throws<ApiException>(() => loOther.CheckOutDocument(lsOid, "1"));
            Assert.Equal(409, loEx.ErrorCode);
        }

        [Fact]
        public void DeleteDocument_RemovesIt()
        {
            ApiWrapper loApi = SignIn("clerk", "s3cret");
            string lsOid = loApi.GetNodeValue(loApi.UploadDocument(1, "document", WriteFile("gone.txt", "x")), "oid");
            loApi.DeleteDocument("1", lsOid);
            ApiException loEx = Assert.Throws<ApiException>(() => loApi.GetDocument(lsOid, "1"));
            Assert.Equal(404, loEx.ErrorCode);
        }

        [Fact]
        public void Folders_Users_ClientCache_Privileges()
        {
            ApiWrapper loApi = SignIn("clerk", "s3cret");
            string lsFolder = loApi.GetNodeValue(loApi.AddStackItem(1, "virtualfolder", "<virtualfolder><foldername>Inbox</foldername><FolderDisplayMask>1</FolderDisplayMask></virtualfolder>"), "oid");
            loApi.AddStackItem(1, "virtualfolder", "<virtualfolder><foldername>Sub</foldername><folderparentid>" + lsFolder + "</folderparentid></virtualfolder>");
            Assert.Equal(1, loApi.GetResponseSummary(loApi.GetRootFolders(1)).ReturnCount);
            Assert.Equal("Sub", loApi.GetNodeValue(loApi.GetSubFolders(1, int.Parse(lsFolder)), "foldername"));
            Assert.Equal(1, loApi.GetResponseSummary(loApi.GetPublicFolders(1)).ReturnCount);

            loApi.RelateNewDocumentToFolder(1, int.Parse(lsFolder), WriteFile("filed.txt", "x"));
            Assert.Equal("filed", loApi.GetNodeValue(loApi.GetFolderDocuments(1, "Inbox"), "title"));

            string lsUserId = loApi.GetUserIDFromUserName("clerk");
            loApi.AddClientCacheItem(1, "user", lsUserId, "checkoutfolder", "/home/clerk/out");
            Assert.Equal("/home/clerk/out", loApi.GetCheckOutFolderPath(int.Parse(lsUserId)));

            Assert.True(loApi.IsPrivilegeAvailable(12));
            Assert.False(loApi.IsPrivilegeAvailable(13));
            Assert.Equal(0, loApi.GetResponseSummary(loApi.GetWorkflowDefinitions()).ReturnCount);
        }
    }
}
