/*
 * Like the other diagnostics holders, chooses an implementation once from its own settings and
 * forwards calls to it. The PDA variant's LogDetails also takes a samplesRequested count. When
 * disabled, NullPdaTimingsDiagnostics is used, so NanoSeconds is 0 and logging does nothing.
 */
namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    internal static class PdaDiagnostics
    {
        private const string EncryptionKey = "PDA_DIAGNOSTICS_ENCRYPTION_KEY_PLACEHOLDER";
        private const string ConfigurationIdentifier = "PdaDiagnostics";
        private static readonly TimingsDiagnosticsSettings DiagnosticsSettings;
        private static IPdaTimingsDiagnostics diagnostics;
 
        /// <summary>
        /// Settings are built once, and Initialize sets the field on either branch.
        /// </summary>
        static PdaDiagnostics()
        {
            DiagnosticsSettings = new TimingsDiagnosticsSettings(EncryptionKey, ConfigurationIdentifier, ConfigurationIdentifier);
            Initialize();
        }
 
        public static long NanoSeconds
        {
            get
            {
                // Re-runs Initialize only if no instance is held.
                if (diagnostics == null)
                {
                    Initialize();
                }
                // ReSharper disable once PossibleNullReferenceException
                return diagnostics.NanoSeconds;
            }
        }
 
        private static void Initialize()
        {
            if (DiagnosticsSettings.Enabled)
            {
                diagnostics = new PdaTimingsDiagnostics(DiagnosticsSettings.BaseFileName, DiagnosticsSettings.SampleTime);
                return;
            }
 
            diagnostics = new NullPdaTimingsDiagnostics();
        }
 
        /// <summary>
        /// samplesRequested goes through unchanged with the method name and start value.
        /// </summary>
        public static void LogDetails(string methodName, long startTime, long samplesRequested)
        {
            if (diagnostics == null)
            {
                Initialize();
            }
            // ReSharper disable once PossibleNullReferenceException
            diagnostics.LogDetails(methodName, startTime, samplesRequested);
        }
    }
}
