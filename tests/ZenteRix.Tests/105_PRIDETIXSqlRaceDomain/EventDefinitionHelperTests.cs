using System;
using System.IO;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Events;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// SetEvent looks up the definition it made earlier for an event name on a SQLite session.
    /// </summary>
    public class EventDefinitionHelperTests
    {
        [Fact]
        public void AnEventNameThatPrefixesAnotherGetsItsOwnDefinition()
        {
            var folder = Directory.CreateTempSubdirectory("p105-").FullName;
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "events.ssndb")};Pooling=False";
            using var clientSession = SessionManager.CreateSessionManager()
                .CreateSession(connection, SessionKey.NewKey(), "Events", new DateTime(2024, 5, 1), "Session");
            var session = new SessionInternalProxy(clientSession.Session);

            Assert.True(EventDefinitionHelper.TryGetOrCreateEventDefinition(session, "Lap2", "second", "Timing", 0, false, out var lap2));
            Assert.True(EventDefinitionHelper.TryGetOrCreateEventDefinition(session, "Lap", "first", "Timing", 0, false, out var lap));
            Assert.True(EventDefinitionHelper.TryGetOrCreateEventDefinition(session, "Lap", "first", "Timing", 0, false, out var lapAgain));

            Assert.NotEqual(lap2.EventDefinitionId, lap.EventDefinitionId);
            Assert.Equal("Lap:first", lap.Description);
            Assert.Equal(lap.EventDefinitionId, lapAgain.EventDefinitionId);
        }
    }
}
