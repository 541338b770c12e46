namespace ZenteRix.Api
{
    /// <summary>
    /// The folders and versions of the program's installation and of the user's data.
    /// </summary>
    public interface IAtlasEnvironmentInfoProvider
    {
        string DorroTorAppliedTechnologiesRootFolder { get; }

        string MyDocumentsAtlasRootFolder { get; }

        string WorkbooksFolderPath { get; }

        string FunctionsFolderPath { get; }

        string ConstantsFolderPath { get; }

        string CrashReportsFolderPath { get; }

        string RecordersLogFolderPath { get; }

        string AtlasBuildVersion { get; }

        string SQLRaceBuildVersion { get; }

        /// <summary>
        /// The root folder of the earlier (ATLAS 9) installation, beside this version's folder.
        /// </summary>
        string Atlas9RootPath => System.IO.Path.Combine(DorroTorAppliedTechnologiesRootFolder, "ATLAS 9");
    }
}
