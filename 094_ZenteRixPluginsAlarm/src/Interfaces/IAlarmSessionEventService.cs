/*
 * Declares raising a session event for an alarm definition on a composite session within its
 * container, at a given timestamp.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSessionEventService
{
    void RaiseEvent(AlarmDefinition alarmDefinition, CompositeSessionContainerIdentifier containerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier, long timestamp);
}
