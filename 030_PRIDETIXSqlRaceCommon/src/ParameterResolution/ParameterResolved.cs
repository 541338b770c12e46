/*
 * Payload of ParameterResolvedEvent, holding a token name, its new value, a recorder name and the
 * event type.
 */
namespace PRIDETIX.SqlRace.Common.ParameterResolution
{
    internal class ParameterResolved
    {
        public string NewValue { get; set; }
        public string TokenName { get; set; }
        public string RecorderFriendlyName{ get; set; }
        public ParameterResolvedEventType EventType { get; set; }
    }
}
