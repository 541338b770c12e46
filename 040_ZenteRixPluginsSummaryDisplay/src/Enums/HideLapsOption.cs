/*
 * Four values read through the HideLapsOption properties of the view model and data handler.
 */
namespace ZenteRix.Plugins.SummaryDisplay.Enums {
    internal enum HideLapsOption {
        Never,
        Plot,
        Grid,
        Always
    }
}
