using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Search;
using ZenteRix.Client.Platform.Sessions;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The session browser's database connections (a SQLite database written through SQL Race) list their sessions
    /// through the data connection controller; quick access searches a loaded set's parameters by name.
    /// </summary>
    public class DataConnectionAndSearchTests
    {
        /// <summary>
        /// A configured SQLite connection should come back from the controller as a database data
        /// source that reaches the file and lists its sessions.
        /// </summary>
        [Fact]
        public void DatabaseConnectionListsTheSessionsOfItsDatabase()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("dbconn-").FullName, "local.ssndb");
            SessionLoadingTests.WriteSession(file);
            // DispatchProxy builds the configuration service from its interface. Only the
            // connection list is answered, so the controller may read nothing else from it.
            var configuration = DispatchProxy.Create<IDatabaseConnectionConfigurationService, ConnectionsProxy>();
            ((ConnectionsProxy)(object)configuration).Connections = new[]
            {
                new DatabaseConnection { FriendlyName = "Local", DatabaseName = file, IsSqlite = true, ConnectionString = $"DbEngine=SQLite;Data Source={file};Pooling=False" }
            };
            var controller = new DataConnectionController(configuration);
            controller.Initialise();

            var dataSource = Assert.IsAssignableFrom<IDatabaseDataSource>(Assert.Single(controller.DataConnections));
            // The state is read only after the refresh has finished, and Wait blocks until then.
            dataSource.RefreshConnectionState(CancellationToken.None).Wait();
            Assert.Equal(DataSourceConnectionState.Connected, dataSource.State);
            // The file written above holds a single root session, and its identifier is Run 7.
            var summary = Assert.Single(dataSource.GetRootSessionSummaries(null, CancellationToken.None, null).Result);
            Assert.Equal("Run 7", summary.Identifier);
            // Each summary carries its data source's connection string, so opening the session
            // reaches the same database.
            Assert.Equal(dataSource.GetConnectionString(), summary.ConnectionString);
        }

        [Fact]
        public void LoadedSetParametersAreSearchedByName()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container);

            // The upper-case "VC" finds the lower-case name vcar, so the search ignores case; 10
            // caps the number of results.
            var found = Assert.Single(new ParameterFilterService().Search("VC", set.Parameters.Cast<IParameterSetSearch>(), 10));
            Assert.Equal("vcar", found.SearchNameLowerCase);
            Assert.Equal("Chassis", found.SearchApplicationGroup);
            Assert.Equal(400, found.Parameters.Single().Maximum);
        }

        /// <summary>
        /// The user's database connections of the test.
        /// </summary>
        public class ConnectionsProxy : DispatchProxy
        {
            public IReadOnlyList<IDatabaseConnection> Connections { get; set; }

            /// <summary>
            /// Any other member throws. A controller that comes to need more fails with the
            /// member's name rather than getting a default.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
            {
                "get_DatabaseConnections" => Connections,
                _ => throw new NotSupportedException(targetMethod.Name),
            };
        }
    }
}
