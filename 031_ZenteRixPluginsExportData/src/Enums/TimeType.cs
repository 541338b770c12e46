/*
 * Choice of time column, each with a Description label. The text and MATLAB formatters switch on
 * it to label, format and scale timestamps, and None drops the time column from text rows.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.ExportData.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    internal enum TimeType
    {
        [Description(@"None")]
        None,

        [Description(@"Sample number")]
        SampleNumber,

        [Description(@"Time of day")]
        TimeOfDay,

        [Description(@"Time into export")]
        TimeIntoExport,

        [Description(@"Seconds into day")]
        SecondsIntoDay,

        [Description(@"Seconds into export")]
        SecondsIntoExport,
    }
}
