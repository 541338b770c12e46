/*
 * Holds the alarm editor view model and the alarm summary view model given to its constructor, so
 * a single window object exposes both to its view.
 */
namespace ZenteRix.Plugins.Alarm.ViewModels
{
    using Interfaces;

    internal sealed class AlarmEditorWindowModel : IAlarmEditorWindowModel
    {
        public AlarmEditorWindowModel(IAlarmEditorViewModel alarmEditorViewModel, IAlarmSummaryViewModel alarmSummaryViewModel)
        {
            this.AlarmEditorViewModel = alarmEditorViewModel;
            this.AlarmSummaryViewModel = alarmSummaryViewModel;
        }
        public IAlarmEditorViewModel AlarmEditorViewModel { get; }

        public IAlarmSummaryViewModel AlarmSummaryViewModel { get; }
    }
}
