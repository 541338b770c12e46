using ZenteRix.Api;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Interfaces;

/// <summary>
/// Status bar view model: the warnings shown and their count.
/// </summary>
internal interface IAlarmStatusBarViewModel
{
    DeferredNotificationObservableCollection<AlarmStatusBarViewItem> ViewItems { get; }

    int WarningCount { get; }
}
