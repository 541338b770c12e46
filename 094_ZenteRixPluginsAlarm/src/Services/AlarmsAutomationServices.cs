using System;
using System.Linq;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.EventArgs;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Plugins.Alarm.Events;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ModelsAlarm = ZenteRix.Automation.Api.Models.Alarm;

namespace ZenteRix.Plugins.Alarm.Services;

/// <summary>
/// Service internally exposed by the Alarms Plugin to the Automation Api
/// so that automation can work with it.
/// </summary>
internal class AlarmsAutomationServices : IAlarmsAutomationServices
{
    /// <inheritdoc />
    public AlarmsAutomationServices(
        IAlarmSummaryService   alarmSummaryService,
        IAlarmSummaryViewModel alarmSummaryViewModel,
        IAlarmInfoStore        alarmInfoStore)
    {
        this.alarmSummaryViewModel = alarmSummaryViewModel;
        this.alarmInfoStore        = alarmInfoStore;
        // The subscription lives as long as the summary service and is never removed, so this
        // instance stays reachable through it.
        alarmSummaryService.AlarmSummaryAdded += this.AlarmSummaryAdded;
    }

    /// <inheritdoc />
    public event EventHandler<IAlarmTriggeredEventArgs> AlarmTriggered;

    /// <inheritdoc />
    public ModelsAlarm GetAlarm(ObjectId objectId)
    {
        // An unknown id gives null rather than an exception.
        return this.alarmInfoStore.TryGetById(objectId.Id, out AlarmInfo alarm)
            ? alarm.ToAutomationDto()
            : null;
    }

    /// <inheritdoc />
    public ModelsAlarm[] GetAlarms()
    {
        // The DTO array is sized from the element count read once, so the loop assumes the store
        // does not change size while it runs.
        var alarms = this.alarmInfoStore.Elements;
        var alarmsDto = new ModelsAlarm[alarms.Count];
        for (int i = 0; i < alarms.Count; i++)
        {
            alarmsDto[i] = alarms[i].ToAutomationDto();
        }

        return alarmsDto;
    }

    /// <inheritdoc />
    public TriggeredAlarm[] GetTriggeredAlarms()
    {
        // Triggered alarms are taken from the summary view items, so they match what the summary
        // view currently holds.
        return this.alarmSummaryViewModel.AlarmSummaryViewItems.Select(d => d.ToAutomationDto()).ToArray();
    }

    /// <summary>
    /// Handler of the alarm summary added event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event data.</param>
    private void AlarmSummaryAdded(object sender, AlarmSummaryAddedEventArgs e)
    {
        // Each new summary item is converted and raised to automation; with no subscribers nothing
        // is built beyond the null check.
        this.AlarmTriggered?.Invoke(this, new AlarmTriggeredEventArgs(e.AlarmSummaryViewItem.ToAutomationDto()));
    }

    /// <summary>
    /// Store containing the AlarmInfo.
    /// </summary>
    private readonly IAlarmInfoStore alarmInfoStore;

    /// <summary>
    /// View model for the alarm summary view.
    /// </summary>
    private readonly IAlarmSummaryViewModel alarmSummaryViewModel;
}
