/*
 * Shows the metrics settings as a settings page backed by the generic settings store. The first
 * read of Content loads the raw settings stored under the "MetricsOptions" name and its fixed key.
 * It wraps them in MetricsSettings and builds a view model that also gets the database connection
 * service. Later reads reuse that view model in a fresh view. Saving converts the view model's
 * settings back to raw form, stores them under the same name and key, and publishes the
 * MetricsSettings object.
 */
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.UI.Services;
using PRIDETIX.SqlRace.UI.ViewModels;
using PRIDETIX.SqlRace.UI.Views;
using System.Windows;

namespace PRIDETIX.SqlRace.UI;

internal class MetricsOptionsUi : ISettingsUI
{
    private readonly ISettingsStore settingsStore;
    private readonly IEventAggregator eventAggregator;
    private readonly IDatabaseConnectionService connectionService;
    private MetricsOptionsViewModel viewModel = null!;

    public MetricsOptionsUi(
        ISettingsStore settingsStore,
        IEventAggregator eventAggregator,
        IDatabaseConnectionService connectionService)
    {
        this.settingsStore = settingsStore;
        this.eventAggregator = eventAggregator;
        this.connectionService = connectionService;
    }

    public string Name => "Metrics";

    public string Description => "This section allows changes to be made to Metrics Options.";

    public FrameworkElement Content
    {
        get
        {
            if (this.viewModel is null)
            {
                this.viewModel = this.CreateViewModel();
            }

            return new MetricsOptionsView(this.viewModel);
        }
    }

    public bool IsValid => this.viewModel is null || this.viewModel.IsValid;

    private MetricsOptionsViewModel CreateViewModel()
    {
        var metricsSettings = new MetricsSettings(settingsStore.GetSettings("MetricsOptions", "55955B08-13AE-4A75-B5F1-23012208ACE8"));

        return new MetricsOptionsViewModel(connectionService, metricsSettings);
    }

    public void SaveConfiguration()
    {
        if (viewModel is null)
        {
            return;
        }

        var metricsSettings = viewModel.GetSettings();
        var settings = metricsSettings.GetSettings();
        // The name and key must match those read in CreateViewModel, or the saved values would not
        // be found the next time the page opens.
        settingsStore.StoreSettings("MetricsOptions", "55955B08-13AE-4A75-B5F1-23012208ACE8", settings);
        this.eventAggregator.GetEvent<MetricsSettingsChangedEvent>()
            .Publish(metricsSettings);
    }
}
