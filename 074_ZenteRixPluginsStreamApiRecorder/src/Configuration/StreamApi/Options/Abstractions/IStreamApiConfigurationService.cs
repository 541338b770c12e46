namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions
{
    /// <summary>
    /// Provides application configuration values for a consumer
    /// </summary>
    internal interface IStreamApiConfigurationService
    {
        /// <summary>
        /// Get the category for the consumer configuration
        /// </summary>
        string ConfigCategory { get; }
        
        /// <summary>
        /// Get the sub-category for the consumer configuration
        /// </summary>
        string ConfigSubCategory { get; }
        
        /// <summary>
        /// Registers the default configuration for a consumer
        /// </summary>
        void RegisterDefaults();
    }
}
