/*
 * Declares buffering of alarm summaries: an event reports each added summary, and methods clear
 * the summaries or return the recently buffered ones.
 */
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSummaryService
{
    event EventHandler <AlarmSummaryAddedEventArgs> AlarmSummaryAdded;
    void ClearAlarmSummaries();
    IList<AlarmSummaryViewItem> GetRecentlyBufferedAlarmSummaries();
}
