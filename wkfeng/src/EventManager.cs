using System;
using System.Collections;
using System.Collections.Generic;
using LogHelper;

namespace wkfeng
{
	/// <summary>
	/// Summary description for EventManager.
	/// </summary>
	public class EventManager
	{
		/* Member Variables */

			//Notification Variables
		private string msEventID = string.Empty;	//Event ID for this Event Manager

			//Subscribers Variables
		private List<wkflib.ISubscriber> moSubscribers;
		private LogWrapper _logWrapper;
		
		public int SubscriberCount 
		{
			get{ return moSubscribers.Count; }
		}

		public string EventID 
		{
			get { 
				return msEventID; 
			} 
			set { 
				msEventID = value;
			} 
		}


		//Const
		private const int SLOT_INCREMENT = 10;
		private const int START_INDEX = 1;

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	EventManager
		//
		// Parameters:	
		//
		// Description:	Constructor for the EventManager.  Used to initialize the event manager.
		//
		// Returns:
		//
		////////////////////////////////////////////////////////////////////////////////////////
		public EventManager()
		{
			//Initialize Event Managment Variables
			moSubscribers = new List<wkflib.ISubscriber>();
		}

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	Register
		//
		// Parameters:	poSubscriber, the subscriber to register.
		//
		// Description: Registers a Client to accept events from this EventManage.
		//				
		// Returns:		The registered subscriber.
		//
		////////////////////////////////////////////////////////////////////////////////////////
		public object Register(wkflib.ISubscriber poSubscriber)
		{
			moSubscribers.Add(poSubscriber);
            return moSubscribers[moSubscribers.Count - 1];
		}

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	Unregister
		//
		// Parameters:	psSubscriberName - the name of the subscriber you wish to remove
		//
		// Description: Unregisters the 'Client' from the EventManager
		//				
		// Returns:		True  = The client was successfully unregistered.
		//				False = The client failed to unregister.
		//
		////////////////////////////////////////////////////////////////////////////////////////
		public bool Unregister(string psSubscriberName)
		{
			if ( moSubscribers.Count == 0 )
			{
				//There are no subscribers to this event manager, error.
				return ( false );
			}
			else
			{
				//Find subscriber with delegate
				int index = moSubscribers.FindIndex( delegate(wkflib.ISubscriber subscriber)
													 {return subscriber.Name == psSubscriberName;});
				if (index < 0)
				{
					return ( false );
				}
				moSubscribers.RemoveAt(index);
				return(true);
			}
		}
	
		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	UnRegisterAll
		//
		// Parameters:	
		//
		// Description: Unregisters all subscribers from the EventManager
		//				
		// Returns:		
		//
		////////////////////////////////////////////////////////////////////////////////////////
		public void UnRegisterAll()
		{
			if ( moSubscribers.Count == 0 )
			{
				//no subscribers registered with this event manager
				return;
			}
			moSubscribers.Clear();
		}

		////////////////////////////////////////////////////////////////////////////////////////
		//
		// Function:	SendMessage
		//
		// Parameters:	psEventID - Event ID of event to send
		//              psEventArg - Event argument to event to send
		//
		// Description: Sends a message to all the event subscribers
		//				
		// Returns:		
		//
		////////////////////////////////////////////////////////////////////////////////////////
		public void SendMessage(string psEventID, object poSender , string psEventArg)
		{
            Log(LogType.LogTypeInfo, null, null, "BEGIN");
            Log(LogType.LogTypeDebug, null, null, "Process ID: " + psEventArg);
            Log(LogType.LogTypeDebug, null, null, "Subscriber Count={0}", moSubscribers.Count);

			if ( moSubscribers.Count == 0 )
			{
				//There are no subscribers to this event manager, error.
				return;
			}

			foreach (wkflib.ISubscriber subscriber in moSubscribers)
			{
                Log(LogType.LogTypeDebug, null, null, "Sending subscriber message...");
                Log(LogType.LogTypeDebug, null, null, "Subscriber Name: " + subscriber.Name);
				subscriber.Message(psEventID, poSender, psEventArg);
                Log(LogType.LogTypeDebug, null, null, "Subscriber message...SENT");
			}
            Log(LogType.LogTypeInfo, null, null, "END");
		}

		#region Logging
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
		#endregion //Logging
    }
}
