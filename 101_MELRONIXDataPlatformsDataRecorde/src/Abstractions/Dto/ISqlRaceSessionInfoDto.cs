/*
 * A session identifier paired with a mutable dictionary of string session details.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    internal interface ISqlRaceSessionInfoDto
    {
        string SessionIdentifier { get; }
        Dictionary<string, string> SessionDetails { get; }
    }
}
