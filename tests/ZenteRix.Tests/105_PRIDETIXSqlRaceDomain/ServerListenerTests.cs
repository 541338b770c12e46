using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    public class ServerListenerTests
    {
        // The listener serves the sessions of the recorders' databases on 127.0.0.1: a remote
        // connection string naming it finds a session there and loads it.
        [Fact]
        public void ARemoteConnectionStringFindsAndLoadsASessionTheListenerServes()
        {
            var folder = Directory.CreateTempSubdirectory("p105-served-").FullName;
            var local = $"DbEngine=SQLite;Data Source={Path.Combine(folder, "served.ssndb")};Pooling=False";
            Core.Initialize();
            var manager = SessionManager.CreateSessionManager();
            var key = SessionKey.NewKey();
            using (manager.CreateSession(local, key, "Served run", new DateTime(2024, 5, 1), "Session")) { }

            var port = FreePort();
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
            }
            finally
            {
                manager.ServerListener.Stop();
                RecordersConfiguration.GetRecordersConfiguration().RemoveConfiguration(recorder);
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
