/*
 * Shows the performance profiling settings as a settings page. Unlike the logging and metrics
 * pages, it reads the stored settings in the constructor rather than on first display. The view
 * model is created on the first read of Content and reused in each new view. The page always
 * reports itself as valid.
 */
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.UI.ViewModels;
using PRIDETIX.SqlRace.UI.Views;
using System.Windows;

namespace PRIDETIX.SqlRace.UI;

internal class PerformanceProfilingOptionsUI : ISettingsUI
{
    private readonly ISettingsStore settingsStore;
    private readonly IEventAggregator eventAggregator;
    private readonly PerformanceProfilingOptions currentSettings;
    private PerformanceProfilingOptionsViewModel viewModel = null!;

    public PerformanceProfilingOptionsUI(ISettingsStore settingsStore, IEventAggregator eventAggregator)
    {
        this.settingsStore = settingsStore;
        // Because these settings are read at construction, any change made to the store after this
        // object exists is not reflected in the view model.
        currentSettings = new PerformanceProfilingOptions(settingsStore.GetSettings("PerformanceProfilingOptions", "116B1154-C62C-48E4-B566-A1692BDD9A51"));
        this.eventAggregator = eventAggregator;
    }

    public string Name => "Profiling";

    public string Description => "This section allows changes to be made to the Performance Profiling Options.";

    public FrameworkElement Content
    {
        get
        {
            if (this.viewModel is null)
            {
                this.viewModel = this.CreateViewModel();
            }

            return new PerformanceProfilingOptionsView(this.viewModel);
        }
    }

    public bool IsValid => true;

    public void SaveConfiguration()
    { }

    private PerformanceProfilingOptionsViewModel CreateViewModel()
    {
        return new PerformanceProfilingOptionsViewModel(this.currentSettings);
    }
}
