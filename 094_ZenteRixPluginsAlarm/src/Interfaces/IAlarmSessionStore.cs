/*
 * Stores alarm sessions and finds a session by the Guid of its last sample request.
 */
namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSessionStore : IStore<IAlarmSession>
{
    IAlarmSession GetByLastRequestId(Guid id);
}
