/*
 * DTO that announces the start of a session. It passes the data source and session key to the base
 * with a fixed type name and 0, and also carries the identifier, session type, version and a
 * read-only details map.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto
{
    internal class SqlRaceSessionStartDto : BaseSqlDto
    {
        /// <summary>
        /// All properties are get-only, so the values set here cannot change later.
        /// </summary>
        public SqlRaceSessionStartDto(string dataSource, string sessionKey, string identifier, string sessionType, int version, IReadOnlyDictionary<string, string> sessionDetails)
            : base("SqlRaceSessionStart", 0, dataSource, sessionKey)
        {
            Identifier = identifier;
            SessionType = sessionType;
            Version = version;
            SessionDetails = sessionDetails;
        }

        public string Identifier { get; }

        public string SessionType { get; }

        public int Version { get; }

        public IReadOnlyDictionary<string, string> SessionDetails { get; }
    }
}
