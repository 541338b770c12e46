using ZenteRix.Api.Plugins;

namespace ZenteRix.Api.Presentation.Plugins
{
    /// <summary>
    /// The parameter browser plug-in.
    /// </summary>
    public interface IAtlasParameterBrowserPlugin : IAtlasPlugin
    {
        /// <summary>
        /// Shows the parameter browser.
        /// </summary>
        void Show();
    }
}
