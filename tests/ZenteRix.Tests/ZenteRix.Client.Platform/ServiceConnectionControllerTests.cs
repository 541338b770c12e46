using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Tests.P024;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The data service connections are kept in the user's settings: a connection saved there is listed and announced,
    /// and a new program reads it again under the same identifier; a connection lists the sessions its service lists.
    /// </summary>
    public class ServiceConnectionControllerTests
    {
        private const string Category = "SessionBrowser";
        private const string SubCategory = "ServiceConnections";
        private const string Instance = "ServiceConnection";

        [Fact]
        public void SavedConnectionsAreListedAnnouncedAndReadAgain()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("serviceconn-").FullName, "settings.xml");
            var settings = new ConfigurationService(file);
            var controller = new ServiceConnectionController(settings);
            var announced = new List<string>();
            controller.ConnectionAdded += (sender, id) => announced.Add($"added {id}");
            controller.ConnectionModified += (sender, id) => announced.Add($"modified {id}");
            controller.ConnectionRemoved += (sender, id) => announced.Add($"removed {id}");
            controller.Initialise();
            Assert.Empty(controller.ServiceConnections);

            var id = Guid.NewGuid();
            settings.WriteInstanceValue(Category, SubCategory, Instance, id.ToString(), "Name", "Track RTA");
            settings.WriteInstanceValue(Category, SubCategory, Instance, id.ToString(), "Uri", "http://rta.example/api/");
            settings.WriteInstanceValue(Category, SubCategory, Instance, Guid.NewGuid().ToString(), "Name", "No address");
            settings.SaveChanges();

            var connection = Assert.Single(controller.ServiceConnections);
            Assert.Equal(new[] { $"added {id}" }, announced);
            Assert.Equal((id, "Track RTA", new Uri("http://rta.example/api/"), (Uri)null),
                (connection.InstanceIdentifier, connection.FriendlyName, connection.Connection.Config.Uri, connection.Connection.Config.WebSocketUri));

            settings.WriteInstanceValue(Category, SubCategory, Instance, id.ToString(), "WebSocketUri", "ws://rta.example/stream/", true);
            var reloaded = new ServiceConnectionController(new ConfigurationService(file));
            reloaded.Initialise();
            var read = Assert.Single(reloaded.ServiceConnections);
            Assert.Equal((id, new Uri("ws://rta.example/stream/")), (read.InstanceIdentifier, read.Connection.Config.WebSocketUri));

            settings.RemoveInstance(Category, SubCategory, Instance, id.ToString());
            settings.SaveChanges();
            Assert.Empty(controller.ServiceConnections);
            Assert.Equal(new[] { $"added {id}", $"modified {id}", $"removed {id}" }, announced);
        }

        [Fact]
        public void ConnectionListsTheSessionsOfItsService()
        {
            var port = P056.TcpListenerRecordingTests.FreePort();
            var parent = Guid.NewGuid();
            var child = Guid.NewGuid();
            var sessions = "{\"sessions\":[" +
                $"{{\"identity\":\"{parent}\",\"identifier\":\"Run 3\",\"state\":\"complete\",\"timestamp\":\"2026-05-01T10:00:00Z\"," +
                $"\"timeRange\":{{\"startTime\":1000,\"endTime\":9000}},\"children\":[\"{child}\"],\"details\":{{\"Driver\":\"AB\"}}," +
                "\"markers\":{\"Laps\":[{\"id\":\"2\",\"type\":\"Lap Trigger\",\"label\":\"Lap 2\",\"startTime\":5000}]}}," +
                $"{{\"identity\":\"{child}\",\"identifier\":\"Run 3 car\",\"state\":\"live\",\"timestamp\":\"2026-05-01T10:00:00Z\",\"group\":\"Car\",\"version\":\"1\"}}]}}";
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/rta/");
            listener.Start();
            var serving = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.EndsWith("/info") ? "{\"label\":\"RTA\",\"specVersion\":1}" : sessions);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            var dataSource = new ServiceDataSource(Guid.NewGuid(), "Track",
                new ServiceConnection(new ServiceConnectionConfig(new Uri($"http://127.0.0.1:{port}/rta/"), null)));
            try
            {
                dataSource.RefreshConnectionState(CancellationToken.None).Wait();
                Assert.Equal(DataSourceConnectionState.Connected, dataSource.State);

                var root = Assert.IsAssignableFrom<IServiceSessionSummary>(
                    Assert.Single(dataSource.GetRootSessionSummaries(null, CancellationToken.None, null).Result));
                Assert.Equal((parent.ToString(), "Run 3", 1000L, "AB", SessionState.Historical),
                    (root.Identity, root.Identifier, root.StartTime, root.Properties["Driver"].ToString(), root.State));
                Assert.Equal((short)2, Assert.Single(root.Laps).Number);
                var associate = Assert.Single(root.ExtendedAssociates);
                Assert.Equal(("Car", 1, (SELNEVO.Core.SessionKey)child), (associate.AssociatedGroup, associate.Version, associate.SessionKey));
                var childSummary = Assert.Single(dataSource.GetChildrenOf(root, CancellationToken.None).Result);
                Assert.Equal(SessionState.RecordingLive, childSummary.State);
            }
            finally
            {
                listener.Stop();
            }

            dataSource.RefreshConnectionState(CancellationToken.None).Wait();
            Assert.Equal(DataSourceConnectionState.Faulted, dataSource.State);
        }
    }
}
