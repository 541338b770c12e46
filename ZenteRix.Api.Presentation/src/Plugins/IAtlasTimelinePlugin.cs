using ZenteRix.Api.Plugins;

namespace ZenteRix.Api.Presentation.Plugins
{
    /// <summary>
    /// The timeline plug-in: its view is the program's master timeline.
    /// </summary>
    public interface IAtlasTimelinePlugin : IAtlasPlugin
    {
        /// <summary>
        /// Builds the timeline view and hands it to the timeline manager.
        /// </summary>
        void Show();
    }
}
