using System;
using dmsHelper;
using renvevex;
using Xunit;

namespace DmsAdminTests
{
    /// <summary>
    /// Windows authentication. The licence entry "activedirectory" decides whether the
    /// authentication-mode policy may choose it; without a licence key it is denied, so logins stay
    /// with the application's own authentication. The Windows adaptor itself runs against the
    /// advapi32 stand-in, which maps no account.
    /// </summary>
    public class WindowsAuthenticationTests
    {
        private static CAppSettings Settings()
        {
            CAppSettings loSettings = new CAppSettings();
            loSettings.ConfigFolder = Admin.ConfigFolder;
            return loSettings;
        }

        [Fact]
        public void The_licence_entry_keeps_application_authentication_when_the_policy_asks_for_windows()
        {
            CSessionContext loSession = Admin.Login();
            Assert.Equal("0", Settings().RegInfo.ExtendedInfo("activedirectory"));
            int llBefore = Admin.SetPolicy(loSession, PolicyCategoryEnum.pcSecurity, PolicyEnum.pAuthenticationMode, (int)UserAuthenticationModeEnum.uaActiveDirectory);
            try
            {
                Assert.Equal(UserAuthenticationModeEnum.uaApplication, Settings().UserAuthenticationMode);
                // the application's own check still decides: password needed, process identity refused
                Assert.NotNull(Admin.Login("admin", "admin"));
                Assert.Null(Admin.Login("admin", "not-the-password"));
                Assert.Null(Admin.Login("", ""));
            }
            finally
            {
                Admin.SetPolicy(loSession, PolicyCategoryEnum.pcSecurity, PolicyEnum.pAuthenticationMode, llBefore);
            }
        }

        [Fact]
        public void The_windows_adaptor_finds_a_named_domain_user_and_refuses_an_unmapped_process_identity()
        {
            CSessionContext loSession = Admin.Login();
            CUserManager loUserMgr = Admin.UserManager(loSession);
            CUser loUser = new CUser();
            loUser.Name = "ad" + Admin.Tag();
            loUser.FirstName = "Domain";
            loUser.LastName = loUser.Name;
            loUser.EmailID = loUser.Name + "@example.org";
            loUser.AccessType = AccessTypeEnum.atFullAccess;
            loUser.AuthenticationMode = UserAuthenticationModeEnum.uaActiveDirectory;
            loUser.PrimaryGroup = loUserMgr.RetriveGroup(1);
            Assert.NotEqual(0, loUserMgr.SaveUser(loUser));

            CAppSettings loSettings = Settings();
            CAccountManagementService loAccounts = new CAccountManagementService();
            loAccounts.StartService(moddmsHelper.GetServiceTicket(loSettings.ConfigFolder, loSettings.SecurityDBConnector));
            try
            {
                IAuthenticationAdaptor loAdaptor = new CAdaptorFactory().GetAuthenticationAdaptor(UserAuthenticationModeEnum.uaActiveDirectory);
                loAdaptor.Init(loAccounts, null);
                Assert.False(loAdaptor.RequiresUserCredentials);

                CCredentials loNamed = new CCredentials();
                loNamed.UserName = loUser.Name;
                CUserAccount loAccount = loAdaptor.AuthenticateUser(loNamed);
                Assert.NotNull(loAccount);
                Assert.Equal(loUser.OID, loAccount.UserID);

                // the application's own users are not Windows users
                CCredentials loAppUser = new CCredentials();
                loAppUser.UserName = "admin";
                Assert.Null(loAdaptor.AuthenticateUser(loAppUser));

                // no name: the process identity, which the stand-in's LookupAccountName does not map
                Assert.Null(loAdaptor.AuthenticateUser(new CCredentials()));
            }
            finally
            {
                loAccounts.StopService();
            }
        }
    }
}
