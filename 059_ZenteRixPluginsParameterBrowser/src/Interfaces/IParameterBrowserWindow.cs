using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.ParameterBrowser.Interfaces
{
    /// <summary>
    /// The single parameter browser window that the plug-in shows and hides.
    /// </summary>
    internal interface IParameterBrowserWindow : IWindow
    {
    }
}
