using System;
using System.IO;
using System.Linq;
using Xunit;
using ZenteRix.Api.Configuration;

namespace ZenteRix.Tests.ZenteRixApi
{
    public class ConfigurationServiceTests
    {
        [Fact]
        public void SavedValuesAndInstancesAreReadBackByTheNextServiceAndDefaultsFillTheRest()
        {
            var file = Path.Combine(Path.GetTempPath(), "zenterix-api-" + Guid.NewGuid().ToString("N"), "Configuration.xml");
            try
            {
                var first = new ConfigurationService(file);
                first.RegisterDefaultValue("General", "Crash Reports", "Limit", 10);
                first.WriteValue("General", "Automation", "Port", 9860);
                first.WriteInstanceValue("General", "Workbook", "Recent", "a.wbk", "FilePath", @"C:\a.wbk");
                first.WriteInstanceValue("General", "Workbook", "Recent", "b.wbk", "FilePath", @"C:\b.wbk");
                first.RemoveInstance("General", "Workbook", "Recent", "a.wbk");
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
                Assert.Equal("int", second.EnumerateCategories().Single(c => c.Name == "General")
                                           .SubCategories.Single(s => s.Name == "Automation").Settings.Single().Type);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }
}
