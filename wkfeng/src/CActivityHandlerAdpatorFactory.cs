/*
 * Builds the runtime for one task. It reads the task row by ID and loads it into a CTask, then
 * looks for the adaptor assembly next to this assembly. It creates the named handler class from
 * that assembly by reflection and asks the handler for a runtime built from the task's extended
 * attributes. Any step that finds nothing leaves the result null, so callers get null for a
 * missing task, a missing assembly or a class that cannot be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using wkflib;
using System.Collections;
using WkfHelper;
using LogHelper;

namespace wkfeng
{
    public class CActivityHandlerAdpatorFactory
    {
        /// <summary>
        /// Created on the first Log call and reused afterwards.
        /// </summary>
        private LogWrapper _logWrapper = null;
        /// <summary>
        /// load the activity handler adaptor based on task id
        /// </summary>
        public IActivityRuntime LoadHandler(IDataProvider poDataProvider, IRuntime poRuntime, int plTaskID)
        {
            Log(LogHelper.LogType.Info, null, null, "BEGIN");
            IActivityRuntime oRetVal = null;
            IActivityHandler oHandler = null;
            CTask oTask = null;

            WkfHelper.IWkfDataHandler oDataHandler = (WkfHelper.IWkfDataHandler)poDataProvider;
            WkfHelper.IActivityInstanceDP oTaskDP = (WkfHelper.IActivityInstanceDP)oDataHandler.GetDataSource(DataSourceEnum.edsAI);
            Log(LogHelper.LogType.Debug, null, null, "Fetching Task for ID: {0}", plTaskID);
            WkfHelper.IListIterator oList = oTaskDP.GetTaskByID(plTaskID);
            int liCount = oList.Count();
            if (liCount > 0)
            {
                Log(LogHelper.LogType.Debug, null, null, "Tasks found: {0}", liCount);
                oList.Reset();
                // Only the first row is used, even when the ID returns several.
                oList.GetNext();
                CLoadFromDataset oArg = new CLoadFromDataset();
                oArg.ListItem = oList.CurrentItem();
                WkfHelper.ISerializable Item = new CTask();
                Item.Deserialize(oDataHandler, oArg);
                oTask = (CTask)Item;

                string sClassId = "wkfAHAdpators.WkfComActivityHandler";

                // The folder of this assembly, as a local path; if that path does not exist, the
                // entry assembly's folder is searched instead.
                Uri uri = new Uri(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                string sPath = uri.LocalPath;
                if (!Directory.Exists(sPath))
                {
                    sPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                }
                // The pattern is an exact file name, so at most one file matches and the loop runs
                // once or not at all.
                string[] sFiles = Directory.GetFiles(sPath, "wkfAHAdpators.dll");
                foreach (string dll in sFiles)
                {
                    oHandler = this.GetInstance(dll, sClassId);
                }
            }

            // The handler is only set inside the branch that loaded the task, so oTask is not null
            // here.
            if (oHandler != null)
                oRetVal = oHandler.LoadHandler(oTask.ExtendedAttributes);

            Log(LogHelper.LogType.Info, null, null, "END");

            return oRetVal;
        }

        private IActivityHandler GetInstance(string psAssembly, string psClassId)
        {
            IActivityHandler poHandler = null;
            try
            {
                // Any exception while loading the assembly or creating the object is caught and
                // gives null. A type that does not implement IActivityHandler also yields null
                // through the as cast.
                System.Reflection.Assembly assemb = System.Reflection.Assembly.LoadFrom(psAssembly);
                if (assemb != null)
                {
                    Type classType = assemb.GetType(psClassId);
                    if (classType != null)
                    {
                        poHandler = Activator.CreateInstance(classType) as IActivityHandler;
                    }
                }
            }
            catch
            {
                return null;
            }
            return poHandler;
        }

        /// <summary>
        /// Use the Default LogWrapper object
        /// </summary>
        private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }
            // The null check picks the overload that takes no format arguments.
            if (args != null)
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            }
            else
            {
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
            }
        }
    }
}
