/*
 * Declares a factory that creates speech synthesizer services, which are disposable.
 */
namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSpeechSynthesizerServiceFactory
{
    IAlarmSpeechSynthesizerService Create();
}
