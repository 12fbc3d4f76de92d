/*
 * Upgrade of a data DB of an older version through CDBUpgradeManager: a throw-away data DB (the
 * shipped schema, its version set back to 3810, so the steps 3811-3820 run) is brought to 3820 and dropped afterwards. The
 * steps read report scripts from the Reports folder of the config folder (a throw-away copy here).
 */
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsRecordsTests
{
    public class UpgradeTests
    {
        /// <summary>Runs SQL (or a file of it) with the mysql client as the SDK's own DB user.</summary>
        private static void Mysql(string psDB, string psSQL, string psFile = null)
        {
            ProcessStartInfo loInfo = new ProcessStartInfo("mysql", "--protocol=tcp -h127.0.0.1 -P3306 -urenrato -prenrato " + psDB + (psSQL != null ? " -e \"" + psSQL + "\"" : ""));
            loInfo.UseShellExecute = false;
            loInfo.RedirectStandardInput = true;
            loInfo.RedirectStandardError = true;
            using (Process loProc = Process.Start(loInfo))
            {
                if (psFile != null)
                    loProc.StandardInput.Write(File.ReadAllText(psFile));
                loProc.StandardInput.Close();
                string lsErr = loProc.StandardError.ReadToEnd();
                loProc.WaitForExit();
                Assert.True(loProc.ExitCode == 0, lsErr);
            }
        }

        private static void Sql(string psDB, string psSQL, params object[] paValues)
        {
            using (OdbcConnection loConn = new OdbcConnection("Driver=RENRATO-MySQL Unicode;SERVER=127.0.0.1;DATABASE=" + psDB + ";UID=renrato;PASSWORD=renrato;PORT=3306;OPTION=3;"))
            using (OdbcCommand loCmd = new OdbcCommand(psSQL, loConn))
            {
                foreach (object loValue in paValues)
                    loCmd.Parameters.Add(new OdbcParameter { Value = loValue });
                loConn.Open();
                loCmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void DataDBOfAnOlderVersion_IsUpgradedTo3820()
        {
            string lsDBName = "recrupg_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string lsFolder = Path.Combine(Path.GetTempPath(), lsDBName);
            Mysql("", "CREATE DATABASE " + lsDBName + " CHARACTER SET utf8mb4");
            try
            {
                foreach (string lsFile in new[] { "dms-tables-mysql.sql", "seed-common-mysql.sql", "dms-data-mysql.sql" })
                    Mysql(lsDBName, null, Path.Combine(DmsSession.RepoRoot, "schema", lsFile));
                Sql(lsDBName, "UPDATE tblRegistry SET RegistryValue = ? WHERE RegistryKey = 'AssociateGUID'", Guid.NewGuid().ToString().ToUpper());
                Sql(lsDBName, "UPDATE tblRegistry SET RegistryValue = ? WHERE RegistryKey = 'Version'", "3810");
                Directory.CreateDirectory(Path.Combine(lsFolder, "Reports"));
                foreach (string lsFile in Directory.GetFiles(DmsSession.ConfigFolder))
                    File.Copy(lsFile, Path.Combine(lsFolder, Path.GetFileName(lsFile)));

                using (DmsSession loSession = new DmsSession(lsFolder))
                {
                    CDBConnector loConnector = new CDBConnector();
                    loConnector.DBType = DBTypeEnum.dbMySQL;
                    loConnector.DisplayName = lsDBName;
                    loConnector.DBName = lsDBName;
                    loConnector.DBLocation = loSession.Session.MasterDB.DBConnector.DBLocation;
                    loConnector.Port = loSession.Session.MasterDB.DBConnector.Port;
                    loConnector.UserName = loSession.Session.MasterDB.DBConnector.UserName;
                    loConnector.Password = loSession.Session.MasterDB.DBConnector.Password;
                    CUnregisteredDB loOld = new CUnregisteredDB();
                    loOld.Mount(loConnector);
                    Assert.Equal("3810", loOld.DBVersion);
                    Assert.Equal("3820", new CDBUpgradeManager().UpgradeDataDB(loOld, loSession.Session));
                    loOld.Unmount();

                    CUnregisteredDB loNew = new CUnregisteredDB();
                    loNew.Mount(loConnector);
                    Assert.Equal("3820", loNew.DBVersion);
                    loNew.Unmount();
                }
            }
            finally
            {
                Mysql("", "DROP DATABASE " + lsDBName);
                if (Directory.Exists(lsFolder))
                    Directory.Delete(lsFolder, true);
            }
        }
    }
}
