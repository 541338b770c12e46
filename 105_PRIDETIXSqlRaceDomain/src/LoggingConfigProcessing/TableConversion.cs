/*
 * Conversion described by a dictionary from input values to output values, together with an
 * Interpolate flag.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class TableConversion : Conversion
    {
        internal Dictionary<double, double> InOutValues { get; set; }
        internal bool Interpolate { get; set; }

        public override string ToString()
        {
            return string.Format("TableConversion: {0}", base.ToString());
        }
    }
}
