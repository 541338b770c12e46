/*
 * Five placement values read through the view model's LegendPosition property.
 */
namespace ZenteRix.Plugins.SummaryDisplay.Enums {
    internal enum LegendPosition {
        Inside,
        Left,
        Right,
        Top,
        Bottom
    }
}
