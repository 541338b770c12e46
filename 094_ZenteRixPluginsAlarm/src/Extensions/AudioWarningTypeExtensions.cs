/*
 * Translates the plugin's audio warning choice into the matching automation-API enum, one case
 * each for None, TextToSpeech and SoundEffect.
 */
using DtoEnum=ZenteRix.Automation.Api.Enums;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class AudioWarningTypeExtensions
{
    /// <summary>
    /// Any value not listed, such as an out-of-range integer cast to the enum, throws
    /// ArgumentOutOfRangeException carrying that value.
    /// </summary>
    public static DtoEnum.AlarmAudioWarningType ToAutomationDto(this AudioWarningType audioWarningType)
    {
        return audioWarningType switch
               {
                   AudioWarningType.None => DtoEnum.AlarmAudioWarningType.None,
                   AudioWarningType.TextToSpeech => DtoEnum.AlarmAudioWarningType.TextToSpeech,
                   AudioWarningType.SoundEffect => DtoEnum.AlarmAudioWarningType.SoundEffect,
                   _ => throw new ArgumentOutOfRangeException(nameof(audioWarningType), audioWarningType, null)
               };
    }
}
