/*
 * Generic disposable queue of items of type T that reports its current length.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal interface IActionableItemQueue<T> : IDisposable
    {
        int QueueLength { get; }
        void EnqueueItem(T item);
    }
}
