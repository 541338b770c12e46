/*
 * Declares writing a SessionSummary to a stream, and reading one back together with its associate
 * keys, laps and session data items.
 */
using System.IO;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal interface ISessionSummaryStreamSerializer
    {
        SessionSummary Deserialize(Stream stream, out List<SELNEVO.Core.SessionKey> associates, out IList<Lap> laps, out IList<SessionDataItem> sessionItems);
        void Serialize(SessionSummary item, Stream stream);
    }
}
