using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace WkfServerTests
{
    /// <summary>Runs WkfServer.exe under Mono with an ini and typed commands; keeps its output.</summary>
    public sealed class ServerRun
    {
        public int ExitCode;
        public string Output = "";
        public string Error = "";

        /// <summary>The program's output folder (bin/, or the sandbox's), where the build puts WkfServer.exe beside
        /// the engine, the activities, Services/DmsUserMgr.dll and the DMS bridge.</summary>
        public static string ServerFolder
        {
            get
            {
                string sSandbox = Environment.GetEnvironmentVariable("BUILD_SANDBOX");
                return string.IsNullOrEmpty(sSandbox) ? Path.Combine(RepoRoot, "bin") : Path.Combine(sSandbox, "bin");
            }
        }

        public static string RepoRoot
        {
            get
            {
                string sDir = Path.GetDirectoryName(new Uri(typeof(ServerRun).Assembly.CodeBase).LocalPath);
                while (sDir != null && !File.Exists(Path.Combine(sDir, "DMS.slnx")))
                    sDir = Path.GetDirectoryName(sDir);
                return sDir;
            }
        }

        /// <summary>The shipped ini with the [general] dbname and dbtype and the [Smtp] settings replaced, in a folder with the
        /// DMS settings.</summary>
        public static string WriteIni(string psDBName, string psDBType = "MYSQL", string psSmtpHost = "127.0.0.1", int plSmtpPort = 25)
        {
            string sText = File.ReadAllText(Path.Combine(RepoRoot, "WkfServer", "WkfServer.ini"))
                .Replace("dbname=renrato_wkf", "dbname=" + psDBName)
                .Replace("dbtype=MYSQL", "dbtype=" + psDBType)
                .Replace("ServerName=127.0.0.1", "ServerName=" + psSmtpHost)
                .Replace("ServerPort=25", "ServerPort=" + plSmtpPort);
            string sFolder = Path.Combine(Path.GetTempPath(), "wkfserver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            string sIni = Path.Combine(sFolder, "WkfServer.ini");
            File.WriteAllText(sIni, sText);
            // the DMS settings beside the ini, where the DMS service finds them
            foreach (string sFile in Directory.GetFiles(Path.Combine(RepoRoot, "config")))
                File.Copy(sFile, Path.Combine(sFolder, Path.GetFileName(sFile)));
            return sIni;
        }

        public static ServerRun Run(string psIni, string psCommands)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(ServerFolder, "WkfServer.exe") + "\" \"" + psIni + "\"");
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardInput = true;
            oInfo.RedirectStandardOutput = true;
            oInfo.RedirectStandardError = true;
            oInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            oInfo.EnvironmentVariables["LOG_FOLDER"] = Path.Combine(Path.GetDirectoryName(psIni), "logs");
            ServerRun oRun = new ServerRun();
            using (Process oProcess = Process.Start(oInfo))
            {
                var oErr = oProcess.StandardError.ReadToEndAsync();
                oProcess.StandardInput.Write(psCommands + "\nquit\n");
                oProcess.StandardInput.Close();
                oRun.Output = oProcess.StandardOutput.ReadToEnd();
                oProcess.WaitForExit(120000);
                oRun.Error = oErr.Result;
                oRun.ExitCode = oProcess.ExitCode;
            }
            return oRun;
        }

        /// <summary>The engine's log of the runs with this ini.</summary>
        public static string Log(string psIni)
        {
            string sLog = Path.Combine(Path.GetDirectoryName(psIni), "logs", "WorkflowSDK.log");
            return File.Exists(sLog) ? File.ReadAllText(sLog) : "";
        }

        /// <summary>Runs SQL on the local MariaDB as the renrato login (through the mysql client); returns its output
        /// without headers (tab-separated).</summary>
        public static string Sql(string psDatabase, string psSql)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo("mysql", "-h127.0.0.1 -urenrato -prenrato -N -B " + psDatabase);
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardInput = true;
            oInfo.RedirectStandardOutput = true;
            oInfo.RedirectStandardError = true;
            using (Process oProcess = Process.Start(oInfo))
            {
                var oOut = oProcess.StandardOutput.ReadToEndAsync();
                oProcess.StandardInput.Write(psSql);
                oProcess.StandardInput.Close();
                string sErr = oProcess.StandardError.ReadToEnd();
                oProcess.WaitForExit();
                if (oProcess.ExitCode != 0) throw new InvalidOperationException("mysql: " + sErr);
                return oOut.Result.Trim();
            }
        }

        /// <summary>A fresh workflow database loaded with schema/workflow-mysql.sql.</summary>
        public static string NewWorkflowDB(string psName)
        {
            Sql("", "DROP DATABASE IF EXISTS " + psName + "; CREATE DATABASE " + psName + ";");
            Sql(psName, File.ReadAllText(Path.Combine(RepoRoot, "schema", "workflow-mysql.sql")));
            return psName;
        }
    }
}
