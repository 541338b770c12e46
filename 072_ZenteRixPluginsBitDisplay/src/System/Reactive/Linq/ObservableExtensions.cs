/*
 * Extends subjects so items are batched every 100 ms, empty batches are dropped, and each list is
 * delivered on the dispatcher scheduler.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using ZenteRix.Api.Presentation;

namespace System.Reactive.Linq
{
    public static class ObservableExtensions
    {
        public static IObservable<IList<T>> ObserveOn<T>(this Subject<T> subject, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            // Buffer fires on every tick even without items; Where keeps empty lists off the
            // dispatcher.
            IObservable<IList<T>> subjectObservable = subject
                .Buffer(TimeSpan.FromMilliseconds(100))
                .Where(c => c.Any())
                .Synchronize()
                .ObserveOn(dispatcherSchedulerProvider.Dispatcher);

            return subjectObservable;
        }
    }
}
