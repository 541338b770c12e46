/*
 * Relative folder path for preferences, written with backslash separators.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public static class WellKnownConfigurationFolders
    {
        public const string AtlasPreferencesPath = @"ATLAS\9.0\Preferences";
    }
}
