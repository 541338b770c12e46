/*
 * Subscribes to AlarmGroupLoadRequest signals and passes each signal's source and data to the same
 * Load method that definition requests use. The base class disposes the subscription.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmGroupLoadRequestHandler : AlarmHandlerBase
    {
        private readonly IAlarmLoadService alarmLoadService;

        public AlarmGroupLoadRequestHandler(ISignalBus signalBus, IAlarmLoadService alarmLoadService)
        {
            this.alarmLoadService = alarmLoadService;
            Subscription = signalBus.Subscribe<AlarmGroupLoadRequest>(HandleAlarmGroupLoadRequest);
        }

        private void HandleAlarmGroupLoadRequest(AlarmGroupLoadRequest signal)
        {
            alarmLoadService.Load(signal.Source, signal.Data);
        }
    }
}
