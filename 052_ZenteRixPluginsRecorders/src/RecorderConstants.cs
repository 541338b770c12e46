/*
 * Holds the legacy advanced-recording settings path and builds user-facing and log text for
 * missing PGV, configuration and unlock-list files.
 */
namespace ZenteRix.Plugins.Recorders
{
    public static class RecorderConstants
    {
        public const string AtlasAdvRecSettingsPath = "ATLAS\\9.0\\AdvRecSettings";

        public static string GetMissingPGVLogMessage(string pgvDescription)
        {
            return "Failed to find PGV: " + pgvDescription;
        }

        public static string GetMissingPGVUserMessage(string pgvDescription)
        {
            // Reuses the log text as its first sentence. For example, "X" gives "Failed to find
            // PGV: X", then ".", a blank line and the question.
            return GetMissingPGVLogMessage(pgvDescription) + ".\n\nWould you like to search again for the program?";
        }

        public static string GetMissingConfigLogMessage(string configId)
        {
            return "No logging configuration found.  (ID: " + configId + ")";
        }

        public static string GetMissingConfigUserMessage(string configId)
        {
            return GetMissingConfigLogMessage(configId) + ".\n\nWould you like to search again?";
        }

        public static string GetMissingPulFileUserMessage(string checkSum)
        {
            // For example, a checksum of "A1" names the file "A1.pul".
            return "Parameter Unlock List " + checkSum + ".pul not found. Please select alternative location.";
        }
    }
}
