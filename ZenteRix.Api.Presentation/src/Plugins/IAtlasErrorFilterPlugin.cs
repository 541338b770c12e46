using ZenteRix.Api.Plugins;

namespace ZenteRix.Api.Presentation.Plugins
{
    /// <summary>
    /// The error filter plug-in: its window sets which errors the displays show.
    /// </summary>
    public interface IAtlasErrorFilterPlugin : IAtlasPlugin
    {
        /// <summary>
        /// Shows the error filter window, bringing it to the front when it is already open.
        /// </summary>
        void Show();
    }
}
