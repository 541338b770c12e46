/*
 * Contract for queuing and deleting builds of alarm definitions; both calls need a non-null
 * definition.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmBuildService
{
    void DeleteBuild([NotNull] AlarmDefinition alarmDefinition);

    void EnqueueBuild([NotNull] AlarmDefinition alarmDefinition);
}
