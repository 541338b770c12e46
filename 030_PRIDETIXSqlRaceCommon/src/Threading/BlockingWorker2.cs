/*
 * Runs an action for one key until it completes, then hands its ActionResult to every later
 * caller. The first caller that finds the state NotStarted runs the action. Callers that arrive
 * while it runs wait on the reset event for up to the given timeout, then read the stored result.
 * If the action throws, the state goes back to NotStarted so a later call can try again.
 */
using System;
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal class BlockingWorker2<TK> : IDisposable
    {
        private readonly TK contextKey;
        private readonly AutoBlockingResetEvent blockingResetEvent;

        private bool disposed;
        private TaskState state;
        private ActionResult result;
        private readonly object stateLock = new object();

        public BlockingWorker2(TK contextKey)
        {
            this.contextKey = contextKey;
            blockingResetEvent = new AutoBlockingResetEvent();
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
                result = ActionResult.Failed;
            }

            disposed = true;
        }

        public ActionResult PerformAction(Func<TK, ActionResult> action, int timeout)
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

            switch (current)
            {
                case TaskState.Finished:
                    // Once the state is Finished, the stored result is returned without running
                    // the action again; this includes the Failed result that Dispose stores.
                    return result;
                case TaskState.NotStarted:
                    state = TaskState.Started;

                    try
                    {
                        result = action(contextKey);
                    }
                    catch (Exception)
                    {
                        state = TaskState.NotStarted;
                        blockingResetEvent.Signal();
                        throw;
                    }

                    state = TaskState.Finished;

                    blockingResetEvent.Signal();

                    return result;
                case TaskState.Started:
                    // On timeout the caller gets TimedOut and the state stays Started, so callers
                    // that arrive later also wait instead of running the action.
                    if (blockingResetEvent.Wait(timeout))
                    {
                        return result;
                    }

                    Log.Warn("BlockingWorker2.Get timed out for: {0}, Type: {1}", contextKey, result.GetType());

                    return ActionResult.TimedOut;
                default:
                    return result;
            }
        }
    }
}
