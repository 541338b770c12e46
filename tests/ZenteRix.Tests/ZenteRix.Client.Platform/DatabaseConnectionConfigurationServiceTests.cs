using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Client.Platform.Configuration;
using DatabaseConnection = ZenteRix.Api.Configuration.DatabaseConnection;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The user's database connections are kept in SQL Race's connections file (here in a temp folder): added
    /// connections are written by Save and read again, and an updated one replaces the one it updates. SQLite files
    /// with no root path are used, as a root path is mapped through Windows' path functions.
    /// </summary>
    public sealed class DatabaseConnectionConfigurationServiceTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory("clientplatform-connections-").FullName;

        [Fact]
        public void AddedAndUpdatedConnectionsAreSavedAndReadAgainFromTheConnectionsFile()
        {
            Core.Initialize();
            var service = new DatabaseConnectionConfigurationService(CreateManager);
            var refreshed = 0;
            service.ConnectionsRefreshed += (sender, e) => refreshed++;
            service.AddConnection(SqliteConnection("A"));
            service.AddConnection(SqliteConnection("B"));
            service.Save();
            service.UpdateConnection(SqliteConnection("C"), service.DatabaseConnections.Single(c => c.FriendlyName == "B"));
            service.Save();

            Assert.Equal(2, refreshed);
            var read = new DatabaseConnectionConfigurationService(CreateManager).DatabaseConnections.Where(c => c.DatabaseName.StartsWith(root)).ToList();
            Assert.Equal(new[] { "A", "C" }, read.Select(c => c.FriendlyName));
            Assert.All(read, c => Assert.True(c.IsSqlite));
            Assert.Equal(Path.Combine(root, "C.ssndb"), read[1].DatabaseName);
            Assert.Contains(Path.Combine(root, "C.ssndb"), read[1].ConnectionString);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private IDatabaseConnection SqliteConnection(string name)
        {
            var file = Path.Combine(root, name + ".ssndb");
            return new DatabaseConnection { FriendlyName = name, ServerName = $"DbEngine=SQLite;Data Source={file};", DatabaseName = file, IsSqlite = true, RootPath = string.Empty };
        }

        private DatabaseConnectionManager CreateManager()
        {
            return new DatabaseConnectionManager(root, "ConnectionManager.settings", "ConnectionManager.config", "ConnectionManagerV2.config", "ConnectionManagerV3.config");
        }
    }
}
