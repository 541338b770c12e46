using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// One configuration set as it travels in a stream: who sent it and where it came from, the
    /// configuration items themselves, and the logging details (owner, identifier, periodic flag,
    /// channel offset and source file).
    /// </summary>
    internal class UnlockListConfigurationBlock
    {
        /// <summary>
        /// Every sequence is copied to a list here, so the block holds a snapshot: later changes to
        /// the passed collections do not show, and lazy queries run once. A null sequence makes
        /// ToList throw ArgumentNullException.
        /// </summary>
        public UnlockListConfigurationBlock(
            string userName,
            string connectionString,
            SessionKey key,
            IEnumerable<ParameterBase> parameters,
            IEnumerable<ApplicationGroup> applicationGroups,
            IEnumerable<ParameterGroup> parameterGroups,
            IEnumerable<ConversionBase> conversions,
            IEnumerable<IChannel> channels,
            IEnumerable<EventDefinition> eventDefinitions,
            IEnumerable<ErrorDefinition> errorDefinitions,
            uint ownerId,
            string identifier,
            bool isPeriodicConfigSet,
            uint configChannelOffset,
            string fileName)
        {
            // The argument order differs from the stream header order (key, owner, identifier,
            // periodic flag, connection string, user name, file name). Positional calls must
            // follow this signature, not the layout.
            UserName = userName;
            ConnectionString = connectionString;
            Key = key;
            Parameters = parameters.ToList();
            ApplicationGroups = applicationGroups.ToList();
            ParameterGroups = parameterGroups.ToList();
            Conversions = conversions.ToList();
            Channels = channels.ToList();
            EventDefinitions = eventDefinitions.ToList();
            ErrorDefinitions = errorDefinitions.ToList();
            OwnerId = ownerId;
            Identifier = identifier;
            IsPeriodicConfigSet = isPeriodicConfigSet;
            ConfigChannelOffset = configChannelOffset;
            FileName = fileName;
        }

        public string UserName { get; }

        public string ConnectionString { get; }

        public SessionKey Key { get; }

        /// <summary>
        /// All parameter kinds share one list; the block serializer splits them by ParameterType
        /// when writing.
        /// </summary>
        public IList<ParameterBase> Parameters { get; }

        public IList<ApplicationGroup> ApplicationGroups { get; }

        public IList<ParameterGroup> ParameterGroups { get; }

        public IList<ConversionBase> Conversions { get; }

        public IList<IChannel> Channels { get; }

        public IList<EventDefinition> EventDefinitions { get; }

        public IList<ErrorDefinition> ErrorDefinitions { get; }

        public uint OwnerId { get; }

        public string Identifier { get; }

        public bool IsPeriodicConfigSet { get; }

        /// <summary>
        /// In the block layout this offset is written after every item section.
        /// </summary>
        public uint ConfigChannelOffset { get; }

        public string FileName { get; }
    }
}
