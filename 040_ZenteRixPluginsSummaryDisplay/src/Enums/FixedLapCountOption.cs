/*
 * Three fixed lap count choices, each carrying display text in its Description attribute.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.SummaryDisplay.Enums {
    internal enum FixedLapCountOption {
        [Description("Never")] Never,

        [Description("Always")] Always,
        
        [Description("Live Only")] LiveOnly
    }
}
