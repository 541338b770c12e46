/*
 * Do-nothing ITimingsDiagnostics chosen when timing diagnostics are disabled. NanoSeconds is
 * always 0, and LogDetails ignores its arguments.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    internal class NullTimingsDiagnostics : ITimingsDiagnostics, IDisposable
    {
        private bool disposed;
 
        public long NanoSeconds
        {
            get
            {
                return 0;
            }
        }
 
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
 
        /// <summary>
        /// Only records the flag, and repeated calls return early with nothing to release.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
 
            disposed = true;
        }
 
        public void LogDetails(string methodName, long startTime)
        {
        }
    }
}
