/*
 * Options for the text export: column separator, heading form, and whether to write the info line
 * and the units row. TextFormatter casts FormatOption to this type, so any other option type fails
 * there with an invalid cast.
 */
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Properties;
using ZenteRix.Platform.Presentation.Wpf.Configuration;

namespace ZenteRix.Plugins.ExportData.Formatters
{
    internal class TextFormatOption : IFormatOption
    {
        public ColumnSeparatorType ColumnSeparator { get; set; }

        public ParameterTitleType ParameterTitle { get; internal set; }

        public bool WriteInfo { get; internal set; }

        public bool WriteUnits { get; internal set; }
    }
}
