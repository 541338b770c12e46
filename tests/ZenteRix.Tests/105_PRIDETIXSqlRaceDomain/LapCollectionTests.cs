using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Laps triggered within the debounce period of laps already held are merged or dropped, on a
    /// SQLite session, and what the collection keeps is what the store keeps.
    /// </summary>
    public class LapCollectionTests : IDisposable
    {
        private const long Start = 1_000_000_000_000L;
        private const long Second = 1_000_000_000L;
        private readonly string folder = Directory.CreateTempSubdirectory("p105-laps-").FullName;
        private readonly SessionManager manager;
        private readonly string connection;

        public LapCollectionTests()
        {
            Core.Initialize();
            manager = SessionManager.CreateSessionManager();
            connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "laps.ssndb")};Pooling=False";
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void ALapWithinTheDebouncePeriodOfTwoLapsMergesIntoTheNearer()
        {
            using var clientSession = manager.CreateSession(connection, SessionKey.NewKey(), "Laps", new DateTime(2024, 5, 1), "Session");
            var laps = clientSession.Session.LapCollection;
            laps.DebouncePeriod = 8 * Second;
            laps.Add(new Lap(Start, 1, 0, "Out lap", false));
            laps.Add(new Lap(Start + 10 * Second, 2, 0, "Lap 2", true));

            laps.Add(new Lap(Start + 7 * Second, 3, 0, "Lap 3", true));

            Assert.Equal(new[] { Start, Start + 7 * Second }, laps.Select(x => x.StartTime));
            Assert.Equal("Lap 3", laps.Last().Name);
        }

        [Fact]
        public void ABatchStoresOnlyTheLapsTheCollectionKeeps()
        {
            var key = SessionKey.NewKey();
            using (var clientSession = manager.CreateSession(connection, key, "Laps", new DateTime(2024, 5, 1), "Session"))
            {
                var laps = clientSession.Session.LapCollection;
                laps.DebouncePeriod = 8 * Second;
                laps.Add(new List<Lap>
                {
                    new Lap(Start, 1, 0, "Out lap", false),
                    new Lap(Start + 3 * Second, 2, 0, "Repeated trigger", true),
                    new Lap(Start + 20 * Second, 3, 0, "Lap 2", true),
                });
                Assert.Equal(2, laps.Count);
            }

            using var loaded = manager.Load(key, connection);
            Assert.Equal(new[] { Start, Start + 20 * Second }, loaded.Session.LapCollection.Select(x => x.StartTime));
        }
    }
}
