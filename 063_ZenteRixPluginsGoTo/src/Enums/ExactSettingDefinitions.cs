/*
 * Six ways to give a go-to target: an exact time or value, or a time or value measured from a
 * lap's start or end. Each member carries a Description string and the enum uses
 * EnumDescriptionTypeConverter.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.GoTo.Enums;

[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum ExactSettingDefinitions
{
    [Description("Exact Time")]
    ExactTime,

    [Description("Time from start of lap")]
    StartLapTime,
    
    [Description("Time from end of lap")]
    EndLapTime,

    [Description("Exact Value")]
    ExactValue,

    [Description("Value from start of lap")]
    StartLapValue,

    [Description("Value from end of lap")]
    EndLapValue
}
