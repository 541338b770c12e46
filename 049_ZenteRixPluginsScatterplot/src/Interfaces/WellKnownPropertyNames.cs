namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A class to hold the key constants used to make settings dictionaries
    /// </summary>
    internal static class WellKnownPropertyNames
    {
        /// <summary>
        /// Used to indicate the SampleValueOffset setting in dictionaries
        /// </summary>
        public const string SampleValueOffset = "SampleValueOffset";

        /// <summary>
        /// Used to indicate the SampleMode setting in dictionaries
        /// </summary>
        public const string SampleMode = "SampleMode";

        /// <summary>
        /// Used to indicate the InterpolateBetweenSamples setting in dictionaries
        /// </summary>
        public const string InterpolateBetweenSamples = "InterpolateBetweenSamples";
    }
}
