/*
 * Formats plain-text report pieces into a caller's StringBuilder: "name: value" lines, titles
 * underlined with '=', comma-separated rows, and byte counts in binary units. It also splits text
 * into lines. It holds no state, so one builder can be passed through any sequence of calls, as
 * ResourceMonitor does when it builds its usage report.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    public static class ReportWriter
    {
        public const double OneMb = 1024.0 * 1024;
        public const double OneGb = 1024.0 * 1024 * 1024;

        /// <summary>
        /// No values writes nothing. One value uses the name as given; a null name becomes empty,
        /// so that line is dropped. Several values get an index suffix, e.g. name "Arg" with two
        /// values writes "Arg 0: ..." and "Arg 1: ...".
        /// </summary>
        public static void AppendProperties(StringBuilder reportText, string name, IReadOnlyList<object> values)
        {
            switch (values.Count)
            {
                case 0:
                    return;
                case 1:
                    AppendProperty(reportText, name ?? string.Empty, values[0]);
                    break;
                default:
                {
                    for (var i = 0; i < values.Count; i++)
                    {
                        AppendProperty(reportText, $"{name} {i}", values[i]);
                    }

                    break;
                }
            }
        }

        public static void AppendProperty(StringBuilder reportText, string name, object value)
        {
            var valueStr = value?.ToString();

            // A line is skipped entirely when the name is blank or the value's text is null or
            // blank.
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(valueStr))
            {
                reportText.AppendLine($"{name}: {valueStr}");
            }
        }

        public static void AppendTitle(StringBuilder reportText, string title)
        {
            reportText.AppendLine(title);

            // The underline matches the title's length, e.g. "Resources" gets nine '='.
            var line = string.Join(string.Empty, Enumerable.Repeat('=', title.Length));
            reportText.AppendLine(line);
        }

        public static void AppendValues(StringBuilder reportText, params object[] values) => ReportWriter.AppendValues(reportText, (IReadOnlyList<object>)values);
        /// <summary>
        /// Writes one comma-separated line. Commas inside a value become underscores so that a
        /// value cannot split into extra columns, e.g. "1,5" is written as "1_5".
        /// </summary>
        public static void AppendValues(StringBuilder reportText, IReadOnlyList<object> values)
        {
            for (var i = 0; i < values.Count; i++)
            {
                if (i > 0) { reportText.Append(","); }

                var value = values[i].ToString().Trim().Replace(',', '_');
                reportText.Append(value);
            }

            reportText.AppendLine();
        }

        /// <summary>
        /// Picks the largest binary unit that does not exceed the size. It shifts away the bits
        /// below the next smaller unit, then divides by 1024 so up to three decimals remain.
        /// </summary>
        public static string GetSizeReadable(long size)
        {
            var absolute_i = size < 0 ? "-" : string.Empty;
            string suffix;
            double readable;
            switch (size)
            {
                //Exabyte
                case >= 0x1000000000000000:
                    suffix = "EB";
                    readable = size >> 50;
                    break;
                //Petabyte
                case >= 0x4000000000000:
                    suffix = "PB";
                    readable = size >> 40;
                    break;
                //Terabyte
                case >= 0x10000000000:
                    suffix = "TB";
                    readable = size >> 30;
                    break;
                //Gigabyte
                case >= 0x40000000:
                    suffix = "GB";
                    readable = size >> 20;
                    break;
                //Megabyte
                case >= 0x100000:
                    suffix = "MB";
                    readable = size >> 10;
                    break;
                //Kilobyte
                case >= 0x400:
                    suffix = "KB";
                    readable = size;
                    break;
                default:
                    // Sizes under 1024 are printed as whole bytes.
                    return size.ToString(absolute_i + "0 B"); // Byte
            }

            // Example: 1536 takes the KB case, and 1536 / 1024 = 1.5 gives "1.5 KB". 5 * 2^30
            // takes the GB case, shifts by 20 to 5120, and 5120 / 1024 = 5 gives "5 GB".
            readable /= 1024;

            return absolute_i + readable.ToString("0.### ") + suffix;
        }

        /// <summary>
        /// An iterator, so nothing is read until the result is enumerated. Null, empty or
        /// whitespace-only text yields no lines, and ReadLine strips the line endings.
        /// </summary>
        public static IEnumerable<string> StringToLines(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                yield break;
            }

            using var reader = new StringReader(text);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                yield return line;
            }
        }
    }
}
