/*
 * Producer side of a two-queue pipeline. AddRequest puts paths on the shared request queue,
 * skipping duplicates, and wakes producers through NewRequestEvent. ReviewRequest runs on each
 * producer thread and drains that queue. A file it can open exclusively moves to the process queue
 * and signals ProcessRequestEvent for consumers; a locked file is requeued until its retry window
 * ends, and a missing file is dropped. mQueuedFiles is shared with the request queue and guarded
 * by that queue's SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renrato.Dms.Modules.Common;
using System.IO;

namespace Renrato.Dms.DocumentRetrieval
{
    using Helper = Renrato.Dms.Modules.Common.Helper;

    /// <summary>
    /// This class contains methods for producers processing of the system.
    /// </summary>
    internal class RequestGuard
    {
        /// <summary>
        /// In minutes, compared with TotalMinutes since AddedToQueueOn. A file still locked more
        /// than 5 minutes after queueing becomes Skip and is dropped.
        /// </summary>
        private const int MAX_RETRY_PERIOD = 5;
        /// <summary>
        /// In milliseconds. Used when the only request left is the one just requeued, which would
        /// otherwise be dequeued and retried again at once.
        /// </summary>
        private const int DEFAULT_SLEEP_PERIOD = 1000;


        /// <summary>
        /// Paths now waiting in mRequestQueue, used to reject duplicates. Key and value are both
        /// the path. It is read and written only under mRequestQueue's SyncRoot.
        /// </summary>
        private Dictionary<string, string> mQueuedFiles;

        //<summary>
        // The request queue.
        //</summary>
        private Queue<FileCacheRequest> mRequestQueue;

        //<summary>
        // The consumer queue.
        //</summary>
        private Queue<FileCacheRequest> mProcessQueue;

        //<summary>
        // The synchronization events used for working between threads.
        //</summary>
        private SyncEvents moSyncEvents;

        /// <summary>
        /// Defines producer processing.
        /// </summary>
        public RequestGuard(Queue<FileCacheRequest> pRequestQueue, Queue<FileCacheRequest> pProcessQueue, SyncEvents poSyncEvents)
        {
            mQueuedFiles = new Dictionary<string, string>();
            mRequestQueue = pRequestQueue;
            mProcessQueue = pProcessQueue;
            moSyncEvents = poSyncEvents;
        }

        /// <summary>
        /// Process queued files
        /// </summary>
        /// <param name="poRequest">Request</param>
        private void ProcessRequest(FileCacheRequest poRequest)
        {
            // The path is released from the duplicate set before the hand-off, so the same file
            // can be queued again later.
            lock (((System.Collections.ICollection)mRequestQueue).SyncRoot)
            {
                if (mQueuedFiles.ContainsKey(poRequest.FilePath))
                    mQueuedFiles.Remove(poRequest.FilePath);
            }
            lock (((System.Collections.ICollection)mProcessQueue).SyncRoot)
            {
                // Enqueue and Set happen under the same lock. ProcessRequestEvent is an
                // AutoResetEvent, so one waiting consumer wakes.
                mProcessQueue.Enqueue(poRequest);
                moSyncEvents.ProcessRequestEvent.Set();
            }
        }

        /// <summary>
        /// Adds the request.
        /// </summary>
        /// <param name="pRequest">The request.</param>
        public void AddRequest(FileCacheRequest pRequest)
        {
            lock (((System.Collections.ICollection)mRequestQueue).SyncRoot)
            {
                // For a duplicate path nothing is enqueued, but NewRequestEvent is still set.
                if (!mQueuedFiles.ContainsKey(pRequest.FilePath))
                {
                    mRequestQueue.Enqueue(pRequest);
                    mQueuedFiles.Add(pRequest.FilePath, pRequest.FilePath);
                }
                moSyncEvents.NewRequestEvent.Set();
            }
        }

        /// <summary>
        /// Adds the request.
        /// </summary>
        /// <param name="psFilePath">The request.</param>
        public void AddRequest(string psFilePath)
        {
            // The FileCacheRequest constructor can throw on a badly formed name. It throws before
            // Enqueue, so neither the queue nor the set changes.
            lock (((System.Collections.ICollection)mRequestQueue).SyncRoot)
            {
                if (!mQueuedFiles.ContainsKey(psFilePath))
                {
                    mRequestQueue.Enqueue(new FileCacheRequest(psFilePath));
                    mQueuedFiles.Add(psFilePath, psFilePath);
                }
                moSyncEvents.NewRequestEvent.Set();
            }
        }


        /// <summary>
        /// Defines the producer thread and reviews files requested for processing
        /// ReviewRequest watches for events.  
        /// It either adds a new request or terminates.
        /// This method executes inside the producer threads.
        /// </summary>
        public void ReviewRequest()
        {
            Helper.Log(LogHelper.LogType.Debug, null, null, "Enter producer processing thread.");
            //notify main thread that a thread is alive

            if (null != moSyncEvents)
                moSyncEvents.ManageThread(System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
            //loop until the moExitThreadEvent is signaled.
            while (null != moSyncEvents 
                && ((System.Threading.WaitHandle.WaitAny(moSyncEvents.GuardEventArray, System.Threading.Timeout.Infinite, false)) != SyncEvents.EVENT_EXIT_THREAD)
                )
            {
                // WaitAny returned index 0 (NewRequestEvent), so drain the queue. Count is read
                // outside the lock.
                while (mRequestQueue.Count > 0)
                {
                    FileCacheRequest loRequest;
                    lock (((System.Collections.ICollection)mRequestQueue).SyncRoot)
                    {
                        loRequest = mRequestQueue.Dequeue();
                    }

                    // The request is passed by ref, so the State set by IsReadyForProcessing
                    // decides the branch below.
                    if (IsReadyForProcessing(ref loRequest))
                    {
                        Helper.Log(LogHelper.LogType.Info, null, null, "Add file for processing '{0}'", loRequest.FilePath);
                        this.ProcessRequest(loRequest);
                        
                    }
                    else
                    {
                        lock (((System.Collections.ICollection)mRequestQueue).SyncRoot)
                        {
                            if (mQueuedFiles.ContainsKey(loRequest.FilePath))
                                mQueuedFiles.Remove(loRequest.FilePath);
                            // Monitor locks are re-entrant, so AddRequest can take the lock this
                            // thread already holds. It puts an OnHold request at the tail,
                            // restores its path and sets NewRequestEvent again. A Skip request
                            // stays out of both.
                            if (loRequest.State == RequestState.OnHold)
                                this.AddRequest(loRequest);
                        }
                        // A count of 1 means only the requeued item remains, so wait one second
                        // before retrying it.
                        if (mRequestQueue.Count == 1)
                        {
                            System.Threading.Thread.Sleep(DEFAULT_SLEEP_PERIOD);
                        }
                    }

                    //terminates all active threads if there is any Exit request
                    if (this.moSyncEvents.ExitThreadEvent.WaitOne(0, false))
                    {
                        // Requests still queued stay there for the next pass.
                        break;
                    }
                }
                // ExitThreadEvent is a ManualResetEvent and stays signaled. This check is needed
                // because WaitAny returns the lowest signaled index, so a pending NewRequestEvent
                // would hide the exit.
                if (moSyncEvents.ExitThreadEvent.WaitOne(0, false))
                {
                    break;
                }
            }

            //nofity main thread that this thread is ready to exit
            if (null != moSyncEvents)
                moSyncEvents.ReleaseThread(System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());

            Helper.Log(LogHelper.LogType.Debug, null, null, "Exit producer processing thread.");
        }

        /// <summary>
        /// Opening with FileShare.None succeeds only if no other handle holds the file. A file
        /// queued 4 minutes ago that is still locked stays OnHold; at 6 minutes it becomes Skip and
        /// the error is logged.
        /// </summary>
        public bool IsReadyForProcessing(ref  FileCacheRequest poRequest)
        {
            try
            {
                if (File.Exists(poRequest.FilePath))
                {
                    // Opened and closed at once only to test exclusive access; nothing is read.
                    FileStream loFile = File.Open(poRequest.FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    loFile.Close();
                    poRequest.State = RequestState.Pending;
                }
                else
                    poRequest.State = RequestState.Skip;
            }
            catch (FileNotFoundException fnfex)
            {
                // Covers the file disappearing between File.Exists and File.Open.
                TimeSpan loSpan = DateTime.Now - poRequest.AddedToQueueOn;
                poRequest.State = (loSpan.TotalMinutes > MAX_RETRY_PERIOD ? RequestState.Skip : RequestState.OnHold);
                if (poRequest.State == RequestState.Skip)
                    Helper.Log(LogHelper.LogType.Error, null, fnfex, "");

            }
            catch (Exception ex)
            {
                TimeSpan loSpan = DateTime.Now - poRequest.AddedToQueueOn;
                poRequest.State = (loSpan.TotalMinutes > MAX_RETRY_PERIOD ? RequestState.Skip : RequestState.OnHold);
                if (poRequest.State == RequestState.Skip)
                    Helper.Log(LogHelper.LogType.Error, null, ex, "");
            }
            // Only Pending counts as ready; OnHold and Skip both return false.
            return (poRequest.State == RequestState.Pending);
        }
    }
}
