using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;

namespace PRIDETIX.SqlRace.Domain.FileSession
{
    /// <summary>
    /// Interface that describes the session data (information) to be associated with a FileSession.
    /// </summary>
    public interface ISessionInformation
    {
        /// <summary>
        /// Each collection may be empty if the file does not have it.
        /// </summary>
        IEnumerable<Constant> Constants { get; }
        long EndTime { get; }
        IEnumerable<Lap> Laps { get; }
        IEnumerable<Marker> Markers { get; }
        string Identifier { get; }
        IEnumerable<SessionDataItem> SessionDataItems { get; }
        /// <summary>
        /// StartTime and EndTime bound the recorded data.
        /// </summary>
        long StartTime { get; }
        DateTime TimeOfRecording { get; }
        /// <summary>
        /// Owner id matching ISessionConfiguration.OwnerId.
        /// </summary>
        uint OwnerId { get; }
    }
}
