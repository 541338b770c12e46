/*
 * Maps an alarm source type to its localized display text from the plugin resources.
 */
using System.ComponentModel;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class AlarmSourceTypeExtensions
{
    /// <summary>
    /// Primary gives the SettingsPrimary text and External the SettingsShared text; any other value
    /// throws InvalidEnumArgumentException.
    /// </summary>
    internal static string ToFriendlyString(this AlarmSourceType alarmSourceType)
    {
        return alarmSourceType switch
        {
            AlarmSourceType.Primary => Resources.SettingsPrimary,
            AlarmSourceType.External => Resources.SettingsShared,
            _ => throw new InvalidEnumArgumentException($"Invalid AlarmSourceType {alarmSourceType}")
        };
    }
}
