using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Services;

namespace ZenteRix.Plugins.Alarm.Factories
{
    /// <summary>
    /// Creates a new speech synthesizer service on each call; the caller disposes it.
    /// </summary>
    internal sealed class AlarmSpeechSynthesizerServiceFactory : IAlarmSpeechSynthesizerServiceFactory
    {
        public IAlarmSpeechSynthesizerService Create()
        {
            return new AlarmSpeechSynthesizerService();
        }
    }
}
