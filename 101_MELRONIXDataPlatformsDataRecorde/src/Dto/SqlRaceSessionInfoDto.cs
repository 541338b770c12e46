namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using System.Collections.Generic;
using Abstractions.Dto;

internal class SqlRaceSessionInfoDto : BaseSqlDto, ISqlRaceSessionInfoDto
{
    /// <summary>
    /// Session info has no point in time, so the timestamp is always 0.
    /// </summary>
    public SqlRaceSessionInfoDto(
        string sessionIdentifier,
        Dictionary<string, string> sessionDetails,
        string dataSource,
        string sessionKey) : base("Session Info", 0, dataSource, sessionKey)
    {
        SessionIdentifier = sessionIdentifier;
        SessionDetails = sessionDetails;
    }

    /// <summary>
    /// A description of the session. Any message that you wish to record that describes what happened during the session can be recorded here.
    /// </summary>
    public string SessionIdentifier { get; }

    public Dictionary<string, string> SessionDetails { get; }

    /// <summary>
    /// The dictionary is stored by reference, not copied. Clearing it also empties the caller's
    /// instance.
    /// </summary>
    protected override void Disposing()
    {
        SessionDetails.Clear();
    }
}
