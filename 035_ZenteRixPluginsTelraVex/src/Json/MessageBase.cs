/*
 * Newtonsoft.Json mapping of the message header, with each JSON name taken from a ConstantValues
 * string.
 */
namespace ZenteRix.Plugins.TelraVex.Json
{
    using Newtonsoft.Json;
    using Constants;
    using Interfaces;
    using Types;

    internal class MessageBase : IMessageBase
    {
        /// <summary>
        /// No enum converter is attached, so Json.NET ignores MessageType's Description texts and
        /// uses its own enum handling.
        /// </summary>
        [JsonProperty(ConstantValues.TypeProperty)]
        public MessageType Type { get; set; }

        [JsonProperty(ConstantValues.TimestampProperty)]
        public long Timestamp { get; set; }

        [JsonProperty(ConstantValues.IdProperty)]
        public string DatapointId { get; set; }

        [JsonProperty(ConstantValues.InfoProperty)]
        public SessionInfo SessionInfo { get; set; }

        [JsonProperty(ConstantValues.SourceProperty)]
        public string Source { get; set; }
    }
}
