using System.Diagnostics.CodeAnalysis;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;

/// <summary>
///     Initialises a new instance of the <see cref="LicenceConfig" /> class.
/// </summary>
[ExcludeFromCodeCoverage]
public class LicenceConfig(string licenceFilePath)
{

    /// <summary>
    /// Stored exactly as given; the path is not checked here.
    /// </summary>
    public string LicenceFilePath { get; } = licenceFilePath;
}
