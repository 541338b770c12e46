/*
 * One code-defined parameter for the programmatic ConfigurationProcess, which gives it a single
 * channel from DataSource, DataType and Frequency and passes its conversion, ranges, format and
 * mask to SQL Race.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.Programmatic
{
    using ZenteRix.Plugins.Recorders.Common.Interface;

    public sealed class Parameter
    {
        /// <summary>
        /// MsbFirst maps to big-endian; any other value to little-endian.
        /// </summary>
        public ByteOrder ByteOrder { get; set; }

        public IConversion Conversion { get; set; }

        public DataSource DataSource { get; set; }

        public DataType DataType { get; set; }

        public string Description { get; set; }

        public string Format { get; set; }

        public double Frequency { get; set; }

        public uint Mask { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Number of bits for this parameter.
        /// </summary>
        public uint NumBits { get; set; }

        public Range PhysicalRange { get; set; }

        public uint StartBit { get; set; }

        public string Units { get; set; }

        public Range WarningRange { get; set; }
    }
}
