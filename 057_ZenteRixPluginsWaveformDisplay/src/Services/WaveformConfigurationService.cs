/*
 * Reads and writes the waveform plugin's settings in the host configuration service, all under the
 * "Plugins" section and the plugin description key. The constructor registers default values and
 * subscribes to the service's refresh and save events. Each setter writes through and marks the
 * settings dirty; the next refresh or save reads back the grid-scrolling, hide-cursor and
 * maximum-parameter values, raises their change events once, and clears the flag. A save also
 * raises the event-tracking and date-notation saved events whether or not anything was set.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.WaveformDisplay.Services
{
  internal sealed class WaveformConfigurationService : IWaveformConfigurationService
  {
    /// <summary>
    /// Key held as a literal here, while the other keys come from the resources.
    /// </summary>
    private const string ConfigurationEventTrackingDefinition = "EventTrackingDefinition";
    private const bool DefaultHideCursorWhenDraggingWaveformCursor = false;
    private const bool DefaultGridScrolling = true;
    private const int DefaultMaximumNumberOfParamters = 100;
    private const string DefaultGearChangeEvent = "";
    private readonly IConfigurationService configurationService;

    /// <summary>
    /// Set by every setter and cleared once the change events fire, so refreshes or saves with no
    /// local writes raise no change events.
    /// </summary>
    private bool isDirty;

    public WaveformConfigurationService(IConfigurationService configurationService)
    {
      this.configurationService = configurationService;
      RegisterDefaultWaveformConfigurations();
      this.configurationService.ConfigurationRefreshed += OnConfigurationRefreshed;
      this.configurationService.ConfigurationSaved += OnConfigurationSaved;
      isDirty = false;
    }

    /// <summary>
    /// The saved events carry no value, so subscribers read it back through the getters; the
    /// changed events carry the value read from configuration at refresh or save time.
    /// </summary>
    public event EventHandler EventTrackingDefinitionSaved;

    public event EventHandler DateNotationSaved;

    public event EventHandler<ValueChangedEventArgs<bool>> GridScrollEnableChanged;

    public event EventHandler<ValueChangedEventArgs<bool>> HideCursorWhenDraggingWaveformCursorChanged;

    public event EventHandler<ValueChangedEventArgs<int>> MaximumNumberOfParamtersChanged;

    public string GetEventTrackingDefinition()
    {
      configurationService.TryGetStringValue("Plugins", Resources.PluginDescription, ConfigurationEventTrackingDefinition, out var eventTrackingDefinition);
      // A null or empty stored value comes back as string.Empty, so callers never receive null.
      if (!string.IsNullOrEmpty(eventTrackingDefinition))
      {
        return eventTrackingDefinition;
      }

      return string.Empty;
    }

    public StatisticLevel GetContextMenuAndKeyShortcutStatisticLevel()
    {
      configurationService.TryGetStringValue("Plugins", Resources.PluginDescription, Resources.ConfigurationContextMenuAndKeyShortcutStatisticLevelText, out var currentValue);

      if (string.IsNullOrEmpty(currentValue))
      {
        return StatisticLevel.PrimarySession;
      }

      // Matching is exact and case-sensitive against the enum names: "AllSessions" gives
      // AllSessions, while "allsessions", an empty value or any other text falls back to
      // PrimarySession.
      if (currentValue.Equals(StatisticLevel.ParameterSet.ToString()))
      {
        return StatisticLevel.ParameterSet;
      }

      if (currentValue.Equals(StatisticLevel.AllSessions.ToString()))
      {
        return StatisticLevel.AllSessions;
      }

      return StatisticLevel.PrimarySession;
    }

    public DateNotation GetDateNotation()
    {
      configurationService.TryGetStringValue("Plugins", Resources.PluginDescription, Resources.ConfigurationDateNotation, out var currentValue);

      if (!string.IsNullOrEmpty(currentValue))
      {
        // Only the exact text "DayNumber" selects DayNumber; any other non-empty value means Date,
        // and an empty value falls back to DayNumber, matching the registered default.
        return currentValue == DateNotation.DayNumber.ToString() ? DateNotation.DayNumber : DateNotation.Date;
      }

      return DateNotation.DayNumber;
    }

    public bool GetGridScrollingEnabled()
    {
      // The Try result is ignored, so the returned value is whatever the out parameter holds after
      // the call, including when the key cannot be read.
      configurationService.TryGetBooleanValue("Plugins", Resources.PluginDescription, Resources.ConfigurationGridScrollingText, out var result);
      return result;
    }

    public int GetMaximumNumberOfParamters()
    {
      configurationService.TryGetInt32Value("Plugins", Resources.PluginDescription, Resources.ConfigurationMaximumNumberOfParametersText, out var value);
      return value;
    }

    public bool GetHideWindowsCursorWhenDraggingWaveformCursor()
    {
      configurationService.TryGetBooleanValue("Plugins", Resources.PluginDescription, Resources.ConfigurationHideCursorWhenDraggingWaveformText, out var value);
      return value;
    }

    public bool GetOverrideContextMenuAndKeyShortcutStatisticLevel()
    {
      configurationService.TryGetBooleanValue("Plugins", Resources.PluginDescription, Resources.ConfigurationOverrideStatisticChoiceWithRefCursorText, out var value);
      return value;
    }

    /// <summary>
    /// The getter recognises only the names ParameterSet and AllSessions; any other string reads
    /// back as PrimarySession.
    /// </summary>
    public void SetContextMenuAndKeyShortcutStatisticLevel(string value)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, Resources.ConfigurationContextMenuAndKeyShortcutStatisticLevelText, value, true);
      isDirty = true;
    }

    public void SetEventTrackingDefinition(string eventTrackingDefinition)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, ConfigurationEventTrackingDefinition, eventTrackingDefinition, false);
      isDirty = true;
    }

    public void SetGridScrolling(bool value)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, Resources.ConfigurationGridScrollingText, value, true);
      isDirty = true;
    }

    /// <summary>
    /// Only "DayNumber" reads back as DayNumber; any other non-empty text reads back as Date.
    /// </summary>
    public void SetDateNotation(string updatedDateNotation)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, Resources.ConfigurationDateNotation, updatedDateNotation, true);
      isDirty = true;
    }

    public void SetMaximumNumberOfParameters(int value)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, Resources.ConfigurationMaximumNumberOfParametersText, value, false);
      isDirty = true;
    }

    public void SetHideCursorWhenDraggingWaveformCursor(bool value)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, Resources.ConfigurationHideCursorWhenDraggingWaveformText, value, true);
      isDirty = true;
    }

    public void SetOverrideContextMenuAndKeyShortcutStatisticLevel(bool value)
    {
      configurationService.WriteValue("Plugins", Resources.PluginDescription, Resources.ConfigurationOverrideStatisticChoiceWithRefCursorText, value, true);
      isDirty = true;
    }

    private void OnConfigurationRefreshed(object sender, EventArgs e)
    {
      // Any setter marks the state dirty, so all three change events fire together even when only
      // an unrelated setting such as the date notation was written, and even when the values did
      // not change.
      if (isDirty)
      {
        OnHideCursorWhenDraggingWaveformCursor(GetHideWindowsCursorWhenDraggingWaveformCursor());
        OnGridScrollingEnabledChanged(GetGridScrollingEnabled());
        OnMaximumNumberOfParamtersChanged(GetMaximumNumberOfParamters());
        isDirty = false;
      }
    }

    private void OnConfigurationSaved(object sender, EventArgs e)
    {
      if (isDirty)
      {
        OnHideCursorWhenDraggingWaveformCursor(GetHideWindowsCursorWhenDraggingWaveformCursor());
        OnGridScrollingEnabledChanged(GetGridScrollingEnabled());
        OnMaximumNumberOfParamtersChanged(GetMaximumNumberOfParamters());
        isDirty = false;
      }

      // These two fire on every save, dirty or not.
      OnEventTrackingDefinitionConfigurationSaved();
      OnDateNotationConfigurationSaved();
    }

    private void OnEventTrackingDefinitionConfigurationSaved()
    {
      // With no subscribers the null-conditional invoke does nothing.
      EventTrackingDefinitionSaved?.Invoke(this, EventArgs.Empty);
    }

    private void OnDateNotationConfigurationSaved()
    {
      DateNotationSaved?.Invoke(this, EventArgs.Empty);
    }

    private void OnGridScrollingEnabledChanged(bool value)
    {
      GridScrollEnableChanged?.Invoke(this, new ValueChangedEventArgs<bool>(value));
    }

    private void OnHideCursorWhenDraggingWaveformCursor(bool value)
    {
      HideCursorWhenDraggingWaveformCursorChanged?.Invoke(this, new ValueChangedEventArgs<bool>(value));
    }

    private void OnMaximumNumberOfParamtersChanged(int value)
    {
      MaximumNumberOfParamtersChanged?.Invoke(this, new ValueChangedEventArgs<int>(value));
    }

    private void RegisterDefaultWaveformConfigurations()
    {
      // Defaults cover five keys; the statistic-level and override keys get none here, so their
      // getters fall back to PrimarySession and to whatever TryGetBooleanValue leaves in its out
      // parameter.
      configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription, Resources.ConfigurationHideCursorWhenDraggingWaveformText, DefaultHideCursorWhenDraggingWaveformCursor, false);
      configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription, Resources.ConfigurationGridScrollingText, DefaultGridScrolling, false);
      configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription, ConfigurationEventTrackingDefinition, string.Empty, false);
      configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription, Resources.ConfigurationMaximumNumberOfParametersText, DefaultMaximumNumberOfParamters, false);
      configurationService.RegisterDefaultValue("Plugins", Resources.PluginDescription, Resources.ConfigurationDateNotation, DateNotation.DayNumber.ToString(), false);
    }
  }
}
