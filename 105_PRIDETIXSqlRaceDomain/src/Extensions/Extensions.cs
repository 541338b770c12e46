/*
 * Mixed helpers: two ways of raising events that keep one handler's failure from stopping the
 * rest, an early-exit count test, a channel's sample time range, integer rounding, a null-checked
 * zip and list copying. SafeInvoke runs each handler in turn on the caller's thread, logging
 * exceptions and carrying on. AsyncSafeInvoke queues each handler on the thread pool and returns
 * without waiting, so handlers may run concurrently and in any order.
 */
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class Extensions
    {
        public static void AsyncSafeInvoke<T>(this EventHandler<T> @event, object sender, T args) where T : EventArgs
        {
            if (@event == null)
            {
                return;
            }

            var delegates = @event.GetInvocationList();
            if (delegates.Length == 0)
            {
                return;
            }

            foreach (var eventHandler in delegates)
            {
                try
                {
                    // Entries in the invocation list are plain Delegate objects. Any entry that is
                    // not an EventHandler<T> is skipped.
                    if (eventHandler is not EventHandler<T> handler)
                    {
                        continue;
                    }

                    // The try here guards only the scheduling of the task. Exceptions thrown by
                    // the handler surface inside the returned task, which is not observed here,
                    // and never reach the catch below.
                    Task.Run(() => handler(sender, args));
                }
                catch (Exception exception)
                {
                    Common.Log.Error(exception);
                }
            }
        }

        /// <summary>
        /// Stops as soon as the count passes minimumCount. For example, minimumCount 1 returns true
        /// on the second item without reading the rest.
        /// </summary>
        public static bool CountIsGreaterThan<T>(this IEnumerable<T> enumerable, int minimumCount)
        {
            int i = 0;
            using (var e = enumerable.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    if (++i > minimumCount)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static TimeRange? GetChannelTimerange(this IChannelMetaData channel)
        {
            // A range needs both ends; if either timestamp is missing the channel has no time
            // range.
            if (channel.FirstSampleTimestamp.HasValue && channel.LastSampleTimestamp.HasValue)
            {
                return new TimeRange(channel.FirstSampleTimestamp.Value, channel.LastSampleTimestamp.Value);
            }

            return null;
        }

        public static int RoundUpToMultipleOf(this int rowSlotSize, int multiple)
        {
            // Ceiling division followed by multiplication. For example, 1001 with multiple 1000
            // gives (1001+999)/1000 = 2, so 2000; 1000 stays 1000 and 0 stays 0. Inputs within
            // multiple-1 of int.MaxValue overflow in the addition.
            return ((rowSlotSize + multiple - 1) / multiple) * multiple;
        }

        public static int RoundUpToMultipleOf1000(this int rowSlotSize)
        {
            return rowSlotSize.RoundUpToMultipleOf(1000);
        }

        public static void SafeInvoke<T>(this EventHandler<T> @event, object sender, T args) where T : EventArgs
        {
            if (@event == null)
            {
                return;
            }

            var delegates = @event.GetInvocationList();
            if (delegates.Length == 0)
            {
                return;
            }

            foreach (var eventHandler in delegates)
            {
                try
                {
                    var handler = eventHandler as EventHandler<T>;
                    // Handlers run synchronously in subscription order. One that throws is logged,
                    // and the remaining handlers still run.
                    handler?.Invoke(sender, args);
                }
                catch (Exception exception)
                {
                    Common.Log.Error(exception);
                }
            }
        }

        public static IEnumerable<TResult> SqlRaceZip<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first,
            IEnumerable<TSecond> second,
            Func<TFirst, TSecond, TResult> resultSelector)
        {
            // The arguments are checked here, outside the yield-based iterator, so a null argument
            // throws when the method is called rather than on first enumeration.
            if (first == null)
            {
                throw new ArgumentNullException(nameof(first));
            }

            if (second == null)
            {
                throw new ArgumentNullException(nameof(second));
            }

            if (resultSelector == null)
            {
                throw new ArgumentNullException(nameof(resultSelector));
            }

            return ZipIterator(first, second, resultSelector);
        }

        private static IEnumerable<TResult> ZipIterator<TFirst, TSecond, TResult>(IEnumerable<TFirst> first,
            IEnumerable<TSecond> second,
            Func<TFirst, TSecond, TResult> resultSelector)
        {
            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            {
                // Enumeration stops at the shorter sequence: 3 items and 5 items yield 3 results.
                while (e1.MoveNext() && e2.MoveNext())
                {
                    yield return resultSelector(e1.Current, e2.Current);
                }
            }
        }

        /// <summary>
        /// Returns 0 if the value is NaN, double.MinValue or double.MaxValue if it is negative or positive infinity, otherwise the value itself.
        /// </summary>
        internal static double LimitValue(this double value) => 
            double.IsNaN(value) 
                ? 0
                : double.IsNegativeInfinity(value) 
                    ? double.MinValue 
                    : double.IsPositiveInfinity(value) 
                        ? double.MaxValue 
                        : value;

        internal static IList<T> AsNewList<T>(this IList<T> list)
        {
            // Shallow copy: the new list is independent, but the items in it are shared with the
            // original.
            return new List<T>(list);
        }
    }
}
