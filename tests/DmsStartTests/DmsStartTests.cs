/*
 * The DMS SDK's start on MariaDB (as install.sh prepares it: master DB renrato_dms_master, data DB 1
 * renrato_dms_data, settings in config/): log in and out, connected users, registering a data DB
 * and its hold, mounting a data DB with its registry. Sessions get an application name of their own;
 * a registered data DB is a throw-away database, dropped (and unregistered) afterwards; changed
 * settings are put back.
 */
using System;
using System.Data.Odbc;
using System.Diagnostics;
using System.IO;
using System.Linq;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsStartTests
{
    public class DmsStartTests
    {
        internal static readonly string RepoRoot = FindRoot();
        internal static readonly string ConfigFolder = Path.Combine(RepoRoot, "config");

        /// <summary>The work tree above the tests' output folder, else above this source file.</summary>
        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string psSourceFile = "")
        {
            foreach (string lsStart in new[] { new Uri(typeof(DmsStartTests).Assembly.CodeBase).LocalPath, psSourceFile })
            {
                string lsDir = Path.GetDirectoryName(lsStart);
                while (lsDir != null && !File.Exists(Path.Combine(lsDir, "DMS.slnx")))
                    lsDir = Path.GetDirectoryName(lsDir);
                if (lsDir != null)
                    return lsDir;
            }
            return null;
        }

        internal static CAuthenticationManager NewAuthManager(string psAppName, string psConfigFolder = null)
        {
            CAuthenticationManager loAuthMgr = new CAuthenticationManager();
            loAuthMgr.AppSettings.ConfigFolder = psConfigFolder ?? ConfigFolder;
            loAuthMgr.AppSettings.AppName = psAppName;
            return loAuthMgr;
        }

        internal static CSessionContext Login(CAuthenticationManager poAuthMgr, string psUser = "admin", string psPassword = "admin")
        {
            CCredentials loCredentials = new CCredentials();
            loCredentials.UserName = psUser;
            loCredentials.Password = psPassword;
            return poAuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
        }

        internal static string[] Tickets(CSessionContext poSession)
        {
            CConnectionManager loConnMgr = new CConnectionManager();
            loConnMgr.MasterDB = poSession.MasterDB;
            return loConnMgr.ConnectedUsers.Cast<CConnectedUser>().Select(u => u.OID).ToArray();
        }

        /// <summary>Runs SQL (or a file of it) with the mysql client as the SDK's own DB user.</summary>
        internal static void Mysql(string psDB, string psSQL, string psFile = null)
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

        /// <summary>Runs one statement through ODBC as the SDK's own DB user, its values bound to the "?" markers.</summary>
        internal static void Sql(string psDB, string psSQL, params object[] paValues)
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
        public void Login_opens_a_session_and_logout_ends_it()
        {
            CAuthenticationManager loAuthMgr = NewAuthManager("DmsStartTests-login");
            CSessionContext loSession = Login(loAuthMgr);
            Assert.NotNull(loSession);
            Assert.Equal("admin", loSession.WhoAmI.UserName);
            Assert.True(loSession.WhoAmI.IsInSuperAdminRole);
            string lsTicket = loSession.Ticket.TicketID;
            Assert.Contains(lsTicket, Tickets(loSession));

            CSessionContext loOther = Login(NewAuthManager("DmsStartTests-login"));
            Assert.True(loAuthMgr.Logout(loSession));
            Assert.DoesNotContain(lsTicket, Tickets(loOther));
            Assert.False(loAuthMgr.Logout(loSession));
            loAuthMgr.Logout(loOther);
        }

        [Fact]
        public void Wrong_password_and_unknown_user_are_refused()
        {
            Assert.Null(Login(NewAuthManager("DmsStartTests-refused"), "admin", "not-the-password"));
            Assert.Null(Login(NewAuthManager("DmsStartTests-refused"), "nobody-here", "admin"));
        }

        [Fact]
        public void Connected_users_are_listed_disconnected_and_swept_when_inactive()
        {
            string lsApp = "DmsStartTests-users-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            CAuthenticationManager loAuthMgr = NewAuthManager(lsApp);
            CSessionContext loAdmin = Login(loAuthMgr);
            CSessionContext loIdle = Login(NewAuthManager(lsApp));
            CSessionContext loGone = Login(NewAuthManager(lsApp));
            try
            {
                CConnectionManager loConnMgr = new CConnectionManager();
                loConnMgr.MasterDB = loAdmin.MasterDB;
                CConnectedUser loUser = loConnMgr.ConnectedUsers.Cast<CConnectedUser>().Single(u => u.OID == loIdle.Ticket.TicketID);
                Assert.Equal(lsApp, loUser.AppName);
                Assert.Equal("admin", ((ISecurityPrincipal)loUser.LogonUser).Name);

                Assert.True(loConnMgr.DisconnectUser(loGone.Ticket.TicketID, "test"));
                Assert.False(loConnMgr.DisconnectUser(loGone.Ticket.TicketID, "test"));

                // the idle session was last used an hour ago; the sweep (30 minutes) ends it alone
                Sql("renrato_dms_master", "UPDATE tblLogonSession SET LastAccessedDateTime = DATE_SUB(NOW(), INTERVAL 60 MINUTE) WHERE TicketID = ?", loIdle.Ticket.TicketID);
                Assert.Equal(1, loConnMgr.DisconnectInActiveUsers(lsApp, 30));
                string[] laTickets = Tickets(loAdmin);
                Assert.DoesNotContain(loIdle.Ticket.TicketID, laTickets);
                Assert.DoesNotContain(loGone.Ticket.TicketID, laTickets);
                Assert.Contains(loAdmin.Ticket.TicketID, laTickets);
            }
            finally
            {
                loAuthMgr.Logout(loAdmin);
            }
        }

        [Fact]
        public void A_text_cut_at_its_limit_through_a_backslash_stays_one_literal()
        {
            CAuthenticationManager loAuthMgr = NewAuthManager("DmsStartTests-literal");
            CSessionContext loSession = Login(loAuthMgr);
            try
            {
                IPersistContext loMaster = loSession.MasterDB;
                CPassThroughQuery loQuery = new CPassThroughQuery();
                loQuery.SQL = "SELECT " + loMaster.Adaptor().DBStringW(@"D:\Archive\2024", false, 12);
                Assert.Equal(@"D:\Archive", loMaster.ExecuteScalar(loQuery, "-"));
            }
            finally
            {
                loAuthMgr.Logout(loSession);
            }
        }

        [Fact]
        public void Data_DB_1_mounts_lists_its_entities_and_keeps_registry_settings()
        {
            CAuthenticationManager loAuthMgr = NewAuthManager("DmsStartTests-mount");
            CSessionContext loSession = Login(loAuthMgr);
            try
            {
                CDBManager loDBMgr = new CDBManager();
                loDBMgr.MasterDB = loSession.MasterDB;
                CDB loDB = new CDB();
                loDB.Mount(loDBMgr.Retrive(1), loSession);
                Assert.Equal(DBStateEnum.dbStateOpen, loDB.State);
                Assert.Equal("3820", loDB.DBVersion);
                Assert.False(loDB.IsReadonly);
                Assert.NotNull(loDB.Schema.Entities.GetEntityBySchemaName("tblDocument"));

                string lsOld = loDB.Registry.GetDBRegistryKey(DBRegKeysEnum.dbrkDBDocVersionLimit);
                try
                {
                    Assert.True(loDB.Registry.SetDBRegistryKey(DBRegKeysEnum.dbrkDBDocVersionLimit, "7"));
                    Assert.Equal("7", loDB.Registry.GetDBRegistryKey(DBRegKeysEnum.dbrkDBDocVersionLimit));
                }
                finally
                {
                    loDB.Registry.SetDBRegistryKey(DBRegKeysEnum.dbrkDBDocVersionLimit, lsOld.Length > 0 ? lsOld : "0");
                }
                loDB.Unmount();
                Assert.Equal(DBStateEnum.dbStateClosed, loDB.State);
            }
            finally
            {
                loAuthMgr.Logout(loSession);
            }
        }
        [Fact]
        public void A_data_DB_is_registered_put_on_hold_released_and_mounted_read_only_under_another_master()
        {
            string lsDBName = "dmsstart_" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Mysql("", "CREATE DATABASE " + lsDBName + " CHARACTER SET utf8mb4");
            CAuthenticationManager loAuthMgr = NewAuthManager("DmsStartTests-register");
            CSessionContext loSession = null;
            int llID = 0;
            try
            {
                foreach (string lsFile in new[] { "dms-tables-mysql.sql", "seed-common-mysql.sql", "dms-data-mysql.sql" })
                    Mysql(lsDBName, null, Path.Combine(RepoRoot, "schema", lsFile));
                Sql(lsDBName, "UPDATE tblRegistry SET RegistryValue = ? WHERE RegistryKey = 'AssociateGUID'", Guid.NewGuid().ToString().ToUpper());
                loSession = Login(loAuthMgr);
                CDBManager loDBMgr = new CDBManager();
                loDBMgr.MasterDB = loSession.MasterDB;

                CDBConnector loNew = new CDBConnector();
                loNew.DBType = DBTypeEnum.dbMySQL;
                loNew.DisplayName = lsDBName;
                loNew.DBName = lsDBName;
                loNew.DBLocation = loSession.MasterDB.DBConnector.DBLocation;
                loNew.Port = loSession.MasterDB.DBConnector.Port;
                loNew.UserName = loSession.MasterDB.DBConnector.UserName;
                loNew.Password = loSession.MasterDB.DBConnector.Password;
                Assert.True(((IDBConnector)loNew).TestConnection());
                loNew.DBName = lsDBName + "_none";
                Assert.False(((IDBConnector)loNew).TestConnection());
                loNew.DBName = lsDBName;

                llID = loDBMgr.SaveConnector(loNew);
                Assert.True(llID > 0);
                Assert.Contains(llID, loDBMgr.DBConnectors.Cast<CDBConnector>().Select(c => c.OID));
                CDBConnector loSaved = loDBMgr.Retrive(llID);
                Assert.Equal(lsDBName, loSaved.DBName);
                Assert.Equal("renrato", loSaved.Password);
                Assert.False(loSaved.OnHold);

                Assert.True(loDBMgr.DBPutOnHold(loSaved, "test"));
                Assert.True(loDBMgr.Retrive(llID).OnHold);
                // a held DB refuses changes and mounts read-only
                Assert.Equal(0, loDBMgr.SaveConnector(loDBMgr.Retrive(llID)));
                CDB loDB = new CDB();
                loDB.Mount(loDBMgr.Retrive(llID), loSession);
                Assert.True(loDB.IsReadonly);
                loDB.Unmount();

                Assert.True(loDBMgr.ReleaseDBOnHold(loDBMgr.Retrive(llID), "test"));
                Assert.False(loDBMgr.Retrive(llID).OnHold);
                loDB.Mount(loDBMgr.Retrive(llID), loSession);
                Assert.False(loDB.IsReadonly);
                loDB.Unmount();

                // bound to another master DB: mounted read-only
                Mysql(lsDBName, "UPDATE tblRegistry SET RegistryValue = 'ANOTHER-MASTER' WHERE RegistryKey = 'MasterDBGUID'");
                loDB = new CDB();
                loDB.Mount(loDBMgr.Retrive(llID), loSession);
                Assert.True(loDB.IsReadonly);
                loDB.Unmount();
            }
            finally
            {
                if (llID > 0)
                    Sql("renrato_dms_master", "DELETE FROM tblDBList WHERE DBListID = ?", llID);
                Mysql("", "DROP DATABASE IF EXISTS " + lsDBName);
                if (loSession != null)
                    loAuthMgr.Logout(loSession);
            }
        }

        [Fact]
        public void The_master_DB_location_the_SDK_writes_is_read_back_at_the_next_login()
        {
            string lsFolder = Path.Combine(Path.GetTempPath(), "dmsstart-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lsFolder);
            try
            {
                foreach (string lsFile in Directory.GetFiles(ConfigFolder))
                    File.Copy(lsFile, Path.Combine(lsFolder, Path.GetFileName(lsFile)));
                CAuthenticationManager loAuthMgr = NewAuthManager("DmsStartTests-location", lsFolder);
                CSessionContext loSession = Login(loAuthMgr);
                File.Delete(Path.Combine(lsFolder, "multi-user.gdx"));
                new CDBManager().SaveMasterDBConnector(loSession, loSession.MasterDB.DBConnector);
                loAuthMgr.Logout(loSession);
                Assert.True(File.Exists(Path.Combine(lsFolder, "multi-user.gdx")));

                // its DB password is written in Base64 with '=' padding ("renrato")
                CAuthenticationManager loNextMgr = NewAuthManager("DmsStartTests-location", lsFolder);
                CSessionContext loNext = Login(loNextMgr);
                Assert.NotNull(loNext);
                Assert.Equal("renrato", loNext.MasterDB.DBConnector.Password);
                loNextMgr.Logout(loNext);
            }
            finally
            {
                Directory.Delete(lsFolder, true);
            }
        }
        [Fact]
        public void A_user_without_the_open_DB_privilege_is_refused_the_mount()
        {
            int llUserID = 900000 + new Random().Next(90000);
            string lsUser = "dmsstart" + llUserID;
            string lsHash = Convert.ToBase64String(System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("secret")));
            string[] laCleanup = { "DELETE FROM tblUserRoleLink WHERE UserID = ?", "DELETE FROM tblGroupUserLink WHERE UserID = ?",
                "DELETE FROM tblUserAudit WHERE UserID = ?", "DELETE FROM tblUsers WHERE UserID = ?",
                "DELETE FROM tblRolePrivilegeLink WHERE RolePrivilegeLinkID = ?", "DELETE FROM tblRoles WHERE RoleID = ?" };
            // a full-access user in the limited role (4), which holds no privileges
            Sql("renrato_dms_master",
                "INSERT INTO tblUsers (UserID,UserName,UserFullName,UserPassword,UserType,AuthenticationMode,AccessTypeMask,EncryptionType,PrimaryGroupID,IsLocked,Deactivated,IsSystemDefined,LogonAttempts,MustChangePassword,CannotChangePassword,PasswordNeverExpires,PasswordLastModified,CreatedDate,ModifiedDate)" +
                " VALUES (?,?,?,?,0,0,1,0,1,0,0,0,0,0,0,1,NOW(),NOW(),NOW())", llUserID, lsUser, lsUser, lsHash);
            Sql("renrato_dms_master", "INSERT INTO tblUserAudit (AuditID,UserID,UserFullName,IsActive,CreatedDate,ModifiedDate) VALUES (?,?,?,1,NOW(),NOW())", llUserID, llUserID, lsUser);
            Sql("renrato_dms_master", "INSERT INTO tblGroupUserLink (GroupUserLinkID,GroupID,UserID,PrimaryGroupLink,CreatedDate,ModifiedDate) VALUES (?,1,?,1,NOW(),NOW())", llUserID, llUserID);
            Sql("renrato_dms_master", "INSERT INTO tblUserRoleLink (UserRoleLinkID,UserID,RoleID,CreatedDate,ModifiedDate) VALUES (?,?,4,NOW(),NOW())", llUserID, llUserID);
            CAuthenticationManager loAuthMgr = NewAuthManager("DmsStartTests-refused-mount");
            CSessionContext loSession = null;
            try
            {
                loSession = Login(loAuthMgr, lsUser, "secret");
                Assert.NotNull(loSession);
                Assert.False(loSession.WhoAmI.IsInSuperAdminRole);
                CDBManager loDBMgr = new CDBManager();
                loDBMgr.MasterDB = loSession.MasterDB;
                CDB loDB = new CDB();
                loDB.Mount(loDBMgr.Retrive(1), loSession);
                Assert.NotEqual(DBStateEnum.dbStateOpen, loDB.State);
                loAuthMgr.Logout(loSession);

                // with a role of its own that grants the open DB privilege (16), the same user mounts it
                Sql("renrato_dms_master", "INSERT INTO tblRoles (RoleID,RoleName,RoleDescription,IsSystemDefined,CreatedDate,ModifiedDate) VALUES (?,?,'',0,NOW(),NOW())", llUserID, lsUser);
                Sql("renrato_dms_master", "INSERT INTO tblRolePrivilegeLink (RolePrivilegeLinkID,RoleID,PrivilegeID,PrivilegeLevel,CreatedDate,ModifiedDate) VALUES (?,?,16,70,NOW(),NOW())", llUserID, llUserID);
                Sql("renrato_dms_master", "UPDATE tblUserRoleLink SET RoleID = ? WHERE UserID = ?", llUserID, llUserID);
                loSession = Login(loAuthMgr, lsUser, "secret");
                loDBMgr.MasterDB = loSession.MasterDB;
                loDB.Mount(loDBMgr.Retrive(1), loSession);
                Assert.Equal(DBStateEnum.dbStateOpen, loDB.State);
                loDB.Unmount();
            }
            finally
            {
                if (loSession != null)
                    loAuthMgr.Logout(loSession);
                foreach (string lsSQL in laCleanup)
                {
                    Sql("renrato_dms_master", lsSQL, llUserID);
                    Sql("renrato_dms_data", lsSQL, llUserID);
                }
            }
        }
    }
}
