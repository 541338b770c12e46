using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.ErrorFilterDisplay.Interfaces
{
    /// <summary>
    /// The error filter window, created by name through the view factory and kept as one instance.
    /// </summary>
    internal interface IErrorFilterWindow : IWindow
    {
    }
}
