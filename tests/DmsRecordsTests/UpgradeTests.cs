/*
 * Upgrade of a data DB of an older version through CDBUpgradeManager: a throw-away data DB (the
 * shipped schema, its version set back to 3810, so the steps 3811-3820 run) is brought to 3820 and dropped afterwards. The
 * steps read report scripts from the Reports folder of the shipped config folder.
 * A throw-away master DB (the shipped schema without the 4009 step's objects, at 4008) is brought to
 * 4009, the last master step the code has.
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

        private static string Scalar(string psDB, string psSQL)
        {
            using (OdbcConnection loConn = new OdbcConnection("Driver=RENRATO-MySQL Unicode;SERVER=127.0.0.1;DATABASE=" + psDB + ";UID=renrato;PASSWORD=renrato;PORT=3306;OPTION=3;"))
            using (OdbcCommand loCmd = new OdbcCommand(psSQL, loConn))
            {
                loConn.Open();
                return Convert.ToString(loCmd.ExecuteScalar());
            }
        }

        /// <summary>A connector to the database of that name, on the master DB's server and login.</summary>
        private static CDBConnector Connector(DmsSession poSession, string psDBName)
        {
            CDBConnector loConnector = new CDBConnector();
            loConnector.DBType = DBTypeEnum.dbMySQL;
            loConnector.DisplayName = psDBName;
            loConnector.DBName = psDBName;
            loConnector.DBLocation = poSession.Session.MasterDB.DBConnector.DBLocation;
            loConnector.Port = poSession.Session.MasterDB.DBConnector.Port;
            loConnector.UserName = poSession.Session.MasterDB.DBConnector.UserName;
            loConnector.Password = poSession.Session.MasterDB.DBConnector.Password;
            return loConnector;
        }

        [Fact]
        public void DataDBOfAnOlderVersion_IsUpgradedTo3820()
        {
            string lsDBName = "recrupg_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Mysql("", "CREATE DATABASE " + lsDBName + " CHARACTER SET utf8mb4");
            try
            {
                foreach (string lsFile in new[] { "dms-tables-mysql.sql", "seed-common-mysql.sql", "dms-data-mysql.sql" })
                    Mysql(lsDBName, null, Path.Combine(DmsSession.RepoRoot, "schema", lsFile));
                Sql(lsDBName, "UPDATE tblRegistry SET RegistryValue = ? WHERE RegistryKey = 'AssociateGUID'", Guid.NewGuid().ToString().ToUpper());
                Sql(lsDBName, "UPDATE tblRegistry SET RegistryValue = ? WHERE RegistryKey = 'Version'", "3810");

                using (DmsSession loSession = new DmsSession())
                    Assert.Equal("3820", new CDBUpgradeManager().UpgradeDataDB(Connector(loSession, lsDBName), loSession.Session));
                Assert.Equal("3820", Scalar(lsDBName, "SELECT RegistryValue FROM tblRegistry WHERE RegistryKey = 'Version'"));
            }
            finally
            {
                Mysql("", "DROP DATABASE " + lsDBName);
            }
        }

        [Fact]
        public void MasterDBOfAnOlderVersion_IsUpgradedAsFarAsTheStepsGo()
        {
            string lsDBName = "recrupgm_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Mysql("", "CREATE DATABASE " + lsDBName + " CHARACTER SET utf8mb4");
            try
            {
                foreach (string lsFile in new[] { "dms-tables-mysql.sql", "seed-common-mysql.sql", "dms-master-mysql.sql" })
                    Mysql(lsDBName, null, Path.Combine(DmsSession.RepoRoot, "schema", lsFile));
                Sql(lsDBName, "UPDATE tblRegistry SET RegistryValue = ? WHERE RegistryKey = 'MasterDBVersion'", "4008");
                // A 4008 master lacks the objects the 4009 step makes: its five tables (with their
                // entity metadata), the OnHold / RetentionLabelID columns of tblDBList / tblEntity, the
                // privilege groups from 66 on and the record series' secure entity (code 62).
                const string NEW_4009 = "SELECT EntityID FROM tblEntity WHERE SchemaName IN ('tblJobMetadata','tblCalloutSubscription','tblSchedule','tblRetentionLabel','tblJobQueue')";
                foreach (string lsSQL in new[] {
                    "DROP TABLE tblJobMetadata, tblCalloutSubscription, tblSchedule, tblRetentionLabel, tblJobQueue",
                    "ALTER TABLE tblDBList DROP COLUMN OnHold", "ALTER TABLE tblEntity DROP COLUMN RetentionLabelID",
                    "DELETE FROM tblRelationship WHERE ReferencingEntityID IN (" + NEW_4009 + ") OR ReferencedEntityID IN (" + NEW_4009 + ")",
                    "DELETE FROM tblFieldList WHERE EntityID IN (" + NEW_4009 + ") OR SchemaName IN ('OnHold','RetentionLabelID','RetentionLabelIDName')"
                        + " AND EntityID IN (SELECT EntityID FROM tblEntity WHERE SchemaName IN ('tblDBList','tblEntity'))",
                    "DELETE FROM tblEntityMap WHERE EntityID IN (" + NEW_4009 + ")",
                    "DELETE FROM tblEntity WHERE SchemaName IN ('tblJobMetadata','tblCalloutSubscription','tblSchedule','tblRetentionLabel','tblJobQueue')",
                    "DELETE FROM tblRolePrivilegeLink WHERE PrivilegeID IN (SELECT PrivilegeID FROM tblPrivileges WHERE PrivilegeGroupID >= 66 OR SecureEntityID = 62)",
                    "DELETE FROM tblPrivileges WHERE PrivilegeGroupID >= 66 OR SecureEntityID = 62",
                    "DELETE FROM tblPrivilegeGroup WHERE PrivilegeGroupID >= 66", "DELETE FROM tblSecureEntity WHERE EntityTypeCode = 62" })
                    Sql(lsDBName, lsSQL);
                const string DBLIST = "SELECT COUNT(*) FROM tblPrivileges WHERE SecureEntityID = 1";
                int liDBList = Convert.ToInt32(Scalar(lsDBName, DBLIST));

                // The steps end at 4009 (no step 4010-4017 exists); CMasterDB demands 4017.
                using (DmsSession loSession = new DmsSession())
                    Assert.Equal("4009", new CDBUpgradeManager().UpgradeMasterDB(Connector(loSession, lsDBName)));
                Assert.Equal("4009", Scalar(lsDBName, "SELECT RegistryValue FROM tblRegistry WHERE RegistryKey = 'MasterDBVersion'"));
                Assert.Equal("5", Scalar(lsDBName, "SELECT COUNT(*) FROM (" + NEW_4009 + ") AS t"));
                Assert.Equal("5", Scalar(lsDBName, "SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()"
                    + " AND TABLE_NAME IN ('tblJobMetadata','tblCalloutSubscription','tblSchedule','tblRetentionLabel','tblJobQueue')"));
                Assert.Equal("2", Scalar(lsDBName, "SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE()"
                    + " AND (TABLE_NAME, COLUMN_NAME) IN (('tblDBList','OnHold'),('tblEntity','RetentionLabelID'))"));
                // Privilege groups 66-84 as PrivilegeGroupEnum numbers them (76 = mark as vital, with
                // its PermissionEnum bit); the record series as a core secure entity (no DB GUID); the
                // on-hold/reset privileges of the DB list's secure entity (code 35, ID 1).
                Assert.Equal("84", Scalar(lsDBName, "SELECT MAX(PrivilegeGroupID) FROM tblPrivilegeGroup"));
                Assert.Equal("MarkAsVital 1048576", Scalar(lsDBName, "SELECT CONCAT(Name, ' ', PrivilegeAccessBitMask) FROM tblPrivilegeGroup WHERE PrivilegeGroupID = 76"));
                Assert.Equal("1", Scalar(lsDBName, "SELECT COUNT(*) FROM tblSecureEntity WHERE EntityTypeCode = 62 AND DBGUID IS NULL"));
                Assert.Equal(liDBList + 2, Convert.ToInt32(Scalar(lsDBName, DBLIST)));
            }
            finally
            {
                Mysql("", "DROP DATABASE " + lsDBName);
            }
        }
    }
}
