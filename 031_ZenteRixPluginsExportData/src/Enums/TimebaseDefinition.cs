/*
 * Reference points a timebase can be measured from: time of day, the start or end of a lap, or the
 * start or end of a session, each with a Description label.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.ExportData.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    internal enum TimebaseDefinition
    {
        [Description(@"Time of day")]
        TimeOfDay,

        [Description(@"Time from start of lap")]
        TimeFromStartOfLap,

        [Description(@"Time from end of lap")]
        TimeFromEndOfLap,

        [Description(@"Time from start of session")]
        TimeFromStartOfSession,

        [Description(@"Time from end of session")]
        TimeFromEndOfSession,
    }
}
