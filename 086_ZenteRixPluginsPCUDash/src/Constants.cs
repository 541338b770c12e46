/*
 * Holds the key names of stored configuration settings, a separator character, and default values
 * for the LED status parameter and the CAN bus identifier.
 */
namespace ZenteRix.Plugins.PCUDash
{
    public static class Constants
    {
        public const char PathSeparator = ';';
        public static class Configuration
        {
            public const string RawFilesLocation = "RawFilesLocation";
            public const string AutoMappingCANParameters = "AutoMappingCANParameters";
            public const string LedStatusParameterName = "LedStatusParameterName";
            /// <summary>
            /// The matching default is a string, while the configuration service reads and writes
            /// this setting as a ushort.
            /// </summary>
            public const string CanBusIdentifierConfiguration = "CanBusIdentifier";
        }

        // Default led status parameter id
        public const string DefaultLedStatusParameterName = "NLEDStatusAll";

        // Can Bus identifier id
        public const string DefaultCanBusIdentifier = "7";
    }
}
