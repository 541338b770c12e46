/*
 * Choice of parameter column heading: none, the raw identifier, or the derived name, each with a
 * Description label.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.ExportData.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    internal enum ParameterTitleType
    {
        [Description(@"None")]
        None,

        [Description(@"Identifier")]
        Identifier,

        [Description(@"Name")]
        Name,
    }
}
