using ZenteRix.Api.Plugins;

namespace ZenteRix.Api.Presentation.Plugins
{
    /// <summary>
    /// A plug-in that adds displays, windows or menu items to the program's user interface; the plug-in
    /// manager initialises every registration of it.
    /// </summary>
    public interface IAtlasDisplayPlugin : IAtlasPlugin
    {
    }
}
