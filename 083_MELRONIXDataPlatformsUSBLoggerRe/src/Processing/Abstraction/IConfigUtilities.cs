/*
 * Resolves pul file search paths from the RDA config, and pgv and cfg directory paths from the
 * essentials config.
 */
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

public interface IConfigUtilities
{
    string[] GetPulFilesSearchPaths(RdaConfig rdaConfig);

    string[] GetPgvDirectoryPaths(EssentialsConfig essentialsConfig);

    string[] GetCfgDirectoryPaths(EssentialsConfig essentialsConfig);
}
