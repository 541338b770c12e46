/*
 * Window model exposing the alarm window's two view models, one for the editor and one for the
 * summary.
 */
namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmEditorWindowModel
{
    IAlarmEditorViewModel AlarmEditorViewModel { get; }
        
    IAlarmSummaryViewModel AlarmSummaryViewModel { get; }
}
