/*
 * Export formats offered for selection, each with a Description label, and bound to
 * EnumDescriptionTypeConverter. Formatters report the member they produce through
 * ExportFormatType.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.ExportData.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    internal enum ExportFormatType
    {
        [Description(@"Text")]
        Text,

        [Description(@"Matlab 1D")]
        Matlab1D,

        [Description(@"Matlab 2D")]
        Matlab2D,

        [Description(@"SSN2")]
        Ssn2,

        [Description(@"SQL Race Database")]
        SqlRaceDb,

        [Description(@"IBRC")]
        Ibrc,

        [Description(@"LIB")]
        Lib,
    }
}
