/*
 * The three kinds of go-to target, each with a Description string, converted through
 * EnumDescriptionTypeConverter.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.GoTo.Enums;

[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum GoToSelection
{
    [Description("Lap")]
    Lap,
    [Description("Marker")]
    Marker,
    [Description("Exact Setting")]
    ExactSetting
}
