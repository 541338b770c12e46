using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Threading
{
    /// <summary>
    /// Runs queued actions one at a time, in the order queued, on a background thread. An action
    /// that throws does not stop the ones after it. Dispose lets the actions already queued run,
    /// then ends the thread.
    /// </summary>
    internal class ActionQueue : IActionQueue
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread worker;
        private bool disposed;

        public ActionQueue()
        {
            worker = new Thread(Run) { IsBackground = true, Name = nameof(ActionQueue) };
            worker.Start();
        }

        public int QueueLength => queue.Count;

        public void EnqueueItem(Action action)
        {
            queue.Add(action);
        }

        private void Run()
        {
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "A queued action failed.");
                }
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            queue.CompleteAdding();
            if (Thread.CurrentThread != worker)
            {
                worker.Join();
            }

            queue.Dispose();
        }
    }
}
