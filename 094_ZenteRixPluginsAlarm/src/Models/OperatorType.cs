/*
 * Lists comparison operators, each with its symbol as Description text, such as "<=" for
 * EqualsOrLessThan and "<>" for NotEquals.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Alarm.Models;

[TypeConverter(typeof(EnumDescriptionTypeConverter))]
internal enum OperatorType
{
    [Description("<")]
    LessThan,
    [Description("<=")]
    EqualsOrLessThan,
    [Description("=")]
    Equals,
    [Description("<>")]
    NotEquals,
    [Description(">=")]
    EqualsOrGreaterThan,
    [Description(">")]
    GreaterThan
}
