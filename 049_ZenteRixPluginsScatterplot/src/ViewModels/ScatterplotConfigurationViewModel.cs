/*
 * Exposes the maximum parameter count on the configuration page and forwards edits to the
 * scatterplot configuration service. The property setter writes to the service only when
 * SetProperty reports a change. LoadConfiguration instead sets the backing field directly and
 * raises the notification, so loading never writes the value back. The loaded command goes through
 * the setter, which passes the value to the service again only if it differs.
 */
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Scatterplot.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.ViewModels
{
    internal sealed class ScatterplotConfigurationViewModel : ConfigurationViewModelBase
    {
        private int maximumNumberOfParameters;

        private readonly IScatterplotConfigurationService scatterplotConfigurationService;

        public ScatterplotConfigurationViewModel(
            IScatterplotConfigurationService scatterplotConfigurationService,
            IConfigurationService configurationService) : base(configurationService)
        {
            this.scatterplotConfigurationService = scatterplotConfigurationService;

            LoadedCommand = new DelegateCommand(ExecuteLoadedCommand);

            Initialise();
        }

        public ICommand LoadedCommand { get; }

        public int MaximumNumberOfParameters
        {
            get => maximumNumberOfParameters;
            set
            {
                if (SetProperty(ref maximumNumberOfParameters, value))
                {
                    scatterplotConfigurationService.SetMaximumNumberOfParameters(maximumNumberOfParameters);
                }
            }
        }

        private void ExecuteLoadedCommand()
        {
            // Assigning through the property raises change notification, and also calls the
            // service setter whenever the value differs from the field.
            MaximumNumberOfParameters = scatterplotConfigurationService.GetMaximumNumberOfParamters();
        }

        protected override void LoadConfiguration()
        {
            maximumNumberOfParameters = scatterplotConfigurationService.GetMaximumNumberOfParamters();
            NotifyPropertyChanged(nameof(MaximumNumberOfParameters));
        }
    }
}
