/*
 * Helpers for channels and data types. One checks whether a channel's name equals its id written
 * as four or more uppercase hex digits. One maps a data type to its sample width in bytes. One
 * folds a set of channels into a bit mask sized to the widest sample, capped at 32 bits.
 */
namespace SELNEVO.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ConfigurationExtensions
    {
        public static bool HasDefaultName(this Channel channel)
        {
            // X4 pads with leading zeros, so Id 26 gives "001A".
            return channel.Id.ToString("X4") == channel.Name;
        }

        public static int SampleSize(this DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Unsigned8Bit:
                case DataType.Signed8Bit:
                    return 1;
                case DataType.Unsigned16Bit:
                case DataType.Signed16Bit:
                    return 2;
                case DataType.Unsigned32Bit:
                case DataType.Signed32Bit:
                case DataType.FloatingPoint32Bit:
                case DataType.TripleFloatingPoint32Bit:
                    return 4;
                case DataType.Double64Bit:
                    return 8;
            }

            // Any data type not listed in the switch falls through to here.
            throw new ArgumentException(string.Format("No sample size available for data type: {0}", dataType));
        }

        public static uint DataMask(this IEnumerable<Channel> channels)
        {
            int maxSampleSize = 0;
            foreach (var channel in channels)
            {
                // The Min caps Double64Bit's 8 bytes at 4, so maxSampleSize can only be 0, 1, 2 or
                // 4.
                maxSampleSize = Math.Max(Math.Min(channel.DataType.SampleSize(), 4), maxSampleSize);
            }

            switch (maxSampleSize)
            {
                // An empty channel sequence leaves the width at 0 and yields mask 0.
                case 0:
                    return 0;
                case 1:
                    return 0xFF;
                case 2:
                    return 0xFFFF;
                case 4:
                    return 0xFFFFFFFF;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
