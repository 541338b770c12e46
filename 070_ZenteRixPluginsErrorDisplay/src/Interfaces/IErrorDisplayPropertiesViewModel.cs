using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.ErrorDisplay.Interfaces
{
    /// <summary>
    /// The error display's settings as shown in the display properties panel.
    /// </summary>
    internal interface IErrorDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
    }
}
