/*
 * Declares audio warnings: play a sound effect, or speak a text for a given alarm definition.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.Alarm.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAudioService
{
    void PlaySoundEffect();
    void PlayTextToSpeech(Guid alarmDefinitionId, string stringToPlay);
}
