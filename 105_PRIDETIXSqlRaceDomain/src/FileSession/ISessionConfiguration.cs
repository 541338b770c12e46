/*
 * Exposes configuration content as read-only enumerations: application groups, channels,
 * conversions, error and event definitions, parameters, parameter groups and events. It adds an
 * owner id and two dictionaries keyed by uint, one holding checksum strings and one holding
 * ParameterUnlockList values.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using SELNEVO.RDA.Serialization.PulDeserialization;
using PRIDETIX.SqlRace.Domain;

namespace PRIDETIX.SqlRace.Domain.FileSession
{
    /// <summary>
    /// Interface that describes the data structure for the session configuration to be associated with a FileSession.
    /// </summary>
    public interface ISessionConfiguration
    {
        IEnumerable<ApplicationGroup> ApplicationGroups { get; }
        IEnumerable<IChannel> Channels { get; }
        IEnumerable<ConversionBase> Conversions { get; }
        IEnumerable<ErrorDefinition> ErrorDefinitions { get; }
        IEnumerable<EventDefinition> EventDefinitions { get; }
        string Identifier { get; }
        IEnumerable<ParameterBase> Parameters { get; }
        IEnumerable<ParameterGroup> ParameterGroups { get; }
        IEnumerable<Event> Events { get; }
        uint OwnerId { get; }
        IDictionary<uint, string> Checksums { get; }
        IDictionary<uint, ParameterUnlockList> UnlockLists { get; }
    }
}
