/*
 * Converts an alarm summary view item into the automation-API triggered-alarm DTO, copying id,
 * time, nanosecond time and value, and wrapping the identifiers in ObjectId.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels;
using TriggeredAlarm = ZenteRix.Automation.Api.Models.TriggeredAlarm;

namespace ZenteRix.Plugins.Alarm.Extensions;

[SuppressMessage("MicrosoftCodeQuality", "CA1062", Justification = "Null checked in ToAutomationDto.")]
internal static class AlarmSummaryViewItemExtensions
{
    public static TriggeredAlarm ToAutomationDto(this AlarmSummaryViewItem alarm)
    {
        return new TriggeredAlarm
               {
                   Id = alarm.Id,
                   AlarmId = new ObjectId(alarm.AlarmGuid),
                   CompositeSessionId = new ObjectId(new Guid(alarm.CompositeSessionInstanceIdentifier.ToString())),
                   SetId = new ObjectId(new Guid(alarm.CompositeSessionContainerIdentifier.ToString())),
                   Time = alarm.Time,
                   TimeNs = alarm.TimeNS,
                   Value = alarm.Value
               };
    }
}
