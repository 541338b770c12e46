/*
 * Disposable queue of actions that reports its current length.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal interface IActionQueue : IDisposable
    {
        int QueueLength { get; }
        void EnqueueItem(Action action);
    }
}
