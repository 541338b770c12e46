/*
 * Declares disposable, asynchronous speech of a message, with an event signalling that speaking
 * has completed.
 */
namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmSpeechSynthesizerService : IDisposable
{
    event EventHandler SpeakCompleted;

    void SpeakAsync(string message);
}
