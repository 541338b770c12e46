/*
 * Metrics counter that keeps its value in memory only. It counts, sets and reports the value, but
 * LogCounterValue does nothing, so nothing is ever published.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class DummyMetricsCounter : IMetricsCounter
    {
        private readonly string counterCode;
        private readonly string context;
        /// <summary>
        /// Plain long with no locking; starting from 0, Increment followed by IncrementBy(4) gives
        /// 5.
        /// </summary>
        private long counterValue;
        public DummyMetricsCounter(string counterCode, string context)
        {
            this.counterCode = counterCode;
            this.context = context;
        }

        public void IncrementBy(int count)
        {
            counterValue += count;
        }

        public void SetValue(long count)
        {
            counterValue = count;
        }

        public void Increment()
        {
            counterValue++;
        }

        public void LogCounterValue()
        {

        }

        public long GetCurrentValue()
        {
            return counterValue;
        }

        public override string ToString()
        {
            // Produces text such as CounterCode: A, Context: B, CounterValue: 5.
            return string.Format("CounterCode: {0}, Context: {1}, CounterValue: {2}", counterCode, context, counterValue);
        }
    }
} 
