/*
 * Event data pairing a session key with a composite session event type.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    public class CompositeSessionEventArgs : System.EventArgs
    {
        public SessionKey SessionKey { get; set; }

        public CompositeSessionEventType EventType { get; set; }
    }
}
