using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A parameter whose channels carry scalar values (one value per channel, not a time series
    /// of samples).
    /// </summary>
    public class ScalarParameter : ChannelBasedParameter
    {
        public ScalarParameter(string identifier, string name, string description, double maximumValue, double minimumValue, double warningMaximumValue, double warningMinimumValue, double offsetValue, uint dataBitMask, uint errorBitMask, string conversionFunctionName, List<string> parameterGroupIdentifiers, List<uint> channelIds, string applicationName)
            : base(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, conversionFunctionName, dataBitMask, errorBitMask, applicationName, parameterGroupIdentifiers, channelIds)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name), "Name cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier), "Identifier cannot be null or empty.");
            }
        }

        /// <summary>
        /// Declared for the abstract base event; scalar channels do not change source.
        /// </summary>
        public override event EventHandler UnderlyingDataSourceChanged;

        public override ParameterType ParameterType => ParameterType.ScalarParameter;

        public override string ToString()
        {
            return $"ScalarParameter: {base.ToString()}, Channel count {Channels.Count}";
        }
    }
}
