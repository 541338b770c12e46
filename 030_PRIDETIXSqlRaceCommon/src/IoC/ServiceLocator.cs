namespace PRIDETIX.SqlRace.Common.IoC
{
    /// <summary>
    /// Defines how to access references to the global service locator.
    /// </summary>
    internal static class ServiceLocator
    {
        private static ServiceLocatorProvider currentProvider;

        /// <summary>
        /// Gets the current instance of the global service locator.
        /// </summary>
        public static IServiceLocator Current
        {
            // The provider is invoked on every read, so it may return a different locator each
            // time. Reading before SetLocatorProvider throws NullReferenceException.
            get { return currentProvider.Invoke(); }
        }

        /// <summary>
        /// Replaces the current provider with the given one.
        /// </summary>
        /// <param name="newProvider">New <see cref="ServiceLocatorProvider"/>.</param>
        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            currentProvider = newProvider;
        }
    }
}
