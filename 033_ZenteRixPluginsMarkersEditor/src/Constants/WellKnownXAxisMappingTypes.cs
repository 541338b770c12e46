/*
 * Holds the name of the default x-axis mapping type, the string "Time".
 */
namespace ZenteRix.Plugins.MarkersEditor.Constants
{
    public static class WellKnownXAxisMappingTypes
    {
        public const string Default = "Time";
    }
}
