/*
 * Passes the data of each AlarmRunFinished signal to the alarm log service, keeping the bus
 * subscription in the inherited Subscription property.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmRunFinishedHandler : AlarmHandlerBase
    {
        private readonly IAlarmLogService alarmLogService;

        public AlarmRunFinishedHandler(ISignalBus signalbus , IAlarmLogService alarmLogService)
        {
            this.alarmLogService = alarmLogService;
            Subscription = signalbus.Subscribe<AlarmRunFinished>(HandleAlarmRunFinished);
        }

        private void HandleAlarmRunFinished(AlarmRunFinished signal)
        {
            // Receives the run-finished data that AlarmParameterSetProviderStoreEventHandler sends
            // after each matched sample result.
            alarmLogService.Log(signal.Data);
        }
    }
}
