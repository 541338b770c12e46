/*
 * Store of alarm infos that raises build status notifications and offers Try-style lookups by id
 * or by alarm definition.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmInfoStore : IStore<AlarmInfo>
{
    event EventHandler<AlarmInfo> BuildStatusChanged;

    bool TryGetById([NotNull] Guid id, out AlarmInfo alarmInfo);

    bool TryGetByAlarmDefinition([NotNull] AlarmDefinition alarmDefinition, out AlarmInfo alarmInfo);
}
