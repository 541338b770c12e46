using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base of a plug-in's configuration page over the program's settings: the settings are read when the page is
    /// initialised.
    /// </summary>
    public abstract class ConfigurationViewModelBase : DisposableBindableBase
    {
        protected ConfigurationViewModelBase(IConfigurationService configurationService)
        {
            ConfigurationService = configurationService;
        }

        protected IConfigurationService ConfigurationService { get; }

        /// <summary>
        /// Reads the settings shown on the page.
        /// </summary>
        public void Initialise()
        {
            InitialiseDefaults();
            LoadConfiguration();
        }

        /// <summary>
        /// Registers the defaults of the page's settings before they are read; the base, which holds no settings,
        /// tells bindings to read every value again.
        /// </summary>
        protected virtual void InitialiseDefaults()
        {
            OnPropertyChanged(string.Empty);
        }

        protected abstract void LoadConfiguration();
    }
}
