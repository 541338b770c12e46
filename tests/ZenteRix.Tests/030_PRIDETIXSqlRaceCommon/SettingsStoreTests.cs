using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using Xunit;

namespace ZenteRix.Tests.P030
{
    public class SettingsStoreTests
    {
        [Fact]
        public void StoredSettingIsReadBackFromTheFileInTheGivenFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "p030-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var repository = new XmlSettingsRepository(folder, "store.xml"))
                {
                    new SettingsStore(repository).CreateOrUpdateSetting("Server", "key", "Port", 6565, SettingsType.Int);
                }

                Assert.True(File.Exists(Path.Combine(folder, "store.xml")));
                using (var repository = new XmlSettingsRepository(folder, "store.xml"))
                {
                    Assert.True(new SettingsStore(repository).TryGetSetting("Server", "key", "Port", out int port));
                    Assert.Equal(6565, port);
                    Assert.False(new SettingsStore(repository).TryGetSetting("Server", "other key", "Port", out int _));
                }
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void StoredDoubleIsReadBackUnderACommaDecimalCulture()
        {
            string folder = Path.Combine(Path.GetTempPath(), "p030-" + Guid.NewGuid().ToString("N"));
            var culture = CultureInfo.CurrentCulture;
            try
            {
                using var repository = new XmlSettingsRepository(folder, "store.xml");
                repository.StoreConfiguration("Display", new List<Setting> { new Setting("Ratio", "Ratio", 1.5, false) });
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5, repository.GetConfiguration("Display")[0].Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CacheSettingsReadBackTheirSavedFreeingTimeout()
        {
            var reloaded = new CacheSettings(new CacheSettings(2048, 300, 60).GetSettings());
            Assert.Equal(60, reloaded.MaximumTimeInMemoryBeforeFreeingInSeconds);
        }

        [Fact]
        public void CacheSettingsReadBackAnActiveSampleCache()
        {
            var saved = new CacheSettings(1024, 1024, 10, 20, 80000, 10000, 300, 300, 512, 512, true).GetSettings();
            Assert.True(new CacheSettings(saved).SampleCacheActive);
        }
    }
}
