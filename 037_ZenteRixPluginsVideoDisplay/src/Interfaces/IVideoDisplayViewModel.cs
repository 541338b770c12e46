/*
 * Extends the display view model contract with a StackOrientation value that can be read and set.
 */
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.VideoDisplay.Helpers;

namespace ZenteRix.Plugins.VideoDisplay.Interfaces
{
    internal interface IVideoDisplayViewModel : IDisplayViewModel
    {
        StackOrientation StackOrientation { get; set; }
    }
}
