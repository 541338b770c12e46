/*
 * Contract that creates a new alarm definition in a given non-null group.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmDefinitionFactory
{
    AlarmDefinition Create([NotNull] AlarmGroup alarmGroup);
}
