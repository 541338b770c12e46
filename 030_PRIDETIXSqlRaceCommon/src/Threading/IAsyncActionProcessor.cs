/*
 * Disposable processor that collects items, each optionally tied to a cancellation source, runs an
 * action over them on a given task scheduler, and removes and returns an item that matches a
 * predicate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Common.Threading
{
	internal interface IAsyncActionProcessor<T> : IDisposable
    {
        void Add(T item);
        void Add(T item, CancellationTokenSource cancellationTokenSource);
        void Run(Action<T, CancellationToken> actionToRun, TaskScheduler taskScheduler);

        T Remove(Func<T, bool> predicate);
    }
}
