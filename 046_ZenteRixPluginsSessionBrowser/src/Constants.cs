namespace ZenteRix.Plugins.SessionBrowser
{
    internal static class Constants
    {
        /// <summary>
        /// View and toolbar names looked up by string; they must match the registered names
        /// exactly.
        /// </summary>
        public const string SessionContainerViewName = "SessionContainerView";
        public const string DataSourceToolbarName = "DataSource";
    }
}
