/*
 * Builds an in-memory MATLAB MAT-file in which each parameter becomes an N×2 matrix of time and
 * value. These are followed by scalar StartTime, EndTime and TimeOfRecording arrays and by a
 * Parameters structure array with one metadata element per parameter definition. GetStream pairs
 * every value with the timestamp at the same index and passes the list to csmatio's MatFileWriter,
 * which writes into the returned MemoryStream. Data must be set first, and Timestamps must be
 * non-empty and at least as long as every parameter's Values.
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

namespace ZenteRix.Plugins.ExportData.Formatters
{
    internal class Matlab2DFormatter : IExportFormatter
    {
        public ExportingData Data { get; set; }

        public IFormatOption FormatOption { get; set; }

        public SampleMode DefaultSampleMode => SampleMode.LapMarkSync;

        public ExportFormatType ExportFormatType => ExportFormatType.Matlab2D;

        public MemoryStream GetStream()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var dataToSave = new List<MLArray>();

            foreach (var parameter in Data.ParametersEntries)
            {
                var serialized = SerializeParameter(parameter.ParameterName, parameter.Values);
                dataToSave.Add(serialized);
            }

            // StartTime and EndTime hold the first and last raw timestamps, unscaled, unlike the
            // time column inside each parameter matrix.
            dataToSave.Add(new MLDouble("StartTime", new double[][] { new double[] { Data.Timestamps[0] } }));
            dataToSave.Add(new MLDouble("EndTime", new double[][] { new double[] { Data.Timestamps[Data.Timestamps.Length - 1] } }));
            // Milliseconds since local midnight at the moment of export, so 13:00:00 gives
            // 46800000.
            dataToSave.Add(new MLDouble("TimeOfRecording", new double[][] { new double[] { DateTime.Now.TimeOfDay.TotalMilliseconds } }));
            // The dimensions are Count×1, and the loop fills one element per definition in
            // enumeration order, so index i stays below Count.
            MLStructure structData = new MLStructure("Parameters", new int[] { Data.ParameterDefinitions.Count, 1 });
            int i = 0;
            foreach (var def in Data.ParameterDefinitions)
            {                
                // ParameterItemName joins name and group with an underscore, so name A with group
                // B gives A_B.
                structData["ParameterItemName", i] = new MLChar("@", def.ParameterName + "_" + def.ParameterGroup);
                structData["Mnemonic", i] = new MLChar("@", def.ParameterName);
                structData["Description", i] = new MLChar("@", def.ParameterDescription);
                structData["Application", i] = new MLChar("@", def.ParameterGroup);
                structData["ParameterItemIdentifier", i] = new MLChar("@", def.GroupDefinition);
                structData["Units", i] = new MLChar("@", def.ParameterUnits);
                structData["Format", i] = new MLChar("@", def.ParameterFormat);
                // Each numeric field is stored as a 1×1 double, where the trailing 1 is the row
                // count of the packed array.
                structData["ParameterInterval", i] = new MLDouble("@", new double[] { def.ParameterInterval }, 1);
                structData["DisplayMax", i] = new MLDouble("@", new double[] { def.ParameterMax }, 1);
                structData["DisplayMin", i] = new MLDouble("@", new double[] { def.ParameterMin }, 1);
                i++;
            }
            dataToSave.Add(structData);            
            // Constructing MatFileWriter writes every array into stream, without compression.
            var matfilewriter = new MatFileWriter(writer, dataToSave, false);
            return stream;
        }

        /// <summary>
        /// Replaces each ':' with '_' before the identifier is used as the array name, so A:B
        /// becomes A_B.
        /// </summary>
        private string AdaptParameterName(string identifier)
        {
            return identifier.Replace(':', '_');
        }

        /// <summary>
        /// The clock-based types divide by 1e9, so a stored 3000000000 becomes 3.0. SampleNumber
        /// passes through unchanged, None yields 0, and other values throw.
        /// </summary>
        private double FormatTimestamp(long value, TimeType timeColumn)
        {
            switch (timeColumn)
            {
                case TimeType.TimeOfDay:
                case TimeType.TimeIntoExport:
                case TimeType.SecondsIntoDay:
                case TimeType.SecondsIntoExport:
                    return (value / 1000000000.0);

                case TimeType.SampleNumber:
                    return value;

                case TimeType.None:
                    return 0;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Each row holds the scaled timestamp at index i and the value at index i. For example,
        /// values {7, 8} with SampleNumber and timestamps {10, 11} give [[10,7],[11,8]]. Because
        /// Data.Timestamps is indexed by the value index, it must be at least as long as values.
        /// </summary>
        private MLDouble SerializeParameter(string name, double[] values)
        {
            var value = new double[values.Length][];
            for (int i = 0; i < values.Length; i++)
            {
                value[i] = new double[2];
                value[i][0] = FormatTimestamp(Data.Timestamps[i], Data.TimeType);
                value[i][1] = values[i];
            }
            return new MLDouble(AdaptParameterName(name), value);
        }
    }
}
