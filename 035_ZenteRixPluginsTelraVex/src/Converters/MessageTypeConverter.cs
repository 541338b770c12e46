namespace ZenteRix.Plugins.TelraVex.Converters
{
    using Types;

    /// <summary>
    /// Maps the message type tag of a JSON message (the enum's Description, e.g. "telemetric") to
    /// a <see cref="MessageType"/>; an unknown tag gives <see cref="MessageType.Unknown"/>.
    /// </summary>
    internal static class MessageTypeConverter
    {
        public static MessageType GetMessageType(string value)
        {
            return DescriptionLookup.Find(value, MessageType.Unknown);
        }
    }
}
