/*
 * Exposes Rx IScheduler instances by role (current thread, immediate, new thread, task pool,
 * default, and two dispatcher variants) behind one injectable interface.
 */
using System.Reactive.Concurrency;

namespace PRIDETIX.SqlRace.Common
{
    public interface ISchedulerProvider
    {
        IScheduler CurrentThread { get; }
        IScheduler Default { get; }
        IScheduler Dispatcher { get; }
        IScheduler Immediate { get; }
        IScheduler NewThread { get; }
        IScheduler TaskPool { get; }
        IScheduler BackgroundDispatcher { get; }
        
    }
}
