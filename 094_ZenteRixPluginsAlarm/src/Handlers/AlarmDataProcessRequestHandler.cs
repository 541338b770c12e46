/*
 * Forwards each AlarmDataProcessRequest published on the signal bus to the data processor service,
 * passing the signal's data unchanged. The subscription is kept in the base class's Subscription
 * field, which releases it when the handler is disposed.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmDataProcessRequestHandler : AlarmHandlerBase
    {
        private readonly IAlarmDataProcessorService alarmDataProcessorService;

        public AlarmDataProcessRequestHandler(ISignalBus signalbus, IAlarmDataProcessorService alarmDataProcessorService)
        {
            this.alarmDataProcessorService = alarmDataProcessorService;
            Subscription = signalbus.Subscribe<AlarmDataProcessRequest>(HandleAlarmDataProcessRequest);
        }

        private void HandleAlarmDataProcessRequest(AlarmDataProcessRequest signal)
        {
            alarmDataProcessorService.ProcessData(signal.Data);
        }
    }
}
