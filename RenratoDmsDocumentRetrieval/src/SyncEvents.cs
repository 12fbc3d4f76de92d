using System.Threading;
using System;


namespace Renrato.Dms.DocumentRetrieval
{
	/// <summary>
	/// SyncEvents encapsulates all of the events the system will
	/// use to coordinate work between multiple threads.
	/// </summary>
	internal class SyncEvents : IDisposable
    {
        public const int EVENT_NEW_REQUEST = 0;
        public const int EVENT_EXIT_THREAD = 1;
        public const int EVENT_PROCESS_REQUEST = 0;

        //number of active thread processing requests
        private int mlActiveThreadCount;
        
        /// <summary>
		/// Constructs a new instance of the SyncEvents class.
		/// </summary>
		public SyncEvents()
		{
            this.mlActiveThreadCount = 0;
            //This event is used to signal that a thread has become active
            this.moThreadActiveEvent = new ManualResetEvent(false);
            //This event is used to indicate when a producer has placed a work item
			//in the queue and is ready for a consumer to process it.
			this.moProcessRequestEvent = new AutoResetEvent(false);

			//This event is used to indicate when a new request was added to the queue.
			//It tells the Guard threads (Producers) they have work to do.
			this.moNewRequestEvent = new AutoResetEvent(false);

			//This event is used to tell the threads it is time to exit.
			this.moExitThreadEvent = new ManualResetEvent(false);

			//initialize the wait handle array used to get work for the producer threads
			this.moGuardEventArray = new WaitHandle[2];
			this.moGuardEventArray[SyncEvents.EVENT_NEW_REQUEST] = this.moNewRequestEvent;
			this.moGuardEventArray[SyncEvents.EVENT_EXIT_THREAD] = this.moExitThreadEvent;

			//initialize the wait handle array used to get work for the consumer threads
			this.moConsumerEventArray = new WaitHandle[2];
			this.moConsumerEventArray[SyncEvents.EVENT_PROCESS_REQUEST] = this.moProcessRequestEvent;
			this.moConsumerEventArray[SyncEvents.EVENT_EXIT_THREAD] = this.moExitThreadEvent;
		}

        private static readonly object s_object = new object();
        

        #region "ACTIVE THREAD COUNT"
       
        public void ManageThread(string ThreadId)
        {
            lock (s_object)
            {
                
                this.mlActiveThreadCount++;
                this.moThreadActiveEvent.Set();
               
            }
        }

       
        public void ReleaseThread(string ThreadId)
        {
            lock (s_object) 
            {
                this.mlActiveThreadCount--;
            }
        }

       

        /// <summary>
        /// it returns the number of running threads.
        /// </summary>
        public int ActiveThreadCount
        {
            get { return mlActiveThreadCount; }

        } 

        private EventWaitHandle moThreadActiveEvent;
        public EventWaitHandle ThreadActiveEvent
        {
            get { return moThreadActiveEvent; }
        }
        #endregion

        #region Exit thread
        private EventWaitHandle moExitThreadEvent;
        public EventWaitHandle ExitThreadEvent
        {
            get { return moExitThreadEvent; }
        }
        #endregion

        #region Process Request/Jobs
        private EventWaitHandle moProcessRequestEvent;
        /// <summary>
        /// Gets the event to use to indicate work is available for consumer threads.
        /// </summary>
        /// <value></value>
        public EventWaitHandle ProcessRequestEvent
        {
            get { return moProcessRequestEvent; }
        }
        #endregion

        #region New Request
        private EventWaitHandle moNewRequestEvent;
        /// <summary>
        /// Gets the event to use to indicate a new request was added into queue.
        /// NewRequestEvent is used by producer threads
        /// </summary>
        /// <value></value>
        public EventWaitHandle NewRequestEvent
        {
            get { return moNewRequestEvent; }
        }
        #endregion

        #region Guard Arrays
        private WaitHandle[] moGuardEventArray;
        /// <summary>
        /// Gets the event array for producers.
        /// </summary>
        /// <value></value>
        public WaitHandle[] GuardEventArray
        {
            get { return moGuardEventArray; }
        }

        private WaitHandle[] moConsumerEventArray;
        /// <summary>
        /// Gets the event array for consumers.
        /// </summary>
        /// <value></value>
        public WaitHandle[] ConsumerEventArray
        {
            get { return moConsumerEventArray; }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Cleans up by closing the events.
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Dispose()
        {
            this.moThreadActiveEvent.Close();
            this.moNewRequestEvent.Close();
            this.moExitThreadEvent.Close();
            this.moProcessRequestEvent.Close();
        }
        #endregion
    }
}
