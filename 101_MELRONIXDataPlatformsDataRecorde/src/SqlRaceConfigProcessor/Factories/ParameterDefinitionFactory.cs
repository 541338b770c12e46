/*
 * Builds a SQL Race parameter with its channels and optional text conversion from one
 * configuration parameter definition, in a fixed order: channels first, then the conversion, then
 * the parameter that names that conversion.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using PRIDETIX.SqlRace.Domain;
using ParameterDefinition = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.ParameterDefinition;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    /// <summary>
    ///     Is responsible for creating both the parameter and the channels for a given <see cref="ParameterDefinition"/>.
    /// </summary>
    internal class ParameterDefinitionFactory : IParameterDefinitionFactory
    {
        private readonly IChannelFactory channelFactory;
        private readonly IConversionFactory conversionFactory;
        private readonly IParameterFactory parameterFactory;

        public ParameterDefinitionFactory(IChannelFactory channelFactory,
                                          IParameterFactory parameterFactory,
                                          IConversionFactory conversionFactory)
        {
            this.channelFactory = channelFactory;
            this.parameterFactory = parameterFactory;
            this.conversionFactory = conversionFactory;
        }

        public (Parameter, IReadOnlyList<Channel>, ConversionBase) Create(ParameterDefinition parameterDefinition)
        {
            // The channels take their IDs from the shared counter here, before the parameter
            // exists.
            var channels = channelFactory.Create(parameterDefinition);
            var textConversion = conversionFactory.CreateParameterConversionBase(parameterDefinition);
            // Without a text conversion the parameter names "DefaultConversion", the same literal
            // the configuration-item overload of the parameter factory uses.
            var parameter = parameterFactory.Create(textConversion == null ? "DefaultConversion" : textConversion.Name, parameterDefinition);

            // The tuple carries the same channel list that is set on the parameter, and its
            // conversion may be null.
            parameter.SetChannels(channels);
            return (parameter, channels, textConversion);
        }
    }
}
