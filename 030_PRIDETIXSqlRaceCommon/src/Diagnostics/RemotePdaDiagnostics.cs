namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    using PRIDETIX.SqlRace.Common.Extensions;

    /// <summary>
    /// Provides diagnostics for remote PDA places timings.
    /// </summary>
    internal static class RemotePdaDiagnostics
    {
        private const string EncryptionKey = "<remote-pda-diagnostics-encryption-key>";
        private const string ConfigurationIdentifier = "RemotePdaDiagnostics";

        /// <summary>
        /// Never null after the static constructor, but still lazily re-created by the accessors
        /// below.
        /// </summary>
        private static IPdaTimingsDiagnostics diagnostics;
        private static readonly TimingsDiagnosticsSettings DiagnosticsSettings;

        static RemotePdaDiagnostics()
        {
            // The configuration identifier doubles as the diagnostics name, so the setting names
            // become "RemotePdaDiagnostics.Enabled" and so on.
            DiagnosticsSettings = new TimingsDiagnosticsSettings(EncryptionKey, ConfigurationIdentifier, ConfigurationIdentifier);
            Initialize();
        }

        /// <summary>
        /// Gets the time in nanoseconds.
        /// </summary>
        /// <value>The time in nanoseconds.</value>
        public static long NanoSeconds
        {
            get 
            {
                if (diagnostics == null)
                {
                    Initialize();
                }

                return diagnostics.NanoSeconds; 
            }
        }

        private static void Initialize()
        {
            // Read once; a change to the stored settings takes effect only on the next process
            // start.
            if (DiagnosticsSettings.Enabled)
            {
                diagnostics = new PdaTimingsDiagnostics(DiagnosticsSettings.BaseFileName, DiagnosticsSettings.SampleTime);
            }
            else
            {
                // When disabled, calls go to a do-nothing implementation, so callers never need a
                // null or enabled check.
                diagnostics = new NullPdaTimingsDiagnostics();
            }
        }

        /// <summary>
        /// Adds details of a timed event.
        /// </summary>
        /// <param name="methodName">The name of the method being timed.</param>
        /// <param name="startTime">The time the timed event began.</param>
        /// <param name="samplesRequested">The count of samples requested.</param>
        public static void LogDetails(string methodName, long startTime, long samplesRequested)
        {
            if (diagnostics == null)
            {
                Initialize();
            }

            diagnostics.LogDetails(methodName, startTime, samplesRequested);
        }
    }
}
