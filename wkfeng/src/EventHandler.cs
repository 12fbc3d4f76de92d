using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Renrato.Common;
using wkflib;
using LogHelper;

namespace wkfeng
{
	/// <summary>
	/// Summary description for EventHandler.
	/// </summary>
	public class EventHandler : wkflib.IService, wkflib.IEventHandler, wkfeng.IPublisher
	{
		//Const
		private const int START_INDEX = 1;

		/* Member Variables */


			//Log Variables
		private EnumServiceState meState;
		private LogWrapper _logWrapper;
		
			//Publishing Events
		private EventManagerCollection mcolEventMgr;
		private int mlSubscriberCount;
		

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	EventHandler
		//
		// Parameters:	
		//
		// Description:	Constructor for the Event Handler Service.  Instantiates members.
		//
		// Returns:
		//
		////////////////////////////////////////////////////////////////////////////////////////
		public EventHandler()
		{
			//Initialize Event Manager Collection
			mcolEventMgr = new EventManagerCollection();
			mlSubscriberCount = 0;
		}

		#region ServicesImpl

		string wkflib.IService.ServiceName
		{
			get
			{
				return "WkfEventHandler";
			}
		}

		EnumServiceState wkflib.IService.State
		{
			get
			{
				return meState;
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	Start
		//
		// Parameters:	IServiceManager, a handler to the service manager used to start the
		//				Event Handler Service.
		//
		// Description:	Starts the Event Handler Service.  It uses the service manager provided
		//				to access the Configuration Service and sets up its own configuration
		//				based on the configuration parameters.
		//
		// Returns:		True  = Event Handler Service Started Successfully.
		//				False = Event Handler Service failed to start.
		//
		////////////////////////////////////////////////////////////////////////////////////////
		bool wkflib.IService.Start(IServiceManager pServiceManager)
		{
			bool	bRetVal = false;
			ISubscriber	oSubscriber = null;;

			string[] psEvent = "PROCESS_ONSTART,PROCESS_BEFOREEND,PROCESS_AFTEREND".Split(',');

			mlSubscriberCount = 0;

			Log(LogType.LogTypeDebug, null, null, "Published Events={0}", psEvent.Length);

			if (psEvent.Length == 0)
				return bRetVal;

			for (int iCount = 0; iCount <= psEvent.Length - START_INDEX; iCount++)
			{
				EventManager  oEvtMgr;

				oEvtMgr = new EventManager();
				oEvtMgr.EventID = psEvent[iCount] ;

				Log(LogType.LogTypeDebug, null, null, "Event={0}={1}", iCount, oEvtMgr.EventID);
					
				mcolEventMgr.Add(oEvtMgr, psEvent[iCount]);
					
			}

			IConfigurationHandler oConfig;

			oConfig = (IConfigurationHandler)pServiceManager.GetService("ConfigurationService");

			String sSection = oConfig.GetSection("Subscribers");

			List<string> list = GetSectionList(sSection);

			Log(LogType.LogTypeDebug,null, null, "Subscriber Count={0}", list.Count) ;
				

    
			for (int iSubscribers = 0; iSubscribers < list.Count; iSubscribers++)
			{
				string sPrograming_ID = oConfig.GetSettings(
									   list[iSubscribers]
									  ,"ProgID", "");

				Log(LogType.LogTypeDebug,null, null, "PathAndProgID=" + sPrograming_ID);
					

				//sPath_and_ProgID is a string that contains the name of  
				// the assembly (dll name ) being loaded for the subscriber.
				// example : adapterManager is the internal name for the 
				// assemmbly (first string) and adapterManager
				// is the second string. 
				//
				// the string delimiter is .
				// 

				// if the variable is different from an empty string 
				// first it must to be validated if the path exisr or is 
				// necessary to call it by default.

				if (sPrograming_ID.Length > 0)
				{
					string [] sElements =  sPrograming_ID.Split('.');

					Log(LogType.LogTypeDebug, null, null, "Assembly=" + sElements[0]);

					//This is a critical validation can cause some problems according 
					//to your special configuration, modify it just if you have 
					//experience enough 
                    Uri oAssemblyUri =
                        new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                    string sAssemblyPath = oAssemblyUri.LocalPath;

					Log(LogType.LogTypeDebug, null, null, "AssemblyUri.LocalPath=" + oAssemblyUri.LocalPath);

					if (!Directory.Exists(sAssemblyPath))
					{
						sAssemblyPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
					}

                    sAssemblyPath = sAssemblyPath + "\\" + sElements[0] + ".dll";

					Log(LogType.LogTypeDebug, null, null, "AssemblyPath=" + sAssemblyPath);

                    try
					{
						oSubscriber = GetInstance(sAssemblyPath, sPrograming_ID);
						((wkflib.IEventHandler)this).Subscribe
									 (oSubscriber,
									  oConfig.GetSettings(list[iSubscribers]
									  ,"Events", ""));
					}
					catch(Exception e)
					{
			    		Log(LogType.LogTypeError, null, e, e.Message);
					}

				}
			}
		    
			meState = EnumServiceState.sActive;
			return true;
		}

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	Stop
		//
		// Parameters:	
		//
		// Description:	Stops the Event Handler Service.
		//
		// Returns:		True  = Event Handler Service Stopped Successfully.
		//				False = Event Handler Service failed to stop.
		//
		////////////////////////////////////////////////////////////////////////////////////////
		bool wkflib.IService.Stop()
		{
			mcolEventMgr = new EventManagerCollection();

			meState = EnumServiceState.sInactive;

			return true;
		}

		/// <summary>
		/// Method GetSectionList
		/// This method convert to list 
		/// the string that contains the name 
		/// of assemblies for plugins ,
		/// also makes a first validation 
		/// about the number os plugins.
		/// </summary>
		private List<string > GetSectionList(String psSection)
		{
			List<string> list = new List<string>() ;

			string  [] fields = psSection.Split('\0');

			for (int iIndex = 0 ; iIndex < fields.Length ; iIndex ++)
			{
				string [] asPair =fields [iIndex].Split('=');
							
				if (asPair.Length > 1)
				{
					list.Add(asPair[1]);
				}
			}
			return list;
		}

		/// <summary>
		/// Method GetInstance
		/// This method assign to an interface 
		/// the plugins and subscribers 
		/// called by event handler.
		/// 
		/// </summary>
		private wkflib.ISubscriber GetInstance(string psAssembly, string psClassId)
		{
			wkflib.ISubscriber oInstance = null;
			Assembly	oAssembly;
			Type		oDllType;

			oAssembly = Assembly.LoadFrom (psAssembly);

			if (oAssembly != null)
			{
				oDllType = oAssembly.GetType (psClassId);

				if ( oDllType != null) 
				{
					oInstance = Activator.CreateInstance(oDllType) as wkflib.ISubscriber;
				}
			}

			return oInstance;
		}


		#endregion

		#region Publisher Implementation

		void wkfeng.IPublisher.SendMessage(string psEventID, object poSender, string psEventArg)
		{
			if (mcolEventMgr.Exist(psEventID) == false)
				return ;
			mcolEventMgr.Item (psEventID).SendMessage(psEventID, poSender , psEventArg);
		}


		bool wkflib.IEventHandler.Subscribe (wkflib.ISubscriber poSubscriber, string psEvent )
		{
			//Remove any whitespaces around the list; each event ID is trimmed below
			psEvent = psEvent.Trim();

			//Obtain individual parts of the event string
			string[] arrEventIDs = psEvent.Split ( ',' );
			if ( arrEventIDs.Length == 0 )
			{
				//No events in string, error.
				return ( false );
			}

			bool bReturn = false;
			//Loop through list of event IDs and register them with the subscriber
			for ( int i = 0; i < arrEventIDs.Length; i++ )
			{
				EventManager objEventMgr = mcolEventMgr.Item(arrEventIDs [i].Trim());
				if (objEventMgr != null)
				{
					objEventMgr.Register(poSubscriber);
					this.mlSubscriberCount++;
					bReturn = true;
				}
			}

			return( bReturn );
		}

		void wkflib.IEventHandler.Unsubscribe (string psSubscriberName)
		{
			foreach(EventManager objEventMgr in mcolEventMgr)
			{
				if ( objEventMgr.Unregister(psSubscriberName) == true )
				{
					this.mlSubscriberCount--;
				}
			}
		}

		void wkflib.IEventHandler.UnsubscribeToEvent(string psSubscriberName, string psEvent)
		{
			//Remove any whitespaces and split results to obtain list of event IDs
			string[] arrEventIDs = psEvent.Trim().Split ( ',' );
			if ( arrEventIDs.Length == 0 )
			{
				//No events in string, error.
				return;
			}

			for ( int i = 0; i < arrEventIDs.Length; i++ )
			{
				if ( mcolEventMgr.Exist(arrEventIDs[i].Trim().ToUpper()) == true )
				{
					if (mcolEventMgr.Item(arrEventIDs [i].Trim().ToUpper()).Unregister(psSubscriberName) == true)
					{
						this.mlSubscriberCount--;
					}
				}
			}
		}

		#endregion

		#region LoggingImplementation

		private void Log(LogType pLogType, IDictionary<object, object> pExtendedColumns,
			Exception pException, string pMessage, params object [] args)
		{
            if (_logWrapper == null)
            {
                _logWrapper = new LogWrapper("000000", "WorkflowSDK", "");
            }

			if (args != null)
			{
				_logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, args);
				return;
			}
			_logWrapper.Log(pLogType, pExtendedColumns, pException, pMessage, new object[0]);
		}

		#endregion //LoggingImplementation
   }
}
