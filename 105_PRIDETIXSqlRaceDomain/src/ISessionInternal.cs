/*
 * Internal additions to ISession: a Disposed flag, ParametersFilteredByRda, the primary mutable
 * channel data reader, and transient configuration sets. It also hands out the next ids for
 * in-memory function channels and generated events and looks up parameters across combined
 * sessions.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface ISessionInternal : ISession
    {
        bool Disposed { get; }
        IDictionary<string, ParameterBase> ParametersFilteredByRda { get; }
        IMutableChannelDataReader PrimaryChannelDataReader { get; }

        ConfigurationSet CreateTransientConfiguration();
        uint GetNextChannelIdForInMemoryFunctionChannel();
        int GetNextEventIdForGeneratedEvents();
        ParameterBase GetParameterInCombinedSessions(string parameterIdentifier);
    }
}
