/*
 * Holds one legend row's text and renders it as a single tab-separated line: the name, each value,
 * each statistic value, then the unit; both lists must be non-null for ToString.
 */
#region Using Directives

using System.Collections.Generic;
#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.Legend
{
    internal class LegendItem
    {
        public string Name { get; set; }

        public List<string> StringValues { get; set; }

        public List<string> StatisticsStringValues { get; set; }
        
        public string Unit { get; set; }
        
        public override string ToString()
        {
            return $"{this.Name}\t{string.Join("\t", this.StringValues)}\t{string.Join("\t", this.StatisticsStringValues)}\t{this.Unit}";
        }
    }
}
