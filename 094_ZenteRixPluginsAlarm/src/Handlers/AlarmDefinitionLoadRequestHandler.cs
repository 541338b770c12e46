/*
 * Subscribes to AlarmDefinitionLoadRequest signals and hands each signal's source and data to the
 * load service. Disposing the handler ends the subscription, which the base class holds in
 * Subscription.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmDefinitionLoadRequestHandler : AlarmHandlerBase
    {
        private readonly IAlarmLoadService alarmLoadService;

        public AlarmDefinitionLoadRequestHandler(ISignalBus signalBus, IAlarmLoadService alarmLoadService)
        {
            this.alarmLoadService = alarmLoadService;
            Subscription = signalBus.Subscribe<AlarmDefinitionLoadRequest>(HandleAlarmDefinitionLoadRequest);
        }

        private void HandleAlarmDefinitionLoadRequest(AlarmDefinitionLoadRequest signal)
        {
            alarmLoadService.Load(signal.Source, signal.Data);
        }
    }
}
