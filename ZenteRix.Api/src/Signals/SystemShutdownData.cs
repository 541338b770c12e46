using System;
using ZenteRix.Api.Initialisation;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Why and how the program shuts down.
    /// </summary>
    public sealed class SystemShutdownData
    {
        /// <summary>
        /// None of the values is checked. The exception and the dump path are kept as given, null
        /// included, and nothing here acts on the termination flag.
        /// </summary>
        public SystemShutdownData(bool requireImmediateTermination, InitialisationResult initialisationResult,
            Exception unhandledException, string crashDumpPath, int exitCode)
        {
            RequireImmediateTermination = requireImmediateTermination;
            InitialisationResult = initialisationResult;
            UnhandledException = unhandledException;
            CrashDumpPath = crashDumpPath;
            ProgramExitCode = exitCode;
        }

        public bool RequireImmediateTermination { get; }

        public InitialisationResult InitialisationResult { get; }

        public Exception UnhandledException { get; }

        public string CrashDumpPath { get; }

        public int ProgramExitCode { get; }
    }
}
