/*
 * Carries display metadata for one channel: id, units, printf-style format, and minimum and
 * maximum. Every constructor sets ChannelId to 0. The two shorter constructors default the range
 * to the full double range, and the parameterless one also uses empty units and "%5.2f".
 */
using ZenteRix.Plugins.TelraVex.Properties;

namespace ZenteRix.Plugins.TelraVex.Recorder
{
    internal struct ChannelInfo
    {
        public ChannelInfo() 
        {   
            Units = "";
            ChannelId = 0;
            Min = double.MinValue;
            Max = double.MaxValue;
            Format = "%5.2f";
        }

        public ChannelInfo(string units, string format)
        {
            Format = format;
            ChannelId = 0;
            Units = units;
            Min = double.MinValue;
            Max = double.MaxValue;
        }

        public ChannelInfo(string units, string format, double min, double max)
        {
            Format = format;
            ChannelId = 0;
            Units = units;
            Min = min;
            Max = max;
        }

        public uint ChannelId { get; set; }

        public string Units { get; set; }

        public string Format { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }
    }
}
