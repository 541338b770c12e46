/*
 * One signal feeding a parameter: its channel's source, type and frequency, and where its bits sit
 * by start byte, start bit and bit count.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    public sealed class Signal
    {
        public DataSource DataSource { get; set; }
        public DataType DataType { get; set; }
        public double Frequency { get; set; }
        public uint NumBits { get; set; }
        public string SignalName { get; set; }
        public uint StartBit { get; set; }
        public uint StartByte { get; set; }
    }
}
