/*
 * Bar display view contract that adds the rendered height and width to the platform display
 * interface.
 */
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.BarDisplay.Interfaces
{
    internal interface IBarDisplayView : IDisplay
    {
        double ActualHeight { get; }

        double ActualWidth { get; }
    }
}
