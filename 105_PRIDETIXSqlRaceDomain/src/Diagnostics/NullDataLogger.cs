/*
 * Implements the diagnostics logger interface with no effect. Both Log overloads ignore their
 * input, and the delegate overload never invokes its delegate. LogFile is empty, and Dispose has
 * nothing to release.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal class NullDataLogger : IDiagnosticsLoggerService, IDisposable
    {
        public string LogFile => string.Empty;

        public void Log(params object[] data)
        {
        }

        public void Log(Func<object[]> data)
        {
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
