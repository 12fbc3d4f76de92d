/*
 * CWkfEngine: the workflow server. Start reads the engine's ini through ConfigurationAdaptor,
 * registers the services that the parts ask for by name, mounts the data provider through wkfdp
 * and publishes the process events to the subscribers of the ini. It is the IRuntime that the
 * activities are handed and the sender that the subscribers cast back (GetProcessByID).
 * The running of process instances (nodes, tasks, workitems, splits and joins) is in
 * CWkfEngine.Process.cs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Renrato.Common;
using LogHelper;
using WkfHelper;
using wkflib;
using wkfdp;

namespace wkfeng
{
    public partial class CWkfEngine : IRuntime
    {
        private const string CONFIGURATION_SERVICE = "ConfigurationService";
        private const string ENVIORNMENT_SERVICE = "EnviornmentService";
        private const string DATAPROVIDER_SERVICE = "DataProviderService";
        private const string SERVICES_SECTION = "Services";

        private CServiceManager moSrvMgr;
        private CEnviornment moEnv;
        private CDataProviderService moDPService;
        private IWkfDataHandler moDataHandler;
        private IPublisher moPublisher;
        private string msLastError = string.Empty;
        private bool mbStarted;
        private LogWrapper _logWrapper;

        public string LastError
        {
            get { return msLastError; }
        }

        public bool IsStarted
        {
            get { return mbStarted; }
        }

        public IServiceManager ServiceManager
        {
            get { return moSrvMgr; }
        }

        public IWkfDataHandler DataHandler
        {
            get { return moDataHandler; }
        }

        /// <summary>
        /// Starts the engine from its ini. psConfigFile names the ini; empty keeps the environment's
        /// default (config.ini in the folder of wkfeng.dll).
        /// </summary>
        public bool Start(string psConfigFile)
        {
            Log(LogType.Info, null, null, "BEGIN");
            msLastError = string.Empty;

            moEnv = new CEnviornment();
            if (!string.IsNullOrEmpty(psConfigFile))
            {
                string sFile = Path.GetFullPath(psConfigFile);
                moEnv.SetEnviornmentVariable("ROOT_FOLDER", Path.GetDirectoryName(sFile));
                moEnv.SetEnviornmentVariable("CONFIGFILE_NAME", Path.GetFileName(sFile));
            }

            moSrvMgr = new CServiceManager();
            moSrvMgr.AddService(moEnv, ENVIORNMENT_SERVICE);

            IConfigurationHandler oConfig = (IConfigurationHandler)moSrvMgr.GetService(CONFIGURATION_SERVICE);

            // mount the data provider with the [general] settings of the ini
            CGenericDPConnector oConnector = new CGenericDPConnector();
            oConnector.Init(oConfig);
            moDPService = new CDataProviderService();
            try
            {
                moDPService.Mount(oConnector);
            }
            catch (Exception e)
            {
                msLastError = modErrorHandling.GetString(modErrorNumbers.SYS_ERR_FAILED_TO_CONNECT_TO_DATAPROVIDER,
                    "", "dbtype=" + oConnector.DBType + " (" + e.Message + ")");
                Log(LogType.Error, null, e, msLastError);
                return false;
            }
            moSrvMgr.AddService(moDPService, DATAPROVIDER_SERVICE);
            moDataHandler = (IWkfDataHandler)moDPService.DataProvider;

            LoadServices(oConfig);

            moPublisher = moSrvMgr.GetService(basAppconstants.EVENTHANDLER_SERVICE) as IPublisher;

            mbStarted = true;
            Log(LogType.Info, null, null, "END");
            return true;
        }

        public void Stop()
        {
            if (moSrvMgr != null)
            {
                moSrvMgr.StopAllService();
            }
            if (moDPService != null)
            {
                moDPService.Unmount();
            }
            moDataHandler = null;
            mbStarted = false;
        }

        #region IRuntime

        public IService GetService(string psServiceName)
        {
            return moSrvMgr.GetService(psServiceName);
        }

        public IProcessInstanceContext GetProcessInstanceContext(int plProcessID)
        {
            return GetProcessByID(plProcessID);
        }

        #endregion

        public CProcess GetProcessByID(int plProcessID)
        {
            return (CProcess)modUtility.RetriveProcess(moDataHandler, plProcessID);
        }

        /// <summary>The activity instances of a process instance.</summary>
        public CTaskCollection GetTasks(int plProcessID)
        {
            return (CTaskCollection)modUtility.RetriveTasksForProcess(moDataHandler, plProcessID);
        }

        /// <summary>
        /// Registers the services the ini names in [Services] (Service1=Name, and in section [Name]
        /// ProgID=Assembly.Class); the assembly is looked for beside wkfeng.dll as the event handler
        /// does for its subscribers. A missing assembly leaves the service out.
        /// </summary>
        private void LoadServices(IConfigurationHandler poConfig)
        {
            string sSection = poConfig.GetSection(SERVICES_SECTION);
            foreach (string sEntry in sSection.Split('\0'))
            {
                string[] asPair = sEntry.Split('=');
                if (asPair.Length < 2)
                    continue;

                string sProgID = poConfig.GetSettings(asPair[1].Trim(), "ProgID", "");
                if (sProgID.Length == 0)
                    continue;

                string sAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!Directory.Exists(sAssemblyPath))
                {
                    sAssemblyPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                }
                sAssemblyPath = Path.Combine(sAssemblyPath, sProgID.Split('.')[0] + ".dll");

                IService oService = null;
                try
                {
                    Assembly oAssembly = Assembly.LoadFrom(sAssemblyPath);
                    Type oType = oAssembly.GetType(sProgID);
                    if (oType != null)
                    {
                        oService = Activator.CreateInstance(oType) as IService;
                    }
                }
                catch (Exception e)
                {
                    Log(LogType.Warning, null, null, "Service {0} ({1}) not loaded: {2}", asPair[1], sProgID, e.Message);
                }

                if (oService != null)
                {
                    moSrvMgr.AddService(oService, oService.ServiceName);
                }
            }
        }

        private void Publish(string psEventID, int plProcessID)
        {
            if (moPublisher != null)
            {
                moPublisher.SendMessage(psEventID, this, plProcessID.ToString());
            }
        }

        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }
            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
