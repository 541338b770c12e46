using System;
using System.Reactive.Concurrency;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Makes work queues whose dispatcher processors run on the given dispatcher.
    /// </summary>
    internal sealed class WorkQueueFactory : IWorkQueueFactory
    {
        private readonly Func<IScheduler> dispatcher;

        public WorkQueueFactory(Func<IScheduler> dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public IWorkQueue Create()
        {
            return new WorkQueue(dispatcher);
        }
    }
}
