/*
 * Lists logic operators with Description display text. None is shown as "(none)" and is the
 * default value 0, and And, Or and Xor each have a Not form.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Alarm.Models;

[TypeConverter(typeof(EnumDescriptionTypeConverter))]
internal enum LogicOperatorType
{
    [Description("(none)")]
    None,
    [Description("And")]
    And,
    [Description("And Not")]
    AndNot,
    [Description("Or")]
    Or,
    [Description("Or Not")]
    OrNot,
    [Description("Xor")]
    Xor,
    [Description("Xor Not")]
    XorNot
}
