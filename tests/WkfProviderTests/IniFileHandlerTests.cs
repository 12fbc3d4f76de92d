using System;
using System.IO;
using wkfdp;
using Xunit;

namespace WkfProviderTests
{
    /// <summary>
    /// wkfdp's CIniFileHandler, the settings reader of the data provider connector (kernel32's INI
    /// functions, here the stubs/kernel32 replacement).
    /// </summary>
    public class IniFileHandlerTests
    {
        [Fact]
        public void Settings_AreReadWrittenAndDefaulted()
        {
            string lsIni = Path.Combine(Path.GetTempPath(), "wkfdp-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllText(lsIni, "[general]\ndbtype=MySQL\ndbname = renrato_wkf\n\n[other]\nkey=value\n");
            CIniFileHandler loHandler = new CIniFileHandler();
            loHandler.Mount(lsIni);
            wkflib.IConfigurationHandler loSettings = loHandler;

            Assert.Equal("MySQL", loSettings.GetSettings("GENERAL", "DbType", ""));
            Assert.Equal("renrato_wkf", loSettings.GetSettings("general", "dbname", ""));
            Assert.Equal("3306", loSettings.GetSettings("general", "dbport", "3306"));
            Assert.Equal("", loSettings.GetSettings("missing", "dbtype", ""));

            Assert.True(loSettings.SaveSettings("general", "dbport", "3307"));
            Assert.True(loSettings.SaveSettings("general", "dbtype", "XML"));
            Assert.Equal("3307", loSettings.GetSettings("general", "dbport", "3306"));
            Assert.Equal("XML", loSettings.GetSettings("general", "dbtype", ""));
            Assert.Equal("value", loSettings.GetSettings("other", "key", ""));

            // the section comes back as the API returns it: key=value entries, each ended by a NUL
            string[] laEntries = loSettings.GetSection("general").Split('\0');
            Assert.Equal(new[] { "dbtype=XML", "dbname = renrato_wkf", "dbport=3307" }, new[] { laEntries[0], laEntries[1], laEntries[2] });
            Assert.Equal("", laEntries[3]);
        }

        [Fact]
        public void Settings_ALongValueIsReadWhole()
        {
            string lsIni = Path.Combine(Path.GetTempPath(), "wkfdp-" + Guid.NewGuid().ToString("N") + ".ini");
            string lsValue = "Driver={RENRATO-MySQL Unicode};Server=127.0.0.1;" + new string('x', 300);
            File.WriteAllText(lsIni, "[general]\nconnection=" + lsValue + "\n");
            CIniFileHandler loHandler = new CIniFileHandler();
            loHandler.Mount(lsIni);
            Assert.Equal(lsValue, ((wkflib.IConfigurationHandler)loHandler).GetSettings("general", "connection", ""));
            File.Delete(lsIni);
        }
    }
}
