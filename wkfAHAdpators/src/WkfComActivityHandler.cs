/*
 * Loads an activity runtime by reflection and forwards the IActivityRuntime calls to it.
 * LoadHandler looks for "Activities.dll" in the executing assembly's folder, or in the entry
 * assembly's folder when that folder does not exist. It then creates the type named by the
 * "progid" extended attribute. LoadHandler must run first: until it finds a type, Initialize does
 * nothing and both status methods return STATUS_NOTRUNNING.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using wkflib;

namespace wkfAHAdpators
{
    public class WkfComActivityHandler: IActivityHandler, IActivityRuntime
    {
        private LogHelper.LogWrapper _logWrapper;

        /// <summary>
        /// Target of every forwarded call. Each LoadHandler call replaces it, and it stays null
        /// when no matching type was created.
        /// </summary>
        private IActivityRuntime moActivityRuntime = null;


        public WkfComActivityHandler()
        {
            moActivityRuntime = null;
        }


        public IActivityRuntime LoadHandler(IExtAttributesCollection vExtAttributes)
        {
            moActivityRuntime = null;

            // When Item returns null, the class id is null, so dll.GetType throws
            // ArgumentNullException. GetInstance catches that, logs it and returns null.
            string psClassId = vExtAttributes.Item("progid")?.Value;
            Log(LogHelper.LogType.DIAGNOSIS, null, null, "ProgID: {0}", psClassId);
            
            // Where are activity dlls?
            Uri localDllFolder = new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            String inetDllFolder = localDllFolder.LocalPath;

            // If executed within AppDomain use App domain folder for referential
            if (!Directory.Exists(inetDllFolder))
            {
                inetDllFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }

            Log(LogHelper.LogType.DIAGNOSIS, null, null, "ActivitiesDllFolder: {0}", inetDllFolder);

            // Only the top folder is searched, and the pattern has no wildcard, so the array holds
            // that single file or is empty.
            string[] activityDlls = Directory.GetFiles(inetDllFolder, "Activities.dll");

            Log(LogHelper.LogType.DIAGNOSIS, null, null, "Activity Dlls found: {0}", activityDlls.Length);

            // With no file found, the loop body never runs and the runtime keeps the null set
            // above.
            foreach(string file in activityDlls)
            {
                Log(LogHelper.LogType.DIAGNOSIS, null, null, "Get Instance for: {0}", file);
                moActivityRuntime = GetInstance(file, psClassId);
            }

            Log(LogHelper.LogType.DIAGNOSIS, null, null, "Result: {0}", moActivityRuntime != null);
            Log(LogHelper.LogType.INFO, null, null, "END");

            return moActivityRuntime;
        }
        /// <summary>
        /// Returns null when the type is absent, does not implement IActivityRuntime (the "as"
        /// cast), or loading or construction throws. Only the thrown case is logged.
        /// </summary>
        private IActivityRuntime GetInstance(string psAssembly, string psClassId)
        {
            IActivityRuntime dynamicClass = null;
            try
            {
                Assembly dll = Assembly.LoadFrom(psAssembly);
                if (dll != null)
                {
                    Type classType = dll.GetType(psClassId);
                    if (classType != null)
                    {
                        dynamicClass = Activator.CreateInstance(classType) as IActivityRuntime;
                    }
                }
            }
            catch (Exception ex)
            {
                Log(LogHelper.LogType.ERROR, null, ex, "Failed to get instance of {0} from {1}", psClassId, psAssembly);
                return null;
            }

            return dynamicClass;
        }
        
        #region IActivityRuntime Members

        void IActivityRuntime.Initialize(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext)
        {
            if (moActivityRuntime == null)
            {
                return;
            }
            moActivityRuntime.Initialize(vRuntime, vCompositeTaskContext);
        }

        EnumCompositeTaskStatus IActivityRuntime.EvaluateCompositeTask(IRuntime vRuntime, ICompositeTaskContext vCompositeTaskContext, ITaskContext vCompositeTaskOutput)
        {
            // The default for a missing runtime is the task enum's NOTRUNNING value cast into the
            // composite status enum, keeping its numeric value.
            EnumCompositeTaskStatus status = (EnumCompositeTaskStatus)EnumTaskStatus.STATUS_NOTRUNNING;
            if (moActivityRuntime == null)
            {
                return status;
            }
            status = moActivityRuntime.EvaluateCompositeTask(vRuntime, vCompositeTaskContext, vCompositeTaskOutput);
            return status;
        }

        EnumTaskStatus IActivityRuntime.Execute(IRuntime vRuntime, ITaskContext vTaskContext)
        {
            EnumTaskStatus status = EnumTaskStatus.STATUS_NOTRUNNING;
            if (moActivityRuntime == null)
            {
                return status;
            }
            status = moActivityRuntime.Execute(vRuntime, vTaskContext);
            return status;
        }

        #endregion
        
        private void Log(LogHelper.LogType pLogType, IDictionary<object, object> pExtendedColumns, Exception pException, string pMessage, params object[] args)
        {
            // The wrapper is built on the first log call and reused for the rest of this handler's
            // life.
            if (_logWrapper == null) _logWrapper = new LogHelper.LogWrapper("000000", "WorkflowSDK", "");
            // args is null only when a caller passes an explicit null, and then the overload
            // without arguments is used.
            if (args != null)
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
            else
                _logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage);
        }
    }
}
