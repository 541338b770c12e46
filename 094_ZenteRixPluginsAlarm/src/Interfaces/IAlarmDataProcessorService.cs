/*
 * Contract that takes one non-null alarm data process request and processes it.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmDataProcessorService
{
    void ProcessData([NotNull] AlarmDataProcessRequestData data);
}
