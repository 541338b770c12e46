using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base of a plug-in's configuration page: the settings are read when the page is loaded.
    /// </summary>
    public abstract class ConfigurationViewModelBase : DisposableBindableBase
    {
        /// <summary>
        /// Reads the settings shown on the page.
        /// </summary>
        public void Load()
        {
            LoadConfiguration();
        }

        protected abstract void LoadConfiguration();
    }
}
