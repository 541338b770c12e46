namespace ZenteRix.Api.Presentation.Displays
{
    public static class DisplayRegistryExtensions
    {
        /// <summary>
        /// The toolbar registration of the callers that name the flag the other way round: a hidden button is not visible.
        /// </summary>
        public static void RegisterToolbar(this IDisplayRegistry displayRegistry, string displayType, string name, string description, string iconUri,
            bool isHidden)
        {
            displayRegistry.RegisterToolbar(displayType, name, description, iconUri, !isHidden);
        }
    }
}
