/*
 * Summary of an export's range, rate, sample count and description; Length is stored, not derived
 * from Start and End.
 */
using System;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class ExportInfo
    {
        public string Description { get; internal set; }
        public TimeSpan End { get; set; }
        public TimeSpan Length { get; internal set; }

        public uint Rate { get; internal set; }
        public int Samples { get; internal set; }

        public TimeSpan Start { get; internal set; }
    }
}
