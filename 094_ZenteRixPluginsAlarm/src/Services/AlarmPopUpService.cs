using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Plugins.Alarm.Stores;
using IDispatcher = System.Reactive.Concurrency.IScheduler;

namespace ZenteRix.Plugins.Alarm.Services;

/// <summary>
/// Implementation of alarm pop up service.
/// </summary>
internal class AlarmPopUpService : IAlarmPopUpService
{
    /// <inheritdoc />
    public AlarmPopUpService(
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        IDialogProvider              dialogProvider,
        IAlarmGroupStore             alarmGroupStore,
        IAlarmConfigurationService   alarmConfigurationService,
        ISignalBus                   signalBus)
    {
        this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
        this.dialogProvider              = dialogProvider;
        this.alarmGroupStore             = alarmGroupStore;
        this.alarmConfigurationService   = alarmConfigurationService;
        this.signalBus                   = signalBus;
        this.hasRaised                   = new UniqueStore<string>();
    }

    /// <summary>
    /// Gets or sets the popup window.
    /// </summary>
    private IWindow PopupWindow { get; set; }

    /// <inheritdoc />
    public void RaisePopUp(AlarmTriggeredData alarmTriggeredData)
    {
        // The mode is read on every call, so a change of setting applies to the next trigger
        // without rebuilding the service.
        switch (this.alarmConfigurationService.PopupWindowMode)
        {
            case PopUpMode.PerAlarm:
                this.RaisePopupPerAlarm(alarmTriggeredData);
                break;
            case PopUpMode.PerOccurrence:
                this.RaisePopupPerOccurrence(alarmTriggeredData);
                break;
            case PopUpMode.SharedPopup:
                this.RaisedSharedPopup(alarmTriggeredData);
                break;
            // Any mode value outside the three handled ones fails loudly here rather than silently
            // showing nothing.
            default: throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Gets the action of the close dialog button.
    /// </summary>
    /// <param name="alarmKey">The alarm key.</param>
    /// <returns>The close button action.</returns>
    private Action GetCloseButtonAction(string alarmKey)
    {
        // An empty key means the popup was not tracked in the raised set, so closing it has
        // nothing to release.
        return () =>
        {
            if (!string.IsNullOrEmpty(alarmKey))
            {
                this.hasRaised.Remove(alarmKey);
            }
        };
    }

    /// <summary>
    /// Gets the key for the alarm.
    /// </summary>
    /// <param name="alarmDefinition">The alarm definition.</param>
    /// <returns>The key associated with the group/alarm combination.</returns>
    private string GetKey(AlarmDefinition alarmDefinition)
    {
        // The key joins group and alarm guids in the 32-digit "N" form, so the same alarm guid in
        // two groups gives two distinct keys and shows two popups in per-alarm mode.
        return alarmDefinition.GroupGuid.ToString("N") + alarmDefinition.Guid.ToString("N");
    }

    /// <summary>
    /// Gets the text to display when the popup is raised.
    /// </summary>
    /// <param name="alarmTriggeredData">The alarm trigger data.</param>
    /// <returns>The pop up text.</returns>
    private string GetPopUpText(AlarmTriggeredData alarmTriggeredData)
    {
        var alarmDefinition = alarmTriggeredData.AlarmDefinition;

        var matchingGroup = this.alarmGroupStore.Elements.FirstOrDefault(x => x.Guid == alarmDefinition.GroupGuid);
        var groupName = matchingGroup?.Name;

        var messageBuilder = new StringBuilder();

        // A missing group shows a fixed fallback name instead of leaving a blank in the formatted
        // message.
        _ = messageBuilder.AppendLine(string.Format(Resources.AlarmPopUpMessage, groupName ?? "No group!", alarmDefinition.Name));

        if (!string.IsNullOrEmpty(alarmDefinition.Comment))
        {
            // The triggering data is passed so the comment can be filled in with values from this
            // occurrence; null data is passed on as null.
            var comment = alarmDefinition.GetFormattedComment(alarmTriggeredData.Data?.ToList());
            _ = messageBuilder.AppendLine();
            _ = messageBuilder.AppendLine($"{Resources.AlarmPopUpCommentPrefix} {comment}");
        }

        // The suspended notice is appended last and without a trailing newline, so it ends the
        // message.
        if (alarmDefinition.SuspendOnFirstOccurrence)
        {
            _ = messageBuilder.AppendLine();
            _ = messageBuilder.Append(Resources.AlarmPopUpSuspendedMessage);
        }

        return messageBuilder.ToString();
    }

    /// <summary>
    /// Gets the summary button action.
    /// </summary>
    /// <param name="alarmKey">The alarm key.</param>
    /// <returns>The action button action.</returns>
    private Action GetSummaryButtonAction(string alarmKey)
    {
        return () =>
        {
            if (!string.IsNullOrEmpty(alarmKey))
            {
                this.hasRaised.Remove(alarmKey);
            }

            // The signal is sent without awaiting, so the button handler returns at once and any
            // failure of the send is not observed here.
            _ = this.signalBus.SendAsync(new OpenSummaryView(null));
        };
    }

    /// <summary>
    /// Raises a popup according to requirements for popup per alarm.
    /// </summary>
    /// <param name="alarmTriggeredData">The alarm trigger data.</param>
    private void RaisePopupPerAlarm(AlarmTriggeredData alarmTriggeredData)
    {
        // The key is added before scheduling, on the calling thread, so a second trigger arriving
        // before the window exists is already rejected.
        var key = this.GetKey(alarmTriggeredData.AlarmDefinition);
        // Add returns false when the key is present, meaning a popup for this alarm is already
        // open or pending.
        if (!this.hasRaised.Add(key))
        {
            return;
        }

        IDispatcher dispatcher = this.dispatcherSchedulerProvider.Dispatcher;
        _ = dispatcher.Schedule(() =>
        {
            var popupWindow = this.dialogProvider
                .ShowManualMessageBox(this.GetPopUpText(alarmTriggeredData),
                                      this.GetSummaryButtonAction(key),
                                      Resources.AlarmPopUpActionButtonName,
                                      this.GetCloseButtonAction(key),
                                      null,
                                      false);

            // Removing the key when the window closes lets the next trigger of the same alarm open
            // a new popup, whichever way the window was closed.
            popupWindow.Closed += (_, _) =>
            {
                this.hasRaised.Remove(key);
            };
        });
    }

    /// <summary>
    /// Raises a popup according to requirements for popup per occurrence.
    /// </summary>
    /// <param name="alarmTriggeredData">The alarm trigger data.</param>
    private void RaisePopupPerOccurrence(AlarmTriggeredData alarmTriggeredData)
    {
        IDispatcher dispatcher = this.dispatcherSchedulerProvider.Dispatcher;
        // No key is tracked, so every occurrence opens its own window with no limit on how many
        // are open.
        _ = dispatcher.Schedule(() => this.dialogProvider
            .ShowManualMessageBox(this.GetPopUpText(alarmTriggeredData), this.GetSummaryButtonAction(string.Empty), Resources.AlarmPopUpActionButtonName));
    }

    /// <summary>
    /// Raises a popup according to requirements for shared popup.
    /// </summary>
    /// <param name="alarmTriggeredData">The alarm trigger data.</param>
    private void RaisedSharedPopup(AlarmTriggeredData alarmTriggeredData)
    {
        IDispatcher dispatcher = this.dispatcherSchedulerProvider.Dispatcher;
        // All reads and writes of the shared window happen on the dispatcher, so the null check
        // and assignment are not raced by other triggers.
        _ = dispatcher.Schedule(() =>
        {
            if (this.PopupWindow == null)
            {
                this.PopupWindow = this.dialogProvider
                    .ShowManualMessageBox(this.GetPopUpText(alarmTriggeredData), this.GetSummaryButtonAction(string.Empty), Resources.AlarmPopUpActionButtonName);
            }
            else
            {
                // An open shared window has its text replaced, so it always shows only the latest
                // trigger.
                this.dialogProvider.UpdateManualMessageContent(this.PopupWindow, this.GetPopUpText(alarmTriggeredData));
            }

            // A Closed handler is attached on every trigger, including updates, so one window can
            // hold several handlers; each only sets the field to null.
            this.PopupWindow.Closed += (_, _) =>
            {
                this.PopupWindow = null;
            };
        });
    }

    /// <summary>
    /// The alarm configuration service.
    /// </summary>
    private readonly IAlarmConfigurationService alarmConfigurationService;

    /// <summary>
    /// Alarm group store.
    /// </summary>
    private readonly IAlarmGroupStore alarmGroupStore;

    /// <summary>
    /// The dialog provider.
    /// </summary>
    private readonly IDialogProvider dialogProvider;

    /// <summary>
    /// The dispatcher scheduler provider.
    /// </summary>
    private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

    /// <summary>
    /// The alarm store containing the alarms that have been raised.
    /// </summary>
    private readonly UniqueStore<string> hasRaised;

    /// <summary>
    /// The signal bus.
    /// </summary>
    private readonly ISignalBus signalBus;
}
