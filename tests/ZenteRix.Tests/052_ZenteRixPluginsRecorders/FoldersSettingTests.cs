using System.IO;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Plugins.Recorders.Configuration;

namespace ZenteRix.Tests.P052
{
    /// <summary>
    /// The Recorders / Folders settings page writes the configuration folder where the recorders (056's TCP listener,
    /// 035) look for their configuration files.
    /// </summary>
    public class FoldersSettingTests
    {
        [Fact]
        public void TheFoldersPageWritesTheFolderSettingTheRecordersRead()
        {
            var folder = Directory.CreateTempSubdirectory("p052-").FullName;
            var configuration = new ConfigurationService(Path.Combine(folder, "user.config"));
            var legacy = new LegacyConfigurationService(Path.Combine(folder, "legacy.xml"));
            legacy.WriteValue(@"ATLAS\9.0\Preferences", "DataFolder", folder);
            var page = new FoldersViewModel(null, configuration, legacy, null);

            page.ConfigurationFolder = folder;

            // The key 056's TCPListenerRecorder.GetConfigFilePath reads.
            Assert.True(configuration.TryGetStringValue(Api.Properties.Resources.SettingsSubCategoryRecorders, Api.Properties.Resources.SettingFolders,
                PresentationResources.ConfigurationFolders, out var read));
            Assert.Equal(folder, read);
        }
    }
}
