/*
 * Maps each of the seven plugin logic operators (None, And, AndNot, Or, OrNot, Xor and XorNot)
 * one-to-one onto the automation-API operator enum value of the same name.
 */
using DtoEnum = ZenteRix.Automation.Api.Enums;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class LogicOperatorTypeExtensions
{
    /// <summary>
    /// Values outside these seven throw ArgumentOutOfRangeException; AlarmInfoExtensions resets
    /// event alarms to None before calling this.
    /// </summary>
    public static DtoEnum.AlarmLogicOperatorType ToAutomationDto(this LogicOperatorType operatorType)
    {
        return operatorType switch
               {
                   LogicOperatorType.And => DtoEnum.AlarmLogicOperatorType.And,
                   LogicOperatorType.AndNot => DtoEnum.AlarmLogicOperatorType.AndNot,
                   LogicOperatorType.None => DtoEnum.AlarmLogicOperatorType.None,
                   LogicOperatorType.Or => DtoEnum.AlarmLogicOperatorType.Or,
                   LogicOperatorType.OrNot => DtoEnum.AlarmLogicOperatorType.OrNot,
                   LogicOperatorType.Xor => DtoEnum.AlarmLogicOperatorType.Xor,
                   LogicOperatorType.XorNot => DtoEnum.AlarmLogicOperatorType.XorNot,
                   _ => throw new ArgumentOutOfRangeException(nameof(operatorType), operatorType, null)
               };
    }
}
