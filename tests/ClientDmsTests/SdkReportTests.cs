/*
 * SDKReport on the DMS (as install.sh prepares it: data DB 1, login admin/admin, settings in
 * config/): a report's layout saved to data DB 1 (tblReports) and loaded back. Saved reports are
 * deleted again.
 */
using System;
using System.Data.Odbc;
using System.IO;
using dmsHelper;
using renvevex;
using Xunit;

namespace ClientDmsTests
{
    public class SdkReportTests
    {
        internal static readonly string RepoRoot = FindRoot();

        /// <summary>The work tree above the tests' output folder, else above this source file.</summary>
        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string psSourceFile = "")
        {
            foreach (string lsStart in new[] { new Uri(typeof(SdkReportTests).Assembly.CodeBase).LocalPath, psSourceFile })
            {
                string lsDir = Path.GetDirectoryName(lsStart);
                while (lsDir != null && !File.Exists(Path.Combine(lsDir, "DMS.slnx")))
                    lsDir = Path.GetDirectoryName(lsDir);
                if (lsDir != null)
                    return lsDir;
            }
            return null;
        }

        private static CSessionContext Login(CAuthenticationManager poAuthMgr)
        {
            poAuthMgr.AppSettings.ConfigFolder = Path.Combine(RepoRoot, "config");
            poAuthMgr.AppSettings.AppName = "ClientDmsTests";
            CCredentials loCredentials = new CCredentials();
            loCredentials.UserName = "admin";
            loCredentials.Password = "admin";
            return poAuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
        }

        private static CReportListItem Retrieve(CSessionContext poSession, int plReportOID)
        {
            CDB loDB = new CDB();
            CDBManager loDBMgr = new CDBManager();
            loDBMgr.MasterDB = poSession.MasterDB;
            loDB.Mount(loDBMgr.Retrive(1), poSession);
            try
            {
                CReportManager loReportMgr = new CReportManager();
                loReportMgr.DB = loDB;
                return loReportMgr.RetriveReport(plReportOID);
            }
            finally
            {
                loDB.Unmount();
            }
        }

        /// <summary>Removes a saved report (the SDK's DeleteReport refuses a report item: its EntityTypeCode is the master view's).</summary>
        private static void Delete(int plReportOID)
        {
            using (OdbcConnection loConn = new OdbcConnection("Driver=RENRATO-MySQL Unicode;SERVER=127.0.0.1;DATABASE=renrato_dms_data;UID=renrato;PASSWORD=renrato;PORT=3306;OPTION=3;"))
            using (OdbcCommand loCmd = new OdbcCommand("DELETE FROM tblReports WHERE ReportID = ?", loConn))
            {
                loCmd.Parameters.AddWithValue("@id", plReportOID);
                loConn.Open();
                loCmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ReportLayoutIsSavedToTheDmsAndLoadedBack()
        {
            CAuthenticationManager loAuthMgr = new CAuthenticationManager();
            CSessionContext loSession = Login(loAuthMgr);
            Assert.NotNull(loSession);
            int llOID = -1;
            try
            {
                CQuery loQuery = new CQuery();
                loQuery.EntityName = "tblDocument";
                string lsQueryXML = ((IXMLSerializer)loQuery).Serialize();
                SDKReport.SDKReport loReport = new SDKReport.SDKReport();
                loReport.DBID = 1;
                loReport.DBGUID = "renrato_dms_data##1";
                loReport.DisplayName = "  Monthly invoices  ";
                loReport.QueryXML = lsQueryXML;

                Assert.True(loReport.SaveToDB(loSession));
                llOID = (int)loReport.ReportOID;
                Assert.True(llOID > 0);

                CReportListItem loItem = Retrieve(loSession, llOID);
                Assert.Equal("Monthly invoices", loItem.ReportName);
                Assert.Contains("Monthly invoices", loItem.Report.ReportLayout);

                SDKReport.SDKReport loLoaded = new SDKReport.SDKReport(1, loItem);
                Assert.Equal(llOID, loLoaded.ReportOID);
                Assert.Equal(1, loLoaded.DBID);
                Assert.Equal("renrato_dms_data##1", loLoaded.DBGUID);
                Assert.Equal("Monthly invoices", loLoaded.DisplayName);
                Assert.Equal(lsQueryXML, loLoaded.QueryXML);
                // the layout carries the data set's schema
                Assert.Contains("xs:schema", loLoaded.XMLSchema);

                // saved again under its OID: the report is updated, not added
                loLoaded.DisplayName = "Quarterly invoices";
                Assert.True(loLoaded.SaveToDB(loSession));
                Assert.Equal(llOID, loLoaded.ReportOID);
                Assert.Equal("Quarterly invoices", Retrieve(loSession, llOID).ReportName);
            }
            finally
            {
                if (llOID > 0) Delete(llOID);
                loAuthMgr.Logout(loSession);
            }
        }
    }
}
