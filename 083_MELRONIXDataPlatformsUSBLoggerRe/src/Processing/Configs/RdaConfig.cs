using System.Diagnostics.CodeAnalysis;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;

/// <summary>
///     Initialises a new instance of the <see cref="RdaConfig" /> class.
/// </summary>
[ExcludeFromCodeCoverage]
public class RdaConfig(
    string[]? pulFilesSearchPaths = null)
{
    /// <summary>
    /// A null argument becomes an empty array, meaning no search paths.
    /// </summary>
    public string[] PulFilesSearchPaths { get; } = pulFilesSearchPaths ?? [];
}
