/*
 * Turns alarm definitions and groups into user-config items that hold only identity, source and
 * the three evaluation flags.
 */
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

public static class ModelExtensions
{
    /// <summary>
    /// A null definition still returns a new, unfilled item instead of throwing.
    /// </summary>
    internal static AlarmUserConfigItem ToDto(this AlarmDefinition alarmDefinition)
    {
        AlarmUserConfigItem dto = new AlarmUserConfigItem();
        if (alarmDefinition != null)
        {
            dto.Identifier = alarmDefinition.Guid;
            dto.GroupIdentifier = alarmDefinition.GroupGuid;
            dto.AlarmSource = alarmDefinition.AlarmSource;
            dto.EvaluateForManual = alarmDefinition.EvaluateForManual;
            dto.EvaluateForLive = alarmDefinition.EvaluateForLive;
            dto.EvaluateForLoadSession = alarmDefinition.EvaluateForLoadSession;
        }

        return dto;
    }

    /// <summary>
    /// Works like the definition overload, except that groups have no group identifier to copy; a
    /// null group also returns an unfilled item.
    /// </summary>
    internal static GroupUserConfigItem ToDto(this AlarmGroup alarmGroup)
    {
        GroupUserConfigItem dto = new GroupUserConfigItem();
        if (alarmGroup != null)
        {
            dto.Identifier = alarmGroup.Guid;
            dto.AlarmSource = alarmGroup.AlarmSource;
            dto.EvaluateForManual = alarmGroup.EvaluateForManual;
            dto.EvaluateForLive = alarmGroup.EvaluateForLive;
            dto.EvaluateForLoadSession = alarmGroup.EvaluateForLoadSession;
        }
        return dto;
    }
}
