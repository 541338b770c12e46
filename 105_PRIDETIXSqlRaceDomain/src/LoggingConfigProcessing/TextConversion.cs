/*
 * Conversion holding an ordered list of numeric values, each paired with a text string.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class TextConversion : Conversion
    {
        internal List<KeyValuePair<double, string>> Values { get; set; }

        public override string ToString()
        {
            return string.Format("TextConversion: {0}", base.ToString());
        }
    }
}
