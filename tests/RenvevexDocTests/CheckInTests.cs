using System;
using System.Data;
using System.Data.Odbc;
using dmsHelper;
using renvevex;
using Xunit;

namespace RenvevexDocTests
{
    /// <summary>
    /// A MariaDB database made for the tests with the document and version columns the check-out
    /// and check-in procedures touch, reached through ODBC ("RENRATO-MySQL Unicode") as the SDK's
    /// MySQL adaptor reaches a data DB. Server from MRG_TEST_DB_HOST (default 127.0.0.1), login
    /// renrato/renrato.
    /// </summary>
    public sealed class DocDbFixture : IDisposable
    {
        public static readonly string Host = Environment.GetEnvironmentVariable("MRG_TEST_DB_HOST") ?? "127.0.0.1";
        public readonly string Db = "rendoc_" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public DocDbFixture()
        {
            Run(null, "CREATE DATABASE " + Db);
            Run(Db, "CREATE TABLE tblDocument (DocumentID INT NOT NULL PRIMARY KEY, DocState INT NOT NULL, CheckedOutFileName VARCHAR(255) NULL, " +
                    "LockHolderUserID INT NULL, LockedOn DATETIME NULL, MajorVersion INT NOT NULL, MinorVersion INT NOT NULL, " +
                    "ModifiedDate DATETIME NULL, ModifiedByUserID INT NULL)");
            Run(Db, "CREATE TABLE tblDocVersions (FileID INT NOT NULL PRIMARY KEY, DocumentID INT NOT NULL, FileMajorVersion INT NOT NULL, " +
                    "FileMinorVersion INT NOT NULL, ModifiedDate DATETIME NULL, DocumentText LONGTEXT NULL, DocLastExtractedDate DATETIME NULL, " +
                    "DocTextExtracted TINYINT NOT NULL DEFAULT 0)");
        }

        public static string ConnectionString(string psDb)
        {
            return "Driver=RENRATO-MySQL Unicode;SERVER=" + Host + ";DATABASE=" + (psDb ?? "mysql") + ";UID=renrato;PASSWORD=renrato;PORT=3306;OPTION=3;";
        }

        public static void Run(string psDb, string psSQL, params object[] paValues)
        {
            using (OdbcConnection loConn = new OdbcConnection(ConnectionString(psDb)))
            using (OdbcCommand loCmd = new OdbcCommand(psSQL, loConn))
            {
                foreach (object loValue in paValues)
                    loCmd.Parameters.Add(new OdbcParameter { Value = loValue });
                loConn.Open();
                loCmd.ExecuteNonQuery();
            }
        }

        public DataTable Query(string psSQL)
        {
            using (OdbcConnection loConn = new OdbcConnection(ConnectionString(Db)))
            using (OdbcDataAdapter loAdapter = new OdbcDataAdapter(psSQL, loConn))
            {
                DataTable loTable = new DataTable();
                loAdapter.Fill(loTable);
                return loTable;
            }
        }

        public void Dispose()
        {
            Run(null, "DROP DATABASE IF EXISTS " + Db);
        }
    }

    /// <summary>
    /// The persist context the procedures run on: the SDK's MySQL adaptor for the SQL dialect and
    /// one ODBC connection per statement to the test database; user 7 is signed in.
    /// </summary>
    internal sealed class OdbcTestContext : IPersistContext
    {
        private readonly string msConnection;
        private readonly IDBAdaptor moAdaptor = new CDBMySQL();

        public OdbcTestContext(string psDb)
        {
            msConnection = DocDbFixture.ConnectionString(psDb);
        }

        public IDBAdaptor Adaptor() { return moAdaptor; }
        public void BeginTrans() { }
        public void EndTrans(TransactionEnum peTransState = TransactionEnum.Commit) { }
        public void Open() { }
        public void Close() { }

        public DataTable Execute(IQuery poQuery)
        {
            using (OdbcConnection loConn = new OdbcConnection(msConnection))
            using (OdbcDataAdapter loAdapter = new OdbcDataAdapter(((CPassThroughQuery)poQuery).SQL, loConn))
            {
                DataTable loTable = new DataTable();
                loAdapter.Fill(loTable);
                return loTable;
            }
        }

        public int ExecuteNonQuery(IQuery poQuery)
        {
            using (OdbcConnection loConn = new OdbcConnection(msConnection))
            using (OdbcCommand loCmd = new OdbcCommand(((CPassThroughQuery)poQuery).SQL, loConn))
            {
                loConn.Open();
                return loCmd.ExecuteNonQuery();
            }
        }

        public string ExecuteScalar(IQuery poQuery, string psDefaultValue)
        {
            DataTable loTable = Execute(poQuery);
            return loTable.Rows.Count == 0 || loTable.Rows[0][0] == DBNull.Value ? psDefaultValue : Convert.ToString(loTable.Rows[0][0]);
        }

        public void SaveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType) { throw new NotSupportedException(); }
        public void RetriveBlob(IQuery poQuery, object poBlob, BlobTypeEnum peBlobType) { throw new NotSupportedException(); }
        public int UserID { get { return 7; } }
        public string UserName { get { return "tester"; } }
        public int PrimaryGroupID { get { return 1; } }
        public string PrimaryGroupName { get { return "Everyone"; } }
        public int PrincipalType { get { return 0; } }
        public int UserAuditID { get { return 7; } }
    }

    /// <summary>
    /// Check-out and check-in as CDocumentManager runs them: the adaptor's spCheckoutDocument and
    /// spUpdateDocVersionInfo on tblDocument/tblDocVersions, where FileMajorVersion -1 marks the
    /// current version.
    /// </summary>
    public class CheckInTests : IClassFixture<DocDbFixture>
    {
        private readonly DocDbFixture moDb;
        private readonly OdbcTestContext moCtx;

        public CheckInTests(DocDbFixture poDb)
        {
            moDb = poDb;
            moCtx = new OdbcTestContext(poDb.Db);
        }

        private void NewCheckedInDocument(int plDocumentID, int plFileID)
        {
            DocDbFixture.Run(moDb.Db, "INSERT INTO tblDocument (DocumentID, DocState, MajorVersion, MinorVersion) VALUES (?, " + (int)DocumentStateEnum.csCheckedIn + ", 1, 0)", plDocumentID);
            DocDbFixture.Run(moDb.Db, "INSERT INTO tblDocVersions (FileID, DocumentID, FileMajorVersion, FileMinorVersion, DocumentText, DocTextExtracted) VALUES (?, ?, -1, -1, 'old text', 1)", plFileID, plDocumentID);
        }

        private void CheckOut(int plDocumentID)
        {
            CCheckoutDocumentArgs loArgs = new CCheckoutDocumentArgs();
            loArgs.DocumentID = plDocumentID;
            loArgs.LockedOn = new DateTime(2026, 5, 6, 7, 8, 9);
            Assert.NotEqual(0, moCtx.Adaptor().ExecuteStoredProcedure(moCtx, (int)StoredProceduresEnum.spCheckoutDocument, null, loArgs));
        }

        private bool CheckIn(int plDocumentID, int plNewFileID, bool pbNewVersion)
        {
            // the new current version row the manager inserts before the procedure runs
            DocDbFixture.Run(moDb.Db, "INSERT INTO tblDocVersions (FileID, DocumentID, FileMajorVersion, FileMinorVersion) VALUES (?, ?, -1, -1)", plNewFileID, plDocumentID);
            if (!pbNewVersion)
            {
                DocDbFixture.Run(moDb.Db, "DELETE FROM tblDocVersions WHERE DocumentID = ? AND FileMajorVersion = -1 AND FileID <> ?", plDocumentID, plNewFileID);
            }
            CCheckinDocumentArgs loArgs = new CCheckinDocumentArgs();
            loArgs.DocumentID = plDocumentID;
            loArgs.CurrentVersionID = plNewFileID;
            loArgs.CreateNewVersion = pbNewVersion;
            loArgs.LastCheckedInDate = new DateTime(2026, 5, 6, 8, 0, 0);
            return moCtx.Adaptor().ExecuteStoredProcedure(moCtx, (int)StoredProceduresEnum.spUpdateDocVersionInfo, null, loArgs) != 0;
        }

        [Fact]
        public void CheckOutLocksTheDocumentToTheUser()
        {
            NewCheckedInDocument(10, 1000);
            CheckOut(10);

            DataRow loDoc = moDb.Query("SELECT DocState, LockHolderUserID, LockedOn FROM tblDocument WHERE DocumentID = 10").Rows[0];
            Assert.Equal((int)DocumentStateEnum.csCheckedOut, Convert.ToInt32(loDoc["DocState"]));
            Assert.Equal(7, Convert.ToInt32(loDoc["LockHolderUserID"]));
            Assert.Equal(new DateTime(2026, 5, 6, 7, 8, 9), Convert.ToDateTime(loDoc["LockedOn"]));
        }

        [Fact]
        public void CheckInAsNewVersionKeepsThePreviousVersionUnderItsNumber()
        {
            NewCheckedInDocument(20, 2000);
            CheckOut(20);
            Assert.True(CheckIn(20, 2001, true));

            DataRow loDoc = moDb.Query("SELECT DocState, LockHolderUserID, MajorVersion, MinorVersion FROM tblDocument WHERE DocumentID = 20").Rows[0];
            Assert.Equal((int)DocumentStateEnum.csCheckedIn, Convert.ToInt32(loDoc["DocState"]));
            Assert.Equal(DBNull.Value, loDoc["LockHolderUserID"]);
            Assert.Equal(2, Convert.ToInt32(loDoc["MajorVersion"]));
            Assert.Equal(0, Convert.ToInt32(loDoc["MinorVersion"]));

            DataTable loVersions = moDb.Query("SELECT FileID, FileMajorVersion, FileMinorVersion, DocumentText, DocTextExtracted FROM tblDocVersions WHERE DocumentID = 20 ORDER BY FileID");
            Assert.Equal(2, loVersions.Rows.Count);
            Assert.Equal(1, Convert.ToInt32(loVersions.Rows[0]["FileMajorVersion"]));
            Assert.Equal(0, Convert.ToInt32(loVersions.Rows[0]["FileMinorVersion"]));
            Assert.Equal(DBNull.Value, loVersions.Rows[0]["DocumentText"]);
            Assert.Equal(0, Convert.ToInt32(loVersions.Rows[0]["DocTextExtracted"]));
            Assert.Equal(-1, Convert.ToInt32(loVersions.Rows[1]["FileMajorVersion"]));
        }

        [Fact]
        public void CheckInAsCurrentReplacesTheCurrentVersionAndKeepsTheNumber()
        {
            NewCheckedInDocument(30, 3000);
            CheckOut(30);
            Assert.True(CheckIn(30, 3001, false));

            DataRow loDoc = moDb.Query("SELECT DocState, MajorVersion, MinorVersion FROM tblDocument WHERE DocumentID = 30").Rows[0];
            Assert.Equal((int)DocumentStateEnum.csCheckedIn, Convert.ToInt32(loDoc["DocState"]));
            Assert.Equal(1, Convert.ToInt32(loDoc["MajorVersion"]));
            Assert.Equal(0, Convert.ToInt32(loDoc["MinorVersion"]));
            DataTable loVersions = moDb.Query("SELECT FileID, FileMajorVersion FROM tblDocVersions WHERE DocumentID = 30");
            Assert.Equal(1, loVersions.Rows.Count);
            Assert.Equal(3001, Convert.ToInt32(loVersions.Rows[0]["FileID"]));
        }
    }
}
