using System;

namespace SELNEVO.RTA.Model.Config
{
    /// <summary>
    /// A configuration as fetched from the service: its format and its undecoded bytes.
    /// </summary>
    public sealed class ConfigData
    {
        public ConfigData(ConfigFormat format, ReadOnlyMemory<byte> buffer)
        {
            Format = format;
            Buffer = buffer;
        }

        public ConfigFormat Format { get; }

        public ReadOnlyMemory<byte> Buffer { get; }
    }
}
