using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZenteRix.Api.Presentation;

namespace System.Reactive.Linq
{
    /// <summary>
    /// Extension methods for observables. This class has to live in the System.Reactive.Linq namespace because
    /// this namespace is where the Observable Linq extension methods live.
    /// </summary>
    internal static class ObservableExtensions
    {
        /// <summary>
        /// Batches items into 100 ms windows and drops empty batches, so the dispatcher receives at
        /// most one list per window instead of one call per item.
        /// </summary>
        public static IObservable<IList<T>> ObserveOn<T>(this IObservable<T> subject, IDispatcherSchedulerProvider dispatcherSchedulerProvider)
        {
            return subject
                .Buffer(TimeSpan.FromMilliseconds(100))
                .Where(c => c.Any())
                .Synchronize()
                .ObserveOn(dispatcherSchedulerProvider.Dispatcher);
        }
    }
}
