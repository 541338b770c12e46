using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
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
        public void CompleteBundleImportAppliesTheProfilesRoamingSettings()
        {
            // A bundle as an export writes it: Atlas10Config.xml holding the profiles, zipped.
            var package = Directory.CreateDirectory(Path.Combine(root, "package")).FullName;
            new XElement("Atlas10Configuration",
                new XElement("Profiles",
                    new XElement("Race_Setup", new XAttribute("Date", "01/02/2024 10:00:00"),
                        new XElement("Roaming_Configuration",
                            new XElement("Plugins",
                                new XElement("Numeric_Display",
                                    new XElement("Font_Size", new XAttribute("Value", "14"), new XAttribute("Type", "int")),
                                    new XElement("Caption", new XAttribute("Value", "Lap time"), new XAttribute("Type", "string")))))))).Save(Path.Combine(package, "Atlas10Config.xml"));
            var bundle = Path.Combine(root, "Atlas10Configuration.acgx");
            ZipFile.CreateFromDirectory(package, bundle);

            var target = new ConfigurationService(Path.Combine(root, "target.xml"));
            var service = CreateService(target);

            Assert.StartsWith("Race_Setup - ", Assert.Single(service.GetProfilesIncludedInPackage(bundle)));
            service.ImportCompleteBundle(bundle, "Race_Setup");

            Assert.True(target.TryGetInt32Value("Plugins", "Numeric Display", "Font Size", out var fontSize));
            Assert.Equal(14, fontSize);
            Assert.True(target.TryGetStringValue("Plugins", "Numeric Display", "Caption", out var caption));
            Assert.Equal("Lap time", caption);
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
