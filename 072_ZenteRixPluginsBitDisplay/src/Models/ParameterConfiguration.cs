/*
 * Groups one parameter's bit configurations with a flag for using the bit configuration file; the
 * parameterless form gives an empty array.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.BitDisplay.Models
{
    public class ParameterConfiguration
    {
        public ParameterConfiguration() : this(Enumerable.Empty<BitConfiguration>())
        {
        }

        public ParameterConfiguration(IEnumerable<BitConfiguration> bitConfig)
        {
            // ToArray copies the sequence, so later changes to the passed collection are not seen.
            BitConfig = bitConfig.ToArray();
        }

        public BitConfiguration[] BitConfig { get; set; }

        public bool UseBitConfigFile { get; set; }
    }
}
