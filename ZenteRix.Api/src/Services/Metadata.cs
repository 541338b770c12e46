namespace ZenteRix.Api.Services
{
    /// <summary>
    /// The names (and values) of the metadata a service export carries.
    /// </summary>
    public static class Metadata
    {
        /// <summary>
        /// The name of the metadata that holds the service's <see cref="ServiceType"/>.
        /// </summary>
        public const string Type = "Type";

        /// <summary>
        /// The name of the metadata that holds the path of the class that implements the service.
        /// </summary>
        public const string ClassPath = "ClassPath";

        /// <summary>
        /// The class path value meaning the exported class itself.
        /// </summary>
        public const string ThisClassPath = "ThisClassPath";
    }
}
