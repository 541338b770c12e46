/*
 * Declares alarm logging: one overload each for a trigger, a run start and a run finish, plus a
 * free-text message with a timestamp and an optional session epoch.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmLogService
{
    void Log([NotNull] AlarmTriggeredData signalData);
    void Log([NotNull] AlarmRunFinishedData data);
    void Log([NotNull] AlarmRunStartedData data);
    void Log(long timeStamp, DateTime? sessionEpoch, string message);
}
