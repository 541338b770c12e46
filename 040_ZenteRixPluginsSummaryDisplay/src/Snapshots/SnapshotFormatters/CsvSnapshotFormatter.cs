/*
 * Writes lap statistics as delimited text through CsvHelper, one row per lap. Write truncates the
 * stream and can first emit two header rows. For each lap it then writes an optional index, the
 * lap name and its formatted time, and, for each parameter in ParameterIndex order, one value per
 * set statistic flag plus an EOS value when present. Values are turned into text by the parameter
 * controller stored under the parameter's instance identifier in the settings, and the stream is
 * left open afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using CsvHelper;
using CsvHelper.Configuration;

using ZenteRix.Api.Data;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Models;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters
{
    internal class CsvSnapshotFormatter : ISnapshotFormatter
    {
        private readonly CsvConfiguration csvConfiguration;
        private readonly SnapshotFormatterSettings formatterSettings;
        private string EosHeaderText = "EOS";

        public CsvSnapshotFormatter(char delimiter, SnapshotFormatterSettings formatterSettings)
        {
            this.formatterSettings = formatterSettings;

            // Because ShouldQuote returns false, no field is ever wrapped in quotes or escaped.
            csvConfiguration = new CsvConfiguration(CultureInfo.CurrentCulture)
            {
                Delimiter = delimiter.ToString(),
                ShouldQuote = _ => false,
                // Trimming only applies to reading; with no trimmed characters a space can be the delimiter.
                WhiteSpaceChars = Array.Empty<char>()
            };
        }

        public void Write(Stream stream, IEnumerable<ILap> laps, IEnumerable<ParameterStatisticsValues> parameterStatisticsValues)
        {
            // Materialised once because the statistics are filtered again for every lap and twice
            // more for the headers.
            var values = parameterStatisticsValues.ToList();

            // Truncating first means a shorter snapshot leaves no bytes from an earlier, longer
            // one, so the stream must support SetLength.
            stream.SetLength(0);
            using (var streamWriter = CreateNonClosingStreamWriter(stream))
            using (var csv = new CsvWriter(streamWriter, csvConfiguration))
            {
                if (formatterSettings.ExportColumnHeaders)
                    WriteColumnHeaders(csv, values);

                var lapIndex = 0;

                foreach (var lap in laps)
                {
                    if (formatterSettings.IncludeHiddenColumns)
                        csv.WriteField(lapIndex++);

                    var lapName = lap.Name;

                    // The fastest lap is marked with a trailing f, e.g. "Lap 3" becomes "Lap 3f",
                    // while a name already ending in f is left as it is.
                    if (lap.IsFastest && !lapName.EndsWith("f", StringComparison.Ordinal))
                        lapName += "f";

                    csv.WriteField(lapName);
                    csv.WriteField(FormatterHelper.FormatLapTime(lap.LapTime));

                    var currentLapStatistics =
                        values
                            .Where(v => Equals(v.Lap.Identifier, lap.Identifier))
                            .OrderBy(s => s.ParameterIndex);

                    foreach (var parameterStatistic in currentLapStatistics)
                    {
                        // A missing controller aborts the export after earlier rows have already
                        // been written to the truncated stream.
                        if (!formatterSettings.ParameterControllers.TryGetValue(parameterStatistic.ParameterInstanceIdentifier, out var parameterController))
                            throw new InvalidOperationException($"No parameter controller was found for parameter {parameterStatistic.ParameterTitle} instance {parameterStatistic.ParameterInstanceIdentifier}");

                        foreach (var statisticOption in FormatterHelper.GetDistinctOptions(parameterStatistic.StatisticOption))
                        {
                            var value = FormatterHelper.GetStatisticValue(parameterStatistic, statisticOption);
                            var formattedValue = parameterController.FormatValue(value);
                            csv.WriteField(formattedValue);
                        }

                        if (parameterStatistic.EosValue.HasValue)
                        {
                            var eosValue = parameterStatistic.EosValue.Value;
                            var formattedValue = parameterController.FormatValue(eosValue);
                            csv.WriteField(formattedValue);
                        }
                    }

                    // Each row ends with an empty field, giving a trailing delimiter that matches
                    // the empty field closing both header rows.
                    csv.WriteField(string.Empty);
                    csv.NextRecord();
                }
            }
        }

        /// <summary>
        /// Builds two header rows from the first entry of each parameter, so its columns line up
        /// with a lap row only when every lap's entry for that parameter has the same statistic
        /// flags and the same EOS presence. OrderBy before GroupBy keeps the groups in
        /// ParameterIndex order, matching the order used in the rows.
        /// </summary>
        private void WriteColumnHeaders(CsvWriter csv, List<ParameterStatisticsValues> values)
        {
            if (formatterSettings.IncludeHiddenColumns)
                csv.WriteField("Index");

            csv.WriteField(string.Empty);
            csv.WriteField(string.Empty);

            foreach (var parameter in values.OrderBy(s => s.ParameterIndex).GroupBy(s => s.ParameterInstanceIdentifier))
            {
                var firstParameter = parameter.First();

                // This counts the statistic columns plus the EOS column written for the second
                // header row, so each gets the parameter title in this row.
                var columns = FormatterHelper.CountNumberOfStatistics(firstParameter.StatisticOption) + (firstParameter.EosValue.HasValue ? 1 : 0);
                // For example, a parameter with two flags set and an EOS value gets its title
                // written three times.
                while (columns-- > 0)
                    csv.WriteField(firstParameter.ParameterTitle);
            }

            csv.WriteField(string.Empty);

            csv.NextRecord();

            if (formatterSettings.IncludeHiddenColumns)
                csv.WriteField("Index");

            csv.WriteField("Lap");
            csv.WriteField("Lap Time");

            foreach (var parameter in values.OrderBy(s => s.ParameterIndex).GroupBy(s => s.ParameterInstanceIdentifier))
            {
                var firstParameter = parameter.First();

                foreach (var statisticOption in FormatterHelper.GetDistinctOptions(firstParameter.StatisticOption))
                {
                    csv.WriteField(statisticOption.ToString());
                }

                if (firstParameter.EosValue.HasValue)
                    csv.WriteField(EosHeaderText);
            }

            csv.WriteField(string.Empty);

            csv.NextRecord();
        }

        private static StreamWriter CreateNonClosingStreamWriter(Stream stream)
        {
            // Uses UTF-8 without a byte order mark that throws on invalid characters, with
            // leaveOpen true so that disposing the writer flushes it but does not close the
            // caller's stream.
            return new StreamWriter(stream, new UTF8Encoding(false, true), 1024, true);
        }
    }
}
