/*
 * Picks a timing diagnostics implementation from settings built with this class's key and
 * identifier, then forwards every call to it. When the settings are disabled, a
 * NullTimingsDiagnostics is used, so NanoSeconds returns 0 and LogLockDetails does nothing.
 */
namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    internal static class LockDiagnostics
    {
        private const string EncryptionKey = "LOCK_DIAGNOSTICS_ENCRYPTION_KEY_PLACEHOLDER";
        private const string ConfigurationIdentifier = "LockDiagnostics";
        private static readonly TimingsDiagnosticsSettings DiagnosticsSettings;
        private static ITimingsDiagnostics diagnostics;

        /// <summary>
        /// Settings are read once here, and Initialize assigns the field on both of its branches.
        /// </summary>
        static LockDiagnostics()
        {
            DiagnosticsSettings = new TimingsDiagnosticsSettings(EncryptionKey, ConfigurationIdentifier, ConfigurationIdentifier);
            Initialize();
        }

        public static long NanoSeconds
        {
            get
            {
                // Re-runs Initialize if the field holds no instance, so the call below has a
                // target.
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
                diagnostics = new TimingsDiagnostics(DiagnosticsSettings.BaseFileName, DiagnosticsSettings.SampleTime);
                return;
            }

             diagnostics = new NullTimingsDiagnostics();
        }

        /// <summary>
        /// Passes the method name and start value straight to the chosen implementation.
        /// </summary>
        public static void LogLockDetails(string methodName, long startTime)
        {
            if (diagnostics == null)
            {
                Initialize();
            }
            // ReSharper disable once PossibleNullReferenceException
            diagnostics.LogDetails(methodName, startTime);
        }
    }
}
