/*
 * Four tooltip modes read through the view model's ShowTooltipMode property.
 */
namespace ZenteRix.Plugins.SummaryDisplay.Enums {
    internal enum ShowTooltipMode {
        Always,
        Never,
        MouseOver,
        MouseHover
    }
}
