/*
 * Lists pop-up modes with Description display text; SharedPopup is shown as "Shared".
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Alarm.Models;

[TypeConverter(typeof(EnumDescriptionTypeConverter))]
internal enum PopUpMode
{
    [Description("Per Alarm")]
    PerAlarm,
    [Description("Per Occurrence")]
    PerOccurrence,
    [Description("Shared")]
    SharedPopup
}
