/*
 * Lists kinds of audio warning, each tagged with Description display text and converted through
 * EnumDescriptionTypeConverter, such as "Text To Speech".
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Alarm.Models;

[TypeConverter(typeof(EnumDescriptionTypeConverter))]
internal enum AudioWarningType
{
    [Description("None")]
    None,
    [Description("Text To Speech")]
    TextToSpeech,
    [Description("Sound Effect")]
    SoundEffect
}
