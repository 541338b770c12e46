/*
 * Maps the six comparison operators of a parameter condition onto the automation-API operator
 * enum, case by case, matching identical names.
 */
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class OperatorTypeExtensions
{
    /// <summary>
    /// Any other value, such as an out-of-range cast, throws ArgumentOutOfRangeException, which
    /// AlarmConditionExtensions lets propagate for parameter conditions.
    /// </summary>
    public static AlarmOperatorType ToAutomationDto(this OperatorType type)
    {
        switch (type)
        {
            case OperatorType.Equals:
                return AlarmOperatorType.Equals;
            case OperatorType.NotEquals:
                return AlarmOperatorType.NotEquals;
            case OperatorType.LessThan:
                return AlarmOperatorType.LessThan;
            case OperatorType.EqualsOrLessThan:
                return AlarmOperatorType.EqualsOrLessThan;
            case OperatorType.EqualsOrGreaterThan:
                return AlarmOperatorType.EqualsOrGreaterThan;
            case OperatorType.GreaterThan:
                return AlarmOperatorType.GreaterThan;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
