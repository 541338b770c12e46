using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.EventFilterDisplay.Interfaces
{
    /// <summary>
    /// The event filter window, created by name through the view factory and kept as one instance.
    /// </summary>
    internal interface IEventFilterWindow : IWindow
    {
    }
}
