/*
 * What an activity is handed when the workflow server runs it (IRuntime with its services, the process
 * instance context whose parameter 0 is the dms.object XML, the task context with the activity's
 * properties and parameters), here filled by the test; and the DMS on MariaDB as install.sh prepares it
 * (data DB 1 renrato_dms_data, settings in config/), reached by CDmsService logged in as admin.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using LibDmsSvr20;
using wkflib;
using Xunit;

namespace ActivityTests
{
    internal sealed class ParamValue : IParameterValue, IPropertyValue
    {
        public ParamValue(string psName, object poValue, EnumDataType peType = EnumDataType.dtText, string psLookupType = "")
        {
            Name = psName; this.Value = poValue; DataType = peType; LookupType = psLookupType;
        }
        public EnumCreatorType CreatorType { get; }
        public EnumDataType DataType { get; }
        public EnumObjectState State { get; }
        public EnumParameterType ParameterType { get; }
        public IExtAttributesCollection ExtendedAttributes { get; }
        public bool IsNull => this.Value == null;
        public bool Required { get; }
        public double Max { get; }
        public double Min { get; }
        public object Value { get; set; }
        public string Description => Name;
        public string DisplayName => Name;
        public string ListAttributes => "";
        public string LookupType { get; }
        public string Name { get; }
        public string Relevance => "";
    }

    internal sealed class Values : IParameterValueCollection, IPropertyValueCollection
    {
        private readonly OrderedDictionary moItems = new OrderedDictionary();
        public Values(params ParamValue[] paValues) { foreach (ParamValue oValue in paValues) moItems[oValue.Name] = oValue; }
        public ParamValue this[string psName] => (ParamValue)moItems[psName];
        public EnumObjectState State { get; }
        public int Count => moItems.Count;
        public bool Exist(int piIndexKey) => piIndexKey < moItems.Count;
        public bool Exist(string psIndexKey) => moItems.Contains(psIndexKey);
        IParameterValue IParameterValueCollection.Item(int piIndexKey) => (ParamValue)moItems[piIndexKey];
        IParameterValue IParameterValueCollection.Item(string psIndexKey) => (ParamValue)moItems[psIndexKey];
        IPropertyValue IPropertyValueCollection.Item(int piIndexKey) => (ParamValue)moItems[piIndexKey];
        IPropertyValue IPropertyValueCollection.Item(string psIndexKey) => (ParamValue)moItems[psIndexKey];
    }

    internal sealed class ProcessContext : IProcessInstanceContext
    {
        public DateTime ScheduledEndTime { get; set; }
        public DateTime ScheduledStartTime { get; set; }
        public DateTime ScheduledTimeout { get; set; }
        public DateTime StartedOn { get; set; } = DateTime.Now;
        public IParameterValueCollection Parameters { get; set; }
        public int ProcessID { get; set; } = 1;
        public string InitiatorComments { get; set; } = "";
        public string InitiatorID { get; set; } = "1";
        public string InitiatorName { get; set; } = "admin";
        public string InitiatorType { get; set; } = "dms.user";
        public string ProcessName { get; set; } = "ActivityTests";
    }

    internal sealed class TaskContext : ITaskContext
    {
        public EnumActivityType ActivityInstanceType { get; set; } = EnumActivityType.atAtomic;
        public IParameterValueCollection ParameterValues { get; set; }
        public IPropertyValueCollection Properties { get; set; }
        public int ActivityID { get; set; } = 1;
        public int ID { get; set; } = 1;
        public int Priority { get; set; }
        public int ProcessID { get; set; } = 1;
        public int ScheduledEndTime { get; set; }
        public double ScheduledStartTime { get; set; }
        public int ScheduledTimeout { get; set; }
        public int TaskID { get; set; } = 1;
        public int TaskIndex { get; set; }
        public int WorkitemState { get; set; }
        public string ResourceID { get; set; } = "1";
        public string ResourceName { get; set; } = "admin";
        public string ResourceType { get; set; } = "dms.user";
    }

    internal sealed class Runtime : IRuntime, IServiceManager
    {
        public readonly System.Collections.Generic.Dictionary<string, IService> Services = new System.Collections.Generic.Dictionary<string, IService>(StringComparer.OrdinalIgnoreCase);
        public ProcessContext Process = new ProcessContext();
        public IService GetService(string psServiceName) => Services.TryGetValue(psServiceName, out IService oService) ? oService : null;
        public IProcessInstanceContext GetProcessInstanceContext(int plProcessID) => Process;
    }

    internal static class Dms
    {
        internal static readonly string RepoRoot = FindRoot();
        internal static readonly string ConfigFolder = Path.Combine(RepoRoot, "config");

        private static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string psSourceFile = "")
        {
            foreach (string lsStart in new[] { new Uri(typeof(Dms).Assembly.CodeBase).LocalPath, psSourceFile })
            {
                string lsDir = Path.GetDirectoryName(lsStart);
                while (lsDir != null && !File.Exists(Path.Combine(lsDir, "DMS.slnx")))
                    lsDir = Path.GetDirectoryName(lsDir);
                if (lsDir != null)
                    return lsDir;
            }
            return null;
        }

        /// <summary>The DMS service as the workflow server registers it, logged in as admin (the SDK's login).</summary>
        internal static CDmsService LoggedInService()
        {
            CDmsService oService = new CDmsService();
            CCredentials oCredentials = new CCredentials();
            oCredentials.UserName = "admin";
            oCredentials.Password = "admin";
            oService.LoginEx(oCredentials, CDmsService.EnumUserAccessMode.amFullAccess, ConfigFolder, "en-US");
            return oService;
        }

        internal static Runtime NewRuntime(string psDmsObject)
        {
            Runtime oRuntime = new Runtime();
            oRuntime.Services["DmsService"] = LoggedInService();
            oRuntime.Process.Parameters = new Values(new ParamValue("DmsObject", psDmsObject, EnumDataType.dtText, "dms.object"));
            return oRuntime;
        }

        internal static string DocumentObject(params int[] paDocumentIDs)
        {
            string sItems = "";
            foreach (int lID in paDocumentIDs)
                sItems += "<document id='" + lID + "' typecode='2' name='doc" + lID + "'/>";
            return "<dmsobject dbid='1' entitytype='document' dbpath='' dbtype='2'><documents>" + sItems + "</documents></dmsobject>";
        }

        /// <summary>A document row of its own (current, not vital, not on hold) in data DB 1, owned by admin.</summary>
        internal static int NewDocument(string psTitle)
        {
            // an ID of its own above those of earlier runs (800000 on)
            int lID = Convert.ToInt32(Sql("SELECT GREATEST(800000, COALESCE(MAX(DocumentID), 0) + 1) FROM tblDocument WHERE DocumentID BETWEEN 800000 AND 1999999"));
            Sql("INSERT INTO tblDocument (DocumentID, DocTypeCode, CreatedDate, CreatorID, DocState, DocumentTitle, InheritedMask, IsInWorkflow, IsVital, ListOrder, " +
                "MajorVersion, MarkForDeletion, MinorVersion, ModifiedByUserID, ModifiedDate, OnHold, OwnerID, OwningGroupID, VersionsLimit) VALUES (" +
                lID + ", 2, NOW(), 1, 1, '" + psTitle + "', 0, 0, 0, 0, 1, 0, 0, 1, NOW(), 0, 1, 1, -1);" +
                "INSERT IGNORE INTO tblFileStore (FileStoreID, AutoCreateDirectoryTypeMask, CreatedDate, DeviceLabel, DeviceType, FileStoreGUID, FileStoreName, FileStorePath, " +
                "FileStoreTypeMask, IsActive, IsAssociated, IsReadOnly, IsUploaded, ModifiedDate, PropertyBagXML, Protocol, StorageLimit) VALUES (700001, 0, NOW(), '', '', " +
                "'6b1f0d4e-0000-4000-8000-000000700001', 'actS store', '/tmp/actS-store', 0, 0, 0, 0, 1, NOW(), " +
                "'<storagelocation><devicetype></devicetype><devicelabel></devicelabel><basedir>/tmp/actS-store</basedir><propertybag /></storagelocation>', 0, 0);" +
                "INSERT IGNORE INTO tblDirectory (DirectoryID, CreatedDate, Depth, DirectoryName, DirectoryPath, DirectoryTypeMask, FileStoreID, IsActiveDirectory, IsReadOnly, IsUploaded, ModifiedDate) " +
                "VALUES (700001, NOW(), 0, '\\\\', '', 0, 700001, 0, 0, 0, NOW());" +
                "INSERT INTO tblDocVersions (FileID, CheckSum, CreatedDate, DirectoryID, DocTextExtracted, DocumentID, FileAttributes, FileCreatedDate, FileDisplayMask, FileMajorVersion, " +
                "FileMinorVersion, FileModifiedDate, FileName, FileSource, FileStoreID, FileType, IndexDocument, ModifiedDate, PageCount, SizeInBytes, VersionComment, VersionCreatorID) VALUES (" +
                lID + ", '', NOW(), 700001, 0, " + lID + ", 0, NOW(), 0, -1, -1, NOW(), '" + psTitle.Replace(' ', '-') + ".txt', 1, 700001, 'txt', 0, NOW(), -1, 10, '', 1);");
            Directory.CreateDirectory("/tmp/actS-store");
            File.WriteAllText(Path.Combine("/tmp/actS-store", psTitle.Replace(' ', '-') + ".txt"), "text of " + psTitle);
            return lID;
        }

        /// <summary>Runs SQL on data DB 1 with the mysql client; returns its tab-separated output without headers.</summary>
        internal static string Sql(string psSQL, string psDB = "renrato_dms_data")
        {
            ProcessStartInfo oInfo = new ProcessStartInfo("mysql", "--protocol=tcp -h127.0.0.1 -P3306 -urenrato -prenrato -N -B " + psDB);
            oInfo.UseShellExecute = false;
            oInfo.RedirectStandardInput = true;
            oInfo.RedirectStandardOutput = true;
            oInfo.RedirectStandardError = true;
            using (Process oProcess = System.Diagnostics.Process.Start(oInfo))
            {
                oProcess.StandardInput.Write(psSQL);
                oProcess.StandardInput.Close();
                string sOut = oProcess.StandardOutput.ReadToEnd();
                string sErr = oProcess.StandardError.ReadToEnd();
                oProcess.WaitForExit();
                Assert.True(oProcess.ExitCode == 0, sErr);
                return sOut.Trim();
            }
        }

        /// <summary>A task with the given properties (name=value pairs) and empty output parameters.</summary>
        internal static TaskContext NewTask(object[] paProperties, params string[] pasOutputs)
        {
            TaskContext oTask = new TaskContext();
            ParamValue[] aProps = new ParamValue[paProperties.Length / 2];
            for (int i = 0; i < aProps.Length; i++)
                aProps[i] = new ParamValue((string)paProperties[2 * i], paProperties[2 * i + 1]);
            oTask.Properties = new Values(aProps);
            ParamValue[] aOut = new ParamValue[pasOutputs.Length];
            for (int i = 0; i < pasOutputs.Length; i++)
                aOut[i] = new ParamValue(pasOutputs[i], null);
            oTask.ParameterValues = new Values(aOut);
            return oTask;
        }

        internal static object Output(TaskContext poTask, string psName)
        {
            return ((Values)poTask.ParameterValues)[psName].Value;
        }
    }

    /// <summary>The DMS SDK's own start (renvevex): admin logs in, data DB 1 is mounted.</summary>
    internal sealed class Sdk : IDisposable
    {
        internal readonly renvevex.CAuthenticationManager AuthMgr = new renvevex.CAuthenticationManager();
        internal readonly renvevex.CSessionContext Session;
        internal readonly renvevex.CDB DB = new renvevex.CDB();

        internal Sdk()
        {
            AuthMgr.AppSettings.ConfigFolder = Dms.ConfigFolder;
            renvevex.CCredentials oCredentials = new renvevex.CCredentials();
            oCredentials.UserName = "admin";
            oCredentials.Password = "admin";
            Session = AuthMgr.Login(oCredentials, renvevex.AccessModeEnum.amFullAccess);
            renvevex.CDBManager oDBMgr = new renvevex.CDBManager();
            oDBMgr.MasterDB = Session.MasterDB;
            DB.Mount(oDBMgr.Retrive(1), Session);
        }

        public void Dispose()
        {
            DB.Unmount();
            AuthMgr.Logout(Session);
        }
    }
}
