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

        /// <summary>
        /// The data source type whose session summaries the browser presents (with its summaries view).
        /// </summary>
        public const string DataConnectionDataSourceTypeId = "DataConnection";
    }
}
