using System;
using System.IO;
using System.Linq;
using System.Runtime.Loader;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Automation.Api;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Tests.ZenteRixApi
{
    public class ConfigurationServiceTests
    {
        [Fact]
        public void SavedValuesAndInstancesAreReadBackByTheNextServiceAndDefaultsFillTheRest()
        {
            // The folder is not created here, so SaveChanges has to create it. The finally deletes
            // it afterwards.
            var file = Path.Combine(Path.GetTempPath(), "zenterix-api-" + Guid.NewGuid().ToString("N"), "Configuration.xml");
            try
            {
                var first = new ConfigurationService(file);
                // A default is only registered, not written. It is not saved, so the next service
                // sees no Limit until it registers its own default.
                first.RegisterDefaultValue("General", "Crash Reports", "Limit", 10);
                first.WriteValue("General", "Automation", "Port", 9860);
                first.WriteInstanceValue("General", "Workbook", "Recent", "a.wbk", "FilePath", @"C:\a.wbk");
                first.WriteInstanceValue("General", "Workbook", "Recent", "b.wbk", "FilePath", @"C:\b.wbk");
                // Removing a.wbk leaves b.wbk as the only instance.
                first.RemoveInstance("General", "Workbook", "Recent", "a.wbk");
                // Nothing reaches the file until SaveChanges.
                first.SaveChanges();

                var second = new ConfigurationService(file);
                Assert.True(second.TryGetInt32Value("General", "Automation", "Port", out var port));
                Assert.Equal(9860, port);
                Assert.False(second.TryGetInt32Value("General", "Crash Reports", "Limit", out _));
                second.RegisterDefaultValue("General", "Crash Reports", "Limit", 10);
                Assert.True(second.TryGetInt32Value("General", "Crash Reports", "Limit", out var limit));
                Assert.Equal(10, limit);
                Assert.True(second.TryGetInstanceNames("General", "Workbook", "Recent", out var names));
                Assert.Equal(new[] { "b.wbk" }, names.ToArray());
                Assert.True(second.TryGetInstanceSettings("General", "Workbook", "Recent", "b.wbk", out var settings));
                Assert.Equal(@"C:\b.wbk", settings["FilePath"]);
                // An Int32 value is listed with the type name "int".
                Assert.Equal("int", second.EnumerateCategories().Single(c => c.Name == "General")
                                           .SubCategories.Single(s => s.Name == "Automation").Settings.Single().Type);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        /// <summary>
        /// A port written through the program's configuration service is the one the automation clients' settings read
        /// (one roaming configuration file). Runs with 050's test: it points XDG_CONFIG_HOME (ApplicationData on Linux)
        /// at a temp folder for a moment.
        /// </summary>
        [Collection(nameof(P050.AutomationClientCollection))]
        public class AutomationPortTests
        {
            [Fact]
            public void PortSavedByTheProgramIsTheAutomationClientsPort()
            {
                var configHome = Directory.CreateTempSubdirectory("zenterix-api-").FullName;
                // Environment variables are process-wide. The old value is restored in the
                // finally, and the collection keeps 050's test from running at the same time.
                var saved = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                try
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                    var configuration = new ConfigurationService();
                    configuration.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAutomationService,
                        PlatformResources.ConfigurationTcpPortNumber, 9123, true);

                    // AutomationSettings reads the file once per process, so its assembly is loaded afresh.
                    var api = new AssemblyLoadContext("zenterix-api", true).LoadFromAssemblyPath(typeof(AutomationSettings).Assembly.Location);
                    // Reflection is needed because the type loaded in the new context is not the
                    // same type as AutomationSettings in this one.
                    Assert.Equal(9123, api.GetType(typeof(AutomationSettings).FullName).GetProperty(nameof(AutomationSettings.NetTcpPort)).GetValue(null));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", saved);
                    Directory.Delete(configHome, true);
                }
            }
        }
    }
}
