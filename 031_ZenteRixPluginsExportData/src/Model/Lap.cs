/*
 * A lap's index, name, timing and significant or fastest flags; Index and Name are settable only
 * inside the assembly.
 */
using ZenteRix.Plugins.ExportData.Interfaces;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class Lap : ILap
    {
        public int Index { get; internal set; }
        public string Name { get; internal set; }

        public ITimeBase Timing { get; set; }


        public bool IsSignificant { get; set; }
        public bool IsFastest { get; set; }
    }
}
