using System.Globalization;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Conversion format strings in the printf form that conversions store, e.g. "%3.2f".
    /// </summary>
    public static class Format
    {
        /// <summary>
        /// A fixed point format with the given field width and number of decimals.
        /// </summary>
        public static string Decimal(int width, int decimals)
        {
            return string.Format(CultureInfo.InvariantCulture, "%{0}.{1}f", width, decimals);
        }
    }
}
