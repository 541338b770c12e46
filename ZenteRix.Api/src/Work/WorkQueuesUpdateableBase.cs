using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// An updateable run by the program's update loop that owns several work queues, made when it is initialised: on
    /// each pass of the loop each queue's work runs in turn, then <see cref="OnUpdate"/>. Derived classes call
    /// <see cref="InitialiseUpdateable"/> at the end of their constructor.
    /// </summary>
    public abstract class WorkQueuesUpdateableBase : DisposableBase, IUpdateable
    {
        private readonly IComponentResolver componentResolver;
        private readonly List<IWorkQueue> workQueues = new List<IWorkQueue>();
        private IUpdateLoop updateLoop;

        protected WorkQueuesUpdateableBase(IComponentResolver componentResolver, string name)
        {
            this.componentResolver = componentResolver;
            Name = name ?? GetType().Name;
        }

        public string Name { get; }

        public void Update(TimeSpan elapsedTime)
        {
            if (IsDisposed)
            {
                return;
            }

            foreach (var workQueue in workQueues)
            {
                workQueue.Process();
            }

            OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Has the derived class make and fill its queues; with attachToUpdateLoop the updateable is run by the update loop.
        /// </summary>
        protected void InitialiseUpdateable(bool attachToUpdateLoop)
        {
            OnRegisterWorkQueues(new WorkQueueFactory(() => componentResolver.Resolve<ISchedulerProvider>().Dispatcher), workQueues);
            if (attachToUpdateLoop)
            {
                updateLoop = componentResolver.Resolve<IUpdateLoop>();
                updateLoop.Register(this, Name);
            }
        }

        protected abstract void OnRegisterWorkQueues(IWorkQueueFactory workQueueFactory, IList<IWorkQueue> workQueues);

        /// <summary>
        /// Runs on each loop pass after the queued work.
        /// </summary>
        protected virtual void OnUpdate(TimeSpan elapsedTime)
        {
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                componentResolver.Resolve<ZenteRix.Api.Core.Diagnostics.ILogger>().Debug($"{Name}: {elapsedTime.TotalMilliseconds} ms since the last update");
            }
        }

        protected override void OnDisposeManagedResources()
        {
            updateLoop?.Unregister(this);
            foreach (var workQueue in workQueues)
            {
                (workQueue as WorkQueue)?.Cancel(false);
            }
        }
    }
}
