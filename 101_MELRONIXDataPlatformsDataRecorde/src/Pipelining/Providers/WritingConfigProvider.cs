/*
 * Returns the same writing config on every call; it is fixed when the provider is constructed and
 * nothing here replaces it.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class WritingConfigProvider : IWritingConfigProvider
{
    private readonly WritingConfig writingConfig;

    public WritingConfigProvider(WritingConfig writingConfig)
    {
        this.writingConfig = writingConfig;
    }

    public WritingConfig GetWritingConfig() => writingConfig;
}
