/*
 * Exposes the session browser settings as bindable properties, and each setter that changes a
 * value writes it straight to the session browser configuration service. LoadConfiguration fills
 * the backing fields without going through the setters, so loading writes nothing back, and then
 * raises change notifications by hand. The loaded command reads the values through the setters
 * instead. The auto-refresh interval is held as whole seconds and turned back into a TimeSpan when
 * saved.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
  /// <summary>
  /// Defines configuration view for Session Browser Plugin
  /// </summary>
  internal sealed class SessionBrowserConfigurationViewModel : ConfigurationViewModelBase
  {
    private readonly ISessionBrowserConfigurationService sessionBrowserConfigurationService;

    private int autoRefreshInterval;

    private int filterLimit;

    private bool shouldAutoRefresh;

    private int sessionQueryLimit;

    public SessionBrowserConfigurationViewModel(ISessionBrowserConfigurationService sessionBrowserConfigurationService, IConfigurationService configurationService)
      : base(configurationService)
    {
      this.sessionBrowserConfigurationService = sessionBrowserConfigurationService;

      LoadedCommand = new DelegateCommand(ExecuteLoadedCommand);

      Initialise();
    }

    public int AutoRefreshInterval
    {
      get => autoRefreshInterval;
      set
      {
        // SetProperty returns false for an unchanged value, so the service is only written on a
        // real change. For example, 30 is stored as a 30-second TimeSpan.
        if (SetProperty(ref autoRefreshInterval, value))
        {
          sessionBrowserConfigurationService.SetAutoRefreshInterval(TimeSpan.FromSeconds(value));
        }
      }
    }

    public int FilterLimit
    {
      get => filterLimit;
      set
      {
        if (SetProperty(ref filterLimit, value))
        {
          sessionBrowserConfigurationService.SetFilterLimit(value);
        }
      }
    }

    public int SessionQueryLimit
    {
      get => sessionQueryLimit;
      set
      {
        if (SetProperty(ref sessionQueryLimit, value))
        {
          sessionBrowserConfigurationService.SetSessionQueryLimit(value);
        }
      }
    }

    public ICommand LoadedCommand { get; }

    public bool ShouldAutoRefresh
    {
      get => shouldAutoRefresh;
      set
      {
        if (SetProperty(ref shouldAutoRefresh, value))
        {
          sessionBrowserConfigurationService.SetShouldAutoRefresh(value);
        }
      }
    }

    protected override void LoadConfiguration()
    {
      filterLimit = sessionBrowserConfigurationService.GetFilterLimit();
      shouldAutoRefresh = sessionBrowserConfigurationService.GetShouldAutoRefresh();
      // TotalSeconds is truncated by the int cast, so an interval of 90.7 seconds shows as 90.
      autoRefreshInterval = (int)sessionBrowserConfigurationService.GetAutoRefreshInterval().TotalSeconds;

      // fire those the change events, otherwise UI will not be updated with current values.
      NotifyPropertyChanged(nameof(FilterLimit));
      // The fields were assigned directly above, so these notifications are the only way bindings
      // learn of the loaded values.
      NotifyPropertyChanged(nameof(ShouldAutoRefresh));
      NotifyPropertyChanged(nameof(AutoRefreshInterval));
    }

    private void ExecuteLoadedCommand()
    {
      // Going through the setters raises notifications only for values that differ from the
      // fields, and writes those values back to the service.
      FilterLimit = sessionBrowserConfigurationService.GetFilterLimit();
      SessionQueryLimit = sessionBrowserConfigurationService.GetSessionQueryLimit();
      ShouldAutoRefresh = sessionBrowserConfigurationService.GetShouldAutoRefresh();
      AutoRefreshInterval = (int)sessionBrowserConfigurationService.GetAutoRefreshInterval().TotalSeconds;
    }
  }
}
