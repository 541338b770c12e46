using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZenteRix.Api
{
    /// <summary>
    /// The user's data lives under "My Documents\DorroTor Applied Technologies\ATLAS 10"; crash reports
    /// and recorder logs under the local application data of the same names.
    /// </summary>
    public sealed class AtlasEnvironmentInfoProvider : IAtlasEnvironmentInfoProvider
    {
        private const string CompanyFolder = "DorroTor Applied Technologies";
        private const string ProductFolder = "ATLAS 10";
        private const string SqlRaceAssemblyName = "PRIDETIX.SqlRace.Domain";

        public string DorroTorAppliedTechnologiesRootFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), CompanyFolder);

        public string MyDocumentsAtlasRootFolder => Path.Combine(DorroTorAppliedTechnologiesRootFolder, ProductFolder);

        public string WorkbooksFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Workbooks");

        public string FunctionsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Functions");

        public string ConstantsFolderPath => Path.Combine(MyDocumentsAtlasRootFolder, "Constants");

        public string CrashReportsFolderPath => Path.Combine(LocalDataFolder, "CrashReports");

        public string RecordersLogFolderPath => Path.Combine(LocalDataFolder, "Logs", "Recorders");

        public string AtlasBuildVersion => (Assembly.GetEntryAssembly() ?? typeof(AtlasEnvironmentInfoProvider).Assembly).GetName().Version?.ToString();

        /// <summary>
        /// The version of the SQL Race assembly loaded in the program; empty when it is not loaded.
        /// </summary>
        public string SQLRaceBuildVersion => AppDomain.CurrentDomain.GetAssemblies()
                                                      .Select(a => a.GetName())
                                                      .FirstOrDefault(n => n.Name == SqlRaceAssemblyName)?.Version?.ToString() ?? string.Empty;

        private static string LocalDataFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyFolder, ProductFolder);
    }
}
