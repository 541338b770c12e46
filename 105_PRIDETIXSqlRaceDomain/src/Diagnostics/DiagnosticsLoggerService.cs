/*
 * Appends diagnostic rows to a CSV file in the configured log folder, named from a base name and a
 * context Guid. Each Log call turns its arguments into one comma-joined line and writes it under a
 * lock, so lines from concurrent callers don't interleave. Write errors are logged and dropped.
 * Dispose flushes and closes the file once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal class DiagnosticsLoggerService : IDiagnosticsLoggerService, IDisposable
    {
        private readonly StreamWriter logFile;
        private readonly string logFilename;
        private readonly object fileLocker;

        public DiagnosticsLoggerService(Guid context, IProvideDiagnosticLoggerSettings settings, string baseFileName)
        {
            try
            {
                this.fileLocker = new object();
                // For base name Packets, the file is Packets_ followed by the context Guid and
                // _Data.csv, placed inside LogFilePath.
                this.logFilename = Path.Combine(settings.LogFilePath, $"{baseFileName}_{context}_Data.csv");
                // The file is opened in append mode, so a logger created again with the same name
                // and context adds to the existing file.
                this.logFile = new StreamWriter(this.logFilename, true);
            }
            catch (Exception ex)
            {
                PRIDETIX.SqlRace.Common.Log.Error(ex);
                // Construction errors are logged and then rethrown wrapped in an
                // ApplicationException, so the caller gets no logger object.
                throw new ApplicationException("Error creating log file", ex);
            }
        }

        private bool Disposed { get; set; }

        // Log a mixture of variables(chars, byte arrays, strings).They are comma seperated, and any data within a cell will be space sperated
        public void Log(params object[] data)
        {
            // A null array writes nothing. An empty array produces an empty string and so writes a
            // blank line.
            if (data == null)
            {
                return;
            }

            try
            {
                // The lock covers only the write, which keeps each row whole when threads log at
                // the same time.
                lock (this.fileLocker)
                {
                    this.logFile.WriteLine(SelectLogData(data));
                }
            }
            catch (Exception ex)
            {
                PRIDETIX.SqlRace.Common.Log.Error(ex);
            }
        }

        public void Log(Func<object[]> getData)
        {
            // The delegate is invoked on every call, outside Log's error handling, and its result
            // then follows the null and error rules above.
            this.Log(getData.Invoke());
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A repeated Dispose returns here, so the writer is flushed and closed at most once.
            if (this.Disposed)
            {
                return;
            }

            if (disposing && this.logFile != null)
            {
                this.logFile.Flush();
                // After Close, further writes throw ObjectDisposedException, which Log catches and
                // records.
                this.logFile.Close();
            }

            this.Disposed = true;
        }

        public string LogFile
        {
            get { return this.logFilename; }
        }

        private static string SelectLogData(IEnumerable<object> data)
        {
            string[] logItems = data.Select(a =>
                {
                    if (a is byte[] bytes)
                    {
                        // Byte arrays become space-separated two-digit uppercase hex. For example,
                        // bytes 10 and 255 give "0A FF".
                        return string.Join(" ", bytes.Select(item => item.ToString("X2")).ToArray());
                    }

                    if (a is IList<uint> values)
                    {
                        // Lists of uint become space-separated decimals. For example, 1 and 20
                        // give "1 20".
                        return string.Join(" ", values.Select(v => Convert.ToString(v)).ToArray());
                    }

                    // Anything else goes through Convert.ToString, so a null item becomes an empty
                    // cell.
                    return Convert.ToString(a);
                }).ToArray();

            // Cells are joined with commas as they are, with no quoting or escaping.
            return string.Join(",", logItems);
        }
    }
}
