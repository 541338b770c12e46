namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The step between two values a data access object returns, in time (ticks) or in a mapped
    /// unit such as distance. A negative step reads backwards in time.
    /// </summary>
    public class PdaSampleIncrement
    {
        /// <summary>
        /// The step in ticks.
        /// </summary>
        public long LongValue { get; private set; }

        /// <summary>
        /// The step in a mapped unit.
        /// </summary>
        public double DoubleValue { get; private set; }

        /// <summary>
        /// Whether the step points backwards in time.
        /// </summary>
        public bool IsReversed => LongValue < 0 || DoubleValue < 0;

        public void Set(long increment)
        {
            LongValue = increment;
        }

        public void Set(double increment)
        {
            DoubleValue = increment;
        }

        public static PdaSampleIncrement Create(long increment)
        {
            return new PdaSampleIncrement { LongValue = increment, DoubleValue = increment };
        }

        public override string ToString()
        {
            return $"DoubleValue: {DoubleValue}, LongValue: {LongValue}";
        }
    }
}
