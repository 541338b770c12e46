/*
 * Disposable logger exposing its LogFile; Log takes either values or a delegate returning them.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal interface IDiagnosticsLoggerService : IDisposable
    {
        string LogFile { get; }
        void Log(params object[] data);
        void Log(Func<object[]> data);
    }
}
