using System;
using System.Globalization;

namespace SELNEVO.RTA.Model.Data
{
    /// <summary>
    /// An inclusive range of channel ids, written "first-last", or "id" for a single channel.
    /// </summary>
    public readonly struct ChannelRange
    {
        public ChannelRange(uint channelId) : this(channelId, channelId)
        {
        }

        public ChannelRange(uint first, uint last)
        {
            if (last < first)
                throw new ArgumentOutOfRangeException(nameof(last), "last < first");

            First = first;
            Last = last;
        }

        public uint First { get; }

        public uint Last { get; }

        /// <summary>
        /// Number of channel ids in the range.
        /// </summary>
        public long Count => (long)Last - First + 1;

        public override string ToString()
        {
            return First == Last
                ? First.ToString(CultureInfo.InvariantCulture)
                : First.ToString(CultureInfo.InvariantCulture) + "-" + Last.ToString(CultureInfo.InvariantCulture);
        }
    }
}
