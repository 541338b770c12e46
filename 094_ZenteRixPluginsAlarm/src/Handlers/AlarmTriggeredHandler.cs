/*
 * Reacts to each AlarmTriggered signal by logging it and then running four optional reactions in a
 * fixed order: sound, pop-up, session event and marker. Each reaction checks its own condition and
 * returns early when it is not wanted. The pop-up, event and marker reactions use flags on the
 * alarm definition, while the sound reaction uses the run method and warning type.
 */
using System.Linq;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal sealed class AlarmTriggeredHandler : AlarmHandlerBase
    {
        private readonly IAlarmLogService alarmLogService;
        private readonly IAlarmPopUpService alarmPopUpService;
        private readonly IAlarmSessionEventService alarmSessionEventService;
        private readonly IAlarmSetMarkerService alarmSetMarkerService;
        private readonly IAudioService audioService;

        public AlarmTriggeredHandler(ISignalBus signalbus , IAlarmLogService alarmLogService , IAudioService audioService , IAlarmPopUpService alarmPopUpService , IAlarmSessionEventService alarmSessionEventService , IAlarmSetMarkerService alarmSetMarkerService)
        {
            this.alarmLogService = alarmLogService;
            this.audioService    = audioService;
            this.alarmPopUpService         = alarmPopUpService;
            this.alarmSessionEventService  = alarmSessionEventService;

            Subscription = signalbus.Subscribe<AlarmTriggered>(HandleAlarmTriggered);
            this.alarmSetMarkerService = alarmSetMarkerService;
        }
        

        private void HandleAlarmTriggered(AlarmTriggered signal)
        {
            // Logging always comes first; an exception in any step skips the steps after it.
            alarmLogService.Log(signal.Data);
            HandleSoundEffect(signal.Data);
            HandlePopUp(signal.Data);
            HandleRaiseEvent(signal.Data);
            HandleSetMarker(signal.Data);
        }
        private void HandlePopUp(AlarmTriggeredData data)
        {
            if (!data.AlarmDefinition.PopUp)
            {
                return;
            }

            alarmPopUpService.RaisePopUp(data);
        }

        private void HandleRaiseEvent(AlarmTriggeredData data)
        {
            if (!data.AlarmDefinition.RaiseEvent)
            {
                return;
            }

            // The trigger time is passed unchanged in nanoseconds; the same value places the
            // marker in HandleSetMarker.
            alarmSessionEventService.RaiseEvent(data.AlarmDefinition , data.CompositeSessionContainerIdentifier , data.CompositeSessionIdentifier , data.TimeNs);
        }

        private void HandleSetMarker(AlarmTriggeredData data)
        {
            if (!data.AlarmDefinition.RaiseMarker)
            {
                return;
            }
            alarmSetMarkerService.SetMarker(data , data.TimeNs);
        }

        private void HandleSoundEffect(AlarmTriggeredData data)
        {
            // Sound plays only for live runs, so other run methods stay silent even when a warning
            // type is set.
            if (data.AlarmRunMethod != AlarmRunMethod.Live)
            {
                return;
            }

            // Any warning type other than these two cases falls through the switch and plays
            // nothing.
            switch (data.AlarmDefinition.AudioWarningType)
            {
                case AudioWarningType.TextToSpeech:
                    // The triggered data is passed as a list, or as null when Data is null; a null
                    // formatted comment is replaced by an empty string before it is spoken.
                    audioService.PlayTextToSpeech(data.AlarmDefinition.Guid , data.AlarmDefinition.GetFormattedComment(data.Data?.ToList()) ?? "");
                    break;
                case AudioWarningType.SoundEffect:
                    audioService.PlaySoundEffect();
                    break;
            }
        }
    }
}
