/*
 * Collects the string keys of well-known session properties, so code can refer to them by name
 * instead of repeating literals.
 */
namespace SELNEVO.RTA.Model.Metamodel {

    /// <summary>
    /// The system-wide well-known session properties.
    /// </summary>
    public static class SessionProperties {
        /// <summary>
        /// Because these are const, their values are copied into calling assemblies at compile
        /// time, so changing one means rebuilding those callers.
        /// </summary>
        public const string State = "state";
        public const string Timestamp = "timestamp";
        public const string StartTimestamp = "startTimestamp";
        public const string EndTimestamp = "endTimestamp";
        public const string Identifier = "identifier";
        public const string Type = "type";

        public const string Quality = "quality";

        public const string Group = "group";
        public const string Version = "version";
        public const string Details = "details";

        public const string ExtDetails = "extDetails";
    }

}
