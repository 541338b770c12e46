/*
 * Common header fields of a message: type, timestamp, datapoint id, session details and source.
 */
namespace ZenteRix.Plugins.TelraVex.Interfaces
{
    using Json;
    using Types;

    internal interface IMessageBase
    {
        MessageType Type { get; set; }
        long Timestamp { get; set; }
        string DatapointId { get; set; }
        SessionInfo SessionInfo { get; set; }
        string Source { get; set; }
    }
}
