using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class SessionImportExportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "p105-export-" + Guid.NewGuid().ToString("N"));

        public SessionImportExportTests()
        {
            Directory.CreateDirectory(folder);
            Core.Initialize();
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
            var manager = SessionManager.CreateSessionManager();
            var key = SessionKey.NewKey();
            const long start = 1_000_000_000L;
            const long interval = 10_000_000L; // 100 Hz in nanoseconds

            using (var clientSession = manager.CreateSession(source, key, "Export run", new DateTime(2024, 5, 1), "Session"))
            {
                var session = clientSession.Session;
                var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(source, "export-config", "export test");
                configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f"));
                configuration.AddGroup(new ApplicationGroup("Chassis", "Chassis"));
                configuration.AddChannel(new Channel(1, "vCar", interval, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis"));
                configuration.Commit();
                session.UseLoggingConfigurationSet("export-config");

                // Channel data is not written: without a licence the session refuses it.
                session.LapCollection.Add(new Lap(start, 1, 0, "Out lap", false));
                session.Flush();
            }

            manager.ExportSession(source, key, file);
            var importedKey = manager.ImportSession(target, file);

            using var imported = manager.Load(importedKey, target);
            Assert.Equal(key, importedKey);
            Assert.Equal("Export run", imported.Session.Identifier);
            Assert.Equal("Out lap", Assert.Single(imported.Session.LapCollection).Name);
            Assert.Contains(imported.Session.Parameters, x => x.Identifier == "vCar:Chassis");
        }
    }
}
