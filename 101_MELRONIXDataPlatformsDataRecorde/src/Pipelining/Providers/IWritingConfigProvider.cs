/*
 * Contract with a single method that supplies the writing configuration.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface IWritingConfigProvider
    {
        WritingConfig GetWritingConfig();
    }
}
