/*
 * Opens the alarm editor through the UI service whenever an OpenAlarmEditor signal arrives,
 * without reading the signal's data.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class OpenAlarmEditorHandler : AlarmHandlerBase
    {
        private readonly IAlarmUIService alarmUIService;

        public OpenAlarmEditorHandler(ISignalBus signalBus , IAlarmUIService alarmUIService)
        {
            this.alarmUIService = alarmUIService;
            // Kept in the inherited Subscription property.
            Subscription    = signalBus.Subscribe<OpenAlarmEditor>(HandleOpenAlarmEditor);
        }

        private void HandleOpenAlarmEditor(OpenAlarmEditor signal)
        {
            alarmUIService.OpenAlarmEditor();
        }
    }
}
