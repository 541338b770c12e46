using System;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// An updateable run by the program's update loop that owns a work queue: on each pass of the loop the
    /// queued work runs first, then <see cref="OnUpdate"/>. Derived classes call
    /// <see cref="InitialiseUpdateable"/> at the end of their constructor.
    /// </summary>
    public abstract class WorkQueueUpdateableBase : DisposableBase, IUpdateable
    {
        private readonly IComponentResolver componentResolver;
        private readonly WorkQueue workQueue;
        private IUpdateLoop updateLoop;

        protected WorkQueueUpdateableBase(IComponentResolver componentResolver, string name = null)
        {
            this.componentResolver = componentResolver;
            Name = name ?? GetType().Name;
            workQueue = new WorkQueue(() => componentResolver.Resolve<ISchedulerProvider>().Dispatcher);
        }

        public string Name { get; }

        protected IWorkQueue WorkQueue => workQueue;

        internal long PendingWorkCount => workQueue.PendingWorkCount;

        /// <summary>
        /// Whether the loop's passes run the queued work and <see cref="OnUpdate"/>; while false the work waits in
        /// the queue.
        /// </summary>
        public bool ShouldUpdate { get; set; } = true;

        public void Update(TimeSpan elapsedTime)
        {
            if (IsDisposed || !ShouldUpdate)
            {
                return;
            }

            workQueue.Process();
            OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Registers the processors and attaches to the update loop.
        /// </summary>
        protected void InitialiseUpdateable()
        {
            InitialiseUpdateable(true);
        }

        /// <summary>
        /// Registers the processors; with attachToUpdateLoop the updateable is run by the update loop (else its queue
        /// runs only when processed by its owner).
        /// </summary>
        protected void InitialiseUpdateable(bool attachToUpdateLoop)
        {
            OnRegisterProcessors();
            if (attachToUpdateLoop)
            {
                updateLoop = componentResolver.Resolve<IUpdateLoop>();
                updateLoop.Register(this, Name);
            }
        }

        protected abstract void OnRegisterProcessors();

        /// <summary>
        /// Runs on each loop pass after the queued work; the base has nothing more to do than note long gaps.
        /// </summary>
        protected virtual void OnUpdate(TimeSpan elapsedTime)
        {
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                componentResolver.Resolve<ZenteRix.Api.Core.Diagnostics.ILogger>().Debug($"{Name}: {elapsedTime.TotalMilliseconds} ms since the last update");
            }
        }

        protected void CancelWorkQueues(bool wait)
        {
            workQueue.Cancel(wait);
        }

        protected override void OnDisposeManagedResources()
        {
            updateLoop?.Unregister(this);
        }
    }
}
