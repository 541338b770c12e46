using System;
using System.Threading;
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Common.Threading
{

    /// <summary>
    /// One caller computes the value for a key while concurrent callers wait on the event and share
    /// the result. A non-null result is cached; a null result is recomputed on the next call.
    /// </summary>
    internal class BlockingWorker<TK, T> : IDisposable
        where T : class
    {
        private readonly TK contextKey;
        private readonly ManualResetEvent blockingResetEvent;

        private bool disposed;
        private T result;
        private TaskState state;
        private readonly object stateLock = new object();

        private BlockingWorker(TK contextKey, T stateObject, TaskState state)
        {
            this.contextKey = contextKey;
            result = stateObject;
            this.state = state;
        }

        // This is used to create the initial BlockingWorkers, it should not be used after that point.
        public BlockingWorker(TK contextKey, int waitInterval)
        {
            this.contextKey = contextKey;
            blockingResetEvent = new ManualResetEvent(false);
            state = TaskState.NotStarted;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                blockingResetEvent.SafeDispose();
            }

            disposed = true;
        }
        
        public T GetObject(int timeout, Func<TK, T> getObjectFunc)
        {
            TaskState current;
            lock (stateLock)
            {
                current = state;
                if (current == TaskState.NotStarted)
                {
                    state = TaskState.Started;
                }
            }

            switch(current)
            {
                // Returns the cached result without waiting.
                case TaskState.Finished:
                    return result;
                case TaskState.NotStarted:
                    // Set before calling the function, so callers arriving meanwhile take the
                    // Started branch and wait.
                    state = TaskState.Started;

                    try
                    {
                        result = getObjectFunc(contextKey);
                    }
                    catch (Exception)
                    {
                        // Waiters are released and see the current result, possibly null. The next
                        // call retries.
                        state = TaskState.NotStarted;
                        blockingResetEvent.Set();
                        throw;
                    }
                    
                    state = TaskState.Finished;
                    
                    // A ManualResetEvent stays set, so every waiter is released, not just one.
                    blockingResetEvent.Set();

                    // If the task failed, do not allow it be cached for reliability, but should still return the result
                    if (result == null)
                    {
                        state = TaskState.NotStarted;
                        // Reset after the waiters were released, so the next caller retries and
                        // its concurrent callers block again.
                        blockingResetEvent.Reset();

                        Log.Debug("BlockingWorker.Get returned null for: {0}, Type: {1}", contextKey, typeof(T));
                    }

                    return result;
                case TaskState.Started:
                    // Our context is locked, another thread is performing the same operation
                    // which we did. Wait for the other thread to finsh and return its result.
                    // An example of this is two threads trying to get the same game from the DB, 
                    // we don't want it to be acquired twice from the DB. So, one thread will 
                    // begin getting from DB and this thread will block here 'til the retrieval
                    // finishes.
                    if (blockingResetEvent.WaitOne(timeout))
                    {
                        return result;
                    }

                    Log.Warn("BlockingWorker.Get timed out for: {0}, Type: {1}", contextKey, typeof(T));

                    // When the BlockingWorker is created, the blockingResetEvent is not set.
                    state = TaskState.NotStarted;
                    break;
            }

            // Reached only after a timeout. T is a class, so this is null.
            return default(T);
        }

        /// <summary>
        /// Wraps a known value in the Finished state, so GetObject returns it without calling the
        /// function.
        /// </summary>
        public static BlockingWorker<TK, T> Create(TK context, T stateObject)
        {
            return new BlockingWorker<TK, T>(context, stateObject, TaskState.Finished);
        }
    }

}
