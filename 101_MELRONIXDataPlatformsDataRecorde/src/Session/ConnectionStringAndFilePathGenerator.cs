/*
 * Chooses where a session is written. Database sessions reuse the configured connection string.
 * File sessions get a non-colliding SQLite file path in the recording folder, inserted into a
 * fixed connection string template.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

internal class ConnectionStringAndFilePathGenerator : IConnectionStringAndFilePathGenerator
{
    /// <summary>
    /// {0} receives the full file path, and the template's other settings are the same for every
    /// file session.
    /// </summary>
    private const string Ssn2UnresolvedConnectionStringTemplate = "DbEngine=SQLite;Pooling=False;Ssn2_Sync_Mode=Off;Ssn2_Journal_Mode=Memory;Data Source={0}";

    private readonly ISqlRaceConfigurationProvider sqlRaceConfigurationProvider;
    private readonly IWritingConfigProvider writingConfigProvider;
    private readonly IFileSystemService fileSystemService;

    public ConnectionStringAndFilePathGenerator(ISqlRaceConfigurationProvider sqlRaceConfigurationProvider,
        IWritingConfigProvider writingConfigProvider,
        IFileSystemService fileSystemService)
    {
        this.sqlRaceConfigurationProvider = sqlRaceConfigurationProvider;
        this.writingConfigProvider = writingConfigProvider;
        this.fileSystemService = fileSystemService;
    }

    /// <summary>
    /// Database sessions share the configured connection string and get an empty file path. Other
    /// formats get a fresh SQLite file in the recording folder, ending in the partial extension.
    /// </summary>
    public ConnectionStringAndFilePath GenerateConnectionStringAndFilePath(string sessionIdentifier)
    {
        var sqlRaceConfiguration = sqlRaceConfigurationProvider.Provide();
        var writingConfig = writingConfigProvider.GetWritingConfig();

        if (writingConfig.SessionFormat == Abstractions.SessionFormat.Database)
        {
            return new ConnectionStringAndFilePath(sqlRaceConfiguration.ConnectionString, string.Empty);
        }

        // UseTemporaryRecordingFolder switches only the target folder; the partial extension is
        // used either way.
        var recordingFolder = writingConfig.UseTemporaryRecordingFolder
            ? writingConfig.TemporaryRecordingFolder
            : writingConfig.RecordingFolder;

        // The folder is created first so that it exists for the session file.
        fileSystemService.CreateDirectoryIfNotExists(recordingFolder);

        var sanitisedSessionIdentifier = fileSystemService.SanitiseFileName(sessionIdentifier);
        // Example: the identifier "Run 1/2" becomes "Run 1_2", giving folder\Run 1_2.ssn2-partial,
        // or Run 1_2_1.ssn2-partial if that file already exists.
        var nonCollidingFilePath = fileSystemService.GetNonCollidingFilePath(recordingFolder, sanitisedSessionIdentifier, FileSystemService.Ssn2TempExtension);

        return new ConnectionStringAndFilePath(string.Format(Ssn2UnresolvedConnectionStringTemplate, nonCollidingFilePath), nonCollidingFilePath);
    }
}
