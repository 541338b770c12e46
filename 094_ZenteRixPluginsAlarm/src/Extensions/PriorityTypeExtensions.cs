/*
 * Maps alarm priority High, Medium and Low to the automation-API priority enum value of the same
 * name.
 */
using DtoEnum=ZenteRix.Automation.Api.Enums;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class PriorityTypeExtensions
{
    /// <summary>
    /// Unknown values throw ArgumentOutOfRangeException instead of falling back to a default
    /// priority.
    /// </summary>
    public static DtoEnum.AlarmPriorityType ToAutomationDto(this PriorityType priority)
    {
        return priority switch
               {
                   PriorityType.High => DtoEnum.AlarmPriorityType.High,
                   PriorityType.Medium => DtoEnum.AlarmPriorityType.Medium,
                   PriorityType.Low => DtoEnum.AlarmPriorityType.Low,
                   _ => throw new ArgumentOutOfRangeException(nameof(priority), priority, null)
               };
    }
}
