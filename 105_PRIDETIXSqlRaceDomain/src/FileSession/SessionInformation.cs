using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.FileSession
{
    /// <summary>
    /// The details of a file session read by a session loader: its identity, time range and
    /// entities.
    /// </summary>
    public class SessionInformation : ISessionInformation
    {
        public IEnumerable<Constant> Constants { get; set; }

        public long EndTime { get; set; }

        public IEnumerable<Lap> Laps { get; set; }

        public IEnumerable<Marker> Markers { get; set; }

        public string Identifier { get; set; }

        public IEnumerable<SessionDataItem> SessionDataItems { get; set; }

        public long StartTime { get; set; }

        public DateTime TimeOfRecording { get; set; }

        public uint OwnerId { get; set; }
    }
}
