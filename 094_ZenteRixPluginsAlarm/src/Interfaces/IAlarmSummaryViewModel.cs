/*
 * Declares the summary view model, which holds summary items in a deferred-notification collection
 * and selects the item matching the given triggered data; that data may be null.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSummaryViewModel
{
    DeferredNotificationObservableCollection<AlarmSummaryViewItem> AlarmSummaryViewItems { get; }
 
    void SelectItem([CanBeNull] IAlarmTriggeredData triggeredData);
}
