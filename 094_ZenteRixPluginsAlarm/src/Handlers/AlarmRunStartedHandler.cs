/*
 * Passes the data of each AlarmRunStarted signal to the alarm log service, keeping the bus
 * subscription in the inherited Subscription property.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmRunStartedHandler : AlarmHandlerBase
    {
        private readonly IAlarmLogService alarmLogService;

        public AlarmRunStartedHandler(ISignalBus signalbus , IAlarmLogService alarmLogService)
        {
            this.alarmLogService = alarmLogService;
            Subscription      = signalbus.Subscribe<AlarmRunStarted>(HandleAlarmRunStarted);
        }

        private void HandleAlarmRunStarted(AlarmRunStarted signal)
        {
            // The same Log service used for finished runs, called here with the started-run data.
            alarmLogService.Log(signal.Data);
        }
    }
}
