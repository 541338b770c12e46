using System;
using System.Collections.Generic;
using System.Text;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Plugins.SessionBrowser.Controllers.Filter;
using ZenteRix.Plugins.SessionBrowser.Controllers.Folder;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Platform;
using ZenteRix.Platform.Properties;
using SELNEVO.Core;


namespace ZenteRix.Plugins.SessionBrowser.Services
{
  /// <summary>
  /// A service for setting the configuration for the session browser.
  /// </summary>
  internal class SessionBrowserConfigurationService : ISessionBrowserConfigurationService
  {
    private readonly IConfigurationService configurationService;
    private readonly IPerformanceSettingsProvider performanceSettingsProvider;

    /// <summary>
    /// Stored as whole seconds, so the registered default is written as 300.
    /// </summary>
    private readonly TimeSpan defaultAutoRefreshInterval = TimeSpan.FromMinutes(5);
    private readonly JsonSerializer serializer = new JsonSerializer();
    /// <summary>
    /// Gates the re-announcement of settings in the refresh and save handlers. It starts false and
    /// is set once construction has registered the defaults.
    /// </summary>
    private bool isDirty;

    /// <summary>
    /// Also registered as the default value, so a missing setting and a registered one both read
    /// back as 100.
    /// </summary>
    private readonly int defaultFilterLimit = 100;
    private const bool DefaultShouldAutoRefresh = false;
    private const int DefaultSelectedDataSourceTabIndex = 0;
    private const bool DefaultLoadAssociates = true;
    private const bool DefaultPinLiveSessions = false;

    /// <summary>
    /// Selected data sources are held as one string joined by this character, so a source name that
    /// contains it splits into two entries when read back.
    /// </summary>
    private const char SelectedDataSourcesSeparator = '|';

    /// <summary>
    /// Initializes a new instance of the <see cref="SessionBrowserConfigurationService"/> class.
    /// </summary>
    public SessionBrowserConfigurationService(IConfigurationService configurationService, IPerformanceSettingsProvider performanceSettingsProvider)
    {
      this.configurationService = configurationService;
      this.performanceSettingsProvider = performanceSettingsProvider;
      // The handlers are attached before the defaults are registered, and isDirty is set only
      // afterwards. This way any refresh raised during registration does not re-raise change
      // events.
      this.configurationService.ConfigurationRefreshed += OnConfigurationRefreshed;
      this.configurationService.ConfigurationSaved += OnConfigurationSaved;
      RegisterDefaultSettings();
      isDirty = true;
    }

    /// <summary>
    /// Notifies when the auto refresh interval changes.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<TimeSpan>>? AutoRefreshIntervalChanged;

    /// <summary>
    /// Notifies when the filter limit changes.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<int>>? FilterLimitChanged;

    /// <summary>
    /// Notifies when the auto refresh setting changes.
    /// </summary>
    public event EventHandler<ValueChangedEventArgs<bool>>? ShouldAutoRefreshChanged;

    /// <summary>
    /// Adds a pinned session to the settings.
    /// </summary>
    /// <param name="sessionKey">The session key for the session being pinned.</param>
    /// <param name="identifier">An identifier to mark the pinned session as.</param>
    public void AddPinnedSession(SessionKey sessionKey, string identifier)
    {
      // Each pinned session is an instance named by its identifier, with the session key stored as
      // its text form. Reusing an identifier writes into the same instance.
      this.configurationService.WriteInstanceValue(
        Resources.SettingsCategorySessionBrowser,
        Resources.SettingsSubCategoryPinnedSessions,
        Resources.SettingNamePinnedSessionsIdentifiers,
        identifier,
        Resources.SettingNamePinnedSessionIdentifier,
        sessionKey.ToString(),
        true);
    }

    /// <summary>
    /// Gets a <see cref="TimeSpan"/> for how often the session browser should automatically refresh the list, as per the config, or default.
    /// </summary>
    /// <returns>A <see cref="TimeSpan"/> for how often the session browser should automatically refresh the list.</returns>
    public TimeSpan GetAutoRefreshInterval()
    {
      // The setting is read under the literal "Plugins" category, which must match the category
      // used in RegisterDefaultSettings and SetAutoRefreshInterval.
      if (this.configurationService.TryGetInt32Value("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameAutoRefreshInterval, out int autoRefreshIntervalInSeconds))
      {
        // The stored value is whole seconds; for example, 300 becomes five minutes.
        return TimeSpan.FromSeconds(autoRefreshIntervalInSeconds);
      }

      return this.defaultAutoRefreshInterval;
    }

    /// <summary>
    /// Gets the details of a column from the configuration.
    /// </summary>
    /// <param name="columnName">Specific column name.</param>
    public IDictionary<string, string>? GetColumnDetailSettings(string columnName)
    {
      if (this.configurationService.TryGetInstanceSettings(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryLayout, Resources.SettingColumnDetails, columnName, out IDictionary<string, string>? columnDetails))
      {
        return columnDetails;
      }

      return null;
    }

    /// <summary>
    /// Gets the column instance names.
    /// </summary>
    public IEnumerable<string>? GetColumnInstanceNames()
    {
      if (this.configurationService.TryGetInstanceNames(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryLayout, Resources.SettingColumnDetails, out IEnumerable<string>? columnInstanceNames))
      {
        return columnInstanceNames;
      }

      return null;
    }

    /// <summary>
    /// Gets the configuration for the session browser filter, as stored in config.
    /// </summary>
    /// <returns>The configuration for the session browser filter.</returns>
    public FilterControllerRationalState? GetFilterConfiguration()
    {
      // The resource path must hold at least three '/'-separated parts (category, sub-category,
      // name), or indexing path[2] throws.
      var path = Resources.FilterStateConfigurationPath.Split('/');
      if (this.configurationService.TryGetStringValue(path[0], path[1], path[2], out string? filterStateString))
      {
        // Stored text that fails to deserialize is treated the same as no stored state, and null
        // is returned.
        if (this.serializer.TryDeserialize(filterStateString, out FilterControllerRationalState? state))
        {
          return state;
        }
      }

      return null;
    }

    /// <summary>
    /// Gets the filter limit, as stored in config, or default.
    /// </summary>
    /// <returns>The filter limit.</returns>
    public int GetFilterLimit()
    {
      if (this.configurationService.TryGetInt32Value("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameFilterLimit, out int limit))
      {
        return limit;
      }

      return this.defaultFilterLimit;
    }

    /// <summary>
    /// Gets the configuration for the session browser folder favouriting, as stored in config.
    /// </summary>
    /// <returns>The configuration for the session browser folder favouriting.</returns>
    public FolderFavouriteControllerSerializedState? GetFolderFavouriteControllerSerializedState()
    {
      // Same three-part path rule as the filter state: category, sub-category and setting name.
      var path = Resources.FolderFavouriteStateConfigurationPath.Split('/');
      if (this.configurationService.TryGetStringValue(path[0], path[1], path[2], out string? serializedState))
      {
        // A value that cannot be deserialized yields null rather than an exception.
        if (this.serializer.TryDeserialize(serializedState, out FolderFavouriteControllerSerializedState? state))
        {
          return state;
        }
      }

      return null;
    }

    /// <summary>
    /// Gets whether or not the associates list should be loaded.
    /// </summary>
    public bool GetLoadAssociates()
    {
      if (this.configurationService.TryGetBooleanValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryLoadAssociates, Resources.SettingLoadAssociates, out bool loadAssociates))
      {
        return loadAssociates;
      }
      return DefaultLoadAssociates;
    }

    /// <summary>
    /// Gets whether or not the live session workspace view should be pinned via settings.
    /// </summary>
    public bool GetPinLiveSessionEnabled()
    {
      if (this.configurationService.TryGetBooleanValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryPinnedSessions, Resources.SettingPinLiveSessions, out bool pinned))
      {
        return pinned;
      }
      return DefaultPinLiveSessions;
    }

    /// <summary>
    /// Gets the pinned session details for an pinned session.
    /// </summary>
    /// <param name="pinnedSessionSummary">The pinned session identifier.</param>
    public IDictionary<string, string>? GetPinnedSessionDetails(string pinnedSessionSummary)
    {
      if (this.configurationService.TryGetInstanceSettings(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryPinnedSessions, Resources.SettingNamePinnedSessionsIdentifiers, pinnedSessionSummary, out IDictionary<string, string>? pinnedSessionDetails))
      {
        return pinnedSessionDetails;
      }

      return null;
    }

    /// <summary>
    /// Gets the identifiers for all pinned sessions.
    /// </summary>
    /// <returns>An enumerable of the identifiers for all pinned sessions.</returns>
    public IEnumerable<string> GetPinnedSessionSummaries()
    {
      // Pinned session summaries are the instance identifiers written by AddPinnedSession.
      if (this.configurationService.TryGetMultiInstanceSettings(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryPinnedSessions, Resources.SettingNamePinnedSessionsIdentifiers, out IList<string>? pinnedSessionSummaries))
      {
        return pinnedSessionSummaries;
      }

      // Callers always get a sequence, never null, when nothing is pinned.
      return new List<string>();
    }

    /// <summary>
    /// Get the "recorder location" for the studio.
    /// </summary>
    /// <returns>The location where the recorders are installed.</returns>
    public string? GetRecorderLocation()
    {
      // This reads a platform-wide workbook setting, not a session browser one, so other parts of
      // the studio share this value.
      if (this.configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRecorderLocation, out string? recorderLocation))
      {
        return recorderLocation;
      }

      return null;
    }

    /// <summary>
    /// Gets the selected data sources for a particular setting name.
    /// </summary>
    /// <param name="settingName">The setting for which to get the configuration.</param>
    /// <returns>the configuration</returns>
    public IEnumerable<string> GetSelectedDataSourcesForSetting(string settingName)
    {
      // An absent setting and an empty stored string both yield an empty list.
      List<string> configurationValue = new List<string>();
      if (this.configurationService.TryGetStringValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryDataSources, settingName, out string? value))
      {
        // Empty entries are dropped, so "a||b" reads as two sources and "" reads as none.
        configurationValue.AddRange(value.Split(SelectedDataSourcesSeparator, StringSplitOptions.RemoveEmptyEntries));
      }
      return configurationValue;
    }

    /// <summary>
    /// Gets the selected data source tab index from configuration.
    /// </summary>
    public int GetSelectedDataSourceTabIndex()
    {
      if (this.configurationService.TryGetInt32Value(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryHistory, Resources.SettingSelectedDataSourceTabIndex, out int tabIndex))
      {
        return tabIndex;
      }
      return DefaultSelectedDataSourceTabIndex;
    }

    /// <summary>
    /// Gets whether or not the session browser should automatically refresh the list, as per the config, or default.
    /// </summary>
    /// <returns>Whether or not the session browser should automatically refresh the list.</returns>
    public bool GetShouldAutoRefresh()
    {
      if (this.configurationService.TryGetBooleanValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameShouldAutoRefresh, out bool shouldAutoRefresh))
      {
        return shouldAutoRefresh;
      }

      return DefaultShouldAutoRefresh;
    }

    /// <summary>
    /// Register the default settings with the <see cref="IConfigurationService"/>.
    /// </summary>
    public void RegisterDefaultSettings()
    {
      // The interval default is stored in seconds, the same unit
      // GetAutoRefreshInterval reads.
      this.configurationService.RegisterDefaultValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameAutoRefreshInterval, (int)this.defaultAutoRefreshInterval.TotalSeconds);
      this.configurationService.RegisterDefaultValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameShouldAutoRefresh, DefaultShouldAutoRefresh);
      this.configurationService.RegisterDefaultValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameFilterLimit, this.defaultFilterLimit);
    }

    /// <summary>
    /// Removes a pinned session from the settings.
    /// </summary>
    /// <param name="identifier">The identifier of the pinned session settings to remove.</param>
    public void RemovePinnedSession(string identifier)
    {
      this.configurationService.RemoveInstance(
        Resources.SettingsCategorySessionBrowser,
        Resources.SettingsSubCategoryPinnedSessions,
        Resources.SettingNamePinnedSessionsIdentifiers,
        identifier);
    }

    /// <summary>
    /// Saves any pending configuration changes.
    /// </summary>
    public void SaveChanges()
    {
      // Writes made through the setters are persisted only when this is called.
      this.configurationService.SaveChanges();
    }

    /// <summary>
    /// Sets how often the session browser should automatically refresh the list.
    /// </summary>
    /// <param name="timeSpan">How often the session browser should automatically refresh the list.</param>
    public void SetAutoRefreshInterval(TimeSpan timeSpan)
    {
      // TotalSeconds is truncated to an int, so 90.7 seconds is stored and read back as 90. The
      // event still carries the untruncated TimeSpan.
      if (this.configurationService.WriteValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameAutoRefreshInterval, (int)timeSpan.TotalSeconds))
      {
        // The change event is raised only when the configuration service reports that the write
        // took effect.
        OnAutoRefreshIntervalChanged(timeSpan);
      }
    }

    /// <summary>
    /// Sets the associated setting for the selected data sources.
    /// </summary>
    public void SetDataSourceForSetting(string settingName, IEnumerable<string> settingValues)
    {
      // Values are joined in enumeration order with the separator only between items; for example,
      // ["a", "b"] becomes "a|b" and an empty sequence becomes "".
      StringBuilder settingValue = new StringBuilder();
      foreach (String eachSettingValue in settingValues)
      {
        if (settingValue.Length > 0)
        {
          settingValue.Append(SelectedDataSourcesSeparator);
        }
        settingValue.Append(eachSettingValue);
      }
      this.configurationService.WriteValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryDataSources, settingName, settingValue.ToString(), true);
    }

    /// <summary>
    /// Sets the configuration for the session browser filter.
    /// </summary>
    /// <param name="state">The configuration for the session browser filter.</param>
    public void SetFilterConfiguration(FilterControllerRationalState state)
    {
      // Serialized with the same serializer that GetFilterConfiguration uses to read it back, so
      // the two formats must stay in step.
      var serializedState = this.serializer.Serialize(state);
      var path = Resources.FilterStateConfigurationPath.Split('/');
      this.configurationService.WriteValue(path[0], path[1], path[2], serializedState);
    }

    /// <summary>
    /// Set the limit for how many sessions can be loaded.
    /// </summary>
    public void SetFilterLimit(int limit)
    {
      // FilterLimitChanged is raised only when the write reports success.
      if (this.configurationService.WriteValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameFilterLimit, limit))
      {
        OnFilterLimitChanged(limit);
      }
    }

    /// <summary>
    /// Sets the configuration for the session browser folder favouriting.
    /// </summary>
    /// <param name="state">The configuration for the session browser folder favouriting</param>
    public void SetFolderFavouriteControllerSerializedState(FolderFavouriteControllerSerializedState state)
    {
      // The value is written to the same three-part path that
      // GetFolderFavouriteControllerSerializedState reads from.
      var serializedState = this.serializer.Serialize(state);
      var path = Resources.FolderFavouriteStateConfigurationPath.Split('/');
      this.configurationService.WriteValue(path[0], path[1], path[2], serializedState);
    }

    /// <summary>
    /// Sets whether or not to load associates
    /// </summary>
    public void SetLoadAssociates(bool loadAssociates)
    {
      this.configurationService.WriteValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryLoadAssociates, Resources.SettingLoadAssociates, loadAssociates);
    }

    /// <summary>
    /// Sets whether or not to pin/save the live session workspace view.
    /// </summary>
    public void SetPinLiveSessionsEnabled(bool enabled)
    {
      this.configurationService.WriteValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryPinnedSessions, Resources.SettingPinLiveSessions, enabled);
    }

    /// <summary>
    /// Sets the "recorder location" for the studio.
    /// </summary>
    /// <param name="recorderLocation">The location where the recorders are installed.</param>
    public void SetRecorderLocation(string recorderLocation)
    {
      // This writes the shared platform workbook setting that GetRecorderLocation reads.
      this.configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRecorderLocation, recorderLocation);
    }

    /// <summary>
    /// Sets the data source tab index for history
    /// </summary>
    public void SetSelectedDataSourceTabIndex(int selectedIndex)
    {
      // Writes the same key as WriteSelectedDataSourceTabIndex, so both methods set one value.
      this.configurationService.WriteValue(Resources.SettingsCategorySessionBrowser, Resources.SettingsSubCategoryHistory, Resources.SettingSelectedDataSourceTabIndex, selectedIndex);
    }

    /// <summary>
    /// Sets the limit for how many sessions can be loaded in a single query.
    /// </summary>
    /// <param name="limit">The session query limit.</param>
    public void SetSessionQueryLimit(int limit)
    {
      // The session query limit is held by the performance settings provider, not by this
      // configuration section.
      this.performanceSettingsProvider.SetSessionQueryLimit(limit);
    }

    /// <summary>
    /// Sets whether or not the session browser should automatically refresh the list.
    /// </summary>
    /// <param name="shouldAutoRefresh">Whether or not the session browser should automatically refresh the list.</param>
    public void SetShouldAutoRefresh(bool shouldAutoRefresh)
    {
      // ShouldAutoRefreshChanged is raised only when the write reports success.
      if (this.configurationService.WriteValue("Plugins", Resources.SettingsSubCategorySessionBrowser, Resources.SettingNameShouldAutoRefresh, shouldAutoRefresh))
      {
        OnShouldAutoRefreshChanged(shouldAutoRefresh);
      }
    }

    /// <summary>
    /// Writes a column detail setting to the configuration service.
    /// </summary>
    /// <param name="settingName">Setting name to assign the value to.</param>
    /// <param name="columnName">The column instance the setting belongs to.</param>
    /// <param name="value">Value for the setting.</param>
    public void WriteColumnDetailSetting(string settingName, string columnName, string value)
    {
      // Column settings are grouped per column instance. GetColumnInstanceNames lists those
      // instances, and GetColumnDetailSettings reads one of them back.
      this.configurationService.WriteInstanceValue(
        Resources.SettingsCategorySessionBrowser,
        Resources.SettingsSubCategoryLayout,
        Resources.SettingColumnDetails,
        columnName,
        settingName,
        value);
    }

    /// <summary>
    /// Writes the configuration for selected data source tab index.
    /// </summary>
    /// <param name="index">the configuration</param>
    public void WriteSelectedDataSourceTabIndex(int index)
    {
      // Same key as SetSelectedDataSourceTabIndex.
      this.configurationService.WriteValue(
        Resources.SettingsCategorySessionBrowser,
        Resources.SettingsSubCategoryHistory,
        Resources.SettingSelectedDataSourceTabIndex,
        index);
    }

    /// <summary>
    /// Gets the limit for how many sessions can be loaded in a single query.
    /// </summary>
    public int GetSessionQueryLimit()
    {
      return this.performanceSettingsProvider.GetSessionQueryLimit();
    }

    private void OnAutoRefreshIntervalChanged(TimeSpan autoRefreshInterval)
    {
      this.AutoRefreshIntervalChanged?.Invoke(this, new ValueChangedEventArgs<TimeSpan>(autoRefreshInterval));
    }

    private void OnFilterLimitChanged(int limit)
    {
      this.FilterLimitChanged?.Invoke(this, new ValueChangedEventArgs<int>(limit));
    }

    /// <summary>
    /// On refresh, only the interval and filter limit are re-announced, read from the refreshed
    /// configuration. ShouldAutoRefreshChanged is not raised here.
    /// </summary>
    private void OnConfigurationRefreshed(object? sender, EventArgs e)
    {
      if (isDirty)
      {
        OnAutoRefreshIntervalChanged(GetAutoRefreshInterval());
        OnFilterLimitChanged(GetFilterLimit());
      }
    }

    /// <summary>
    /// On save, all three values are re-announced from the saved configuration.
    /// </summary>
    private void OnConfigurationSaved(object? sender, EventArgs e)
    {
      if (isDirty)
      {
        OnAutoRefreshIntervalChanged(GetAutoRefreshInterval());
        OnShouldAutoRefreshChanged(GetShouldAutoRefresh());
        OnFilterLimitChanged(GetFilterLimit());
      }
    }

    private void OnShouldAutoRefreshChanged(bool shouldAutoRefresh)
    {
      this.ShouldAutoRefreshChanged?.Invoke(this, new ValueChangedEventArgs<bool>(shouldAutoRefresh));
    }
  }
}
