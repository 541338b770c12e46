/*
 * Maps the plugin condition type to the automation-API condition type; only Parameter and Event
 * are handled.
 */
using DtoEnum=ZenteRix.Automation.Api.Enums;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class ConditionTypeExtensions
{
    /// <summary>
    /// Any other value throws ArgumentOutOfRangeException with the value attached.
    /// </summary>
    public static DtoEnum.AlarmConditionType ToAutomationDto(this ConditionType conditionType)
    {
        return conditionType switch
               {
                   ConditionType.Parameter => DtoEnum.AlarmConditionType.Parameter,
                   ConditionType.Event => DtoEnum.AlarmConditionType.Event,
                   _ => throw new ArgumentOutOfRangeException(nameof(conditionType), conditionType, null)
               };
    }
}
