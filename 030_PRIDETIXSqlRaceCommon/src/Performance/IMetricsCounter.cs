/*
 * Two counter contracts: a public one with integer increments and a long current value, and an
 * internal one that adds a name, context, units, an expected maximum, decrements and float values.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    public interface IMetricsCounter
    {
        void IncrementBy(int count);
        void SetValue(long count);
		void Increment();
        void LogCounterValue();
	    long GetCurrentValue();
    }

	internal interface IMetricsCounter2
	{
        string Name { get; }
        string Context { get; }
        string Units { get; }
        long   ExpectedMaximum { get; }
        void IncrementBy(long count);
        void IncrementBy(double value);
        void SetValue(long count);
        void SetValue(float value);
        void Increment();
        void DecrementBy(long count);
        void DecrementBy(double value);
        void Decrement();
        /// <summary>
        /// The Read methods return success as a bool with the value through an out parameter, while
        /// GetCurrentValue returns a float directly.
        /// </summary>
        bool ReadCounterValue(out long counterValue);
        bool ReadCounterValue(out float counterValue);
        float GetCurrentValue();
	}
}
