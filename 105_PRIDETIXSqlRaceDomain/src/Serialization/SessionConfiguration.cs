using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// A session's basic information together with the configuration items of one configuration
    /// block, as read and written by SessionConfigurationSerializer.
    /// </summary>
    internal class SessionConfiguration
    {
        /// <summary>
        /// The sequences are stored as passed, without copying, unlike
        /// UnlockListConfigurationBlock. A lazy query passed here runs again on every enumeration
        /// of its property, and later changes to a passed list show through.
        /// </summary>
        public SessionConfiguration(
            BasicSessionInformation basicSessionInformation,
            SessionKey key,
            IEnumerable<ParameterBase> parameters,
            IEnumerable<ApplicationGroup> applicationGroups,
            IEnumerable<ParameterGroup> parameterGroups,
            IEnumerable<ConversionBase> conversions,
            IEnumerable<IChannel> channels,
            IEnumerable<EventDefinition> eventDefinitions,
            IEnumerable<ErrorDefinition> errorDefinitions)
        {
            BasicSessionInformation = basicSessionInformation;
            Key = key;
            Parameters = parameters;
            ApplicationGroups = applicationGroups;
            ParameterGroups = parameterGroups;
            Conversions = conversions;
            Channels = channels;
            EventDefinitions = eventDefinitions;
            ErrorDefinitions = errorDefinitions;
        }

        /// <summary>
        /// The session key is held separately from the basic information rather than being read out
        /// of it.
        /// </summary>
        public BasicSessionInformation BasicSessionInformation { get; }

        public SessionKey Key { get; }

        public IEnumerable<ParameterBase> Parameters { get; }

        public IEnumerable<ApplicationGroup> ApplicationGroups { get; }

        public IEnumerable<ParameterGroup> ParameterGroups { get; }

        public IEnumerable<ConversionBase> Conversions { get; }

        public IEnumerable<IChannel> Channels { get; }

        public IEnumerable<EventDefinition> EventDefinitions { get; }

        public IEnumerable<ErrorDefinition> ErrorDefinitions { get; }
    }
}
