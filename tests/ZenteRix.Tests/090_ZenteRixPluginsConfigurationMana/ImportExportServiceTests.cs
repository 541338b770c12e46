using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.ConfigurationManagement.Services;

namespace ZenteRix.Tests.P090
{
    // The import/export service and its roaming agent touch no WPF type, so the plug-in's dll is referenced directly.
    public sealed class ImportExportServiceTests : IDisposable
    {
        private readonly string root = Directory.CreateTempSubdirectory("p090-").FullName;

        [Fact]
        public void RoamingSettingsExportedFromOneMachineAreImportedOnAnother()
        {
            var source = new ConfigurationService(Path.Combine(root, "source.xml"));
            source.WriteValue("Plugins", "Numeric Display", "Font Size", 14);
            source.WriteValue("Plugins", "Numeric Display", "Caption", "Lap time");
            source.WriteValue("Plugins", "Layout", "Dock", "Left");
            var bundle = Path.Combine(root, "export", "Atlas10Configuration.acgx");
            Directory.CreateDirectory(Path.GetDirectoryName(bundle));

            var exporter = CreateService(source);
            Assert.True(exporter.ExportConfiguration(bundle, "Race Setup", false, false, false, false, false, false, false, new List<string>()));

            var profile = Assert.Single(exporter.GetProfilesIncludedInPackage(bundle));
            Assert.StartsWith("RaceSetup - ", profile);

            var target = new ConfigurationService(Path.Combine(root, "target.xml"));
            CreateService(target).ImportCompleteBundle(bundle, "RaceSetup");

            Assert.True(target.TryGetInt32Value("Plugins", "Numeric Display", "Font Size", out var fontSize));
            Assert.Equal(14, fontSize);
            Assert.True(target.TryGetStringValue("Plugins", "Numeric Display", "Caption", out var caption));
            Assert.Equal("Lap time", caption);
            // Layout settings belong to the machine and are not exported.
            Assert.False(target.TryGetStringValue("Plugins", "Layout", "Dock", out _));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private Plugins.ConfigurationManagement.Interfaces.IImportExportService CreateService(IConfigurationService configurationService)
        {
            var environment = new TestEnvironment(Path.Combine(root, "Documents"));
            var service = new ImportExportFactory().Create(new FileService(), configurationService, null, new FileSystemProvider(), environment,
                new Logger(nameof(ImportExportServiceTests)));
            service.RegisterSettingsAgent(new RoamingConfigurationAgent(configurationService, environment));
            return service;
        }

        private sealed class TestEnvironment : IAtlasEnvironmentInfoProvider
        {
            public TestEnvironment(string documents)
            {
                DorroTorAppliedTechnologiesRootFolder = documents;
            }

            public string DorroTorAppliedTechnologiesRootFolder { get; }

            public string MyDocumentsAtlasRootFolder => Path.Combine(DorroTorAppliedTechnologiesRootFolder, "Atlas");

            public string WorkbooksFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Workbooks");

            public string FunctionsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Functions");

            public string ConstantsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Constants");

            public string CrashReportsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "CrashReports");

            public string RecordersLogFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Logs");

            public string AtlasBuildVersion => "1.0";

            public string SQLRaceBuildVersion => "1.0";
        }
    }
}
