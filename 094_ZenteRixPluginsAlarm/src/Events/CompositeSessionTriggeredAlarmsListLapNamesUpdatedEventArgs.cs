/*
 * Event data naming, by composite session identifier, the session whose triggered-alarm list lap
 * names were updated; it is set once at construction.
 */
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Plugins.Alarm.Events;

internal sealed class CompositeSessionTriggeredAlarmsListLapNamesUpdatedEventArgs : EventArgs
{
    public CompositeSessionTriggeredAlarmsListLapNamesUpdatedEventArgs(CompositeSessionIdentifier compositeSessionIdentifier)
    {
        CompositeSessionIdentifier = compositeSessionIdentifier;
    }

    public CompositeSessionIdentifier CompositeSessionIdentifier { get; }
}
