/*
 * Turns RTA events into domain events, one at a time or by decoding a chunk's events list; the
 * chunk version is lazy and converts each event only as it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using SELNEVO.RTA.Model.Data;

namespace PRIDETIX.SqlRace.RTA.Converters;

internal static class EventConverters
{
    public static Domain.Event ToDomain(this Event rtaEvent)
    {
        return new Domain.Event(rtaEvent.EventDefinitionId, rtaEvent.AppName, rtaEvent.Timestamp,
            rtaEvent.RawData, rtaEvent.StatusText);
    }

    public static IEnumerable<Domain.Event> ToDomain(this Chunk chunk)
    {
        return chunk
            .Data.Decode(EventsList.Parser)
            .Events.Select(ev => ev.ToDomain());
    }
}
