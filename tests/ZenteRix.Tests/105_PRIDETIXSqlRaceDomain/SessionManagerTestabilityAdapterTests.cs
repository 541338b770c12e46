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
    public class SessionManagerTestabilityAdapterTests
    {
        // Samples 10 ms apart from 1 s on: the CSV's time column shows 1.010 s as ".010", not ".10" (100 ms).
        [Fact]
        public void TheCsvExportWritesMillisecondsWithThreeDigits()
        {
            const long start = 1_000_000_000L;
            var folder = Directory.CreateTempSubdirectory("p105-csv-").FullName;
            var connection = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "csv.ssndb")};Pooling=False";
            Core.Initialize();
            var manager = SessionManager.CreateSessionManager();
            var key = SessionKey.NewKey();
            using (var created = manager.CreateSession(connection, key, "Csv run", new DateTime(2024, 5, 1), "Session"))
            {
                SessionJobTests.UseLicensedWriter(created.Session);
                var configurationName = "csv-config-" + Guid.NewGuid().ToString("N");
                var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(connection, configurationName, "csv");
                configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f"));
                configuration.AddGroup(new ApplicationGroup("Chassis", "Chassis"));
                configuration.AddChannel(new Channel(1, "vCar", 10_000_000L, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis"));
                configuration.Commit();
                created.Session.UseLoggingConfigurationSet(configurationName);
                created.Session.AddChannelData(1, start, 10, Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray());
                created.Session.Flush();
            }

            new SessionManagerTestabilityAdapter(manager).ExportSessionIntoCsv(connection, key, Path.Combine(folder, "run.csv"));

            var lines = File.ReadAllLines(Path.Combine(folder, "runData.csv"));
            Assert.Contains("D0 0:0:1.000,0", lines);
            Assert.Contains("D0 0:0:1.010,10", lines);
            Assert.Contains("D0 0:0:1.090,90", lines);
        }
    }
}
