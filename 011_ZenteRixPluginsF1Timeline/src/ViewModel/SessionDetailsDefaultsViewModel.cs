/*
 * Configuration view model for the maximum number of selected session detail properties.
 * InitialiseDefaults registers the service's defaults if needed and reads the current limit from
 * it. Setting MaxSelectedProperties persists the value, raises a change notification and then
 * copies the value to the service's own MaxSelectedProperties.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.F1Timeline.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.ViewModel

{
    internal sealed class SessionDetailsDefaultsViewModel : ConfigurationViewModelBase, ISessionDetailsDefaultsViewModel
    {
        public int MaxSelectedProperties
        {
            get => sessionDetailsLimitMax;
            set
            {
                // There is no equality or range check, so every assignment is persisted and
                // notified, even one that repeats the current value.
                sessionDetailsLimitMax = value;   
                sessionDetailsDefaultsConfigurationService.WriteMaxSelectedPropertiesSetting(value);
                NotifyPropertyChanged(nameof(MaxSelectedProperties));

                sessionDetailsDefaultsConfigurationService.MaxSelectedProperties = sessionDetailsLimitMax;
            }
        }

        public SessionDetailsDefaultsViewModel(IConfigurationService configurationService,
            ISessionDetailsDefaultsConfigurationService sessionDetailsDefaultsConfigurationService) :
            base(configurationService)
        {
            this.sessionDetailsDefaultsConfigurationService = sessionDetailsDefaultsConfigurationService;

            this.Initialise();
        }

        protected override void InitialiseDefaults()
        {
            // Defaults are registered at most once, and before the limit is read.
            if (!sessionDetailsDefaultsConfigurationService.IsDefaultsRegistered)
                sessionDetailsDefaultsConfigurationService.RegisterDefaults();

            this.sessionDetailsLimitMax = sessionDetailsDefaultsConfigurationService.GetSessionDetailsTooltipLimitSetting();
        }

        /// <summary>
        /// Nothing is loaded here; the limit is read in InitialiseDefaults.
        /// </summary>
        protected override void LoadConfiguration()
        {
        }
        
        public const int DefaultLimitMax = 20;
        public const int DefaultLimitMaxInitial = 5;
        public int sessionDetailsLimitMax;
        private readonly ISessionDetailsDefaultsConfigurationService sessionDetailsDefaultsConfigurationService;
    }
}
