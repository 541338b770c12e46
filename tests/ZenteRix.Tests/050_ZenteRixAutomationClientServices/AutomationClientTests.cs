using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Client.Services;

namespace ZenteRix.Tests.P050
{
    // Runs alone: it points XDG_CONFIG_HOME (the ApplicationData folder on Linux) at a temp folder for a moment.
    [CollectionDefinition(nameof(AutomationClientCollection), DisableParallelization = true)]
    public class AutomationClientCollection { }

    [Collection(nameof(AutomationClientCollection))]
    public class AutomationClientTests
    {
        [Fact]
        public void ServiceCall_WithNoHostListening_ThrowsConnectionFailed()
        {
            var port = P056.TcpListenerRecordingTests.FreePort();
            var configHome = Directory.CreateTempSubdirectory("p050-").FullName;
            try
            {
                // The client's port is the code's own setting: TcpPortNumber in the roaming user config.
                var configFolder = Path.Combine(configHome, "DorroTor Applied Technologies", "ATLAS 10", "Configuration");
                Directory.CreateDirectory(configFolder);
                File.WriteAllText(Path.Combine(configFolder, "roaming.user.config"),
                    "<configuration><applicationConfiguration><categories><category name='General'><subCategories>" +
                    "<subCategory name='Automation Service'><settings><setting name='TcpPortNumber' value='" + port + "'/>" +
                    "</settings></subCategory></subCategories></category></categories></applicationConfiguration></configuration>");

                // AutomationSettings reads the file once per process, so the two assemblies are loaded afresh.
                var context = new ClientLoadContext();
                var api = context.LoadFromAssemblyPath(typeof(AutomationSettings).Assembly.Location);
                var services = context.LoadFromAssemblyPath(typeof(DiagnosticsServiceClient).Assembly.Location);

                var savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                int settingsPort;
                try
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                    settingsPort = (int)api.GetType(typeof(AutomationSettings).FullName).GetProperty(nameof(AutomationSettings.NetTcpPort)).GetValue(null);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
                }
                Assert.Equal(port, settingsPort);

                var clientType = services.GetType(typeof(DiagnosticsServiceClient).FullName);
                var client = Activator.CreateInstance(clientType);
                var failure = Assert.Throws<TargetInvocationException>(() => clientType.GetMethod(nameof(DiagnosticsServiceClient.GetProfilingSettings)).Invoke(client, null));
                Assert.Equal("ZenteRix.Automation.Client.ConnectionFailedException", failure.InnerException.GetType().FullName);
                Assert.False((bool)clientType.GetMethod(nameof(DiagnosticsServiceClient.IsConnected)).Invoke(client, null));
            }
            finally
            {
                Directory.Delete(configHome, true);
            }
        }


        private sealed class ClientLoadContext : AssemblyLoadContext
        {
            public ClientLoadContext() : base("P050") { }

            // The two assemblies loaded by path and the WCF client stack live here (its generated channel proxies then see
            // this context's contracts, whatever other tests loaded); everything else comes from the default context.
            protected override Assembly Load(AssemblyName assemblyName)
            {
                var path = Path.Combine(AppContext.BaseDirectory, assemblyName.Name + ".dll");
                return assemblyName.Name.StartsWith("System.ServiceModel", StringComparison.Ordinal) && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
