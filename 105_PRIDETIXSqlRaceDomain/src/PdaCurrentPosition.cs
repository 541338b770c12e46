namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///     Represents the current position of a data access object in terms of time and/or location in a session.
    /// </summary>
    public class PdaCurrentPosition
    {
        /// <summary>
        ///     Indicates whether there is a relevant position in the session.
        /// </summary>
        public bool HasValue { get; private set; }

        /// <summary>
        ///     Indicates the stored double-precision floating point position in the session.
        /// </summary>
        public double DoubleValue { get; private set; }

        /// <summary>
        ///     Indicates the stored 8-byte integer position in the session.
        /// </summary>
        public long LongValue { get; private set; }

        /// <summary>
        ///     Sets the position using a 8-byte integer.
        /// </summary>
        /// <param name="pos"></param>
        public void Set(long pos)
        {
            // Only the long value changes. DoubleValue keeps whatever it held before.
            LongValue = pos;
            HasValue = true;
        }

        /// <summary>
        ///     Sets the position using a double-precision floating point value.
        /// </summary>
        /// <param name="pos"></param>
        public void Set(double pos)
        {
            DoubleValue = pos;
            HasValue = true;
        }

        /// <summary>
        /// HasValue is not changed, so incrementing a position that was never set leaves it
        /// reported as having no value.
        /// </summary>
        public void IncrementBy(long value)
        {
            LongValue += value;
        }

        public void IncrementBy(double value)
        {
            DoubleValue += value;
        }

        /// <summary>
        ///     Creates a new instance of PdaCurrentPosition
        /// </summary>
        public static PdaCurrentPosition Create(long lngValue, double dblValue)
        {
            return new PdaCurrentPosition
            {
                LongValue = lngValue,
                DoubleValue = dblValue,
                HasValue = true
            };
        }

        /// <summary>
        ///     Creates a new instance of PdaCurrentPosition
        /// </summary>
        public static PdaCurrentPosition Create(double value)
        {
            // The unused representation is zeroed, so both fields always hold defined values.
            return new PdaCurrentPosition
            {
                DoubleValue = value,
                LongValue = 0L,
                HasValue = true
            };
        }

        /// <summary>
        ///     Creates a new instance of PdaCurrentPosition
        /// </summary>
        public static PdaCurrentPosition Create(long value)
        {
            return new PdaCurrentPosition
            {
                LongValue = value,
                DoubleValue = 0.0,
                HasValue = true
            };
        }

        public override string ToString()
        {
            return $"HasValue: {HasValue}, DoubleValue: {DoubleValue}, LongValue: {LongValue}";
        }
    }
}
