/*
 * Administration jobs of the DMS SDK on MariaDB (as install.sh prepares it: master DB
 * renrato_dms_master, data DB 1 renrato_dms_data, settings in config/). Every test logs in through
 * CAuthenticationManager as the seeded admin and works on principals with throw-away names; changed
 * policies are put back.
 */
using System;
using System.IO;
using dmsHelper;
using renvevex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DmsAdminTests
{
    internal static class Admin
    {
        internal static readonly string ConfigFolder = Path.Combine(FindRoot(), "config");

        /// <summary>The work tree above the tests' output folder, else above this source file.</summary>
        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string psSourceFile = "")
        {
            foreach (string lsStart in new[] { new Uri(typeof(Admin).Assembly.CodeBase).LocalPath, psSourceFile })
            {
                string lsDir = Path.GetDirectoryName(lsStart);
                while (lsDir != null && !File.Exists(Path.Combine(lsDir, "DMS.slnx")))
                    lsDir = Path.GetDirectoryName(lsDir);
                if (lsDir != null)
                    return lsDir;
            }
            return null;
        }

        internal static string Tag()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        internal static CSessionContext Login(string psUser = "admin", string psPassword = "admin")
        {
            CAuthenticationManager loAuthMgr = new CAuthenticationManager();
            loAuthMgr.AppSettings.ConfigFolder = ConfigFolder;
            loAuthMgr.AppSettings.AppName = "DmsAdminTests";
            CCredentials loCredentials = new CCredentials();
            loCredentials.UserName = psUser;
            loCredentials.Password = psPassword;
            return loAuthMgr.Login(loCredentials, AccessModeEnum.amFullAccess);
        }

        internal static void Logout(CSessionContext poSession)
        {
            CAuthenticationManager loAuthMgr = new CAuthenticationManager();
            loAuthMgr.AppSettings.ConfigFolder = ConfigFolder;
            loAuthMgr.Logout(poSession);
        }

        internal static CUserManager UserManager(CSessionContext poSession)
        {
            CUserManager loUserMgr = new CUserManager();
            loUserMgr.MasterDB = poSession.MasterDB;
            return loUserMgr;
        }

        /// <summary>A new full-access user in the Administrators group (primary), with a password set by the admin.</summary>
        internal static CUser NewUser(CUserManager poUserMgr, string psName, string psPassword)
        {
            CUser loUser = new CUser();
            loUser.Name = psName;
            loUser.FirstName = "Test";
            loUser.LastName = psName;
            loUser.EmailID = psName + "@example.org";
            loUser.AccessType = AccessTypeEnum.atFullAccess;
            loUser.PrimaryGroup = poUserMgr.RetriveGroup(1);
            Assert.NotEqual(0, poUserMgr.SaveUser(loUser));
            Assert.True(poUserMgr.SetPassword(loUser, psPassword));
            return loUser;
        }

        internal static CRole NewRole(CUserManager poUserMgr, string psName)
        {
            CRole loRole = new CRole();
            loRole.Name = psName;
            loRole.Description = "test role";
            Assert.NotEqual(0, poUserMgr.SaveRole(loRole));
            return loRole;
        }

        /// <summary>Sets one integer policy through CPolicyManager and returns its value before.</summary>
        internal static int SetPolicy(CSessionContext poSession, PolicyCategoryEnum peCategory, PolicyEnum pePolicy, int plValue)
        {
            CPolicyManager loPolicyMgr = new CPolicyManager();
            loPolicyMgr.MasterDB = poSession.MasterDB;
            foreach (CPolicy loPolicy in loPolicyMgr.RetrivePoliciesByCategory(peCategory))
            {
                if (loPolicy.OID == (int)pePolicy)
                {
                    CIntegerValue loValue = (CIntegerValue)loPolicy.PolicyValue;
                    int llBefore = loValue.IsNullValue ? 0 : loValue.Value;
                    loValue.Value = plValue;
                    Assert.Equal((int)pePolicy, loPolicyMgr.SavePolicy(poSession.Ticket, loPolicy));
                    return llBefore;
                }
            }
            throw new InvalidOperationException("policy " + pePolicy + " not found");
        }
    }
}
