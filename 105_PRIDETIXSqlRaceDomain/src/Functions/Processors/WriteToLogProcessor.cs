/*
 * Appends one timestamped entry to a named file through the file adapter. Any failure is logged
 * instead of thrown. It returns CurrentValue, which is never assigned and so is always 0.
 */
using System;
using System.IO;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Functions.Types;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    internal sealed class WriteToLogProcessor : IProcessor
    {
        private readonly IFileAdapter fileAdapter;
        public double CurrentValue { get; }

        public WriteToLogProcessor(IFileAdapter fileAdapter)
        {
            this.fileAdapter = fileAdapter;
        }

        public double Execute(IExecutionContext executionContext, string fileName, string logEntry)
        {
            try
            {
                using (var fileStream = fileAdapter.Open(fileName, FileMode.Append))
                {
                    // Local time, written with 12-hour hours and no AM/PM marker, then
                    // milliseconds after a colon.
                    var dateTime = DateTime.Now;
                    // Disposing the StreamWriter flushes the line to the file stream.
                    using (var sw = new StreamWriter(fileStream))
                    {
                        sw.WriteLine($"{dateTime:ddd MMM dd yyyy hh:mm:ss:fff}: {logEntry}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to write to specified log file " + fileName);
            }
            return CurrentValue;
        }
    }
}
