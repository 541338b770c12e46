/*
 * Writes one record and reports by bool whether it was accepted.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers
{
    internal interface ISqlRaceWriter
    {
        bool TryWrite(ISqlRaceDto data);
    }
}
