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
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own root, which Dispose
        /// deletes.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory("p090-").FullName;

        [Fact]
        public void CompleteBundleImportAppliesTheProfilesRoamingSettings()
        {
            // A bundle as an export writes it: Atlas10Config.xml holding the profiles, zipped.
            var package = Directory.CreateDirectory(Path.Combine(root, "package")).FullName;
            // Element names use underscores where setting names have spaces. The import reads them
            // back as "Numeric Display" and "Font Size", as the assertions below check.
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

            // A profile is listed as its name, " - ", then more text.
            Assert.StartsWith("Race_Setup - ", Assert.Single(service.GetProfilesIncludedInPackage(bundle)));
            service.ImportCompleteBundle(bundle, "Race_Setup");

            Assert.True(target.TryGetInt32Value("Plugins", "Numeric Display", "Font Size", out var fontSize));
            Assert.Equal(14, fontSize);
            Assert.True(target.TryGetStringValue("Plugins", "Numeric Display", "Caption", out var caption));
            Assert.Equal("Lap time", caption);
        }

        [Fact]
        public void FailedExportIntoAnExistingPackageKeepsThePackage()
        {
            var alarms = Directory.CreateDirectory(Path.Combine(root, "Alarms")).FullName;
            File.WriteAllText(Path.Combine(alarms, "oil.alm"), "alarm");
            var source = new ConfigurationService(Path.Combine(root, "source.xml"));
            source.WriteValue("Plugins", "Alarms", "AlarmFolderLocation", alarms);
            // No agent is registered: the profile holds only the alarm files.
            var service = new ImportExportFactory().Create(new FileService(), source, null, new FileSystemProvider(), new TestEnvironment(root), new Logger(nameof(ImportExportServiceTests)));
            var bundle = Path.Combine(root, "Atlas10Configuration.acgx");
            // The first export, into a bundle that does not exist yet, succeeds.
            Assert.True(service.ExportConfiguration(bundle, "Race", false, false, false, false, false, true, false, Array.Empty<string>()));

            // The profile's Alarms.zip is already staged, so zipping the second export fails.
            service.ExportConfiguration(bundle, "Race", false, false, false, false, false, true, false, Array.Empty<string>());

            // The bundle from the first export still lists the profile.
            Assert.Contains(service.GetProfilesIncludedInPackage(bundle), p => p.StartsWith("Race - "));
        }

        [Fact]
        public void SettingsUntickedInTheTreeAreNotApplied()
        {
            var target = new ConfigurationService(Path.Combine(root, "target.xml"));
            var plugins = new XElement("Plugins",
                new XElement("Numeric_Display", new XElement("Font_Size", new XAttribute("Value", "14"), new XAttribute("Type", "int"))),
                new XElement("Bar_Display", new XElement("Caption", new XAttribute("Value", "Lap time"), new XAttribute("Type", "string"))));

            // Excluded names as the import tree shows them, with spaces put back.
            new RoamingConfigurationAgent(target, new TestEnvironment(root)).ApplySettings(new[] { plugins }, new[] { "Font Size - 14", "Bar Display" });

            // Both kinds of exclusion hold: a single setting named as "name - value", and a whole
            // plug-in named by its own name.
            Assert.False(target.TryGetInt32Value("Plugins", "Numeric Display", "Font Size", out _));
            Assert.False(target.TryGetStringValue("Plugins", "Bar Display", "Caption", out _));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private Plugins.ConfigurationManagement.Interfaces.IImportExportService CreateService(IConfigurationService configurationService)
        {
            // Documents sits under root, so everything the service writes stays in the test
            // folder.
            var environment = new TestEnvironment(Path.Combine(root, "Documents"));
            var service = new ImportExportFactory().Create(new FileService(), configurationService, null, new FileSystemProvider(), environment,
                new Logger(nameof(ImportExportServiceTests)));
            // Without this agent, the bundle's roaming settings are not applied on import.
            service.RegisterSettingsAgent(new RoamingConfigurationAgent(configurationService, environment));
            return service;
        }

        private sealed class TestEnvironment : IAtlasEnvironmentInfoProvider
        {
            /// <summary>
            /// Every folder is derived from the given root.
            /// </summary>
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
