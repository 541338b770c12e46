/*
 * Two disposable timing contracts that expose an elapsed time in nanoseconds and log it against a
 * method name and a start time; the first also records how many samples were requested.
 */
namespace PRIDETIX.SqlRace.Common.Diagnostics
{
	internal interface IPdaTimingsDiagnostics : System.IDisposable
    {
        long NanoSeconds { get; }
        void LogDetails(string methodName, long startTime, long samplesRequested);
    }

    internal interface ITimingsDiagnostics : System.IDisposable
    {
        long NanoSeconds { get; }
        void LogDetails(string methodName, long startTime);
    }
}
