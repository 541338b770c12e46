/*
 * Holds a lower and upper bound as doubles and gives them value equality, so two separately built
 * ranges with the same bounds compare equal and hash alike.
 */
namespace ZenteRixSessionApi
{
    /// <summary>
    ///     A Range defines expected minimum and maximum values.
    /// </summary>
    public sealed class Range
    {
        /// <summary>
        /// Bounds are stored as given with no ordering check, so a lower bound above the upper
        /// bound is accepted.
        /// </summary>
        public Range(double lower, double upper)
        {
            Upper = upper;
            Lower = lower;
        }

        /// <summary>
        ///     The lower end of the range
        /// </summary>
        public double Lower { get; private set; }

        /// <summary>
        ///     The upper end of the range
        /// </summary>
        public double Upper { get; private set; }

        /// <summary>
        /// double.Equals treats two NaN bounds as equal, unlike the == operator on doubles.
        /// </summary>
        public bool Equals(Range other)
        {
            if (Lower.Equals(other.Lower))
                return Upper.Equals(other.Upper);
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is Range && Equals((Range) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Lower.GetHashCode()*397) ^ Upper.GetHashCode();
            }
        }

        /// <summary>
        /// Static object.Equals returns true when both sides are null, false when only one is, and
        /// otherwise calls the virtual Equals(object).
        /// </summary>
        public static bool operator ==(Range left, Range right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Range left, Range right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("Lower: {0}, Upper: {1}", Lower, Upper);
        }
    }
}
