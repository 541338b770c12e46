/*
 * Counter holding a float value that callers change and a sampler reads. Mutators update
 * currentValue under a lock and mark that data exists. ReadCounterValue reports the value only
 * when it has changed since the last report or has stayed the same for more than ten reads, which
 * lets a sampler skip repeats. The long and float overloads of GetCurrentValue and
 * ReadCounterValue share the same state.
 */
using System.Threading;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class MetricsCounter : IMetricsCounter2
    {
        private readonly object locker = new object();
        private readonly string name;
        private readonly string context;
        private readonly long expectedMaximum;
        private readonly string units;
        /// <summary>
        /// Stored as float, so long input above 16,777,216 can be rounded: adding 16,777,217 to 0
        /// stores 16,777,216.
        /// </summary>
        private float currentValue;
        /// <summary>
        /// Value last reported by ReadCounterValue; it starts at 0, so a counter whose first data
        /// is 0 is reported only on the eleventh read.
        /// </summary>
        private float lastValueLogged;
        /// <summary>
        /// False until a mutator runs, and DecrementBy leaves it as it is; while it is false,
        /// ReadCounterValue reports nothing and returns 0.
        /// </summary>
        private bool hasLoggedData;
        private int ticksSinceDataLastLogged;

        public MetricsCounter(string counterName, string context, long expectedMaximum, string units)
        {
            name = counterName;
            this.context = context;
            this.expectedMaximum = expectedMaximum;
            this.units = units;
        }

        public string Units
        {
            get { return units; }
        }

        public long ExpectedMaximum
        {
            get { return expectedMaximum; }
        }

        public string Context
        {
            get { return context; }
        }

        public string Name
        {
            get { return name; }
        }

        public void IncrementBy(long count)
        {
            lock (locker)
            {
                hasLoggedData = true;
                currentValue += count;
            }
        }

        public void IncrementBy(double count)
        {
            lock (locker)
            {
                hasLoggedData = true;
                currentValue += (float) count;
            }
        }

        public void SetValue(long count)
        {
            hasLoggedData = true;
            // Interlocked.Exchange replaces the float atomically without taking locker; the long
            // is converted to float first.
            Interlocked.Exchange(ref currentValue, count);
        }

        public void Increment()
        {
            lock (locker)
            {
                hasLoggedData = true;
                currentValue += 1;
            }
        }

        public void DecrementBy(long count)
        {
            lock (locker)
            {
                currentValue -= count;
            }
        }

        public void DecrementBy(double count)
        {
            lock (locker)
            {
                currentValue -= (float) count;
            }
        }

        public void Decrement()
        {
            lock (locker)
            {
                hasLoggedData = true;
                currentValue -= 1;
            }
        }

        public long GetCurrentValue()
        {
            lock (locker)
            {
                // Convert.ToInt64 rounds to the nearest value with ties to even, so 2.5 gives 2
                // and 3.5 gives 4.
                return System.Convert.ToInt64(currentValue); 
            }
        }

        /// <summary>
        /// Example: after a report of 5, reads that still see 5 return false ten times, the
        /// eleventh returns true and resets the count, and any changed value returns true at once.
        /// </summary>
        public bool ReadCounterValue(out long counterValue)
        {
            lock (locker)
            {
                if (!hasLoggedData)
                {
                    counterValue = 0;
                    return false;
                }
                counterValue = System.Convert.ToInt64(currentValue);
                if (lastValueLogged.Equals(counterValue))
                {
                    ticksSinceDataLastLogged++;
                    if (ticksSinceDataLastLogged <= 10) return false;
                }
                lastValueLogged = counterValue;
                ticksSinceDataLastLogged = 0;
                return true;
            }
        }

        public override string ToString()
        {
            return $"Context {context}, Name {name}, CurrentValue {currentValue}";
        }

        public void SetValue(float value)
        {
            hasLoggedData = true;
            Interlocked.Exchange(ref currentValue, value);
        }

        public bool ReadCounterValue(out float counterValue)
        {
            lock (locker)
            {
                if (!hasLoggedData)
                {
                    counterValue = 0;
                    return false;
                }
                counterValue = currentValue;
                if (lastValueLogged.Equals(counterValue))
                {
                    ticksSinceDataLastLogged++;
                    if (ticksSinceDataLastLogged <= 10) return false;
                }
                lastValueLogged = counterValue;
                ticksSinceDataLastLogged = 0;
                return true;
            }
        }

        /// <summary>
        /// Returns the float as stored, without rounding and without taking the lock.
        /// </summary>
        float IMetricsCounter2.GetCurrentValue()
        {
            return currentValue;
        }
    }
}
