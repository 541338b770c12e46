using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls
{
    /// <summary>
    /// The folder browser control (this computer's drives and folders, and the network's computers and shares); its data
    /// context is an <see cref="IFolderBrowserControlViewModel"/>.
    /// </summary>
    public interface IFolderBrowserControl : IView
    {
    }
}
