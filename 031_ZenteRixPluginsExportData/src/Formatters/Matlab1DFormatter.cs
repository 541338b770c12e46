/*
 * Builds an in-memory MATLAB MAT-file that holds one timestamp column vector followed by one
 * column vector per exported parameter. GetStream names and scales the timestamps from
 * Data.TimeType and turns each parameter's values into an N×1 double array named from its
 * identifier. It then hands the list to csmatio's MatFileWriter, which writes into the returned
 * MemoryStream. Data must be set before GetStream is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using csmatio.io;
using csmatio.types;
using ZenteRix.Api;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Service;
using System.Text.RegularExpressions;

namespace ZenteRix.Plugins.ExportData.Formatters
{
    internal class Matlab1DFormatter : IExportFormatter
    {
        public ExportingData Data { get; set; }

        public IFormatOption FormatOption { get; set; }

        public SampleMode DefaultSampleMode => SampleMode.LapMarkSync;

        public ExportFormatType ExportFormatType => ExportFormatType.Matlab1D;

        public MemoryStream GetStream()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var dataToSave = new List<MLArray>();
            // The label becomes the time array's name after whitespace removal. With TimeType.None
            // it is empty.
            var timestampLabel = this.timestampLabel(Data.TimeType);
            var timestamp = SerializeTimestamp(Data.Timestamps, timestampLabel);
            dataToSave.Add(timestamp);

            foreach (var parameter in Data.ParametersEntries)
            {
                var serialized = SerializeParameter(parameter.ParameterName, parameter.Values);
                dataToSave.Add(serialized);
            }

            // The writer object is not used again, because constructing it is what serializes
            // every array in dataToSave through the BinaryWriter into stream. The false argument
            // turns compression off.
            var matfilewriter = new MatFileWriter(writer, dataToSave, false);

            return stream;
        }

        /// <summary>
        /// The four clock-based types divide by 1000, so a stored 1500 becomes 1.5. SampleNumber
        /// passes through unchanged, None yields 0, and any other value throws
        /// NotImplementedException.
        /// </summary>
        private double FormatTimestamp(long value, TimeType timeColumn)
        {
            switch (timeColumn)
            {
                case TimeType.TimeOfDay:
                case TimeType.TimeIntoExport:
                case TimeType.SecondsIntoDay:
                case TimeType.SecondsIntoExport:
                    return (value / 1000.0);

                case TimeType.SampleNumber:
                    return value;

                case TimeType.None:
                    return 0;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Removes every whitespace run, so a label such as "Time Of Day" would become "TimeOfDay".
        /// </summary>
        private string RemoveWhiteSpace(string input)
        {
            return Regex.Replace(input, @"\s+", "");
        }

        /// <summary>
        /// Wraps each value in its own one-element row, giving an N×1 column. For example, values
        /// {4.2, 5.0} become [[4.2],[5.0]]. The array name comes from
        /// ExportService.ParameterNameFromIdentifier, not from the raw identifier.
        /// </summary>
        private MLDouble SerializeParameter(string name, double[] values)
        {
            var value = new double[values.Length][];
            for (int i = 0; i < values.Length; i++)
            {
                value[i] = new double[1];
                value[i][0] = values[i];
            }
            return new MLDouble(ExportService.ParameterNameFromIdentifier(name), value);
        }

        /// <summary>
        /// Builds the time column the same way, one row per timestamp, with each value scaled
        /// through FormatTimestamp using Data.TimeType.
        /// </summary>
        private MLDouble SerializeTimestamp(long[] timestamps, string label)
        {
            var value = new double[timestamps.Length][];
            for (var i = 0; i < timestamps.Length; i++)
            {
                value[i] = new double[1];
                value[i][0] = FormatTimestamp(timestamps[i], Data.TimeType);
            }            
            return new MLDouble(RemoveWhiteSpace(label), value);
        }

        /// <summary>
        /// Maps each TimeType to the fixed text used as the time array's name. None gives an empty
        /// name, and unknown values throw.
        /// </summary>
        private string timestampLabel(TimeType timeColumn)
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
    }
}
