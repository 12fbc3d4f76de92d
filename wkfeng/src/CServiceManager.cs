/*
 * Keeps a registry of named services, keyed by lower-cased name so lookups ignore letter case.
 * Construction registers three built-in services. It then loads a DmsUserMgr service by reflection
 * if that assembly is found in the chosen service folder. Services start lazily: GetService starts
 * one still in the ssNew state and passes this manager to its Start call. StopAllService and
 * RemoveService stop services taken from the same registry.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Reflection;
using System.Security.Policy;

using Renrato.Common;

using wkflib;

namespace wkfeng
{
	public class CServiceManager : IServiceManager
	{
		OrderedDictionary moServices = new OrderedDictionary();
		private string msCustomServiceFolder = string.Empty;
		
		public CServiceManager()
		{
			LoadDefaultServices();
		}

		public CServiceManager(string psCustomServiceFolder)
		{
			// The folder must be stored before LoadDefaultServices runs, because that method reads
			// it.
			msCustomServiceFolder = psCustomServiceFolder;
			LoadDefaultServices();
		}
		#region IServiceManager

		public void StopAllService()
		{
			foreach(IService oService in moServices.Values)
			{
				oService.Stop();
			}
		}

		public void AddService(IService pService,  string pServiceName)
		{
			// A name already present, in any letter case, is ignored without error and the
			// existing service is kept.
			if (!Exist(pServiceName))
			{
				moServices.Add(pServiceName.ToLower(), pService);
			}
		}

		public IService GetService(string pServiceName)
		{
			// An unknown name gives null, as the OrderedDictionary indexer does for a missing key.
			IService oSvr = (IService)moServices[pServiceName.ToLower()];
			if (oSvr != null && oSvr.State == EnumServiceState.ssNew)
			{
				oSvr.Start(this);
			}
			return oSvr;
		}

		public void RemoveService(string pServiceName)
		{
			if (!Exist(pServiceName))
			{
				modErrorHandling.RaiseError(modErrorNumbers.SERVICE_DOES_NOT_EXIST,
					"CServiceManager: RemoveService", pServiceName);
				return;
			}
			
			IService oSvr = (IService)moServices[pServiceName.ToLower()];
			// Only a service in the ssAvailable state is stopped before removal.
			if (oSvr.State == EnumServiceState.ssAvailable)
			{
				oSvr.Stop();
			}

			moServices.Remove(pServiceName.ToLower());
		}
		#endregion

		private void LoadDefaultServices()
		{
			IService oSvr = new ConfigurationAdaptor();
			// These registrations call Add directly, so two services reporting the same name would
			// throw ArgumentException.
			moServices.Add(oSvr.ServiceName.ToLower(), oSvr);
			
			oSvr = new CNotificationService();
			moServices.Add(oSvr.ServiceName.ToLower(), oSvr);

			oSvr = new EventHandler();
			moServices.Add(oSvr.ServiceName.ToLower(), oSvr);

			// load DMS user manager
			string sServiceFolder = String.Empty;
			// Folder choice: the custom folder if it is set and exists; otherwise a Services
			// folder beside this assembly; otherwise the entry assembly's own folder.
			if ((msCustomServiceFolder != string.Empty) && 
				(Directory.Exists(msCustomServiceFolder)))
			{
				sServiceFolder = msCustomServiceFolder;
			}
			else
			{
				Uri tvUri = new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				sServiceFolder = Path.Combine(tvUri.LocalPath, "Services");
				if (!Directory.Exists(sServiceFolder))
				{
					sServiceFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				}
			}

			// The pattern has no wildcard, so only a file with exactly this name is found; no
			// match means no user manager service.
			string[] asFiles = Directory.GetFiles(sServiceFolder, "DmsUserMgr.dll");
			foreach (string sFile in asFiles)
			{
				oSvr = GetInstance(sFile, "DmsUserMgr.CDmsUserMgr");
				if (oSvr != null)
				{
					moServices.Add(oSvr.ServiceName.ToLower(), oSvr);
				}
			}
		}

		private bool Exist(string pServiceName)
		{
			return moServices.Contains(pServiceName.ToLower());
		}

		private IService GetInstance(string psAssembly, string psClassId)
		{
			IService oSvr = null;
			// Any load or construction failure yields null, and a type that does not implement
			// IService also yields null through the as cast.
			try
			{
				Assembly objAssembly = Assembly.LoadFrom(psAssembly);
				if (objAssembly != null)
				{
					Type objType = objAssembly.GetType(psClassId);
					if (objType != null)
					{
						oSvr = Activator.CreateInstance(objType) as IService;
					}
				}
			}
			catch
			{
				return null;
			}

			return oSvr;
		}
	}
}
