namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Compares what every conversion has: its kind, name, units and format. The comparers of
    /// each conversion kind add their own fields to this.
    /// </summary>
    internal abstract class ConversionComparerBase
    {
        public bool Equals(ConversionBase x, ConversionBase y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            return x.GetType() == y.GetType() && x.Name == y.Name && x.Units == y.Units && x.FormatString == y.FormatString;
        }

        public int GetHashCode(ConversionBase obj)
        {
            return obj?.Name?.GetHashCode() ?? 0;
        }
    }
}
