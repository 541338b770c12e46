/*
 * Opens the summary view for each OpenSummaryView signal, passing the signal data straight to the
 * UI service.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class OpenSummaryViewHandler : AlarmHandlerBase
    {
        private readonly IAlarmUIService alarmUIService;

        public OpenSummaryViewHandler(ISignalBus signalBus , IAlarmUIService alarmUIService)
        {
            this.alarmUIService = alarmUIService;
            // Kept in the inherited Subscription property.
            Subscription    = signalBus.Subscribe<OpenSummaryView>(HandleOpenSummaryView);
        }

        private void HandleOpenSummaryView(OpenSummaryView signal)
        {
            alarmUIService.OpenSummaryView(signal.Data);
        }
    }
}
