using System.Diagnostics.CodeAnalysis;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;

/// <summary>
///     Initialises a new instance of the <see cref="EssentialsConfig" /> class.
/// </summary>
[ExcludeFromCodeCoverage]
public class EssentialsConfig(
    string[]? cfgDirectoryPaths = null,
    string[]? pgvDirectoryPaths = null)
{

    /// <summary>
    /// A null argument becomes an empty array, so callers can iterate without checking for null.
    /// </summary>
    public string[] CfgDirectoryPaths { get; } = cfgDirectoryPaths ?? [];

    public string[] PgvDirectoryPaths { get; } = pgvDirectoryPaths ?? [];
}
