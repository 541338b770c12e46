using System;
using System.Threading;
using Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;

namespace ZenteRix.Api.Work
{
    /// <summary>
    /// Work that runs every interval from the time it is created, the first time after the due time.
    /// A run never overlaps the one before (a tick that comes while the work runs is skipped), and a
    /// run that throws is logged and the timer goes on. Disposing stops the timer.
    /// </summary>
    public abstract class TimerUpdateableBase : DisposableBase
    {
        private readonly ILogger logger;
        private readonly Timer timer;
        private int running;

        protected TimerUpdateableBase(IComponentResolver componentResolver, TimeSpan interval, TimeSpan dueTime,
            TimerExecutionContext executionContext, string name = null)
        {
            Name = name ?? GetType().Name;
            ExecutionContext = executionContext;
            logger = componentResolver.Resolve<ILogger>(new NamedParameter("className", Name));
            timer = new Timer(_ => Tick(), null, dueTime, interval);
        }

        public string Name { get; }

        public TimerExecutionContext ExecutionContext { get; }

        protected abstract void OnTimer();

        protected override void OnDisposeManagedResources()
        {
            timer.Dispose();
        }

        private void Tick()
        {
            if (IsDisposed || Interlocked.Exchange(ref running, 1) == 1)
            {
                return;
            }

            try
            {
                OnTimer();
            }
            catch (Exception ex)
            {
                logger.Error($"{Name}: timer work failed", ex);
            }
            finally
            {
                Volatile.Write(ref running, 0);
            }
        }
    }
}
