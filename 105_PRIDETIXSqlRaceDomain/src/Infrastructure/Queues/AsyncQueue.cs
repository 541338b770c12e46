using System;
using System.Collections.Generic;
using System.Threading;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Queues
{
    /// <summary>
    /// The async queue processes incoming background actions in a thread-safe manner, executing
    /// the actions via a WorkProcessor instance
    /// </summary>
    internal class AsyncQueue: IDisposable
    {
        private readonly WorkProcessor workProcessor;
        public event EventHandler<AsyncEventArgs> MethodActioned;
        public event EventHandler<AsyncEventArgs> WorkCompleted;
        private readonly EventWaitHandle itemArrived = new AutoResetEvent(false);
        private readonly Queue<BackgroundAction> items = new Queue<BackgroundAction>();
        private readonly object locker = new object();
        private BackgroundAction currentItem;

        /// <summary>
        /// Constructor - takes a name parameter
        /// </summary>
        public AsyncQueue(string name)
        {
            workProcessor = new WorkProcessor(name);
            workProcessor.WorkCompleted += OnWorkCompleted;
        }

        private bool Disposed { get; set; }

        /// <summary>
        /// Invokes the WorkCompleted event - makes sure if there were any exceptions thrown, they are logged as
        /// well as being returned to the caller
        /// </summary>
        private void OnWorkCompleted(object sender, AsyncEventArgs e)
        {
            if (e.JobException != null)
            {
                Log.Write(LoggerEventType.Critical, e.JobException.ToString());
            }

            // A local copy keeps a subscriber detaching between the check and the call from
            // causing a null invoke.
            var handler = WorkCompleted;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Starts the async queue
        /// </summary>
        public void Start()
        {
            workProcessor.StartWork(ProcessItems);
        }

        /// <summary>
        /// Enqueues an action to be processed
        /// </summary>
        public void EnqueueItem(BackgroundAction action)
        {
            lock (locker)
            {
                items.Enqueue(action);
                // The AutoResetEvent holds one signal until the worker waits. An item queued
                // between the worker's empty check and its WaitOne still wakes it. Several
                // enqueues merge into one signal, and the worker drains the queue before waiting
                // again.
                itemArrived.Set();
            }
        }

        /// <summary>
        /// Processes the action item queue
        /// </summary>
        private void ProcessItems()
        {
            while (true)
            {
                BackgroundAction item = null;
                lock (locker)
                {
                    if (items.Count > 0)
                    {
                        item = items.Dequeue();
                        currentItem = item;
                        // A null item is the stop signal queued by Dispose. It ends the loop, so
                        // any items queued behind it are never run.
                        if (item == null) break;
                    }
                }

                if (item != null)
                {
                    try
                    {
                        ProcessAction(item);
                    }
                    catch (Exception ex)
                    {
                        // Subscribers get the failure, and the loop goes on with the later items.
                        var handler = WorkCompleted;
                        if (handler != null) handler(this, new AsyncEventArgs(ex, item.SessionKey));

                        Log.Write(LoggerEventType.Critical, new ApplicationException(String.Format("Error processing background action {0}", item), ex).ToString());
                    }
                    finally
                    {
                        lock (locker)
                        {
                            currentItem = null;
                        }
                    }
                }
                else
                {
                    // Wait for more items to arrive
                    itemArrived.WaitOne();
                }
            }
        }

        /// <summary>
        /// Processes a single action
        /// </summary>
        private void ProcessAction(BackgroundAction action)
        {
            action.Action();

            var handler = MethodActioned;
            if (handler != null) handler(this, new AsyncEventArgs(null, action.SessionKey));
        }

        /// <summary>
        /// Releases resources held by this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources held by this object
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (Disposed) return;

            if (disposing)
            {
                // The stop signal is queued before Join so the worker finishes the items ahead of
                // it and exits rather than blocking on an empty queue.
                EnqueueItem(null);
                itemArrived.Close();
                workProcessor.Join();
                // Unsubscribing after Join means completions raised while the worker finishes are
                // still forwarded.
                workProcessor.WorkCompleted -= OnWorkCompleted;
                workProcessor.Dispose();
            }

            Disposed = true;
        }

        /// <summary>
        /// Waits to finish all items for a session
        /// </summary>
        public void Flush(Guid sessionKey)
        {
            // Polls once a second until the worker is idle or no queued item has this session key.
            // An item already dequeued and running is counted too.
            while (workProcessor.IsBusy && HasItemsForSession(sessionKey))
            {
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Checks if the queue still has items to process for this session
        /// </summary>
        private bool HasItemsForSession(Guid sessionKey)
        {
            // The worker dequeues concurrently, and enumerating a Queue while it changes throws.
            lock (locker)
            {
                if (currentItem != null && currentItem.SessionKey == sessionKey)
                    return true;
                foreach (var item in items)
                {
                    if (item.SessionKey == sessionKey)
                        return true;
                }
                return false;
            }
        }
    }
}
