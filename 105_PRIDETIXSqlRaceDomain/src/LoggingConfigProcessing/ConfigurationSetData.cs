using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// What a configuration set is made of, ready to be persisted.
    /// </summary>
    internal sealed class ConfigurationSetData
    {
        internal List<ParameterBase> Parameters { get; } = new List<ParameterBase>();

        internal List<IChannel> Channels { get; } = new List<IChannel>();

        internal List<ConversionBase> Conversions { get; } = new List<ConversionBase>();

        internal List<ParameterGroup> Groups { get; } = new List<ParameterGroup>();
    }
}
