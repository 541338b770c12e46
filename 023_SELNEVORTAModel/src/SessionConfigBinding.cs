using Newtonsoft.Json;

namespace SELNEVO.RTA.Model
{
    /// <summary>
    /// Represents a mapping between a DLT config file identifier and for the channel ids it supplies.
    /// </summary>
    public class SessionConfigBinding
    {
        /// <summary>
        /// Used by the deserializer. Both properties are [JsonRequired], so a binding missing
        /// either field is rejected on read.
        /// </summary>
        public SessionConfigBinding()
        {
        }

        /// <summary>
        /// channelOffset is unsigned, so offsets are zero or more. With offset 3, channel 3 in the
        /// config file is the 4th channel id.
        /// </summary>
        public SessionConfigBinding( string identifier, uint channelOffset )
        {
            Identifier = identifier;
            ChannelOffset = channelOffset;
        }

        /// <summary>
        /// Gets the identifier of the DLT config file.
        /// </summary>
        [JsonRequired]
        public string Identifier { get; set; }

        /// <summary>
        /// Gets the channel offset for this given config. For example, if <see cref="ChannelOffset"/> is 3, then
        /// channel 3 defined within the DLT file actually specifies the 4th channel id.
        /// </summary>
        [JsonRequired]
        public uint ChannelOffset { get; set; }
    }
}
