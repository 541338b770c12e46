using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SessionImportExportTests : IDisposable
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L; // 100 Hz in nanoseconds
        private const long LapTime = 10_000_000_000L;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "p105-export-" + Guid.NewGuid().ToString("N"));
        private readonly SessionManager manager;

        public SessionImportExportTests()
        {
            Directory.CreateDirectory(folder);
            Core.Initialize();
            manager = SessionManager.CreateSessionManager();
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private string ConnectionString(string name) => $"DbEngine=SQLite;Data Source={Path.Combine(folder, name)};Pooling=False";

        [Fact]
        public void ASessionExportedToAFileImportsBackWithItsConfigurationAndLaps()
        {
            var source = ConnectionString("source.ssndb");
            var target = ConnectionString("target.ssndb");
            var file = Path.Combine(folder, "session.ssn2x");
            var key = Record(source, withData: false);

            manager.ExportSession(source, key, file);
            var importedKey = manager.ImportSession(target, file);

            using var imported = manager.Load(importedKey, target);
            Assert.Equal(key, importedKey);
            Assert.Equal("Export run", imported.Session.Identifier);
            Assert.Equal("Out lap", Assert.Single(imported.Session.LapCollection).Name);
            Assert.Contains(imported.Session.Parameters, x => x.Identifier == "vCar:Chassis");
        }

        [Fact]
        public void AnExportedSessionImportsWithItsEventsAndItsParameterDataReadsBack()
        {
            var target = ConnectionString("target.ssndb");
            var key = Record(ConnectionString("source.ssndb"), withData: true);
            using var export = manager.ExportSession(key, ConnectionString("source.ssndb"));

            // The import writes channel data past the licence only through a licensed writer.
            EventHandler<SessionEventArgs> licensed = (_, e) =>
            {
                if (e.EventType == SessionEventType.Added && e.SessionKey == key) SessionJobTests.UseLicensedWriter((Session)e.EventDetails["Session"]);
            };
            manager.SessionEventOccurred += licensed;
            try
            {
                manager.ImportSession(target, export, key);
            }
            finally
            {
                manager.SessionEventOccurred -= licensed;
            }

            using var imported = manager.Load(key, target);
            using var pda = imported.Session.CreateParameterDataAccess("vCar:Chassis");
            pda.GoTo(Start);
            var values = pda.GetNextSamples(10);
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), values.Data.Take(values.SampleCount));
            Assert.Single(imported.Session.Events.GetEventData(0, long.MaxValue));
        }

        [Fact]
        public void ImportedChannelDataIsRefusedWithoutALicence()
        {
            var key = Record(ConnectionString("source.ssndb"), withData: true);
            using var export = manager.ExportSession(key, ConnectionString("source.ssndb"));

            Assert.Throws<AuthenticationException>(() => manager.ImportSession(ConnectionString("target.ssndb"), export, key));
        }

        [Fact]
        public void AnExportWithAParameterSelectionHoldsThoseParameters()
        {
            var source = ConnectionString("source.ssndb");
            var target = ConnectionString("target.ssndb");
            var file = Path.Combine(folder, "selection.ssn2x");
            var key = Record(source, withData: false);

            using (manager.ExportSession(source, key, file, new[] { "vTwice:Chassis" }, new[] { 0 }, true, true, true, true, false, "Selected run")) { }
            manager.ImportSession(target, file);

            using var imported = manager.Load(key, target);
            Assert.Equal("Selected run", imported.Session.Identifier);
            Assert.Equal("vTwice:Chassis", Assert.Single(imported.Session.Parameters).Identifier);
            Assert.Equal("Out lap", Assert.Single(imported.Session.LapCollection).Name);
        }

        // 031 selects laps by their 0-based positions: the second lap alone, and its event alone, come back.
        [Fact]
        public void AnExportOfTheLapAtASelectedPositionHoldsThatLapAndItsEventsOnly()
        {
            var source = ConnectionString("source.ssndb");
            var key = Record(source, withData: false, laps: 3);
            using var export = manager.ExportSession(source, key, null, null, new[] { 1 }, true, true, true, true, false, null);
            manager.ImportSession(ConnectionString("target.ssndb"), export, key);

            using var imported = manager.Load(key, ConnectionString("target.ssndb"));
            Assert.Equal(Start + LapTime, Assert.Single(imported.Session.LapCollection).StartTime);
            Assert.Equal(Start + LapTime + 5 * Interval, Assert.Single(imported.Session.Events.GetEventData(0, long.MaxValue)).TimeStamp);
        }

        // 031's Selected Laps mode with laps 1 and 3 ticked: lap 2's event and the marker between them stay out, lap 3 keeps its event.
        [Fact]
        public void AnExportOfLapsApartHoldsEachLapsOwnEventsOnly()
        {
            var key = Record(ConnectionString("source.ssndb"), withData: false, laps: 3);
            using var export = manager.ExportSession(ConnectionString("source.ssndb"), key, null, null, new[] { 0, 2 }, true, true, true, true, false, null);
            manager.ImportSession(ConnectionString("target.ssndb"), export, key);

            using var imported = manager.Load(key, ConnectionString("target.ssndb"));
            Assert.Equal(new short[] { 1, 3 }, imported.Session.LapCollection.Select(x => x.Number));
            Assert.Equal(new[] { Start + 5 * Interval, Start + 2 * LapTime + 5 * Interval }, imported.Session.Events.GetEventData(0, long.MaxValue).Select(x => x.TimeStamp));
            Assert.Empty(imported.Session.Markers);
        }

        /// <summary>
        /// A session with vCar (and the virtual vTwice) and laps 10 s apart, each with an event 50 ms after
        /// its start, and a marker half-way through the second lap; with data, vCar's samples 0, 10, ... 90 are written behind the licence gate.
        /// </summary>
        internal static SessionKey Record(string connection, bool withData, int laps = 1)
        {
            var key = SessionKey.NewKey();
            var configurationName = "export-config-" + Guid.NewGuid().ToString("N");
            using (var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, key, "Export run", new DateTime(2024, 5, 1), "Session"))
            {
                var session = clientSession.Session;
                if (withData)
                {
                    SessionJobTests.UseLicensedWriter(session);
                }

                var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(connection, configurationName, "export test");
                configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f"));
                configuration.AddGroup(new ApplicationGroup("Chassis", "Chassis"));
                configuration.AddChannel(new Channel(1, "vCar", Interval, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis"));
                configuration.AddParameter(new VirtualParameter("vTwice:Chassis", "vTwice", "twice the speed plus one", 1000, 0, 1000, 0, 0,
                    "speedConversion", 0xFFFF, 0, "$vCar * 2 + 1", LanguageType.Sfdl, "Chassis"));
                configuration.AddEventDefinition(new EventDefinition(5, "Pit limiter", EventPriorityType.High, new List<string>(), "Chassis"));
                configuration.Commit();
                session.UseLoggingConfigurationSet(configurationName);
                for (var i = 0; i < laps; i++)
                {
                    session.LapCollection.Add(new Lap(Start + i * LapTime, (short)(i + 1), 0, i == 0 ? "Out lap" : "Lap", false));
                    session.Events.AddEventData(5, "Chassis", Start + i * LapTime + 5 * Interval, new List<double>());
                }

                session.Markers.Add(new Marker(Start + LapTime * 3 / 2, "Mid lap"));
                if (withData)
                {
                    session.AddChannelData(1, Start, 10, Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray());
                }

                session.Flush();
            }

            return key;
        }
    }
}
