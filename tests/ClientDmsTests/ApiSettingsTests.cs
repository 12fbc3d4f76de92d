/*
 * RENRATODMS's APISettings: a user's settings written to and read back from HKCU\Software\RENRATO\<family>
 * (Mono keeps the registry under ~/.mono/registry). Each test uses a family of its own and deletes it.
 */
using System;
using Microsoft.Win32;
using RENRATO.DMS.Common;
using Xunit;

namespace ClientDmsTests
{
    public class ApiSettingsTests : IDisposable
    {
        private readonly string msFamily = "ClientDmsTests-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\RENRATO\" + msFamily, false);
        }

        [Fact]
        public void UserSettingsAreWrittenAndReadBack()
        {
            APISettings loSettings = new APISettings(msFamily);
            loSettings.SetUserName("jdoe");
            loSettings.SetUserID("42");
            loSettings.SetToken("tok-1");
            loSettings.SetLogoutMode("2");
            loSettings.SetSingelSignIn(true);
            loSettings.SetCreateLog(true);
            loSettings.SetKeepLogForDays(14);
            loSettings.SetAutoLogin(true, "Capture");
            loSettings.SetRememberPassword(true, "Capture");
            loSettings.SetDefaultCaptureFolder("/tmp/capture", "Capture");
            loSettings.SetShowNotification(false, "Capture");

            APISettings loRead = new APISettings(msFamily);
            Assert.Equal("jdoe", loRead.GetUserName());
            Assert.Equal("42", loRead.GetUserID());
            Assert.Equal("tok-1", loRead.GetToken());
            Assert.Equal("2", loRead.GetLogoutMode());
            Assert.True(loRead.IsSingleSignIn());
            Assert.True(loRead.IsCreateLog());
            Assert.Equal(14, loRead.GetKeepLogForDays());
            Assert.True(loRead.IsAutoLogin("Capture"));
            Assert.True(loRead.IsRememberPassword("Capture"));
            Assert.Equal("/tmp/capture", loRead.GetDefaultCaptureFolder("Capture"));
            Assert.False(loRead.IsShowNotificationEnabled("Capture"));
            // application values live under the application's subkey only
            Assert.False(loRead.IsAutoLogin("Other"));
        }

        [Fact]
        public void DeletesClearValuesAndSetPasswordStoresNothing()
        {
            APISettings loSettings = new APISettings(msFamily);
            loSettings.SetUserName("jdoe");
            loSettings.SetUserID("42");
            loSettings.SetToken("tok-1");
            loSettings.SetPassword("secret");
            Assert.Null(loSettings.GetPassword());

            loSettings.DeleteUserName();
            loSettings.DeleteToken();
            Assert.Equal(string.Empty, loSettings.GetUserName());
            Assert.Equal(string.Empty, loSettings.GetUserID());
            Assert.Equal(string.Empty, loSettings.GetToken());

            loSettings.SetSingelSignIn(false);
            Assert.False(loSettings.IsSingleSignIn());
        }

        [Fact]
        public void KeepLogForDaysFallsBackToThree()
        {
            APISettings loSettings = new APISettings(msFamily);
            Assert.Equal(3, loSettings.GetKeepLogForDays());
            loSettings.SetNodeValue(Registry.CurrentUser, string.Empty, "keeplogfordays", "abc");
            Assert.Equal(3, loSettings.GetKeepLogForDays());
            loSettings.DeleteRegistryValue(Registry.CurrentUser, string.Empty, "keeplogfordays");
            Assert.Null(loSettings.GetNodeValue(Registry.CurrentUser, string.Empty, "keeplogfordays"));
        }
    }
}
