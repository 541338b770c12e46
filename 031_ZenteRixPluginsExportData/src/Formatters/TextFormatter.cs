/*
 * Renders the export as delimited text in memory: an optional info line, an optional heading row
 * and an optional units row, then one row per timestamp holding the time cell followed by each
 * parameter's formatted value. GetStream drives this layout from Data and from FormatOption, which
 * must be a TextFormatOption. All cells go through one SeparatingStream, which inserts the chosen
 * separator, so the order of Write and WriteLine calls alone fixes the columns. The helper methods
 * convert values to strings or write whole lines on that same writer.
 */
using System;
using System.IO;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Properties;
using ZenteRix.Plugins.ExportData.Service;
using ZenteRix.Platform.Presentation.Wpf.Configuration;

namespace ZenteRix.Plugins.ExportData.Formatters
{
    internal class TextFormatter : IExportFormatter
    {
        private IFormatOption formatOption;

        public ExportingData Data { get; set; }

        public IFormatOption FormatOption { get => formatOption; set => formatOption = value; }

        public SampleMode DefaultSampleMode => SampleMode.LapMarkSync;

        public ExportFormatType ExportFormatType => ExportFormatType.Text;

        public MemoryStream GetStream()
        {
            // GetColumnSeparatorChar performs the same cast as the next line, so a non-text option
            // type fails here first. An unmapped separator throws ArgumentOutOfRangeException.
            var columnSeparator = GetColumnSeparatorChar();
            var options = (TextFormatOption)FormatOption;
            var stream = new MemoryStream();
            var writer = new SeparatingStream(stream, columnSeparator);
            // All time cells are formatted up front, so the row loop only indexes into them.
            var timestamps = FormatTimestamp(Data.Timestamps, Data.TimeType);
            var timestampLabel = TimestampLabel(Data.TimeType);
            if (options.WriteInfo)
            {
                WriteInfo(writer);
            }

            // Rows carry no time cell when TimeType is None, so the label is skipped then to keep
            // the heading aligned with the data columns.
            if (Data.TimeType != TimeType.None && Data.ParameterTitleType != ParameterTitleType.None)
            {
                writer.Write(timestampLabel);
            }

            // Data.ParameterTitleType decides whether the heading row exists at all, while
            // options.ParameterTitle decides how each name in it is written.
            if (Data.ParameterTitleType != ParameterTitleType.None)
            {
                foreach (var entry in Data.ParametersEntries)
                {                    
                    writer.Write(FormatParameterName( entry.ParameterName, options.ParameterTitle));
                }

                writer.WriteLine();
            }

            if (Data.ExportParameterUnits && options.WriteUnits)
            {
                if (Data.TimeType != TimeType.None)
                {
                    // An empty time cell shifts the units one column right so they sit under their
                    // parameters. With ',' as the separator, the units row therefore begins with a
                    // comma.
                    writer.Write(String.Empty);
                }

                WriteUnits(writer);
            }

            // Rows follow Data.Timestamps, so index i must exist in every parameter's
            // FormattedValues.
            for (int i = 0; i < Data.Timestamps.Length; i++)
            {
                if (Data.TimeType != TimeType.None)
                {
                    writer.Write(timestamps[i]);
                }

                foreach (var parameter in Data.ParametersEntries)
                {
                    writer.Write(parameter.FormattedValues[i]);
                }

                writer.WriteLine();
            }

            // StreamWriter buffers text, so without Flush the tail of the output could be missing
            // from the returned stream. The writer is not disposed, because disposing it would
            // also close stream.
            writer.Flush();
            return stream;
        }

        /// <summary>
        /// Identifier returns the raw name. Any other value, None included, goes through
        /// ExportService.ParameterNameFromIdentifier.
        /// </summary>
        private string FormatParameterName(string name, ParameterTitleType parameterTitle)
        {
            if (parameterTitle == ParameterTitleType.Identifier)
            {
                return name;
            }

            return ExportService.ParameterNameFromIdentifier(name);
        }

        /// <summary>
        /// Converts millisecond timestamps to cell text according to TimeType. Unknown values throw
        /// NotImplementedException.
        /// </summary>
        private string[] FormatTimestamp(long[] timestamp, TimeType timeColumn)
        {
            switch (timeColumn)
            {
                // hh is the hours component, so whole days are not shown. For example, 3723456 ms
                // becomes 01:02:03.456.
                case TimeType.TimeOfDay:
                    return timestamp.Select(t => TimeSpan.FromMilliseconds(t))
                        .Select(t => t.ToString(@"hh\:mm\:ss\.fff"))
                        .ToArray();

                // "F" gives two decimals in the current culture, so 3723456 ms becomes 3723.46.
                case TimeType.SecondsIntoDay:
                    return timestamp.Select(t => TimeSpan.FromMilliseconds(t))
                        .Select(t => t.TotalSeconds.ToString("F"))
                        .ToArray();

                // Ignores the timestamp value and numbers rows from zero, padded to five digits,
                // so the eighth row is 00007.
                case TimeType.SampleNumber:
                    return timestamp.Select((t, i) => i.ToString("00000")).ToArray();

                case TimeType.TimeIntoExport:
                    return timestamp.Select(t => TimeSpan.FromMilliseconds(t))
                        .Select(t => t.ToString(@"hh\:mm\:ss\.fff"))
                        .ToArray();

                case TimeType.SecondsIntoExport:
                    return timestamp.Select(t => TimeSpan.FromMilliseconds(t))
                        .Select(t => t.TotalSeconds.ToString("F"))
                        .ToArray();

                case TimeType.None:
                    // One empty string per timestamp keeps the array the same length as
                    // Timestamps.
                    return timestamp.Select(t => string.Empty).ToArray();

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Maps the option to the delimiter that SeparatingStream inserts between cells.
        /// </summary>
        private char GetColumnSeparatorChar()
        {
            var options = (TextFormatOption)FormatOption;
            switch (options.ColumnSeparator)
            {
                case ColumnSeparatorType.Tab:
                    return '\t';

                case ColumnSeparatorType.Space:
                    return ' ';

                case ColumnSeparatorType.Comma:
                    return ',';

                case ColumnSeparatorType.Semicolon:
                    return ';';

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string TimestampLabel(TimeType timeColumn)
        {
            switch (timeColumn)
            {
                case TimeType.TimeOfDay:
                    return "TimeOfDay";

                case TimeType.SecondsIntoDay:
                    return "SecondsIntoDay";

                case TimeType.SampleNumber:
                    return "SampleNumber";

                case TimeType.TimeIntoExport:
                    return "TimeIntoExport";

                case TimeType.SecondsIntoExport:
                    return "SecondsIntoExport";

                case TimeType.None:
                    return string.Empty;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes the description, start, end, length and sample count as separate cells on one
        /// line, using the general "g" format for start, end and length. When Description is null,
        /// the first cell is Start.
        /// </summary>
        private void WriteInfo(SeparatingStream sw)
        {
            if (Data.Info.Description != null)
            {
                sw.Write(Data.Info.Description ?? "");
            }

            sw.Write($"Start: {Data.Info.Start:g}");
            sw.Write($"End: {Data.Info.End:g}");
            sw.Write($"Length: {Data.Info.Length:g}");
            sw.Write($"Samples: {Data.Info.Samples}");
            sw.WriteLine();
        }

        /// <summary>
        /// Writes one units cell per parameter, in ParametersEntries order, then ends the line.
        /// </summary>
        private void WriteUnits(SeparatingStream sw)
        {
            foreach (var parameter in Data.ParametersEntries)
            {
                sw.Write(parameter.Units);
            }

            sw.WriteLine();
        }
    }
}
