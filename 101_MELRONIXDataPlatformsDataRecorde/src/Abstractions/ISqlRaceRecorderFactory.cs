/*
 * Builds a public recorder from a reader module, a writing config and an initializeSqlRace flag.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    public interface ISqlRaceRecorderFactory
    {
        ISqlRaceRecorder Create(IReaderModule readerModule, WritingConfig writingConfig, bool initializeSqlRace);
    }
}
