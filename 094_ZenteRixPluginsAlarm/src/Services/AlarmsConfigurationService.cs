/*
 * Stores alarm and group entries in the configuration service under the "Plugins" section and the
 * alarm options menu name, in a subsection named by the source's friendly string plus "Alarms" or
 * "Groups". Each entry is an instance named by its identifier, and each property is a separate
 * string value inside it. Loading lists the instance names of a subsection, reads each instance's
 * settings dictionary and converts single keys back to typed values. Saving writes every property
 * one value at a time, and removal deletes whole instances by identifier. The subsection and key
 * names used for writing have to match the ones used for reading, or saved entries are not found
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Services;

/// <summary>
/// Implementation of the alarm configuration service.
/// </summary>
internal sealed class AlarmsConfigurationService : IAlarmsConfigurationService
{
    /// <inheritdoc />
    public AlarmsConfigurationService(IConfigurationService configurationService, ILogger logger)
    {
        this.configurationService = configurationService;
        this.logger = logger;
    }

    /// <inheritdoc />
    public bool LoadAlarms(AlarmSourceType source, out IList<AlarmUserConfigItem> alarms)
    {
        // The list is assigned before any read, so a caller gets an empty non-null list even when
        // false is returned.
        alarms = [];

        IEnumerable<string> alarmIdentifiers = default;
        // Only a failure to list the instance names makes the method return false; an instance
        // that cannot be read is logged and skipped below, so true can come back with a partial
        // list.
        if (!this.configurationService.TryGetInstanceNames("Plugins",
                                                           Resources.AlarmOptionsMenuName,
                                                           source.ToFriendlyString() + Alarms,
                                                           out alarmIdentifiers))
        {
            this.logger.Warning($"Failed to read {source} Alarms from configuration file.");
            return false;
        }

        IDictionary<string, string> values = default;
        foreach (string alarmIdentifier in alarmIdentifiers)
        {
            if (!this.configurationService.TryGetInstanceSettings("Plugins",
                                                                  Resources.AlarmOptionsMenuName,
                                                                  source.ToFriendlyString() + Alarms,
                                                                  alarmIdentifier,
                                                                  out values))
            {
                this.logger.Warning("Failed to read Alarm " + alarmIdentifier + " from configuration file.");
                continue;
            }

            // A key missing from the dictionary yields default(T) through GetSettingValue:
            // Guid.Empty for identifiers, the enum's zero value for the source and false for each
            // flag. An instance with no keys at all is still added with those values.
            alarms.Add(new AlarmUserConfigItem(
                           this.GetSettingValue<Guid>(values, Resources.SettingsAlarmIdentifier), this.GetSettingValue<Guid>(values, Resources.SettingsGroupIdentifier),
                           this.GetSettingValue<AlarmSourceType>(values, Resources.SettingsSource), this.GetSettingValue<bool>(values, Resources.SettingsEvaluateForManual),
                           this.GetSettingValue<bool>(values, Resources.SettingsEvaluateForLive), this.GetSettingValue<bool>(values, Resources.SettingsEvaluateForLoadSession)));
        }

        return true;
    }

    /// <inheritdoc />
    public bool LoadGroups(AlarmSourceType source, out IList<GroupUserConfigItem> groups)
    {
        // As in LoadAlarms, groups starts empty so that the false path still hands back a usable
        // list.
        groups = [];

        IEnumerable<string> groupIdentifiers = default;
        if (!this.configurationService.TryGetInstanceNames("Plugins",
                                                           Resources.AlarmOptionsMenuName,
                                                           source.ToFriendlyString() + Groups,
                                                           out groupIdentifiers))
        {
            this.logger.Warning($"Failed to read {source} Groups from configuration file.");
            return false;
        }

        IDictionary<string, string> values = default;
        foreach (string groupIdentifier in groupIdentifiers)
        {
            if (!this.configurationService.TryGetInstanceSettings("Plugins",
                                                                  Resources.AlarmOptionsMenuName,
                                                                  source.ToFriendlyString() + Groups,
                                                                  groupIdentifier,
                                                                  out values))
            {
                this.logger.Warning("Failed to read Group " + groupIdentifier + " from configuration file.");
                continue;
            }

            // The group's own identifier is read from the SettingsGroupIdentifier key, the same
            // key WriteGroup uses for it. The instance name is not used as the identifier.
            groups.Add(new GroupUserConfigItem(this.GetSettingValue<Guid>(values, Resources.SettingsGroupIdentifier),
                                               this.GetSettingValue<AlarmSourceType>(values, Resources.SettingsSource),
                                               this.GetSettingValue<bool>(values, Resources.SettingsEvaluateForManual),
                                               this.GetSettingValue<bool>(values, Resources.SettingsEvaluateForLive),
                                               this.GetSettingValue<bool>(values, Resources.SettingsEvaluateForLoadSession)));
        }

        return true;
    }

    /// <inheritdoc />
    public void RemoveAlarms(AlarmSourceType source, IList<AlarmUserConfigItem> alarmUserConfigItems)
    {
        // The names must match the instance names that WriteAlarm creates from
        // item.Identifier.ToString(); otherwise RemoveInstance targets an instance that does not
        // exist.
        List<string> names = alarmUserConfigItems.Select(x => x.Identifier.ToString()).ToList();
        string settingSource = source.ToFriendlyString() + Alarms;
        this.RemoveItemValues(settingSource, names);
    }

    /// <inheritdoc />
    public void RemoveGroups(AlarmSourceType source, IList<GroupUserConfigItem> groupUserConfigItems)
    {
        List<string> names = groupUserConfigItems.Select(x => x.Identifier.ToString()).ToList();
        string settingSource = source.ToFriendlyString() + Groups;
        this.RemoveItemValues(settingSource, names);
    }

    /// <inheritdoc />
    public bool Save(AlarmSourceType source, AlarmUserConfigContent alarmFileContent)
    {
        // Groups are written before alarms. The method returns true once both loops finish, and no
        // result from the writes is checked.
        foreach (GroupUserConfigItem group in alarmFileContent.Groups)
        {
            this.WriteGroup(source.ToFriendlyString() + Groups, group);
        }

        foreach (AlarmUserConfigItem alarm in alarmFileContent.Alarms)
        {
            this.WriteAlarm(source.ToFriendlyString() + Alarms, alarm);
        }

        return true;
    }

    /// <summary>
    /// Parsing the dictionary based setting value to an object with the given type
    /// </summary>
    /// <param name="setting">Dictionary based setting</param>
    /// <param name="settingName">Name of the setting</param>
    /// <typeparam name="T">The type of the value.</typeparam>
    /// <returns>An object with the given type</returns>
    private T GetSettingValue<T>(IDictionary<string, string> setting, string settingName)
    {
        // The TypeDescriptor converter for T parses the text. For example, "True" becomes true,
        // "2" becomes the enum member with value 2, and a GUID string becomes a Guid. A missing
        // key gives default(T). A key that is present but cannot be parsed throws from
        // ConvertFromString, and that exception leaves LoadAlarms or LoadGroups instead of
        // skipping the entry.
        return setting.TryGetValue(settingName, out string settingValue)
            ? (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(settingValue)
            : default;
    }

    /// <summary>
    /// Remove the list of alarms/groups in the alarm configuration file based on their identifiers
    /// </summary>
    /// <param name="settingSource">The setting source.</param>
    /// <param name="settingNames">The identifiers of the items to remove.</param>
    private void RemoveItemValues(string     settingSource,
                                  List<string> settingNames)
    {
        // Makes one RemoveInstance call per name, in list order; an empty list removes nothing.
        settingNames.ForEach(settingName => this.configurationService.RemoveInstance("Plugins", Resources.AlarmOptionsMenuName, settingSource, settingName));
    }

    /// <summary>
    /// Writes the alarm entry to the configuration file.
    /// </summary>
    /// <param name="source">The settings source file.</param>
    /// <param name="item">The alarm file info.</param>
    private void WriteAlarm(string source, AlarmUserConfigItem item)
    {
        // The identifier is both the instance name and a stored value. LoadAlarms takes the
        // identifier from the stored value, so both must be written.
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsAlarmIdentifier, item.Identifier.ToString());
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsGroupIdentifier, item.GroupIdentifier.ToString());
        // The source is stored as its integer text, for example a value of 2 becomes "2". The enum
        // converter in GetSettingValue accepts that numeric string when it reads the value back.
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsSource, ((int)item.AlarmSource).ToString(CultureInfo.InvariantCulture));
        // bool.ToString gives "True" or "False", which the boolean converter parses back on load.
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsEvaluateForManual, item.EvaluateForManual.ToString(CultureInfo.InvariantCulture));
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsEvaluateForLive, item.EvaluateForLive.ToString(CultureInfo.InvariantCulture));
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsEvaluateForLoadSession, item.EvaluateForLoadSession.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Writes the group entry to the configuration file.
    /// </summary>
    /// <param name="source">The settings source file.</param>
    /// <param name="item">The group file info.</param>
    private void WriteGroup(string source, GroupUserConfigItem item)
    {
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsGroupIdentifier, item.Identifier.ToString());
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsSource, ((int)item.AlarmSource).ToString(CultureInfo.InvariantCulture));
        // The group flags use ToString() without a culture. Boolean text is the same "True" or
        // "False" either way, so these values round-trip like the alarm flags.
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsEvaluateForManual, item.EvaluateForManual.ToString());
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsEvaluateForLive, item.EvaluateForLive.ToString());
        this.WriteItemValue(source, item.Identifier.ToString(), Resources.SettingsEvaluateForLoadSession, item.EvaluateForLoadSession.ToString());
    }

    /// <summary>
    /// Write the given value to configuration settings.
    /// </summary>
    /// <param name="settingSource">The setting source.</param>
    /// <param name="settingName">The setting name.</param>
    /// <param name="settingKey">The setting key.</param>
    /// <param name="settingValue">The setting value.</param>
    private void WriteItemValue(string settingSource, string settingName, string settingKey, string settingValue)
    {
        // Every value lands at the same address that the load methods read: the "Plugins" section,
        // the alarm options menu name, the source subsection, the instance name and the key. The
        // final argument is passed through unchanged on every write.
        this.configurationService.WriteInstanceValue("Plugins", Resources.AlarmOptionsMenuName, settingSource, settingName, settingKey, settingValue, true);
    }

    /// <summary>
    /// The alarms configuration file source.
    /// </summary>
    private const string Alarms = "Alarms";

    /// <summary>
    /// The groups configuration file source..
    /// </summary>
    private const string Groups = "Groups";

    /// <summary>
    /// The configuration service.
    /// </summary>
    private readonly IConfigurationService configurationService;

    /// <summary>
    /// The logger.
    /// </summary>
    private readonly ILogger logger;
}
