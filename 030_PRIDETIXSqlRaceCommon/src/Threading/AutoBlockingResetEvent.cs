using System;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Threading
{
    /// <summary>
    /// A wait handle that blocks callers of <see cref="Wait"/> until <see cref="Signal"/> is called.
    /// The signal stays set, releasing every waiter, until <see cref="Reset"/>.
    /// </summary>
    internal class AutoBlockingResetEvent : IDisposable
    {
        private readonly ManualResetEventSlim resetEvent = new ManualResetEventSlim(false);

        public void Signal()
        {
            resetEvent.Set();
        }

        public void Reset()
        {
            resetEvent.Reset();
        }

        /// <summary>
        /// Returns true when signalled within the timeout (milliseconds), false when the time ran out.
        /// </summary>
        public bool Wait(int timeout)
        {
            return resetEvent.Wait(timeout);
        }

        public void Dispose()
        {
            resetEvent.Dispose();
        }
    }
}
