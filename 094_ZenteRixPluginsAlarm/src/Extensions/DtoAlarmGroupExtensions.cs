/*
 * Rebuilds an AlarmGroup model from its stored DTO: identity and name first, then each set's
 * enabled flag, then the evaluation flags.
 */
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Models.Dtos;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class DtoAlarmGroupExtensions
{
    public static AlarmGroup ConvertToModel(this DtoAlarmGroup dto)
    {
        // An empty Guid in the DTO is replaced by a fresh Guid, so every loaded group has a
        // non-empty id.
        AlarmGroup alarmGroup = new AlarmGroup(dto.Guid == Guid.Empty ? Guid.NewGuid() : dto.Guid)
                                {
                                    Name = dto.Name
                                };
        foreach (var groupSet in dto.GroupSets)
        {
            alarmGroup.ToggleSet(groupSet.SetNumber, groupSet.Enabled);
        }

       // GroupSetsExpanded may be null and is then skipped; when present, its entries are toggled
       // after those of GroupSets.
       if (dto.GroupSetsExpanded != null)
       {
           foreach (var groupSet in dto.GroupSetsExpanded)
           {
               alarmGroup.ToggleSet(groupSet.SetNumber, groupSet.Enabled);
           }
       }

        alarmGroup.EvaluateForLive = dto.EvaluateForLive;
        alarmGroup.EvaluateForManual = dto.EvaluateForManual;
        alarmGroup.EvaluateForLoadSession = dto.EvaluateForLoadSession;

        return alarmGroup;
    }
}
