/*
 * Builds the snapshot as an XDocument with an AtlasSummary root and one LapInfo element per lap,
 * then serialises it tab-indented in ISO-8859-1 to the truncated stream and appends a line
 * terminator. Each LapInfo holds a Lap element with the name, a second Lap element with the time
 * and an empty Segment, and one Param element per parameter in ParameterIndex order. Each Param
 * has one Properties child per set statistic flag. Unlike the delimited output, no EOS value or
 * lap index is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using ZenteRix.Api.Data;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.Models;

using System.Xml;
using System.Xml.Linq;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.SnapshotFormatters
{
    internal class XmlSnapshotFormatter : ISnapshotFormatter
    {
        private readonly SnapshotFormatterSettings formatterSettings;

        public XmlSnapshotFormatter(SnapshotFormatterSettings formatterSettings)
        {
            this.formatterSettings = formatterSettings;
        }

        public void Write(Stream stream, IEnumerable<ILap> laps, IEnumerable<ParameterStatisticsValues> values)
        {
            stream.SetLength(0);

            var xDoc = new XDocument
            {
                Declaration = new XDeclaration("1.0", null, null)
            };

            var xRoot = CreateAtlasSummaryElement();
            xDoc.Add(xRoot);

            foreach (var lap in laps)
            {
                var lapInformationElement = new XElement("LapInfo");
                xRoot.Add(lapInformationElement);

                var lapName = lap.Name;
                // Uses the same fastest-lap f suffix as the delimited output, so both formats name
                // laps alike.
                if (lap.IsFastest && !lapName.EndsWith("f", StringComparison.Ordinal))
                    lapName += "f";

                var lapElement = new XElement("Lap", new XAttribute("Name", lapName));
                lapInformationElement.Add(lapElement);

                var lapTimeElement = new XElement("Lap", new XAttribute("Time", FormatterHelper.FormatLapTime(lap.LapTime)), new XAttribute("Segment", string.Empty));
                lapInformationElement.Add(lapTimeElement);

                // The values sequence is filtered anew for each lap, since it is not materialised
                // here.
                foreach (var paramValue in values.Where(x => Equals(x.Lap.Identifier, lap.Identifier)).OrderBy(s => s.ParameterIndex))
                {
                    // A missing controller throws before anything is serialised, though the stream
                    // has already been truncated.
                    if (!formatterSettings.ParameterControllers.TryGetValue(paramValue.ParameterInstanceIdentifier, out var parameterController))
                        throw new InvalidOperationException($"No parameter controller was found for parameter {paramValue.ParameterTitle}");

                    var parameterElement = new XElement("Param", new XAttribute("Name", paramValue.ParameterTitle));
                    lapInformationElement.Add(parameterElement);

                    foreach (var statisticOption in FormatterHelper.GetDistinctOptions(paramValue.StatisticOption))
                    {
                        var value = FormatterHelper.GetStatisticValue(paramValue, statisticOption);
                        var formattedValue = parameterController.FormatValue(value);
                        parameterElement.Add(new XElement("Properties", new XAttribute("Name", statisticOption.ToString()), new XAttribute("Value", formattedValue)));
                    }
                }
            }

            var xmlWriterSettings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "\t",
                Encoding = Encoding.GetEncoding("ISO-8859-1")
            };

            // XmlWriterSettings leaves CloseOutput false, so disposing the writer flushes it but
            // keeps the stream open for the terminator written below.
            using (var xmlWriter = XmlWriter.Create(stream, xmlWriterSettings))
                xDoc.WriteTo(xmlWriter);

            // Some readers, such as on the sim, will not read the last line without a line terminator.
            var bytes = Encoding.UTF8.GetBytes(Environment.NewLine);
            // Environment.NewLine is plain ASCII, so its UTF-8 bytes are the same as in
            // ISO-8859-1.
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// TargetNamespace is an ordinary attribute, so child elements stay in no namespace;
        /// Location is added only when OutputPath is non-empty.
        /// </summary>
        private XElement CreateAtlasSummaryElement()
        {
            var atlasSummaryElement = new XElement("AtlasSummary", new XAttribute("TargetNamespace", "http://www.vendor.example/schemas/OcsSummary"), new XAttribute(XNamespace.Xmlns + "xsi", XNamespace.Get("http://www.w3.org/2001/XMLSchema")));

            if (!string.IsNullOrEmpty(formatterSettings.OutputPath))
                atlasSummaryElement.Add(new XAttribute("Location", formatterSettings.OutputPath));

            return atlasSummaryElement;
        }
    }
}
