/*
 * Event data carrying one added alarm summary view item, set once in the constructor and read-only
 * afterwards.
 */
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Events;

internal sealed class AlarmSummaryAddedEventArgs : EventArgs
{
    public AlarmSummaryAddedEventArgs(AlarmSummaryViewItem alarmSummaryViewItem)
    {
        AlarmSummaryViewItem = alarmSummaryViewItem;
    }

    public AlarmSummaryViewItem AlarmSummaryViewItem { get; }
}
