using System.IO;
using Xunit;

namespace WkfServerTests
{
    public class ServerStartTests
    {
        // The server starts from its ini on MariaDB and answers from the workflow database.
        [Fact]
        public void ServerStartsFromItsIniOnMariaDB()
        {
            string sIni = ServerRun.WriteIni(ServerRun.NewWorkflowDB("wkfsrv_job1"));
            ServerRun oRun = ServerRun.Run(sIni, "show 999999");
            Assert.True(oRun.ExitCode == 0, oRun.Output + oRun.Error);
            Assert.StartsWith("started ", oRun.Output);
            Assert.Contains("error no process 999999", oRun.Output);
        }

        // A dbtype that no data provider serves is reported and the server does not start.
        [Fact]
        public void WrongDbTypeIsReported()
        {
            string sIni = ServerRun.WriteIni("wkfsrv_job1", "ORACLE");
            ServerRun oRun = ServerRun.Run(sIni, "show 1");
            Assert.Equal(1, oRun.ExitCode);
            Assert.DoesNotContain("started", oRun.Output);
            Assert.Contains("dbtype=ORACLE", oRun.Error);
        }

        // The ini is read through ConfigurationAdaptor: a missing ini leaves dbtype empty, which no provider serves.
        [Fact]
        public void MissingIniIsReportedAsWrongDbType()
        {
            ServerRun oRun = ServerRun.Run(Path.Combine(Path.GetTempPath(), "no-such-folder", "WkfServer.ini"), "");
            Assert.Equal(1, oRun.ExitCode);
            Assert.Contains("dbtype=", oRun.Error);
        }
    }
}
