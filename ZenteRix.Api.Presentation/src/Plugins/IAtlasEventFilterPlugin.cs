using ZenteRix.Api.Plugins;

namespace ZenteRix.Api.Presentation.Plugins
{
    /// <summary>
    /// The event filter plug-in: its window sets which events the displays show.
    /// </summary>
    public interface IAtlasEventFilterPlugin : IAtlasPlugin
    {
        /// <summary>
        /// Shows the event filter window, bringing it to the front when it is already open.
        /// </summary>
        void Show();
    }
}
