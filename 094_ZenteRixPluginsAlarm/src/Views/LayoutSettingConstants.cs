/*
 * Holds the layout setting key constant for the alarm editor window.
 */
namespace ZenteRix.Plugins.Alarm.Views;

public static class LayoutSettingConstants
{
    public const string AlarmEditorWindow = @"AlarmEditor";

}
