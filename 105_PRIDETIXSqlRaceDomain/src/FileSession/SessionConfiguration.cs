using System.Collections.Generic;
using SELNEVO.RDA.Serialization.PulDeserialization;

namespace PRIDETIX.SqlRace.Domain.FileSession
{
    /// <summary>
    /// One configuration read from a file session by a session loader.
    /// </summary>
    public class SessionConfiguration : ISessionConfiguration
    {
        /// <summary>
        /// Plain settable properties with no defaults. Any collection the loader leaves unset stays
        /// null.
        /// </summary>
        public IEnumerable<ApplicationGroup> ApplicationGroups { get; set; }

        public IEnumerable<IChannel> Channels { get; set; }

        public IEnumerable<ConversionBase> Conversions { get; set; }

        public IEnumerable<ErrorDefinition> ErrorDefinitions { get; set; }

        public IEnumerable<EventDefinition> EventDefinitions { get; set; }

        public string Identifier { get; set; }

        public IEnumerable<ParameterBase> Parameters { get; set; }

        public IEnumerable<ParameterGroup> ParameterGroups { get; set; }

        public IEnumerable<Event> Events { get; set; }

        public uint OwnerId { get; set; }

        public IDictionary<uint, string> Checksums { get; set; }

        public IDictionary<uint, ParameterUnlockList> UnlockLists { get; set; }
    }
}
