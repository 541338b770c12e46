/*
 * Maps an export setting's Format to a new formatter instance and attaches text options built from
 * the same setting. GetFormatter picks the formatter class and GetTextFormatOption supplies its
 * FormatOption, so each call returns a fresh, unshared formatter.
 */
using System;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;

namespace ZenteRix.Plugins.ExportData.Formatters
{
    internal static class FormatterFactory
    {
        internal static IExportFormatter GetFormatter(ExportSetting setting)
        {
            switch (setting.Format)
            {
                case ExportFormatType.Text:
                    return new TextFormatter { FormatOption = GetTextFormatOption(setting) };

                case ExportFormatType.Matlab1D:
                    // GetTextFormatOption returns null for any format other than Text, so both
                    // Matlab formatters are created with a null FormatOption.
                    return new Matlab1DFormatter { FormatOption = GetTextFormatOption(setting) };

                case ExportFormatType.Matlab2D:
                    return new Matlab2DFormatter { FormatOption = GetTextFormatOption(setting) };

                default:
                    // Any enum value without a case, including an undefined cast value, ends here
                    // rather than returning null.
                    throw new NotSupportedException("Unknown formatter type " + setting.Format);
            }
        }

        private static IFormatOption GetTextFormatOption(ExportSetting setting)
        {
            if (setting.Format == ExportFormatType.Text)
            {
                return new TextFormatOption
                {
                    ColumnSeparator = setting.ColumnSeparator,
                    WriteInfo = setting.ExportSessionInformation,
                    WriteUnits = setting.ExportParameterUnits,
                    ParameterTitle = setting.ParameterTitle
                };
            }

            return null;
        }
    }
}
