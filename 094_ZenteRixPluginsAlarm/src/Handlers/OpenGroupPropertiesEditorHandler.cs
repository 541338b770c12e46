/*
 * Opens the group properties editor for each OpenGroupPropertiesEditor signal, passing the signal
 * data straight to the UI service.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class OpenGroupPropertiesEditorHandler : AlarmHandlerBase
    {
        private readonly IAlarmUIService alarmUIService;

        public OpenGroupPropertiesEditorHandler(ISignalBus signalBus , IAlarmUIService alarmUIService)
        {
            this.alarmUIService = alarmUIService;
            // Kept in the inherited Subscription property.
            Subscription        = signalBus.Subscribe<OpenGroupPropertiesEditor>(HandleOpenGroupPropertiesEditor);
        }

        private void HandleOpenGroupPropertiesEditor(OpenGroupPropertiesEditor signal)
        {
            alarmUIService.OpenGroupProperties(signal.Data);
        }
    }
}
