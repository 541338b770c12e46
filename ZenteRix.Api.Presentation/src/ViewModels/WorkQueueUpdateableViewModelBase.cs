using System;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Work;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A display view model that owns a work queue run by the update loop: the processors are registered when
    /// the view model is initialised (<see cref="OnRegisterProcessors"/>), and each loop pass processes what was queued.
    /// </summary>
    public abstract class WorkQueueUpdateableViewModelBase : DisplayViewModelBase, IUpdateable
    {
        private readonly WorkQueue workQueue;
        private readonly IUpdateLoop updateLoop;
        private bool processorsRegistered;

        protected WorkQueueUpdateableViewModelBase(IComponentResolver componentResolver)
            : base(componentResolver)
        {
            var schedulers = componentResolver.Resolve<IDispatcherSchedulerProvider>();
            workQueue = new WorkQueue(() => schedulers.Dispatcher);
            WorkQueue = workQueue;
            updateLoop = componentResolver.Resolve<IUpdateLoop>();
        }

        /// <summary>
        /// The queue the loop processes; a view model may hand in a queue of its own.
        /// </summary>
        protected IWorkQueue WorkQueue { get; set; }

        /// <summary>
        /// Drops the queued work and takes no more; with wait, returns once work already handed to other threads ended.
        /// </summary>
        protected void CancelWorkQueues(bool wait)
        {
            workQueue.Cancel(wait);
        }

        void IUpdateable.Update(TimeSpan elapsedTime)
        {
            if (!IsDisposed)
            {
                WorkQueue.Process();
                OnUpdate(elapsedTime);
            }
        }

        /// <summary>
        /// Runs on each loop pass after the queued work: the base queues nothing more and logs overlong passes.
        /// </summary>
        protected virtual void OnUpdate(TimeSpan elapsedTime)
        {
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                Logger.Debug($"{Title}: {elapsedTime.TotalMilliseconds} ms since the last update");
            }
        }

        protected abstract void OnRegisterProcessors();

        /// <summary>
        /// Registers the processors (once) and attaches to the update loop; an override calls the base first.
        /// </summary>
        protected override void OnInitialised()
        {
            if (!processorsRegistered)
            {
                processorsRegistered = true;
                OnRegisterProcessors();
                updateLoop.Register(this, GetType().Name);
            }

            base.OnInitialised();
        }

        protected override void OnDisposeManagedResources()
        {
            updateLoop.Unregister(this);
            workQueue.Cancel(false);
            base.OnDisposeManagedResources();
        }
    }
}
