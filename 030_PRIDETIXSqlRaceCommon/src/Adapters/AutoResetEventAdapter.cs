using System;
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    /// <summary>
    /// Wraps AutoResetEvent so that waits can be replaced in tests. Each successful wait resets the
    /// event, so one Set releases exactly one waiter.
    /// </summary>
    internal class AutoResetEventAdapter : IAutoResetEventAdapter
    {
        private readonly AutoResetEvent autoResetEvent;

        public AutoResetEventAdapter(bool initialState)
        {
            autoResetEvent = new AutoResetEvent(initialState);
        }

        public bool Set()
        {
            return autoResetEvent.Set();
        }

        /// <summary>
        /// Wait in an "infinite" loop until the passed in timeout is exceeded or the event is Set().
        /// Be sure to check the return value to confirm that the event was set().
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns>true if set, false if not</returns>
        public bool WaitOne(int timeout)
        {
            // Returns at once when the event is already set. A timeout of -1 waits forever.
            return autoResetEvent.WaitOne(timeout);
        }

        public bool WaitOne(TimeSpan timeout)
        {
            return autoResetEvent.WaitOne(timeout);
        }
    }
}
