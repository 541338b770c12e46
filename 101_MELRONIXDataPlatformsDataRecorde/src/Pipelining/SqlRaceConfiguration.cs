/*
 * Holds the SQL Race connection settings and turns absent constructor arguments into empty
 * strings, zero or the enum default. Each instance gets a new recorder GUID, and its string form
 * is the connection identifier. The attributes on DbEngine and ServerListenerAddress carry the
 * field checks, and the class adds no checks of its own.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Validation;
using PRIDETIX.SqlRace.Enumerators;
using System.ComponentModel.DataAnnotations;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;

public class SqlRaceConfiguration : BaseConfig
{
    public const string DefaultConnectionString = "DbEngine=SQLite;Data Source=C:\\StandaloneStreamRecorder\\data_recorder.ssndb;PRAGMA journal_mode=WAL;";
    public const string DefaultDbEngine = "SQLite";
    public const string DefaultDataSource = "C:\\StandaloneStreamRecorder\\data_recorder.ssndb";
    public const string DefaultServerListenerAddress = "127.0.0.1:7300";

    public SqlRaceConfiguration(string? connectionString = null,
        string? dbEngine = null,
        string? dataSource = null,
        DeleteSessionOption? deleteSessionOnClose = null,
        int? bufferCapacity = null,
        string? serverListenerAddress = null)
    {
        // Whitespace-only input is treated like null here, unlike the other string arguments,
        // which keep whitespace as given.
        ConnectionString = string.IsNullOrWhiteSpace(connectionString) ? string.Empty : connectionString;
        RecorderGuid = Guid.NewGuid();
        DbEngine = dbEngine ?? string.Empty;
        DataSource = dataSource ?? string.Empty;
        ConnectionIdentifier = RecorderGuid.ToString();
        // When the argument is null, DeleteSessionOnClose keeps its enum default.
        if (deleteSessionOnClose is not null)
            DeleteSessionOnClose = deleteSessionOnClose.Value;

        ServerListenerAddress = serverListenerAddress ?? string.Empty;
        // Zero, like any value not above zero, makes the pipeline builder use
        // AutoStartBufferFactory instead of the bounded channel factory.
        BufferCapacity = bufferCapacity ?? 0;
    }

    public string ConnectionString { get; }
    public Guid RecorderGuid { get; }
    [AllowedStringValues(new string[] { "SQLite", "SQLServer" }, ErrorMessage = "SqlRaceConfig.DbEngine must be either 'SQLite' or 'SQLServer'.")]
    public string DbEngine { get; }
    public string DataSource { get; }
    public string ConnectionIdentifier { get; }
    public DeleteSessionOption DeleteSessionOnClose { get; }
    [RegularExpression("^.+:\\d{1,5}$", ErrorMessage = "SqlRaceConfig.ServerListenerAddress must be in the format 'host:port' (e.g. 127.0.0.1:7300).")]
    public string ServerListenerAddress { get; set; }

    protected override IEnumerable<ValidationResult> ValidateConfigurationInternal()
    {
        yield break;
    }

    public int BufferCapacity { get; }
}
