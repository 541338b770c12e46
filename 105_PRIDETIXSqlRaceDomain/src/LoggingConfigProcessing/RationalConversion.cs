/*
 * A Conversion variant holding an array of values. Its text wraps the base conversion's text.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class RationalConversion : Conversion
    {
        internal double[] Values { get; set; }

        public override string ToString()
        {
            return string.Format("RationalConversion: {0}", base.ToString());
        }
    }
}
