/*
 * Shows the logging settings as a settings page and applies them on save. The first read of
 * Content builds the view model from the logging configuration service's current log file
 * settings. Later reads wrap that same view model in a new view, so edits survive leaving and
 * returning to the page. SaveConfiguration does nothing until Content has been read. Otherwise it
 * stores the view model's settings, applies the log level and per-session flag to Log at once, and
 * then publishes the settings to subscribers.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Common.Services;
using PRIDETIX.SqlRace.UI.ViewModels;
using PRIDETIX.SqlRace.UI.Views;
using System.Windows;

namespace PRIDETIX.SqlRace.UI;

internal class LoggingOptionsUi : ISettingsUI
{
    private readonly ILoggingConfigurationService loggingConfigurationService;
    private readonly IEventAggregator eventAggregator;
    private LoggingOptionsViewModel viewModel = null!;

    public LoggingOptionsUi(
        ILoggingConfigurationService loggingConfigurationService,
        IEventAggregator eventAggregator)
    {
        this.loggingConfigurationService = loggingConfigurationService;
        this.eventAggregator = eventAggregator;
    }

    public string Name => "Logging";

    public string Description => "This section allows changes to be made to SQL Race Logging Options.";

    public FrameworkElement Content
    {
        get
        {
            if (this.viewModel is null)
            {
                this.viewModel = this.CreateViewModel();
            }

            return new LoggingOptionsView(this.viewModel);
        }
    }

    /// <summary>
    /// A page that was never opened has no edits, so it counts as valid.
    /// </summary>
    public bool IsValid => this.viewModel is null || this.viewModel.IsValid;

    private LoggingOptionsViewModel CreateViewModel()
    {
        return new LoggingOptionsViewModel(this.loggingConfigurationService.GetLogFileSettings());
    }

    public void SaveConfiguration()
    {
        if (viewModel is null)
        {
            return;
        }

        var defaultLoggingSettings = viewModel.GetSettings();

        loggingConfigurationService.SaveLogFileSettings(defaultLoggingSettings);

        // Immediately update logging level
        Log.SetMinimumLoggingLevel(viewModel.LogLevel);
        Log.SetLogFilePerSession(viewModel.LogFilePerSession);

        this.eventAggregator.GetEvent<LoggingSettingsChangedEvent>()
            .Publish(defaultLoggingSettings);
    }
}
