/*
 * Builds the automation-API Alarm DTO from an alarm info's definition, copying its settings and
 * converting enums and conditions through the other ToAutomationDto extensions. The conditions go
 * into an array with the primary condition first and an optional secondary condition second.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

[SuppressMessage("MicrosoftCodeQuality", "CA1062", Justification = "Null checked in ToAutomationDto.")]
internal static class AlarmInfoExtensions
{
    public static Automation.Api.Models.Alarm ToAutomationDto(this AlarmInfo alarmInfo)
    {
        List<AlarmConditionBase> alarmConditionBases = [];
        var primaryCondition = alarmInfo.AlarmDefinition.PrimaryCondition.ToAutomationDto();
        alarmConditionBases.Add(primaryCondition);
        var logicType = alarmInfo.AlarmDefinition.SecondaryCondition.LogicOperatorType;
        // The secondary condition is added only when a logic operator is set and the primary
        // condition is not an event condition. An event alarm therefore always sends exactly one
        // condition, whatever its secondary settings hold.
        if (logicType != LogicOperatorType.None && primaryCondition.ConditionType != Automation.Api.Enums.AlarmConditionType.Event)
        {
            var secondaryCondition = alarmInfo.AlarmDefinition.SecondaryCondition.ToAutomationDto();
            alarmConditionBases.Add(secondaryCondition);
        }
        
        // Resets the logic operator to None for event alarms, so the DTO never pairs a lone event
        // condition with an And, Or or Xor operator left over in the definition.
        if (primaryCondition.ConditionType == Automation.Api.Enums.AlarmConditionType.Event)
            logicType = LogicOperatorType.None;

        // The group and alarm Guids are wrapped in ObjectId, and the comment is copied raw, with
        // any #n placeholders left unexpanded.
        return new Automation.Api.Models.Alarm
               {
                   AudioWarning = alarmInfo.AlarmDefinition.AudioWarningType.ToAutomationDto(),
                   Comment = alarmInfo.AlarmDefinition.Comment,
                   Conditions = alarmConditionBases.ToArray(),
                   GroupId = new ObjectId(alarmInfo.AlarmDefinition.GroupGuid),
                   Id = new ObjectId(alarmInfo.AlarmDefinition.Guid),
                   EvaluateForLive = alarmInfo.AlarmDefinition.EvaluateForLive,
                   EvaluateForLoadSession = alarmInfo.AlarmDefinition.EvaluateForLoadSession,
                   EvaluateForManual = alarmInfo.AlarmDefinition.EvaluateForManual,
                   Log = alarmInfo.AlarmDefinition.Log,
                   LogicOperatorType = logicType.ToAutomationDto(),
                   Name = alarmInfo.AlarmDefinition.Name,
                   PopUp = alarmInfo.AlarmDefinition.PopUp,
                   Priority = alarmInfo.AlarmDefinition.Priority.ToAutomationDto(),
                   RaiseEvent = alarmInfo.AlarmDefinition.RaiseEvent,
                   RaiseMarker = alarmInfo.AlarmDefinition.RaiseMarker,
                   ReTriggerPeriod = alarmInfo.AlarmDefinition.ReTriggerPeriod,
                   SuspendOnFirstOccurrence = alarmInfo.AlarmDefinition.SuspendOnFirstOccurrence,
                   TriggerPeriod = alarmInfo.AlarmDefinition.TriggerPeriod,
                   Warn = alarmInfo.AlarmDefinition.Warn
               };
    }
}
