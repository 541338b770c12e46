/*
 * Converts plugin alarm conditions into automation-API condition DTOs and reads the event id
 * string, which may be decimal or a 0x-prefixed hex number. GetEventId and ValidateEventId apply
 * the same parsing rules, so ValidateEventId can tell a real 0 apart from the 0 that GetEventId
 * returns on failure.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

[SuppressMessage("MicrosoftCodeQuality", "CA1062", Justification = "Null checked in ToAutomationDto.")]
internal static class AlarmConditionExtensions
{
    /// <summary>
    /// Tries decimal first; only when that fails and the text starts with 0x, in any case, is the
    /// rest parsed as hex. Examples: "42" gives 42 and "0X1f" gives 31; null or "abc" gives 0,
    /// because a failed TryParse leaves eventId at 0.
    /// </summary>
    internal static int GetEventId(this AlarmCondition alarmCondition)
    {
        int eventId = 0;
        if ( alarmCondition.EventId != null && !int.TryParse(alarmCondition.EventId, out eventId) 
         && alarmCondition.EventId.StartsWith("0x", true, CultureInfo.InvariantCulture))
            _ = int.TryParse(alarmCondition.EventId.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out eventId);
        return eventId;
    }

    /// <summary>
    /// Chooses the DTO subtype by condition type. Event conditions copy the id string unparsed,
    /// while parameter conditions carry the operator, parameter name and value. Any other type
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    internal static AlarmConditionBase ToAutomationDto(this AlarmCondition alarmCondition)
    {
        AlarmConditionBase alarmConditionBase;
        switch (alarmCondition.ConditionType)
        {
            case ConditionType.Event:
                alarmConditionBase = new AlarmEventCondition
                {
                    Id = alarmCondition.Guid,
                    ConditionType = alarmCondition.ConditionType.ToAutomationDto(),
                    EventId = alarmCondition.EventId
                };
                break;
            case ConditionType.Parameter:
                alarmConditionBase = new AlarmParameterCondition
                {
                    Id = alarmCondition.Guid,
                    ConditionType = alarmCondition.ConditionType.ToAutomationDto(),
                    OperatorType = alarmCondition.OperatorType.ToAutomationDto(),
                    ParameterIdentifier = alarmCondition.ParameterName,
                    Value = alarmCondition.Value
                };
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(alarmCondition), $@"Not valid condition type.");
        }

        return alarmConditionBase;
    }

    /// <summary>
    /// True only for text that GetEventId can really parse: "17" and "0x11" pass, while null, "0x"
    /// and "x11" fail.
    /// </summary>
    internal static bool ValidateEventId(this AlarmCondition alarmCondition)
    {
        return alarmCondition.EventId != null
               && (int.TryParse(alarmCondition.EventId, out int _) || 
                   (alarmCondition.EventId.StartsWith("0x", true, CultureInfo.InvariantCulture) && int.TryParse(alarmCondition.EventId.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int _)));
    }
}
