namespace ZenteRix.Api.Presentation.FilterProviders
{
    /// <summary>
    /// Fixed values of the grouped filters.
    /// </summary>
    public static class GroupedFiltersConstants
    {
        /// <summary>
        /// The filter id under which the global filters are kept (the empty id, as the filter view models use for the
        /// global filter).
        /// </summary>
        public const string GlobalFiltersId = "";
    }
}
