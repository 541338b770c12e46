using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using SELNEVO.Core;
using Xunit;
using Fake = ZenteRix.Tests.P002.ParameterViewModelTests.Fake;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Reads of a session's events on a SQLite session, with the repository and reset events faked.
    /// </summary>
    public class EventCollectionTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("p105-events-").FullName;

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void FinishedReadsLeaveNothingForCloseToWaitOn()
        {
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "events.ssndb")};Pooling=False";
            using var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Events", new DateTime(2024, 5, 1), "Session");
            var waits = 0;
            var factory = Fake.Create<IAutoResetEventAdapterFactory>((m, a) => Fake.Create<IAutoResetEventAdapter>((name, args) =>
            {
                if (name == nameof(IAutoResetEventAdapter.WaitOne))
                {
                    waits++;
                }
                return true;
            }));
            var repository = Fake.Create<IEventRepository>((m, a) => m == nameof(IEventRepository.GetEvents) ? new List<Event>() : null);
            var events = new EventCollection(repository, clientSession.Session, null, factory);

            for (var i = 0; i < 3; i++)
            {
                events.GetEventData(0, 1000);
            }
            events.Close();

            Assert.Equal(0, waits);
        }
    }
}
