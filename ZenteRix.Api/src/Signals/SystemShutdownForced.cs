using System;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Initialisation;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Shuts the program down without asking the user (a failed start, an unhandled exception, a command-line exit).
    /// </summary>
    public sealed class SystemShutdownForced : SignalBase<SystemShutdownData>
    {
        public SystemShutdownForced(bool requireImmediateTermination, InitialisationResult initialisationResult,
            Exception unhandledException, string crashDumpPath = "", int exitCode = 0)
            : base(new SystemShutdownData(requireImmediateTermination, initialisationResult, unhandledException, crashDumpPath, exitCode))
        {
        }
    }
}
