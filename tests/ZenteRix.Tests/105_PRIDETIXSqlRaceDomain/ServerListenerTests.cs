using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.ATLAS.Recording;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class ServerListenerTests
    {
        // The listener serves the sessions of the recorders' databases on 127.0.0.1: a remote
        // connection string naming it finds a session there, loads it and reads a parameter's
        // values (written behind the licence gate) as the local session holds them.
        [Fact]
        public void ARemoteConnectionStringFindsAndLoadsASessionTheListenerServes()
        {
            var folder = Directory.CreateTempSubdirectory("p105-served-").FullName;
            var local = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "served.ssndb")};Pooling=False";
            Core.Initialize();
            var manager = SessionManager.CreateSessionManager();
            var key = SessionKey.NewKey();
            using (var created = manager.CreateSession(local, key, "Served run", new DateTime(2024, 5, 1), "Session"))
            {
                SessionJobTests.UseLicensedWriter(created.Session);
                var configurationName = "served-config-" + Guid.NewGuid().ToString("N");
                var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(local, configurationName, "served");
                configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f"));
                configuration.AddGroup(new ApplicationGroup("Chassis", "Chassis"));
                configuration.AddChannel(new Channel(1, "vCar", 10_000_000L, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis"));
                configuration.Commit();
                created.Session.UseLoggingConfigurationSet(configurationName);
                created.Session.AddChannelData(1, Start, 10, Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray());
                created.Session.Flush();
            }

            var port = P056.TcpListenerRecordingTests.FreePort();
            var recorder = Guid.NewGuid();
            RecordersConfiguration.GetRecordersConfiguration().AddConfiguration(recorder, "SQLite", "served", "served", local, false);
            Core.ConfigureServer(true, new IPEndPoint(IPAddress.Loopback, port));
            manager.ServerListener.Initialize();
            manager.ServerListener.Start();
            try
            {
                var remote = ConnectionStringParser.BuildRemoteConnectionString("127.0.0.1", port, local);
                Assert.Contains(manager.Find(remote, null, null, null), x => x.Key == key);
                using var loaded = manager.Load(key, remote);
                Assert.Equal("Served run", loaded.Session.Identifier);
                using var localLoaded = manager.Load(key, local);
                var held = Read(localLoaded.Session);
                Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), held);
                Assert.Equal(held, Read(loaded.Session));
            }
            finally
            {
                manager.ServerListener.Stop();
                RecordersConfiguration.GetRecordersConfiguration().RemoveConfiguration(recorder);
            }
        }

        // 045's listener serves its recorder's database once the recorder's connection is set: a remote
        // find lists a session there, and the remote session's events read back.
        [Fact]
        public void TheRecordingEnginesListenerFindsARecordersSessionAndServesItsEvents()
        {
            var folder = Directory.CreateTempSubdirectory("p105-recorder-").FullName;
            var local = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "recorded.ssndb")};Pooling=False";
            var port = P056.TcpListenerRecordingTests.FreePort();
            Assert.True(Recorders.Initialise("127.0.0.1", port, folder, "recorder.log", "config.log"));
            try
            {
                Assert.True(Recorders.CreateDataServerTelemetryRecorder().SetSQLRaceConnection(Guid.NewGuid(), "SQLite", local, local, local, false));
                var key = SessionImportExportTests.Record(local, withData: false);
                var remote = ConnectionStringParser.BuildRemoteConnectionString("127.0.0.1", port, local);
                Assert.Contains(SessionManager.CreateSessionManager().Find(remote, null, null, null), x => x.Key == key);
                using var loaded = SessionManager.CreateSessionManager().Load(key, remote);
                Assert.Equal(Start + 50_000_000L, Assert.Single(loaded.Session.Events.GetEventData(0, long.MaxValue)).TimeStamp);
            }
            finally
            {
                Recorders.Shutdown();
            }
        }

        private const long Start = 1_000_000_000L;

        private static double[] Read(Session session)
        {
            using var pda = session.CreateParameterDataAccess("vCar:Chassis");
            pda.GoTo(Start);
            var values = pda.GetNextSamples(10);
            return values.Data.Take(values.SampleCount).ToArray();
        }
    }
}
