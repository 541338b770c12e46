/*
 * Opens a properties editor for the signal's alarm definition, or for its alarm group when no
 * definition is set.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class OpenAlarmPropertiesEditorHandler : AlarmHandlerBase
    {
        private readonly IAlarmUIService alarmUIService;

        public OpenAlarmPropertiesEditorHandler(ISignalBus signalBus , IAlarmUIService alarmUIService)
        {
            this.alarmUIService = alarmUIService;
            Subscription        = signalBus.Subscribe<OpenAlarmPropertiesEditor>(HandleOpenAlarmPropertiesEditor);
        }

        private void HandleOpenAlarmPropertiesEditor(OpenAlarmPropertiesEditor signal)
        {
            // The definition takes priority, so a group set alongside it is ignored; in the else
            // branch the group is passed on without a null check.
            if (signal.Data.AlarmDefinition != null)
            {
                alarmUIService.OpenAlarmProperties(signal.Data.AlarmDefinition);
            }
            else
            {
                alarmUIService.OpenAlarmProperties(signal.Data.AlarmGroup);
            }
        }
    }
}
