/*
 * Declares placing a marker for triggered alarm data, starting at a given marker time.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSetMarkerService
{
    void SetMarker([NotNull] AlarmTriggeredData data, long markerStartTime);
}
